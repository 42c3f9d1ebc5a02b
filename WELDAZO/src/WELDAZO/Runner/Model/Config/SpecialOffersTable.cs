using System;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Special offers (SpecialOffers.Offers): the offer lot id, the lot it is compared with, the
    /// image, the popular and discount flags (any text) and the new price flag (any text). The
    /// shop hands them out three per offer type, in SpecialOfferType order.
    /// </summary>
    public class SpecialOffersTable : ConfigTable {
        private const int OffersPerType = 3;

        public SpecialOfferInfo[] ReadSpecialOffers() {
            return Enumerable.Range(0, RowsCount)
                .Select(row => new SpecialOfferInfo {
                    LotId = GetInt(row, 0),
                    OldLotId = GetInt(row, 1),
                    ImageSource = GetString(row, 2),
                    IsPopular = !CellIsEmpty(row, 3),
                    IsDiscount = !CellIsEmpty(row, 4),
                    NewPrice = !CellIsEmpty(row, 5)
                })
                .ToArray();
        }

        public override bool Validate() {
            var needed = Enum.GetValues(typeof(SpecialOfferType)).Length * OffersPerType;
            var res = _table.Length >= needed;
            if (!res) {
                OnValidationFailed(_table.Length, 0, needed + " offers are needed");
            }
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateInt);
                res &= Validation(row, 1, ValidateInt);
                res &= Validation(row, 2, ValidateString);
            }
            return res;
        }
    }
}
