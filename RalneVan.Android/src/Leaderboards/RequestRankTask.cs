/*
 * Task that, when its Action runs, queries one player's competition rank from a Java leaderboard
 * on the UI thread. It acts as its own score listener and finishes with the first returned score,
 * or with null when the list is empty.
 */
using System;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;
using UnityEngine;

namespace RalneVan.Android.Leaderboards
{
	internal class RequestRankTask: BasicTask<IScore>, IScoreListener
	{
		public RequestRankTask(AndroidJavaObject leaderboard, int competitionStage, int period, RalneVan.Android.Users.UserProvider userProvider, Guid? accountId)
		{
			Action = () =>
			{
				SdkAndroid.RunOnUiThread(() => leaderboard.Call(
					"queryCompetitionPlayerRank", 
					competitionStage,
					period,
					AndroidHelper.ConvertUid(accountId),
					new RankListenerProxy(this, userProvider)));
			};
		}

		public void OnRequestSucceeded(System.Collections.Generic.IEnumerable<IScore> scores)
		{
			FinishSuccessfully(System.Linq.Enumerable.FirstOrDefault<IScore>(scores));
		}

		public void OnRequestFailed(string errorMessage)
		{
			Finish(false, errorMessage);
		}
	}
}
