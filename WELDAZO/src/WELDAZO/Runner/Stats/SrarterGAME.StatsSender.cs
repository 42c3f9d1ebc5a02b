/*
 * Collects session, run, tutorial, purchase, social and contest events from the rest of the game
 * and forwards them to the BRATETOR Events service and to Localytics. Most event methods do
 * nothing until Init has run. They build a fresh Props object from GetAdditionalProps, add their
 * own fields and pass it to SendEvent, which only queues it. Process must then be called
 * repeatedly to drain that queue, one service call per call. Run, tutorial, segment and coin state
 * lives in fields between calls, and the run count and first-run date persist in PlayerPrefs.
 * Configure must run before Init, because Init turns the configured store tax into the share used
 * for purchase values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using RalneVan;
using RalneVan.Events;
using RalneVan.IAP;
using static RalneVan.SdkMain;
using UnityEngine;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.LocalNotifications;
using WELDAZO.LocalyticsWrapper;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using WELDAZO.Unity;
using WELDAZO.Unity.PlayerPrefsParameters;


namespace WELDAZO.Runner.Stats
{
    public class StatsSender
    {
        /// <summary>
        /// The numeric value of each member is what LOAD_ProfileGet sends as its result, so these
        /// numbers must stay fixed.
        /// </summary>
        public enum AccountCreationDialogResult
        {
            Error   = 0
            ,Guest   = 1
            ,Facebook= 2
        }
        
        /// <summary>
        /// PlayerPrefs key under which the RunCount setter saves the run counter after every
        /// increment.
        /// </summary>
        private const string    RunCountKey = "RunCount";
        /// <summary>
        /// PlayerPrefs key holding the first-run date as a string; the constructor parses it back
        /// with DateTime.TryParse.
        /// </summary>
        private const string    FirstRunDataKey = "FirstRunData";

        /// <summary>
        /// A resume that comes more than this long after the last pause closes the previous session
        /// and sends session_end; shorter pauses are folded into the current session.
        /// </summary>
        private readonly TimeSpan IgnorPauseSessionDuration       = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Null when no stored date parses and runs were already recorded; GetAdditionalProps then
        /// reports gamingAge as -1.
        /// </summary>
        private readonly DateTime? _firstRunDate;
        private int _runCount;
        private System.DateTime     _runStartTime;
        private System.DateTime     _tutorialStartTime;
        /// <summary>
        /// Per-segment sum of spawned coins, filled by OnCoinsSpawnedForSegment. SendCoinsCount
        /// reads and removes one entry, and OnRunFinished clears the rest.
        /// </summary>
        private Dictionary<Segment, int>    _spawnedCoinsCache      = new Dictionary<Segment, int>();
        private bool                _tutorialIsActive;
        private Segment             _segment;
        private Position            _playerPos;
        private int                 _collectedCoinsCount;
        private float               _storePartCost;
        /// <summary>
        /// Holds an initialization result that arrives before Init; Init sends it once it runs.
        /// </summary>
        private bool?               _bratetorInitializationResult;
        /// <summary>
        /// DateTime.MinValue here means no session start is known yet; the first resume in
        /// OnApplicationPause then sets it instead of ending a session.
        /// </summary>
        private DateTime _sessionOnTime = (System.DateTime)PlayerPrefsParameters.CreateDateTime("SessionOnTimeKey");
        private DateTime _lastPauseTime = (System.DateTime)PlayerPrefsParameters.CreateDateTime("LastPauseTimeKey");
        private bool _isInited;
        /// <summary>
        /// Seconds of active run time, summed from Time.deltaTime by RunCountFpsCoroutine; it is
        /// divided into _totalRunFps to get averageRunFps.
        /// </summary>
        private float           _totalRunTime;
        /// <summary>
        /// Despite its name, this counts frames, one per active frame, and is not a rate.
        /// </summary>
        private int             _totalRunFps;
        /// <summary>
        /// Non-null while a frame-counting coroutine is alive; OnStartRun checks it so only one
        /// runs at a time.
        /// </summary>
        private IEnumerator     _runFpsCountCoroutine;
        private StartRunSignal  _startRunSignal;
        /// <summary>
        /// Maps the exact runtime type of the view that lost focus to the reason sent when the main
        /// menu takes focus. Lookup uses GetType(), so a subclass of a listed view does not match,
        /// and an unlisted view sends nothing.
        /// </summary>
        private readonly Dictionary<Type, SwitchToMainMenuReason> _reasonMap = new Dictionary<Type, SwitchToMainMenuReason>
        {
            {typeof(BagOpeningView),                SwitchToMainMenuReason.BagOpening},
            {typeof(SpecialOfferInfo),              SwitchToMainMenuReason.BuyCurrency},
            {typeof(ContestPosterView),             SwitchToMainMenuReason.Contest},
            {typeof(DailyChallengesView),           SwitchToMainMenuReason.Daily},
            {typeof(GameCenterView),                SwitchToMainMenuReason.GameCenter},
            {typeof(GameOverView),                  SwitchToMainMenuReason.GameOver},
            {typeof(MissionView),                   SwitchToMainMenuReason.Missions},
            {typeof(RateGameView),                  SwitchToMainMenuReason.RateGame},
            {typeof(SettingsView),                  SwitchToMainMenuReason.Settings},
            {typeof(ShopView),                      SwitchToMainMenuReason.Shop},
            {typeof(HudView),                       SwitchToMainMenuReason.ApplicationStart}
        };

        private enum SwitchToMainMenuReason
        {
            BagOpening,
            BuyCurrency,
            Contest,
            Daily,
            GameCenter,
            GameOver,
            Missions,
            RateGame,
            Settings,
            Shop,
            ApplicationStart
        }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public TapToRunSignal TapToRunSignal { private get; set; }

        [Inject]
        public TutorialFinished TutorialFinished { private get; set; }

        [Inject]
        public CrashShieldSignal CrashShieldSignal { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public ILeaderboardController LeaderboardController { get; set; }

        [Inject]
        public IProgressManager ProgressManager { private get; set; }

        [Inject]
        public ILocalNotificationController LocalNotificationController { private get; set; }

        [Inject]
        public ILevelController LevelController { private get; set; }

        /// <summary>
        /// Read by the lot and bag purchase events through ToString, so it must be set before a
        /// purchase is reported.
        /// </summary>
        public PurchaseScreen PurchaseStartedFrom { private get; set; }

        public StatsSender()
        {
            // Loads the persisted run counter so run_count continues across launches.
            _runCount = PlayerPrefs.GetInt(RunCountKey, 0);
            // Subscribes to a static event in the constructor. The handler forwards each trigger,
            // but OnPlayerPassedTrackMark drops it until Init has run.
            TrackStatsTrigger.Triggered += (gObj, lane, isInSwipe, clearedTill) =>
                OnPlayerPassedTrackMark(gObj.name, lane, isInSwipe, gObj.transform.position.z, clearedTill);
            // Passing null as the default lets a missing key be told apart from a stored value.
            var firstRunData = PlayerPrefs.GetString(FirstRunDataKey, null);
            DateTime firstRunDate;
            // A stored date that parses wins. Otherwise a fresh date is recorded only on a true
            // first launch (run count 0), so a player with earlier runs but no stored date keeps a
            // null first-run date.
            if (firstRunData != null && DateTime.TryParse(firstRunData, out firstRunDate))
            {
                _firstRunDate = firstRunDate;
            }
            else if (_runCount == 0)
            {
                _firstRunDate = DateTime.Now;
                PlayerPrefs.SetString(FirstRunDataKey, _firstRunDate.Value.ToString());
            }

            // Reports each focus change so a switch to the main menu can be logged with its
            // reason.
            FocusableUiView.CurrInteractibleViewChanged += OnUIViewBecameFocused;
        }

        [Inject]
        public StartRunSignal StartRunSignal
        {
            private get { return _startRunSignal; }
            set
            {
                // Assigning the same signal again returns early, which keeps OnStartRun from being
                // attached twice.
                if (_startRunSignal == value)
                    return;
                // Detaches from the old signal before swapping, so a replaced signal no longer
                // starts frame counting.
                if (_startRunSignal != null)
                {
                    _startRunSignal.RemoveListener(OnStartRun);
                }
                _startRunSignal = value;
                if (value != null)
                {
                    value.AddListener(OnStartRun);
                }
            }
        }

        [Inject]
        public EndRunSignal EndRunSignal { private get; set; }

        private void OnStartRun()
        {
            // Only one counting coroutine may run; a second start while one is alive does nothing,
            // and the counters keep summing into the same totals.
            if (_runFpsCountCoroutine != null)
                return;
            _runFpsCountCoroutine = RunCountFpsCoroutine();
                        RunnerContext.MonoInstance.StartCoroutine(_runFpsCountCoroutine);
        }

        /// <summary>
        /// Counts active frames and time until EndRunSignal fires. It checks the flag after each
        /// yield, so it exits on the frame after the signal, unsubscribes, and clears
        /// _runFpsCountCoroutine so the next run can start a new one.
        /// </summary>
        private IEnumerator RunCountFpsCoroutine()
        {
            var isOnRun = true;
            // The lambda is kept in a local so the very same delegate can be removed at the end.
            Action endRunAction = () => { isOnRun = false;};
            EndRunSignal.AddListener(endRunAction);
            while (isOnRun)
            {
                // Paused time, tutorial time and non-running frames are left out, so the average
                // covers real gameplay only. For example, 1800 counted frames over 60 counted
                // seconds gives averageRunFps 30.
                if (GameState.IsRunning && !GameState.IsPaused && GameState.TutorialFinished)
                {
                    _totalRunFps++;
                    _totalRunTime += Time.deltaTime;
                }
                yield return null;
            }
            EndRunSignal.RemoveListener(endRunAction);
            _runFpsCountCoroutine = null;
        }

        /// <summary>
        /// The from parameter is the view that lost focus, while CurrInteractibleView is the one
        /// that now has it. Only a switch into MainMenuView is reported. Unlike most events, this
        /// path does not check Init, and events queued this way wait in the queue until Process
        /// runs.
        /// </summary>
        private void OnUIViewBecameFocused(FocusableUiView from)
        {
            var mainMenu = FocusableUiView.CurrInteractibleView as MainMenuView;
            if (mainMenu != null)
            {
                SwitchToMainMenuReason? reason = null;
                // No previous view (none had the focus, or the one that had it is destroyed, as the
                // first start's account window is) is treated as the application start.
                if (from == null)
                {
                    reason = SwitchToMainMenuReason.ApplicationStart;
                }
                else
                {
                    SwitchToMainMenuReason temp;
                    // For example, leaving ShopView sends reason Shop, while leaving a view type
                    // that is not in _reasonMap leaves reason null and sends nothing.
                    if (_reasonMap.TryGetValue(from.GetType(), out temp))
                    {
                        reason = temp;
                    }
                }
                if (reason != null)
                {
                    var props = GetAdditionalProps();
                    props.Add("reason", reason.Value);
                    SendEvent("switchUI_to_MainMenu", "SwitchUIToMainMenu", props);
                }
            }
        }

public void Init()
    {
        // Init runs its body once. A second call does not re-subscribe listeners or start a second
        // session.
        if (_isInited)
            return;
        _isInited = true;
        // Turns the tax fraction set by Configure into the share kept after the store's cut,
        // clamped to 0..1. For example, a tax of 0.3 becomes 0.7, and a tax above 1 becomes 0.
        _storePartCost = 1 - Mathf.Clamp01(_storePartCost);
        Events.StartSession(null);
        LocalyticsSDK.StartSession();
        TapToRunSignal.AddListener(OnRunStarted);
        CrashShieldSignal.AddListener(OnCrashShield);
        // The bool the signal carries is ignored; any tutorial-finished signal counts.
        TutorialFinished.AddListener(b => OnTutorialFinished());
        SessionStarted();
        // Sends an BRATETOR initialization result that arrived before Init and was held back.
        if (_bratetorInitializationResult != null)
        {
            SendBratetorInitializationResultCore(_bratetorInitializationResult.Value);
        }
    }

    /// <summary>
    /// Only the first InAppPurchaseStoreTaxes table is used. First() throws if none is passed, and
    /// the GooglePlay rate is read whatever the platform.
    /// </summary>
    public void Configure(params IConfigTable[] configTables)
    {
        var taxes = configTables.OfType<InAppPurchaseStoreTaxes>().First();
        _storePartCost = taxes[InAppPurchaseStoreTaxes.StoreType.GooglePlay];
    }

	public void SessionStarted()
	{
		RunnerContext.MonoInstance.StartCoroutine(SessionStartedCoroutine());
	}

	/// <summary>
	/// Builds the session_start event in stages. It first waits for the start-notification info,
	/// then, if the network is reachable, waits up to 10 seconds each for the Facebook SDK to
	/// initialize and for a login. Only then does it queue the event and reset notifications.
	/// </summary>
	private IEnumerator SessionStartedCoroutine()
	{
		var props = GetAdditionalProps();

		var isCustomInfoRetreatFinished = false;
		// The callback fills props and raises the flag the loop below polls. There is no timeout,
		// so session_start is queued only after the callback runs.
		LocalNotificationController.BeginRetreateStartNotificationCustomInfo(customInfo =>
		{
			props.Add("notification", customInfo.Key ?? "no notification");
			if (customInfo.PlanedTime != null)
			{
				// Reported in whole hours, truncated toward zero. For example, 2.9 hours since the
				// planned time gives "2".
				var elapsedTime = DateTime.Now - customInfo.PlanedTime.Value;
				props.Add("elapsedTime", ((int) elapsedTime.TotalHours).ToString());
			}
			if (customInfo.FireTime != null)
			{
				props.Add("fireTime", customInfo.FireTime.Value.TimeOfDay.ToString());
			}
			isCustomInfoRetreatFinished = true;
		});
		// Yields one frame at a time until the notification callback has run.
		while (!isCustomInfoRetreatFinished)
		{
			yield return null;
		}

		const float maxWaitTime = 10.0f;
		// With no network, both Facebook waits are skipped and isFbLoggedIn is reported as False
		// at once.
		var fbInitResult = Reachability.IsNetworkAvailable();
		if (fbInitResult)
		{
			var delay = maxWaitTime;
			// The delay is reduced before the comparison, so the wait ends once about 10 seconds
			// of frame time have passed or the SDK reports initialized, whichever comes first.
			while ((delay -= Time.deltaTime) > 0 && !FB.IsInitialized)
				yield return null;
			fbInitResult = FB.IsInitialized;
		}

		if (fbInitResult) //not else
		{
			var delay = maxWaitTime;
			while ((delay -= Time.deltaTime) > 0 && !FB.IsLoggedIn)
				yield return null;
			fbInitResult = FB.IsLoggedIn;
		}

		// True only if the SDK initialized and a login appeared within their windows.
		props.Add("isFbLoggedIn", fbInitResult.ToString());

		SendEvent("session_start", "sessionStart", props);
		// Runs after the event is queued, so the notification info gathered above is read before
		// the reset.
		LocalNotificationController.ResetNotifications();
	}

	/// <summary>
	/// Forwards every pause and resume to the Events service, then tracks session length locally.
	/// Nothing happens before Init.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus)
	{
		if (!_isInited)
			return;
		if (pauseStatus)
			Events.PauseSession(GetAdditionalProps());
		else
			Events.ResumeSession(GetAdditionalProps());

		// A pause only records its time. The first resume with no known session start begins one.
		// A later resume after a long pause ends the old session and starts a new one.
		if (pauseStatus)
			_lastPauseTime = DateTime.Now;
		else if (_sessionOnTime == DateTime.MinValue)
			_sessionOnTime = DateTime.Now;
		else
		{
			// For example, a resume 30 seconds after the pause exceeds the 10-second threshold, so
			// session_end is sent. A 5-second pause sends nothing, and the session keeps its old
			// start time.
			var dt = DateTime.Now - _lastPauseTime;
			if (dt > IgnorPauseSessionDuration)
			{
				var sessionProps = GetAdditionalProps();
				// Measured from the session start to now, so it includes the pause that just
				// ended. For example, a start 5 minutes before the pause plus a 30-second pause
				// gives "00:05:30".
				var sessionDuration = DateTime.Now - _sessionOnTime;
				// Truncates to whole seconds before formatting, so the string has no fraction
				// part.
				sessionProps["sessionDuration"] = TimeSpan.FromSeconds((int)sessionDuration.TotalSeconds).ToString();
				SendEvent("session_end", "sessionEnd", sessionProps);
				_sessionOnTime = DateTime.Now;
			}

		}
	}

    /// <summary>
    /// Scales the lifetime value by the share kept after store tax. Unlike most events, this one
    /// bypasses the queue: both service calls happen immediately, ahead of any queued events.
    /// </summary>
    public void OnProductPurchased(IPurchase purchase, long ltv)
    {
        if (!_isInited)
            return;
        // For example, an ltv of 1000 with a store share of 0.7 becomes 700. The cast truncates
        // any fraction.
        ltv = (long) (ltv*_storePartCost);
        var props = GetAdditionalProps();
        // The BRATETOR purchase call gets the common props before the product, currency and price
        // fields are added.
        Events.ItemPurchased(purchase, props);
        props.Add("product", purchase.ProductId);
        props.Add("currency", purchase.Currency);
        props.Add("price", purchase.Price);
        // AddUserID adds uid to the same props object, so the Localytics event carries uid along
        // with the product fields.
        LocalyticsSDK.TagEvent("ProductPurchased", AddUserID(props), ltv);
    }

    private static string FormAwardKey(string awardId, int awardLevel)
    {
        return (awardId + "_" + awardLevel);
    }

    public void OnAwardUnlocked(string awardId, int awardLevel)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        // The achievement id and level are joined with an underscore; for example, award "run" at
        // level 3 becomes "run_3".
        props.Add("achiev_id", FormAwardKey(awardId, awardLevel));
        SendEvent("achiev_unlocked", props);
    }

    public void OnAwardRewardReceived(string awardId, int awardLevel)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("achiev_id", FormAwardKey(awardId, awardLevel));
        SendEvent("achiev_reward_received", props);
    }

    /// <summary>
    /// Sends lot_purchased for every lot. When the lot is a bag, it also sends a second event with
    /// the inventory's collection items.
    /// </summary>
    public void OnShopLotPurchased(ShopLot lot)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("lot_id", lot.Id);
        props.Add("lot_type", lot.Type.ToString());
        // Null or empty ids are sent as an empty string, so the key is always present.
        props.Add("obj_id", string.IsNullOrEmpty(lot.ObjId) ? string.Empty : lot.ObjId);
        props.Add("bundle_id", string.IsNullOrEmpty(lot.BundleId) ? string.Empty : lot.BundleId);
        props.Add("price", lot.Price);
        props.Add("amount", lot.Amount);
        props.Add("currency", lot.Currency.ToString());
        props.Add("purchased_from", PurchaseStartedFrom.ToString());
        SendEvent("lot_purchased", "LotPurchased", props);
        // This runs after lot_purchased is queued, so box_purchased follows it in the queue.
        if (lot.Type == LotType.Bag)
            OnBagPurchased(lot);
    }
    public void OnBagOpened(BagGift bagGift)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("gift_type", bagGift.Gift);
        props.Add("gift_name", bagGift.Name);
        props.Add("gift_count", bagGift.Count);
        props.Add("is_super_box", bagGift.BagName);
        SendEvent("box_opened", "BoxOpened", props);
    }

    private void OnBagPurchased(ShopLot lot)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("lot_id", lot.Id);
        props.Add("lot_type", lot.Type.ToString());
        props.Add("obj_id", string.IsNullOrEmpty(lot.ObjId) ? string.Empty : lot.ObjId);
        props.Add("bundle_id", string.IsNullOrEmpty(lot.BundleId) ? string.Empty : lot.BundleId);
        props.Add("price", lot.Price);
        props.Add("amount", lot.Amount);
        props.Add("currency", lot.Currency.ToString());
        props.Add("purchased_from", PurchaseStartedFrom.ToString());
        // Each collection entry becomes its own top-level property, keyed by the item's key.
        var dict = Inventory.GetAllCollectionItems();
        foreach (var keyValue in dict)
        {
            props.Add(keyValue.Key, keyValue.Value);
        }
        SendEvent("box_purchased", "BoxPurchased", props);
    }

    public void OnPowerupUsed(PowerupType type)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("powerup_type", type);
        SendEvent("powerup_used", "PowerupUsed", props);
    }

    public void OnUniformPurchased(string uniformId)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("uniform_id", uniformId);
        SendEvent("uniform_purchased", "UniformPurchased", props);
    }

    public void OnCharacterPurchased(string characterName)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("character_name", characterName);
        SendEvent("character_purchased", "CharacterPurchased", props);
    }

    public void OnUniformUnlocked(string uniformId)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("uniform_id", uniformId);
        SendEvent("uniform_unlocked", "UniformUnlocked", props);
    }

    public void OnCharacterUnlocked(string characterName)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("character_name", characterName);
        SendEvent("character_unlocked", "CharacterUnlocked", props);
    }

    public void OnQuestCompleted(int questId)
    {
        if (!_isInited) 
            return;
        var props = GetAdditionalProps();
        props.Add("quest_id", questId);
        props.Add("action", "completed");
        SendEvent("quest", "Quest", props);
    }

    public void OnQuestSkipped(int questId)
    {
        if (!_isInited) 
            return;
        var props = GetAdditionalProps();
        props.Add("quest_id", questId);
        props.Add("action", "skipped");
        SendEvent("quest", "Quest", props);
    }

    public void OnMissionCompleted(int score)
    {
        if (!_isInited) 
            return;
        var props = GetAdditionalProps();
        props.Add("mission_score", score);
        SendEvent("mission_completed", "MissionCompleted", props);
    }

    public void OnDailyChallengeCompleted(int consecutiveDaysCount)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("consecutive_days", consecutiveDaysCount);
        SendEvent("daily_completed", "DailyCompleted", props);
    }

#region User actions
    /// <summary>
    /// Runs on TapToRunSignal. The run counter is increased first, so run_started and every event
    /// after it carry the new count; for example, a stored 4 is sent as 5.
    /// </summary>
    private void OnRunStarted(bool skipParkour)
    {
        if (!_isInited)
            return;
        RunCount++;
        var props = GetAdditionalProps();
        SendEvent("run_started", "RunStarted", props);
        _runStartTime = DateTime.Now;
        // A run that starts before the tutorial is finished also starts tutorial timing.
        if (!GameState.TutorialFinished)
            OnTutorialStarted();
    }

    /// <summary>
    /// Builds run_finished from the frame totals and the contest state, then resets the totals. It
    /// may close an active tutorial, reports leaving the current segment, and clears all coin spawn
    /// counts.
    /// </summary>
    public void OnRunFinished(FinishRunReason reason)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        // Whole seconds only; for example, 95.7 seconds gives "00:01:35".
        props.Add("runningDuration", TimeSpan.FromSeconds((int) _totalRunTime).ToString());
        props.Add("score", GameState.RunScore + GameState.RunCoins);
        props.Add("reason", reason.ToString());
        props.Add("character", Inventory.SelectedCharacter);
        // Guards the division, so a run with no counted frames or time sends no averageRunFps key.
        if (_totalRunFps > 0 && _totalRunTime > 0)
        {
            props["averageRunFps"] = _totalRunFps/_totalRunTime;
        }
        props.Add("active_contest", ContestController.ContestReady);
        if (ContestController.ContestReady && LeaderboardController.Competition != null && ContestController.Session != null)
        {
            props.Add("contest_number", LeaderboardController.Competition.Period);
            // League number 0 stands for no current stage; the name then comes from LeaguesInfo
            // under key 0, if present.
            int _leaguNumber = LeaderboardController.Competition.CurrentStage == null ? 0 : LeaderboardController.Competition.CurrentStage.Number;

            ContestLeagueInfo league;
            // TryGetValue leaves league null when the number is missing, and then league_name is
            // sent empty.
            ContestController.LeaguesInfo.TryGetValue(_leaguNumber, out league);
            string _leagueName = league == null ? string.Empty : league.Name;

            props.Add("league_ID", _leaguNumber.ToString());
            props.Add("league_name", _leagueName);
            props.Add("team_multiplicator", ContestController.ContestStartMultiplier);
            // The number of checkpoints passed is the rise of the multiplier since the contest
            // started; for example, a start of 2 and a current 5 gives 3.
            props.Add("checkpoints_count", ContestController.Session.Multiplier - ContestController.ContestStartMultiplier);
            props.Add("contest_multiplicator", ContestController.Session.Multiplier);
            props.Add("saved_points", ContestController.Session.SavedItemCount);
            props.Add("unsaved_points", ContestController.Session.CurrItemCount);
            props.Add("time_to_checkpoint", LevelController.GetLeftSecondsToNextCheckpoint());
        }
        // The reset comes after the props are read and before the next run, so each run_finished
        // reports only its own run.
        _totalRunTime = _totalRunFps = 0;
        SendEvent("run_finished", "RunFinished", props);
        if (_tutorialIsActive)
            OnTutorialClosed(reason);
        // Reads _segment.Template, so a segment must have been entered before a run finishes.
        OnPlayerLeftSegment(_segment, reason.ToString());
        // Runs after OnPlayerLeftSegment, which has already removed the current segment's entry;
        // this drops the counts of any other segments.
        ResetSpawnedCoinsCache();
    }

    public void OnTutorialStarted()
    {
        if (!_isInited)
            return;
        _tutorialStartTime = DateTime.Now;
        SendTutorialAction("started");
        _tutorialIsActive = true;
    }

    public void OnTutorialActionCompleted(int count, PlayerMediator.PlayerAction playerAction)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        // The step number is sent as text; for example, count 3 gives "step_3".
        props.Add("action", String.Format("step_{0}", count));
        props.Add("player_action", playerAction.ToString());
        // Seconds since the tutorial started, measured from the start time set in
        // OnTutorialStarted.
        props.Add("time", (DateTime.Now - _tutorialStartTime).TotalSeconds);
        SendEvent("tutorial", "Tutorial", props);
    }

    public void OnTutorialFinished()
    {
        if (!_isInited)
            return;
        SendTutorialAction("finished");
        _tutorialIsActive = false;
    }

    public void OnTutorialClosed(FinishRunReason reason)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("action", "closed");
        props.Add("score", GameState.RunScore + GameState.RunCoins);
        props.Add("reason", reason.ToString());
        props.Add("time", (DateTime.Now - _tutorialStartTime).TotalSeconds);
        SendEvent("tutorial", "Tutorial", props);
        _tutorialIsActive = false;
    }

    /// <summary>
    /// Called from the static track trigger hooked up in the constructor. The last parameter,
    /// despite its name, is the position up to which the track was cleared, and it is sent only
    /// when present.
    /// </summary>
    public void OnPlayerPassedTrackMark(string markName, Lane lane, bool isInSwipe, float triggerPosition, float? isTrackCleared)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props["triggerName"] = markName;
        props["lane"] = lane.ToString();
        props["isInSwipe"] = isInSwipe;
        props["triggerPosition"] = triggerPosition;
        if (isTrackCleared != null)
            props["trackWasClearedTill"] = isTrackCleared.Value;
        SendEvent("track_mark", "TrackMark", props);
    }

    public void OnUserPressedButton(string button, string screen)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("button", button);
        props.Add("screen", screen);
        SendEvent("button_pressed", "ButtonPressed", props);
    }

    public void OnSettingChanged(string settingName)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("setting_name", settingName);
        SendEvent("setting_changed", "SettingChanged", props);
    }

    /// <summary>
    /// Stores the latest position, which later events read for lane and distance. It is not guarded
    /// by Init, so tracking continues before it.
    /// </summary>
    public void OnPlayerPosChanged(Position levelPos)
    {
        _playerPos = levelPos;
    }

    public void OnPlayerEnteredSegment(Segment segment)
    {
        _segment = segment;
    }

    /// <summary>
    /// Sends the leave event, then the coin tally for the same segment, which resets the collected
    /// count and that segment's spawn count.
    /// </summary>
    public void OnPlayerLeftSegment(Segment segment, string reason)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("reason", reason);
        props.Add("segment", segment.Template.Name);
        props.Add("lane", _playerPos.Lane);
        props.Add("distance", _playerPos.Distance);
        SendEvent("player_left_segment", "PlayerLeftSegment", props);
        SendCoinsCount(segment);
    }

    /// <summary>
    /// Collected coins are counted across all pickups since the last tally, while the total comes
    /// from this segment's spawn cache. For example, 7 picked up against 10 and 5 spawned gives
    /// collected 7, total 15.
    /// </summary>
    private void SendCoinsCount(Segment segment)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("segment", segment.Template.Name);
        props.Add("collected", _collectedCoinsCount);
        props.Add("total", GetSpawnedCoinsCount(segment));
        SendEvent("collected_coins", "CollectedCoins", props);
        // Both counters restart here, so the next segment's tally starts from zero.
        _collectedCoinsCount = 0;
        ResetSpawnedCoinsCount(segment);
    }

    /// <summary>
    /// Reads _segment.Template without a null check, so a segment must have been entered.
    /// </summary>
    public void OnPlayerSpendTootsToContinueRun(int retryCost, ShopLot lot)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("retry_cost", retryCost);
        if (lot != null)
        {
            props.Add("bought_lot_id", lot.Id);
            props.Add("bought_lot_amount", lot.Amount);
        }
        props.Add("segment", _segment.Template.Name);
        props.Add("lane", _playerPos.Lane);
        props.Add("distance", _playerPos.Distance);

        props.Add("active_contest", ContestController.ContestReady);
        if (ContestController.ContestReady && LeaderboardController.Competition != null && ContestController.Session != null)
        {
            props.Add("contest_number", LeaderboardController.Competition.Period.ToString());
            props.Add("checkpoint_number", ContestController.Session.Multiplier - ContestController.ContestStartMultiplier);
            props.Add("contest_multiplicator", ContestController.Session.Multiplier);
            props.Add("time_to_checkpoint", LevelController.GetLeftSecondsToNextCheckpoint());
            props.Add("saved_points", ContestController.Session.SavedItemCount);
            props.Add("unsaved_points", ContestController.Session.CurrItemCount);
            // Added only when a contest score exists, and cast to uint before sending.
            if (LeaderboardController.ContestScore != null)
                props.Add("league_point", (uint)LeaderboardController.ContestScore.Value);
            props.Add("team_multiplicator", ContestController.ContestStartMultiplier);
        }

        SendEvent("run_continue", "RunContinue", props);
    }

    /// <summary>
    /// Not guarded by Init, so coins picked up before Init still count in the next tally.
    /// </summary>
    public void OnPlayerPickedUpCoin()
    {
        _collectedCoinsCount++;
    }

    /// <summary>
    /// Repeated spawns for one segment add up instead of replacing; for example, 10 then 5 gives
    /// 15.
    /// </summary>
    public void OnCoinsSpawnedForSegment(int coins, Segment segment)
    {
        if (_spawnedCoinsCache.ContainsKey(segment))
        {
            _spawnedCoinsCache[segment] += coins;
        }
        else
        {
            _spawnedCoinsCache.Add(segment, coins);
        }
    }

    private int GetSpawnedCoinsCount(Segment segment)
    {
        int count;
        if (_spawnedCoinsCache.TryGetValue(segment, out count))
            return count;
        return 0;
    }

    private void ResetSpawnedCoinsCount(Segment segment)
    {
        _spawnedCoinsCache.Remove(segment);
    }

    private void ResetSpawnedCoinsCache()
    {
        _spawnedCoinsCache.Clear();
    }

    public void OnPlayerCollectedPickup(PlayerCollisionParams.PickupType pickup)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("pickup", pickup);
        // The segment name is left out when no segment or template is known; lane and distance are
        // always sent.
        if (_segment != null && _segment.Template != null)
        {
            props.Add("segment", _segment.Template.Name);
        }
        props.Add("lane", _playerPos.Lane);
        props.Add("distance", _playerPos.Distance);
        SendEvent("player_collected_pickup", "PlayerCollectedPickup", props);
    }

    public void OnPlayerPassedContestCheckPoint()
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        // An empty string stands for no nearest contest.
        props.Add("contestCheckPoint", ContestController.NearestContest == null ? string.Empty : ContestController.NearestContest.ID);
        props.Add("lane", _playerPos.Lane);
        props.Add("distance", _playerPos.Distance);
        SendEvent("player_contestCheckpoint_passed", "PlayerContestCheckPointPassed", props);

    }

    public void OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType pickup, Position pos)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("pickup", pickup);
        props.Add("segment", _segment.Template.Name);
        props.Add("lane", pos.Lane);
        props.Add("distance", pos.Distance);
        SendEvent("player_didnt_collect_pickup", "PlayerDidntCollectPickup", props);
    }

    public void OnBratetorFriendsUpdate(int count)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("bratetorFriendsCount", count);
        SendEvent("bratetor_friends_count_update", "BratetorFriendsCountUpdate", props);
    }

    public void OnFacebookFriendsUpdate(int count)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("fbFriendsCount", count);
        SendEvent("facebook_friends_count_update", "FacebookFriendsCountUpdate", props);
    }

    public void OnGameCenterFriendsUpdate(int count)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("gamecenterFriendsCount", count);
        SendEvent("gamecenter_friends_count_update", "GamecenterFriendsCountUpdate", props);
    }

    private void OnCrashShield()
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("segment", _segment.Template.Name);
        props.Add("lane", _playerPos.Lane);
        props.Add("distance", _playerPos.Distance);
        SendEvent("crash_shield", "CrashShield", props);
    }

    private void SendTutorialAction(string action)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("action", action);
        props.Add("time", (DateTime.Now - _tutorialStartTime).TotalSeconds);
        SendEvent("tutorial", "Tutorial", props);
    }

    /// <summary>
    /// Every write saves PlayerPrefs at once, so the counter survives an abrupt exit.
    /// </summary>
    private int RunCount
    {
        get { return _runCount; }
        set
        {
            _runCount = value;
            PlayerPrefs.SetInt(RunCountKey, _runCount);
            PlayerPrefs.Save();
        }
    }
#endregion User actions

#region Additional props
    /// <summary>
    /// Builds a new Props object on every call, so each event can add keys without affecting
    /// others. gamingAge counts whole days since the first run (3.8 days gives 3), or -1 if that
    /// date is unknown.
    /// </summary>
    private Props GetAdditionalProps()
    {
        return new Props
        {
            {"run_count", _runCount},
            {"highscore", GameState.HighScore},
            {"gamingAge",_firstRunDate != null ? (int) (DateTime.Now - _firstRunDate.Value).TotalDays : -1},
            {"shieldCount", Inventory.Shields},
            {"coinCount", Inventory.Coins},
            {"tootCount", Inventory.Whistles},
            {"currentRank", ProgressManager.CurrentRank},
            {"leagueMultiplayer", Inventory.ContestStartMultiplier}
        };
    }

    /// <summary>
    /// Changes the passed props in place and returns the same object.
    /// </summary>
    private Props AddUserID(Props props)
    {
        props.Add("uid", Accounts.MainAccount.Id);
        return props;
    }
#endregion Additional props

	internal void FBSharingAction(string shareType, bool sharingResult)
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		props.Add("share_type", shareType);
		props.Add("share_result", sharingResult);
		SendEvent("FaceBook_Sharing", "FaceBookSharing", props);
	}

	internal void FBLoginAction(bool isSuccess, string failMessage, string location)
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		props.Add("result", isSuccess.ToString());
		props.Add("login_from", location);
		props.Add("failReason", failMessage ?? "notSpesified");
		SendEvent("FaceBook_Logging", "FaceBookLogging", props);
	}

	internal void GCLoginAction(bool isSuccess)
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		props.Add("result", isSuccess.ToString());
		SendEvent("GameCenter_Logging", "GameCenterLogging", props);
	}

	internal void GPLoginAction(bool isSuccess)
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		props.Add("result", isSuccess.ToString());
		SendEvent("GooglePlay_Logging", "GooglePlayLogging", props);
	}

	private string _lastSendedScreenName;
	/// <summary>
	/// Sends a screen to Localytics straight away, skipping the queue. Only a change of screen is
	/// sent: the sequence A, A, B, A tags A, B, A, and null or empty names are ignored.
	/// </summary>
	internal void FlowScreen(string name)
	{
		if(string.IsNullOrEmpty(name) || _lastSendedScreenName == name) return;
		_lastSendedScreenName = name;
		LocalyticsSDK.TagScreen(name);
	}

	internal void SendFuseSdkCallbackStats(string callbackName, Dictionary<string, string> addInfo = null)
	{
		SendStatWithPrefix("FuseSDK_", callbackName, addInfo);
	}

	internal void SendChartboostStats(string eventName, Dictionary<string, string> addInfo = null)
	{
		SendStatWithPrefix("CB_", eventName, addInfo);
	}

	internal void SendInAddPurchaseEvent(string eventName, Dictionary<string, string> addInfo = null)
	{
		SendStatWithPrefix("INAPP_", eventName, addInfo);
	}

	internal void SendEarnCoinsEvent(string eventName, Dictionary<string, string> addInfo = null)
	{
		SendStatWithPrefix("EC_", eventName, addInfo);
	}

    /// <summary>
    /// The event name is prefix plus name, used for both services. None of the prefixed senders
    /// check Init; their events are only queued.
    /// </summary>
    private void SendStatWithPrefix(string prefix, string eventName, Dictionary<string, string> addInfo = null, bool addProps = true)
    {
        var _evName = prefix + eventName;
        var props = addProps ? GetAdditionalProps() : new Props();
        if (addInfo != null)
        {
            foreach (var pair in addInfo)
            {
                // Null or empty values are sent as a single space, so the key always carries some
                // value.
                props.Add(pair.Key, string.IsNullOrEmpty(pair.Value) ? " " : pair.Value);
            }
        }
        SendEvent(_evName, props);
    }

    public void OnVideoReward(string prizeType)
    {
        if (!_isInited)
            return;
        var props = GetAdditionalProps();
        props.Add("VideoReward", prizeType);
        SendEvent("earn_coins", "EarnCoins", props);
    }

    public void SendTimeRewardStat(string eventName, Dictionary<string, string> addInfo = null)
    {
        SendStatWithPrefix("RT_", eventName, addInfo);
    }

    public void SendFriendGiftingStat(string eventName, Dictionary<string, string> addInfo)
    {
        SendStatWithPrefix("FG_", eventName, addInfo);
    }

    public void SendAppInvite(string result, string message)
    {
        SendStatWithPrefix("APPINV_", "Result", new Dictionary<string, string>()
        {
            {"result", result},
            {"message", message}
        });
    }


    public void SendContestStartStat(string competitionId, int dayStart, int contestNumber, string contestName)
    {
        var _addInfo = new Dictionary<string, string>();
        _addInfo.Add("id_competition", competitionId);
        _addInfo.Add("day_start", dayStart.ToString());
        _addInfo.Add("contest_number", contestNumber.ToString());
        _addInfo.Add("contest_name", contestName);

        SendStatWithPrefix("CONTEST_", "Сontest_start", _addInfo);
    }

    public void SendContestEndStat(string competitionId, int dayEnd, int contestNumber, string contestName)
    {
        var _addInfo = new Dictionary<string, string>();
        _addInfo.Add("id_competition", competitionId);
        _addInfo.Add("day_end", dayEnd.ToString());
        _addInfo.Add("contest_number", contestNumber.ToString());
        _addInfo.Add("contest_name", contestName);

        SendStatWithPrefix("CONTEST_", "Contest_end", _addInfo);
    }

    public void SendLeagueStartStat(int contestNumber, int leagueTimeStart, int leagueDateStart, int leagueID, string leagueName, int leaguePlace, int leaguePoint, uint teamMultiplicator)
    {
        var _addInfo = new Dictionary<string, string>();
        _addInfo.Add("contest_number", contestNumber.ToString());
        _addInfo.Add("league_time_start", leagueTimeStart.ToString());
        _addInfo.Add("league_date_start", leagueDateStart.ToString());
        _addInfo.Add("league_ID", leagueID.ToString());
        _addInfo.Add("league_name", leagueName);
        _addInfo.Add("league_place", leaguePlace.ToString());
        _addInfo.Add("league_point", leaguePoint.ToString());
        _addInfo.Add("team_multiplicator", teamMultiplicator.ToString());

        SendStatWithPrefix("CONTEST_", "Contest_leagues_start", _addInfo);
    }

    public void SendLeagueEndStat(int contestNumber, int leagueTimeEnd, int leagueDateEnd, int leagueID, string leagueName, int leaguePlace, int leaguePoint)
    {
        var _addInfo = new Dictionary<string, string>();
        _addInfo.Add("contest_number", contestNumber.ToString());
        _addInfo.Add("league_time_end", leagueTimeEnd.ToString());
        _addInfo.Add("league_date_end", leagueDateEnd.ToString());
        _addInfo.Add("league_ID", leagueID.ToString());
        _addInfo.Add("league_name", leagueName); 
        _addInfo.Add("league_place", leaguePlace.ToString());
        _addInfo.Add("league_point", leaguePoint.ToString());

        SendStatWithPrefix("CONTEST_", "Contest_leagues_end", _addInfo);
    }

    public void SendContestRewardStat(int contestNumber, int claimRewardDate, int lotId01, int lotId02, int lotId03, int leagueID, string leagueName, int leaguePlace, int leaguePoint, uint teamMultiplicator)
    {
        var _addInfo = new Dictionary<string, string>();
        _addInfo.Add("contest_number", contestNumber.ToString());
        _addInfo.Add("claim_reward_date", claimRewardDate.ToString());
        _addInfo.Add("lot_id01", lotId01.ToString());
        _addInfo.Add("lot_id02", lotId02.ToString());
        _addInfo.Add("lot_id03", lotId03.ToString());
        _addInfo.Add("league_ID", leagueID.ToString());
        _addInfo.Add("league_name", leagueName);
        _addInfo.Add("league_place", leaguePlace.ToString());
        _addInfo.Add("league_point", leaguePoint.ToString());
        _addInfo.Add("team_multiplicator", teamMultiplicator.ToString());

        SendStatWithPrefix("CONTEST_", "Contest_reward", _addInfo);
    }

    public void SendContestCheckpointStat(int contestNumber, uint checkpointNumber, uint checkpointMultiplicator, uint savedPoints, uint leaguePoint, float timeToCheckpoint, uint teamMultiplicator)
    {
        var _addInfo = new Dictionary<string, string>();
        _addInfo.Add("contest_number", contestNumber.ToString());
        _addInfo.Add("checkpoint_number", checkpointNumber.ToString());
        _addInfo.Add("checkpoint_multiplicator", checkpointMultiplicator.ToString());
        _addInfo.Add("saved_points", savedPoints.ToString());
        _addInfo.Add("league_point", leaguePoint.ToString());
        _addInfo.Add("time_to_checkpoint", timeToCheckpoint.ToString());
        _addInfo.Add("team_multiplicator",teamMultiplicator.ToString());

        SendStatWithPrefix("CONTEST_", "Contest_checkpoint", _addInfo);
    }

    /// <summary>
    /// Before Init, the result is held and sent by Init. Only the last value given before Init is
    /// kept.
    /// </summary>
    public void SendBratetorInitializationResult(bool success)
    {
        if (_isInited)
        {
            SendBratetorInitializationResultCore(success);
        }
        else
        {
            _bratetorInitializationResult = success;
        }
    }

    /// <summary>
    /// Not guarded by Init, because its two callers already decide when sending is allowed.
    /// </summary>
    private void SendBratetorInitializationResultCore(bool success)
    {
        var props = GetAdditionalProps();
        props.Add("result", success ? 1 : 0);
        SendEvent("LOAD_RSLtoken", props);
    }

	public void SendBratetorAccountCreationDialogStart()
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		SendEvent("LOAD_ProfileLog", props);
	}

	/// <summary>
	/// Sends the result's numeric enum value (Error 0, Guest 1, Facebook 2).
	/// </summary>
	public void SendBratetorAccountCreationDialogResult(AccountCreationDialogResult result, string avatar = null)
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		props.Add("result", (int)result);
		// Only the file name of the avatar is sent when IsNotBlank holds; for example, "a/b/c.png"
		// becomes "c.png".
		if (avatar.IsNotBlank())
		{
			props.Add("avatar", Path.GetFileName(avatar));
		}
		SendEvent("LOAD_ProfileGet", props);
	}

	public void SendBratetorAccountCreationButtonPressed()
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		SendEvent("LOAD_ProfileInit", props);
	}

	/// <summary>
	/// The event name is "LOAD_" plus location, used for both services.
	/// </summary>
	public void SendLoadingEvent(string location)
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		SendEvent("LOAD_"+ location, props);
	}

	public void SendLinkFbToBratetor(bool success)
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		props.Add("result", success ? 1 : 0);
		SendEvent("Fb_to_BRATETOR", props);
	}

	public void SendLinkSpToBratetor(bool success)
	{
		if (!_isInited)
			return;
		var props = GetAdditionalProps();
		props.Add("result", success ? 1 : 0);
		SendEvent("Social_to_BRATETOR", props);
	}


#region Event queue
    /// <summary>
    /// One queued event. BratetorSent records that the first phase of Process is done for it, so
    /// the next call does the Localytics phase.
    /// </summary>
    private class Event
    {
        public bool BratetorSent;
        public string BratetorName;
        public string LocalyticsName;
        public Props Props;
    }

    /// <summary>
    /// Events wait here in arrival order until Process drains them, two calls per event.
    /// </summary>
    private readonly Queue<Event> _queue = new Queue<Event>();

    /// <summary>
    /// Only queues; nothing goes to either service until Process runs.
    /// </summary>
    private void SendEvent(string bratetorName, string localyticsName, Props props)
    {
        _queue.Enqueue(new Event {BratetorName = bratetorName, LocalyticsName = localyticsName, Props = props});
    }

    /// <summary>
    /// Uses the same name for both services.
    /// </summary>
    private void SendEvent(string name, Props props)
    {
        SendEvent(name, name, props);
    }

    /// <summary>
    /// Each queued event needs two calls to leave the queue. The first call sends it to the BRATETOR
    /// Events service and only marks it sent. The second tags it in Localytics and then dequeues
    /// it. So one call sends at most one service call, and events go out strictly in the order they
    /// were queued.
    /// </summary>
    public void Process()
    {
        if (_queue.Count > 0)
        {
            var e = _queue.Peek();
            if (!e.BratetorSent)
            {
                Events.TrackCustom(e.BratetorName, e.Props);
                e.BratetorSent = true;
            }
            else
            {
                // The uid is added to the same Props object only after the BRATETOR send, so the uid
                // goes to Localytics alone. If the two phases were swapped, the BRATETOR event would
                // carry the uid as well.
                LocalyticsSDK.TagEvent(e.LocalyticsName, AddUserID(e.Props));
                _queue.Dequeue();
            }
        }
    }
#endregion Event queue
}
}
