/*
 * Connects the shop screen to the game's shop, inventory, purchase, ad and earn-coins services.
 * Registration subscribes to the show signals and to ad-state changes for the mediator's lifetime,
 * while showing the view attaches button, tab, purchase-result and earn-coins handlers that hiding
 * detaches again. A button press first disables the view's buttons, then routes the lot: special
 * lots start a Facebook login or a restore, gold and whistle lots spend from the inventory or open
 * a top-up popup when short, and real-money lots go to IAPController. View refreshes are deferred:
 * UpdateView stores a fresh enumerator in _currUpdateViewCoroutine, and a loop started in OnEnable
 * steps it, so only the latest request fills the view, one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    /// <summary>
    /// Injected properties have public setters for the injector and private getters, so only this
    /// mediator reads the services.
    /// </summary>
    internal class ShopMediator : FocusableUiViewMediator<ShopView>
    {
        [Inject] public BuyCurrencyCancelSignal BuyCurrencyCancelSignal { private get; set; }

        [Inject] public BuyCurrencySignal BuyCurrencySignal { private get; set; }

        [Inject] public ShowShopSignal ShowSignal { private get; set; }

        [Inject] public ConsumePurchaseController ConsumePurchaseController { private get; set; }

        [Inject] public IGameState GameState { private get; set; }

        [Inject] public IInventory Inventory { private get; set; }

        [Inject] public IRunnerFacebookHelper RunnerFaceBookHelper { private get; set; }

        /// <summary>
        /// Bound by the injection name "Shop", not by type alone.
        /// </summary>
        [Inject("Shop")] public IShopController Shop { private get; set; }

        [Inject] public ShopLotPurchaseCancelled ShopLotPurchaseCancelled { private get; set; }

        [Inject] public ShopLotPurchaseFailed ShopLotPurchaseFailed { private get; set; }

        [Inject] public ShopLotPurchased ShopLotPurchased { private get; set; }

        [Inject] public IRootUIViewManager ViewManager { private get; set; }

        [Inject] public IProgressManager ProgressManager { private get; set; }

        [Inject] public IAPController IAPController { private get; set; }

        [Inject] public FacebookLoginController LoginController { private get; set; }

        [Inject] public FacebookLinkedToBratetorSignal FacebookLinkedToBratetorSignal { private get; set; }

        [Inject] public StatsSender StatsSender { private get; set; }

        [Inject] public ShowShopInBankModeSignal ShowShopInBankModeSignal { private get; set; }

        [Inject] public MainMenuUpdateSignal MainMenuUpdateSignal { private get; set; }

        [Inject] public ShowMainMenuSignal ShowMainMenuSignal { private get; set; }

        [Inject] public IAdController AdController { private get; set; }

        [Inject] public EarnCoinsController EarnCoins { private get; set; }

        /// <summary>
        /// Set by OnShow and OnShowShopInBankMode and read then cleared in OnEnable, so a reset
        /// refresh on enable happens only after one of those signals.
        /// </summary>
        private bool _afterShowSignal;
        private bool _showEarnCoinsMarkers;
        /// <summary>
        /// Pending delayed switch run on RunnerContext.MonoInstance; while it is non-null,
        /// OnEarnCoinsStateChanged does not write the earn-coins state straight to the view.
        /// </summary>
        private IEnumerator _switchEarnCoinsState;
        /// <summary>
        /// Latest queued refresh; each UpdateView call replaces it, ExecuteUpdateCoroutine steps it
        /// and sets it back to null when it finishes.
        /// </summary>
        private IEnumerator _currUpdateViewCoroutine;


        public override void OnRegister()
        {
            View.UIShown += OnViewShown;
            View.UIHidden += OnViewHidden;
            ShowSignal.AddListener(OnShow);
            ShowShopInBankModeSignal.AddListener(OnShowShopInBankMode);
            // Applies the current ad state before subscribing, so the close button and button
            // input match it from the start.
            OnEarnCoinsAdStateChanged(AdController.GetEarnCoinsAdState());
            AdController.EarnCoinsStateChanged += OnEarnCoinsAdStateChanged;

            FacebookLinkedToBratetorSignal.AddListener(OnFacebookLinked);

            // Resets the view now; the fill itself waits until ExecuteUpdateCoroutine, started in
            // OnEnable, steps the queued enumerator.
            UpdateView(true);
            Inventory.Changed += OnInventoryChanged;
            base.OnRegister();
        }

        /// <summary>
        /// Undoes only the OnRegister subscriptions; those made when the view is shown are removed
        /// in OnViewHidden.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();
            Inventory.Changed -= OnInventoryChanged;
            ShowSignal.RemoveListener(OnShow);
            ShowShopInBankModeSignal.RemoveListener(OnShowShopInBankMode);
            AdController.EarnCoinsStateChanged -= OnEarnCoinsAdStateChanged;

            View.UIShown -= OnViewShown;
            View.UIHidden -= OnViewHidden;

            FacebookLinkedToBratetorSignal.RemoveListener(OnFacebookLinked);
        }

        /// <summary>
        /// Mirror of OnViewShown, so button, purchase and earn-coins handlers do not run while the
        /// screen is hidden. GameState.InShop is set to false only in the Close branch of
        /// OnShopButtonClicked.
        /// </summary>
        private void OnViewHidden(BaseUIView foo)
        {
            EarnCoins.AvailableLinksChanged -= OnEarnCoinsLinksChanged;
            EarnCoins.CurrStateChanged -= OnEarnCoinsStateChanged;
            EarnCoins.IsUserNotifiedChanged -= OnEarnCoinsIsUserNotifiedChanged;
            View.ShopButtonClicked -= OnShopButtonClicked;
            View.ShowPrizes -= OnShowPrizes;

            View.ShopTabActivated -= OnShopTabActivated;
            View.BankTabActivated -= OnBankTabActivated;
            View.EarnCoinsTabActivated -= OnEarnCoinsTabActivated;

            ShopLotPurchased.RemoveListener(OnIapPurchaseFinished);
            ShopLotPurchaseCancelled.RemoveListener(OnPurchaseCancelled);
            ShopLotPurchaseFailed.RemoveListener(OnPurchaseCancelled);

            ProgressManager.NewMissionAvailable -= OnPricesUpdated;
            Shop.PricesUpdated -= OnPricesUpdated;
            ProgressManager.QuestCompleted -= OnProgressQuestCompleated;
        }

        /// <summary>
        /// Each earn-coins handler is called once with the current values before subscribing, so
        /// the view is correct without waiting for a change event.
        /// </summary>
        private void OnViewShown(BaseUIView foo)
        {
            View.IsButtonsEnabled = true;
            View.ShopButtonClicked += OnShopButtonClicked;
            View.ShowPrizes += OnShowPrizes;

            View.ShopTabActivated += OnShopTabActivated;
            View.BankTabActivated += OnBankTabActivated;
            View.EarnCoinsTabActivated += OnEarnCoinsTabActivated;

            ShopLotPurchased.AddListener(OnIapPurchaseFinished);
            ShopLotPurchaseCancelled.AddListener(OnPurchaseCancelled);
            ShopLotPurchaseFailed.AddListener(OnPurchaseCancelled);

            GameState.InShop = true;

            Shop.PricesUpdated += OnPricesUpdated;
            ProgressManager.NewMissionAvailable += OnPricesUpdated;
            ProgressManager.QuestCompleted += OnProgressQuestCompleated;

            // Passing Unavailable as the previous state is not Caching, so the state is written at
            // once unless a delayed switch is pending. On the EarnItems tab the XOR then resets
            // only if the current state is neither No nor Unavailable.
            OnEarnCoinsStateChanged(EarnCoins, EarnCoinsVideoState.Unavailable);
            EarnCoins.CurrStateChanged += OnEarnCoinsStateChanged;

            // Video caching starts only when earn-coins ads are enabled.
            if (AdController.EarnCoinsAdEnabled)
            {
                AdController.StartCacheVideo();
            }

            OnEarnCoinsIsUserNotifiedChanged(EarnCoins);
            EarnCoins.IsUserNotifiedChanged += OnEarnCoinsIsUserNotifiedChanged;

            OnEarnCoinsLinksChanged(EarnCoins);
            EarnCoins.AvailableLinksChanged += OnEarnCoinsLinksChanged;
        }

        /// <summary>
        /// Handles both the cancelled and the failed purchase signal; it only restores button
        /// input.
        /// </summary>
        private void OnPurchaseCancelled(ShopLot foo)
        {
            View.IsButtonsEnabled = true;
        }

        /// <summary>
        /// Also subscribed to NewMissionAvailable, since mission lots in the boost list depend on
        /// the current quests.
        /// </summary>
        private void OnPricesUpdated()
        {
            UpdateView(false);
        }

        private void OnProgressQuestCompleated(int questId)
        {
            UpdateView(false);
        }

        /// <summary>
        /// Opens tab index 0 and flags that the next OnEnable should reset and refill the view.
        /// </summary>
        private void OnShow()
        {
            View.SwitchToTab(0);
            View.OnTabChanged(0);

            ViewManager.SwitchTo<ShopView>(true);
            _afterShowSignal = true;
        }

        /// <summary>
        /// Same as OnShow but sets BankOnlyMode and opens tab index 2.
        /// </summary>
        private void OnShowShopInBankMode()
        {
            View.BankOnlyMode = true;
            View.SwitchToTab(2);
            View.OnTabChanged(2);

            ViewManager.SwitchTo<ShopView>(true);
            _afterShowSignal = true;
        }

        private void OnShowPrizes()
        {
            ViewManager.ShowModal<MysteryBoxBannerView>();
        }

        private void Buy(int itemId)
        {
            var lot = Shop.GetLot(itemId);

            if (lot == null)
                return;

            // Special lots are recognised by their ObjId string before any currency check.
            if (lot.ObjId == "FacebookLogin")
            {
                StatsSender.OnUserPressedButton("FacebookLogin", "Shop");

                StatsSender.PurchaseStartedFrom = PurchaseScreen.ShopBoosts;

                // Once.Action wraps a handler that runs for one login result and then detaches
                // itself. Buttons are enabled again whether login succeeds or fails. The method
                // returns after the login call, so this lot never reaches the currency switch.
                LoginController.LoginFinished += Once.Action<bool>(self =>
                {
                    LoginController.LoginFinished -= self;
                }, fir => View.IsButtonsEnabled = true);
                
                LoginController.TryToLoginFacebook("shop");
                return;
            }
            // The restore result comes back through OnRestoreFailed or OnRestoreSucceeded.
            if (lot.ObjId == "RestorePurchases")
            {
                StatsSender.PurchaseStartedFrom = PurchaseScreen.ShopBoosts;

                RestorePurchases();
                return;
            }

            // Gold and Toot lots are paid from the inventory, Bucks lots through the store; a lot
            // in any other currency does nothing here.
            switch (lot.Currency)
            {
                case Currency.Gold:
                    // Example: price 500 and 320 coins gives need = 180, which is passed on so the
                    // popup knows the shortfall.
                    if (Inventory.Coins < lot.Price)
                    {
                        var need = ((int) lot.Price) - Inventory.Coins;
                        var bankLots = Shop.GetLots(LotType.Currency, Currency.Gold.ToString());
                        // Find returns the first pack in list order whose Amount is at least need,
                        // so for packs of 100, 500 and 250 with need 180 it picks 500, not 250.
                        var bankLot = bankLots.Find(x => x.Amount >= need) ?? bankLots.OrderByDescending(x => x.Amount).FirstOrDefault();
                        // When no pack covers the gap, the largest pack is used instead, since
                        // BuyCurrency reads bankLot.ObjId.
                        BuyCurrency(bankLot, need);
                        return;
                    }

                    // Coins are deducted here, before ConsumePurchase is called with the lot; the
                    // price is cast to int for the subtraction.
                    Inventory.Coins -= (int) lot.Price;

                    StatsSender.PurchaseStartedFrom = PurchaseScreen.ShopBoosts;

                    ConsumePurchaseController.ConsumePurchase(lot, true);
                    // Bag lots skip the immediate refresh.
                    if (lot.Type != LotType.Bag)
                        UpdateView(false);

                    break;

                // Same flow as Gold, checked against and paid from Inventory.Whistles.
                case Currency.Toot:
                    if (Inventory.Whistles < lot.Price)
                    {
                        var need = ((int) lot.Price) - Inventory.Whistles;
                        var bankLots = Shop.GetLots(LotType.Currency, Currency.Toot.ToString());
                        var bankLot = bankLots.Find(x => x.Amount >= need) ?? bankLots.OrderByDescending(x => x.Amount).FirstOrDefault();
                        BuyCurrency(bankLot, need);
                        return;
                    }

                    Inventory.Whistles -= (int) lot.Price;

                    StatsSender.PurchaseStartedFrom = PurchaseScreen.ShopBoosts;

                    ConsumePurchaseController.ConsumePurchase(lot, true);
                    if (lot.Type != LotType.Bag)
                        UpdateView(false);


                    break;

                case Currency.Bucks:
                    
                    // The stats source depends on the open tab; on any other tab
                    // PurchaseStartedFrom keeps its previous value.
                    if (View.Tab == ShopView.TabState.GetItems)
                        StatsSender.PurchaseStartedFrom = PurchaseScreen.ShopBoosts;
                    else if(View.Tab == ShopView.TabState.Store)
                        StatsSender.PurchaseStartedFrom = PurchaseScreen.ShopStore;

                    // The result arrives through the ShopLotPurchased, Cancelled and Failed
                    // listeners added in OnViewShown, which re-enable the buttons.
                    IAPController.TryBuyLot(lot, "Shop");
                    break;
            }
        }

        private void OnFacebookLinked()
        {
            UpdateView(false);
        }

        #region Bank related methods

        /// <summary>
        /// Handlers are attached before the restore starts, so a result raised during the call is
        /// still caught; OnRestoreSucceeded detaches itself.
        /// </summary>
        private void RestorePurchases()
        {
            IAPController.RestoreFailed += OnRestoreFailed;
            IAPController.RestoreFinishedSuccessfully += OnRestoreSucceeded;
            IAPController.RestorePurchases();
        }

        private void OnRestoreFailed()
        {
            View.IsButtonsEnabled = true;
        }

        private void OnRestoreSucceeded()
        {
            IAPController.RestoreFinishedSuccessfully -= OnRestoreSucceeded;
            UpdateView(false);
        }

        /// <summary>
        /// The popup type depends only on the pack's ObjId: "Toot" means whistles, anything else
        /// coins. Buttons stay disabled until BuyCurrencyCancelSignal or BuyCurrencySignal arrives,
        /// and both handlers remove the pair of listeners added here.
        /// </summary>
        private void BuyCurrency(ShopLot bankLot, int needMore)
        {
            StatsSender.PurchaseStartedFrom = PurchaseScreen.ShopBoostsNotEnoughtCoins;
            
            SpecialOfferType type = bankLot.ObjId == "Toot" ? SpecialOfferType.Whistles : SpecialOfferType.Coins;
            ViewManager.ShowPopup<SpecialOffersView>().SetData(type, Shop.GetSpecialOffers(type), needMore);
            View.IsButtonsEnabled = false;

            BuyCurrencyCancelSignal.AddListener(OnBuyCurrencyCancelled);
            BuyCurrencySignal.AddListener(OnCurrencyBought);
        }

        private void OnBuyCurrencyCancelled()
        {
            // When the shop is not active, the handler returns with both listeners still attached,
            // so a later dispatch while it is active is still handled.
            if(!gameObject.activeInHierarchy)
                return;
            
            BuyCurrencyCancelSignal.RemoveListener(OnBuyCurrencyCancelled);
            BuyCurrencySignal.RemoveListener(OnCurrencyBought);
            ViewManager.HideModal<LoadingPopupView>();
            UpdateView(false);
            View.IsButtonsEnabled = true;
        }

        private void OnCurrencyBought()
        {
            if(!gameObject.activeInHierarchy)
                return;
            
            BuyCurrencyCancelSignal.RemoveListener(OnBuyCurrencyCancelled);
            BuyCurrencySignal.RemoveListener(OnCurrencyBought);
            UpdateView(false);
            View.IsButtonsEnabled = true;
        }

        #endregion
        
        /// <summary>
        /// A new stepping loop is started on each enable, and it runs while the component stays
        /// enabled. When Shop is null no refresh is queued.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine(ExecuteUpdateCoroutine());
            if (Shop == null)
                return;
            
            if (_afterShowSignal)
                UpdateView(true);

            _afterShowSignal = false;
        }

        private void OnIapPurchaseFinished(ShopLot lot)
        {
            View.IsButtonsEnabled = true;
            // Refreshes only while the GameObject itself is active; buttons are re-enabled either
            // way.
            if (gameObject.activeSelf)
                UpdateView(false);
        }

        private void OnShopButtonClicked(ShopEventType btn, int itemId)
        {
            // All buttons are disabled first; each branch, or a later callback, turns them back
            // on.
            View.IsButtonsEnabled = false;

            switch (btn)
            {
                case ShopEventType.GetItems:
                case ShopEventType.Store:
                    Buy(itemId);
                    break;

                case ShopEventType.Close:
                    {
                        GameState.InShop = false;
                        MainMenuUpdateSignal.Dispatch();
                        
                        // With no previous view, or when it is the main menu, the main-menu signal
                        // is dispatched; otherwise the view manager goes back or switches to the
                        // main menu.
                        if (ViewManager.PrevView == null || ViewManager.PrevView is MainMenuView)
                            ShowMainMenuSignal.Dispatch(false);
                        else
                            ViewManager.GoBackOrSwitchTo<MainMenuView>(true);
                    }
                    break;
                case ShopEventType.EarnItems:
                    // An id found in AvailableLinks is a link lot; any other id is taken as a
                    // request for the reward video.
                    if (EarnCoins.AvailableLinks.Contains(itemId))
                    {
                        // Buttons come back only when the jump fails.
                        if (!EarnCoins.TryToJumpLink(itemId))
                        {
                            View.IsButtonsEnabled = true;
                        }
                    }
                    else
                    {
                        View.IsButtonsEnabled = true;
                        EarnCoins.TryToShowEarnCoinsVideo();
                        StatsSender.OnUserPressedButton("GetVideoReward", "EarnCoins");
                    }
                    break;
            }
        }

        /// <summary>
        /// The reset runs at once, but the fill is deferred: several calls in one frame replace the
        /// queued enumerator, so one fill runs, using the reset flag of the last call. The
        /// earn-coins mark and tab toggle are applied at once.
        /// </summary>
        private void UpdateView(bool reset)
        {
            if (reset)
                View.Reset();
            
            _currUpdateViewCoroutine = UpdateViewNextFrame(reset);
            UpdateEarnCoinsMark();

            CheckAndToggleEarnCoinsTab();
        }

        /// <summary>
        /// Steps the queued refresh by hand and hands its yielded value back to Unity; with nothing
        /// queued it just waits a frame, and the loop ends once the component is disabled.
        /// </summary>
        private IEnumerator ExecuteUpdateCoroutine()
        {
            while (enabled)
            {
                if (_currUpdateViewCoroutine == null)
                {
                    yield return null;
                    continue;
                }

                if (_currUpdateViewCoroutine.MoveNext())
                    yield return _currUpdateViewCoroutine.Current;
                else
                    _currUpdateViewCoroutine = null;
            }
        }

        private IEnumerator UpdateViewNextFrame(bool reset)
        {
            // Waits one frame, so every UpdateView call made in the same frame ends in this single
            // fill.
            yield return null;

            var boostsSingle = Shop.GetAvailableLots(ShopSection.Boost2);

            bool HasMission(ShopLot l)
            {
                return l.Type == LotType.Mission;
            }

            bool IsQuestUncompleted(Quest q)
            {
                return !q.Accomplished;
            }

            int Quest2Int(Quest q)
            {
                return q.ID;
            }

            // Copied to an array so boostsSingle can be changed inside the loop below.
            var boostsToRemove = boostsSingle.Where(HasMission).ToArray();
            var availableMissions = ProgressManager.CurrentQuests.Where(IsQuestUncompleted).Select(Quest2Int).ToArray();

            foreach (var rm in boostsToRemove)
            {
                // A mission lot stays only if its ObjId equals the ID of a current quest that is
                // not accomplished; with quest 12 open, the lot with ObjId "12" stays.
                if (availableMissions.Any(q => string.Equals(q.ToString(), rm.ObjId)))
                    continue; //Mission is actual continue

                boostsSingle.Remove(rm); //Mission is outdated remove it from UI
            }

            bool IsEarnCoinsBank(ShopLot o)
            {
                return EarnCoins.AvailableLinks.Contains(o.Id);
            }

            // OrderBy on a bool puts false before true, so earn-coins link lots go to the end, and
            // the stable sort keeps the order within each group.
            var offers = Shop.GetAvailableLots(ShopSection.Offer).OrderBy(IsEarnCoinsBank).ToList();

            View.Fill(new ShopInitParams
                      {
                          BoostSpecs = Shop.GetAvailableLots(ShopSection.Boost1),
                          BoostSingles = boostsSingle,
                          BoostUpgrades = Shop.GetAvailableLots(ShopSection.Boost3),
                          BankGold = Shop.GetAvailableLots(ShopSection.Bank1),
                          BankToot = Shop.GetAvailableLots(ShopSection.Bank2),
                          Offers = offers,
                          PackLots = Shop.GetPackLots()
                      },
                      reset);

            UpdateEarnCoinsMark();

            // Pushes owned quantities into the freshly filled view and re-enables the buttons.
            OnInventoryChanged();

            View.IsButtonsEnabled = true;

            yield break;
        }

        private void OnShopTabActivated()
        {
            View.IsButtonsEnabled = true;
            CheckAndToggleEarnCoinsTab();
            StatsSender.OnUserPressedButton("Shop", "Shop");
        }

        private void OnBankTabActivated()
        {
            View.IsButtonsEnabled = true;
            CheckAndToggleEarnCoinsTab();
            StatsSender.OnUserPressedButton("Bank", "Shop");
        }

        private void OnEarnCoinsTabActivated()
        {
            View.IsButtonsEnabled = true;
            EarnCoins.SetUserNotified();
            if (AdController.EarnCoinsAdEnabled)
            {
                AdController.StartCacheVideo();
            }
            StatsSender.OnUserPressedButton("EarnCoins_Shop", "Shop");
        }

        private void OnInventoryChanged()
        {
            var changesArgs = new ShopChangeParams
                              {
                                  ElletraLogos = Inventory.Superballs,
                                  Medals = Inventory.ScoreBoosts,
                                  Shields = Inventory.Shields
                              };
            View.SetOwnedQuantities(changesArgs);
            View.IsButtonsEnabled = true;
        }

        private void OnEarnCoinsAdStateChanged(TAdState state)
        {
            // While an earn-coins ad is showing, closing and button input are both blocked.
            View.CanClose(state != TAdState.adShowing);
            View.IsButtonsEnabled = state != TAdState.adShowing;
        }

        private void OnEarnCoinsStateChanged(EarnCoinsController source, EarnCoinsVideoState from)
        {
            // Leaving Caching writes the new state only after a one-second delay, and a delayed
            // switch already pending is stopped and replaced.
            if (from == EarnCoinsVideoState.Caching)
            {
                if (_switchEarnCoinsState != null)
                {
                    RunnerContext.MonoInstance.StopCoroutine(_switchEarnCoinsState);
                }
                _switchEarnCoinsState = SwitchEarnCoinsStateWithDelay(1f);
                RunnerContext.MonoInstance.StartCoroutine(_switchEarnCoinsState);
            }
            else if(_switchEarnCoinsState == null)
            {
                View.EarnCoinsState = source.CurrState;
            }

            if (View.Tab == ShopView.TabState.EarnItems)
            {
                EarnCoins.SetUserNotified();
                
                // The XOR is true only when the state crosses between the No/Unavailable group and
                // the other states: from No to any state outside the group resets the view, from
                // Caching to any state outside it does not.
                var needUpdateView = (source.CurrState == EarnCoinsVideoState.No || 
                                      source.CurrState == EarnCoinsVideoState.Unavailable) ^ 
                                     (from == EarnCoinsVideoState.No || 
                                      from == EarnCoinsVideoState.Unavailable);
                UpdateView(needUpdateView);
            }
            else
            {
                // Off the EarnItems tab every state change causes a full reset refresh.
                UpdateView(true);
            }
        }

        IEnumerator SwitchEarnCoinsStateWithDelay(float delay)
        {
            yield return null;
            // Delays of 0.1 second or less wait only the one frame.
            if (delay > 0.1f)
            {
                yield return new WaitForSeconds(delay);
            }
            // The View check uses Unity's object test, so a destroyed view is skipped.
            if (View && EarnCoins != null)
            {
                View.EarnCoinsState = EarnCoins.CurrState;
            }
            // Clearing the field lets OnEarnCoinsStateChanged write states at once again.
            _switchEarnCoinsState = null;
        }

        private void OnEarnCoinsIsUserNotifiedChanged(EarnCoinsController source)
        {
            // On the EarnItems tab, a change to not notified is answered by marking the user
            // notified; in every other case the mark is refreshed.
            if (!source.IsUserNotified && View.Tab == ShopView.TabState.EarnItems)
            {
                source.SetUserNotified();
            }
            else
            {
                UpdateEarnCoinsMark();
            }
        }

        private void OnEarnCoinsLinksChanged(EarnCoinsController source)
        {
            UpdateView(false);
        }

        private void UpdateEarnCoinsMark()
        {
            // The mark shows while the user has not been notified.
            View.EarnCoinsMarkEnable(!EarnCoins.IsUserNotified);
        }

        private void CheckAndToggleEarnCoinsTab()
        {
            // With no link lots and earn-coins ads off or in the adDisabled state, the tab is
            // disabled and the user marked notified so no mark stays. Otherwise the tab is enabled
            // when it is not already.
            if (EarnCoins.AvailableLinks.Count == 0
                && (!AdController.EarnCoinsAdEnabled || AdController.GetEarnCoinsAdState() == TAdState.adDisabled))
            {
                View.DisableEarnCoinsButton();
                EarnCoins.SetUserNotified();
            }
            else if (!View.EarnCoinsEnabled)
            {
                View.EnableEarnCoinsButton();
            }
        }
    }
}
