/*
 * Runs in-app purchases and restores through the SDK's IAP service and turns its listener
 * callbacks into popups, shop signals, rewards and stats events. Every IPurchaseListener callback
 * only enqueues a closure; a coroutine started by Init drains that queue each frame, so the
 * handling runs inside Unity's coroutine loop. A purchase starts in TryBuyLot, whose coroutine
 * shows a loading popup, checks initialization, bundle id and product, then calls MakePurchase.
 * The outcome returns through one of the purchase callbacks, which hide that popup. Restores
 * follow the same shape through RestoreCoroutine and the restore callbacks, and IsInited starts
 * Init lazily when needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.adjust.sdk;
using RalneVan;
using RalneVan.IAP;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
    internal class IAPController : IPurchaseListener
    {
        #region Stats keys

        /// <summary>
        /// Attribute names shared by the stats dictionaries built here. They must stay distinct
        /// from the shopLot_ and prod_ keys that AddInfoToDictionary adds, because Dictionary.Add
        /// throws on a duplicate key.
        /// </summary>
        private const string statsLotInfoKey = "lotInfo"; //attribute name in stats
        private const string statsUserMessageKey = "userMessage";
        private const string statsResultKey = "bratetorResult";
        private const string statsProductInfoKey = "product"; //attribute name in stats
        private const string errorMessageKey = "bratetorErrorMessage";
        private const string errorCodeKey = "bratetorErrorCode";

        #endregion

        #region Common logic // main logic for "IAP Model"

        /// <summary>
        /// Raised from the queued handlers and from OnInitFinished through the Dispatch extension.
        /// </summary>
        public event Action IapInited, RestoreFinishedSuccessfully, RestoreFailed;

        /// <summary>
        /// First in, first out, so callbacks are handled in the order the SDK delivered them, on
        /// the next drain by DispatchWaitingActions.
        /// </summary>
        private readonly Queue<Action> _waitingActions = new Queue<Action>();

        [Inject("Shop")]
        public IShopController Shop { private get; set; }

        [Inject]
        public ConsumePurchaseController ConsumeController { private get; set; }

        [Inject]
        public ShopLotPurchased ShopLotPurchased { private get; set; }

        [Inject]
        public ShopLotPurchaseCancelled ShopLotPurchaseCancelled { private get; set; }

        [Inject]
        public ShopLotPurchaseFailed ShopLotPurchaseFailed { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public IRunnerFacebookHelper FacebookHelper { private get; set; }

        /// <summary>
        /// Set only by a successful OnInitFinished; it stays false while init keeps retrying.
        /// </summary>
        public bool Inited { get; private set; }

        /// <summary>
        /// Gives the SDK this object as purchase listener and gets OnInitFinished when init
        /// completes. The queue-draining coroutine also starts here, so no queued callback runs
        /// before Init has been called once.
        /// </summary>
        public void Init()
        {
            if (!Application.isPlaying) return; //otherwise "Prefab Selection" appear on start
            SdkMain.IAP.Init(RalneVan.Impl.SettingsAttribute.Instance(typeof(IAPController)).GoogleIapKey, this).NotifyWhenFinished(OnInitFinished);

            RunnerContext.MonoInstance.StopCoroutine(DispatchWaitingActions());
            RunnerContext.MonoInstance.StartCoroutine(DispatchWaitingActions());
        }

        /// <summary>
        /// Returns at once. The result arrives later through the listener callbacks or through
        /// BuyProgressAborted.
        /// </summary>
        public void TryBuyLot(ShopLot lot, string statsStartedFrom)
        {
            RunnerContext.MonoInstance.StartCoroutine(BuyCoroutine(lot, statsStartedFrom));
        }

        public void RestorePurchases()
        {
            RunnerContext.MonoInstance.StartCoroutine(RestoreCoroutine());
        }

        /// <summary>
        /// Never ends. The inner loop runs until the queue is empty, so an action that enqueues
        /// another sees it run in the same frame.
        /// </summary>
        public IEnumerator DispatchWaitingActions()
        {
            while (true)
            {
                while (_waitingActions.Count > 0)
                {
                    _waitingActions.Dequeue().Dispatch();
                }
                yield return null;
            }
        }


        /// <summary>
        /// Shows the cancelled message and dispatches the lot as cancelled. A lot missing from the
        /// shop is only logged, and the rest still runs with a null lot.
        /// </summary>
        public void OnPurchaseCancelled(IProduct product)
        {
            _waitingActions.Enqueue(() =>
            {
                var lot = Shop.GetLotByBundleId(product.Identifier);
                if (lot == null)
                {
                    Debug.LogError("OnPurchaseCancelled: Couldn't find a lot for product = " + product);
                }

                ShowCancelledMessage();
                ViewManager.HideModal<LoadingPopupView>(); // hide after message to prevent mess
                ShopLotPurchaseCancelled.Dispatch(lot);

                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    {statsResultKey, "OnPurchaseCancelled"},
                    {statsUserMessageKey, "MESSAGE_PURCHASE_CANCELED"}
                };


                // AddInfoToDictionary fills and returns the same dictionary it was given, so this
                // assignment keeps the same object.
                dict = AddInfoToDictionary(dict, product);

                StatsSender.SendInAddPurchaseEvent("InAppBuyProgressFinished", dict);
            });
        }

        public void OnPurchaseFailed(IProduct product, string errorMessage)
        {
            _waitingActions.Enqueue(() =>
            {
                var lot = Shop.GetLotByBundleId(product.Identifier);
                if (lot == null)
                {
                    Debug.LogError("OnPurchaseFailed couldn't find a lot for product = " + product);
                }
                ViewManager.HideModal<LoadingPopupView>();

                // With the backend reachable the cancelled popup is shown, otherwise the
                // no-internet popup. The returned localization id goes into the stats.
                string statsMessage = HasConnection() ? ShowCancelledMessage() : ShowNoInternetMessage();
                ShopLotPurchaseFailed.Dispatch(lot);

                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    {statsResultKey, "OnPurchaseFailed"},
                    {errorMessageKey, FetchErrorMessage(errorMessage)},
                    {errorCodeKey, FetchErrorCode(errorMessage)},
                    {statsUserMessageKey, statsMessage}
                };

                dict = AddInfoToDictionary(dict, product);

                StatsSender.SendInAddPurchaseEvent("InAppBuyProgressFinished", dict);
            });
        }

        /// <summary>
        /// If no lot matches, the handler ends with no popup, no signal and no stats.
        /// </summary>
        public void OnPurchaseValidationFailed(IProduct product)
        {
            _waitingActions.Enqueue(() =>
            {
                var lot = Shop.GetLotByBundleId(product.Identifier);
                if (lot == null) return;
                string message = ShowCancelledMessage();
                ViewManager.HideModal<LoadingPopupView>();
                ShopLotPurchaseFailed.Dispatch(lot);

                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    {statsResultKey, "OnPurchaseValidationFailed"}, 
                    {statsUserMessageKey, message}
                };

                dict = AddInfoToDictionary(dict, product);

                StatsSender.SendInAddPurchaseEvent("InAppBuyProgressFinished", dict);
            });
        }

        /// <summary>
        /// The lot is found by the product identifier, which the shop matches against the lot's
        /// bundle id.
        /// </summary>
        public void OnPurchaseSucceeded(IProduct product, IPurchase purchase)
        {
            _waitingActions.Enqueue(() =>
            {
                var lot = Shop.GetLotByBundleId(product.Identifier);
                if (lot == null)
                {
                    Debug.LogError("OnPurchaseSucceeded: Couldn't find a lot for iap product and purchase");
                    return;
                }
                ViewManager.HideModal<LoadingPopupView>();
                // The purchase is finished with the SDK only when ConsumePurchase returns true.
                // Stats, the signal and the Adjust revenue below run either way.
                if (ConsumeController.ConsumePurchase(lot, true)) //update data in inventory, award coins etc
                {
                    FinishPurchase(purchase);
                }
                // The configured price goes to stats in hundredths; for example, a ConfigPrice of
                // 2.5 is sent as 250.
                StatsSender.OnProductPurchased(purchase, (long)(lot.ConfigPrice * 100));

                ShopLotPurchased.Dispatch(lot);

                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    {statsResultKey, "OnPurchaseSucceeded"}
                };

                dict = AddInfoToDictionary(dict, product);

                StatsSender.SendInAddPurchaseEvent("InAppBuyProgressFinished", dict);

                // Adjust receives the store's price and currency taken from the purchase, not the
                // configured lot price.
                AdjustEvent adjustEvent = new AdjustEvent("ADJUST_PURCHASE_EVENT_TOKEN");
                adjustEvent.setRevenue(purchase.Price, purchase.Currency);
                Adjust.trackEvent(adjustEvent);
            });
        }

        private void FinishPurchase(IPurchase purchase)
        {
            SdkMain.IAP.FinishPurchase(purchase);
        }

        /// <summary>
        /// Restored purchases use the same consume-then-finish step as new ones, but they log under
        /// InAppRestore and show no popup.
        /// </summary>
        public void OnPurchaseRestored(IProduct product, IPurchase purchase)
        {
            _waitingActions.Enqueue(() =>
            {
                var lot = Shop.GetLotByBundleId(product.Identifier);
                if (lot == null) return;
                if (ConsumeController.ConsumePurchase(lot, true)) //"restore" to consume it and apply rewards
                {
                    FinishPurchase(purchase);
                }

                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    //add we restored purchase
                    {statsResultKey, "OnPurchaseRestored"}
                };

                dict = AddInfoToDictionary(dict, product);

                StatsSender.SendInAddPurchaseEvent("InAppRestore", dict);
            });
        }

        #endregion

        #region Restore

        /// <summary>
        /// The message depends only on whether the bundle of the DoubleCoins lot counts as
        /// consumed. If it doesn't, the player sees the not-restored warning even though the SDK
        /// reported success.
        /// </summary>
        public void OnRestoreFinishedSuccessfully()
        {
            _waitingActions.Enqueue(() =>
            {
                ViewManager.HideModal<LoadingPopupView>();

                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    {statsResultKey, "OnRestoreFinishedSuccessfully"}
                };

                MessagePopupView v = ViewManager.ShowModal<MessagePopupView>();
                if (!ConsumeController.IsConsumed(Shop.GetLotByName("DoubleCoins").BundleId))
                {
                    v.SetLocalizationIds("MESSAGE_TITLE_WARNING", "MESSAGE_PURCHASE_NOT_RESTORED");
                    dict.Add(statsUserMessageKey, "MESSAGE_PURCHASE_NOT_RESTORED");
                }
                else
                {
                    v.SetLocalizationIds("MESSAGE_TITLE_SUCCESS", "MESSAGE_PURCHASE_RESTORE_SUCCEEDED");
                    dict.Add(statsUserMessageKey, "MESSAGE_PURCHASE_RESTORE_SUCCEEDED");
                }

                StatsSender.SendInAddPurchaseEvent("InAppRestore", dict);
                RestoreFinishedSuccessfully.Dispatch();
            });
        }

        /// <summary>
        /// The raw error text and the code parsed from it go to stats. RestoreFailed is raised
        /// after the error popup is shown.
        /// </summary>
        public void OnRestoreFailed(string errorMessage)
        {
            _waitingActions.Enqueue(() =>
            {
                ViewManager.HideModal<LoadingPopupView>();

                MessagePopupView popup = ViewManager.ShowModal<MessagePopupView>();
                popup.SetLocalizationIds("MESSAGE_TITLE_ERROR", "MESSAGE_PURCHASE_RESTORE_FAILED");

                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    {statsResultKey, "OnRestoreFailed"},
                    {errorMessageKey, FetchErrorMessage(errorMessage)},
                    {errorCodeKey, FetchErrorCode(errorMessage)},
                    {statsUserMessageKey, "MESSAGE_PURCHASE_RESTORE_FAILED"}
                };

                StatsSender.SendInAddPurchaseEvent("InAppRestore", dict);

                RestoreFailed.Dispatch();
            });
        }

        #endregion

        #region Private

        /// <summary>
        /// Each abort path goes through BuyProgressAborted, which hides the loading popup. A
        /// launched purchase leaves the popup up until a purchase callback hides it.
        /// </summary>
        private IEnumerator BuyCoroutine(ShopLot lot, string startedFrom)
        {
            ViewManager.ShowModal<LoadingPopupView>();

            Dictionary<string, string> dict = new Dictionary<string, string>
            {
                {"startedFrom", startedFrom}
            };

            dict = AddInfoToDictionary(dict, lot);

            StatsSender.SendInAddPurchaseEvent("InAppBuyProgressStarted", dict);

            // Gives the loading popup four frames before the checks and the store call run.
            yield return null;
            yield return null;
            yield return null;
            yield return null;

            // A purchase tried before init succeeds triggers Init and is aborted; a later attempt
            // after OnInitFinished succeeds can go through.
            if (!IsInited())
            {
                BuyProgressAborted(lot, "In-App controller not initialized");
                yield break;
            }
            if (string.IsNullOrEmpty(lot.BundleId))
            {
                BuyProgressAborted(lot, "Bundle id is empty");
                yield break;
            }
            IProduct product = SdkMain.IAP.GetProductById(lot.BundleId);
            if (product == null)
            {
                BuyProgressAborted(lot, "Can't find product by bundle id");
                yield break;
            }
            StatsSender.SendInAddPurchaseEvent("BratetorLaunchPurchaseFlow", AddInfoToDictionary(new Dictionary<string, string>(), lot));
            SdkMain.IAP.MakePurchase(product);
        }

        /// <summary>
        /// Stats record the failed result with the abort reason as error message and -1 as code.
        /// The lot is dispatched as failed, just like a store failure.
        /// </summary>
        private void BuyProgressAborted(ShopLot lot, string reason)
        {
            string message = HasConnection() ? ShowCancelledMessage() : ShowNoInternetMessage();
            Dictionary<string, string> dict = new Dictionary<string, string>
            {
                {statsResultKey, "OnPurchaseFailed"},
                {errorMessageKey, reason},
                {errorCodeKey, "-1"},
                {statsUserMessageKey, message}
            };

            dict = AddInfoToDictionary(dict, lot);
            StatsSender.SendInAddPurchaseEvent("InAppBuyProgressFinished", dict);

            ViewManager.HideModal<LoadingPopupView>();
            ShopLotPurchaseFailed.Dispatch(lot);
        }

        private bool HasConnection()
        {
            return SdkMain.Reachability.IsBratetorReachable();
        }

        /// <summary>
        /// Not a pure check: whenever Inited is false it calls Init again and returns false.
        /// </summary>
        private bool IsInited()
        {
            if (Inited) return true;
            Init();
            return false; // Inited == false at first call
        }

        /// <summary>
        /// Shows a non-modal popup and returns its localization id for the stats dictionary.
        /// </summary>
        private string ShowNoInternetMessage()
        {
            MessagePopupView v = ViewManager.ShowPopup<MessagePopupView>();
            const string id = "MESSAGE_NO_INTERNET";
            v.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", id);
            return id;
        }

        /// <summary>
        /// Shows a non-modal warning popup and returns the cancelled-purchase id so callers can log
        /// it.
        /// </summary>
        private string ShowCancelledMessage()
        {
            MessagePopupView v = ViewManager.ShowPopup<MessagePopupView>();
            const string id = "MESSAGE_PURCHASE_CANCELED";
            v.SetLocalizationIds("MESSAGE_TITLE_WARNING", id);
            return id;
        }

        /// <summary>
        /// The condition short-circuits, so IsInited, and with it a lazy Init, runs only when the
        /// backend is reachable. Either failure shows the no-internet message and raises
        /// RestoreFailed.
        /// </summary>
        private IEnumerator RestoreCoroutine()
        {
            ViewManager.ShowModal<LoadingPopupView>();

            yield return null;
            yield return null;
            yield return null;
            yield return null;

            if (!HasConnection() || !IsInited())
            {
                ViewManager.HideModal<LoadingPopupView>();
                ShowNoInternetMessage();
                RestoreFailed.Dispatch();
            }
            else
            {
                SdkMain.IAP.RestorePurchases();
            }
        }

        /// <summary>
        /// Completion callback of the SDK init task. On success it sets Inited, raises IapInited
        /// and grants owned non-consumables. On failure it asks the task to retry with 30f, and
        /// Inited stays false.
        /// </summary>
        private void OnInitFinished(ITask task)
        {
            if (task.Success)
            {
                Inited = true;
                IapInited.Dispatch();
                ProcessPurchasedNonConsumables();
            }
            else
            {
                task.Retry(30f);
            }
        }

        /// <summary>
        /// Grants rewards for non-consumables the store reports as purchased that ConsumeController
        /// has not recorded. Already-consumed products and products with no shop lot are logged and
        /// skipped; unlike the callbacks, this path never calls FinishPurchase.
        /// </summary>
        private void ProcessPurchasedNonConsumables()
        {
            IProduct[] purchasedProducts = SdkMain.IAP.GetPurchasedNonConsumables();

            foreach (IProduct product in purchasedProducts)
            {
                if (ConsumeController.IsConsumed(product.Identifier))
                {
                    Debug.LogError(string.Format("hey, it has already been consumed .... {0}", product.Identifier));
                    continue;
                }

                ShopLot lot = Shop.GetLotByBundleId(product.Identifier);
                if (lot == null)
                {
                    Debug.LogError("Couldn't find a lot for purchased product!");
                    continue;
                }

                ConsumeController.ConsumePurchase(lot, true);
            }
        }

        /// <summary>
        /// Adds ten shopLot_ attributes. Price uses the F2 format, so 4.5 becomes 4.50 with the
        /// current culture's decimal separator. Calling this twice on one dictionary throws on the
        /// repeated keys.
        /// </summary>
        private Dictionary<string, string> AddInfoToDictionary(Dictionary<string, string> to, ShopLot shopLot)
        {
            string prefix = "shopLot_";

            to.Add(prefix + "Id", shopLot.Id.ToString());
            to.Add(prefix + "Disposable", shopLot.Disposable.ToString());
            to.Add(prefix + "Section", shopLot.Section.ToString());
            to.Add(prefix + "Type", shopLot.Type.ToString());
            to.Add(prefix + "NameKey", shopLot.NameKey);
            to.Add(prefix + "Currency", shopLot.Currency.ToString());
            to.Add(prefix + "OpeningItem", shopLot.OpeningItem.ToString());
            to.Add(prefix + "BundleId", shopLot.BundleId);
            to.Add(prefix + "Price", shopLot.Price.ToString("F2"));
            to.Add(prefix + "Amount", shopLot.Amount.ToString());

            return to;
        }


        /// <summary>
        /// Adds the store product's attributes under prod_ keys, so this and the lot overload can
        /// fill one dictionary without clashing.
        /// </summary>
        private Dictionary<string, string> AddInfoToDictionary(Dictionary<string, string> to, IProduct bratetorProduct)
        {
            string prefix = "prod_";

            to.Add(prefix + "Currency", bratetorProduct.Currency);
            to.Add(prefix + "Identifier", bratetorProduct.Identifier);
            to.Add(prefix + "IsConsumable", bratetorProduct.IsConsumable.ToString());
            to.Add(prefix + "Price", bratetorProduct.Price.ToString("F2"));
            to.Add(prefix + "Title", bratetorProduct.Title);

            return to;
        }

        /// <summary>
        /// A message failing IsNotBlank is replaced with a fixed placeholder, so the stats
        /// attribute always has text.
        /// </summary>
        private static string FetchErrorMessage(string message)
        {
            return message.IsNotBlank() ? message : "<no message from BRATETOR>";
        }

        /// <summary>
        /// Takes the text inside the first pair of parentheses. 'Purchase failed (7)' gives 7, 'a
        /// (1) b (2)' gives 1, and '()' gives an empty string; null or text without parentheses
        /// gives &lt;no code&gt;.
        /// </summary>
        private static string FetchErrorCode(string message)
        {
            if (message != null)
            {
                Match match = new Regex(@"\(([^)]*)\)").Match(message);
                if (match.Success) return match.Groups[1].Value;
            }

            return "<no code>";
        }

        #endregion
    }
}
