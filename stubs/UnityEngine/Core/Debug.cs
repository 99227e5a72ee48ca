// Stand-in for UnityEngine.Debug (Unity engine console): messages go to the console and to Stubs.Engine.Logged.
using System;
using System.Globalization;
using Stubs;

namespace UnityEngine
{
    public static class Debug
    {
        // Set by the host through Stubs.Engine.DebugBuild (false: a release build).
        public static bool isDebugBuild => Engine.DebugBuild;

        public static void Log(object message) => Engine.Log("Log", Text(message));
        public static void LogWarning(object message) => Engine.Log("Warning", Text(message));
        public static void LogError(object message) => Engine.Log("Error", Text(message));
        public static void LogFormat(string format, params object[] args) => Engine.Log("Log", Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Engine.Log("Error", Format(format, args));

        // How the engine reports an exception thrown by game code: type, message and stack.
        internal static void LogException(Exception e, string context)
        {
            // The stack up to where the engine called into the game (the reflection frames below it are noise).
            var stack = e.StackTrace ?? "";
            foreach (var marker in new[] { "   at InvokeStub_", "   at System.Reflection." })
            {
                int cut = stack.IndexOf(marker, StringComparison.Ordinal);
                if (cut > 0) stack = stack.Substring(0, cut).TrimEnd();
            }
            Engine.Log("Exception", $"{e.GetType().FullName}: {e.Message}  [in {context}]\n{stack}");
        }

        static string Text(object message) => message?.ToString() ?? "Null";

        static string Format(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);
    }
}
