/*
 * Supplies config assets from a downloaded asset bundle when one is available, and from Unity's
 * Resources otherwise. Initialize must run as a coroutine before bundle-backed loading can work.
 * It takes the first content item found for RunnerContext.ConfigContentId, waits for its bundle
 * download, and then routes Localization file reads through Load.
 */
using RalneVan;
using RalneVan.RemoteContent;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace WELDAZO.Runner
{
    public class BRATETORConfigResources : IConfigResources
    {
        private bool _initialized;
        private AssetBundle _bundle;

        public BRATETORConfigResources()
        {
        }

        public IEnumerator Initialize()
        {
            _initialized = true;

            var content = RunnerContext.ConfigContentId
                .Select(x => SdkMain.Content.GetContentById(x))
                .FirstOrDefault(x => x != null);
            if (content == null)
                yield break;

            var bundleTask = content.DownloadAsBundle();

            // Polls every half second for at most 5 seconds, so there are at most 10 waits; the
            // result is read afterwards whether or not the download finished.
            var timer = 5f;
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                timer -= 0.5f;
                if (bundleTask.Finished || timer <= 0f)
                    break;
            }

            _bundle = bundleTask.Result;
            if (_bundle == null)
                yield break;

            Localization.loadFunction = path => (Load(path, typeof(TextAsset)) as TextAsset).bytes;
            Localization.localizationHasBeenSet = false;
        }

        public Object Load(string path, System.Type type = null)
        {
            Object result = null;
            if (_bundle != null)
            {
                // Bundle lookups use forward slashes and lowercase, so "Config\\Levels" becomes
                // "config/levels"; the untouched path is kept for the Resources fallback below.
                var bundlePath = path.Replace('\\', '/').ToLowerInvariant();
                if (_bundle.Contains(bundlePath))
                {
                    result = type == null
                        ? _bundle.LoadAsset(bundlePath)
                        : _bundle.LoadAsset(bundlePath, type);
                    if (result != null)
                        return result;
                }
            }

            // Reached when there is no bundle, the bundle lacks the asset, or the bundle load
            // returned null.
            result = type == null
                ? Resources.Load(path)
                : Resources.Load(path, type);

            return result;
        }
    }
}
