using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Bag drop tables (DropRate.drop_rate): the track prefab, the full prefab and the bag id, then
    /// pairs of item and weight up to the first empty item.
    /// </summary>
    public class GiftsRateConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, ValidateString);
                res &= Validation(row, 2, ValidateString);
                res &= Validation(row, 3, ValidateString);
                for (int col = 3; col < _table[row].Length && !CellIsEmpty(row, col); col += 2) {
                    res &= Validation(row, col + 1, ValidateInt);
                }
            }
            return res;
        }
    }
}
