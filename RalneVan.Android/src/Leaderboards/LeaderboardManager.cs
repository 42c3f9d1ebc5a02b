/*
 * Implements ILeaderboardManager over a Java manager object. Leaderboards arrive in two steps:
 * RequestLeaderboards asks Java to refresh them, and when Java reports back, the task reads the
 * current list through GetLeaderboards. GetLeaderboards wraps each Java object in a Leaderboard.
 * Score reports start an AsyncTask whose listener proxy is completed from Java. The two user
 * providers built in the constructor are shared by every Leaderboard created here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using RalneVan.Accounts;
using RalneVan.Android.Users;
using RalneVan.Leaderboards;
using UnityEngine;
using UserManager = RalneVan.Android.Users.UsersManager;

namespace RalneVan.Android.Leaderboards
{
	internal sealed class LeaderboardManager : ILeaderboardManager
	{
		#region Constructor

		[NotNull]
		private readonly AndroidJavaObject _manager;

		[NotNull]
		private readonly Impl.Users.IUsersAvatarsManager _avatarsManager;

		private readonly UserProvider _userProvider;

		private readonly UserProvider _localUserProvider;

		public LeaderboardManager([NotNull] AndroidJavaObject manager, [NotNull] UserManager usersManager, [NotNull] IAccountManager accountManager, [NotNull] Impl.Users.IUsersAvatarsManager avatarsManager)
		{
			_manager = manager;

			_avatarsManager = avatarsManager;

			// The general provider maps a Java user object through the users manager and gives
			// null for a null object.
			_userProvider = new UserProvider (o => o != null ? usersManager.UpdateUser(o) : null);

			// The local provider ignores its argument and returns the main account's user as read
			// at call time.
			_localUserProvider = new UserProvider (o => accountManager.MainAccount.User);
		}

		#endregion


		[NotNull]
		public ITask<IEnumerable<ILeaderboard>> RequestLeaderboards(Guid? accountId = null)
		{
			var task = new RequestLeaderboardsTask (this);

			task.Action = delegate
			{
				// The Java query runs on the UI thread, and the task itself is the listener, so
				// Java's callback finishes it.
				SdkAndroid.RunOnUiThread (delegate
				{
					_manager.Call(
						"queryLeaderboards", 
						AndroidHelper.ConvertUid(accountId),
						new AsyncTaskListenerProxy((IAsyncTaskListener)task));					
				});
			};

			task.Start ();

			return task;
		}

		[NotNull]
		public IEnumerable<ILeaderboard> GetLeaderboards()
		{
			AndroidJavaObject jArray = _manager.Call<AndroidJavaObject>("getLeaderboards");

			ILeaderboard[] result = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(jArray.GetRawObject())
			                                        	.Select(x => new Leaderboard(x, _userProvider, _localUserProvider, _avatarsManager))
			                                        	.ToArray();
			
			// Only the array reference is released; the element objects stay with the new
			// Leaderboard wrappers.
			jArray.Dispose();

			return result;
		}

		public ILeaderboard GetLeaderboardById(string id)
		{
			// Returns null in three cases: Java reports no such identifier, the lookup gives null,
			// or the wrapper holds a null JNI reference (that wrapper is disposed first).
			if (!_manager.Call<bool>("checkLeaderboardByIdentifier", id)) return null;

			var proxy = _manager.Call<AndroidJavaObject>("getLeaderboardByIdentifier", id);

			if (proxy == null) return null;

			if (proxy.GetRawObject() == IntPtr.Zero)
			{
				proxy.Dispose();
				
				return null;
			}

			return new Leaderboard(proxy, _userProvider, _localUserProvider, _avatarsManager);
		}

		public ITask ReportScoreToLeaderboards(float score, IEnumerable<ILeaderboard> leaderboards, Guid? accountId = null)
		{
			// Every item must be this class's Leaderboard, or the cast throws InvalidCastException
			// when ToArray runs.
			var javaLeaderboars = leaderboards.Cast<Leaderboard>().Select(x => x.Internal).ToArray();

			return new AsyncTask
			{
				Action = t => _manager.Call(
					"reportScoreToLeaderboards",
					score,
					javaLeaderboars,
					AndroidHelper.ConvertUid(accountId), 
					new AsyncTaskListenerProxy(t))
			}.Start ();
		}

		public ITask ReportCompetitionScore(float score, ILeaderboard leaderboard, int period, Guid? accountId = null)
		{
			var javaLeaderboard = ((Leaderboard) leaderboard).Internal;

			return new AsyncTask
			{
				Action = t => _manager.Call(
					"reportCompetitionScore",
					score,
					javaLeaderboard,
					period,
					AndroidHelper.ConvertUid(accountId), 
					new AsyncTaskListenerProxy(t))
			}.Start ();
		}
	}
}
