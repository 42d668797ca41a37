using UnityEngine;

namespace com.mirifen.fw.core {
    public static class AppDebug {
        public static void Log(string message, string tracePrefix = "") {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
            Debug.Log(tracePrefix + " : " + message);
#endif
        }

        public static void LogWarning(string message, string tracePrefix = "") {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
            Debug.LogWarning(tracePrefix + " : " + message);
#endif
        }

        public static void LogError(string message, string tracePrefix = "") {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
            Debug.LogError(tracePrefix + " : " + message);
#endif
        }
    }
}  // end com.mirifen.fw.core
