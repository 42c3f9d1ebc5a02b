// Stands in for fastJSON's JSON class (the in-tree WELDAZO/src/fastJSON files are parts of the same
// library): ToJSON, ToObject<T> and Parse, with the work handed to Newtonsoft.Json. Parse gives what
// fastJSON gives: Dictionary<string, object> for objects, List<object> for arrays, and string, long,
// double, bool or null for values (strings that look like dates stay strings).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fastJSON
{
    public class JSON
    {
        public static JSON Instance { get; } = new JSON();

        public string ToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public object Parse(string json)
        {
            // No text (a save never written) holds no value.
            if (string.IsNullOrEmpty(json)) return null;
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return ToPlain(JToken.ReadFrom(reader));
            }
        }

        private static object ToPlain(JToken token)
        {
            var obj = token as JObject;
            if (obj != null)
            {
                var dict = new Dictionary<string, object>();
                foreach (var property in obj.Properties())
                {
                    dict[property.Name] = ToPlain(property.Value);
                }
                return dict;
            }
            var array = token as JArray;
            if (array != null)
            {
                var list = new List<object>();
                foreach (var item in array)
                {
                    list.Add(ToPlain(item));
                }
                return list;
            }
            return ((JValue) token).Value;
        }
    }
}
