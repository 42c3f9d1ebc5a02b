using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Each row: a level difficulty name, the speed settings ID it runs at and the score from
    /// which it starts, in rising score order.
    /// </summary>
    public class DifficultyConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, ValidateInt);
                res &= Validation(row, 2, ValidateInt);
            }
            return res;
        }
    }
}
