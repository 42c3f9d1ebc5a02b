using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Uniform looks (CharactersSettings.UniformParts): parts id, the comma list of parts shown,
    /// material, icon colour, icon detail, part colour, custom animator and number material
    /// suffix. Colours are "r,g,b" from 0 to 255.
    /// </summary>
    public class UniformPartsConfigTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateID);
                res &= Validation(row, 1, ValidateString);
                res &= Validation(row, 2, ValidateString);
                res &= Validation(row, 3, RgbCell.Validate);
                res &= Validation(row, 4, v => v != null);
                res &= Validation(row, 5, RgbCell.Validate);
                res &= Validation(row, 6, v => v != null);
                res &= Validation(row, 7, v => v != null);
            }
            return res;
        }
    }
}
