/*
 * Validates uniform rows. The id, unlock condition, parts id and number are checked on every row.
 * The unlock data in column 2 is checked by the condition's kind.
 */
using System;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Uniforms (CharactersSettings.Uniforms): id, unlock condition, unlock data (the collection
    /// id, a count, or nothing for Facebook), parts id and number.
    /// </summary>
    public class UniformsConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateID);
                res &= Validation(row, 1, ValidateEnum<UnlockCondition>);
                res &= Validation(row, 3, ValidateID);
                res &= Validation(row, 4, ValidateInt);
                // Column 2 is checked only when the condition cell already passes the enum check.
                // A bad condition is counted once, by the check above, and its data is skipped.
                if (CheckCell(row, 1) && ValidateEnum<UnlockCondition>(_table[row][1])) {
                    // Parse runs only after the same enum check has passed for this cell.
                    var condition = (UnlockCondition)Enum.Parse(typeof(UnlockCondition), _table[row][1]);
                    // Collection needs a collection id string, Facebook needs nothing, and any
                    // other condition needs an int count.
                    if (condition == UnlockCondition.Collection) {
                        res &= Validation(row, 2, ValidateString);
                    }
                    else if (condition != UnlockCondition.Facebook) {
                        res &= Validation(row, 2, ValidateInt);
                    }
                }
            }
            return res;
        }
    }
}
