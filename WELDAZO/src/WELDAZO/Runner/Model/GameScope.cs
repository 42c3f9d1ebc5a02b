namespace WELDAZO.Runner.Views.Common
{
	/// <summary>
	/// Panels of the game center (GameCenterView.SwitchToPanel): 0 is the player's own characters,
	/// 1 the team. A team card sends the player to the character's place among his own characters
	/// (Team), where the view centres on it.
	/// </summary>
	public static class GameScope
	{
		public const int Team = 0;
	}
}
