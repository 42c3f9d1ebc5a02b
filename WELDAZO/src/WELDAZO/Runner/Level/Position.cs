using System;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// A track cell: Lane across (0 is the middle lane, 0.2 units wide) and Distance along (0.3
    /// units per cell). Positions add and subtract cell-wise, e.g. an object's local position plus
    /// its segment's offset.
    /// </summary>
    [Serializable]
    public struct Position : IEquatable<Position>
    {
        public int Lane;
        public int Distance;

        public Position(int lane, int distance)
        {
            Lane = lane;
            Distance = distance;
        }

        public static Position operator +(Position a, Position b)
        {
            return new Position(a.Lane + b.Lane, a.Distance + b.Distance);
        }

        public static Position operator -(Position a, Position b)
        {
            return new Position(a.Lane - b.Lane, a.Distance - b.Distance);
        }

        public static bool operator ==(Position a, Position b)
        {
            return a.Lane == b.Lane && a.Distance == b.Distance;
        }

        public static bool operator !=(Position a, Position b)
        {
            return !(a == b);
        }

        public bool Equals(Position other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Position && this == (Position) obj;
        }

        public override int GetHashCode()
        {
            return Lane * 397 ^ Distance;
        }

        public override string ToString()
        {
            return "(" + Lane + ", " + Distance + ")";
        }
    }
}
