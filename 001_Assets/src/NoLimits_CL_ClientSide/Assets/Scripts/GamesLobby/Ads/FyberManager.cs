// Stands in for the Fyber offerwall SDK as well as wrapping it: no SDK is linked, so once initialized a requested
// offerwall opens and is closed by the user, reported as a successful OFFERWALL event.
using UnityEngine;
using UnityEngine.Events;
using JalraNix;

public class FyberManager : MonoSingletonBase<FyberManager>
{
    #region Enums

    public enum EventTypes { SHOW_FYBER_LOG, OFFERWALL }

    #endregion

    #region Classes

    [System.Serializable]
    public class FyberResponseData
    {
        public bool IsSuccessful;
        public EventTypes EventType;
        public string Data;
    }

    private class FyberEvent : UnityEvent<FyberResponseData> { }

    #endregion

    #region Private Variables

    private FyberEvent _onFyberEvent = new FyberEvent();
    private string _userId = string.Empty;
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

    public void InitAds(string userId, bool gdprGranted, UnityAction<FyberResponseData> onFyberEvent)
    {
        _onFyberEvent.RemoveAllListeners();
        if (onFyberEvent != null)
        {
            _onFyberEvent.AddListener(onFyberEvent);
        }

        _userId = userId;
        _isInitialized = true;
        TraceLog("Offerwall initialized for " + userId + ", GDPR granted: " + gdprGranted);
    }

    public void RequestOfferwall()
    {
        TraceLog("Offerwall for " + _userId + (_isInitialized ? " opened and closed" : " unavailable, not initialized"));
        _onFyberEvent.Invoke(new FyberResponseData() { IsSuccessful = _isInitialized, EventType = EventTypes.OFFERWALL, Data = _userId });
    }

    #endregion
}
