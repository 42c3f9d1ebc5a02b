/*
 * Describes one player collision: the object hit, the trigger type and, when relevant, which
 * pickup or stumble it was. Pickup and stumble default to None. The nested enums list the possible
 * categories.
 */
using UnityEngine;

namespace WELDAZO.Runner.Params
{
    public class PlayerCollisionParams
    {
        public readonly GameObject CollidedWith;
        public readonly TriggerType Type;
        public readonly PickupType Pickup;
        public readonly StumbleType Stumble;
        
        /// <summary>
        /// The None defaults let a caller omit whichever category does not apply; a stumble, for
        /// example, passes TriggerType.Stumble and a StumbleType, leaving pickup as None.
        /// </summary>
        public PlayerCollisionParams(GameObject collidedWith, TriggerType type,
            PickupType pickup = PickupType.None,
            StumbleType stumble = StumbleType.None)
        {
            CollidedWith = collidedWith;
            Type = type;
            Pickup = pickup;
            Stumble = stumble;
        }

        public enum CrashType
        {
            None,
            Default,
            ObstacleMovingForward,
            ObstacleMovingBackward
        }
        
        public enum TriggerType
        {
            Pickup,
            Stumble,
            FullCollision,
            TunnelCollision,
            Protected,
            StayFullCollision
        }

        public enum PickupType
        {
            None,
            Coin,
            Boots,
            Jump,
            Gloves,
            Cup,
            Bag,
            Whistle,
            Shield,
            DailyChallenge,
            Scooter,
            ContestItem,
            ContestCheckPoint
        }

        public enum StumbleType
        {
            None,
            Front,
            Left,
            Right,
            LeftWithBounce,
            RightWithBounce,
            BackLeft,
            BackRight,
            LeftOnSeam,
            RightOnSeam,
            SkipOver
        }
        
        public override string ToString()
        {
            // Includes the object name, trigger and stumble but not the pickup; because it reads
            // CollidedWith.name, a null CollidedWith would throw.
            return "Collision with:" + CollidedWith.name + " Type: " + Type + " Stumble: " + Stumble;
        }
    }
}
