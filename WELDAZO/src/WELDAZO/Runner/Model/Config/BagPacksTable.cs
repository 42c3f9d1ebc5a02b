using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// The box counts offered after a bag opening (SpecialOffers.Bags), one per row; the opening
    /// view shows three.
    /// </summary>
    public class BagPacksTable : ConfigTable {
        private const int OffersCount = 3;

        public int[] ReadBagPacks() {
            return Enumerable.Range(0, RowsCount).Select(row => GetInt(row, 0)).ToArray();
        }

        public override bool Validate() {
            var res = _table.Length >= OffersCount;
            if (!res) {
                OnValidationFailed(_table.Length, 0, OffersCount + " rows are needed");
            }
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, v => ValidateInt(v) && ParseInt(v) > 0);
            }
            return res;
        }
    }
}
