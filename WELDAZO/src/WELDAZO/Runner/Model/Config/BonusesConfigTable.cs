using System;
using System.Collections.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Bonuses;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Bonuses (Bonuses.bonuses), read by header name: ID, BonusType and BonusValue (what the
    /// bonus gives: a power-up type, a bag id, or a prefab name).
    /// </summary>
    public class BonusesConfigTable : ConfigTable {
        public override bool Validate() {
            var idCol = Array.FindIndex(_header, h => h.ToLower() == "id");
            var typeCol = Array.FindIndex(_header, h => h.ToLower() == "bonustype");
            var res = idCol >= 0 && typeCol >= 0;
            if (!res) {
                OnValidationFailed(-1, 0, "the header needs ID and BonusType");
                return false;
            }
            var ids = new HashSet<string>();
            for (int row = 0; row < _table.Length; row++) {
                if (_table[row].Length > _header.Length) {
                    OnValidationFailed(row, _header.Length, "the row is longer than the header");
                    res = false;
                }
                res &= Validation(row, idCol, v => ValidateInt(v) && ids.Add(v));
                res &= Validation(row, typeCol, ValidateEnum<BonusType>);
            }
            return res;
        }
    }
}
