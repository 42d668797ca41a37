// Stand-in for the Unity engine's Debug log and UnityEngine.Assertions: messages go to the console and to Debug.OnLog.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>Stand-in only: raised for every message logged, after it is printed (tests subscribe here).</summary>
        public static event Action<LogType, string> OnLog;

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        internal static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Warning:
                    Console.WriteLine("Warning: " + text);
                    break;
                case LogType.Error:
                case LogType.Assert:
                    Console.WriteLine("Error: " + text);
                    break;
                case LogType.Exception:
                    Console.WriteLine("Exception: " + text);
                    break;
                default:
                    Console.WriteLine(text);
                    break;
            }
            OnLog?.Invoke(type, text);
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>A failed assertion is logged as an error; the game goes on.</summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Debug.Write(LogType.Assert, "Assertion failed. " + (message ?? "Value was False"));
            }
        }
    }
}
