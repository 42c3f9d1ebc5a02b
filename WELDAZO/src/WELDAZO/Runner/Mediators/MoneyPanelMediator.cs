/*
 * Keeps a MoneyPanelView showing the inventory's whistles and coins and routes its plus button to
 * the shop. Values are set on register and on re-enable, and refreshed on every Inventory.Changed
 * event.
 */
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;

using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    /// <summary>
    /// Mediator for money panel element
    /// </summary>
    public class MoneyPanelMediator : Mediator
    {
        #region Injections

        [Inject]
        public IInventory Inventory
        {
            private get;
            set;
        }

        [Inject]
        public IRootUIViewManager ViewManager
        {
            private get;
            set;
        }

        [Inject]
        public MoneyPanelView View
        {
            private get;
            set;
        }

        [Inject]
        public ShowShopInBankModeSignal ShowShopInBankModeSignal
        {
            private get;
            set;
        }
        #endregion

        #region Override

        public override void OnRegister()
        {
            View.PlusButtonClick += OnPlusButtonClick;
            Inventory.Changed += OnChangeShop;
            View.Init(Inventory.Whistles, Inventory.Coins);
        }

        void OnEnable()
        {
            // View is null until injection, so an enable before then is skipped and OnRegister
            // does the initial fill.
            if (View != null)
                View.Init(Inventory.Whistles, Inventory.Coins);
        }

        public override void OnRemove()
        {
            View.PlusButtonClick -= OnPlusButtonClick;
            Inventory.Changed -= OnChangeShop;
        }
        #endregion

        #region Event handlers

        private void OnChangeShop()
        {
            View.UpdateMoneyPanel(Inventory.Whistles, Inventory.Coins);

        }

        private void OnPlusButtonClick()
        {
            // This is an exact type match, so an owner that is a subclass of ShopView takes the
            // else branch.
            if (View.Owner.GetType() == typeof(ShopView))
            {
                var shop = View.Owner as ShopView;
                // Already inside the shop: it leaves bank-only mode and moves to the inventory
                // tab, passing the tab's integer index to both SwitchToTab and OnTabChanged.
                shop.BankOnlyMode = false;
                shop.SwitchToTab((int)ShopView.DisplayingTabs.Inventory);
                shop.OnTabChanged((int)ShopView.DisplayingTabs.Inventory);
            }
            else
            {
                // Otherwise the current view is pushed to history before the bank-mode shop opens.
                ViewManager.AddCurrentViewToHistory();
                ShowShopInBankModeSignal.Dispatch();
            }
        }
        #endregion
    }
}
