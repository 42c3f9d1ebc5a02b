/*
 * Contract for pooling GameObjects by their original prefab: Pop hands out an instance, optionally
 * placed under a parent and activated, and Push returns one, optionally moving it to the heap or a
 * scrapyard location. Stacks can be preloaded in one call or incrementally through an IEnumerator,
 * and Clear empties the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Unity.ObjectPool
{
	public interface IPoolManager
	{
		PoolObject Pop(GameObject original, Vector3 localPosition, Transform parent = null, bool activate = true);
		PoolObject Pop(GameObject original);
		PoolObject Pop(GameObject original, bool activate);
		void Push(GameObject gameObject, bool moveToHeap = true, bool moveToScrapyardLocation = false);
		void Push(PoolObject poolObject, bool moveToHeap = true, bool moveToScrapyardLocation = false);
		void Clear(bool destroyObjectsInHeap = false);
		bool IsObjectRegistered(GameObject original);
		void PreloadStacks(IEnumerable<PoolPreloadData> preloadData, bool moveToHeap = true, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false);
		IEnumerator PreloadStacksAsync(IEnumerable<PoolPreloadData> preloadData, bool moveToHeap = true, bool addDontDestroyOnLoad = false, bool moveToScrapyardLocation = false);
	}
}
