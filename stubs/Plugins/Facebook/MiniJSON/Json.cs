// Stands in for Facebook.MiniJSON.Json (the JSON reader shipped with the Facebook SDK for Unity):
// Deserialize, read as fastJSON's stand-in Parse reads (Dictionary<string, object> for objects, List<object>
// for arrays, and string, long, double, bool or null for values); text that is not JSON gives null.
using Newtonsoft.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try
            {
                return fastJSON.JSON.Instance.Parse(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
