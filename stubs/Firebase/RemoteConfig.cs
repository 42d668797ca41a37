// Stand-in for Firebase Remote Config (Firebase.RemoteConfig, the legacy static API): there is no remote project, so a
// fetch succeeds with nothing new and every value read is the default the app set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Error,
        Throttled
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }

        public FetchFailureReason LastFetchFailureReason { get; internal set; }

        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        private readonly string _value;

        internal ConfigValue(string value)
        {
            _value = value;
        }

        public string StringValue
        {
            get { return _value ?? string.Empty; }
        }
    }

    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, string> _defaults = new Dictionary<string, string>();
        private static ConfigInfo _info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };
        private static bool _fetchWaiting;

        public static ConfigInfo Info
        {
            get { return _info; }
        }

        /// <summary>Replaces the defaults; values are kept as the text Remote Config serves.</summary>
        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            _defaults.Clear();
            foreach (KeyValuePair<string, object> entry in defaults)
            {
                _defaults[entry.Key] = ToText(entry.Value);
            }
        }

        /// <summary>The (absent) remote project answers at once: success, with no values of its own.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            _info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success };
            _fetchWaiting = true;
            return Task.CompletedTask;
        }

        /// <summary>True when a fetch was waiting to be activated.</summary>
        public static bool ActivateFetched()
        {
            bool activated = _fetchWaiting;
            _fetchWaiting = false;
            return activated;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            _defaults.TryGetValue(key, out value);
            return new ConfigValue(value);
        }

        private static string ToText(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
