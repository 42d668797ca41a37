/*
 * Wraps the Tapjoy SDK in a single persistent MonoBehaviour. OnEnable subscribes to the SDK's
 * static events and creates the video and offerwall placements, and OnDisable unsubscribes.
 * Connect stores the log and connect callbacks and the user id, then connects or reports success
 * at once. The request and show methods check connection and IsOfferwallReady first. SDK callbacks
 * keep that flag current, re-request content after use and fire the success or failure
 * UnityEvents. Each UnityEvent is cleared before a listener is added, so a new caller replaces the
 * previous one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using JalraNix.Utilities;

using TapjoyUnity;
using com.mirifen.fw.core.events;

public class TapJoyManager : MonoBehaviour
{
    #region Constants and Enums

    /// <summary>
    /// Picks which of the six success or failure events SetListeners replaces; the connect events
    /// are set through Connect instead.
    /// </summary>
    public enum EventTypes
    {
        OFFERWALL_SUCCESS,
        OFFERWALL_FAILURE,

        EARN_CURRENCY_SUCCESS,
        EARN_CURRENCY_FAILURE,

        VIDEO_ADS_SUCCESS,
        VIDEO_ADS_FAILURE,
    }
    #endregion

    #region Public Properties

    public bool IsShowing { get; set; }

    public bool IsConnected { get; set; }

    /// <summary>
    /// Set true only in OnPlacementContentReady when content is available for the offerwall
    /// placement name. It is cleared by a new request, an empty result, a dismiss, a connect
    /// failure and Awake.
    /// </summary>
    public bool IsOfferwallReady { get; set; }

    public bool MustPreload { get; set; }

    #endregion Public Properties

    #region Static Properties

    private static TapJoyManager _instance = null;

    /// <summary>
    /// Lazily creates a GameObject with this component when no instance exists yet.
    /// </summary>
    public static TapJoyManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake before returning, and _instance is still null at that
                // point, so Awake registers this new component and the assignment here stores the
                // same object again.
                _instance = new GameObject("TapJoyManager").AddComponent<TapJoyManager>();
            }
            return _instance;
        }
    }
    #endregion Static Properties

    /// <summary>
    /// The rewarded-video placement. Its content is requested when it is created and again after
    /// each completed video or each show attempt without ready content.
    /// </summary>
    private TJPlacement _directPlayPlacement;
    /// <summary>
    /// Replaced in OnPlacementContentReady by the placement object the SDK reports as ready, when
    /// its name matches.
    /// </summary>
    private TJPlacement _offerwallPlacement;
    private TJPlacement _samplePlacement;


    /// <summary>
    /// Passed to Tapjoy.Connect by ConnectTapJoy on every connect attempt.
    /// </summary>
    [SerializeField]
    private string _AndroidSdkKey = "YOUR_TAPJOY_SDK_KEY";
    /// <summary>
    /// Placement names are compared as strings in the callbacks to tell offerwall events from video
    /// events.
    /// </summary>
    [SerializeField]
    private string _OfferwallPlacementName = "LobbyGoldCoins";
    [SerializeField]
    private string _VideoPlacementName = "VideoGoldCoins";
    [SerializeField]
    private bool _LogEvents = true;

    /// <summary>
    /// Each event holds one caller listener at a time, because every method that sets a listener
    /// removes all existing ones first.
    /// </summary>
    UnityEvent _onConnectSuccess = new UnityEvent();
    UnityEvent _onConnectFailure = new UnityEvent();
    UnityEvent _onOfferwallSuccess = new UnityEvent();
    UnityEvent _onOfferwallFailure = new UnityEvent();
    UnityEvent _onEarnCurrencySuccess = new UnityEvent();
    UnityEvent _onEarnCurrencyFailure = new UnityEvent();
    UnityEvent _onVideoAdsSuccess = new UnityEvent();
    UnityEvent _onVideoAdsFailure = new UnityEvent();


    /// <summary>
    /// Carries every log line to the listener given to Connect; LogEvent forwards lines only while
    /// _LogEvents is true.
    /// </summary>
    StringUnityEvent _onLogEvent = new StringUnityEvent();

    /// <summary>
    /// Kept when Connect receives a null or empty id. It prefixes log lines and is sent to
    /// Tapjoy.SetUserID once the connection succeeds.
    /// </summary>
    private string _uniqueUserId = string.Empty;

    void Awake()
    {
        // A second manager destroys its own GameObject at once, so only the first instance
        // survives scene loads.
        if (_instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        InitManager();
    }

    void InitManager()
    {
        ResetFlags();
    }

    void ResetFlags()
    {
        IsConnected = false;
        IsShowing = false;
        IsOfferwallReady = false;
        MustPreload = false;
    }

    /// <summary>
    /// Subscribes to the SDK's static events. The placements are created only while their fields
    /// are null, so enabling the component again keeps the existing objects and doesn't request
    /// video content again.
    /// </summary>
    void OnEnable()
    {
        Tapjoy.OnConnectSuccess += this.OnConnectSuccess;
        Tapjoy.OnConnectFailure += this.OnConnectFailure;

        // Placement callbacks
        TJPlacement.OnRequestSuccess += this.OnPlacementRequestSuccess;
        TJPlacement.OnRequestFailure += this.OnPlacementRequestFailure;
        TJPlacement.OnContentReady += this.OnPlacementContentReady;
        TJPlacement.OnContentShow += this.OnPlacementContentShow;
        TJPlacement.OnContentDismiss += this.OnPlacementContentDismiss;
        TJPlacement.OnPurchaseRequest += this.OnPurchaseRequest;
        TJPlacement.OnRewardRequest += this.OnRewardRequest;

        // Video callbacks
        TJPlacement.OnVideoStart += this.OnVideoStart;
        TJPlacement.OnVideoError += this.OnVideoError;
        TJPlacement.OnVideoComplete += this.OnVideoComplete;

        // Currency callbacks
        Tapjoy.OnAwardCurrencyResponse += this.OnAwardCurrencySuccess;
        Tapjoy.OnAwardCurrencyResponseFailure += this.OnAwardCurrencyFailure;
        Tapjoy.OnSpendCurrencyResponse += this.OnSpendCurrencySuccess;
        Tapjoy.OnSpendCurrencyResponseFailure += this.OnSpendCurrencyFailure;
        Tapjoy.OnGetCurrencyBalanceResponse += this.OnGetCurrencyBalanceSuccess;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += this.OnGetCurrencyBalanceFailure;
        Tapjoy.OnEarnedCurrency += this.OnEarnCurrency;


        if (_directPlayPlacement == null)
        {
            _directPlayPlacement = TJPlacement.CreatePlacement(_VideoPlacementName);
            if (_directPlayPlacement != null)
            {
                // Video content is requested as soon as the placement exists; the offerwall
                // placement waits for RequestOfferwall.
                _directPlayPlacement.RequestContent();
            }
        }

        if (_offerwallPlacement == null)
        {
            _offerwallPlacement = TJPlacement.CreatePlacement(_OfferwallPlacementName);
        }
    }

    /// <summary>
    /// Removes exactly the handlers OnEnable added, so the static SDK events hold no reference to a
    /// disabled or destroyed manager.
    /// </summary>
    void OnDisable()
    {
        Tapjoy.OnConnectSuccess -= this.OnConnectSuccess;
        Tapjoy.OnConnectFailure -= this.OnConnectFailure;

        // Placement callbacks
        TJPlacement.OnRequestSuccess -= this.OnPlacementRequestSuccess;
        TJPlacement.OnRequestFailure -= this.OnPlacementRequestFailure;
        TJPlacement.OnContentReady -= this.OnPlacementContentReady;
        TJPlacement.OnContentShow -= this.OnPlacementContentShow;
        TJPlacement.OnContentDismiss -= this.OnPlacementContentDismiss;
        TJPlacement.OnPurchaseRequest -= this.OnPurchaseRequest;
        TJPlacement.OnRewardRequest -= this.OnRewardRequest;

        // Video callbacks
        TJPlacement.OnVideoStart -= this.OnVideoStart;
        TJPlacement.OnVideoError -= this.OnVideoError;
        TJPlacement.OnVideoComplete -= this.OnVideoComplete;

        // Currency callbacks
        Tapjoy.OnAwardCurrencyResponse -= this.OnAwardCurrencySuccess;
        Tapjoy.OnAwardCurrencyResponseFailure -= this.OnAwardCurrencyFailure;
        Tapjoy.OnSpendCurrencyResponse -= this.OnSpendCurrencySuccess;
        Tapjoy.OnSpendCurrencyResponseFailure -= this.OnSpendCurrencyFailure;
        Tapjoy.OnGetCurrencyBalanceResponse -= this.OnGetCurrencyBalanceSuccess;
        Tapjoy.OnGetCurrencyBalanceResponseFailure -= this.OnGetCurrencyBalanceFailure;
        Tapjoy.OnEarnedCurrency -= this.OnEarnCurrency;
    }

    /// <summary>
    /// Call this before the request methods: it wires the log listener and connect callbacks,
    /// records the user id and starts the connection.
    /// </summary>
    public void Connect(string uniqueUserId, UnityAction<string> onLogEvent, UnityAction onConnectSuccess = null, UnityAction onConnectFailure = null)
    {
        // The log listener is always replaced, whereas the connect callbacks below are replaced
        // only when non-null, so passing null keeps the earlier ones.
        _onLogEvent.RemoveAllListeners();
        _onLogEvent.AddListener(onLogEvent);

        if (onConnectSuccess != null)
        {
            _onConnectSuccess.RemoveAllListeners();
            _onConnectSuccess.AddListener(onConnectSuccess);
        }

        if (onConnectFailure != null)
        {
            _onConnectFailure.RemoveAllListeners();
            _onConnectFailure.AddListener(onConnectFailure);
        }

        if (!String.IsNullOrEmpty(uniqueUserId))
        {
            _uniqueUserId = uniqueUserId;
        }

        ConnectTapJoy();
    }

    void ConnectTapJoy()
    {
        string sdkKey = _AndroidSdkKey;
        // When the SDK already reports a connection, OnConnectSuccess is called directly, so
        // callers still get their success callback and the user id is still applied.
        if (!Tapjoy.IsConnected)
            Tapjoy.Connect(sdkKey);
        else
            OnConnectSuccess();
    }

    /// <summary>
    /// A null listener is ignored and leaves the current one in place; otherwise it becomes the
    /// only listener of the chosen event.
    /// </summary>
    public void SetListeners(EventTypes eventType, UnityAction actionListener)
    {
        if (actionListener != null)
        {
            switch (eventType)
            {
                case EventTypes.OFFERWALL_SUCCESS:
                    _onOfferwallSuccess.RemoveAllListeners();
                    _onOfferwallSuccess.AddListener(actionListener);
                    break;

                case EventTypes.OFFERWALL_FAILURE:
                    _onOfferwallFailure.RemoveAllListeners();
                    _onOfferwallFailure.AddListener(actionListener);
                    break;

                case EventTypes.EARN_CURRENCY_SUCCESS:
                    _onEarnCurrencySuccess.RemoveAllListeners();
                    _onEarnCurrencySuccess.AddListener(actionListener);
                    break;

                case EventTypes.EARN_CURRENCY_FAILURE:
                    _onEarnCurrencyFailure.RemoveAllListeners();
                    _onEarnCurrencyFailure.AddListener(actionListener);
                    break;

                case EventTypes.VIDEO_ADS_SUCCESS:
                    _onVideoAdsSuccess.RemoveAllListeners();
                    _onVideoAdsSuccess.AddListener(actionListener);
                    break;

                case EventTypes.VIDEO_ADS_FAILURE:
                    _onVideoAdsFailure.RemoveAllListeners();
                    _onVideoAdsFailure.AddListener(actionListener);
                    break;
            }
        }
    }

    public void RequestOfferwall()
    {
        // The flag is cleared first, so ShowOfferwall can't show stale content before the new
        // request reports content ready.
        IsOfferwallReady = false;
        if (Tapjoy.IsConnected)
        {
            _offerwallPlacement.RequestContent();
        }
        else
        {
            // When not connected, this only reconnects and doesn't queue the offerwall request;
            // the caller has to request again once connected.
            LogEvent("[" + _uniqueUserId + "] TapJoyManager : RequestOfferwall Failed : Not connected, re-connecting...");
            ConnectTapJoy();
        }
    }

    public void RequestRewardedVideo()
    {
        if (Tapjoy.IsConnected)
        {
            _directPlayPlacement.RequestContent();
        }
        else
        {
            LogEvent("[" + _uniqueUserId + "] TapJoyManager : DirectPlayVideo Failed : Not connected, re-connecting...");
            ConnectTapJoy();
        }
    }

    /// <summary>
    /// Non-null callbacks replace the current video listeners. Success is fired later, from
    /// OnVideoComplete; failure can fire at once from here or later from OnVideoError.
    /// </summary>
    public void ShowRewardedVideo(UnityAction onRewardedVideoSuccess, UnityAction onRewardedVideoFailure)
    {
        if (onRewardedVideoSuccess != null)
        {
            _onVideoAdsSuccess.RemoveAllListeners();
            _onVideoAdsSuccess.AddListener(onRewardedVideoSuccess);
        }

        if (onRewardedVideoFailure != null)
        {
            _onVideoAdsFailure.RemoveAllListeners();
            _onVideoAdsFailure.AddListener(onRewardedVideoFailure);
        }

        if (Tapjoy.IsConnected)
        {
            // Check whether there is available content and show the content if available.
            if (_directPlayPlacement.IsContentReady())
            {
                _directPlayPlacement.ShowContent();
            }
            else
            {
                LogEvent("TapJoyManager : DirectPlayVideo Failed : No content available for " + _VideoPlacementName);
                // A fresh request is started before the failure callback, so a later call may find
                // content ready.
                _directPlayPlacement.RequestContent();
                _onVideoAdsFailure.Invoke();
            }
        }
        else
        {
            LogEvent("TapJoyManager : DirectPlayVideo Failed : Not connected, re-connecting...");
            ConnectTapJoy();
            _onVideoAdsFailure.Invoke();
        }
    }

    /// <summary>
    /// Shows only content already marked ready. Otherwise the failure callback fires first and then
    /// a new request starts.
    /// </summary>
    public void ShowOfferwall()
    {
        if (IsOfferwallReady)
        {
            _offerwallPlacement.ShowContent();
        }
        else
        {
            LogEvent("TapJoyManager : ShowOfferwall Failed : No content available, requesting...");
            _onOfferwallFailure.Invoke();
            RequestOfferwall();
        }
    }

    void OnConnectSuccess()
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnConnectSuccess");
        // SetUserID is skipped when no user id was ever supplied.
        if (!String.IsNullOrEmpty(_uniqueUserId))
        {
            Tapjoy.SetUserID(_uniqueUserId);
        }
        IsConnected = true;
        _onConnectSuccess.Invoke();
    }

    void OnConnectFailure()
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnConnectFailure");
        // A failed connection clears all four flags, including IsOfferwallReady.
        ResetFlags();
        _onConnectFailure.Invoke();
    }

    void LogEvent(string eventLog)
    {
        if (_LogEvents)
        {
            _onLogEvent.Invoke(eventLog);
        }
    }

    /// <summary>
    /// A successful request doesn't mark the offerwall ready; that waits for
    /// OnPlacementContentReady.
    /// </summary>
    void OnPlacementRequestSuccess(TJPlacement placement)
    {
        if (placement.IsContentAvailable())
        {
            LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnPlacementRequestSuccess : Content available for " + placement.GetName());
        }
        else
        {
            LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnPlacementRequestSuccess : No content available for " + placement.GetName());
            if (placement.GetName() == _OfferwallPlacementName)
            {
                IsOfferwallReady = false;
            }
        }
    }

    /// <summary>
    /// The offerwall failure event fires for a failed request on any placement, the video placement
    /// included.
    /// </summary>
    public void OnPlacementRequestFailure(TJPlacement placement, string error)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnPlacementRequestFailure : Request for " + placement.GetName() + " has failed because: " + error);
        _onOfferwallFailure.Invoke();
    }

    public void OnPlacementContentReady(TJPlacement placement)
    {
        if (placement.IsContentAvailable())
        {
            LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnPlacementContentReady : Content available for " + placement.GetName());
            if (placement.GetName() == _OfferwallPlacementName)
            {
                IsOfferwallReady = true;
                // The field is updated to the placement object the SDK reports, so ShowOfferwall
                // shows the one holding the ready content.
                _offerwallPlacement = placement;
            }
        }
        else
        {
            LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnPlacementContentReady : No content available");
            if (placement.GetName() == _OfferwallPlacementName)
            {
                IsOfferwallReady = false;
            }
        }
    }

    public void OnPlacementContentShow(TJPlacement placement)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnPlacementContentShow : " + placement.GetName());
    }

    public void OnPlacementContentDismiss(TJPlacement placement)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnPlacementContentDismiss : " + placement.GetName());
        // Closing the offerwall counts as its success. A new request is started before the success
        // callback, so the next ShowOfferwall waits for fresh content.
        if (placement.GetName() == _OfferwallPlacementName)
        {
            IsOfferwallReady = false;
            RequestOfferwall();
            _onOfferwallSuccess.Invoke();
        }
    }

    /// <summary>
    /// The request is acknowledged at once; nothing is bought or granted here.
    /// </summary>
    void OnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnPurchaseRequest");
        request.Completed();
    }

    /// <summary>
    /// Acknowledged at once without granting the item here; rewards reach callers through the
    /// currency and video callbacks.
    /// </summary>
    void OnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnRewardRequest");
        request.Completed();
    }

    /// <summary>
    /// The only currency response that raises a caller event; the balance, spend and
    /// earned-currency callbacks below only log.
    /// </summary>
    void OnAwardCurrencySuccess(string currencyName, int balance)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnAwardCurrencySuccess : currencyName=" + currencyName + ", balance=" + balance);
        _onEarnCurrencySuccess.Invoke();
    }

    /// <summary>
    /// Raises the earn-currency failure listener set through SetListeners.
    /// </summary>
    void OnAwardCurrencyFailure(string error)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnAwardCurrencyFailure : " + error);
        _onEarnCurrencyFailure.Invoke();
    }

    void OnGetCurrencyBalanceSuccess(string currencyName, int balance)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnGetCurrencyBalanceSuccess : currencyName=" + currencyName + ", balance=" + balance);
    }

    void OnGetCurrencyBalanceFailure(string error)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnGetCurrencyBalanceFailure : " + error);
    }

    void OnSpendCurrencySuccess(string currencyName, int balance)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnSpendCurrencySuccess : currencyName=" + currencyName + ", balance=" + balance);
    }

    void OnSpendCurrencyFailure(string error)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnSpendCurrencyFailure : " + error);
    }

    void OnEarnCurrency(string currencyName, int amount)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnEarnCurrency : currencyName=" + currencyName + ", amount=" + amount);
    }

    void OnVideoStart(TJPlacement placement)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnVideoStart for placement " + placement.GetName());
    }

    /// <summary>
    /// Errors on any placement fire the video failure event.
    /// </summary>
    void OnVideoError(TJPlacement placement, string message)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnVideoError for placement " + placement.GetName() + ", message=" + message);
        _onVideoAdsFailure.Invoke();
    }

    void OnVideoComplete(TJPlacement placement)
    {
        LogEvent("[" + _uniqueUserId + "] TapJoyManager : OnVideoComplete for placement " + placement.GetName());
        // Any placement whose name differs from the offerwall name is treated as the rewarded
        // video: new content is requested before the success callback fires.
        if (placement.GetName() != _OfferwallPlacementName)
        {
            _directPlayPlacement.RequestContent();
            _onVideoAdsSuccess.Invoke();
        }
    }
}
