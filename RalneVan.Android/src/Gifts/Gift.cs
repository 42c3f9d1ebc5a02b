/*
 * Wraps a gift read from a Java object. Every field is copied into GiftBase once, and the Java
 * sender is turned into an IUser by the user provider the caller supplies. The explicit IGift and
 * IJsonable members only forward to the base class values.
 */
using System;
using RalneVan.Users;
using RalneVan.Gifts.Impl;
using UnityEngine;

namespace RalneVan.Android.Gifts
{
    sealed class Gift : GiftBase, RalneVan.Gifts.IGift, RalneVan.Impl.IJsonable
    {
        /// <summary>
        /// Reads the gift once; its sender goes through the user provider, so a gift without one
        /// has a null sender.
        /// </summary>
        public Gift(AndroidJavaObject obj, Users.UserProvider userProvider)
            : base(obj.Call<string>("getId"),
                   obj.Call<string>("getBundleId"),
                   userProvider(obj.Call<AndroidJavaObject>("getSender")),
                   AndroidHelper.ConvertDateTime(obj.Call<AndroidJavaObject>("getSendingTime")),
                   obj.Call<string>("getPayload"))
        {
        }

        #region IGift implementation

        string RalneVan.Gifts.IGift.Id
        {
            get
            {
                return Id;
            }
        }

        string RalneVan.Gifts.IGift.BundleId
        {
            get
            {
                return BundleId;
            }
        }

        IUser RalneVan.Gifts.IGift.Sender
        {
            get
            {
                return Sender;
            }
        }

        DateTime RalneVan.Gifts.IGift.SendingTime
        {
            get
            {
                return SendingTime;
            }
        }

        string RalneVan.Gifts.IGift.Payload
        {
            get
            {
                return Payload;
            }
        }

        /// <summary>
        /// Calls the class's own ToJSON, which comes from GiftBase because the class declares no
        /// ToJSON of its own.
        /// </summary>
        string RalneVan.Impl.IJsonable.ToJSON()
        {
            return ToJSON();
        }

        #endregion
    }
}
