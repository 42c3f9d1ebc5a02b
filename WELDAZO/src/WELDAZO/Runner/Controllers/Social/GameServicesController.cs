using System;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Controllers.Social {
	/// <summary>
	/// Controller for google play and game center
	/// </summary>
	public class GameServicesController {
        /// <summary>
        /// Occurs when [login finished].
        /// </summary>
		public event Action<bool> LoginFinished = b => { };

		/// <summary>
		/// Checked before token fetch; without it sign-in still succeeds but tokens stay unset and
		/// LoginFinished reports false.
		/// </summary>
		public const string GetAccountsPermission = "android.permission.GET_ACCOUNTS";
		/// <summary>
		/// _busy stays true from Authenticate until a LoginFinished call, so Init during that time
		/// starts no second sign-in.
		/// </summary>
		private bool _busy, _gameCenterFailed;

        /// <summary>
        /// Gets a value indicating whether this instance is logged in.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is logged in; otherwise, <c>false</c>.
        /// </value>
		public bool IsLoggedIn { get; private set; }

		public string GPGAccessToken { get; private set; }
		public string GPGIdToken { get; private set; }
		public string GCUserId { get; private set; }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
		public string UserName { get { return UnityEngine.Social.Active.localUser.userName; } }

        /// <summary>
        /// Inits this instance.
        /// </summary>
		public void Init() {
			if (!_busy) Authenticate();
		}

		/// <summary>
		/// Unlocks achievements from save
		/// </summary>
		public void UnlockCompletedAchievements(AwardsController awardsController, IInventory inventory)
		{
			// Each award grants one achievement per level reached, levels 1 through RecievedLevel
			// inclusive; a level of 0 unlocks nothing.
			var infos = inventory.GetAllAwardProgress();
			foreach (var awardInfo in infos)
			{
				var data = awardInfo.Value;
				for (int i = 1; i <= data.RecievedLevel; i++)
				{
					UnlockAchievement(awardsController.GetAchievementKey(awardInfo.Key, i));
				}
			}
		}

		public void OnNewHighScore(int score, Action<bool> callback) {
			ReportScore("CgkIgLbJiJkcEAIQAA", score, callback);
		}

		private void ReportScore(string leaderboardId, long score, Action<bool> callback)
		{
			// When not signed in the callback still runs, with false, so callers always get an
			// answer.
			if (UnityEngine.Social.Active.localUser.authenticated)
			{
				UnityEngine.Social.ReportScore(score, leaderboardId, b => {
					if (!b) { /*login error*/ }
					callback.Dispatch(b);
				});
			}
			else
			{
				callback.Dispatch(false);
			}
		}
        
		public void UnlockAchievement(string achievementID) {
			// Progress 100 unlocks the achievement fully; when not signed in the call is silently
			// skipped.
			if (UnityEngine.Social.Active.localUser.authenticated) {
				UnityEngine.Social.ReportProgress(achievementID, 100, b => {
					if (!b) { /*login error*/  }
				});
			}
		}

        /// <summary>
        /// Authenticates this instance.
        /// </summary>
		public void Authenticate() {
			_busy = true;

			// The platform must be initialized and activated before Social.Active refers to Play
			// Games for the Authenticate call below.
			GooglePlayGames.PlayGamesPlatform.InitializeInstance(GooglePlayGames.BasicApi.PlayGamesClientConfiguration.DefaultConfiguration);
			// Activate the Google Play Games platform
			GooglePlayGames.PlayGamesPlatform.Activate();
			UnityEngine.Social.Active.localUser.Authenticate(b => {
				// Reads the local user state again instead of trusting the callback flag.
				if (UnityEngine.Social.localUser.authenticated) {
					if (CheckGetAccountsPermission()) {
						// Both fetches are nested so the properties and IsLoggedIn are set
						// together only after the id token arrives.
						GooglePlayGames.PlayGamesPlatform.Instance.FetchAccessToken(accessToken => {
							GooglePlayGames.PlayGamesPlatform.Instance.FetchIdToken(idToken => {
								_busy = false;
								GPGAccessToken = accessToken;
								GPGIdToken = idToken;
								IsLoggedIn = true;

								// IsLoggedIn is already true here even when one token is null; the
								// event argument alone reports whether both tokens came back.
								LoginFinished(accessToken != null && idToken != null);
							});
						});
					}
					else {
						_busy = false;
						LoginFinished(false);
					}
				} else {
					_busy = false;
					LoginFinished(false);
				}
			});
		}

        /// <summary>
        /// Requests the premission.
        /// </summary>
        /// <param name="permission">The permission.</param>
		public static void RequestPremission(string permission) {
			var permissionManager = new AndroidJavaClass("net.sanukin.PermissionManager");
			permissionManager.CallStatic("requestPermission", permission);
		}

        /// <summary>
        /// Checks the get accounts permission.
        /// </summary>
        /// <returns></returns>
		public static bool CheckGetAccountsPermission() {
			var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity");
			using (var compatCheckClass = new AndroidJavaObject("android.support.v4.content.ContextCompat")) {
				var permissionCheckResult = compatCheckClass.CallStatic<int>("checkSelfPermission", activity, GetAccountsPermission);
				// A negative result is read as denied; zero or above counts as granted.
				if (permissionCheckResult < 0) {
					return false;
				}
				return true;
			}
		}


	}
}
