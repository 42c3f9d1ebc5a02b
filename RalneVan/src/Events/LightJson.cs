/*
 * Turns a sequence of string-keyed pairs into a JSON object string. ToJson handles a null
 * sequence, WritePairs wraps the comma-joined pairs in braces, and PairToJson writes each key in
 * quotes followed by the value from ObjectToJson. ObjectToJson picks an encoding from the value's
 * runtime type, and it recurses back through WritePairs or PairToJson for nested pairs.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace RalneVan.Events
{
    internal class LightJson
    {

        public static string ToJson (IEnumerable<KeyValuePair<string, object>> eventParams)
        {
            // A null sequence yields null, not "{}"; an empty sequence yields "{}".
            if (eventParams == null) {
                return null;
            }
            return WritePairs(eventParams);
        }

        private static string WritePairs (IEnumerable<KeyValuePair<string, object>> eventParams)
        {
            return "{" + string.Join(",", eventParams.Select(p => PairToJson(p)).ToArray()) + "}";
        }

        private static string PairToJson (KeyValuePair<string, object> pair)
        {
            return '\"' + pair.Key + "\":" + ObjectToJson(pair.Value);
        }

        private static string ObjectToJson (object obj)
        {
            if (obj == null) {
                return "null";
            }
            if (obj is string) {
                return '\"' + obj.ToString().Replace("\"", "\\\"") + '\"';
            }
            if (obj is char || obj is DateTime) {
                // DateTime uses the parameterless ToString, so its text follows the current
                // culture.
                return '\"' + obj.ToString() + '\"';
            }
            if (obj is bool) {
                return ((bool)obj) ? "true" : "false";
            }
            if (IsNumber(obj)) {
                return obj.ToString();
            }
            // This test must come before the IEnumerable test, and it wraps a single pair as a
            // one-key object, e.g. {"a":1}.
            if (obj is KeyValuePair<string, object>) {
                return '{' + PairToJson((KeyValuePair<string, object>)obj) + '}';
            }
            // A Dictionary<string, object> matches here and becomes a nested object; other
            // collections fall through to the quoted ToString below.
            var nestedPairs = obj as IEnumerable<KeyValuePair<string, object>>;
            if (nestedPairs != null) {
                return WritePairs(nestedPairs);
            }
            return "\"" + obj.ToString().Replace("\"", "\\\"") + "\"";
        }

        private static bool IsNumber (object value)
        {
            return value is sbyte
            || value is byte
            || value is short
            || value is ushort
            || value is int
            || value is uint
            || value is long
            || value is ulong
            || value is float
            || value is double
            || value is decimal;
        }
    }

}
