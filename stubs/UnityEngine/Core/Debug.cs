// Stand-in for UnityEngine.Debug (Unity engine): log lines go to Debug.Sink (standard output by default).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where log lines go; the host may replace it.</summary>
        public static Action<string> Sink = Console.WriteLine;

        /// <summary>
        /// Fixed at false in this stub; in Unity it is true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static bool developerConsoleVisible { get; set; }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Sink(Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Sink("[warning] " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Sink("[error] " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Host.Exceptions.Add(exception);
            Sink("[exception] " + exception);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
        public static void Assert(bool condition, string message) { if (!condition) LogError(message); }

        /// <summary>
        /// The DrawLine, DrawRay, Break and ClearDeveloperConsole overloads have empty bodies here,
        /// while Unity draws lines in the Scene view, pauses the Editor and clears the console.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
