// Part of the Unity engine stand-in: the host API, used by the player (stubs/UnityPlayer) and by the tests.
// Game files never import UnityEngine.Host.
using System;
using System.IO;

namespace UnityEngine.Host
{
    public static class Player
    {
        private static string s_PrefsPath;
        private static string s_ResourcesPath;
        private static string s_DataPath;

        // Seconds of one frame (unscaled). Time.deltaTime is TimeStep * Time.timeScale.
        public static float TimeStep { get; set; } = 1f / 30f;

        // PlayerPrefs file. Default: $UNITY_PREFS_PATH, else PlayerPrefs.json in DataPath.
        public static string PrefsPath
        {
            get { return s_PrefsPath ?? (s_PrefsPath = Env("UNITY_PREFS_PATH") ?? Path.Combine(DataPath, "PlayerPrefs.json")); }
            set { s_PrefsPath = value; PlayerPrefs.Reset(); }
        }

        // The game's Resources folder. Default: $UNITY_RESOURCES_PATH, else Resources beside the program.
        public static string ResourcesPath
        {
            get { return s_ResourcesPath ?? (s_ResourcesPath = Env("UNITY_RESOURCES_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Resources")); }
            set { s_ResourcesPath = value; Resources.ClearCache(); }
        }

        // Application.persistentDataPath (created when read). Default: $UNITY_DATA_PATH, else <temp>/WELDAZO/data.
        public static string DataPath
        {
            get
            {
                if (s_DataPath == null) s_DataPath = Env("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "WELDAZO", "data");
                Directory.CreateDirectory(s_DataPath);
                return s_DataPath;
            }
            set { s_DataPath = value; }
        }

        // Set by Application.Quit() (which also saves PlayerPrefs, as Unity does on exit).
        public static bool QuitRequested { get; set; }

        public static int ScreenWidth { get; set; } = 720;
        public static int ScreenHeight { get; set; } = 1280;
        public static string DeviceId { get; set; } = "linux-player";
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // The levels of the build, in order: OnLevelWasLoaded gets a loaded level's index here (-1 if not listed).
        public static string[] Levels { get; set; } = new string[0];

        private static string Env(string name)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? null : v;
        }

        // Waits for the pool work queued from the last player, destroys every object, clears caches and input, sets
        // time to zero, the random draws to those of seed 1 and host settings back to their defaults.
        public static void Reset()
        {
            Engine.Reset();
            Random.InitState(1);
            Resources.ClearCache();
            Input.Reset();
            Time.Reset();
            Social.Active = null;
            s_PrefsPath = s_ResourcesPath = s_DataPath = null;
            PlayerPrefs.Reset();
            TimeStep = 1f / 30f;
            QuitRequested = false;
            ScreenWidth = 720;
            ScreenHeight = 1280;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Levels = new string[0];
            GUI.Reset();
        }

        // One frame: the pool work queued from the main thread run to its end, input latch, pending Start, FixedUpdate and physics once per whole fixed step of scaled time,
        // Update, Invoke, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, destroys, then level loads asked
        // for in an earlier frame (OnLevelWasLoaded).
        public static void Step() { Engine.Frame(); }

        // Runs frames until the given (unscaled) seconds have passed.
        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds - TimeStep * 0.001f;
            while (Time.unscaledTime < end) Engine.Frame();
        }

        // Runs frames until done() is true (checked before each frame) or maxSeconds (unscaled) have passed.
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (true)
            {
                if (done()) return true;
                if (Time.unscaledTime >= end) return false;
                Engine.Frame();
            }
        }

        // The program ends (the host calls it once before exiting, also after Application.Quit): OnApplicationQuit to
        // every script, then PlayerPrefs saved, as Unity does on exit.
        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void SetMouse(Vector3 position, bool down) { Input.SetMouse(0, position, down); }

        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

        // The next OnGUI pass presses the IMGUI button (GUI.Button) whose text is this.
        public static void PressGuiButton(string text) { GUI.Press(text); }

        // The texts of the IMGUI buttons drawn in the last OnGUI pass, in order (an open dialog's buttons).
        public static string[] GuiButtons() { return GUI.LastButtons(); }

        // The scene's root objects, in creation order (prefabs and loaded assets are not in the scene).
        public static GameObject[] RootObjects() { return Engine.Roots(); }
    }
}
