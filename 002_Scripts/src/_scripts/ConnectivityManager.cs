/*
 * Checks whether a game server is reachable by posting a form to a load-balancer page and raising
 * one of four caller-supplied events depending on the reply, and also keeps a two-letter country
 * code cached in PlayerPrefs. A call to CheckInternetByForm replaces all listeners and starts a
 * request, a timer and a response coroutine that race each other; whichever finishes first cancels
 * the other. After a timeout the request is retried once on the secondary URI before reporting no
 * internet. On a server-up reply, the country code may be fetched from the geolocator page before
 * the server-up listener runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using com.mirifen.fw.core;
using com.mirifen.fw.core.events;
using JalraNix.Utilities;


/// <summary>
/// Checks the availability of the game server through a load balancer page
/// and keeps the country code of the client.
/// </summary>
public class ConnectivityManager : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs keys read in CheckInternet and IsTimeToCheckCountryCode and written when a
	/// country code lookup finishes.
	/// </summary>
	private const string COUNTRY_CODE_KEY = "CT-CountryCodeISO";
	private const string LAST_CHECK_DATE_KEY = "CT-LastCountryCodeCheck";

	private StringUnityEvent _onServerUp = new StringUnityEvent();
	private StringUnityEvent _onServerDown = new StringUnityEvent();
	private StringUnityEvent _onWrongClient = new StringUnityEvent();
	private UnityEvent _onInternetUnavailable = new UnityEvent();

	/// <summary>
	/// Set when a request starts and cleared when the response coroutine resumes, so
	/// ConnectionTimer acts only if the response has not arrived yet.
	/// </summary>
	private bool _isConnecting;
	/// <summary>
	/// Counts requests in the current check; ConnectionTimer gives up once it reaches 2.
	/// </summary>
	private int _connectionAttempts;
	private WWW _www;
	private WWW _wwwCountryCode;
	private Dictionary<string, string> _formFields;

	[SerializeField]
	private string _PrimaryURI = "https://gameserver.example/web-tools/loadbalancer.php";

	[SerializeField]
	private string _SecondaryURI = "https://gameserver.example/web-tools/loadbalancer.php";

	[SerializeField]
	private string _GeoLocatorURI = "https://gameserver.example/web-tools/geolocator.php";

	[SerializeField]
	private float _ConnectionTimeout = 10f;

	[SerializeField]
	private string _ServerUpReply = "SERVER_UP";

	[SerializeField]
	private string _ServerDownReply = "SERVER_DOWN";

	[SerializeField]
	private string _WrongClientReply = "WRONG_CLIENT";

	[SerializeField]
	private int _CountryCodeCheckInterval = 5;

	[SerializeField]
	private bool _DebugEnabled = true;

	private static ConnectivityManager _instance = null;


	/// <summary>
	/// Gets or sets the country code of the client.
	/// </summary>
	public string CountryCode { get; set; }


	/// <summary>
	/// Gets the single instance of the ConnectivityManager.
	/// </summary>
	public static ConnectivityManager Instance
	{
		// Lazily resolves the instance: first any ConnectivityManager in the scene, otherwise a
		// new GameObject with the component added.
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ConnectivityManager>();
				if (_instance == null)
				{
					_instance = new GameObject(typeof(ConnectivityManager).Name).AddComponent<ConnectivityManager>();
				}
			}
			return _instance;
		}
	}


	private void Awake()
	{
		// A second manager destroys its own object so only the first one registered stays across
		// scene loads.
		if (_instance && _instance != this)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		_onServerUp = _onServerUp ?? new StringUnityEvent();
		_onServerDown = _onServerDown ?? new StringUnityEvent();
		_onWrongClient = _onWrongClient ?? new StringUnityEvent();
		_onInternetUnavailable = _onInternetUnavailable ?? new UnityEvent();
	}


	private void TraceMessage(string message)
	{
		if (_DebugEnabled)
		{
			AppDebug.Log(message, transform.name);
		}
	}


	/// <summary>
	/// Checks the server by posting a form and raises the listener matching the reply.
	/// </summary>
	/// <param name="onServerUp">Listener called when the server is up.</param>
	/// <param name="onServerDown">Listener called when the server is down.</param>
	/// <param name="onWrongClient">Listener called when the client is not accepted.</param>
	/// <param name="onInternetUnavailable">Listener called when no connection could be made.</param>
	/// <param name="usePrimaryURI">Indicate True to use the primary URI, else the secondary URI.</param>
	/// <param name="formFields">Fields posted with the request.</param>
	public void CheckInternetByForm(UnityAction<string> onServerUp, UnityAction<string> onServerDown, UnityAction<string> onWrongClient, UnityAction onInternetUnavailable, bool usePrimaryURI = true, Dictionary<string, string> formFields = null)
	{
		// Each call replaces the previous listeners, so only the latest caller is notified.
		_onServerUp.RemoveAllListeners();
		_onServerUp.AddListener(onServerUp);
		_onServerDown.RemoveAllListeners();
		_onServerDown.AddListener(onServerDown);
		_onWrongClient.RemoveAllListeners();
		_onWrongClient.AddListener(onWrongClient);
		_onInternetUnavailable.RemoveAllListeners();
		_onInternetUnavailable.AddListener(onInternetUnavailable);

		_formFields = formFields;
		CheckInternet(usePrimaryURI);
	}


	private void CheckInternet(bool usePrimaryURI = true)
	{
		string uri = usePrimaryURI ? _PrimaryURI : _SecondaryURI;
		TraceMessage(usePrimaryURI ? "Connecting to Primary URL: " + uri : "Connecting to Secondary URL: " + uri);

		WWWForm form = new WWWForm();
		if (_formFields != null)
		{
			foreach (KeyValuePair<string, string> field in _formFields)
			{
				form.AddField(field.Key, field.Value);
			}
		}

		_www = new WWW(uri, form);
		_isConnecting = true;
		_connectionAttempts++;
		// Reloads the cached code so the response coroutine can tell whether a lookup is still
		// needed.
		CountryCode = PlayerPrefs.GetString(COUNTRY_CODE_KEY, string.Empty);

		Invoke("ConnectionTimer", _ConnectionTimeout);
		// Started by name so ConnectionTimer can stop it with StopCoroutine using the same string.
		StartCoroutine("WaitForWebResponse");
	}


	private void ConnectionTimer()
	{
		if (_isConnecting)
		{
			StopCoroutine("WaitForWebResponse");

			// Example: the first request times out with attempts at 1, so the secondary URI is
			// tried; if that also times out, attempts is 2 and the unavailable event fires with
			// the counter reset to 0.
			if (_connectionAttempts >= 2)
			{
				_isConnecting = false;
				_connectionAttempts = 0;
				_onInternetUnavailable.Invoke();
			}
			else
			{
				CheckInternet(false);
			}
		}
	}


	private IEnumerator WaitForWebResponse()
	{
		yield return _www;

		_isConnecting = false;
		// The response arrived in time, so the pending timeout must not fire a retry.
		CancelInvoke("ConnectionTimer");

		if (_www.error == null)
		{
			string response = _www.text;
			TraceMessage("WWW Response: " + response);

			// Replies are matched by substring in this order, so a reply containing both the up
			// and down markers counts as up.
			if (response.Contains(_ServerUpReply))
			{
				// The country lookup is skipped on WebGL; otherwise it runs when no code is cached
				// or the cache is stale, and it raises the server-up event itself once finished.
				if ((CountryCode == string.Empty || IsTimeToCheckCountryCode()) && Application.platform != RuntimePlatform.WebGLPlayer)
				{
					GetCountryCode(response);
				}
				else
				{
					_onServerUp.Invoke(response);
					_connectionAttempts = 0;
				}
			}
			else if (response.Contains(_ServerDownReply))
			{
				_onServerDown.Invoke(response);
				_connectionAttempts = 0;
			}
			else if (response.Contains(_WrongClientReply))
			{
				_onWrongClient.Invoke(response);
				_connectionAttempts = 0;
			}
			else
			{
				_onInternetUnavailable.Invoke();
			}
		}
		else
		{
			TraceMessage("WWW Error: " + _www.error);
			_onInternetUnavailable.Invoke();
		}
	}


	private bool IsTimeToCheckCountryCode()
	{
		bool isTimeToCheck = false;
		string lastCheckDate = PlayerPrefs.GetString(LAST_CHECK_DATE_KEY, string.Empty);

		if (lastCheckDate == string.Empty)
		{
			isTimeToCheck = true;
		}
		else if (DateTimeUtils.GetTimeDiff(DateTimeUtils.StrToDate(lastCheckDate), default(DateTime), DateTimeUtils.TimeIntervals.DAYS) > _CountryCodeCheckInterval)
		{
			isTimeToCheck = true;
		}

		return isTimeToCheck;
	}


	private void GetCountryCode(string response)
	{
		_wwwCountryCode = new WWW(_GeoLocatorURI);
		StartCoroutine(WaitCountryCodeResponse(response));
	}


	private IEnumerator WaitCountryCodeResponse(string response)
	{
		yield return _wwwCountryCode;

		if (_wwwCountryCode.error == null)
		{
			// Only the first two characters of the geolocator reply are kept, and the check date
			// is saved only in this case.
			if (_wwwCountryCode.text.Length >= 2)
			{
				CountryCode = StringUtils.Left(_wwwCountryCode.text, 2);
				PlayerPrefs.SetString(LAST_CHECK_DATE_KEY, DateTimeUtils.DateToStr(default(DateTime), "yyyy-MM-dd HH:mm:ss"));
			}
			else
			{
				CountryCode = string.Empty;
			}
		}
		else
		{
			CountryCode = string.Empty;
		}

		// An empty code is also stored, which makes the next server-up reply trigger a new lookup.
		PlayerPrefs.SetString(COUNTRY_CODE_KEY, CountryCode);
		// Forwards the original load-balancer reply, not the geolocator text.
		_onServerUp.Invoke(response);
		_connectionAttempts = 0;

		TraceMessage("Country Code: " + CountryCode + " Response: " + _wwwCountryCode.text);
	}
}
