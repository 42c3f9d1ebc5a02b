/*
 * Builds the SDK's managers on the local server. Init records a url and answers on MessageQueue,
 * and it reads the device account first, so the account exists before Initialized turns true. Each
 * getter creates its manager on the first call and returns that same instance afterwards. The
 * cloud save, leaderboard and competition managers all receive the one account manager from
 * GetAccountManager. The account manager reads Initialized through a delegate, so it sees the
 * flag's current value rather than its value at creation.
 */
using System;
using RalneVan.Accounts;
using RalneVan.Achievements;
using RalneVan.Chats;
using RalneVan.CloudSave;
using RalneVan.Competitions;
using RalneVan.Default.Accounts;
using RalneVan.Default.Achievements;
using RalneVan.Default.Chats;
using RalneVan.Default.CloudSave;
using RalneVan.Default.Competitions;
using RalneVan.Default.Events;
using RalneVan.Default.Gifts;
using RalneVan.Default.IAP;
using RalneVan.Default.Leaderboards;
using RalneVan.Default.Login;
using RalneVan.Default.Push;
using RalneVan.Default.Reachability;
using RalneVan.Default.RemoteContent;
using RalneVan.Default.Server;
using RalneVan.Default.Users;
using RalneVan.Events;
using RalneVan.Gifts;
using RalneVan.IAP;
using RalneVan.Impl;
using RalneVan.Leaderboards;
using RalneVan.Login;
using RalneVan.Push;
using RalneVan.Reachability;
using RalneVan.RemoteContent;
using RalneVan.Users;

namespace RalneVan.Default
{
    /// <summary>
    /// The SDK in the editor and on every platform without an assembly of its own: no device SDK and
    /// no maker's server here, so its managers answer from the local server (Server/LocalServer)
    /// and the test store. Platform resolves it as this assembly's ISdk; each manager is made on
    /// first request and kept.
    /// </summary>
    public class SdkDefault : ISdk
    {
        /// <summary>
        /// Holds the url that Init chose: its argument, or the URL from the settings when the
        /// argument is null.
        /// </summary>
        private string _url;

        private IEventTracker _eventTracker;
        private IContentManager _contentManager;
        private IInAppPurchaseManager _inAppPurchaseManager;
        private IAccountManager _accountManager;
        private ILoginManager _loginManager;
        private IUsersManager _usersManager;
        private IGiftManager _giftManager;
        private IChatsManager _chatsManager;
        private IPushManager _pushManager;
        private ICloudSaveManager _cloudSaveManager;
        private IAchievementManager _achievementManager;
        private ILeaderboardManager _leaderboardManager;
        private ICompetitionManager _competitionManager;
        private IDeviceInfo _deviceInfo;
        private IReachabilityManager _reachabilityManager;

        public SdkDefault()
        {
            Timeout = 30;
        }

        #region ISdk

        public float Timeout { get; set; }

        public bool Initialized { get; private set; }

        public Guid? DeviceId
        {
            // Reading this goes through AccountsServer.Current, which loads accounts.json, or
            // creates and saves a new device id and account on the first run.
            get { return AccountsServer.Current.DeviceId; }
        }

        /// <summary>
        /// A null url is taken from the SDK's settings (SettingsAttribute); with none there, the SDK
        /// runs on the local server alone. The token is not checked here: the local server takes any.
        /// </summary>
        public ITask Init(string apiToken, string url = null)
        {
            // The ?? falls back to the settings only for null, so an empty string passed in is
            // kept as given.
            _url = url ?? SettingsAttribute.Instance(typeof(SdkDefault)).URL;
            return LocalServer.Answer(() =>
            {
                // Touching DeviceAccount loads or creates the device account before the flag is
                // set, so later manager calls find an account in place.
                var account = AccountsServer.Current.DeviceAccount;
                // This is set on a MessageQueue pass, so code that checks Initialized right after
                // Init returns sees false until the task finishes.
                Initialized = true;
                Log.I("SDK initialized on the local server; account " + account);
            });
        }

        /// <summary>
        /// The ?? assignment creates the manager on the first call and stores it, so later calls
        /// return the same instance; every getter below follows this pattern.
        /// </summary>
        public IEventTracker GetEventTracker()
        {
            return _eventTracker ?? (_eventTracker = new EventTrackerDefault());
        }

        public IContentManager GetContentManager()
        {
            return _contentManager ?? (_contentManager = new ContentManagerDefault());
        }

        public IInAppPurchaseManager GetInAppPurchaseManager()
        {
            return _inAppPurchaseManager ?? (_inAppPurchaseManager = new InAppPurchaseManagerDefault());
        }

        public IAccountManager GetAccountManager()
        {
            // The lambda lets the account manager read Initialized whenever it needs to, so it
            // sees Init finish even if it was made before Init.
            return _accountManager ?? (_accountManager = new AccountManagerDefault(() => Initialized));
        }

        public ILoginManager GetLoginManager()
        {
            return _loginManager ?? (_loginManager = new LoginManagerDefault());
        }

        public IUsersManager GetUsersManager()
        {
            return _usersManager ?? (_usersManager = new UsersManagerDefault());
        }

        public IGiftManager GetGiftManager()
        {
            return _giftManager ?? (_giftManager = new GiftManagerDefault());
        }

        public IChatsManager GetChatsManager()
        {
            return _chatsManager ?? (_chatsManager = new ChatsManagerDefault());
        }

        public IPushManager GetPushManager()
        {
            return _pushManager ?? (_pushManager = new PushManagerDefault());
        }

        public ICloudSaveManager GetCloudSaveManager()
        {
            // Going through GetAccountManager gives cloud saves the same account manager instance
            // that leaderboards and competitions use.
            return _cloudSaveManager ?? (_cloudSaveManager = new CloudSaveManagerDefault(GetAccountManager()));
        }

        public IAchievementManager GetAchievementManager()
        {
            return _achievementManager ?? (_achievementManager = new AchievementManagerDefault());
        }

        public ILeaderboardManager GetLeaderboardManager()
        {
            return _leaderboardManager ?? (_leaderboardManager = new LeaderboardManagerDefault(GetAccountManager()));
        }

        public ICompetitionManager GetCompetitionManager()
        {
            return _competitionManager ?? (_competitionManager = new CompetitionManagerDefault(GetAccountManager()));
        }

        public IDeviceInfo GetDeviceInfo()
        {
            return _deviceInfo ?? (_deviceInfo = new DeviceInfo());
        }

        public IReachabilityManager GetReachabilityManager()
        {
            return _reachabilityManager ?? (_reachabilityManager = new ReachabilityManagerDefault());
        }

        public IVersionInfo GetVersionInfo()
        {
            // Not stored in a field: each call asks VersionInfoAttribute.Instance again.
            return VersionInfoAttribute.Instance(typeof(SdkDefault));
        }

        #endregion
    }
}
