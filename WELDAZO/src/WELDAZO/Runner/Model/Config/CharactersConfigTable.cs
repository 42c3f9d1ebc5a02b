using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Characters (CharactersSettings.Characters): name, prefab, head, number material, animator,
    /// a note, avatar, up to three uniform ids (the first is the character's own) and category.
    /// The first row is the default character.
    /// </summary>
    public class CharactersConfigTable : ConfigTable {
        public override bool Validate() {
            var res = _table.Length > 0;
            if (!res) {
                OnValidationFailed(0, 0, "no character");
            }
            for (int row = 0; row < _table.Length; row++) {
                for (int col = 0; col <= 4; col++) {
                    res &= Validation(row, col, ValidateString);
                }
                res &= Validation(row, 6, v => v != null);
                res &= Validation(row, 7, ValidateID);
                res &= Validation(row, 8, v => v != null);
                res &= Validation(row, 9, v => v != null);
                res &= Validation(row, 10, ValidateString);
            }
            return res;
        }
    }
}
