using RalneVan.IAP;

namespace RalneVan.Default.IAP
{
    /// <summary>
    /// A purchase the test store made, priced as its product.
    /// </summary>
    internal class Purchase : IPurchase
    {
        public Purchase(string orderId, IProduct product)
        {
            OrderId = orderId;
            ProductId = product.Identifier;
            Price = product.Price;
            Currency = product.Currency;
        }

        public string OrderId { get; private set; }
        public string ProductId { get; private set; }
        public float Price { get; private set; }
        public string Currency { get; private set; }
    }
}
