using System.Collections.Generic;
using System.Linq;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Remote resource ids by name, such as the images attached to shared posts.
    /// </summary>
    public class BRATETORResourcesTable : KeyValueConfigTable {
        public Dictionary<string, string> GetResources() {
            return _table.ToDictionary(row => row[0], row => row[1]);
        }
    }
}
