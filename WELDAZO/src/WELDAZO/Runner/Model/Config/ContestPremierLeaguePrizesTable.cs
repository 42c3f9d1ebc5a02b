/*
 * Reads the premier league prize rows into one ContestPremierLeaguePrizesInfo: each row becomes a
 * PremierLeaguePrizes that is passed to AddRewardLots with the row's event id. Validate first
 * reports rows that are too short, then checks the id, the period, the places and the optional
 * reward lot cells.
 */
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Contests;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Premier league prizes (Events.Final_Rewards): event id, period (-1 for any), the first and
    /// last place of the range, up to three reward lot ids and an optional medal id.
    /// </summary>
    public class ContestPremierLeaguePrizesTable : ConfigTable {
        /// <summary>
        /// Covers columns 0 to 7, the last being the medal id.
        /// </summary>
        private const int ColumnCount = 8;

        public ContestPremierLeaguePrizesInfo ReadLeagueInfo() {
            var info = new ContestPremierLeaguePrizesInfo();
            for (int row = 0; row < _table.Length; row++) {
                var prize = new PremierLeaguePrizes {
                    Period = GetInt(row, 1),
                    PlacesFrom = GetInt(row, 2),
                    PlacesTo = GetInt(row, 3),
                    MedalID = CellIsEmpty(row, 7) ? null : GetString(row, 7)
                };
                // Empty reward cells are skipped and the rest keep column order: cells "12", ""
                // and "7" give lots 12 then 7.
                for (int col = 4; col <= 6; col++) {
                    if (!CellIsEmpty(row, col)) {
                        prize.RewardLots.Add(GetInt(row, col));
                    }
                }
                info.AddRewardLots(GetString(row, 0), prize);
            }
            return info;
        }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                if (_table[row].Length < ColumnCount) {
                    // The failure points at the first missing cell, so a row of 6 cells is
                    // reported at column 6. The continue keeps the column checks off cells the row
                    // lacks.
                    OnValidationFailed(row, _table[row].Length, "the row has " + _table[row].Length + " cells, " + ColumnCount + " are needed");
                    res = false;
                    continue;
                }
                res &= Validation(row, 0, ValidateString);
                for (int col = 1; col <= 3; col++) {
                    res &= Validation(row, col, ValidateInt);
                }
                for (int col = 4; col <= 6; col++) {
                    res &= Validation(row, col, v => v == string.Empty || ValidateInt(v));
                }
            }
            return res;
        }
    }
}
