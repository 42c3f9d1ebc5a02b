/*
 * Drives the post-run screen. On registration and on every show, it clamps the run's coins to the
 * coins actually held, offers as many bags as those coins can pay for, and refreshes the money
 * panel, earn-coins mark, ad-driven button state and contest button. Button clicks go to play,
 * menu, shop, contest rating, the double-coins banner, a rewarded video or buying bags. Returning
 * from the shop or the rating view reactivates this view. Ad state arrives through controller
 * events, is cached in _adState, and is polled by a short wait coroutine.
 */
using System.Collections;
using static RalneVan.SdkMain;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Enums;
using UnityEngine;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model.Contests;

namespace WELDAZO.Runner.Mediators
{
	class GameOverMediator : FocusableUiViewMediator<GameOverView>
	{
		[Inject]
		public IGiftGenerator GiftGenerator { private get; set; }
		
		[Inject]
		public IBagGiftOpeningController BagGiftOpeningController { private get; set; }

		[Inject]
		public IRootUIViewManager ViewManager { private get; set; }		
		
		[Inject]
		public IRunnerSounds RunnerSounds { private get; set; }

		[Inject]
		public IGameState GameState { private get; set; }

		[Inject]
		public IInventory Inventory { private get; set; }

		[Inject("Shop")]
		public IShopController ShopController { private get; set; }
		
		[Inject]
		public IAdController AdController { private get; set; }

		[Inject]
		public TapToRunSignal TapToRunSignal { private get; set; }

		[Inject]
		public StatsSender StatsSender { private get; set; }
		
		[Inject]
		public ShowShopSignal ShowShopSignal { private get; set; }

		[Inject]
		public EarnCoinsController EarnCoins { private get; set; }
		
		[Inject]
		public AwardDoubleCoinsSignal AwardDoubleCoinsSignal { private get; set; }

		[Inject]
		public IRootUIViewManager UIManager { private get; set; }

		[Inject]
		public ContestController ContestController { private get; set; }

		[Inject]
		public ILeaderboardController LeaderboardController { private get; set; }

		[Inject]
		public ShowMainMenuSignal ShowMainMenuSignal { private get; set; }

		/// <summary>
		/// Latest earn-coins ad state, kept even while the view is inactive so the video button and
		/// the wait loop can read it.
		/// </summary>
		TAdState _adState;
		bool _contestCheckSignalDispatched;
		/// <summary>
		/// Handle to the running ad wait, kept so that starting a new wait can stop the old one.
		/// </summary>
		Coroutine _waitForAddCoroutine;

		public override void OnRegister()
		{
			AwardDoubleCoinsSignal.AddListener(OnAwardDoubleCoins);
			View.UIShown += OnViewShown;			
			View.GameOverButtonClicked += OnGameOverButtonClicked;			

			// Time.time in WaitForAdCoroutine depends on the time scale, so resetting it here lets
			// the 3-second deadline pass in normal time.
			Time.timeScale = 1.0f;

			// Both handlers are run once with the current values, so the view is correct before
			// any change event fires.
			OnEarnCoinsUserNotifiedChanged(EarnCoins);

			EarnCoins.IsUserNotifiedChanged += OnEarnCoinsUserNotifiedChanged;
			OnAdControllerEarnCoisStateChanged(AdController.GetEarnCoinsAdState());
			AdController.EarnCoinsStateChanged += OnAdControllerEarnCoisStateChanged;

			LeaderboardController.PlayerContestRatesReceived += OnPlayerContestRatesReceived;
			View.ShowContestButton(ContestController.IsContestEnabled);

			// Called directly as well as through UIShown, so the first display is initialised even
			// if UIShown does not fire.
			OnViewShown(View);

			base.OnRegister();
		}

		void OnAwardDoubleCoins()
		{
			View.VideoBannerAvailable = false;
			View.StartDoubleCoinsEncount();
			CheckBuyBoxes();
		}

		void OnReceiveContestReward(ContestCloverRewardInfo info)
		{
			
			View.UpdateMoneyPanel(Inventory.Whistles, Inventory.Coins);
		}

		public override void OnRemove()
		{
			base.OnRemove();
			
			EarnCoins.IsUserNotifiedChanged -= OnEarnCoinsUserNotifiedChanged;
			AdController.EarnCoinsStateChanged -= OnAdControllerEarnCoisStateChanged;
			AwardDoubleCoinsSignal.RemoveListener(OnAwardDoubleCoins);
			View.UIShown -= OnViewShown;			
			View.GameOverButtonClicked -= OnGameOverButtonClicked;

			LeaderboardController.PlayerContestRatesReceived -= OnPlayerContestRatesReceived;
		}
		
		private void OnViewShown(BaseUIView view)
		{
			// Clamp example: RunCoins 500 with 300 coins held gives 300; a negative value gives 0.
			GameState.RunCoins = (int)Mathf.Clamp(GameState.RunCoins, 0, Inventory.Coins);
			View.UpdateRunCoins(GameState.RunCoins);
			CheckBuyBoxes();
			View.UpdateMoneyPanel(Inventory.Whistles, Inventory.Coins);

			// While the view is buying bags, the ad, contest and score-count refresh is skipped.
			if (View.BuyingBoxes)
				return;

			OnEarnCoinsUserNotifiedChanged(EarnCoins);
			OnAdControllerEarnCoisStateChanged(AdController.GetEarnCoinsAdState());

			View.ShowContestButton(ContestController.IsContestEnabled);
			// The button stays disabled until rates exist; OnPlayerContestRatesReceived enables it
			// later.
			View.ContestButtonEnable(ContestController.ContestReady && LeaderboardController.PlayerContestRates != null);
			_contestCheckSignalDispatched = false;

			StartCoroutine(CountScore());
		}

		private void CheckBuyBoxes()
		{
			ShopLot buyBoxLot = ShopController.GetLotByName("B_Bag");
			if (GameState.RunCoins >= buyBoxLot.Price)
			{
				// Integer division: 250 run coins at a price of 100 offers 2 bags, and the
				// remaining 50 coins are ignored.
				View.ShowBuyBoxes(GameState.RunCoins / (int) buyBoxLot.Price);
			}
			else
			{
				View.ShowBuyBoxes(0);
			}
		}

		private IEnumerator CountScore()
		{
			float start = Time.realtimeSinceStartup;
			// Waits on real time, which the time scale does not affect, and the wait is doubled
			// when coins were earned. For example, EncountTime 1.5 gives 3 seconds.
			float encountTime = View.EncountTime * (GameState.RunCoins > 0 ? 2 : 1);
			while (Time.realtimeSinceStartup - start < encountTime)
			{
				yield return null;
			}
		}

		private void OnGameOverButtonClicked(GameOverEventType btn)
		{			
			// Ends the score-count wait and any ad wait before acting on the click.
			StopAllCoroutines();
			RunnerSounds.StopCoinsCounter();

			switch (btn)
			{
				case GameOverEventType.Play:
					TapToRunSignal.Dispatch(true);
					break;
				case GameOverEventType.ToMenu:
					ShowMainMenuSignal.Dispatch(false);
					break;
				case GameOverEventType.Shop:
					View.IsButtonsEnabled = false;
					ViewManager.AddCurrentViewToHistory();
					var shopView = ViewManager.GetView<ShopView>();
					shopView.UIHidden += OnShopHidden;
					ShowShopSignal.Dispatch();
					break;
				case GameOverEventType.Contest:
					View.IsButtonsEnabled = false;
					ViewManager.AddCurrentViewToHistory();
					var ratingView = ViewManager.SwitchTo<RatingView>(true);
					ratingView.ToContest();
					ratingView.UIHidden += OnRatingHidden;
					break;
				case GameOverEventType.DoubleCoins:
					StatsSender.PurchaseStartedFrom = PurchaseScreen.GameOverScreen;
					
					var doubleCoinsView = ViewManager.ShowModal<DoubleCoinBannerView>();
					// The banner's Closed event reuses OnShopHidden, which refreshes ownership of
					// the double-coins bundle and the money panel.
					doubleCoinsView.Closed += OnShopHidden;
					break;

				case GameOverEventType.VideoBanner:
					// If the ad is not ready yet, the popup waits up to 3 seconds for it instead
					// of showing the ad.
					if (_adState != TAdState.adReadyToShow)
					{
						WaitForAd();
					}
					else
					{
						View.IsButtonsEnabled = false;
						UIManager.ShowModal<LoadingPopupView>();
						StatsSender.OnUserPressedButton("DoubleCoinsVideoAd", "GameOver");
						AdController.StartShowingEarnCoinsAd();
					}
					break;
				case GameOverEventType.BuyBoxes:
				{
					View.NeedToEncountResults = false;
					ShopLot buyBoxLot = ShopController.GetLotByName("B_Bag");
					
					// Example: 250 run coins at a price of 100 buy 2 bags, spending 200, which
					// leaves 50 run coins and takes 200 from the inventory.
					int generateAmount = GameState.RunCoins / (int) buyBoxLot.Price;

					for (int i =0 ; i < generateAmount; i ++)
					{
						GameState.AddBagGift(GiftGenerator.NextGift("B_Bag"));
					}
					int spent = generateAmount * (int) buyBoxLot.Price;
					GameState.RunCoins -= spent;
					Inventory.Coins -= spent;

					// The shared lot's Amount is set to the bag count only for the stats report
					// and is restored afterwards.
					int tempAmount = buyBoxLot.Amount;
					buyBoxLot.Amount = generateAmount;

					StatsSender.OnShopLotPurchased(buyBoxLot);

					buyBoxLot.Amount = tempAmount;
					
					// After the bags are opened, the game-over view is switched back in.
					BagGiftOpeningController.StartOpening(() =>
					{
						ViewManager.SwitchTo<GameOverView>(true);
					});
				}					
					break;
			}
		}

		private void OnShopHidden(BaseUIView source)
		{
			source.UIHidden -= OnShopHidden;

			// Recomputed here because the bundle may have been bought in the shop or the banner.
			View.DoubleCoinsBought = Inventory.BundlesOwned.Contains(ShopController.GetLotByName("DoubleCoins").BundleId);

			View.Activate();
			View.UpdateMoneyPanel(Inventory.Whistles, Inventory.Coins);
		}

		private void OnRatingHidden(BaseUIView source)
		{
			source.UIHidden -= OnRatingHidden;

			View.Activate();
		}

		private void OnEarnCoinsUserNotifiedChanged(EarnCoinsController source)
		{
			View.IsEarnCoinsMarkShowing = !source.IsUserNotified;
		}
		
		private void OnAdControllerEarnCoisStateChanged(TAdState state)
		{
			_adState = state;
			// The state is still cached when the view is inactive; only the view updates are
			// skipped.
			if (!View.isActiveAndEnabled)
				return;
			
			// Buttons are disabled while an ad is on screen.
			View.IsButtonsEnabled = state != TAdState.adShowing;

			// When the ad is enabled but not loaded and the network is up, the loading wait starts
			// automatically.
			if (AdController.EarnCoinsAdEnabled && _adState == TAdState.adNoReady && Reachability.IsNetworkAvailable())
			{
				WaitForAd();
			}
		}

		private void WaitForAd()
		{
			if (_waitForAddCoroutine!= null)
				StopCoroutine(_waitForAddCoroutine);

			_waitForAddCoroutine = StartCoroutine(WaitForAdCoroutine());
		}

		private IEnumerator WaitForAdCoroutine()
		{
			ViewManager.ShowModal<LoadingPopupView>();
			const float waitTime = 3.0f;
			// The loop ends when the ad becomes ready or the deadline passes; either way the popup
			// is hidden and the buttons are re-enabled.
			float waitingTime = Time.time + waitTime;
			while (_adState != TAdState.adReadyToShow && Time.time < waitingTime)
				yield return null;
			ViewManager.HideModal<LoadingPopupView>();
			View.IsButtonsEnabled = true;
			_waitForAddCoroutine = null;
		}

		private void OnPlayerContestRatesReceived(bool stageChanged)
		{
			// Rates that arrive while another view is current are ignored here; OnViewShown
			// rechecks them on the next show.
			if (ViewManager.CurrentView != View)
				return;

			if (ContestController.ContestReady && LeaderboardController.PlayerContestRates != null)
			{
				View.ContestButtonEnable(true);
			}
		}
	}
}
