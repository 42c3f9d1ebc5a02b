/*
 * Receives Java purchase-listener callbacks and clears the manager's in-progress flag. It converts
 * the Java arguments into C# objects and returns a deferred action that forwards the result to the
 * IPurchaseListener. Unknown method names yield null.
 */
using System;
using JetBrains.Annotations;
using RalneVan.IAP;
using UnityEngine;

namespace RalneVan.Android.IAP
{
	internal class PurchaseListenerProxy : RalneVanJavaProxy
	{
		private readonly IPurchaseListener _listener;
		private readonly InAppPurchaseManagerAndroid _purchaseManager;

		public PurchaseListenerProxy([NotNull] IPurchaseListener listener, InAppPurchaseManagerAndroid purchaseManager)
			: base("net.ralnevan.androidsdk.inapp.PurchaseListener", true)
		{
			_listener = listener;
			_purchaseManager = purchaseManager;
		}

		protected override Action GetCallback(string methodName, AndroidJavaObject[] javaArgs)
		{
			// The flag is cleared on every callback, including unrecognised ones, before any
			// argument is read.
			_purchaseManager.PurchaseInProgress = false;

			IProduct product = Product.FromJavaObject(javaArgs[0]);
			// Once its values are copied into a C# object, the Java reference is removed from the
			// array; slot 1 gets the same treatment for successful purchases.
			javaArgs[0] = null;

			switch (methodName)
			{
				case "onPurchaseCancelled":
					return () => _listener.OnPurchaseCancelled(product);

				case "onPurchaseFailed":
					string error = javaArgs[1].Call<string>("toString");
					return () => _listener.OnPurchaseFailed(product, error);

				case "onPurchaseValidationFailed":
					return () => _listener.OnPurchaseValidationFailed(product);

				case "onPurchaseSucceeded":
					IPurchase purchase = Purchase.FromJavaObject(javaArgs[1]);
					javaArgs[1] = null;
					return () => _listener.OnPurchaseSucceeded(product, purchase);
			}

			return null;
		}
	}
}
