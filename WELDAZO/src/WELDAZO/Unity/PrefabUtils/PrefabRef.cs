/*
 * Replaces placeholder objects with instances of a referenced prefab. On Awake, or earlier when a
 * static lookup reaches the placeholder, the prefab is instantiated at the placeholder's pose and
 * takes its name, parent and, optionally, its local transform and scale, and then the placeholder
 * is destroyed. The static lookups return a real object when they find one and instantiate through
 * the placeholder when they land on a PrefabRef, so callers get the spawned object either way.
 */
namespace WELDAZO.Unity.PrefabUtils
{
    using System;
    using System.Linq;
    using WELDAZO.Generic.Extensions;
    using WELDAZO.Unity.Extensions;
    using UnityEngine;

    // A PrefabRef is a placeholder GameObject that can be used in the insepector to create a reference
    // to a Prefab. The PrefabRef will then dynamically instantiate the Prefab during Awake, and will
    // destroy itself afterward.
    // This allows you to reset the Prefab to the last version from the Prefab Asset with no issues.
    public class PrefabRef : MonoBehaviour
    {
        public GameObject prefab;

        /// <summary>
        /// When true, Reparent is not called, so the instance keeps the parent CreateInstance gave
        /// it; the default CreateInstance gives none.
        /// </summary>
        public bool dontChangeParent;

        /// <summary>
        /// When true, the instance's local position and rotation are not copied from the
        /// placeholder.
        /// </summary>
        public bool usePrefabPosition;

        /// <summary>
        /// When false, the instance's scale is forced to one.
        /// </summary>
        public bool useTransformScale;

        /// <summary>
        /// Stops Awake from instantiating again after a static lookup has already done it.
        /// </summary>
        private bool _instantiated;

        /// <summary>
        /// A found placeholder is replaced, and the new instance is returned in its place.
        /// </summary>
        public static GameObject Find(string name)
        {
            GameObject theGameObject = GameObject.Find(name);
            if (theGameObject == null)
            {
                return null;
            }

            if (theGameObject.GetComponent<PrefabRef>() != null)
            {
                return theGameObject.GetComponent<PrefabRef>().Instantiate();
            }

            // else we just return the object
            return theGameObject;
        }

        /// <summary>
        /// Like Find, but resolves a path under root through Transform.Find.
        /// </summary>
        public static GameObject FindChild(GameObject root, string name)
        {
            Transform theTransform = root.transform.Find(name);
            if (theTransform == null)
            {
                return null;
            }

            if (theTransform.gameObject.GetComponent<PrefabRef>() != null)
            {
                return theTransform.gameObject.GetComponent<PrefabRef>().Instantiate();
            }

            // else we just return the object
            return theTransform.gameObject;
        }

        /// <summary>
        /// Objects that already have T win over placeholders whose prefab has T.
        /// </summary>
        public static T FindComponentInChildren<T>(GameObject root) where T : Component
        {
            // first try to find an object with the given component in the level
            GameObject child = GameObjectUtils.FindObjects(root, o => o.HasComponent<T>()).FirstOrDefault();
            if (child != null)
            {
                return child.GetComponent<T>();
            }

            // after that, if we didn't fin child already, try for PrefabRef
            child = GameObjectUtils.FindObjects(root, o => o.GetComponents<PrefabRef>().Any(x => x.prefab != null && x.prefab.HasComponent<T>())).FirstOrDefault();
            // The first placeholder with a matching prefab is instantiated, and T is taken from
            // the new instance.
            if (child != null)
            {
                return child.GetComponents<PrefabRef>().FirstOrDefault(x => x.prefab.HasComponent<T>()).Instantiate().GetComponent<T>();
            }

            return null;
        }

        private void Awake()
        {
            if (!this._instantiated)
            {
                this.Instantiate();
            }
        }

        /// <summary>
        /// The flag is set first so Awake won't repeat the work. OnInstantiate goes to the
        /// placeholder's components only when setup succeeded, and the placeholder is destroyed at
        /// once; the result is null when no instance was made.
        /// </summary>
        private GameObject Instantiate()
        {
            this._instantiated = true;
            GameObject instantiatedPrefab = null;

            try
            {
                instantiatedPrefab = this.CreateInstance();
                if (this.SetupInstance(instantiatedPrefab))
                {
                    this.gameObject.SendMessage("OnInstantiate", instantiatedPrefab, SendMessageOptions.DontRequireReceiver);
                }
            }
            catch (Exception)
            {
            }

            DestroyImmediate(this.gameObject);
            return instantiatedPrefab;
        }

        protected virtual GameObject CreateInstance()
        {
            // Places the copy at the placeholder's world position and rotation; subclasses can
            // override this to create the instance another way.
            var prefabGo = Instantiate(this.prefab, this.transform.position, this.transform.rotation) as GameObject;
            return prefabGo;
        }

        /// <summary>
        /// Returns false only when go is null.
        /// </summary>
        private bool SetupInstance(GameObject go)
        {
            if (go != null)
            {
                if (!this.dontChangeParent)
                {
                    go.transform.Reparent(this.transform.parent);
                }

                go.name = this.gameObject.name;
                // Local values are copied after reparenting, so with dontChangeParent false they
                // are relative to the same parent as the placeholder.
                if (!this.usePrefabPosition)
                {
                    // UI objects take the full rect layout instead of just localPosition.
                    if (this.transform is RectTransform && go.transform is RectTransform)
                    {
                        CopyRectTransformValues((RectTransform)this.transform, (RectTransform)go.transform);
                    }
                    else
                    {
                        go.transform.localPosition = this.transform.localPosition;
                    }

                    go.transform.localRotation = this.transform.localRotation;
                }

                go.transform.localScale = this.useTransformScale ? this.transform.localScale : Vector3.one;
                return true;
            }

            return false;
        }

        /// <summary>
        /// anchoredPosition3D is set last, so its values, z included, override those set by the
        /// offsets and anchoredPosition.
        /// </summary>
        private static void CopyRectTransformValues(RectTransform source, RectTransform destination)
        {
            destination.pivot = source.pivot;
            destination.anchorMax = source.anchorMax;
            destination.anchorMin = source.anchorMin;
            destination.offsetMax = source.offsetMax;
            destination.offsetMin = source.offsetMin;
            destination.anchoredPosition = source.anchoredPosition;
            destination.anchoredPosition3D = source.anchoredPosition3D;
        }
    }
}
