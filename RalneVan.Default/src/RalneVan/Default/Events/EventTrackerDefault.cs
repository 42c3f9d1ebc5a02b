// Stands in for the maker's analytics server: the events the game tracks are written to the SDK's log.
using RalneVan.Events;
using RalneVan.IAP;

namespace RalneVan.Default.Events
{
    /// <summary>
    /// Each method only writes one debug line to the SDK log, so no call depends on another; for
    /// example, a pause or a resume needs no session started before it.
    /// </summary>
    internal class EventTrackerDefault : IEventTracker
    {
        public void StartSession(Props props)
        {
            Log.D("Event: session started " + props);
        }

        public void PauseSession(Props props)
        {
            Log.D("Event: session paused " + props);
        }

        public void ResumeSession(Props props)
        {
            Log.D("Event: session resumed " + props);
        }

        public void TrackCustom(string eventName, Props props)
        {
            Log.D("Event: " + eventName + " " + props);
        }

        public void ItemPurchased(string productId, string orderId, float price, string currency, Props props)
        {
            Log.D("Event: purchased " + productId + " (order " + orderId + ") for " + price + " " + currency + " " + props);
        }

        /// <summary>
        /// Unpacks the purchase into the four-argument overload, so both overloads log the same
        /// line; e.g. product gems, order A1 and 0.99 USD give "Event: purchased gems (order A1)
        /// for 0.99 USD " followed by the props.
        /// </summary>
        public void ItemPurchased(IPurchase purchase, Props props)
        {
            ItemPurchased(purchase.ProductId, purchase.OrderId, purchase.Price, purchase.Currency, props);
        }
    }
}
