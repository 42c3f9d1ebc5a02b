/*
 * Turns rows of contest id, checkpoint number and time into, for each contest, a read-only list of
 * times ordered by checkpoint number. Validate checks that each row has exactly three cells that
 * read as string, int and float. Process then groups the rows by contest, sorts them and replaces
 * the lookup, which the indexer and ContestsCheckPoints read. Until Process has run, both readers
 * see an empty lookup.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using UnityEngine;

namespace WELDAZO.Runner.Model.Config {
    public class ContestCheckPointsTable : ConfigTable {
        private Dictionary<string, ReadOnlyCollection<float>> _timings =
            new Dictionary<string, ReadOnlyCollection<float>>();

        private const int ColumnCount = 3;

        /// <summary>
        /// Returns null when the contest id has no checkpoints, because TryGetValue leaves res at
        /// its default; a null id makes the dictionary throw.
        /// </summary>
        public ReadOnlyCollection<float> this[string contestId] {
            get {
                ReadOnlyCollection<float> res = null;
                _timings.TryGetValue(contestId, out res);
                return res;
            }
        }

        public Dictionary<string, ReadOnlyCollection<float>> ContestsCheckPoints {
            // Hands out a new dictionary so callers can't change the lookup, but it shares the
            // same read-only lists.
            get { return new Dictionary<string, ReadOnlyCollection<float>>(_timings); }
        }

        public override bool Validate() {
            var res = true;

            for (int i = 0; i < _table.Length; i++) {
                if (_table[i].Length != ColumnCount) {
                    Debug.LogError("Row " + i + " has length: " + _table[i].Length + ", but should be " + ColumnCount);
                    // A row with the wrong width stops validation at once, while bad cells only
                    // clear res, so every remaining cell is still checked.
                    return false;
                }

                for (int j = 0; j < ColumnCount; j++) {
                    var strVal = _table[i][j];

                    switch (j) {
                        case 0:
                            res &= ValidateString(strVal);
                            break;
                        case 1:
                            res &= ValidateInt(strVal);
                            break;
                        case 2:
                            res &= ValidateFloat(strVal);
                            break;
                    }
                }
            }

            return res;
        }

        public override void Process() {
            var allPoints = new List<Tuple<string, int, float>>();
            for (int i = 0; i < _table.Length; i++) {
                allPoints.Add(new Tuple<string, int, float>(GetString(i, 0), GetInt(i, 1), GetFloat(i, 2)));
            }
            // Rows ("a",2,5.0), ("a",1,3.5) and ("b",1,1.0) become a → [3.5, 5.0] and b → [1.0];
            // OrderBy is stable, so a repeated checkpoint number keeps both times in row order.
            var allPointsByContest = allPoints.GroupBy(r => r.First)
                .Select(g => new {Contest = g.Key, Points = g.Select(t => new {No = t.Second, Time = t.Third})});
            // A new dictionary is built, so calling Process again drops contests that are no
            // longer in the table.
            _timings = new Dictionary<string, ReadOnlyCollection<float>>();
            foreach (var contestPoints in allPointsByContest) {
                _timings[contestPoints.Contest] = contestPoints.Points.OrderBy(p => p.No).Select(p => p.Time).ToList().AsReadOnly();
            }
        }
    }
}
