/*
 * Drives the lobby screen. Show is the entry point: it stores the online flag and sprite library,
 * resets the menus, buttons, mode selectors and subscreens, then fills the dashboard from the user
 * profile. Player choices arrive as action strings through OnLobbyAction and the banner callbacks,
 * and most are forwarded to the AppFramework. Starting a game takes two steps that share
 * _gameSettings: PrepareGame fills and validates it, then opens the create-game screen or loads a
 * saved game, and CreateGame later reads the same object to launch. Inbox and buddy callbacks
 * parse JSON from the subscreens, relay responses, mark messages read and refresh the unread
 * counters.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using com.mirifen.fw.core;
using com.mirifen.fw.core.facebook;
using com.mirifen.fw.utilities;
using TMPro;

public class LobbyScreenController : MonoBehaviour
{
	#region SERIALIZED FIELDS
	[SerializeField] private AppFramework _AppFramework = null;
	[SerializeField] private CreateGameScreen _CreateGameScreen = null;
	[SerializeField] private JoinBattleScreen _JoinBattleScreen = null;
	[SerializeField] private UserInboxScreen _UserInboxScreen = null;
	[SerializeField] private BuddiesScreen _BuddiesScreen = null;
	[SerializeField] private SendGiftScreen _SendGiftScreen = null;
	[SerializeField] private SendMessageScreen _SendMessageScreen = null;
	[SerializeField] private FreebiesScreen _FreebiesScreen = null;
	[SerializeField] private GameObject _DisclaimerScreen = null;
	[SerializeField] private PlayerAvatar _PlayerAvatar = null;
	[SerializeField] private AnimatedTextPro _GameUnits = null;
	[SerializeField] private AnimatedTextPro _GameCurrency = null;
	[SerializeField] private InboxCounter _InboxCounter = null;
	[SerializeField] private InboxCounter _BuddyCounter = null;
	[SerializeField] private TextMeshProUGUI _TongJarValue = null;
	[SerializeField] private ExpBar _ExpBar = null;
	[SerializeField] private MegaBonus _MegaBonus = null;
	[SerializeField] private FreeChipsBonus _FreeChipsBonus = null;
	[SerializeField] private PromoSlider _PromoSlider = null;
	[SerializeField] private PromoSplashScreen _PromoSplash = null;
	[SerializeField] private TweenPositionUI _FooterTweener = null;
	[SerializeField] private TweenPositionUI _DashboardTweener = null;
	[SerializeField] private TweenPositionUI _PromoSliderTweener = null;
	[SerializeField] private TweenScaleUI _CarouselTweener = null;
	[SerializeField] private GameObject _TapProfileGuide = null;
	[SerializeField] private GameObject _ExitGameMenu = null;
	[SerializeField] private GameObject _FacebookLogin = null;
	[SerializeField] private GameObject _FacebookLogout = null;

	// mobile only
	[SerializeField] private GameObject _Connect = null;

	// guide vars
	[SerializeField] private GameObject _MainMenu = null;
	/// <summary>
	/// Items in this array are enabled only when online, and only once the delayed AnimateMainMenu
	/// call has run.
	/// </summary>
	[SerializeField] private GameObject[] _MenuItems = null;
	/// <summary>
	/// SetLobbyButtons makes these buttons interactable only when the lobby was shown online.
	/// </summary>
	[SerializeField] private Button[] _LobbyButtons = null;
	/// <summary>
	/// SetGameSelectors reads this array by position: 0 offline, 1 online, 2 one-on-one battle, 3
	/// friends battle, 4 killers battle, so it must hold at least five entries.
	/// </summary>
	[SerializeField] GameModeSelector[] _GameModeSelectors = null;

	[SerializeField] private UnityEvent _OnLobbyScreenQuit = null;
	/// <summary>
	/// Invoked by ExitLobby.
	/// </summary>
	[SerializeField] private UnityEvent _OnLobbyScreenExit = null;
	#endregion

	#region NESTED VARS
	/// <summary>
	/// A flat view of a bet-size game item, handed to the create-game and join-battle screens. The
	/// constructor defaults give tier 1 and required level 1 to any field left unset.
	/// </summary>
	public class BetAmountItem
	{
		public BetAmountItem()
		{
			ItemId = 0;
			Label = System.String.Empty;
			Tier = 1;
			RequiredLevel = 1;
		}

		public int ItemId { get; set; }
		public string Label { get; set; }
		public int Tier { get; set; }
		public int RequiredLevel { get; set; }
	}
	#endregion

	#region MEMBER VARS
	/// <summary>
	/// Shared between calls: PrepareGame re-initializes and fills it, IsGameSelectionValid reads
	/// it, and the create-game screen receives it. CreateGame reads BetUnitsId from it, so
	/// PrepareGame must run before CreateGame.
	/// </summary>
	private GameSettings _gameSettings = new GameSettings();

	private SpriteLibrary _spriteLibrary = null;
	private Sprite _defaultPic = null;
	#endregion

	#region PUBLIC METHODS
	public bool IsScreenActive()
	{
		return gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Only Show sets this flag. It gates the guides, menus, buttons, selectors and game
	/// validation, and any call made before Show sees false.
	/// </summary>
	private bool _isOnline = false;
	/// <summary>
	/// Order matters here. _isOnline and the sprite library must be stored before the Set* helpers
	/// read them, and the offline profile must be installed before the profile is read for the
	/// buttons, avatar and stats. spriteLibrary must be non-null, because its DEFAULT sprite is
	/// read at once.
	/// </summary>
	public void Show(bool isOnline, SpriteLibrary spriteLibrary, string facebookID = "")
	{
		_isOnline = isOnline;

		_spriteLibrary = spriteLibrary;
		_defaultPic = spriteLibrary.GetSpriteByKey("DEFAULT");
		gameObject.SetActive(true);
		SetLobbyGuides();
		SetMainMenu();
		SetLobbyButtons();
		SetGameSelectors();
		HideSubscreens();

		// prepare banner sliders
		_PromoSlider.ShowSlides(OnBannerAction);

		// use offline profile if playing offline
		if (!_isOnline)
		{
			UserDataManager.Instance.SetOfflineProfile();
		}

		UserProfile profile = UserDataManager.Instance.GetUserProfile();
		// The login button shows only when online and the passed Facebook id is empty or differs
		// from the profile's UserName. For example, online with an id equal to UserName hides it.
		_FacebookLogin.SetActive(_isOnline && (facebookID == System.String.Empty || facebookID != profile.UserName));
		// Logout visibility depends only on the Facebook login state, not on _isOnline.
		_FacebookLogout.SetActive(FacebookManager.Instance.IsLoggedIn());
		_Connect.SetActive(!_isOnline);
		
		_PlayerAvatar.SetPlayer(_defaultPic, profile.FirstName, facebookID);

		RefreshPlayerStats();
		TweenLobbyPanels();
	}

	/// <summary>
	/// Closes the create, join, inbox, buddies, gift and message subscreens, so a re-shown lobby
	/// starts with none of them open.
	/// </summary>
	private void HideSubscreens()
	{
		_CreateGameScreen.Hide();
		_JoinBattleScreen.Hide();
		_UserInboxScreen.Hide();
		_BuddiesScreen.Hide();
		_SendGiftScreen.Hide();
		_SendMessageScreen.Hide();
	}

	/// <summary>
	/// Online, the tap-profile guide stays visible until VIEW_PROFILE writes ProfileTapped=1 to
	/// PlayerPrefs. Offline it is always hidden.
	/// </summary>
	private void SetLobbyGuides()
	{
		// show lobby guide if player did not tap on Profile yet
		_TapProfileGuide.SetActive(PlayerPrefs.GetInt("ProfileTapped", 0) == 0 && _isOnline ? true : false);

		// show offline coins if selecting practice game in offline mode
		_ExpBar._IsOnline = _isOnline;
	}

	private void SetMainMenu()
	{
		_MainMenu.SetActive(false);
		// The menu is hidden now and revealed 1.5 seconds later by Unity's name-based Invoke, so
		// this string must match the AnimateMainMenu method name.
		Invoke("AnimateMainMenu", 1.5f);
	}
	private void AnimateMainMenu()
	{
		_MainMenu.SetActive(true);
		foreach (GameObject item in _MenuItems)
		{
			// disable offline buttons
			item.SetActive(_isOnline);
		}
		_ExitGameMenu.SetActive(true);
	}

	private void SetLobbyButtons()
	{
		foreach (Button button in _LobbyButtons)
		{
			// disable offline buttons
			button.interactable = _isOnline;
		}
	}

	/// <summary>
	/// Each selector receives a computed boolean. Index 0 gets _isOnline and index 1 gets
	/// !_isOnline. Indices 2 to 4 get true when offline or when the level check for their item
	/// fails. Example: online at a level below the battlegame requirement passes true to indices 2
	/// and 4.
	/// </summary>
	private void SetGameSelectors(bool show = true)
	{
		if (show)
		{
			int expLevel = UserDataManager.Instance.GetUserProfile().GetUserStats().ExpLevel;
			GameDataManager dataManager = GameDataManager.Instance;

			// show offline selector
			_GameModeSelectors[0].Show(_isOnline);

			// show online selector
			_GameModeSelectors[1].Show(!_isOnline);

			// show one on one battle
			_GameModeSelectors[2].Show(!_isOnline || !dataManager.IsExpLevelValidForItem(expLevel, "battlegame"));

			// show friends battle
			_GameModeSelectors[3].Show(!_isOnline || !dataManager.IsExpLevelValidForItem(expLevel, "friendsgame"));

			// show killers battle
			_GameModeSelectors[4].Show(!_isOnline || !dataManager.IsExpLevelValidForItem(expLevel, "battlegame"));
		}
	}

	/// <summary>
	/// Each stat is passed as both the from and the to value, so the dashboard is set straight to
	/// the current numbers without animation.
	/// </summary>
	private void RefreshPlayerStats()
	{
		UserProfile profile = UserDataManager.Instance.GetUserProfile();
		UserStats stats = profile.GetUserStats();

		UpdateChips(stats.GameUnits, stats.GameUnits);
		UpdateCoins(stats.GameCurrency, stats.GameCurrency);
		UpdateExpLevel(stats.ExpLevel, stats.ExpValue);
		UpdateTongJar(stats.TongJar);

		RefreshInboxCounters();
	}
	/// <summary>
	/// The buddy badge sums unread GIFT and INVITATION messages, so 2 gifts and 1 invite show 3.
	/// Unread MAIL alone feeds the inbox badge.
	/// </summary>
	private void RefreshInboxCounters()
	{
		_InboxCounter.UpdateCounter(UserDataManager.Instance.GetTotalUnreadMessages(UserMessage.MessageTypes.MAIL));
		_BuddyCounter.UpdateCounter(UserDataManager.Instance.GetTotalUnreadMessages(UserMessage.MessageTypes.GIFT) + UserDataManager.Instance.GetTotalUnreadMessages(UserMessage.MessageTypes.INVITATION));
		_BuddiesScreen.UpdateInboxCounters();
	}

	/// <summary>
	/// Every panel tweener is started with false. Show calls this last, after the panels' data is
	/// filled.
	/// </summary>
	private void TweenLobbyPanels()
	{
		_FooterTweener.StartTween(false);
		_DashboardTweener.StartTween(false);
		_PromoSliderTweener.StartTween(false);
		_CarouselTweener.StartTween(false);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void PrepareGame(string gameType)
	{
		PrepareGame(gameType, true);
	}
	/// <summary>
	/// With checkSaved false, the saved-game lookup is skipped. Only BASIC GAME can find a pending
	/// game. Validation runs first even when one exists, so its error events can still fire, but
	/// the saved game is then loaded instead of the create screen.
	/// </summary>
	public void PrepareGame(string gameType, bool checkSaved)
	{
		SavedGame savedGame = checkSaved ? CheckPendingGame(gameType) : null;

		// Called before the switch, which then overwrites GameMode and, for battles, GameType and
		// InvitationOnly.
		_gameSettings.Init();

		switch (gameType)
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
			// Unrecognized strings fall back to OFFLINE, which IsGameSelectionValid rejects while
			// online.
			default:
				_gameSettings.GameMode = GameSettings.GameModes.OFFLINE;
				break;
		}

		if (IsGameSelectionValid() && savedGame == null)
		{
			ShowCreateGameScreen(_gameSettings.GetGameMode(), _gameSettings.IsMultiplayerGame(), _gameSettings.GameMode == GameSettings.GameModes.OFFLINE, GameDataManager.Instance.IsMembershipVIP(UserDataManager.Instance.GetUserProfile().Membership));
		}
		else if (savedGame != null)
		{
			// load last saved game
			_AppFramework.LoadSavedGame(savedGame, _PlayerAvatar.GetPlayerImage());
		}
	}
	/// <summary>
	/// Closes only the create and join screens. The other subscreens are left as they are.
	/// </summary>
	public void BackToLobby() 
	{
		_CreateGameScreen.Hide();
		_JoinBattleScreen.Hide();
	}
	public void ExitLobby()
	{
		_OnLobbyScreenExit.Invoke();
	}

	public void SetMegaBonusProgress(int progress = 0)
	{
		_MegaBonus.SetProgress(progress);
	}
	public string GetMegaBonusWaitTime()
	{
		return _MegaBonus.GetWaitTime();
	}
	/// <summary>
	/// Forwards the remaining seconds to the mega-bonus timer; the default is 0.
	/// </summary>
	public void SetMegaBonusWaitTime(long remainingSecs = 0)
	{
		_MegaBonus.SetWaitTime(remainingSecs);
	}

	public string GetFreeChipsWaitTime()
	{
		return _FreeChipsBonus.GetWaitTime();
	}
	public void SetFreeChipsWaitTime(long remainingSecs = 0)
	{
		_FreeChipsBonus.SetWaitTime(remainingSecs);
	}

	public void ShowPromoSplash()
	{
		// OnBannerComplete is empty, so completing the splash has no lobby effect. Clicks and
		// cancels are relayed to the server through OnBannerResponse.
		_PromoSplash.ShowSplashBanners(OnBannerAction, OnBannerCancel, OnBannerComplete);
	}

	/// <summary>
	/// Action names come from UI buttons and from banner TargetURL values that contain no http.
	/// Unknown names are only logged. SHOP and BUY_GOLD both open shop page 2, and BUY_CHIPS opens
	/// page 1.
	/// </summary>
	public void OnLobbyAction(string action)
	{
		switch (action)
		{
			// The guide is marked as seen only when online, so offline taps fetch the profile but
			// leave ProfileTapped unset.
			case "VIEW_PROFILE":
				if (_isOnline)
				{
					_TapProfileGuide.SetActive(false);
					PlayerPrefs.SetInt("ProfileTapped", 1);
				}
				_AppFramework.FetchProfile(string.Empty, 1);
				break;
			case "FREEBIES":
				OnShowFreebies();
				break;
			case "FREE_CHIPS":
				OnCheckFreeChips();
				break;
			case "FREE_CHIPS_READY":
				_AppFramework.OnFreeChipsReady();
				break;
			case "FREE_GOLD":
				_AppFramework.ShowFreeGoldOffer();
				break;
			case "MEGA_BONUS":
				_AppFramework.OnMegaBonusClick();
				break;
			case "TONG_JAR":
				_AppFramework.OnTongJarClick();
				break;
			case "SHOP":
				_AppFramework.OnGameShopClick(2);
				break;
			case "BUY_CHIPS":
				_AppFramework.OnGameShopClick(1);
				break;
			case "BUY_GOLD":
				_AppFramework.OnGameShopClick(2);
				break;
			case "PROMO_CODE":
				_AppFramework.EnterPromoCode();
				break;
			case "GIFT_CODE":
				_AppFramework.LoadVoucher();
				break;
			case "VIP_CLUB":
				_AppFramework.FetchProfile(string.Empty, 2);
				break;
			case "FB_LOGIN":
				_AppFramework.ForceFacebookLogin();
				break;
			case "CONNECT":
				_AppFramework.ShowSplashScreen();
				break;
			case "LEADERBOARD":
				_AppFramework.ShowLeaderboard();
				break;
			case "TOURNAMENT":
				_AppFramework.OnTournamentClick();
				break;
			case "SELECT_BATTLE":
				_AppFramework.SelectBattle(false);
				break;
			case "FRIENDS_BATTLE":
				_AppFramework.SelectBattle(true);
				break;
			case "JOIN_BATTLE":
				// Auto-join uses whatever bet range the join-battle screen currently holds.
				_AppFramework.AutoJoinBattle(_JoinBattleScreen.GetBetRange());
				break;
			case "USER_INBOX":
				ShowInboxScreen();
				break;
			case "USER_BUDDIES":
				ShowBuddiesScreen(0);
				break;
			case "USER_GIFTS":
				ShowBuddiesScreen(1);
				break;
			case "USER_INVITES":
				ShowBuddiesScreen(2);
				break;
			case "ADD_BUDDY":
				_AppFramework.SendAppInvitation(false);
				break;
			case "INVITE_BUDDY":
				_AppFramework.SendAppInvitation(true);
				break;
			default:
				AppDebug.Log("UNDEFINED LOBBY ACTION: " + action, System.String.Empty);
				break;
		}
	}

	/// <summary>
	/// Any URL containing http anywhere is opened externally; other strings are ignored.
	/// </summary>
	public void OnGoToLink(string targetUrl)
	{
		if (targetUrl.IndexOf("http") != -1)
		{
			_AppFramework.OpenExternalLink(targetUrl);
		}
	}
	#endregion

	#region EVENT HANDLERS
	/// <summary>
	/// bannerId must parse as an integer, or Convert.ToInt32 throws. The click is relayed before
	/// the banner acts. A TargetURL containing http opens externally, and any other TargetURL is
	/// run as a lobby action, so a TargetURL of SHOP opens shop page 2. Unknown banner ids do
	/// nothing and are not relayed.
	/// </summary>
	private void OnBannerAction(string bannerId)
	{
		GameBanner banner = GameDataManager.Instance.GameBanners.GetData(Convert.ToInt32(bannerId));
		if (banner != null)
		{
			string targetUrl = banner.TargetURL;

			OnBannerResponse(bannerId, true);
			if (targetUrl.IndexOf("http") != -1)
			{
				_AppFramework.OpenExternalLink(targetUrl);
			}
			else
			{
				OnLobbyAction(targetUrl);
			}
		}
	}
	private void OnBannerCancel(string bannerId)
	{
		OnBannerResponse(bannerId, false);
	}
	private void OnBannerComplete()
	{
	}
	private void OnBannerResponse(string bannerId, bool isClicked)
	{
		// relay to server
		_AppFramework.RelayBannerResponse(Convert.ToInt32(bannerId), isClicked);
	}

	/// <summary>
	/// Free chips are offered only when three things hold: a server-side FREE_CHIPS bonus exists, a
	/// rewarded ad for placement lobbyChips is available, and either the server bonus or the local
	/// timer reports ready. Every other case raises FREE_CHIPS_UNAVAILABLE.
	/// </summary>
	private void OnCheckFreeChips()
	{
		bool hasFreeChips = false;

		// check bonus serverside
		UserBonus freeChipsBonus = UserDataManager.Instance.GetUserBonusByType(GameBonus.GameBonusTypes.FREE_CHIPS);
		if (freeChipsBonus != null)
		{
			if (UnityAdsManager.Instance.IsRewardedAdsAvailable("lobbyChips"))
			{
				// if recon succeeds take serverside
				if (freeChipsBonus.IsReady() || _FreeChipsBonus.IsReady())
				{
					hasFreeChips = true;
				}
			}			
		}

		if (hasFreeChips)
		{
			_AppFramework.ConfirmFreeChipsOffer(freeChipsBonus);
		}
		else
		{
			GameErrorManager.Instance.RaiseErrorEvent(GameErrorManager.ErrorCodes.FREE_CHIPS_UNAVAILABLE, true);
		}
	}

	/// <summary>
	/// The freebies screen is given the remaining seconds of the local free-chips timer.
	/// </summary>
	private void OnShowFreebies()
	{
		_FreebiesScreen.Show(_FreeChipsBonus.GetRemainingSecs());
	}
	public void HideFreebies()
	{
		_FreebiesScreen.Hide();
	}

	/// <summary>
	/// Passes the shared _gameSettings, so choices made on the create-game screen land in the same
	/// object that CreateGame later reads.
	/// </summary>
	public void ShowCreateGameScreen(string title, bool isMultiGame, bool isPracticeGame, bool isVIP)
	{
		_CreateGameScreen.Show(title, GetBetAmountItems(), _gameSettings, UserDataManager.Instance.GetUserProfile().GetUserStats().ExpLevel, isVIP);
	}

	/// <summary>
	/// BetUnitsId must already name an existing game item, because that item's BonusUnits becomes
	/// BetAmount. Only OFFLINE, BASIC, BATTLE and FRIENDS launch a game; other modes return after
	/// setting the bet amount.
	/// </summary>
	public void CreateGame()
	{
		// get bet amount value
		_gameSettings.BetAmount = GameDataManager.Instance.GameItems.GetData(_gameSettings.BetUnitsId).BonusUnits;

		switch (_gameSettings.GameMode)
		{
			case GameSettings.GameModes.OFFLINE:
				//pass gamesettings directly to game controller
				_AppFramework.PlayOfflineGame(_gameSettings);
				break;
			case GameSettings.GameModes.BASIC:
			case GameSettings.GameModes.BATTLE:
			case GameSettings.GameModes.FRIENDS:
				_AppFramework.PlayOnlineGame(_gameSettings);
				break;
			case GameSettings.GameModes.SAGA:
				break;
			case GameSettings.GameModes.DREAM:
				break;
			case GameSettings.GameModes.CHARITY:
				break;
			default:
				break;
		}
	}

	public void JoinBattleGame()
	{
		_JoinBattleScreen.Show(GetBetAmountItems());
	}

	/// <summary>
	/// Builds a fresh list on each call, mapping category-1 items one to one: ItemName becomes
	/// Label, ItemGroup becomes Tier, and RequiredLevel is copied.
	/// </summary>
	private List<BetAmountItem> GetBetAmountItems()
	{
		List<BetAmountItem> result = new List<BetAmountItem>();

		List<GameItem> betItems = GameDataManager.Instance.GetItemsByCategory(1);
		foreach (GameItem item in betItems)
		{
			result.Add(new BetAmountItem() { ItemId = item.ItemId, Label = item.ItemName, Tier = item.ItemGroup, RequiredLevel = item.RequiredLevel });
		}

		return result;
	}

	/// <summary>
	/// Only BASIC GAME looks for a resumable game. The first saved game that has a table name, is
	/// not GAMEOVER and is in BASIC mode wins. Other game types return null.
	/// </summary>
	private SavedGame CheckPendingGame(string gameType)
	{
		SavedGame pendingGame = null;

		switch (gameType)
		{
			case "BASIC GAME":
				foreach (SavedGame game in UserDataManager.Instance.UserSavedGames)
				{
					if (game.TableName != System.String.Empty && game.Status != GameState.GameStatus.GAMEOVER && game.GameMode == GameSettings.GameModes.BASIC)
					{
						pendingGame = game;
						break;
					}
				}
				break;
			default:
				break;
		}

		return pendingGame;
	}

	/// <summary>
	/// Returns true only for: offline practice while offline, online BASIC, online FRIENDS that
	/// passes the level and membership checks, and online BATTLE that passes the level check for a
	/// VIP member. Every other case raises an error, with the required level when known. The one
	/// exception is a non-practice mode while offline: errorCode stays INVALID_ACTION, so the final
	/// check skips the error and the reconnect prompt is all the user sees.
	/// </summary>
	private bool IsGameSelectionValid()
	{
		GameErrorManager.ErrorCodes errorCode = GameErrorManager.ErrorCodes.INVALID_ACTION;

		GameSettings.GameModes gameMode = _gameSettings.GameMode;
		GameDataManager dataManager = GameDataManager.Instance;

		UserProfile profile = UserDataManager.Instance.GetUserProfile();
		int userMembership = profile.Membership;
		int userLevel = profile.GetUserStats().ExpLevel;

		bool isGameModeValid = false;
		bool isMemberVIP = dataManager.IsMembershipVIP(userMembership);
		
		string requiredLevel = System.String.Empty;
		string battleGameItem = "battlegame";
		string friendGameItem = "friendsgame";

		
		if (gameMode == GameSettings.GameModes.OFFLINE)
		{
			// validate if local user is offline
			if (_isOnline)
			{
				errorCode = GameErrorManager.ErrorCodes.OFFLINE_MODE_ONLY;
			}
			else
			{
				// else if local user is offline allow offline games
				isGameModeValid = true;
			}
		}
		else
		{
			// validate if local user is online
			if (_isOnline)
			{
				// Example: online BATTLE below battlegame's RequiredLevel raises
				// INSUFFICIENT_EXP_LEVEL_TO_PLAY with that level as text. Passing the level
				// without VIP membership raises BATTLE_VIP_ONLY instead.
				if (_gameSettings.GameType == GameSettings.GameTypes.MULTI_PLAYER)
				{
					// validate exp level for one on one game
					if (gameMode == GameSettings.GameModes.BATTLE && !dataManager.IsExpLevelValidForItem(userLevel, battleGameItem))
					{
						errorCode = GameErrorManager.ErrorCodes.INSUFFICIENT_EXP_LEVEL_TO_PLAY;
						requiredLevel = dataManager.GetItemByCode(battleGameItem).RequiredLevel.ToString();
					}
					else if (gameMode == GameSettings.GameModes.FRIENDS && !dataManager.IsExpLevelValidForItem(userLevel, friendGameItem))
					{
						errorCode = GameErrorManager.ErrorCodes.INSUFFICIENT_EXP_LEVEL_TO_PLAY;
						requiredLevel = dataManager.GetItemByCode(friendGameItem).RequiredLevel.ToString();
					}
					else
					{

						// The friends game checks membership per item with
						// IsMembershipValidForItem, not the general isMemberVIP flag.
						if (gameMode == GameSettings.GameModes.FRIENDS)
						{// check if user is VIP
							if (dataManager.IsMembershipValidForItem(userMembership, friendGameItem))
							{// allow friends game
								isGameModeValid = true;
							}
							else
							{// invalid game option
								errorCode = GameErrorManager.ErrorCodes.FRIENDS_VIP_ONLY;
							}
						}
						else if (gameMode == GameSettings.GameModes.KILLERS)
						{
							// KILLERS never validates; it always reports COMING_SOON_ON_R3.
							errorCode = GameErrorManager.ErrorCodes.COMING_SOON_ON_R3;
						}
						else
						{// one on one game
							if (isMemberVIP)
							{// allow one on one game
								isGameModeValid = true;
							}
							else
							{
								errorCode = GameErrorManager.ErrorCodes.BATTLE_VIP_ONLY;
							}
						}
					}
				}
				else
				{
					// For non-multiplayer modes online, only BASIC is valid. SAGA, DREAM and any
					// other mode, such as CHARITY, report COMING_SOON_ON_R3.
					switch (gameMode) 
					{
						case GameSettings.GameModes.BASIC:
							isGameModeValid = true;
							break;
						case GameSettings.GameModes.SAGA:
						case GameSettings.GameModes.DREAM:
							errorCode = GameErrorManager.ErrorCodes.COMING_SOON_ON_R3;
							break;
						default:
							errorCode = GameErrorManager.ErrorCodes.COMING_SOON_ON_R3;
							break;
					}
				}
			}
			else
			{
				// prompt user to reconnect to server to enable feature
				_AppFramework.PromptReconnectToEnableFeature("Sorry, this game is unavailable on Offline Mode, do you want to connect to the server to be able to play it?", "Game Unavailable");
			}
		}

		// raise error event if validation fails
		if (!isGameModeValid && errorCode != GameErrorManager.ErrorCodes.INVALID_ACTION)
		{
			GameErrorManager.Instance.RaiseErrorEvent(errorCode, true, requiredLevel);
		}

		return isGameModeValid;
	}

	private void ShowInboxScreen()
	{
		_UserInboxScreen.Show(_spriteLibrary, OnReadMessage, OnReplyMessage);
	}

	/// <summary>
	/// Only an unread message is relayed, marked read and counted down. Repeated reads and unknown
	/// ids change nothing.
	/// </summary>
	private void OnReadMessage(string messageId)
	{
		int messageKey = Convert.ToInt32(messageId);
		UserMessage message = UserDataManager.Instance.UserMessages.GetData(messageKey);
		if (message != null)
		{
			if (message.IsUnread())
			{
				_AppFramework.RelayMessageResponse(messageKey, System.String.Empty);
				UserDataManager.Instance.SetMessageRead(messageKey);
			
				RefreshInboxCounters();
			}
		}
	}

	/// <summary>
	/// The reply goes to the sender. Its id is serialized as DataId into the JSON given to the
	/// message screen, which hands JSON back to OnSendMessage.
	/// </summary>
	private void OnReplyMessage(string messageId)
	{
		int messageKey = Convert.ToInt32(messageId);
		UserMessage message = UserDataManager.Instance.UserMessages.GetData(messageKey);

		int senderId = message.SenderId;
		InboxEntry.InboxEntryData entryData = new InboxEntry.InboxEntryData();
		entryData.DataId = senderId.ToString();
		_SendMessageScreen.Show(_spriteLibrary, JsonUtility.ToJson(entryData), UserDataManager.Instance.GetSenderName(senderId), UserDataManager.Instance.GetSenderAvatar(senderId), OnSendMessage);
	}

	private void ShowBuddiesScreen(int tabPage)
	{
		_BuddiesScreen.Show(_spriteLibrary, tabPage, OnBuddyAction, OnGiftsAction);
	}

	/// <summary>
	/// serializedParams is JSON from the buddies screen. AcctId must be numeric, since it is
	/// converted before the switch, even for PROFILE. An unknown ActionType does nothing.
	/// </summary>
	private void OnBuddyAction(string serializedParams)
	{
		BuddyEntry.BuddyEntryAction buddyAction = new BuddyEntry.BuddyEntryAction();
		JsonUtility.FromJsonOverwrite(serializedParams, buddyAction);

		int recipientId = System.Convert.ToInt32(buddyAction.AcctId);

		switch (buddyAction.ActionType)
		{
			case "PROFILE":
				_AppFramework.FetchProfile(buddyAction.AcctId, 1);
				break;
			case "GIFT":
				UserProfile profile = UserDataManager.Instance.GetUserProfile();
				// The gift chip id is capped by level and membership. The same id goes into the
				// screen's JSON and into RelaySendMessage, which runs only if the gift screen
				// invokes its callback.
				int maxGiftChipId = GameDataManager.Instance.GetMaxChipIdForExpLevel(profile.GetUserStats().ExpLevel, profile.Membership);

				GiftEntry.GiftEntryAction giftAction = new GiftEntry.GiftEntryAction();
				giftAction.AcctId = buddyAction.AcctId;
				giftAction.ActionData = maxGiftChipId.ToString();
				_SendGiftScreen.Show(_spriteLibrary, JsonUtility.ToJson(giftAction), UserDataManager.Instance.GetSenderName(recipientId), UserDataManager.Instance.GetSenderAvatar(recipientId), () =>
				{
					_AppFramework.RelaySendMessage((int)UserMessage.MessageTypes.GIFT, recipientId, maxGiftChipId, string.Empty);
				});
				break;
			case "MESSAGE":
				InboxEntry.InboxEntryData entryData = new InboxEntry.InboxEntryData();
				entryData.DataId = buddyAction.AcctId;
				_SendMessageScreen.Show(_spriteLibrary, JsonUtility.ToJson(entryData), UserDataManager.Instance.GetSenderName(recipientId), UserDataManager.Instance.GetSenderAvatar(recipientId), OnSendMessage);
				break;
		}
	}

	/// <summary>
	/// DataId names the received gift message, whose ReferenceId is the game item whose BonusUnits
	/// is the gift value. COLLECT credits the gift at once, while GIFT_BACK defers both collecting
	/// and the return gift until the gift screen confirms.
	/// </summary>
	private void OnGiftsAction(string serializedParams)
	{
		GiftEntry.GiftEntryAction giftAction = new GiftEntry.GiftEntryAction();
		JsonUtility.FromJsonOverwrite(serializedParams, giftAction);

		UserMessage userMessage = UserDataManager.Instance.UserMessages.GetData(System.Convert.ToInt32(giftAction.DataId));
		if (userMessage != null)
		{
			GameItem gameItem = GameDataManager.Instance.GameItems.GetData(userMessage.ReferenceId);
			if (gameItem != null)
			{
				switch (giftAction.ActionType)
				{
					case "COLLECT":
						OnCollectGift(giftAction, gameItem.BonusUnits, 0);
						break;
					case "GIFT_BACK":
						// set up deferred callback for Thank You Gift request
						_SendGiftScreen.Show(_spriteLibrary, serializedParams, UserDataManager.Instance.GetSenderName(userMessage.SenderId), UserDataManager.Instance.GetSenderAvatar(userMessage.SenderId), () =>
						{
							OnCollectGift(giftAction, gameItem.BonusUnits, userMessage.SenderId);
						});
						break;
				}
			}
		}
    }

	/// <summary>
	/// Relays, marks the message read, repopulates the gifts and refreshes the counters before
	/// updating chips locally, because the server response carries no chips. The display animates
	/// from GameUnits to GameUnits+giftValue, so 500 chips with a 100-unit gift runs 500 to 600. A
	/// recipientId above 0 sends a gift of ActionData's item id back; 0 plays the chip sound.
	/// </summary>
	private void OnCollectGift(GiftEntry.GiftEntryAction giftAction, int giftValue, int recipientId = 0)
	{
		UserProfile profile = UserDataManager.Instance.GetUserProfile();
		UserStats stats = profile.GetUserStats();

		// relay to server
		int messageKey = System.Convert.ToInt32(giftAction.DataId);

		// async response does not return game chips
		_AppFramework.RelayMessageResponse(messageKey, System.String.Empty);

		// update local collection
		UserDataManager.Instance.SetMessageRead(messageKey);

		// populate gift screen
		_BuddiesScreen.PopulateGifts(true);

		// refresh header counters
		RefreshInboxCounters();

		// update game chips
		_AppFramework.UpdateLobbyChips(stats.GameUnits, stats.GameUnits + giftValue, true);

		// send second gift if recipientId is passed; else play chip sfx
		if (recipientId > 0)
		{
			_AppFramework.RelaySendMessage((int)UserMessage.MessageTypes.GIFT, recipientId, (int)System.Convert.ToInt32(giftAction.ActionData), System.String.Empty);
		}
		else
		{
			SoundClipManager.Instance.PlaySound("BONUS_CHIPS");
		}
	}
	/// <summary>
	/// Empty content sends nothing. Otherwise DataId is taken as the recipient account id for a
	/// MAIL message.
	/// </summary>
	private void OnSendMessage(string serializedParams)
	{
		InboxEntry.InboxEntryData messageData = new InboxEntry.InboxEntryData();
		JsonUtility.FromJsonOverwrite(serializedParams, messageData);

		if (messageData.Content != System.String.Empty)
		{
			_AppFramework.RelaySendMessage((int)UserMessage.MessageTypes.MAIL, System.Convert.ToInt32(messageData.DataId), 0, messageData.Content);
		}
	}

	/// <summary>
	/// Relays ActionType as the response to the message named by DataId, then marks that message
	/// read and refreshes the counters.
	/// </summary>
	private void OnRequestsAction(string serializedParams)
	{
		InboxEntry.InboxEntryAction inboxAction = new InboxEntry.InboxEntryAction();
		JsonUtility.FromJsonOverwrite(serializedParams, inboxAction);

		int messageKey = System.Convert.ToInt32(inboxAction.DataId);

		_AppFramework.RelayMessageResponse(messageKey, inboxAction.ActionType);
		UserDataManager.Instance.SetMessageRead(messageKey);

		RefreshInboxCounters();
    }
	#endregion

	#region DASHBOARD METHODS
	/// <summary>
	/// Takes a from and a to value so the animated text can count between them. Int64 lets chip
	/// totals exceed the int range.
	/// </summary>
	public void UpdateChips(System.Int64 valueFrom, System.Int64 valueTo, bool animate = false)
	{
		_GameUnits.UpdateValue(valueFrom, valueTo, animate);
	}
	public void UpdateCoins(System.Int64 valueFrom, System.Int64 valueTo, bool animate = false)
	{
		_GameCurrency.UpdateValue(valueFrom, valueTo, animate);
	}
	/// <summary>
	/// The bar is updated only when GetNextExpLevel returns a level. On null it keeps its previous
	/// state.
	/// </summary>
	public void UpdateExpLevel(int expLevel, int expValue)
	{
		GameLevel nextLevel = GameDataManager.Instance.GetNextExpLevel(expLevel);
		if (nextLevel != null)
		{
			_ExpBar.UpdateExp(expLevel, nextLevel.LevelId, expValue, nextLevel.RequiredPoints, GameDataManager.Instance.GetExpProgress(expLevel, expValue), true);
		}
	}

	/// <summary>
	/// Zero or negative values show empty text; positive values use shorthand formatting.
	/// </summary>
	public void UpdateTongJar(int value)
	{
		_TongJarValue.text = value > 0 ? StringUtils.ShortHandValue(value, true) : string.Empty;
	}
	#endregion
}
