// Stand-in for UnityEngine.Debug: writes the game's log to the console and keeps it for the host and tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    class ConsoleLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new ConsoleLogger();
        // A release build unless UNITY_DEVELOPMENT_BUILD is set (not "0"): then a development build, as the debug tools are run.
        public static bool isDebugBuild => Environment.GetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD") is string v && v != "" && v != "0";
        public static bool developerConsoleVisible { get; set; }

        // Every message logged, with its type, for the host and tests to read; writing to the console can be turned off.
        public static readonly List<(LogType type, string message)> Messages = new List<(LogType, string)>();
        public static bool WriteToConsole = true;
        public static bool WriteStackTraces;

        static void Write(LogType type, object message, string stackTrace = "")
        {
            if (!unityLogger.logEnabled) return;
            string text = message?.ToString() ?? "Null";
            lock (Messages) Messages.Add((type, text));
            if (WriteToConsole) Console.WriteLine("[" + type + "] " + text + (WriteStackTraces && stackTrace != "" ? "\n" + stackTrace : ""));
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
