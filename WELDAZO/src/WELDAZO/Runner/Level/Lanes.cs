using System;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// The lanes open along a segment: each lane segment runs from StartPosition to EndPosition
    /// (distances inclusive) in the lane of its start. Where none is given, lanes -1..1 are open.
    /// </summary>
    [Serializable]
    public class Lanes
    {
        public LaneSegment[] LaneSegments = new LaneSegment[0];
        public int[] ExitLanes = new int[0];

        [Serializable]
        public struct LaneSegment
        {
            public Position StartPosition;
            public Position EndPosition;
        }
    }
}
