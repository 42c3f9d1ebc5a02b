using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// HUD countdowns (PowerUpsSettings.Hud): power-up id, icon and colour as "r,g,b" from 0 to
    /// 255.
    /// </summary>
    public class PowerUpsHudConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateInt);
                res &= Validation(row, 1, ValidateString);
                res &= Validation(row, 2, RgbCell.Validate);
            }
            return res;
        }
    }
}
