// Part of the Unity engine stand-in (UnityEngine.Application): platform, paths, level loads and Quit.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        /// <summary>
        /// Fixed at LinuxPlayer whatever the host runs on, where Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }

        public static string persistentDataPath { get { return Host.Player.DataPath; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static NetworkReachability internetReachability { get { return Host.Player.Reachability; } }

        public static string loadedLevelName { get { return Engine.LoadedLevelName; } }

        /// <summary>
        /// Only prints the URL to standard output; Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

        public static void Quit()
        {
            PlayerPrefs.Save();
            // Here Quit saves the prefs and sets a flag on Host.Player rather than closing the
            // player as Unity does.
            Host.Player.QuitRequested = true;
        }

        public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestLoad(levelName); }
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public sealed class Screen
    {
        public static int width { get { return Host.Player.ScreenWidth; } }
        public static int height { get { return Host.Player.ScreenHeight; } }
    }

    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Host.Player.DeviceId; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return false; }
    }
}
