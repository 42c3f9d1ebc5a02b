/*
 * Main menu screen. UpdateMenu fills the currency counters, the panels that depend on the
 * tutorial, and the best score from one parameter object. Each button handler turns its click into
 * a MainMenuEvent and sends it through MainMenuClicked. Outside code pushes state into the side
 * buttons through setters such as SetVideoRewardState and SetHasReceivedFriendGift. The
 * notification methods toggle tweens for the award, shop and friends marks. Awake instantiates the
 * money panel under its mount point before the base initialisation runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Scripts;
using WELDAZO.Runner.UI;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;
using WELDAZO.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace WELDAZO.Runner.Views
{
    public class MainMenuView : FocusableUiView
    {
        [SerializeField] private GameObject _bottomPanel;
        [SerializeField] private GameObject _dailyButton;
		[SerializeField] private GameObject _missionsButton;
		[SerializeField] private GameObject _moneyPanelPrefab;
		[SerializeField] private Transform _moneyPanelMountpoint;

		[SerializeField] private UILabel _scooterCount;
        [SerializeField] private UILabel _medalsCount;
        [SerializeField] private UILabel _elletraLogoCount;

        [SerializeField] private UILabel _shieldCountLabel;
		
        [SerializeField] private UILabel _bestScoreLabel;
        [SerializeField] private GameObject _bestScorePanel;
        [SerializeField] private GameObject _shieldCountPanel;
		
		[SerializeField] private UIPlayTween _awardBtnTweener;

		[SerializeField] private MainMenuSideButtonDayEvent _dayEventButton;
        [SerializeField] private MainMenuSideButtonTimeReward _timeRewardButton;
		[SerializeField] private MainMenuSideButtonEarnCoins _earnCoinsButton;
		[SerializeField] private MainMenuSideButtonContest _contestIndicator;
		[SerializeField] private MainManuSideButtonFriendGifting _friendGiftingButton;

		[SerializeField] private TweenGroup _shopMarkTweeners;
		[SerializeField] private TweenGroup _friendsMarkTweeners;

		public event Action<MainMenuEvent> MainMenuClicked;

		public MainMenuSideButtonContest ContestIndicator { get { return _contestIndicator; } }

        /// <summary>
        /// The true argument includes inactive children, so hidden buttons are collected too.
        /// </summary>
        protected override IEnumerable<UIWidgetContainer> Buttons { get { return GetComponentsInChildren<UIWidgetContainer>(true); } }

        public void UpdateMenu(MainMenuUpdateParams pr)
        {
			_scooterCount.SetText(pr.Scooters);
			_medalsCount.SetText(pr.Medals);
			_elletraLogoCount.SetText(pr.ElletraLogos);
			// Until the tutorial is finished, the bottom panel, daily, missions and shield panel
			// stay hidden, and the shield label is not updated.
			_bottomPanel.SetActive(pr.TutorialFinished);
			_dailyButton.SetActive(pr.TutorialFinished);
			_missionsButton.SetActive(pr.TutorialFinished);
			_shieldCountPanel.SetActive(pr.TutorialFinished);
			if (pr.TutorialFinished)
				_shieldCountLabel.SetText(pr.Shelds.ToString());
			// A best score of zero or below hides its panel; a positive score is shown with
			// separators, for example 12345 formatted by StringDisplay.
			if (pr.BestScore > 0)
			{
				_bestScorePanel.SetActive(true);
				_bestScoreLabel.SetText(StringDisplay.GetStringWithSeparator(pr.BestScore));
			}
			else
				_bestScorePanel.SetActive(false);
			
			_dayEventButton.Bonus = pr.DayEventBonus;
            // The time reward button ignores the same reference and refreshes its fade only when
            // the reward object changes.
            _timeRewardButton.Reward = pr.TimeReward;
        }
		
		/// <summary>
		/// The contest click handler is empty, so it dispatches no event.
		/// </summary>
		public void OnContest()
		{}

        public void OnDayEvent()
        {
            OnMenuClicked(MainMenuEvent.DayEvent);
        }

        public void OnTimeReward()
        {
            OnMenuClicked(MainMenuEvent.TimeReward);
        }

        public void OnContinue()
        {
            OnMenuClicked(MainMenuEvent.Play);
        }

        public void OnFriends()
        {
            OnMenuClicked(MainMenuEvent.Friends);
        }

        public void OnGameCenter()
        {
            OnMenuClicked(MainMenuEvent.GameCenter);
        }

        public void OnSettings()
        {
            OnMenuClicked(MainMenuEvent.Settings);
        }

        public void OnShop()
        {
            OnMenuClicked(MainMenuEvent.Shop);
        }

        public void OnStatistics()
        {
            OnMenuClicked(MainMenuEvent.Statistics);
        }

        public void OnMissions()
        {
            OnMenuClicked(MainMenuEvent.Missions);
        }

        public void OnChallenges()
        {
            OnMenuClicked(MainMenuEvent.DailyChallenges);
        }

        public void OnScooterBuy()
        {
            OnMenuClicked(MainMenuEvent.Scooter);
        }

        public void OnMedalBuy()
        {
            OnMenuClicked(MainMenuEvent.Medal);
        }

        public void OnElletraLogoBuy()
        {
            OnMenuClicked(MainMenuEvent.ElletraLogo);
        }

        public void OnAwards()
        {
            OnMenuClicked(MainMenuEvent.Awards);
        }

        public void OnEarnCoins()
        {
            OnMenuClicked(MainMenuEvent.EarnCoins);
        }

        public void OnFriendGifting()
        {
            OnMenuClicked(MainMenuEvent.FriendGifting);
        }
		
		public void OnContestWinPrize()
		{
            OnMenuClicked(MainMenuEvent.ContestWinPrize);
		}
		
		public void OnContestClaimPrize()
		{
            OnMenuClicked(MainMenuEvent.ContestClaimPrize);
		}
		
		public void OnContestScoresPanel()
		{
            OnMenuClicked(MainMenuEvent.ContestScoresPanel);
		}

	    protected override void Awake()
	    {
		    GameObjectUtils.InstantiatePrefab(_moneyPanelPrefab, _moneyPanelMountpoint);
		    // With EnableThenPlay, the award tween first enables a target that is disabled and
		    // then plays it.
		    _awardBtnTweener.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
		    base.Awake();
	    }

        protected override void OnEnable()
        {
			// Runs every time the menu becomes enabled, before the base enable logic.
			MainCameraDisabler.ForceState(false);
            base.OnEnable();
        }

		/// <summary>
		/// Empty override: a request from the base class to enable or disable button actions has no
		/// effect in this view.
		/// </summary>
		protected override void EnableButtonsActions(bool enable)
		{
			
		}

        /// <summary>
        /// Every click handler goes through here, so listeners subscribe to one event and tell the
        /// buttons apart by their enum value.
        /// </summary>
        private void OnMenuClicked(MainMenuEvent btnClicked)
        {
            MainMenuClicked.Dispatch(btnClicked);
        }

		public void ToggleAwardNotification(bool show)
		{
			// true plays the award tween forward and false plays it backward.
			_awardBtnTweener.Play(show);
		}

		public void ToggleShopNotification(bool show)
		{
			if(show)
				_shopMarkTweeners.Play();
			else
				_shopMarkTweeners.Stop();
		}

		public void ToggleCanSendFriendGifts(bool show)
		{
			if (show)
				_friendsMarkTweeners.Play();
			else
				_friendsMarkTweeners.Stop();
		}

		public void SetVideoRewardState(EarnCoinsVideoState state)
		{
			// Logs every call as a warning, even when the state has not changed; the button itself
			// ignores repeated values.
			Debug.LogWarning("[AdController] MainMenuView.SetVideoRewardState: " + state);
			_earnCoinsButton.AdState = state;
		}

		public void SetHasReceivedFriendGift(bool flag)
		{
			_friendGiftingButton.IsShowing = flag;
		}
		
		[Serializable]
		public class TweenGroup
		{
			/// <summary>
			/// Both arrays start empty, so Play and Stop simply skip a group that has nothing
			/// assigned.
			/// </summary>
			[SerializeField] private UITweener[] _onceTweeners = new UITweener[0];
			[SerializeField] private UITweener[] _loopTweeneres = new UITweener[0];

			public void Play()
			{
				foreach(var tw in _onceTweeners)
				{
					tw.style = UITweener.Style.Once;
					tw.Play(true);
				}
				foreach(var tw in _loopTweeneres)
				{
					tw.style = UITweener.Style.Loop;
					tw.Play(true);
				}
			}

			public void Stop()
			{
				foreach(var tw in _onceTweeners)
					tw.Play(false);
				foreach(var tw in _loopTweeneres)
					tw.style = UITweener.Style.Once;
			}
		}
	}
}
