/*
 * Stores a map from string to string under a fixed key and converts it with fastJSON in both
 * directions. An empty save loads as an empty map, and an empty map saves as an empty string,
 * which the base class skips on load.
 */
using System.Collections.Generic;
using RalneVan.Impl;
using RalneVan.Users;
using fastJSON;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Models
{
    public class ReceivedFriendGiftsSaving : SavingDictionary<string, string>
    {
        public ReceivedFriendGiftsSaving() : base("Received_Friends_Gifts_Saving")
        { }

        protected override Dictionary<string, string> Load(string save)
        {
            if (string.IsNullOrEmpty(save))
            {
                return new Dictionary<string, string>();
            }

            return JSON.Instance.ToObject<Dictionary<string, string>>(save);
        }

        protected override string Save(Dictionary<string, string> save)
        {
            return (save == null || save.Count == 0) ? string.Empty : JSON.Instance.ToJSON(save);
        }
    }
}
