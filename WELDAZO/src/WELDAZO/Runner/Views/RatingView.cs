/*
 * Drives a rating screen with friends, gifting and contest tabs and turns button presses, timers
 * and fill results into events for outside code. OnEnable sets the next refresh deadline and shows
 * the loading wheel, and OnShowFinished asks for the first scores through OnRefreshScores. Outside
 * code answers with FillFriendsRates or FillContestLeagues, which hide the wheel again. Each
 * frame, Update applies a pending tab switch, asks for a refresh once the deadline passes and
 * syncs the login button with the callback given to Initialize. ReparentToContext, declared in the
 * same file, moves its object under the StrangeIoC context view on Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.UI.NGUI;
using FriendInfo = WELDAZO.Runner.Model.RatingPlaceRecordInfo;

namespace WELDAZO.Runner.Views {

    /// <summary>
    /// Rating screen with friends, gifting and contest tabs; refreshes scores on a timer while
    /// open.
    /// </summary>
    public class RatingView : FocusableUiView {
        /// <summary>
        /// Minutes between automatic score refreshes.
        /// </summary>
        [SerializeField] private float _autoRefreshRateMin = 5f;
        /// <summary>
        /// Whether this list is active decides if the login button may show and whether fill
        /// completion is awaited or set at once.
        /// </summary>
        [SerializeField] private LeaderboardList _friendsRates;
        [SerializeField] private ContestLeaderboardList _contestLeaderboardList;
        /// <summary>
        /// Shown in the Loading state; hidden on Loaded, or after a contest fill while the contest
        /// tab is selected.
        /// </summary>
        [SerializeField] private GameObject _loadingWheel;
        [SerializeField] private GameObject _loginButton;
        [SerializeField] private GameObject _canSendGiftsMark;
        [SerializeField] private GameObject _appInviteButton;
        [SerializeField] private FriendGiftingView _friendGifting;
        [SerializeField] private UIToggle _ratingToggle;
        [SerializeField] private UIToggle _giftingToggle;
        [SerializeField] private UIToggle _contestToggle;
        [SerializeField]
        private Color _disabledButtonColor;
        [SerializeField]
        private Color _enabledButtonColor;
        public Texture2D DefaultTexture;
        
        public event Action OnCloseView;
        public event Action OnFacebookLogin;
        /// <summary>
        /// The string argument names the screen the invite came from, either "RatingView" or
        /// "FriendGiftingView".
        /// </summary>
        public event Action<String> OnFacebookAppInvite;
        public event Action OnRefreshScores;
        public event Action LeaderboardComplete;
        public event Action OnFriendGiftingTabPressed;
        public event Action<ContestLeagueInfo> ClaimPrizePressed;
        public event Action LastWeekClaimPrizePressed;

        public FriendGiftingView FriendGiftingView { get { return this._friendGifting; } }

        public void OnCanSendGiftsNoteChanged(bool on) {
            _canSendGiftsMark.SetActive(on);
        }

        /// <summary>
        /// Holds the time of the next automatic refresh, not the opening time; with the default 5
        /// minutes, opening at time T refreshes at T+5, then T+10, and so on.
        /// </summary>
        private DateTime _timerOpen;
        /// <summary>
        /// Backing field for IsLoginButtonEnabled; OnEnable reapplies it so the buttons match it on
        /// every open.
        /// </summary>
        private bool _isLoginButtonEnabled;
        
        /// <summary>
        /// Tab to switch to, held until its toggle is active in the hierarchy.
        /// </summary>
        private RatingViewTab? _needToToggle;
        /// <summary>
        /// Latch set by ContestButtonEnable(true); once set, that method returns at once.
        /// </summary>
        private bool _contestTabEnabled;

        /// <summary>
        /// Write-only; the value is passed straight to the gifting view.
        /// </summary>
        public WELDAZO.Runner.Model.IFriendGiftingState FriendGiftingState { set { this._friendGifting.State = value; } }

        private bool IsLoginButtonEnabled {
            get {
                return _isLoginButtonEnabled;
            }

            // Changes the buttons only when the value flips, since Update sets it every frame.
            set {
                if (_isLoginButtonEnabled == value) {
                    return;
                }
                _isLoginButtonEnabled = value;
                ToggleLogIn(value);
            }
        }

        #region BaseView

        public override bool IsFullScreen { get { return true; } }
        protected override bool HasStandartCameraDisablerBehavior { get { return true; } }

        /// <summary>
        /// No buttons are handed to the base view, and EnableButtonsActions below does nothing.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<UIWidgetContainer> Buttons {
            get { return new UIWidgetContainer[] { }; }
        }

        protected override void EnableButtonsActions(bool enable) { }

        protected override void OnEnable() {
            base.OnEnable();
            // Timer restarts on each open; the first load is asked for in OnShowFinished.
            _timerOpen = DateTime.Now.AddMinutes(_autoRefreshRateMin);
            SwitchLeaderboardState(LeaderboardState.Loading);
            // The setter skips unchanged values, so calling ToggleLogIn directly is the way to
            // redraw the buttons from the stored state.
            ToggleLogIn(_isLoginButtonEnabled);
        }

        protected override void OnShowFinished() {
            OnRefreshScores.Dispatch();
            base.OnShowFinished();
        }

        public void Update()
        {
            if (_needToToggle.HasValue)
            {
                UIToggle toToggle = null;
                // If no case matches, toToggle stays null and the request is kept pending.
                switch (_needToToggle)
                {
                    case RatingViewTab.Rating:
                        toToggle = _ratingToggle;
                        break;
                    case RatingViewTab.Gifting:
                        toToggle = _giftingToggle;
                        break;
                    case RatingViewTab.Contest:
                        toToggle = _contestToggle;
                        break;
                }

                // A toggle on an inactive object is not set; the request stays pending until it
                // shows.
                if (toToggle != null && toToggle.gameObject.activeInHierarchy)
                {
                    toToggle.Set(true);
                    _needToToggle = null;
                }
            }
            
            // Uses the wall clock, so the check runs every frame but fires once per interval: it
            // shows the wheel, asks for scores and pushes the deadline forward.
            if (DateTime.Now >= _timerOpen) {
                SwitchLeaderboardState(LeaderboardState.Loading);
                OnRefreshScores.Dispatch();

                _timerOpen = DateTime.Now.AddMinutes(_autoRefreshRateMin);
            }
            // The login button appears only on the friends tab and only once a status callback is
            // given.
            if (_friendsRates && _friendsRates.gameObject.activeSelf && _getFbLoginButtonStatusForRatings != null) {
                IsLoginButtonEnabled = _getFbLoginButtonStatusForRatings();
            } else {
                IsLoginButtonEnabled = false;
            }
        }

        /// <summary>
        /// Back or cancel input closes the screen through the same path as the close button.
        /// </summary>
        public override void OnCancel() {
            base.OnCancel();
            OnClose();
        }

        /// <summary>
        /// Null until Initialize is called, and in that case Update keeps the login button hidden.
        /// </summary>
        private Func<bool> _getFbLoginButtonStatusForRatings;
        public void Initialize(Func<bool> getFbLoginButtStForRating) {
            _getFbLoginButtonStatusForRatings = getFbLoginButtStForRating;
        }

        // From UI triggers

        public void OnClose() {
            OnCloseView.Dispatch();
        }

        public void OnFacebook() {
            OnFacebookLogin.Dispatch();
        }

        public void OnAppInviteRatingView() {
            OnFacebookAppInvite.Dispatch("RatingView");
        }

        public void OnAppInviteFriendGiftingView() {
            OnFacebookAppInvite.Dispatch("FriendGiftingView");
        }
        
        /// <summary>
        /// Only a toggle turning on raises the event, so leaving the gifting tab raises nothing.
        /// </summary>
        public void OnGiftsTabPressed(bool toggle) {
            if (toggle) {
                OnFriendGiftingTabPressed.Dispatch();
            }
        }

        /// <summary>
        /// When the list is active, loaded state waits for its LeaderboardFilled event; otherwise
        /// it is set at once.
        /// </summary>
        public void FillFriendsRates(IEnumerable<RatingPlaceRecordInfo> rates) {
            if (_friendsRates.gameObject.activeInHierarchy) {
                // The handler is subscribed before Fill, so a LeaderboardFilled raised during Fill
                // is still caught.
                _friendsRates.LeaderboardFilled += OnLeaderboardFilled;
                _friendsRates.Fill(rates);
            } else {
                _friendsRates.Fill(rates);
                OnLeaderboardFilled(_friendsRates);
            }
            // Raised right after Fill is called, which can come before the Loaded state when the
            // list waits for its event.
            LeaderboardComplete.Dispatch();
        }

        public void FillContestLeagues(SortedDictionary<int, ContestLeagueInfo> leaguesInfo,
                                       List<RatingPlaceRecordInfo> contestRates,
                                       IEnumerable<ContestWeekInfo> contestWeeks,
                                       string[] skinData, uint multiplier) {
            _contestLeaderboardList.Fill(leaguesInfo, contestRates, contestWeeks, skinData, multiplier);
            // The wheel is left as it is when another tab is selected, so the friends fill still
            // decides when it hides.
            if (_contestToggle.value) {
                _loadingWheel.SetActive(false);
            }
        }

        public void UpdateContestPlayerRates(List<RatingPlaceRecordInfo> contestRates) {
            // Updates are dropped while the contest tab is off; the next FillContestLeagues builds
            // the rows from scratch.
            if (_contestToggle.value) {
                _contestLeaderboardList.UpdateContestPlayerRates(contestRates);
            }
        }

        public bool IsContestTabActive() {
            return _contestToggle.value;
        }

        /// <summary>
        /// Login and invite buttons are exclusive: one shows, the other hides.
        /// </summary>
        private void ToggleLogIn(bool val) {
            _loginButton.SetActive(val);
            // The friends list top button is enabled whichever value val has.
            _friendsRates.IsTopButtonEnabled = true;
            _appInviteButton.SetActive(!val);
        }

        private void OnLeaderboardFilled(PlayerList<RatingPlaceView, RatingPlaceRecordInfo> leaderboard) {
            // Unsubscribes so repeated fills never stack handlers.
            leaderboard.LeaderboardFilled -= OnLeaderboardFilled;
            SwitchLeaderboardState(LeaderboardState.Loaded);
        }

        private void SwitchLeaderboardState(LeaderboardState state) {
            // Every state other than Loading hides the wheel.
            var leaderBoardLoading = state == LeaderboardState.Loading;
            _loadingWheel.SetActive(leaderBoardLoading);
        }
        
        #endregion

        #region Switch Tabs

        /// <summary>
        /// Context menu entries let the tab switch be tried from the Unity editor.
        /// </summary>
        [ContextMenu("To Rating")]
        internal void ToRating() {
            SwitchToTab(RatingViewTab.Rating);
        }

        [ContextMenu("To Gifting")]
        internal void ToGifting() {
            SwitchToTab(RatingViewTab.Gifting);
        }

        [ContextMenu("To Contest")]
        internal void ToContest() {
            SwitchToTab(RatingViewTab.Contest);
        }

        internal void SwitchToTab(RatingViewTab tab) {
            // Only records the request; Update applies it when the toggle is active, and a later
            // call before then replaces an earlier one.
            _needToToggle = tab;
        }

        public void ShowContestButton(bool show) {
            // Hiding the toggle keeps a pending Contest switch waiting in Update until it shows
            // again.
            _contestToggle.gameObject.SetActive(show);
        }

        /// <summary>
        /// Once enabled, later calls are ignored, so the tab cannot be disabled again.
        /// </summary>
        public void ContestButtonEnable(bool value)
        {
            if (_contestTabEnabled)
            {
                return;
            }

            var toggledObjects = _contestToggle.GetComponent<UIToggledObjects>();
            var label = _contestToggle.GetComponentInChildren<UILabel>();

            // Without a label nothing changes and the latch stays unset, so a later call can try
            // again.
            if (label == null)
            {
                return;
            }

            if (value)
            {
                // Expects deactivate to hold at least two objects, the first carrying a UISprite.
                toggledObjects.deactivate[0].GetComponent<UISprite>().color = _enabledButtonColor;
                label.color = _enabledButtonColor;
                toggledObjects.deactivate[1].SetActive(true);

                _contestToggle.enabled = true;
                // The re-enabled toggle is set to off, so the contest tab becomes selectable but
                // is not selected.
                _contestToggle.Set(false);
                _contestTabEnabled = true;
            }
            else
            {
                toggledObjects.deactivate[0].GetComponent<UISprite>().color = _disabledButtonColor;
                toggledObjects.deactivate[1].SetActive(false);

                label.color = _disabledButtonColor;

                // A disabled UIToggle ignores presses, which keeps the contest tab closed.
                _contestToggle.enabled = false;
                _contestTabEnabled = false;
            }
        }

        #endregion

        #region UI

        public void OnRatingPressed()
        {
            TabPressed.Dispatch(RatingViewTab.Rating);
        }

        public void OnGiftingPressed()
        {
            TabPressed.Dispatch(RatingViewTab.Gifting);
        }

        public void OnContestPressed()
        {
            TabPressed.Dispatch(RatingViewTab.Contest);
        }

        /// <summary>
        /// A public delegate field rather than an event, so outside code may assign or replace it;
        /// the three press handlers above raise it.
        /// </summary>
        public Action<RatingViewTab> TabPressed;
        #endregion

        #region LeaguesTab

        public void LeaguesTableReposition()
        {
            // The contest list carries out the layout over its next LateUpdate frames.
            _contestLeaderboardList.RepositionNextFrame();
        }

        #endregion
    }
}

/// <summary>
/// Declared outside any namespace, so the type sits in the global namespace.
/// </summary>
public  class 
    ReparentToContext : MonoBehaviour
{
    /// <summary>
    /// Moves this object under the StrangeIoC context view when one exists; otherwise it stays
    /// where it is.
    /// </summary>
    private void Start() {
        var contextView = GameObject.FindObjectOfType<strange.extensions.context.impl.ContextView>();
        var parent = contextView != null ? contextView.transform : null;
        if (parent != null) {
            // Assigning transform.parent keeps the object's world position and changes only its
            // place in the hierarchy.
            transform.parent = parent;
        }
    }
}
