/*
 * Wraps the Java SDK singleton for the current Unity activity and hands out C# wrappers around the
 * managers it holds. Each public getter fetches the Java manager by its getter name through
 * Manager, wraps it on first request and returns that same wrapper afterwards. Managers that
 * others depend on (avatars, users, accounts, leaderboards) are built through private lazy
 * properties, so one UsersManager and one avatars manager are shared by every wrapper that needs
 * them. The constructor stores the instance in a static field, and the static GetAccount needs
 * that to have run.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Accounts;
using RalneVan.Achievements;
using RalneVan.Android.Accounts;
using RalneVan.Android.Achievements;
using RalneVan.Android.Chats;
using RalneVan.Android.CloudSave;
using RalneVan.Android.Competitions;
using RalneVan.Android.Gifts;
using RalneVan.Android.IAP;
using RalneVan.Android.Leaderboards;
using RalneVan.Android.Login;
using RalneVan.Android.Reachability;
using RalneVan.Android.RemoteContent;
using RalneVan.Android.Users;
using RalneVan.Chats;
using RalneVan.CloudSave;
using RalneVan.Competitions;
using RalneVan.Events;
using RalneVan.Gifts;
using RalneVan.IAP;
using RalneVan.Impl;
using RalneVan.Impl.Users;
using RalneVan.Leaderboards;
using RalneVan.Login;
using RalneVan.Push;
using RalneVan.Reachability;
using RalneVan.RemoteContent;
using RalneVan.Users;
using UnityEngine;

namespace RalneVan.Android
{
    /// <summary>
    /// The SDK on Android: wraps the Java SDK (net.ralnevan.androidsdk) and the managers it holds.
    /// Platform resolves it as this assembly's ISdk. Each manager is wrapped on first request and
    /// kept; RunOnUiThread and GetAccount serve the managers' tasks.
    /// </summary>
    public class SdkAndroid : ISdk
    {
        /// <summary>
        /// The instance set by the constructor; the static GetAccount goes through it, so it needs
        /// an SdkAndroid to have been constructed first.
        /// </summary>
        private static SdkAndroid _instance;

        /// <summary>
        /// The Java SDK object every manager getter and property calls into.
        /// </summary>
        private readonly AndroidJavaObject _sdk;

        /// <summary>
        /// Lazily filled caches: each stays null until its getter first runs, and none is reset
        /// afterwards.
        /// </summary>
        private IUsersAvatarsManager _avatarsManager;
        private UsersManager _usersManager;
        private AccountManagerAndroid _accountManager;
        private LoginManagerAndroid _loginManager;
        private LeaderboardManager _leaderboardManager;
        private CompetitionManager _competitionManager;
        private IEventTracker _eventTracker;
        private IContentManager _contentManager;
        private IInAppPurchaseManager _inAppPurchaseManager;
        private IGiftManager _giftManager;
        private IChatsManager _chatsManager;
        private IPushManager _pushManager;
        private ICloudSaveManager _cloudSaveManager;
        private IAchievementManager _achievementManager;
        private IDeviceInfo _deviceInfo;
        private IReachabilityManager _reachabilityManager;

        public SdkAndroid()
        {
            // Set before any Java call, so static GetAccount can reach this instance as soon as
            // construction starts.
            _instance = this;

            // The Java getInstance takes the current activity as its context.
            _sdk = new AndroidJavaClass("net.ralnevan.androidsdk.Sdk").CallStatic<AndroidJavaObject>("getInstance", CurrentActivity);
            _sdk.Call("setProfiler", new ProfilerProxy());
        }

        private static AndroidJavaObject CurrentActivity
        {
            // Read anew on each access instead of stored, so callers get whatever activity Unity
            // holds at that moment.
            get { return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"); }
        }

        /// <summary>
        /// Runs the action on the Android UI thread, where the Java SDK expects its requests.
        /// </summary>
        public static void RunOnUiThread(Action action)
        {
            // The Runnable proxy carries the action into Java; the activity runs it on its UI
            // thread.
            CurrentActivity.Call("runOnUiThread", new Runnable(action));
        }

        /// <summary>
        /// The account a request is made for: the main account for a null id.
        /// </summary>
        [NotNull]
        public static IAccount GetAccount(Guid? accountId)
        {
            // Goes through the lazy AccountManager property, so the first call here also creates
            // the users and avatars managers.
            return _instance.AccountManager.GetAccount(accountId);
        }

        #region ISdk

        /// <summary>
        /// Passed straight through to Java on every get and set; nothing is cached on this side.
        /// </summary>
        public float Timeout
        {
            get { return _sdk.Call<float>("getTimeout"); }
            set { _sdk.Call("setTimeout", value); }
        }

        public bool Initialized
        {
            get { return _sdk.Call<bool>("isInitialized"); }
        }

        public Guid? DeviceId
        {
            // Null when Java reports no device id.
            get { return AndroidHelper.ConvertUid(_sdk.Call<AndroidJavaObject>("getDeviceId")); }
        }

        /// <summary>
        /// A null url leaves the Java SDK to its configured one.
        /// </summary>
        public ITask Init(string apiToken, string url = null)
        {
            // The init call is dispatched to the UI thread, and the listener proxy settles task t
            // when Java reports back.
            return new AsyncTask
            {
                LogErrorMessage = "SDK initialization failed",
                Action = t => RunOnUiThread(() => _sdk.Call("init", apiToken, url, new AsyncTaskListenerProxy(t)))
            }.Start();
        }

        public IEventTracker GetEventTracker()
        {
            // Each getter of this shape returns the cached wrapper, or builds it from the Java
            // manager and caches it on first call.
            return _eventTracker ?? (_eventTracker = new EventTrackerAndroid(Manager("getEventTracker")));
        }

        public IContentManager GetContentManager()
        {
            return _contentManager ?? (_contentManager = new ContentManagerAndroid(Manager("getContentManager")));
        }

        public IInAppPurchaseManager GetInAppPurchaseManager()
        {
            return _inAppPurchaseManager ?? (_inAppPurchaseManager = new InAppPurchaseManagerAndroid(Manager("getInAppPurchaseManager")));
        }

        public IAccountManager GetAccountManager()
        {
            return AccountManager;
        }

        public ILoginManager GetLoginManager()
        {
            // Wraps the result of getLoginManager; AvatarsManager's backend makes its own,
            // separate call to that getter.
            return _loginManager ?? (_loginManager = new LoginManagerAndroid(Manager("getLoginManager"), AvatarsManager));
        }

        public IUsersManager GetUsersManager()
        {
            return UsersManager;
        }

        public IGiftManager GetGiftManager()
        {
            // Shares UsersManager and AvatarsManager, so users from gifts are the same objects
            // other managers hand out.
            return _giftManager ?? (_giftManager = new GiftManager(Manager("getGiftManager"), UsersManager, AvatarsManager));
        }

        public IChatsManager GetChatsManager()
        {
            return _chatsManager ?? (_chatsManager = new ChatsManager(Manager("getChatsManager"), UsersManager));
        }

        public IPushManager GetPushManager()
        {
            return _pushManager ?? (_pushManager = new PushManager(Manager("getPushManager")));
        }

        public ICloudSaveManager GetCloudSaveManager()
        {
            return _cloudSaveManager ?? (_cloudSaveManager = new CloudSaveManagerAndroid(Manager("getCloudSaveManager")));
        }

        public IAchievementManager GetAchievementManager()
        {
            // Built purely in C#; no Java manager is fetched.
            return _achievementManager ?? (_achievementManager = new AchievementManager());
        }

        public ILeaderboardManager GetLeaderboardManager()
        {
            return LeaderboardManager;
        }

        public ICompetitionManager GetCompetitionManager()
        {
            // Reuses the leaderboard wrapper; calling this first builds the leaderboard, users,
            // accounts and avatars managers along the way.
            return _competitionManager ?? (_competitionManager = new CompetitionManager(Manager("getCompetitionManager"), LeaderboardManager));
        }

        public IDeviceInfo GetDeviceInfo()
        {
            return _deviceInfo ?? (_deviceInfo = new DeviceInfo(Manager("getDeviceInfo")));
        }

        public IReachabilityManager GetReachabilityManager()
        {
            return _reachabilityManager ?? (_reachabilityManager = new ReachabilityManagerAndroid(Manager("getReachabilityManager")));
        }

        public IVersionInfo GetVersionInfo()
        {
            // Looked up from the SdkAndroid type.
            return VersionInfoAttribute.Instance(typeof(SdkAndroid));
        }

        #endregion

        #region Managers shared by other managers

        private IUsersAvatarsManager AvatarsManager
        {
            // The backend downloads avatars through the Java login manager.
            get { return _avatarsManager ?? (_avatarsManager = new UsersAvatarsManager(new UsersAvatarsManagerBackend(Manager("getLoginManager")))); }
        }

        private UsersManager UsersManager
        {
            // Accessing this first also creates AvatarsManager, which its constructor needs.
            get { return _usersManager ?? (_usersManager = new UsersManager(Manager("getUsersManager"), AvatarsManager)); }
        }

        private AccountManagerAndroid AccountManager
        {
            get { return _accountManager ?? (_accountManager = new AccountManagerAndroid(Manager("getAccountManager"), UsersManager)); }
        }

        private LeaderboardManager LeaderboardManager
        {
            // Construction order on first access: UsersManager (which pulls in AvatarsManager),
            // then AccountManager, which reuses that UsersManager.
            get { return _leaderboardManager ?? (_leaderboardManager = new LeaderboardManager(Manager("getLeaderboardManager"), UsersManager, AccountManager, AvatarsManager)); }
        }

        #endregion

        private AndroidJavaObject Manager(string getter)
        {
            // Returns whatever the named Java getter gives, with no null check.
            return _sdk.Call<AndroidJavaObject>(getter);
        }

        /// <summary>
        /// A java.lang.Runnable running the action on the thread Java runs it on.
        /// </summary>
        private sealed class Runnable : AndroidJavaProxy
        {
            private readonly Action _action;

            public Runnable(Action action) : base("java.lang.Runnable")
            {
                _action = action;
            }

            /// <summary>
            /// Runs the action for every method Java invokes on the proxy, whatever its name; null
            /// is returned because Runnable.run returns nothing.
            /// </summary>
            public override AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs)
            {
                _action();
                return null;
            }
        }
    }
}
