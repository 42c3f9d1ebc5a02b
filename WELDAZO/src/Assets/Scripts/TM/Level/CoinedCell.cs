/*
 * Serializable value type holding the coin data for one grid position, including an optional jump
 * distance and level and tangent values.
 */
using System;

namespace Assets.Scripts.TM.Level
{
	[Serializable]
	public struct CoinedCell
	{
		/// <summary>
		/// Prints Position, then CoinDensity and Sign in brackets; LevelSign, JumpDistance, Level
		/// and Tangent do not appear in the output.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}:  [{1}, {2}]", Position, CoinDensity, Sign);
		}

		public global::WELDAZO.Runner.Level.CoinDensity CoinDensity;
		public global::WELDAZO.Runner.Level.CoinsSign Sign;
		public global::WELDAZO.Runner.Level.CoinLevel LevelSign;
		public global::WELDAZO.Runner.Level.Position Position;
		public int? JumpDistance;
		public float Level;
		public float Tangent;
	}
}
