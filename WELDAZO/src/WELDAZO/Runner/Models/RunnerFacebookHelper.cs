/*
 * Wraps Facebook login, init and sharing for the runner. Init registers this object as the SDK
 * login listener and starts Facebook init, which is polled once a second and retried whenever an
 * attempt fails. LoggedIn is not raised from the login callback itself: setting CurrLogin queues
 * it, and a coroutine started with the first init attempt drains that queue every frame.
 * LoginFailed is raised directly, and AvatarLoaded fires when a downloaded avatar arrives.
 * ShareContestResult builds a localized message from a contest reward and posts it as a link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalneVan;
using RalneVan.Facebook;
using RalneVan.Facebook.Impl;
using RalneVan.Leaderboards;
using RalneVan.Login;
using RalneVan.SdkFacebook;
using static RalneVan.SdkMain;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Model.Enums;
using UnityEngine;


namespace WELDAZO.Runner.Models
{
    public interface IRunnerFacebookHelper
    {
        event Action LoggedIn;
        event Action<string> LoginFailed;
        event Action AvatarLoaded;
        
        void Init();

        bool IsInited { get; }
        bool IsLoggedIn { get; }
        Texture2D Avatar { get; }

        string CurrLogin { get; }

        IEnumerator DispatchWaitingActions();

        ITask<LoginResult> Login();
        void Logout();

        void ShareContestResult(string contestTitle, IScore score, ContestRatingRewardInfo reward);
    }

    public class RunnerFacebookHelper : ILoginListener, IRunnerFacebookHelper
    {
        private const string _fbAppId = "YOUR_FACEBOOK_APP_ID";
       
        /// <summary>
        /// Localization keys for the app link, the default share image and the share texts.
        /// </summary>
        private const string FacebookAppLinkKey = "FB_APP_LINK";
        private const string DefaultShareIconKey = "DEFAULT_SHARE_ICON";
        private const string Share1stPlaceKey = "EA_SHARE_FIRST_PLACE";
        private const string Share2ndPlaceKey = "EA_SHARE_SECOND_PLACE";
        private const string ShareOtherKey = "EA_SHARE_OTHER";
        private const string ShareTitleKey = "EA_SHARE_TITLE";

        /// <summary>
        /// Current init attempt; null until the first TryFacebookInit, which uses that to start the
        /// dispatcher only once.
        /// </summary>
        private ITask _initTask;
        private bool _isInited;
        private Texture2D _avatar;
        private string _currLogin;

        /// <summary>
        /// LoggedIn delegates queued by CurrLogin and run later by DispatchWaitingActions.
        /// </summary>
        private readonly Queue<Action> _waitingActions = new Queue<Action>();

        public event Action LoggedIn;
        public event Action<string> LoginFailed;
        public event Action AvatarLoaded;

		void ILoginListener.OnLoginFailed(string errorMessage)
		{
            // Raised at once, unlike LoggedIn, which goes through the queue.
            if (LoginFailed != null) { LoginFailed(errorMessage); }
        }

        void ILoginListener.OnUserLoggedIn(IUserProfile userProfile)
        {
            // Setting CurrLogin queues LoggedIn when the email is new and non-empty; the avatar
            // download follows and ends in OnAvatarLoaded.
            CurrLogin = userProfile.Email;
            SdkMain.Login.DownloadAvatar().NotifyWhenFinished(OnAvatarLoaded);
        }

        void ILoginListener.OnUserLoggedOut()
        {
            // Null is empty, so logout queues no event.
            CurrLogin = null;
        }

        public void Init()
        {
            // The listener is registered before Facebook init starts.
            SdkMain.Login.Init(this);
            TryFacebookInit();
        }

        public bool IsInited
        {
            get { return _isInited; }
            private set
            {
                // A one-way latch: false is ignored, and once true the flag stays true.
                if (_isInited || !value) {
                    return;
                }
                _isInited = value;
            }
        }

        public bool IsLoggedIn
        {
            get { return SdkMain.Login.IsLoggedIn(); }
        }

        public Texture2D Avatar
        {
            get { return _avatar; }
            private set
            {
                // A null texture is ignored and raises no event.
                if (value != null)
                {
                    _avatar = value;
                    if (AvatarLoaded != null) { AvatarLoaded.Dispatch(); }
                }
            }
        }

        public string CurrLogin
        {
            get { return _currLogin; }
            private set
            {
                // The same login set twice queues LoggedIn only once.
                if (_currLogin == value) { return; }

                _currLogin = value;
                if (!string.IsNullOrEmpty(_currLogin))
                {
                    // Delegates are immutable, so this queues the handlers LoggedIn holds right
                    // now; handlers added later miss this login.
                    _waitingActions.Enqueue(LoggedIn);
                }
            }
        }

        /// <summary>
        /// Never ends; it drains every queued action, then waits one frame, so queued events run
        /// from the coroutine.
        /// </summary>
        public IEnumerator DispatchWaitingActions()
        {
            while (true)
            {
                while (_waitingActions.Count > 0) { _waitingActions.Dequeue().Dispatch(); }
                yield return null;
            }
        }

        public ITask<LoginResult> Login()
        {
            // Requests login with an empty permission array.
            return Facebook.Login(new FacebookPermissions[0]);
        }

        public void Logout()
        {
            Facebook.Logout();
        }

        /// <summary>
        /// The reward must not be null, since RealPrize is read from it here and in both helpers.
        /// </summary>
        public void ShareContestResult(string contestTitle, IScore score, ContestRatingRewardInfo reward)
        {
            var shareMessageTemplate = GetShareMessageTemplate(reward);
            var prize = reward.RealPrize != null ? reward.RealPrize.GetDescription(Localization.language) : string.Empty;
            // Template slots: {0} the prize description in the current language or empty, {1} the
            // formatted score, {2} the contest title, {3} the rank.
            var message = string.Format(shareMessageTemplate, prize, score.FormattedValue, contestTitle, score.Rank);
            var link = GetShareLink(reward);
            var title = Localization.Get(ShareTitleKey);

            Facebook.PostLink(Localization.Get(FacebookAppLinkKey), message, title, link);
        }

        /// <summary>
        /// Returns the prize's IconLink when there is a prize, or else the localized default share
        /// icon entry.
        /// </summary>
        private string GetShareLink(ContestRatingRewardInfo reward)
        {
            if (reward.RealPrize != null)
            {
                return reward.RealPrize.IconLink;
            }

            return Localization.Get(DefaultShareIconKey);
        }

        private static string GetShareMessageTemplate(ContestRatingRewardInfo reward)
        {
            // A Compulsory prize uses the Share1stPlaceKey text, a Drawing prize uses the
            // Share2ndPlaceKey text, and anything else, including no prize, uses ShareOtherKey.
            if (reward.RealPrize != null && reward.RealPrizeType == RealPrizeType.Compulsory)
            {
                return Localization.Get(Share1stPlaceKey);    
            }

            if (reward.RealPrize != null && reward.RealPrizeType == RealPrizeType.Drawing)
            {
                return Localization.Get(Share2ndPlaceKey);    
            }

            return Localization.Get(ShareOtherKey);
        }

		private void TryFacebookInit() 
		{
            // Once init has succeeded, further calls do nothing.
            if (IsInited) { return; }
            
            // The first attempt starts the one dispatcher loop; retries leave it running.
            if (_initTask == null) { RunnerContext.MonoInstance.StartCoroutine(DispatchWaitingActions()); }

            //Try to init
            _initTask = Facebook.Init(_fbAppId);
            // A new polling coroutine is started for each attempt, including retries.
            RunnerContext.MonoInstance.StartCoroutine(FaceBookInitCoroutine());
		}

        private IEnumerator FaceBookInitCoroutine()
        {
            const float period = 1.0f;
            while (_initTask != null)
            {
                yield return new WaitForSeconds(period);
                
                // Each check waits one second first, so a failed attempt retries at most once a
                // second.
                if(!_initTask.Finished){ continue;}

                if (_initTask.Success) { IsInited = true;}
                else if (_initTask.IsFailed())
                {
                    // Retrying replaces _initTask and starts a new coroutine; this one then stops
                    // at the break.
                    TryFacebookInit();
                }
                // A task that finished neither successful nor failed ends polling without a retry.
                break;
            }
        }

        private void OnAvatarLoaded(ITask<Texture2D> task)
        {
            // A failed download leaves Avatar as it was and raises nothing.
            if (task.Success)
            {
                Avatar = task.Result;
            }
        }
        
	}
}
