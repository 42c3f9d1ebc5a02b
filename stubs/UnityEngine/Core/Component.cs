// Part of the Unity engine stand-in (UnityEngine.Component and Behaviour): what is attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        /// <summary>
        /// Reading this never throws, whereas Unity throws a MissingReferenceException once the
        /// component has been destroyed.
        /// </summary>
        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

        internal override bool IsAlive { get { return !m_Destroyed && m_GameObject != null && !m_GameObject.m_Destroyed; } }

        internal override string GetName() { return m_GameObject == null ? base.GetName() : m_GameObject.name; }

        internal override void SetName(string value)
        {
            if (m_GameObject == null) base.SetName(value); else m_GameObject.name = value;
        }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) Engine.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && IsAlive; } }
    }
}
