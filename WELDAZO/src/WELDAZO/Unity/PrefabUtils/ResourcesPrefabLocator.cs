/*
 * Resolves a prefab name to the first configured Resources path that contains it and loads the
 * GameObject from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WELDAZO.Unity.PrefabUtils
{
    public class ResourcesPrefabLocator : MonoBehaviour
    {
        [SerializeField] protected List<string> _prefabPaths = new List<string>(); //should be lowercase

        public List<string> PrefabPaths
        {
            get { return this._prefabPaths; }
        }

        public GameObject GetPrefab(string prefabName)
        {
            // Matching is a substring test, so "door" also matches "prefabs/backdoor". List order
            // decides between several matches, and the result is null when none match or the load
            // fails.
            if (!this._prefabPaths.Any(p => p.Contains(prefabName)))
            {
                return null;
            }

            string path = this._prefabPaths.FirstOrDefault(p => p.Contains(prefabName));
            GameObject go = Resources.Load<GameObject>(path);
            return go;
        }
    }
}
