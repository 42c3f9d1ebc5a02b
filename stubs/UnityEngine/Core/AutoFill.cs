// Part of the Unity engine stand-in: serialized references that a prefab or scene would hold. When a component
// is added, each null serialized field of type GameObject or of a concrete Component type gets a blank child
// object named after the field; arrays and lists of them get empty collections, except collections of an
// abstract component type, which get one blank prefab (kept out of the scene) per concrete subclass.
// As Unity's serializer leaves them, serialized fields of a [Serializable] plain class are never null: a null one
// gets a new instance, a null list or array of them an empty one (null items new instances), and so on for their
// own serialized fields, down to Unity's serialization depth limit; references inside them are left as they are.
// A null list or array of values (numbers, strings, structs) or of other assets gets an empty one too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class AutoFill
    {
        private const int MaxDepth = 7;
        private static readonly List<Type> s_Building = new List<Type>();
        private static readonly Dictionary<Type, GameObject> s_Prefabs = new Dictionary<Type, GameObject>();
        private static readonly Dictionary<Type, Type[]> s_Subclasses = new Dictionary<Type, Type[]>();

        internal static void Reset()
        {
            s_Prefabs.Clear();
            s_Building.Clear();
            s_Subclasses.Clear();
        }

        internal static void Fill(Component c)
        {
            Type ct = c.GetType();
            if (ct.Assembly == typeof(Object).Assembly) return;
            s_Building.Add(ct);
            try
            {
                foreach (FieldInfo f in SerializedFields.Fields(ct))
                {
                    object value = f.GetValue(c);
                    if (value == null)
                    {
                        value = Make(c, f);
                        if (value != null) f.SetValue(c, value);
                    }
                    if (value != null) FillData(value, 1);
                }
            }
            finally
            {
                s_Building.RemoveAt(s_Building.Count - 1);
            }
        }

        private static bool IsReferenceType(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        // A class Unity serializes by value: [Serializable], not an engine object, string, list or array.
        private static bool IsData(Type t)
        {
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && SerializedFields.ElementType(t) == null
                && SerializedFields.IsSerializableType(t);
        }

        // A value for a null field of plain data: a new instance, or an empty list or array of them or of values or
        // assets; else null.
        private static object NewData(Type t)
        {
            if (IsData(t)) return SerializedFields.NewInstance(t);
            Type element = SerializedFields.ElementType(t);
            if (element == null || IsReferenceType(element)) return null;
            return SerializedFields.NewCollection(t, element, new object[0]);
        }

        // The plain data inside a serialized value: null items of a list or array of plain data, and null plain data
        // fields of a plain data object, get new values, down to the depth limit.
        private static void FillData(object value, int depth)
        {
            if (depth > MaxDepth) return;
            Type t = value.GetType();
            Type element = SerializedFields.ElementType(t);
            if (element != null)
            {
                if (!IsData(element)) return;
                var items = (IList)value;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] == null) items[i] = SerializedFields.NewInstance(element);
                    FillData(items[i], depth + 1);
                }
                return;
            }
            if (!IsData(t)) return;
            foreach (FieldInfo f in SerializedFields.Fields(t))
            {
                object v = f.GetValue(value);
                if (v == null && depth < MaxDepth)
                {
                    v = NewData(f.FieldType);
                    if (v != null) f.SetValue(value, v);
                }
                if (v != null) FillData(v, depth + 1);
            }
        }

        private static object Make(Component owner, FieldInfo f)
        {
            Type ft = f.FieldType;
            object data = NewData(ft);
            if (data != null) return data;
            Type element = SerializedFields.ElementType(ft);
            if (element != null)
            {
                if (!IsReferenceType(element)) return null;
                var items = new List<Object>();
                if (element.IsAbstract && element != typeof(Component))
                    foreach (Type sub in ConcreteSubclasses(element))
                    {
                        GameObject prefab = BlankPrefab(sub);
                        Component comp = prefab == null ? null : prefab.GetComponent(sub);
                        if (comp != null) items.Add(comp);
                    }
                return SerializedFields.NewCollection(ft, element, items);
            }
            if (ft == typeof(GameObject)) return NewChild(owner.m_GameObject, f.Name);
            if (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft.ContainsGenericParameters) return null;
            if (ft == typeof(Transform) || ft == typeof(RectTransform))
            {
                GameObject child = NewChild(owner.m_GameObject, f.Name);
                return ft == typeof(RectTransform) ? Engine.AddComponent(child, ft, false) : child.m_Transform;
            }
            if (s_Building.Contains(ft) || StandsAbove(owner.m_GameObject, ft)) return null;
            GameObject holder = NewChild(owner.m_GameObject, f.Name);
            return Engine.AddComponent(holder, ft, true);
        }

        private static bool StandsAbove(GameObject go, Type type)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
                foreach (Component c in t.m_GameObject.m_Components)
                    if (c.GetType() == type) return true;
            return false;
        }

        private static GameObject NewChild(GameObject parent, string name)
        {
            var child = new GameObject(name, true);
            child.m_Transform.m_Parent = parent.m_Transform;
            parent.m_Transform.m_Children.Add(child.m_Transform);
            if (!parent.m_IsAsset) Engine.SetAsset(child, false);
            return child;
        }

        // A blank prefab carrying one component of the type, out of the scene; one per type.
        internal static GameObject BlankPrefab(Type componentType)
        {
            GameObject prefab;
            if (s_Prefabs.TryGetValue(componentType, out prefab) && prefab != null) return prefab;
            if (s_Building.Contains(componentType)) return null;
            prefab = new GameObject(componentType.Name, true);
            s_Prefabs[componentType] = prefab;
            Engine.AddComponent(prefab, componentType, true);
            return prefab;
        }

        private static Type[] ConcreteSubclasses(Type baseType)
        {
            Type[] found;
            if (s_Subclasses.TryGetValue(baseType, out found)) return found;
            var list = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && !t.IsAbstract && !t.IsGenericTypeDefinition && !t.ContainsGenericParameters && baseType.IsAssignableFrom(t))
                        list.Add(t);
            }
            list.Sort((x, y) => string.CompareOrdinal(x.FullName, y.FullName));
            found = list.ToArray();
            s_Subclasses[baseType] = found;
            return found;
        }
    }
}
