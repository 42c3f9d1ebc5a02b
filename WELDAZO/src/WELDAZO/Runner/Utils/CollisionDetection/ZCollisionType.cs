/*
 * Depth kind of a collision: ahead, normal or behind position.
 */
namespace WELDAZO.Runner.Utils.CollisionDetection
{
  public enum ZCollisionType
  {
    Ahead,
    Normal,
    Behind
  }
}
