using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Enums;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// The lots inside packs (Shop.PackItems): id, pack id, lot type, object id, icon and amount.
    /// </summary>
    public class ShopPacksTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateInt);
                res &= Validation(row, 1, ValidateString);
                res &= Validation(row, 2, ValidateEnum<LotType>);
                res &= Validation(row, 3, ValidateString);
                res &= Validation(row, 5, ValidateInt);
            }
            return res;
        }
    }
}
