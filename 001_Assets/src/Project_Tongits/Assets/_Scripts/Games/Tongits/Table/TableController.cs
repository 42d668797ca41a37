using System;
using UnityEngine;
using JalraNix;
using UnityEngine.Events;
using JalraNix.UI;
using JalraNix.Addons;
using UnityEngine.UI;
using TMPro;

public class TableController : MonoActorBase
{
	///--------------------------------------------
	// public API routines
	///--------------------------------------------

	public enum Actions
	{
		INIT,
		PANEL_TOUCHED,
		PANEL_EXPIRED,
		CALL_FIGHT,
		CALL_TONGITS,
		GO_LOBBY,
		EXIT_GAME,
		LOGOUT,
		FORCE_QUIT_BATTLE,
		SORT_DEFAULT,
		SORT_RANKS,
		SORT_SUITS,
		SORT_BEST,
		SORT_LOCKED,
		SORT_UNLOCKED,
		VIEW_DUMP,
		VIEW_PROFILE_P1,
		VIEW_PROFILE_P2,
		VIEW_PROFILE_P3,
		APP_SETTINGS,
		GAME_SETTINGS,
		GAME_HELP,
		BUY_CHIPS,
		BUY_GOLD,
		VIEW_ACHIEVEMENTS,
		SEND_REPORT,
	}

	public enum TutorialIndicators
	{
		HAND_AREA,
		SORT_BEST,
		SORT_LOCK,
		PICK_POST,
		DUMP_POST,
		P1_DROP_POST,
		SAPAW_POST,
		FIGHT_POST,
	}

	class TableActionEvent : UnityEvent<ResponseData> { }

	[Serializable]
	public class ResponseData : ActorEventBase
	{
		public Actions Action;
		public ResponseData()
		{
			Action = Actions.INIT;
		}
	}

	public const string PANEL_P1 = "PANEL_P1";
	public const string PANEL_P1DROP = "PANEL_P1DROP";
	public const string PANEL_DUMP = "PANEL_DUMP";
	public const string PANEL_MEGA_JACKPOT1 = "MEGA_JACKPOT1";
	public const string PANEL_MEGA_JACKPOT2 = "MEGA_JACKPOT2";



	[SerializeField] AnchorLibrary _AnchorLibrary;
	[SerializeField] GameScreen _GameScreen;

	public PlayerPanel _P1HandPanel;
	public PlayerPanel _P2HandPanel;
	public PlayerPanel _P3HandPanel;

	public TablePanel _P1DropPanel;
	public TablePanel _P2DropPanel;
	public TablePanel _P3DropPanel;
	public TablePanel _DeckPanel;
	public TablePanel _DumpPanel;
	public TablePanel _TableInfoPanel;

	[SerializeField] GameObject _KillersPanel;
	[SerializeField] GameObject _P1HandsArea;
	[SerializeField] GameObject _CenterPanel;
	[SerializeField] GameObject _ViewDump;
	[SerializeField] GameObject _GameControls;
	[SerializeField] GameObject _Dashboard;
	[SerializeField] GameObject _TableLock;
	[SerializeField] GameObject _GamePotPanel;
	[SerializeField] GameObject _SortPanel;
	[SerializeField] GameObject _P1ControlPanel;
	[SerializeField] GameObject _FightGlow;
	[SerializeField] GameObject _TongitsGlow;
	[SerializeField] GameObject _HitterGlow;
	[SerializeField] GameObject _SystemMaintenance;
	[SerializeField] GameObject _ExitGameMenu;
	[SerializeField] GameObject _FacebookLogoutMenu;

	[SerializeField] GameObject _TapOpponentProfile;

	[SerializeField] GameObject _SortBest;
	[SerializeField] GameObject _SortRanks;
	[SerializeField] GameObject _SortSuits;
	[SerializeField] GameObject _SortDefault;
	[SerializeField] GameObject _SortLocker;
	[SerializeField] GameObject _SortLockOn;
	[SerializeField] GameObject _SortLockOff;

	[SerializeField] TextMeshProUGUI _GameType;
	[SerializeField] TextMeshProUGUI _TableName;
	[SerializeField] TextMeshProUGUI _RoundNum;
	[SerializeField] TextMeshProUGUI _HandsValue;
	[SerializeField] TextMeshProUGUI _DeckCount;
	[SerializeField] TextMeshProUGUI _HitterRounds;
	[SerializeField] AnimatedTextPro _HittersPot;
	[SerializeField] AnimatedTextPro _KillersPot;
	[SerializeField] Image _HittersPotIcon;
	[SerializeField] RectTransform _StatsPanel;

	[SerializeField] PlayerAvatar _HitterAvatar;
	[SerializeField] AnimatedTextPro _Coins;
	[SerializeField] ExpBar _ExpBar;

	[SerializeField] GameObject _ScoreContainer;
	[SerializeField] AnimatedTextPro _Score;
	[SerializeField] Button _MainMenu;

	[SerializeField] MegaJackpot _MegaJackpot;

	[SerializeField] GameObject[] _TutorialGuides;

	string[] _sortModes = new string[] { "SORT_BEST", "SORT_RANKS", "SORT_SUITS", "SORT_DEFAULT" };
	int _sortPointer = 0;
	bool _sortLocked = false;

	ResponseData _responseData = new ResponseData();
	TableActionEvent _onTableAction;
	SoundClipManager _soundClipManager;
	UserDataManager _userDataManager;
	GameDataManager _gameDataManager;
	FacebookManager _facebookManager;

	/// <summary>
	/// Link commonly used external managers
	/// </summary>
	void LinkExternalManagers()
	{
		if (_soundClipManager == null)
			{ _soundClipManager = SoundClipManager.Instance; }

		if (_userDataManager == null)
			{ _userDataManager = UserDataManager.Instance; }

		if (_gameDataManager == null)
			{ _gameDataManager = GameDataManager.Instance; }

		if (_facebookManager == null) 
			{ _facebookManager = FacebookManager.Instance; }
	}

    /// <summary>
    /// Retrieves a RectTransform anchor from the AnchorLibrary
    /// </summary>
    public RectTransform GetAnchor(string anchorKey)
    {
        return _AnchorLibrary.GetAnchorByKey(anchorKey);
    }

	/// <summary>
	/// Retrieves the position of a stackview anchor in screen coordinates
	/// </summary>
    public Vector2 GetAnchorAsScreenPos(string anchorKey)
	{
		RectTransform rect = _AnchorLibrary.GetAnchorByKey(anchorKey);
		// A null camera takes the world position as screen space, which matches a Screen Space -
		// Overlay canvas.
		return RectTransformUtility.WorldToScreenPoint(null, rect.transform.position);
	}

	/// <summary>
	/// Retrieves the avatar shown on a player's panel
	/// </summary>
	public PlayerAvatar GetPlayerAvatar(int player)
	{
		// Stays null for players outside 1 to 3.
		PlayerAvatar avatar = null;
		switch (player)
		{
			case 1:
				avatar = _P1HandPanel.GetPlayerAvatar();
				break;
			case 2:
				avatar = _P2HandPanel.GetPlayerAvatar();
				break;
			case 3:
				avatar = _P3HandPanel.GetPlayerAvatar();
				break;
		}
		return avatar;
	}

	/// <summary>
	/// Sends an event notification to the GameTable.
	/// </summary>
	void RaiseTableAction(Actions action, string data="")
	{
		// One shared ResponseData is refilled on every call, so a listener that keeps the
		// reference will see it overwritten by the next action.
		_responseData.Reset();
		_responseData.Action = action;
		_responseData.Data = data;
		// The event is created only in InitTable, so raising an action before InitTable has run
		// throws a NullReferenceException.
		_onTableAction.Invoke(_responseData);
	}

	/// <summary>
	/// Processes button press actions
	/// </summary>
	public void OnTableAction(string tableAction)
	{
		// Unknown strings are logged and raise no action.
		bool relayer = true;
		Actions action = Actions.INIT;
		switch (tableAction)
		{

			case "FIGHT":
				action = Actions.CALL_FIGHT;
				break;

			case "TONGITS":
				action = Actions.CALL_TONGITS;
				break;

			// QUIT and LOBBY both raise GO_LOBBY.
			case "QUIT":
			case "LOBBY":
				action = Actions.GO_LOBBY;
				break;

			case "LOGOUT":
				action = Actions.LOGOUT;
				break;

			case "EXIT":
				action = Actions.EXIT_GAME;
				break;

			case "FORCE_QUIT_BATTLE":
				action = Actions.FORCE_QUIT_BATTLE;
				break;

			case "SEND_REPORT":
				action = Actions.SEND_REPORT;
				break;

			case "APP_SETTINGS":
				action = Actions.APP_SETTINGS;
				break;

			case "GAME_SETTINGS":
				action = Actions.GAME_SETTINGS;
				break;

			case "GAME_HELP":
				action = Actions.GAME_HELP;
				break;

			case "VIEW_DUMP":
				action = Actions.VIEW_DUMP;
				break;

			case "BUY_CHIPS":
				action = Actions.BUY_CHIPS;
				break;

			case "BUY_GOLD":
				action = Actions.BUY_GOLD;
				break;

			case "VIEW_ACHIEVEMENTS":
				action = Actions.VIEW_ACHIEVEMENTS;
				break;

			default:
				TraceLog("Unhandled TableAction: " + tableAction);
				relayer = false;
				break;
		}

		if (relayer)
		{
			RaiseTableAction(action);
		}
	}

	/// <summary>
	/// Sorts the hand on P1's panel by the given sort mode
	/// </summary>
	public void SortP1Hand(string sortMode)
	{
		bool relayer = true;
		Actions action = Actions.INIT;
		// The locker is shown even for an unknown mode. The re-enable is found by method name, so
		// renaming EnableSortButtons would leave the buttons locked. Half a second after every
		// sort it also raises a lock event.
		_SortLocker.SetActive(true);
		Invoke("EnableSortButtons", 0.5f);

		switch (sortMode)
		{
			case "SORT_BEST":
				action = Actions.SORT_BEST;
				break;

			case "SORT_RANKS":
				action = Actions.SORT_RANKS;
				break;

			case "SORT_SUITS":
				action = Actions.SORT_SUITS;
				break;

			case "SORT_DEFAULT":
				action = Actions.SORT_DEFAULT;
				break;

			default:
				TraceLog("Unhandled SortP1Hand: " + sortMode);
				relayer = false;
				break;
		}

		if (relayer)
		{
			RaiseTableAction(action);
		}
	}

	/// <summary>
	/// Processes touch panel events
	/// </summary>
	public void OnTouchPanel(string panel)
	{
		string panelName = panel;

		// CHOW and DUMP both report the dump panel. Other names are relayed as given.
		if (panel == "CHOW" || panel == "DUMP") { panelName = PANEL_DUMP; }
		else if (panel == "P1DROP")             { panelName = PANEL_P1DROP; }

		RaiseTableAction(Actions.PANEL_TOUCHED, panelName);
	}

	/// <summary>
	/// Respond to an turn timer expiration event
	/// </summary>
	public void OnTimerExpired()
	{
		RaiseTableAction(Actions.PANEL_EXPIRED);
	}

	/// <summary>
	/// Responds to view Player information
	/// </summary>
	public void OnViewProfile(string player)
	{
		// Any other value still raises an event, with Action left at INIT.
		Actions action = Actions.INIT;
		switch (player)
		{
			case "P1":
				action = Actions.VIEW_PROFILE_P1;
				break;
			case "P2":
				action = Actions.VIEW_PROFILE_P2;
				// Only opponent profiles count as tapped. Viewing P1 leaves the hint in place.
				AppPrefs.SetInt("OpponentTapped", 1);
				break;
			case "P3":
				action = Actions.VIEW_PROFILE_P3;
				AppPrefs.SetInt("OpponentTapped", 1);
				break;
		}

		RaiseTableAction(action);
	}

	public void UpdateHandsValue(int value)
	{
		_HandsValue.text = value.ToString();
	}

	public void UpdateDeckCount(int value)
	{
		_DeckCount.text = value.ToString();
	}

	public void UpdateHittersPot(float fromValue, float toValue, int betAmount, bool animate=true)
	{
		_HittersPot.UpdateValue(fromValue, toValue, animate);
		// Rounds is toValue divided by betAmount, then by 3, rounded and grouped by "N0". For
		// example, 900 with a bet of 100 gives "3".
		_HitterRounds.text = "<#868686>Rounds:</color> <size=120%> " + ((toValue / betAmount) / 3f).ToString("N0") + "</size>";
	}

	public void UpdateKillersPot(float fromValue, float toValue, bool animate = true)
	{
		_KillersPot.UpdateValue(fromValue, toValue, animate);
	}

	public void UpdatePlayerChips(int player, float fromValue, float toValue)
	{
		// Animates only when the value changes.
		bool animate = (fromValue != toValue) ? true : false;
		switch (player)
		{
			case 1:
				_P1HandPanel.UpdateChips(fromValue, toValue, animate);
				break;
			case 2:
				_P2HandPanel.UpdateChips(fromValue, toValue, animate);
				break;
			case 3:
				_P3HandPanel.UpdateChips(fromValue, toValue, animate);
				break;
		}
	}

	public void UpdatePlayerCoins(float fromValue, float toValue)
	{
		bool animate = (fromValue != toValue) ? true : false;
		_Coins.UpdateValue(fromValue, toValue, animate);
		// The profile's currency is overwritten with the new value, truncated toward zero, so
		// 1234.9 is stored as 1234.
		_userDataManager.GetUserProfile().GetUserStats().GameCurrency = (long)toValue;
	}

	public void UpdatePlayerBuyinChips(int player, float fromValue, float toValue)
	{
		switch (player)
		{
			case 1:
				_P1HandPanel.UpdateBuyinChips(fromValue, toValue);
				break;
			case 2:
				_P2HandPanel.UpdateBuyinChips(fromValue, toValue);
				break;
			case 3:
				_P3HandPanel.UpdateBuyinChips(fromValue, toValue);
				break;
		}
	}

	public void UpdatePlayerChipsWon(int player, float fromValue, float toValue)
	{
		switch (player)
		{
			case 1:
				_P1HandPanel.UpdateChipsWon(fromValue, toValue);
				break;
			case 2:
				_P2HandPanel.UpdateChipsWon(fromValue, toValue);
				break;
			case 3:
				_P3HandPanel.UpdateChipsWon(fromValue, toValue);
				break;
		}
	}

	public void UpdatePlayerRoundsWon(int player, float value)
	{
		switch (player)
		{
			case 1:
				_P1HandPanel.UpdateRoundsWon(value);
				break;
			case 2:
				_P2HandPanel.UpdateRoundsWon(value);
				break;
			case 3:
				_P3HandPanel.UpdateRoundsWon(value);
				break;
		}
	}

	public void RefreshPlayerStats(bool isTournament)
	{
		UserStats stats = _userDataManager.GetUserProfile().GetUserStats();
		// From and to are the same, so the value is shown without counting.
		_Coins.UpdateValue(stats.GameCurrency, stats.GameCurrency, false);

		// Exp bar
		var nextLevel = _gameDataManager.GetNextExpLevel(stats.ExpLevel);
		// With no next level, the exp bar keeps its previous state.
		if (nextLevel != null)
		{
			_ExpBar.UpdateExp(stats.ExpLevel, nextLevel.LevelId, stats.ExpValue, nextLevel.RequiredPoints, _gameDataManager.GetExpProgress(stats.ExpLevel, stats.ExpValue), true);
		}
		_ScoreContainer.SetActive(isTournament);
		if (isTournament)
		{
			_Score.UpdateValue(stats.GameTokens, stats.GameTokens, false);
		}
	}

	/// <summary>
	/// Initialize table defaults
	/// </summary>
	public void InitTable(UnityAction<ResponseData> onTableAction)
	{
		LinkExternalManagers();

		// The listener is attached only on the first call. Later calls keep the first callback and
		// ignore the one passed in. If the first call passes null, actions are raised with no
		// listener.
		if (_onTableAction == null)
		{
			_onTableAction = new TableActionEvent();
			if (onTableAction != null)
			{
				_onTableAction.RemoveAllListeners();
				_onTableAction.AddListener(onTableAction);
			}
		}

		_P1HandPanel.Reset();
		_P2HandPanel.Reset();
		_P3HandPanel.Reset();
		
		// A single space is passed instead of an empty string because SetTableInfo skips empty
		// strings and would leave the previous table's type and name on screen.
		SetTableInfo(0, " ", " ");
		_HandsValue.text = "0";
		_DeckCount.text = "0";

		_HitterAvatar.Reset();
		UpdateHittersPot(0f, 0f, 0, false);
		UpdateKillersPot(0f, 0f, false);

		ShowDeckAndDumpPanel(false);

		// Only SORT_LEFT and SORT_RIGHT move _sortPointer, so this redraws the icon for the
		// current pointer rather than resetting it to SORT_BEST.
		SetSortMode(_sortModes[0]);
		// This reloads the saved lock state, which is locked when nothing has been stored, and
		// raises a SORT_LOCKED or SORT_UNLOCKED event.
		EnableSortButtons();
		_ExitGameMenu.SetActive(true);
	}

	/// <summary>
	/// Updates the table info panel
	/// </summary>
	public void SetTableInfo(int roundNum=0, string gameType="", string tableName="")
	{
		_MainMenu.interactable = true;
		// An empty gameType leaves the shown type and the jackpot visibility as they were.
		// Practice and tutorial are found by a case-insensitive substring match.
		if (gameType != string.Empty)
		{
			_GameType.text = gameType;
			if (gameType.ToUpper().IndexOf("PRACTICE") >= 0 || gameType.ToUpper().IndexOf("TUTORIAL") >= 0)
			{
				_MainMenu.interactable = false;
				_MegaJackpot.Hide();
			}
			else if (!_SystemMaintenance.activeInHierarchy)
			{
				_MegaJackpot.Show();
			}
			else
			{
				_MegaJackpot.Hide();
			}
		}

		if (tableName != string.Empty) { _TableName.text = tableName; }

		// interactable is set to true at the top of every call, so a call with an empty gameType
		// enables the menu and its hints again even after a practice table.
		if (_MainMenu.interactable == true)
		{
			// The hint appears until the player has tapped an opponent's profile once.
			// OnViewProfile records that tap.
			_TapOpponentProfile.SetActive(AppPrefs.GetInt("OpponentTapped", 0) == 0);
			_FacebookLogoutMenu.SetActive(_facebookManager.IsLoggedIn());
		}
		else
		{
			_TapOpponentProfile.SetActive(false);
			_FacebookLogoutMenu.SetActive(false);
		}
		_RoundNum.text = roundNum.ToString();
	}


	/// <summary>
	/// Set the view with the player avatars when multiple player pictures used
	/// </summary>
	public void  SetAvatars(
		Sprite p1SpectatorPic, Sprite p1Pic, Sprite p2Pic, Sprite p3Pic, 
		string p1SpectatorName, string p1Name, string p2Name, string p3Name, 
		string p1SpectatorFbID, string p1FbID, string p2FbID, string p3FbID,
		Sprite p1CountryFlag, Sprite p2CountryFlag, Sprite p3CountryFlag)
	{
		SetPlayerAvatar(1, p1Pic, p1Name, p1FbID, p1CountryFlag);
		SetPlayerAvatar(2, p2Pic, p2Name, p2FbID, p2CountryFlag);
		SetPlayerAvatar(3, p3Pic, p3Name, p3FbID, p3CountryFlag);
	}

	/// <summary>
    /// Sets a player avatar.
	/// </summary>
    public void SetPlayerAvatar(int player, Sprite playerPic, string playerName = "", string facebookID = "", Sprite countryFlag = null)
	{
		switch (player)
		{
			case 1:
				_P1HandPanel.SetPlayerAvatar(playerPic, playerName, facebookID, countryFlag);
				break;
			case 2:
				_P2HandPanel.SetPlayerAvatar(playerPic, playerName, facebookID, countryFlag);
				break;
			case 3:
				_P3HandPanel.SetPlayerAvatar(playerPic, playerName, facebookID, countryFlag);
				break;
		}
	}

	/// <summary>
	/// SetChips icons on all player panels
	/// </summary>
	public void SetChipIcons(Sprite chipIcon)
	{
		_P1HandPanel.SetChipIcon(chipIcon);
		_P2HandPanel.SetChipIcon(chipIcon);
		_P3HandPanel.SetChipIcon(chipIcon);
	}

	/// <summary>
	/// Resets all player avatars
	/// </summary>
	public void ResetPlayerAvatars()
	{
		_P1HandPanel.Reset(false);
		_P2HandPanel.Reset(false);
		_P3HandPanel.Reset(false);
	}

	/// <summary>
	/// Sets the current hitter avatar
	/// </summary>
	public void SetHitterAvatar(int player)
	{
		PlayerAvatar avatar = null;
		switch (player)
		{
			case 1:
				avatar = _P1HandPanel.GetPlayerAvatar();
				break;
			case 2:
				avatar = _P2HandPanel.GetPlayerAvatar();
				break;
			case 3:
				avatar = _P3HandPanel.GetPlayerAvatar();
				break;
		}

		if (avatar != null)
		{
			// Only the picture and name are copied, with no Facebook ID or flag. A player outside
			// 1 to 3 clears the hitter.
			_HitterAvatar.SetPlayer(avatar.GetPlayerPic(), avatar.GetPlayerName(), string.Empty, null);
			_HitterGlow.SetActive(true);
		}
		else
		{
			_HitterAvatar.Reset();
			_HitterGlow.SetActive(false);
		}
	}


	/// <summary>
	/// SetChips icons on the hitter's pot
	/// </summary>
	public void SetHitterPotIcon(Sprite potIcon)
	{
		_HittersPotIcon.sprite = potIcon;
	}

	/// <summary>
	/// Toggles the current sort lock setting
	/// </summary>
	public void ToggleSortLock()
	{
		SetSortLock(!_sortLocked);
	}

	/// <summary>
	/// Sets the sort lock setting
	/// </summary>
	public void SetSortLock(bool locked)
	{
		SetSortLock(locked, true);
	}

	/// <summary>
	/// Sets the sort lock setting
	/// </summary>
	public void SetSortLock(bool locked, bool raiseEvent)
	{
		_SortLockOn.SetActive(locked);
		_SortLockOff.SetActive(!locked);
		_sortLocked = locked;
		// The lock is saved so that EnableSortButtons can restore it after each sort.
		AppPrefs.SetInt("TW-SortLocked", (locked) ? 1 : 0);

		if (raiseEvent)
		{
			RaiseTableAction(locked ? Actions.SORT_LOCKED : Actions.SORT_UNLOCKED);
		}
	}

	/// <summary>
	/// Rotates the sort buttons to the left/right either by user interaction
	/// or incoming network request
	/// </summary>
	public void RotateSortButtons(string sortMode)
	{
		SetSortMode(sortMode, true);
	}

	/// <summary>
	/// Reenables the sort buttons
	/// Restore lock status
	/// </summary>
	void EnableSortButtons()
	{
		_SortLocker.SetActive(false);
		SetSortLock(AppPrefs.GetInt("TW-SortLocked", 1) == 1);
	}

	/// <summary>
	/// Sors the hand shown on P1's panel.
	/// Optionally relay command to the server.
	/// </summary>
	void SetSortMode(string sortMode, bool relayCommand = false)
	{
		// While locked, SORT_LEFT and SORT_RIGHT do not move the pointer, but the icon is still
		// redrawn and, if asked, the current mode is still relayed. Rotation wraps: left from 0
		// gives 3, right from 3 gives 0.
		if (!_sortLocked)
		{
			if (sortMode == "SORT_LEFT")
			{
				_sortPointer--;
				if (_sortPointer < 0) { _sortPointer = _sortModes.Length - 1; }
			}
			else if (sortMode == "SORT_RIGHT")
			{
				_sortPointer++;
				if (_sortPointer > (_sortModes.Length - 1)) { _sortPointer = 0; }
			}
		}

		_SortBest.SetActive(false);
		_SortRanks.SetActive(false);
		_SortSuits.SetActive(false);
		_SortDefault.SetActive(false);

		switch (_sortModes[_sortPointer])
		{
			case "SORT_BEST":
				_SortBest.SetActive(true);
				break;
			case "SORT_RANKS":
				_SortRanks.SetActive(true);
				break;
			case "SORT_SUITS":
				_SortSuits.SetActive(true);
				break;
			case "SORT_DEFAULT":
				_SortDefault.SetActive(true);
				break;
		}

		if (relayCommand)
		{
			// Relaying goes through SortP1Hand, which shows the sort locker again and schedules
			// EnableSortButtons.
			SortP1Hand(_sortModes[_sortPointer]);
		}
	}

	/// <summary>
	/// Shows the deck and dump panels
	/// </summary>
	public void ShowDeckAndDumpPanel(bool show = true)
	{
		_DumpPanel.ShowPanel(show);
		_DeckPanel.ShowPanel(show);
	}

	/// <summary>
	/// Shows the deck guide panel
	/// </summary>
	public void ShowDeckGuides(bool show = true, string guideText="")
	{
		_DeckPanel.ShowGuides(show, guideText);
	}

	/// <summary>
	/// Shows the dump guide panel
	/// </summary>
	public void ShowDumpGuides(bool show = true, string guideText="", bool showGlow = true)
	{
		_DumpPanel.ShowGuides(show, guideText, showGlow);
	}

	/// <summary>
	/// Displays the table ready to play
	/// </summary>
	public void SetTablePanels(bool show=true)
	{
		_CenterPanel.SetActive(show);
		_P1HandsArea.SetActive(show);
		_P2HandPanel.gameObject.SetActive(show);
		_P3HandPanel.gameObject.SetActive(show);
		_P1DropPanel.gameObject.SetActive(show);
		_P2DropPanel.gameObject.SetActive(show);
		_P3DropPanel.gameObject.SetActive(show);
		_TableInfoPanel.gameObject.SetActive(show);
	}

    /// <summary>
    /// Displays the game tokens pot panel
    /// </summary>
    public void SetGamePotPanel(bool show = true)
	{
		_GamePotPanel.SetActive(show);
	}

	/// <summary>
	/// Show killing player panels
	/// </summary>
	public void ShowKillersPanel(bool show = true)
	{
		_KillersPanel.SetActive(show);
	}

	/// <summary>
	/// Show the buyin chips for all players
	/// </summary>
	public void ShowBuyinChips(bool show = true)
	{
		_P1HandPanel.SetBuyinChips(show);
		_P2HandPanel.SetBuyinChips(show);
		_P3HandPanel.SetBuyinChips(show);
    }

	/// <summary>
	/// Set maintenance teamplte
	/// </summary>
	public void SetSystemMaintenance(bool show=true)
	{
		_SystemMaintenance.SetActive(show);
		if (show)
		{
			_MegaJackpot.Hide();
		}
	}

	/// <summary>
	/// Hide mega jackpots
	/// </summary>
	public void HideJackpots()
	{
		_MegaJackpot.Hide();
	}

	/// <summary>
	/// Sets the status of the in-game control panels
	/// </summary>
	public void SetGameControls(bool show = true)
	{
		_GameControls.SetActive(show);
		// The table lock is always the inverse of the controls, so hiding the controls blocks
		// touches on the table.
		SetGameTableLock(!show);

		SetGamePotPanel(show);
		SetSortPanel(show);
		SetP1ControlPanel(show);
	}

    /// <summary>
    /// Display Sort panel
    /// </summary>
    public void SetSortPanel(bool show = true)
	{
		_SortPanel.SetActive(show);
	}

    /// <summary>
    /// Display Player's control panel
    /// </summary>
    public void SetP1ControlPanel(bool show = true)
	{
		_P1ControlPanel.SetActive(show);
	}

	/// <summary>
	/// Display dashboard
	/// </summary>
	public void SetDashboard(bool show = true)
	{
		_Dashboard.SetActive(show);
	}

	/// <summary>
	/// Show a overlaying glass panel to sandwich between the table and menu bar
	/// Prevents spurious touches on the GameTable when menu is showing
	/// </summary>
	public void SetGameTableLock(bool lockGameTable = true)
	{
		_TableLock.SetActive(lockGameTable);
	}

	/// <summary>
	/// Toggles the glow on the fight button
	/// </summary>
	public void SetFightGlow(bool show=true)
	{
		_FightGlow.SetActive(show);
	}

	/// <summary>
	/// Toggles the glow on the tongits button
	/// </summary>
	public void SetTongitsGlow(bool show = true)
	{
		_TongitsGlow.SetActive(show);
	}

	/// <summary>
	/// Mark which player is currently up to play
	/// A playing sound only applies on the first td for live checks
	/// because ie turn timer is checked periodically!
	/// </summary>
	public void SetPlayerTurn(int player, int turnTimer=-1, bool isTutorial = false, bool playSound=true)
	{
		// Clear all panels
		_P1HandPanel.SetTurn(false, -1);
		_P2HandPanel.SetTurn(false, -1);
		_P3HandPanel.SetTurn(false, -1);
        
		// Toggle off view dump by default, player will turn on as needed
		SetViewDumpIcon(false);

		// Activate panel for hilight
		switch (player)
		{
			// With a player outside 1 to 3, every panel stays cleared and the dump icon stays
			// hidden.
			case 1:
				if (playSound)
				{
					_soundClipManager.PlaySound("TURN_PLAYER_A", 0f);
					_soundClipManager.PlaySound("TURN_PLAYER_B", 0.3f);
				}
				_P1HandPanel.SetTurn(true, turnTimer);
                // The view-dump icon is shown only on P1's turn outside the tutorial.
                if (!isTutorial)
				{
					SetViewDumpIcon(true);
				}
                break;
			case 2:
				if (playSound)
				{
					_soundClipManager.PlaySound("TURN_ENEMY", 0f);
				}
				_P2HandPanel.SetTurn(true, turnTimer);
				break;
			case 3:
				if (playSound)
				{
					_soundClipManager.PlaySound("TURN_ENEMY", 0f);
				}
				_P3HandPanel.SetTurn(true, turnTimer);
				break;
		}
	}

    /// <summary>
    /// Clears all turn timers
    /// </summary>
    public void ClearTurnTimer()
	{
		_P1HandPanel.ClearTurnTimer();
		_P2HandPanel.ClearTurnTimer();
		_P3HandPanel.ClearTurnTimer();
	}

	/// <summary>
	/// Set dump icon visibility
	/// </summary>
	public void SetViewDumpIcon(bool show = true)
	{
		_ViewDump.SetActive(show);
	}

	/// <summary>
	/// Toggles the tutorial guide panel to display
	/// </summary>
	public void ShowTutorialGuide(TutorialIndicators tutorialIndex, bool hideOthers=true)
	{
		if (hideOthers)
		{
			HideTutorialGuides();
		}

		// Guides are indexed by the enum's order, so the array must follow TutorialIndicators. An
		// index beyond the array is ignored.
		if ((int)tutorialIndex < _TutorialGuides.Length)
		{
			_TutorialGuides[(int)tutorialIndex].SetActive(true);
		}
	}

	/// <summary>
	/// Turns off all Tutorial Guide panels
	/// </summary>
	public void HideTutorialGuides()
	{
		// Every entry in the array must be assigned, or this throws.
		foreach (GameObject item in _TutorialGuides)
		{
			item.SetActive(false);
		}
	}

}
