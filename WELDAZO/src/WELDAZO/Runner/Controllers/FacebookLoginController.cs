/*
 * Wraps Facebook login for the runner. It starts a login through the injected helper, waits until
 * a usable access token exists, and reports the outcome through LoginFinished. Success from either
 * a user-started login or the helper's own LoggedIn event ends with IsLoggedIn set, and the
 * friends count is sent to stats.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using RalneVan;
using RalneVan.Facebook;
using static RalneVan.SdkMain;
using strange.extensions.injector.api;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
	public class FacebookLoginController
	{
		[Inject] public IRunnerFacebookHelper RunnerFaceBookHelper { private get; set; }
		[Inject] public IRootUIViewManager ViewManager { private get; set; }
		[Inject] public StatsSender StatsSender { private get; set; }

		public event Action<bool> LoginFinished;
		
		public bool IsLoggedIn { get; private set; }
		/// <summary>
		/// Null when there is no token, when its string is empty, or when it equals the
		/// NOT_USED_ON_IOS_FACEBOOK marker. Callers therefore only get a token string that is none
		/// of these.
		/// </summary>
		public string AccessToken
		{
			get
			{
				Facebook.Unity.AccessToken currentToken = Facebook.Unity.AccessToken.CurrentAccessToken;
				return currentToken == null || string.IsNullOrEmpty(currentToken.TokenString) || currentToken.TokenString == "NOT_USED_ON_IOS_FACEBOOK" ? null : currentToken.TokenString;
			}
		}

		public void Init()
		{
			if (!Application.isPlaying)
				return;
			RunnerFaceBookHelper.Init();
			RunnerFaceBookHelper.LoggedIn += OnLoggedIn;
		}

		/// <summary>
		/// When offline, the no-internet popup is shown and failure is reported at once. Otherwise
		/// the loading modal stays up until OnFacebookLoginFinished, and a second handler reports
		/// the result to stats as success, cancel or the error message. A user who is already
		/// logged in is reported as a success once a token exists.
		/// </summary>
		public void TryToLoginFacebook(string location)
		{
			if (!FB.IsLoggedIn)
			{
				if (!Reachability.IsHostReachable("https://www.facebook.com/"))
				{
					AlarmNoInternet();
					LoginFinished.Dispatch(false);
					return;
				}

				ViewManager.ShowModal<LoadingPopupView>();
				RunnerFaceBookHelper
					.Login()
					.NotifyWhenFinished(OnFacebookLoginFinished)
					.NotifyWhenFinished(task =>
					{
						StatsSender.FBLoginAction(task.Success, task.Success ? "Successed" : task.Canceled ? "Canceled" : task.ErrorMessage, location);
					});
			}
			else
			{
				WaitForValidToken(() =>
				{
					IsLoggedIn = true;
					LoginFinished.Dispatch(true);
				});
			}
		}

		public void RequestFriendsCount(Action onComplete)
		{
			if (FB.IsLoggedIn)
			{
				// The count comes from summary.total_count and stays 0 if either key is missing.
				// onComplete runs only when logged in, after the request returns.
				FB.API("/me/friends", HttpMethod.GET, result =>
				{
					int res = 0;
					var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
					if (dict != null && dict.ContainsKey("summary"))
					{
						var summary = (Dictionary<string, object>)dict["summary"];
						if (summary.ContainsKey("total_count"))
						{
							res = Convert.ToInt32(summary["total_count"]);
						}
					}

					StatsSender.OnFacebookFriendsUpdate(res);

					onComplete.Dispatch();
				});
			}
		}

		private void OnLoggedIn()
		{
			// Unsubscribes first, so this handles only one login event. LoginFinished then waits
			// for both the token and the friends count.
			RunnerFaceBookHelper.LoggedIn -= OnLoggedIn;
			WaitForValidToken(() =>
			{
				RequestFriendsCount(() =>
				{
					IsLoggedIn = true;
					LoginFinished.Dispatch(true);
				});
			});
		}

		private void OnFacebookLoginFinished(IFacebookRequestTask task)
		{
			ViewManager.HideModal<LoadingPopupView>();
			if (task.Success)
			{
				WaitForValidToken(() =>
				{
					IsLoggedIn = true;
					LoginFinished.Dispatch(true);
					RequestFriendsCount(null);
				});
			}
			else if (task.Canceled)
			{
				LoginFinished.Dispatch(false);
			}
			else
			{
				var modal = ViewManager.ShowModal<MessagePopupView>();
				modal.SetLocalizationIds("MESSAGE_TITLE_ERROR", "MESSAGE_FACEBOOK_LOGIN_ERROR");
				LoginFinished.Dispatch(false);
			}
		}

		/// <summary>
		/// Runs the action at once if a token exists. Otherwise it re-posts itself to the message
		/// queue until a token appears, with no limit on attempts.
		/// </summary>
		private void WaitForValidToken(Action action)
		{
			if (AccessToken == null)
			{
				Action act = null;
				act = () =>
				{
					if (AccessToken == null)
						MessageQueue.Instance.PostAction(act);
					else
					{
						action();
					}
				};
				act();
			}
			else
			{
				action();
			}
		}

		private void AlarmNoInternet()
		{
			var modal = ViewManager.ShowModal<MessagePopupView>();
			modal.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
		}
	}
}
