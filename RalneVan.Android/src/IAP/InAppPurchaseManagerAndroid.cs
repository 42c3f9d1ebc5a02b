/*
 * Drives in-app purchases through a Java manager. Init stores the listener, converts the flow
 * scheme to its Java enum and passes a purchase listener proxy that also receives this manager.
 * MakePurchase only starts the Java flow on the UI thread and sets PurchaseInProgress. Nothing in
 * this class resets that flag; its internal setter lets other code in the assembly do so. Product
 * lists are converted from Java arrays, and the full catalogue is cached after the first read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RalneVan.IAP;

namespace RalneVan.Android.IAP
{
    class InAppPurchaseManagerAndroid : IInAppPurchaseManager
    {
        readonly AndroidJavaObject _manager;
        /// <summary>
        /// Null until the first GetProducts call fills it, after which later calls return the same
        /// array.
        /// </summary>
        IProduct[] _products;
        /// <summary>
        /// Set by Init; RestorePurchases reports to it.
        /// </summary>
        IPurchaseListener _purchaseListener;

        public InAppPurchaseManagerAndroid(AndroidJavaObject manager)
        {
            Log.D("InAppPurchaseManagerAndroid created");
            _manager = manager;
        }

        public bool PurchaseInProgress { get; internal set; }

        public ITask Init(string publicKey, IPurchaseListener purchaseListener)
        {
            // SCHEME_1 is the flow used when the caller picks none.
            return Init(publicKey, InAppFlowScheme.SCHEME_1, purchaseListener);
        }

        public ITask Init(string publicKey, InAppFlowScheme flowScheme, IPurchaseListener purchaseListener)
        {
            Log.D("InAppPurchaseManagerAndroid calling init");

            _purchaseListener = purchaseListener;
            // The flow scheme is converted when Init is called, not when the task runs.
            var flowSchemeAndroid = AndroidHelper.ToAndroidEnum<InAppFlowScheme>("net.ralnevan.androidsdk.inapp.InAppFlowScheme", flowScheme);

            var task = new AsyncTask
            {
                Action = t =>
                {
                    _manager.Call("init", publicKey, flowSchemeAndroid,
                        new PurchaseListenerProxy(purchaseListener, this), new AsyncTaskListenerProxy(t));
                }
            }.Start();

            return task;
        }

        public IProduct[] GetProducts()
        {
            if (_products == null)
            {
                using (var j = _manager.Call<AndroidJavaObject>("getProducts"))
                {
                    _products = ProductsFromJavaObjects(j);
                    return ProductsFromJavaObjects(j);
                }
            }
            return _products;
        }

        public IProduct[] GetPurchasedNonConsumables()
        {
            using (var j = _manager.Call<AndroidJavaObject>("getPurchasedNonConsumables"))
            {
                return ProductsFromJavaObjects(j);
            }
        }

        public IProduct GetProductById(string productId)
        {
            var produtcts = GetProducts();
                
            return produtcts.FirstOrDefault(p => p.Identifier == productId);
        }

        public void MakePurchase(IProduct product)
        {
            // A second purchase while one is pending is logged and dropped rather than queued, so
            // only one flow is active at a time.
            if (PurchaseInProgress)
            {
                Log.E("Purchase already started");
                return;
            }
            Log.D("InAppPurchaseManagerAndroid calling launchPurchaseFlow");
            PurchaseInProgress = true;
            SdkAndroid.RunOnUiThread(() =>
                {
                    // The product must be the Android Product type so that its Java object can be
                    // handed to the flow.
                    _manager.Call("launchPurchaseFlow", ((Product)product).AndroidJavaObject, "");
                });
        }

        public void RestorePurchases()
        {
            // Posted to the message queue, so the listener is called later rather than inside this
            // call.
            MessageQueue.Instance.PostAction(() =>
                {
                    _purchaseListener.OnRestoreFinishedSuccessfully();
                });
        }

        public void FinishPurchase(IPurchase purchase)
        {
			// A null purchase is ignored. Otherwise the purchase must be the Android Purchase type
			// so its Java object can be passed on.
			if (purchase != null)
			{
				Log.D("Calling finishPurchase for " + purchase.ProductId + "; order id: " + purchase.OrderId);
				_manager.Call("finishPurchase", ((Purchase)purchase).AndroidJavaObject);
			}
        }

        public static IProduct[] ProductsFromJavaObjects(AndroidJavaObject obj)
        {
            // A null Java reference yields an empty array, so callers get an empty list of
            // products instead of null.
            if (obj.GetRawObject() == IntPtr.Zero)
            {
                Log.D("No products received");
                return new IProduct[0];
            }
            else
            {
                AndroidJavaObject[] objA = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(obj.GetRawObject());
                Log.D("Received: " + objA.Length + " products");
                var list = new List<IProduct>();
                foreach (var o in objA)
                {
                    list.Add(Product.FromJavaObject(o));
                }
                return list.ToArray();
            }
        }
    }
}
