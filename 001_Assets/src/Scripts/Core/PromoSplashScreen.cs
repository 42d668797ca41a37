/*
 * Shows a queue of promotional banners from the Tongits Wars API and reports what the user did to
 * a single caller-supplied listener. ShowSplashBanners resets state, requests "Lobby" promotions
 * and, on success, spawns one pooled DynamicImage per static ad and starts CheckBanners.
 * CheckBanners polls every 0.2 seconds until every image reports loaded, then ShowBanners brings
 * the first unshown banner on top. A click ends the splash, while a cancel moves on to the next
 * unshown banner. OnSplashComplete sends COMPLETE, clears the pool and deactivates the object once
 * no banners remain, the request fails, or the timeout fires before loading finishes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using JalraNix;
using JalraNix.Utilities;
using JalraNix.UI;
using JalraNix.Addons.TongitsWarsApi;

public class PromoSplashScreen : MonoActorBase
{
    /// <summary>
    /// The same key spawns the banners and clears them, so every banner this screen creates lives
    /// in this one pool.
    /// </summary>
    [SerializeField] private string _PoolKey;
    /// <summary>
    /// Delay in seconds passed to Invoke. It ends the splash only if the banners have not all
    /// loaded by then.
    /// </summary>
    [SerializeField] private int _SplashTimeOut = 10;

    private AppFramework _appFramework;
    private ObjectPoolManager _objectPoolManager;
    private UserDataManager _userDataManager;
    private TongitsWarsApiManager _tongitsWarsApi;

    /// <summary>
    /// Keyed by AdsId converted to int, so ad ids must be numeric text and unique, because
    /// Dictionary.Add throws on a repeated key.
    /// </summary>
    private Dictionary<int, DynamicImage> _dynamicImages = new Dictionary<int, DynamicImage>();
    private Coroutine _coCheckBanners;
    private Coroutine _coShowBanners;
    /// <summary>
    /// Set only by CheckBanners once every banner is loaded. After that, OnTimeOut does nothing, so
    /// the splash ends only through clicks, cancels or running out of banners.
    /// </summary>
    private bool _splashBannersLoaded;
    private Vector3 _splashPos = Vector3.zero;

    #region OBJECT EVENTS

    #region RESPONSE EVENT DATA

    [System.Serializable]
    public class ResponseEventData : ActorEventBase
    {
        public Actions Action;

        public ResponseEventData()
        {
            Action = Actions.DEFAULT;
        }
    }

    #endregion

    #region ACTIONS

    public enum Actions
    {
        DEFAULT,
        CLICK,
        CANCEL,
        COMPLETE,
        EXIT = 99
    }

    #endregion

    #region EVENTS / DELEGATES

    private class SplashEvent : UnityEvent<ResponseEventData> {	}

    private SplashEvent _onSplashAction = new SplashEvent();

    #endregion

    #endregion

    #region INTERNAL METHODS

    private void LinkExternalManagers()
    {
		if (_appFramework == null)
            _appFramework = AppFrameworkBase<AppFramework>.Instance;

        if (_objectPoolManager == null)
            _objectPoolManager = ObjectPoolManager.Instance;
		
        if (_userDataManager == null)
            _userDataManager = UserDataManager.Instance;
			
        if (_tongitsWarsApi == null)
            _tongitsWarsApi = TongitsWarsApiManager.Instance;
    }

	public void ShowSplashBanners(UnityAction<ResponseEventData> onSplashAction)
    {
        LinkExternalManagers();
        gameObject.SetActive(true);
        // Resets what a previous showing left behind before any new banners are spawned.
        _dynamicImages.Clear();
        HideAllSlides();
        _splashBannersLoaded = false;

        // Only one listener is kept, so a new call replaces the previous caller's handler.
        _onSplashAction.RemoveAllListeners();
        _onSplashAction.AddListener(onSplashAction);

        // Clear ObjectPool Cache
        _objectPoolManager.ClearObjectPool(_PoolKey);

        // Get Promo Ads
        _tongitsWarsApi.GetPromotions(
            "Lobby", 
            () => {
                // Runs only after GetPromotions succeeds, and reads the ad list the API manager
                // now holds.
                List<TongitsWarsApiManager.StaticAdsData> staticAdsData = _tongitsWarsApi.GetStaticAds();

                foreach (TongitsWarsApiManager.StaticAdsData promoData in staticAdsData) 
                {
                    // Spawn Object
                    GameObject ad = _objectPoolManager.Spawn(_PoolKey, _splashPos);

                    // A null spawn skips that ad entirely, so it is neither shown nor counted by
                    // CheckBanners.
                    if (ad != null) 
                    {
                        DynamicImage newImage = ad.GetComponent<DynamicImage>();
                        // OnSplashAction is the image's callback, and it reads the event's Data as
                        // the ad id that is passed here.
                        newImage.LoadFromURL(promoData.ImageUrl, promoData.AdsId, true, OnSplashAction);
                        _dynamicImages.Add(Convert.ToInt32(promoData.AdsId), newImage);
                    }
                }

                // Start Checking Banners
                _coCheckBanners = StartCoroutine(CheckBanners());

                // The timeout is counted from when the ad list arrives, not from when
                // ShowSplashBanners was called.
                Invoke("OnTimeOut", _SplashTimeOut);
            },
            (string status) => {
                // A failed request still sends COMPLETE, so the caller carries on as if there were
                // no banners.
                OnSplashComplete();
                TraceLog("GET PROMOTIONS ERROR : " + status);
            });
    }

    private void OnSplashAction(DynamicImage.ResponseEventData responseEventData)
    {
        string splashID = responseEventData.Data;
 
        PromoSplashScreen.ResponseEventData myResponse = new PromoSplashScreen.ResponseEventData()
        {
            Data = _tongitsWarsApi.GetStaticAdTargetUrlById(splashID)
        };
        
        string acctId = _userDataManager.GetUserProfile().AcctId;

        if (responseEventData.Action == DynamicImage.Actions.CLICK) 
        {
            // The listener receives CLICK followed by COMPLETE, because OnSplashComplete runs
            // right after.
            _tongitsWarsApi.SetAdClick(acctId, splashID);
            myResponse.Action = Actions.CLICK;
            _onSplashAction.Invoke(myResponse);
            OnSplashComplete();
        }
        else if (responseEventData.Action == DynamicImage.Actions.CANCEL)
        {
            _tongitsWarsApi.SetAdCancel(acctId, splashID);
            myResponse.Action = Actions.CANCEL;
            _onSplashAction.Invoke(myResponse);

            // Continue showing any banners in queue
            _coShowBanners = StartCoroutine(ShowBanners());
        }
    }

    private void OnTimeOut()
    {
        if (!_splashBannersLoaded) 
        {
            // The latest coroutine handles are stopped, because CheckBanners restarts itself and
            // overwrites _coCheckBanners on each poll.
            if (_coCheckBanners != null) 
                StopCoroutine(_coCheckBanners);

            if (_coShowBanners != null) 
                StopCoroutine(_coShowBanners);

            OnSplashComplete();
        }
    }

    private void OnSplashComplete()
    {
        // COMPLETE is sent while the screen is still active; the pool is cleared and the object
        // deactivated afterwards.
        _onSplashAction.Invoke(new PromoSplashScreen.ResponseEventData() { Action = Actions.COMPLETE });
        _dynamicImages.Clear();
        HideAllSlides();
        gameObject.SetActive(false);
    }
    #endregion

    #region PUBLIC METHODS

    public void Hide()
    {
        // Only deactivates the object. It sends no event, stops no coroutine and leaves the pooled
        // banners in place.
        gameObject.SetActive(false);
    }

    private void HideAllSlides()
    {
        // Clear ObjectPool Cache
        if (_objectPoolManager != null)
            _objectPoolManager.ClearObjectPool(_PoolKey);
    }

    /// <summary>
    /// Each pass counts the loaded banners. With 3 banners of which 2 are loaded, it waits 0.2 s
    /// and starts a fresh coroutine instead of looping. With 0 banners, 0 equals 0, so ShowBanners
    /// runs at once and completes the splash.
    /// </summary>
    private IEnumerator CheckBanners ()
    {
        int totalBanners = _dynamicImages.Count;
        int loadedBanners = 0;

        foreach (KeyValuePair<int, DynamicImage> dynamicImage in _dynamicImages) 
        {
            DynamicImage banner = dynamicImage.Value;

            if (banner.IsLoaded()) {
                loadedBanners += 1;
            }
        }

        if (loadedBanners == totalBanners) 
        {
            _splashBannersLoaded = true;
            _coShowBanners = StartCoroutine(ShowBanners());
        } 
        else 
        {
            yield return new WaitForSeconds(.2f);
            _coCheckBanners = StartCoroutine(CheckBanners());
        }
    }

    private IEnumerator ShowBanners()
    {
        // Shows only one banner per call. The loop stops at the first banner not yet shown, and
        // the next call comes from a cancel.
        bool bannerFound = false;

        // Show banners one by on until the queue is empty
        foreach (KeyValuePair<int, DynamicImage> dynamicImage in _dynamicImages) 
        {
            DynamicImage banner = dynamicImage.Value;

            if (!banner.IsShown()) 
            {
                banner.SetOnTop();
                bannerFound = true;
                break;
            }
        }

        // If all banners have been shown
        if (!bannerFound) 
            OnSplashComplete();

        yield return null;
    }

    #endregion
}
