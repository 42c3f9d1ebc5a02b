/*
 * Validates and reads speed rows, each an int ID and two floats. Process turns them, in table
 * order, into SpeedSettings objects. Duplicate IDs pass Validate and stay as separate entries.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Each row: the speed settings ID, the running speed and the lane switch time.
    /// </summary>
    public class SpeedSettingsConfigTable : ConfigTable {
        /// <summary>
        /// Empty until Process runs; Process swaps in a new list rather than filling this one.
        /// </summary>
        private List<SpeedSettings> _speedSettings = new List<SpeedSettings>();

        public IEnumerable<SpeedSettings> SpeedSettings {
            get { return _speedSettings; }
        }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateInt);
                res &= Validation(row, 1, ValidateFloat);
                res &= Validation(row, 2, ValidateFloat);
            }
            return res;
        }

        public override void Process() {
            // Values are read without further checks, so Process relies on Validate having passed
            // for every row.
            _speedSettings = Enumerable.Range(0, RowsCount)
                .Select(row => new SpeedSettings {
                    ID = GetInt(row, 0),
                    RunningSpeed = GetFloat(row, 1),
                    LaneSwitchTime = GetFloat(row, 2)
                })
                .ToList();
        }
    }
}
