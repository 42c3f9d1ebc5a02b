/*
 * Drives SdkMain.IAP through the default platform's store. StartStore writes a shop table into a
 * temporary resources folder, points Player at it and initialises the store with a recording
 * listener. Tests then read the products, buy and restore, or open the dialog twice. Press plays
 * the dialog's buttons by reading its private listener and product fields and calling that
 * listener directly, then destroys the dialog and steps a frame. The static StorePaid switch is
 * set only inside try and reset in finally, because it outlives each test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalneVan;
using RalneVan.Default.IAP;
using RalneVan.IAP;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Sdk
{
    /// <summary>
    /// Purchases through SdkMain.IAP on the Default platform: the test-purchase dialog opens, and
    /// its buttons reach the store's listener (Cancel and an unpaid Buy through the game's shop are
    /// in Shop/ShopTests).
    /// </summary>
    [Collection("Unity player")]
    public class PurchaseTests
    {
        /// <summary>
        /// A shop table as the game ships it: a lot bought once, a consumable lot and a lot paid in
        /// game coins (no bundle id).
        /// </summary>
        private const string ShopTable =
            "ID,Disposable,Section,Type,ObjID,Icon,NameKey,DescrKey,SpecialPrefab,Currency,BundleID,Price,Amount\n" +
            "101,1,Boost1,None,DoubleCoins,icon,SHOP_DOUBLE_COINS,DESCR,,Bucks,test.doublecoins,1.99,1\n" +
            "401,,Bank1,Currency,Gold,icon,SHOP_COINS_1,DESCR,,Bucks,test.coins1,0.99,1000\n" +
            "201,,Boost2,BoostUsage,4,icon,SHOP_SHIELD,DESCR,,Gold,,300,1\n";

        /// <summary>
        /// Records each store callback as a short line in call order, so a test can compare the
        /// whole sequence at once; Purchase keeps the last succeeded purchase for its fields.
        /// </summary>
        private class Listener : IPurchaseListener
        {
            public readonly List<string> Calls = new List<string>();
            public IPurchase Purchase;

            public void OnPurchaseCancelled(IProduct product) { Calls.Add("cancelled " + product.Identifier); }
            public void OnPurchaseFailed(IProduct product, string errorMessage) { Calls.Add("failed " + product.Identifier); }
            public void OnPurchaseValidationFailed(IProduct product) { Calls.Add("validation failed " + product.Identifier); }
            public void OnPurchaseSucceeded(IProduct product, IPurchase purchase) { Calls.Add("bought " + product.Identifier); Purchase = purchase; }
            public void OnPurchaseRestored(IProduct product, IPurchase purchase) { Calls.Add("restored " + product.Identifier); }
            public void OnRestoreFinishedSuccessfully() { Calls.Add("restore finished"); }
            public void OnRestoreFailed(string errorMessage) { Calls.Add("restore failed"); }
        }

        /// <summary>
        /// The store started on the shop table above, with a fresh listener.
        /// </summary>
        private static Listener StartStore()
        {
            var listener = new Listener();
            SdkHost.StartQueue();
            // A new random folder on every call keeps each test's table apart from those of other
            // tests.
            var resources = Path.Combine(Path.GetTempPath(), "WELDAZO-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(resources, "Config", "Generated"));
            // The table goes to Config/Generated/Shop.Shop.csv.txt under the resources path, which
            // is where the store's products come from in these tests.
            File.WriteAllText(Path.Combine(resources, "Config", "Generated", "Shop.Shop.csv.txt"), ShopTable);
            Player.ResourcesPath = resources;
            // One Player.Step after Init gives the queue a frame to finish the init task before
            // its Success is read.
            var init = SdkMain.IAP.Init("", listener);
            Player.Step();
            Assert.True(init.Success);
            return listener;
        }

        /// <summary>
        /// Presses a button of the open test-purchase dialog: the dialog tells its listener about
        /// its product, as its OnGUI does when the button is clicked.
        /// </summary>
        private static void Press(string button)
        {
            var menu = Object.FindObjectOfType<PurchaseMenu>();
            Assert.NotNull(menu);
            // Both values live in private fields, so they are read by reflection; if a field is
            // renamed, GetField returns null and Field fails with a NullReferenceException.
            var listener = (IPurchaseMenuListener)Field(menu, "_listener");
            var product = (IProduct)Field(menu, "_product");
            // Any button name other than "Buy" is treated as Cancel.
            if (button == "Buy") { listener.PurchaseSucceeded(product); }
            else { listener.PurchaseCancelled(product); }
            // Object.Destroy only takes effect at the end of a frame, so the Step lets the dialog
            // go and the queued listener work run.
            Object.Destroy(menu.gameObject);
            Player.Step();
        }

        private static object Field(PurchaseMenu menu, string name)
        {
            return typeof(PurchaseMenu).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        }

        [Fact]
        public void The_store_sells_the_shop_lots_that_carry_a_bundle_id()
        {
            StartStore();

            var products = SdkMain.IAP.GetProducts();

            // Only the two rows that carry a BundleID become products, in table order; row 201 is
            // priced in Gold, has no bundle id and is left out.
            Assert.Equal(new[] { "test.doublecoins", "test.coins1" }, products.Select(p => p.Identifier));
            // Row 101's Disposable of 1 makes it non-consumable, and row 401's empty Disposable
            // makes it consumable.
            Assert.False(SdkMain.IAP.GetProductById("test.doublecoins").IsConsumable);
            Assert.True(SdkMain.IAP.GetProductById("test.coins1").IsConsumable);
            Assert.Equal(0.99f, SdkMain.IAP.GetProductById("test.coins1").Price);
        }

        [Fact]
        public void Buy_from_a_store_the_test_set_to_paid_is_bought_and_restored()
        {
            var listener = StartStore();
            // Without StorePaid, a Buy in the dialog fails, as the coins-pack test in ShopTests
            // shows.
            InAppPurchaseManagerDefault.StorePaid = true;
            try
            {
                SdkMain.IAP.MakePurchase(SdkMain.IAP.GetProductById("test.doublecoins"));
                Press("Buy");
            }
            finally
            {
                InAppPurchaseManagerDefault.StorePaid = false;
            }
            // Restoring reports each bought non-consumable and then one finish call, so the
            // expected sequence has three entries.
            SdkMain.IAP.RestorePurchases();
            Player.Step();

            Assert.Equal(new[] { "bought test.doublecoins", "restored test.doublecoins", "restore finished" }, listener.Calls);
            Assert.Equal("test.doublecoins", listener.Purchase.ProductId);
            // The 1.99 comes from row 101's Price column.
            Assert.Equal(1.99f, listener.Purchase.Price);
            Assert.Equal(new[] { "test.doublecoins" }, SdkMain.IAP.GetPurchasedNonConsumables().Select(p => p.Identifier));
        }

        [Fact]
        public void A_second_purchase_while_the_dialog_is_open_is_dropped()
        {
            var listener = StartStore();

            SdkMain.IAP.MakePurchase(SdkMain.IAP.GetProductById("test.coins1"));
            // This call comes while the first dialog is still open, so only one dialog exists and
            // the cancel names test.coins1 alone.
            SdkMain.IAP.MakePurchase(SdkMain.IAP.GetProductById("test.doublecoins"));
            Assert.Single(Object.FindObjectsOfType<PurchaseMenu>());
            Press("Cancel");

            Assert.Equal(new[] { "cancelled test.coins1" }, listener.Calls);
        }
    }
}
