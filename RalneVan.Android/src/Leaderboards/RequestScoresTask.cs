/*
 * Task that queries a list of scores from a Java leaderboard on the UI thread and finishes with
 * whatever the listener proxy delivers. Each constructor only stores the query in Action, so
 * nothing reaches Java until that Action is invoked. The task itself is the IScoreListener behind
 * the proxy, so Java's callback decides how it ends.
 */
using System;
using RalneVan.Android.Users;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;
using System.Collections.Generic;
using UnityEngine;

namespace RalneVan.Android.Leaderboards
{
	internal class RequestScoresTask: BasicTask<IEnumerable<IScore>>, IScoreListener
	{
		public RequestScoresTask(AndroidJavaObject leaderboard, long rankFrom, long rankTo, int period, long player_window, RalneVan.Android.Users.UserProvider userProvider, Guid? accountId)
		{
			Action = () =>
			{
				SdkAndroid.RunOnUiThread(() => leaderboard.Call(
					"queryScores", 
					rankFrom,
					rankTo,
					period,
					player_window,
					AndroidHelper.ConvertUid(accountId),
					new ScoreListenerProxy(this, userProvider)));
			};
		}

		/// <summary>
		/// The competition form calls queryCompetitionScores and takes no player window argument.
		/// </summary>
		public RequestScoresTask(AndroidJavaObject leaderboard, int competitionStage, long rankFrom, long rankTo, int period, RalneVan.Android.Users.UserProvider userProvider, Guid? accountId)
		{
			Action = () =>
			{
				SdkAndroid.RunOnUiThread(() => leaderboard.Call(
					"queryCompetitionScores", 
					competitionStage,
					rankFrom,
					rankTo,
					period,
					AndroidHelper.ConvertUid(accountId),
					new ScoreListenerProxy(this, userProvider)));
			};
		}

		public void OnRequestSucceeded(IEnumerable<IScore> scores)
		{
			FinishSuccessfully(scores);
		}

		/// <summary>
		/// On failure, the task finishes unsuccessfully and carries the Java error text.
		/// </summary>
		public void OnRequestFailed(string errorMessage)
		{
			Finish(false, errorMessage);
		}
	}
}
