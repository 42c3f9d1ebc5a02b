/*
 * Static entry point that forwards every call to one ISdk object taken from SdkInstance.Sdk.
 * Callers run Init first: it creates the MessageQueue, starts the SDK's initialization and keeps
 * the returned task. The manager properties ask the SDK for the matching manager each time they
 * are read and store nothing here.
 */
namespace RalneVan
{
    using System;
    using Android;
    using Chats;
    using RemoteContent;
    using Events;
    using Gifts;
    using Leaderboards;
    using CloudSave;
    using Competitions;
    using Achievements;
    using Accounts;
    using Users;
    using Reachability;
    using Push;
    using IAP;

    public static class SdkMain
    {
        /// <summary>
        /// Read once when the class is first used; every member of the class goes through this same
        /// object.
        /// </summary>
        private static ISdk _sdk = SdkInstance.Sdk;
        /// <summary>
        /// The value is stored by the SDK object, not by this class.
        /// </summary>
        public static float Timeout
        {
            get { return  _sdk.Timeout; }
            set { _sdk.Timeout = value; }
        }

        public static bool Initialized
        {
            get { return _sdk.Initialized; }
        }

        /// <summary>
        /// Null until one of the Init overloads runs; each later Init call replaces it with the
        /// newest task.
        /// </summary>
        public static ITask InitializationTask { get; private set; }

        /// <summary>
        /// Same as Init(apiToken, url) with a null url.
        /// </summary>
        public static ITask Init(string apiToken)
        {
            // The message queue is set up before _sdk.Init is called, and again on every call.
            MessageQueue.CreateMessageQueue();
            InitializationTask = _sdk.Init(apiToken, null);
            return InitializationTask;
        }

        /// <summary>
        /// Each read calls the SDK's getter again; whether it returns the same object each time
        /// depends on the SDK.
        /// </summary>
        public static IEventTracker Events
        {
            get { return _sdk.GetEventTracker(); }
        }

        public static IInAppPurchaseManager IAP
        {
            get { return _sdk.GetInAppPurchaseManager(); }
        }

        public static IContentManager Content
        {
            get { return _sdk.GetContentManager(); }
        }

        public static IAccountManager Accounts
        {
            get { return _sdk.GetAccountManager(); }
        }

        public static RalneVan.Login.ILoginManager Login
        {
            get { return _sdk.GetLoginManager(); }
        }

        public static IUsersManager Users
        {
            get { return _sdk.GetUsersManager(); }
        }

        public static IGiftManager Gifts
        {
            get { return _sdk.GetGiftManager(); }
        }

        public static IChatsManager Chats
        {
            get { return _sdk.GetChatsManager(); }
        }

        public static IPushManager Push
        {
            get { return _sdk.GetPushManager(); }
        }

        public static ICloudSaveManager CloudSaves
        {
            get { return _sdk.GetCloudSaveManager(); }
        }

        public static IAchievementManager Achievements
        {
            get { return _sdk.GetAchievementManager(); }
        }

        public static ILeaderboardManager Leaderboards
        {
            get { return _sdk.GetLeaderboardManager(); }
        }

        public static ICompetitionManager Competitions
        {
            get { return _sdk.GetCompetitionManager(); }
        }

        public static IReachabilityManager Reachability
        {
            get { return _sdk.GetReachabilityManager(); }
        }

        public static IDeviceInfo DeviceInfo
        {
            get { return _sdk.GetDeviceInfo(); }
        }

        public static IVersionInfo VersionInfo
        {
            get { return _sdk.GetVersionInfo(); }
        }

        /// <summary>
        /// Nullable, so it can be null when the SDK has no device id.
        /// </summary>
        public static Guid? DeviceId
        {
            get { return _sdk.DeviceId; }
        }

        public static ITask Init(string apiToken, string url)
        {
            MessageQueue.CreateMessageQueue();
            // The url is passed through as given; the one-argument overload passes null here.
            InitializationTask = _sdk.Init(apiToken, url);
            return InitializationTask;
        }
    }
}
