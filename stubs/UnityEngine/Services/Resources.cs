// Part of the Unity engine stand-in (UnityEngine.Resources): assets read from the game's Resources folder
// (Host.Player.ResourcesPath). As in Unity the path has no last extension: "Config/X.csv" is the file
// "Config/X.csv.<ext>" (a file with no extension at all also matches).
//  - a text file (.txt .bytes .json .csv .xml ...) is a TextAsset;
//  - asked for as a ScriptableObject type, a .json/.asset text file fills a new instance's serialized fields
//    (a UnityEngine.Object field, or list/array of them, holds Resources paths, loaded in turn);
//  - an empty file is a placeholder for missing art: a blank object of the asked type (a GameObject is a
//    blank prefab); asked for as Object, the extension picks the type (.prefab GameObject, .mat Material,
//    .png Texture2D, .wav AudioClip, .controller RuntimeAnimatorController, .anim AnimationClip, .ttf Font ...);
//  - a non-empty .prefab file is a JSON description of the prefab (Services/Prefabs.cs); asked for as a component
//    type (Load or LoadAll), a prefab gives its root's component of that type;
//  - a non-empty .controller file is an animator controller's states as JSON (Services/Animator.cs).
// Loaded assets are kept out of the scene and cached per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly Dictionary<string, List<Object>> s_Cache = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        private static readonly string[] s_TextExtensions = { "txt", "bytes", "json", "csv", "xml", "html", "htm", "yaml", "yml", "fnt", "tsv" };

        private static readonly Dictionary<string, Type> s_ExtensionTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "", typeof(GameObject) }, { "prefab", typeof(GameObject) }, { "fbx", typeof(GameObject) }, { "obj", typeof(GameObject) },
            { "mat", typeof(Material) },
            { "png", typeof(Texture2D) }, { "jpg", typeof(Texture2D) }, { "jpeg", typeof(Texture2D) }, { "psd", typeof(Texture2D) },
            { "tga", typeof(Texture2D) }, { "tif", typeof(Texture2D) }, { "bmp", typeof(Texture2D) }, { "gif", typeof(Texture2D) },
            { "wav", typeof(AudioClip) }, { "mp3", typeof(AudioClip) }, { "ogg", typeof(AudioClip) }, { "aif", typeof(AudioClip) },
            { "controller", typeof(RuntimeAnimatorController) }, { "overrideController", typeof(RuntimeAnimatorController) },
            { "anim", typeof(AnimationClip) },
            { "ttf", typeof(Font) }, { "otf", typeof(Font) }, { "fontsettings", typeof(Font) },
            { "shader", typeof(Shader) },
            { "asset", typeof(ScriptableObject) }
        };

        internal static void ClearCache() { s_Cache.Clear(); }

        // The loaded asset as the type asked for: a prefab's GameObject and its root's components stand for each other.
        private static Object Match(Object o, Type type)
        {
            if (o == null) return null;
            if (type.IsInstanceOfType(o)) return o;
            var component = o as Component;
            GameObject go = o as GameObject ?? (component != null ? component.gameObject : null);
            if (go == null) return null;
            if (type == typeof(GameObject)) return go;
            return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string key = path.Replace('\\', '/').Trim('/');
            List<Object> loaded;
            if (s_Cache.TryGetValue(key, out loaded))
                foreach (Object o in loaded)
                {
                    Object match = Match(o, type);
                    if (match != null) return match;
                }
            string file = FindFile(key, type);
            if (file == null) return null;
            Object asset = LoadFile(file, type);
            if (asset == null) return null;
            if (!s_Cache.TryGetValue(key, out loaded)) s_Cache[key] = loaded = new List<Object>();
            loaded.Add(asset);
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        // Every asset of the type in the folder and its subfolders (each file loaded as what its extension makes it;
        // for a component type, the root component of each prefab that has one).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            Type type = systemTypeInstance ?? typeof(Object);
            string root = Host.Player.ResourcesPath;
            string key = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            string dir = Path.Combine(root, key);
            if (Directory.Exists(dir))
            {
                var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                {
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                    string assetPath = Path.HasExtension(rel) ? rel.Substring(0, rel.Length - Path.GetExtension(rel).Length) : rel;
                    if (!seen.Add(assetPath)) continue;
                    Object o = Match(Load(assetPath, typeof(ScriptableObject).IsAssignableFrom(type) ? type : typeof(Object)), type);
                    if (o != null) result.Add(o);
                }
            }
            else
            {
                Object o = Load(key, systemTypeInstance);
                if (o != null) result.Add(o);
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.m_IsDone = true;
            return op;
        }

        private static string Extension(string file)
        {
            string ext = Path.GetExtension(file);
            return string.IsNullOrEmpty(ext) ? string.Empty : ext.Substring(1);
        }

        private static bool IsText(string file) { return s_TextExtensions.Contains(Extension(file), StringComparer.OrdinalIgnoreCase); }

        // The file for an asset path: "<path>.<ext>" or "<path>"; names compared exactly, then ignoring case.
        private static string FindFile(string key, Type type)
        {
            string full = Path.Combine(Host.Player.ResourcesPath, key);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (string.IsNullOrEmpty(name) || !Directory.Exists(dir)) return null;
            var matches = new List<string>();
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (string f in Directory.GetFiles(dir))
                {
                    string fn = Path.GetFileName(f);
                    if (fn.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    bool exact = string.Equals(fn, name, cmp);
                    bool withExt = fn.Length > name.Length + 1 && fn.StartsWith(name + ".", cmp) && fn.IndexOf('.', name.Length + 1) < 0;
                    if (exact || withExt) matches.Add(f);
                }
                if (matches.Count > 0) break;
            }
            if (matches.Count == 0) return null;
            matches.Sort(StringComparer.Ordinal);
            bool wantText = type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type);
            foreach (string f in matches)
                if (IsText(f) == wantText) return f;
            return matches[0];
        }

        private static Object LoadFile(string file, Type type)
        {
            string assetName = Path.GetFileNameWithoutExtension(file);
            var info = new FileInfo(file);
            Object asset;
            if (info.Length == 0)
                asset = Placeholder(assetName, type == typeof(Object) ? ExtensionType(file) : type);
            else if (IsText(file) || Extension(file).Equals("asset", StringComparison.OrdinalIgnoreCase))
            {
                byte[] bytes = File.ReadAllBytes(file);
                if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && !type.IsAbstract)
                    asset = JsonAssets.Read(type, bytes, assetName);
                else
                    asset = new TextAsset(bytes);
            }
            else if (Extension(file).Equals("prefab", StringComparison.OrdinalIgnoreCase))
                asset = Prefabs.Read(file, assetName);
            else if (Extension(file).Equals("controller", StringComparison.OrdinalIgnoreCase))
                asset = AnimatorData.Read(File.ReadAllBytes(file), assetName);
            else
                asset = Placeholder(assetName, type == typeof(Object) ? ExtensionType(file) : type);
            asset = Match(asset, type);
            if (asset == null) return null;
            if (!(asset is GameObject) && !(asset is Component)) asset.name = assetName;
            return asset;
        }

        private static Type ExtensionType(string file)
        {
            Type t;
            string ext = Extension(file);
            if (s_ExtensionTypes.TryGetValue(ext, out t)) return t;
            return IsText(file) ? typeof(TextAsset) : typeof(GameObject);
        }

        // A blank object of the type: a GameObject (or a component) is a blank prefab kept out of the scene.
        private static Object Placeholder(string assetName, Type type)
        {
            if (type == typeof(GameObject)) return new GameObject(assetName, true);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = new GameObject(assetName, true);
                return Engine.AddComponent(go, type, true);
            }
            if (type == typeof(TextAsset)) return new TextAsset(new byte[0]);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            return (Object)SerializedFields.NewInstance(type);
        }
    }

    // ScriptableObject data files: JSON whose keys are the serialized field names.
    internal static class JsonAssets
    {
        internal static Object Read(Type type, byte[] bytes, string assetName)
        {
            JObject json;
            try
            {
                string text = new TextAsset(bytes).text;
                json = JObject.Parse(text);
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: " + assetName + " is not a JSON object: " + e.Message);
                return null;
            }
            var so = (ScriptableObject)SerializedFields.NewInstance(type);
            so.name = assetName;
            Populate(so, json, 0, null);
            ScriptableObject.SendCreated(so);
            return so;
        }

        private static readonly Dictionary<Type, string[]> s_Axes = new Dictionary<Type, string[]>
        {
            { typeof(Vector2), new[] { "x", "y" } }, { typeof(Vector3), new[] { "x", "y", "z" } },
            { typeof(Vector4), new[] { "x", "y", "z", "w" } }, { typeof(Quaternion), new[] { "x", "y", "z", "w" } },
            { typeof(Color), new[] { "r", "g", "b", "a" } }
        };

        private static void Populate(object target, JObject json, int depth, Func<string, Type, Object> resolve)
        {
            foreach (System.Reflection.FieldInfo f in SerializedFields.Fields(target.GetType()))
            {
                JToken token = json.GetValue(f.Name, StringComparison.Ordinal) ?? json.GetValue(f.Name, StringComparison.OrdinalIgnoreCase);
                if (token == null) continue;
                f.SetValue(target, Convert(token, f.FieldType, depth, resolve));
            }
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        // A JSON value as the type. A UnityEngine.Object is given by a string: a Resources path, or what resolve
        // makes of it. Vectors, quaternions and colours may be arrays.
        internal static object Convert(JToken token, Type t, int depth, Func<string, Type, Object> resolve)
        {
            if (token.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (token.Type != JTokenType.String) return null;
                return resolve != null ? resolve((string)token, t) : Resources.Load((string)token, t);
            }
            string[] axes;
            if (token is JArray && s_Axes.TryGetValue(t, out axes))
            {
                var o = new JObject();
                if (t == typeof(Color)) o["a"] = 1f;
                for (int i = 0; i < Math.Min(axes.Length, ((JArray)token).Count); i++) o[axes[i]] = token[i];
                return o.ToObject(t);
            }
            Type element = SerializedFields.ElementType(t);
            if (element != null)
            {
                var items = new List<object>();
                foreach (JToken item in token as JArray ?? new JArray()) items.Add(Convert(item, element, depth + 1, resolve));
                return SerializedFields.NewCollection(t, element, items);
            }
            if (token is JObject && !SerializedFields.IsPlainValue(t) && depth < 8)
            {
                object inst = SerializedFields.NewInstance(t);
                Populate(inst, (JObject)token, depth + 1, resolve);
                return inst;
            }
            return token.ToObject(t);
        }
    }
}
