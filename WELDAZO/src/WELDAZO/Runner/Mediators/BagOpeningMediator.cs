/*
 * Runs the bag-opening screen. On registration it connects the view's gift, counting and
 * prize-banner events to sounds, stats and banner modals, and gives the view the inventory,
 * collections and characters models. It also caches the shop's bag pack sizes. Each time the view
 * is shown, any running coroutine is stopped and the view replays the stored bag gifts. Buying
 * more bags either spends coins and queues one generated gift per bag, or, when coins fall short,
 * opens the coin special-offer popup and listens to the currency signals until a purchase arrives.
 * The money panel is refreshed after purchases, after the new-character view hides, and on enable.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using UnityEngine;
using ICharacters = WELDAZO.Runner.Model.ICharacters;


namespace WELDAZO.Runner.Mediators
{
    public class BagOpeningMediator : FocusableUiViewMediator<BagOpeningView>
    {
        [Inject] public IGameState GameState { private get; set; }
        [Inject] public IInventory Inventory { private get; set; }
        [Inject] public ICharacters Characters { private get; set; }

        [Inject] public IGiftGenerator GiftGenerator { private get; set; }
        [Inject] public Model.Collections Collections { private get; set; }

        [Inject] public IRunnerSounds RunnerSounds { private get; set; }
        [Inject] public IRootUIViewManager ViewManager { private get; set; }
        [Inject(key = "Shop")] public IShopController Shop { private get; set; }
        [Inject] public BuyCurrencyCancelSignal BuyCurrencyCancelSignal { private get; set; }
        [Inject] public BuyCurrencySignal BuyCurrencySignal { private get; set; }
        [Inject] public StatsSender StatsSender { private get; set; }
        [Inject] public ConsumePurchaseController ConsumePurchaseController { private get; set; }
        [Inject] public ProgressSignal ProgressSignal { private get; set; }
        [Inject] public SpecialOfferFacebookRequested SpecialOfferFacebook { private get; set; }
        [Inject] public NewCharacterHiddenSignal NewCharacterHiddenSignal { private get; set; }
        /// <summary>
        /// Pack sizes from the shop, indexed by the offer number the view passes to OnBuyMoreBags;
        /// filled once in OnRegister.
        /// </summary>
        private int[] _bagPacks;

        public override void OnRegister()
        {
            SpecialOfferFacebook.AddListener(OnSpecialOfferFacebook);
            NewCharacterHiddenSignal.AddListener(OnNewCharacterViewHidden);

            View.GiftTouched += OnGiftTouched;
            View.GiftsFinished += GiftsFinished;
            View.CountCoins += OnCountCoins;
            View.CountWhistles += OnCountWhistles;
            View.EndCount += OnEndCount;
            View.ShowMysteryBoxPrizes += OnShowPrizes;
            View.ShowMysteryBoxGoldPrizes += OnShowSuperPrizes;
            View.ShowMiniBoxPrizes += OnShowMiniBoxPrizes;
            View.BuyMoreBags += OnBuyMoreBags;
            View.OnOpenAll += OnOpenAll;
            View.Inventory = Inventory;
            View.Collections = Collections;
            View.Characters = Characters;

            // Covers a view that is already open at registration, because the UIShown handler is
            // only attached on the next line.
            if (View.CurrState == BaseUIView.State.Opened)
                OnViewShowed(View);
            View.UIShown += OnViewShowed;
            _bagPacks = Shop.GetBagPacks();
            View.SetOffers(Shop.GetBagPacks());

            base.OnRegister();

            SetMoneyPannelValues();
        }


        public override void OnRemove()
        {
            SpecialOfferFacebook.RemoveListener(OnSpecialOfferFacebook);
            NewCharacterHiddenSignal.RemoveListener(OnNewCharacterViewHidden);
            View.GiftTouched -= OnGiftTouched;

            base.OnRemove();

            View.GiftsFinished -= GiftsFinished;
            View.CountCoins -= OnCountCoins;
            View.CountWhistles -= OnCountWhistles;
            View.EndCount -= OnEndCount;
            View.ShowMysteryBoxPrizes -= OnShowPrizes;
            View.ShowMysteryBoxGoldPrizes -= OnShowSuperPrizes;
            View.ShowMiniBoxPrizes -= OnShowMiniBoxPrizes;
            View.UIShown -= OnViewShowed;
            View.BuyMoreBags -= OnBuyMoreBags;
            View.OnOpenAll -= OnOpenAll;
        }

        private void OnSpecialOfferFacebook(bool started)
        {
            // The screen leaves topmost state while the Facebook special offer runs and regains it
            // when the offer ends.
            View.ToggleTopmost(!started);
        }

        private void OnNewCharacterViewHidden()
        {
            // Restores topmost state and reloads whistle and coin balances once the new-character
            // view is hidden.
            View.ToggleTopmost(true);
            View.MoneyPanelView.SetValues(Inventory.Whistles, Inventory.Coins);
        }

        /// <summary>
        /// Overridden with an empty body, so a cancel from this view triggers no action in this
        /// mediator.
        /// </summary>
        protected override void OnViewCanceled()
        {
        }

        public void OnEnable()
        {
            // OnEnable is a Unity callback that can run before a view is attached; OnRegister
            // fills the panel itself in that case.
            if (View != null)
            {
                SetMoneyPannelValues();
            }
        }

        private void OnOpenAll()
        {
            StatsSender.OnUserPressedButton("OpenAllBoxes", "BagOpening");
        }

        private void OnBuyMoreBags(int offer)
        {
            StatsSender.PurchaseStartedFrom = PurchaseScreen.BagOpeningView;
            StatsSender.OnUserPressedButton("BuyBoxes", "BagOpening");
            // The offer index selects a pack size; for example, with packs {3, 10}, offer 1 gives
            // packCount 10.
            int packCount = _bagPacks[offer];
            ShopLot lot = Shop.GetLotByName("B_Bag");
            // Total cost is unit price times pack size. With price 50 and 10 bags the cost is 500,
            // so a balance of 320 gives needMore 180.
            if (Inventory.Coins < lot.Price*packCount)
            {
                int needMore = (int) lot.Price*packCount - Inventory.Coins;
                List<ShopLot> lots = Shop.GetLots(Model.Enums.LotType.Currency, Model.Enums.Currency.Gold.ToString());
                // Takes the first gold currency lot, in list order, whose amount covers the
                // shortfall.
                ShopLot bankLot = lots.Find(x => x.Amount >= needMore);
                BuyCurrency(bankLot, needMore);
                return;
            }
            Inventory.Coins -= (int) lot.Price*packCount;
            // The shared lot's Amount is set to the bag count only for the stats event, then
            // restored, so the lot keeps its shop amount.
            int beck = lot.Amount;
            lot.Amount = packCount;
            StatsSender.OnShopLotPurchased(lot);
            lot.Amount = beck;
            // One generated gift per bag is appended to the game state's bag gifts.
            for (int i = 0; i < packCount; i++)
            {
                GameState.AddBagGift(GiftGenerator.NextGift("B_Bag", null));
            }
            // Stops any running box sequence before replaying all stored bag gifts, the new ones
            // included.
            StopAllCoroutines();
            StartCoroutine(View.ShowBox(GameState.BagGifts));
            View.MoneyPanelView.SetValues(Inventory.Whistles, Inventory.Coins);
        }


        private void BuyCurrency(ShopLot bankLot, int needMore)
        {
            ViewManager.ShowPopup<SpecialOffersView>().SetData(SpecialOfferType.Coins, Shop.GetSpecialOffers(SpecialOfferType.Coins), needMore);
            // These listeners are removed only in OnCurrencyBought; the cancel handler leaves them
            // attached.
            BuyCurrencyCancelSignal.AddListener(OnBuyCurrencyCancelled);
            BuyCurrencySignal.AddListener(OnCurrencyBought);
        }

        private void OnBuyCurrencyCancelled()
        {
            // Signals that arrive while this screen is inactive are ignored, and the listeners
            // stay subscribed.
            if (!gameObject.activeInHierarchy)
                return;
            ViewManager.HideModal<LoadingPopupView>();
        }

        private void OnCurrencyBought()
        {
            if (!gameObject.activeInHierarchy)
                return;
            BuyCurrencyCancelSignal.RemoveListener(OnBuyCurrencyCancelled);
            BuyCurrencySignal.RemoveListener(OnCurrencyBought);
            View.MoneyPanelView.SetValues(Inventory.Whistles, Inventory.Coins);
        }

        private void OnShowPrizes()
        {
            ViewManager.ShowModal<MysteryBoxBannerView>();
        }

        private void OnShowMiniBoxPrizes()
        {
            ViewManager.ShowModal<MiniMysteryBoxBannerView>();
        }

        private void OnShowSuperPrizes()
        {
            ViewManager.ShowModal<MysteryBoxSuperBannerView>();
        }

        private void OnEndCount()
        {
            RunnerSounds.PlayCoinsCounterEnd();
        }

        private void OnCountWhistles()
        {
            // Counting whistles plays the same end sound as OnEndCount.
            RunnerSounds.PlayCoinsCounterEnd();
        }

        private void OnCountCoins()
        {
            RunnerSounds.PlayCoinsCounterLoopOnce();
        }

        private void OnGiftTouched()
        {
            RunnerSounds.OpenBag();
        }

        private void GiftsFinished(bool showOther)
        {
            // Ends the coin-counter sound when the view reports that the gifts are done.
            RunnerSounds.StopCoinsCounter();
        }

        private void OnViewShowed(BaseUIView view)
        {
            StopAllCoroutines();
            StartCoroutine(View.ShowBox(GameState.BagGifts));
            // Any TimeRewardView popup is hidden each time the screen is shown.
            ViewManager.HidePopup<TimeRewardView>();
        }

        private void SetMoneyPannelValues()
        {
            View.MoneyPanelView.SetValues(Inventory.Whistles, Inventory.Coins);
        }
    }
}
