namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// What friend gifting as a whole is doing: waiting for the player, or sending a gift to every
	/// friend it can.
	/// </summary>
	public enum FriendGiftingCommonState
	{
		Ready,
		MassSending
	}
}
