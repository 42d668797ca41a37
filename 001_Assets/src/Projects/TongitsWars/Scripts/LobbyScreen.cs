/*
 * Runs the card game's lobby. StartGame calls Show, which caches the online state, sets up
 * widgets, guides, menus and player stats, starts the panel tweens, and then StartLobby either
 * rejoins an unfinished match or starts a notification chain. That chain runs through the promo
 * splash and consent prompts and ends with push-message or deep-link handling. Buttons, banners
 * and push messages all send string keys to OnLobbyAction, which routes them to sub-screens,
 * shops, bonuses and game setup. Game and tournament entry share _gameSettings, and balances
 * change through UpdateChips and UpdateCoins.
 */
using System;
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;
using JalraNix.Addons;
using JalraNix.Addons.TongitsWarsApi;
using JalraNix.Addons.SimpleRaffle;

public class LobbyScreen : GameManagerBase
{
    // constants
    public const string CMD_PROCESS_FIREBASE_ACTIONS = "CMD_PROCESS_FIREBASE_ACTIONS";
    public const string CMD_REFRESH_FULLSCREEN = "CMD_REFRESH_FULLSCREEN";

    // serialized fields - sub screens
    [SerializeField]
    private GameObject _SubscreenBG;

    [SerializeField]
    private LeaderboardScreen _LeaderboardScreen;

    [SerializeField]
    private TongJarScreen _TongJarScreen;

    [SerializeField]
    private ChestBonusScreen _ChestBonusScreen;

    [SerializeField]
    private CreateGameScreen _CreateGameScreen;

    [SerializeField]
    private JoinBattleScreen _JoinBattleScreen;

    [SerializeField]
    private UserInboxScreen _UserInboxScreen;
    
    [SerializeField]
    private BuddiesScreen _BuddiesScreen;

    [SerializeField]
    private SendGiftScreen _SendGiftScreen;

    [SerializeField]
    private SendMessageScreen _SendMessageScreen;
    
    [SerializeField]
    private FreebiesScreen _FreebiesScreen;
    
    [SerializeField]
    private TournamentScreen _TournamentScreen;

    [SerializeField]
    private SponsorsScreen _SponsorsScreen;

    [SerializeField]
    private PromoSplashScreen _PromoSplash;

    [SerializeField]
    private RaffleScreen _RaffleScreen;

    [SerializeField]
    private SpinWinScreen _SpinWinScreen;

    // serialized fields - info panel
    [SerializeField]
    private PlayerAvatar _PlayerAvatar;

    /// <summary>
    /// Animated chip counter. UpdateChips drives it and writes the same target value into the
    /// cached profile stats, so the number shown and the stored balance change together.
    /// </summary>
    [SerializeField]
    private AnimatedTextPro _GameUnits;

    /// <summary>
    /// Animated gold counter. UpdateCoins keeps it in step with the cached GameCurrency stat in the
    /// same way UpdateChips does for chips.
    /// </summary>
    [SerializeField]
    private AnimatedTextPro _GameCurrency;

    [SerializeField]
    private InboxCounter _InboxCounter;

    /// <summary>
    /// A second InboxCounter. RefreshInboxCounters sets it to the sum of unread gift and invitation
    /// messages, while _InboxCounter holds only unread mail.
    /// </summary>
    [SerializeField]
    private InboxCounter _BuddyCounter;

    [SerializeField]
    private ExpBar _ExpBar;

    [SerializeField]
    private MegaBonus _MegaBonus;

    /// <summary>
    /// Free chips countdown. Its remaining seconds are passed to FreebiesScreen, and its wait-time
    /// text is passed to the free chips popup and read back in OnShowFreeChips.
    /// </summary>
    [SerializeField]
    private BonusTimer _FreeChipsBonus;

    [SerializeField]
    private TournamentTimer _TournamentTimer;

    // serialized fields - lobby animations
    [SerializeField]
    private TweenPositionUI _FooterTweener;

    [SerializeField]
    private TweenPositionUI _DashboardTweener;

    [SerializeField]
    private TweenPositionUI _PromoWidgetsLeftTweener;

    [SerializeField]
    private TweenPositionUI _PromoWidgetsRightTweener;

    [SerializeField]
    private TweenScaleUI _CarouselTweener;

    // serialized fields - lobby buttons
    [SerializeField]
    private GameObject _TapProfileGuide;

    [SerializeField]
    private GameObject _ExitGameMenu;

    [SerializeField]
    private GameObject _LogoutGameMenu;

    [SerializeField]
    private GameObject _Connect;

    [SerializeField]
    private GameObject _Fullscreen;

    [SerializeField]
    private GameObject _FacebookLogin;

    [SerializeField]
    private GameObject _MainMenu;

    /// <summary>
    /// Menu entries shown only when the lobby was entered online. AnimateMainMenu applies this once
    /// the delayed Invoke fires.
    /// </summary>
    [SerializeField]
    private GameObject[] _MenuItems;

    [SerializeField]
    private Button[] _LobbyButtons;

    /// <summary>
    /// Promo widgets set up in SetPromoWidgets. Each widget's click callback sends a fixed key into
    /// OnLobbyAction, so these widgets share the same code path as banners and push actions.
    /// </summary>
    [SerializeField]
    private PromoWidget _VipClub;

    [SerializeField]
    private PromoWidget _TreasureChest;

    [SerializeField]
    private PromoWidget _TongJar;

    [SerializeField]
    private PromoWidget _MegaRaffle;

    [SerializeField]
    private PromoWidget _FreeGold;

    [SerializeField]
    private PromoWidget _SpinWin;

    // decorations
    [SerializeField]
    private GameObject[] _XmasDecors;

    // variables - app and server
    private AppFramework _appFramework;
    /// <summary>
    /// These manager references, like _appFramework above, are filled from singleton instances in
    /// LinkExternalManagers. The code below calls them without null checks, so it needs that
    /// linking to have happened first.
    /// </summary>
    private TransitionManager _transitionManager;
    private SpriteLibrary _spriteLibrary;
    private SoundClipManager _soundClipManager;
    private AppSettingsManager _appSettingsManager;
    private LocalizationManager _localizationManager;

    // variables - game and user
    private NotificationManager _notificationManager;
    private GameDataManager _gameDataManager;
    private UserDataManager _userDataManager;

    // variables - addons
    private FacebookManager _facebookManager;
    private SmartFoxManager _smartFoxManager;
    private InGameAdsManager _inGameAdsManager;
    private FirebaseAnalyticsManager _firebaseAnalyticsManager;
    private FirebaseMessagingManager _firebaseMessagingManager;
    private FirebaseDynamicLinkManager _firebaseDynamicLinkManager;
    private SimpleRaffle _simpleRaffle;
    private TongitsWarsApiManager _tongitsWarsApi;
    private ChatManager _chatManager;
    private LocalServer _localServer;

    // local variables
    private GameSettings _gameSettings = new GameSettings();
    /// <summary>
    /// Set once in Show from the framework. Most handlers branch on this cached value, so it
    /// reflects connectivity when the lobby opened, not at the moment of a later click.
    /// </summary>
    private bool _isOnline;
    /// <summary>
    /// The sprite stored under the "DEFAULT" key. The player avatar starts with it in Show.
    /// </summary>
    private Sprite _defaultPic;
    
    /* LINK EXTERNAL MANAGERS - GAME MANAGER BASE */
    protected override void LinkExternalManagers()
    {
        // Each reference is fetched only while its field is still null. Calling this again keeps
        // the instances already linked and fills only the missing ones.
        if (_appFramework == null)
        {
            _appFramework = AppFramework.Instance;
        }

        if (_transitionManager == null)
        {
            _transitionManager = TransitionManager.Instance;
        }

        if (_spriteLibrary == null)
        {
            _spriteLibrary = SpriteLibrary.Instance;
        }

        if (_localServer == null)
        {
            _localServer = LocalServer.Instance;
        }

        if (_soundClipManager == null)
        {
            _soundClipManager = SoundClipManager.Instance;
        }

        if (_appSettingsManager == null)
        {
            _appSettingsManager = AppSettingsManager.Instance;
        }

        if (_localizationManager == null)
        {
            _localizationManager = LocalizationManager.Instance;
        }

        if (_notificationManager == null)
        {
            _notificationManager = NotificationManager.Instance;
        }

        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }

        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
        }

        if (_facebookManager == null)
        {
            _facebookManager = FacebookManager.Instance;
        }

        if (_smartFoxManager == null)
        {
            _smartFoxManager = SmartFoxManager.Instance;
        }

        if (_inGameAdsManager == null)
        {
            _inGameAdsManager = InGameAdsManager.Instance;
        }

        if (_chatManager == null)
        {
            _chatManager = ChatManager.Instance;
        }

        if (_firebaseAnalyticsManager == null)
        {
            _firebaseAnalyticsManager = FirebaseAnalyticsManager.Instance;
        }

        if (_firebaseMessagingManager == null)
        {
            _firebaseMessagingManager = FirebaseMessagingManager.Instance;
        }

        if (_firebaseDynamicLinkManager == null)
        {
            _firebaseDynamicLinkManager = FirebaseDynamicLinkManager.Instance;
        }

        if (_simpleRaffle == null)
        {
            _simpleRaffle = SimpleRaffle.Instance;
        }

        if (_tongitsWarsApi == null)
        {
            _tongitsWarsApi = TongitsWarsApiManager.Instance;
        }
    }

    /* ON READY - GAME MANAGER BASE */
    protected override void OnReady()
    {
        // Registers this lobby as the framework's active game manager only when _IsLive is set and
        // the framework instance was found.
        if (_IsLive && _appFramework != null)
        {
            _appFramework.SetGameManager(this);
        }
    }

    /* INITIALIZE PARAMETERS - GAME MANAGER BASE */
    protected override void InitParams()
    {

    }

    /* GET DATA - GAME MANAGER BASE */
    public override string GetData()
    {
        string serializedData = string.Empty;

        return serializedData;
    }

    /* SET DATA - GAME MANAGER BASE */
    public override void SetData(string serializedData)
    {

    }

    /* EXECUTE COMMAND - GAME MANAGER BASE */
    public override void ExecuteCmd(string cmd, string serializedData = "")
    {
        // The payload is parsed into a SerializedData only when it is non-empty. Neither command
        // reads it, and an unrecognised command string does nothing.
        SerializedData sd = new SerializedData();
        if (!string.IsNullOrEmpty(serializedData))
        {
            JsonUtility.FromJsonOverwrite(serializedData, sd);
        }

        switch (cmd)
        {
            case CMD_PROCESS_FIREBASE_ACTIONS:
                ProcessFirebaseActions();
                break;

            case CMD_REFRESH_FULLSCREEN:
                RefreshFullscreenMode();
                break;
        }
    }

    /* INIT GAME - GAME MANAGER BASE */
    public override void InitGame()
    {

    }

    /* START GAME - GAME MANAGER BASE */
    public override void StartGame()
    {
        // All lobby setup happens here through Show. The other lifecycle overrides have nothing to
        // set up.
        Show();
    }

    /* PAUSE GAME - GAME MANAGER BASE */
    public override void PauseGame()
    {

    }

    /* RESUME GAME - GAME MANAGER BASE */
    public override void ResumeGame()
    {

    }

    /* STOP GAME - GAME MANAGER BASE */
    public override void StopGame()
    {

    }

    /* EXIT GAME - GAME MANAGER BASE */
    public override void ExitGame()
    {

    }

    /* SHOW */
    private void Show()
    {
        // pre-fetch
        _isOnline = _appFramework.IsOnline();
        // Connectivity and the default sprite are read first because most of the steps below
        // branch on _isOnline.
        _defaultPic = _spriteLibrary.GetSpriteByKey("DEFAULT");

        if (!_isOnline)
        {
            // Offline profile and game data are installed before GetUserProfile is called below.
            // Everything after this point in Show therefore works on the offline values.
            _userDataManager.SetOfflineProfile(true);
            _gameDataManager.SetOfflineGameData();
        }

        UserProfile userProfile = _userDataManager.GetUserProfile();
        string fbId = _facebookManager.LoggedInUser.FbID;
        // The player counts as Facebook-linked only when the SDK id is non-empty and equals the
        // profile's UserName. For example, id "123" with UserName "123" is linked; an empty id, or
        // a UserName that differs, is not.
        bool isFbLoggedIn = fbId != string.Empty && fbId == userProfile.UserName;

        // configure lobby
        SetLobbyGuides();
        // Widgets and sub-screens are set up before the stats are drawn. SetPromoWidgets puts "0"
        // on the tong jar widget, and RefreshPlayerStats below overwrites it with the stored
        // value.
        SetMainMenu();
        SetPromoWidgets(isFbLoggedIn);
        HideSubscreens();

        // The Facebook sign-in button appears only for online players who are not linked, and the
        // connect button appears only offline, so at most one of them shows at a time.
        _FacebookLogin.SetActive(_isOnline && !isFbLoggedIn);
        _Connect.SetActive(!_isOnline);
        RefreshFullscreenMode();

        // The avatar gets the default sprite, the first name and the Facebook id. It starts from
        // the default picture whether or not an id exists.
        _PlayerAvatar.SetPlayer(_defaultPic, userProfile.FirstName, fbId);
        RefreshPlayerStats();

        // start lobby animations and start loading services
        AnimateLobbyPanels();
        // StartLobby runs last, after the UI is in place, because it may leave the lobby at once
        // to rejoin a match, or lock the screen for the notification chain.
        TraceLobbyInfo();
        SetDecors();
        StartLobby();
    }

    /* REFESH FULLSCREEN */
    private void RefreshFullscreenMode()
    {
        // The fullscreen button shows only on WebGL while the screen is not already fullscreen.
        // CMD_REFRESH_FULLSCREEN re-runs this check so the button can hide after fullscreen is
        // entered.
        _Fullscreen.SetActive(_appFramework.IsWebGL && !Screen.fullScreen);
    }

    /* SET DECOR */
    private void SetDecors()
    {
        // All decorations are switched off first, so switching from one theme to another removes
        // them. Only the "CHRISTMAS" theme turns them back on; any other string leaves them
        // hidden.
        foreach (GameObject decor in _XmasDecors)
        {
            decor.SetActive(false);
        }

        string decorTheme = _appSettingsManager.GetDecorsTheme();
        switch (decorTheme)
        {
            case "CHRISTMAS":
                foreach (GameObject decor in _XmasDecors)
                {
                    decor.SetActive(true);
                }
                break;
        }
    }

    /* TRACE LOBBY INFO */
    private void TraceLobbyInfo()
    {
        // Diagnostic logging only: item counts for each catalog and user collection, followed by
        // the basic profile fields. Nothing here changes state.
        TraceLog("Game Data:  Levels=" + _gameDataManager.GameLevels.Count().ToString() + " Items=" + _gameDataManager.GameItems.Count().ToString() + " Products=" + _gameDataManager.GameProducts.Count().ToString() + " Bonuses=" + _gameDataManager.GameBonuses.Count().ToString() + " Achievements=" + _gameDataManager.GameAchievements.Count().ToString() + " Memberships=" + _gameDataManager.GameMemberships.Count().ToString() + " Prizes=" + _gameDataManager.GamePrizes.Count().ToString() + " Jackpots=" + _gameDataManager.GameJackpots.Count().ToString() + " Tournaments=" + _gameDataManager.GameTournaments.Count().ToString() + " LuckyAces=" + _gameDataManager.GameLuckyAces.Count().ToString() + " GrandTongits=" + _gameDataManager.GameGrandTongits.Count().ToString());
        TraceLog("User Data:  Items=" + _userDataManager.UserItems.Count().ToString() + " Bonuses=" + _userDataManager.UserBonuses.Count().ToString() + " Saved=" + _userDataManager.UserSavedGames.Count.ToString() + " Notifications=" + _userDataManager.UserNotifications.Count().ToString() + " Messages=" + _userDataManager.UserMessages.Count().ToString() + " Orders=" + _userDataManager.UserOrders.Count().ToString() + " Achievements=" + _userDataManager.UserAchievements.Count().ToString() + " Quests=" + _userDataManager.UserQuests.Count().ToString());
        TraceLog("User Profile: AcctId=" + _userDataManager.GetUserProfile().AcctId + " Level=" + _userDataManager.GetUserProfile().GetUserStats().ExpLevel.ToString() + " Chips=" + _userDataManager.GetUserProfile().GetUserStats().GameUnits.ToString() + " Country=" + _userDataManager.GetUserProfile().ConnectionType);
    }

    /* SET LOBBY GUIDES */
    private void SetLobbyGuides()
    {
        // Both server flags default to false and are queried only online, so offline players never
        // hit the API here.
        bool isProfilePicTapped = false;
        bool isExpBarTapped = false;
        if (_isOnline)
        {
            isProfilePicTapped = _tongitsWarsApi.IsProfilePicTapped();
            isExpBarTapped = _tongitsWarsApi.IsExpBarTapped();
        }

        // The profile-tap guide needs all three conditions: the local "ProfileTapped" preference
        // is still 0, the lobby is online, and the server reports no tap. OnViewProfileClick sets
        // both the preference and the server task, so one tap hides the guide for good.
        _TapProfileGuide.SetActive(AppPrefs.GetInt("ProfileTapped", 0) == 0 && _isOnline && !isProfilePicTapped ? true : false);
        
        // The exp bar gets the online flag whatever the tap state. A tap already reported by the
        // server marks the bar as tapped and hides its guide at once.
        _ExpBar._IsOnline = _isOnline;
        if (isExpBarTapped)
        {
            _ExpBar.SetExpBarTapped();
            _ExpBar.HideGuide();
        }
    }

    /* SET MAIN MENU */
    private void SetMainMenu()
    {
        _MainMenu.SetActive(false);
        // Unity's Invoke finds the method by its string name. If AnimateMainMenu is renamed
        // without changing this string, the menu stays hidden with no compile error. The menu
        // appears 1.5 seconds after Show runs.
        Invoke("AnimateMainMenu", 1.5f);
    }

    /* ANIMATE MAIN MENU */
    private void AnimateMainMenu()
    {
        _MainMenu.SetActive(true);
        foreach (GameObject menuItem in _MenuItems)
        {
            // Each menu entry follows _isOnline. The exit entry shows only on Android, and the
            // logout entry is hidden on WebGL.
            menuItem.SetActive(_isOnline);
        }

        _ExitGameMenu.SetActive(_appFramework.IsAndroid);
        _LogoutGameMenu.SetActive(!_appFramework.IsWebGL);
    }

    /* SET PROMO WIDGETS */
    private void SetPromoWidgets(bool isFbLoggedIn)
    {
        // Each widget's click callback sends a lobby action key. These are the same keys that
        // banners and push messages use; for example, the raffle widget sends "RIPA_RAFFLE", which
        // reaches OnRipaRaffleClick.
        _VipClub.Show("VIP Club", string.Empty, string.Empty, 0, () =>
        {
            OnLobbyAction("VIP_CLUB");
        });
        // The VIP widget's generic title is replaced straight away with the player's membership
        // name and icon when the player is a VIP.
        UpdateVipClubWidget();

        _TreasureChest.Show("Mega Chest", string.Empty, string.Empty, 0, () =>
        {
            OnLobbyAction("TREASURE_CHEST");
        });

         _TongJar.Show("Tong Jar", string.Empty, "0", 0, () =>
        {
            OnLobbyAction("TONG_JAR");
        });

        _FreeGold.Show(string.Empty, "Free Gold!", string.Empty, 0, () =>
        {
            OnLobbyAction("FREE_GOLD");
        });

        _SpinWin.Show(string.Empty, "Spin 'n' Win", string.Empty, 0, () =>
        {
            OnLobbyAction("SPIN_WIN");
        });

        _MegaRaffle.Show("Mega Raffle", string.Empty, string.Empty, 0, () =>
        {
            OnLobbyAction("RIPA_RAFFLE");
        });
        // The raffle countdown is filled in later, when the raffle service reports that it has
        // initialised.
        UpdateRaffleWidget();
    }

    /* HIDE SUBSCREENS */
    private void HideSubscreens()
    {
        // Hides every sub-screen listed here together with the backdrop. CoShowSponsorAds calls
        // this to close the sponsors screen and its backdrop in one step.
        _SubscreenBG.SetActive(false);

        _LeaderboardScreen.Hide();
        _TongJarScreen.Hide();
        _ChestBonusScreen.Hide();
        _TournamentScreen.Hide();
        _SponsorsScreen.Hide();
        _CreateGameScreen.Hide();
        _JoinBattleScreen.Hide();
        _UserInboxScreen.Hide();
        _BuddiesScreen.Hide();
        _SendGiftScreen.Hide();
        _SendMessageScreen.Hide();
        _SpinWinScreen.Hide();
        _RaffleScreen.Hide();
    }

    /* SHOW SUBSCREEN BG */
    private void ShowSubscreenBG()
    {
        // Locks input before showing the backdrop. The code that closes the sub-screen has to call
        // UnlockScreen; the tong jar close callback passed in OnTongJarClick does this.
        LockScreen();
        _SubscreenBG.SetActive(true);
        _appFramework.FadeIn(true);
    }

    /* HIDE SUBSCREEN BG */
    private void HideSubscreenBG()
    {
        // Hides only the backdrop. Unlocking the screen is left to the caller.
        _SubscreenBG.SetActive(false);
    }

    /* ANIMATE LOBBY PANELS */
    private void AnimateLobbyPanels()
    {
        // All five lobby panels start their tweens together on every Show.
        _FooterTweener.StartTween();
        _DashboardTweener.StartTween();
        _PromoWidgetsLeftTweener.StartTween();
        _PromoWidgetsRightTweener.StartTween();
        _CarouselTweener.StartTween();
    }

    /* SET MEGA BONUS PROGRESS */
    private void SetMegaBonusProgress(int progress = 0)
    {
        // Thin wrapper. A progress of 0, which is the default, clears the mega bonus bar.
        _MegaBonus.SetProgress(progress);
    }

    /* GET MEGA BONUS WAIT TIME */
    private string GetMegaBonusWaitTime()
    {
        return _MegaBonus.GetWaitTime();
    }

    /* SET MEGA BONUS WAIT TIME */
    private void SetMegaBonusWaitTime(long remainingSecs = 0)
    {
        // Sets the countdown in seconds. Passing 0 resets it, which OnNotificationUpdate uses for
        // its reset flag.
        _MegaBonus.SetWaitTime(remainingSecs);
    }

    /* GET FREE CHIPS WAIT TIME */
    private string GetFreeChipsWaitTime()
    {
        return _FreeChipsBonus.GetWaitTime();
    }

    /* SET FREE CHIPS WAIT TIME */
    private void SetFreeChipsWaitTime(long remainingSecs = 0)
    {
        _FreeChipsBonus.SetWaitTime(remainingSecs);
    }

    /* GET CHEST BONUS WAIT TIME */
    private string GetChestBonusWaitTime()
    {
        // The treasure chest countdown lives on its promo widget, not on a separate timer
        // component. Its text is passed to the chest popup in OnTreasureChestClick.
        return _TreasureChest.GetWaitTime();
    }

    /* SET CHEST BONUS WAIT TIME */
    private void SetChestBonusWaitTime(long remainingSecs = 0)
    {
        _TreasureChest.SetWaitTime(remainingSecs);
    }

    /* SET VIP EXPIRY TIME */
    private void SetVipExpiryTime(long remainingSecs = 0)
    {
        // The VIP expiry countdown reuses the VIP widget's own wait-time display.
        _VipClub.SetWaitTime(remainingSecs);
    }

    /* UPDATE VIP CLUB WIDGET */
    private void UpdateVipClubWidget()
    {
        // Defaults for players who are not VIP: the generic title and the "VIP_CLUB" icon key. A
        // VIP gets the membership's name and icon key looked up from the membership id.
        string vipLevel = "VIP Club";
        string vipKey = "VIP_CLUB";

        UserProfile userProfile = _userDataManager.GetUserProfile();
        int membership = userProfile.Membership;
        if (_userDataManager.IsUserVIP())
        {
            GameMembership gameMembership = _gameDataManager.GameMemberships.GetData(membership);
            vipKey = _gameDataManager.GetVipIconKey(membership);
            vipLevel = gameMembership.Name;

            // Memberships flagged as VOD show a countdown to their expiry date. Other VIP
            // memberships show no countdown and the value "UNLIMITED".
            if (_gameDataManager.IsMembershipVOD(userProfile))
            {
                SetVipExpiryTime(_gameDataManager.GetVipExpiryTimeSeconds(userProfile.VipExpiryDate));
            }
            else
            {
                _VipClub.SetWaitTime(0);
                _VipClub.SetValue("UNLIMITED");
            }
        }

        _VipClub.SetTitle(vipLevel);
        _VipClub.SetIcon(_spriteLibrary.GetSpriteByKey(vipKey));
    }

    /* ON VIP EXPIRED */
    private void OnVipExpired()
    {
        // The VIP status is cleared before the widget is redrawn, so IsUserVIP is false and the
        // widget returns to the default title and icon.
        _userDataManager.ResetVipStatus();
        UpdateVipClubWidget();
    }

    /* UPDATE RAFFLE WIDGET */
    private void UpdateRaffleWidget()
    {
        // The raffle runs only online. Offline, the widget keeps whatever countdown it already
        // had.
        if (_isOnline) 
        {
            UserProfile userProfile = _userDataManager.GetUserProfile();

            // The raffle service is given its own profile built from the user profile. Success and
            // failure come back asynchronously to OnRaffleInitialized and OnRaffleFailure.
            _simpleRaffle.Initialize(new RaffleUserProfile
            {
                AcctId = userProfile.AcctId,
                UserName = userProfile.UserName,
                FirstName = userProfile.FirstName,
                LastName = userProfile.LastName,
                Avatar = userProfile.UserName,
                GeoCity = userProfile.GeoCity,
                GeoCountry = userProfile.ConnectionType,
                AccessToken = userProfile.AcctId
            }, OnRaffleInitialized, OnRaffleFailure);
        }
    }

    /* ON RAFFLE INITIALIZED */
    private void OnRaffleInitialized()
    {
        TraceLog("RAFFLE SUCCESS");
        // The widget counts down to the nearest draw, using the seconds reported by the
        // initialised raffle service.
        _MegaRaffle.SetWaitTime(_simpleRaffle.GetNearestRaffleSecs());
    }

    /* ON RAFFLE FAILURE */
    private void OnRaffleFailure(string errorCode)
    {
        // A failure is only logged. OnRipaRaffleClick tries to initialise again when it is tapped
        // while the raffle is still not ready.
        TraceLog("RAFFLE FAILURE");
    }

    /* START LOBBY */
    private void StartLobby()
    {
        if (_isOnline)
        {
            // A non-zero LastBattleId means an unfinished match. If it matches the player's own
            // AcctId as text, it is a versus game; otherwise it is a shared battle. For example,
            // AcctId "5012" with LastBattleId 5012 goes to RejoinLastVersus, while LastBattleId 77
            // goes to RejoinLastBattle. The notification chain starts only when no match is
            // pending.
            UserProfile userProfile = _userDataManager.GetUserProfile();
            int lastBattleId = userProfile.GetUserStats().LastBattleId;
            if (lastBattleId != 0)
            {
                if (lastBattleId.ToString() == userProfile.AcctId)
                {
                    RejoinLastVersus();
                }
                else
                {
                    RejoinLastBattle();
                }
            }
            else
            {
                ProcessLobbyNotifications();
            }

            // The tournament timer is shown on every online entry, including the rejoin paths.
            _TournamentTimer.Show();
        }
        else if (!_appFramework.IsForcedOffline)
        {
            // An offline lobby shows an error, unless offline mode was chosen through OnGoOffline,
            // in which case it opens without comment.
            _notificationManager.ShowError(NotificationManager.ErrorCodes.OFFLINE_LOBBY, true);
        }
    }



    /* PROCESS LOBBY NOTIFICATIONS */
    private void ProcessLobbyNotifications()
    {
        // Facebook users go straight to the notification chain. A guest who has passed the
        // guest-usage limit has the counter cleared and is prompted to sign in first.
        if (_facebookManager.IsLoggedIn())
        {
            ProcessAllNotifications(true);
        }
        else
        {
            if (_appFramework.HasUserExceededGuestLoginUsage())
            {
                _appFramework.ClearGuestLoginUsage();
                // ContinueGuestLoginMode is passed as the prompt's callback, so the notification
                // chain resumes through it.
                _appFramework.PromptFacebookLogin(TextStyles.Format(_localizationManager.GetLocalizedString("FB_SAFEGUARD_CONTENT")), string.Empty, string.Empty, string.Empty, ContinueGuestLoginMode);
            }
            else
            {
                ContinueGuestLoginMode();
            }
        }
    }

    /* CONTINUE GUEST LOGIN MODE */
    private void ContinueGuestLoginMode()
    {
        // Guests continue with promos included, just like Facebook users.
        ProcessAllNotifications(true);
    }

    /* FETCH AND PROCESS NOTIFICATIONS */
    private void FetchAndProcessNotifications()
    {
        // Fetches fresh notifications from the server first, then processes them without the promo
        // step.
        _notificationManager.FetchUserNotifications(() => {
            ProcessNotifications();
        });
    }

    /* PROCESS NOTIFICATIONS */
    private void ProcessNotifications()
    {
        // Used after purchases, vouchers, orders and rewards. It skips the promo splash and the
        // consent step and goes straight to OnNotificationComplete when done.
        ProcessAllNotifications(false);
    }

    /* PROCESS ALL NOTIFICATIONS */
    private void ProcessAllNotifications(bool includePromos = true)
    {
        // Locks the screen while NotificationManager works through pending notifications,
        // reporting each one to OnNotificationUpdate. When done, the promo splash runs only if
        // includePromos is true and the player is above level 3 (level 4 does, level 3 does not).
        // Otherwise OnNotificationComplete runs directly. The promo path reaches
        // OnNotificationComplete later, through splash completion, the consent step and
        // InitWithGDPR, and that is where the screen unlocks.
        LockScreen();
        _notificationManager.ProcessAll(delegate
        {
            if (includePromos && _userDataManager.GetUserProfile().GetUserStats().ExpLevel > 3)
            {
                ProcessPromoSplash();
            }
            else
            {
                OnNotificationComplete();
            }
        }, OnNotificationUpdate, false, 0.5f);
    }

    /* ON NOTIFICATION UPDATE */
    private void OnNotificationUpdate(NotificationManager.NotificationUpdateData eventData)
    {
        // Event fields are either deltas or flags. A zero delta or a false flag means that part of
        // the lobby is left alone.
        TraceLog("Notification Update: " + JsonUtility.ToJson(eventData));

        UserProfile userProfile = _userDataManager.GetUserProfile();
        UserStats userStats = userProfile.GetUserStats();

        // update chips
        if (eventData.ChipsDelta != 0)
        {
            // The new balance is the cached stat plus the delta. UpdateChips writes it back, so
            // several updates in one run add up. For example, 10,000 chips with a ChipsDelta of
            // -2,500 animates down to 7,500.
            long oldChips = userStats.GameUnits;
            UpdateChips(oldChips, oldChips + eventData.ChipsDelta);

            _soundClipManager.PlaySound("BONUS_CHIPS");
        }

        // update coins
        if (eventData.CoinsDelta != 0)
        {
            long oldCoins = userStats.GameCurrency;
            UpdateCoins(oldCoins, oldCoins + eventData.CoinsDelta);

            _soundClipManager.PlaySound("BONUS_COINS");
        }

        // update mega bonus
        if (eventData.MegaBonusProgress != 0)
        {
            // Non-zero progress and wait values are applied first. The clear and reset flags are
            // checked after them, so they win when both arrive in one event.
            SetMegaBonusProgress(eventData.MegaBonusProgress);
        }

        if (eventData.MegaBonusWaitTime != 0)
        {
            SetMegaBonusWaitTime(eventData.MegaBonusWaitTime);
        }

        if (eventData.ClearMegaBonus)
        {
            SetMegaBonusProgress(0);
        }

        if (eventData.ResetMegaBonusTime)
        {
            SetMegaBonusWaitTime(0);
        }

        // update treasure chest
        if (eventData.ChestBonusWaitTime != 0 || eventData.ChestBonusReady)
        {
            SetChestBonusWaitTime(eventData.ChestBonusWaitTime);
        }

        if (eventData.ResetChestBonusTime)
        {
            SetChestBonusWaitTime(0);
        }

        // update vip club
        if (eventData.VipClubUpgrade)
        {
            // A VIP upgrade redraws the widget from the profile, picking up the new membership
            // name, icon and expiry.
            UpdateVipClubWidget();
        }

        // update free chips
        if (eventData.FreeChipsWaitTime != 0)
        {
            SetFreeChipsWaitTime(eventData.FreeChipsWaitTime);
        }

        if (eventData.ResetFreeChipsTime)
        {
            SetFreeChipsWaitTime(0);
        }

        // update tong jar
        if (eventData.ClearTongJar)
        {
            // Here the tong jar is only cleared. Its non-zero value is set through
            // RefreshPlayerStats when the lobby opens.
            UpdateTongJar(0);
        }

        // update item inventory
        if (eventData.ItemId > 0 && eventData.ItemQuantity != 0)
        {
            // An item is added only when it has a positive id and a non-zero quantity. A negative
            // quantity is passed on as is.
            _appFramework.AddItemToInventory(eventData.ItemId, eventData.ItemQuantity);
        }
    }

    /* ON NOTIFICATION COMPLETE */
    private void OnNotificationComplete()
    {
        // Releases the lock taken in ProcessAllNotifications. Restricted accounts get a server
        // error instead of push and deep-link handling, so nothing from those sources runs for
        // them.
        UnlockScreen();

        if (_userDataManager.GetUserProfile().IsRestricted())
        {
            _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.ACCOUNT_RESTRICTED, false);
        }
        else
        {
            ProcessFirebaseActions();
        }
    }

    /* PROCESS PROMO SPLASH */
    private void ProcessPromoSplash()
    {
        // Splash results arrive in OnPromoSplashAction.
        _PromoSplash.ShowSplashBanners(OnPromoSplashAction);
    }

    /* PROMPT TO CONNECT ONLINE */
    private void PromptToConnectOnline()
    {
        // Confirming the reconnect prompt reloads the main screen through OnConnectClick.
        _notificationManager.ShowPromptToReconnect(string.Empty, OnConnectClick);
    }









    /* ON LOBBY ACTION */
    public void OnLobbyAction(string action, string serializedParams)
    {
        // Overload for actions that carry parameters. Only the promo and gift code actions use the
        // parameter, as a prefilled code; every other action drops it and is forwarded to the
        // one-argument overload.
        switch (action)
        {
            case "PROMO_CODE":
                OnMenuPromoCodeClick(serializedParams);
                break;

            case "GIFT_CODE":
                OnMenuGiftCodeClick(serializedParams);
                break;

            default:
                OnLobbyAction(action);
                break;
        }
    }

    /* ON LOBBY ACTION */
    public void OnLobbyAction(string action)
    {
        // Central string-keyed dispatcher. Widgets, banners, push messages and buddy callbacks all
        // reuse these keys. A renamed key therefore breaks those callers without an error and
        // lands in the default trace.
        switch (action)
        {
            case "APP_SETTINGS":
                OnMenuAppSettingsClick();
                break;
            case "PROMO_CODE":
                OnMenuPromoCodeClick();
                break;
            case "GIFT_CODE":
                OnMenuGiftCodeClick();
                break;
            case "TUTORIAL":
                OnMenuTutorialClick();
                break;
            case "SUPPORT":
                OnMenuContactUsClick();
                break;
            case "PRIVACY":
                OnMenuPrivacyClick();
                break;
            case "LOGOUT":
                OnMenuLogoutClick();
                break;
            case "LINK_APP":
                OnMenuLinkAppClick();
                break;

            case "FB_LOGIN":
                OnFacebookLoginClick();
                break;
            case "EXIT_GAME":
                OnMenuExitGameClick();
                break;
            case "CONNECT":
                OnConnectClick();
                break;
            case "FULLSCREEN":
                OnFullscreenClick();
                break;
            case "DEBUG":
                OnDebugClick();
                break;
            case "LEADERBOARD":
                OnLeaderboardClick();
                break;
            case "SET_EXP_BAR":
                OnExpBarTapped();
                break;
            case "VIEW_PROFILE":
                OnViewProfileClick(PlayerProfilePopup.ProfilePages.MAIN);
                break;
            case "VIP_CLUB":
                OnViewProfileClick(PlayerProfilePopup.ProfilePages.VIP_CLUB);
                break;
            case "VIP_BENEFITS":
                OnViewProfileClick(PlayerProfilePopup.ProfilePages.VIP_BENEFITS);
                break;
            case "VIP_EXPIRED":
                OnVipExpired();
                break;
            case "TONG_JAR":
                OnTongJarClick();
                break;
            case "BUY_CHIPS":
                // "BUY_GOLD" and "SHOP" open the same shop category; only "BUY_CHIPS" differs.
                OnShopClick(1);
                break;
            case "BUY_GOLD":
                OnShopClick(2);
                break;
            case "SHOP":
                OnShopClick(2);
                break;
            case "FREEBIES":
                OnShowFreebies();
                break;
            case "FREE_CHIPS":
                OnShowFreeChips();
                break;
            case "FREE_CHIPS_READY":
                OnFreeChipsReady();
                break;
            case "FREE_GOLD":
                OnFreeGoldClick();
                break;
            case "SPIN_WIN":
                ShowSpinWheel();
                break;
            case "MEGA_BONUS":
                OnMegaBonusClick();
                break;
            case "RIPA_RAFFLE":
                OnRipaRaffleClick();
                break;
            case "RIPA_RAFFLE_COMPLETE":
                UpdateRaffleWidget();
                break;
            case "TREASURE_CHEST":
                OnTreasureChestClick();
                break;
            case "TREASURE_CHEST_READY":
                OnTreasureChestReady();
                break;
            case "TOURNAMENT":
                OnTournamentClick();
                break;
            case "USER_INBOX":
                OnInboxClick();
                break;
            case "USER_BUDDIES":
                // The three buddy-related keys open the same screen on different tab indexes: 0, 1
                // and 2.
                OnBuddiesClick(0);
                break;
            case "USER_GIFTS":
                OnBuddiesClick(1);
                break;
            case "USER_INVITES":
                OnBuddiesClick(2);
                break;
            case "ADD_BUDDY":
                // "ADD_BUDDY" and "INVITE_BUDDY" differ only in the flag passed to
                // SendAppInvitation.
                _appFramework.SendAppInvitation();
                break;
            case "INVITE_BUDDY":
                _appFramework.SendAppInvitation(true);
                break;

            case "GO_OFFLINE":
                OnGoOffline();
                break;
            case "CREATE_GAME":
                OnCreateGame();
                break;
            case "SELECT_SINGLEPLAYER":
                OnSelectSinglePlayerGame();
                break;
            case "SELECT_MULTIPLAYER":
                OnSelectMultiPlayerGame(false);
                break;
            case "JOIN_BATTLE":
                // The join screen's bet range is turned into a string here and parsed back to an
                // int in OnJoinSelectedTable. This route is never a tournament join.
                OnJoinSelectedTable(_JoinBattleScreen.GetBetRange().ToString(), false);
                break;
            default:
                TraceLog("UNDEFINED LOBBY ACTION: " + action);
                break;
        }
    }

    /* ON MENU APP SETTINGS CLICK */
    private void OnMenuAppSettingsClick()
    {
        _appFramework.ShowAppSettings();
    }

    /* ON MENU PROMO CODE CLICK */
    private void OnMenuPromoCodeClick(string autoPopulateCode = "")
    {
        // The voucher prompt is told it is a promo code, with any prefilled code (empty by
        // default). The entered code goes to OnVoucherRedeemClick with the same promo flag.
        _notificationManager.ShowVoucherInput(true, autoPopulateCode, (string voucherCode) =>
        {
            OnVoucherRedeemClick(voucherCode, true);
        });
    }

    /* ON MENU GIFT CODE CLICK */
    private void OnMenuGiftCodeClick(string autoPopulateCode = "")
    {
        // Same prompt with the promo flag set to false, so the code is handled as a gift code.
        _notificationManager.ShowVoucherInput(false, autoPopulateCode, (string voucherCode) =>
        {
            OnVoucherRedeemClick(voucherCode, false);
        });
    }

    /* ON VOUCHER REDEEM CLICK */
    private void OnVoucherRedeemClick(string voucherCode, bool isPromo)
    {
        // Once the voucher is processed, ProcessNotifications applies any balance or item change
        // it produced.
        _notificationManager.ProcessVoucher(voucherCode, isPromo, ProcessNotifications);
    }

    /* ON MENU LOGOUT CLICK */
    private void OnMenuLogoutClick()
    {
        _appFramework.ConfirmLogout();
    }

    /* ON MENU TUTORIAL CLICK */
    private void OnMenuTutorialClick()
    {
        // Confirming fades out and loads the game screen with the tutorial flag. Declining does
        // nothing.
        _notificationManager.ShowConfirm("Learn To Play", "Do you want to launch the interactive tutorial?", _localizationManager.GetLocalizedString("BTN_YES"), _localizationManager.GetLocalizedString("BTN_NO"), delegate
        {
            _appFramework.FadeOut(true, delegate 
            {
                _appFramework.LoadGameScreen(true);
            });
        });
    }

    /* ON MENU CONTACT US CLICK */
    private void OnMenuContactUsClick()
    {
        UserProfile userProfile = _userDataManager.GetUserProfile();
        // The report form is prefilled with the player's account id, first name and email.
        _notificationManager.ShowSendReport(userProfile.AcctId, userProfile.FirstName, userProfile.Email);
    }

    /* ON MENU EXIT GAME CLICK */
    private void OnMenuExitGameClick()
    {
        _appFramework.ExitGame();
    }

    /* ON MENU LINK APP CLICK */
    private void OnMenuLinkAppClick()
    {
        _notificationManager.ShowLinkApp();
    }

    /* ON MENU PRIVACY CLICK */
    private void OnMenuPrivacyClick()
    {
        _appFramework.OpenExternalLink(_appSettingsManager._AppPrivacyUrl);
    }

    /* ON CONNECT CLICK */
    private void OnConnectClick()
    {
        // The forced-offline flag is cleared before the main screen reloads, so the next lobby
        // entry tries to go online.
        _appFramework.IsForcedOffline = false;
        _appFramework.LoadMainScreen();
    }

    /* ON FULLSCREEN CLICK */
    private void OnFullscreenClick()
    {
        // Fullscreen is a VIP feature. Other players get an upgrade prompt that opens the shop.
        if (_userDataManager.IsUserVIP())
        {
            _appFramework.EnableFullscreen();
        }
        else
        {
            _notificationManager.ShowPromptToUpgrade(string.Empty, () =>
            {
                OnShopClick(3);
            });
        }
    }

    /* ON LEADERBOARD CLICK */
    private void OnLeaderboardClick()
    {
        // The leaderboard opens only once profile-data consent has been settled.
        // ProcessProfileData may prompt first, and declining that prompt leaves the leaderboard
        // closed.
        ProcessProfileData(delegate
        {
            _LeaderboardScreen.Show(_localizationManager.GetLocalizedString("TITLE_LEADERBOARD"), OnLeaderboardAction);
        });
    }

    /* ON LEADERBOARD ACTION */
    private void OnLeaderboardAction(LeaderboardScreen.ResponseEventData responseData)
    {
        switch (responseData.Action)
        {
            case LeaderboardScreen.Actions.VIEW_PROFILE:
                // The selected row's Data is passed to FetchProfile to load that player's profile.
                _notificationManager.FetchProfile(PlayerProfilePopup.ProfilePages.MAIN, responseData.Data);
                break;
        }
    }

    /* ON FACEBOOK LOGIN CLICK */
    private void OnFacebookLoginClick()
    {
        // This prompt has no completion callback, so nothing in the lobby continues after it
        // closes.
        _appFramework.PromptFacebookLogin("Sign In using your Facebook account and receive 5,000 Bonus Chips! This will safeguard your Player Profile and you will be able to play across different devices.", "Sign In Bonus", string.Empty, string.Empty, null);
    }

    /* ON VIEWPROFILE CLICK */
    private void OnViewProfileClick(PlayerProfilePopup.ProfilePages page = PlayerProfilePopup.ProfilePages.MAIN)
    {
        // Online, the tap is recorded in the UI, in local prefs and on the server, which
        // SetLobbyGuides reads to keep the guide hidden next time.
        if (_isOnline)
        {
            _TapProfileGuide.SetActive(false);
            AppPrefs.SetInt("ProfileTapped", 1);
            _tongitsWarsApi.SetProfilePicTask();
        }

        // The two callbacks open different shop categories from inside the profile popup.
        _notificationManager.FetchProfile(page, string.Empty, delegate 
        {
            OnShopClick(3);
        }, delegate 
        {
            OnShopClick(5);
        });
    }

    /* ON EXP BAR TAPPED */
    private void OnExpBarTapped()
    {
        // Offline taps are not recorded, so the exp bar guide comes back on the next online entry.
        if (_isOnline)
        {
            _tongitsWarsApi.SetExpBarTask();
        }
    }

    /* ON TONG JAR CLICK */
    private void OnTongJarClick()
    {
        // Fades out first, then opens the tong jar screen. ShowSubscreenBG locks the screen and
        // fades back in. The close callback unlocks the screen and hides the backdrop.
        _appFramework.FadeOut(true, delegate
        {
            _TongJarScreen.Show(OnBreakJarRequest, () =>
            {
                UnlockScreen();
                HideSubscreenBG();
            });

            TraceLog("SHOW TONG JAR");
            ShowSubscreenBG();
        });
    }

    /* ON INBOX CLICK */
    private void OnInboxClick()
    {
        // Like most sub-screens, the inbox depends on the cached _isOnline, not on a fresh
        // connectivity check.
        if (_isOnline)
        {
            _UserInboxScreen.Show(OnInboxAction);
        }
        else
        {
            PromptToConnectOnline();
        }
    }

    /* ON BUDDIES CLICK */
    private void OnBuddiesClick(int tabPage)
    {
        if (_isOnline)
        {
            // The buddies screen is told whether the player is signed in with Facebook, and its
            // actions come back to OnBuddyAction.
            _BuddiesScreen.Show(tabPage, _facebookManager.IsLoggedIn(), OnBuddyAction);
        }
        else
        {
            PromptToConnectOnline();
        }
    }

    /* ON DEBUG CLICK */
    private void OnDebugClick()
    {
    }





    /* ON SHOP CLICK */
    private void OnShopClick(int category = 2)
    {
        // The shop gets three callbacks. A purchase runs ProcessNotifications to apply the credit;
        // the second callback opens the VIP benefits page; the third starts the free gold flow.
        // The category argument picks the shop tab and defaults to 2.
        _appFramework.ShowInGameShop(delegate(int purchasedProductId) 
        {
            ProcessNotifications();
        }, delegate 
        {
            OnViewProfileClick(PlayerProfilePopup.ProfilePages.VIP_BENEFITS);
        }, delegate
        {
            OnFreeGoldClick();
        }, category);
    }

    /* ON SHOW FREEBIES */
    private void OnShowFreebies()
    {
        if (_isOnline)
        {
            // The freebies screen gets the remaining seconds of the free chips timer so it can
            // show its own countdown.
            _FreebiesScreen.Show(_FreeChipsBonus.GetRemainingSecs());
        }
        else
        {
            PromptToConnectOnline();
        }
    }

    /* ON SHOW FREE CHIPS */
    private void OnShowFreeChips()
    {
        // WebGL is blocked first. A super user opens the ads debugger instead of the reward.
        // Everyone else gets the free chips popup, which reports rewards through
        // OnNotificationUpdate and hides the freebies screen when it closes.
        if (_appFramework.IsWebGL)
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.MOBILE_ONLY);
        }
        else if (_userDataManager.GetUserProfile().IsSuperUser())
        {
            _inGameAdsManager.ShowTapdaqDebugger();
        }
        else
        {
            _notificationManager.ShowFreeChips(delegate 
            {
                _FreebiesScreen.Hide();
            }, OnNotificationUpdate, _FreeChipsBonus.GetWaitTime());
        }
    }

    /* ON FREE CHIPS READY */
    private void OnFreeChipsReady()
    {
        // When the timer completes, the bonus is rescheduled to now and the freebies screen is
        // told. If the player has no bonus of that type, nothing happens.
        UserBonus userBonus = _userDataManager.GetUserBonusByType(GameBonus.GameBonusTypes.FREE_CHIPS);
        if (userBonus != null)
        {
            userBonus.Reschedule(DateTime.Now);
            _FreebiesScreen.OnTimerComplete();
        }
    }

    /* ON FREE GOLD */
    private void OnFreeGoldClick()
    {
        // WebGL is blocked. A guest is asked to sign in, and accepting logs out of the server.
        // Other players get the free gold offer, then a fresh fetch and processing of
        // notifications.
        if (_appFramework.IsWebGL)
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.MOBILE_ONLY);
        }
        else
        {
            if (_userDataManager.GetUserProfile().IsGuest())
            {
                _notificationManager.ShowPromptToSignIn(delegate 
                {
                    _appFramework.ServerLogout();
                });
            }
            else
            {
                _inGameAdsManager.ShowFreeGoldOffer(delegate
                {
                    FetchAndProcessNotifications();
                });
            }
        }
    }

    /* ON MEGA BONUS CLICK */
    private void OnMegaBonusClick()
    {
        // Only writes a trace line.
        TraceLog("TO DO : OnMegaBonusClick");
    }

    /* ON RIPA RAFFLE CLICK */
    private void OnRipaRaffleClick()
    {
        if (_isOnline)
        {
            // While the raffle is not initialised, a tap starts initialisation again and shows a
            // "not yet ready" alert. The first tap after initialisation succeeds opens the raffle
            // screen.
            if (_simpleRaffle.IsInitialized())
            {
                _RaffleScreen.Show(1, OnRaffleScreenAction);
            }
            else
            {
                UpdateRaffleWidget();
                _notificationManager.ShowAlert("Not Yet Ready", "We are still preparing The Daily and Weekly Raffle. Please try again in a few minutes.", "Ok", null, false);
            }
        }
        else
        {
            PromptToConnectOnline();
        }
    }

    /* ON RAFFLE SCREEN ACTION */
    private void OnRaffleScreenAction(RaffleScreen.ResponseEventData responseData)
    {
        switch (responseData.Action)
        {
            // When a raffle timer completes, the raffle is initialised again, which refreshes the
            // widget's countdown to the next draw.
            case RaffleScreen.Actions.TIMER_COMPLETE:
                UpdateRaffleWidget();
                break;
            case RaffleScreen.Actions.VIEW_PROFILE:
                _notificationManager.FetchProfile(PlayerProfilePopup.ProfilePages.MAIN, responseData.Data, null, null);
                break;
        }
    }

    /* ON TREASURE CHEST CLICK */
    private void OnTreasureChestClick()
    {
        // The chest needs an online, non-WebGL session. The chest popup gets the widget's current
        // wait text, and confirming fades out into the chest bonus screen.
        if (_isOnline)
        {
            if(_appFramework.IsWebGL)
            {
                _notificationManager.ShowError(NotificationManager.ErrorCodes.MOBILE_ONLY);
            }
            else
            {
                _notificationManager.ShowTreasureChest(delegate 
                {
                    _appFramework.FadeOut(true, delegate
                    {
                        // The bonus is looked up only when the player confirms. Its Status and
                        // BonusUnits are read without a null check, so this path needs a
                        // TREASURE_CHEST user bonus to exist.
                        UserBonus chestBonus = _userDataManager.GetUserBonusByType(GameBonus.GameBonusTypes.TREASURE_CHEST);
                        _ChestBonusScreen.Show(_localServer.GetMegaBonusMultipliers(), chestBonus.Status, chestBonus.BonusUnits, delegate
                        {
                            // Selecting tells the server which bonus was picked. Completing hides
                            // the screen and reprocesses notifications, which applies the reward.
                            OnChestBonusSelect(chestBonus);
                        }, delegate
                        {
                            OnChestBonusComplete(chestBonus);
                        });

                        TraceLog("SHOW TREASURE CHEST");
                        ShowSubscreenBG();
                    });
                }, _TreasureChest.GetWaitTime());
            }
        }
        else
        {
            PromptToConnectOnline();
        }
    }

    /* ON TREASURE CHEST READY */
    private void OnTreasureChestReady()
    {
        // When the chest timer completes, the bonus is rescheduled to now so it can be claimed.
        // With no chest bonus, only the timer event is ignored.
        UserBonus chestBonus = _userDataManager.GetUserBonusByType(GameBonus.GameBonusTypes.TREASURE_CHEST);
        if (chestBonus != null)
        {
            TraceLog("TREASURE CHEST READY!");
            chestBonus.Reschedule(DateTime.Now);
        }
    }

    /* ON TOURNAMENT CLICK */
    private void OnTournamentClick()
    {
        if (_isOnline)
        {
            // The tournament screen needs both an online lobby and profile-data consent, which
            // ProcessProfileData may prompt for.
            ProcessProfileData(delegate
            {
                _TournamentScreen.Show(OnTournamentAction);
            });
        }
        else
        {
            PromptToConnectOnline();
        }
    }

    /* ON BREAK JAR REQUEST */
    private void OnBreakJarRequest()
    {
        // Orders one unit of the product whose code is "tongjar". The order's success callback
        // receives the product id and starts the jar animation.
        if (_isOnline)
        {
            _notificationManager.SubmitOrder(delegate (int productId)
            {
                OnBreakJarSuccess(productId);
            }, _gameDataManager.GetProductByCode("tongjar").ProdId, 1);
        }
        else
        {
            PromptToConnectOnline();
        }

    }

    /* ON BREAK JAR SUCCESS */
    private void OnBreakJarSuccess(int productId)
    {
        // The jar animation finishes before the order is processed, and the same product id is
        // passed on to OnTongJarDone.
        _TongJarScreen.ArmTongJar(delegate 
        {
            OnTongJarDone(productId);
        });
    }

    /* ON TONG JAR DONE */
    private void OnTongJarDone(int productId)
    {
        if (_isOnline)
        {
            HideSubscreenBG();
            // Hides the backdrop, then processes the order. Its completion runs
            // ProcessNotifications, so the resulting rewards reach the counters through
            // OnNotificationUpdate.
            _notificationManager.ProcessOrder(delegate (int id)
            {
                ProcessNotifications();
            }, productId, 1, false);
        }
        else
        {

        }
    }

    /* ON CHEST BONUS SELECT */
    private void OnChestBonusSelect(UserBonus chestBonus)
    {
        TraceLog("CHEST BONUS SELECT");
        // Tells the server which bonus the player picked, by its Id.
        _smartFoxManager.ProcessBonus(chestBonus.Id);
    }

    /* ON CHEST BONUS COMPLETE */
    private void OnChestBonusComplete(UserBonus chestBonus)
    {
        TraceLog("CHEST BONUS COMPLETE");
        _ChestBonusScreen.Hide();
        HideSubscreenBG();

        // The bonus status is overridden locally before ProcessAllNotifications(false). That call
        // resumes at OnNotificationComplete without the promo splash, so push and deep-link
        // handling can run again.
        chestBonus.OverrideStatus();
        ProcessAllNotifications(false);
    }

    /* ON INBOX ACTION */
    private void OnInboxAction(UserInboxScreen.ResponseEventData responseData)
    {
        // Numeric Data is read as a message id. Any other Data is treated as a URL action. An id
        // with no cached message is ignored.
        if (StringUtils.IsNumeric(responseData.Data))
        {
            int messageId = Convert.ToInt32(responseData.Data);
            UserMessage userMessage = _userDataManager.UserMessages.GetData(messageId);
            if (userMessage != null)
            {
                switch (responseData.Action)
                {
                    case UserInboxScreen.Actions.READ_MESSAGE:
                        // Only unread messages are marked read, sent to the server and counted
                        // off. Opening an already read message changes nothing.
                        if (userMessage.IsUnread())
                        {
                            _userDataManager.SetMessageRead(messageId);
                            _smartFoxManager.MessageResponse(messageId);

                            RefreshInboxCounters();
                        }
                        break;

                    case UserInboxScreen.Actions.REPLY_MESSAGE:
                        // The reply goes to the original sender, with name and avatar taken from
                        // the cached sender data.
                        int recipientId = userMessage.SenderId;
                        _SendMessageScreen.Show(new InboxEntry.InboxEntryParams
                        {
                            Data = recipientId.ToString(),
                            Name = _userDataManager.GetSenderName(recipientId),
                            Avatar = _userDataManager.GetSenderAvatar(recipientId)
                        }, delegate(string messageContent)
                        {
                            OnSendMessage(recipientId, messageContent);
                        });
                        break;

                    default:
                        break;
                }
            }
        }
        else
        {
            switch (responseData.Action)
            {
                case UserInboxScreen.Actions.GO_TO_URL:
                    // Only Data containing "http" is opened. Other non-numeric data is ignored.
                    if (responseData.Data.IndexOf("http") != -1)
                    {
                        _appFramework.OpenExternalLink(responseData.Data);
                    }
                    break;
            }
        }
    }

    /* ON BUDDY ACTION */
    private void OnBuddyAction(BuddiesScreen.ResponseEventData responseData)
    {
        // Command carries the buddy's account id. An empty Command becomes 0, and non-numeric text
        // makes Convert.ToInt32 throw before the switch. The gift tier is worked out first from
        // level and membership for every action.
        int recipientId = string.IsNullOrEmpty(responseData.Command) ? 0 : Convert.ToInt32(responseData.Command);

        UserProfile userProfile = _userDataManager.GetUserProfile();
        int maxGiftChipId = _gameDataManager.GetMaxChipIdForExpLevel(userProfile.GetUserStats().ExpLevel, userProfile.Membership);

        switch (responseData.Action)
        {
            case BuddiesScreen.Actions.VIEW_PROFILE:
                _notificationManager.FetchProfile(PlayerProfilePopup.ProfilePages.MAIN, responseData.Command);
                break;

            case BuddiesScreen.Actions.SEND_MESSAGE:
                _SendMessageScreen.Show(new InboxEntry.InboxEntryParams
                {
                    Data = responseData.Command,
                    Name = _userDataManager.GetSenderName(recipientId),
                    Avatar = _userDataManager.GetSenderAvatar(recipientId)
                }, delegate (string messageContent)
                {
                    OnSendMessage(recipientId, messageContent);
                });
                break;

            case BuddiesScreen.Actions.SEND_GIFT:
                // The gift offered is the chip item for the player's tier. Confirming sends it,
                // and success deducts its value locally through OnSendGiftSuccess.
                GameItem chipItem = _gameDataManager.GameItems.GetData(maxGiftChipId);
                _SendGiftScreen.Show(chipItem, _userDataManager.GetSenderName(recipientId), _userDataManager.GetSenderAvatar(recipientId), delegate
                {
                    _notificationManager.SendGift(recipientId, maxGiftChipId, delegate
                    {
                        OnSendGiftSuccess(maxGiftChipId);
                    });
                });
                break;

            case BuddiesScreen.Actions.COLLECT_GIFT:
            case BuddiesScreen.Actions.GIFT_BACK:
                // For collecting and gifting back, the gift message id comes from Data, not
                // Command.
                OnGiftAction(responseData.Action, responseData.Data, maxGiftChipId);
                break;

            case BuddiesScreen.Actions.FB_LOGIN:
                OnLobbyAction("FB_LOGIN");
                break;

            case BuddiesScreen.Actions.ADD_BUDDY:
                OnLobbyAction("ADD_BUDDY");
                break;

            case BuddiesScreen.Actions.INVITE_BUDDY:
                OnLobbyAction("INVITE_BUDDY");
                break;
        }
    }

    /* ON GIFT ACTION */
    private void OnGiftAction(BuddiesScreen.Actions giftAction, string dataId, int maxGiftChipId)
    {
        // The message's ReferenceId points to the gifted item. A missing message or item makes
        // this do nothing.
        UserMessage userMessage = _userDataManager.UserMessages.GetData(Convert.ToInt32(dataId));
        if (userMessage != null)
        {
            GameItem giftItem = _gameDataManager.GameItems.GetData(userMessage.ReferenceId);
            if (giftItem != null)
            {
                switch (giftAction)
                {
                    case BuddiesScreen.Actions.COLLECT_GIFT:
                        // Collecting passes recipient 0, so OnCollectGift does not send a gift
                        // back.
                        OnCollectGift(userMessage.Id, maxGiftChipId, giftItem.BonusUnits, 0);
                        break;

                    case BuddiesScreen.Actions.GIFT_BACK:
                        // Gifting back shows the received item. Confirming both collects the gift
                        // and sends the player's own tier chip to the original sender.
                        _SendGiftScreen.Show(giftItem, _userDataManager.GetSenderName(userMessage.SenderId), _userDataManager.GetSenderAvatar(userMessage.SenderId), delegate
                        {
                            OnCollectGift(userMessage.Id, maxGiftChipId, giftItem.BonusUnits, userMessage.SenderId);
                        });
                        break;
                }
            }
        }
    }

    /* ON COLLECT GIFT */
    private void OnCollectGift(int giftId, int maxGiftChipId, int giftValue, int recipientId)
    {
        // The balance is read before anything changes. The credit is the gifted item's BonusUnits;
        // for example, a 500-unit gift on 12,000 chips animates to 12,500.
        long oldChips = _userDataManager.GetUserProfile().GetUserStats().GameUnits;
        _userDataManager.SetMessageRead(giftId);
        _smartFoxManager.MessageResponse(giftId);

        // The gift list and counters are refreshed after the message is marked read, so the
        // collected gift no longer counts as unread.
        _BuddiesScreen.PopulateGifts();
        RefreshInboxCounters();
        UpdateChips(oldChips, oldChips + giftValue);

        _soundClipManager.PlaySound("BONUS_CHIPS");

        // gift back option
        if (recipientId > 0)
        {
            _notificationManager.SendGift(recipientId, maxGiftChipId, delegate
            {
                OnSendGiftSuccess(maxGiftChipId);
            });
        }
    }

    /* ON SEND MESSAGE */
    private void OnSendMessage(int recipientId, string messageContent)
    {
        // An empty message is not sent.
        if (messageContent != string.Empty)
        {
            _notificationManager.SendInGameMail(recipientId, messageContent);
        }
    }

    /* ON SEND GIFT SUCCESS */
    private void OnSendGiftSuccess(int giftChipId)
    {
        // The gift's BonusUnits are deducted locally only when the item's Category is 1. For
        // example, a 3,000-unit chip gift on 20,000 chips leaves 17,000. An unknown item or any
        // other category leaves the balance as it is.
        GameItem chipItem = _gameDataManager.GameItems.GetData(giftChipId);
        if (chipItem != null)
        {
            if (chipItem.Category == 1)
            {
                long oldChips = _userDataManager.GetUserProfile().GetUserStats().GameUnits;
                UpdateChips(oldChips, oldChips - chipItem.BonusUnits);
            }
        }
    }

    /* ON PROMO SLIDER ACTION */
    private void OnPromoSliderAction(string key, string targetUrl)
    {
        // The slider key is ignored; the target is handled exactly like a banner click.
        OnBannerClick(targetUrl);
    }

    /* ON PROMO SPLASH ACTION */
    private void OnPromoSplashAction(PromoSplashScreen.ResponseEventData eventData)
    {
        // Only COMPLETE moves the lobby chain on, through OnBannerComplete.
        switch (eventData.Action)
        {
            case PromoSplashScreen.Actions.CLICK:
                OnBannerClick(eventData.Data);
                break;

            case PromoSplashScreen.Actions.CANCEL:
                OnBannerCancel(eventData.Data);
                break;

            case PromoSplashScreen.Actions.COMPLETE:
                OnBannerComplete();
                break;
        }
    }

    /* ON BANNER CLICK */
    private void OnBannerClick(string targetUrl)
    {
        // A target containing "http" opens externally. Any other string is run as a lobby action
        // key; for example, "SHOP" opens the shop.
        if (targetUrl.IndexOf("http") != -1)
        {
            _appFramework.OpenExternalLink(targetUrl);
        }
        else
        {
            OnLobbyAction(targetUrl);
        }
    }

    /* ON BANNER CANCEL */
    private void OnBannerCancel(string targetUrl)
    {
        
    }

    /* ON BANNER COMPLETE */
    private void OnBannerComplete()
    {
        // After the splash finishes, the consent step runs before the chain ends.
        ProcessGDPR();
    }

    /* PROCESS GDPR */
    private void ProcessGDPR()
    {
        // The server's task list is fetched before consent is checked. If the fetch fails, the
        // consent prompt is still shown rather than the step being skipped.
        _tongitsWarsApi.GetGameTasks(() =>
        {
            if (_tongitsWarsApi.IsGdprGranted())
            {
                InitWithGDPR(true);
            }
            else
            {
                PromptGDPR();
            }
        }, (string status) =>
        {
            TraceLog("GET GAME TASKS ERROR : " + status);
            PromptGDPR();
        });
    }

    /* PROCESS USER PROFILE */
    private void ProcessProfileData(UnityAction onGranted)
    {
        // Same pattern for profile-data consent. onGranted may be null; it then runs nothing even
        // after consent.
        _tongitsWarsApi.GetGameTasks(() =>
        {
            if (_tongitsWarsApi.IsProfileDataGranted())
            {
                if (onGranted != null)
                {
                    onGranted();
                }
            }
            else
            {
                PromptProfileData(onGranted);
            }
        }, (string status) =>
        {
            TraceLog("GET GAME TASKS ERROR : " + status);
            PromptProfileData(onGranted);
        });
    }





    /* PROMPT GDPR */
    private void PromptGDPR()
    {
        // With no GDPR task id, the chain continues without consent. Accepting records the task
        // and continues as granted, even if recording fails. Declining continues as not granted.
        // The policy button only opens the link and does not move the chain on.
        TongitsWarsApiManager.GameTasksData gdprTask = _tongitsWarsApi.GetGdprTask();
        if (!string.IsNullOrEmpty(gdprTask.TaskId))
        {
            _notificationManager.ShowConsent(gdprTask.Name, gdprTask.Description + gdprTask.Prompt, "OK!", "Decline", "Privacy Policy", delegate
            {
                _tongitsWarsApi.SetUserTask(gdprTask.TaskId, "1", "1", () =>
                {
                    TraceLog("SET USER TASK : SUCCESS");
                    InitWithGDPR(true);
                }, (string status) =>
                {
                    TraceLog("SET USER TASK ERROR : " + status);
                    InitWithGDPR(true);
                });
            }, delegate
            {
                InitWithGDPR(false);
            }, delegate
            {
                _appFramework.OpenExternalLink(gdprTask.TargetUrl);
            });
        }
        else
        {
            InitWithGDPR(false);
        }
    }

    /* INIT WITH GDPR */
    private void InitWithGDPR(bool gdprGranted)
    {
        // The consent result is passed to the in-app purchase and ad mediation setup. The chain
        // then ends through OnNotificationComplete, which unlocks the screen.
        TraceLog(">>> GDPR Granted = " + gdprGranted.ToString());

        _appFramework.InitInAppManager(gdprGranted);
        _appFramework.InitAdMediation(gdprGranted);

        OnNotificationComplete();
    }

    /* PROMPT PROFILE DATA */
    private void PromptProfileData(UnityAction onGranted)
    {
        // Declining passes null, so onGranted never runs and the requested screen stays closed.
        // With no profile task id, nothing happens at all.
        TongitsWarsApiManager.GameTasksData profileTask = _tongitsWarsApi.GetProfileDataTask();
        if (!string.IsNullOrEmpty(profileTask.TaskId))
        {
            _notificationManager.ShowConsent(profileTask.Name, profileTask.Description + profileTask.Prompt, "OK!", "Decline", "Privacy Policy", delegate
            {
                _tongitsWarsApi.SetUserTask(profileTask.TaskId, "1", "1", () =>
                {
                    TraceLog("SET USER TASK ERROR : SUCCESS");
                    if (onGranted != null)
                    {
                        onGranted();
                    }
                }, (string status) =>
                {
                    TraceLog("SET USER TASK ERROR : " + status);
                    if (onGranted != null)
                    {
                        onGranted();
                    }
                });
            }, null, delegate
            {
                _appFramework.OpenExternalLink(profileTask.TargetUrl);
            });
        }
    }

    /* PROCESS FIREBASE ACTIONS */
    private void ProcessFirebaseActions()
    {
        // Both sources are read on every call. A non-empty dynamic link wins, and the push message
        // fetched alongside it is not shown in that call.
        FirebaseMessageData firebaseMessage = _firebaseMessagingManager.FetchMessage();
        string dynamicLinkData = _firebaseDynamicLinkManager.FetchDynamicLinkData();

        if (!string.IsNullOrEmpty(dynamicLinkData))
        {
            // Worked example: "x?op=PCODE-SUMMER-1" has "?" at position 1, so opParams is
            // "op=PCODE-SUMMER-1". Splitting on "=" gives two parts, and splitting the second on
            // "-" gives "PCODE", "SUMMER", "1". A "?" at position 0 or missing, or any other part
            // count, is skipped without logging.
            int pos = dynamicLinkData.IndexOf("?");
            if (pos > 0)
            {
                string opParams = StringUtils.Right(dynamicLinkData, (dynamicLinkData.Length - pos) - 1);
                if (!string.IsNullOrEmpty(opParams))
                {
                    string[] arrParams = StringUtils.StrToArray(opParams, "=");
                    if (arrParams.Length == 2)
                    {
                        string[] arrValues = StringUtils.StrToArray(arrParams[1], "-");
                        if (arrValues.Length == 3)
                        {
                            ProcessFirebaseDynamicLink(arrValues[0], arrValues[1], arrValues[2]);
                        }
                    }
                }
            }
        }
        else
        { 
            // A push message is handled only when there is no dynamic link and the message reports
            // itself as valid.
            if (firebaseMessage.IsValid())
            {
                ProcessFirebaseMessage(firebaseMessage);
            }
        }
    }

    /* PROCESS FIREBASE MESSAGE */
    private void ProcessFirebaseMessage(FirebaseMessageData firebaseMessage)
    {
        // Confirming the push runs its action. LOBBY_ACTION sends the target through
        // OnLobbyAction, EXTERNAL_LINK opens the target, and any other action does nothing.
        _notificationManager.ShowPush(firebaseMessage.Title, firebaseMessage.Contents, firebaseMessage.OkPrompt, firebaseMessage.CancelPrompt, delegate {
            string target = firebaseMessage.Target;
            switch (firebaseMessage.Action)
            {
                case "LOBBY_ACTION":
                    OnLobbyAction(target);
                    break;

                case "EXTERNAL_LINK":
                    _appFramework.OpenExternalLink(target);
                    break;
            }
        });
    }

    /* PROCESS DYNAMIC LINK */
    private void ProcessFirebaseDynamicLink(string opCode, string opRef, string opData)
    {
        // The opcode is upper-cased, so matching ignores case. actionName is used only for the log
        // line.
        string acctId = _userDataManager.GetUserProfile().AcctId;
        string actionName = string.Empty;
        switch (opCode.ToUpper())
        {
            case "GTLINK":
                actionName = "GAME TOPUP";
                // Validation returns the mobile number shown in the confirmation. Linking returns
                // a deep link that the success prompt offers to open. Errors at either step are
                // only traced.
                _tongitsWarsApi.ValidateLink(acctId, opRef, (string mobileNum) => 
                {
                    _notificationManager.ShowPush("Game Topup", "Do you want to link your Tongits Wars account to mobile number: " + mobileNum + " via Game Topup?", "Link", "Cancel", delegate
                    {
                        _tongitsWarsApi.LinkApp(acctId, opRef, (string deepLink) => 
                        {
                            _notificationManager.ShowPush("Game Topup", "Hooray! You have successfully linked your Tongits Wars account to mobile number: " + mobileNum + " via Game Topup! You can now enjoy awesome Topup Deals for as low as Php5.00 using your mobile load!", "Show Deals", "No, Thanks", delegate 
                            {
                                _appFramework.OpenExternalLink(deepLink);
                            });
                        }, (string status) => 
                        {
                            TraceLog("CONFIRM LINK ERROR : " + status);
                        });
                    }, null);
                }, (string status) => 
                {
                    TraceLog("VALIDATE LINK ERROR : " + status);
                });
                break;

            case "GTREDEEM":
                actionName = "GAME TOPUP";
                // The order is validated and then fulfilled. On success, opRef is stored as the
                // pending deal id, and ProcessNotifications applies the credit.
                _tongitsWarsApi.ValidateOrder(acctId, opRef, (TongitsWarsApiManager.GTProductData productData) => 
                {
                    _tongitsWarsApi.FulfillOrder(acctId, opRef, (TongitsWarsApiManager.GTProductData confirmationData) =>
                    {
                        TraceLog("TRANSACTION INFO: " + JsonUtility.ToJson(confirmationData));

                        _userDataManager.SetPendingTopupDealId(opRef);
                        ProcessNotifications();
                    }, (string status) =>
                    {
                        TraceLog("FULFILL ORDER ERROR : " + status);
                    });
                }, (string status) => 
                {
                    TraceLog("VALIDATE ORDER ERROR : " + status);
                });
                break;

            case "PCODE":
                actionName = "PROMO CODE";
                // The link's reference is redeemed as a promo voucher, just like a code typed into
                // the voucher prompt.
                OnVoucherRedeemClick(opRef, true);
                break;

            default:
                actionName = "INVALID DYNAMIC LINK";
                break;
        }
        // Logged at once for every opcode, including invalid ones, before any asynchronous call
        // returns. It records the request, not the outcome.
        _appFramework.WebLog(string.Format("{0} | OpCode={1}, OpRef={2}, OpData={3}, AcctId={4}", actionName, opCode, opRef, opData, acctId), "FIREBASE");
    }







    /* ON SELECT SINGLEPLAYER GAME */
    private void OnSelectSinglePlayerGame()
    {
        // The selection dialog offers four routes: go offline, prepare a new BASIC game, load a
        // saved basic game, or the saga loader.
        _notificationManager.ShowSelectGame(_PlayerAvatar.GetPlayerImage(), OnGoOffline, delegate
        {
            PrepareGame(GameSettings.GameModes.BASIC);
        }, OnLoadBasicGame, OnLoadSaga);
    }

    /* ON SELECT MULTIPLAYER GAME */
    private void OnSelectMultiPlayerGame(bool isTournament)
    {
        if (_isOnline)
        {
            // validate game start mode
            int expLevel = _userDataManager.GetUserProfile().GetUserStats().ExpLevel;
            // The level requirement comes from the "battlegame" item. Players below it get an
            // error showing the required level.
            string BATTLE_CODE = "battlegame";

            if (_gameDataManager.IsExpLevelValidForItem(expLevel, BATTLE_CODE))
            {
                bool isBattleRulesShown = _tongitsWarsApi.IsBattleRulesShown();
                // The battle rules appear once, only when neither the local preference nor the
                // server flag is set. Both are set before the info dialog appears.
                if (AppPrefs.GetInt("BattleRulesShown", 0) == 0 && !isBattleRulesShown)
                {
                    AppPrefs.SetInt("BattleRulesShown", 1);
                    _tongitsWarsApi.SetBattleRulesTask();

                    _notificationManager.ShowInfo(NotificationManager.InfoCodes.BATTLE_RULES, string.Empty, delegate
                    {
                        ShowBattleSelection(isTournament);
                    }, "OK");
                }
                else
                {
                    ShowBattleSelection(isTournament);
                }
            }
            else
            {
                _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.INSUFFICIENT_EXP_LEVEL_TO_PLAY, true, _gameDataManager.GetItemByCode(BATTLE_CODE).RequiredLevel.ToString());
            }
        }
        else
        {
            PromptToConnectOnline();
        }
    }

    /* SHOW BATTLE SELECTION */
    private void ShowBattleSelection(bool isTournament)
    {
        // The battle dialog offers three routes: a new battle through PrepareGame, a friends
        // battle, or joining a table by bet id with the tournament flag carried through.
        _notificationManager.ShowSelectBattle(isTournament, delegate
        {
            PrepareGame(GameSettings.GameModeToString(GameSettings.GameModes.BATTLE));
        },
        OnCreateFriendsBattle, delegate(string betId)
        {
            OnJoinSelectedTable(betId, isTournament);
        });
    }

    /* PREPARE GAME */
    public void PrepareGame(GameSettings.GameModes gameMode)
    {
        // Converts the enum with GameModeToString and uses the string overload, so both overloads
        // share one switch.
        PrepareGame(GameSettings.GameModeToString(gameMode));
    }

    /* PREPARE GAME */
    public void PrepareGame(string gameType)
    {
        // Init runs before the switch. GameType is set only for the three multiplayer modes, so
        // the others keep whatever Init sets. An unrecognised string falls back to OFFLINE.
        _gameSettings.Init();
        switch(gameType)
        {
            case "PRACTICE GAME":
                _gameSettings.GameMode = GameSettings.GameModes.OFFLINE;
                break;

            case "BASIC GAME":
                _gameSettings.GameMode = GameSettings.GameModes.BASIC;
                break;

            case "BATTLE GAME":
                _gameSettings.GameType = GameSettings.GameTypes.MULTI_PLAYER;
                _gameSettings.GameMode = GameSettings.GameModes.BATTLE;
                break;

            case "FRIENDS BATTLE":
                _gameSettings.GameType = GameSettings.GameTypes.MULTI_PLAYER;
                _gameSettings.GameMode = GameSettings.GameModes.FRIENDS;
                _gameSettings.InvitationOnly = true;
                break;

            case "KILLERS BATTLE":
                _gameSettings.GameType = GameSettings.GameTypes.MULTI_PLAYER;
                _gameSettings.GameMode = GameSettings.GameModes.KILLERS;
                break;

            case "HEROES SAGA":
                _gameSettings.GameMode = GameSettings.GameModes.SAGA;
                break;

            case "DREAM MATCH":
                _gameSettings.GameMode = GameSettings.GameModes.DREAM;
                break;

            case "CHARITY GAME":
                _gameSettings.GameMode = GameSettings.GameModes.CHARITY;
                break;

            default:
                _gameSettings.GameMode = GameSettings.GameModes.OFFLINE;
                break;
        }

        // validate game start mode
        UserProfile userProfile = _userDataManager.GetUserProfile();

        int membership = userProfile.Membership;
        int expLevel = userProfile.GetUserStats().ExpLevel;
        bool isVIP = _userDataManager.IsUserVIP();
        // The create screen opens only when validation passes. Any failure message has already
        // been shown inside ValidateGameSelection.
        if (ValidateGameSelection(membership, expLevel, isVIP))
        {
            _CreateGameScreen.Show(_gameSettings, expLevel, isVIP);
        }
    }

    /* VALIDATE GAME SELECTION */
    private bool ValidateGameSelection(int membership, int expLevel, bool isVIP)
    {
        // Returns true only for OFFLINE, for an online single-player BASIC game, for an online
        // FRIENDS battle with enough level and membership, or for another online multiplayer mode
        // except KILLERS when the player is VIP and passes the battle level check. Other online
        // cases set a server result code, which is shown at the end.
        NotificationManager.ErrorCodes errorCode = NotificationManager.ErrorCodes.INVALID_ACTION;
        SmartFoxManager.ServerResultCodes resultCode = SmartFoxManager.ServerResultCodes.DEFAULT;

        GameSettings.GameModes gameMode = _gameSettings.GameMode;
        bool isValid = false;
        string extraParam = string.Empty;

        string BATTLE_CODE = "battlegame";
        string FB_CODE = "friendsgame";

        if (gameMode == GameSettings.GameModes.OFFLINE)
        {
            isValid = true;
        }
        else if (_isOnline)
        {
            if (_gameSettings.GameType == GameSettings.GameTypes.MULTI_PLAYER)
            {
                // The level checks come before the VIP check, so a low-level player who is not VIP
                // sees the level requirement first.
                if (gameMode == GameSettings.GameModes.BATTLE && !_gameDataManager.IsExpLevelValidForItem(expLevel, BATTLE_CODE))
                {
                    resultCode = SmartFoxManager.ServerResultCodes.INSUFFICIENT_EXP_LEVEL_TO_PLAY;
                    extraParam = _gameDataManager.GetItemByCode(BATTLE_CODE).RequiredLevel.ToString();
                }
                else if (gameMode == GameSettings.GameModes.FRIENDS && !_gameDataManager.IsExpLevelValidForItem(expLevel, FB_CODE))
                {
                    resultCode = SmartFoxManager.ServerResultCodes.INSUFFICIENT_EXP_LEVEL_TO_PLAY;
                    extraParam = _gameDataManager.GetItemByCode(FB_CODE).RequiredLevel.ToString();
                }
                else if (gameMode == GameSettings.GameModes.FRIENDS)
                {
                    if (_gameDataManager.IsMembershipValidForItem(membership, FB_CODE))
                    {
                        isValid = true;
                    }
                    else
                    {
                        resultCode = SmartFoxManager.ServerResultCodes.FRIENDS_VIP_ONLY;
                    }
                }
                else if (gameMode == GameSettings.GameModes.KILLERS)
                {
                    resultCode = SmartFoxManager.ServerResultCodes.COMING_SOON_ON_R3;
                }
                else if (isVIP)
                {
                    isValid = true;
                }
                else
                {
                    resultCode = SmartFoxManager.ServerResultCodes.BATTLE_VIP_ONLY;
                }
            }
            else
            {
                switch (gameMode)
                {
                    case GameSettings.GameModes.BASIC:
                        isValid = true;
                        break;

                    case GameSettings.GameModes.SAGA:
                    case GameSettings.GameModes.DREAM:
                        resultCode = SmartFoxManager.ServerResultCodes.COMING_SOON_ON_R3;
                        break;

                    default:
                        resultCode = SmartFoxManager.ServerResultCodes.COMING_SOON_ON_R3;
                        break;
                }
            }
        }
        else
        {
            // A non-OFFLINE mode chosen while offline shows only the reconnect prompt. resultCode
            // stays DEFAULT, so no second error follows.
            PromptToConnectOnline();
        }

        if (!isValid)
        {
            // A server result code takes precedence. The local error code is shown only when no
            // result code was set.
            if (resultCode != SmartFoxManager.ServerResultCodes.DEFAULT)
            {
                _notificationManager.ShowServerError(resultCode, true, extraParam);
            }
            else if (errorCode != NotificationManager.ErrorCodes.INVALID_ACTION)
            {
                _notificationManager.ShowError(errorCode, true, extraParam);
            }
        }

        return isValid;
    }

    /* ON GO OFFLINE */
    private void OnGoOffline()
    {
        // WebGL is blocked. A session already forced offline goes straight to a practice game.
        // Otherwise, confirming sets the forced-offline flag and disconnects.
        if (_appFramework.IsWebGL)
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.MOBILE_ONLY);
        }
        else if (_appFramework.IsForcedOffline)
        {
            PrepareGame("PRACTICE GAME");
        }
        else
        {
            _notificationManager.ShowConfirm(_localizationManager.GetLocalizedString("TITLE_OFFLINE_MODE"),
                _localizationManager.GetLocalizedString("OFFLINE_MODE_CONTENT"), _localizationManager.GetLocalizedString("BTN_YES"), _localizationManager.GetLocalizedString("BTN_NO"),
                delegate
                {
                    _appFramework.IsForcedOffline = true;
                    _appFramework.ForceDisconnect();
                }, null);

        }
    }

    /* ON CREATE GAME */
    private void OnCreateGame()
    {
        // initialize game settings
        _gameSettings.BetAmount = _gameDataManager.GameItems.GetData(_gameSettings.BetUnitsId).BonusUnits;

        // continue to game
        switch (_gameSettings.GameMode)
        {
            // BetAmount was just set from the item under BetUnitsId, so that id must point to a
            // known item. OFFLINE starts locally, BASIC and FRIENDS create a game on the server,
            // BATTLE and VERSUS go through OnCreateBattleGame, and SAGA, DREAM and CHARITY do
            // nothing.
            case GameSettings.GameModes.OFFLINE:
                PlayOfflineGame(_gameSettings);
                break;

            case GameSettings.GameModes.BASIC:
            case GameSettings.GameModes.FRIENDS:
                PlayOnlineGame(_gameSettings);
                break;

            case GameSettings.GameModes.BATTLE:
            case GameSettings.GameModes.VERSUS:
                OnCreateBattleGame();
                break;

            // R3
            case GameSettings.GameModes.SAGA:
                break;

            case GameSettings.GameModes.DREAM:
                break;

            case GameSettings.GameModes.CHARITY:
                break;
        }
    }

    /* PLAY ONLINE GAME */
    private void PlayOnlineGame(GameSettings gameSettings)
    {
        // IsMultiplayer is stored on the framework before the transition. The loader callback
        // creates the game on the server, and LoadGameScreen runs only when creation succeeds.
        TraceLog("Online Game Settings: " + JsonUtility.ToJson(gameSettings));

        bool isMultiplayer = gameSettings.IsMultiplayerGame();
        bool isVersus = gameSettings.IsVersusGame();

        _appFramework.IsMultiplayer = isMultiplayer;

        // Battle wording is used for multiplayer or versus settings; other games get the
        // create-game message.
        string transitionMessage = isMultiplayer || isVersus ? _localizationManager.GetLocalizedString("TRANSITION_PREPARE_BATTLE") : _localizationManager.GetLocalizedString("TRANSITION_CREATE_GAME");
        _appFramework.ShowLoaderAndMascot(transitionMessage, true, delegate (string transitionKey, string serializedEvent)
        {
            _notificationManager.CreateGame(gameSettings, isMultiplayer, delegate
            {
                TraceLog("CREATE GAME SUCCESS! ");
                _firebaseAnalyticsManager.LogAnalytics("create_game", "game_type", (isMultiplayer ? "Basic Game" : "Battle Game"));
                _appFramework.LoadGameScreen();
            });
        });
    }

    /* PLAY OFFLINE GAME */
    private void PlayOfflineGame(GameSettings gameSettings)
    {
        // Offline games skip the server: the settings are handed to the framework and the game
        // screen loads behind the transition.
        _appFramework.IsMultiplayer = false;
        _appFramework.ShowLoaderAndMascot(_localizationManager.GetLocalizedString("TRANSITION_CREATE_GAME"), true, delegate (string transitionKey, string serializedEvent)
        {
            _appFramework.OfflineGameSettings = gameSettings;
            _appFramework.LoadGameScreen();
        });
    }

    /* ON LOAD BASIC GAME */
    private void OnLoadBasicGame()
    {
        _appFramework.IsMultiplayer = false;
        _appFramework.ShowLoaderAndMascot(_localizationManager.GetLocalizedString("TRANSITION_LOAD_GAME"), true, delegate (string transitionKey, string serializedEvent)
        {
            // Loads the saved basic game from the server with only its mode set, then opens the
            // game screen.
            _notificationManager.LoadGame(new GameSettings 
            { 
                GameMode = GameSettings.GameModes.BASIC
            }, delegate
            {
                _appFramework.LoadGameScreen();
            });
        });
    }

    /* ON LOAD SAGA GAME */
    private void OnLoadSaga()
    {

    }

    /* CREATE FRIENDS BATTLE */
    private void OnCreateFriendsBattle()
    {
        // A friends battle goes through the same PrepareGame validation as any other mode.
        PrepareGame(GameSettings.GameModeToString(GameSettings.GameModes.FRIENDS));
    }

    /* ON SHOW GAME INVITATIONS */
    private void OnShowGameInvitations()
    {
        // Shows only the first invitation whose status is SENT. With no invitations at all an
        // error appears, but a non-empty list with no SENT entry shows nothing.
        int invitationCount = _userDataManager.UserInvitations.Count();
        if (invitationCount > 0)
        {
            List<UserInvitation> userInvitations = _userDataManager.UserInvitations.GetDataList(1);
            foreach (UserInvitation userInvitation in userInvitations)
            {
                if (userInvitation.Status == UserInvitation.InvitationStatus.SENT) // sent only please
                {
                    _chatManager.ShowGameInvitation(userInvitation);
                    break;
                }
            }
        }
        else
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.NO_BATTLE_INVITATIONS, true);
        }
    }

    /* ON CREATE BATTLE GAME */
    private void OnCreateBattleGame()
    {
        // When the local flag is false, as assigned here, TournamentId is zeroed and the battle
        // starts as a regular online game.
        bool isTournamentEnabled = false;
        
        if (isTournamentEnabled)
        {
            UserProfile userProfile = _userDataManager.GetUserProfile();

            int tournamentId = userProfile.EventId;
            GameTournament gameTournament = _gameDataManager.GameTournaments.GetData(tournamentId);

            VerifyTournamentJoin(userProfile, gameTournament, false, false, delegate
            {
                ShowBattleGameSponsors("Tournament League", "is brought to you by...", delegate
                {
                    _gameSettings.TournamentId = tournamentId;
                    PlayOnlineGame(_gameSettings);
                });
            }, delegate
            {
                _gameSettings.TournamentId = 0;
                PlayOnlineGame(_gameSettings);
            });
        }
        else
        {
            _gameSettings.TournamentId = 0;
            PlayOnlineGame(_gameSettings);
        }
    }

    /* ON JOIN SELECTED TABLE */
    private void OnJoinSelectedTable(string betId, bool isTournament)
    {
        // The tournament id comes from the profile's EventId, which PayLeagueBuyin sets. A
        // verified join shows the sponsors first and then joins with that id. A failed check falls
        // back to a regular join. betId has to be numeric text for Convert.ToInt32.
        TraceLog("AUTOJOIN BETID:" + betId.ToString() + " IsTournament:" + isTournament.ToString());
        if (isTournament)
        {
            UserProfile userProfile = _userDataManager.GetUserProfile();

            int tournamentId = userProfile.EventId;
            GameTournament gameTournament = _gameDataManager.GameTournaments.GetData(tournamentId);

            VerifyTournamentJoin(userProfile, gameTournament, false, false, delegate
            {
                TraceLog("Tournament Verified, ID:" + tournamentId.ToString());
                ShowBattleGameSponsors("Tournament League", "is brought to you by...", delegate
                {
                    AutoJoinBattle(Convert.ToInt32(betId), true, tournamentId);
                });
            }, delegate
            {
                TraceLog("Tournament not verified, ID:" + tournamentId.ToString());
                AutoJoinBattle(Convert.ToInt32(betId), false, 0);
            });
        }
        else
        {
            AutoJoinBattle(Convert.ToInt32(betId), false, 0);
        }
    }

    /* JOIN BATTLE GAME */
    private void JoinBattleGame()
    {
        _JoinBattleScreen.Show();
    }




    





    /* AUTO JOIN BATTLE*/
    private void AutoJoinBattle(int betRange, bool isTournament, int eventId)
    {
        // Joins a versus match with the bet range and event id. Success loads the game with
        // IsMultiplayer false. Failure unlocks the screen and, for tournaments, reopens the
        // tournament screen.
        string transitionMessage = (isTournament ? _localizationManager.GetLocalizedString("TRANSITION_JOIN_TOURNAMENT") : _localizationManager.GetLocalizedString("TRANSITION_JOIN_BATTLE"));
        _appFramework.ShowLoaderAndMascot(transitionMessage, true, delegate (string transitionKey, string serializedEvent)
        {
            _notificationManager.JoinVersus(betRange, eventId, delegate
            {
                TraceLog("AUTOJOIN GAME SUCCESS! ");
                _firebaseAnalyticsManager.LogAnalytics("join_game", "game_type", (isTournament ? "Tournament Game" : "Battle Game"));
                _appFramework.IsMultiplayer = false;
                _appFramework.LoadGameScreen();
            }, delegate 
            {
                UnlockScreen();
                TraceLog("AUTOJOIN GAME FAILURE! ");
                if (isTournament)
                {
                    OnTournamentClick();
                }
            });
        });
    }

    /* REJOIN LAST BATTLE*/
    private void RejoinLastBattle()
    {
        // Rejoining a shared battle sets IsMultiplayer to true, while versus rejoins and
        // auto-joins set it to false.
        _appFramework.ShowLoaderAndMascot(_localizationManager.GetLocalizedString("TRANSITION_JOIN_BATTLE"), true, delegate (string transitionKey, string serializedEvent)
        {
            _notificationManager.JoinGame(delegate 
            {
                TraceLog("JOIN GAME SUCCESS! ");
                _appFramework.IsMultiplayer = true;
                _appFramework.LoadGameScreen();
            });
        });
    }

    /* REJOIN LAST VERSUS*/
    private void RejoinLastVersus()
    {
        // Reloads the player's own versus game through the server, then opens the game screen.
        _appFramework.ShowLoaderAndMascot(_localizationManager.GetLocalizedString("TRANSITION_JOIN_BATTLE"), true, delegate (string transitionKey, string serializedEvent)
        {
            _notificationManager.LoadVersus(delegate
            {
                TraceLog("JOIN GAME SUCCESS! ");
                _appFramework.IsMultiplayer = false;
                _appFramework.LoadGameScreen();
            });
        });
    }







    /* ON TOURNAMENT ACTION */
    private void OnTournamentAction(TournamentScreen.ResponseEventData responseData)
    {
        // Data holds a tournament id for JOIN and PLAY and a URL for SHOW_INFO, and is unused for
        // CLAIM and LIKE_US.
        TraceLog("OnTournamentAction:" + responseData.Action.ToString() + " Data:" + responseData.Data);
        switch (responseData.Action)
        {
            case TournamentScreen.Actions.JOIN:
                OnJoinLeague(Convert.ToInt32(responseData.Data));
                break;

            case TournamentScreen.Actions.PLAY:
                GameTournament gameTournament = _gameDataManager.GameTournaments.GetData(Convert.ToInt32(responseData.Data));
                if (gameTournament != null)
                {
                    OnPlayLeague(gameTournament);
                }
                break;

            case TournamentScreen.Actions.CLAIM:
                FetchAndProcessNotifications();
                break;

            case TournamentScreen.Actions.LIKE_US:
                _appFramework.VisitFanPage();
                break;

            case TournamentScreen.Actions.SHOW_INFO:
                OnShowInfo(responseData.Data);
                break;
        }
    }

    /* ON JOIN LEAGUE */
    private void OnJoinLeague(int tournamentId)
    {
        // Joining checks the battle level first. VerifyTournamentJoin with isJoin set then runs
        // the buy-in, and only after the purchase does the screen refresh and play start.
        GameTournament gameTournament = _gameDataManager.GameTournaments.GetData(tournamentId);
        if (gameTournament != null)
        {
            UserProfile userProfile = _userDataManager.GetUserProfile();
            int expLevel = _userDataManager.GetUserProfile().GetUserStats().ExpLevel;
            int minExpLevelForBattle = _gameDataManager.GetItemByCode("battlegame").RequiredLevel;
            if (_gameDataManager.IsExpLevelValidForItem(expLevel, "battlegame"))
            {
                TraceLog("JOIN LEAGUE: " + tournamentId.ToString());

                VerifyTournamentJoin(userProfile, gameTournament, true, false, delegate
                {
                    _TournamentScreen.Refresh();
                    OnPlayLeague(gameTournament);
                },
                delegate
                {
                    OnSelectMultiPlayerGame(false);
                });
            }
            else
            {
                _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.INSUFFICIENT_EXP_LEVEL_TO_PLAY, true, minExpLevelForBattle.ToString());
            }
        }
    }

    /* ON PLAY LEAGUE */
    private void OnPlayLeague(GameTournament gameTournament)
    {
        UserProfile userProfile = _userDataManager.GetUserProfile();

        // Verifies again without buying, which sets IsValidToPlayTournament. The alert then hides
        // the tournament screen and opens battle selection in tournament mode. If the player turns
        // down the tournament, a normal battle selection opens instead.
        VerifyTournamentJoin(userProfile, gameTournament, false, false, delegate
        {
            _notificationManager.ShowAlert("Get Ready To Fight!", "Select and Join a Tournament Table with your desired Bet Amount. Increase your <color=#FFFFFF>Total Score</color> by winning games. Your score will be calculated based on how well you play each round. The higher your rank in the league, the better chances  you have to win exciting prizes from the tournament!", "Select Table", delegate()
            {
                _TournamentScreen.Hide();
                OnSelectMultiPlayerGame(true);
            }, false);
        }, delegate
        {
            OnSelectMultiPlayerGame(false);
        });
    }

    /* ON REBUY LEAGUE */
    private void OnRebuyLeague(int tournamentId)
    {
        // A rebuy uses the rebuy product from GetBuyinId. Success reopens the tournament screen
        // and confirms with an alert.
        GameTournament gameTournament = _gameDataManager.GameTournaments.GetData(tournamentId);
        if (gameTournament != null)
        {
            TraceLog("REBUY LEAGUE: " + tournamentId.ToString());

            UserProfile userProfile = _userDataManager.GetUserProfile();

            VerifyTournamentJoin(userProfile, gameTournament, true, true, delegate
            {
                OnTournamentClick();
                _notificationManager.ShowAlert("World Tournament", "You have successfully re-joined the " + gameTournament.Title + "! Just play a normal Battle Game to increase your <color=#FFFFFF>Total Score</color> and win exciting prizes from the tournament!", _localizationManager.GetLocalizedString("BTN_OK"));
            },
            delegate
            {
                OnSelectMultiPlayerGame(false);
            });
        }
    }

    /* ON SHOW INFO */
    private void OnShowInfo(string infoUrl)
    {
        // infoUrl is opened only when the player confirms. "Not Now" closes the dialog.
        _notificationManager.ShowConfirm("Get Updates", "Follow us on Facebook and join our official Facebook Group to receive updates and announcements regarding the next Tournament League!", "Let's Go", "Not Now", delegate
        {
            _appFramework.OpenExternalLink(infoUrl);
        }, null);
    }

    /* VERIFY TOURNAMENT JOIN */
    private void VerifyTournamentJoin(UserProfile userProfile, GameTournament gameTournament, bool isJoin, bool isRebuyin, UnityAction onValidated, UnityAction onPlayNormaBattle)
    {
        int tournamentId = gameTournament.TournamentId;
        // WebGL support is true when not running on WebGL, when the player is VIP, or when the
        // tournament is open for WebGL and the settings enable it. For example, a non-VIP player
        // on WebGL with the tournament open but the setting off gets false and sees the upgrade
        // prompt.
        bool isWebGLSupported = !_appFramework.IsWebGL || _userDataManager.IsUserVIP() || (_appFramework.IsWebGL && _gameDataManager.IsTournamentOpenForWebGL(tournamentId) && _appSettingsManager.IsTournamentEnabledForWebGL());
        
        // Reset on every call. It becomes true only on the qualified, non-join path.
        _userDataManager.IsValidToPlayTournament = false;

        // check if user is allowed on tournament requirements
        if (gameTournament.IsUserQualified(userProfile.IsGuest(), _appFramework.IsPageLiked) && isWebGLSupported)
        {
            // For joins, onValidated runs only after PayLeagueBuyin completes a successful order.
            if (isJoin)
            {
                // continue with league purchase process here
                PayLeagueBuyin(gameTournament, isRebuyin, onValidated);
            }
            else
            {
                _userDataManager.IsValidToPlayTournament = true;
                onValidated();
            }
        }
        else if (!isWebGLSupported)
        {
            _notificationManager.ShowConfirm(_localizationManager.GetLocalizedString("TITLE_MOBILE_ONLY"), "Sorry, the <color=#FFFFFF>" + gameTournament.Title + "</color> is only available for Android and iOS users. You need to become a VIP to be able to play it on your computer. Please upgrade to a VIP subscription or select a different league.", "VIP Upgrade", "Select League", delegate
            {
                OnShopClick(3);
            } , null);
        }
        else if (gameTournament.MustNonGuest)
        {
            _notificationManager.ShowConfirm("Requirement", "Oops! Guest Login is not allowed in the <color=#FFFFFF>World Tournament</color>. You need to <color=#FFFFFF>Sign In</color> using any of our authentication methods to be able to play it. Do you want to play a normal Battle Game instead?", "Sign In", "Play Battle", delegate
            {
                _appFramework.ForceLogout();
            }, onPlayNormaBattle);
        }
        else if (gameTournament.MustLikePage)
        {
            _notificationManager.ShowConfirm("Requirement", "You need to <color=#FFFFFF>Like</color> our <color=#FFFFFF>Official Facebook Page<color=#FFFFFF> to be able to join the <color=#FFFFFF>World Tournament</color>. This will enable you to receive important updates regarding its progress and results. Do you want to play a normal Battle Game instead?", "Like Us", "Play Battle", delegate
            {
                _appFramework.VisitFanPage();
            }, onPlayNormaBattle);
        }
    }

    /* PAY LEAGUE BUY-IN */
    private void PayLeagueBuyin(GameTournament gameTournament, bool isRebuyin, UnityAction onComplete)
    {
        // GetBuyinId picks the join or rebuy product. If that product is not in the catalog,
        // nothing happens.
        int prodId = gameTournament.GetBuyinId(isRebuyin);
        GameProduct leagueItem = _gameDataManager.GameProducts.GetData(prodId);
        if(leagueItem != null)
        {
            bool canPurchase = true;

            UserProfile userProfile = _userDataManager.GetUserProfile();
            UserStats userStats = userProfile.GetUserStats();
            
            // Gold prices are checked against the cached balance; for example, a price of 500 with
            // 300 gold leads to the free gold prompt. "TKT" products are never bought here, and
            // other currencies go ahead without a local check.
            switch (leagueItem.BaseCurrency)
            {
                case "GOL":
                    if (userStats.GameCurrency < leagueItem.Price)
                    {
                        canPurchase = false;
                        _notificationManager.ShowConfirm("Insufficient Gold", "Sorry, you don't have enough Gold Coins to join the " + gameTournament.Title + ". Do you want to get some Free Gold Coins?", "Free Gold", "No, thanks", delegate
                        {
                            OnFreeGoldClick();
                        }, null);
                    }
                    break;

                case "TKT":
                    canPurchase = false;
                    break;    
            }

            if (canPurchase)
            {
                // The screen stays locked for the whole order, and both the success and failure
                // callbacks unlock it.
                LockScreen();
                _notificationManager.ProcessOrder(delegate (int productId)
                {
                    // On success the token stat is set to the tournament's TokenCredits, replacing
                    // the old value rather than adding to it. The price is deducted by currency;
                    // for example, 1,200 gold minus 500 leaves 700. EventId is tagged so that
                    // later tournament joins read this id.
                    long itemPrice = (long) (leagueItem.Price);
                    long gameTokens = gameTournament.TokenCredits;

                    // updated token amount
                    UpdateTokens(gameTokens, gameTokens);

                    // deduct gold
                    switch (leagueItem.BaseCurrency)
                    {
                        case "GOL":
                            long gameCurrency = userStats.GameCurrency;
                            UpdateCoins(gameCurrency, gameCurrency - itemPrice);
                            break;

                        case "TKT":

                            break;

                        default:
                            long gameUnits = userStats.GameUnits;
                            UpdateChips(gameUnits, gameUnits - itemPrice);
                            break;

                    }

                    // tag event id for tournament bet
                    userProfile.EventId = gameTournament.TournamentId;

                    UnlockScreen();
                    onComplete();
                }, delegate 
                {
                    UnlockScreen();
                }, prodId, 1, true);
            }
        }
    }

    /* SHOW BATTLE GAME SPONSORS */
    private void ShowBattleGameSponsors(string title, string message, UnityAction onComplete)
    {
        // show once per day
        bool showSponsorAds = false;
        // A VIP sees the sponsors at most once per calendar day; other players see them every
        // time. On WebGL the sponsors screen is skipped and onComplete runs at once.
        if (_userDataManager.IsUserVIP())
        {
            // The preference stores a "yyyyMMdd" string. When it differs from today's, it is
            // updated and the sponsors are shown.
            string sponsorViewedDate = AppPrefs.GetString(GetSponsorViewedKey(), "19700101");
            string todaysDate = DateTimeUtils.DateToStr(DateTime.Now, "yyyyMMdd");
            if (sponsorViewedDate != todaysDate)
            {
                AppPrefs.SetString(GetSponsorViewedKey(), todaysDate);
                showSponsorAds = true;
            }
        }
        else
        {
            showSponsorAds = true;
        }

        if (showSponsorAds)
        {
            if(_appFramework.IsWebGL)
            {
                onComplete();
            }
            else
            { 
                // The sponsors screen and backdrop are shown, which locks the screen, and the
                // coroutine then plays the sponsor video.
                _SponsorsScreen.Show(title, message);
                ShowSubscreenBG();
                StartCoroutine(CoShowSponsorAds(_appSettingsManager.UseRewardedSponsorVideos(), onComplete));
            }
        }
        else
        {
            onComplete();
        }
    }

    /* COROUTINE: SHOW SPONSOR ADS */
    private IEnumerator CoShowSponsorAds(bool showRewardedVideo, UnityAction onComplete)
    {
        // Waits two seconds before the video. Its completion hides every sub-screen, including the
        // sponsors screen and backdrop, before onComplete runs.
        yield return new WaitForSeconds(2.0f);
        _notificationManager.ShowTournamentSponsorsVideo(showRewardedVideo, delegate
        {
            HideSubscreens();
            onComplete();
        });
    }

    /* GET SPONSOR VIEWED KEY */
    private string GetSponsorViewedKey()
    {
        // The key is the product name with spaces removed plus "-SPONSOR"; for example, "Card
        // Game" becomes "CardGame-SPONSOR".
        return Application.productName.Replace(" ", string.Empty) + "-SPONSOR";
    }



    /* SHOW SPIN WHEEL */
    private void ShowSpinWheel()
    {
        if (_isOnline)
        {
            // The spin screen reports an int that becomes a bool choosing the ad source. Cancel
            // and win have their own handlers.
            _SpinWinScreen.Show(delegate(int showAltAds)
            {
                OnSpinClick(NumberUtils.IntToBool(showAltAds));
            }, OnSpinCancel, OnPlayerWin);
        }
        else
        {
            PromptToConnectOnline();
        }
    }

    /* ON SPIN CLICK */
    private void OnSpinClick(bool showAlternativeAds)
    {
        // WebGL is blocked. The wheel spins only after a rewarded video finishes, and a video
        // failure shows the spin-unavailable error.
        if (_appFramework.IsWebGL)
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.MOBILE_ONLY);
        }
        else if (showAlternativeAds)
        {
            _notificationManager.ShowAlternativeRewardedVideo(() =>
            {
                _SpinWinScreen.StartSpin();
            }, () =>
            {
                _notificationManager.ShowError(NotificationManager.ErrorCodes.SPIN_WIN_UNAVAILABLE);
            });
        }
        else
        {
            _notificationManager.ShowMediatedRewardedVideo(() =>
            {
                _SpinWinScreen.StartSpin();
            }, () =>
            {
                _notificationManager.ShowError(NotificationManager.ErrorCodes.SPIN_WIN_UNAVAILABLE);
            });
        }
    }

    /* ON SPIN CANCEL */
    private void OnSpinCancel()
    {

    }

    /* ON PLAYER WIN */
    private void OnPlayerWin()
    {
        // After a win, notifications are fetched and applied before the next spin is allowed, so
        // the counters show the prize first.
        _notificationManager.FetchUserNotifications(delegate 
        {
            ProcessNotifications();
            _SpinWinScreen.NextSpin();
        });
    }








    /* REFRESH PLAYER STATS */
    private void RefreshPlayerStats()
    {
        // The counters are drawn without animation by passing the same value as start and end.
        UserStats userStats = _userDataManager.GetUserProfile().GetUserStats();

        UpdateChips(userStats.GameUnits, userStats.GameUnits, false);
        UpdateCoins(userStats.GameCurrency, userStats.GameCurrency, false);
        UpdateExpLevel(userStats.ExpLevel, userStats.ExpValue);
        UpdateTongJar(userStats.TongJar);

        RefreshInboxCounters();
    }

    /* UPDATE CHIPS */
    public void UpdateChips(long valueFrom, long valueTo, bool animate = true)
    {
        // The display and the cached stat are updated together. Callers pass the old value read
        // from that same stat, so the animation starts from the balance on screen.
        _GameUnits.UpdateValue(valueFrom, valueTo, animate);

        _userDataManager.GetUserProfile().GetUserStats().GameUnits = valueTo;
    }

    /* UPDATE COINS */
    public void UpdateCoins(long valueFrom, long valueTo, bool animate = true)
    {
        _GameCurrency.UpdateValue(valueFrom, valueTo, animate);

        _userDataManager.GetUserProfile().GetUserStats().GameCurrency = valueTo;
    }

    /* UPDATE TOKENS */
    public void UpdateTokens(long valueFrom, long valueTo, bool animate = true)
    {
        // Updates only the stored stat; no token widget is shown in the lobby.
        _userDataManager.GetUserProfile().GetUserStats().GameTokens = valueTo;
    }


    /* UPDATE EXP LEVEL */
    public void UpdateExpLevel(int expLevel, int expValue)
    {
        // At the top level GetNextExpLevel returns null and the exp bar is left unchanged.
        GameLevel nextGameLevel = _gameDataManager.GetNextExpLevel(expLevel);
        if (nextGameLevel != null)
        {
            _ExpBar.UpdateExp(expLevel, nextGameLevel.LevelId, expValue, nextGameLevel.RequiredPoints, _gameDataManager.GetExpProgress(expLevel, expValue));
        }
    }

    /* UPDATE TONGJAR */
    public void UpdateTongJar(int value)
    {
        // Zero or negative values show an empty label. Positive values use the shorthand format,
        // and the raw value is stored in the stats.
        _TongJar.SetValue(value > 0 ? StringUtils.ShortHandValue(value) : string.Empty);
        _userDataManager.GetUserProfile().GetUserStats().TongJar = value;
    }

    /* REFRESH INBOX COUNTERS */
    private void RefreshInboxCounters()
    {
        // Mail drives the inbox counter, gifts plus invitations drive the buddy counter, and the
        // buddies screen refreshes its own counters too.
        int totalInboxMails = _userDataManager.GetTotalUnreadMessages(UserMessage.MessageTypes.MAIL);
        int totalInboxBuddies = _userDataManager.GetTotalUnreadMessages(UserMessage.MessageTypes.GIFT) + _userDataManager.GetTotalUnreadMessages(UserMessage.MessageTypes.INVITATION);

        _InboxCounter.UpdateCounter(totalInboxMails);
        _BuddyCounter.UpdateCounter(totalInboxBuddies);

        _BuddiesScreen.UpdateInboxCounters();
    }
}
