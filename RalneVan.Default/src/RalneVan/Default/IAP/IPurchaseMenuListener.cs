/*
 * Receives the confirmation window's outcome, cancelled or bought, for the product shown.
 */
using RalneVan.IAP;

namespace RalneVan.Default.IAP
{
    internal interface IPurchaseMenuListener
    {
        void PurchaseCancelled(IProduct product);
        void PurchaseSucceeded(IProduct product);
    }
}
