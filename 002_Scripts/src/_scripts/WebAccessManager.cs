/*
 * Wraps the app's two kinds of web access in a singleton manager. A server check tells the caller
 * CONNECTING at once, then passes the form fields to the ConnectivityManager and turns each of its
 * four outcome callbacks into a ResponseData with the matching EventTypes value. Form posts run as
 * a coroutine on this object, so their replies reach the callbacks in a later frame.
 * LinkExternalManagers must run before CheckInternetConnection, because that is where the
 * ConnectivityManager reference is taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using JalraNix;

/// <summary>
/// Web access of the app: the load-balancer check (handed on to the ConnectivityManager)
/// and form posts to the web pages.
/// </summary>
public class WebAccessManager : MonoSingletonBase<WebAccessManager>
{
    #region Enums

    /// <summary>
    /// CONNECTING is sent by this class itself; each of the other four matches one
    /// ConnectivityManager callback.
    /// </summary>
    public enum EventTypes { SERVER_UP, SERVER_DOWN, WRONG_CLIENT, CONNECTING, CONNECTION_UNAVAILABLE }

    #endregion

    #region Classes

    [System.Serializable]
    public class ResponseData
    {
        public EventTypes EventType;
        public string Data;

        public ResponseData(EventTypes eventType, string data)
        {
            EventType = eventType;
            Data = data;
        }
    }

    #endregion

    #region Private Variables

    private ConnectivityManager _connectivityManager;

    #endregion

    #region MonoSingletonBase Implementations

    protected override void InitSingleton()
    {
    }

    public override void LinkExternalManagers()
    {
        // An already linked manager is kept, so calling this again does not replace it.
        if (_connectivityManager == null)
        {
            _connectivityManager = ConnectivityManager.Instance;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Checks the game server through the load balancer; a SERVER_UP reply carries "reply,socketIP,wssIP,userIP".
    /// </summary>
    public void CheckInternetConnection(UnityAction<ResponseData> onResponse, Dictionary<string, string> formFields, bool usePrimaryURI)
    {
        // Sent before the check starts, so a caller can show progress before any reply arrives.
        onResponse(new ResponseData(EventTypes.CONNECTING, string.Empty));

        _connectivityManager.CheckInternetByForm(
            (string reply) => onResponse(new ResponseData(EventTypes.SERVER_UP, reply)),
            (string reply) => onResponse(new ResponseData(EventTypes.SERVER_DOWN, reply)),
            (string reply) => onResponse(new ResponseData(EventTypes.WRONG_CLIENT, reply)),
            () => onResponse(new ResponseData(EventTypes.CONNECTION_UNAVAILABLE, string.Empty)),
            usePrimaryURI,
            formFields);
    }

    /// <summary>
    /// Posts the form fields to the URL; the page's text goes to onResponse, a failure to onError.
    /// </summary>
    public void SendWebRequest(string url, Dictionary<string, string> formFields, UnityAction<string> onResponse, UnityAction<string> onError)
    {
        StartCoroutine(CoSendWebRequest(url, formFields, onResponse, onError));
    }

    #endregion

    #region Coroutines

    private IEnumerator CoSendWebRequest(string url, Dictionary<string, string> formFields, UnityAction<string> onResponse, UnityAction<string> onError)
    {
        UnityWebRequest webRequest = UnityWebRequest.Post(url, formFields);

        // Suspends the coroutine until the request finishes; the checks below run only after that.
        yield return webRequest.SendWebRequest();

        // A transport failure and an HTTP error status both take the error branch, so onResponse
        // gets only successful pages.
        if (!webRequest.isNetworkError && !webRequest.isHttpError)
        {
            TraceLog("WWW Response: " + webRequest.downloadHandler.text);
            if (onResponse != null)
            {
                onResponse(webRequest.downloadHandler.text);
            }
        }
        else
        {
            TraceLog("WWW Error: " + webRequest.error);
            if (onError != null)
            {
                onError(webRequest.error);
            }
        }
    }

    #endregion
}
