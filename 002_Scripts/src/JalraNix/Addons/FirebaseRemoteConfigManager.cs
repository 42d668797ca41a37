/*
 * Wraps Firebase Remote Config. Start registers the serialized key/value pairs as defaults,
 * FetchConfig asks the server for new values, and GetValue reads the active value as a string. A
 * fetch ends in OnFetchComplete, which logs the task outcome and then branches on the SDK's
 * last-fetch status. Only a successful fetch activates the new values and calls the caller's
 * callback.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine.Events; 
using UnityEngine.UI;
using UnityEngine;
using Firebase;
using Firebase.RemoteConfig;

namespace JalraNix.Addons
{
    /// <summary>
    /// Handles the FirebaseRemoteConfig features of the app.
    /// </summary>
    public class FirebaseRemoteConfigManager : MonoSingletonBase <FirebaseRemoteConfigManager>
    {
        //-----------------------------------------------------------------

        #region Private Vars

        [SerializeField]
        private FirebaseConfigData[] _ConfigData;
        
        [SerializeField] 
        private Text _DebugText;

        //events
        private UnityEvent _onConfigFetched = new UnityEvent();

        #endregion
        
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

        #region Unity Life-cycle

        private void Start()
        {
            LinkExternalManagers();
            InitManager();
        }

        private void OnDestroy()
        {
        }

        #endregion
        
        //-----------------------------------------------------------------    
        
        #region Firebase SDK Integration

        private void InitManager()
        {
            Dictionary<string, object> defaults = new Dictionary<string, object>();

            // These are the values that are used if we haven't fetched data from the
            // server
            // yet, or if we ask for values that the server doesn't have:
            foreach (FirebaseConfigData iter in _ConfigData)
            {
                // Dictionary.Add throws on a repeated key, so a duplicate entry in _ConfigData
                // stops InitManager before SetDefaults runs.
                defaults.Add(iter.Key, iter.Value);
            }
            
            FirebaseRemoteConfig.SetDefaults(defaults);

            DebugLog("RemoteConfig configured and ready!");
            DebugLog("Firebase Messaging Initialized");
        }

        private void DebugLog(string logText)
        {
            TraceLog(logText);
        }
        
        public void FetchConfig(UnityAction onConfigFetched)
        {
            DebugLog("Fetching data...");
            // Only one callback is kept, because each call drops the earlier ones. If a previous
            // fetch finishes after this call, it invokes this newer callback.
            _onConfigFetched.RemoveAllListeners();
            
            if (onConfigFetched != null)
            {
                _onConfigFetched.AddListener(onConfigFetched);
            }

            // A zero cache expiration treats cached values as stale, so every call contacts the
            // server, subject to the throttling handled in OnFetchComplete.
            Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
            // Continuing on the current synchronization context runs OnFetchComplete back on the
            // calling thread. That is Unity's main thread when the call comes from game code, so
            // the callback can touch Unity objects.
            fetchTask.ContinueWith(OnFetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
        }
        
        private void OnFetchComplete(Task fetchTask)
        {
            if (fetchTask.IsCanceled)
            {
                DebugLog("Fetch canceled.");
            }
            else if (fetchTask.IsFaulted)
            {
                DebugLog("Fetch encountered an error.");
            }
            else if (fetchTask.IsCompleted)
            {
                DebugLog("Fetch completed successfully!");
            }

            ConfigInfo info = FirebaseRemoteConfig.Info;
            
            // The task checks above only log; this switch decides the outcome. The Failure and
            // Pending paths only log, so on those paths the callback passed to FetchConfig is
            // never invoked.
            switch (info.LastFetchStatus)
            {
                case LastFetchStatus.Success:
                    // GetValue does not see fetched values until they are activated; until then it
                    // returns the defaults or earlier activated values.
                    FirebaseRemoteConfig.ActivateFetched();
                    _onConfigFetched.Invoke();  
                    break;
                case LastFetchStatus.Failure:
                    switch (info.LastFetchFailureReason)
                    {
                        case FetchFailureReason.Error:
                            DebugLog("Fetch failed for unknown reason");
                            break;
                        case FetchFailureReason.Throttled:
                            DebugLog("Fetch throttled until " + info.ThrottledEndTime);
                            break;
                    }

                    break;
                case LastFetchStatus.Pending:
                    DebugLog("Latest Fetch call still pending.");
                    break;
            }
        }

        public string GetValue(string key)
        {
            return FirebaseRemoteConfig.GetValue(key).StringValue;
        }
        
        #endregion        
    }
}
