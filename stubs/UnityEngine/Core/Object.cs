// Part of the Unity engine stand-in (UnityEngine.Object): names, instance ids, `== null` after Destroy,
// Destroy/Instantiate/Find and DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only DontSave and HideAndDontSave are defined here, with Unity's values; Unity also has None
    /// and the single flags that these two combine.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int s_NextInstanceID;

        private int m_InstanceID;
        private string m_Name;
        internal bool m_Destroyed;

        public Object()
        {
            // Ids here count up from 1 for every object; in Unity, objects made at runtime get
            // negative ids instead.
            m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceID);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name ?? string.Empty; }
        internal virtual void SetName(string value) { m_Name = value; }

        public HideFlags hideFlags { get; set; }

        // A member-wise copy with its own instance id (Instantiate of engine assets).
        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceID);
            return copy;
        }

        internal virtual bool IsAlive { get { return !m_Destroyed; } }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null);
            bool yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            if (yNull) return !x.IsAlive;
            if (xNull) return !y.IsAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return exists != null; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is ignored here, so assets are destroyed like any object, while
        /// Unity refuses to destroy an asset and logs an error unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindObjects(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
