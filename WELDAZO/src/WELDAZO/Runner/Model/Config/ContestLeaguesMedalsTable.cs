/*
 * Builds medal descriptions from rows with id, priority, sprite, prefab, name color and title.
 * ReadMedalInfo reads one row and returns null when any getter throws ConfigValidationException.
 * ReadMedalsInfo yields the rows that read. Validate checks every row and reports failure only
 * after going through all of them.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Contests;

namespace WELDAZO.Runner.Model.Config {
    public class ContestLeaguesMedalsTable : ConfigTable {
        private static readonly int IdCol = CI('A');
        private static readonly int SpriteCol = CI('C');
        private static readonly int PrefabCol = CI('D');
        private static readonly int PriorityCol = CI('B');
        private static readonly int NameColorCol = CI('E');
        private static readonly int TitleCol = CI('F');

        /// <summary>
        /// The query is lazy, so each enumeration reads every row again and drops the rows that
        /// fail.
        /// </summary>
        public IEnumerable<ContestLeagueMedalInfo> ReadMedalsInfo() {
            return Enumerable.Range(0, RowsCount)
                .Select(row => ReadMedalInfo(row))
                .Where(x => x != null);
        }


        public ContestLeagueMedalInfo ReadMedalInfo(int row) {
            try {
                var title = GetString(row, TitleCol);
                var color = GetColor(row, NameColorCol);
                return new ContestLeagueMedalInfo(
                    GetString(row, IdCol),
                    GetInt(row, PriorityCol),
                    GetString(row, SpriteCol),
                    GetString(row, PrefabCol), title, color);
            }
            catch (ConfigValidationException) {
            }

            return null;
        }

        public override bool Validate() {
            var res = true;

            // The title column isn't checked here, so a row whose title fails to read still passes
            // yet is dropped by ReadMedalInfo.
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, IdCol, ValidateID);
                res &= Validation(row, PriorityCol, ValidateInt);
                res &= Validation(row, SpriteCol, ValidateString);
                res &= Validation(row, PrefabCol, ValidateString);
                res &= Validation(row, NameColorCol, ValidateColor);
            }

            return res;
        }
    }
}
