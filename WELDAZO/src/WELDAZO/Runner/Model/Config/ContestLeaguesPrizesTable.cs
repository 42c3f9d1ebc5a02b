/*
 * Reads league prize rows: event id, period, league id, up to three reward lot ids in columns 3 to
 * 5, and an optional medal id in column 6. ReadLeagueInfo parses a row, logs the reason and
 * returns null when a required cell is missing, and stores rows that read in _info. Validate needs
 * at least seven cells in each row, so extra columns are allowed, and it stops at the first row
 * that can't be read.
 */
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Contests;
using UnityEngine;

namespace WELDAZO.Runner.Model.Config {
    class ContestLeaguesPrizesTable : ConfigTable {
        private ContestLeaguePrizesInfo[] _info;

        private const int ColumnCount = 7;

        public ContestLeaguePrizesInfo ReadLeagueInfo(int row) {
            // A row that already parsed is served from _info; a row that failed stays null there
            // and is parsed again on the next call.
            if (_info != null && _info[row] != null) {
                return _info[row];
            }
            _info = new ContestLeaguePrizesInfo[_table.Length];
            var ret = new ContestLeaguePrizesInfo();
            ret.EventID = _table[row][0];
            if (string.IsNullOrEmpty(ret.EventID)) {
                Debug.LogError("Event ID not set! Row: " + row);
                return null;
            }
            try {
                ret.Period = GetInt(row, 1);
            }
            catch (ConfigValidationException ve) {
                Debug.LogWarning("Period not set! Row: " + row + " Error: " + ve.Message);
                return null;
            }
            try {
                ret.LeagueID = GetInt(row, 2);
            }
            catch (ConfigValidationException ve) {
                Debug.LogWarning("League ID not set! Row: " + row + " Error: " + ve.Message);
                return null;
            }
            try {
                // Lot cells that fail ValidateInt are skipped rather than failing the row, so a
                // row may hold zero to three lots.
                if (ValidateInt(_table[row][3])) {
                    ret.RewardLots.Add(GetInt(row, 3));
                }
                if (ValidateInt(_table[row][4])) {
                    ret.RewardLots.Add(GetInt(row, 4));
                }
                if (ValidateInt(_table[row][5])) {
                    ret.RewardLots.Add(GetInt(row, 5));
                }
            }
            catch (ConfigValidationException ve) {
                Debug.LogWarning("Impossible error row: " + row + " Error: " + ve);
            }
            try {
                // An empty medal cell gives a null MedalID, not an error.
                ret.MedalID = CellIsEmpty(row, 6) ? null : GetString(row, 6);
            }
            catch (ConfigValidationException ve) {
                Debug.LogError(ve);
                return null;
            }
            // A league with no lots is kept and only gets a warning.
            if (ret.RewardLots.Count == 0) {
                Debug.LogWarning("No rewards for league with id = " + ret.LeagueID + "! Row: " + row);
            }
            _info[row] = ret;
            return ret;
        }

        public override bool Validate() {
            for (int i = 0; i < _table.Length; i++) {
                if (_table[i].Length < ColumnCount) {
                    Debug.LogError("Row " + i + " has length: " + _table[i].Length + ", but should be " + ColumnCount);
                    return false;
                }

                var info = ReadLeagueInfo(i);
                if (info == null) {
                    Debug.LogError("Can't read contest info from row " + i);
                    return false;
                }
            }


            return true;
        }
    }
}
