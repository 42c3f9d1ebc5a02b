// Stands in for the store (billing) and the maker's purchase server: no store takes payment here. A
// purchase opens the editor's test-purchase dialog (PurchaseMenu); Cancel reports a cancelled purchase
// and Buy a failed one (unpaid), unless a test's own call has set StorePaid. The products are the
// game's own: the lots of its shop table that carry a store bundle id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RalneVan.IAP;
using UnityEngine;

namespace RalneVan.Default.IAP
{
    internal class InAppPurchaseManagerDefault : IInAppPurchaseManager, IPurchaseMenuListener
    {
        /// <summary>
        /// The game's shop table (Resources), the one its ShopController reads.
        /// </summary>
        private const string ShopTablePath = "Config/Generated/Shop.Shop.csv";

        /// <summary>
        /// Whether the test store takes payment. Only the tests set it (InternalsVisibleTo); nothing
        /// in a run does.
        /// </summary>
        internal static bool StorePaid;

        private IProduct[] _products;
        private IPurchaseListener _purchaseListener;

        /// <summary>
        /// Non-consumables bought from the test store, for as long as the program runs.
        /// </summary>
        private readonly Dictionary<string, IPurchase> _ownedNonConsumables = new Dictionary<string, IPurchase>();

        public bool PurchaseInProgress { get; private set; }

        public ITask Init(string publicKey, IPurchaseListener purchaseListener)
        {
            return Init(publicKey, InAppFlowScheme.SCHEME_1, purchaseListener);
        }

        public ITask Init(string publicKey, InAppFlowScheme flowScheme, IPurchaseListener purchaseListener)
        {
            _purchaseListener = purchaseListener;
            var task = new BasicTask();
            task.Action = () => MessageQueue.Instance.PostAction(() =>
            {
                _products = LoadProducts();
                Log.D("Test store: " + _products.Length + " products");
                task.FinishSuccessfully();
            });
            return task.Start();
        }

        public IProduct[] GetProducts()
        {
            return _products ?? new IProduct[0];
        }

        public IProduct GetProductById(string productId)
        {
            return GetProducts().FirstOrDefault(p => p.Identifier == productId);
        }

        public IProduct[] GetPurchasedNonConsumables()
        {
            return GetProducts().Where(p => _ownedNonConsumables.ContainsKey(p.Identifier)).ToArray();
        }

        public void MakePurchase(IProduct product)
        {
            // As on a device, a second purchase while one runs is logged and dropped.
            if (PurchaseInProgress)
            {
                Log.E("Purchase already started");
                return;
            }
            PurchaseInProgress = true;
            PurchaseMenu.CreatePurchaseMenu(product, this);
        }

        public void RestorePurchases()
        {
            MessageQueue.Instance.PostAction(() =>
            {
                foreach (var owned in _ownedNonConsumables.Values.ToList())
                {
                    _purchaseListener.OnPurchaseRestored(GetProductById(owned.ProductId), owned);
                }
                _purchaseListener.OnRestoreFinishedSuccessfully();
            });
        }

        public void FinishPurchase(IPurchase purchase)
        {
            if (purchase != null)
            {
                Log.D("Finish purchase of " + purchase.ProductId + "; order id: " + purchase.OrderId);
            }
        }

        #region IPurchaseMenuListener: the buttons of the test-purchase dialog

        void IPurchaseMenuListener.PurchaseCancelled(IProduct product)
        {
            PurchaseInProgress = false;
            _purchaseListener.OnPurchaseCancelled(product);
        }

        void IPurchaseMenuListener.PurchaseSucceeded(IProduct product)
        {
            PurchaseInProgress = false;
            if (!StorePaid)
            {
                _purchaseListener.OnPurchaseFailed(product, "Payment declined: no store takes payment here");
                return;
            }
            var purchase = new Purchase(Guid.NewGuid().ToString("N"), product);
            if (!product.IsConsumable)
            {
                _ownedNonConsumables[product.Identifier] = purchase;
            }
            _purchaseListener.OnPurchaseSucceeded(product, purchase);
        }

        #endregion

        /// <summary>
        /// One product per lot with a bundle id (columns by header name): a lot bought once
        /// (Disposable) is a non-consumable. None when the table is missing.
        /// </summary>
        private static IProduct[] LoadProducts()
        {
            var table = Resources.Load<TextAsset>(ShopTablePath);
            if (table == null)
            {
                Log.W("No shop table at " + ShopTablePath + ": the test store has no products");
                return new IProduct[0];
            }
            var lines = table.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length == 0) { return new IProduct[0]; }
            var header = lines[0].Split(',').Select(h => h.Trim()).ToList();
            int bundle = header.IndexOf("BundleID"), price = header.IndexOf("Price"), name = header.IndexOf("NameKey"),
                description = header.IndexOf("DescrKey"), disposable = header.IndexOf("Disposable");
            var products = new List<IProduct>();
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split(',');
                Func<int, string> cell = i => i >= 0 && i < cells.Length ? cells[i].Trim() : "";
                var id = cell(bundle);
                if (id.Length == 0 || products.Any(p => p.Identifier == id)) { continue; }
                float value;
                float.TryParse(cell(price), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                products.Add(new Product
                {
                    Identifier = id,
                    Title = cell(name),
                    Description = cell(description),
                    Price = value,
                    Currency = "USD",
                    LocalPrice = "$" + value.ToString("0.00", CultureInfo.InvariantCulture),
                    IsConsumable = cell(disposable).Length == 0,
                    Content = new Dictionary<string, string>()
                });
            }
            return products.ToArray();
        }
    }
}
