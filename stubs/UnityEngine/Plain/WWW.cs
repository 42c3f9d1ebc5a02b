// Part of the Unity engine stand-in: WWW and AssetBundle. There is no network here: a file:// URL is read
// from disk, any other URL fails with an error. Asset bundles hold nothing.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private readonly byte[] m_Bytes = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            const string file = "file://";
            if (url != null && url.StartsWith(file, StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring(file.Length));
                if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
            }
            else error = "Cannot connect to destination host";
        }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get; private set; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public Texture2D texture { get { return error == null ? new Texture2D(2, 2) : null; } }
        public AssetBundle assetBundle { get { return null; } }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? string.Empty); }

        public void Dispose() { }
    }

    public sealed class AssetBundle : Object
    {
        public Object mainAsset { get { return null; } }
        public bool Contains(string name) { return false; }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public string[] GetAllAssetNames() { return new string[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
