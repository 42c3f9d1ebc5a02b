/*
 * Horizontal kind of a collision: left hit, straight or right hit.
 */
namespace WELDAZO.Runner.Utils.CollisionDetection
{
  public enum XCollisionType
  {
    LeftHit,
    Straight,
    RightHit
  }
}
