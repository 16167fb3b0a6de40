// Stand-in for UnityEngine.Application (Unity engine): a desktop player whose folders the host sets.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string s_Persistent = Path.Combine(Path.GetTempPath(), "unity-headless");
        static string s_Data;

        public static string persistentDataPath { get { return s_Persistent; } }
        public static string dataPath { get { return s_Data ?? Path.Combine(s_Persistent, "Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } } // ships beside the program, as in a build
        public static string temporaryCachePath { get { return Path.Combine(s_Persistent, "Temp"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isFocused { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static string productName { get { return "PocketRogues"; } }
        public static string companyName { get { return "DefaultCompany"; } }
        public static string identifier { get { return "com.DefaultCompany.PocketRogues"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Always reports no network, whatever the machine has.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        /// <summary>Sets the folder Application.dataPath points at (default: persistentDataPath/Data).</summary>
        public static void SetDataPath(string path) { s_Data = path; }

        /// <summary>
        /// Nothing exits; the request is only recorded on Host, and the overload below ignores its
        /// exit code.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
        public static void Quit(int exitCode) { Host.QuitRequested = true; }
        /// <summary>
        /// The URL is only recorded, never opened.
        /// </summary>
        public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }

        /// <summary>
        /// Not part of Unity: points every derived folder at a new persistent path, then creates
        /// that path and the data folder.
        /// </summary>
        internal static void Reset(string persistentPath)
        {
            s_Persistent = persistentPath;
            s_Data = null;
            Directory.CreateDirectory(persistentPath);
            Directory.CreateDirectory(dataPath);
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
        }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
