namespace WELDAZO.Runner.Utils.CollisionDetection
{
    /// <summary>
    /// Where a contact lies relative to the player, per axis.
    /// </summary>
    public struct CollisionType
    {
        public XCollisionType XType;
        public YCollisionType YType;
        public ZCollisionType ZType;
    }
}
