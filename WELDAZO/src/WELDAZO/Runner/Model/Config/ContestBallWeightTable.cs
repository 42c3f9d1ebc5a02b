using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Contest balls (Events.BallsWeight): the ball's prefab and its weight in a draw.
    /// </summary>
    public class ContestBallWeightTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, ValidateInt);
            }
            return res;
        }
    }
}
