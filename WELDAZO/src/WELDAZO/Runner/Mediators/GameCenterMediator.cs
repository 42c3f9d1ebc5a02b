using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
	/// <summary>
	/// Mediator for the character screen. It builds the character and uniform tree for the view,
	/// handles unlock purchases and keeps the inventory selection in sync with the view.
	/// </summary>
	class GameCenterMediator : FocusableUiViewMediator<GameCenterView>
	{
		[Inject]
		public ICharacters Characters { get; set; }

		[Inject]
		public IScooters Scooters { get; set; }

		[Inject]
		public IInventory Inventory { get; set; }

		[Inject]
		public IRootUIViewManager ViewManager { get; set; }

		[Inject("Shop")]
		public IShopController Shop { private get; set; }

		[Inject]
		public CreateCharacterSignal CreateCharacterSignal { get; set; }

		[Inject]
		public CreateScooterSignal CreateScooterSignal { get; set; }

		[Inject]
		public GameCenterGetUniformSignal GetUniformSignal { get; set; }

		[Inject]
		public GameCenterUpdateSignal UpdateSignal { get; set; }

		[Inject]
		public BuyCurrencyCancelSignal BuyCurrencyCancelSignal { private get; set; }

		[Inject]
		public BuyCurrencySignal BuyCurrencySignal { private get; set; }

		[Inject]
		public StatsSender StatsSender { private get; set; }

		[Inject]
		public Model.Collections Collections { private get; set; }

		[Inject]
		public MainMenuUpdateSignal MainMenuUpdateSignal { private get; set; }

		[Inject]
		public ContestController ContestController { private get; set; }

		[Inject]
		public FacebookLoginController LoginController { private get; set; }

		[Inject]
		public StashGameCenterSignal StashGameCenterSignal { private get; set; }

		[Inject]
		public NewCharacterHiddenSignal NewCharacterHiddenSignal { private get; set; }

		[Inject]
		public ShowMainMenuSignal ShowMainMenuSignal { private get; set; }

		[Inject]
		public ProgressRestoredSignal ProgressRestoredSignal { private get; set; }

		public override void OnRegister()
		{
			// Subscribe to signals and events
			UpdateSignal.AddListener(OnGameCenterUpdate);

			View.StartShowing += OnShow;
			View.UIHidden += OnHide;
			View.FbUnlock += OnFbUnlock;
			View.SelectedCharacterChanged += OnSelectedCharacterChanged;
			View.BuyUniformRequested += OnBuyCharacterRequested;
			View.TabMeClicked += OnTabMeClicked;
			View.TabTeamClicked += OnTabTeamClicked;

			// Contest state is pushed to the view here and again in OnEnable, so it is refreshed
			// each time the object is re-enabled.
			SetContestMultiplier();

			base.OnRegister();

			// Initialize view
			InitializeView();

			// Show it
			View.Show();
		}

		public override void OnRemove()
		{
			base.OnRemove();
			
			View.FbUnlock -= OnFbUnlock;
			View.TabMeClicked -= OnTabMeClicked;
			View.TabTeamClicked -= OnTabTeamClicked;
			View.SelectedCharacterChanged -= OnSelectedCharacterChanged;
			View.BuyUniformRequested -= OnBuyCharacterRequested;
			View.StartShowing -= OnShow;
			View.UIHidden -= OnHide;

			UpdateSignal.RemoveListener(OnGameCenterUpdate);
			// OnShow adds this listener, so it is also removed here in case the mediator goes away
			// while the view is still shown.
			ProgressRestoredSignal.RemoveListener(OnProgressRestored);
		}

		protected override void OnViewCanceled()
		{
			MainMenuUpdateSignal.Dispatch();
			ViewManager.ClearHistory();
			ShowMainMenuSignal.Dispatch(false);
		}

		private void InitializeView()
		{
			// We store characters and uniforms in a tree structure in order to save memory.
			// Each unique character can have one or more unique uniforms.			
			
			// Restrict characters that are not active in the shop and not unlocked in the inventory
			var isCharAvailable = new System.Predicate<Character>(c =>
			{
				// Characters that are not deprecated are always listed. Deprecated ones stay only
				// if the player has already unlocked them.
				if (!c.IsDeprecated)
					return true;

				return Inventory.IsCharacterUnlocked(c.Name);
			});

			var chars = Characters.AvailableCharacters.Where(c => isCharAvailable(c));

			var characters = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, GameObject>>();
			foreach (var character in chars)
			{
				var uniforms = new System.Collections.Generic.Dictionary<string, GameObject>();
				foreach (StringID uniformName in character.Uniforms)
				{
					// A character must have at least 1 uniform
					if (string.IsNullOrEmpty(uniformName))
						continue;

					GameObject tmp = Characters.GetCharacter(character.Name, uniformName);
					// Dictionary.Add throws if the same uniform name appears twice for one
					// character.
					uniforms.Add((string)uniformName, tmp);
				}

				// Dictionary.Add throws if two available characters share a name.
				characters.Add((string)character.Name, uniforms);
			}

			ShopLot fbLot = Shop.GetLotByName("FacebookLogin");

			// The Facebook login pack must hold a character lot. If it does not, Find returns null
			// and reading ObjId throws.
			string fbUniform = Shop.GetPackLots(fbLot.ObjId).ToList().Find(lot => lot.Type == LotType.Character).ObjId;
			// The Facebook character is found by its first uniform only. A character with no
			// uniforms would throw on Uniforms[0].
			var fbCharacterName = Characters.AvailableCharacters.Find(c => c.Uniforms[0] == fbUniform).Name;

			View.Init(characters, Characters, Inventory, Collections, new Tuple<string, string>((string)fbCharacterName, fbUniform));
		}

		private void OnFbUnlock()
		{
			// The current view is kept in history so navigation can come back here after the login
			// flow.
			ViewManager.AddCurrentViewToHistory();
			
			// This handler removes itself on the first result, so each unlock tap gets exactly one
			// callback.
			LoginController.LoginFinished += FacebookLoginFinished;
			LoginController.TryToLoginFacebook("unlock_" + View.DisplayedCharacter);
		}

		private void FacebookLoginFinished(bool b)
		{
			LoginController.LoginFinished-= FacebookLoginFinished;

			// Only a failed login opens the poster screen. A success needs no further action here.
			if (!b)
				ViewManager.SwitchTo<FacebookPosterView>().From = FacebookPosterView.FromScreen.GameCenter;
		}

		private void OnSelectedCharacterChanged(string character, string uniform)
		{
			// Select
			Inventory.SelectedCharacter = character;
			Inventory.SelectedUniform = uniform;

			// Let view know that we have changed selected character
			View.UpdateSelectedCharacter(character, uniform);

			// Dispatch signals for other views
			CreateCharacterSignal.Dispatch();
		}

		private void OnGameCenterUpdate()
		{	
			// The stored selection is re-applied, which also redraws the view and re-dispatches
			// CreateCharacterSignal.
			OnSelectedCharacterChanged(Inventory.SelectedCharacter, Inventory.SelectedUniform);
		}

		private void OnBuyCharacterRequested(Character character, Uniform uniform)
		{					
			StatsSender.PurchaseStartedFrom = PurchaseScreen.CharacterScreen;

			switch (uniform.UnlockCondition)
			{
				case UnlockCondition.Coins:
				{
					// If player has not enough coins let him buy more
					if (Inventory.Coins < uniform.UnlockCount)
					{	
						var needMore = uniform.UnlockCount - Inventory.Coins;

						var goldLots = Shop.GetLots(LotType.Currency,Currency.Gold.ToString());
						// Max throws if there are no lots for this currency.
						var maxAvailableLot = goldLots.Max(x => x.Amount);

						// If some lot covers the shortfall, the first one that does is taken.
						// Otherwise the largest lot is taken. Example: 700 short with lots 500,
						// 1000 and 2500 picks 1000. With lots 100 and 500 it picks 500.
						var suitableLot = maxAvailableLot >= needMore
							? goldLots.Find(x => x.Amount >= needMore)
							: goldLots.Find(x => x.Amount == maxAvailableLot);
					
						BuyCurrency(suitableLot, needMore);
					}	
					else
					{
						// Everything is ok. We need to show new character in game center and main scene. But inventory 
						// should not change until user click "Play" button. Using GameCenterGetUniformSignal(Character character, Uniform uniform) signal
						// we will be able to handle ?select? uniform request that will be processed after user click play button.
						GetUniformSignal.Dispatch(character, uniform);
					}
					break;
				}
				
				case UnlockCondition.Whistles:
				{
					// If player has not enough whistles let him buy more
					if (Inventory.Whistles < uniform.UnlockCount)
					{	
						var needMore = uniform.UnlockCount - Inventory.Whistles;
						var whistleLots = Shop.GetLots(LotType.Currency,Currency.Toot.ToString());
						var maxAvailableLot = whistleLots.Max(x => x.Amount);

						var suitableLot = maxAvailableLot >= needMore
							? whistleLots.Find(x => x.Amount >= needMore)
							: whistleLots.Find(x => x.Amount == maxAvailableLot);

						BuyCurrency(suitableLot, needMore);
					}	
					else
					{
						// Everything is ok. We need to show new character in game center and main scene. But inventory 
						// should not change until user click "Play" button. Using GameCenterGetUniformSignal(Character character, Uniform uniform) signal
						// we will be able to handle ?select? uniform request that will be processed after user click play button.
						GetUniformSignal.Dispatch(character, uniform);
					}
					break;
				}
			}
		}

		// If player misses gold or toot we should let him buy one more time con concrete bank lot
		private void BuyCurrency(ShopLot bankLot, int needMore)
		{
			// Only a lot whose ObjId is "Toot" opens toot offers. Any other lot opens gold offers.
			var bankType = (bankLot.ObjId == "Toot"? SpecialOfferType.Whistles: SpecialOfferType.Coins);

			var offersPopup = ViewManager.ShowPopup<SpecialOffersView>();
			offersPopup.SetData(bankType, Shop.GetSpecialOffers(bankType), needMore);
			
			// These listeners are added on every call. The cancel handler never removes them, so
			// they are removed only after a purchase.
			BuyCurrencyCancelSignal.AddListener(OnBuyCurrencyCancelled);
			BuyCurrencySignal.AddListener(OnCurrencyBought);
		}

		private void OnBuyCurrencyCancelled()
		{
			// Purchase events are ignored while this screen is inactive.
			if (!gameObject.activeInHierarchy)
				return;
		}

		private void OnCurrencyBought()
		{
			if (!gameObject.activeInHierarchy)
				return;

			// Both listeners are removed together, so a single purchase ends this purchase flow.
			BuyCurrencyCancelSignal.RemoveListener(OnBuyCurrencyCancelled);
			BuyCurrencySignal.RemoveListener(OnCurrencyBought);
		}

		private void OnTabMeClicked()
		{
			StatsSender.OnUserPressedButton("Character", "Me");
		}

		private void OnTabTeamClicked()
		{
			StatsSender.OnUserPressedButton("Me", "Team");
		}

		private void OnEnable()
		{
			SetContestMultiplier();
		}

		private void SetContestMultiplier()
		{
			// This can run from OnEnable, which Unity may call before injection has happened, so
			// the controller can still be null.
			if (ContestController != null)
			{
				View.SetContestEnabled(ContestController.IsContestEnabled);
				View.SetContestMultiplier(ContestController.ContestStartMultiplier);
			}
		}

		private void OnShow(BaseUIView view)
		{
			// Each listener is removed before it is added, so repeated show events never register
			// it twice.
			StashGameCenterSignal.RemoveListener(OnStashGameCenter);
			StashGameCenterSignal.AddListener(OnStashGameCenter);

			ProgressRestoredSignal.RemoveListener(OnProgressRestored);
			ProgressRestoredSignal.AddListener(OnProgressRestored);
		}

		private void OnHide(BaseUIView view)
		{
			StashGameCenterSignal.RemoveListener(OnStashGameCenter);

			ProgressRestoredSignal.RemoveListener(OnProgressRestored);
		}

		private void OnStashGameCenter(bool hide)
		{
			// Stashing hides the view and disables its buttons together, and un-stashing restores
			// both.
			View.gameObject.SetActive(!hide);
			View.EnableButtons(!hide);
		}

		private void OnProgressRestored()
		{
			OnGameCenterUpdate();
		}
	}
}
