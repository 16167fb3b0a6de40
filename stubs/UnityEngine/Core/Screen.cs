// Stand-in for UnityEngine.Screen and SystemInfo (Unity engine): a fixed 1920x1080 desktop display.
namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static int s_Width, s_Height;
        static bool s_Full;

        static Screen() { Reset(); }

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get { return s_Full; } set { s_Full = value; } }
        public static FullScreenMode fullScreenMode { get; set; }
        public static ScreenOrientation orientation { get; set; }
        public static int sleepTimeout { get; set; }
        public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        /// <summary>
        /// The new size shows at once in width and height. Unity applies a resolution switch only
        /// after the current frame finishes.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { s_Width = w; s_Height = h; s_Full = full; }
        /// <summary>
        /// The preferred refresh rate is ignored here, while Unity uses it when it picks the
        /// fullscreen mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
        public static void SetResolution(int w, int h, FullScreenMode mode) { SetResolution(w, h, mode != FullScreenMode.Windowed); fullScreenMode = mode; }

        internal static void Reset()
        {
            s_Width = 1920;
            s_Height = 1080;
            s_Full = true;
            fullScreenMode = FullScreenMode.FullScreenWindow;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "headless-0000000000000001"; } }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return "headless"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        /// <summary>
        /// Memory size and processor count are fixed numbers in this stub. Unity reports the real
        /// values of the machine it runs on.
        /// </summary>
        public static int systemMemorySize { get { return 8192; } }
        public static int processorCount { get { return 4; } }
        public static string graphicsDeviceName { get { return "Headless"; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsVibration { get { return false; } }
    }
}
