using System;
using UnityEngine;
using WELDAZO.Runner.Commands.Enums;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// A details object is a cluster of prefabs laid out in world units around its cell.
    /// </summary>
    [Serializable]
    public class DetailsObjectInstanceData : ObjectInstanceData
    {
        public PrefabInstance[] PrefabInstances;

        [Serializable]
        public struct PrefabInstance
        {
            public string PrefabName;
            public Vector3 Position;
            public Vector3 Angles;
            public Vector3 Scale;
        }
    }

    [Serializable]
    public class TriggerObjectInstanceData : ObjectInstanceData
    {
        public TriggerType Type;
        /// <summary>
        /// For Event triggers: what the trigger asks for, and over how many cells.
        /// </summary>
        public TrackEventType EventType;
        public int Length;
        /// <summary>
        /// For Stats triggers: the mark name reported when the player passes it.
        /// </summary>
        public string Name;
    }

    /// <summary>
    /// A coin group: the coins of the group prefab, raised from Level by up to 0.3 * Tangent along
    /// the group, sized by Sizes; a JumpDistance of 0 or more lays them on the jump arc that many
    /// cells after the take-off.
    /// </summary>
    [Serializable]
    public class CoinsObjectInstanceData : ObjectInstanceData
    {
        public float Level;
        public float Tangent;
        public CoinSize[] Sizes;
        public int JumpDistance = -1;
    }

    /// <summary>
    /// A pickup spawn point draws its pickup from a bonus group of the Bonuses config.
    /// </summary>
    [Serializable]
    public class PickupObjectInstanceData : ObjectInstanceData
    {
        public string BonusGroup;
    }

    public enum TriggerType
    {
        Clear,
        Event,
        Stats
    }

    public enum CoinSize
    {
        Normal,
        Big
    }
}
