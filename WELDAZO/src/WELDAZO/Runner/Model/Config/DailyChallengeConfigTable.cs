using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.DailyChallenge;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Daily challenge words and streak rewards: word id, word, a note, then optionally the streak
    /// day, the reward type number and its value (a coin amount, or a comma list of boxes).
    /// </summary>
    public class DailyChallengeConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            var ids = new System.Collections.Generic.HashSet<string>();
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, v => ValidateInt(v) && ids.Add(v));
                res &= Validation(row, 1, ValidateString);
                if (_table[row].Length < 6 || Enumerable.Range(3, 3).Any(col => CellIsEmpty(row, col))) {
                    continue;
                }
                res &= Validation(row, 3, ValidateInt);
                res &= Validation(row, 4, v => ValidateInt(v) && System.Enum.IsDefined(typeof(DailyChallengeRewardType), ParseInt(v)));
                if (_table[row][4] == ((int)DailyChallengeRewardType.Coins).ToString()) {
                    res &= Validation(row, 5, ValidateInt);
                }
            }
            return res;
        }
    }
}
