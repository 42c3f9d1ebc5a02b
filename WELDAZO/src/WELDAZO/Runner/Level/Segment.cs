using System.Collections.Generic;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// A segment template laid on the track at Offset. Coins and Pickups are this segment's own
    /// draw (filled by the pickups generator); the view removes coin groups once placed.
    /// </summary>
    public class Segment
    {
        public SegmentTemplate Template;
        public Position Offset;
        public string EffectiveDifficulty;
        public string Name;
        public List<Segment> DecorSegments = new List<Segment>();
        public List<CoinsGroup> Coins = new List<CoinsGroup>();
        public List<BasePickup> Pickups = new List<BasePickup>();

        public int Length
        {
            get { return Template.Length; }
        }
    }

    /// <summary>
    /// A coin group to place: the group prefab Name at Position (local to the segment) with its
    /// coins data; JumpDistance is null when the coins are not on a jump arc.
    /// </summary>
    public class CoinsGroup
    {
        public string Name;
        public Position Position;
        public float Level;
        public float Tangent;
        public CoinSize[] Sizes;
        public int? JumpDistance;
    }
}
