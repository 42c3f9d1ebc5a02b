using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Contest balls per checkpoint (Events.BallsDistribution): the player level (the contest
    /// start multiplier) and how many balls lie before each checkpoint at that level.
    /// </summary>
    public class ContentBallsDistributionTable : ConfigTable {
        private Dictionary<int, int> _ballsPerCheckpoint = new Dictionary<int, int>();

        public IDictionary<int, int> BallsPerCheckpoint {
            get { return _ballsPerCheckpoint; }
        }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateInt);
                res &= Validation(row, 1, ValidateInt);
            }
            return res;
        }

        public override void Process() {
            _ballsPerCheckpoint = Enumerable.Range(0, RowsCount).ToDictionary(row => GetInt(row, 0), row => GetInt(row, 1));
        }
    }
}
