using System.Collections.Generic;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Collections (Collections.Collections), one row per item: collection id, the character
    /// unlock flag (any text, read from the collection's first row), item id and needed count (0
    /// for one, with no limit).
    /// </summary>
    public class CollectionsTable : ConfigTable {
        public Dictionary<string, Collection> GetCollections() {
            var collections = new Dictionary<string, Collection>();
            for (int row = 0; row < _table.Length; row++) {
                var id = GetString(row, 0);
                Collection collection;
                if (!collections.TryGetValue(id, out collection)) {
                    collection = new Collection(id, !CellIsEmpty(row, 1));
                    collections.Add(id, collection);
                }
                collection.AddItemInfo(GetString(row, 2), GetInt(row, 3));
            }
            return collections;
        }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 2, ValidateString);
                res &= Validation(row, 3, ValidateInt);
            }
            return res;
        }
    }
}
