using System.Collections.Generic;
using RalneVan.Default.Server;
using RalneVan.Login;
using RalneVan.src;
using UnityEngine;

namespace RalneVan.Default.Login
{
    /// <summary>
    /// Sign-in with a social identity on the local server (AccountsServer): the identity is linked
    /// to the device's account and the player is signed in with it, across runs, until SignOut.
    /// Google Play Games sign-in is not on this platform.
    /// </summary>
    internal class LoginManagerDefault : ILoginManager
    {
        private const string Facebook = "facebook:";

        private readonly List<ILoginListener> _listeners = new List<ILoginListener>();

        public bool IsSignedUp
        {
            get { return IsAuthenticated; }
        }

        public bool IsAuthenticated
        {
            get { return AccountsServer.Current.SignedInWith != null; }
        }

        public bool IsAuthenticatedByFacebook
        {
            get { return IsAuthenticated && AccountsServer.Current.SignedInWith.StartsWith(Facebook); }
        }

        public IUserProfile UserProfile
        {
            get { return IsAuthenticated ? new UserProfile { Id = AccountsServer.Current.DeviceAccount.ToString() } : null; }
        }

        public string AuthToken
        {
            get { return null; }
        }

        /// <summary>
        /// An identity held by another account is taken over with Relink (UseLocal), and refused with
        /// None (Manual) as an accounts conflict.
        /// </summary>
        public IAuthenticationTask AuthenticateByFacebook(string userAccessToken, AccountsMergeStrategy mergeStrategy = AccountsMergeStrategy.None)
        {
            var task = new AuthenticationTask();
            task.Action = () => MessageQueue.Instance.PostAction(() =>
            {
                var identity = Facebook + userAccessToken;
                try
                {
                    var other = AccountsServer.Link(identity, AccountsServer.Current.DeviceAccount, mergeStrategy == AccountsMergeStrategy.Relink);
                    if (other != null)
                    {
                        task.Finish(false, "Accounts conflict: the Facebook user belongs to account " + other);
                        return;
                    }
                }
                catch (Refusal refusal)
                {
                    task.Finish(false, refusal.Message);
                    return;
                }
                AccountsServer.Current.SignedInWith = identity;
                AccountsServer.Save();
                task.FinishSuccessfully();
                foreach (var listener in _listeners.ToArray()) { listener.OnUserAuthenticated(UserProfile); }
            });
            task.Start();
            return task;
        }

        public IAuthenticationTask AuthenticateByGooglePlayGames(IDataProvider<string> accessTokenProvider, IDataProvider<string> idTokenProvider, AccountsMergeStrategy mergeStrategy = AccountsMergeStrategy.None)
        {
            var task = new AuthenticationTask();
            task.Action = () => task.Finish(false, "Google Play Games is not on this platform");
            task.Start();
            return task;
        }

        public void AddListener(ILoginListener listener)
        {
            _listeners.Add(listener);
        }

        /// <summary>
        /// Unlinks the identity signed in with from the account and forgets it.
        /// </summary>
        public void SignOut()
        {
            if (IsAuthenticated) { AccountsServer.Current.Links.Remove(AccountsServer.Current.SignedInWith); }
            AccountsServer.Current.SignedInWith = null;
            AccountsServer.Save();
            foreach (var listener in _listeners.ToArray()) { listener.OnUserSignedOut(); }
        }

        public Texture2D GetUserAvatar(Texture2D placeholder = null)
        {
            return placeholder;
        }
    }
}
