using System;
using System.Reflection;
using RalneVan;
using UnityEngine;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Sdk
{
    /// <summary>
    /// A purchase through SdkMain.IAP with the game's IAP controller as the store's listener.
    /// </summary>
    [Collection("Unity player")]
    public class PurchaseThroughIAPControllerTests
    {
        [Fact]
        public void A_purchase_cancelled_in_the_dialog_reaches_the_game_as_cancelled()
        {
            var cancelled = new ShopLotPurchaseCancelled();
            var failed = new ShopLotPurchaseFailed();
            bool wasCancelled = false, wasFailed = false;
            cancelled.AddListener(lot => wasCancelled = true);
            failed.AddListener(lot => wasFailed = true);
            var controller = new IAPController
            {
                Shop = new ShopController(),
                ShopLotPurchaseCancelled = cancelled,
                ShopLotPurchaseFailed = failed,
                ViewManager = Blank<IRootUIViewManager>.Create(),
                StatsSender = new StatsSender
                {
                    GameState = Blank<IGameState>.Create(),
                    Inventory = Blank<IInventory>.Create(),
                    ProgressManager = Blank<IProgressManager>.Create()
                }
            };
            PurchaseTests.StartStore(controller);

            SdkMain.IAP.MakePurchase(SdkMain.IAP.GetProductById("test.coins1"));
            PurchaseTests.Press("Cancel");
            controller.DispatchWaitingActions().MoveNext();

            Assert.True(wasCancelled);
            Assert.False(wasFailed);
        }

        /// <summary>
        /// The services the controller reports to, answering nothing: a view asked for is a new
        /// blank one, any other value is its default.
        /// </summary>
        public class Blank<T> : DispatchProxy
        {
            public static T Create()
            {
                return DispatchProxy.Create<T, Blank<T>>();
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                var type = method.ReturnType;
                if (typeof(Component).IsAssignableFrom(type)) { return new GameObject(type.Name).AddComponent(type); }
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
