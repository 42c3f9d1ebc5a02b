using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Unity.ObjectPool
{
    /// <summary>
    /// Keeps the instances of each original that are not in use, and makes new ones when none
    /// is left. An object put back is deactivated, or, when sent to the scrapyard, left active
    /// far out of sight (its PoolBehaviours are disabled either way); with moveToHeap it also
    /// goes under the pool's own "ObjectPool" object, otherwise it keeps its parent.
    /// </summary>
    public class ObjectPool : IPoolManager
    {
        private static readonly Vector3 ScrapyardLocation = new Vector3(0f, -10000f, 0f);

        private readonly Dictionary<GameObject, Stack<PoolObject>> _heaps = new Dictionary<GameObject, Stack<PoolObject>>();
        private readonly Dictionary<GameObject, PoolObject> _objects = new Dictionary<GameObject, PoolObject>();
        private Transform _heapRoot;

        private Transform HeapRoot
        {
            get
            {
                if (_heapRoot == null)
                {
                    _heapRoot = new GameObject("ObjectPool").transform;
                }
                return _heapRoot;
            }
        }

        /// <summary>
        /// The object is placed under parent at localPosition; it keeps the original's rotation
        /// and scale.
        /// </summary>
        public PoolObject Pop(GameObject original, Vector3 localPosition, Transform parent = null, bool activate = true)
        {
            var poolObject = Take(original);
            var transform = poolObject.Instance.transform;
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;
            if (activate)
            {
                poolObject.Instance.SetActive(true);
            }
            poolObject.Activate();
            return poolObject;
        }

        public PoolObject Pop(GameObject original)
        {
            return Pop(original, true);
        }

        public PoolObject Pop(GameObject original, bool activate)
        {
            return Pop(original, original.transform.localPosition, null, activate);
        }

        /// <summary>
        /// An object this pool did not make is taken off its parent and destroyed.
        /// </summary>
        public void Push(GameObject gameObject, bool moveToHeap = true, bool moveToScrapyardLocation = false)
        {
            PoolObject poolObject;
            if (_objects.TryGetValue(gameObject, out poolObject))
            {
                Push(poolObject, moveToHeap, moveToScrapyardLocation);
                return;
            }
            gameObject.transform.SetParent(null, false);
            Object.Destroy(gameObject);
        }

        /// <summary>
        /// Putting back an object already in the pool does nothing.
        /// </summary>
        public void Push(PoolObject poolObject, bool moveToHeap = true, bool moveToScrapyardLocation = false)
        {
            if (!poolObject.IsActive)
            {
                return;
            }
            poolObject.Deactivate();
            var transform = poolObject.Instance.transform;
            if (moveToHeap)
            {
                transform.SetParent(HeapRoot, false);
            }
            if (moveToScrapyardLocation)
            {
                transform.position = ScrapyardLocation;
            }
            else
            {
                poolObject.Instance.SetActive(false);
            }
            GetHeap(poolObject.Original).Push(poolObject);
        }

        /// <summary>
        /// Forgets every object; objects in use stay where they are and are destroyed if pushed
        /// later.
        /// </summary>
        public void Clear(bool destroyObjectsInHeap = false)
        {
            if (destroyObjectsInHeap)
            {
                foreach (var heap in _heaps.Values)
                {
                    foreach (var poolObject in heap)
                    {
                        if (poolObject.Instance != null)
                        {
                            Object.Destroy(poolObject.Instance);
                        }
                    }
                }
            }
            _heaps.Clear();
            _objects.Clear();
        }

        /// <summary>
        /// True for an instance this pool made, or an original it makes instances of.
        /// </summary>
        public bool IsObjectRegistered(GameObject original)
        {
            return _objects.ContainsKey(original) || _heaps.ContainsKey(original);
        }

        /// <summary>
        /// Makes instances until the pool holds ObjectCount unused ones of each prefab.
        /// </summary>
        public void PreloadStacks(IEnumerable<PoolPreloadData> preloadData, bool moveToHeap = true, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false)
        {
            var preload = PreloadStacksAsync(preloadData, moveToHeap, addDontDestroyOnLoad, moveToScrapyardLocation);
            while (preload.MoveNext())
            {
            }
        }

        /// <summary>
        /// PreloadStacks spread over frames, one instance a frame.
        /// </summary>
        public IEnumerator PreloadStacksAsync(IEnumerable<PoolPreloadData> preloadData, bool moveToHeap = true, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false)
        {
            foreach (var data in preloadData)
            {
                var heap = GetHeap(data.Prefab);
                while (heap.Count < data.ObjectCount)
                {
                    var poolObject = Create(data.Prefab);
                    if (addDontDestroyOnLoad)
                    {
                        Object.DontDestroyOnLoad(moveToHeap ? HeapRoot.gameObject : poolObject.Instance);
                    }
                    Push(poolObject, moveToHeap, moveToScrapyardLocation);
                    yield return null;
                }
            }
        }

        private Stack<PoolObject> GetHeap(GameObject original)
        {
            Stack<PoolObject> heap;
            if (!_heaps.TryGetValue(original, out heap))
            {
                heap = new Stack<PoolObject>();
                _heaps.Add(original, heap);
            }
            return heap;
        }

        /// <summary>
        /// An unused instance, skipping any destroyed meanwhile (by a scene change), or a new one.
        /// </summary>
        private PoolObject Take(GameObject original)
        {
            var heap = GetHeap(original);
            while (heap.Count > 0)
            {
                var poolObject = heap.Pop();
                if (poolObject.Instance != null)
                {
                    return poolObject;
                }
                _objects.Remove(poolObject.Instance);
            }
            return Create(original);
        }

        private PoolObject Create(GameObject original)
        {
            var instance = Object.Instantiate(original);
            instance.name = original.name;
            var poolObject = new PoolObject(original, instance);
            _objects.Add(instance, poolObject);
            return poolObject;
        }
    }
}
