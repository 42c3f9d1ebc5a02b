namespace WELDAZO.Unity
{
    using UnityEngine;

    public static class ScriptableObjectUtils
    {
        /// <summary>
        /// Loading a ScriptableObject from an asset path is not supported here.
        /// Always returns null.
        /// </summary>
        public static T LoadFromAsset<T>(string assetPath) where T : ScriptableObject
        {
            return null;
        }

        /// <summary>
        /// Loads a ScriptableObject into memory from a resource.
        /// </summary>
        /// <typeparam name="T">The type of the ScriptableObject, must be inherited from UnityEngine.ScriptableObject</typeparam>
        /// <param name="resourcePath">The resource path for the ScriptableObject.</param>
        /// <returns>The ScriptableObject of the specified Type.</returns>
        /// <seealso cref="UnityEngine.ScriptableObject"/>
        public static T LoadFromResource<T>(string resourcePath) where T : ScriptableObject
        {
            // Returns null if the resource is missing or not of type T.
            var so = Resources.Load<T>(resourcePath);

            if (so != null)
            {
                // HideAndDontSave keeps the object out of scene saves and out of unused-asset
                // unloading. Whoever loads it has to destroy it.
                so.hideFlags = HideFlags.HideAndDontSave;
            }

            return so;
        }
    }
}
