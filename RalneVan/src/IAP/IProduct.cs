/*
 * A store product with identifier, display texts, local price string, numeric price and currency,
 * a consumable flag and a string-to-string content map.
 */
using System.Collections;
using System.Collections.Generic;

namespace RalneVan.IAP {
    public interface IProduct {

        string Identifier { get; }

        string Title { get; }

        string Description { get; }

        string LocalPrice { get; }

        bool IsConsumable { get; }

        string Currency { get; }

        float Price { get; }

        IDictionary<string, string> Content { get; }
    }
}
