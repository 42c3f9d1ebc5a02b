/*
 * Describes whether a gift can be sent to one recipient, with its values copied once from a Java
 * object into RecipientStatusBase. The explicit interface members only return those stored values.
 */
using System;
using UnityEngine;
using RalneVan.Gifts;
using RalneVan.Gifts.Impl;

namespace RalneVan.Android.Gifts
{
    public class RecipientStatus : RecipientStatusBase, IRecipientStatus
    {
        #region IRecipientStatus implementation

        string IRecipientStatus.UserId
        {
            get
            {
                return UserId;
            }
        }

        bool IRecipientStatus.Available
        {
            get
            {
                return Available;
            }
        }

        DateTime? IRecipientStatus.CooldownEndingDate
        {
            get
            {
                return CooldownEndingDate;
            }
        }

        #endregion

        /// <summary>
        /// The cooldown ending date is read only when the Java side reports one, so otherwise it
        /// stays null. The integer cooldown is passed in either case.
        /// </summary>
        public RecipientStatus(AndroidJavaObject obj) :
            base(
                obj.Call<string>("getUserId"),
                obj.Call<bool>("isAvailable"),
                obj.Call<int>("getCooldown"),
                obj.Call<bool>("hasCooldownEndingDate") ? (DateTime?)AndroidHelper.ConvertDateTime(obj.Call<AndroidJavaObject>("getCooldownEndingDate")) : null)
        {
        }
    }
}
