/*
 * Applies the effects of shop lots to the player's state and reports each purchase.
 * ConsumePurchase walks a lot and any lots nested in packs, credits inventory or triggers game
 * actions for each one, and dispatches progress events when the lot was bought. Each bought lot is
 * also placed in a shared queue. A coroutine started by Init empties that queue into the stats
 * sender about every 0.2 seconds. After a successful run, a one-time bundle is recorded as owned
 * so IsConsumed can report it, and a save is requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using WELDAZO.Generic;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using UnityEngine;
namespace WELDAZO.Runner.Controllers
{
    /// <summary>
    /// Is a plain class rather than a MonoBehaviour, so its coroutine has to be hosted by
    /// RunnerContext.MonoInstance.
    /// </summary>
    public class ConsumePurchaseController
    {
        [Inject]
        public IGiftGenerator GiftGenerator { private get; set; }

        [Inject]
        public IProgressManager ProgressManager { private get; set; }

        [Inject]
        public IPowerUpsSettings PowerUpsSettings { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public ICharacters Characters { private get; set; }

        /// <summary>
        /// Resolved by the named binding "Shop" rather than by type alone.
        /// </summary>
        [Inject("Shop")]
        public IShopController Shop { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public ProgressSignal ProgressSignal { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public IBagGiftOpeningController BagOpeningController { private get; set; }

        [Inject]
        public SaveDataSignal SaveDataSignal { private get; set; }

        [Inject]
        public ShowNewCharacterSignal ShowNewCharacterSignal { private get; set; }

        /// <summary>
        /// Hands bought lots from ConsumePurchase to the CheckPurchasedLot coroutine. Nothing
        /// drains it until Init has been called.
        /// </summary>
        private readonly Queue<ShopLot> _purchasedLots = new Queue<ShopLot>();

        public void Init()
        {
            // Starts the endless loop that forwards purchased lots to stats, so Init must run once
            // before purchases are reported.
            RunnerContext.MonoInstance.StartCoroutine(this.CheckPurchasedLot());
        }

        /// <summary>
        /// Returns false as soon as a lot of an unhandled type is met. In that case no bundle is
        /// recorded and no save is dispatched, but lots handled before it keep their effects.
        /// isBought only controls progress events and stats reporting; rewards are granted either
        /// way.
        /// </summary>
        public bool ConsumePurchase(ShopLot lot, bool isBought = true)
        {
            // Is processed in breadth-first order. A pack's contents are appended here and handled
            // in later iterations with the same isBought flag.
            Queue<ShopLot> queue = new Queue<ShopLot>();
            queue.Enqueue(lot);
            while (queue.Count > 0)
            {
                ShopLot shopLot = queue.Dequeue();
                // Maps the lot's payment currency to the item name used in Spend events. Gold
                // gives "Coins" and every other currency gives "None".
                Func<Currency, ItemTypes> func = (Currency currency) =>
                {
                    switch (currency)
                    {
                        case Currency.Gold:
                            return ItemTypes.Coins;
                        case Currency.Toot:
                            return ItemTypes.None;
                        default:
                            return ItemTypes.None;
                    }
                };
                // Skips lots of type None without any effect or error.
                if (shopLot.Type != LotType.None)
                {
                    switch (shopLot.Type)
                    {
                        case LotType.Currency:
                            {
                                // For example, a Gold lot with Amount 500 that was bought adds 500
                                // coins. It then sends Buy "Currency_Gold" with 500, and
                                // afterwards the generic Buy "Currency" with 1 below.
                                if (string.Equals(shopLot.ObjId, Currency.Gold.ToString()))
                                {
                                    this.Inventory.Coins += shopLot.Amount;
                                    if (isBought)
                                    {
                                        this.ProgressSignal.DispatchWithParams(new ProgressParams[]
                                        {
                                            new ProgressParams(GameAction.Buy,  shopLot.Type + "_" + shopLot.ObjId,  shopLot.Amount)
                                        });
                                    }
                                }
                                else
                                {
                                    // A currency lot that is neither Gold nor Toot breaks out of
                                    // the switch here. It is granted nothing and sends no events.
                                    if (!string.Equals(shopLot.ObjId, Currency.Toot.ToString()))
                                    {
                                        break;
                                    }
                                    this.Inventory.Whistles += shopLot.Amount;
                                    if (isBought)
                                    {
                                        this.ProgressSignal.DispatchWithParams(new ProgressParams[]
                                        {
                                            new ProgressParams(GameAction.Buy,  shopLot.Type + "_" + shopLot.ObjId,  shopLot.Amount)
                                        });
                                    }
                                }
                                // Currency lots send Buy events only and no Spend event, unlike
                                // the other lot types.
                                if (isBought)
                                {
                                    this.ProgressSignal.DispatchWithParams(new ProgressParams[]
                                    {
                                        new ProgressParams(GameAction.Buy,  shopLot.Type.ToString(),  1)
                                    });
                                    this._purchasedLots.Enqueue(shopLot);
                                }
                                break;
                            }
                        case LotType.Bag:
                            {
                                // Creates the gift from the lot's ObjId and stores it in the game
                                // state before the opening UI starts.
                                BagGift bagGift = this.GiftGenerator.NextGift(shopLot.ObjId, null);
                                this.GameState.AddBagGift(bagGift);
                                if (isBought)
                                {
                                    ProgressParams buyParams = new ProgressParams(GameAction.Buy, shopLot.Type.ToString(), 1);
                                    ProgressParams spendParams = new ProgressParams(GameAction.Spend, func(shopLot.Currency).ToString(), (int)shopLot.Price);
                                    this.ProgressSignal.DispatchWithParams(new ProgressParams[]
                                    {
                                        spendParams,
                                        buyParams
                                    });
                                    this._purchasedLots.Enqueue(shopLot);
                                }
                                // Records the current view first, so the completion callback can
                                // return to it. If there is no view to return to, the callback
                                // switches to the shop view instead.
                                this.ViewManager.AddCurrentViewToHistory();
                                this.BagOpeningController.StartOpening(delegate
                                {
                                    this.ViewManager.GoBackOrSwitchTo<ShopView>(true);
                                }, false);
                                // Lots still waiting in the local queue are processed next, then
                                // the bundle is recorded and data saved at the end of the method.
                                break;
                            }
                        case LotType.Pack:
                            {
                                // Copies the pack contents into an array before they are added to
                                // the queue.
                                ShopLot[] packLots = this.Shop.GetPackLots(shopLot.ObjId).ToArray<ShopLot>();
                                foreach (ShopLot item in packLots)
                                {
                                    queue.Enqueue(item);
                                }
                                // The pack's own price is reported here. Nested lots report their
                                // own events when they are dequeued.
                                if (isBought)
                                {
                                    ProgressParams buyParams = new ProgressParams(GameAction.Buy, shopLot.Type.ToString(),  1);
                                    ProgressParams spendParams = new ProgressParams(GameAction.Spend, func(shopLot.Currency).ToString(), (int)shopLot.Price);
                                    this.ProgressSignal.DispatchWithParams(new ProgressParams[]
                                    {
                                        spendParams,
                                        buyParams
                                    });
                                    this._purchasedLots.Enqueue(shopLot);
                                }
                                break;
                            }
                        case LotType.BoostUsage:
                            {
                                // ObjId must be a numeric string, because int.Parse throws on
                                // anything else. The number is resolved to a power-up type.
                                PowerupType powerupType = this.PowerUpsSettings.GetPowerupType(int.Parse(shopLot.ObjId));
                                // Only ElletraLogo, Medal and Shield change an inventory counter.
                                // Any other power-up type adds nothing, but its events are still
                                // sent when bought.
                                if (powerupType == PowerupType.ElletraLogo)
                                {
                                    this.Inventory.Superballs += shopLot.Amount;
                                }
                                if (powerupType == PowerupType.Medal)
                                {
                                    this.Inventory.ScoreBoosts += shopLot.Amount;
                                }
                                if (powerupType == PowerupType.Shield)
                                {
                                    this.Inventory.Shields += shopLot.Amount;
                                }
                                if (isBought)
                                {
                                    // Uses the resolved power-up type in the key, for example
                                    // "BoostUsage_Shield", and passes the lot's Amount.
                                    ProgressParams buyParams = new ProgressParams(GameAction.Buy, shopLot.Type + "_" + powerupType, shopLot.Amount);
                                    ProgressParams spendParams = new ProgressParams(GameAction.Spend, func(shopLot.Currency).ToString(), (int)shopLot.Price);
                                    this.ProgressSignal.DispatchWithParams(new ProgressParams[]
                                    {
                                        spendParams,
                                        buyParams
                                    });
                                    this._purchasedLots.Enqueue(shopLot);
                                }
                                break;
                            }
                        case LotType.BoostUpgrade:
                            // Passes ObjId through unparsed and sends no inventory change; the
                            // upgrade itself is left to the progress manager.
                            this.ProgressManager.UpdatePowerup(shopLot.ObjId);
                            if (isBought)
                            {
                                ProgressParams buyParams = new ProgressParams(GameAction.Buy, shopLot.Type + "_" + shopLot.ObjId, shopLot.Amount);
                                ProgressParams spendParams = new ProgressParams(GameAction.Spend, func(shopLot.Currency).ToString(), (int)shopLot.Price);
                                this.ProgressSignal.DispatchWithParams(new ProgressParams[]
                                {
                                    spendParams,
                                    buyParams
                                });
                                this._purchasedLots.Enqueue(shopLot);
                            }
                            break;
                        case LotType.Mission:
                            {
                                // ObjId is read as a quest number. The skip is reported to stats
                                // before the quest is marked accomplished.
                                int num = int.Parse(shopLot.ObjId);
                                this.StatsSender.OnQuestSkipped(num);
                                this.ProgressManager.AccomplishQuest(num, true);
                                if (isBought)
                                {
                                    ProgressParams buyParams = new ProgressParams(GameAction.Buy, shopLot.Type.ToString(),  shopLot.Amount);
                                    ProgressParams spendParams = new ProgressParams(GameAction.Spend, func(shopLot.Currency).ToString(),  (int) shopLot.Price);
                                    this.ProgressSignal.DispatchWithParams(new[] {
                                        spendParams,
                                        buyParams
                                    });
                                    this._purchasedLots.Enqueue(shopLot);
                                }
                                break;
                            }
                        case LotType.Character:
                            {
                                // Finds the first available uniform whose Id equals the lot's
                                // ObjId.
                                Uniform uniform = this.Characters.AvailableUniforms.Find((Uniform u) => u.Id == shopLot.ObjId);
                                string id;
                                // Tries an unlock only when the uniform is still locked. The
                                // signal fires only if the unlock succeeds and yields an id.
                                // Character lots send no progress events and are not queued for
                                // stats.
                                if (!this.Inventory.IsUniformUnlocked(uniform.Id) && this.Inventory.TryToUnlockUniform(uniform, out id))
                                {
                                    this.ShowNewCharacterSignal.Dispatch(id, uniform.Id);
                                }
                                break;
                            }
                        // Leaves immediately, skipping the bundle record and the save below.
                        default:
                            return false;
                    }
                }
            }
            // Only the top-level lot is checked. Nested pack lots never add their own bundle ids.
            if (lot.Disposable && !string.IsNullOrEmpty(lot.BundleId))
            {
                this.Inventory.BundlesOwned.Add(lot.BundleId);
            }
            // Runs once per successful call, after every nested lot has been applied.
            this.SaveDataSignal.Dispatch();
            return true;
        }

        /// <summary>
        /// Reports true only for bundle ids recorded by a successful ConsumePurchase of a one-time
        /// lot, or already present in the inventory list.
        /// </summary>
        public bool IsConsumed(string bundleId)
        {
            List<string> bundlesOwned = this.Inventory.BundlesOwned;
            return bundlesOwned.Contains(bundleId);
        }

        /// <summary>
        /// Runs for the lifetime of the host MonoBehaviour, sending each queued lot to stats in the
        /// order it was bought.
        /// </summary>
        private IEnumerator CheckPurchasedLot()
        {
            while (true)
            {
                // Empties the whole queue in one frame, so a pack bought together with its
                // contents is reported in a single pass.
                while (this._purchasedLots.Count > 0)
                {
                    this.StatsSender.OnShopLotPurchased(this._purchasedLots.Dequeue());
                }
                // Waits 0.2 seconds between passes, so a purchase is reported within about that
                // delay of being queued.
                yield return new WaitForSeconds(0.2f);
            }
        }
    }
}
