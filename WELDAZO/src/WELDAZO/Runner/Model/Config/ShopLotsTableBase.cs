using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Enums;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Shop lot rows: id, disposable flag (any text), section, lot type, object id, icon, name
    /// key, description key, special prefab, currency, bundle id, price and amount.
    /// </summary>
    public abstract class ShopLotsTableBase : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateInt);
                res &= Validation(row, 2, ValidateEnum<ShopSection>);
                res &= Validation(row, 3, ValidateEnum<LotType>);
                res &= Validation(row, 9, ValidateEnum<Currency>);
                res &= Validation(row, 11, ValidateFloat);
                res &= Validation(row, 12, ValidateInt);
            }
            return res;
        }
    }
}
