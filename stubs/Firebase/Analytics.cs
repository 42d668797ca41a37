// Stand-in for Firebase Analytics (Firebase.Analytics): events are kept in memory for the run instead of being sent.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        private static readonly List<string> _loggedEvents = new List<string>();

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            _loggedEvents.Add(name + ":" + parameterName + "=" + parameterValue);
        }

        /// <summary>Stand-in only: the events logged so far, as "name:parameter=value".</summary>
        public static IList<string> LoggedEvents
        {
            get { return _loggedEvents.AsReadOnly(); }
        }
    }
}
