/*
 * Reads league rows of event id, league id, name key and an integer color into
 * ContestLeagueConfigInfo. ReadLeagueInfo returns null and logs when any of the four is missing or
 * not a number, and it keeps rows that read in _info. Validate needs at least four cells in each
 * row and stops at the first row that can't be read.
 */
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Contests;
using UnityEngine;

namespace WELDAZO.Runner.Model.Config {
    class ContestLeaguesTable : ConfigTable {
        private ContestLeagueConfigInfo[] _info;
        private const int ColumnCount = 4;

        public ContestLeagueConfigInfo ReadLeagueInfo(int row) {
            // A cached row is returned as is; rows that failed are never stored, so they are
            // parsed again on each call.
            if (_info != null && _info[row] != null) {
                return _info[row];
            }
            _info = new ContestLeagueConfigInfo[_table.Length];
            var ret = new ContestLeagueConfigInfo();
            ret.EventID = _table[row][0];
            if (string.IsNullOrEmpty(ret.EventID)) {
                Debug.LogError("Event ID not set! Row: " + row);
                return null;
            }
            try {
                ret.LeagueID = GetInt(row, 1);
            }
            catch (ConfigValidationException ve) {
                Debug.LogWarning("League ID not set! Row: " + row + " Error: " + ve.Message);
                return null;
            }
            // The name key is stored as text and must not be empty.
            ret.Name_Key = _table[row][2];
            if (string.IsNullOrEmpty(ret.Name_Key)) {
                Debug.LogError("Lesague name not set! Row: " + row);
                return null;
            }
            try {
                // The color must read as an int, and a failure there turns the whole row into
                // null.
                ret.Color = GetInt(row, 3);
            }
            catch (ConfigValidationException ve) {
                Debug.LogWarning("League color not set! Row: " + row + " Error: " + ve.Message);
                return null;
            }
            _info[row] = ret;
            return ret;
        }

        public override bool Validate() {
            // The width check and the parse run row by row, so the first bad row ends validation
            // and later rows aren't checked.
            for (int i = 0; i < _table.Length; i++) {
                if (_table[i].Length < ColumnCount) {
                    Debug.LogError("Row " + i + " has length: " + _table[i].Length + ", but should be " + ColumnCount);
                    return false;
                }

                var rewardInfo = ReadLeagueInfo(i);
                if (rewardInfo == null) {
                    Debug.LogError("Can't read contest info from row " + i);
                    return false;
                }
            }

            return true;
        }
    }
}
