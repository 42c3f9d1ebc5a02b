using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Quests (ProgressPath.Quests): id, action, count, name pattern, power-up pattern, then the
    /// flags in one run, without crash and shielded (any text), seconds, and a comma list of
    /// lanes (empty for any lane). A quest's text key is "MISSION" and its id.
    /// </summary>
    public class QuestsConfigTable : ConfigTable {
        private Dictionary<int, QuestInfo> _quests = new Dictionary<int, QuestInfo>();

        /// <summary>
        /// Fresh conditions by quest id; clone one before counting it down.
        /// </summary>
        public IDictionary<int, QuestInfo> Quests {
            get { return _quests; }
        }

        public override bool Validate() {
            var res = true;
            var ids = new HashSet<string>();
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, v => ValidateInt(v) && ids.Add(v));
                res &= Validation(row, 1, ValidateEnum<GameAction>);
                res &= Validation(row, 2, ValidateInt);
                res &= Validation(row, 8, v => v == string.Empty || ValidateInt(v));
                res &= Validation(row, 9, v => v == string.Empty || CellLists.ValidateInts(v));
            }
            return res;
        }

        public override void Process() {
            _quests = new Dictionary<int, QuestInfo>();
            for (int row = 0; row < RowsCount; row++) {
                var count = GetInt(row, 2);
                _quests.Add(GetInt(row, 0), new QuestInfo {
                    ActionMask = GetEnum<GameAction>(row, 1),
                    StartCount = count,
                    Count = count,
                    NameMask = new QuestNamePattern(GetString(row, 3)),
                    PowerupTypeMask = new QuestNamePattern(GetString(row, 4)),
                    InOneRun = !CellIsEmpty(row, 5),
                    WithoutCrash = !CellIsEmpty(row, 6),
                    IsShielded = !CellIsEmpty(row, 7),
                    Seconds = CellIsEmpty(row, 8) ? 0 : GetInt(row, 8),
                    Lanes = CellLists.Ints(GetString(row, 9)).ToList()
                });
            }
        }
    }
}
