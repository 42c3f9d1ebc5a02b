/*
 * Maps each contest id in the first column to the header names of the columns where its row has a
 * non-empty cell. Validate only requires that at least one contest is read.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Конфиг со списком стран для каждого контеста
    /// </summary>
    public class ContestCountriesTable : ConfigTable {
        public override bool Validate() {
            return GetContestCountriesConfig().Any();
        }

        /// <summary>
        /// With header ["", "RU", "US"], the row ["c1", "x", ""] gives c1 → ["RU"]; the map is
        /// rebuilt on every call.
        /// </summary>
        public Dictionary<string, List<string>> GetContestCountriesConfig() {
            var ret = new Dictionary<string, List<string>>();
            foreach (var row in _table) {
                var contestId = row[0];
                if (ValidateString(contestId)) {
                    // Dictionary.Add throws if the same contest id appears on two rows.
                    ret.Add(contestId, new List<string>());
                    for (int col = 1; col < row.Length; col++) {
                        // A column with no header name is never counted as a country, even if
                        // cells below it are filled.
                        if (string.IsNullOrEmpty(_header[col])) {
                            continue;
                        }
                        if (!string.IsNullOrEmpty(row[col])) {
                            ret[contestId].Add(_header[col]);
                        }
                    }
                }
                else {
                    // Reading ends at the first row whose id fails ValidateString, so later rows
                    // are ignored.
                    break;
                }
            }
            return ret;
        }
    }
}
