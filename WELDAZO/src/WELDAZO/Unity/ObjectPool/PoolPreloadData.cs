using System;
using UnityEngine;

namespace WELDAZO.Unity.ObjectPool
{
    /// <summary>
    /// How many instances of Prefab a pool makes ahead of use.
    /// </summary>
    [Serializable]
    public class PoolPreloadData
    {
        public GameObject Prefab;

        public int ObjectCount = 1;

        public PoolPreloadData(GameObject prefab)
        {
            Prefab = prefab;
        }
    }
}
