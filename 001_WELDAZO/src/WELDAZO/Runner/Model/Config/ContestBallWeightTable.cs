using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Contest balls (Events.BallsWeight): the ball's prefab and its weight in a draw.
    /// </summary>
    public class ContestBallWeightTable : ConfigTable {
        private Dictionary<string, int> _weights = new Dictionary<string, int>();

        public IDictionary<string, int> Weights {
            get { return _weights; }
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
            _weights = Enumerable.Range(0, RowsCount).ToDictionary(row => GetString(row, 0), row => GetInt(row, 1));
        }
    }
}
