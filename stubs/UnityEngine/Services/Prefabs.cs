// Part of the Unity engine stand-in: prefab files. A non-empty .prefab file under Resources is JSON describing the
// prefab's object tree:
//   {"name": "Coin", "tag": "Coin", "layer": 12, "active": true,
//    "components": [{"type": "BoxCollider", "fields": {"isTrigger": true, "size": [1, 1, 1]}}],
//    "children": [ the same, for each child ]}
// Every key may be left out (the root's name is then the file's). "type" is a full or a short type name. "fields"
// sets, by name, the component's serialized fields, else its public settable properties (what engine components
// hold: Transform localPosition/localEulerAngles/localScale, BoxCollider center/size, Animator
// runtimeAnimatorController, Behaviour enabled...). Values are JSON read as the member's type (vectors, quaternions
// and colours may be arrays); a UnityEngine.Object member, or list/array of them, takes strings: "./A/B" is the
// object at that path in this prefab ("./" its root): the GameObject, or its component of the member's type;
// "./A/B#Name" is its component of that type name (short or full), e.g. for a member typed MonoBehaviour (an NGUI
// EventDelegate's target) on an object with several scripts; any other string is a Resources path. Components are
// added as by AddComponent; references the description leaves null are then filled as for added components
// (Core/AutoFill.cs). The prefab stays out of the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Prefabs
    {
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        private static readonly HashSet<string> s_Reading = new HashSet<string>();

        internal static GameObject Read(string file, string assetName)
        {
            if (!s_Reading.Add(file))
            {
                Debug.LogError("Resources: the prefab " + assetName + " refers to itself");
                return null;
            }
            try
            {
                JObject json = JObject.Parse(File.ReadAllText(file));
                var fields = new List<KeyValuePair<Component, JObject>>();
                GameObject root = Build(json, null, assetName, fields);
                Func<string, Type, Object> resolve = (path, type) => Resolve(root, assetName, path, type);
                foreach (KeyValuePair<Component, JObject> f in fields) Set(f.Key, f.Value, assetName, resolve);
                foreach (Component c in root.GetComponentsInChildren<Component>(true)) AutoFill.Fill(c);
                return root;
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: the prefab " + assetName + " is not a valid description: " + e.Message);
                return null;
            }
            finally
            {
                s_Reading.Remove(file);
            }
        }

        private static GameObject Build(JObject json, Transform parent, string name, List<KeyValuePair<Component, JObject>> fields)
        {
            var go = new GameObject((string)json["name"] ?? name, true);
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (json["layer"] != null) go.layer = (int)json["layer"];
            if (json["active"] != null) go.m_ActiveSelf = (bool)json["active"];
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            foreach (JObject c in (JArray)json["components"] ?? new JArray())
            {
                Type type = FindType((string)c["type"]);
                Component component = type == null ? null : Engine.AddComponent(go, type, false);
                if (component != null && c["fields"] is JObject) fields.Add(new KeyValuePair<Component, JObject>(component, (JObject)c["fields"]));
            }
            foreach (JObject child in (JArray)json["children"] ?? new JArray()) Build(child, go.m_Transform, "GameObject", fields);
            return go;
        }

        private static void Set(Component c, JObject fields, string assetName, Func<string, Type, Object> resolve)
        {
            Type type = c.GetType();
            FieldInfo[] serialized = SerializedFields.Fields(type);
            foreach (JProperty p in fields.Properties())
            {
                FieldInfo f = Array.Find(serialized, x => x.Name == p.Name);
                if (f != null)
                {
                    f.SetValue(c, JsonAssets.Convert(p.Value, f.FieldType, 0, resolve));
                    continue;
                }
                PropertyInfo prop = Array.Find(type.GetProperties(BindingFlags.Public | BindingFlags.Instance),
                    x => x.Name == p.Name && x.GetSetMethod() != null && x.GetIndexParameters().Length == 0);
                if (prop != null) prop.SetValue(c, JsonAssets.Convert(p.Value, prop.PropertyType, 0, resolve));
                else Debug.LogError("Resources: in the prefab " + assetName + ", " + type.Name + " has no field or property " + p.Name);
            }
            var receiver = c as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        private static Object Resolve(GameObject root, string assetName, string path, Type type)
        {
            if (!path.StartsWith("./", StringComparison.Ordinal)) return Resources.Load(path, type);
            int hash = path.IndexOf('#');
            string component = hash < 0 ? null : path.Substring(hash + 1);
            string inner = path.Substring(2, (hash < 0 ? path.Length : hash) - 2).Trim('/');
            Transform t = inner.Length == 0 ? root.m_Transform : root.m_Transform.Find(inner);
            if (t == null)
            {
                Debug.LogError("Resources: in the prefab " + assetName + ", no object at " + path);
                return null;
            }
            if (component != null)
            {
                Component named = t.gameObject.GetComponent(component);
                if (named != null && type.IsInstanceOfType(named)) return named;
                Debug.LogError("Resources: in the prefab " + assetName + ", no " + type.Name + " named " + component + " at " + path);
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type)) return t.gameObject.GetComponent(type);
            return type.IsAssignableFrom(typeof(GameObject)) ? t.gameObject : null;
        }

        // A component type by full name, or by short name when only one type has it.
        private static Type FindType(string name)
        {
            Type found;
            if (string.IsNullOrEmpty(name)) return null;
            if (s_Types.TryGetValue(name, out found)) return found;
            var byName = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
                    if (t.FullName == name) { found = t; break; }
                    if (t.Name == name) byName.Add(t);
                }
                if (found != null) break;
            }
            if (found == null && byName.Count == 1) found = byName[0];
            if (found == null)
                Debug.LogError("Resources: no single component type named " + name + (byName.Count > 1 ? " (give its full name)" : ""));
            else s_Types[name] = found;
            return found;
        }
    }
}
