/*
 * Sends log, warning and error messages to Unity's console, each with an optional trace tag and "
 * : " in front. Log("Ready", "App") prints "App : Ready", and an empty tag prints " : Ready".
 */
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix
{
    /// <summary>
    /// App-wide Debugging API
    /// Central point for Tracing 
    /// </summary>
    public static class AppDebug
    {
        public static void Log(string message, string tracePrefix = "")
        {
            Debug.Log(tracePrefix + " : " + message);
        }

        public static void LogWarning(string message, string tracePrefix = "")
        {
            Debug.LogWarning(tracePrefix + " : " + message);
        }

        public static void LogError(string message, string tracePrefix = "")
        {
            Debug.LogError(tracePrefix + " : " + message);
        }
 
    }
}
