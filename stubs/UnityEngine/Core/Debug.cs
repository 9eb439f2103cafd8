// Stand-in for UnityEngine.Debug: prints each message as it happens and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        // Stand-in only: tests may silence the console.
        public static bool echo = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        /// <summary>
        /// Only LogException passes a stack trace; by default Unity's logMessageReceived also gets
        /// one for Log, LogWarning and LogError.
        /// </summary>
        private static void Write(LogType type, object message, string stack = "")
        {
            string text = message?.ToString() ?? "Null";
            if (echo)
            {
                string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[warning] " : "[error] ";
                Console.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, stack, type);
        }
    }
}
