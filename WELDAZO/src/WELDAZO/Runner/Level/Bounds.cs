using System;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// An object's footprint in cells, local to its position: lanes MinX..MaxX and distances
    /// MinZ..MaxZ, min inclusive and max exclusive.
    /// </summary>
    [Serializable]
    public struct Bounds
    {
        public int MinX;
        public int MaxX;
        public int MinZ;
        public int MaxZ;

        /// <summary>
        /// Cells covered along the track.
        /// </summary>
        public int Lenght
        {
            get { return MaxZ - MinZ; }
        }
    }
}
