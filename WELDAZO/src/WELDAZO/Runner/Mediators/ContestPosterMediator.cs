/*
 * Drives the contest poster popup through its stages: announcement, the running contest, and
 * results. Registration wires the view's buttons, the login event and the leaderboard score event,
 * then dispatches ReadySignal and only afterwards marks the mediator initialized. A coroutine
 * started in OnEnable checks once per frame whether _switchPosterTime has passed, and if so
 * advances the stage: Announce goes to Current, Current or PrizeList goes to Result, and Result
 * closes. Each Show method sets _switchPosterTime to the date that ends its own stage. The
 * rank-based reward shown at every stage comes from GetProperRateReward.
 */
using System;
using System.Collections;
using System.Linq;
using static RalneVan.SdkMain;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    internal class ContestPosterMediator : FocusableUiViewMediator<ContestPosterView>
    {
        /// <summary>
        /// Gates the poster-switching coroutine until OnRegister has finished, so the coroutine
        /// does not act before the injected controllers are wired.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Moment after which the coroutine advances to the next stage. Until a Show method sets
        /// it, it holds DateTime.MinValue, so the first frame after initialization already acts on
        /// whatever sub-view is showing.
        /// </summary>
        private DateTime _switchPosterTime;

        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public IRunnerFacebookHelper FacebookHelper { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public ILeaderboardController LeaderboardController { private get; set; }

        [Inject]
        public FacebookLoginController LoginController { private get; set; }

        [Inject]
        public ConsumePurchaseController PurchaseController { private get; set; }

        [Inject]
        public ContestMediatorReadySignal ReadySignal { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        public override void OnRegister()
        {
            // All handlers are attached before ReadySignal is dispatched, so anything reacting to
            // that signal finds the mediator fully wired.
            View.CloseButtonClicked += OnCloseButtonClicked;
            View.LoginButtonClicked += OnLoginButtonClicked;
            View.PrizesButtonClicked += OnPrizesButtonClicked;
            View.ShareButtonClicked += OnShareButtonClicked;
            View.ClaimButtonClicked += OnClaimButtonClicked;
            FacebookHelper.LoggedIn += OnUserLoggedIn;
            LeaderboardController.ContestScoreRecieved += UpdateRateDependedElems;

            base.OnRegister();

            ReadySignal.Dispatch();

            _initialized = true;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.CloseButtonClicked -= OnCloseButtonClicked;
            View.LoginButtonClicked -= OnLoginButtonClicked;
            View.PrizesButtonClicked -= OnPrizesButtonClicked;
            View.ShareButtonClicked -= OnShareButtonClicked;
            View.ClaimButtonClicked -= OnClaimButtonClicked;
            FacebookHelper.LoggedIn -= OnUserLoggedIn;
            LeaderboardController.ContestScoreRecieved -= UpdateRateDependedElems;
        }

        protected override void OnViewCanceled()
        {
            base.OnViewCanceled();
            // Cancel behaves exactly like the close button, including returning to a previous
            // sub-view.
            OnCloseButtonClicked();
        }

        private void AlarmNoInternet()
        {
            var view = ViewManager.ShowModal<MessagePopupView>();
            view.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
        }

        private IEnumerator CheckPosterChange()
        {
            // The loop never ends on its own and yields null, so the time check runs once per
            // frame while the component is enabled.
            while (true)
            {
                if (DateTime.Now > _switchPosterTime && _initialized)
                {
                    switch (View.ShowedView)
                    {
                        case ContestPosterView.SubView.Announce:
                            ShowCurrentPoster();
                            break;

                        case ContestPosterView.SubView.Current:
                        case ContestPosterView.SubView.PrizeList:
                            ShowResult();
                            break;

                        case ContestPosterView.SubView.Result:
                            OnCloseButtonClicked();
                            break;

                        default:
                            // For any other sub-view the switch time is pushed a year ahead, which
                            // in practice stops further automatic switching.
                            _switchPosterTime = DateTime.Now.AddYears(1);
                            break;
                    }
                }

                yield return null;
            }
        }

        private ContestRatingRewardInfo GetProperRateReward()
        {
            // With no login or no contest score yet there is no rank to match, so the result is
            // null.
            if (!FacebookHelper.IsLoggedIn || LeaderboardController.ContestScore == null)
            {
                return null;
            }

            var rank = LeaderboardController.ContestScore.Rank;
            ContestRatingRewardInfo properReward = null;

            var rewards = ContestController.GetRatingRewards();

            // The loop does not break, so if rank ranges overlap the last matching reward in list
            // order wins. Example: ranges 1–1, 2–10 and 11–100 with rank 7 select the 2–10 reward.
            // If no range contains the rank, the result is null.
            foreach (var reward in rewards)
            {
                if (reward.StartRank <= rank && reward.EndRank >= rank)
                {
                    properReward = reward;
                }
            }

            return properReward;
        }

        private void OnClaimButtonClicked()
        {
            var properReward = GetProperRateReward();

            // A reward without a lot, or a consume that returns false, leaves the inventory and
            // the view unchanged.
            if (properReward.Lot == null || !PurchaseController.ConsumePurchase(properReward.Lot, false))
            {
                return;
            }

            Inventory.ClaimRateReward(ContestController.NearestContest.ID);
            View.OnRewardClaimed();
        }

        private void OnCloseButtonClicked()
        {
            // The showing day is recorded on every close, whether the popup hides or only steps
            // back a sub-view.
            GameState.ContestPosterShowedDay = DateTime.Today;

            // If the view remembers an earlier sub-view, closing returns to it instead of hiding
            // the popup.
            if (View.PreviousView != ContestPosterView.SubView.None)
            {
                View.ActivateSubView(View.PreviousView);
            }
            else
            {
                ViewManager.HideModal<ContestPosterView>();
                StopCoroutine(CheckPosterChange());
            }
        }

        private void OnEnable()
        {
            StartCoroutine(CheckPosterChange());
        }

        private void OnLoginButtonClicked()
        {
            LoginController.TryToLoginFacebook("contests_poster");
        }

        private void OnPrizesButtonClicked()
        {
            View.ShowPrizes(
                ContestController.GetItemRewards(),
                ContestController.GetRatingRewards(),
                FacebookHelper.IsLoggedIn,
                Inventory.GetReceivedContestRewards(ContestController.NearestContest.ID));
        }

        private void OnShareButtonClicked()
        {
            // Reachability is checked first, so the no-internet popup appears even when no score
            // has been received yet.
            if (!Reachability.IsBratetorReachable())
            {
                AlarmNoInternet();
                return;
            }

            if (LeaderboardController.ContestScore == null)
            {
                return;
            }

            var properReward = GetProperRateReward();

            // The contest title is localized through its TitleKey before sharing. The reward may
            // be null and is passed on as is.
            var contestName = Localization.Get(ContestController.NearestContest.TitleKey);

            FacebookHelper.ShareContestResult(contestName, LeaderboardController.ContestScore, properReward);
        }

        private void OnUserLoggedIn()
        {
            View.OnLoggedIn(ContestController.GetRatingRewards(),
                Inventory.GetClovers(ContestController.NearestContest.ID,
                    ContestController.CurrentCompetitionPeriod));

            // Both handlers detach after the first login, so later login events do not refresh the
            // view again.
            View.LoginButtonClicked -= OnLoginButtonClicked;
            FacebookHelper.LoggedIn -= OnUserLoggedIn;
        }

        /// <summary>
        /// Runs whenever the leaderboard reports a contest score and refreshes every element that
        /// depends on rank, reward or login state.
        /// </summary>
        private void UpdateRateDependedElems()
        {
            var itemReward = ContestController.GetAvailableItemRewards().FirstOrDefault();
            var rateReward = GetProperRateReward();
            var contestId = ContestController.NearestContest.ID;
            var competitionPeriod = ContestController.CurrentCompetitionPeriod;
            var cloverCollected = Inventory.GetClovers(contestId, competitionPeriod);
            var rewardReceived = Inventory.IsContestRewardClaimed(contestId);
            var loggedIn = FacebookHelper.IsLoggedIn;
            // The rank stays null rather than a default number when no score has arrived, so the
            // view can tell "no rank" apart from a real rank.
            var playerRank =
                LeaderboardController.ContestScore == null ? (long?) null : LeaderboardController.ContestScore.Rank;
            var rewardExpires = ContestController.NearestContest.TakeRewardBeforeDate;

            View.UpdateRateDependedElems(itemReward, rateReward, playerRank, cloverCollected, rewardExpires,
                rewardReceived, loggedIn);
        }

        internal void ShowAnnounce()
        {
            // The announcement lasts until the contest starts.
            _switchPosterTime = ContestController.NearestContest.StartDate;
            View.ShowAnnounce(ContestController.NearestContest);
        }

        internal void ShowCurrentPoster()
        {
            var contest = ContestController.NearestContest;
            var cloverCollected = Inventory.GetClovers(ContestController.NearestContest.ID,
                ContestController.CurrentCompetitionPeriod);
            // The first available item reward takes priority, and the rank reward is the fallback.
            // The cast gives the ?? operator a common type for both branches.
            var properReward = (ContestRewardBase) ContestController.GetAvailableItemRewards().FirstOrDefault() ??
                                                    GetProperRateReward();
            var playerRank =
                LeaderboardController.ContestScore == null ? (long?) null : LeaderboardController.ContestScore.Rank;

            View.ShowCurrentPoster(contest, FacebookHelper.IsLoggedIn, cloverCollected, properReward, playerRank);

            // The running poster lasts until the contest end date, after which the coroutine shows
            // results.
            _switchPosterTime = contest.EndDate;
        }

        internal void ShowResult()
        {
            var properReward = GetProperRateReward();
            var contest = ContestController.NearestContest;
            var contestId = contest.ID;
            var competitionPeriod = ContestController.CurrentCompetitionPeriod;
            var cloverCollected = Inventory.GetClovers(contestId, competitionPeriod);
            var rewardReceived = Inventory.IsContestRewardClaimed(contestId);
            var playerRank =
                LeaderboardController.ContestScore == null ? (long?) null : LeaderboardController.ContestScore.Rank;
            var rewardExpires = contest.TakeRewardBeforeDate;

            View.ShowResult(contest,
                FacebookHelper.IsLoggedIn,
                properReward,
                playerRank,
                cloverCollected,
                rewardExpires,
                rewardReceived);

            // Results stay up until the reward claim deadline, after which the coroutine closes
            // the poster.
            _switchPosterTime = contest.TakeRewardBeforeDate;
        }
    }
}
