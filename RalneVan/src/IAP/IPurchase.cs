namespace RalneVan.IAP {

    /// <summary>
    /// Representation of purchase of some product. Can contains additional data (e.g. receipt)
    /// </summary>
    public interface IPurchase {

        string OrderId { get; }

        string ProductId { get; }

        /// <summary>
        /// Matches the product's price and currency at the time of purchase.
        /// </summary>
        float Price { get; }

        string Currency { get; }
    }
}
