/*
 * Drives the special-offers popup: it wires the view's buy, close and Facebook buttons, and
 * decides whether the Facebook login gift appears and with what gold and toot amounts. A purchase
 * disables the buttons and listens for one purchase result. A Facebook link ending in a linked
 * account takes the same success path as a purchase. On success the popup is killed, and during a
 * run the code waits until new-character and restore popups are gone. It then spends a retry and
 * shows the save-me popup, two seconds later if a contest run is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using static RalneVan.SdkMain;
using strange.extensions.signal.api;
using UnityEngine.UI;
using System.Collections;

namespace WELDAZO.Runner.Mediators
{
	internal class SpecialOffersMediator : FocusableUiViewMediator<SpecialOffersView>
	{
		#region Signal injects

		[Inject] public IAPController IapController { private get; set; }
		[Inject] public IRootUIViewManager ViewManager { private get; set; }
		[Inject] public StatsSender StatsSender { private get; set; }
		[Inject] public GameOverSignal GameOverSignal { private get; set; }
		[Inject] public ShopLotPurchased ShopLotPurchased { private get; set; }
		[Inject] public ShopLotPurchaseCancelled ShopLotPurchaseCancelled { private get; set; }
		[Inject] public ShopLotPurchaseFailed ShopLotPurchaseFailed { private get; set; }
		[Inject] public BuyCurrencyCancelSignal CancelSignal { private get; set; }
		[Inject] public IGameState GameState { private get; set; }
		[Inject("Shop")] public IShopController Shop { private get; set; }
		[Inject] public IInventory Inventory { private get; set; }
		[Inject] public Collections Collections { private get; set; }
		[Inject] public ICharacters Characters { private get; set; }
		[Inject] public BratetorAccountController AccountController { private get; set; }
		[Inject] public FacebookLoginController LoginController { private get; set; }
		[Inject] public FacebookLinkedToBratetorSignal FacebookLinkedToBratetorSignal { private get; set; }
		[Inject] public SpecialOfferFacebookRequested SpecialOfferFacebookRequested { private get; set; }
		[Inject] public NewCharacterHiddenSignal NewCharacterHiddenSignal { private get; set; }
		[Inject] public ShowNewCharacterSignal ShowNewCharacterSignal { private get; set; }
		[Inject] public ClearNewCharactersQueue ClearNewCharactersQueue { private get; set; }
		[Inject] public ContestController ContestController { private get; set; }

		#endregion

		public override void OnRegister()
		{
			base.OnRegister();
			FacebookLinkedToBratetorSignal.AddListener(OnFacebookToBratetorLinked);
			View.BuyButtonPressed += OnBuyLot;
			View.CloseButtonPressed += OnClose;
			View.FacebookButtonPressed += OnFacebookButtonPressed;
			// Cleared so that a user id kept from an earlier registration cannot make the success
			// path close the contest session.
			_lastUserId = null;

			var facebookLot = Shop.GetLotByName("FacebookLogin");
			var specialOfferLots = Shop.GetPackLots(facebookLot.ObjId).ToList();

			// Owning the Facebook lot's bundle means its reward was already granted, which hides
			// the login offer below.
			bool unlockShown = Inventory.BundlesOwned.Contains(facebookLot.BundleId); // showed earlier complete thing.
			// The gift amounts come from the currency lots in the Facebook lot's pack, matched by
			// the currency enum name as ObjId.
			var tootGift = specialOfferLots.Find(lot => lot.Type == LotType.Currency && lot.ObjId == Currency.Toot.ToString()).Amount;
			var goldGift = specialOfferLots.Find(lot => lot.Type == LotType.Currency && lot.ObjId == Currency.Gold.ToString()).Amount;
			// The login offer shows only while the account is unlinked and the bundle is unowned;
			// a linked account with an unowned bundle still hides it.
			bool loginShown = !AccountController.FacebookLinked && !unlockShown;
			View.SetFacebookGifts(loginShown, goldGift, tootGift);
		}

		public override void OnRemove()
		{
			base.OnRemove();
			FacebookLinkedToBratetorSignal.RemoveListener(OnFacebookToBratetorLinked);
			View.BuyButtonPressed -= OnBuyLot;
			View.CloseButtonPressed -= OnClose;
			View.FacebookButtonPressed -= OnFacebookButtonPressed;
		}

		public void OnClose()
		{
			StatsSender.OnUserPressedButton("Close", "SpecialOffers");
			// Closing while the HUD is the current view ends the run: it is recorded as a Death
			// finish and game over is dispatched before the popup is killed.
			if (ViewManager.CurrentView is HudView)
			{
				StatsSender.OnRunFinished(FinishRunReason.Death);
				GameOverSignal.Dispatch();
			}
			ViewManager.KillPopupsOf<SpecialOffersView>();
			CancelSignal.Dispatch();
		}

		public void OnBuyLot(int buttonNum, ShopLot lot)
		{
			// Buttons stay disabled until a purchase result arrives, and both result handlers
			// re-enable them, so a second tap cannot start a parallel purchase.
			View.ButtonsEnable(false);
			AddPurchaseListener();
			// The label embeds the button number, so button 2 reports "Buy02".
			StatsSender.OnUserPressedButton("Buy0" + buttonNum, "SpecialOffers");
			IapController.TryBuyLot(lot, "BuyCurrency");
		}

		private void OnFacebookButtonPressed(SpecialOfferType offerType)
		{
			StatsSender.OnUserPressedButton("FacebookLogin", "SpecialOffers");
			// Saved before logging in so that OnPurchaseSucceeded can tell whether the login
			// switched to a different user.
			_lastUserId = Accounts.MainAccount.User.Id;
			ClearNewCharactersQueue.Dispatch();
			SpecialOfferFacebookRequested.Dispatch(true);
			ViewManager.ShowModal<LoadingPopupView>();
			// One-shot subscription, since OnLoginFinished unsubscribes itself on its first call.
			LoginController.LoginFinished += OnLoginFinished;
			LoginController.TryToLoginFacebook("special_"+ offerType.ToString().ToLower());
		}

		private void OnLoginFinished(bool b)
		{
			LoginController.LoginFinished -= OnLoginFinished;
			// On failure the request flag is cleared and the loading modal hidden; on success
			// nothing happens here, and the flow continues when the account-link signal arrives.
			if (!b)
			{
				SpecialOfferFacebookRequested.Dispatch(false);
				ViewManager.HideModal<LoadingPopupView>();
			}
		}

		private void OnFacebookToBratetorLinked(IBaseSignal baseSignal, object[] objects)
		{
			// The link is handled as a successful purchase with no lot; OnPurchaseSucceeded does
			// not read the lot.
			OnPurchaseSucceeded(null);
		}

		private void AddPurchaseListener()
		{
			ShopLotPurchased.AddListener(OnPurchaseSucceeded);
			ShopLotPurchaseCancelled.AddListener(OnPurchaseCancelled);
			// A failed purchase is handled exactly like a cancelled one: listeners removed and
			// buttons re-enabled.
			ShopLotPurchaseFailed.AddListener(OnPurchaseCancelled);
		}

		private void RemovePurchaseListener()
		{
			ShopLotPurchased.RemoveListener(OnPurchaseSucceeded);
			ShopLotPurchaseCancelled.RemoveListener(OnPurchaseCancelled);
			ShopLotPurchaseFailed.RemoveListener(OnPurchaseCancelled);
		}

		private void OnPurchaseCancelled(ShopLot lot)
		{
			RemovePurchaseListener();
			View.ButtonsEnable(true);
		}

		private void OnPurchaseSucceeded(ShopLot lot)
		{
			RemovePurchaseListener();
			View.ButtonsEnable(true);
			ViewManager.KillPopupsOf<SpecialOffersView>();
			// Outside the HUD the popup is only closed; the retry and save-me flow applies only
			// during a run.
			if (!(ViewManager.CurrentView is HudView))
			{
				return;
			}
			// If the user id differs from the one stored before a Facebook login started here, a
			// different account is now active, and the contest session is closed.
			if (_lastUserId != null && Accounts.MainAccount.User.Id != _lastUserId)
			{
				ContestController.CloseSession();
			}
			// The wait runs on the shared runner MonoBehaviour rather than on this mediator, whose
			// popup was just killed.
			RunnerContext.MonoInstance.StartCoroutine(WaitForPopupsClosed());
		}

		private IEnumerator WaitForPopupsClosed()
		{
			do
			{
				// The inner loop waits frame by frame while either popup shows. The two extra
				// frames let a queued popup appear, and the outer condition repeats the wait if
				// one did.
				while (ViewManager.IsShowing<NewCharacterView>() || ViewManager.IsShowing<RestoreView>())
				{
					yield return null;
				}
				yield return null; //wait one more frame
				yield return null; //wait until popups gets new task
			} while (ViewManager.IsShowing<NewCharacterView>() || ViewManager.IsShowing<RestoreView>());

			FinishAndRetry();
		}

		private void FinishAndRetry()
		{
			// Clears the requested flag that the Facebook button set to true.
			SpecialOfferFacebookRequested.Dispatch(false);

			// Retries are spent but never go below zero.
			if (GameState.Retries > 0)
			{
				GameState.Retries--;
			}
			// In a contest run a loading modal covers the screen for two seconds before save-me
			// appears.
			if (GameState.IsRunContestActive)
			{
				// hide popup on race
				ViewManager.ShowModal<LoadingPopupView>();
				// wait while close new unlock character if has, while next on race
				RunnerContext.MonoInstance.StartCoroutine(DelayedFinish(() =>
				{
					// than hide popup and watch token
					ViewManager.HideModal<LoadingPopupView>();
					ViewManager.ShowPopup<SaveMePopupView>();
				}));
				
			}
			else
			{
				ViewManager.ShowPopup<SaveMePopupView>();
			}
		}

		private IEnumerator DelayedFinish(System.Action action)
		{
			// on this time should auto open time or new character from race.
			yield return new WaitForSeconds(2f);
			action();
		}

		/// <summary>
		/// Null unless a Facebook login was started from this popup since OnRegister.
		/// </summary>
		private string _lastUserId;
	}
}
