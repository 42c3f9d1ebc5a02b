/*
 * Provides two listener proxies that turn Java query results into managed collections. Gifts
 * arrive as a Java collection that is turned into an array and wrapped in Gift objects through the
 * shared user provider. Recipient statuses arrive as a Java list wrapped in RecipientStatus
 * objects. Each proxy passes its Java listener interface name to the base constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalneVan.Gifts;

namespace RalneVan.Android.Gifts
{
    #region GiftsRequestProxy

    class GiftsRequestProxy : AsyncTaskListenerProxy<IEnumerable<IGift>>
    {
        readonly Users.UserProvider _userProvider;

        public GiftsRequestProxy(Users.UserProvider userProvider, Action<IEnumerable<IGift>> onSuccess, Action<string> onFail) : base(onSuccess, onFail, "net.ralnevan.androidsdk.gifts.GiftsQueryListener")
        {
            _userProvider = userProvider;
        }

        protected override IEnumerable<IGift> Convert(AndroidJavaObject obj)
        {
            // Calls toArray on the Java result so the array conversion helper can walk it.
            var objA = obj.Call<AndroidJavaObject>("toArray");
            return objA.ConvertArray(j => new Gift(j, _userProvider));
        }
    }

    #endregion

    #region RecipientsStatusRequestProxy

    class RecipientsStatusRequestProxy : AsyncTaskListenerProxy<IEnumerable<IRecipientStatus>>
    {
        public RecipientsStatusRequestProxy(Action<IEnumerable<IRecipientStatus>> onSuccess, Action<string> onFail) : base(onSuccess, onFail, "net.ralnevan.androidsdk.gifts.RecipientsStatusQueryListener")
        {
        }
            
        protected override IEnumerable<IRecipientStatus> Convert(AndroidJavaObject obj)
        {
            var result = obj.ConvertList(j => new RecipientStatus(j));
            // The joined dump is built only when verbose logging is on, so normal runs skip
            // formatting every status.
            if (Log.Threshold <= LogLevel.Verbose)
            {
                Log.V("Recipients status (on C# proxy side):\n{0}", string.Join(",\n", result.Select(x => x.ToString()).ToArray()));
            }
            return result;
        }
    }

    #endregion
}
