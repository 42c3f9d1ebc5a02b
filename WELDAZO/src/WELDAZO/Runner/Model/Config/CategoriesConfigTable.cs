using System.Collections.Generic;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Character categories (CharactersSettings.Categories): the name characters give and the
    /// category's text key.
    /// </summary>
    public class CategoriesConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            var names = new HashSet<string>();
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, v => ValidateString(v) && names.Add(v));
                res &= Validation(row, 1, ValidateString);
            }
            return res;
        }
    }
}
