namespace WELDAZO.Runner.Utils
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Asset switcher database.
    /// </summary>
    public class AssetSwitcherDb : ScriptableObject {
        /// <summary>
        /// Sub path for works.
        /// </summary>
        public string WorkPath = "Prefabs";

        /// <summary>
        /// Sub path for materials.
        /// </summary>
        public string MaterialsPath = "Environment";

        /// <summary>
        /// Sub path for meshes.
        /// </summary>
        public string MeshesPath = "Environment";

        /// <summary>
        /// List of prefixes which will be searched among loaded assets.
        /// </summary>
        public List<string> Prefixes;

        /// <summary>
        /// The last applied prefix.
        /// </summary>
        public string LastAppliedPrefix;

        /// <summary>
        /// Get prefixes.
        /// </summary>
        /// <returns>Prefixes array</returns>
        public string[] GetPrefixes() {
            // ToArray copies, so callers cannot change the stored list through the result.
            return Prefixes.ToArray();
        }

        /// <summary>
        /// Remove prefix.
        /// </summary>
        /// <param name="prefix">Prefix to remove.</param>
        public void RemovePrefix(string prefix) {
            if (Prefixes.Contains(prefix)) {
                Prefixes.Remove(prefix);
            }
        }

        /// <summary>
        /// Add prefix.
        /// </summary>
        /// <param name="prefix">Prefix to add.</param>
        public void AddPrefix(string prefix) {
            // Add and remove keep the list free of duplicates as long as it is edited only through
            // these methods.
            if (!Prefixes.Contains(prefix)) {
                Prefixes.Add(prefix);
            }
        }

        /// <summary>
        /// Lifecycle method.
        /// </summary>
        private void Awake()
        {
            // Fills in an empty list when the asset has none, so the other methods can assume
            // Prefixes is set.
            if (Prefixes == null)
            {
                Prefixes = new List<string>();
            }
        }
    }
}
