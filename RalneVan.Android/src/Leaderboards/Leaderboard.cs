/*
 * Adapts a Java leaderboard object to ILeaderboard. The constructor reads every descriptive
 * property from Java once, and the request methods build tasks that query the Java object on the
 * UI thread. Score lists are passed to the base class's RegisterAvatars when their task finishes,
 * but single-score requests are not. Two user providers are kept: one resolves the owners of
 * arbitrary scores and one resolves the local player.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Android.Users;
using RalneVan.Impl.Users;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;
using UnityEngine;

namespace RalneVan.Android.Leaderboards
{
	internal sealed class Leaderboard : LeaderboardBase, ILeaderboard
	{
		private readonly AndroidJavaObject _leaderboard;
		
		private readonly UserProvider _userProvider;
		
		private readonly UserProvider _localUserProvider;

		public Leaderboard(AndroidJavaObject leaderboard, UserProvider userProvider, UserProvider localUserProvider, IUsersAvatarsManager avatarsManager)
			: base(avatarsManager)
		{
			_leaderboard = leaderboard;
			
			Identifier = _leaderboard.Call<string>("getIdentifier");

			Title = _leaderboard.Call<string>("getTitle");
			
			Scope = AndroidHelper.FromAndroidEnum<TimeScope>(_leaderboard.Call<AndroidJavaObject>("getScope"));

			StartDate = AndroidHelper.ConvertDateTime(_leaderboard.Call<AndroidJavaObject>("getStartDate"), default(DateTime));

			CurrentPeriod = _leaderboard.Call<int>("getCurrentPeriod");

			CurrentPeriodEnd = AndroidHelper.ConvertDateTime(_leaderboard.Call<AndroidJavaObject>("getCurrentPeriodEnd"), default(DateTime));

			CurrentPeriodRemainingTime = _leaderboard.Call<int>("getCurrentPeriodRemainingTime");

			SortOrder = AndroidHelper.FromAndroidEnum<SortOrder>(_leaderboard.Call<AndroidJavaObject>("getSortOrder"));

			FriendsOnly = _leaderboard.Call<bool>("getFriendsOnly");

			SafeTime = _leaderboard.Call<int>("getSafeTime");

			// Only the time zone's ID string is kept, not the Java time zone object.
			TimeZone = _leaderboard.Call<AndroidJavaObject>("getTimeZone").Call<string>("getID");

			_userProvider = userProvider;
			_localUserProvider = localUserProvider;
		}
		

		public AndroidJavaObject Internal
		{
			get { return _leaderboard; }
		}

		/// <summary>
		/// Rank requests resolve users through the local user provider. The task completes with the
		/// first returned score, or with null when Java returns no rank.
		/// </summary>
		[NotNull]
		public ITask<IScore> RequestBestPlayerScore(int period = -1, Guid? accountId = null)
		{
			var task = new RequestRankTask(_leaderboard, period, -1, _localUserProvider, accountId);
			task.Start();
			return task;
		}

		[NotNull]
		public ITask<IScore> RequestBestPlayerCompetitionScore(int competitionStage, int period = -1, Guid? accountId = null)
		{
			var task = new RequestRankTask(_leaderboard, period, competitionStage, _localUserProvider, accountId);
			task.Start();
			return task;
		}

		[NotNull]
		public ITask<IEnumerable<IScore>> RequestScores(long rankFrom = -1, long rankTo = -1, int period = -1, long player_window = -1, Guid? accountId = null)
		{
			var task = new RequestScoresTask(_leaderboard, rankFrom, rankTo, period, player_window, _userProvider, accountId);
			// When the task finishes, its Result is passed to RegisterAvatars so the base class
			// can register avatars for the users in the list.
			task.NotifyWhenFinished(t => RegisterAvatars(t.Result));
			task.Start();
			return task;
		}

		[NotNull]
		public ITask<IEnumerable<IScore>> RequestCompetitionScores(int competitionStage, long rankFrom = -1, long rankTo = -1, int period = -1, Guid? accountId = null)
		{
			var task = new RequestScoresTask(_leaderboard, competitionStage, rankFrom, rankTo, period, _userProvider, accountId);
			task.NotifyWhenFinished(t => RegisterAvatars(t.Result));
			task.Start();
			return task;
		}



		/// <summary>
		/// These explicit interface members expose the values set on the base class through
		/// ILeaderboard.
		/// </summary>
		string ILeaderboard.Identifier
		{
			get { return Identifier; }
		}
		
		TimeScope ILeaderboard.Scope
		{
			get { return Scope; }
		}
		
		DateTime ILeaderboard.CurrentPeriodEnd
		{
			get { return CurrentPeriodEnd; }
		}
	}
}
