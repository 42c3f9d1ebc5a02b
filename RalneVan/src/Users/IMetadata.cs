/*
 * String-keyed metadata lookup with enumeration, a raw data string and a copy to Dictionary.
 */
using System.Collections.Generic;

namespace RalneVan.Users {
	public interface IMetadata : IEnumerable<KeyValuePair<string, object>> {
		object this[string key] { get; }

		string RawData { get; }

		bool ContainsKey(string key);

		bool TryGetValue(string key, out object value);

		Dictionary<string, object> CopyToDictionary();
	}
}
