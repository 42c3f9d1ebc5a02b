using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Unity
{
    /// <summary>
    /// Prefab and hierarchy helpers; each can be called statically or as an extension
    /// (prefab.InstantiatePrefab(parent)).
    /// </summary>
    public static class GameObjectUtils
    {
        /// <summary>
        /// Instantiates prefab (a GameObject or a component of one) under parent, keeping the
        /// prefab's local position, rotation and scale, and names the copy like the prefab (no
        /// "(Clone)"), so it can be found again by the prefab's name.
        /// </summary>
        public static T InstantiatePrefab<T>(this T prefab, Transform parent) where T : Object
        {
            var instance = Object.Instantiate(prefab);
            var go = instance as GameObject ?? ((Component)(Object)instance).gameObject;
            go.name = prefab.name;
            go.transform.SetParent(parent, false);
            return instance;
        }

        public static T InstantiatePrefabAndGetComponent<T>(this GameObject prefab, Transform parent) where T : Component
        {
            return InstantiatePrefab(prefab, parent).GetComponent<T>();
        }

        /// <summary>
        /// root and every object under it, inactive ones too, depth first, that match predicate.
        /// </summary>
        public static IEnumerable<GameObject> FindObjects(GameObject root, Func<GameObject, bool> predicate)
        {
            if (predicate(root))
            {
                yield return root;
            }
            var transform = root.transform;
            for (var i = 0; i < transform.childCount; i++)
            {
                foreach (var found in FindObjects(transform.GetChild(i).gameObject, predicate))
                {
                    yield return found;
                }
            }
        }
    }
}

// ContestResultView, ContestResultPlate and ContestRatingRewardPlate import this namespace beside
// WELDAZO.Unity; nothing of it is used.
namespace UnityEngine.Extensions
{
}
