// Part of the Unity engine stand-in (UnityEngine.ScriptableObject and TextAsset): data assets.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)SerializedFields.NewInstance(type);
            SendCreated(so);
            return so;
        }

        internal static void SendCreated(ScriptableObject so)
        {
            Messages.Call(so, "Awake", null);
            Messages.Call(so, "OnEnable", null);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(new byte[0]) { }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public override string ToString() { return text; }
    }
}
