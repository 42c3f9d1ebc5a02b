/*
 * Converts leaderboard scores to compact JSON with one-letter keys and reads them back with
 * fastJSON. Writing emits uid, name, score and rank for each entry. Reading also accepts a player
 * flag and an avatar timestamp, and fills any missing optional field with a default. Null entries,
 * non-object items and unparseable numbers are skipped or replaced by defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JetBrains.Annotations;
using RalneVan.Leaderboards;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Utility;


namespace WELDAZO.Runner.Controllers {

     internal sealed class JsonLeaderboardSerializer {

        private const string KUid   ="u";
        private const string KName  ="n";
        private const string KRank  ="r";
        private const string KScore ="s";
        private const string KPlayer="p";
        private const string KTimestamp = "t";

        #region  Serialization

        /// <summary>
        /// Null entries are left out of the array.
        /// </summary>
        public static string SerializeEntries(IEnumerable<IScore> entries) {
            var sb = new StringBuilder();
            sb.Append('[');
            foreach (var entry in entries) {
                if (entry == null) continue;
                
                SerializeEntry(entry, sb).Append(',');
            }
            sb.Append(']');
            return sb.ToString();
        }


        public static string SerializeEntry([NotNull] IScore entry) 
            => SerializeEntry(entry, new StringBuilder()).ToString();


        /// <summary>
        /// Writes into the caller's builder and returns it so SerializeEntries can chain the
        /// separator. Only u, n, s and r are written, so p and t read back as their defaults. The
        /// score is cast to int before writing.
        /// </summary>
        private static StringBuilder SerializeEntry(IScore entry, StringBuilder sb) {
            sb.Append('{');
            
            AddValue(sb, KUid  , entry.Player.Id);
            AddValue(sb, KName , entry.Player.GetName(true));
            AddValue(sb, KScore, (int) entry.Value);
            AddValue(sb, KRank , entry.Rank);

            sb.Append('}');
            return sb;
        }

        #endregion


        #region Deserialization

        /// <summary>
        /// An iterator, so parsing happens on first enumeration and again on every new enumeration.
        /// Text that doesn't parse to a JSON array yields nothing, and items that aren't objects
        /// are skipped.
        /// </summary>
        public static IEnumerable<IScore> DeserializeEntries(string data) {
            var array = fastJSON.JSON.Instance.Parse(data) as List<object>;
            if (array == null) yield break;

            foreach (var entry in array) {
                var entryJson = entry as Dictionary<string, object>;
                if (entryJson == null) continue;
                
                var score = DeserializeEntry(entryJson);
                if (score != null) yield return score;
            }
        }
        
        
        /// <summary>
        /// A blank string, or JSON that isn't an object, gives null.
        /// </summary>
        public static IScore DeserializeEntry(string str) 
            => DeserializeEntry(str.IsNotBlank() ? fastJSON.JSON.Instance.Parse(str) as Dictionary<string, object> : null);

        /// <summary>
        /// A missing uid or name is logged as an error, but an entry is still returned with null in
        /// that field. Defaults: score -1, rank 1, IsPlayer false unless p is a nonzero integer,
        /// and DateTime.FromBinary(0) when t is missing.
        /// </summary>
        private static IScore DeserializeEntry(Dictionary<string, object> json) {
            if (json == null) return null;
            
            return new MutableLeaderboardEntry {
                PlayerUid  = GetString(json, KUid, mandatory: true),
                PlayerName = GetString(json, KName, mandatory: true),
                Value      = GetInt(json, KScore, mandatory: false, @default: -1),
                Rank       = GetInt(json, KRank , mandatory: false, @default:  1),
                IsPlayer   = GetInt(json, KPlayer, mandatory: false, @default: 0) != 0,
                AvatarTimestamp = DateTime.FromBinary(GetLong(json, KTimestamp, mandatory: false, @default: 0))
            };
        }
        #endregion


        #region  Implementation

        private static void AddValue(StringBuilder sb, string name, string value) {
            // The value is escaped so that quotes, backslashes and control characters stay valid JSON.
            sb.Append('"').Append(name).Append('"').Append(':').Append('"');
            AppendEscaped(sb, value);
            sb.Append('"').Append(',');
        }

        private static void AppendEscaped(StringBuilder sb, string value) {
            if (value == null) return;
            foreach (var c in value) {
                if (c == '"') sb.Append("\\\"");
                else if (c == '\\') sb.Append("\\\\");
                else if (c < ' ') sb.Append("\\u").Append(((int) c).ToString("x4"));
                else sb.Append(c);
            }
        }



        /// <summary>
        /// Numbers are written bare, without quotes.
        /// </summary>
        private static void AddValue(StringBuilder sb, string name, int value) {
            sb.Append('"').Append(name).Append('"').Append(':').Append(value).Append(',');
        }
        
        private static void AddValue(StringBuilder sb, string name, long value) {
            sb.Append('"').Append(name).Append('"').Append(':').Append(value).Append(',');
        }


        /// <summary>
        /// Any non-null value is turned into text with ToString, so a numeric uid reads back as its
        /// digits.
        /// </summary>
        private static string GetString(Dictionary<string, object> json, string name, bool mandatory, string @default = null) {
            object value;
            if (json != null && json.TryGetValue(name, out value) && value != null) {
                return value.ToString();
            }
            
            if (mandatory) Dependencies.Logger.Error(new ArgumentException("Mandatory field is missing: " + name));

            return @default;
        }


        /// <summary>
        /// Parses the value's text, so both JSON numbers and numeric strings work. Text such as
        /// 12.5, or a number beyond int range, throws inside the try and falls back to the default.
        /// </summary>
        private static int GetInt(Dictionary<string, object> json, string name, bool mandatory, int @default = 0) {
            object value;
            if (json != null && json.TryGetValue(name, out value) && value != null) {
                try {
                    return int.Parse(value.ToString());
                }
                catch (Exception) {
                    // ignored
                }
            }
            
            if (mandatory) Dependencies.Logger.Error(new ArgumentException("Mandatory field is missing or has unexpected type: " + name));

            return @default;
        }


        /// <summary>
        /// Works like GetInt over the long range; the default is declared as int and widened to
        /// long.
        /// </summary>
        private static long GetLong(Dictionary<string, object> json, string name, bool mandatory, int @default = 0) {
            object value;
            if (json != null && json.TryGetValue(name, out value) && value != null) {
                try {
                    return long.Parse(value.ToString());
                }
                catch (Exception) {
                    // ignored
                }
            }
            
            if (mandatory) Dependencies.Logger.Error(new ArgumentException("Mandatory field is missing or has unexpected type: " + name));

            return @default;
        }
        
        #endregion
    }
}
