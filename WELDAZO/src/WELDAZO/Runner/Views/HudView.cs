/*
 * Builds and drives the in-run HUD: score, multiplier, coin and key counts, shield count, one
 * countdown bar per active powerup, headstart buttons, tutorial hints, yellow/red cards and a
 * contest panel. Awake creates the money, record and contest panels under their mount points,
 * finds the headstart buttons and zeroes the display. Button presses go out through
 * HudButtonClicked and HeadStartButtonPressed. Countdown bars are taken from and returned to the
 * pool manager, so PoolManager must be assigned before ShowPowerUpCountdown first creates a bar.
 * `_powerupFills` holds each live bar by powerup and is the state shared by the countdown methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;
using WELDAZO.Unity;
using WELDAZO.Unity.Extensions;
using WELDAZO.Unity.ObjectPool;
using WELDAZO.Unity.Types;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Views
{
    public class HudView : FocusableUiView
    {
        /// <summary>
        /// Name of the integer parameter that ShowTutorialHint sets on the hints animator to the
        /// hint's byte value.
        /// </summary>
        private const string TutorHintAnimator_TutorState = "TutorState";

        [SerializeField]
        private GameObject _moneyPanelPrefab;

        [SerializeField]
        private Transform _moneyPanelMountpoint;

        [SerializeField]
        private GameObject _recordPanelPrefab;
        [SerializeField]
        private Transform _recordPanelMountpoint;
        [SerializeField]
        private GameObject _eventPanelPrefab;
        [SerializeField]
        private Transform _eventPanelMountpoint;


        [SerializeField]
        private UILabel _scoreLabel;

        [SerializeField]
        private UILabel _multiplierLabel;

        [SerializeField]
        private UIGrid _countdowns;

        [SerializeField]
        private GameObject _powerupCountdownPrefab;

        [SerializeField]
        private UILabel _shieldCountLabel;

        [SerializeField]
        private HUDCardsView _cardsPrefab;
        [SerializeField]
        private Transform _cardsViewMountPoint;

        [SerializeField]
        private UISprite _fade;

        [SerializeField]
        private GameObject _mainElements;

        [SerializeField]
        private GameObject _headstartElements;

        /// <summary>
        /// Read-only through ShowHeadStartsTime; this class does nothing else with it.
        /// </summary>
        [SerializeField]
        private float _showHeadStartsTime = 5;

        /// <summary>
        /// A PowerupType cast to int indexes this array, which is sized to EnumUtils.GetMaxValue
        /// plus one; a null slot means that powerup has no countdown bar on screen.
        /// </summary>
        private readonly PowerupCountdown[] _powerupFills = new PowerupCountdown[EnumUtils.GetMaxValue<PowerupType>() + 1];

        /// <summary>
        /// Raised by the OnPause, OnSpeed* and OnMulti* handlers, each with its own HudEventType.
        /// </summary>
        public event Action<HudEventType> HudButtonClicked;
        /// <summary>
        /// Raised by the handler Awake attaches to each headstart button, passing this view and the
        /// button's Type.
        /// </summary>
        public event Action<HudView, PowerupType> HeadStartButtonPressed;
        private UILabel _playerCoins;
        private UILabel _playerKeys;
        private ContestPanelView _contestView;

        /// <summary>
        /// Flags can be combined: MainPart | Headstarts (value 3) shows both element roots at once.
        /// </summary>
        [Flags]
        public enum ShowingState : byte
        {
            Headstarts = 1 << 0,
            MainPart = 1 << 1
        }

        /// <summary>
        /// Passing true includes buttons on inactive children.
        /// </summary>
        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return GetComponentsInChildren<UIButton>(true); }
        }

        private HeadStartButtonView[] _headStartList;

        private IPoolManager _poolManager;

        /// <summary>
        /// Write-only; assigning it also preloads countdown bars into the pool.
        /// </summary>
        public IPoolManager PoolManager
        {
            set
            {
                SetPoolManager(value);
            }
        }

        public GameObject ContestPanel
        {
            get; private set;
        }

        public BeatingRecordView BeatingRecord
        {
            get;
            private set;
        }

        public void OnPause()
        {
            HudButtonClicked.Dispatch(HudEventType.Pause);
        }

        public void OnSpeedIncrease()
        {
            HudButtonClicked.Dispatch(HudEventType.IncreaseSpeed);
        }

        public void OnSpeedDecrease()
        {
            HudButtonClicked.Dispatch(HudEventType.DecreaseSpeed);
        }

        public void OnMultiDecrease()
        {
            HudButtonClicked.Dispatch(HudEventType.DecreaseMulti);
        }

        public void OnMultiIncrease()
        {
            HudButtonClicked.Dispatch(HudEventType.IncreaseMulti);
        }

        /// <summary>
        /// The setter returns early when the value is unchanged, so UpdateElements runs only on a
        /// real change.
        /// </summary>
        public ShowingState CurrShowingState
        {
            get
            {
                return _showingState;
            }
            set
            {
                if (_showingState == value)
                    return;
                _showingState = value;
                UpdateElements(value);
            }
        }

        /// <summary>
        /// Each flag switches its own root: Headstarts (1) shows only the headstart elements,
        /// MainPart (2) only the main ones, and 3 shows both.
        /// </summary>
        private void UpdateElements(ShowingState value)
        {
            _mainElements.SetActive(((byte)CurrShowingState & (byte)ShowingState.MainPart) == (byte)ShowingState.MainPart);
            _headstartElements.SetActive(((byte)CurrShowingState & (byte)ShowingState.Headstarts) == (byte)ShowingState.Headstarts);
        }

        private ShowingState _showingState = ShowingState.MainPart;

        /// <summary>
        /// Zeroes score, coins and both multipliers through OnChangeValues; a multiplier of 0 also
        /// hides the multiplier label, since it only shows above 1.
        /// </summary>
        public void Reset(Dictionary<PowerupType, ushort> powerupCounts)
        {
            var reset = new HudUpdateParams();
            reset.ScoreMultiplier = 0;
            reset.CoinsMultiplier = 0;
            reset.Score = 0;
            reset.Coins = 0;

            OnChangeValues(reset);
            foreach (var button in _headStartList)
            {
                // A headstart type missing from the dictionary gets quantity 0.
                button.Quantity = powerupCounts.ContainsKey(button.Type) ? powerupCounts[button.Type] : (ushort)0;
            }
        }

        /// <summary>
        /// When this powerup already has a bar, it is refilled to 1 instead of a second bar being
        /// created.
        /// </summary>
        public void ShowPowerUpCountdown(PowerupType powerup, string icon, Color color)
        {
            var powerupIdx = (int)powerup;
            var fill = _powerupFills[powerupIdx];
            if (fill != null)
            {
                fill.FillAmount = 1;
                return;
            }

            _powerupFills[powerupIdx] = CreateCountdown(powerup, icon, color);
        }

        /// <summary>
        /// Returns every live bar to the pool and clears its slot.
        /// </summary>
        public void FinishAllCountdowns()
        {
            for (int i = 0, n = _powerupFills.Length; i < n; ++i)
            {
                if (_powerupFills[i] != null)
                {
                    FinishCountdown(_powerupFills[i].gameObject);
                    _powerupFills[i] = null;
                }
            }
        }

        /// <summary>
        /// Order matters: Reset needs `_headStartList` and the money labels, so it runs after they
        /// are found.
        /// </summary>
        protected override void Awake()
        {
            var moneyPanel = GameObjectUtils.InstantiatePrefab(_moneyPanelPrefab, _moneyPanelMountpoint);
            // An exception from these lookups is caught, so Awake carries on with the labels
            // unset.
            try
            {
                _playerCoins = moneyPanel.FindChild("CoinsCount").GetComponent<UILabel>();
                _playerKeys = moneyPanel.FindChild("KeysCount").GetComponent<UILabel>();
            }
            catch { };

            BeatingRecord = NGUITools.AddChild(_recordPanelMountpoint.gameObject, _recordPanelPrefab).GetComponent<BeatingRecordView>();

            _headStartList = GetComponentsInChildren<HeadStartButtonView>(true);
            foreach (var so in _headStartList)
            {
                // The handler captures this view and forwards the pressed button's Type.
                so.Pressed +=(HeadStartButtonView source) => { HeadStartButtonPressed.Dispatch(this, source.Type); };
            }
            ContestPanel = NGUITools.AddChild(_eventPanelMountpoint.gameObject, _eventPanelPrefab);
            _contestView = ContestPanel.GetComponent<ContestPanelView>();
            base.Awake();
            // An empty dictionary sets every headstart quantity to 0.
            Reset(new Dictionary<PowerupType, ushort>());
            // Called directly because assigning the unchanged initial state through the setter
            // would return early.
            UpdateElements(CurrShowingState);
        }

        /// <summary>
        /// Left empty, so this view does nothing when asked to enable or disable its button
        /// actions.
        /// </summary>
        protected override void EnableButtonsActions(bool enable)
        { }

        protected override void OnEnable()
        {
            // Passing false means the tutorial is not finished, so the hints root is shown again
            // and the stored hint is reapplied.
            ActivateTutorialHints(false);
            base.OnEnable();
        }
        /// <summary>
        /// A cancel input pauses the run after the base handling.
        /// </summary>
        public override void OnCancel()
        {
            base.OnCancel();
            OnPause();
        }

        /// <summary>
        /// Puts the new bar one cell below the lowest existing child. For example, children at y 0
        /// and -40 with cellHeight 40 give initialY -80; with no children it stays 0. The bar is
        /// then taken from the pool and the grid is repositioned.
        /// </summary>
        private PowerupCountdown CreateCountdown(PowerupType powerup, string icon, Color color)
        {
            var initialY = 0F;
            var childCount = _countdowns.transform.childCount;
            if (childCount > 0)
            {
                var minY = _countdowns.transform.GetChild(0).transform.localPosition.y;
                for (var i = 1; i < childCount; i++)
                {
                    var localY = _countdowns.transform.GetChild(i).transform.localPosition.y;
                    // The epsilon keeps children at the same height from counting as a new
                    // minimum.
                    if (localY + UnityEngine.Mathf.Epsilon < minY)
                        minY = localY;
                }
                initialY = minY - _countdowns.cellHeight;
            }

            var go = NGUITools.AddInstantiatedChild(_countdowns.gameObject, _poolManager.Pop(_powerupCountdownPrefab).Instance);
            var countdown = go.GetComponent<PowerupCountdown>();
            countdown.Init(powerup, icon, color);
            countdown.transform.SetLocalY(initialY);
            // Named after the powerup's enum name.
            countdown.name = powerup.ToString();

            _countdowns.Reposition();

            return countdown;
        }

        /// <summary>
        /// Does nothing when this powerup has no bar.
        /// </summary>
        public void OnPowerupIsOver(PowerupType powerup)
        {
            var powerupIdx = (int)powerup;
            var fill = _powerupFills[powerupIdx];
            if (fill != null)
            {
                FinishCountdown(fill.gameObject);
                _powerupFills[powerupIdx] = null;
            }
        }

        private void FinishCountdown(GameObject go)
        {
            // Detached from the grid before pooling so the Reposition call below lays out only the
            // remaining bars.
            go.transform.parent = null;
            _poolManager.Push(go,true,false);

            _countdowns.Reposition();
        }

        /// <summary>
        /// Each bar's fill is set to its timer's Left value; timers for powerups without a bar are
        /// ignored.
        /// </summary>
        public void FillCountdowns(IEnumerable<PowerupTimer> timers)
        {
            foreach (var timer in timers)
            {
                var fill = _powerupFills[(int)timer.Type];
                if (fill != null)
                    fill.FillAmount = timer.Left;
            }
        }

        public void OnChangeValues(HudUpdateParams vals)
        {
            // `Toots` is shown in the keys label.
            UpdateMoneyPanel(vals.Toots, vals.Coins);
            _scoreLabel.SetText((vals.Score));
            UpdateMultiplier(vals.ScoreMultiplier);
            _shieldCountLabel.SetText(vals.ShieldCount.ToString());
        }

        public void UpdateMoneyPanel(int keys, int coins)
        {
            _playerKeys.SetText(keys);
            _playerCoins.SetText(coins);
        }

        private void UpdateMultiplier(int multi)
        {
            _multiplierLabel.SetText(multi);
            // Hidden at 0 or 1 and shown from 2 up.
            _multiplierLabel.gameObject.SetActive(multi > 1);
        }

        public float ShowHeadStartsTime
        {
            get { return _showHeadStartsTime; }
        }

        [SerializeField]
        private GameObject _tutorialHintsRoot;
        private Animator _tutorHintsAnimator;
        /// <summary>
        /// Kept so the hint can be reapplied when the animator becomes available or active.
        /// </summary>
        private TutorialHint _currSowedTutorHint = default(TutorialHint);

        /// <summary>
        /// The hint is stored even when the animator is missing or inactive; it is sent only to an
        /// active, enabled animator.
        /// </summary>
        public void ShowTutorialHint(TutorialHint hint)
        {
            _currSowedTutorHint = hint;
            if (_tutorHintsAnimator != null && _tutorHintsAnimator.isActiveAndEnabled)
                _tutorHintsAnimator.SetInteger(TutorHintAnimator_TutorState, (byte)hint);
        }

        /// <summary>
        /// The stored hint is replayed before the root is toggled, so it uses whatever animator was
        /// found earlier. The animator is looked up again each time the root is active and set to
        /// unscaled time, so hints keep animating when Time.timeScale is 0.
        /// </summary>
        public void ActivateTutorialHints(bool isTutorFinished)
        {
            ShowTutorialHint(_currSowedTutorHint);
            _tutorialHintsRoot.SetActive(!isTutorFinished);
            if (_tutorialHintsRoot.activeSelf)
            {
				_tutorHintsAnimator = _tutorialHintsRoot.GetComponentsInChildren<Animator>(true).FirstOrDefault();
                _tutorHintsAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
            }
        }

        private HUDCardsView _currCardsView;
        /// <summary>
        /// Created lazily. The component on `_cardsPrefab` is disabled before cloning, so the new
        /// instance starts with HUDCardsView disabled too.
        /// </summary>
        private HUDCardsView CurrCardsView
        {
            get
            {
                if (_currCardsView == null)
                {
                    _cardsPrefab.enabled = false;
                    _currCardsView = NGUITools.AddChild(_cardsViewMountPoint.gameObject, _cardsPrefab.gameObject).GetComponent<HUDCardsView>();
                }
                return _currCardsView;
            }
        }

        [ContextMenu("Show Yellow Card")]
        public void ShowYellowCard(float showTime = 5)
        {
            CurrCardsView.ShowYellow(showTime);
        }

        /// <summary>
        /// If no cards view exists yet, ShowYellowCard creates one with the default 5 before the
        /// yellow-to-red sequence starts.
        /// </summary>
        [ContextMenu("Show Yellow than Red Card")]
        public void ShowYellowThanRedCard()
        {
            var cardsView = _currCardsView;
            if (!cardsView)
            {
                ShowYellowCard();
                cardsView = _currCardsView;
            }
            cardsView.ShowYellowThanRed();
        }

        [ContextMenu("Show Red Card Quick")]
        public void ShowQuickRedCard()
        {
            CurrCardsView.ShowQuickRed();
        }

        /// <summary>
        /// A hard hide destroys the cards view, searching children if the field is empty. A soft
        /// hide only hides the yellow card. In both cases the field is cleared, so the next
        /// CurrCardsView access creates a new instance.
        /// </summary>
        [ContextMenu("Hide Cards")]
        public void HideCards(bool hard)
        {
            var cardsView = _currCardsView;
            if(hard)
            {
                if(!cardsView)
                    cardsView = GetComponentsInChildren<HUDCardsView>(true).FirstOrDefault();
                if (cardsView) 
                    Destroy(cardsView.gameObject);
            }
            else
            {
                if (!cardsView) 
                    return;
                cardsView.HideYellow();
            }
            _currCardsView = null;
        }

        /// <summary>
        /// Skipped when Awake found no ContestPanelView on the contest panel.
        /// </summary>
        internal void InitContestInfo(IContestSession currContestSession, ILevelController levelController)
        {
            if (_contestView)
            {
                _contestView.Session = currContestSession;
                _contestView.LevelController = levelController;
            }
        }

        public void OnStartNewEvent()
        {
            _contestView.OnStartNewEvent();
        }

        /// <summary>
        /// Preloads two countdown bars, which CreateCountdown and FinishCountdown then pop and
        /// push.
        /// </summary>
        private void SetPoolManager(IPoolManager poolManager)
        {
            _poolManager = poolManager;
            _poolManager.PreloadStacks(new[] { new PoolPreloadData(_powerupCountdownPrefab) { ObjectCount = 2 } }, true, false, false);
        }
    }
}
