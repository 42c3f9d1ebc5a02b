/*
 * Runs the rating screen's three tabs: a friends leaderboard, friend gifting and contest leagues.
 * Friend scores come from a chain of one-shot leaderboard callbacks. If the service is reachable
 * and the account authenticated, it checks Facebook permissions when logged in, then fetches the
 * best score, then friends' rates. The result is merged with fake rates, and with a local "me" row
 * when not authenticated, then sorted by score. Otherwise it shows the fake rating only. Handlers
 * are attached in OnRegister and detached in OnRemove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using RalneVan;
using RalneVan.Leaderboards;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators {
    /// <summary>
    /// Mediator whose two flags decide whether a later contest update rebuilds the league view or
    /// only refreshes player rows.
    /// </summary>
    class RatingMediator : FocusableUiViewMediator<RatingView> {
        /// <summary>
        /// Set nowhere in the code shown.
        /// </summary>
        private bool _updateScheduled;
        /// <summary>
        /// Becomes true once RefreshContestRating has filled the leagues, so later contest updates
        /// can refresh rows instead of rebuilding.
        /// </summary>
        private bool _leaguesRateViewFilled;

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }
        [Inject]
        public IRunnerFacebookHelper Facebook { private get; set; }
        [Inject]
        public FacebookLoginController LoginController { private get; set; }
        [Inject]
        public ILeaderboardController LeaderboardController { private get; set; }
        [Inject]
        public IInventory Inventory { private get; set; }
        [Inject]
        public IGameState GameState { private get; set; }
        [Inject]
        public ContestController ContestController { private get; set; }
        [Inject]
        public MainMenuUpdateSignal MainMenuUpdateSignal { private get; set; }
        [Inject]
        public SaveDataSignal SaveDataSignal { private get; set; }
        [Inject]
        public IFriendGiftingState FriendGiftingState { private get; set; }
        [Inject]
        public StatsSender Stats { private get; set; }
        [Inject]
        public BratetorAccountController AccountController { private get; set; }
        [Inject]
        public ContestMedalsRegistry ContestMedalsRegistry { private get; set; }
        [Inject]
        public ShowMainMenuSignal ShowMainMenuSignal { private get; set; }

        public override void OnRegister() {
            // View events are attached before base.OnRegister and the remaining subscriptions
            // after it.
            View.OnCloseView += OnClose;
            View.OnFacebookLogin += OnFacebookLogin;
            View.OnFacebookAppInvite += OnFacebookAppInvite;
            View.OnRefreshScores += OnRefreshScores;
            View.TabPressed += OnTabPressed;

            base.OnRegister();

            View.LeaderboardComplete += OnLeaderboardUpdated;
            View.ShowContestButton(ContestController.IsContestEnabled);

            // Passes a condition rather than a value: it is true when Facebook is initialized and
            // either the user is not logged in or the account has no Facebook link.
            View.Initialize(() => FB.IsInitialized && (!FB.IsLoggedIn || !AccountController.FacebookLinked));

            View.FriendGiftingState = FriendGiftingState;
            // Applies the current gifting state once before subscribing, so the note is correct
            // even if no change event ever fires.
            OnCanSendGetGiftsChanged(FriendGiftingState);
            FriendGiftingState.CanGetGiftChanged += OnCanSendGetGiftsChanged;
            FriendGiftingState.CanSendGiftsToAnyChanged += OnCanSendGetGiftsChanged;
            FriendGiftingState.SendingGiftFinished += OnSendingGiftFinished;
            View.OnFriendGiftingTabPressed += OnFriendGiftingTabPressed;

            // The contest button stays disabled until the contest is ready and the player's
            // contest rates exist; OnPlayerContestRatesReceived enables it later.
            View.ContestButtonEnable(ContestController.ContestReady && LeaderboardController.PlayerContestRates != null);
            LeaderboardController.PlayerContestRatesReceived += OnPlayerContestRatesReceived;
            // These events are reached through the view types rather than this view instance, so
            // OnRemove must detach them or a removed mediator would keep receiving presses.
            LeagueHeaderWeekView.ClaimLastWeekPrizePressed += OnClaimLastWeekPrizePressed;
            LeagueHeaderWeekView.RulesAndPrizesPressed += OnRulesAndPrizesPressed;
            LeagueBarView.ClaimPrizePressed += OnClaimPrizePressed;
        }

        public override void OnRemove() {
            FriendGiftingState.CanGetGiftChanged -= OnCanSendGetGiftsChanged;
            FriendGiftingState.CanSendGiftsToAnyChanged -= OnCanSendGetGiftsChanged;
            FriendGiftingState.SendingGiftFinished -= OnSendingGiftFinished;

            View.LeaderboardComplete -= OnLeaderboardUpdated;

            View.OnCloseView -= OnClose;
            View.OnFacebookLogin -= OnFacebookLogin;
            View.OnFacebookAppInvite -= OnFacebookAppInvite;
            View.OnRefreshScores -= OnRefreshScores;
            View.TabPressed -= OnTabPressed;

            LeagueHeaderWeekView.ClaimLastWeekPrizePressed -= OnClaimLastWeekPrizePressed;
            LeagueHeaderWeekView.RulesAndPrizesPressed -= OnRulesAndPrizesPressed;
            LeagueBarView.ClaimPrizePressed -= OnClaimPrizePressed;

            View.OnFriendGiftingTabPressed -= OnFriendGiftingTabPressed;

            LeaderboardController.PlayerContestRatesReceived -= OnPlayerContestRatesReceived;
        }

        void OnEnable() {
            // Runs as a coroutine so the setup below can wait across frames.
            StartCoroutine(DelayedEnable());
        }

        IEnumerator DelayedEnable() {
            // Yields one frame at a time until the injected LeaderboardController is set, because
            // OnEnable can run before injection.
            while (LeaderboardController == null) {
                yield return null;
            }

            // Initially we want to show fake rating to avoid empty ratings at first
            if (!SdkMain.Accounts.IsAuthenticated) {
                RefreshFakeRating();
            }

            // Re-evaluates the contest button on each enable, as contest data may have arrived
            // while the view was hidden.
            View.ContestButtonEnable(ContestController.ContestReady && LeaderboardController.PlayerContestRates != null);

            RefreshContestRating();
        }

        void OnRefreshScores() {
            // Real scores need both a reachable service and an authenticated account; failing
            // either falls back to the fake rating.
            if (SdkMain.Reachability.IsBratetorReachable() && SdkMain.Accounts.IsAuthenticated) {
                if (FB.IsLoggedIn) {
                    // When logged into Facebook, the friends permission is checked before any
                    // score request starts.
                    Facebook.GetAvailablePermissions().NotifyWhenFinished(OnGetPermissions);
                }
                else {
                    // Starts the chain best score, then friends' rates, then filling the view;
                    // each step detaches its own handler.
                    LeaderboardController.BestScoreReceived += OnBestScoreReceived;
                    LeaderboardController.RefreshBestScore();
                }
            } else {
                RefreshFakeRating();
            }
        }

        void OnLeaderboardUpdated() {
            if (!SdkMain.Accounts.IsAuthenticated) {
                return;
            }
        }

        void RefreshFakeRating() {
            var result = AddFakePlayers(ProcessRatings(LeaderboardController.FriendsRates));
            View.FillFriendsRates(result);
        }

        private List<RatingPlaceRecordInfo> GetContestRates() {
            List<RatingPlaceRecordInfo> scores = new List<RatingPlaceRecordInfo>();
            bool isReachaScoreble = SdkMain.Reachability.IsBratetorReachable();

            IScore[] rates;

            if (LeaderboardController.PlayerContestTopRates != null) {
                // When top rates are present they come first, followed by the player's own rates,
                // in one combined array.
                rates = new IScore[LeaderboardController.PlayerContestTopRates.Length + LeaderboardController.PlayerContestRates.Length];
                LeaderboardController.PlayerContestTopRates.CopyTo(rates, 0);
                LeaderboardController.PlayerContestRates.CopyTo(rates, LeaderboardController.PlayerContestTopRates.Length);
            }
            else
            {
                rates = LeaderboardController.PlayerContestRates;
            }

            foreach (var item in rates) {
                var score = new RatingPlaceRecordInfo();

                score.AvatarURL = item.Player.GetAvatarURL();
                score.Date = item.Date;
                score.PlayerName = item.Player.GetName(true);
                score.PlayerUid = item.Player.Id;
                score.Rank = item.Rank;
                score.Value = item.Value;
                // Marks the row as the player's own only when authenticated and the ids match.
                score.IsPlayerRecord = SdkMain.Accounts.IsAuthenticated && item.Player.Id == SdkMain.Accounts.MainAccount.User.Id;
                score.PlayerLastSeenAt = item.Player.LastSeenAt;
                // Online means the service is reachable and either this is the player's own row or
                // the player was seen under 600 seconds ago. Someone last seen 300 seconds ago
                // shows online; someone seen 900 seconds ago does not.
                score.Online = isReachaScoreble && (score.IsPlayerRecord || (DateTime.UtcNow - item.Player.LastSeenAt).TotalSeconds < 600d);
                score.Avatar = LeaderboardController.GetAvatar(item.Player.Id, item.Player.GetAvatarURL(), View.DefaultTexture);
                score.Medals = ContestMedalsRegistry.ConvertToSprites(item.Player.GetMedals());
                scores.Add(score);
            }
            return scores;
        }

        void RefreshContestRating() {
            // Nothing is drawn until the contest is ready and at least one player contest rate
            // exists; an empty array counts as not ready.
            if (!ContestController.ContestReady || LeaderboardController.PlayerContestRates == null
                    || LeaderboardController.PlayerContestRates.Length == 0) {
                return;
            }

            var contestInfo = ContestController.GetCompatibleContest();
            var weeks = new List<ContestWeekInfo>();
            var currentPeriod = LeaderboardController.Competition.Period;
            // A previous week is listed only after the first period and only while its league
            // prizes can still be claimed. In period 5 with unclaimed prizes the weeks are 4,
            // marked for claiming, then 5 with its ending time.
            if (currentPeriod > 0 && ContestController.CanGetLastPeriodLeaguePrizes()) {
                var lastWeekInfo = new ContestWeekInfo {
                    Number = currentPeriod - 1,
                    ClaimPrizeNeed = true
                };
                weeks.Add(lastWeekInfo);
            }
            var currentWeekInfo = new ContestWeekInfo { Number = currentPeriod, EndingDate = LeaderboardController.CurrentPeriodEndingTime };

            weeks.Add(currentWeekInfo);

            // Prefabs are passed in a fixed order: header, week, claim prize, then additional
            // info.
            View.FillContestLeagues(ContestController.LeaguesInfo,
                GetContestRates(),
                weeks,
                new[] { contestInfo.HeaderPrefab, contestInfo.WeekPrefab, contestInfo.ClaimPrizePrefab, contestInfo.AdditionalInfoPrefab },
                ContestController.ContestStartMultiplier);

            _leaguesRateViewFilled = true;
        }

        /// <summary>
        /// Receives the permissions task started in OnRefreshScores.
        /// </summary>
        void OnGetPermissions(ITask<Dictionary<string, object>> task) {
            Dictionary<string, bool> permissions = new Dictionary<string, bool>();
            // Expects a "data" list of entries holding "permission" and "status"; a permission
            // counts as granted only when its status is exactly "granted".
            if (task.Success && task.Result.ContainsKey("data")) {
                var scores = (List<object>)task.Result["data"];
                foreach (var dict in scores) {
                    var pdict = (Dictionary<string, object>)dict;
                    if (pdict.ContainsKey("permission") && pdict.ContainsKey("status")) {
                        var perm = (string)pdict["permission"];
                        var status = (string)pdict["status"];
                        permissions.Add(perm, status == "granted");
                    }
                }

                // Friend scores are requested only with "user_friends" granted; without it the
                // Facebook session is logged out.
                if (permissions.ContainsKey("user_friends") && permissions["user_friends"]) {
                    LeaderboardController.BestScoreReceived += OnBestScoreReceived;
                    LeaderboardController.RefreshBestScore();
                }
                else {
                    Facebook.Logout();
                }
            }
            else {
                // A failed task or a missing "data" key is treated as no internet, and the fake
                // rating is shown instead.
                AlarmNoInternet();
                RefreshFakeRating();
            }
        }

        void OnBestScoreReceived() {
            // Detaches itself first so one request produces one friends-rates fetch.
            LeaderboardController.BestScoreReceived -= OnBestScoreReceived;
            LeaderboardController.FriendsRatesReceived += OnFriendsRatesRecieved;
            LeaderboardController.RefreshFriendsRates();
        }

        void OnFriendsRatesRecieved() {
            LeaderboardController.FriendsRatesReceived -= OnFriendsRatesRecieved;
            var result = AddFakePlayers(ProcessRatings(LeaderboardController.FriendsRates));
            View.FillFriendsRates(result);
        }

        IEnumerable<RatingPlaceRecordInfo> AddFakePlayers(IEnumerable<RatingPlaceRecordInfo> records) {
            // Copies the input to a list so fake and local rows can be appended without changing
            // the caller's sequence.
            var result = records.ToList();
            result.AddRange(ProcessRatings(LeaderboardController.FakeRates));
            // When not authenticated a local row is added from the inventory score, so the player
            // still sees their own place.
            if (!SdkMain.Accounts.IsAuthenticated) {
                result.Add(new RatingPlaceRecordInfo {
                    PlayerName = Localization.Get("CR_ME"),
                    Value = Inventory.Score,
                    IsPlayerRecord = true,
                    PlayerUid = string.Empty,
                    Date = DateTime.Now,
                    Rank = 0,
                    Avatar = View.DefaultTexture
                });
            }
            // Sorts by value, highest first, and the sort runs when the result is enumerated.
            // Friends 500 and 200, a fake 300 and a local score of 400 give 500, 400, 300, 200.
            return result.OrderByDescending(score => score.Value);
        }

        void OnClose() {
            // Only coroutines on this component stop; WaitingFbLinked runs on
            // RunnerContext.MonoInstance and keeps going.
            StopAllCoroutines();

            // Detaching pending one-shot handlers stops score callbacks from refilling a closed
            // view.
            LeaderboardController.FriendsRatesReceived -= OnFriendsRatesRecieved;
            LeaderboardController.BestScoreReceived -= OnBestScoreReceived;
            LoginController.LoginFinished -= OnLoginFinished;

            MainMenuUpdateSignal.Dispatch();

            // With no previous view, or the main menu behind it, the main menu is shown directly;
            // otherwise the manager goes back or switches to it.
            if (ViewManager.PrevView == null
                || ViewManager.PrevView is MainMenuView) {
                ShowMainMenuSignal.Dispatch(false);
            }
            else {
                ViewManager.GoBackOrSwitchTo<MainMenuView>(overDraw: true);
            }
        }

        void OnFacebookLogin() {
            LoginController.LoginFinished += OnLoginFinished;
            // Tells the login controller the source: "gifting" when the gifting panel is active,
            // otherwise "leaderboard".
            LoginController.TryToLoginFacebook(View.FriendGiftingView.isActiveAndEnabled ? "gifting" : "leaderboard");
        }

        void OnLoginFinished(bool success) {
            LoginController.LoginFinished -= OnLoginFinished;
            if (success) {
                // Runs on a shared MonoBehaviour so the wait for account linking is not tied to
                // this component's coroutines.
                RunnerContext.MonoInstance.StartCoroutine(WaitingFbLinked());
                OnRefreshScores();
            }
            else {
                RefreshFakeRating();
            }
        }

        IEnumerator WaitingFbLinked() {
            // Polls every frame until the account reports its Facebook link, then requests scores
            // and refreshes the gifting panel.
            while (!AccountController.FacebookLinked) {
                yield return null;
            }

            LeaderboardController.BestScoreReceived += OnBestScoreReceived;
            LeaderboardController.RefreshBestScore();
            View.FriendGiftingView.UpdateView();
        }

        void OnFacebookAppInvite(string screen) {
            // Without a reachable service the invite is not sent and a no-internet popup is shown.
            if (!SdkMain.Reachability.IsBratetorReachable()) {
                AlarmNoInternet();
                return;
            }
            Stats.OnUserPressedButton("RecruitMoreFriends", screen);
            Facebook.SendAppInvite(null);
        }

        IEnumerable<RatingPlaceRecordInfo> ProcessRatings(IEnumerable<IScore> scores) {
            // Reachability is read once, so every converted row shares the same online check;
            // ToList converts them immediately.
            var reachability = SdkMain.Reachability.IsBratetorReachable();
            return scores.Select(score => LeaderboardController.ToRatingPlaceRecord(score, reachability, View.DefaultTexture)).ToList();
        }

        void AlarmNoInternet() {
            var noInetPopup = ViewManager.ShowModal<MessagePopupView>();
            noInetPopup.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
        }

        void OnFriendGiftingTabPressed() {
            Stats.OnUserPressedButton("FG_Gift", "RatingView");
        }

        void OnCanSendGetGiftsChanged(IFriendGiftingState source) {
            // The note shows when the player can send gifts to anyone or can receive one; a null
            // source hides it.
            View.OnCanSendGiftsNoteChanged(source != null && (source.CanSendGiftsToAny || source.CanGetGift));
        }

        void OnSendingGiftFinished(SendGiftResult result) {
            // Results are ignored while the gifting panel component is disabled.
            if (!View.FriendGiftingView.enabled) {
                return;
            }

            switch (result) {
                case SendGiftResult.Error: {
                    var failPopup = ViewManager.ShowModal<MessagePopupView>();
                    failPopup.SetLocalizationIds("MESSAGE_TITLE_GIFTING_FAILED", "MESSAGE_GIFTING_FAILED");
                }
                    break;
                case SendGiftResult.NoInternet: {
                    var inetPopup = ViewManager.ShowModal<MessagePopupView>();
                    inetPopup.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
                }
                    break;
                // NoLogin shows no popup.
                case SendGiftResult.NoLogin:
                    break;
            }
        }
        void OnPlayerContestRatesReceived(bool stageChanged) {
            // Updates are ignored unless this view is the one currently shown.
            if (ViewManager.CurrentView != View) {
                return;
            }
            if (ContestController.ContestReady && LeaderboardController.PlayerContestRates != null) {
                // A first fill or a stage change rebuilds the whole league view; otherwise only
                // player rows refresh, and only while the contest tab is open.
                if (!_leaguesRateViewFilled || stageChanged) {
                    View.ContestButtonEnable(true);
                    RefreshContestRating();
                }
                else if (View.IsContestTabActive()) {
                    View.UpdateContestPlayerRates(GetContestRates());
                }
            }
        }

        public void OnClaimPrizePressed(ContestLeagueInfo leagueInfo) {
            View.LeaguesTableReposition();
            // After the rewards are given, the callback switches back to this rating view drawn
            // over the current one.
            ContestController.GiveContestRewards(leagueInfo, () => { ViewManager.SwitchTo<RatingView>(overDraw: true); });
        }

        public void OnClaimLastWeekPrizePressed() {
            View.LeaguesTableReposition();
            ContestController.GiveLastPeriodLeagueContestRewards(() => { ViewManager.SwitchTo<RatingView>(overDraw: true); });
        }

        private void OnRulesAndPrizesPressed() {
            ViewManager.ShowModal<RulesAndPrizesContainerView>();
        }

        public void OnTabPressed(RatingViewTab type) {
            switch (type) {
            case RatingViewTab.Rating:
                // The rating tab redraws from already fetched friend and fake rates without a new
                // request.
                RefreshFakeRating();
                break;
            case RatingViewTab.Gifting:
                View.FriendGiftingView.UpdateView();
                break;
            case RatingViewTab.Contest:
                RefreshContestRating();
                break;
            }
        }

        /// <summary>
        /// Editor context-menu actions that claim prizes using the reward lots of the first league
        /// that has any.
        /// </summary>
        [ContextMenu("Test claim contest prizes - Silver")]
        void TestClaimSilver() {
            ContestController.ClaimPrizes(ContestController.ContestRewardType.Silver, ContestController.LeaguesInfo.First(pair => pair.Value.RewardLots != null).Value.RewardLots, () => { ViewManager.SwitchTo<RatingView>(overDraw: true); });
        }
        [ContextMenu("Test claim contest prizes - Gold")]
        void TestClaimGold() {
            ContestController.ClaimPrizes(ContestController.ContestRewardType.Gold, ContestController.LeaguesInfo.First(pair => pair.Value.RewardLots != null).Value.RewardLots, () => { ViewManager.SwitchTo<RatingView>(overDraw: true); });
        }
        [ContextMenu("Test claim contest prizes - Premier")]
        void TestClaimPremier() {
            var lots = new List<ShopLot>();
            // Premier uses that league's lots twice in one list.
            for (int i = 0; i < 2; i++) {
                lots.AddRange(ContestController.LeaguesInfo.First(pair => pair.Value.RewardLots != null).Value.RewardLots);
            }
            ContestController.ClaimPrizes(ContestController.ContestRewardType.Premier, lots, () => { ViewManager.SwitchTo<RatingView>(overDraw: true); });
        }
    }
}
