/*
 * Adds typed helpers over IConfigResources.Load that pass typeof(T) or typeof(TextAsset) as the
 * type filter.
 */
using System.IO;
using UnityEngine;

namespace WELDAZO.Runner
{
    public static class ConfigResourcesExtensions
    {
        public static T Load<T>(this IConfigResources resources, string resourceName) where T : Object
        {
            return (T)resources.Load(resourceName, typeof(T));
        }

        public static TextReader LoadText(this IConfigResources resources, string resourceName)
        {
            var asset = (TextAsset)resources.Load(resourceName, typeof(TextAsset));
            // A missing text asset yields null rather than an empty reader, so callers must check
            // before reading.
            return asset != null ? new StringReader(asset.text) : null;
        }
    }
}
