/*
 * Keeps, for each user id, a list of per-gift statuses, each an availability flag plus an optional
 * UTC cooldown end. The data lives in the inherited dictionary, which the base class writes to
 * storage whenever the save flag is set. GiftingStatus turns itself into a compact JSON object
 * with the keys "g", "a" and "c". Save wraps those objects in an outer object built by hand, and
 * Load reads it back with fastJSON, rebuilding each entry through FromJson. A gift counts as
 * available when its flag is set or its cooldown has run out, and the whole-player query requires
 * this of every stored gift. Init fills in missing friend and gift pairs without changing whether
 * a save is pending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using fastJSON;
using RalneVan.Impl;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Models;
using UnityEngine;

namespace Assets.Scripts.Models.FriendGifting
{
    internal class GiftingStatus
    {
        public string GiftId;

        private bool _available;
        private DateTime? _cooldownEndingDate;

        public GiftingStatus()
        { }

        /// <summary>
        /// Returns the seconds left until the cooldown end, clamped at 0, or -1 when no end date is
        /// set; for example, an end 30 s after utcNow gives 30, and any end already past gives 0.
        /// </summary>
        public float GetCooldown(DateTime utcNow)
        {
            return _cooldownEndingDate. HasValue ? Mathf.Max((float)(_cooldownEndingDate. Value - utcNow).TotalSeconds, 0) : -1;
        }

        public void SetCooldownEndingDate(DateTime? cooldownEndingDate)
        {
            _cooldownEndingDate = cooldownEndingDate;
        }

        public bool GetAvailable(DateTime utcNow)
        {
            // Once the end date has passed, GetCooldown returns exactly 0, so the gift becomes
            // available even with the flag false; with no end date (-1) only the flag decides.
            return _available || GetCooldown(utcNow) == 0;
        }

        public void SetAvailable(bool value)
        {
            _available = value;
        }

        /// <summary>
        /// Appends to the caller's builder and returns it, so Save can chain several statuses into
        /// one builder. GiftId is written without escaping, and the bool is lowercased to form a
        /// JSON literal. The "u" format writes the value as it is, so it should already be UTC to
        /// round-trip through FromJson.
        /// </summary>
        public StringBuilder ToJson(StringBuilder sb)
        {
            sb.Append("{")
                .Append("\"g\":")    .Append("\"").Append(GiftId).Append("\",")
                .Append("\"a\":")    .Append(_available.ToString().ToLower());
            if (_cooldownEndingDate.HasValue)
            {
                sb.Append(",\"c\":")  .Append("\"").Append(_cooldownEndingDate.Value.ToString("u")).Append("\"");
            }
            sb.Append("}");
            return sb;
        }

        /// <summary>
        /// A missing "c" key means no cooldown. When present, the value is parsed with the same "u"
        /// pattern, treated as universal, and returned with Kind Utc.
        /// </summary>
        public static GiftingStatus FromJson(Dictionary<string, object> dict)
        {
            return new GiftingStatus
            {
                GiftId = JsonUtils.GetString(dict, "g"),
                _cooldownEndingDate = dict.ContainsKey("c") ? DateTime.ParseExact(JsonUtils.GetString(dict, "c"), "u", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUniversalTime() : (DateTime?)null,
                _available = JsonUtils.GetBool(dict, "a")
            };
        }
    }

    internal class FriendGiftingStatusSaving : SavingDictionary<string, List<GiftingStatus>>
    {
        private const string Key = "Friend_Gifting_Status";

        public FriendGiftingStatusSaving() : base(Key)
        {
        }

        /// <summary>
        /// The pending-save flag is captured first and restored at the end, so the defaults created
        /// here (available, no cooldown) are written only if a save was already due. Existing
        /// entries are never overwritten.
        /// </summary>
        public void Init(IEnumerable<string> fakeFriends, IEnumerable<string> gifts)
        {
            var isNeedToSave = IsNeedToSave;
            foreach (var friend in fakeFriends)
            {
                foreach (var gift in gifts)
                {
                    if (!HasGiftingStatus(friend, gift))
                    {
                        UpdateGiftingStatus(friend, gift, true, null);
                    }
                }
            }
            SetNeedToSave(isNeedToSave);
        }
        
        public bool GetGiftingAvailable(string playerId, DateTime utcNow)
        {
            List<GiftingStatus> giftingStatuses;
            // Returns false for an unknown player, but true for a known player whose list is
            // empty, because All over no items is true.
            return TryGetValue(playerId, out giftingStatuses) && giftingStatuses.All(x => x.GetAvailable(utcNow));
        }
        
        public bool GetGiftingAvailable(string playerId, string giftId, DateTime utcNow)
        {
            List<GiftingStatus> giftingStatuses;
            // If the player has no entry for this gift, Where yields nothing and All returns true,
            // so only an unknown player gives false.
            return TryGetValue(playerId, out giftingStatuses) && giftingStatuses.Where(x => x.GiftId == giftId).All(x => x.GetAvailable(utcNow));
        }

        /// <summary>
        /// Takes the largest non-negative cooldown among the player's gifts; for example, cooldowns
        /// of -1, 12 and 40 give 40. Returns -1 if the player is unknown or no gift has an end
        /// date, while a cooldown of exactly 0 is returned as 0.
        /// </summary>
        public float GetGiftingCooldown(string playerId, DateTime utcNow)
        {
            var result = -1f;
            List<GiftingStatus> giftingStatuses;
            if (TryGetValue(playerId, out giftingStatuses))
            {
                foreach (var giftingStatus in giftingStatuses)
                {
                    var cooldown = giftingStatus.GetCooldown(utcNow);
                    if (cooldown >= 0)
                    {
                        if (result == -1f || cooldown > result)
                        {
                            result = cooldown;
                        }
                    }
                }
            }
            return result;
        }

        public bool HasGiftingStatus(string playerId, string giftId)
        {
            List<GiftingStatus> giftingStatuses;
            return TryGetValue(playerId, out giftingStatuses) && giftingStatuses.Any(x => x.GiftId == giftId);
        }

        /// <summary>
        /// Creates the player's list and the gift entry on demand, then overwrites both fields.
        /// Passing null clears an earlier cooldown end. Every call sets the save flag.
        /// </summary>
        public void UpdateGiftingStatus(string userId, string giftId, bool available, DateTime? cooldownEndingDate)
        {
            List<GiftingStatus> giftingStatuses;
            if (!TryGetValue(userId, out giftingStatuses))
            {
                this[userId] = giftingStatuses = new List<GiftingStatus>();
            }

            var giftingStatus = giftingStatuses.FirstOrDefault(x => x.GiftId == giftId);
            if (giftingStatus == null)
            {
                giftingStatuses.Add(giftingStatus = new GiftingStatus {GiftId = giftId});
            }

            giftingStatus.SetCooldownEndingDate(cooldownEndingDate);
            giftingStatus.SetAvailable(available);
            SetNeedToSave(true);
        }

        public void UpdateGiftingStatus(RalneVan.Gifts.IRecipientStatus status, string giftId, DateTime utcNow)
        {
            // Copies availability and cooldown end from the recipient status into the entry keyed
            // by the status's user id.
            UpdateGiftingStatus(status.UserId, giftId, status.Available, status.CooldownEndingDate);
        } 

        /// <summary>
        /// Clears only the flag and keeps the cooldown end, so GetAvailable can return true again
        /// once that end passes. Unknown friends or gifts are left alone and no save is triggered.
        /// </summary>
        public void ResetGiftingStatus(string friendId, string giftId)
        {
            List<GiftingStatus> giftingStatuses;
            if (TryGetValue(friendId, out giftingStatuses))
            {
                var giftingStatus = giftingStatuses.FirstOrDefault(x => x.GiftId == giftId);
                if (giftingStatus != null)
                {
                    giftingStatus.SetAvailable(false);
                    SetNeedToSave(true);
                }
            }
        }

        public string GetSave()
        {
            // Reads the string stored in PlayerPrefs under Key, or null when nothing is stored.
            return PlayerPrefs.GetString(Key, null);
        }
        /// <summary>
        /// SetData keeps the current data when the string is blank or fails to parse. The flag is
        /// set in either case, so whatever is in memory gets written back.
        /// </summary>
        public void ApplySave(string save)
        {
            SetData(save);
            SetNeedToSave(true);
        }

        /// <summary>
        /// Keeps the local save whenever it is non-blank and takes the given one only otherwise;
        /// entries are not combined.
        /// </summary>
        public string MergeSave(string save)
        {
            var currentSave = GetSave();
            return currentSave.IsNotBlank() ? currentSave : save;
        }

        /// <summary>
        /// Any exception is swallowed. Entries added before a failure stay in the result, and a top
        /// level that is not an object yields an empty dictionary.
        /// </summary>
        protected override Dictionary<string, List<GiftingStatus>> Load(string save)
        {
            var result = new Dictionary<string, List<GiftingStatus>>();

            if (save.IsNotBlank())
            {
                try
                {
                    foreach (var kvp in JSON.Instance.Parse(save) as Dictionary<string, object>)
                    {
                        result[kvp.Key] = ((List<object>) kvp.Value).Cast<Dictionary<string, object>>().Select(x => GiftingStatus.FromJson(x)).ToList();
                    }
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the outer object by hand, with keys unescaped, e.g. {"p1":[{"g":"x","a":true}]}.
        /// An empty or null dictionary gives an empty string, which Load reads back as empty.
        /// </summary>
        protected override string Save(Dictionary<string, List<GiftingStatus>> save)
        {
            if (save == null || save.Count == 0)
            {
                return string.Empty;
            }
            
            var sb = new StringBuilder();
            sb.Append("{");
            var i = 0;
            foreach (var kvp in save)
            {
                var j = 0;
                sb.Append(i++ > 0 ? "," : string.Empty)
                    .Append("\"").Append(kvp.Key).Append("\":[");
                foreach (var status in kvp.Value)
                {
                    status.ToJson(sb.Append(j++ > 0 ? "," : string.Empty));
                }
                sb.Append("]");
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
