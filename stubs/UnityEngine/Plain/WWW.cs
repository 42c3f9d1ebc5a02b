// Part of the Unity engine stand-in: WWW and AssetBundle. There is no network here: a file:// URL to a file on
// disk loads (a blank texture), any other URL fails with an error. Asset bundles hold nothing.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        public WWW(string url)
        {
            const string file = "file://";
            if (url != null && url.StartsWith(file, StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring(file.Length));
                if (!File.Exists(path)) error = "Couldn't open file " + path;
            }
            else error = "Cannot connect to destination host";
        }

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public Texture2D texture { get { return error == null ? new Texture2D(2, 2) : null; } }
        public AssetBundle assetBundle { get { return null; } }

        public void Dispose() { }
    }

    public sealed class AssetBundle : Object
    {
        public bool Contains(string name) { return false; }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
    }
}
