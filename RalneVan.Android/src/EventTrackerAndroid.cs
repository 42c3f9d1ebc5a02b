/*
 * Forwards analytics events to a Java tracker object. Props are sent in their string form only
 * when they are given, so the Java side receives either the short or the extended call.
 */
using UnityEngine;
using RalneVan.Events;
using RalneVan.IAP;

namespace RalneVan.Android
{
	public class EventTrackerAndroid : IEventTracker
	{
		readonly AndroidJavaObject _tracker;
		
		public EventTrackerAndroid(AndroidJavaObject tracker)
		{
			_tracker = tracker;
		}

		public void StartSession(Props props = null)
		{
			// Null props select the Java overload without the extra string argument, rather than
			// passing a null string.
			if (props == null)
			{
				_tracker.Call("sessionStart");
			}
			else
			{
				_tracker.Call("sessionStart", props.ToString());
			}
		}

		public void PauseSession(Props props = null)
		{
        }

		public void ResumeSession(Props props = null)
		{
        }

		public void TrackCustom(string eventName, Props props)
        {
			// Logs before the Java call, so the event shows in the debug log even if the call
			// throws.
			Log.D("Track custom event \"{0}\": {1}", eventName, props);
			if (props == null)
			{
				_tracker.Call("customEvent", eventName);
			}
			else
			{
				_tracker.Call("customEvent", eventName, props.ToString());
			}
		}

		public void ItemPurchased(string item, string transactionId, float price, string currency, Props props = null)
		{
			Log.D("Item purchased \"{0}\". Transaction: {1}. Price: {2} {3}: {4}", item, transactionId, price, currency, props);
			if (props == null)
			{
				_tracker.Call("itemPurchased", item, transactionId, price, currency);
			}
			else
			{
				_tracker.Call("itemPurchased", item, transactionId, price, currency, props.ToString());
			}
		}

		public void ItemPurchased(IPurchase purchase, Props props = null)
		{
			// Maps the purchase's product id, order id, price and currency onto the detailed
			// overload.
			ItemPurchased(purchase.ProductId, purchase.OrderId, purchase.Price, purchase.Currency, props);
		}

    }
}
