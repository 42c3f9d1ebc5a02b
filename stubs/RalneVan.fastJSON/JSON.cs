// Stand-in for fastJSON's JSON class, the copy the SDK keeps under the namespace RalneVan.fastJSON
// (only its Getters.cs is in the tree). Only Parse is called; the parsing is handed to
// Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalneVan.fastJSON
{
    internal sealed class JSON
    {
        public static JSON Instance { get; } = new JSON();

        /// <summary>
        /// Gives plain values: an object becomes Dictionary&lt;string, object&gt;, an array
        /// List&lt;object&gt;, and a number long or double; strings stay strings, dates included.
        /// Malformed text throws.
        /// </summary>
        public object Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return ToValue(JToken.ReadFrom(reader));
            }
        }

        private static object ToValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var property in (JObject) token)
                    {
                        dict[property.Key] = ToValue(property.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray) token)
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                default:
                    return ((JValue) token).Value;
            }
        }
    }
}
