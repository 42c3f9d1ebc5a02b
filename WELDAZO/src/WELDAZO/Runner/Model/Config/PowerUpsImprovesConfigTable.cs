using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Power-up grades (PowerUpsSettings.Improvements): improvement id, power-up id, target
    /// (Force or Duration), grade and value.
    /// </summary>
    public class PowerUpsImprovesConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, ValidateInt);
                res &= Validation(row, 2, ValidateEnum<ImprovementTarget>);
                res &= Validation(row, 3, ValidateInt);
                res &= Validation(row, 4, ValidateFloat);
            }
            return res;
        }
    }
}
