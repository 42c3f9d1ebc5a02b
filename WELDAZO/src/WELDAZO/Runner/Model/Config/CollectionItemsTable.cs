/*
 * Turns the collection item rows into items keyed by their id. Validate checks the id, prefab,
 * sprite and name key with ValidateString and lets the additional info be empty.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Collection items (Collections.Items): id, prefab, sprite, additional info and name key.
    /// </summary>
    public class CollectionItemsTable : ConfigTable {
        public Dictionary<string, CollectionItem> GetItems() {
            var items = new Dictionary<string, CollectionItem>();
            for (int row = 0; row < _table.Length; row++) {
                var item = new CollectionItem {
                    Id = GetString(row, 0),
                    PrefabName = GetString(row, 1),
                    SpriteName = GetString(row, 2),
                    AdditionalInfo = GetString(row, 3),
                    NameKey = GetString(row, 4)
                };
                // If an id appears twice, Dictionary.Add throws ArgumentException. Validate
                // reports such a row.
                items.Add(item.Id, item);
            }
            return items;
        }

        public override bool Validate() {
            var res = true;
            var ids = new HashSet<string>();
            for (int row = 0; row < _table.Length; row++) {
                // ids.Add runs only when ValidateString passes, and it returns false for an id
                // already seen, so a repeated id fails its row.
                res &= Validation(row, 0, v => ValidateString(v) && ids.Add(v));
                res &= Validation(row, 1, ValidateString);
                res &= Validation(row, 2, ValidateString);
                res &= Validation(row, 3, v => v != null);
                res &= Validation(row, 4, ValidateString);
            }
            return res;
        }
    }
}
