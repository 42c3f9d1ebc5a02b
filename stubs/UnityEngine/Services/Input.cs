// Part of the Unity engine stand-in (UnityEngine.Input): mouse, keys and touches fed by the host
// (UnityEngine.Host.Player); the state is latched at the start of each frame, Down/Up last that one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108,
        M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119,
        X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
        JoystickButton0 = 330, JoystickButton1 = 331
    }

    public sealed class Input
    {
        // What the host has set; latched into the frame state by Latch().
        private static readonly HashSet<KeyCode> s_HostKeys = new HashSet<KeyCode>();
        private static readonly bool[] s_HostMouse = new bool[3];
        private static Vector3 s_HostMousePosition;
        private static Touch[] s_HostTouches = new Touch[0];
        private static readonly Dictionary<string, float> s_HostAxes = new Dictionary<string, float>();

        private static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();
        private static readonly bool[] s_Mouse = new bool[3];
        private static readonly bool[] s_PrevMouse = new bool[3];
        private static Vector3 s_MousePosition;
        private static Vector3 s_PrevMousePosition;
        private static Touch[] s_Touches = new Touch[0];

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) s_HostKeys.Add(key); else s_HostKeys.Remove(key);
        }

        internal static void SetMouse(int button, Vector3 position, bool down)
        {
            s_HostMousePosition = position;
            s_HostMouse[button] = down;
        }

        internal static void SetTouches(Touch[] touches) { s_HostTouches = touches ?? new Touch[0]; }

        internal static void SetAxis(string axisName, float value) { s_HostAxes[axisName] = value; }

        internal static void Latch()
        {
            s_PrevKeys = s_Keys;
            s_Keys = new HashSet<KeyCode>(s_HostKeys);
            for (int i = 0; i < 3; i++)
            {
                s_PrevMouse[i] = s_Mouse[i];
                s_Mouse[i] = s_HostMouse[i];
            }
            s_PrevMousePosition = s_MousePosition;
            s_MousePosition = s_HostMousePosition;
            s_Touches = (Touch[])s_HostTouches.Clone();
        }

        internal static void Reset()
        {
            s_HostKeys.Clear();
            s_Keys.Clear();
            s_PrevKeys.Clear();
            for (int i = 0; i < 3; i++) s_HostMouse[i] = s_Mouse[i] = s_PrevMouse[i] = false;
            s_HostMousePosition = s_MousePosition = s_PrevMousePosition = Vector3.zero;
            s_HostTouches = s_Touches = new Touch[0];
            s_HostAxes.Clear();
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool mousePresent { get { return true; } }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_Mouse[button] && !s_PrevMouse[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && !s_Mouse[button] && s_PrevMouse[button]; }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Keys.Contains(key) && s_PrevKeys.Contains(key); }

        public static bool anyKey { get { return s_Keys.Count > 0 || s_Mouse[0] || s_Mouse[1] || s_Mouse[2]; } }
        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode k in s_Keys) if (!s_PrevKeys.Contains(k)) return true;
                for (int i = 0; i < 3; i++) if (s_Mouse[i] && !s_PrevMouse[i]) return true;
                return false;
            }
        }

        public static float GetAxisRaw(string axisName)
        {
            float v;
            if (s_HostAxes.TryGetValue(axisName, out v)) return v;
            switch (axisName)
            {
                case "Horizontal": return Dir(KeyCode.RightArrow, KeyCode.D) - Dir(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Dir(KeyCode.UpArrow, KeyCode.W) - Dir(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X": return s_MousePosition.x - s_PrevMousePosition.x;
                case "Mouse Y": return s_MousePosition.y - s_PrevMousePosition.y;
                default: return 0f;
            }
        }

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        private static float Dir(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
    }
}
