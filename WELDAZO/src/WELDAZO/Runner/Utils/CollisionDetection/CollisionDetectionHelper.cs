using UnityEngine;

namespace WELDAZO.Runner.Utils.CollisionDetection
{
    public static class CollisionDetectionHelper
    {
        /// <summary>
        /// Judges a contact by the centre of the overlap of the two colliders' bounds, taken from
        /// the player's centre: past the tolerance on an axis it lies to that side (left or right,
        /// top or bottom, ahead or behind), within it the hit is straight, middle or normal. So an
        /// obstacle filling the player's lane is hit straight, one reached only by the player's
        /// side is a side hit, and one touched only by the feet is a bottom hit (jumped over).
        /// </summary>
        public static CollisionType GetCollisionType(CapsuleCollider player, Collider other, Vector3 tolerance)
        {
            var p = player.bounds;
            var o = other.bounds;
            var overlapMin = Vector3.Max(p.min, o.min);
            var overlapMax = Vector3.Min(p.max, o.max);
            var d = (overlapMin + overlapMax) / 2f - p.center;

            return new CollisionType
            {
                XType = d.x < -tolerance.x ? XCollisionType.LeftHit : d.x > tolerance.x ? XCollisionType.RightHit : XCollisionType.Straight,
                YType = d.y > tolerance.y ? YCollisionType.Top : d.y < -tolerance.y ? YCollisionType.Bottom : YCollisionType.Middle,
                ZType = d.z > tolerance.z ? ZCollisionType.Ahead : d.z < -tolerance.z ? ZCollisionType.Behind : ZCollisionType.Normal
            };
        }
    }
}
