/*
 * Runs the buy-currency dialog. Submitting disables the buttons and asks the IAP controller to buy
 * the view's selected lot. Cancelling hides the loading modal, removes special-offer popups and
 * dispatches the cancel signal. A cancelled or failed purchase re-enables the buttons. A
 * successful one waits briefly, then clears special-offer popups and dispatches the buy signal,
 * which listeners such as the bag-opening screen act on.
 */
using System.Collections;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    class BuyCurrencyMediator : FocusableUiViewMediator<BuyCurrencyView>
    {
        [Inject] public BuyCurrencySignal BuySignal { private get; set; }
        [Inject] public BuyCurrencyCancelSignal CancelSignal { private get; set; }
        [Inject] public ShopLotPurchased ShopLotPurchased{ private get; set; }
        [Inject] public ShopLotPurchaseCancelled ShopLotPurchaseCancelled { private get; set; }
        [Inject] public ShopLotPurchaseFailed ShopLotPurchaseFailed { private get; set; }
        [Inject] public IRootUIViewManager ViewManager { private get; set; }
		[Inject] public IAPController IapController { private get; set; }

        public override void OnRegister()
        {
            ShopLotPurchased.AddListener(OnPurchaseSucceeded);
            ShopLotPurchaseCancelled.AddListener(OnPurchaseCancelled);
            // Failure shares the cancel handler, so both simply re-enable the buttons for another
            // attempt.
            ShopLotPurchaseFailed.AddListener(OnPurchaseCancelled);
            base.OnRegister();
            View.Show();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            ShopLotPurchased.RemoveListener(OnPurchaseSucceeded);
            ShopLotPurchaseCancelled.RemoveListener(OnPurchaseCancelled);
            ShopLotPurchaseFailed.RemoveListener(OnPurchaseCancelled);
        }

        protected override void OnViewCanceled()
        {
            // Buttons are disabled before the popups are torn down, so no further click reaches
            // the view.
            View.IsButtonsEnabled = false;
            ViewManager.HideModal<LoadingPopupView>();
            ViewManager.KillPopupsOf<SpecialOffersView>();
            CancelSignal.Dispatch();
        }

        protected override void OnViewSubmited()
        {
            View.IsButtonsEnabled = false;
            // Buttons stay disabled until one of the three purchase signals arrives.
            IapController.TryBuyLot(View.LotToBuy,"ByuCurrency");
        }

        private void OnPurchaseCancelled(ShopLot lot)
        {
            View.IsButtonsEnabled = true;
        }

        private void OnPurchaseSucceeded(ShopLot lot)
        {
            // WaitForSeconds uses scaled time, so multiplying by timeScale keeps the real wait
            // near half a second: at timeScale 2 the delay is 1.0 scaled seconds, which is 0.5
            // real seconds.
            StartCoroutine(LazyBuyCurrencySignal(0.5f*Time.timeScale));
        }

        private IEnumerator LazyBuyCurrencySignal(float delay)
        {
            yield return new WaitForSeconds(delay);
            ViewManager.KillPopupsOf<SpecialOffersView>();
            BuySignal.Dispatch();
        }
    }
}
