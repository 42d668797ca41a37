/*
 * Singleton that reports ad requests back to the caller through one shared UnityEvent carrying a
 * ResponseData. Each show call first clears the event's listeners and adds the caller's callback,
 * so only the latest callback hears a response. It then builds a ResponseData and invokes the
 * event within the same call. The event is created only in InitManager, reached from
 * InitSingleton, so show calls need that to have run first or they meet a null event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix.Addons
{
    public class UnityAdsManager : MonoSingletonBase<UnityAdsManager>
    {
        [Serializable]
        public class ResponseData
        {
            public AdsEventCodes EventCode;
            public bool IsSuccessful;
            public string ZoneId;

            /// <summary>
            /// With these defaults a new result reads as unsuccessful, of type DEFAULT, with an
            /// empty zone, until a field is set.
            /// </summary>
            public ResponseData()
            {
                EventCode = AdsEventCodes.DEFAULT;
                IsSuccessful = false;
                ZoneId = string.Empty;
            }
        }

        //~~~~~~~~~~~~~~~~~~~~~
        //Enums

        public enum AdsEventCodes
        {
            DEFAULT,
            NORMAL_ADS,
            REWARDED_ADS
        }

        private class UnityAdsEvent : UnityEvent<ResponseData>
        {
        }
        
        //~~~~~~~~~~~~~~~~~~~~~
        //Vars

        private UnityAdsEvent _onAdsResponse;

        //~~~~~~~~~~~~~~~~~~~~~
        //Inspector Variables

        [SerializeField] private string _DefaultAdZoneId = "rewardedVideo";

        /// <summary>
        /// Zone of the latest request: ShowRewardedVideo stores the resolved zone and ShowAds
        /// clears it.
        /// </summary>
        private string _zoneId = string.Empty;
        
        //~~~~~~~~~~~~~~~~~~~~~
        //Functions

        protected override void InitSingleton()
        {
            InitManager();
        }

        public override void LinkExternalManagers()
        {
            InitUnityAds();
        }
        
        private void InitManager()
        {
            _onAdsResponse = new UnityAdsEvent();
        }

        private void InitUnityAds()
        {
        }

        private string GetDefaultAdZoneId(string adZoneId)
        {
            // Null or empty falls back to the inspector value, so "" gives "rewardedVideo" unless
            // the inspector changes it, while "zoneA" stays "zoneA".
            return string.IsNullOrEmpty(adZoneId) ? _DefaultAdZoneId : adZoneId;
        }

        //~~~~~~~~~~~~~~~~~~~~~
        //Functions - public
        public bool IsRewardedAdsAvailable(string adZoneId)
        {
            return false;
        }

        public void ShowRewardedVideo(string adZoneId, UnityAction<ResponseData> onAdsResponse)
        {
            // Clearing first keeps callbacks from earlier requests from firing again on this
            // response.
            _onAdsResponse.RemoveAllListeners();
            _onAdsResponse.AddListener(onAdsResponse);

            _zoneId = GetDefaultAdZoneId(adZoneId);

            var data = new ResponseData()
            {
                EventCode = AdsEventCodes.REWARDED_ADS,
                IsSuccessful = false,
                ZoneId = _zoneId
            };
            
            // The callback runs before this method returns, always with IsSuccessful false.
            _onAdsResponse.Invoke(data);
        }

        public void ShowAds(UnityAction<ResponseData> onAdsResponse)
        {
            _onAdsResponse.RemoveAllListeners();
            _onAdsResponse.AddListener(onAdsResponse);

            _zoneId = string.Empty;
            
            var data = new ResponseData()
            {
                EventCode = AdsEventCodes.NORMAL_ADS,
                IsSuccessful = false
            };
            
            _onAdsResponse.Invoke(data);
        }

        //~~~~~~~~~~~~~~~~~~~~~
        //Functions - private

        private void RaiseAdsEvent(AdsEventCodes eventCode, bool isSuccessful, string zoneId = "")
        {
            // zoneId defaults to "", the same empty zone that ShowAds reports.
            _onAdsResponse.Invoke(new ResponseData() { EventCode = eventCode, IsSuccessful = isSuccessful, ZoneId = zoneId });
        }
    }
}
