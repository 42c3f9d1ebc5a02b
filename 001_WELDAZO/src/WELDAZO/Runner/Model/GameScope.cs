namespace WELDAZO.Runner.Views.Common
{
	/// <summary>
	/// Panels of the game center (GameCenterView.SwitchToPanel): 0 is the player's own characters,
	/// 1 the team.
	/// </summary>
	public static class GameScope
	{
		public const int Team = 1;
	}
}
