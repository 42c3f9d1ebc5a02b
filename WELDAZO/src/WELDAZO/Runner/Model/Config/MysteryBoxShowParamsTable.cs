using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Colours of bag gifts (DropRate.show_params): the item with its two-letter prefix (such as
    /// "I_Money"), the count colour and the name colour.
    /// </summary>
    public class MysteryBoxShowParamsTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, v => v.Length > 2);
                res &= Validation(row, 1, ValidateColor);
                res &= Validation(row, 2, ValidateColor);
            }
            return res;
        }
    }
}
