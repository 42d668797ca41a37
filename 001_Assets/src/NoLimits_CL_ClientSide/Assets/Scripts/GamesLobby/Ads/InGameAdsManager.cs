/*
 * Routes the lobby's ad requests to the right ad network and placement, and runs the Fyber
 * offerwall flow. LinkExternalManagers caches the manager singletons, and InitAdMediation starts
 * Tapdaq, AdColony and Ogury. The Show* methods pick a placement string, call Tapdaq or AdColony,
 * and turn the response into the caller's onSuccess or onFailure callback. For the offerwall,
 * ShowFreeGoldOffer stores one success listener and then requests the offerwall. Fyber events come
 * back through OnFyberEvent and either fire that listener after a delay or show a
 * platform-specific error.
 */
using JalraNix;
using UnityEngine.Events;
using System.Collections;
using UnityEngine;
using JalraNix.Addons;

public class InGameAdsManager : MonoSingletonBase<InGameAdsManager>
{

    #region Enums

    /// <summary>
    /// GAME_QUIT and GAME_BREAK have fixed values of 100 and 101. ShowRewardedAds gives its own
    /// placement only to LOBBY_CHIPS, CHOWS_TREAT, CHOWS_MAGIC and TREASURE_CHEST, and every other
    /// value uses the generic rewarded placement.
    /// </summary>
    public enum AdTypes { REWARDED_VIDEO, LOBBY_CHIPS, CHOWS_TREAT, CHOWS_MAGIC, TREASURE_CHEST, TOURNAMENT_TIP, GAME_QUIT = 100, GAME_BREAK = 101 }

    #endregion

    #region Private Serialized Inspector Attributes

    /// <summary>
    /// These are the default placement names passed to Tapdaq. Because they are serialized, values
    /// set in the inspector replace them.
    /// </summary>
    [SerializeField] private string _RewardedVideo = "rewardedVideo";
    [SerializeField] private string _LobbyChips = "lobby-chips";
    [SerializeField] private string _ChowsTreat = "chows-treat";
    [SerializeField] private string _ChowsMagic = "chows-magic";
    [SerializeField] private string _TreasureChest = "treasure-chest";

    [SerializeField] private string _GameQuit = "game-quit";
    [SerializeField] private string _StaticInterstitial = "game-break";

    /// <summary>
    /// Limits how many successful AdColony rewarded videos ShowAlternativeRewardedAds allows before
    /// it switches to Tapdaq. A value of 0 removes the limit.
    /// </summary>
    [SerializeField] private int _AlternativeVideoMax = 7;

    #endregion

    #region Private Variables

    /// <summary>
    /// Holds at most one listener, because ShowFreeGoldOffer clears it before adding the next one.
    /// </summary>
    private UnityEvent _onOfferwallSuccess = new UnityEvent();

    private NotificationManager _notificationManager;
    private UserDataManager _userDataManager;
    private WebDebug _webDebug;
    private FyberManager _fyberManager;
    private TapDaqManager _tapDaqManager;
    private AdColonyManager _adColonyManager;
    private OguryManager _oguryManager;
    /// <summary>
    /// Counts successful AdColony rewarded videos. InitAdMediation resets it to 0.
    /// </summary>
    private int _alternativePtr;

    #endregion


    #region Overriden Methods

    protected override void InitSingleton() { }

    /// <summary>
    /// Call this before InitAdMediation or any Show method, because they use these fields directly.
    /// Ogury and AdColony have their own links set up only the first time, so repeat calls keep the
    /// cached references.
    /// </summary>
    public override void LinkExternalManagers()
    {
        if (_notificationManager == null)
            _notificationManager = NotificationManager.Instance;

        if (_userDataManager == null)
            _userDataManager = UserDataManager.Instance;

        if (_webDebug == null)
            _webDebug = WebDebug.Instance;

        if (_tapDaqManager == null)
            _tapDaqManager = TapDaqManager.Instance;

        if (_fyberManager == null)
            _fyberManager = FyberManager.Instance;

        if (_oguryManager == null)
        {
            _oguryManager = OguryManager.Instance;
            _oguryManager.LinkExternalManagers();
        }

        if (_adColonyManager == null)
        {
            _adColonyManager = AdColonyManager.Instance;
            _adColonyManager.LinkExternalManagers();
        }

    }

    #endregion

    #region SDK

    public void InitAdMediation(string acctId, bool gdprGranted)
    {
        _tapDaqManager.InitAds(gdprGranted);
        _adColonyManager.InitAds(acctId, gdprGranted);
        _oguryManager.InitAds();
        _alternativePtr = 0;
    }

    /// <summary>
    /// The adType argument does not change the placement here: every call uses the game-quit
    /// placement through Tapdaq's video call.
    /// </summary>
    public void ShowVideoAds(AdTypes adType, UnityAction onSuccess, UnityAction onFailure)
    {
        string placement = string.Empty;
        placement = _GameQuit;

        _tapDaqManager.ShowVideo(placement, (TapDaqManager.ResponseData responseData) =>
        {
            if (responseData.IsSuccessful)
            {
                onSuccess.Invoke();
            }
            else
            {
                onFailure.Invoke();
            }

        });

    }

    public void ShowRewardedAds(AdTypes adType, UnityAction onSuccess, UnityAction onFailure)
    {

        string placement = string.Empty;
        switch (adType)
        {
            case AdTypes.LOBBY_CHIPS:
                placement = _LobbyChips;
                break;

            case AdTypes.CHOWS_TREAT:
                placement = _ChowsTreat;
                break;

            case AdTypes.CHOWS_MAGIC:
                placement = _ChowsMagic;
                break;

            case AdTypes.TREASURE_CHEST:
                placement = _TreasureChest;
                break;

            default:
                placement = _RewardedVideo;
                break;
        }

        _tapDaqManager.ShowRewardedVideo(placement, (TapDaqManager.ResponseData responseData) =>
        {
            if (responseData.IsSuccessful)
            {
                onSuccess.Invoke();
            }
            else
            {
                onFailure.Invoke();
            }
        });
    }

    /// <summary>
    /// AdColony is tried while the counter is at most the maximum. With the default of 7, it is
    /// tried for counter values 0 through 7, and from the ninth call after 8 successes the request
    /// goes straight to Tapdaq. Only a successful AdColony response increases the counter.
    /// </summary>
    public void ShowAlternativeRewardedAds(UnityAction onSuccess, UnityAction onFailure)
    {
        bool showAds = false;
        bool disableAds = true;

        disableAds = false;

        if (!disableAds)
        {
            if (_alternativePtr <= _AlternativeVideoMax || _AlternativeVideoMax == 0)
            {
                // showAds holds AdColony's return value from starting the video. If AdColony
                // reports a failed response later, the caller gets onFailure and there is no
                // fallback.
                showAds = _adColonyManager.ShowRewardedVideo((AdColonyManager.ResponseData response) =>
                {
                    if (response.IsSuccessful)
                    {
                        _alternativePtr++;
                        onSuccess();
                    }
                    else
                    {
                        onFailure();
                    }
                });
            }
        }

        // Falls back to Tapdaq's generic rewarded placement when AdColony was not attempted or did
        // not start, and passes the same callbacks through.
        if (!showAds || disableAds)
        {
            ShowRewardedAds(AdTypes.REWARDED_VIDEO, onSuccess, onFailure);
        }

    }

    public void ShowStaticInterstitial(AdTypes adType, UnityAction onSuccess, UnityAction onFailure)
    {
        string placement = string.Empty;
        placement = _StaticInterstitial;

        _tapDaqManager.ShowInterstitialAds(placement, (TapDaqManager.ResponseData responseData) =>
        {
            if (responseData.IsSuccessful)
            {
                onSuccess.Invoke();
            }
            else
            {
                onFailure.Invoke();
            }
        });

    }

    public void ShowTapdaqDebugger()
    {
        _tapDaqManager.LaunchDebugger();
    }

    #endregion

    #region Offerwall

    /// <summary>
    /// Fyber sends every later event, both log messages and offerwall results, to OnFyberEvent.
    /// </summary>
    public void InitOfferWall(string uniqueUserId, bool gdprGranted)
    {
        _fyberManager.InitAds(uniqueUserId, gdprGranted, OnFyberEvent);
    }

    private void OnFyberEvent(FyberManager.FyberResponseData responseData)
    {
        bool isSuccessful = responseData.IsSuccessful;

        switch (responseData.EventType)
        {

            case FyberManager.EventTypes.SHOW_FYBER_LOG:
                OnFyberLogEvent(responseData.Data);
                break;
            case FyberManager.EventTypes.OFFERWALL:

                if (isSuccessful)
                {
                    OnOfferwallSuccess();
                }
                else
                {

                    OnOfferwallFailure();
                }

                break;

            default:
                break;
        }

    }

    private void OnFyberLogEvent(string eventLog)
    {

        _webDebug.Log(eventLog);
    }

    private void OnOfferwallSuccess()
    {

        // Invoke finds the method by its string name, so renaming CoOnOfferwallSuccess silently
        // stops the success listener. The success listener fires 2 seconds after Fyber reports
        // success.
        Invoke("CoOnOfferwallSuccess", 2.0f);
    }

    private void CoOnOfferwallSuccess()
    {
        _onOfferwallSuccess.Invoke();

    }

    /// <summary>
    /// OSXPlayer is grouped with iPhonePlayer, so it gets the iOS error code. Every other platform
    /// gets the generic code.
    /// </summary>
    private void OnOfferwallFailure()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.FREE_GOLD_UNAVAILABLE_ANDROID, true);
        }
        else if ((Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer))
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.FREE_GOLD_UNAVAILABLE_IOS, true);
        }
        else
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.FREE_GOLD_UNAVAILABLE, true);
        }

    }

    /// <summary>
    /// Removing earlier listeners first means only this call's onSuccess runs. A null onSuccess
    /// leaves no listener at all.
    /// </summary>
    public void ShowFreeGoldOffer(UnityAction onSuccess)
    {
        _onOfferwallSuccess.RemoveAllListeners();

        if (onSuccess != null)
            _onOfferwallSuccess.AddListener(onSuccess);

        StartCoroutine(CoShowOfferwall());
    }

    private IEnumerator CoShowOfferwall()
    {
        // The request to Fyber waits 0.1 seconds, by way of a coroutine on this MonoBehaviour.
        yield return new WaitForSeconds(0.1f);
        _fyberManager.RequestOfferwall();
    }

    #endregion

}
