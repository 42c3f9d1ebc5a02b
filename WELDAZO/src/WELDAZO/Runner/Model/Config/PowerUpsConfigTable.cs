/*
 * Checks each row of the power-up table column by column: an int id, three enum names and a prefab
 * cell. `&=` does not short-circuit, so every cell is checked even after an earlier one fails.
 */
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Power-ups (PowerUpsSettings.Powerups): id, type, effect set, life time and prefab.
    /// </summary>
    public class PowerUpsConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateInt);
                res &= Validation(row, 1, ValidateEnum<PowerupType>);
                res &= Validation(row, 2, ValidateEnum<EffectSet>);
                res &= Validation(row, 3, ValidateEnum<PowerupLifeTime>);
                // Only a null cell fails here; an empty prefab cell passes.
                res &= Validation(row, 4, v => v != null);
            }
            return res;
        }
    }
}
