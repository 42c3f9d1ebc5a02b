/*
 * Reads and validates the collection achievements table. GetAwards turns each row into a
 * CollectAward keyed by its id, splitting the comma lists of rewards and platform keys. Validate
 * checks the same columns, so a table that passes it parses without errors.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Collection achievements (Achievements.Collect): id, header key, collection id, box
    /// (Standart or Gold), a comma list of rewards per level, and comma lists of the iOS and
    /// Android achievement keys per level.
    /// </summary>
    public class CollectAwardsTable : ConfigTable {
        public Dictionary<string, CollectAward> GetAwards() {
            var awards = new Dictionary<string, CollectAward>();
            for (int row = 0; row < _table.Length; row++) {
                // Spaces and empty items are dropped, so "10, 20,,30" gives [10, 20, 30]; a
                // non-integer item makes int.Parse throw.
                var award = new CollectAward(CellLists.Ints(GetString(row, 4))) {
                    Id = GetString(row, 0),
                    HeaderKey = GetString(row, 1),
                    CollectionId = GetString(row, 2),
                    Box = GetEnum<CollectAward.BoxType>(row, 3),
                    AchievmentKeysIos = CellLists.Strings(GetString(row, 5)),
                    AchievmentKeysAndroid = CellLists.Strings(GetString(row, 6))
                };
                // Dictionary.Add throws on a duplicate id, which Validate rejects through its ids
                // set.
                awards.Add(award.Id, award);
            }
            return awards;
        }

        public override bool Validate() {
            var res = true;
            var ids = new HashSet<string>();
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, v => ValidateString(v) && ids.Add(v));
                res &= Validation(row, 1, ValidateString);
                res &= Validation(row, 2, ValidateString);
                res &= Validation(row, 3, ValidateEnum<CollectAward.BoxType>);
                // At least one integer is required, so an empty reward cell fails.
                res &= Validation(row, 4, CellLists.ValidateInts);
                // The key lists may be empty; only a missing cell fails.
                res &= Validation(row, 5, v => v != null);
                res &= Validation(row, 6, v => v != null);
            }
            return res;
        }
    }
}
