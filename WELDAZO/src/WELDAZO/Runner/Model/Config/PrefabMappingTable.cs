using WELDAZO.Generic.Config;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Mock props of one region (PrefabMapping.&lt;region&gt;): mock name, prefab and obstacle type
    /// (empty for the default).
    /// </summary>
    public class PrefabMappingTable : ConfigTable {
        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, ValidateString);
                res &= Validation(row, 2, v => v == string.Empty || ValidateEnum<ObstacleType>(v));
            }
            return res;
        }
    }
}
