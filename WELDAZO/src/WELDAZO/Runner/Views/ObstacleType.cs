/*
 * Obstacle kinds, from default and impassable to jump or slide.
 */
namespace WELDAZO.Runner.Views
{
  public enum ObstacleType
  {
    Default,
    Impassable,
    Up,
    Jump,
    Slide
  }
}
