// Part of the Unity engine stand-in (UnityEngine.Input): mouse and keys fed by the host (UnityEngine.Host.Player;
// it feeds no touches); the state is latched at the start of each frame, Down lasts that one frame.
using System;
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
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        C = 99,
        X = 120,
        Z = 122,
        JoystickButton0 = 330,
        JoystickButton1 = 331
    }

    public sealed class Input
    {
        // What the host has set; latched into the frame state by Latch().
        private static readonly HashSet<KeyCode> s_HostKeys = new HashSet<KeyCode>();
        private static readonly bool[] s_HostMouse = new bool[3];
        private static Vector3 s_HostMousePosition;

        private static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();
        private static readonly bool[] s_Mouse = new bool[3];
        private static readonly bool[] s_PrevMouse = new bool[3];
        private static Vector3 s_MousePosition;

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) s_HostKeys.Add(key); else s_HostKeys.Remove(key);
        }

        internal static void SetMouse(int button, Vector3 position, bool down)
        {
            s_HostMousePosition = position;
            s_HostMouse[button] = down;
        }

        internal static void Latch()
        {
            s_PrevKeys = s_Keys;
            s_Keys = new HashSet<KeyCode>(s_HostKeys);
            for (int i = 0; i < 3; i++)
            {
                s_PrevMouse[i] = s_Mouse[i];
                s_Mouse[i] = s_HostMouse[i];
            }
            s_MousePosition = s_HostMousePosition;
        }

        internal static void Reset()
        {
            s_HostKeys.Clear();
            s_Keys.Clear();
            s_PrevKeys.Clear();
            for (int i = 0; i < 3; i++) s_HostMouse[i] = s_Mouse[i] = s_PrevMouse[i] = false;
            s_HostMousePosition = s_MousePosition = Vector3.zero;
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Mouse[button]; }

        public static int touchCount { get { return 0; } }
        /// <summary>
        /// touchCount is always 0 here, unlike Unity on a touch device, so every index is out of
        /// range and this always throws.
        /// </summary>
        public static Touch GetTouch(int index) { throw new IndexOutOfRangeException(); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
    }
}
