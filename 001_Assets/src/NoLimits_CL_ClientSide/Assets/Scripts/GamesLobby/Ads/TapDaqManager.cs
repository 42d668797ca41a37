// Stands in for the Tapdaq ad mediation SDK as well as wrapping it: no SDK is linked, so once initialized every ad
// plays to its end (a rewarded video reports that it was watched, other ads that they closed).
using UnityEngine;
using UnityEngine.Events;
using JalraNix;

public class TapDaqManager : MonoSingletonBase<TapDaqManager>
{
    #region Classes

    [System.Serializable]
    public class ResponseData
    {
        public bool IsSuccessful;
        public string Placement;
    }

    #endregion

    #region Private Variables

    private bool _isInitialized;
    private bool _gdprGranted;

    #endregion

    #region MonoSingletonBase Implementations

    protected override void InitSingleton()
    {
    }

    public override void LinkExternalManagers()
    {
    }

    #endregion

    #region Public Methods

    public void InitAds(bool gdprGranted)
    {
        _gdprGranted = gdprGranted;
        _isInitialized = true;
        TraceLog("Ads initialized, GDPR granted: " + gdprGranted);
    }

    public void ShowVideo(string placement, UnityAction<ResponseData> onResponse)
    {
        ShowAd("Video", placement, onResponse);
    }

    public void ShowRewardedVideo(string placement, UnityAction<ResponseData> onResponse)
    {
        ShowAd("Rewarded Video", placement, onResponse);
    }

    public void ShowInterstitialAds(string placement, UnityAction<ResponseData> onResponse)
    {
        ShowAd("Interstitial", placement, onResponse);
    }

    public void LaunchDebugger()
    {
        TraceLog("Debugger: initialized " + _isInitialized + ", GDPR granted " + _gdprGranted);
    }

    #endregion

    #region Private Methods

    private void ShowAd(string adType, string placement, UnityAction<ResponseData> onResponse)
    {
        TraceLog(adType + " at " + placement + (_isInitialized ? " played" : " unavailable, ads not initialized"));
        if (onResponse != null)
        {
            onResponse(new ResponseData() { IsSuccessful = _isInitialized, Placement = placement });
        }
    }

    #endregion
}
