/*
 * Validates and reads the scooter table. Validate needs at least one row and a name and prefab in
 * each row. Process turns the rows, in table order, into Entry objects that Entries exposes.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// The scooters (Scooters.Scooters): name and prefab; the first row is the default scooter.
    /// </summary>
    public class ScootersConfigTable : ConfigTable {
        public class Entry {
            public string name;
            public string prefab;
        }

        private List<Entry> _entries = new List<Entry>();

        public IEnumerable<Entry> Entries {
            get { return _entries; }
        }

        public override bool Validate() {
            // An empty table fails at row 0, column 0; the loop below then runs zero times.
            var res = _table.Length > 0;
            if (!res) {
                OnValidationFailed(0, 0, "no scooter");
            }
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, ValidateString);
            }
            return res;
        }

        /// <summary>
        /// The list is replaced, not appended to, so processing twice still leaves one entry per
        /// row.
        /// </summary>
        public override void Process() {
            _entries = Enumerable.Range(0, RowsCount)
                .Select(row => new Entry { name = GetString(row, 0), prefab = GetString(row, 1) })
                .ToList();
        }
    }
}
