using System;
using RalneVan.src;
using UnityEngine;

namespace RalneVan.Login
{
    /// <summary>
    /// Accounts merge strategy.
    /// </summary>
    public enum AccountsMergeStrategy
    {
        /// <summary>
        /// No automatic action on conflict detection; an exception with an
        /// appropriate detailed information will be raised, however.
        /// </summary>
        None,

        /// <summary>
        /// The accounts in conflict will be silently relinked (old instance will
        /// be removed). Be aware, this may result in unexpected behaviour, and 
        /// as a result some user data or progress may be lost.
        /// </summary>
        Relink,

        // The names the game and the Android part use for the two strategies above.
        Manual = None,
        UseLocal = Relink,
    }

    /// <summary>
    /// Login listener.
    /// </summary>
    public interface ILoginListener
    {
        /// <summary>
        /// Invokes whenever user authentication was successfully completed.
        /// </summary>
        /// <param name="userProfile">User profile.</param>
        void OnUserAuthenticated(IUserProfile userProfile);

        /// <summary>
        /// Invokes whenever user signed out.
        /// </summary>
        void OnUserSignedOut();
    }

    /// <summary>
    /// Login manager.
    /// </summary>
    public interface ILoginManager
    {
        /// <summary>
        /// Determines whether user signed up.
        /// </summary>
        bool IsSignedUp { get; }

        /// <summary>
        /// Determines whether user was authenticated.
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// Determines whether user was authenticated by Facebook.
        /// </summary>
        bool IsAuthenticatedByFacebook { get; }

        /// <summary>
        /// User profile.
        /// </summary>
        IUserProfile UserProfile { get; }

        /// <summary>
        /// Authentication token.
        /// </summary>
        string AuthToken { get; }

        /// <summary>
        /// Authenticate by Facebook.
        /// </summary>
        /// <param name="userAccessToken">User access token.</param>
        /// <param name="mergeStrategy">Merge strategy.</param>
        IAuthenticationTask AuthenticateByFacebook(
            string userAccessToken,
            AccountsMergeStrategy mergeStrategy = AccountsMergeStrategy.None);

        /// <summary>
        /// Authenticate by Google Play Games.
        /// </summary>
        /// <param name="accessTokenProvider">Access token provider.</param>
        /// <param name="idTokenProvider">id token provider.</param>
        /// <param name="mergeStrategy">Merge strategy.</param>
        IAuthenticationTask AuthenticateByGooglePlayGames(
            IDataProvider<string> accessTokenProvider,
            IDataProvider<string> idTokenProvider,
            AccountsMergeStrategy mergeStrategy = AccountsMergeStrategy.None);

        /// <summary>
        /// Invoke this method to add login listener.
        /// </summary>
        /// <param name="listener">Login listener.</param>
        void AddListener(ILoginListener listener);

        /// <summary>
        /// Signs out.
        /// </summary>
        /// <remarks>
        /// Unlinks FB, Google+, and Game Center accounts and forget their access 
        /// tokens and user ids for further sign in/in app purchases validation.
        /// </remarks>
        void SignOut();

        /// <summary>
        /// Gets user avatar.
        /// </summary>
        /// <param name="placeholder">Placeholder image.</param>
        /// <returns>User avatar.</returns>
        Texture2D GetUserAvatar(Texture2D placeholder = null);
    }

    /// <summary>
    /// User Profile interface.
    /// </summary>
    public interface IUserProfile
    {
        #region Properties: Public

        /// <summary>
        /// User Id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Email.
        /// </summary>
        string Email { get; }

        /// <summary>
        /// First Name.
        /// </summary>
        string FirstName { get; }

        /// <summary>
        /// Last Name.
        /// </summary>
        string LastName { get; }

        /// <summary>
        /// Username.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// Gender.
        /// </summary>
        string Gender { get; }

        /// <summary>
        /// Age Range.
        /// </summary>
        int MinAge { get; }

        /// <summary>
        /// Birthday's Day.
        /// </summary>
        int BirthdayDay { get; }

        /// <summary>
        /// Birthday's Month.
        /// </summary>
        int BirthdayMonth { get; }

        /// <summary>
        /// Birthday's Year.
        /// </summary>
        int BirthdayYear { get; }

        #endregion
    }
}
