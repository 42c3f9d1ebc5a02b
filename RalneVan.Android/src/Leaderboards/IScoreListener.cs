using System.Collections.Generic;
using RalneVan.Leaderboards;

namespace RalneVan.Android.Leaderboards
{
	/// <summary>
	/// Receives the scores of a leaderboard query from ScoreListenerProxy or RankListenerProxy.
	/// </summary>
	internal interface IScoreListener
	{
		void OnRequestSucceeded(IEnumerable<IScore> scores);

		void OnRequestFailed(string errorMessage);
	}
}
