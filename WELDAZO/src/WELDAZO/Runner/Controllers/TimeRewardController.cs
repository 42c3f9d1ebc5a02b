/*
 * Runs a timed sequence of rewards taken from the time-rewards config table. A coroutine started
 * by the constructor waits in turn for the injected services, the Init delegate, cloud save,
 * config and the end of the tutorial. It then announces the next reward through _setNewReward,
 * restores the saved remaining time and keeps it saved. It also opens the TimeRewardView popup
 * when a reward is ready and the main menu is showing. TryToClaimReward grants the current reward
 * through CalculateReward, advances the index stored in PlayerPrefs and announces the following
 * reward. Friend gifts and link jumps also pay out through CalculateReward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using WELDAZO.Unity;
using WELDAZO.Unity.PlayerPrefsParameters;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Controller that proccess time rewards.
	/// </summary>
	public class TimeRewardController
	{
		private const string BagId = "B_Bag";
		/// <summary>
		/// PlayerPrefs key for the remaining time; TimeToClaimSaveKey exposes it for cloud saves.
		/// </summary>
		private const string TimeToClimeLeftKey = "TrcTimeToClimeLeft";
		private const string TimeRewardProcIndexKey = "TrcCurrRewardProcess";
		private const string GoldMysteryBoxId = "B_Daily";

        [Inject]
        public IAdController AdController { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public IRunnerConfig Config { private get; set; }

        [Inject]
        public SaveDataSignal SaveSignal { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public IGiftGenerator GiftGenerator { private get; set; }

        [Inject]
        public IBagGiftOpeningController BagOpeningController { private get; set; }

        [Inject]
        public IRootUIViewManager UIManager { private get; set; }

        [Inject]
        public CloudSaveController CloudSaveController { private get; set; }

        [Inject]
        public Stats.StatsSender Stats { private get; set; }
        
        [Inject]
        public GameOverSignal GameOverSignal { private get; set; }

        [Inject]
		public IFriendGiftingState FriendGifting { private get; set; }

		[Inject]
		public EarnCoinsController EarnCoins { private get; set; }

        /// <summary>
        /// Current TimeSpan to claim save key
        /// </summary>
        public string TimeToClaimSaveKey
	    {
	        get
	        {
	            return TimeToClimeLeftKey;
	        }
	    }

        /// <summary>
        /// Save key of 'number of collected time rewards since start or last scenario'
        /// </summary>
        public string TimeRewardProcessIndexSaveKey
        {
            get
            {
                return TimeRewardProcIndexKey;
            }
        }

        /// <summary>
        /// Set once by Init. Because it is one of the InitObjects, the coroutine waits until Init
        /// has been called.
        /// </summary>
        private Action<TimeRewardType, uint, TimeSpan> _setNewReward;

		/// <summary>
		/// Set only after the tutorial is finished. Until then TryToClaimReward returns false.
		/// </summary>
		private bool _isInited;

		/// <summary>
		/// Keeps the gift handlers from being added a second time when Reload restarts the
		/// coroutine.
		/// </summary>
		private bool _giftHandlersAdded;

	    private PlayerPrefsParameter<TimeSpan> _timeToClaimLeft
	        = PlayerPrefsParameters.CreateTimeSpan(TimeToClimeLeftKey);
	    private PlayerPrefsParameter<int> _currTimeRewardProcess
	        = PlayerPrefsParameters.CreateInt(TimeRewardProcIndexKey);

	    /// <summary>
	    /// Any stored value means the time reward view has already been shown once.
	    /// </summary>
	    private PlayerPrefsParameter<int> _firstShowingView = PlayerPrefsParameters.CreateInt("TR_controller_first_view_showing");
        
        private ReadOnlyCollection<TimeRewardsConfigTable.Entry> _rewardConfigs;

		private bool _enabled;

		private Coroutine _scenarioCoroutine;
        
        /// <summary>
        /// Occurs when time reward claimed
        /// </summary>
        public event Action<TimeReward> RewardClaimed;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeRewardController"/> class.
        /// </summary>
		public TimeRewardController()
		{
			// The injected properties are not set yet at this point, so the coroutine starts by
			// polling until they are.
			_scenarioCoroutine = RunnerContext.MonoInstance.StartCoroutine(ScenarioCoroutine());
		}

		/// <summary>
		/// The coroutine waits while any of these is null.
		/// </summary>
		private IEnumerable<object> InitObjects
		{
			get
			{
				yield return Config;
				yield return _setNewReward;
				yield return GameState;
				yield return SaveSignal;
				yield return Inventory;
				yield return GiftGenerator;
				yield return BagOpeningController;
				yield return UIManager;
				yield return CloudSaveController;
				yield return Stats;
				yield return GameOverSignal;
				yield return FriendGifting;
				yield return EarnCoins;
			}
		}

	    private bool IsNeedToFirstShow
	    {
	        get { return !_firstShowingView.HasAnyData; }
	        set
	        {
	            // Writes only when the value changes: false stores 1, and true deletes the stored
	            // value.
	            if (value == IsNeedToFirstShow)
	            {
	                return;
	            }
                
	            if (value)
	            {
	                _firstShowingView.DeleteData();
	            }
	            else
	            {
	                _firstShowingView.Value = 1;
	            }
	        }
	    }

        /// <summary>
        /// Restarts the reward scenario.
        /// </summary>
		public void Reload()
		{
			// Restarts the scenario from its wait steps. The gift handlers are kept because of
			// _giftHandlersAdded.
			RunnerContext.MonoInstance.StopCoroutine(_scenarioCoroutine);
			_scenarioCoroutine = RunnerContext.MonoInstance.StartCoroutine(ScenarioCoroutine());
		}

        /// <summary>
        /// Enables or disables reward popups.
        /// </summary>
        /// <param name="enable">True to enable.</param>
		public void EnablePopups(bool enable)
		{
			_enabled = enable;
		}

        /// <summary>
        /// Gets the TimeRewardProcessIndexSaveKey and TimeToClaimSaveKey values in save format
        /// </summary>
		public CloudSaveController.TimeRewardSave GetSave()
		{
			var save = new CloudSaveController.TimeRewardSave();
			save.IntVals[TimeRewardProcessIndexSaveKey] = _currTimeRewardProcess.Value;
			// Stored as TimeSpan text, such as "00:05:30".
			save.StringVals[TimeToClaimSaveKey] = _timeToClaimLeft.Value.ToString();
			return save;
		}

        /// <summary>
        /// Init TimeRewardController by passing delegate. Delegate shows current reward.
        /// </summary>
        /// <param name="setNewReward">Setter of claimed reward in reward UI view.</param>
		public void Init(Action<TimeRewardType, uint, TimeSpan> setNewReward)
		{
			// The first delegate is kept and later calls are ignored.
			if(_setNewReward != null)
			{
				return;
			}

			_setNewReward = setNewReward;
		}

        /// <summary>
        /// Claims time reward if any.
        /// !! Expects that TimeRewardController already inited.
        /// </summary>
        /// <returns>True if new reward opened mistery/gold box</returns>
		public bool TryToClaimReward()
		{
			if(!_isInited)
			{
				return false;
			}

			var currReward = GameState.CurrTimeReward;
			var isBoxTypeReward = currReward != null && (currReward.type == TimeRewardType.MisteryBox
				|| currReward.type == TimeRewardType.GoldMysteryBox);

		    // No reward, type None or amount zero all mean there is nothing to claim.
		    if (CheckForEmptyReward(currReward))
		    {
		        return false;
		    }

		    // The countdown has not finished, so the reward cannot be claimed yet.
		    if(currReward.SecondsToElapse > 0)
			{
				return false;
			}

			var amount = (int)currReward.amount;
			CalculateReward(currReward.type, currReward.amount);

			// For example, claiming index 2 from a three-entry table gives 3. There is then no
			// next reward, and the UI gets a 100-day timer with the default type and a zero
			// amount.
			var rewardIndex = _currTimeRewardProcess.Value + 1;
			var nextReward = rewardIndex >= _rewardConfigs.Count ? null : _rewardConfigs[rewardIndex];
			if(nextReward == null)
			{
				_setNewReward(default(TimeRewardType), 0, TimeSpan.FromDays(100));
			}
			else
			{
				_setNewReward(nextReward.type, nextReward.amount, nextReward.timeToClaim);
			}

			// The stats record the index of the reward just claimed, since the index is only
			// advanced afterwards.
			var dict = new Dictionary<string, string>()
			{
				{"LvLPrize", _currTimeRewardProcess.Value.ToString()},
				{"Reward_Name", currReward.type.ToString()},
				{"Reward_Count", amount.ToString()}
			};

			Stats.SendTimeRewardStat("GettingReward", dict);

		    _currTimeRewardProcess.Value = rewardIndex; 
			// Dispatching the save signal also runs the save listener set up by the coroutine,
			// which persists the remaining time.
			SaveSignal.Dispatch();

			RewardClaimed.Dispatch(currReward);

            Stats.OnUserPressedButton("Collect", "RewardTime");

            // True for both the mystery box and the gold mystery box.
            return isBoxTypeReward;
		    
		}

        private IEnumerator ScenarioCoroutine()
		{
			while (InitObjects.Any(o => o == null))
			{
				yield return null;
			}

			if (!_giftHandlersAdded)
			{
				_giftHandlersAdded = true;

				// Gifts from friends and link jumps are paid out the same way as time rewards.
				// Their finish action is passed on to OpenBag.
				FriendGifting.GiftClaimed +=  (source, gift, boxOpenFinishAction) =>
				{
					CalculateReward(gift.type, gift.amount, boxOpenFinishAction);
				};

				EarnCoins.LinkJumped += (source, amount, boxOpenFinishAction) =>
				{
					CalculateReward(TimeRewardType.Coin, amount, boxOpenFinishAction);
				};
			}

			while (!CloudSaveController.Initialized)
			{
				yield return null;
			}

			while(!Config.IsInited)
			{
				yield return null;
			}
			var cfg = Config.GetTable<TimeRewardsConfigTable>();

			// Waits until the config table contains at least one reward.
			while (cfg.Rewards == null || cfg.Rewards.Count == 0)
			{
				yield return null;
			}

			_rewardConfigs = cfg.Rewards;

			while(!GameState.TutorialFinished)
			{
				yield return null;
			}

			_isInited = true;

			var currRewardProgressIndex = _currTimeRewardProcess.Value;
			// A negative stored index is clamped to 0 and written back.
			if (currRewardProgressIndex < 0) { currRewardProgressIndex = _currTimeRewardProcess.Value = 0; }
            // An index past the end of the table means every reward has been claimed, so the
            // scenario stops here without showing anything.
            var nextReward = currRewardProgressIndex >= cfg.Rewards.Count ? null : cfg.Rewards[currRewardProgressIndex];

			if (nextReward == null)
			{
				//either the player has collected all rewards or something went wrong
				yield break;
			}

			var timeToClaimNextReward = nextReward.timeToClaim;

			// The saved remaining time is used only when it is shorter than the configured time.
			// For example, with 10 minutes configured, a saved 4 minutes gives 4 minutes, while a
			// saved 15 minutes gives 10 minutes.
			if (_timeToClaimLeft.HasAnyData)
			{
				var savedTimetoClaim = _timeToClaimLeft.Value;
				if (savedTimetoClaim.TotalSeconds < timeToClaimNextReward.TotalSeconds)
				{
					timeToClaimNextReward = savedTimetoClaim;
				}
			}

			_setNewReward(nextReward.type, nextReward.amount, timeToClaimNextReward);

			// This local flag is shared by the closures below and by the loop. It asks for the
			// popup to be shown.
			var isNeedToShowView = IsNeedToFirstShow;
			
			// Opening TimeRewardView marks the first show as done and clears the flag. Leaving it
			// also clears the flag. Any other change raises the flag if the current reward is
			// ready.
			Action<FocusableUiView> onViewManagerViewChanged = fromView =>
			{
				var toView = FocusableUiView.CurrInteractibleView;
                if(toView && toView is TimeRewardView)
                {
				    isNeedToShowView = IsNeedToFirstShow = false;
				}
                else if (fromView && fromView is TimeRewardView)
	            {
	                isNeedToShowView = false;
	            }
                else if (!CheckForEmptyReward(GameState.CurrTimeReward) && GameState.CurrTimeReward.SecondsToElapse <= 0)
				{
					isNeedToShowView = true;
				}
			};

			// Called once with no previous view so the flag matches the current screen.
			onViewManagerViewChanged(null);

			FocusableUiView.CurrInteractibleViewChanged += onViewManagerViewChanged;

			// An empty reward clears the stored remaining time. Otherwise the seconds still left
			// are stored.
			Action save = () =>
			{
				var reward = GameState.CurrTimeReward;
				if (CheckForEmptyReward(reward)) { _timeToClaimLeft.DeleteData(); }
				else _timeToClaimLeft.Value = TimeSpan.FromSeconds(reward.SecondsToElapse);
			};

			SaveSignal.AddListener(save);

			Action<TimeReward> onTimeRewardElapsed = null;

			// Raises the flag once, then unsubscribes itself from the reward.
			onTimeRewardElapsed = reward =>
			{
				isNeedToShowView = true;

				reward.TimeElapsed -= onTimeRewardElapsed;
			};

			// Moves the elapsed subscription from the previous reward to the new one. A new reward
			// that is already due raises the flag right away.
			Action<IGameState, TimeReward> onRewardChanged = (state, from) =>
			{
				var reward = state.CurrTimeReward;

				// check for null if TimeRewardController has been reloaded after time reward opening
				if (from != null)
				{
					from.TimeElapsed -= onTimeRewardElapsed;
				}
				if (!CheckForEmptyReward(reward))
				{
					if (reward.SecondsToElapse > 0)
					{
						reward.TimeElapsed += onTimeRewardElapsed;
					}
					else
					{
						onTimeRewardElapsed(reward);
					}
				}
			};

			onRewardChanged(GameState, null);
			GameState.TimeRewardChanged += onRewardChanged;


			var waitSeconds = new WaitForSeconds(1);

	        // Checks once per second. While the popup is running it yields every frame but saves
	        // at most once per second of game time, and it saves again on every pass.
	        while (true)
	        {
	            yield return waitSeconds;

				if (isNeedToShowView && IsShowingAcceptable() && !CheckForEmptyReward(GameState.CurrTimeReward))
				{
					// ShowView clears the flag only once the popup has opened.
					var itr = ShowView(() => { isNeedToShowView = false; });
					var timeToSave = 0f;
					while (itr.MoveNext())
					{
						yield return null;
						if(Time.time > timeToSave)
						{
							save();
							timeToSave = Time.time + 1;
						}
					}
				}
				
				save();
			}
		}

		private IEnumerator ShowView(Action onOpen)
		{
			var popup = UIManager.ShowPopup<TimeRewardView>();
			while (popup.CurrState == BaseUIView.State.Closed || popup.CurrState == BaseUIView.State.Opening)
			{
				yield return null;
				// If showing stops being acceptable before the popup opens, the popup is hidden
				// and onOpen is never called. The flag stays set, so the next tick tries again.
				if (!IsShowingAcceptable())
				{
					UIManager.HidePopup<TimeRewardView>();
					yield break;
				}
			}
			onOpen();
			while(popup.CurrState != BaseUIView.State.Closed)
			{
				yield return null;
			}
		}

		private bool IsShowingAcceptable()
		{
			// Requires popups to be enabled and no earn-coins ad to be showing. Then either the
			// main menu must be the interactive view and fully opened, or the time reward view
			// itself must be interactive.
			return _enabled
				&& AdController.GetEarnCoinsAdState() != TAdState.adShowing
				&& (FocusableUiView.CurrInteractibleView is MainMenuView
				&& FocusableUiView.CurrInteractibleView.CurrState == BaseUIView.State.Opened
				|| FocusableUiView.CurrInteractibleView is TimeRewardView);
		}

		private bool CheckForEmptyReward(TimeRewardsConfigTable.Entry reward)
		{
			// A null entry, None type or zero amount all count as no reward.
			return reward == null || reward.type == TimeRewardType.None || reward.amount == 0;
		}

		private void CalculateReward(TimeRewardType type, uint amount, Action boxOpenFinishAction = null)
		{
			// Under the default unchecked context, amounts above int.MaxValue become negative
			// after this cast.
			var valueAmount = (int)amount;

			switch (type)
			{
				case TimeRewardType.Coin:

					Inventory.Coins += valueAmount;
					break;

				case TimeRewardType.HeadStartBall:

					Inventory.Superballs += valueAmount;
					break;


				case TimeRewardType.HeadStartScore:

					Inventory.ScoreBoosts += valueAmount;
					break;

				case TimeRewardType.MisteryBox:

					OpenBag(BagId, amount, boxOpenFinishAction);
					break;


				case TimeRewardType.Shield:

					Inventory.Shields += valueAmount;
					break;

				case TimeRewardType.Whisle:

					Inventory.Whistles += valueAmount;
					break;

				case TimeRewardType.GoldMysteryBox:

					OpenBag(GoldMysteryBoxId, amount, boxOpenFinishAction);
					break;

				// None and any unlisted type throw. TryToClaimReward never gets here with None,
				// because CheckForEmptyReward screens it out first.
				default:
					throw new NotImplementedException("Claiming reward of type " + type + " not implemented");
			}
		}

		private void OpenBag(string bagType, uint currRewardAmount, Action boxOpenFinishAction = null)
		{
			if (boxOpenFinishAction == null)
			{
				// Without a caller-supplied action, finishing the bag opening goes back to, or
				// switches to, the main menu.
				boxOpenFinishAction = () => UIManager.GoBackOrSwitchTo<MainMenuView>();
			}
			// One generated gift is added per unit of amount, so an amount of 3 adds 3 gifts.
			for (var bagier = 0uL; bagier < currRewardAmount; bagier++)
			{
				GameState.AddBagGift(GiftGenerator.NextGift(bagType));
			}

			// If an opening is already in progress, the gifts are only added to the game state and
			// this finish action is not used.
			if (!BagOpeningController.IsOnProcces)
			{
				BagOpeningController.StartOpening(boxOpenFinishAction, false);
			}
		}
	}
}
