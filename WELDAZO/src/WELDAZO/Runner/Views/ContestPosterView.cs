/*
 * Drives a contest poster window that switches between sub-views for the announcement, the current
 * standings, the result and the prize list. Awake maps each SubView value to its child object and
 * passes the result view's login, share and claim events on as this view's own events. Each Show
 * method fills the shared title and one sub-view, then calls ActivateSubView, which records
 * ShowedView and PreviousView. Later rank and login updates go to the sub-view that is showing,
 * and also to the current view when the prize list was opened on top of it.
 */
using System;

namespace WELDAZO.Runner.Views
{
    using System.Collections.Generic;
    using WELDAZO.Generic;
    using WELDAZO.Generic.Extensions;
    using WELDAZO.Runner.Model.Contests;
    using WELDAZO.Runner.UI.NGUI;
    using UnityEngine;

    public class ContestPosterView : FocusableUiView
    {
        public enum SubView
        {
            None,
            Announce,
            Current,
            Result,
            PrizeList
        }

        [SerializeField]
        private GameObject _posterRootObject;

        [SerializeField]
        private GameObject _prizesRootObject;

        [SerializeField]
        private UILabel _contestTitle;

        [SerializeField]
        private ContestAnnounceView _announceView;

        [SerializeField]
        private ContestCurrentView _currentView;

        [SerializeField]
        private ContestPrizesView _prizesView;

        [SerializeField]
        private ContestResultView _resultView;
        
        [SerializeField]
        private string _contestNumberPlaceholderKey;

        /// <summary>
        /// Filled once in Awake. ActivateSubView walks this list and enables only the matching
        /// entry, so None, which has no entry, disables all four.
        /// </summary>
        private readonly List<Tuple<SubView, GameObject>> _viewTypeMapping = new List<Tuple<SubView, GameObject>>();

        public event Action CloseButtonClicked;

        public event Action LoginButtonClicked;

        public event Action ShareButtonClicked;

        public event Action PrizesButtonClicked;

        public event Action ClaimButtonClicked;

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get
            {
                // Yields nothing, so this view exposes no focusable buttons.
                yield break;
            }
        }

        public SubView ShowedView { get; private set; }

        public SubView PreviousView { get; private set; }

        public void BtnCloseClick()
        {
            // With ShowedView at None, a later switch to the prize list leaves PreviousView
            // unchanged.
            this.ShowedView = SubView.None;
            this.CloseButtonClicked.Dispatch();
        }

        public void OnLoginButtonPressed()
        {
            this.LoginButtonClicked.Dispatch();
        }

        public void OnPrizesButtonClick()
        {
            this.PrizesButtonClicked.Dispatch();
        }

        protected override void Awake()
        {
            base.Awake();
            this._viewTypeMapping.Add(Tuple.New(SubView.Announce, this._announceView.gameObject));
            this._viewTypeMapping.Add(Tuple.New(SubView.Current, this._currentView.gameObject));
            this._viewTypeMapping.Add(Tuple.New(SubView.PrizeList, this._prizesView.gameObject));
            this._viewTypeMapping.Add(Tuple.New(SubView.Result, this._resultView.gameObject));

            // The lambdas read the outer events when they are invoked, so subscribers added after
            // Awake still receive the relayed clicks.
            this._resultView.LoginBtnClicked += () => this.LoginButtonClicked.Dispatch();
            this._resultView.ShareBtnClicked += () => this.ShareButtonClicked.Dispatch();
            this._resultView.ClaimBtnClicked += () => this.ClaimButtonClicked.Dispatch();
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        public void ActivateSubView(SubView viewType)
        {
            // The prize list sits under its own root, which is swapped with the poster root. The
            // view it opens over is kept in PreviousView, e.g. showing Current and then PrizeList
            // leaves PreviousView at Current, while opening any other sub-view clears it.
            if (viewType == SubView.PrizeList)
            {
                this._posterRootObject.SetActive(false);
                this._prizesRootObject.SetActive(true);

                if (this.ShowedView != SubView.None)
                {
                    this.PreviousView = this.ShowedView;
                }
            }
            else
            {
                this._posterRootObject.SetActive(true);
                this._prizesRootObject.SetActive(false);

                this.PreviousView = SubView.None;
            }

            this.ShowedView = viewType;

            foreach (var pair in this._viewTypeMapping)
            {
                pair.Second.SetActive(pair.First == viewType);
            }
        }

        private void SetCommonData(ContestInfo contestInfo)
        {
            // The title is the localized contest title followed by the placeholder text formatted
            // with the contest ID in slot zero.
            var premiumHeader = Localization.Get(contestInfo.TitleKey) + string.Format(Localization.Get(this._contestNumberPlaceholderKey), contestInfo.ID);
            this._contestTitle.SetText(premiumHeader);
        }

        internal void ShowAnnounce(ContestInfo contestInfo)
        {
            this.SetCommonData(contestInfo);
            this._announceView.Initialize(contestInfo);
            this.ActivateSubView(SubView.Announce);
        }

        internal void ShowCurrentPoster(
            ContestInfo contestInfo,
            bool facebookLoggedIn,
            int contestItems,
            ContestRewardBase nextReward,
            long? rank)
        {
            this.SetCommonData(contestInfo);
            this._currentView.Initialize(contestInfo, contestItems, facebookLoggedIn, nextReward, rank, facebookLoggedIn);
            this.ActivateSubView(SubView.Current);
        }

        /// <summary>
        /// SetCommonData is not called here, so the title keeps whatever the last announce, current
        /// or result call set.
        /// </summary>
        internal void ShowPrizes(IEnumerable<ContestCloverRewardInfo> cloverRewards, IEnumerable<ContestRatingRewardInfo> ratingRewards, bool isLoggedIn, List<string> receivedRewards)
        {
            this._prizesView.Initialize(cloverRewards, ratingRewards, isLoggedIn, receivedRewards);
            this.ActivateSubView(SubView.PrizeList);
        }

        internal void ShowResult(ContestInfo contestInfo, bool isLoggedIn, ContestRatingRewardInfo ratingReward, long? rank, int collectedClovers, DateTime takeRewardBefore, bool rewardClaimed)
        {
            this.SetCommonData(contestInfo);

            this._resultView.SetData(isLoggedIn, ratingReward, rank, collectedClovers, takeRewardBefore, rewardClaimed);
            this.ActivateSubView(SubView.Result);
        }

        internal void UpdateRateDependedElems(
            ContestCloverRewardInfo cloverReward, 
            ContestRatingRewardInfo ratingReward, 
            long? rank,
            int collectedClovers, 
            DateTime takeRewardBefore,
            bool rewardClaimed,
            bool loggedIn)
        {
            // Only Current and Result react. Current gets the clover reward when one is given and
            // the rating reward otherwise, while Result is refilled as logged in.
            switch (this.ShowedView)
            {
                case SubView.Current:
                    if (cloverReward == null)
                    {
                        this._currentView.UpdateRateDependedElems(ratingReward, rank, loggedIn);
                    }
                    else
                    {
                        this._currentView.UpdateRateDependedElems(cloverReward, rank, loggedIn);
                    }
                    break;
                case SubView.Result:
                    this._resultView.SetData(true, ratingReward, rank, collectedClovers, takeRewardBefore, rewardClaimed);
                    break;
            }

            // The prize list can sit over the current view, so that hidden view is also refreshed
            // with the clover reward and rank.
            switch (this.PreviousView)
            {
                case SubView.Current:
                    this._currentView.UpdateRateDependedElems(cloverReward, rank, loggedIn);
                    break;
            }
        }

        internal void OnRewardClaimed()
        {
            this._resultView.OnRewardClaimed();
        }

        public void OnLoggedIn(List<ContestRatingRewardInfo> ratingRewards, int collectedClovers)
        {
            // Result is reset as logged in with no reward, no rank, a DateTime.MinValue deadline
            // and not claimed; only the clover count is kept.
            switch (this.ShowedView)
            {
                case SubView.Current:
                    this._currentView.OnLoggedIn();
                    break;
                case SubView.PrizeList:
                    this._prizesView.OnLoggedIn(ratingRewards);
                    break;
                case SubView.Result:
                    this._resultView.SetData(true, null, null, collectedClovers, DateTime.MinValue, false);
                    break;
            }

            // The same PreviousView pass as in UpdateRateDependedElems, so the current view hidden
            // under the prize list also learns of the login.
            switch (this.PreviousView)
            {
                case SubView.Current:
                    this._currentView.OnLoggedIn();
                    break;
            }
        }
    }
}
