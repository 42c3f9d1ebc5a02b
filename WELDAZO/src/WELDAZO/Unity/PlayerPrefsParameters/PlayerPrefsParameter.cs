using System;
using UnityEngine;

namespace WELDAZO.Unity.PlayerPrefsParameters
{
    /// <summary>
    /// One value kept in PlayerPrefs under a key: every read and write goes to PlayerPrefs.
    /// Made by PlayerPrefsParameters.Create*, which supply how the value is stored. A key never
    /// written reads as the type's default (0, null, DateTime.MinValue, TimeSpan.Zero).
    /// </summary>
    public class PlayerPrefsParameter<T>
    {
        private readonly string _key;
        private readonly Func<string, T> _read;
        private readonly Action<string, T> _write;

        public PlayerPrefsParameter(string key, Func<string, T> read, Action<string, T> write)
        {
            _key = key;
            _read = read;
            _write = write;
        }

        public T Value
        {
            get { return HasAnyData ? _read(_key) : default(T); }
            set { _write(_key, value); }
        }

        public bool HasAnyData
        {
            get { return PlayerPrefs.HasKey(_key); }
        }

        public void DeleteData()
        {
            PlayerPrefs.DeleteKey(_key);
        }

        public static explicit operator T(PlayerPrefsParameter<T> parameter)
        {
            return parameter.Value;
        }
    }
}
