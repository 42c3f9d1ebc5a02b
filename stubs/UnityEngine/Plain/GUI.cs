// Part of the Unity engine stand-in: immediate-mode GUI (GUI, GUIStyle, GUISkin). Nothing is drawn and
// styles keep what is set. OnGUI runs once a frame (Core/Engine.cs); in it a window calls its function, and a
// button returns true when its text is the one the host pressed for this pass (Host.Player.PressGuiButton); the
// texts of the buttons a pass drew are kept for the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperCenter = 1,
        MiddleCenter = 4
    }

    public enum FontStyle
    {
        Bold = 1
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            font = other.font;
            Copy(other.normal, normal);
            Copy(other.hover, hover);
            Copy(other.active, active);
        }

        private static void Copy(GUIStyleState from, GUIStyleState to)
        {
            to.textColor = from.textColor;
            to.background = from.background;
        }

        public string name { get; set; } = string.Empty;
        public GUIStyleState normal { get; } = new GUIStyleState();
        public GUIStyleState hover { get; } = new GUIStyleState();
        public GUIStyleState active { get; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public Font font { get; set; }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
    }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin s_Skin;

        public static GUISkin skin
        {
            get { return s_Skin ?? (s_Skin = new GUISkin()); }
            set { s_Skin = value; }
        }

        public static bool enabled { get; set; } = true;

        private static string s_Requested;
        private static string s_Pressed;
        private static readonly List<string> s_Drawn = new List<string>();
        private static string[] s_LastDrawn = new string[0];

        internal static void Press(string text) { s_Requested = text; }

        internal static string[] LastButtons() { return s_LastDrawn; }

        internal static void BeginPass()
        {
            s_Pressed = s_Requested;
            s_Requested = null;
            s_Drawn.Clear();
        }

        internal static void EndPass()
        {
            s_Pressed = null;
            s_LastDrawn = s_Drawn.ToArray();
        }

        internal static void Reset()
        {
            s_Requested = s_Pressed = null;
            s_Drawn.Clear();
            s_LastDrawn = new string[0];
        }

        // A button drawn in this pass: true once, for the first enabled one with the pressed text.
        internal static bool Pressed(string text)
        {
            if (text == null) return false;
            s_Drawn.Add(text);
            if (!enabled || text != s_Pressed) return false;
            s_Pressed = null;
            return true;
        }

        public static bool Button(Rect position, string text) { return Pressed(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }
        public static void Label(Rect position, string text, GUIStyle style) { }

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            if (func != null) func(id);
            return clientRect;
        }
    }
}
