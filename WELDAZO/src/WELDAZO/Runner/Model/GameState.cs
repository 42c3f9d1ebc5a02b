/*
 * Keeps the live run counters (score, coins, meters, time, contest items) and multipliers in
 * obscured types, and reads or writes a few profile values straight to PlayerPrefs. RunState
 * changes go through a transition table and raise RunStateChanged. The day-event bonus and the
 * time reward each start as a placeholder in the constructor. Two coroutines on
 * RunnerContext.MonoInstance then wait for the injected controllers and give them
 * SetNewDayEventBonus or SetNewTimeReward as a callback, so the controllers replace the current
 * value from then on. The constructor therefore needs RunnerContext.MonoInstance to exist already.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using JetBrains.Annotations;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Controllers.Social;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Unity.PlayerPrefsParameters;
using UnityEngine;
using Random = System.Random;

namespace WELDAZO.Runner.Model
{
    /// <summary>
    /// Central mutable state for a run and the player profile; the scores, coins, meters and
    /// multipliers are kept in obscured types.
    /// </summary>
    public class GameState : IGameState
    {
        /// <summary>
        /// TutorialFinished is stored as the int 1 or 0 under this key.
        /// </summary>
        private const string TutorialStateKey = "TutorialFinished";
        private const string ContestAnnounceShowDay = "ContestPosterShowedDay";
        private const string RewardAdViewDate = "RewardAdViewDate";
        private const string RewardAdTimesWatchedKey = "RewardAdTimesWatched";

        /// <summary>
        /// The constructor sets these through the property setters, so every multiplier starts at
        /// 1.
        /// </summary>
        private ObscuredInt _coinsMultiplier;
        private ObscuredInt _contestMultiplier;
        private bool _isPaused;
        /// <summary>
        /// The constructor captures this, so unpausing before any pause restores the start-up time
        /// scale.
        /// </summary>
        private float _prevTimeScale;
        private ObscuredInt _scoreMultiplier;
        private ObscuredInt _highScore;
        private ObscuredInt _runCoins;
        private ObscuredFloat _runMeters;
        private ObscuredInt _runScore;
        private ObscuredInt _runContestItems;
        private ObscuredFloat _runTime;
        private ObscuredUInt _overallContestPoints;
        /// <summary>
        /// Starts at the enum's zero value, and row 0 of the table allows only the move to the
        /// value with byte 1. Any other first assignment throws.
        /// </summary>
        private RunState _runState;
        private Action _currDayBonusDisposeAction;
        private Action _currTimeRewardDisposeAction;

        private readonly List<BagGift.BagGift> _bagGifts = new List<BagGift.BagGift>();

        /// <summary>
        /// Rows are the current RunState and columns the target, both indexed by the enum's byte
        /// value; the enum must stay in this order and have six members.
        /// </summary>
        private bool[][] _awailableRunstateTransitions = new []
        {
            new[] { false,       true,    false,   false,      false,       false,      },
            new[] { false,       false,   true,    true,       false,       false,      },
            new[] { false,       false,   false,   true,       true,        false,      },
            new[] { false,       true,    true,    false,      false,       true,      },
            new[] { false,       false,   true,    false,      false,       true,      },
            new[] { true,        false,   false,   false,      false,       false,      },

        };

        /// <summary>
        /// Created once and returned by LastDailyVideoTime, so every caller shares the same
        /// parameter object.
        /// </summary>
        private readonly PlayerPrefsParameter<DateTime> _lastDailyVideoTime = PlayerPrefsParameters.CreateDateTime("Daily_video_last_check_timestamp");

        public GameState()
        {
            _prevTimeScale = Time.timeScale;

            ScoreMultiplier = 1;
            CoinsMultiplier = 1;
            ContestMultiplier = 1;
            // Has no clamping setter, unlike the multipliers, so it is assigned directly.
            NothingChanceModifier = 1;
            InShop = false;
            // The setter is public, so callers may replace this list rather than fill it.
            ScooterOffPoints = new List<float>();

            // Placeholder bonus with rate 1 for one day, so CurrDayEventBonus is never null before
            // the controller arrives.
            SetNewDayEventBonus(DayEventBonusType.None, 1, (float)TimeSpan.FromDays(1).TotalSeconds);
            // Injection happens after the constructor, so controller setup waits in a coroutine
            // until the dependency is set.
            RunnerContext.MonoInstance.StartCoroutine(InitDayEventControllerCoroutine());

            // Placeholder reward of zero lasting 100 days until the real controller replaces it.
            SetNewTimeReward(TimeRewardType.None, 0, TimeSpan.FromDays(100));
            // Both coroutines start on the same MonoInstance and wait independently, so either
            // controller may be initialised first.
            RunnerContext.MonoInstance.StartCoroutine(InitTimeRewardControllerCoroutine());
        }

        /// <summary>
        /// InitDayEventControllerCoroutine polls this each frame. Until it is set, the placeholder
        /// bonus stays current.
        /// </summary>
        [Inject]
        public IDayEventController DayEventController { private get; set; }

        [Inject]
        public GameServicesController GameServicesController { private get; set; }

        [Inject]
        public TimeRewardController TimeRewardController { private get; set; }

        [Inject]
        public IAdController AdController { private get; set; }

        /// <summary>
        /// The constructor's placeholder TimeReward is built before injection.
        /// InitTimeRewardControllerCoroutine waits for this signal before the controller creates
        /// real rewards.
        /// </summary>
        [NotNull, Inject]
        public Signals.AppPauseOrFocusChangedSignal PauseFocusesignal { private get; set; }

        [Inject] public EarnCoinsController EarnCoinsController { private get; set; }
        [Inject] public IFriendGiftingState FriendGiftState { private get; set; }

        public int AllowedCrashes { get; set; }

        public IEnumerable<Model.BagGift.BagGift> BagGifts
        {
            // Returns the backing list, so enumeration sees later AddBagGift and RemoveBagGift
            // calls. Changing the list while enumerating it makes List throw.
            get { return _bagGifts; }
        }

        public int BasePointsPerCell { get; set; }
        public bool ProgressRestored { get; set; }

        public bool CanRun { get; set; }

        public int CoinsMultiplier
        {
            get { return _coinsMultiplier; }

            // Multipliers are clamped to at least 1, so a zero or negative value cannot cancel or
            // invert earnings.
            set
            {
                // For example, setting 0 or -3 stores 1, while setting 4 stores 4.
                if (value < 1) value = 1;
                _coinsMultiplier = value;
            }
        }

        public int ContestMultiplier
        {
            get { return _contestMultiplier; }

            set
            {
                if (value < 1) value = 1;
                _contestMultiplier = value;
            }
        }

        public Lane CurrentLane
        {
            get { return GetCurrentLane(); }
        }

        public int HighScore
        {
            // No clamping here. HighScore, like the run counters below, accepts any int, including
            // negatives.
            get { return _highScore; }
            set { _highScore = value; }
        }

        public bool InShop { get; set; }
        public bool IsBootsUsing { get; set; } 
        public bool IsSuperballUsing { get; set; }
        public bool IsCupUsing { get; set; }
        public bool IsGlovesUsing { get; set; }
        public bool IsGrounded { get; set; }
        public bool IsScoreMutiplierUsing { get; set; }
        public bool IsOnScooter { get; set; }

        public bool IsPaused
        {
            get { return _isPaused; }

            // The previous time scale is saved only on pausing, so setting true twice keeps the
            // first saved value and unpausing restores it.
            set
            {
                if (value && !_isPaused)
                    _prevTimeScale = Time.timeScale;
                // Example: the scale is 1.5, so pausing stores 1.5 and sets 0, and unpausing sets
                // 1.5 again. Setting false while not paused still writes the saved scale back.
                Time.timeScale = value ? 0 : _prevTimeScale;
                _isPaused = value;
            }
        }

        public bool IsRunning { get; set; }
        public bool IsWaitingForSave { get; set; }
        public bool IsShieldActive { get; set; }
        public float NothingChanceModifier { get; set; }
        public bool PlayerIsSpawned { get; set; }
        public Vector3 PlayerPosition { get; set; }
        public int Retries { get; set; }

        public int RunCoins
        {
            get { return _runCoins; }
            set { _runCoins = value; }
        }

        public float RunMeters
        {
            get { return _runMeters; }

            set { _runMeters = value; }
        }

        public int RunScore
        {
            get { return _runScore; }
            set { _runScore = value; }
        }

        public int RunContestItems
        {
            get { return _runContestItems; }
            set { _runContestItems = value; }
        }

        public float RunTime
        {
            get { return _runTime; }
            set { _runTime = value; }
        }

        public bool IsRunContestActive { get; set; }

        public uint OverallContestPoints
        {
            get { return _overallContestPoints; }
            set { _overallContestPoints = value; }
        }

        public List<float> ScooterOffPoints { get; set; }

        public int ScoreMultiplier
        {
            get { return _scoreMultiplier; }

            set
            {
                if (value < 1) value = 1;
                _scoreMultiplier = value;
            }
        }

        public bool TutorialFinished
        {
            get
            {
                // Any stored value other than 1 reads as false.
                return PlayerPrefs.GetInt(TutorialStateKey, 0) == 1;
            }

            set
            {
                PlayerPrefs.SetInt(TutorialStateKey, value ? 1 : 0);
            }
        }

        public bool TutorialSlowdown { get; set; }

        public int RewardAdTimesWatched
        {
            // Not clamped, so a negative value is stored as given.
            get { return PlayerPrefs.GetInt(RewardAdTimesWatchedKey, 0); }
            set { PlayerPrefs.SetInt(RewardAdTimesWatchedKey, value); }
        }

        /// <summary>
        /// An empty or unparsable stored value yields DateTime.MinValue. Values are written and
        /// parsed with the invariant culture.
        /// </summary>
        public DateTime LimitedRewardViewDeadline
        {
            get
            {
                var dateStr = PlayerPrefs.GetString(RewardAdViewDate, null);
                DateTime date;
                DateTime.TryParse(dateStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

                return date;
            }

            // The invariant general format keeps whole seconds only, so a value read back can
            // differ from the one written by less than a second.
            set { PlayerPrefs.SetString(RewardAdViewDate, value.ToString(CultureInfo.InvariantCulture)); }
        }

        public DateTime ContestPosterShowedDay 
        {
            get 
            {
                var dateStr = PlayerPrefs.GetString(ContestAnnounceShowDay, null);
                DateTime date;
                DateTime.TryParse(dateStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

                // Only the date part matters, because the poster is tracked once per day.
                return date.Date;
            }

            set { PlayerPrefs.SetString(ContestAnnounceShowDay, value.ToString(CultureInfo.InvariantCulture)); }
        }

        public void AddBagGift(BagGift.BagGift gift)
        {
            // Duplicates are allowed. RemoveBagGift removes only the first equal entry.
            _bagGifts.Add(gift);
        }

        public void ClearBagGifts()
        {
            _bagGifts.Clear();
        }

        public void RemoveBagGift(BagGift.BagGift gift)
        {
            _bagGifts.Remove(gift);
        }

        private Lane GetCurrentLane()
        {
            // A dead zone of ±0.1 on x counts as the center lane, so small drift does not flip
            // lanes.
            if (PlayerPosition.x < -0.1f)
            {
                // Example: x = -0.5 gives Left, x = 0.05 gives Center, and exactly -0.1 or 0.1
                // also gives Center.
                return Lane.Left;
            }

            if (PlayerPosition.x > 0.1f)
            {
                return Lane.Right;
            }

            return Lane.Center;
        }

        /// <summary>
        /// The second argument is the state before the change.
        /// </summary>
        public event Action<IGameState, RunState> RunStateChanged;

        public RunState RunState
        {
            get
			{
                return _runState;
			}

            set
            {

                // Disallowed transitions throw and leave the state and listeners untouched; the
                // previous state is passed to RunStateChanged.
                if (!_awailableRunstateTransitions[(byte)_runState][(byte)value])
                    throw new InvalidOperationException(
                        string.Format("GameState.RunState.set: не допустимый переход из {0} в {1}", _runState.ToString(), value.ToString()));
                var previousState = _runState;
                _runState = value;
                // The field is updated before dispatch, so handlers that read RunState see the new
                // state. Example: from the state with byte 1, row 1 allows only the states with
                // bytes 2 and 3.
                RunStateChanged.Dispatch(this, previousState);
            }
        }

        public IEnumerable<RunState> AwailableRunStates { get { return new RunState[] { }; } }

        public event Action<IGameState, DayEventBonus> DayEventBonusChanged;

        public DayEventBonus CurrDayEventBonus { get; private set; }

        /// <summary>
        /// The previous bonus's dispose action runs before the new one is created, so only one
        /// bonus timer is live; listeners receive the old bonus.
        /// </summary>
        private void SetNewDayEventBonus(DayEventBonusType type, float rate, float secondsToElapse)
        {
            // On the constructor's first call this is null, so DayEventBonusChanged listeners
            // receive null as the previous bonus.
            var prevBonus = CurrDayEventBonus;

            _currDayBonusDisposeAction.Dispatch();
            // The out parameter stores the new bonus's dispose action, which the next call runs
            // before replacing it.
            CurrDayEventBonus = new DayEventBonus(type, rate, secondsToElapse, RunnerContext.MonoInstance, out _currDayBonusDisposeAction);
            DayEventBonusChanged.Dispatch(this, prevBonus);
        }

        private System.Collections.IEnumerator InitDayEventControllerCoroutine()
        {
            // Checks once per frame. If the controller is never injected, the coroutine keeps
            // waiting and the placeholder stays.
            while (DayEventController == null)
            {
                yield return null;
            }

            // The controller gets SetNewDayEventBonus as its callback and decides when to swap in
            // a new bonus.
            DayEventController.Init(SetNewDayEventBonus);
        }

        public event Action<IGameState, TimeReward> TimeRewardChanged;

        public TimeReward CurrTimeReward { get; private set; }

        /// <summary>
        /// An iterator, so each Any call in the coroutine reads the current property values again.
        /// </summary>
        private IEnumerable<object> InitTimewRewardControllerObjects
        {
            get
            {
                yield return PauseFocusesignal;
                yield return TimeRewardController;
            }
        }

        private void SetNewTimeReward(TimeRewardType type, uint amount, TimeSpan timeToClamp)
        {
            // On the constructor's first call this is null, so TimeRewardChanged listeners receive
            // null as the previous reward.
            var prevTimeReward = CurrTimeReward;

            _currTimeRewardDisposeAction.Dispatch();
            // Each reward gets the pause/focus signal, and its dispose action is kept for the next
            // replacement.
            CurrTimeReward = new TimeReward(type, amount, timeToClamp, PauseFocusesignal, out _currTimeRewardDisposeAction);
            TimeRewardChanged.Dispatch(this, prevTimeReward);
        }

        private System.Collections.IEnumerator InitTimeRewardControllerCoroutine()
        {
            // Waits until both the pause signal and the controller are injected, then one more
            // frame before Init.
            while (InitTimewRewardControllerObjects.Any(o => (o == null)))
                yield return null;
            // One more frame passes after both dependencies appear, before the controller is
            // initialised.
            yield return null;
            // From here on the controller replaces CurrTimeReward through SetNewTimeReward.
            TimeRewardController.Init(SetNewTimeReward);
        }

        /// <summary>
        /// Always the same instance, so values written through it go to the shared PlayerPrefs key.
        /// </summary>
        public PlayerPrefsParameter<DateTime> LastDailyVideoTime
        {
            get { return _lastDailyVideoTime; }
        }
    }
}
