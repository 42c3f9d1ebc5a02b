/*
 * Wraps raw JSON text as read-only metadata: the text is parsed once into a dictionary backing
 * lookups and enumeration, while equality, hashing and ToString use the raw text. Malformed or
 * non-object input gives an empty dictionary after an error log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RalneVan.fastJSON;

namespace RalneVan.Users.Impl
{
    public class Metadata : IEnumerable<KeyValuePair<string, object>>, IMetadata
    {
        private readonly string _rawData;
        private readonly IDictionary<string, object> _innerDictionary;

        public Metadata(string rawData)
        {
            // Null becomes an empty string so hashing and Equals work on a non-null value; parsing
            // still gets the original null and returns an empty dictionary.
            _rawData = rawData ?? "";
            _innerDictionary = CreateDictionary(rawData);
        }

        public object this[string key]
        {
            get { return _innerDictionary[key]; }
        }

        public string RawData
        {
            get { return _rawData; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool ContainsKey(string key)
        {
            return _innerDictionary.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _innerDictionary.GetEnumerator();
        }

        public bool TryGetValue(string key, out object value)
        {
            return _innerDictionary.TryGetValue(key, out value);
        }

        public Dictionary<string, object> CopyToDictionary()
        {
            // Reparses the raw text, so the caller gets a separate dictionary that can be changed
            // without touching this instance.
            return CreateDictionary(_rawData);
        }

        public override bool Equals(object other)
        {
            if (this == other) { return true; }
            var m = other as IMetadata;
            // Comparison is textual: {"a":1} and { "a": 1 } hold the same data yet are unequal.
            return m != null && string.Equals(_rawData, m.RawData);
        }

        public override int GetHashCode()
        {
            return _rawData != null ? _rawData.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return _rawData;
        }

        private Dictionary<string, object> CreateDictionary(string rawData)
        {
            try
            {
                if (!string.IsNullOrEmpty(rawData))
                {
                    // A parse whose result is not a dictionary, such as a top-level array, makes
                    // the cast throw and lands in the catch below.
                    return (Dictionary<string, object>) JSON.Instance.Parse(rawData);
                }
            }
            catch (Exception ex)
            {
                Log.E("Can't parse user meta-data: {0}\nMeta-data: {1}", ex.Message, rawData);
            }
            return new Dictionary<string, object>();
        }
    }
}
