using System.Collections.Generic;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Bonus groups (Bonuses.groups): the header is "Name" and then bonus ids; each row is a group
    /// name and, under a bonus id, that bonus's weight in the group (empty when the group lacks
    /// it).
    /// </summary>
    public class BonusGroupsConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int col = 1; col < _header.Length; col++) {
                if (!ValidateInt(_header[col])) {
                    OnValidationFailed(-1, col, "'" + _header[col] + "' is not a bonus id");
                    res = false;
                }
            }
            var names = new HashSet<string>();
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, v => ValidateString(v) && names.Add(v));
                for (int col = 1; col < _table[row].Length; col++) {
                    res &= Validation(row, col, v => v == string.Empty || ValidateInt(v));
                }
            }
            return res;
        }
    }
}
