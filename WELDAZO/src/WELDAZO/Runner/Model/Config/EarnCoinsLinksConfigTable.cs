/*
 * Reads the coin link rows into Entry objects exposed through Recources. Validate requires a
 * non-negative coin amount, a numeric shop lot id, and text in the id, URL and both keys, and lets
 * the custom prefab be empty. Process then rebuilds the entry list.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Bonus links that pay coins once (EarnCoinsLinks): link id, URL, coin amount, the id of the
    /// shop lot that stands for it, name key, description key and custom prefab (may be empty).
    /// </summary>
    public class EarnCoinsLinksConfigTable : ConfigTable {
        public class Entry {
            public string id;
            public string link;
            public uint amount;
            public int shopLotId;
            public string nameKey;
            public string descrKey;
            public string customPrefabName;
        }

        /// <summary>
        /// Starts empty, so Recources yields no entries before Process rather than null.
        /// </summary>
        private List<Entry> _entries = new List<Entry>();

        public IEnumerable<Entry> Recources {
            get { return _entries; }
        }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, ValidateString);
                // A negative amount is refused here because Process casts the amount to uint,
                // where -1 would become 4294967295.
                res &= Validation(row, 2, v => ValidateInt(v) && ParseInt(v) >= 0);
                res &= Validation(row, 3, ValidateInt);
                res &= Validation(row, 4, ValidateString);
                res &= Validation(row, 5, ValidateString);
                res &= Validation(row, 6, v => v != null);
            }
            return res;
        }

        public override void Process() {
            // Each call replaces the whole list, so entries from an earlier read do not linger.
            _entries = Enumerable.Range(0, RowsCount)
                .Select(row => new Entry {
                    id = GetString(row, 0),
                    link = GetString(row, 1),
                    amount = (uint)GetInt(row, 2),
                    shopLotId = GetInt(row, 3),
                    nameKey = GetString(row, 4),
                    descrKey = GetString(row, 5),
                    customPrefabName = GetString(row, 6)
                })
                .ToList();
        }
    }
}
