using System.Collections.Generic;
using RalneVan.IAP;

namespace RalneVan.Default.IAP
{
    /// <summary>
    /// A product of the test store, as the store would describe it.
    /// </summary>
    internal class Product : IProduct
    {
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string LocalPrice { get; set; }
        public bool IsConsumable { get; set; }
        public string Currency { get; set; }
        public float Price { get; set; }
        public IDictionary<string, string> Content { get; set; }

        public override string ToString()
        {
            return Identifier + " (" + LocalPrice + ")";
        }
    }
}
