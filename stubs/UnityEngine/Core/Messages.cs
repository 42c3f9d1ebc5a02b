// Part of the Unity engine stand-in: message calls by name through reflection (private methods and base classes too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name taking at most maxArgs parameters (0 preferred when maxArgs is 0).
        internal static MethodInfo FindMethod(Type type, string name, int maxArgs)
        {
            var key = (type, name, maxArgs);
            MethodInfo found;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out found)) return found;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n > maxArgs) continue;
                    if (found == null || n > found.GetParameters().Length) found = m;
                }
                if (found != null) break;
            }
            lock (s_Cache) s_Cache[key] = found;
            return found;
        }

        private static MethodInfo FindFor(Type type, string name, object arg)
        {
            if (arg == null) return FindMethod(type, name, 0) ?? FindMethod(type, name, 1);
            MethodInfo m = FindMethod(type, name, 1);
            if (m != null && m.GetParameters().Length == 1 && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                m = FindMethod(type, name, 0);
            return m;
        }

        // Calls the message if the object has it; a returned IEnumerator runs as a coroutine.
        internal static bool Call(object target, string name, object arg)
        {
            MethodInfo m = FindFor(target.GetType(), name, arg);
            if (m == null) return false;
            Invoke(target, m, arg);
            return true;
        }

        internal static bool Has(Type type, string name) { return FindMethod(type, name, 0) != null; }

        private static void Invoke(object target, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            var routine = result as IEnumerator;
            var mb = target as MonoBehaviour;
            // Any message that returns an IEnumerator is started as a coroutine here, while Unity
            // does this only for messages such as Start and reports an error when Update or Awake
            // is declared as one.
            if (routine != null && mb != null && mb.IsAlive && mb.m_GameObject.ActiveInScene)
                Coroutines.Start(mb, routine, null);
        }

        // SendMessage on one object: every MonoBehaviour of an active scene object that has the method.
        internal static bool SendToObject(GameObject go, string name, object value)
        {
            if (go == null || !go.ActiveInScene) return false;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || !mb.IsAlive) continue;
                MethodInfo m = FindFor(mb.GetType(), name, value);
                if (m == null) continue;
                received = true;
                Invoke(mb, m, value);
            }
            return received;
        }
    }
}
