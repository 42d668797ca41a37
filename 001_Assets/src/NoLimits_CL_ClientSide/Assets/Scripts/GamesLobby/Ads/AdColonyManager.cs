// Stands in for the AdColony SDK as well as wrapping it: no SDK is linked, so once initialized a rewarded video
// plays to its end and reports that it was watched.
using UnityEngine;
using UnityEngine.Events;
using JalraNix;

public class AdColonyManager : MonoSingletonBase<AdColonyManager>
{
    #region Classes

    [System.Serializable]
    public class ResponseData
    {
        public bool IsSuccessful;
    }

    #endregion

    #region Private Variables

    private bool _isInitialized;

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

    public void InitAds(string acctId, bool gdprGranted)
    {
        _isInitialized = true;
        TraceLog("Ads initialized for " + acctId + ", GDPR granted: " + gdprGranted);
    }

    /// <summary>
    /// Plays a rewarded video; returns False when none can be shown (ads not initialized).
    /// </summary>
    public bool ShowRewardedVideo(UnityAction<ResponseData> onResponse)
    {
        if (!_isInitialized)
        {
            return false;
        }

        TraceLog("Rewarded Video played");
        if (onResponse != null)
        {
            onResponse(new ResponseData() { IsSuccessful = true });
        }
        return true;
    }

    #endregion
}
