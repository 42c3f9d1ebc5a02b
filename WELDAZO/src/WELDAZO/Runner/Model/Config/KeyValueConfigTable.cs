using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// A table of settings, one per row: the name in column A and its value in column B.
    /// </summary>
    public abstract class KeyValueConfigTable : ConfigTable {
        /// <summary>
        /// Every row needs a name, given once, and a value cell.
        /// </summary>
        public override bool Validate() {
            var res = true;
            var names = new HashSet<string>();
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString) && Validation(row, 0, names.Add);
                res &= Validation(row, 1, v => v != null);
            }
            return res;
        }

        /// <summary>
        /// Checks that the named setting is there and its value passes the validator.
        /// </summary>
        protected bool ValidateSetting(string name, Func<string, bool> validator) {
            var row = FindRow(name);
            if (row < 0) {
                OnValidationFailed(_table.Length, 0, "no setting " + name);
                return false;
            }
            return Validation(row, 1, validator);
        }

        /// <summary>
        /// The row of the named setting, or -1.
        /// </summary>
        protected int FindRow(string name) {
            return _table.ToList().FindIndex(x => x.Length >= 2 && x[0] == name);
        }

        /// <summary>
        /// The value getters throw ConfigValidationException when the setting is missing or
        /// does not parse.
        /// </summary>
        protected string Value(string name) {
            return GetString(RowOf(name), 1);
        }

        protected int IntValue(string name) {
            return GetInt(RowOf(name), 1);
        }

        protected float FloatValue(string name) {
            return GetFloat(RowOf(name), 1);
        }

        private int RowOf(string name) {
            var row = FindRow(name);
            if (row < 0) {
                throw new ConfigValidationException(ReadableName + ": no setting " + name);
            }
            return row;
        }
    }
}
