using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Made-up leaderboard players (FakeFootballPlayers): name key, photo URL (may be empty) and
    /// score.
    /// </summary>
    public class FakeFootballPlayersConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, v => v != null);
                res &= Validation(row, 2, ValidateInt);
            }
            return res;
        }
    }
}
