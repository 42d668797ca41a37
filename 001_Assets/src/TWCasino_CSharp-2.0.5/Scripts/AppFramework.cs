/*
 * Runs the app's startup, sign-in, scene flow and server event handling as one shared object.
 * StartApp sets platform flags, links every manager singleton into its fields, reloads settings
 * and data, then opens the main scene. Each scene's game manager then calls SetGameManager, which
 * does per-scene setup by scene id: 1 for welcome, 2 for lobby, 3 for game. On the welcome scene,
 * AuthenticateUser picks a sign-in path (Facebook, Firebase email, stored guest id, or the login
 * screen). Every successful path ends in ServerLogin, and OnServerOperation moves the SmartFox
 * connection through connect, login and lobby data before loading the lobby. The flow shares
 * _isOnline, TutorialId, ForceFbLogin and several AppPrefs keys.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.Addons;
using JalraNix.Addons.TongitsWarsApi;
using JalraNix.UI;
using JalraNix.Utilities;
using Facebook.Unity;
using FacebookUtils = com.mirifen.fw.core.facebook.FacebookUtils;

public class AppFramework : AppFrameworkBase<AppFramework>
{
    #region Properties
    
	/// <summary>
	/// SetDefaultSocketIP chooses between the live and test addresses according to _IsProduction.
	/// </summary>
	[SerializeField] private string _DefaultSocketLiveURI;
    [SerializeField] private string _DefaultSocketTestURI;
	/// <summary>
	/// GetStoreId returns this value as its enum integer.
	/// </summary>
	[SerializeField] private GameProduct.StoreTypes _StoreType = GameProduct.StoreTypes.DEFAULT;
	/// <summary>
	/// HasUserExceededGuestLoginUsage compares the stored usage count against this limit with
	/// &gt;=. With the default of 10, the check turns true once ten guest lobby entries are
	/// recorded.
	/// </summary>
	[SerializeField] private int _GuestLoginLimit = 10;
	[SerializeField] private bool _OverrideCards;
	/// <summary>
	/// StartApp wipes all AppPrefs when this is set, but only outside production.
	/// </summary>
	[SerializeField] private bool _ClearGameData;

	/// <summary>
	/// These stay null until LinkExternalManagers fills them from each manager's Instance. Any
	/// method that uses them therefore needs StartApp to have run first.
	/// </summary>
	private AppSettingsManager _appSettingsManager;
	private PopupWindowManager _popupWindowManager;
	private TransitionManager _transitionManager;
	private SoundClipManager _soundClipManager;
	private ParticleFxManager _particleFxManager;
	private ObjectPoolManager _objectPoolManager;
	private LocalizationManager _localizationManager;
	private WebAccessManager _webAccessManager;
	private NotificationManager _notificationManager;
	private SpriteLibrary _spriteLibrary;
	private WebDebug _webDebug;
	private LocalServer _localServer;
	private GameDataManager _gameDataManager;
	private UserDataManager _userDataManager;
	private FacebookManager _facebookManager;
	private SmartFoxManager _smartFoxManager;
	private ChatManager _chatManager;
	private InGameAdsManager _inGameAdsManager;
	private TapDaqManager _tapDaqManager;
	private FyberManager _fyberManager;
	private UnityPurchaseManager _unityPurchaseManager;
	private FirebaseAuthManager _firebaseAuthManager;
	/// <summary>
	/// LinkExternalManagers does not fill this field. SetGameManager assigns it when a scene's
	/// manager registers, and every ExecuteCmd and SetCamera call goes through it.
	/// </summary>
	private GameManagerBase _gameManager;
	private TongitsWarsApiManager _tongitsWarsApi;


    /// <summary>
    /// ServerLogin passes WssIP as the host on WebGL and SocketIP on every other platform. It
    /// forwards UserIP unchanged.
    /// </summary>
    public string SocketIP { get; set; }
	public string WssIP { get; set; }
	public string UserIP { get; set; }
	/// <summary>
	/// Clears WssIP and UserIP to empty strings. On WebGL, the host handed to SmartFox stays empty
	/// until something assigns WssIP.
	/// </summary>
	public void SetDefaultSocketIP()
	{
		if (_IsProduction) {
			SocketIP = _DefaultSocketLiveURI;
		} else {
			SocketIP = _DefaultSocketTestURI;
		}
		WssIP = string.Empty; 
		UserIP = string.Empty;
	}

	/// <summary>
	/// StartApp sets these platform flags once. Later checks read them instead of querying
	/// Application.platform again.
	/// </summary>
	public bool IsWebGL { get; set;}
	public bool IsAndroid { get; set; }
	public bool IsIOS { get; set; }
	public bool IsMobile { get; set; }
	public bool IsUnityEditor { get; set; }
	/// <summary>
	/// InitFacebookAndAutoLogin and FacebookLogin(true) set this flag. AuthenticateUser treats it
	/// as a reason to take the Facebook path. OnFacebookInitialize resets it to false before it
	/// calls Login, so it acts once.
	/// </summary>
	public bool ForceFbLogin { get; set; }
	/// <summary>
	/// Reset to false before each page-like query. OnGetUserLikes sets it again when the
	/// asynchronous response arrives.
	/// </summary>
	public bool IsPageLiked { get; set; }
	public GameSettings OfflineGameSettings { get; set; }
	/// <summary>
	/// Holds the value of the "TW-TutorialId" preference, which defaults to 1, so a fresh install
	/// starts in tutorial mode. SetTutorialComplete writes 0 to it.
	/// </summary>
	public int TutorialId { get; set; }
	public bool ForceTutorial { get; set; }

	/// <summary>
	/// This check is not read-only: it always clears ForceTutorial. For example, with TutorialId 0
	/// and ForceTutorial true, the first call returns true and a second call returns false. Call it
	/// once per decision.
	/// </summary>
	public bool IsTutorialMode()
	{
		bool tutorialMode = (TutorialId > 0 || ForceTutorial);
		ForceTutorial = false;
		return tutorialMode;
	}

	/// <summary>
	/// Reloads TutorialId from AppPrefs. Because it goes through IsTutorialMode, it also clears any
	/// pending ForceTutorial. Main volume is turned on only when tutorial mode applies.
	/// </summary>
	private void CheckTutorialId()
	{
		TutorialId = AppPrefs.GetInt("TW-TutorialId", 1);
		if (IsTutorialMode()) {
			_appSettingsManager.SetMainVolume(true);
		}
	}

	/// <summary>
	/// Sets both the in-memory value and the stored preference to 0. The remote tutorial task is
	/// reported only while online, so offline completion stays local.
	/// </summary>
	public void SetTutorialComplete()
	{
		TutorialId = 0;
		AppPrefs.SetInt("TW-TutorialId", 0);
		if (_isOnline) {
			_tongitsWarsApi.SetTutorialTask();
		}
	}

    /// <summary>
    /// These parameter objects are reused across calls. Each helper changes a field and serializes
    /// the whole object to JSON, so values set earlier carry into later calls.
    /// </summary>
    private MascotTransition.TransitionParams _mascotParams = new MascotTransition.TransitionParams();
    private MascotExpressionTransition.TransitionParams _mascotExpressionParams = new MascotExpressionTransition.TransitionParams();

    private StatusTransition.TransitionParams _statusParams = new StatusTransition.TransitionParams();
    private LoaderTransition.TransitionParams _loaderParams = new LoaderTransition.TransitionParams();
    private CountdownTransition.TransitionParams _countdownParams = new CountdownTransition.TransitionParams();

    #endregion
	#region Operations

	protected override void InitApp()
	{
        //Do Nothing
    }

	/// <summary>
	/// The order matters. Platform flags come first because later steps read them. Managers are
	/// linked before any of them is used. Preferences are cleared before the settings reload so the
	/// reload sees the cleared data. Data is loaded before the main scene opens.
	/// </summary>
	protected override void StartApp()
	{
		TraceLog("App Name: " + Application.productName);

    	IsWebGL = Application.platform == RuntimePlatform.WebGLPlayer;
        IsAndroid = Application.platform == RuntimePlatform.Android;
		IsIOS = Application.platform == RuntimePlatform.IPhonePlayer;
        IsMobile = IsAndroid || IsIOS;
        // Only the Windows and macOS editors count as the editor here.
        IsUnityEditor = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;

		LinkExternalManagers();

		// Guarded by !_IsProduction, so a production build never deletes stored preferences even
		// if _ClearGameData is set.
		if (_ClearGameData && ! _IsProduction) {
			AppPrefs.DeleteAll();
		}

        _appSettingsManager.ReloadSettings();

        LoadAppData();

        LoadMainScreen();
    }

	/// <summary>
	/// Disconnects from the game server before quitting the application.
	/// </summary>
	protected override void ExitApp()
	{
		_smartFoxManager.Disconnect();
		Application.Quit();
	}

	/// <summary>
	/// Loads live settings first, then the localized content.
	/// </summary>
	protected override void LoadAppData()
	{
		_appSettingsManager.LoadLiveData();
		_localizationManager.LoadContent();
	}

	/// <summary>
	/// Fetches each manager once. The null checks make repeat calls skip managers that are already
	/// linked. Each manager's own LinkExternalManagers runs right after it is assigned, in the
	/// fixed order below.
	/// </summary>
	protected override void LinkExternalManagers()
	{
        if (_appSettingsManager == null) {
            _appSettingsManager = AppSettingsManager.Instance;
            _appSettingsManager.LinkExternalManagers();
        }

        if (_popupWindowManager == null) {
			_popupWindowManager = PopupWindowManager.Instance;
			_popupWindowManager.LinkExternalManagers();
		}
        
		if (_transitionManager == null) {
			_transitionManager = TransitionManager.Instance;
			_transitionManager.LinkExternalManagers();
		}

		if (_objectPoolManager == null) {
			_objectPoolManager = ObjectPoolManager.Instance;
			_objectPoolManager.LinkExternalManagers();
		}

		if (_localizationManager == null) {
			_localizationManager = LocalizationManager.Instance;
			_localizationManager.LinkExternalManagers();
		}
		
		if (_webAccessManager == null) {
			_webAccessManager = WebAccessManager.Instance;
			_webAccessManager.LinkExternalManagers();
		}

		if (_notificationManager == null) {
			_notificationManager = NotificationManager.Instance;
			_notificationManager.LinkExternalManagers();
		}
		
		if (_soundClipManager == null) {
			_soundClipManager = SoundClipManager.Instance;
			_soundClipManager.LinkExternalManagers();
		}

		if (_particleFxManager == null) {
			_particleFxManager = ParticleFxManager.Instance;
			_particleFxManager.LinkExternalManagers();
		}

		if (_webDebug == null) {
			_webDebug = WebDebug.Instance;
			_webDebug.LinkExternalManagers();
        }

		if (_spriteLibrary == null) {
			_spriteLibrary = SpriteLibrary.Instance;
			_spriteLibrary.LinkExternalManagers();
        }
        
        if (_facebookManager == null) {
			_facebookManager = FacebookManager.Instance;
			_facebookManager.LinkExternalManagers();
		}

		if (_tapDaqManager == null) {
			_tapDaqManager = TapDaqManager.Instance;
			_tapDaqManager.LinkExternalManagers();
		}

		if (_fyberManager == null) {
			_fyberManager = FyberManager.Instance;
			_fyberManager.LinkExternalManagers();
		}

		if (_unityPurchaseManager == null) {
			_unityPurchaseManager = UnityPurchaseManager.Instance;
			_unityPurchaseManager.LinkExternalManagers();
		}

		if (_inGameAdsManager == null) {
			_inGameAdsManager = InGameAdsManager.Instance;
			_inGameAdsManager.LinkExternalManagers();
		}

		if (_localServer == null) {
			_localServer = LocalServer.Instance;
			_localServer.LinkExternalManagers();
		}

		if (_gameDataManager == null) {
			_gameDataManager = GameDataManager.Instance;
			_gameDataManager.LinkExternalManagers();
		}

		if (_userDataManager == null) {
			_userDataManager = UserDataManager.Instance;
			_userDataManager.LinkExternalManagers();
		}

		if (_smartFoxManager == null) {
			_smartFoxManager = SmartFoxManager.Instance;
			_smartFoxManager.LinkExternalManagers();
        }

		if (_firebaseAuthManager == null) {
			_firebaseAuthManager = FirebaseAuthManager.Instance;
			_firebaseAuthManager.LinkExternalManagers();
        }

		if (_chatManager == null) {
			_chatManager = ChatManager.Instance;
			_chatManager.LinkExternalManagers();
		}

		if (_tongitsWarsApi == null) {
			_tongitsWarsApi = TongitsWarsApiManager.Instance;
			_tongitsWarsApi.LinkExternalManagers();
		}
	}

	/// <summary>
	/// Needs _gameManager to be set. SetGameManager assigns it immediately before calling this
	/// method.
	/// </summary>
	protected override void SetCanvasCamera()
	{
		_popupWindowManager.SetCamera();
		_transitionManager.SetCamera();
        _gameManager.SetCamera();
	}

    /// <summary>
    /// Each scene's manager calls this when it loads. After the per-scene switch, any scene id
    /// above 0 starts the game. An id of 0 only registers the manager and sets the cameras.
    /// </summary>
    public override void SetGameManager(GameManagerBase gameManager)
    {
        _gameManager = gameManager;
        SetCanvasCamera();

		int activeSceneId = GetActiveSceneId();

		TraceLog("GameManager: " + gameManager.transform.name + ", UniqueId: " + activeSceneId);

        switch (activeSceneId)
        {
			// Welcome scene: marks the session offline, reinitialises the Facebook user and
			// empties the buddy list, so returning here resets the session state.
			case 1: 
				// Close Popup
				_popupWindowManager.CloseAllPopups();
				// Fade-In the welcome screen
				FadeIn(true);
				_isOnline = false;
				_facebookManager.InitLoggedInUser();
				_smartFoxManager.FacebookBuddies.Clear();
				break;
			// Lobby scene: reloads live data, fades in and removes the mascot left over from the
			// loading screens.
			case 2:
				// Close Popup
				_popupWindowManager.CloseAllPopups();
				// Load Game Data
				_appSettingsManager.LoadLiveData();
				FadeIn(true);
				HideMascot();
				break;
            // Game scene: hides the loader and mascot that were shown while the scene loaded.
            case 3:
				// Close Popup
				_popupWindowManager.CloseAllPopups();
				HideLoader(true);
				break;
            default:
                break;
        }

        if (activeSceneId > 0)
        {
            _gameManager.StartGame();
        }
    }

	/// <summary>
	/// Does anything only on the welcome screen. Paths are tried in this order: Facebook (always on
	/// WebGL, or when the account is linked or the login is forced), Firebase email, Firebase
	/// Google, stored guest id, and finally the login screen. For example, on WebGL the Facebook
	/// path runs even if an email session exists.
	/// </summary>
	public override void AuthenticateUser()
	{
		AnimateMascot(false, false);
		SetStatusMessage();

		if (IsAtWelcomeScreen())
		{
			if ( IsWebGL || _facebookManager.IsGameLinkedToAccount() || ForceFbLogin )
			{
				InitFacebookAndAutoLogin();
			}
			else if (_firebaseAuthManager.IsLoggedInByEmail())
			{
				_firebaseAuthManager.ReloadProfile();
				FirebaseUserProfile firebaseUser = _firebaseAuthManager.GetLoggedInUser();
				// The Firebase user id becomes the server username and the display name becomes
				// the first name. The last name is left empty.
				FirebaseLogin(firebaseUser.UserId, firebaseUser.DisplayName, string.Empty, firebaseUser.Email);
			}
			else if (_firebaseAuthManager.IsLoggedInByGoogle())
			{
				FirebaseGoogleLogin(false);
			}
			else if (IsLoggedInAsGuest())
			{
				GuestLogin(false);
			}
			else
			{
				ShowLoginScreen();
			}
		}
	}

	/// <summary>
	/// Enters offline mode without any server connection. It sets the offline and single-player
	/// flags, then takes the same lobby-loading route as a successful login.
	/// </summary>
	public override void BypassAuthentication()
	{
		TraceLog("Bypass authentication, loading on Offline Mode. . .");
		_isOnline = false;
		IsForcedOffline = true;
		IsMultiplayer = false;
		LoadLobbyScreen();
	}

	/// <summary>
	/// Reads the download URL from _PlayStoreUrl when the alert is built. The alert's download
	/// button opens that URL.
	/// </summary>
	public override void DownloadNewVersion()
	{
		string downloadUrl = string.Empty;

		downloadUrl = _appSettingsManager._PlayStoreUrl;

		_notificationManager.ShowAlert(_localizationManager.GetLocalizedString("POPUP_DOWNLOAD_TITLE"),
									   _localizationManager.GetLocalizedString("DOWNLOAD_AVAILABILITY"),
									   _localizationManager.GetLocalizedString("BTN_DOWNLOAD"),
									   delegate { OpenExternalLink(downloadUrl); });
	}

	/// <summary>
	/// Switches the welcome scene to its ONLINE state by sending a JSON-serialized screen-state
	/// command to the current game manager.
	/// </summary>
	private void ShowLoginScreen()
	{
		AnimateMascot(false, false);
		SetStatusMessage();
        SerializedData screenState = new SerializedData();
		screenState.Action = WelcomeScreen.ScreenStates.ONLINE.ToString();
		_gameManager.ExecuteCmd("CMD_SET_SCREEN_STATE", JsonUtility.ToJson(screenState));
	}

    /// <summary>
    /// The scene change happens inside the fade-out callback, after the game tasks are fetched. If
    /// the server reports the tutorial as completed, SetTutorialComplete runs first so a returning
    /// player skips it. If the fetch fails, the local TutorialId decides alone. Both branches reach
    /// ValidateTutorialAndLoad, so a scene always loads.
    /// </summary>
    private void LoadLobbyScreen()
    {
        SetStatusMessage();
		HideMascot();
        CheckTutorialId();

        FadeOut(true, delegate {
			_tongitsWarsApi.GetGameTasks(delegate {
				if (_tongitsWarsApi.IsTutorialCompleted()) {
					SetTutorialComplete();
				}
				ValidateTutorialAndLoad();
			}, delegate(string status) {
				TraceLog("GET GAME TASKS ERROR : " + status);
				ValidateTutorialAndLoad();
			});
        });
    }

	/// <summary>
	/// In tutorial mode this goes straight to the game scene (3). Otherwise it loads the lobby (2).
	/// </summary>
	private void ValidateTutorialAndLoad()
	{
		if (! IsTutorialMode())
		{
			LoadSceneIndex(2, true);
		}
		else
		{
			LoadGameScreen(false);
		}
	}

	/// <summary>
	/// With forceTutorial true, TutorialId becomes 1 in memory only; the stored preference is not
	/// changed. With false, any pending ForceTutorial is cleared before the game scene loads.
	/// </summary>
	public void LoadGameScreen(bool forceTutorial = false)
	{
		if (forceTutorial) {
			TutorialId = 1; 
		}
		ForceTutorial = forceTutorial;
		LoadSceneIndex(3, true);
	}

	/// <summary>
	/// This key strips spaces from the product name, but the usage key below keeps them. For a
	/// product named "My Game", the keys are "MyGame-GuestId" and "My Game-GuestLoginUsage".
	/// </summary>
	private string GetGuestIdKey()
	{
		return Application.productName.Replace(" ", string.Empty) + "-GuestId";
	}

	private string GetGuestLoginUsageKey()
	{
		return Application.productName + "-GuestLoginUsage";
	}

	public bool HasUserExceededGuestLoginUsage()
	{
		return AppPrefs.GetInt(GetGuestLoginUsageKey()) >= _GuestLoginLimit;
	}

	/// <summary>
	/// Reads the stored count and writes it back plus one. Called on each successful guest lobby
	/// entry.
	/// </summary>
	private void IncrementGuestLoginUsage()
	{
		int loginCount = AppPrefs.GetInt(GetGuestLoginUsageKey());
		AppPrefs.SetInt(GetGuestLoginUsageKey(), loginCount + 1);
	}

	public void ClearGuestLoginUsage()
	{
		AppPrefs.SetInt(GetGuestLoginUsageKey(), 0);
	}

	/// <summary>
	/// A guest session is remembered while the stored guest id is non-empty. A guest lobby entry
	/// sets it. Facebook or Firebase lobby entry, and guest logout, clear it.
	/// </summary>
	private bool IsLoggedInAsGuest()
	{
		return (! string.IsNullOrEmpty(AppPrefs.GetString(GetGuestIdKey())));
	}

	private void LinkGuestIdToAccount(string guestId)
	{
		AppPrefs.SetString(GetGuestIdKey(), guestId);
	}

	private void UnlinkGuestIdFromAccount()
	{
		AppPrefs.SetString(GetGuestIdKey(), string.Empty);
	}

	public int GetStoreId()
	{
		return (int) _StoreType;
	}

	public string GetOverrideProfileId()
	{
		return _OverrideProfile;
	}

	public bool IsProduction()
	{
		return _IsProduction;
	}

	public bool IsOverrideCards()
	{
		return _OverrideCards;
	}

	public void ExitGame()
	{
		ExitApp();
	}

	public void ForceDisconnect()
	{
		OnForceDisconnect();
	}

	/// <summary>
	/// Clears popups and transitions but leaves the fader shown. The welcome scene's SetGameManager
	/// then fades back in.
	/// </summary>
	public void LoadMainScreen()
	{
		ClearScreen(false);
		LoadMainScene();
	}

	/// <summary>
	/// Returns to the main screen; ExitGame is the method that quits the application.
	/// </summary>
	public void QuitGame()
	{
		LoadMainScreen();
	}

	/// <summary>
	/// When online, picking a product in the shop orders it, and onPurchaseSuccess receives the
	/// result. When offline, the player is prompted to reconnect, which reloads the main screen.
	/// </summary>
	public void ShowInGameShop(UnityAction<int> onPurchaseSuccess, UnityAction onVipBenefits, UnityAction onFreeGold, int category = 2)
	{
		if (_isOnline) {
			_notificationManager.ShowInGameShop(delegate(string productId) {
				_notificationManager.OrderSelectedProduct(productId, onPurchaseSuccess);
			}, onVipBenefits, onFreeGold, category);
		} else {
			_notificationManager.ShowPromptToReconnect(string.Empty, LoadMainScreen);
		}
	}

    /// <summary>
    /// Sends the Firebase actions command only while the lobby scene is active.
    /// </summary>
    public void ProcessFirebaseActions()
    {
        if (IsAtLobbyScreen())
        {
            _gameManager.ExecuteCmd("CMD_PROCESS_FIREBASE_ACTIONS", string.Empty);
        }
    }

	public void VisitFanPage()
	{
		OpenExternalLink(_appSettingsManager._AppFacebookPageUrl);
	}

	/// <summary>
	/// Fetches the game tasks first so the toggles show the server's consent state. If the fetch
	/// fails, both toggles start off.
	/// </summary>
	public void ShowAppSettings()
	{
		_tongitsWarsApi.GetGameTasks(delegate {
			ShowAppSettings(_tongitsWarsApi.IsGdprGranted(), _tongitsWarsApi.IsProfileDataGranted());
		}, delegate(string status) {
			TraceLog("GET GAME TASKS ERROR : " + status);
			ShowAppSettings(false, false);
		});
	}

	private void ShowAppSettings(bool gdprGranted, bool profileGranted)
	{
		_notificationManager.ShowAppSettings(	_localizationManager.GetLocalizedString("TITLE_APP_SETTINGS"),
												string.Empty,
												gdprGranted,
												profileGranted,
												_localizationManager.GetLocalizedString("BTN_OK"), 
												string.Empty,
												delegate(string eventData) {
													// The dialog result is searched for the "GDPR_ON"
													// and "PROFILE_ON" substrings. A match gives "1" and
													// no match gives "0", used for both tier and prize
													// status. For example, a result containing only
													// GDPR_ON sends "1" for the GDPR task and "0" for
													// the profile task. Nothing is sent unless both task
													// ids are known.
													TraceLog(">>> " + eventData);
													TongitsWarsApiManager.GameTasksData gdprTask = _tongitsWarsApi.GetGdprTask();
													TongitsWarsApiManager.GameTasksData profileTask = _tongitsWarsApi.GetProfileDataTask();
													if (! string.IsNullOrEmpty(gdprTask.TaskId) && ! string.IsNullOrEmpty(profileTask.TaskId))
													{
														string gdprStatus = (eventData.IndexOf("GDPR_ON") != -1) ? "1" : "0";
														string profileStatus = (eventData.IndexOf("PROFILE_ON") != -1) ? "1" : "0";
														List<TongitsWarsApiManager.UserTasksData> tasks = new List<TongitsWarsApiManager.UserTasksData>();
														tasks.Add(new TongitsWarsApiManager.UserTasksData() { TaskId = gdprTask.TaskId, TierStatus = gdprStatus, PrizeStatus = gdprStatus });
														tasks.Add(new TongitsWarsApiManager.UserTasksData() { TaskId = profileTask.TaskId, TierStatus = profileStatus, PrizeStatus = profileStatus });
														_tongitsWarsApi.SetUserTasks(tasks, null, null);
													}
												}
										    );
	}

    /// <summary>
    /// Adds the item to the user's data, then plays the add-item sound.
    /// </summary>
    public void AddItemToInventory(int itemId, int quantity)
    {
        _userDataManager.AddUserItem(itemId, quantity);
		_soundClipManager.PlaySound("ADD_ITEM", 0);
    }

    public void SendReport(string contents)
    {
        _webDebug.Log(contents, "BUG_REPORT");
    }

	public void WebLog(string contents, string channel = "")
	{
		_webDebug.Log(contents, channel);
	}  

	/// <summary>
	/// ServerLogin logs in with the Facebook identity whenever the stored profile's FbID is
	/// non-empty. This guest path therefore resets that profile before connecting.
	/// </summary>
	public void GuestLogin(bool animateMascot)
	{
		FacebookUserProfile fbUserProfile = _facebookManager.LoggedInUser;
		fbUserProfile.Reset();

		_facebookManager.InitFB(OnFacebookResponse);
		ServerLogin(SmartFoxPeerBase.LoginTypes.GUEST, animateMascot);
	}

	/// <summary>
	/// Only the Yes button logs out; No just closes the dialog.
	/// </summary>
	public void ConfirmLogout()
	{
		_notificationManager.ShowConfirm(	_localizationManager.GetLocalizedString("TITLE_CONFIRM_LOGOUT"),
											_localizationManager.GetLocalizedString("CONFIRM_LOGOUT_CONTENT"),
											_localizationManager.GetLocalizedString("BTN_YES"),
											_localizationManager.GetLocalizedString("BTN_NO"),
											() => ServerLogout());
	}

	/// <summary>
	/// Clears IsForcedOffline before running the normal logout.
	/// </summary>
	public void ForceLogout()
	{
		IsForcedOffline = false;
		ServerLogout();
	}

	/// <summary>
	/// Acts only on WebGL; on other platforms these calls do nothing.
	/// </summary>
	public void EnableFullscreen()
	{
		if (IsWebGL) {
			ToggleFullscreen(true);
		}
	}

	public void DisableFullscreen()
	{
		if (IsWebGL) {
			ToggleFullscreen(false);
		}
	}

	private void ToggleFullscreen(bool fullscreen)
	{
	}

	public bool IsAtWelcomeScreen()
    {
        return (GetActiveSceneId() == 1);
    }

    public bool IsAtLobbyScreen()
    {
		return (GetActiveSceneId() == 2);
    }

    public bool IsAtGameScreen()
    {
        return (GetActiveSceneId() == 3);
    }
    
	/// <summary>
	/// FadeIn hides the "FADER" transition and FadeOut shows it, so the fader is the cover over the
	/// screen.
	/// </summary>
	public void FadeIn(bool animate = true)
    {
		_transitionManager.HideTransition("FADER", animate);
	}

	public void FadeOut(bool animate = true)
	{
		_transitionManager.ShowTransition("FADER", animate);
	}

	/// <summary>
	/// LoadLobbyScreen uses this overload so it can load the next scene in onTransition.
	/// </summary>
	public void FadeOut(bool animate, UnityAction<string, string> onTransition = null)
	{
		_transitionManager.ShowTransition("FADER", animate, string.Empty, onTransition);
	}

	public void ClearPopups()
	{
		_popupWindowManager.CloseAllPopups();
	}

	public void ClearPopupsAndTransitions()
	{
		ClearPopups();
		_transitionManager.CloseAllTransitions();
	}

	public void ClearScreen()
	{
		ClearScreen(true);
	}

	/// <summary>
	/// The fader must be shown after CloseAllTransitions, because that call would otherwise remove
	/// it. The fade-in happens only when autoFadeIn is true.
	/// </summary>
	private void ClearScreen(bool autoFadeIn)
	{
		ClearPopupsAndTransitions();
		FadeOut(false);
		if (autoFadeIn) {
			FadeIn(true);
		}
	}

	public void LockScreen()
	{
		_transitionManager.ShowTransition("LOCKER", true);
	}

	public void UnlockScreen()
	{
		_transitionManager.HideTransition("LOCKER");
	}

	public void ShowScreenFlasher()
	{
		_transitionManager.ShowTransition("FLASHER", true);
	}

	public void ShowProgressWheel()
	{
		_transitionManager.ShowTransition("PROGRESS", true);
	}

	public void HideProgressWheel()
	{
		_transitionManager.HideTransition("PROGRESS");
	}

	/// <summary>
	/// Writes IsLoading into the shared parameters, then shows the named mascot transition with
	/// their JSON.
	/// </summary>
	public void AnimateMascot(bool animate, bool showProgress)
	{
        _mascotParams.IsLoading = showProgress;
		_transitionManager.ShowTransition("MASCOT", animate, JsonUtility.ToJson(_mascotParams));
	}

	public void HideMascot()
	{
		_transitionManager.HideTransition("MASCOT");
	}

	public void ShowMascotExpression(bool animate, MascotExpressionTransition.Expressions expression, UnityAction<string, string> onTransition)
	{
        _mascotExpressionParams.Expression = expression;
		_transitionManager.ShowTransition("EXPRESSION", animate, JsonUtility.ToJson(_mascotExpressionParams), onTransition);
	}

	public void HideMascotExpression()
	{
		_transitionManager.HideTransition("EXPRESSION");
	}

	/// <summary>
	/// The loader and mascot are shown together, so hiding the loader also hides the mascot.
	/// </summary>
	public void HideLoader(bool animate = true)
	{
		_transitionManager.HideTransition("LOADER", animate);
		HideMascot();
	}

	/// <summary>
	/// Shows the loader only, with no callback and no mascot. The public overload below also shows
	/// the loading mascot.
	/// </summary>
	private void ShowLoader(string message, bool animate = true)
	{
        _loaderParams.Data = message;
		_transitionManager.ShowTransition("LOADER", animate, JsonUtility.ToJson(_loaderParams));
	}

	/// <summary>
	/// AnimateMascot runs here and again inside ShowLoader. The second call uses the caller's
	/// animate flag, and that one sets the final state.
	/// </summary>
	public void ShowLoaderAndMascot(string message, bool animate, UnityAction<string, string> onTransition)
	{
		AnimateMascot(true, true);
		ShowLoader(message, animate, onTransition);
	}

	public void ShowLoader(string message, bool animate, UnityAction<string, string> onTransition)
	{
        _loaderParams.Data = message;
		_transitionManager.ShowTransition("LOADER", animate, JsonUtility.ToJson(_loaderParams), onTransition);
		AnimateMascot(animate, true);
	}

	/// <summary>
	/// An empty or omitted message hides the status line, so SetStatusMessage() is the way to clear
	/// it.
	/// </summary>
	public void SetStatusMessage(string message = "")
	{
		if (! string.IsNullOrEmpty(message)) {
            _statusParams.Data = message;
			_transitionManager.ShowTransition("STATUS", true, JsonUtility.ToJson(_statusParams));
		} else {
			_transitionManager.HideTransition("STATUS", true);
		}
    }

	/// <summary>
	/// The countdown seconds go in Command as a string and the message goes in Data.
	/// </summary>
	public void ShowCountdownTimer(int countdownSecs, string message, UnityAction<string, string> onTransition)
	{
		_countdownParams.Command = countdownSecs.ToString();
		_countdownParams.Data = message;
		_transitionManager.ShowTransition("COUNTDOWN", true, JsonUtility.ToJson(_countdownParams), onTransition);
	}

	public void HideCountdownTimer()
	{
		_transitionManager.HideTransition("COUNTDOWN", false);
	}

	/// <summary>
	/// ForceFbLogin must be true before InitFB, because OnFacebookInitialize calls Login only when
	/// the flag is set.
	/// </summary>
	private void InitFacebookAndAutoLogin()
	{
		SetStatusMessage(_localizationManager.GetLocalizedString("GAME_INITIALIZING"));
        ForceFbLogin = true;
		_facebookManager.InitFB(OnFacebookResponse);
	}

	/// <summary>
	/// A forced login disconnects and reloads the main scene. The welcome scene's authentication
	/// then sees ForceFbLogin and starts the Facebook path from the beginning. An unforced call
	/// asks Facebook to log in directly.
	/// </summary>
	public void FacebookLogin(bool forceLogin = false)
	{
		if (forceLogin) {
			// Detach from SmartFox since the user may be previously logged into another account via Firebase
			_smartFoxManager.Disconnect();
			ForceFbLogin = true;
			LoadMainScene();
		} else {
			_facebookManager.Login();
		}
	}

	/// <summary>
	/// Only INIT and LOGIN events are acted on; any other event code is ignored.
	/// </summary>
	private void OnFacebookResponse(FacebookResponseData responseData)
	{
		bool isSuccessful = responseData.IsSuccessful;

		switch (responseData.EventCode)
		{
			case FacebookEventCodes.INIT:
				OnFacebookInitialize(isSuccessful);
				break;
			case FacebookEventCodes.LOGIN:
				OnFacebookLogin(isSuccessful);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// A successful init without ForceFbLogin only updates the status text. A failed init is
	/// handled as a failed login, so the login screen appears.
	/// </summary>
	private void OnFacebookInitialize(bool isSuccessful)
	{
		if (isSuccessful)
		{
			TraceLog("Initiating Auto Login by FB ID. . .");
			SetStatusMessage(_localizationManager.GetLocalizedString("GAME_AUTHENTICATING"));
            if (ForceFbLogin)
            {
                ForceFbLogin = false;
                FacebookLogin(false);
            }
            
		} else {
			TraceLog("FB Init failed");
			OnFacebookLogin(false);
		}
	}

	/// <summary>
	/// Sets _isOnline from the login result. ServerLogin resets it to false until the lobby is
	/// entered.
	/// </summary>
	private void OnFacebookLogin(bool isSuccessful)
	{
		_isOnline = isSuccessful;

		if (isSuccessful)
		{
			TraceLog("FB Login successful, fetching app users from friends. . .");
			_facebookManager.GetAppUsersFromFriends(OnGetAppUsersFromFriends);

		} else {
			TraceLog("FB Login failed, trying alternative login. . .");
			ShowLoginScreen();

			// On WebGL there is no alternative login path, so a message saying Facebook login is
			// required is also shown.
			if (IsWebGL) {
				SetStatusMessage(_localizationManager.GetLocalizedString("FB_LOGIN_REQUIRED_WEB"));
			}
		}
	}

	private void OnFacebookGraphResponse(FacebookResponseData responseData)
	{
		switch (responseData.EventCode)
		{
			case FacebookEventCodes.GET_APP_FRIEND_USERS:
				OnGetAppUsersFromFriends(responseData);
				break;
			case FacebookEventCodes.GET_USER_LIKES:
				OnGetUserLikes(responseData);
                break;
            case FacebookEventCodes.LINK_SHARED:
				ProcessLinkShare(responseData.RawJson);
                break;
            case FacebookEventCodes.PHOTO_SHARED:
				ProcessPhotoShare(responseData.RawJson);
                break;
            case FacebookEventCodes.APP_REQUEST_SENT:
				ProcessAppRequest(responseData.RawJson);
                break;
			case FacebookEventCodes.INITIALIZED_INAPP:
				TraceLog("Facebook IAP Initialized");
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Only the count is compared with the stored "TW-BuddiesCount". For example, with a stored
	/// count of 5 and a new list of 5, the SmartFox buddy list is left unchanged.
	/// </summary>
	private void OnGetAppUsersFromFriends(FacebookResponseData responseData)
	{
        List<string> facebookBuddies = responseData.DataList;
        string buddiesKey = "TW-BuddiesCount";
        if (AppPrefs.GetInt(buddiesKey) != facebookBuddies.Count)
        {
            AppPrefs.SetInt(buddiesKey, facebookBuddies.Count);
            _smartFoxManager.FacebookBuddies = facebookBuddies;            
        }

        _isOnline = true;

        // When already in the lobby, no new server login is started.
        if (! IsAtLobbyScreen()) {
		    ServerLogin(SmartFoxPeerBase.LoginTypes.FACEBOOK, false);
        }

		IsPageLiked = false;
		_facebookManager.IsPageLiked(OnFacebookGraphResponse);
	}

	/// <summary>
	/// The page counts as liked if the raw JSON contains the app page id anywhere as a substring.
	/// </summary>
	private void OnGetUserLikes(FacebookResponseData responseData)
	{
		//Check if page is returned
		IsPageLiked = ! (responseData.RawJson.IndexOf(_facebookManager.GetAppPageId()) == -1);
	}

    /// <summary>
    /// An empty post id logs just "Posted:"; otherwise the id is appended to the message.
    /// </summary>
    private void ProcessLinkShare(string rawData)
    {
		_facebookManager.SendTraceToServer("RAW:[ " + rawData + " ]", "LINK_SHARE", "FACEBOOK");

        Dictionary<string, string> postResult = FacebookUtils.FromJsonToDict(rawData);
        string postId = FacebookUtils.GetLinkSharePostId(postResult);
        bool didPost = (postId != string.Empty) ? true : false;
        string popupMessage = (didPost) ? "Posted:" + postId : "Posted:";

        TraceLog(popupMessage);
    }

    private void ProcessPhotoShare(string rawData)
    {
		_facebookManager.SendTraceToServer("RAW:[ " + rawData + " ]", "PHOTO_SHARE", "FACEBOOK");

        TraceLog("Photo Shared");
    }

    /// <summary>
    /// The "to" field of the request result gives the invitees, which are forwarded to SmartFox.
    /// The log lists them comma-separated, followed by the request id.
    /// </summary>
    private void ProcessAppRequest(string rawData)
    {
		_facebookManager.SendTraceToServer("RAW:[ " + rawData + " ]", "APP_REQUEST", "FACEBOOK");

        Dictionary<string, string> requestResult = FacebookUtils.FromJsonToDict(rawData);

		List<string> invitees = FacebookUtils.FromJsonToListString(rawData, "to");
		_smartFoxManager.SendInvitation(invitees);

        string popupMessage = "Invitees:";
        foreach (string invitee in invitees)
        {
            popupMessage += invitee + ",";
        }

		popupMessage += " ID: " + FacebookUtils.GetAppRequestId(requestResult);

        TraceLog(popupMessage);
    }

    /// <summary>
    /// The story type selects one file name, used for both the .php post page and the .png image.
    /// For example, "LEVEL UP" with details "12" gives "level-up-12". An unknown type keeps "index"
    /// and replaces the message text. For "MEGA BONUS", details must be an integer string,
    /// otherwise Convert.ToInt32 throws.
    /// </summary>
    public void PostToTimeline(string storyType, string contents, string details)
    {
       	string appName = "Tongits Wars";
		string messageContent = contents;
		string fileName = "index";
		string hashKey = " #ItsNorbeNia";
		
		switch (storyType) {
			case "WELCOME BONUS":
				fileName = "welcome-bonus";
				break;
			case "FB CONNECT BONUS":
				fileName = "fb-bonus";
				break;
			case "FAN PAGE BONUS":
				fileName = "fan-bonus";
				break;
			case "LEGACY BONUS":
				fileName = "legacy-bonus";
				break;
			case "DAILY BONUS":
				fileName = "daily-bonus";
				break;
			case "REFERRAL BONUS":
				fileName = "referral-bonus";
				break;
			case "LOYALTY BONUS":
				fileName = "loyalty-bonus";
				break;
			case "PARTY BONUS":
				fileName = "party-bonus";
				break;
			case "SPECIAL BONUS":
				fileName = "special-bonus";
				break;
			case "LAUNCHING BONUS":
				fileName = "launch-bonus";
				break;
			case "FREE CHIPS":
				fileName = "free-chips";
				break;
			case "MEGA BONUS":
                fileName = "mega-bonus-" + _localServer.GetMegaBonusMultiplier(System.Convert.ToInt32(details));
				break;
			case "BUG REPORT BONUS":
				fileName = "bug-bonus";
				break;
			case "CONTEST BONUS":
				fileName = "contest-bonus";
				break;
			case "LEVEL UP":
				fileName = "level-up-" + details;
				break;
			case "BEST COMBO":
                fileName = "best-combo";
				break;
			case "BIGGEST POT":
                fileName = "biggest-pot";
				break;
			case "LONGEST HITS":
                fileName = "longest-hits";
				break;
			case "WIN STREAK":
                fileName = "win-streak";
				break;
			case "MEGA JACKPOT":
                fileName = "mega-jackpot-" + details;
				break;
            default:
                messageContent = "is now on mobile!";
                break;

        }

		// The last delegate runs when publishing fails and shows the publish-not-granted error.
		_facebookManager.ShareLinkToTimeline(appName, messageContent + hashKey, _facebookManager.GetPostsPath() + fileName + ".php", _facebookManager.GetImagePath() + fileName + ".png", OnFacebookGraphResponse, delegate() {
            TraceLog("FB Login Publish failed!");
            _notificationManager.ShowError(	NotificationManager.ErrorCodes.FB_PUBLISH_NOT_GRANTED,
																		true,
																		string.Empty,
																		null,
																		"OK");
		});
    }

	/// <summary>
	/// When logged in, nonAppUsers chooses the referral text with the non-app-user filter;
	/// otherwise the invite text goes to app users. When not logged in, a Facebook login prompt is
	/// shown instead.
	/// </summary>
	public void SendAppInvitation(bool nonAppUsers = false)
	{
        if (_facebookManager.IsLoggedIn())
        {
            if (nonAppUsers)
            {
                _facebookManager.SendAppRequest(_localizationManager.GetLocalizedString("FB_REFERRAL_SLOGAN"), 
													_localizationManager.GetLocalizedString("FB_REFERRAL_CONTENT"), 
													OnFacebookGraphResponse, FriendFilter.NON_APP_USERS);
            }
            else
            {
				_facebookManager.SendAppRequest(_localizationManager.GetLocalizedString("FB_INVITE_FRIEND_SLOGAN"), 
													_localizationManager.GetLocalizedString("FB_INVITE_FRIEND_CONTENT"), 
													OnFacebookGraphResponse, FriendFilter.APP_USERS);
            }
        }
        else
        {
            PromptFacebookLogin(_localizationManager.GetLocalizedString("FB_LOGIN_PUBLISH_REQUIRED"),
							    _localizationManager.GetLocalizedString("BTN_FB_LOGIN"),
								_localizationManager.GetLocalizedString("BTN_FB_CANCEL"));
        }
	}

    /// <summary>
    /// Empty arguments fall back to localized defaults. Accepting runs a forced Facebook login,
    /// which reloads the main scene. Cancel calls onCancel only when one is given.
    /// </summary>
    public void PromptFacebookLogin(string message, string title = "", string cancelText = "", string loginText = "", UnityAction onCancel = null)
    {
        if (string.IsNullOrEmpty(title))
        {
            title = _localizationManager.GetLocalizedString("BTN_FB_CONNECT");
        }

        if (string.IsNullOrEmpty(cancelText))
        {
            cancelText = _localizationManager.GetLocalizedString("BTN_FB_CANCEL");
        }

        if (string.IsNullOrEmpty(loginText))
        {
            loginText = _localizationManager.GetLocalizedString("BTN_FB_LOGIN");
        }

		_notificationManager.ShowConfirm(title, message, loginText, cancelText, 
										() => FacebookLogin(true),
										() => { if (onCancel != null) onCancel(); });
    }

	/// <summary>
	/// Creates the user with an empty display name. The CREATE_USER event always returns to the
	/// login screen and shows an alert on failure.
	/// </summary>
	public void FirebaseSignUp(string email, string password)
	{
		_firebaseAuthManager.CreateUser(email, password, string.Empty, OnFirebaseAuthEvent);
	}

	/// <summary>
	/// Resets the Facebook profile so ServerLogin does not pick up an earlier Facebook identity.
	/// </summary>
	public void FirebaseEmailLogin(string email, string password)
	{
		FacebookUserProfile fbUserProfile = _facebookManager.LoggedInUser;
		fbUserProfile.Reset();

		_facebookManager.InitFB(OnFacebookResponse);
		_firebaseAuthManager.SigninWithEmail(email, password, OnFirebaseAuthEvent);
	}

	/// <summary>
	/// Google sign-in always shows an unavailable alert and returns to the login screen.
	/// </summary>
	public void FirebaseGoogleLogin(bool animateMascot)
	{
		_notificationManager.ShowAlert("Sign In Error", "Sorry, Google Sign In is currently unavailable. Please try a different Sign In method.", "OK", null);
		ShowLoginScreen();
	}

	/// <summary>
	/// A successful email sign-in here shows the verification alert and returns to the login
	/// screen; it does not connect to the game server. Server login runs from a reloaded profile or
	/// from AuthenticateUser's email branch.
	/// </summary>
	private void OnFirebaseAuthEvent(FirebaseResponseData authEvent)
	{
		bool isSuccessful = authEvent.IsSuccessful;

		switch (authEvent.EventCode)
		{
			case FirebaseEventCodes.SIGNIN_EMAIL:
				if (isSuccessful)
				{
					_notificationManager.ShowAlert("Sign In Verification", "You are almost there! Please confirm the email verification sent to your inbox. If you can't find the email, please check your spam folder.", "OK", null);
				}
				else
				{
					_notificationManager.ShowAlert("Sign In Error", "Sorry, the email and password combination that you have entered is invalid.", "OK", null);
				}
				ShowLoginScreen();
				break;
			case FirebaseEventCodes.RELOADED_PROFILE:
				if (isSuccessful)
				{
					// If the reloaded profile has no display name, the user is asked for one. The
					// name is saved, and only then does the server login run.
					FirebaseUserProfile userProfile = new FirebaseUserProfile();
					JsonUtility.FromJsonOverwrite(authEvent.RawJson, userProfile);

					string displayName = userProfile.DisplayName;
					if (string.IsNullOrEmpty(displayName))
					{
						_notificationManager.ShowDisplayNameUpdate(string.Empty, delegate(string serializedData) {
							displayName = serializedData;
							_firebaseAuthManager.UpdateUserProfile(displayName);
							FirebaseLogin(userProfile.UserId, displayName, string.Empty, userProfile.Email);
						});
					}
					else
					{
						FirebaseLogin(userProfile.UserId, displayName, string.Empty, userProfile.Email);
					}
				}
                break;
			case FirebaseEventCodes.CREATE_USER:
				if (! isSuccessful)
				{
					_notificationManager.ShowAlert("Sign Up Error", "Sorry, we are unable to sign you up using the credentials provided. Either email is invalid or already used.", "OK", null);
				}
				ShowLoginScreen();
                break;
			case FirebaseEventCodes.SENT_PASS_RESET:
                break;
			case FirebaseEventCodes.SENT_EMAIL_VERIFY:
                break;
			case FirebaseEventCodes.SIGNIN_GOOGLE:
                break;
		}
	}

	private void FirebaseLogin(string userName, string firstName, string lastName, string email)
	{
		ServerLogin(SmartFoxPeerBase.LoginTypes.FIREBASE, true, userName, firstName, lastName, email);
	}

	public void LeaveOnlineGame()
    {
        if (IsMultiplayer)
        {
			_smartFoxManager.LeaveBattleGame();
        }
        else
        {
			_smartFoxManager.LeaveRoom();
        }
    }

	/// <summary>
	/// Sets _isOnline to false until ENTER_LOBBY succeeds. The fields below start from the given
	/// values and fixed placeholders for gender and birth date.
	/// </summary>
	private void ServerLogin(SmartFoxPeerBase.LoginTypes loginType, bool animateMascot, string userName = "", string firstName = "GuestUser", string lastName = "GuestUser", string email = "-")
	{
		_isOnline = false;

		SetStatusMessage(_localizationManager.GetLocalizedString("GAME_LOADING"));
		AnimateMascot(animateMascot, true);

		_smartFoxManager._FirstName = firstName;
		_smartFoxManager._LastName = lastName;
		_smartFoxManager._Email = email;
		_smartFoxManager._LoginType = loginType;
		_smartFoxManager._Gender = "-";
		_smartFoxManager._BirthDate = "1970-01-01 00:00:00";

		string fbId = _facebookManager.LoggedInUser.FbID;

		// A non-empty Facebook id overrides the requested login type. For example, a FIREBASE call
		// with FbID "123" connects as FACEBOOK with username "123". Apostrophes in names become
		// spaces.
		if (!string.IsNullOrEmpty(fbId))
		{
			FacebookUserProfile fbUserProfile = _facebookManager.LoggedInUser;
			if (fbUserProfile != null) {
                _smartFoxManager._FirstName = fbUserProfile.FirstName.Replace("'", " ");
                _smartFoxManager._LastName = fbUserProfile.LastName.Replace("'", " ");
                _smartFoxManager._Email = fbUserProfile.Email;
            }
            
            _smartFoxManager._LoginType = SmartFoxPeerBase.LoginTypes.FACEBOOK;
			_smartFoxManager._Username = fbId;
		} else {
            // Firebase uses the given user id as the username. Other types use the device id
            // unless _OverrideDeviceId is non-empty.
            if (loginType == SmartFoxPeerBase.LoginTypes.FIREBASE)
            {
                _smartFoxManager._Username = userName;
            }
            else
            {
                _smartFoxManager._Username = _OverrideDeviceId == string.Empty ? _smartFoxManager.GetLoggedInDeviceId() : _OverrideDeviceId;
            }
		}

		_smartFoxManager._HostIP = (IsWebGL) ? WssIP : SocketIP;
		_smartFoxManager._UserIP = UserIP;
		_smartFoxManager._Password = string.Empty;
		_smartFoxManager._LoginAsGuest = false;
		_smartFoxManager._ProtocolVersion = _ProtocolVersion;

		// The callback is registered before Connect so the CONNECTION event reaches
		// OnServerOperation.
		_smartFoxManager.SetServerOperationCallback(OnServerOperation);
		TraceLog("Logging in to game server. . .");
		_smartFoxManager.Connect();
	}

	/// <summary>
	/// Signs out of whichever provider was used. The guest case forgets the guest id, so the next
	/// authentication shows the login screen instead of logging in as that guest again.
	/// </summary>
	public void ServerLogout()
	{
		_smartFoxManager.Disconnect();

		switch(_smartFoxManager._LoginType)
		{
			case SmartFoxPeerBase.LoginTypes.FACEBOOK: 
				_facebookManager.Logout();
				break;
			case SmartFoxPeerBase.LoginTypes.FIREBASE: 
				_firebaseAuthManager.SignOut();
				break;
            case SmartFoxPeerBase.LoginTypes.GUEST:
                UnlinkGuestIdFromAccount();
                break;
        }

		LoadMainScene();
	}

	/// <summary>
	/// Connection success triggers Login, login success fetches lobby data, and lobby success loads
	/// the lobby. A failure at any of these three steps goes to OnEnterLobbyFailure.
	/// </summary>
	private void OnServerOperation(SmartFoxManager.ServerResponseData serverResponseData)
	{
		bool operationStatus = (serverResponseData.ResultCode == SmartFoxManager.ServerResultCodes.OPERATION_SUCCESS);

		switch(serverResponseData.EventCode)
		{
			case SmartFoxManager.ServerEventCodes.CONNECTION:
				if (operationStatus) {
					_smartFoxManager.Login();
				} else {
					OnEnterLobbyFailure();
				}
				break;
			case SmartFoxManager.ServerEventCodes.LOGIN:
				if (operationStatus) {
					_smartFoxManager.FetchLobbyData();
				} else {
					OnEnterLobbyFailure();
				}
				break;
			case SmartFoxManager.ServerEventCodes.ENTER_LOBBY:
				if (operationStatus) {
					_isOnline = true;

                    string accountId = _userDataManager.GetUserProfile().AcctId;
                    // Each login kind unlinks the other kinds, so AuthenticateUser later finds
                    // only the latest one. Facebook and Firebase reset the guest usage count. A
                    // guest login increments the count and stores the device id as the guest id.
                    switch (_smartFoxManager._LoginType)
                    {
                        case SmartFoxPeerBase.LoginTypes.FACEBOOK:
                            ClearGuestLoginUsage();
                            UnlinkGuestIdFromAccount();
							_firebaseAuthManager.UnlinkGameFromAccount();
                            break;
                        case SmartFoxPeerBase.LoginTypes.FIREBASE:
                            ClearGuestLoginUsage();
                            UnlinkGuestIdFromAccount();
                            _facebookManager.UnlinkGameFromAccount();
                            break;
                        case SmartFoxPeerBase.LoginTypes.GUEST:
                            _facebookManager.UnlinkGameFromAccount();
							_firebaseAuthManager.UnlinkGameFromAccount();
                            IncrementGuestLoginUsage();
                            LinkGuestIdToAccount(_smartFoxManager.GetLoggedInDeviceId());
                            break;
                    }

                    LoadLobbyScreen();
				} else {
					OnEnterLobbyFailure();
				}
				break;
			case SmartFoxManager.ServerEventCodes.DISCONNECTION:
					OnConnectionLost();
				break;
			case SmartFoxManager.ServerEventCodes.WRONG_CLIENT_VERSION:
					OnWrongClientVersion();
				break;
			case SmartFoxManager.ServerEventCodes.MAINTENANCE_WARNING:
					OnMaintenanceWarning();
				break;
            case SmartFoxManager.ServerEventCodes.FORCE_DISCONNECT:
                    OnForceDisconnect();
                break;
			case SmartFoxManager.ServerEventCodes.PUBLIC_MESSAGE:
				// OpStatus is parsed as an int and turned into a bool for the public message.
				_chatManager.ReceivePublicMessage(serverResponseData.OpData, serverResponseData.OpType, serverResponseData.OpValue, NumberUtils.IntToBool(Convert.ToInt32(serverResponseData.OpStatus)));
				break;
			case SmartFoxManager.ServerEventCodes.BUDDY_MESSAGE:
				// OpType is cast to a message type, and only game invitations are handled. Their
				// OpData and OpValue must parse as integers.
				ChatManager.MessageTypes messageType = (ChatManager.MessageTypes) Convert.ToInt32(serverResponseData.OpType);
				switch(messageType)
				{
					case ChatManager.MessageTypes.GAME_INVITATION:
						_chatManager.ReceiveGameInvitation(serverResponseData.OpStatus, Convert.ToInt32(serverResponseData.OpData), Convert.ToInt32(serverResponseData.OpValue));
						break;
				}
				break;
			case SmartFoxManager.ServerEventCodes.BUDDY_ONLINE_STATE_UPDATE:
				_chatManager.UpdateOnlineBuddies();
				break;
            default:
				TraceLog("Unhandled Server Operation Event: " + serverResponseData.EventCode.ToString());
                break;
        }
    }

	/// <summary>
	/// Outside WebGL, the welcome screen also switches to its OFFLINE state, alongside the
	/// unreachable-server status.
	/// </summary>
	private void OnEnterLobbyFailure()
	{
		TraceLog("Lobby Data Failed!");
		AnimateMascot(false, false);
		SetStatusMessage(_localizationManager.GetLocalizedString("SERVER_UNREACHABLE"));
		if ((! IsWebGL) && IsAtWelcomeScreen())
		{
			SerializedData screenState = new SerializedData();
			screenState.Action = WelcomeScreen.ScreenStates.OFFLINE.ToString();
			_gameManager.ExecuteCmd("CMD_SET_SCREEN_STATE", JsonUtility.ToJson(screenState));
		}
	}

	/// <summary>
	/// The new-version state is shown only when the welcome scene is active.
	/// </summary>
	private void OnWrongClientVersion()
	{
		if (IsAtWelcomeScreen())
		{
			SerializedData screenState = new SerializedData();
			screenState.Action = WelcomeScreen.ScreenStates.NEW_VERSION.ToString();
			_gameManager.ExecuteCmd("CMD_SET_SCREEN_STATE", JsonUtility.ToJson(screenState));
		}
	}

	/// <summary>
	/// On the welcome scene, only the status line changes. Elsewhere the screen lock is removed and
	/// an error is shown whose Reconnect button reloads the main scene.
	/// </summary>
	private void OnConnectionLost()
	{
		if (IsAtWelcomeScreen())
		{
			SetStatusMessage(_localizationManager.GetLocalizedString("SERVER_DISCONNECTION_SPLASH"));
        }
        else
        {
			UnlockScreen();
            _notificationManager.ShowError(NotificationManager.ErrorCodes.CONNECTION_LOST, true, string.Empty, delegate{ LoadMainScene(); }, "Reconnect");
        }
	}

	/// <summary>
	/// During a game, the game manager is told through a command; on other scenes an info popup
	/// appears.
	/// </summary>
	private void OnMaintenanceWarning()
	{
		if (IsAtGameScreen())
		{
			_gameManager.ExecuteCmd("CMD_SET_SYSTEM_MAINTENANCE", string.Empty);
		}
		else 
        {
			_notificationManager.ShowInfo(NotificationManager.InfoCodes.SYSTEM_MAINTENANCE_WARN);
        }     
	}

    /// <summary>
    /// Marks the session offline, disconnects and reloads the main scene, which resets state
    /// through SetGameManager's welcome case.
    /// </summary>
    private void OnForceDisconnect()
    {
        _isOnline = false;
		_smartFoxManager.Disconnect();
        LoadMainScene();
    }
    
	/// <summary>
	/// Runs only while online. Mobile platforms use the Unity purchase manager, whose callback just
	/// logs the init result. WebGL and the editor initialise Facebook in-app products instead.
	/// </summary>
	public void InitInAppManager(bool gdprGranted)
	{
		if (_isOnline) {
            if (IsMobile) {
                _unityPurchaseManager.InitializeProducts(delegate(UnityPurchaseManager.ResponseEventData eventData) {
                    switch (eventData.EventCode)
                    {
                        case UnityPurchaseManager.PurchaseEventCodes.INIT_PRODUCT:
                            if (eventData.IsSuccessful)
                            {   
                                TraceLog("Purchase Manager Initialized");
                            }
                            else
                            {   
                                TraceLog("Purchase Manager Not Initialized : " + eventData.Status);
                            }
                            break;
                    }
                });
            } else if (IsWebGL || IsUnityEditor) {
				_facebookManager.InitInAppProducts();
            }
		}
	}

	/// <summary>
	/// Runs only while online. The offer wall and ad mediation both start with the user's account
	/// id and the consent flag.
	/// </summary>
	public void InitAdMediation(bool gdprGranted)
	{
		if (_isOnline) {
			string accountId = _userDataManager.GetUserProfile().AcctId;
			_inGameAdsManager.InitOfferWall(accountId, gdprGranted);
			_inGameAdsManager.InitAdMediation(accountId, gdprGranted);
		}
	}

	#endregion
}
