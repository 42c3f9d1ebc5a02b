using UnityEngine;

namespace WELDAZO.Unity.ObjectPool
{
    /// <summary>
    /// The game's shared pool, for code that has no pool injected. Pop and Push also work as
    /// extensions: prefab.Pop(position, parent), instance.Push().
    /// </summary>
    public static class PoolManagerSingleton
    {
        private static readonly ObjectPool _instance = new ObjectPool();

        public static IPoolManager Instance
        {
            get { return _instance; }
        }

        public static PoolObject Pop(this GameObject original, Vector3 localPosition, Transform parent = null, bool activate = true)
        {
            return _instance.Pop(original, localPosition, parent, activate);
        }

        public static void Push(this GameObject gameObject, bool moveToHeap = true, bool moveToScrapyardLocation = false)
        {
            _instance.Push(gameObject, moveToHeap, moveToScrapyardLocation);
        }
    }
}
