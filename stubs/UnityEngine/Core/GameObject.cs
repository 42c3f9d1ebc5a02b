// Part of the Unity engine stand-in (UnityEngine.GameObject): components, activity, tags, layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // Kept out of the scene (a prefab or a loaded asset): no messages, not found by Find.
        internal bool m_IsAsset;
        internal bool m_KeepOnLoad;
        private string m_Tag = "Untagged";
        private int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            base.SetName(name);
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset) Engine.AddRoot(this);
        }

        public Transform transform { get { return m_Transform; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        // Live in the scene and active: what receives messages and is found by Find.
        internal bool ActiveInScene { get { return !m_IsAsset && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.RefreshHierarchy(this);
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here, and null or empty becomes "Untagged"; Unity accepts
            // only tags defined in the project's tag list and logs an error for any other.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// The comparison is a plain string match here, while Unity also logs an error when the tag
        /// is not defined in the project.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored here, while Unity accepts only layers in the range 0 to 31 and
            // logs an error for others.
            set { m_Layer = value; }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (c.IsAlive && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (c.IsAlive && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (c.IsAlive && c is T) results.Add((T)(object)c);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (Component c in ComponentsInChildren(type, includeInactive)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (Component c in ComponentsInChildren(typeof(T), includeInactive)) list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return new List<Component>(ComponentsInChildren(type, includeInactive)).ToArray();
        }

        internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (m_Destroyed || (!includeInactive && !activeInHierarchy)) yield break;
            foreach (Component c in m_Components.ToArray())
                if (c.IsAlive && type.IsInstanceOfType(c)) yield return c;
            foreach (Transform child in m_Transform.m_Children.ToArray())
                foreach (Component c in child.m_GameObject.ComponentsInChildren(type, includeInactive))
                    yield return c;
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            foreach (Component c in ComponentsInParent(type, includeInactive)) return c;
            return null;
        }

        internal IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c.IsAlive && type.IsInstanceOfType(c)) yield return c;
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.SendToObject(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        private static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            bool received = Messages.SendToObject(go, methodName, parameter);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                received |= Broadcast(child.m_GameObject, methodName, parameter);
            return received;
        }

        // Active scene objects only; "a/b" is a path of names.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (go.name != first) continue;
                if (rooted && go.m_Transform.m_Parent != null) continue;
                if (rest == null) return go;
                Transform t = go.m_Transform.Find(rest);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }
    }
}
