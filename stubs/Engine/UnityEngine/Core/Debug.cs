// Stand-in for UnityEngine.Debug: log lines go to the player loop's log handler.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Null logs as an empty string here; Unity prints Null.
        /// </summary>
        public static void Log(object message) { EngineLoop.Log(LogType.Log, Convert.ToString(message)); }
        public static void LogWarning(object message) { EngineLoop.Log(LogType.Warning, Convert.ToString(message)); }
        public static void LogError(object message) { EngineLoop.Log(LogType.Error, Convert.ToString(message)); }
        public static void LogException(Exception exception) { EngineLoop.Log(LogType.Exception, exception.ToString()); }
    }
}
