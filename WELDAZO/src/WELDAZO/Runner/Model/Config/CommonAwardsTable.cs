using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Common achievements (Achievements.Common): id, header key, description key, condition,
    /// then comma lists of the condition counts and rewards per level, the flags Facebook needed,
    /// no partial progress and reset after claim (any text), and comma lists of the iOS and
    /// Android achievement keys per level.
    /// </summary>
    public class CommonAwardsTable : ConfigTable {
        public Dictionary<string, CommonAward> GetAwards() {
            var awards = new Dictionary<string, CommonAward>();
            for (int row = 0; row < _table.Length; row++) {
                var award = new CommonAward(CellLists.Ints(GetString(row, 5))) {
                    Id = GetString(row, 0),
                    HeaderKey = GetString(row, 1),
                    DescriptionKey = GetString(row, 2),
                    Condition = GetEnum<AwardCondition>(row, 3),
                    ConditionCount = CellLists.Ints(GetString(row, 4)),
                    FacebookNeeded = !CellIsEmpty(row, 6),
                    NoPartialProgress = !CellIsEmpty(row, 7),
                    ResetProgressAfterClaim = !CellIsEmpty(row, 8),
                    AchievmentKeysIos = CellLists.Strings(GetString(row, 9)),
                    AchievmentKeysAndroid = CellLists.Strings(GetString(row, 10))
                };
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
                res &= Validation(row, 3, ValidateEnum<AwardCondition>);
                res &= Validation(row, 4, CellLists.ValidateInts);
                res &= Validation(row, 5, CellLists.ValidateInts);
                res &= Validation(row, 9, v => v != null);
                res &= Validation(row, 10, v => v != null);
            }
            return res;
        }
    }
}
