/*
 * Stores a map from string to DateTime under a fixed key and converts it with fastJSON in both
 * directions. An empty save loads as an empty map, and an empty map saves as an empty string.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using fastJSON;
using UnityEngine;

namespace WELDAZO.Runner.Models
{
    public class FakeGiftingProgressSaving : SavingDictionary<string, DateTime>
    {
        public FakeGiftingProgressSaving() : base("FriendGiftingControllerFakeGiftingProgress")
        { }

        protected override Dictionary<string, DateTime> Load(string save)
        {
            if (string.IsNullOrEmpty(save))
            {
                return new Dictionary<string, DateTime>();
            }

            return JSON.Instance.ToObject<Dictionary<string, DateTime>>(save);
        }

        protected override string Save(Dictionary<string, DateTime> save)
        {
            return (save == null || save.Count == 0) ? string.Empty : JSON.Instance.ToJSON(save);
        }
    }
}
