// Part of the Unity engine stand-in: the scene (root objects), component life cycle (Awake, OnEnable, Start,
// Update, LateUpdate, OnGUI, OnDisable, OnDestroy), destruction at frame end, level loads (OnLevelWasLoaded), the
// frame loop, and the application messages the host sends (OnApplicationPause, OnApplicationFocus, OnApplicationQuit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Engine
    {
        private static readonly List<GameObject> s_Roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Enabled = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
        private static readonly List<PendingLoad> s_Loads = new List<PendingLoad>();

        private struct PendingDestroy
        {
            public Object Target;
            public double Due;
        }

        private sealed class PendingLoad
        {
            public string Level;
            public int Frame;
            public AsyncOperation Operation;
        }

        internal static string LoadedLevelName = string.Empty;

        // ---- scene roots ----

        internal static void AddRoot(GameObject go)
        {
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        internal static GameObject[] Roots()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in s_Roots) if (go.IsAlive) list.Add(go);
            return list.ToArray();
        }

        // Marks a hierarchy as an asset (out of the scene) or as live.
        internal static void SetAsset(GameObject go, bool asset)
        {
            go.m_IsAsset = asset;
            foreach (Transform child in go.m_Transform.m_Children) SetAsset(child.m_GameObject, asset);
        }

        // Depth first over active scene objects.
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (GameObject go in ActiveBelow(root))
                    yield return go;
        }

        private static IEnumerable<GameObject> ActiveBelow(GameObject go)
        {
            if (!go.IsAlive || !go.m_ActiveSelf || go.m_IsAsset) yield break;
            yield return go;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                foreach (GameObject g in ActiveBelow(child.m_GameObject))
                    yield return g;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in ActiveObjects())
            {
                if (wantGo) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (c.IsAlive && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- components and their messages ----

        internal static Component AddComponent(GameObject go, Type type, bool fillReferences)
        {
            if (go.m_Destroyed) return null;
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform)) return go.m_Transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && go.GetComponent(t) == null && !t.IsAbstract) AddComponent(go, t, fillReferences);

            Component c;
            if (type == typeof(RectTransform))
            {
                if (go.m_Transform is RectTransform) return go.m_Transform;
                c = ReplaceTransform(go, new RectTransform());
            }
            else
            {
                c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                go.m_Components.Add(c);
            }
            if (fillReferences) AutoFill.Fill(c);
            var mb = c as MonoBehaviour;
            if (mb != null && go.ActiveInScene) RefreshComponent(mb);
            return c;
        }

        internal static Transform ReplaceTransform(GameObject go, Transform nt)
        {
            Transform old = go.m_Transform;
            nt.m_GameObject = go;
            nt.localPosition = old.localPosition;
            nt.localRotation = old.localRotation;
            nt.localScale = old.localScale;
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = nt;
                nt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Destroyed = true;
            go.m_Components[go.m_Components.IndexOf(old)] = nt;
            go.m_Transform = nt;
            return nt;
        }

        // Brings every MonoBehaviour of a hierarchy in line with its activity (Awake, OnEnable, OnDisable), the
        // children before their parent: Unity leaves the order between objects open, and the game's views expect
        // their parts awake when their own Awake registers them (the main menu, made late, sets its earn-coins
        // side button as it registers).
        internal static void RefreshHierarchy(GameObject go)
        {
            if (!go.IsAlive) return;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                RefreshHierarchy(child.m_GameObject);
            bool active = go.ActiveInScene;
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || !mb.IsAlive) continue;
                RefreshComponent(mb);
                if (!active) Coroutines.StopAll(mb);
            }
        }

        internal static void RefreshComponent(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.IsAlive) return;
            bool active = mb.m_GameObject.ActiveInScene;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake", null);
                if (!mb.IsAlive) return;
                active = mb.m_GameObject.ActiveInScene;
            }
            bool want = active && mb.m_Enabled;
            if (want && !mb.m_EnabledState)
            {
                mb.m_EnabledState = true;
                s_Enabled.Add(mb);
                if (!mb.m_Started && !mb.m_StartQueued)
                {
                    mb.m_StartQueued = true;
                    s_StartQueue.Add(mb);
                }
                Messages.Call(mb, "OnEnable", null);
            }
            else if (!want && mb.m_EnabledState)
            {
                mb.m_EnabledState = false;
                s_Enabled.Remove(mb);
                Messages.Call(mb, "OnDisable", null);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new PendingDestroy { Target = obj, Due = Time.Exact - 1e-6 + t });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            var go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            var c = obj as Component;
            if (c != null) { DestroyComponent(c); return; }
            var so = obj as ScriptableObject;
            if (so != null)
            {
                Messages.Call(so, "OnDisable", null);
                Messages.Call(so, "OnDestroy", null);
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.m_EnabledState && !mb.m_Destroyed) Disable(mb);
                }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    Coroutines.StopAll(mb);
                    Invokes.Cancel(mb, null);
                    if (mb.m_Awoken) Messages.Call(mb, "OnDestroy", null);
                }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.m_Transform);
            else s_Roots.Remove(go);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            if (go.m_Destroyed) return;
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Collect(child.m_GameObject, into);
        }

        private static void Disable(MonoBehaviour mb)
        {
            mb.m_EnabledState = false;
            s_Enabled.Remove(mb);
            Messages.Call(mb, "OnDisable", null);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_EnabledState) Disable(mb);
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
                if (mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, "OnDestroy", null);
            }
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        private static void RunDestroys()
        {
            if (s_Destroys.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < s_Destroys.Count; i++)
            {
                if (s_Destroys[i].Due > Time.Exact) continue;
                due.Add(s_Destroys[i].Target);
                s_Destroys.RemoveAt(i--);
            }
            foreach (Object o in due)
                if (!o.m_Destroyed) DestroyNow(o);
        }

        // ---- level loads ----

        internal static AsyncOperation RequestLoad(string level)
        {
            var op = new AsyncOperation();
            s_Loads.Add(new PendingLoad { Level = level, Frame = Time.frameCount, Operation = op });
            return op;
        }

        private static void RunLoads()
        {
            foreach (PendingLoad load in s_Loads.ToArray())
            {
                if (load.Frame >= Time.frameCount) continue;
                s_Loads.Remove(load);
                foreach (GameObject root in s_Roots.ToArray())
                    if (!root.m_KeepOnLoad && !root.m_Destroyed) DestroyNow(root);
                LoadedLevelName = load.Level;
                load.Operation.m_IsDone = true;
                SendToAll("OnLevelWasLoaded", Array.IndexOf(Host.Player.Levels, load.Level));
            }
        }

        // ---- the frame ----

        private static void CallOnEnabled(string message, bool startedOnly)
        {
            foreach (MonoBehaviour mb in s_Enabled.ToArray())
                if (mb.m_EnabledState && (!startedOnly || mb.m_Started) && Messages.Has(mb.GetType(), message))
                    Messages.Call(mb, message, null);
        }

        private static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] queue = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in queue)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || !mb.m_EnabledState || !mb.IsAlive) continue;
                    mb.m_Started = true;
                    Messages.Call(mb, "Start", null);
                }
            }
        }

        internal static void Frame()
        {
            PoolWork.Settle();
            Time.Advance();
            Input.Latch();
            RunStarts();
            while (Time.FixedStep())
            {
                CallOnEnabled("FixedUpdate", true);
                PhysicsWorld.Step();
            }
            CallOnEnabled("Update", true);
            Invokes.Run();
            Coroutines.ResumeAfterUpdate();
            Animator.UpdateAll();
            CallOnEnabled("LateUpdate", true);
            GUI.BeginPass();
            // OnGUI runs once a frame in this stub, while Unity calls OnGUI several times a frame,
            // once for each GUI event, such as layout and repaint.
            CallOnEnabled("OnGUI", true);
            GUI.EndPass();
            Coroutines.ResumeEndOfFrame();
            RunDestroys();
            RunLoads();
        }

        // An application message to every script on the active scene objects (enabled or not, as Unity sends it).
        internal static void SendToAll(string message, object value)
        {
            foreach (GameObject go in new List<GameObject>(ActiveObjects()))
                Messages.SendToObject(go, message, value);
        }

        internal static void Reset()
        {
            PoolWork.Reset();
            foreach (GameObject root in s_Roots.ToArray())
                if (!root.m_Destroyed) DestroyNow(root);
            s_Roots.Clear();
            s_Enabled.Clear();
            s_StartQueue.Clear();
            s_Destroys.Clear();
            s_Loads.Clear();
            LoadedLevelName = string.Empty;
            Coroutines.Reset();
            Invokes.Reset();
            AutoFill.Reset();
            PhysicsWorld.Reset();
            Animator.ResetAll();
        }
    }
}
