// Part of the Unity engine stand-in (UnityEngine.Application): platform, paths, level loads and Quit.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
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

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isLoadingLevel { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static string persistentDataPath { get { return Host.Player.DataPath; } }
        public static string temporaryCachePath { get { return Host.Player.CachePath; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static string version { get { return Host.Player.Version; } }
        public static string bundleIdentifier { get { return Host.Player.BundleIdentifier; } }
        public static string productName { get { return Host.Player.ProductName; } }
        public static string companyName { get { return Host.Player.CompanyName; } }
        public static string unityVersion { get { return "5.1.0f3"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static NetworkReachability internetReachability { get { return Host.Player.Reachability; } }

        public static string loadedLevelName { get { return Engine.LoadedLevelName; } }

        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Host.Player.QuitRequested = true;
        }

        public static void LoadLevel(string name) { Engine.RequestLoad(name); }

        public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestLoad(levelName); }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public sealed class Screen
    {
        public static int width { get { return Host.Player.ScreenWidth; } }
        public static int height { get { return Host.Player.ScreenHeight; } }
        public static float dpi { get { return Host.Player.ScreenDpi; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Host.Player.DeviceId; } }
        public static string deviceModel { get { return "Linux"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return 2048; } }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return false; }
    }
}
