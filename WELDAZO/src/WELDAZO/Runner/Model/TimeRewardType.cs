namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// Byte-backed, numbered from None = 0 upward in order. Inserting a member shifts every later
	/// stored number.
	/// </summary>
	public enum TimeRewardType : byte
	{
		None = 0,

		/// <summary>
		/// Coin bank
		/// </summary>
		Coin,

		/// <summary>
		/// Shield powerup
		/// </summary>
		Shield,

		/// <summary>
		/// Bronze bag
		/// </summary>
		MisteryBox,

		/// <summary>
		/// HeadStart powerup
		/// </summary>
		HeadStartBall,

		/// <summary>
		/// HeadStart powerup
		/// </summary>
		HeadStartScore,

		/// <summary>
		/// Whistle bank
		/// </summary>
		Whisle,

		/// <summary>
		/// Gold bag
		/// </summary>
		GoldMysteryBox
	}
}
