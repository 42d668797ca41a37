using UnityEngine;

namespace JalraNix
{
    /// <summary>
    /// Base class that supplies common methods to derived MonoBehaviour classes
    /// </summary>
    public abstract class MonoActorBase : MonoBehaviour
    {
        /// <summary>
        /// Toggles trace settings
        /// </summary>
        [Tooltip("Toggles trace logging on this component")]
        [SerializeField]
        private bool _EnableTrace = true;

        /// <summary>
        /// Class Trace Log
        /// - Called from derived classes
        /// </summary>
        /// <param name="message">Message to output</param>
        protected void TraceLog(string message)
        {
            // Trace output is gated per component by this inspector toggle, which defaults to on;
            // the component's transform name is passed as the log source.
            if (_EnableTrace)
            {
                AppDebug.Log(message, transform.name);
            }
        }

        /// <summary>
        /// Class Trace Error
        /// - Called from derived classes
        /// </summary>
        /// <param name="message">Message to Error</param>
        protected void TraceError(string message)
        {
            if (_EnableTrace)
            {
                AppDebug.LogError(message, transform.name);
            }
        }

        /// <summary>
        /// Class Trace Warning
        /// - Called from derived classes
        /// </summary>
        /// <param name="message">Message to Warn</param>
        protected void TraceWarning(string message)
        {
            if (_EnableTrace)
            {
                AppDebug.LogWarning(message, transform.name);
            }
        }

        /// <summary>
        /// Passes the main camera to each Canvas component instantiated from prefabs
        /// </summary>
        public void SetCamera()
        {
            // Only a Canvas on this same GameObject is updated; children are not searched, and
            // without one the call does nothing. Camera.main is read at call time.
            var canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.worldCamera = Camera.main;
            }
        }

        /// <summary>
        /// Lets derived classes check the toggle before building a trace message.
        /// </summary>
        protected bool IsTraceEnabled()
        {
            return _EnableTrace;
        }
    }
}
