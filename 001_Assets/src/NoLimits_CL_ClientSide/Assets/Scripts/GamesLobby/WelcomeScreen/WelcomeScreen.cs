/*
 * Runs the welcome screen: it checks server connectivity and then shows the buttons that fit the
 * result. OnReady builds the form fields for the connectivity request and registers this screen
 * with AppFramework. StartGame calls Show, which either treats the app as offline right away or
 * starts a delayed internet check. WebAccessManager's callback sends the result to a handler,
 * which sets the status text and mascot and then calls SetScreenState to switch buttons. Button
 * presses come in through OnButtonAction. ExecuteCmd lets outside code set the screen state by
 * name.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using JalraNix.Addons;

public class WelcomeScreen : GameManagerBase
{

    #region Enums

    public enum ScreenStates { ONLINE, OFFLINE, UNAVAILABLE, NEW_VERSION, HIDDEN }
    /// <summary>
    /// The command name that ExecuteCmd recognises. Its JSON payload's Action field names a
    /// ScreenStates value.
    /// </summary>
    public const string CMD_SET_SCREEN_STATE = "CMD_SET_SCREEN_STATE";

    #endregion

    #region Private Serialized Inspecor attributes

    [SerializeField] private GameObject _WelcomePanel;
    [SerializeField] private GameObject _RetryButton;
    [SerializeField] private GameObject _DownloadButton;
    [SerializeField] private GameObject _LoginButton;
    [SerializeField] private GameObject _PlayGuestButton;
    [SerializeField] private GameObject _PlayOfflineButton;
    [SerializeField] private GameObject _ExitGame;
    [SerializeField] private TextMeshProUGUI _AppVersion;

    #endregion

    #region Private Variables

    /// <summary>
    /// This stays false until Show copies it from AppFramework, so button logic that runs before
    /// Show treats the platform as not WebGL.
    /// </summary>
    private bool _isWebGL;
    private AppFramework _appFramework;
    private LocalizationManager _localizationManager;
    private TransitionManager _transitionManager;
    private NotificationManager _notificationManager;
    private WebAccessManager _webAccessManager;
    /// <summary>
    /// These are the form fields sent with the connectivity check: "cv" for the protocol version
    /// and "mode" for PROD or DEV. They are built only when the screen is live and AppFramework
    /// exists, and otherwise stay null.
    /// </summary>
    private Dictionary<string, string> _wwwFormFields;

    #endregion

    #region Inherited Methods

    protected override void LinkExternalManagers()
    {

        if (_appFramework == null)
            _appFramework = AppFramework.Instance;

        if (_transitionManager == null)
            _transitionManager = TransitionManager.Instance;

        if (_notificationManager == null)
            _notificationManager = NotificationManager.Instance;

        if (_webAccessManager == null)
            _webAccessManager = WebAccessManager.Instance;

        if (_localizationManager == null)
            _localizationManager = LocalizationManager.Instance;

    }

    protected override void OnReady()
    {
        // Every action button starts hidden. The connectivity result decides which ones appear
        // later.
        DisableButtons();

        if (_IsLive && _appFramework != null)
        {

            _wwwFormFields = new Dictionary<string, string>();
            _wwwFormFields.Add("cv", _appFramework.GetProtocolVersion());
            _wwwFormFields.Add("mode", _appFramework.IsProduction() ? "PROD" : "DEV");

            _appFramework.SetGameManager(this);
        }

    }

    protected override void InitParams()
    {

    }

    public override string GetData()
    {
        return string.Empty;
    }

    public override void SetData(string serializedData)
    {
    }

    /// <summary>
    /// An empty payload leaves serData with its default values. Unknown commands are ignored.
    /// </summary>
    public override void ExecuteCmd(string cmd, string serializedData)
    {

        SerializedData serData = new SerializedData();

        if (!string.IsNullOrEmpty(serializedData))
            JsonUtility.FromJsonOverwrite(serializedData, serData);

        switch (cmd)
        {
            case CMD_SET_SCREEN_STATE:
                SetScreenState(serData.Action);
                break;

            default:
                break;
        }
    }


    public override void InitGame()
    {
    }

    public override void StartGame()
    {
        Show();
    }

    public override void PauseGame()
    {
    }

    public override void ResumeGame()
    {
    }

    public override void StopGame()
    {
        _WelcomePanel.SetActive(false);
    }

    public override void ExitGame() { }

    #endregion

    #region Connectivity

    /// <summary>
    /// Waits before the request: 0.5 seconds in production and 2 seconds otherwise. CheckInternet
    /// is invoked by its string name, so renaming it breaks the check.
    /// </summary>
    private void CheckConnectivity(bool animateMascot = true)
    {

        _appFramework.AnimateMascot(animateMascot, true);

        _appFramework.SetStatusMessage(_localizationManager.GetLocalizedString("SERVER_CONNECTING"));
        Invoke("CheckInternet", _appFramework.IsProduction() ? 0.5f : 2.0f);

    }

    private void CheckInternet()
    {
        _webAccessManager.CheckInternetConnection(OnConnectivityCheck, _wwwFormFields, true);
    }

    /// <summary>
    /// CONNECTING is an in-progress event and leaves the screen as it is. Only the final events
    /// change the state.
    /// </summary>
    private void OnConnectivityCheck(WebAccessManager.ResponseData responseData)
    {
        TraceLog(responseData.EventType.ToString() + " : " + responseData.Data);

        switch (responseData.EventType)
        {
            case WebAccessManager.EventTypes.SERVER_UP:

                OnServerUp(responseData.Data);

                break;

            case WebAccessManager.EventTypes.SERVER_DOWN:

                OnServerDown(responseData.Data);

                break;

            case WebAccessManager.EventTypes.WRONG_CLIENT:

                OnWrongClientVersion();

                break;

            case WebAccessManager.EventTypes.CONNECTING:
                break;

            case WebAccessManager.EventTypes.CONNECTION_UNAVAILABLE:

                OnInternetUnavailable();

                break;

            default:
                break;

        }

    }

    /// <summary>
    /// The response must be comma-separated with at least four fields: a status, the socket server
    /// IP, the secure websocket IP and the user IP, in that order. A shorter response throws an
    /// IndexOutOfRangeException before AuthenticateUser is reached.
    /// </summary>
    private void OnServerUp(string response)
    {
        string[] responseData = response.Split(',');
        string serverResponse = responseData[0];

        _appFramework.SocketIP = responseData[1];
        _appFramework.WssIP = responseData[2];
        _appFramework.UserIP = responseData[3];

        TraceLog("Server is up! - Response:" + serverResponse + " SocketServerIP:" + _appFramework.SocketIP + " WebSocketSecureIP:" + _appFramework.WssIP + " UserIP:" + _appFramework.UserIP);

        _appFramework.AuthenticateUser();
    }

    private void OnServerDown(string response)
    {
        TraceLog("Server is down! Response:" + response);

        string message = _localizationManager.GetLocalizedString("SERVER_MAINTENANCE") + "\n";
        message += _isWebGL ? _localizationManager.GetLocalizedString("SERVER_MAINTENANCE_WEB") : _localizationManager.GetLocalizedString("SERVER_MAINTENANCE_MOBILE");

        SetConnectionFailed(ScreenStates.OFFLINE, message);
    }

    private void OnWrongClientVersion()
    {

        TraceLog("New Version available!");

        SetConnectionFailed(ScreenStates.NEW_VERSION, _isWebGL ? _localizationManager.GetLocalizedString("NEW_VERSION_WEB") :
            _localizationManager.GetLocalizedString("NEW_VERSION_MOBILE"));

        _appFramework.HideMascot();
    }

    /// <summary>
    /// On WebGL this is a failure that shows no retry button. On other platforms, default socket
    /// addresses are set and the ONLINE buttons are shown, so the player can still try to sign in.
    /// </summary>
    private void OnInternetUnavailable()
    {

        TraceLog("Internet Unavailable!");

        if (_isWebGL)
        {
            SetConnectionFailed(ScreenStates.UNAVAILABLE, _localizationManager.GetLocalizedString("SERVER_UNREACHABLE_WEB"));
        }
        else
        {

            _appFramework.SetDefaultSocketIP();
            TraceLog("Server is unreachable! -  SocketServerIP:" + _appFramework.SocketIP + " WebSocketSecureIP:" + _appFramework.WssIP + " UserIP:" + _appFramework.UserIP);
            _appFramework.AnimateMascot(false, false);
            _appFramework.SetStatusMessage(string.Empty);

            SetScreenState(ScreenStates.ONLINE);
        }
    }

    private void SetConnectionFailed(ScreenStates screenState, string message = "")
    {
        _appFramework.AnimateMascot(false, false);
        _appFramework.SetStatusMessage(message);

        SetScreenState(screenState);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The state sets each button independently. PLAY_OFFLINE depends only on the platform and is
    /// shown for every state off WebGL. UNAVAILABLE and HIDDEN therefore leave only that button off
    /// WebGL, and no button at all on WebGL.
    /// </summary>
    private void SetScreenState(ScreenStates screenState)
    {
        _DownloadButton.SetActive(screenState == ScreenStates.NEW_VERSION && !_isWebGL);
        _RetryButton.SetActive(screenState == ScreenStates.OFFLINE);
        _LoginButton.SetActive(screenState == ScreenStates.ONLINE);
        _PlayGuestButton.SetActive(screenState == ScreenStates.ONLINE);
        _PlayOfflineButton.SetActive(!_isWebGL);
    }

    private void SetVersion()
    {
        _AppVersion.text = "v" + _appFramework.GetAppVersion();
    }

    /// <summary>
    /// Parses the state name into ScreenStates. NEW_VERSION goes through OnWrongClientVersion so
    /// the status message and hidden mascot match a real version mismatch, while any other state
    /// only switches buttons.
    /// </summary>
    private void SetScreenState(string state)
    {
        ScreenStates newState = SerializedEvent.GetSerializedAction<ScreenStates>(state);

        if (newState == ScreenStates.NEW_VERSION)
        {
            OnWrongClientVersion();
        }
        else
        {
            SetScreenState(newState);
        }
    }

    private void DisableButtons()
    {
        _RetryButton.SetActive(false);
        _DownloadButton.SetActive(false);
        _PlayOfflineButton.SetActive(false);
        _PlayGuestButton.SetActive(false);
        _LoginButton.SetActive(false);
    }

    /// <summary>
    /// IsForcedOffline skips the network check and goes straight to the unavailable path.
    /// </summary>
    private void Show()
    {
        _isWebGL = _appFramework.IsWebGL;

        SetVersion();

        // The exit button is shown only on Android.
        _ExitGame.SetActive(Application.platform == RuntimePlatform.Android);

        _WelcomePanel.SetActive(true);

        if (_appFramework.IsForcedOffline)
        {
            OnInternetUnavailable();
        }
        else
        {
            CheckConnectivity();
        }

    }

    private void Hide()
    {
        _WelcomePanel.SetActive(false);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The action strings must match the values set on the UI buttons. An unknown action does
    /// nothing.
    /// </summary>
    public void OnButtonAction(string action)
    {

        switch (action)
        {

            case "RECONNECT":

                DisableButtons();
                // RECONNECT checks again without animating the mascot.
                CheckConnectivity(false);

                break;

            case "DOWNLOAD":

                DisableButtons();
                _appFramework.AnimateMascot(false, false);
                _appFramework.DownloadNewVersion();


                break;

            case "LOGIN":

                SignIn();

                break;

            case "PLAY_GUEST":

                _appFramework.HideMascot();

                // Choosing "Play as Guest" starts the guest login. Choosing "Sign In" opens the
                // same login popup as the LOGIN button.
                _notificationManager.ShowConfirm("WARNING", "We will be disabling the Guest Mode soon! Please Sign In now using our supported authentication methods to safeguard your in-game profile and have the ability to play using different devices.",
                "Play as Guest", "Sign In", () =>
                {
                    DisableButtons();
                    _appFramework.AnimateMascot(true, false);
                    _appFramework.GuestLogin(false);
                }, SignIn);

                break;

            case "PLAY_OFFLINE":

                DisableButtons();
                _appFramework.BypassAuthentication();

                break;

            case "EXIT_GAME":
                _appFramework.ExitGame();
                break;
        }


    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Buttons are hidden while the login popup is open. In order, the five callbacks handle email
    /// sign-up, email login, Facebook, Google and the popup's last action.
    /// </summary>
    private void SignIn()
    {

        DisableButtons();
        _appFramework.HideMascot();

        _notificationManager.ShowLogin((string serializedEvent) =>
        {
            var data = SerializedEvent.Deserialize<LoginPopup.PopupEventData>(serializedEvent);
            _appFramework.FirebaseSignUp(data.Command, data.Data);
        }, (string serializedEvent) =>
        {
            var data = SerializedEvent.Deserialize<LoginPopup.PopupEventData>(serializedEvent);
            _appFramework.FirebaseEmailLogin(data.Command, data.Data);
        },
        () =>
        {
            // Sets ForceFbLogin before calling AuthenticateUser so the general authentication path
            // takes the Facebook route.
            _appFramework.ForceFbLogin = true;
            _appFramework.AnimateMascot(true, false);
            _appFramework.AuthenticateUser();
        }, () =>
        {
            _appFramework.FirebaseGoogleLogin(false);
        }, () =>
        {
            // Restores the ONLINE buttons that were hidden when the popup opened, by way of the
            // string overload of SetScreenState.
            SetScreenState("ONLINE");
            _appFramework.AnimateMascot(true, false);
        });
    }
    #endregion

}
