using System.Globalization;
using System.Linq;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Lists written in one cell, split by commas (per-level values, quest ids, lanes).
    /// </summary>
    internal static class CellLists {
        public static int[] Ints(string cell) {
            return Strings(cell).Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Spaces around the items are dropped; an empty cell gives no items.
        /// </summary>
        public static string[] Strings(string cell) {
            return cell.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
        }

        public static bool ValidateInts(string cell) {
            int value;
            var items = Strings(cell);
            return items.Length > 0 && items.All(v => int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out value));
        }
    }
}
