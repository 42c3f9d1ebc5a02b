using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Unity.ObjectPool
{
    /// <summary>
    /// The preload list set up in the scene (LoaderView preloads it while the loader shows).
    /// </summary>
    public class PoolPreloadInterface : MonoBehaviour, IPreloadDataSource
    {
        [SerializeField]
        private List<PoolPreloadData> _preloadData = new List<PoolPreloadData>();

        public IEnumerable<PoolPreloadData> PreloadData
        {
            get { return _preloadData; }
        }

        IEnumerable<PoolPreloadData> IPreloadDataSource.PoolPreloadData
        {
            get { return _preloadData; }
        }
    }
}
