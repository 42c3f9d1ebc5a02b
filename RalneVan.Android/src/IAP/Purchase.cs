/*
 * Wraps a Java purchase object as an IPurchase. FromJavaObject copies the order, product, price,
 * currency and payload values out of Java once, so later property reads make no JNI calls, while
 * the Java object itself stays reachable through AndroidJavaObject.
 */
using JetBrains.Annotations;
using RalneVan.IAP;
using UnityEngine;

namespace RalneVan.Android.IAP
{
	internal class Purchase: IPurchase
	{
		private AndroidJavaObject _purchase;

		[NotNull]
		public AndroidJavaObject AndroidJavaObject
		{
			get { return _purchase; }
		}

		public string OrderId { get; private set; }

		public string ProductId { get; private set; }

		public float Price { get; private set; }
		
		public string Currency { get; private set; }
		
		private string DeveloperPayload { set; get; }

		[NotNull]
		public static IPurchase FromJavaObject([NotNull]AndroidJavaObject obj)
		{
			// Extract purchase information
			Assert.Is (obj != null);

			// Product details come from a nested Java product object, not from the purchase
			// itself.
			AndroidJavaObject product = obj.Call<AndroidJavaObject>("getProduct");

			Assert.Is (product != null);

			IPurchase res = new Purchase
			{
				_purchase = obj,
				OrderId = obj.Call<string>("getOrderId"),
				ProductId = product.Call<string>("getProductId"),
				Currency = product.Call<string>("getCurrency"),
				Price = product.Call<float>("getPrice"),
				DeveloperPayload = obj.Call<string>("getDeveloperPayload")
			};

			return res;
		}
	}
}
