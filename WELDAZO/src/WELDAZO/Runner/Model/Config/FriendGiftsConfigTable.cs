/*
 * Holds the gift draw weights by gift name. After Validate checks each name and integer weight,
 * Process replaces the starting empty map with one built from the rows.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Gifts friends send (FriendGifting.GiftList): the gift (a TimeRewardType name) and its weight in a draw.
    /// </summary>
    public class FriendGiftsConfigTable : ConfigTable {
        private Dictionary<string, int> _gifts = new Dictionary<string, int>();

        public IDictionary<string, int> Gifts {
            get { return _gifts; }
        }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, ValidateInt);
            }
            return res;
        }

        public override void Process() {
            // If a gift name appears on two rows, ToDictionary throws ArgumentException.
            _gifts = Enumerable.Range(0, RowsCount).ToDictionary(row => GetString(row, 0), row => GetInt(row, 1));
        }
    }
}
