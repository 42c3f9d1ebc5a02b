using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Ranks (ProgressPath.Ranks), in order: rank number, the run multiplier it gives and the comma
    /// list of its quest ids (the mission set to finish for the next rank).
    /// </summary>
    public class RankConfigTable : ConfigTable {
        public class Entry {
            public int rank;
            public int multiplier;
            public int[] questIds;
        }

        private List<Entry> _ranks = new List<Entry>();

        public IList<Entry> Ranks {
            get { return _ranks; }
        }

        public override bool Validate() {
            var res = _table.Length > 0;
            if (!res) {
                OnValidationFailed(0, 0, "no rank");
            }
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateInt);
                res &= Validation(row, 1, ValidateInt);
                res &= Validation(row, 2, CellLists.ValidateInts);
            }
            return res;
        }

        public override void Process() {
            _ranks = Enumerable.Range(0, RowsCount)
                .Select(row => new Entry {
                    rank = GetInt(row, 0),
                    multiplier = GetInt(row, 1),
                    questIds = CellLists.Ints(GetString(row, 2))
                })
                .ToList();
        }
    }
}
