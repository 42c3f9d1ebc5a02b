/*
 * Task that the Java side completes through IAsyncTaskListener. On success and failure alike, it
 * reads the manager's current leaderboard list as its result, and it passes the error message only
 * on failure.
 */
using System.Collections.Generic;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;

namespace RalneVan.Android.Leaderboards
{
	internal class RequestLeaderboardsTask: BasicTask<IEnumerable<ILeaderboard>>, IAsyncTaskListener
	{
		private ILeaderboardManager _manager;

		public RequestLeaderboardsTask(ILeaderboardManager manager)
		{
			_manager = manager;
		}

		public void OnTaskSucceeded()
		{
			FinishSuccessfully(_manager.GetLeaderboards());
		}

		public void OnTaskFailed(string errorMessage)
		{
			FinishUnsuccessfully(_manager.GetLeaderboards(), errorMessage);
		}
	}
}
