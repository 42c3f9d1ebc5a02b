/*
 * In-app purchase API: initialisation, returned as a task, takes a public key, a listener and
 * optionally a flow scheme; products can then be listed, bought, restored and finished.
 */
using UnityEngine;

namespace RalneVan.IAP {
    /// <summary>
    /// Main API for performing in-app operations
    /// </summary>
    public interface IInAppPurchaseManager {

        bool PurchaseInProgress { get; }

        /// <summary>
        /// The other overload also takes an InAppFlowScheme.
        /// </summary>
        ITask Init(string publicKey, IPurchaseListener purchaseListener);

        ITask Init(string publicKey, InAppFlowScheme flowScheme, IPurchaseListener purchaseListener);

        IProduct[] GetProducts();

        IProduct GetProductById(string productId);

        IProduct[] GetPurchasedNonConsumables();

        void MakePurchase(IProduct product);

        void RestorePurchases();

        void FinishPurchase(IPurchase purchase);
    }
}
