/*
 * Writes each analytics event to the app's trace log and then to Firebase Analytics, as one event
 * carrying a single string parameter. The manager keeps no state and needs no setup of its own, so
 * LogAnalytics can be called at any time once Firebase is available.
 */
using UnityEngine;
using Firebase.Analytics;

namespace JalraNix.Addons
{
    /// <summary>
    /// Handles the Firebase Analytics features of the app.
    /// </summary>
    public class FirebaseAnalyticsManager : MonoSingletonBase<FirebaseAnalyticsManager>
    {
        //-----------------------------------------------------------------

        #region MonoSingletonBase Implementations

        protected override void InitSingleton()
        {
        }

        public override void LinkExternalManagers()
        {
        }

        #endregion

        //-----------------------------------------------------------------

        #region Public Methods

        public void LogAnalytics(string eventName, string parameterName, string parameterValue)
        {
            TraceLog("Analytics: " + eventName + " " + parameterName + "=" + parameterValue);
            FirebaseAnalytics.LogEvent(eventName, parameterName, parameterValue);
        }

        #endregion
    }
}
