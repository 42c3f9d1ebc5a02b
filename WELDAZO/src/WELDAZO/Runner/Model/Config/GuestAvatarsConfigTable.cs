/*
 * Lists the guest avatar names from the first column. Validate fails an empty table and reports it
 * at row 0, column 0.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Avatars a guest account may get (GuestAvatars), one per row.
    /// </summary>
    public class GuestAvatarsConfigTable : ConfigTable {
        public IEnumerable<string> Avatars() {
            // ToList copies the names, so the result is not re-read from the table when it is
            // enumerated.
            return _table.Select(row => row[0]).ToList();
        }

        public override bool Validate() {
            var res = _table.Length > 0;
            if (!res) {
                OnValidationFailed(0, 0, "no avatar");
            }
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
            }
            return res;
        }
    }
}
