namespace RalneVan.IAP {
    public interface IPurchaseListener {

        /// <summary>
        /// Exactly one of these outcome callbacks reports the result of a MakePurchase call.
        /// </summary>
        void OnPurchaseCancelled(IProduct product);

        void OnPurchaseFailed(IProduct product, string errorMessage);

        /// <summary>
        /// Reported separately from OnPurchaseFailed, which carries an error message.
        /// </summary>
        void OnPurchaseValidationFailed(IProduct product);

        /// <summary>
        /// Occurs when a user purchases an item
        /// </summary>
        void OnPurchaseSucceeded(IProduct product, IPurchase purchase);

        /// <summary>
        /// Occurs when a purchase is restored by a user
        /// </summary>
        void OnPurchaseRestored(IProduct product, IPurchase purchase);

        /// <summary>
        /// Ends a RestorePurchases run after any OnPurchaseRestored calls; OnRestoreFailed ends it
        /// otherwise.
        /// </summary>
        void OnRestoreFinishedSuccessfully();

        void OnRestoreFailed(string errorMessage);
    }
}
