/*
 * Runs two ad flows: rewarded "earn coins" videos through FuseSDK, and a main-menu interstitial
 * through Chartboost. The constructor subscribes to Fuse availability responses and starts
 * LazyInit. LazyInit waits for injected dependencies and config, hooks the Chartboost events, logs
 * into a Fuse session with retries, and then starts caching. Rewarded ads cycle through
 * StartCacheVideo, timed retries and OnFuseCasheVideoFinished until one is available;
 * StartShowingEarnCoinsAd then plays it and re-caches. Each state change is broadcast through
 * EarnCoinsStateChanged or MainMenuAdStateChanged. Stats are sent only while _isOnPlay is true,
 * and the pause/focus signal updates that flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using UnityEngine;
using ChartboostSDK;

namespace WELDAZO.Runner.Controllers
{
    /// <summary>
    /// Every coroutine is started on RunnerContext.MonoInstance. The coroutine handles kept in
    /// fields let later calls stop a pending timer or avoid starting a second one.
    /// </summary>
    public class AdController : IAdController
    {
        #region Constants
        /// <summary>
        /// Host passed to the reachability check in CashCBAd before a Chartboost interstitial is
        /// cached. While it is unreachable, the check repeats every 20 seconds.
        /// </summary>
        private const string InternetConnectionCheckHost = "play.google.com";
        #endregion

        #region Paramerers

        /// <summary>
        /// Set by RewardedAdCompletedCallback during a show, and read at the end of
        /// ShowEarnCoinsAdCoroutine to choose adRewardReceived or adNone. It is reset at the start
        /// and at the end of every show.
        /// </summary>
        private bool _rewardRecieved = false;

        //Конфігурація Ads з AdTable
        private AdTable _config;

        private TAdState _earnCoinsAdState;
        public event Action<TAdState> EarnCoinsStateChanged;
        /// <summary>
        /// Read only for the "Location" stats label; the cache, check and show calls pass
        /// CBLocation.HomeScreen directly.
        /// </summary>
        private ChartboostSDK.CBLocation _chartboostLocation = CBLocation.HomeScreen;
        private bool _chartboostInited = false;
        private string _chartboost_AppId;
        private bool _fuseInited = false;

        private int _coroutineCount = 0;
        /// <summary>
        /// Handle of the pending retry timer from DelayAndCasheVideo. Stopping it before a new one
        /// starts keeps at most one timer alive.
        /// </summary>
        Coroutine _casheVideoCoroutine;
        /// <summary>
        /// Last availability answer from Fuse. True means a preloaded ad can be shown; it is
        /// cleared after every show so the next one is preloaded fresh.
        /// </summary>
        private bool _lastCasheAdResult;
        private Coroutine _delayedReadyToShowCoroutine;

        /// <summary>
        /// While true, the EarnCoinsAdState setter ignores every assignment, so the rewarded state
        /// stays frozen until DelayedReadyToShow clears the flag.
        /// </summary>
        private bool _viewLimitReached;
        private TAdState _mainMenuAdState;
        private bool _isInited;
        /// <summary>
        /// Attempt counter that starts at 1 and is only reported in stats. It counts session-login
        /// retries first, then caching attempts.
        /// </summary>
        private int _tryCashingCount = 1;
        /// <summary>
        /// Статус реклами
        /// </summary>
        public bool EarnCoinsAdEnabled { get { return _config != null ? _config.ECAdEnabled : false; } }

        public TAdState EarnCoinsAdState
        {
            get
            {
                return _earnCoinsAdState;
            }
            private set
            {
                // Unity runs a new coroutine synchronously up to its first yield. So when
                // CheckViewLimit starts DelayedReadyToShow, adDisabled is set before the flag
                // turns true, and it then stays as the visible state.
                if (_earnCoinsAdState == value || _viewLimitReached) return;
                _earnCoinsAdState = value;
                EarnCoinsStateChanged.Dispatch(_earnCoinsAdState);
            }
        }
        #endregion

        #region Deps
        [Inject]
        public MainMenuAdStateChanged MainMenuAdStateChanged { private get; set; }
        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public IRunnerConfig Config { private get; set; }
        [Inject]
        public IRootUIViewManager UIManager { private get; set; }
        [Inject]
        public IRunnerSounds Sounds { private get; set; }
        [Inject]
        public StatsSender Stats { private get; set; }
        [Inject]
        public AppPauseOrFocusChangedSignal PauseOrFocusSignal { private get; set; }
        #endregion

        #region Logic

        /// <summary>
        /// Decides whether the rewarded view limit blocks caching. Example: with ViewLimit 3 and 3
        /// views watched, a future deadline blocks and starts the wait coroutine, while a passed
        /// deadline resets the count to 0 and unblocks.
        /// </summary>
        private void CheckViewLimit()
        {
            if (GameState.RewardAdTimesWatched < _config.ViewLimit)
            {
                _viewLimitReached = false;
                return;
            }
            // The deadline is set by RewardedAdCompletedCallback at the first rewarded view of a
            // cycle.
            if (DateTime.Now < GameState.LimitedRewardViewDeadline )
            {
                // Keeps a single waiting coroutine even though StartCacheVideo calls this check on
                // every attempt.
                if (_delayedReadyToShowCoroutine == null)
                    _delayedReadyToShowCoroutine = RunnerContext.MonoInstance.StartCoroutine(DelayedReadyToShow());
                _viewLimitReached = true;
                return;
            }
            GameState.RewardAdTimesWatched = 0;
            _viewLimitReached = false;
        }

        /// <summary>
        /// Polls every LimitCheckPeriod seconds until the deadline passes, then resets the counter
        /// and restarts caching.
        /// </summary>
        private IEnumerator DelayedReadyToShow()
        {
            EarnCoinsAdState = TAdState.adDisabled;
            while (DateTime.Now < GameState.LimitedRewardViewDeadline)
            {
                yield return new WaitForSeconds(_config.LimitCheckPeriod);
            }
            // Must come before the adCashing assignment, because the setter drops changes while
            // the flag is still true.
            _viewLimitReached = false;
            GameState.RewardAdTimesWatched = 0;
            _delayedReadyToShowCoroutine = null;
            EarnCoinsAdState = TAdState.adCashing;
            StartCacheVideo();
        }

        /// <summary>
        /// Статус реклами на головному меню
        /// </summary>
        public TAdState MainMenuAdState
        {
            get
            {
                return _mainMenuAdState;
            }
            private set
            {
                if (_mainMenuAdState == value) return;
                _mainMenuAdState = value;
                MainMenuAdStateChanged.Dispatch(value);
            }
        }
        /// <summary>
        /// Dependencies that LazyInit waits for; GameState and MainMenuAdStateChanged are not in
        /// the list.
        /// </summary>
        private IEnumerable<object> InitObjects
        {
            get
            {
                yield return Config;
                yield return UIManager;
                yield return Sounds;
                yield return Stats;
                yield return PauseOrFocusSignal;
            }
        }

        /// <summary>
        /// True only after the Fuse login succeeded and while the rewarded state is not adDisabled.
        /// During a view-limit wait, showing and caching therefore return early.
        /// </summary>
        public bool IsInited
        {
            get
            {
                return _isInited && EarnCoinsAdState != TAdState.adDisabled;
            }
            private set
            {
                _isInited = value;
            }
        }

        /// <summary>
        /// Starts true; set to the negation of each pause/focus signal value, and checked before
        /// every stats send.
        /// </summary>
        private bool _isOnPlay = true;
        /// <summary>
        /// Runs before property injection, so everything that needs dependencies is deferred to the
        /// LazyInit coroutine.
        /// </summary>
        public AdController()
        {
            FuseSDK.AdAvailabilityResponse += OnFuseCasheVideoFinished;
            RunnerContext.MonoInstance.StartCoroutine(LazyInit());
        }

        /// <summary>
        /// Відкладена ініціалізація інтернет рекламних сервісів
        /// </summary>
        /// <returns>Корутину</returns>
        IEnumerator LazyInit()
        {
            // The injected dependencies arrive after construction, and the config tables are loaded
            // later still, so initialisation waits one frame at a time until both are there.
            while (InitObjects.Any(o => o == null) || !Config.IsInited)
            {
                yield return null;
            }
            _config = Config.AdTable;
            PauseOrFocusSignal.AddListener(value => _isOnPlay = !value);
            _chartboost_AppId = _config.Chartboost_AppId;
            Chartboost.didCacheInterstitial += OnDidCacheInterstitial;
            Chartboost.didFailToLoadInterstitial += OnDidFailToLoadInterstitial;
            Chartboost.didDismissInterstitial += OnDidDismissInterstitial;
            Chartboost.didCloseInterstitial += OnDidCloseInterstitial;
            Chartboost.didClickInterstitial += OnDidDisplayInterstitial;
            Chartboost.shouldDisplayInterstitial += OnShouldDisplayInterstitial;
            // From here on, ShowChartboostAd and CashChartboostAd stop returning early.
            _chartboostInited = true;
            
            // Runs before Fuse is ready, so a reached limit starts its wait coroutine as soon as
            // the config exists.
            CheckViewLimit();
            CashChartboostAd();

            // Only on mobile, this waits until some network is reachable, checking every 3
            // seconds.
            while (UnityEngine.Application.isMobilePlatform && UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(3);
            }

            yield return new WaitForSeconds(1);

            _fuseInited = false;
            _tryCashingCount = 1;

            if (_isOnPlay)
                Stats.SendFuseSdkCallbackStats("Setup");

            FuseSDK.SetAppUserId(SystemInfo.deviceUniqueIdentifier);
            FuseSDK.SetAppId(_config.Fuse_AppId);
            FuseSDK.Setup();

            // Login outcome: null while waiting, true after SessionStartReceived, false after
            // SessionLoginError.
            bool? success = null;
            while (!success.HasValue)
            {
                Debug.LogWarning("Fuse OneTime SDK Login");

                FuseSDK.OneTimeSessionLogin(_config.Fuse_StatConfigurationKey);

                FuseSDK.SessionStartReceived += delegate
                {
                    success = true;
                    if (_isOnPlay)
                        Stats.SendFuseSdkCallbackStats("SessionStartReceived", new Dictionary<string, string> { { "tryCount", _tryCashingCount.ToString() } });
                };

                FuseSDK.SessionLoginError += delegate(FuseMisc.FuseError error)
                {
                    success = false;
                    if (_isOnPlay)
                        Stats.SendFuseSdkCallbackStats("SessionLoginError", new Dictionary<string, string> { { "error", error.ToString() }, { "tryCount", _tryCashingCount.ToString() } });
                };

                // Polls every half second until one of the two session callbacks sets the outcome.
                while (!success.HasValue)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                // After a login error, the outcome goes back to null and the counter rises.
                // Example: the first error makes tryCount 2, and the next login is attempted 60
                // seconds later.
                if (success.Value == false && success.HasValue)
                {
                    success = null;
                    ++_tryCashingCount;
                    yield return new WaitForSeconds(60);
                }
            }

            // Set only after a successful login, so StartCacheVideo and StartShowingEarnCoinsAd do
            // nothing until now.
            IsInited = true;
            FuseSDK.UnparkPlacementRequests();
            StartCacheVideo();
        }

        /// <summary>
        /// Steps: check the view limit, cancel any retry timer, require init, and report ready if
        /// an ad is already cached. Otherwise it asks whether the zone has a rewarded ad, preloads
        /// it, and schedules a retry after Fuse_CashTimeout seconds.
        /// </summary>
        public void StartCacheVideo()
        {
            CheckViewLimit();
            if (_viewLimitReached) return;
            // Cancelled here so a direct call cannot leave an older timer firing alongside the new
            // one.
            if (_casheVideoCoroutine != null)
                RunnerContext.MonoInstance.StopCoroutine(_casheVideoCoroutine);
            _casheVideoCoroutine = null;
            if (!IsInited) return;
            String fuse_ZoneId = _config.Fuse_ZoneId;

            if (_lastCasheAdResult)
            {
                EarnCoinsAdState = TAdState.adReadyToShow;
                return;
            }

            bool zoneHasRewarded = FuseSDK.ZoneHasRewarded(fuse_ZoneId);
            if (_isOnPlay)
                Stats.SendFuseSdkCallbackStats("ZoneHasRewarded", new Dictionary<string, string> { { "value", zoneHasRewarded.ToString() }, { "zone_id", fuse_ZoneId.ToString() } });
            
            // No retry is scheduled on this path; caching resumes only when StartCacheVideo is
            // called again, for example by StartShowingEarnCoinsAd.
            if (!zoneHasRewarded)
            {
                EarnCoinsAdState = TAdState.adNoRewarded;
                return;
            }

            EarnCoinsAdState = TAdState.adCashing;
            if (_isOnPlay)
                Stats.SendFuseSdkCallbackStats("PreloadAdForZoneID", new Dictionary<string, string> { { "zone_id", _config.Fuse_ZoneId } });
            
            FuseSDK.PreloadAdForZoneID(fuse_ZoneId);
            // If no availability answer arrives in time, the timer re-runs this method. If a
            // positive answer arrives first, the rerun just reports adReadyToShow again.
            DelayAndCasheVideo();
        }

        /// <summary>
        /// Handles Fuse availability responses. True marks the ad ready and resets the counter to
        /// 1; false keeps adCashing, adds 1 to the counter and restarts the timer. Example: three
        /// failures from a count of 1 leave it at 4.
        /// </summary>
        void OnFuseCasheVideoFinished(bool available, FuseMisc.FuseError error)
        {
            if (_isOnPlay)
                Stats.SendFuseSdkCallbackStats("AdAvailabilityResponse", new Dictionary<string, string> { { "available", available.ToString() }, { "error", error.ToString() }, { "tries", _tryCashingCount.ToString() }, { "zone_id", _config.Fuse_ZoneId } });
            _lastCasheAdResult = available;
            EarnCoinsAdState = available == true ? TAdState.adReadyToShow : TAdState.adCashing;
            _tryCashingCount = available ? 1 : _tryCashingCount + 1;

            if (!available)
            {
                DelayAndCasheVideo();
            }
        }

        /// <summary>
        /// Replaces any pending timer so retries never overlap.
        /// </summary>
        void DelayAndCasheVideo()
        {
            if (_casheVideoCoroutine != null)
                RunnerContext.MonoInstance.StopCoroutine(_casheVideoCoroutine);
            _casheVideoCoroutine = RunnerContext.MonoInstance.StartCoroutine(CasheVideoDelay(_config.Fuse_CashTimeout));
        }

        IEnumerator CasheVideoDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            StartCacheVideo();
        }

        /// <summary>
        /// Runs one rewarded show. It shows a loading modal, waits a second, subscribes to the Fuse
        /// events and shows the ad while muted. When the ad fails or closes, it unsubscribes,
        /// restores sound and the modal, publishes the outcome and re-caches.
        /// </summary>
        IEnumerator ShowEarnCoinsAdCoroutine(string zone)
        {
            _rewardRecieved = false;
            EarnCoinsAdState = TAdState.adShowing;
            UIManager.ShowModal<LoadingPopupView>();
            
            yield return new WaitForSeconds(1);

            bool isShowingEnded = false;
            // Flipped by either the fail or the close event; the loop below polls it every half
            // second.
            Action onShowingEnded = delegate { isShowingEnded = true; };

            FuseSDK.AdFailedToDisplay += ShowFailedCallback;
            FuseSDK.AdFailedToDisplay += onShowingEnded;
            FuseSDK.AdWillClose += ShowFinishedCallback;
            FuseSDK.AdWillClose += onShowingEnded;
            FuseSDK.RewardedAdCompletedWithObject += RewardedAdCompletedCallback;

            if (_isOnPlay)
                Stats.SendFuseSdkCallbackStats("ShowAdForZoneID", new Dictionary<string, string> { { "zone_id", _config.Fuse_ZoneId } });

            FuseSDK.ShowAdForZoneID(zone, null);
            // The player's mute setting is saved before forcing mute, so it can be restored
            // afterwards; the base melody restarts only if sound was on.
            bool soundMute = Sounds.SoundMuted;
            Sounds.StopAllSounds();
            Sounds.SoundMuted = true;
            while (!isShowingEnded)
            {
                yield return new WaitForSeconds(0.5f);
            }
            FuseSDK.AdFailedToDisplay -= ShowFailedCallback;
            FuseSDK.AdFailedToDisplay -= onShowingEnded;
            FuseSDK.AdWillClose -= ShowFinishedCallback;
            FuseSDK.AdWillClose -= onShowingEnded;
            FuseSDK.RewardedAdCompletedWithObject -= RewardedAdCompletedCallback;
            Sounds.SoundMuted = soundMute;
            if (!soundMute)
                Sounds.BaseMelody();
            UIManager.HideModal<LoadingPopupView>();
            // A closed ad with no reward callback yields adNone instead of adRewardReceived.
            EarnCoinsAdState = _rewardRecieved ? TAdState.adRewardReceived : TAdState.adNone;
            // Listeners receive the outcome dispatch first, then StartCacheVideo moves the state
            // on, to adCashing or adNoRewarded.
            _rewardRecieved = _lastCasheAdResult = false;
            StartCacheVideo();
        }

        public TAdState GetEarnCoinsAdState()
        {
            return EarnCoinsAdState;
        }

        /// <summary>
        /// Запуск показу реклами епів
        /// </summary>
        public void StartShowingEarnCoinsAd()
        {
            // Does nothing before the Fuse login. Without a cached ad, it starts caching instead
            // of showing.
            if (!IsInited) return;
            if (_lastCasheAdResult)
            {
                RunnerContext.MonoInstance.StartCoroutine(ShowEarnCoinsAdCoroutine(_config.Fuse_ZoneId));
            }
            else
            {
                StartCacheVideo();
            }
        }

        /// <summary>
        /// Also subscribed to AdWillClose during a show; it only sends stats.
        /// </summary>
        public void ShowFinishedCallback()
        {
            if (_isOnPlay)
                Stats.SendFuseSdkCallbackStats("AdWillClose", new Dictionary<string, string> { { "zone_id", _config.Fuse_ZoneId } });
        }

        public void ShowFailedCallback()
        {
            if (_isOnPlay)
                Stats.SendFuseSdkCallbackStats("AdFailedToDisplay", new Dictionary<string, string> { { "zone_id", _config.Fuse_ZoneId } });
        }

        /// <summary>
        /// Post-increment: only the view that finds the counter at 0 starts the deadline. Example:
        /// with LimitTimeout 60 and ViewLimit 3, a first reward at time T sets the deadline to T+60
        /// min, and after the third view caching is blocked until then.
        /// </summary>
        private void RewardedAdCompletedCallback(FuseMisc.RewardedInfo rewardInfo)
        {
            if (_isOnPlay)
                Stats.SendFuseSdkCallbackStats("RewardedAdCompletedWithObject", new Dictionary<string, string> { { "zone_id", _config.Fuse_ZoneId } });
            _rewardRecieved = true;
            if (GameState.RewardAdTimesWatched++ == 0)
                GameState.LimitedRewardViewDeadline = DateTime.Now.AddMinutes(_config.LimitTimeout);
        }

        /// <summary>
        /// Показати кешованиу рекламу чартбуста
        /// </summary>
        public void ShowChartboostAd()
        {
            // Shows only when the state is adReadyToShow and Chartboost reports a cached
            // HomeScreen interstitial. Otherwise, unless caching is already running, it resets to
            // adNone and starts caching.
            if (!_chartboostInited) return;
            if (!_config.MainMenuAdEnabled) return;
            if (MainMenuAdState == TAdState.adReadyToShow)
            {
                if (Chartboost.hasInterstitial(CBLocation.HomeScreen) == true)
                {
                    if (_isOnPlay)
                        Stats.SendChartboostStats("showInterstitial", new Dictionary<string, string> { { "Location", _chartboostLocation.ToString() }, { "App_ID", _chartboost_AppId } });
                    MainMenuAdState = TAdState.adShowing;
                    Chartboost.showInterstitial(CBLocation.HomeScreen);
                }
                else if (MainMenuAdState != TAdState.adCashing)
                {
                    MainMenuAdState = TAdState.adNone;
                    CashChartboostAd();
                }
            }
            else if (MainMenuAdState != TAdState.adCashing)
            {
                MainMenuAdState = TAdState.adNone;
                CashChartboostAd();
            }
        }

        /// <summary>
        /// After adCashingError, waits Chartboost_CashTimeout seconds before retrying. Setting
        /// adCashing first makes CashChartboostAd refuse to start a duplicate while this runs.
        /// </summary>
        private IEnumerator CashCBAd()
        {
            if (MainMenuAdState == TAdState.adCashingError)
            {
                MainMenuAdState = TAdState.adCashing;
                yield return new WaitForSeconds(_config.Chartboost_CashTimeout);
            }
            else
            {
                MainMenuAdState = TAdState.adCashing;
            }
            MainMenuAdState = TAdState.adCashing;
            bool? internetConnection = null;
            // Repeats the reachability check: it polls the callback every half second and waits 20
            // seconds after each unreachable answer before asking again.
            while (internetConnection == null)
            {
                RalneVan.SdkMain.Reachability.IsHostReachable(InternetConnectionCheckHost,
                    r => internetConnection = r);

                while (internetConnection == null)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                if (internetConnection == false)
                {
                    internetConnection = null;
                    yield return new WaitForSeconds(20);
                }
            }
            if (_isOnPlay)
                Stats.SendChartboostStats("cacheInterstitial", new Dictionary<string, string> { { "Location", _chartboostLocation.ToString() }, { "App_ID", _chartboost_AppId } });
            // The state stays adCashing until OnDidCacheInterstitial or
            // OnDidFailToLoadInterstitial changes it.
            Chartboost.cacheInterstitial(CBLocation.HomeScreen);
        }

        /// <summary>
        /// Закешувати рекламу чартбост
        /// </summary>
        public void CashChartboostAd()
        {
            // The adCashing check keeps at most one CashCBAd coroutine running.
            if (!_chartboostInited) return;
            if (MainMenuAdState != TAdState.adCashing)
                RunnerContext.MonoInstance.StartCoroutine(CashCBAd());
        }

        /// <summary>
        /// Отримати стан реклами чартбуста
        /// </summary>
        /// <returns>Стан реклами</returns>
        public TAdState GetMainMenuAdState()
        {
            return MainMenuAdState;
        }

        /// <summary>
        /// Returning true allows the interstitial to display; apart from that, it only sends stats.
        /// </summary>
        private bool OnShouldDisplayInterstitial(CBLocation location)
        {
            if (_isOnPlay)
                Stats.SendChartboostStats("OnShouldDisplayInterstitial", new Dictionary<string, string> { { "Location", _chartboostLocation.ToString() }, { "App_ID", _chartboost_AppId } });
            return true;
        }

        private void OnDidCacheInterstitial(CBLocation location)
        {
            if (_isOnPlay)
                Stats.SendChartboostStats("OnDidCacheInterstitial", new Dictionary<string, string> { { "Location", _chartboostLocation.ToString() }, { "App_ID", _chartboost_AppId } });
            // Promotes to ready only from adCashing, so other states are not overwritten by a late
            // cache event.
            if (MainMenuAdState == TAdState.adCashing)
                MainMenuAdState = TAdState.adReadyToShow;
        }

        private void OnDidCloseInterstitial(CBLocation location)
        {
            if (_isOnPlay)
                Stats.SendChartboostStats("OnDidCloseInterstitial", new Dictionary<string, string> { { "Location", _chartboostLocation.ToString() }, { "App_ID", _chartboost_AppId } });
            // After a close, a new interstitial is cached right away for the next call to
            // ShowChartboostAd.
            MainMenuAdState = TAdState.adClosed;
            CashChartboostAd();
        }

        private void OnDidFailToLoadInterstitial(CBLocation location, CBImpressionError error)
        {
            if (_isOnPlay)
                Stats.SendChartboostStats("OnDidFailToLoadInterstitial", new Dictionary<string, string> { { "Location", _chartboostLocation.ToString() }, { "App_ID", _chartboost_AppId } });
            // The error state lets CashChartboostAd pass its adCashing check and makes CashCBAd
            // wait out Chartboost_CashTimeout before retrying.
            MainMenuAdState = TAdState.adCashingError;
            CashChartboostAd();
        }

        private void OnDidDismissInterstitial(CBLocation location)
        {
            if (_isOnPlay)
                Stats.SendChartboostStats("OnDidDismissInterstitial", new Dictionary<string, string> { { "Location", _chartboostLocation.ToString() }, { "App_ID", _chartboost_AppId } });
        }

        /// <summary>
        /// Subscribed to Chartboost.didClickInterstitial in LazyInit; it only sends stats.
        /// </summary>
        private void OnDidDisplayInterstitial(CBLocation location)
        {
            if (_isOnPlay)
                Stats.SendChartboostStats("OnDidDisplayInterstitial", new Dictionary<string, string> { { "Location", _chartboostLocation.ToString() }, { "App_ID", _chartboost_AppId } });
        }
        #endregion
    }
}
