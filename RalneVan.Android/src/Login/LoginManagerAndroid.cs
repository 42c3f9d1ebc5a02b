/*
 * Wraps an Android Java login manager behind ILoginManager and forwards queries and sign-out to
 * Java calls. Sign-up state comes from whether Java reports a non-empty user id. Authentication
 * requests go through CreateAuthenticationTask, which returns the registry's task for that method
 * if one exists, or creates and starts a new one. When a new task finishes,
 * OnAuthenticationFinished updates the flags of succeeded methods and the token, and registers the
 * user's avatar URL.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Impl.Common;
using RalneVan.Impl.Users;
using RalneVan.Login;
using RalneVan.Login.Impl;
using RalneVan.src;
using UnityEngine;

namespace RalneVan.Android.Login
{
	internal class LoginManagerAndroid : ILoginManager
	{
		private readonly AndroidJavaObject _manager;
		private readonly IUsersAvatarsManager _avatarsManager;
		private readonly LoginListenerProxy _listenerProxy = new LoginListenerProxy();

		/// <summary>
		/// Bit flags of methods whose tasks succeeded. Each method is set with |= and cleared with
		/// &amp;= ~, so one method's failure leaves the others set.
		/// </summary>
		private AuthMethod _authenticatedBy;

		public LoginManagerAndroid([NotNull] AndroidJavaObject manager, [NotNull] IUsersAvatarsManager avatarsManager)
		{
			Log.D("LoginManagerAndroid created");
			_manager = manager;
			_avatarsManager = avatarsManager;
			// The proxy is handed to Java once here, and listeners added later through AddListener
			// join the same proxy.
			_manager.Call("init", _listenerProxy);
		}

		private AndroidJavaObject InternalProfile
		{
			// Yields null until a user id exists, so UserProfile returns null and GetUserAvatar
			// passes a null id before sign-up.
			get { return IsSignedUp ? _manager.Call<AndroidJavaObject>("getUserProfile") : null; }
		}

		#region ILoginManager

		public bool IsSignedUp
		{
			get
			{
				string id = _manager.Call<string>("getUserId");
				return !string.IsNullOrEmpty(id);
			}
		}

		public bool IsAuthenticated
		{
			get { return _authenticatedBy != AuthMethod.None; }
		}

		public bool IsAuthenticatedByFacebook
		{
			get { return (_authenticatedBy & AuthMethod.Facebook) != AuthMethod.None; }
		}

		public IUserProfile UserProfile
		{
			get { return ConvertUserProfile(InternalProfile); }
		}

		public string AuthToken { get; private set; }

		public IAuthenticationTask AuthenticateByFacebook(string userAccessToken,
			AccountsMergeStrategy mergeStrategy = default(AccountsMergeStrategy))
		{
			return CreateAuthenticationTask(AuthMethod.Facebook,
				() => AuthenticationTask.ByFacebook(_manager, userAccessToken, mergeStrategy));
		}

		public IAuthenticationTask AuthenticateByGooglePlayGames(IDataProvider<string> accessTokenProvider,
			IDataProvider<string> idTokenProvider,
			AccountsMergeStrategy mergeStrategy = default(AccountsMergeStrategy))
		{
			return CreateAuthenticationTask(AuthMethod.GooglePlayGames,
				() => new GooglePlayGamesAuthenticationTask(_manager, accessTokenProvider, idTokenProvider, mergeStrategy));
		}

		public void SignOut()
		{
			AuthToken = null;
			_authenticatedBy = AuthMethod.None;
			_manager.Call("logout");
		}

		public void AddListener(ILoginListener listener)
		{
			_listenerProxy.Add(listener);
		}

		public Texture2D GetUserAvatar(Texture2D placeholder = null)
		{
			AndroidJavaObject user = InternalProfile;
			var userId = user == null ? null : user.Call<string>("getUserId");
			return _avatarsManager.GetLocalUserAvatar(userId, placeholder);
		}

		#endregion

		public static IUserProfile ConvertUserProfile(AndroidJavaObject obj)
		{
			return obj == null
				? null
				: new UserProfile
				{
					Id = obj.Call<string>("getUserId"),
					Email = obj.Call<string>("getEmail"),
					FirstName = obj.Call<string>("getFirstName"),
					LastName = obj.Call<string>("getLastName"),
					Username = obj.Call<string>("getNick"),
					Gender = obj.Call<string>("getGender"),
					MinAge = obj.Call<int>("getMinAge"),
					BirthdayDay = obj.Call<int>("getBirthdayDay"),
					BirthdayMonth = obj.Call<int>("getBirthdayMonth"),
					BirthdayYear = obj.Call<int>("getBirthdayYear"),
				};
		}

		private IAuthenticationInternalTask CreateAuthenticationTask(AuthMethod authMethod,
			Func<IAuthenticationInternalTask> creator)
		{
			// A task already held for this method is returned as is. The creator is not invoked,
			// and no second finish callback is attached.
			IAuthenticationInternalTask task = AuthTaskRegistry.Instance.Get(authMethod);
			if (task == null)
			{
				task = creator.Invoke();
				// Only tasks created here get this callback, which updates _authenticatedBy and
				// AuthToken.
				task.NotifyWhenFinished(t => OnAuthenticationFinished(t, authMethod));
				task.Start();
			}
			return task;
		}

		private void OnAuthenticationFinished(ITask task, AuthMethod method)
		{
			Log.V("OnAuthenticationFinished(" + task + ", " + method + ")");

			if (task.Success)
			{
				_authenticatedBy |= method;

				AuthToken = _manager.Call<string>("getUserToken");
				// A success is expected to leave Java holding a non-empty token.
				Assert.Is(!string.IsNullOrEmpty(AuthToken));

				AndroidJavaObject user = InternalProfile;
				if (user != null)
				{
					var userId = user.Call<string>("getUserId");
					var avatarUrl = user.Call<string>("getAvatarUrl");
					// The avatar is registered only when a profile is available after success.
					var avatarUpdated = AndroidHelper.ConvertDateTime(user.Call<AndroidJavaObject>("getAvatarUpdatedAt"));
					_avatarsManager.RegisterLocalUserAvatarUrl(userId, avatarUrl, avatarUpdated);
				}
			}
			else
			{
				// With Facebook and GooglePlayGames both set, a failed GooglePlayGames task leaves
				// Facebook set, so IsAuthenticated stays true, yet AuthToken is still cleared.
				_authenticatedBy &= ~method;
				AuthToken = null;
			}
		}
	}
}
