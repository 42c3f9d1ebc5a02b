// Stands in for Facebook.MiniJSON.Json (the JSON reader shipped with the Facebook SDK for Unity):
// Deserialize, done by Newtonsoft.Json. It gives Dictionary<string, object> for objects, List<object>
// for arrays, and string, long, double, bool or null for values; text that is not JSON gives null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    return ToPlain(JToken.ReadFrom(reader));
                }
            }
            catch (JsonException)
            {
                return null;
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
