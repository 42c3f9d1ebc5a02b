using System;

namespace RalneVan.Leaderboards
{
	/// <summary>
	/// The members the earlier score interface had of its own, read here through the player (null
	/// for a score without a player).
	/// </summary>
	public static class ScoreExtensions
	{
		extension(IScore score)
		{
			public string PlayerUid => score.Player?.Id;

			public string AvatarURL => score.Player?.AvatarURL;

			public DateTime AvatarTimestamp => score.Player?.AvatarTimestamp ?? default(DateTime);

			public string FormattedValue => score.Value.ToString();
		}
	}
}
