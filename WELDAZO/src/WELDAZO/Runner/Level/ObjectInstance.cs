using System;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// One object placed in a segment template. ID 0 marks an invalid instance. Data holds the
    /// category's typed data (SegmentTemplate keeps it in side arrays for serialization).
    /// </summary>
    [Serializable]
    public struct ObjectInstance
    {
        public int ID;
        public Position Position;
        public ObjectDesc Desc;
        public ObjectInstanceFlags Flags;
        public ObjectInstanceData Data;
    }

    /// <summary>
    /// What an instance is: its prefab name, category and, for objects larger than one cell,
    /// its shape.
    /// </summary>
    [Serializable]
    public class ObjectDesc
    {
        public string Name;
        public ObjectCategory Category;
        public ObjectShape Shape;
    }

    [Serializable]
    public class ObjectShape
    {
        public Bounds Bounds;
    }

    /// <summary>
    /// Base of the per-category instance data.
    /// </summary>
    [Serializable]
    public class ObjectInstanceData
    {
    }
}
