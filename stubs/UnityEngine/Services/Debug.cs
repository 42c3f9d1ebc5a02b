// Part of the Unity engine stand-in (UnityEngine.Debug): logs to standard output; warnings and errors get a prefix.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public sealed class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string line;
            switch (type)
            {
                case LogType.Warning: line = "Warning: " + text; break;
                case LogType.Error: line = "Error: " + text; break;
                case LogType.Exception: line = "Exception: " + text; break;
                default: line = text; break;
            }
            Console.Out.WriteLine(line);
            Console.Out.Flush();
            // The stack trace handed to logMessageReceived is empty except for exceptions, where
            // it is the exception's own text; Unity passes a real stack trace.
            Application.CallLogCallback(text, type == LogType.Exception ? message.ToString() : string.Empty, type);
        }
    }
}
