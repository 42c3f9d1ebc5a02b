/*
 * Mediates the main menu view: it routes the view's button events to signals, controllers and
 * other views. It keeps the menu's counters, notifications, earn-coins state and contest indicator
 * in step with inventory, game state, ads, friend gifting and leaderboard events. OnRegister
 * subscribes to these sources and refreshes each one once, and OnRemove detaches them. Day-event
 * and time-reward popups are turned off for most menu actions and turned back on when the opened
 * popup hides or when the menu is shown again. The player's last contest rank is kept in
 * PlayerPrefs, so a worse rank can be flagged with a down arrow even after a restart.
 */
using RalneVan;
using RalneVan.Leaderboards;
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    /// <summary>
    /// Handles the main menu view; the base mediator supplies the View property and the OnRegister,
    /// OnRemove and OnViewCanceled hooks used here.
    /// </summary>
    class MainMenuMediator : FocusableUiViewMediator<MainMenuView>
    {
        /// <summary>
        /// PlayerPrefs key under which the last contest rank shown in the indicator is saved, so it
        /// carries over between sessions.
        /// </summary>
        private const string ContestLastRankKey = "ContestLastRank";
        private bool _checkContestButtonState;

        /// <summary>
        /// Counts calls to TryToShowMainMenuAd; the first call never shows an ad and only raises
        /// this from 0 to 1.
        /// </summary>
        private int _mainMenuAdTryShowCount;
        /// <summary>
        /// Last main-menu ad state reported by AdController; TryToShowMainMenuAd reads it to decide
        /// whether to lock the buttons while an ad is shown.
        /// </summary>
        private TAdState _mainMenuAdState; 

        /// <summary>
        /// These properties are set by the StrangeIoC injector before OnRegister runs; the getters
        /// are private, so only this mediator reads them.
        /// </summary>
        [Inject] public ContestController ContestController { private get; set; }
        [Inject] public IGameState GameState { private get; set; }
        [Inject] public IInventory Inventory { private get; set; }
        [Inject] public ILeaderboardController LeaderboardController { private get; set; }
        [Inject] public MainMenuUpdateSignal MainMenuUpdateSignal { private get; set; }
        [Inject] public QuickBuySignal QuickBuySignal { private get; set; }
        [Inject] public IRunnerSounds RunnerSounds { private get; set; }
        [Inject] public StatsSender StatsSender { private get; set; }
        [Inject] public AwardsController AwardsController { private get; set; }
        [Inject] public ShowSettingsSignal SettingsSignal { private get; set; }
        [Inject] public ShowShopSignal ShopSignal { private get; set; }
        [Inject] public ShowContestSignal ShowContestSignal { private get; set; }
        [Inject] public ShowGameCenterSignal ShowGameCenterSignal { private get; set; }
        [Inject] public TapToRunSignal TapToRunSignal { private get; set; }
        [Inject] public IRootUIViewManager ViewManager { private get; set; }
        [Inject] public ShowAwardsSignal ShowAwardsSignal { private get; set; }
        [Inject] public IRunnerFacebookHelper RunnerFacebookHelper { private get; set; }
        [Inject] public IAdController AdController { private get; set; } 
        [Inject] public EarnCoinsController EarnCoins { private get; set; }
        [Inject] public AppPauseOrFocusChangedSignal PauseOrFocusSignal { private get; set; }
        [Inject] public MainMenuAdStateChanged MainMenuAdStateChanged { private get; set; }
        [Inject] public IFriendGiftingState FriendGifting { private get; set; }
        [Inject] public TutorialFinished OnTutorFinished { private get; set; }
        [Inject] public PosterController PosterController { private get; set; }
        [Inject] public IDayEventController DayEventController { private get; set; }
        [Inject] public TimeRewardController TimeRewardController { private get; set; }
        [Inject] public FacebookLoginController LoginController { private get; set; }
        [Inject] public GameOverSignal GameOverSignal { private get; set; }
        [Inject] public ContestRewardReceivedSignal ContestRewardReceivedSignal { private get; set; }
        [Inject] public DisablePopupsSignal DisablePopupsSignal { private get; set; }
        [Inject] public MainMenuShownSignal MainMenuShownSignal { private get; set; }
        [Inject] public IRootUIViewManager UIManager { private get; set; }

        public override void OnRegister()
        {
            // These listeners are paired with RemoveListener calls in OnRemove, so they must stay
            // in step when one is added or removed.
            MainMenuAdStateChanged.AddListener(OnMainMenuAdStateChanged);
            PauseOrFocusSignal.AddListener(OnPauseOrFocusSignal);
            DisablePopupsSignal.AddListener(OnDisablePopups);
          
            View.MainMenuClicked += OnFinalAction;
            View.UIShown += OnShown;

            MainMenuUpdateSignal.AddListener(UpdateMainMenu);
            Inventory.Changed += UpdateMainMenu;

            GameState.DayEventBonusChanged += OnCurrDayEventBonusChanged;
            GameState.TimeRewardChanged += OnCurrTimeRewardChanged;

            // Fills the view once now, because the listeners above only fire on later changes.
            UpdateMainMenu();

            if (SdkMain.Accounts.IsAuthenticated)
            {
                LeaderboardController.RefreshFriendsRates();
            }

            base.OnRegister();
            // Seeds the cached ad state; after this, only OnMainMenuAdStateChanged updates it.
            _mainMenuAdState = AdController.GetMainMenuAdState();

            // The earn-coins video state is hidden (forced to No) until the tutorial is finished.
            // It is therefore refreshed now and again when TutorialFinished fires; the 'from'
            // argument is ignored by the handler.
            OnEarnCoinsStateChanged(EarnCoins, EarnCoinsVideoState.Unavailable);
            OnTutorFinished.AddListener(status => OnEarnCoinsStateChanged(EarnCoins, EarnCoinsVideoState.Unavailable));
            GameOverSignal.AddListener(OnGameOverSignal);
            ContestRewardReceivedSignal.AddListener(OnContestRewardReceivedSignal);

            //earn coins
            EarnCoins.CurrStateChanged += OnEarnCoinsStateChanged;
            // Runs after the state refresh above, so when both run the shop notification ends up
            // matching IsUserNotified.
            OnEarnCoinsIsUserNotifiedChanged(EarnCoins);
            EarnCoins.IsUserNotifiedChanged += OnEarnCoinsIsUserNotifiedChanged;

            //earn coins ad
            OnAdControllerEarnCoisStateChanged(AdController.GetEarnCoinsAdState());
            AdController.EarnCoinsStateChanged += OnAdControllerEarnCoisStateChanged;

            //friend gifting
            OnFriendGiftingStatusChanged(FriendGifting);
            FriendGifting.CanGetGiftChanged += OnFriendGiftingStatusChanged;
            FriendGifting.CanSendGiftsToAnyChanged += OnFriendGiftingStatusChanged;

            LeaderboardController.PlayerContestRatesReceived += OnPlayerContestRatesReceived;
            ContestController.LastPeriodLeaguePrizesUpdated += OnLastWeekLeaguePrizesUpdated;

            // Without a saved key, _lastContestRank stays 0, which UpdateContestIndicator treats
            // as unknown and seeds from the first rank it sees.
            if (PlayerPrefs.HasKey(ContestLastRankKey))
            {
                _lastContestRank = (uint)PlayerPrefs.GetInt(ContestLastRankKey, 0);
            }
        }

        /// <summary>
        /// Handles DisablePopupsSignal: true turns day-event and time-reward popups off, false
        /// turns them back on.
        /// </summary>
        private void OnDisablePopups(bool disable)
        {
            if (disable)
            {
                DisablePopups();
            }
            else
            {
                EnablePopups();
            }
        }

        private void DisablePopups()
        {
            DayEventController.Enable(false);
            TimeRewardController.EnablePopups(false);
        }

        private void EnablePopups()
        {
            DayEventController.Enable(true);
            TimeRewardController.EnablePopups(true);
        }

        /// <summary>
        /// _showCounter++ == 0 compares the old value, so firstTime is true only on the very first
        /// show. For example, the counter goes 0→1 and passes true, then 1→2 and passes false.
        /// </summary>
        private void OnShown(BaseUIView baseUiView)
        {
            if (!GameState.TutorialFinished)
            {
                RunnerSounds.StartTraficJam();
            }
            // The routine runs on the shared RunnerContext.MonoInstance, not on this component.
            // Its body has no yield before the end, so it runs to completion inside this
            // StartCoroutine call.
            RunnerContext.MonoInstance.StartCoroutine(OnShowRoutine(_showCounter++ == 0));
            OnEarnCoinsIsUserNotifiedChanged(EarnCoins);
        }

        private int _showCounter;
        private bool _contestIndicatorShowed;

        /// <summary>
        /// Runs on every show. It clears special-offer popups, refreshes the contest indicator,
        /// then shows the poster on the first show or tries the main-menu ad on later ones. It ends
        /// by re-enabling the popups that menu actions turned off.
        /// </summary>
        IEnumerator OnShowRoutine(bool firstTime)
        {
            ViewManager.KillPopupsOf<SpecialOffersView>();

            // _contestIndicatorShowed makes this switch-on happen at most once per mediator. Later
            // shows leave IsEnable as it is.
            if (ContestController.IsContestEnabled && GameState.TutorialFinished && !_contestIndicatorShowed)
            {
                View.ContestIndicator.IsEnable = true;
                _contestIndicatorShowed = true;
            }

            UpdateContestIndicator();

            if (firstTime)
            {
                PosterController.ShowOnGameLoaded();
            }
            else if (ViewManager.CurrentView.GetType() != typeof(QuitGamePopupView)) //не показываем баннер после возврата с quit игры
            {
                TryToShowMainMenuAd();
            }

            OnEarnCoinsIsUserNotifiedChanged(EarnCoins);
            MainMenuShownSignal.Dispatch();
            // Re-enables popups that OnFinalAction left disabled when the player went to another
            // screen, for example after Play or Shop.
            EnablePopups();
            yield break;
        }

        /// <summary>
        /// Detaches what OnRegister attached. EarnCoins and GameState are null-checked before their
        /// events are removed.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();
            View.MainMenuClicked -= OnFinalAction;

            if (EarnCoins != null)
            {
                EarnCoins.CurrStateChanged -= OnEarnCoinsStateChanged;
                EarnCoins.IsUserNotifiedChanged -= OnEarnCoinsIsUserNotifiedChanged;
            }

            if (GameState != null)
            {
                GameState.TimeRewardChanged -= OnCurrTimeRewardChanged;
                GameState.DayEventBonusChanged -= OnCurrDayEventBonusChanged;
            }

            AdController.EarnCoinsStateChanged -= OnAdControllerEarnCoisStateChanged;

            View.MainMenuClicked -= OnFinalAction;
            Inventory.Changed -= UpdateMainMenu;
            View.UIShown -= OnShown;

            MainMenuUpdateSignal.RemoveListener(UpdateMainMenu);

            PauseOrFocusSignal.RemoveListener(OnPauseOrFocusSignal);
            MainMenuAdStateChanged.RemoveListener(OnMainMenuAdStateChanged);
            GameOverSignal.RemoveListener(OnGameOverSignal);
            ContestRewardReceivedSignal.RemoveListener(OnContestRewardReceivedSignal);

            FriendGifting.CanGetGiftChanged -= OnFriendGiftingStatusChanged;
            FriendGifting.CanSendGiftsToAnyChanged -= OnFriendGiftingStatusChanged;

            LeaderboardController.PlayerContestRatesReceived -= OnPlayerContestRatesReceived;
            ContestController.LastPeriodLeaguePrizesUpdated -= OnLastWeekLeaguePrizesUpdated;
        }

        /// <summary>
        /// Called when the menu is cancelled: popups are turned off and the quit confirmation is
        /// drawn over the menu. When that popup hides, the first lambda removes the handler s from
        /// UIHidden and the second re-enables popups.
        /// </summary>
        protected override void OnViewCanceled()
        {
            DisablePopups();

            var popup = ViewManager.SwitchTo<QuitGamePopupView>(overDraw: true);
            popup.UIHidden += Once.Action<BaseUIView>(s =>
            {
                popup.UIHidden -= s;
            }, b =>
            {
                EnablePopups();
            });
        }

        /// <summary>
        /// Dispatches one menu button. Most actions also turn off day-event and time-reward popups
        /// and play the click sound. Statistics and the three quick-buy items keep popups on. An
        /// unknown action returns early, with no popup change and no sound.
        /// </summary>
        private void OnFinalAction(MainMenuEvent action)
        {
            bool disablePopups = true;

            if (action == MainMenuEvent.Play)
            {
                // Play hides the menu and starts the run. The popups turned off below come back
                // when the menu is shown again and OnShowRoutine calls EnablePopups.
                ViewManager.HideModal<MainMenuView>();
                TapToRunSignal.Dispatch(false);
            }
            else if (action == MainMenuEvent.Friends)
            {
                StatsSender.OnUserPressedButton("Friends", "MainMenu");
                var view = ViewManager.SwitchTo<RatingView>();
                view.ToContest();
            }
            else if (action == MainMenuEvent.GameCenter)
            {
                StatsSender.OnUserPressedButton("Me", "MainMenu");
                ShowGameCenterSignal.Dispatch();
            }
            else if (action == MainMenuEvent.Settings)
            {
                StatsSender.OnUserPressedButton("Settings", "MainMenu");
                // Settings, day-event and time-reward popups re-enable popups themselves when they
                // hide, because the menu stays open underneath them.
                var popup = ViewManager.ShowModal<SettingsView>();
                popup.UIHidden += Once.Action<BaseUIView>(s =>
                {
                    popup.UIHidden -= s;
                }, b =>
                {
                    EnablePopups();
                });
            }
            else if (action == MainMenuEvent.Shop)
            {
                StatsSender.OnUserPressedButton("Shop", "MainMenu");
                ShopSignal.Dispatch();
            }
            else if (action == MainMenuEvent.Statistics)
            {
                disablePopups = false;
            }
            else if (action == MainMenuEvent.Missions)
            {
                StatsSender.OnUserPressedButton("Missions", "MainMenu");
                ViewManager.SwitchTo<MissionView>();
            }
            else if (action == MainMenuEvent.DailyChallenges)
            {
                StatsSender.OnUserPressedButton("DailyChallenges", "MainMenu");
                ViewManager.SwitchTo<DailyChallengesView>();
            }
            else if (action == MainMenuEvent.Scooter)
            {
                QuickBuySignal.Dispatch(QuickBuyEventType.Scooter);
                disablePopups = false;
            }
            else if (action == MainMenuEvent.Medal)
            {
                QuickBuySignal.Dispatch(QuickBuyEventType.Medal);
                disablePopups = false;
            }
            else if (action == MainMenuEvent.ElletraLogo)
            {
                QuickBuySignal.Dispatch(QuickBuyEventType.ElletraLogo);
                disablePopups = false;
            }
            else if (action == MainMenuEvent.Contest)
            {
                ShowContestSignal.Dispatch();
            }
            else if (action == MainMenuEvent.Awards)
            {
                StatsSender.OnUserPressedButton("Awards", "MainMenu");
                ShowAwardsSignal.Dispatch();
            }
            else if (action == MainMenuEvent.DayEvent)
            {
                var popup = ViewManager.ShowPopup<DayEventInfoView>();
                popup.UIHidden += Once.Action<BaseUIView>(s =>
                {
                    popup.UIHidden -= s;
                }, b =>
                {
                    EnablePopups();
                });
            }
            else if (action == MainMenuEvent.TimeReward)
            {
                var popup = ViewManager.ShowPopup<TimeRewardView>();
                popup.UIHidden += Once.Action<BaseUIView>(s =>
                {
                    popup.UIHidden -= s;
                }, b =>
                {
                    EnablePopups();
                });
            }
            else if (action == MainMenuEvent.EarnCoins)
            {
                StatsSender.OnUserPressedButton("EarnCoins_MainMenu", "MainMenu");
                EarnCoins.TryToShowEarnCoinsVideo();
            }
            else if (action == MainMenuEvent.FriendGifting)
            {
                StatsSender.OnUserPressedButton("FrienGifting_MainMenu", "MainMenu");

                var view = ViewManager.SwitchTo<RatingView>();
                view.ToGifting();
            }
            else if (action == MainMenuEvent.ContestWinPrize)
            {
                // Offline: the no-internet message is shown first, then DisablePopups runs at the
                // end of this method. EnablePopups is passed as the callback, so closing the
                // message turns popups back on.
                if (!SdkMain.Reachability.IsBratetorReachable())
                {
                    AlarmNoInternet(EnablePopups);
                }
                else
                {
                    LoginController.TryToLoginFacebook("contest");
                }
            }
            else if (action == MainMenuEvent.ContestClaimPrize)
            {
                // Last-period league rewards take priority. Only when
                // GiveLastPeriodLeagueContestRewards returns false are the next contest rewards
                // given. Both callbacks bring the main menu back, drawn over the current view.
                if (!ContestController.GiveLastPeriodLeagueContestRewards(() => ViewManager.SwitchTo<MainMenuView>(overDraw: true)))
                {
                    ContestController.GiveNextContestRewards(() => ViewManager.SwitchTo<MainMenuView>(overDraw: true));
                }
            }
            else if (action == MainMenuEvent.ContestScoresPanel)
            {
                var view = ViewManager.SwitchTo<RatingView>();
                view.ToContest();
            }
            else
            {
                return;
            }

            if (disablePopups)
            {
                DisablePopups();
            }

            RunnerSounds.ButtonClick();
        }

        /// <summary>
        /// Shows a modal no-internet message. When callback is not null, it runs when the message
        /// hides, through a handler that removes itself from UIHidden. The localization ids are set
        /// after the hook is attached.
        /// </summary>
        private void AlarmNoInternet(Action callback)
        {
            var popup = ViewManager.ShowModal<MessagePopupView>();

            if (callback != null)
            {
                popup.UIHidden += Once.Action<BaseUIView>(s =>
                {
                    popup.UIHidden -= s;
                }, b =>
                {
                    callback();
                });
            }

            popup.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
        }

        private void Update()
        {
            if (_checkContestButtonState == false)
            {
                return;
            }
            ContestInfo info = ContestController.NearestContest;
            if (info != null && info.TakeRewardBeforeDate >= DateTime.Now)
            {
                return;
            }
            _checkContestButtonState = false;
        }

        /// <summary>
        /// Rebuilds all menu counters from Inventory and GameState and also refreshes the award and
        /// friend-gift notifications. It runs on registration, on inventory changes, on
        /// MainMenuUpdateSignal and on day-event or time-reward changes.
        /// </summary>
        private void UpdateMainMenu()
        {
            View.ToggleAwardNotification(AwardsController.HasUnlockedAwards);
            OnFriendGiftingStatusChanged(FriendGifting);
            // BestScore stays 0 until the tutorial is finished, so the view gets no best score
            // during the tutorial.
            View.UpdateMenu(new MainMenuUpdateParams
            {
                Score = Inventory.Coins,
                Toots = Inventory.Whistles,
                Scooters = Inventory.Shields,
                Medals = Inventory.ScoreBoosts,
                ElletraLogos = Inventory.Superballs,
                Shelds = Inventory.Shields,
                TutorialFinished = GameState.TutorialFinished,
                BestScore = GameState.TutorialFinished ? Inventory.Score : 0,
                DayEventBonus = GameState.CurrDayEventBonus,
                TimeReward = GameState.CurrTimeReward
            });
        }

        private void OnCurrDayEventBonusChanged(IGameState source, DayEventBonus from)
        {
            UpdateMainMenu();
        }

        private void OnCurrTimeRewardChanged(IGameState source, TimeReward from)
        {
            UpdateMainMenu();
        }

        /// <summary>
        /// The shop notification is shown while the user has not been notified about earn coins.
        /// </summary>
        private void OnEarnCoinsIsUserNotifiedChanged(EarnCoinsController source)
        {
            View.ToggleShopNotification(!source.IsUserNotified);
        }

        /// <summary>
        /// Shows the earn-coins video state only after the tutorial, otherwise No. It also forces
        /// the shop notification off in two cases: there are no available links and the earn-coins
        /// ad is turned off, or the earn-coins ad state is adDisabled.
        /// </summary>
        private void OnEarnCoinsStateChanged(EarnCoinsController source, EarnCoinsVideoState from)
        {
            View.SetVideoRewardState(GameState.TutorialFinished ? source.CurrState : EarnCoinsVideoState.No);

            if ((EarnCoins.AvailableLinks.Count == 0 && !AdController.EarnCoinsAdEnabled) || AdController.GetEarnCoinsAdState() == TAdState.adDisabled)
            {
                View.ToggleShopNotification(false);
            }
        }

        /// <summary>
        /// Called on every show except the first and except a return from the quit popup. The first
        /// such call only raises the counter, so an ad can appear from the third show onward, and
        /// only after the tutorial. The counter rises even when the tutorial is unfinished.
        /// </summary>
        private void TryToShowMainMenuAd()
        {
            if (GameState.TutorialFinished && _mainMenuAdTryShowCount > 0)
            {
                // Buttons are locked only when an ad is ready. OnMainMenuAdStateChanged unlocks
                // them on adClosed or adCashingError, and OnPauseOrFocusSignal unlocks them when
                // the app resumes.
                if (_mainMenuAdState == TAdState.adReadyToShow)
                {
                    DisableButtons(true);
                }
                AdController.ShowChartboostAd();
            }
            _mainMenuAdTryShowCount++;
        }

        private void DisableButtons(bool value)
        {
            View.IsButtonsEnabled = !value;
        }

        /// <summary>
        /// Caches every reported state for the next TryToShowMainMenuAd and unlocks the buttons
        /// once the ad has closed or failed.
        /// </summary>
        private void OnMainMenuAdStateChanged(TAdState state)
        {
            _mainMenuAdState = state;
            if (state == TAdState.adClosed || state == TAdState.adCashingError)
            {
                DisableButtons(false);
            }
        }

        private void OnPauseOrFocusSignal(bool value)
        {
            if (!value) //выходит из паузы или вернулся из фоновой активности
            {
                DisableButtons(false);
            }
        }

        /// <summary>
        /// Buttons are locked while the earn-coins ad is showing and unlocked for any other state,
        /// including states that were never locking.
        /// </summary>
        private void OnAdControllerEarnCoisStateChanged(TAdState state)
        {
            View.IsButtonsEnabled = !(state == TAdState.adShowing);
        }

        /// <summary>
        /// Only touches the view while this object is active in the hierarchy and View is still a
        /// live Unity object. The received-gift mark follows CanGetGift. The send-gift mark is on
        /// when a gift can be received or sent to anyone, and a null source turns both off.
        /// </summary>
        private void OnFriendGiftingStatusChanged(IFriendGiftingState source)
        {
            if (gameObject.activeInHierarchy && View)
            {
                View.SetHasReceivedFriendGift(source != null && source.CanGetGift);
                View.ToggleCanSendFriendGifts(source != null && (source.CanGetGift || source.CanSendGiftsToAny));
            }
        }

        /// <summary>
        /// Unity calls this whenever the component is enabled, so the gift marks and contest
        /// indicator are refreshed each time the menu object becomes active.
        /// </summary>
        private void OnEnable()
        {
            OnFriendGiftingStatusChanged(FriendGifting);
            UpdateContestIndicator();
        }

        private void OnPlayerContestRatesReceived(bool stageChanged)
        {
            UpdateContestIndicator();
        }

        /// <summary>
        /// Rank last shown in the contest indicator; 0 means unknown. It is loaded in OnRegister
        /// and saved after every contest panel update.
        /// </summary>
        private uint _lastContestRank;

        /// <summary>
        /// Chooses what the contest indicator shows. A claimable last-period league prize wins,
        /// then a current league prize; otherwise the player's own score panel is shown. It returns
        /// with no change while ContestController is null, when there are no rates, or when the
        /// main account's player is not among them.
        /// </summary>
        private void UpdateContestIndicator()
        {
            if (ContestController == null)
            {
                return;
            }

            if (ContestController.CanGetLastPeriodLeaguePrizes())
            {
                View.ContestIndicator.ShowClaimPrizePanel(true);
            }
            else if (ContestController.CanGetLeaguePrize())
            {
                View.ContestIndicator.ShowClaimPrizePanel(false);
            }
            else
            {
                var contestRates = LeaderboardController.PlayerContestRates;
                if (contestRates == null)
                {
                    return;
                }
                IScore playerScore = null;
                foreach (var score in contestRates)
                {
                    if (score.Player.Id == SdkMain.Accounts.MainAccount.User.Id)
                    {
                        playerScore = score;
                        break;
                    }
                }
                if (playerScore == null)
                {
                    return;
                }
                MainMenuContestParams param = new MainMenuContestParams();
                param.Avatar = LeaderboardController.GetAvatar(playerScore.Player.Id, playerScore.Player.GetAvatarURL(), View.ContestIndicator.DefaultTexture);
                param.Color = ContestController.GetCurrentLeagueColor();
                // Seeding from the current rank on first sight means no down arrow is shown until
                // a real change has been seen.
                if (_lastContestRank == 0)
                {
                    _lastContestRank = (uint)playerScore.Rank;
                }
                param.Rank = _lastContestRank;
                param.NewRank = (uint)playerScore.Rank;
                param.Scores = (uint)playerScore.Value;
                param.Online = SdkMain.Reachability.IsBratetorReachable();
                if (!LeaderboardController.StageGeneratingInProgress())
                {
                    // While a stage is being generated, EndingTime keeps the default value of
                    // MainMenuContestParams.
                    param.EndingTime = LeaderboardController.CurrentStageEndingTime;
                }
                // A larger rank number is a worse place. For example, a last rank of 5 and a new
                // rank of 8 turn the arrow on. The arrow is only turned off again by
                // OnGameOverSignal.
                if (playerScore.Rank > _lastContestRank)
                {
                    View.ContestIndicator.SetPlaceDownArrow(true);
                }

                View.ContestIndicator.ShowContestPanel(param);

                // The new rank becomes the baseline and is saved right away, so a later show or
                // restart compares against it.
                _lastContestRank = (uint)playerScore.Rank;
                PlayerPrefs.SetInt(ContestLastRankKey, (int)_lastContestRank);
                PlayerPrefs.Save();
            }
        }

        private void OnLastWeekLeaguePrizesUpdated()
        {
            UpdateContestIndicator();
        }

        /// <summary>
        /// The reward list is not used; any received contest reward just refreshes the indicator,
        /// which may move it off the claim-prize panel.
        /// </summary>
        private void OnContestRewardReceivedSignal(List<ShopLot> dummy)
        {
            UpdateContestIndicator();
        }

        /// <summary>
        /// Clears the down-rank arrow after a run, so it shows only until the next game over.
        /// </summary>
        private void OnGameOverSignal()
        {
            View.ContestIndicator.SetPlaceDownArrow(false);
        }
    }
}
