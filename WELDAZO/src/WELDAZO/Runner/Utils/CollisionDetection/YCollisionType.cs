/*
 * Vertical kind of a collision: top, middle or bottom band.
 */
namespace WELDAZO.Runner.Utils.CollisionDetection
{
  public enum YCollisionType
  {
    Top,
    Middle,
    Bottom
  }
}
