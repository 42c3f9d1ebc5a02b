// Part of the Unity engine stand-in: Instantiate as Unity does it. Each component is made anew (its field
// initialisers run), then its serialized fields are copied; references into the copied hierarchy are remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 7;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcComponent = original as Component;
            GameObject src = original as GameObject ?? (srcComponent != null ? srcComponent.gameObject : null);
            if (src == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                var from = pair.Key as Component;
                if (from != null && !(from is Transform)) CopyComponent(from, (Component)pair.Value, map);
            }

            Transform t = copy.m_Transform;
            if (src.m_Transform.m_Parent != null && parent == null && position == null)
            {
                t.localPosition = src.m_Transform.position;
                t.localRotation = src.m_Transform.rotation;
            }
            copy.m_IsAsset = false;
            Engine.SetAsset(copy, false);
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (parent.m_GameObject.m_IsAsset) Engine.SetAsset(copy, true);
                if (worldSpace && position == null)
                {
                    Vector3 p = t.localPosition;
                    Quaternion r = t.localRotation;
                    t.position = p;
                    t.rotation = r;
                }
            }
            else Engine.AddRoot(copy);
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;

            Engine.RefreshHierarchy(copy);
            if (original is GameObject) return copy;
            Object mapped;
            return map.TryGetValue(original, out mapped) ? mapped : copy;
        }

        // The copy is built out of the scene (no messages) and joined to it once complete.
        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, true);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.hideFlags = src.hideFlags;
            if (src.m_Transform is RectTransform) Engine.ReplaceTransform(dst, new RectTransform());
            CopyEngineState(src.m_Transform, dst.m_Transform);
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || !c.IsAlive) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = dst;
                dst.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (!child.IsAlive) continue;
                GameObject cc = CopyTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        private static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            var b = from as Behaviour;
            if (b != null) ((Behaviour)to).m_Enabled = b.m_Enabled;
            if (from.GetType().Assembly == typeof(Object).Assembly)
            {
                CopyEngineState(from, to);
                return;
            }
            CopyFields(from, to, map, 0);
        }

        // Engine components keep their state in private fields below Component: copied as they are.
        private static void CopyEngineState(Component from, Component to)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.Name == "m_Parent") continue;
                    f.SetValue(to, f.GetValue(from));
                }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }

        internal static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null list, array or [Serializable] class value stays null in the copy, whereas
            // Unity's serializer gives such a field an empty collection or a new instance.
            if (value == null) return null;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map != null && map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (SerializedFields.IsPlainValue(t)) return value;
            if (depth > MaxDepth) return null;
            Type element = SerializedFields.ElementType(t);
            if (element != null)
            {
                var items = new List<object>();
                foreach (object item in (IList)value) items.Add(CopyValue(item, element, map, depth + 1));
                return SerializedFields.NewCollection(t, element, items);
            }
            // The copy takes the runtime type of the value, whereas Unity's serializer builds the
            // field's declared type, so a subclass held in a base-class field keeps its type here
            // but not in Unity.
            object inst = SerializedFields.NewInstance(t);
            CopyFields(value, inst, map, depth + 1);
            return inst;
        }

        // Instantiate of a non-scene object (ScriptableObject, material, texture...).
        private static Object CloneAsset(Object original)
        {
            Object copy;
            var so = original as ScriptableObject;
            if (so != null)
            {
                copy = (Object)SerializedFields.NewInstance(original.GetType());
                CopyFields(original, copy, null, 0);
            }
            else
            {
                copy = original.ShallowCopy();
            }
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject) ScriptableObject.SendCreated((ScriptableObject)copy);
            return copy;
        }
    }
}
