using System;
using System.Globalization;
using UnityEngine;

namespace WELDAZO.Unity.PlayerPrefsParameters
{
    public static class PlayerPrefsParameters
    {
        public static PlayerPrefsParameter<int> CreateInt(string key)
        {
            return new PlayerPrefsParameter<int>(key, PlayerPrefs.GetInt, PlayerPrefs.SetInt);
        }

        public static PlayerPrefsParameter<string> CreateString(string key)
        {
            return new PlayerPrefsParameter<string>(key, PlayerPrefs.GetString, PlayerPrefs.SetString);
        }

        /// <summary>
        /// Stored as DateTime.ToBinary, so the kind (local or UTC) comes back as it was written.
        /// </summary>
        public static PlayerPrefsParameter<DateTime> CreateDateTime(string key)
        {
            return new PlayerPrefsParameter<DateTime>(key,
                k => DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(k), CultureInfo.InvariantCulture)),
                (k, v) => PlayerPrefs.SetString(k, v.ToBinary().ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Stored as the TimeSpan's text, the form a cloud save carries and restores into the key.
        /// </summary>
        public static PlayerPrefsParameter<TimeSpan> CreateTimeSpan(string key)
        {
            return new PlayerPrefsParameter<TimeSpan>(key,
                k => TimeSpan.Parse(PlayerPrefs.GetString(k), CultureInfo.InvariantCulture),
                (k, v) => PlayerPrefs.SetString(k, v.ToString()));
        }
    }
}
