/*
 * Reads two-column rows into the clover count needed and the lot id of a contest reward.
 * ReadRewardInfo parses one row, logs the cell that fails and returns null. Validate requires
 * exactly two cells in each row and stops at the first row that can't be read.
 */
using System;
using WELDAZO.Generic.Config;
using UnityEngine;

namespace WELDAZO.Runner.Model.Config {
    class ContestCloverRewardTable : ConfigTable {
        private const int ColumnCount = 2;

        public Contests.ContestCloverRewardInfo ReadRewardInfo(int row) {
            var ret = new Contests.ContestCloverRewardInfo();

            try {
                // int.Parse throws on empty, non-numeric or out-of-range text, and any exception
                // here turns the row into null.
                ret.NeededCloverCount = int.Parse(_table[row][0]);
            }
            catch (Exception) {
                Debug.LogError("Can't parse score count from " + _table[row][0] + ". Row: " + row);
                return null;
            }

            try {
                ret.LotId = int.Parse(_table[row][1]);
            }
            catch (Exception) {
                Debug.LogError("Can't parse lot type from " + _table[row][1] + ". Row: " + row);
                return null;
            }

            return ret;
        }

        /// <summary>
        /// Validation parses every row only to check it, and it returns false on the first bad row
        /// without checking later rows.
        /// </summary>
        public override bool Validate() {
            for (int i = 0; i < _table.Length; i++) {
                if (_table[i].Length != ColumnCount) {
                    Debug.LogError("Row " + i + " has length: " + _table[i].Length + ", but should be " + ColumnCount);
                    return false;
                }

                var rewardInfo = ReadRewardInfo(i);
                if (rewardInfo == null) {
                    Debug.LogError("Can't read contest info from row " + i);
                    return false;
                }
            }


            return true;
        }
    }
}
