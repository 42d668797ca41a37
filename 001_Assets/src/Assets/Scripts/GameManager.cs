/*
 * Drives a three-seat card table for the local user, who always sits in seat 1. ExecuteCmd turns
 * string commands and events from the UI into calls, and EVT_NEXT_ACTION carries a JSON GameAction
 * that OnNextAction parses and passes to a handler. Handlers animate through CardController and
 * TableController, update the shared GameState, and finish by calling ActionDone or ActionFailed
 * on the ActionExecutor so the next queued action can run. Local input becomes GameAction lists in
 * DoUserAction; these are queued here and relayed to the server unless the game is a practice
 * game, and without multiplayer GameLogic.PlayAI supplies the other seats' moves. When a round
 * ends, results and payouts are shown, then coroutines show notifications and bonuses one dialog
 * at a time before the game continues or quits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using com.mirifen.fw.core;
using com.mirifen.fw.core.facebook;
using com.mirifen.fw.utilities;

public class GameManager : BaseGameManager
{
    /// <summary>
    /// Scene components assigned in the inspector and driven by every handler below; none of them
    /// is created or looked up in code.
    /// </summary>
    [SerializeField] private AppFramework _AppFramework;
    [SerializeField] private CardController _CardController;
    [SerializeField] private TableController _TableController;
    [SerializeField] private CurtainController _CurtainController;
    [SerializeField] private DialogPanelManager _DialogPanelManager;
    [SerializeField] private BubbleHUD _BubbleHUD;
    [SerializeField] private ActionExecutor _ActionExecutor;
    /// <summary>
    /// Spawner for particle effects, keyed by strings such as FIGHT_HIT, CHALLENGE and FOLD, and by
    /// the prefab key that arrives with CMD_SPAWN_FX.
    /// </summary>
    [SerializeField] private BasicIndexedSpawner _ParticleFxSpawner;
    [SerializeField] private ViewTable _ViewTable;
    /// <summary>
    /// OnViewTableTouchDown and OnViewTableTouchUp switch these two dialog objects off and on
    /// directly, which lets the user look at the table beneath the result or payout dialog.
    /// </summary>
    [SerializeField] private GameObject _ResultDialog;
    [SerializeField] private GameObject _PayoutDialog;

    /// <summary>
    /// Placeholder picture. Seat 1 always starts with it, and in multiplayer every seat does, until
    /// RefreshPlayerAvatars copies the pictures shown on the table avatars.
    /// </summary>
    public Sprite _DefaultPic;

    /// <summary>
    /// Tells QueueNotification what to do once no notification is left: continue to the next round,
    /// ask whether to quit, or unlock the lobby.
    /// </summary>
    public enum TransitionStates {SHOW_LOBBY, CONTINUE_GAME, QUIT_GAME}

    /// <summary>
    /// Number of continued rounds after which IsBreaktime returns true for a non-VIP user.
    /// OnContinueGame increments _roundsPlayed before the check, so with the default of 1 every
    /// check after a continued round qualifies and resets the counter to 0.
    /// </summary>
    [SerializeField] private int _BreaktimeRounds = 1;
    /// <summary>
    /// Only gates TraceMessage output; no game flow depends on it.
    /// </summary>
    [SerializeField] private bool _DebugEnabled = true;

    /// <summary>
    /// When true, SetPlayerAvatars passes the logged-in Facebook id as seat 1's avatar key; when
    /// false it passes an empty string.
    /// </summary>
    public bool _IsOnline {get; set;}
    private bool _isPlaying;
    /// <summary>
    /// When true, IsNormalPlayerTurn is false, so every local card action is refused, touching seat
    /// 1's panel does nothing, and another seat's fight skips the challenge dialog.
    /// </summary>
    private bool _isSpectator;
    /// <summary>
    /// True while the dump pile viewer is open. OnCardSelected ignores taps on dump cards while it
    /// is set, so browsing the dump cannot trigger a chow.
    /// </summary>
    private bool _isDumpViewed;
    /// <summary>
    /// Set once the waiting panel has been drawn, and cleared by SetCards when a multiplayer round
    /// begins. FadeInGameTable uses it to redraw the panel with no delay while players are already
    /// being awaited.
    /// </summary>
    private bool _isBattleWaiting;
    private bool _isMultiplayer;
    /// <summary>
    /// Set when the turn panel timer expires and cleared by the next SET_TURN. While it is set,
    /// IsNormalPlayerTurn is false, so the user cannot act for the rest of that turn.
    /// </summary>
    private bool _isPenalty;
    /// <summary>
    /// Passed unchanged to both waiting panels, together with the battle timer.
    /// </summary>
    private bool _overrideBattleTimer;
    /// <summary>
    /// Sidekick picked in OnSidekickUse and passed again to ShowSidekick. SetGame clears it, and so
    /// does the end of each seat-1 turn, so a choice lasts for one turn.
    /// </summary>
    private int  _selectedSidekickId;
    /// <summary>
    /// Rounds continued since the last break, used only by IsBreaktime. It is separate from
    /// _gameState.RoundsPlayed, which is the value shown in the table info.
    /// </summary>
    private int _roundsPlayed;
    /// <summary>
    /// Shared model for the current table. SetGameState swaps it without redrawing, and SetGame
    /// skips all table setup while it is null.
    /// </summary>
    private GameState _gameState;
    private SoundClipLibrary _soundClipLibrary;
    private SpriteLibrary _spriteLibrary;
    /// <summary>
    /// Step to take once the notification queue is empty. ProcessGameNotifications stores it so
    /// that OnNotificationComplete and ShowJackpotWinner can re-queue toward the same target after
    /// each dialog.
    /// </summary>
    private TransitionStates _transitionState;
    /// <summary>
    /// Last list loaded by QueueNotification. OnNotificationComplete reads its count before
    /// re-queuing, and that count picks the delay.
    /// </summary>
    private List<UserNotification> _userNotifications;

    private void Awake ()
    {
        // InitObject runs in Awake so the libraries, the notification list and an empty GameState
        // exist before any Start method or command uses them.
        InitObject();
    }

    protected override void InitObject()
    {
        _soundClipLibrary = GetComponent<SoundClipLibrary>();
        // The sprite library is shared with AppFramework. SetPlayerAvatars and
        // RefreshPlayerAvatars write its P1, P2 and P3 keys, which the result, payout and other
        // dialogs read.
        _spriteLibrary = _AppFramework.GetSpriteLibrary();
        _userNotifications = new List<UserNotification>();
        _gameState = new GameState();
        _roundsPlayed = 0;
    }

    /// <summary>
    /// Starts a table without the waiting panel. WaitForPlayers also starts the executor, but
    /// passes _gameState.ServerActionPtr as the first argument where this passes 0.
    /// </summary>
    public override void StartGame ()
    {
        FadeInGameTable();
        _ActionExecutor.StartExecution(0, 1.0f);
    }

    public override void PauseGame ()
    {
    }

    /// <summary>
    /// Ends play without touching the cards or dialogs: guides and the turn timer are cleared, the
    /// flags reset, and the executor stops, so no queued action runs until StartExecution is called
    /// again. FadeInGameTable, GetEndGameResult, OnGameOverAction and CloseGameTable all rely on
    /// this.
    /// </summary>
    public override void StopGame ()
    {
        _TableController.ShowDeckGuides(false);
        _TableController.ShowDumpGuides(false);
        _TableController.ClearTurnTimer();
        _isPlaying = false;
        _isDumpViewed = false;
        _ActionExecutor.StopExecution();
    }

    /// <summary>
    /// Routes UI commands by exact string; an unmatched string falls through to default and does
    /// nothing. Cases that use Convert.ToInt32 throw FormatException on a non-numeric parameter and
    /// receive 0 for a null one.
    /// </summary>
    public override void ExecuteCmd(string cmd, string serializedParams)
    {
        switch (cmd)
        {
            case "EVT_NEXT_ACTION":
                OnNextAction(serializedParams);
            break;
            case "CMD_SORT_DEFAULT":
                _CardController.SortDefault();
            break;
            case "CMD_SORT_RANKS":
                _CardController.SortRanks();
            break;
            case "CMD_SORT_SUITS":
                _CardController.SortSuits();
            break;
            case "CMD_SORT_BEST":
                _CardController.SortBest();
            break;
            case "CMD_CALL_FIGHT":
            case "CMD_CALL_TONGITS":
            case "CMD_GO_LOBBY":
                OnTablePanelAction(cmd);
            break;
            case "CMD_EXIT_GAME":
                OnTablePanelAction(cmd);
            break;
            case "CMD_FORCE_QUIT":
                // Force quit skips the confirmation dialog, the ads and the wait for the fade that
                // OnConfirmQuit and AnimateQuitGame add to a normal quit.
                CloseGameTable();
                _AppFramework.QuitGame();
            break;
            case "CMD_VIEW_DUMP":
                OnViewDump();
            break;
            case "CMD_GAME_SETTINGS":
                OnGameSettings();
            break;
            case "CMD_GAME_HELP":
                OnGameHelp();
            break;
            case "EVT_PANEL_TOUCHED":
                OnTablePanelTouched(serializedParams);
            break;
            case "EVT_PANEL_EXPIRED":
                OnTablePanelExpired();
            break;
            case "CMD_VIEW_P1":
                OnViewProfile(1);
            break;
            case "CMD_VIEW_P2":
                OnViewProfile(2);
            break;
            case "CMD_VIEW_P3":
                OnViewProfile(3);
            break;
            case "CMD_VIEW_ACHIEVEMENTS":
                // Achievements are seat 1's own profile, opened at page 4.
                OnViewProfile(1, 4);
            break;
            // The shop tab is chosen by number: 1 here for chips, and 2 below for gold.
            case "CMD_BUY_CHIPS":
                _AppFramework.OnGameShopClick(1);
            break;
            case "CMD_BUY_GOLD":
                _AppFramework.OnGameShopClick(2);
            break;
            case "CMD_UPDATE_THV":
                _TableController.UpdateHandsValue(Convert.ToInt32(serializedParams));
            break;
            case "CMD_UPDATE_DECK_COUNT":
                _TableController.UpdateDeckCount(Convert.ToInt32(serializedParams));
            break;
            case "CMD_SPAWN_FX":
                OnSpawnFX(serializedParams);
            break;
            case "EVT_DEAL_COMPLETE":
                OnDealComplete();
            break;
            case "EVT_CARD_SELECTED":
                OnCardSelected(Convert.ToInt32(serializedParams));
            break;
            // All five card-animation completions share one handler, which tells a dump apart from
            // the others by this command string.
            case "EVT_PICK_COMPLETE":
            case "EVT_DROP_COMPLETE":
            case "EVT_CHOW_COMPLETE":
            case "EVT_SAPAW_COMPLETE":
            case "EVT_DUMP_COMPLETE":
                OnCardActionComplete(cmd);
            break;
            case "EVT_USER_FOLD":
                OnUserChallenge(false);
            break;
            case "EVT_USER_CHALLENGE":
                OnUserChallenge(true);
            break;
            case "EVT_USER_FIGHT":
                // The fight button event goes straight to DoUserAction. CMD_CALL_FIGHT instead
                // goes through RaiseFight, which checks eligibility and, outside practice games,
                // opens the sidekick dialog first.
                DoUserAction(GameAction.GameActions.FIGHT, -1);
            break;
            case "EVT_USER_SIDEKICK":
                OnSidekickCall();
            break;
            case "EVT_SIDEKICK_USE":
                OnSidekickUse(serializedParams);
            break;
            case "EVT_CONTINUE_GAME":
                OnContinueGame();
            break;
            case "EVT_QUIT_GAME":
                OnQuitGame();
            break;
            case "EVT_VIEW_PAYOUT":
                OnViewPayout();
            break;
            case "EVT_VIEW_RESULT":
                OnViewResult();
            break;
            case "EVT_VIEW_PROFILE":
                _AppFramework.FetchProfile(serializedParams);
            break;
            case "EVT_CLOSE_DUMP":
                OnCloseDump();
            break;
            case "EVT_NOTIFICATION_COMPLETE":
                OnNotificationComplete(serializedParams);
            break;
            case "EVT_NOTIFICATION_SHARE":
                OnNotificationShare(serializedParams);
            break;
            case "EVT_BONUS_COMPLETE":
                OnBonusComplete(serializedParams);
            break;
            case "EVT_BONUS_SHARE":
                OnBonusShare(serializedParams);
            break;
            case "EVT_SHOP_SELECT":
                _AppFramework.OnShopProductSelect(Convert.ToInt32(serializedParams));
            break;
            case "EVT_QUICK_BUY":
                _AppFramework.OnShopProductSelect(Convert.ToInt32(serializedParams), true);
            break;
            case "EVT_VOUCHER_REDEEM":
                _AppFramework.OnVoucherRedeem(serializedParams);
            break;

            default:
                break;
        }
    }

	/// <summary>
	/// No parameters are read or written through this interface; GetParams below returns an empty
	/// string.
	/// </summary>
	public override void SetParams(string serializedParams)
	{
	}

	public override string GetParams()
	{
		return string.Empty;
	}

    /// <summary>
    /// Log output is tagged with this object's name.
    /// </summary>
    private void TraceMessage(string message)
    {
        if (_DebugEnabled)
        {
            AppDebug.Log(message, transform.name);
        }
    }

    //
    // Public Methods
    //

    public void FadeInGameTable(bool waitForPlayers = false, int battleTimer = 0, string battleMessage = "", bool overrideTimer = false)
    {
        // A table that is already in play is stopped first, so guides, the turn timer and the
        // executor from the previous session are cleared before SetGame redraws from _gameState.
        if (_isPlaying)
        {
            StopGame();
        }

        // SetGame locks the screen. The waiting path below lifts that lock, and otherwise it is
        // lifted later when the cards are flipped.
        SetGame();
        _isPlaying = true;
        _isDumpViewed = false;
        _CurtainController.HideFader(true);
        _CurtainController.HideLoader(true);
        
        // Online entry. Dialogs are closed and the screen unlocked so the waiting panel that
        // WaitForPlayers draws can be used.
        if (waitForPlayers)
        {
            _TableController.HideBattleWait(false);
            _TableController.HideFriendsWait(false);
            _DialogPanelManager.CloseAllDialogs();
            UnlockScreen();

            // Only a positive timer and a non-empty message replace what _gameState already holds;
            // 0 and an empty string keep the stored values.
            if (battleTimer > 0)
            {
                _gameState.BattleTimer = battleTimer;
            }

            if (battleMessage != string.Empty)
            {
                _gameState.BattleMessage = battleMessage;
            }

            _overrideBattleTimer = overrideTimer;
            // Invoked by method name. The first call waits 0.5 s; once _isBattleWaiting is set,
            // later calls redraw the panel at once.
            Invoke("WaitForPlayers", ((_isBattleWaiting) ? 0.0f : 0.5f));
        }
    }

    /// <summary>
    /// Draws the waiting panel from the three seat states and starts the executor so the server's
    /// actions resume. If the local account holds no seat, the seat states are patched for display
    /// first.
    /// </summary>
    private void WaitForPlayers()
    {
        PlayerState p1State = _gameState.P1State;
        PlayerState p2State = _gameState.P2State;
        PlayerState p3State = _gameState.P3State;
        string acctId = UserDataManager.Instance.GetUserProfile().AcctId;

        // Example: when all three seats are taken by others, the user waits for the next round and
        // NPC seats show as seated but disconnected. Otherwise the user is drawn into seat 1 and
        // seats 2 and 3 are shown empty.
        if (!_gameState.IsPlayerSeated(acctId))
        {
            if (p1State.IsSeated && p2State.IsSeated && p3State.IsSeated)
            {
                _gameState.BattleMessage = "Joining next round";
                OverrideNpcState(p1State, p2State, p3State);
            }
            else
            {
                OverridePlayerState(p1State, p2State, p3State);
            }
        }
        
        if (_gameState.GameSetting.GameMode == GameSettings.GameModes.FRIENDS)
        {
            // Friends tables also receive account ids, the game settings, a flag for whether seat
            // 1's SeatId is 1, and the chat panel; other modes get the plain battle wait panel.
            _TableController.ShowFriendsWait
                    (
                        _spriteLibrary,
                        
                        p1State.AcctId, p2State.AcctId, p3State.AcctId,
                        p1State.Avatar, p2State.Avatar, p3State.Avatar,
                        p1State.Name, p2State.Name, p3State.Name,
                        p1State.Chips, p2State.Chips, p3State.Chips,
                        
                        _gameState.GetPlayerConnectionStatus(1),
                        _gameState.GetPlayerConnectionStatus(2),
                        _gameState.GetPlayerConnectionStatus(3),
                        
                        p1State.IsSeated ? p1State.GetCountryFlagKey() : string.Empty,
                        p2State.IsSeated ? p2State.GetCountryFlagKey() : string.Empty,
                        p3State.IsSeated ? p3State.GetCountryFlagKey() : string.Empty,
                        
                        _gameState.BattleTimer,
                        _gameState.BattleMessage,
                        _gameState.GameSetting,
                        (_gameState.GetPlayerState(1).SeatId == 1),
                        _overrideBattleTimer
                    );

            ChatManager.Instance.ShowChatPanel(_spriteLibrary);
        }
        else
        {
            _TableController.ShowBattleWait
                    (
                        _spriteLibrary,
                        
                        p1State.Avatar, p2State.Avatar, p3State.Avatar,
                        p1State.Name, p2State.Name, p3State.Name,
                        p1State.Chips, p2State.Chips, p3State.Chips,
                        
                        _gameState.GetPlayerConnectionStatus(1),
                        _gameState.GetPlayerConnectionStatus(2),
                        _gameState.GetPlayerConnectionStatus(3),
                        
                        p1State.IsSeated ? p1State.GetCountryFlagKey() : string.Empty,
                        p2State.IsSeated ? p2State.GetCountryFlagKey() : string.Empty,
                        p3State.IsSeated ? p3State.GetCountryFlagKey() : string.Empty,
                        
                        _gameState.BattleTimer,
                        _gameState.BattleMessage,
                        _overrideBattleTimer
                    );
        }

        // The flag lets a later FadeInGameTable redraw without delay. The executor starts from the
        // server's action pointer rather than from 0.
        _isBattleWaiting = true;
        _ActionExecutor.StartExecution(_gameState.ServerActionPtr, 0.0f);
    }

    /// <summary>
    /// Writes the local profile into seat 1 and blanks the name, avatar, chips and country of seats
    /// 2 and 3; the AcctId of seats 2 and 3 is left as it was.
    /// </summary>
    private void OverridePlayerState(PlayerState p1State, PlayerState p2State, PlayerState p3State)
    {
        UserProfile userProfile = UserDataManager.Instance.GetUserProfile();
        p1State.AcctId = userProfile.AcctId;
        p1State.Avatar = FacebookManager.Instance.LoggedInUser.FbID;
        p1State.Name = userProfile.FirstName;
        p1State.IsSeated = true;
        p1State.IsConnected = true;
        p1State.Chips = userProfile.GetUserStats().GameUnits;
        p1State.CountryCode = userProfile.ConnectionType;

        p2State.Avatar = string.Empty;
        p2State.Name = string.Empty;
        p2State.IsSeated = false;
        p2State.IsConnected = false;
        p2State.Chips = 0;
        p2State.CountryCode = string.Empty;

        p3State.Avatar = string.Empty;
        p3State.Name = string.Empty;
        p3State.IsSeated = false;
        p3State.IsConnected = false;
        p3State.Chips = 0;
        p3State.CountryCode = string.Empty;
    }

    /// <summary>
    /// Only NPC seats change: they show as seated but not connected, and human seats keep their
    /// state.
    /// </summary>
    private void OverrideNpcState(PlayerState p1State, PlayerState p2State, PlayerState p3State)
    {
        if (p1State.IsNpc)
        {
            p1State.IsSeated = true;
            p1State.IsConnected = false;
        }

        if (p2State.IsNpc)
        {
            p2State.IsSeated = true;
            p2State.IsConnected = false;
        }

        if (p3State.IsNpc)
        {
            p3State.IsSeated = true;
            p3State.IsConnected = false;
        }
    }

    /// <summary>
    /// Shows the fader, initialises the table and hides the card pile.
    /// </summary>
    public void InitTable()
    {
        _CurtainController.ShowFader(false, 1.0f);
        _TableController.InitTable();
        _CardController.ShowCardPile(false);
    }

    public void HideTableScreens()
    {
        _ViewTable.Hide();
    }

    public GameState GetGameState()
    {
        return _gameState;
    }

    /// <summary>
    /// Only replaces the reference. Nothing is redrawn until FadeInGameTable calls SetGame.
    /// </summary>
    public void SetGameState(GameState gameState)
    {
        _gameState = gameState;
    }

    /// <summary>
    /// Resets the per-round flags and draws every table widget from _gameState; a null state leaves
    /// the table as it is. _transitionState goes back to SHOW_LOBBY, which is the target
    /// QueueNotification uses unless a later call sets another.
    /// </summary>
    private void SetGame()
    {
        if (_gameState != null)
        {
            _transitionState = TransitionStates.SHOW_LOBBY;
            _TableController.SetTablePanels(true);
            LockScreen();

            GameSettings gameSetting = _gameState.GameSetting;
            _isMultiplayer = gameSetting.IsMultiplayerGame();
            _isPenalty = false;
            _selectedSidekickId = 0;
            SetPlayerAvatars();

            _TableController.SetTableInfo(_gameState.RoundsPlayed, gameSetting.GetGameMode(), _gameState.TableName);
            _TableController.SetPlayerTurn(0);
            _TableController.ShowKillersPanel(gameSetting.IsKillersGame());
            // Chips, chips won and buy-in counters receive equal from and to values, so each is
            // set to its stored amount with no change to animate.
            _TableController.UpdatePlayerChips(1, _gameState.P1State.Chips, _gameState.P1State.Chips);
            _TableController.UpdatePlayerChips(2, _gameState.P2State.Chips, _gameState.P2State.Chips);
            _TableController.UpdatePlayerChips(3, _gameState.P3State.Chips, _gameState.P3State.Chips);

            _TableController.UpdatePlayerChipsWon(1, _gameState.P1State.ChipsWon, _gameState.P1State.ChipsWon);
            _TableController.UpdatePlayerChipsWon(2, _gameState.P2State.ChipsWon, _gameState.P2State.ChipsWon);
            _TableController.UpdatePlayerChipsWon(3, _gameState.P3State.ChipsWon, _gameState.P3State.ChipsWon);

            _TableController.UpdatePlayerRoundsWon(1, _gameState.P1State.RoundsWon);
            _TableController.UpdatePlayerRoundsWon(2, _gameState.P2State.RoundsWon);
            _TableController.UpdatePlayerRoundsWon(3, _gameState.P3State.RoundsWon);

            // Buy-in chips exist only in multiplayer. Single-player seats pay their bets straight
            // from Chips in DeductBets.
            _TableController.ShowBuyinChips(_isMultiplayer);
            if (_isMultiplayer)
            {
                _TableController.UpdatePlayerBuyinChips(1, _gameState.P1State.BuyinChips, _gameState.P1State.BuyinChips);
                _TableController.UpdatePlayerBuyinChips(2, _gameState.P2State.BuyinChips, _gameState.P2State.BuyinChips);
                _TableController.UpdatePlayerBuyinChips(3, _gameState.P3State.BuyinChips, _gameState.P3State.BuyinChips);
            }

            // Pots are drawn with the same false flag that UpdateHittersPot and UpdateKillersPot
            // pass for a non-positive change, and no chips are bubbled here.
            _TableController.UpdateHittersPot(_gameState.HitterPot, _gameState.HitterPot, _gameState.GameSetting.BetAmount, false);
            _TableController.UpdateKillersPot(_gameState.KillerPot, _gameState.KillerPot, false);
            _TableController.RefreshPlayerStats();
            _TableController.SetHitterAvatar(_gameState.HitterId);
            _TableController.SetGameControls(true);
            _TableController.ShowDeckAndDumpPanel(false);
            _TableController.ShowDeckGuides(false);
            _TableController.ShowDumpGuides(false);
            _TableController.UpdateHandsValue(0);

            _CardController.SetAnchors();
            _CardController.ForceIdle();
            _CardController.ShowCardPile(false);
            _ViewTable.Hide();

            _CurtainController.HideMascotExpressions();
            _BubbleHUD.SetAnchors();

            // The chat panel is kept only in friends mode.
            if (gameSetting.GameMode != GameSettings.GameModes.FRIENDS)
            {
                ChatManager.Instance.HideChatPanel();
            }
        }
    }

    /// <summary>
    /// Fills the sprite-library keys P1-P3 and the table avatars. Multiplayer uses the placeholder
    /// picture and the names from the seat states. Single-player looks opponents up in
    /// GameOpponents by AcctId converted to an integer, so a non-numeric AcctId throws, and it uses
    /// their thumbnails and short names.
    /// </summary>
    private void SetPlayerAvatars()
    {
        PlayerState p1State = _gameState.P1State;
        PlayerState p2State = _gameState.P2State;
        PlayerState p3State = _gameState.P3State;
        string p1Name = string.Empty;
        string p2Name = string.Empty;
        string p3Name = string.Empty;

        if (_isMultiplayer)
        {
            _spriteLibrary.SetSprite("P1", _DefaultPic);
            _spriteLibrary.SetSprite("P2", _DefaultPic);
            _spriteLibrary.SetSprite("P3", _DefaultPic);            
            p1Name = p1State.Name;
            p2Name = p2State.Name;
            p3Name = p3State.Name;
        }
        else
        {
            GameOpponent oppState02 = GameDataManager.Instance.GameOpponents.GetData(Convert.ToInt32(_gameState.P2State.AcctId));
            GameOpponent oppState03 = GameDataManager.Instance.GameOpponents.GetData(Convert.ToInt32(_gameState.P3State.AcctId));

            _spriteLibrary.SetSprite("P1", _DefaultPic);
            _spriteLibrary.SetSprite("P2", _spriteLibrary.GetSpriteByKey(oppState02.ThumbnailKey));
            _spriteLibrary.SetSprite("P3", _spriteLibrary.GetSpriteByKey(oppState03.ThumbnailKey));
            // In practice games seat 1 is labelled "You" instead of the profile's first name.
            p1Name = _gameState.GameSetting.IsPracticeGame() ? "You" : UserDataManager.Instance.GetUserProfile().FirstName;
            p2Name = oppState02.ShortName;
            p3Name = oppState03.ShortName;
        }

        // Country flags are looked up by each seat's flag key only in multiplayer; single-player
        // passes null flags. Seat 1's avatar id is passed only when _IsOnline is set, while seats
        // 2 and 3 pass their stored Avatar.
        _TableController.SetAvatars
        (
            null,
            _isMultiplayer ? _DefaultPic : _spriteLibrary.GetSpriteByKey("P1"),
            _isMultiplayer ? _DefaultPic : _spriteLibrary.GetSpriteByKey("P2"),
            _isMultiplayer ? _DefaultPic : _spriteLibrary.GetSpriteByKey("P3"),
            string.Empty,
            p1Name,
            p2Name,
            p3Name,
            string.Empty,
            _IsOnline ? FacebookManager.Instance.LoggedInUser.FbID : string.Empty,
            _gameState.P2State.Avatar,
            _gameState.P3State.Avatar,
            _isMultiplayer ? _spriteLibrary.GetSpriteByKey(p1State.GetCountryFlagKey()) : null,
            _isMultiplayer ? _spriteLibrary.GetSpriteByKey(p2State.GetCountryFlagKey()) : null,
            _isMultiplayer ? _spriteLibrary.GetSpriteByKey(p3State.GetCountryFlagKey()) : null
        );
    }

    /// <summary>
    /// The result depends only on acctId, which is looked up as an integer in GameOpponents.
    /// </summary>
    public string GetOpponentName(int opponent, string acctId)
    {
        GameOpponent opp = GameDataManager.Instance.GameOpponents.GetData(Convert.ToInt32(acctId));
        return opp.ShortName;
    }

    /// <summary>
    /// Copies the pictures currently shown on the three table avatars into the sprite library, so
    /// dialogs keyed by P1-P3 show what the table shows. It is skipped when there is no Facebook id
    /// and the game is not multiplayer, which keeps the sprites set by SetPlayerAvatars.
    /// </summary>
    private void RefreshPlayerAvatars()
    {
        if (FacebookManager.Instance.LoggedInUser.FbID != string.Empty || _isMultiplayer)
        {
            _spriteLibrary.SetSprite("P1", _TableController.GetPlayerAvatar(1).GetPlayerPic());
            _spriteLibrary.SetSprite("P2", _TableController.GetPlayerAvatar(2).GetPlayerPic());
            _spriteLibrary.SetSprite("P3", _TableController.GetPlayerAvatar(3).GetPlayerPic());
        }
    }

    /// <summary>
    /// Sets seat 1's draw-phase guide on the deck, the dump and chow guides, and the glow on the
    /// fight button.
    /// </summary>
    private void ShowTurnGuides()
    {
        bool drawGuides = _gameState.IsPlayerDrawPhase(1);
        _TableController.ShowDeckGuides(drawGuides, "PICK");
        HighlightSmartDumpActions();

        if (_gameState.CanPlayerFightThisTurn(1))
        {
            _TableController.SetFightGlow(true);
        }
        else
        {
            _TableController.SetFightGlow(false);
        }
    }

    /// <summary>
    /// Example: in the draw phase with cards on the dump, the guide reads CHOW and its validity is
    /// chowValid. In every other case it reads DUMP, shows only in the discard phase and uses
    /// dumpValid.
    /// </summary>
    private void ShowDumpGuides(bool dumpValid, bool chowValid)
    {
        bool drawGuides = _gameState.IsPlayerDrawPhase(1);

        if (drawGuides && _CardController.GetDumpCount() > 0)
        {
            _TableController.ShowDumpGuides(true, "CHOW", chowValid);
        }
        else
        {
            _TableController.ShowDumpGuides(_gameState.IsPlayerDiscardPhase(1), "DUMP", dumpValid);
        }
    }

    public void AddAction(GameAction gameAction)
    {
        _ActionExecutor.AddAction(gameAction);
    }

    public void AddActions(List<GameAction> gameActions)
    {
        foreach (GameAction gameAction in gameActions)
        {
            _ActionExecutor.AddAction(gameAction);
        }
    }

    /// <summary>
    /// Runs only without multiplayer. The live card layout is copied into _gameState so the AI sees
    /// the table as drawn. The AI's actions are then relayed with fresh sequence numbers (practice
    /// games skip the relay) and queued behind the current action.
    /// </summary>
    private void GetNextActions()
    {
        if (!_gameState.GameSetting.IsMultiplayerGame())
        {
            _gameState.CardPileState = _CardController.GetCardPileState();
            List<GameAction> gameActions = GameLogic.PlayAI(_gameState);
            RelayGameActions(gameActions, true);

            foreach (GameAction gameAction in gameActions)
            {
                AddAction(gameAction);
            }
        }
    }

    /// <summary>
    /// Practice games never reach the server. With overrideSequence the actions are numbered on
    /// from the executor's sequence: at 12 with three actions they become 13, 14 and 15. Without
    /// it, each ActionSeq stays as the caller set it.
    /// </summary>
    private void RelayGameActions(List<GameAction> gameActions, bool overrideSequence = false)
    {
        if (!_gameState.GameSetting.IsPracticeGame())
        {
            if (overrideSequence)
            {
                int nextActionSeq = _ActionExecutor.GetActionSequence();

                foreach (GameAction gameAction in gameActions)
                {
                    gameAction.ActionSeq = (nextActionSeq = nextActionSeq + 1);
                }
            }
            _AppFramework.RelayGameActionsToServer(gameActions);
        }
    }

    //
    // Game Actions
    //

    private void SetCards(GameAction gameAction)
    {
        // Starts a round from the card layout in _gameState. In multiplayer this is where waiting
        // ends: both panels close, the chat collapses, the screen locks until the cards are
        // flipped, and the battle sound plays.
        if (_isMultiplayer)
        {
            _isBattleWaiting = false;
            _TableController.HideBattleWait(false);
            _TableController.HideFriendsWait(false);
            ChatManager.Instance.CollapseChatPanel();
            LockScreen();
            SoundClipManager.Instance.PlaySound("BATTLE_START", 0.0f);
        }
        
        _CurtainController.HideMascotExpressions();        
        _CardController.SetCardPile(_gameState.CardPileState, CardLogic.GroupMethods.DEFAULT);
        // Handlers that finish at once call ActionDone themselves. Handlers that start a card
        // animation leave that call to the matching EVT_*_COMPLETE command, which
        // OnCardActionComplete or OnDealComplete handles.
        _ActionExecutor.ActionDone(true, 0.4f, 1.0f);
    }

    /// <summary>
    /// Each seat pays the bet, twice in a Killers game. Example: a bet of 100 with Killers gives a
    /// fee of 200 per seat; OnBetComplete then adds 300 to the hitters pot and 300 to the killers
    /// pot, equal to the 600 collected.
    /// </summary>
    private void DeductBets()
    {
        int ticketingFee = (_gameState.GameSetting.IsKillersGame() ? (_gameState.GameSetting.BetAmount * 2) : _gameState.GameSetting.BetAmount);

        // Single-player seats pay from Chips, and the fee counts against chips won. Multiplayer
        // seats pay from their buy-in first.
        if (!_isMultiplayer)
        {
            UpdatePlayerPayout(1, -ticketingFee);
            UpdatePlayerPayout(2, -ticketingFee);
            UpdatePlayerPayout(3, -ticketingFee);
        }
        else
        {
            DeductBuyinChips(1, ticketingFee);
            DeductBuyinChips(2, ticketingFee);
            DeductBuyinChips(3, ticketingFee);
        }

        _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P1, BubbleHUD.BubbleLocations.HITTERS);
        _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P2, BubbleHUD.BubbleLocations.HITTERS);
        _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P3, BubbleHUD.BubbleLocations.HITTERS);

        if (_gameState.GameSetting.IsKillersGame())
        {
            _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P1, BubbleHUD.BubbleLocations.KILLERS);
            _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P2, BubbleHUD.BubbleLocations.KILLERS);
            _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P3, BubbleHUD.BubbleLocations.KILLERS);
        }

        // Started by name. DEDUCT_BETS gets its ActionDone from OnBetComplete after the pots are
        // updated, not from here.
        StartCoroutine("OnBetComplete");
    }

    /// <summary>
    /// Takes the bet from buy-in chips first and only the remainder from chips. Examples with a bet
    /// of 100: buy-in 150 gives -100 buy-in and 0 chips; buy-in 60 gives -60 buy-in and -40 chips;
    /// buy-in 0 gives 0 buy-in and -100 chips.
    /// </summary>
    private void DeductBuyinChips(int player, int betAmount)
    {
        PlayerState playerState = _gameState.GetPlayerState(player);
        int buyinChips = playerState.BuyinChips;
        int chipsDelta = 0;
        int buyinDelta = 0;

        if (buyinChips > 0)
        {
            buyinDelta = (playerState.BuyinChips >= betAmount) ? -betAmount : -buyinChips;
        }

        if (betAmount > buyinChips)
        {
            chipsDelta = buyinChips - betAmount;
        }

        UpdatePlayerBuyin(player, chipsDelta, buyinDelta);
    }

    /// <summary>
    /// With animation, the deck and dump panel stay hidden and EVT_DEAL_COMPLETE finishes the
    /// action later. Without it, the cards are placed at once, OnDealComplete is called directly,
    /// and the card bytes are traced.
    /// </summary>
    private void DealCards(bool animate)
    {
        _CardController.ShowCardPile(true);
        _TableController.ShowDeckAndDumpPanel(!animate);

        if (animate)
        {
            _CardController.DealCardPile();
        }
        else
        {
            _CardController.PositionCardPile(CardLogic.GroupMethods.DEFAULT, true);
            OnDealComplete();
            TraceCardState();
        }
    }

    /// <summary>
    /// Single-player games flip seat 1's hand right away. In multiplayer the flip waits for a PLAY
    /// action, and FlipCardsAndStartGame then completes that action itself.
    /// </summary>
    private void OnDealComplete()
    {
        if (!_isMultiplayer)
        {
            FlipCardsAndStartGame();
        }

        _ActionExecutor.ActionDone(true, 0.4f, 1.0f);
    }

    /// <summary>
    /// Reveals seat 1's hand, shows the deck and dump panel, and unlocks the screen that SetGame or
    /// SetCards locked.
    /// </summary>
    private void FlipCardsAndStartGame()
    {
        _CardController.FlipHand(1, true);
        _TableController.ShowDeckAndDumpPanel(true);
        UnlockScreen();
        
        if (_isMultiplayer)
        {
            _ActionExecutor.ActionDone(true, 0.4f, 1.0f);
        }
    }

    private void StartGameAction(int anchorPlayer)
    {
        GameSettings gameSetting = _gameState.GameSetting;

        // In single-player games the AI's first actions are queued before STARTED is set. From
        // this point the round counts as started, which IsNormalPlayerTurn requires for any local
        // card action.
        if (!_isMultiplayer)
        {
            GetNextActions();
        }
        
        _gameState.Status = GameState.GameStatus.STARTED;
        _gameState.IsBisaklatPhase = false;
        _ActionExecutor.ActionDone(false, 0.4f, 1.0f);

        // Show Mechanics
        if (PlayerPrefs.GetInt("MechanicsShown", 0) == 0)
        {
            // The MechanicsShown preference makes the mechanics help appear on the first round
            // started, and not again until that preference is cleared.
            PlayerPrefs.SetInt("MechanicsShown", 1);
            OnGameHelp();
        }

        // Show Offline Warning
        if (gameSetting.IsPracticeGame() && (_gameState.RoundsPlayed == 2) && PlayerPrefs.GetInt("OfflineWarningShown", 0) == 0)
        {
            // Shown once, on a practice game whose RoundsPlayed is 2, while the
            // OfflineWarningShown preference is unset.
            PlayerPrefs.SetInt("OfflineWarningShown", 1);
            GameErrorManager.Instance.RaiseInfoEvent(GameErrorManager.InfoCodes.OFFLINE_GAME);
        }
    }

    /// <summary>
    /// In multiplayer, an action from another seat is acknowledged to the server with the next
    /// sequence number. Seat 1's own ACKNOWLEDGE, queued by DoUserAction, only completes locally.
    /// </summary>
    private void AcknowledgeAction(int player)
    {
        if ((player != 1) && _isMultiplayer)
        {
            _AppFramework.RelayGameActionsToServer
            (
                new GameAction()
                {
                    ActionSeq = (_ActionExecutor.GetActionSequence() + 1),
                    Action = GameAction.GameActions.ACKNOWLEDGE
                }
            );
        }

        _ActionExecutor.ActionDone(false, 0.4f, 1.0f);
    }

    private void ActionDelay(float delay)
    {
        // Adds fixed padding to the requested delay: a TurnTimer of 1.0 becomes 1.6 and 1.7.
        _ActionExecutor.ActionDone(false, delay + 0.6f, delay + 0.7f);
    }

    /// <summary>
    /// Records how the round ended and which seat ended it, completes the action, and then calls
    /// GetEndGameResult, which stops the executor.
    /// </summary>
    private void EndGameAction(GameAction gameAction)
    {
        switch (gameAction.Action)
        {
            case GameAction.GameActions.BISAKLAT:
                _gameState.SetEndGame(GameState.GameStatus.BISAKLAT, gameAction.SourcePlayer);
            break;
            
            case GameAction.GameActions.TONGITS:
                _gameState.SetEndGame(GameState.GameStatus.TONGITS, gameAction.SourcePlayer);
            break;
            
            case GameAction.GameActions.DECK_EMPTY:
                _gameState.SetEndGame(GameState.GameStatus.DECK_EMPTY, gameAction.SourcePlayer);
            break;
        }

        TraceMessage("END GAME:" + gameAction.Action.ToString() + " Player:" + gameAction.SourcePlayer.ToString());
        _ActionExecutor.ActionDone(true, 0.4f, 1.0f);
        GetEndGameResult();
    }

    private void SetTurn(GameAction gameAction)
    {
        int prevPlayer = _gameState.PlayerTurn;
        // In multiplayer the server's TurnTimer is passed to the table; otherwise -1 is passed.
        int prevPlayerTimer = (_gameState.GameSetting.IsMultiplayerGame() ? gameAction.TurnTimer : -1);

        // Change Turn
        _isPenalty = false;
        // Any penalty from the previous turn ends here. The table's turn marker moves, and both
        // guides are cleared before the new phase flags apply.
        _gameState.PlayerTurn = gameAction.SourcePlayer;
        _TableController.SetPlayerTurn(_gameState.PlayerTurn, prevPlayerTimer);
        _TableController.ShowDeckGuides(false);
        _TableController.ShowDumpGuides(false);

        // Set Phase Flags
        PlayerState playerState = _gameState.GetPlayerState(_gameState.PlayerTurn);
        // The phase flags come from the action, so its sender decides whether this seat may draw
        // and discard this turn.
        playerState.DrawPhaseEnabled = gameAction.DeckEnabled;
        playerState.DiscardPhaseEnabled = gameAction.DumpEnabled;

        // Show & Highlight Guides
        if (_gameState.PlayerTurn == 1)
        {
            // Seat 1 gets its guides. On another seat's turn the dump viewer is closed, so seat 1
            // cannot keep it open across turns.
            ShowTurnGuides();
        }
        else
        {
            _DialogPanelManager.HideDialog("VIEW_DUMP_DIALOG");
            OnCloseDump();
        }

        // EnablePlayerPhase runs only when the turn has actually moved; a repeated SET_TURN for
        // the same seat leaves the previous player's phases alone.
        if (_gameState.PlayerTurn != prevPlayer)
        {
            _gameState.EnablePlayerPhase(prevPlayer);
        }
        
        _ActionExecutor.ActionDone(false, 0.6f, 0.7f);
    }

    private void EndTurn()
    {
        // Draw skips count down for the seat whose turn is ending, in the card controller and, in
        // multiplayer, in the state as well.
        _CardController.DecrementDrawSkips(_gameState.PlayerTurn);
        if (_isMultiplayer)
        {
            _gameState.DecrementDrawSkips(_gameState.PlayerTurn);
            _TableController.ClearTurnTimer();
        }

        // A sidekick chosen during seat 1's turn lasts only for that turn.
        if (_gameState.PlayerTurn == 1)
        {
            _selectedSidekickId = 0;
        }

        // Single-player games ask the AI for the next moves before completing this action.
        GetNextActions();
        _ActionExecutor.ActionDone(true, 0.4f, 1.0f);
    }

    /// <summary>
    /// The card handlers share one shape: the controller animates the move and returns false on an
    /// invalid one, which goes to OnCardActionError. The timing argument is the server's TurnTimer
    /// in multiplayer and 0.1 otherwise.
    /// </summary>
    private void PickAction(GameAction gameAction)
    {
        if (_CardController.PickCard(gameAction.TargetCard, gameAction.SourcePlayer, (_isMultiplayer ? gameAction.TurnTimer : 0.1f)))
        {
            // On seat 1's own move the draw phase is closed, the guides are redrawn, and input
            // stays locked until EVT_PICK_COMPLETE unlocks it.
            if (IsNormalPlayerTurn())
            {
                _gameState.P1State.DrawPhaseEnabled = false;
                ShowTurnGuides();
                LockScreen();
            }

            // Only multiplayer mirrors the move into _gameState. Single-player copies the whole
            // card layout from the controller in GetNextActions and GetEndGameResult.
            if (_isMultiplayer)
            {
                _gameState.PickCard(gameAction.TargetCard, CardLogic.GetCardAreaByPlayer(gameAction.SourcePlayer, true));
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    private void DumpAction(GameAction gameAction)
    {
        if (_CardController.DumpCard(gameAction.TargetCard, gameAction.SourcePlayer))
        {
            if (IsNormalPlayerTurn())
            {
                _gameState.P1State.DiscardPhaseEnabled = false;
                _TableController.SetViewDumpIcon(false);
                ShowTurnGuides();
                LockScreen();
            }

            if (_isMultiplayer)
            {
                _gameState.DumpCard(gameAction.TargetCard);

                // The penalty bubble shows only when the server flags the dump as a penalty.
                if (gameAction.Penalty)
                {
                    BubblePenalty(gameAction.SourcePlayer);
                }
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    private void DropAction(GameAction gameAction)
    {
        // A drop also shows the progress wheel, which OnCardActionComplete hides again.
        if (_CardController.DropCards(gameAction.SourceCards, gameAction.SourcePlayer, (_isMultiplayer ? gameAction.TurnTimer : 0.1f)))
        {
            if (IsNormalPlayerTurn())
            {
                LockScreen();
                ShowProgressWheel();
            }

            if (_isMultiplayer)
            {
                _gameState.DropMeld(CardLogic.CardBytesToIndeces(gameAction.SourceCards, true), CardLogic.GetCardAreaByPlayer(gameAction.SourcePlayer, false));
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    private void SapawAction(GameAction gameAction)
    {
        if (_CardController.SapawCards(gameAction.SourceCards, gameAction.TargetCard, gameAction.SourcePlayer, gameAction.TargetPlayer, (_isMultiplayer ? gameAction.TurnTimer : 0.1f)))
        {
            if (IsNormalPlayerTurn())
            {
                LockScreen();
                ShowProgressWheel();
            }

            if (_isMultiplayer)
            {
                // The target meld is found from the group id carried in TargetCard.
                _gameState.SapawCard(CardLogic.CardBytesToIndeces(gameAction.SourceCards, true), _gameState.GetCardIndecesByGroupId(gameAction.TargetCard), gameAction.SourcePlayer, gameAction.TargetPlayer);
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    private void ChowAction(GameAction gameAction)
    {
        if (_CardController.ChowCards(gameAction.SourceCards, gameAction.TargetCard, gameAction.SourcePlayer, (_isMultiplayer ? gameAction.TurnTimer : 0.1f)))
        {
            if (IsNormalPlayerTurn())
            {
                _gameState.P1State.DrawPhaseEnabled = false;
                ShowTurnGuides();
                LockScreen();
                ShowProgressWheel();
            }

            if (_isMultiplayer)
            {
                _gameState.ChowCardByPlayer(CardLogic.CardBytesToIndeces(gameAction.SourceCards, true), gameAction.TargetCard, gameAction.SourcePlayer);
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    /// <summary>
    /// Ends the round as a fight called by the source seat. If another seat fought and this user is
    /// not a spectator, the fight is announced and a challenge dialog follows; otherwise seat 1's
    /// phases close and the result is requested at once.
    /// </summary>
    private void FightAction(GameAction gameAction)
    {
        _gameState.SetEndGame(GameState.GameStatus.FIGHT, gameAction.SourcePlayer);
        _ActionExecutor.ActionDone(true, 0.4f, 1.0f);

        if (!_isSpectator && (gameAction.SourcePlayer != 1))
        {
            RefreshPlayerAvatars();
            OnEnemyRaiseFight(gameAction.SourcePlayer);
        }
        else
        {
            _gameState.P1State.DrawPhaseEnabled = false;
            _gameState.P1State.DiscardPhaseEnabled = false;
            ShowTurnGuides();
            GetEndGameResult();
        }
    }

    private void FightResponseAction(GameAction gameAction)
    {
        // The challenge or fold is resolved after 0.5 s through FightResponse, invoked by name.
        Invoke("FightResponse", 0.5f);
    }

    private void FightResponse()
    {
        _ActionExecutor.ActionDone(true, 0.4f, 1.0f);
        GetEndGameResult();
    }

    /// <summary>
    /// Builds the game-over message from the seats that ran out of chips. Example: seat 2 is out,
    /// the hitters pot holds 1000 and the killers pot 500, so (1000 + 500) / 3 = 500 chips go to
    /// seat 1; integer division drops any remainder.
    /// </summary>
    private void OnGameOverAction(GameAction gameAction)
    {
        bool refundPot = false;
        string playerName = string.Empty;
        string name02 = GetOpponentName(2, _gameState.P2State.AcctId);
        string name03 = GetOpponentName(3, _gameState.P3State.AcctId);
        bool isP1Out = false;
        bool isP2Out = false;
        bool isP3Out = false;

        // A refund happens only when seat 1 can still play; any case with seat 1 out asks for more
        // chips instead. An unlisted action leaves the name empty and marks no seat as out.
        switch (gameAction.Action)
        {
            case GameAction.GameActions.NOCHIPS_P1:
                playerName = "Sorry, you";
                isP1Out = true;
            break;

            case GameAction.GameActions.NOCHIPS_P2:
                playerName = name02;
                isP2Out = true;
                refundPot = true;
            break;

            case GameAction.GameActions.NOCHIPS_P3:
                playerName = name03;
                isP3Out = true;
                refundPot = true;
            break;

            case GameAction.GameActions.NOCHIPS_P2P3:
                playerName = name02 + " and " + name03;
                isP2Out = true;
                isP3Out = true;
                refundPot = true;
            break;

            case GameAction.GameActions.NOCHIPS_P1P3:
                playerName = "Sorry, you and " + name03;
                isP1Out = true;
                isP3Out = true;
            break;

            case GameAction.GameActions.NOCHIPS_P1P2:
                playerName = "Sorry, you and " + name02;
                isP1Out = true;
                isP2Out = true;
            break;
        }

        playerName += " don't have enough chips to continue this game. ";

        if (refundPot)
        {
            int refundValue = (_gameState.HitterPot + _gameState.KillerPot) / 3;
            playerName += (refundValue.ToString("N0") + " chips from the pot has been refunded to you.");

            if (refundValue > 0)
            {
                UpdatePlayerChips(1, refundValue);
            }
        }
        else
        {
            playerName += "You need to have at least 5 times the Bet Amount to play.";
        }

        RefreshPlayerAvatars();
        _gameState.Status = GameState.GameStatus.GAMEOVER;
        // The dialog's only callback is OnConfirmQuit, so leaving it quits the table.
        _DialogPanelManager.ShowGameOverDialog
        (
            "Game Over",
            _spriteLibrary,
            name02,
            name03,
            playerName,
            isP1Out,
            isP2Out,
            isP3Out,
            new UnityAction(OnConfirmQuit)
        );
        StopGame();
        _TableController.SetGameControls(false);
        UnlockScreen();
        // The saved game for this mode is removed.
        UserDataManager.Instance.RemoveSavedGame(_gameState.GameSetting.GameMode);
    }

    /// <summary>
    /// Stops play and fades out. Single-player games hand the current card layout to
    /// AppFramework.ProcessGame; multiplayer sends nothing from here.
    /// </summary>
    private void GetEndGameResult()
    {
        StopGame();
        _CurtainController.ShowFader(true, 1.0f);

        if (!_isMultiplayer)
        {
            _gameState.CardPileState = _CardController.GetCardPileState();
            _AppFramework.ProcessGame(_gameState);
        }
    }

    /// <summary>
    /// Clears the jackpots, controls, dialogs and chat, then reveals the results in a coroutine.
    /// </summary>
    public void ShowEndGameResult()
    {
        _TableController.HideJackpots();
        _TableController.SetGameControls(false);
        _TableController.RefreshPlayerStats();
        _DialogPanelManager.CloseAllDialogs();
        ChatManager.Instance.CollapseChatPanel();
        StartCoroutine(AnimateEndGameResult());
    }

    /// <summary>
    /// Waits for the fade, plays a drum roll unless the winner has Tongits, and fades back in. It
    /// then reveals every hand and the end pile, pays out, and shows the summary.
    /// </summary>
    private IEnumerator AnimateEndGameResult()
    {
        yield return new WaitForSeconds(_CurtainController._FadeOutDuration);

        if (!_gameState.IsWinnerTongits())
        {
            _soundClipLibrary.PlaySound("DRUM_ROLL", 1.0f, 0.0f);
            yield return new WaitForSeconds(0.6f);
        }

        _CurtainController.HideFader(true);
        yield return new WaitForSeconds(_CurtainController._FadeOutDuration);

        // Each seat's cards are sorted into groups by MemberSort before
        // ArrangeAndRevealEndGameCards lays them out.
        List<int> p1GroupedIndeces = CardLogic.MemberSort(_gameState.GetCardIndecesByPlayer(1, true, true), true, 51);
        List<int> p2GroupedIndeces = CardLogic.MemberSort(_gameState.GetCardIndecesByPlayer(2, true, true), true, 51);
        List<int> p3GroupedIndeces = CardLogic.MemberSort(_gameState.GetCardIndecesByPlayer(3, true, true), true, 51);

        _CardController.ArrangeAndRevealEndGameCards(p1GroupedIndeces, 1);
        _CardController.ArrangeAndRevealEndGameCards(p2GroupedIndeces, 2);
        _CardController.ArrangeAndRevealEndGameCards(p3GroupedIndeces, 3);
        _CardController.RevealEndPile();
        yield return new WaitForSeconds(0.6f);

        int winnerId = _gameState.WinnerId;
        bool isWinner = winnerId == 1;

        // Payouts move both chips and chips won, and the winner's rounds-won count rises by one.
        UpdatePlayerPayout(1, _gameState.GetPayoutForPlayer(1));
        UpdatePlayerPayout(2, _gameState.GetPayoutForPlayer(2));
        UpdatePlayerPayout(3, _gameState.GetPayoutForPlayer(3));
        UpdatePlayerRoundsWon(_gameState.WinnerId, 1);

        if (isWinner)
        {
            _soundClipLibrary.PlaySound((_gameState.IsTwoHits) ? "WIN_TWOHITS" : "WIN_NORMAL");
        }
        else
        {
            _soundClipLibrary.PlaySound("LOSE_NORMAL");
        }

        ShowEndSummary();
        // A loss shows the DEFAULT mascot, a two-hits win shows ANGRY, and any other win shows
        // HAPPY.
        _CurtainController.ShowMascotExpression
        (
            (!isWinner) ? CurtainController.MascotExpressions.DEFAULT : (_gameState.IsTwoHits ? CurtainController.MascotExpressions.ANGRY : CurtainController.MascotExpressions.HAPPY)
        );

        TraceMessage("END RESULT: " + _gameState.Status.ToString());
        TraceMessage("P1 RESULT: " + _gameState.P1State.EndGameState.Status.ToString() +  " VALUE:" + _gameState.P1State.EndGameState.HandsValue.ToString());
        TraceMessage("P2 RESULT: " + _gameState.P2State.EndGameState.Status.ToString() +  " VALUE:" + _gameState.P2State.EndGameState.HandsValue.ToString());
        TraceMessage("P3 RESULT: " + _gameState.P3State.EndGameState.Status.ToString() +  " VALUE:" + _gameState.P3State.EndGameState.HandsValue.ToString());
        TraceMessage("WINNER: P" + _gameState.WinnerId.ToString() + " WON:" + _gameState.GetPayoutForPlayer(winnerId, false).ToString());
        TraceMessage("P1 PAYOUT:" + _gameState.GetPayoutForPlayer(1).ToString() + " SCORE:" + _gameState.GetScoreForPlayer(1).ToString());
        TraceMessage("P2 PAYOUT:" + _gameState.GetPayoutForPlayer(2).ToString() + " SCORE:" + _gameState.GetScoreForPlayer(2).ToString());
        TraceMessage("P3 PAYOUT:" + _gameState.GetPayoutForPlayer(3).ToString() + " SCORE:" + _gameState.GetScoreForPlayer(3).ToString());
    }

    /// <summary>
    /// OnViewResult and OnCancelQuit also call this to bring the summary back. Avatars are
    /// refreshed first so the dialog's P1-P3 icons match the table.
    /// </summary>
    public void ShowEndSummary()
    {
        RefreshPlayerAvatars();
        _DialogPanelManager.ShowResultDialog
        (
            GetEndTitle(),
            _spriteLibrary,
            GetResultParams(1),
            GetResultParams(2),
            GetResultParams(3),
            _gameState.WinnerId,
            GetWinnerTitle()
        );
        _TableController.UpdateHandsValue(_gameState.P1State.EndGameState.HandsValue);
        // The RESULT key tells OnViewTableTouchUp which dialog to restore after the user looks at
        // the table.
        _ViewTable.Show("RESULT", OnViewTableTouchDown, OnViewTableTouchUp);
    }

    /// <summary>
    /// Pressing the table hides both dialogs and locks input so the cards can be viewed.
    /// </summary>
    private void OnViewTableTouchDown(string dialogKey)
    {
        LockScreen();
        _ResultDialog.SetActive(false);
        _PayoutDialog.SetActive(false);
    }

    /// <summary>
    /// Releasing restores only the dialog named by the key, then unlocks input.
    /// </summary>
    private void OnViewTableTouchUp(string dialogKey)
    {
        _ResultDialog.SetActive((dialogKey == "RESULT") ? true : false);
        _PayoutDialog.SetActive((dialogKey == "PAYOUT") ? true : false);
        UnlockScreen();
    }

    /// <summary>
    /// Example: seat 1 wins with killer hits and no grand slam or two hits, so the title is "Killer
    /// Hits!". A plain seat-1 win gives "You Win!", and any other winner gives "You Lose!".
    /// </summary>
    private string GetEndTitle()
    {
        string title = "You Lose!";
        if (_gameState.WinnerId == 1) title = GetWinnerTitle("You Win!");
        return title;
    }

    /// <summary>
    /// Checks in order: grand slam; two hits, shown as the auto variant when the winner's end
    /// status is BISAKLAT; killer hits; then a BISAKLAT game status. The first match wins, and
    /// defaultTitle is used when none matches.
    /// </summary>
    private string GetWinnerTitle(string defaultTitle = "Winner!")
    {
        string title = defaultTitle;

        if (_gameState.IsGrandSlam)
        {
            title = "Grand Slam!";
        }
        else if (_gameState.IsTwoHits)
        {
            title = "Two Hits!";

            if (_gameState.GetEndGameFromWinner() == GameState.GameStatus.BISAKLAT)
            {
                title = "Auto Two Hits!";
            }
        }
        else if (_gameState.IsKillerHits)
        {
            title = "Killer Hits!";
        }
        else if (_gameState.Status == GameState.GameStatus.BISAKLAT)
        {
            title = "Auto Two Hits!";
        }

        return title;
    }

    /// <summary>
    /// Closes the piles and counts the round toward a break. Only non-practice single-player games
    /// get extras: a seat-1 two-hits win opens the hitter spin, a loss with a chow treat that holds
    /// units opens the chow treat, and otherwise a break or the notification queue follows.
    /// Practice and multiplayer games go straight to notifications.
    /// </summary>
    public void OnContinueGame()
    {
        CleanupAndLock();
        _CurtainController.HideMascotExpressions();
        _roundsPlayed++;

        // Show Hitter Spin, Chow Treat or Breaktime
        bool hasNotifications = (!_gameState.GameSetting.IsPracticeGame() && !_gameState.GameSetting.IsMultiplayerGame());
        UserBonus chowTreat = UserDataManager.Instance.GetUserBonusByType(GameBonus.GameBonusTypes.CHOW_TREAT);

        if (hasNotifications)
        {
            if (_gameState.IsTwoHits && (_gameState.WinnerId == 1))
            {
                _AppFramework.OnShowHitterSpin();
            }
            else if ((_gameState.WinnerId != 1) && (chowTreat != null))
            {
                // The hitter-spin and chow-treat branches do not continue the game from here. For
                // the chow treat, OnBonusComplete calls ProcessNotificationsAndContinue once the
                // treat is collected.
                if (chowTreat.BonusUnits > 0)
                {
                    _AppFramework.OnShowChowTreat(chowTreat);
                }
                else
                {
                    if (IsBreaktime())
                    {
                        ShowBreaktime();
                    }
                    else
                    {
                        ProcessNotificationsAndContinue();
                    }
                }
            } 
            else
            {
                if (IsBreaktime())
                {
                    ShowBreaktime();
                }
                else
                {
                    ProcessNotificationsAndContinue();
                }
            }
        }
        else
        {
            ProcessNotificationsAndContinue();
        }
    }

    /// <summary>
    /// Has a side effect: a true result resets _roundsPlayed to 0. VIP members never get a break.
    /// </summary>
    private bool IsBreaktime()
    {
        bool isMemberVIP = GameDataManager.Instance.IsMembershipVIP(UserDataManager.Instance.GetUserProfile().Membership);
        if (_roundsPlayed >= _BreaktimeRounds && !isMemberVIP)
        {
            _roundsPlayed = 0;
            return true;
        }

        return false;
    }

    public void ShowBreaktime()
    {
        // The Play button runs ProcessNotificationsAndContinue, so the break only delays the same
        // continuation.
        _DialogPanelManager.ShowBreakTimeDialog
        (
            "Break Time",
            "You have been playing for so long and might hurt your eyes. Please take a short break.",
            _spriteLibrary,
            string.Empty,
            new UnityAction(ProcessNotificationsAndContinue),
            "Play"
        );
    }

    public void ProcessNotificationsAndContinue()
    {
        // Multiplayer games show only priority notifications between rounds.
        ProcessGameNotifications(TransitionStates.CONTINUE_GAME, _gameState.GameSetting.IsMultiplayerGame());
    }

    public void ContinueGame()
    {
        // The fader covers the table for its full fade-in time before AppFramework.ContinueGame
        // receives the state.
        _CurtainController.ShowFader(true, 1.0f);
        StartCoroutine("AnimateContinueGame");
    }

    private IEnumerator AnimateContinueGame()
    {
        yield return new WaitForSeconds(_CurtainController._FadeInDuration);
        _AppFramework.ContinueGame(_gameState);
    }

    public void OnQuitGame()
    {
        CleanupAndLock();
        // Once the notifications are done, QueueNotification calls QuitGame, which asks for
        // confirmation.
        ProcessGameNotifications(TransitionStates.QUIT_GAME, _gameState.GameSetting.IsMultiplayerGame());
    }

    /// <summary>
    /// Resets the piles, the dashboard and the view table before the notifications; no input lock
    /// is applied here.
    /// </summary>
    private void CleanupAndLock()
    {
        _CardController.CloseDumpPile();
        _CardController.CloseDeckPile();
        _TableController.SetDashboard(true);
        _ViewTable.Hide();
    }

    /// <summary>
    /// Unlocks the screen so the confirmation can be answered. In multiplayer the message warns
    /// that buy-in and pot chips are not refunded. Choosing No outside a started round reopens the
    /// result summary.
    /// </summary>
    public void QuitGame()
    {
        UnlockScreen();
        string message = "Are you sure you want to quit your game?";

        if (_isMultiplayer)
        {
            message = "If you quit a Multi-player Game, your Buyin Chips and Pot Chips won't be refunded and you will still pay for the winnings of this game's winner. Are you sure you want to quit?";
        }

        _DialogPanelManager.ShowConfirmDialog
        (
            "Quit Game",
            message,
            _spriteLibrary,
            string.Empty,
            new UnityAction(OnConfirmQuit),
            delegate { OnCancelQuit((_gameState.Status != GameState.GameStatus.STARTED)); },
            "Yes",
            "No"
        );
    }

    /// <summary>
    /// Closes the table (leaving online games), shows ads to non-practice non-VIP users, and starts
    /// the quit coroutine in the same call, so the quit does not wait for the ad result.
    /// </summary>
    private void OnConfirmQuit()
    {
        CloseGameTable();
        _CurtainController.HideMascotExpressions();
        
        if (!_gameState.GameSetting.IsPracticeGame() && !GameDataManager.Instance.IsMembershipVIP(UserDataManager.Instance.GetUserProfile().Membership))
        {
            UnityAdsManager.Instance.ShowAds(new UnityAction(OnAdsSuccess), new UnityAction(OnAdsFailure));
        }

        StartCoroutine("AnimateQuitGame");
    }

    private void OnCancelQuit(bool showEndGame = false)
    {
        if (showEndGame)
        {
            OnViewResult();
        }
    }

    /// <summary>
    /// Both ad callbacks are empty, and the quit proceeds in AnimateQuitGame whatever the ad
    /// outcome.
    /// </summary>
    private void OnAdsSuccess()
    {
        // Do Nothing
    }

    private void OnAdsFailure()
    {
        // Do Nothing
    }

    private void CloseGameTable()
    {
        // Practice games have no online session to leave.
        if (!_gameState.GameSetting.IsPracticeGame())
        {
            _AppFramework.LeaveOnlineGame();
        }

        _CurtainController.ShowFader(true, 1.0f);
        _TableController.HideBattleWait(true);
        _TableController.HideFriendsWait(true);
        ChatManager.Instance.HideChatPanel();
        StopGame();
    }

    private IEnumerator AnimateQuitGame()
    {
        yield return new WaitForSeconds(_CurtainController._FadeInDuration);
        _AppFramework.QuitGame();
    }

    /// <summary>
    /// Shows each seat's breakdown scaled by the bet. The hitters pot figure is passed only for two
    /// hits and the killers pot only for killer hits, with 0 otherwise; the Aces flag comes from
    /// the bonus card setting.
    /// </summary>
    private void OnViewPayout()
    {
        int betAmount = _gameState.GameSetting.BetAmount;

        _DialogPanelManager.ShowPayoutDialog
        (
            "Payout Details",
            _spriteLibrary,
            GetPayoutParams(1, betAmount), 
            GetPayoutParams(2, betAmount), 
            GetPayoutParams(3, betAmount),
            _gameState.WinnerId,
            GetWinnerTitle(),
            (_gameState.GameSetting.BonusCard == GameSettings.BonusCards.ACES),
            (_gameState.IsTwoHits ? _gameState.HitterPot : 0),
            (_gameState.IsKillerHits ? _gameState.KillerPot : 0)
        );
        _ViewTable.Show("PAYOUT", OnViewTableTouchDown, OnViewTableTouchUp);
    }

    private void OnViewResult()
    {
        ShowEndSummary();
    }

    /// <summary>
    /// Maps the seat's end status to its label, using an empty label for any other status.
    /// PlayerIconKey, "P" plus the seat number, matches the sprite keys written by SetPlayerAvatars
    /// and RefreshPlayerAvatars.
    /// </summary>
    private DialogPanelManager.PlayerResultParams GetResultParams(int player)
    {
        PlayerAvatar playerAvatar = _TableController.GetPlayerAvatar(player);
        EndResult endResult = _gameState.GetPlayerState(player).EndGameState;
        string endResultDetails = string.Empty;
        
        switch (endResult.Status)
        {
            case GameState.GameStatus.BISAKLAT: 
                endResultDetails = "Grand Tongits!";
            break;
            case GameState.GameStatus.TONGITS: 
                endResultDetails = "Tongits!";
            break;
            case GameState.GameStatus.FIGHT: 
                endResultDetails = "Fight!";
            break;
            case GameState.GameStatus.CHALLENGED: 
                endResultDetails = "Challenged";
            break;
            case GameState.GameStatus.FOLDED: 
                endResultDetails = "Folded";
            break;
            case GameState.GameStatus.BURNED: 
                endResultDetails = "Burned!";
            break;
            case GameState.GameStatus.DECK_EMPTY: 
                endResultDetails = "Last Pick";
            break;

            default: 
                endResultDetails = string.Empty;
            break;
        }

        DialogPanelManager.PlayerResultParams resultParams = new DialogPanelManager.PlayerResultParams()
        {
            PlayerIconKey = "P" + player.ToString(),
            PlayerName = playerAvatar.GetPlayerName(),
            PlayerId = player,
            EndResultDetails = endResultDetails,
            Winnings = _gameState.GetPayoutForPlayer(player),
            Score = endResult.GetTotalScore(),
            HandsValue = endResult.HandsValue
        };

        return resultParams;
    }

    /// <summary>
    /// Each payout value is its units times the bet, so 3 normal units at a bet of 50 give 150.
    /// Scores are passed unscaled.
    /// </summary>
    private DialogPanelManager.PlayerPayoutParams GetPayoutParams(int player, int betAmount)
    {
        PlayerAvatar playerAvatar = _TableController.GetPlayerAvatar(player);
        EndResult endResult = _gameState.GetPlayerEndResult(player);

        DialogPanelManager.PlayerPayoutParams payoutParams = new DialogPanelManager.PlayerPayoutParams()
        {
            PlayerIconKey = "P" + player.ToString(),
            PlayerName = playerAvatar.GetPlayerName(),
            PlayerId = player,
            NormalValue = (endResult.NormalPayoutUnits * betAmount),
            TongitsValue = (endResult.TongitsPayoutUnits * betAmount),
            BonusValue = (endResult.BonusPayoutUnits * betAmount),
            SecretsValue = (endResult.SecretsPayoutUnits * betAmount),
            BurnedValue = (endResult.BurnedPayoutUnits * betAmount),
            FightValue = (endResult.FightPayoutUnits * betAmount),
            DeltaValue = (endResult.DeltaPayoutUnits * betAmount),
            NormalScore = endResult.NormalScore,
            TongitsScore = endResult.TongitsScore,
            BonusScore = endResult.BonusScore,
            SecretsScore = endResult.SecretsScore,
            BurnedScore = endResult.BurnedScore,
            FightScore = endResult.FightScore,
            DeltaScore = endResult.DeltaScore
        };
        return payoutParams;
    }

    public void ShowSystemMaintenance()
    {
        _TableController.SetSystemMaintenance(true);
    }

    /// <summary>
    /// Turns a local command into actions, but only on seat 1's normal turn; at any other time the
    /// call does nothing. Valid actions are queued locally and relayed without renumbering.
    /// </summary>
    private void DoUserAction(GameAction.GameActions gameAction, int cardIdx)
    {
        if (IsNormalPlayerTurn())
        {
            List<int> cardIndeces;
            List<GameAction> gameActions = new List<GameAction>();
            int pileTopIdx;
            bool tongitsAfterDump;
            GameAction gameActionDump;

            switch (gameAction)
            {
                // PICK needs the draw phase and a card the controller accepts; an invalid tap adds
                // nothing and raises no error.
                case GameAction.GameActions.PICK:
                    if (_gameState.IsPlayerDrawPhase(1))
                    {                        
                        if (_CardController.IsValidCardAction(GameAction.GameActions.PICK, new List<int>(){cardIdx}, 1))
                        {
                            gameActions.Add(new GameAction(){Action = GameAction.GameActions.PICK, SourcePlayer = 1, TargetCard = (byte) cardIdx});
                        }
                    }
                break;
                
                // A dump tap in the draw phase is a chow attempt: the selected cards must merge
                // with the pile top, or CHOW_NOT_ALLOWED is raised. The draw and discard checks
                // are separate ifs, so both run when both phases are enabled.
                case GameAction.GameActions.DUMP:
                    if (_gameState.IsPlayerDrawPhase(1))
                    {
                        cardIndeces = _CardController.GetSelectedCardIndeces();
                        pileTopIdx = _CardController.GetPileTopIdx();

                        // Check if CHOW or previous DUMP
                        if (CardLogic.IsMergeable(cardIndeces, new List<int>(){pileTopIdx}))
                        {
                            if (_CardController.IsValidCardAction(GameAction.GameActions.CHOW, cardIndeces, 1, new List<int>(){pileTopIdx}))
                            {
                                gameActions.Add(new GameAction()
                                {
                                    Action = GameAction.GameActions.CHOW, 
                                    SourcePlayer = 1,
                                    SourceCards = CardLogic.CardIndecesToBytes(cardIndeces, true),
                                    TargetCard = (byte) pileTopIdx
                                });
                            }
                        }
                        else
                        {
                            TraceMessage("Action:CHOW Count:" + cardIndeces.Count.ToString() + " Index:" + cardIdx.ToString());
                            GameErrorManager.Instance.RaiseErrorEvent
                            (
                                GameErrorManager.ErrorCodes.CHOW_NOT_ALLOWED,
                                true
                            );
                        }
                    }

                    // In the discard phase exactly one selected card may be dumped; any other
                    // count raises DUMP_NOT_ALLOWED.
                    if (_gameState.IsPlayerDiscardPhase(1))
                    {
                        cardIndeces = _CardController.GetSelectedCardIndeces();

                        if (cardIndeces.Count == 1)
                        {
                            tongitsAfterDump = _CardController.IsTongitsAfterDump(cardIndeces);

                            if (_CardController.IsValidCardAction(GameAction.GameActions.DUMP, new List<int>(){cardIndeces[0]}, 1))
                            {
                                // With mandatory sapaw, a dump is refused while the hand still has
                                // a highlighted smart action.
                                if (_gameState.GameSetting.SapawMandatory && _CardController.HighlightSmartActions())
                                {
                                    GameErrorManager.Instance.RaiseErrorEvent
                                    (
                                        GameErrorManager.ErrorCodes.SAPAW_MANDATORY,
                                        true
                                    );
                                }
                                else
                                {
                                    gameActionDump = new GameAction()
                                    {
                                        Action = GameAction.GameActions.DUMP, 
                                        SourcePlayer = 1,
                                        TargetCard = (byte) cardIndeces[0]
                                    };

                                    // A dump that leaves a zero hand ends the round. Standard
                                    // decks queue DUMP then TONGITS; other decks call
                                    // DoUserConfirmTongits and add no DUMP here, and
                                    // OnUserZeroCount builds that pair instead. A normal dump
                                    // queues DUMP then END_TURN.
                                    if (tongitsAfterDump)
                                    {
                                        if (_gameState.GameSetting.DeckType == GameSettings.DeckTypes.STANDARD)
                                        {
                                            gameActions.Add(gameActionDump);
                                            gameActions.Add(new GameAction()
                                            {
                                                Action = GameAction.GameActions.TONGITS, 
                                                SourcePlayer = 1
                                            });
                                        }
                                        else
                                        {
                                            DoUserConfirmTongits();
                                        }
                                    }
                                    else
                                    {
                                        gameActions.Add(gameActionDump);
                                        gameActions.Add(new GameAction()
                                        {
                                            Action = GameAction.GameActions.END_TURN, 
                                            SourcePlayer = 1
                                        });
                                    }

                                    // In multiplayer, seat 1's ACKNOWLEDGE is queued last;
                                    // AcknowledgeAction completes it without relaying it again.
                                    if (_isMultiplayer)
                                    {
                                        gameActions.Add(new GameAction()
                                        {
                                            Action = GameAction.GameActions.ACKNOWLEDGE, 
                                            SourcePlayer = 1
                                        });
                                    }
                                }
                            }
                        }
                        else
                        {
                            TraceMessage("Action:DUMP Count:" + cardIndeces.Count.ToString());
                            GameErrorManager.Instance.RaiseErrorEvent
                            (
                                GameErrorManager.ErrorCodes.DUMP_NOT_ALLOWED,
                                true
                            );
                        }
                    }
                break;

                case GameAction.GameActions.DROP:
                    if (_gameState.IsPlayerDropPhase(1))
                    {
                        cardIndeces = _CardController.GetValidSelectedCardIndeces();

                        // A drop needs at least three valid selected cards, and fewer raise
                        // INVALID_GAME_ACTION. Outside the drop phase, MUST_DRAW_PHASE is raised
                        // instead.
                        if (cardIndeces.Count > 2)
                        {
                            if (_CardController.IsValidCardAction(GameAction.GameActions.DROP, cardIndeces, 1))
                            {
                                _TableController._P1DropPanel.TouchLock(1.0f);
                                gameActions.Add(new GameAction()
                                {
                                    Action = GameAction.GameActions.DROP, 
                                    SourcePlayer = 1,
                                    SourceCards = CardLogic.CardIndecesToBytes(cardIndeces, true)
                                });
                            }
                        }
                        else
                        {
                            GameErrorManager.Instance.RaiseErrorEvent
                            (
                                GameErrorManager.ErrorCodes.INVALID_GAME_ACTION,
                                false, "Action:DROP Count:" + cardIndeces.Count.ToString()
                            );
                        }
                    }
                    else
                    {
                        GameErrorManager.Instance.RaiseErrorEvent
                        (
                            GameErrorManager.ErrorCodes.MUST_DRAW_PHASE,
                            true
                        );
                    }
                break;
                
                case GameAction.GameActions.SAPAW:
                    if (_gameState.IsPlayerDropPhase(1))
                    {
                        cardIndeces = _CardController.GetValidSelectedCardIndeces(cardIdx);
                        if (cardIndeces.Count > 0)
                        {
                            // The tapped card's area tells whose meld receives the sapaw; an area
                            // not listed keeps the default target of 1.
                            byte pileArea = _CardController.GetCardAreaById(cardIdx);
                            byte target = 1;

                            switch (pileArea)
                            {
                                case CardLogic.AREA_P1DROP: target = 1; break;
                                case CardLogic.AREA_P2DROP: target = 2; break;
                                case CardLogic.AREA_P3DROP: target = 3; break;
                            }

                            if (_CardController.IsValidCardAction(GameAction.GameActions.SAPAW, cardIndeces, 1, _CardController.MergeIndecesToMeld(cardIndeces, (byte) cardIdx)))
                            {
                                gameActions.Add(new GameAction()
                                {
                                    Action = GameAction.GameActions.SAPAW, 
                                    SourcePlayer = 1,
                                    TargetPlayer = target,
                                    SourceCards = CardLogic.CardIndecesToBytes(cardIndeces, true),
                                    TargetCard = (byte) cardIdx
                                });
                            }
                        }
                        else
                        {
                            GameErrorManager.Instance.RaiseErrorEvent
                            (
                                GameErrorManager.ErrorCodes.INVALID_GAME_ACTION,
                                false, "Action:SAPAW Count:" + cardIndeces.Count.ToString() + " Index:" + cardIdx.ToString()
                            );
                        }
                    }
                    else
                    {
                        GameErrorManager.Instance.RaiseErrorEvent
                        (
                            GameErrorManager.ErrorCodes.MUST_DRAW_PHASE,
                            true
                        );
                    }
                break;

                case GameAction.GameActions.END_TURN:
                    // IsNormalPlayerTurn has already passed, so PlayerTurn is 1 and these actions
                    // come from seat 1. A fight gets no ACKNOWLEDGE.
                    gameActions.Add(new GameAction(){Action = GameAction.GameActions.END_TURN, SourcePlayer = (byte) _gameState.PlayerTurn});

                    if (_isMultiplayer)
                    {
                        gameActions.Add(new GameAction(){Action = GameAction.GameActions.ACKNOWLEDGE, SourcePlayer = 1});
                    }
                break;

                case GameAction.GameActions.TONGITS:
                    gameActions.Add(new GameAction(){Action = GameAction.GameActions.TONGITS, SourcePlayer = (byte) _gameState.PlayerTurn});

                    if (_isMultiplayer)
                    {
                        gameActions.Add(new GameAction(){Action = GameAction.GameActions.ACKNOWLEDGE, SourcePlayer = 1});
                    }
                break;

                case GameAction.GameActions.FIGHT:
                    gameActions.Add(new GameAction(){Action = GameAction.GameActions.FIGHT, SourcePlayer = (byte) _gameState.PlayerTurn});
                break;

                default:
                    TraceMessage("Unhandled User Action: " + gameAction.ToString());
                break;
            }

            // An empty list queues and relays nothing.
            if (gameActions.Count > 0)
            {
                AddActions(gameActions);
                RelayGameActions(gameActions);
            }
        }
    }

    private void DoUserConfirmTongits()
    {
        // Only traces the question; no dialog is shown and no action is added.
        TraceMessage("Your current Hand's Value is zero, do you want to declare Tongits or just have Zero Count?");
    }

    private bool IsNormalPlayerTurn()
    {
        // Seat 1 may act only when not spectating, on its own turn, in a started round, and
        // without a pending penalty.
        return (!_isSpectator && (_gameState.PlayerTurn == 1) && (_gameState.Status == GameState.GameStatus.STARTED) && !_isPenalty);
    }

    /// <summary>
    /// Decides whether to declare Tongits for seat 1. Any of these raises it: the mandatory state,
    /// the joker state during the discard phase, a user request, or a deck type other than JOKERS.
    /// Example: on a jokers deck, the automatic check after a pick with TONGITS_NORMAL raises
    /// nothing, so the user must press the button. Any other non-NONE state raises nothing, and a
    /// user request with no Tongits state raises INVALID_TONGITS.
    /// </summary>
    private bool RaiseTongitsState(bool userInitiated = false)
    {
        bool raiseState = false;
        CardController.ActionStates tongitsState = _CardController.GetTongitsState();

        if (tongitsState != CardController.ActionStates.NONE)
        {
            bool isJoker = _gameState.GameSetting.DeckType == GameSettings.DeckTypes.JOKERS;
            bool tongitsNormal = tongitsState == CardController.ActionStates.TONGITS_NORMAL;
            bool tongitsJoker = tongitsState == CardController.ActionStates.TONGITS_JOKER;
            bool tongitsMandatory = tongitsState == CardController.ActionStates.TONGITS_MANDATORY;
            bool tongitsFree = tongitsNormal || tongitsJoker || tongitsMandatory;

            if (tongitsFree)
            {
                if (tongitsMandatory)
                {
                    raiseState = true;
                }

                if (_gameState.P1State.DiscardPhaseEnabled && tongitsJoker)
                {
                    raiseState = true;
                }
                else if (userInitiated && tongitsFree)
                {
                    raiseState = true;
                }
                else if (!isJoker)
                {
                    raiseState = true;
                }
            }

            if (raiseState)
            {
                DoUserAction(GameAction.GameActions.TONGITS, -1);
            }
        }
        else if (userInitiated)
        {
            GameErrorManager.Instance.RaiseErrorEvent
            (
                GameErrorManager.ErrorCodes.INVALID_TONGITS,
                false,
                "Please group and connect your cards to get a Hand's Value of zero."
            );
        }

        return raiseState;
    }

    /// <summary>
    /// Practice games fight at once; other games open the sidekick dialog in fight mode first. An
    /// ineligible call raises FIGHT_NOT_ALLOWED.
    /// </summary>
    private void RaiseFight()
    {
        if (_gameState.CanPlayerFightThisTurn(1))
        {
            if (_gameState.GameSetting.IsPracticeGame())
            {
                DoUserAction(GameAction.GameActions.FIGHT, -1);
            }
            else
            {
                ShowSidekick(true);
            }
        }
        else
        {
            GameErrorManager.Instance.RaiseErrorEvent
            (
                GameErrorManager.ErrorCodes.FIGHT_NOT_ALLOWED,
                true
            );
        }
    }

    /// <summary>
    /// A payout moves chips and chips won by the same amount.
    /// </summary>
    private void UpdatePlayerPayout(int player, int deltaValue)
    {
        UpdatePlayerChips(player, deltaValue);
        UpdatePlayerChipsWon(player, deltaValue);
    }

    /// <summary>
    /// Chips won falls by the total taken from both pools, so -40 chips and -60 buy-in count as
    /// -100.
    /// </summary>
    private void UpdatePlayerBuyin(int player, int chipsDelta, int buyinDelta)
    {
        UpdatePlayerChips(player, chipsDelta, buyinDelta);
        UpdatePlayerChipsWon(player, (chipsDelta + buyinDelta));
    }

    /// <summary>
    /// Applies a chip change to one seat and animates it, with the bubble showing the chips and
    /// buy-in change combined. A seat number outside 1-3 changes no state and still bubbles the
    /// delta at the P1 location.
    /// </summary>
    private void UpdatePlayerChips(int player, int chipsDelta, int buyinDelta = 0)
    {
        float fromValue = 0f;
        float toValue = 0f;
        BubbleHUD.BubbleLocations bubbleLocation = BubbleHUD.BubbleLocations.P1;

        switch (player)
        {
            case 1: 
                bubbleLocation = BubbleHUD.BubbleLocations.P1;
                fromValue = _gameState.P1State.Chips;
                toValue = (_gameState.P1State.Chips + chipsDelta);
                _gameState.P1State.Chips += chipsDelta;

                // Practice games store seat 1's chips in PlayerPrefs after each change.
                if (_gameState.GameSetting.IsPracticeGame())
                {
                    SaveLocalGame();
                }
            break;
            case 2: 
                bubbleLocation = BubbleHUD.BubbleLocations.P2;
                fromValue = _gameState.P2State.Chips;
                toValue = (_gameState.P2State.Chips + chipsDelta);
                _gameState.P2State.Chips += chipsDelta;
            break;
            case 3: 
                bubbleLocation = BubbleHUD.BubbleLocations.P3;
                fromValue = _gameState.P3State.Chips;
                toValue = (_gameState.P3State.Chips + chipsDelta);
                _gameState.P3State.Chips += chipsDelta;
            break;
        }

        _BubbleHUD.BubbleChips((chipsDelta + buyinDelta), bubbleLocation);
        _TableController.UpdatePlayerChips(player, fromValue, toValue);

        // Buy-in is touched only when its delta is not zero.
        if (buyinDelta != 0)
        {
            switch (player)
            {
                case 1:
                    fromValue = _gameState.P1State.BuyinChips;
                    toValue = (_gameState.P1State.BuyinChips + buyinDelta);
                    _gameState.P1State.BuyinChips += buyinDelta;
                break;
                
                case 2:
                    fromValue = _gameState.P2State.BuyinChips;
                    toValue = (_gameState.P2State.BuyinChips + buyinDelta);
                    _gameState.P2State.BuyinChips += buyinDelta;
                break;
                
                case 3:
                    fromValue = _gameState.P3State.BuyinChips;
                    toValue = (_gameState.P3State.BuyinChips + buyinDelta);
                    _gameState.P3State.BuyinChips += buyinDelta;
                break;
            }
            _TableController.UpdatePlayerBuyinChips(player, fromValue, toValue);
        }
    }

    public void UpdateCoins(float fromValue, float toValue)
    {
        _TableController.UpdatePlayerCoins(fromValue, toValue);
    }

    /// <summary>
    /// Chips are stored as a float under P1ChipsTemp and read back for the trace.
    /// </summary>
    private void SaveLocalGame()
    {
        PlayerPrefs.SetFloat("P1ChipsTemp", _gameState.P1State.Chips);
        TraceMessage("P1 Chips Saved: " + PlayerPrefs.GetFloat("P1ChipsTemp").ToString());
    }

    /// <summary>
    /// Same pattern as UpdatePlayerChips, applied to the chips-won counter and without bubbles.
    /// </summary>
    private void UpdatePlayerChipsWon(int player, int deltaValue)
    {
        float fromValue = 0f;
        float toValue = 0f;

        switch (player)
        {
            case 1: 
                fromValue = _gameState.P1State.ChipsWon;
                toValue = (_gameState.P1State.ChipsWon + deltaValue);
                _gameState.P1State.ChipsWon += deltaValue;
            break;
            case 2: 
                fromValue = _gameState.P2State.ChipsWon;
                toValue = (_gameState.P2State.ChipsWon + deltaValue);
                _gameState.P2State.ChipsWon += deltaValue;
            break;
            case 3: 
                fromValue = _gameState.P3State.ChipsWon;
                toValue = (_gameState.P3State.ChipsWon + deltaValue);
                _gameState.P3State.ChipsWon += deltaValue;
            break;
        }

        _TableController.UpdatePlayerChipsWon(player, fromValue, toValue);
    }

    /// <summary>
    /// Only the new total is shown. A seat outside 1-3 changes nothing and sends 0 to the table.
    /// </summary>
    private void UpdatePlayerRoundsWon(int player, int deltaValue)
    {
        float toValue = 0f;

        switch (player)
        {
            case 1: _gameState.P1State.RoundsWon += deltaValue; toValue = _gameState.P1State.RoundsWon; break;
            case 2: _gameState.P2State.RoundsWon += deltaValue; toValue = _gameState.P2State.RoundsWon; break;
            case 3: _gameState.P3State.RoundsWon += deltaValue; toValue = _gameState.P3State.RoundsWon; break;
        }

        _TableController.UpdatePlayerRoundsWon(player, toValue);
    }

    /// <summary>
    /// A positive change bubbles chips onto the pot and animates it; zero or a negative change only
    /// updates the display. The stored pot changes after the display call, which starts from the
    /// old value.
    /// </summary>
    private void UpdateHittersPot(int deltaValue)
    {
        float fromValue = _gameState.HitterPot;
        int betAmount = _gameState.GameSetting.BetAmount;

        if (deltaValue > 0)
        {
            _BubbleHUD.BubbleChips(deltaValue, BubbleHUD.BubbleLocations.HITTERS);        
            _TableController.UpdateHittersPot(fromValue, (fromValue + deltaValue), betAmount, true);
        }
        else
        {
            _TableController.UpdateHittersPot(fromValue, (fromValue + deltaValue), betAmount, false);
        }

        _gameState.HitterPot += deltaValue;
    }

    private void UpdateKillersPot(int deltaValue)
    {
        float fromValue = _gameState.KillerPot;

        if (deltaValue > 0)
        {
            _BubbleHUD.BubbleChips(deltaValue, BubbleHUD.BubbleLocations.KILLERS);
            _TableController.UpdateKillersPot(fromValue, (fromValue + deltaValue), true);
        }
        else
        {
            _TableController.UpdateKillersPot(fromValue, (fromValue + deltaValue), false);
        }

        _gameState.KillerPot += deltaValue;
    }

    /// <summary>
    /// Seat 1's penalty shows over its hand, and the other seats' penalties show over their drop
    /// areas.
    /// </summary>
    private void BubblePenalty(int player)
    {
        string message = "PENALTY!";

        switch (player)
        {
            case 1: _BubbleHUD.BubbleText(message, BubbleHUD.BubbleLocations.P1HAND); break;
            case 2: _BubbleHUD.BubbleText(message, BubbleHUD.BubbleLocations.P2DROP); break;
            case 3: _BubbleHUD.BubbleText(message, BubbleHUD.BubbleLocations.P3DROP); break;
        }
    }

    /// <summary>
    /// The screen locker and the table lock always change together through this pair of methods.
    /// </summary>
    public void LockScreen()
    {
        _CurtainController.SetScreenLocker(true);
        _TableController.SetGameTableLock(true);
    }

    public void UnlockScreen()
    {
        _CurtainController.SetScreenLocker(false);
        _TableController.SetGameTableLock(false);
    }

    /// <summary>
    /// The wheel shown by drop, sapaw and chow is hidden in OnCardActionComplete.
    /// </summary>
    private void ShowProgressWheel()
    {
        _CurtainController.SetProgressWheel(true);
    }

    private void HideProgressWheel()
    {
        _CurtainController.SetProgressWheel(false);
    }

    //
    // Game Events
    //

    private void OnCardActionComplete(string action)
    {
        // Unlock Screen
        if (IsNormalPlayerTurn())
        {
            // After seat 1's own pick, drop, chow or sapaw, Tongits is checked automatically and
            // the guides are refreshed; after a dump neither runs.
            if (action != "EVT_DUMP_COMPLETE")
            {
                RaiseTongitsState();
                HighlightSmartDumpActions(); // Update Dump/Chow Guides
            }

            // The lock set by the card handler is lifted here, after a dump as well.
            UnlockScreen();
            HideProgressWheel();
        }

        // Multiplayer completes with the same timings as most other actions. Single-player passes
        // 0.35 and 0.4 after a dump, and 0.2 and 0.5 otherwise.
        if (_isMultiplayer)
        {
            _ActionExecutor.ActionDone(true, 0.4f, 1.0f);
        }
        else
        {
            if (action == "EVT_DUMP_COMPLETE")
            {
                _ActionExecutor.ActionDone(false, 0.35f, 0.4f);
            }
            else
            {
                _ActionExecutor.ActionDone(false, 0.2f, 0.5f);
            }
        }
    }

    /// <summary>
    /// Reports the failed move with its sequence number, then tells the executor the action failed.
    /// Any other action type skips the report but still fails.
    /// </summary>
    private void OnCardActionError(GameAction gameAction)
    {
        switch (gameAction.Action)
        {
            case GameAction.GameActions.PICK:
                GameErrorManager.Instance.RaiseErrorEvent
                (
                    GameErrorManager.ErrorCodes.INVALID_GAME_ACTION,
                    false, "Seq:" + gameAction.ActionSeq.ToString() + " Action:PICK Index:" + gameAction.TargetCard.ToString()
                );
            break;
            case GameAction.GameActions.DUMP:
                GameErrorManager.Instance.RaiseErrorEvent
                (
                    GameErrorManager.ErrorCodes.INVALID_GAME_ACTION,
                    false, "Seq:" + gameAction.ActionSeq.ToString() + " Action:DUMP Index:" + gameAction.TargetCard.ToString()
                );
            break;
            case GameAction.GameActions.DROP:
                GameErrorManager.Instance.RaiseErrorEvent
                (
                    GameErrorManager.ErrorCodes.INVALID_GAME_ACTION,
                    false, "Seq:" + gameAction.ActionSeq.ToString() + " Action:DROP Index:" + gameAction.SourceCards.ToString()
                );
            break;
            case GameAction.GameActions.SAPAW:
                GameErrorManager.Instance.RaiseErrorEvent
                (
                    GameErrorManager.ErrorCodes.INVALID_GAME_ACTION,
                    false, "Seq:" + gameAction.ActionSeq.ToString() + " Action:SAPAW Index:" + gameAction.SourceCards.ToString()
                );
            break;
            case GameAction.GameActions.CHOW:
                GameErrorManager.Instance.RaiseErrorEvent
                (
                    GameErrorManager.ErrorCodes.INVALID_GAME_ACTION,
                    false, "Seq:" + gameAction.ActionSeq.ToString() + " Action:CHOW Index:" + gameAction.SourceCards.ToString()
                );
            break;
        }

        _ActionExecutor.ActionFailed(true, 0.4f, 1.0f);
    }

    /// <summary>
    /// Main entry point for queued actions. JsonUtility overwrites a fresh GameAction, so fields
    /// missing from the JSON keep their defaults.
    /// </summary>
    private void OnNextAction(string serializedParams)
    {
        TraceMessage("Execute Action: " + serializedParams);

        // Main Flow
        GameAction gameAction = new GameAction();
        JsonUtility.FromJsonOverwrite(serializedParams, gameAction);

        switch (gameAction.Action)
        {
            case GameAction.GameActions.SET_CARDS: SetCards(gameAction); break;
            case GameAction.GameActions.DEDUCT_BETS: DeductBets(); break;
            
            // DEAL_CARDS uses DeckEnabled as the animate flag.
            case GameAction.GameActions.DEAL_CARDS: DealCards(gameAction.DeckEnabled); break;
            case GameAction.GameActions.START: StartGameAction(gameAction.SourcePlayer); break;
            case GameAction.GameActions.PLAY: FlipCardsAndStartGame(); break;
            
            case GameAction.GameActions.SET_TURN: SetTurn(gameAction); break;
            // Cards are repositioned after every END_TURN.
            case GameAction.GameActions.END_TURN: EndTurn(); RefreshCardPositions(); break;
            case GameAction.GameActions.PICK: PickAction(gameAction); break;
            case GameAction.GameActions.DUMP: DumpAction(gameAction); break;
            case GameAction.GameActions.DROP: DropAction(gameAction); break;
            case GameAction.GameActions.SAPAW: SapawAction(gameAction); break;
            case GameAction.GameActions.CHOW: ChowAction(gameAction); break;
            
            case GameAction.GameActions.BISAKLAT:
            case GameAction.GameActions.TONGITS:
            case GameAction.GameActions.DECK_EMPTY:
                EndGameAction(gameAction);
            break;

            case GameAction.GameActions.FIGHT: FightAction(gameAction); break;
            case GameAction.GameActions.CHALLENGE:
            case GameAction.GameActions.FOLD:
                FightResponseAction(gameAction);
            break;

            case GameAction.GameActions.NOCHIPS_P1:
            case GameAction.GameActions.NOCHIPS_P2:
            case GameAction.GameActions.NOCHIPS_P3:
            case GameAction.GameActions.NOCHIPS_P1P2:
            case GameAction.GameActions.NOCHIPS_P1P3:
            case GameAction.GameActions.NOCHIPS_P2P3:
                OnGameOverAction(gameAction);
            break;

            case GameAction.GameActions.ACKNOWLEDGE: AcknowledgeAction(gameAction.SourcePlayer); break;
            case GameAction.GameActions.ACTION_DELAY: ActionDelay(gameAction.TurnTimer); break;

            // An unknown action raises UNKNOWN_GAME_ACTION; this path calls neither ActionDone nor
            // ActionFailed.
            default:
                GameErrorManager.Instance.RaiseErrorEvent
                (
                    GameErrorManager.ErrorCodes.UNKNOWN_GAME_ACTION,
                    false, "Action:" + gameAction.Action.ToString()
                );
            break;
        }
    }

    private void RefreshCardPositions()
    {
        _CardController.RefreshCardPilePositions(CardLogic.GroupMethods.DEFAULT, true);
    }

    /// <summary>
    /// Routes a tap by the card's area, but only on seat 1's normal turn and for a non-negative
    /// index.
    /// </summary>
    private void OnCardSelected(int cardIdx)
    {
        if (IsNormalPlayerTurn() && (cardIdx >= 0))
        {
            byte area = _CardController.GetCardAreaById(cardIdx);

            switch (area)
            {
                case CardLogic.AREA_DECK:
                    DoUserAction(GameAction.GameActions.PICK, cardIdx);
                break;

                // Dump taps are ignored while the dump viewer is open.
                case CardLogic.AREA_DUMP:
                    if (!_isDumpViewed)
                    {
                        DoUserAction(GameAction.GameActions.DUMP, cardIdx);
                    }
                break;

                // Hand taps change no state here; they only refresh the smart-action highlights
                // and the dump and chow guides.
                case CardLogic.AREA_P1HAND:
                    _CardController.HighlightSmartActions();
                    HighlightSmartDumpActions(); // Update Dump/Chow Guides
                break;

                // A tap on any drop area is a sapaw onto that meld.
                case CardLogic.AREA_P1DROP:
                case CardLogic.AREA_P2DROP:
                case CardLogic.AREA_P3DROP:
                    DoUserAction(GameAction.GameActions.SAPAW, cardIdx);
                break;
            }
        }
    }

    /// <summary>
    /// The selection is copied so that adding the pile top leaves the controller's list unchanged.
    /// One selected card marks a dump as valid. Otherwise the pile top, when there is one, joins
    /// the selection, and the chow guide is valid if the BEST grouping forms a meld.
    /// </summary>
    private void HighlightSmartDumpActions()
    {
        List<int> selectedIndeces = new List<int>(_CardController.GetSelectedCardIndeces());

        if (selectedIndeces.Count == 1)
        {
            ShowDumpGuides(true, false);
        }
        else
        {
            int pileTopIdx = _CardController.GetPileTopIdx(false);

            if (pileTopIdx != -1)
            {
                selectedIndeces.Add(pileTopIdx);
                ShowDumpGuides(false, CardLogic.IsMeld(CardLogic.GroupCards(selectedIndeces, CardLogic.GroupMethods.BEST, false)));
            }
            else
            {
                ShowDumpGuides(false, false);
            }
        }
    }

    /// <summary>
    /// PANEL_DUMP passes -1, which the DUMP branch of DoUserAction never uses as a card index. Seat
    /// 1's panel calls SelectCards only when not spectating.
    /// </summary>
    private void OnTablePanelTouched(string panel)
    {
        switch (panel)
        {
            case "PANEL_P1": 
                if (!_isSpectator) 
                {
                    _CardController.SelectCards(-1, false);
                }
            break;
            case "PANEL_DUMP": DoUserAction(GameAction.GameActions.DUMP, -1); break;
            case "PANEL_P1DROP": DoUserAction(GameAction.GameActions.DROP, -1); break;

            case "MEGA_JACKPOT1":
                _DialogPanelManager.ShowMegaJackpotDialog("1", _spriteLibrary);
            break;

            case "MEGA_JACKPOT2":
                _DialogPanelManager.ShowMegaJackpotDialog("2", _spriteLibrary);
            break;
        }
    }

    /// <summary>
    /// The penalty lasts until the next SET_TURN clears it, and the turn marker is cleared in the
    /// meantime.
    /// </summary>
    private void OnTablePanelExpired()
    {
        _isPenalty = true;
        _TableController.SetPlayerTurn(0);
    }

    /// <summary>
    /// Fight and Tongits calls work only on seat 1's normal turn and raise an unavailable error
    /// otherwise. Going to the lobby asks for confirmation; exiting the app does not.
    /// </summary>
    private void OnTablePanelAction(string action)
    {
        switch (action)
        {
            case "CMD_CALL_FIGHT":
                if (IsNormalPlayerTurn())
                {
                    RaiseFight();
                }
                else
                {
                    GameErrorManager.Instance.RaiseErrorEvent
                    (
                        GameErrorManager.ErrorCodes.FIGHT_UNAVAILABLE,
                        true
                    );
                }
            break;

            case "CMD_CALL_TONGITS":
                if (IsNormalPlayerTurn())
                {
                    RaiseTongitsState(true);
                }
                else
                {
                    GameErrorManager.Instance.RaiseErrorEvent
                    (
                        GameErrorManager.ErrorCodes.TONGITS_UNAVAILABLE,
                        true
                    );
                }
            break;

            case "CMD_GO_LOBBY": 
                QuitGame(); 
            break;

            case "CMD_EXIT_GAME":
                _AppFramework.ExitApp();
            break;
        }
    }

    /// <summary>
    /// Flashes the screen and spawns the hit effect, then opens the challenge dialog 0.7 s later.
    /// </summary>
    private void OnEnemyRaiseFight(int player)
    {
        _ParticleFxSpawner.Spawn("FIGHT_HIT", Vector3.zero, string.Empty);
        _CurtainController.SetScreenFlasher(true);
        StartCoroutine(AnimateRaiseFight(player));
    }

    private IEnumerator AnimateRaiseFight(int player)
    {
        yield return new WaitForSeconds(0.7f);

        GameSettings gameSettings = _gameState.GameSetting;
        PlayerAvatar playerAvatar = _TableController.GetPlayerAvatar(player);
        // The eligibility result picks the message and is passed to the dialog; non-practice games
        // get the sidekick variant.
        bool canChallenge = _gameState.CanPlayerChallengeThisTurn(1);

        if (gameSettings.IsPracticeGame())
        {   
            _DialogPanelManager.ShowFightDialog
            (
                string.Empty,
                canChallenge ? "Do you want to Challenge?" : "Sorry, you are not qualified to Challenge",
                _spriteLibrary, 
                playerAvatar.GetPlayerName(),
                "P" + player.ToString(),
                canChallenge
            );
        }
        else
        {
            _DialogPanelManager.ShowFightSidekickDialog
            (
                string.Empty,
                canChallenge ? "Do you want to Challenge?\nYou can consult a Sidekick if unsure." : "Sorry, you are not qualified to Challenge",
                _spriteLibrary, 
                playerAvatar.GetPlayerName(),
                "P" + player.ToString(),
                canChallenge
            );
        }
    }

    private void OnSidekickCall()
    {
        ShowSidekick(false);
    }

    /// <summary>
    /// GameLogic's analysis of the current state is passed to the dialog together with the sidekick
    /// already chosen this turn.
    /// </summary>
    private void ShowSidekick(bool isFight)
    {
        bool thinkChallenge = GameLogic.GetSidekickFightAnalysis(_gameState, isFight);
        _DialogPanelManager.ShowSidekickDialog("Sidekick", _spriteLibrary, isFight, thinkChallenge, _selectedSidekickId);
    }

    private void OnSidekickUse(string serializedParams)
    {
        _selectedSidekickId = Convert.ToInt32(serializedParams);

        // An id of 0 or less is stored but not reported as used.
        if (_selectedSidekickId > 0)
        {
            _AppFramework.OnSidekickUsed(_selectedSidekickId);
        }
    }

    /// <summary>
    /// Queues a dump followed by TONGITS or by END_TURN. It acts only when exactly one card is
    /// selected, and it relays nothing.
    /// </summary>
    public void OnUserZeroCount(bool declareTongits)
    {
        List<int> selectedIndeces = _CardController.GetSelectedCardIndeces();

        if (selectedIndeces.Count == 1)
        {
            GameAction gameActionDump;

            gameActionDump = new GameAction()
            {
                Action = GameAction.GameActions.DUMP, 
                SourcePlayer = 1,
                TargetCard = (byte) selectedIndeces[0]
            };

            if (declareTongits)
            {
                AddAction(gameActionDump);
                gameActionDump = new GameAction(){Action = GameAction.GameActions.TONGITS, SourcePlayer = 1};
                AddAction(gameActionDump);
            }
            else
            {
                AddAction(gameActionDump);
                gameActionDump = new GameAction(){Action = GameAction.GameActions.END_TURN, SourcePlayer = 1};
                AddAction(gameActionDump);
            }
        }
    }

    /// <summary>
    /// Records seat 1's answer. Practice games go straight to the result; other games relay the
    /// action, numbered one past the executor's sequence, and then queue it so that
    /// FightResponseAction resolves it.
    /// </summary>
    private void OnUserChallenge(bool challenge)
    {
        _gameState.P1State.EndGameState.Status = (challenge) ? GameState.GameStatus.CHALLENGED : GameState.GameStatus.FOLDED;
        _ParticleFxSpawner.Spawn((challenge) ? "CHALLENGE" : "FOLD", Vector3.zero, string.Empty);

        if (_gameState.GameSetting.IsPracticeGame())
        {
            GetEndGameResult();
        }
        else
        {
            List<GameAction> gameActions = new List<GameAction>();
            int nextActionSeq = _ActionExecutor.GetActionSequence() + 1;
            
            if (challenge)
            {
                gameActions.Add(new GameAction(){Action = GameAction.GameActions.CHALLENGE, SourcePlayer = 1, ActionSeq = nextActionSeq});
            }
            else
            {
                gameActions.Add(new GameAction(){Action = GameAction.GameActions.FOLD, SourcePlayer = 1, ActionSeq = nextActionSeq});
            }

            RelayGameActions(gameActions);
            AddActions(gameActions);
        }
    }

    private void OnViewDump()
    {
        // While the viewer is open, game controls are off and dump taps are ignored.
        _isDumpViewed = true;
        _TableController.SetGameControls(false);
        _DialogPanelManager.ShowDialog("VIEW_DUMP_DIALOG");
        _CardController.ViewDumpPile();
    }

    private void OnCloseDump()
    {
        _isDumpViewed = false;
        _CardController.CloseDumpPile();
        _TableController.SetGameControls(true);
    }
        
    /// <summary>
    /// Builds two newline-separated columns that must line up row by row. "Bonus Cards" ends in an
    /// extra newline because two value rows follow it: the bonus card and whether dropped melds
    /// pay.
    /// </summary>
    private void OnGameSettings()
    {
        string keys = string.Empty;
        string values = string.Empty;
		GameSettings gameSetting = _gameState.GameSetting;

		keys = "Bet Amount :";
		values = "$" + gameSetting.BetAmount.ToString("N0");

		keys += "\nDeck Type :";
		values += "\n" + ((gameSetting.DeckType == GameSettings.DeckTypes.STANDARD) ? "Standard Deck (52 cards)" : "Jokers Deck (54 cards)");
		
		keys += "\nFight Requirement :";
		values += "\n" + ((gameSetting.FightMode == GameSettings.FightModes.ONE_DOWN) ? "1 Dropped Meld" : "2 Dropped Melds");

		keys += "\nChallenge Mode :";
		values += "\n" + ((gameSetting.ChallengeMode == GameSettings.ChallengeModes.SECRETS) ? "Secret Melds can Challenge" : (gameSetting.ChallengeMode == GameSettings.ChallengeModes.NDNC) ? "No Drop, No Challenge" : "Anyone can Challenge");

		keys += "\nBonus Cards :\n";
		values += "\n" + ((gameSetting.BonusCard == GameSettings.BonusCards.ACES) ? "Aces" : (gameSetting.BonusCard == GameSettings.BonusCards.KINGS) ? "Kings" : "None");
		values += "\n" + ((gameSetting.PayDroppedBonusCards) ? "Include Dropped Melds" : "Exclude Dropped Melds");

		keys += "\nSapaw Mode :\n";
		values += "\n" + ((gameSetting.SapawMandatory) ? "Mandatory" : "Optional");

        _DialogPanelManager.ShowGameSettings(keys, values);
    }

    private void OnGameHelp()
    {
        // Opens the mechanics help; StartGameAction also calls this on the first round started.
        GameErrorManager.Instance.RaiseInfoEvent
        (
            GameErrorManager.InfoCodes.GAME_MECHANICS
        );
    }

    private void OnBattleRules()
    {
        GameErrorManager.Instance.RaiseInfoEvent
        (
            GameErrorManager.InfoCodes.BATTLE_RULES
        );
    }

    /// <summary>
    /// Seat 1 opens its own profile at the requested page. Other seats are fetched by account id in
    /// multiplayer, or shown from opponent data otherwise.
    /// </summary>
    private void OnViewProfile(int player, int profilePage = 1)
    {
        switch (player)
        {
            case 1:
                _AppFramework.FetchProfile(string.Empty, profilePage);
            break;

            default:
                string acctId = _gameState.GetPlayerState(player).AcctId;

                if (_isMultiplayer)
                {
                    _AppFramework.FetchProfile(acctId);
                }
                else
                {
                    _AppFramework.ShowOpponentProfile(acctId);
                }
            break;
        }
    }

    private IEnumerator OnBetComplete()
    {
        // Waits 0.9 s after the bet bubbles start, then adds three bets to each pot in play and
        // completes DEDUCT_BETS.
        yield return new WaitForSeconds(0.9f);
        int deltaValue = (_gameState.GameSetting.BetAmount * 3);
        UpdateHittersPot(deltaValue);

        if (_gameState.GameSetting.IsKillersGame())
        {
            UpdateKillersPot(deltaValue);
        }

        _soundClipLibrary.PlaySound("POT_CHIPS");
        _ActionExecutor.ActionDone(false, 0.2f, 0.3f);
    }

	private void OnSpawnFX(string serializedParams)
	{
        // Spawn parameters arrive as JSON; fields missing from it keep their defaults.
        BasicIndexedSpawner.SpawnerParams spawnerParams = new BasicIndexedSpawner.SpawnerParams();
        JsonUtility.FromJsonOverwrite(serializedParams, spawnerParams);
        _ParticleFxSpawner.Spawn(spawnerParams.PrefabKey, spawnerParams.SpawnPos, string.Empty);
	}

    /// <summary>
    /// Builds a timeline post for a level, record or jackpot notification, then completes the
    /// notification too, so sharing also grants the reward. Types not listed post with an empty key
    /// and details.
    /// </summary>
    private void OnNotificationShare(string serializedParams)
    {
        int notificationId = Convert.ToInt32(serializedParams);
        string promoKey = string.Empty;
        string details = string.Empty;
        string imageKey = string.Empty;
        UserStats userStats = UserDataManager.Instance.GetUserProfile().GetUserStats();
        UserNotification userNotification = UserDataManager.Instance.UserNotifications.GetData(notificationId);

        switch ((UserNotification.NotificationTypes)userNotification.GroupId)
        {
            case UserNotification.NotificationTypes.LEVEL_UP:
                promoKey = "LEVEL UP";
                details = " has just reached Level " + userNotification.ReferenceId + " in Tongits Wars!";
                imageKey = userNotification.ReferenceId.ToString();
            break;

            case UserNotification.NotificationTypes.BEST_COMBO:
                promoKey = "BEST COMBO";
                details = " has just set a new career record in Tongits Wars! Best Winning Combo: " + userStats.DecodeBestCombo(false);
            break;

            case UserNotification.NotificationTypes.BIGGEST_POT:
                promoKey = "BIGGEST POT";
                details = " has just set a new career record in Tongits Wars! Biggest Pot Won: " + userStats.BiggestPot.ToString("N0") + " chips";
            break;

            case UserNotification.NotificationTypes.LONGEST_HITS:
                promoKey = "LONGEST HITS";
                details = " has just set a new career record in Tongits Wars! Longest Hits: " + userStats.LongestHits.ToString("N0") + " rounds";
            break;

            case UserNotification.NotificationTypes.WIN_STREAK:
                promoKey = "WIN STREAK";
                details = " has just set a new career record in Tongits Wars! Winning Streak: " + userStats.StraightWins.ToString("N0") + " rounds";
            break;

            case UserNotification.NotificationTypes.MEGA_JACKPOT:
                GameJackpot gameJackpot = GameDataManager.Instance.GameJackpots.GetData(userNotification.ReferenceId);
                promoKey = "MEGA JACKPOT";
                details = " has won the " + gameJackpot.JackpotName + " Mega Jackpot win a total prize of " + gameJackpot.JackpotPrize.ToString("N0") + " chips!";
                imageKey = userNotification.ReferenceId.ToString();
            break;
        }

        _AppFramework.PostToTimeline(promoKey, FacebookManager.Instance.LoggedInUser.FirstName + details, imageKey);
        OnNotificationComplete(serializedParams);
        TraceMessage("Notification Share: " + serializedParams + " Details: " + details);
    }

	/// <summary>
	/// Grants the reward for one notification and moves to the next. The server is told first, the
	/// reward depends on the notification type, and the notification is removed before the queue
	/// resumes toward the stored transition. The delay is 2.5 s when the list held only this
	/// notification and 1.2 s otherwise.
	/// </summary>
	private void OnNotificationComplete(string serializedParams)
	{
        string successSound = string.Empty;
        int prevNotifCount = _userNotifications.Count;

        TraceMessage("Notification Complete: " + serializedParams);
        int notificationId = Convert.ToInt32(serializedParams);
        _AppFramework.RelayProcessNotification(notificationId);
        int bonusChips = 0;
        int bonusGold = 0;
        UserProfile userProfile = UserDataManager.Instance.GetUserProfile();
        UserStats userStats = userProfile.GetUserStats();
        long oldChips = userStats.GameUnits;
        long oldCoins = userStats.GameCurrency;
        int oldMembership = userProfile.Membership;
        UserNotification userNotification = UserDataManager.Instance.UserNotifications.GetData(notificationId);

        switch ((UserNotification.NotificationTypes)userNotification.GroupId)
        {
            case UserNotification.NotificationTypes.LEVEL_UP:
                GameLevel gameLevel = GameDataManager.Instance.GameLevels.GetData(userNotification.ReferenceId);
                bonusChips = gameLevel.BonusUnits;
            break;

            case UserNotification.NotificationTypes.PROCESS_ORDER:
                GameProduct gameProductPurchase = GameDataManager.Instance.GameProducts.GetData(userNotification.ReferenceId);

                if (gameProductPurchase.Category == 1) // Is Token Pack
                {
                    // Token packs are credited at their total value for the membership held before
                    // this notification.
                    bonusChips = (int) GameDataManager.Instance.GetProductTotalValue(oldMembership, gameProductPurchase);
                }
                else if (gameProductPurchase.IsTongJar()) // Is TongJar
                {
                    // The tong jar pays out its full balance and is then emptied.
                    bonusChips = userStats.TongJar;
                    userStats.TongJar = 0;
                    _AppFramework.UpdateLobbyTongJar(0);
                }
                else if (gameProductPurchase.IsHitterSpin()) // Is Hitter Spin
                {
                    UserBonus hitterSpin = UserDataManager.Instance.GetUserBonusByType(GameBonus.GameBonusTypes.HITTER_SPIN);

                    if (hitterSpin != null)
                    {
                        int multiplier = _AppFramework.GetHitterSpinMultiplier(hitterSpin.Status, gameProductPurchase.IsSpecialHitterSpin());
                        // The extra chips are the spin's units times one less than the multiplier,
                        // so 500 units at 3x add 1000. Free spins are rescheduled one interval
                        // ahead, and the spin is reset.
                        bonusChips = (hitterSpin.BonusUnits * (multiplier - 1));
                        GameBonus gameBonus = GameDataManager.Instance.GameBonuses.GetData(hitterSpin.BonusId);

                        if (gameProductPurchase.IsFreeHitterSpin())
                        {
                            hitterSpin.Reschedule(gameBonus.GetNextBonusDate(1));
                        }

                        // Reset Hitter Spin
                        hitterSpin.BonusUnits = 0;
                        hitterSpin.Status = 0;
                    }
                }
            break;

            case UserNotification.NotificationTypes.COMPLETE_ORDER:
                UserOrder userOrderVoucher = UserDataManager.Instance.UserOrders.GetData(userNotification.ReferenceId);
                GameProduct gameProductVoucher = GameDataManager.Instance.GameProducts.GetData(userOrderVoucher.ProductId);

                if (gameProductVoucher.Category == 2) // Is Gold Pack
                {
                    bonusGold = (int) GameDataManager.Instance.GetProductTotalValue(oldMembership, gameProductVoucher);
                    // Gold packs also add their membership points to VIP points.
                    UserDataManager.Instance.GetUserProfile().GetUserStats().VipPoints += gameProductVoucher.MembershipPoints;
                }
            break;

            case UserNotification.NotificationTypes.VIP_UPGRADE:
                userProfile.Membership = userNotification.ReferenceId;
            break;

            case UserNotification.NotificationTypes.PROMO_CODE:
                GamePrize gamePrizePromo = GameDataManager.Instance.GamePrizes.GetData(userNotification.ReferenceId);
                bonusChips = gamePrizePromo.BonusUnits;
            break;

            case UserNotification.NotificationTypes.GIFT_VOUCHER:
                GamePrize gamePrizeVoucher = GameDataManager.Instance.GamePrizes.GetData(userNotification.ReferenceId);
                bonusGold = gamePrizeVoucher.BonusCurrency;
            break;

            case UserNotification.NotificationTypes.TAPJOY_CURRENCY:
                // The notification's ReferenceId is the gold amount itself.
                bonusGold = userNotification.ReferenceId;
            break;

            case UserNotification.NotificationTypes.MEGA_JACKPOT:
                GameWinner gameWinner = GameDataManager.Instance.GetJackpotWinnerById(userNotification.ReferenceId);
                bonusChips = gameWinner.JackpotPrize;
            break;
        }

        // Chips go through UpdatePlayerChips and the lobby display, while gold only changes the
        // coin displays here. When both are granted, the gold sound plays.
        if (bonusChips > 0)
        {
            UpdatePlayerChips(1, bonusChips);
            _AppFramework.UpdateLobbyChips(oldChips, (oldChips + bonusChips), true);
            successSound = "BONUS_CHIPS";
        }

        if (bonusGold > 0)
        {
            _TableController.UpdatePlayerCoins(oldCoins, (oldCoins + bonusGold));
            _AppFramework.UpdateLobbyCoins(oldCoins, (oldCoins + bonusGold), true);
            successSound = "BONUS_COINS";
        }

        // The notification is removed before the queue reloads its list, so it is not shown again.
        UserDataManager.Instance.UserNotifications.RemoveData(notificationId);
        LockScreen();

        // Play Congrats Sound
        if (successSound != string.Empty)
        {
            SoundClipManager.Instance.PlaySound(successSound, 0.0f);
        }

        ProcessGameNotifications(_transitionState, _gameState.GameSetting.IsMultiplayerGame(), ((prevNotifCount == 1) ? 2.5f : 1.2f));
	}

    /// <summary>
    /// Referral bonuses send app invitations instead of a post, and both paths then collect the
    /// bonus.
    /// </summary>
    private void OnBonusShare(string serializedParams)
    {
        int bonusId = Convert.ToInt32(serializedParams);
        UserBonus userBonus = UserDataManager.Instance.UserBonuses.GetData(bonusId);
        GameBonus gameBonus = GameDataManager.Instance.GameBonuses.GetData(userBonus.BonusId);

        if (userBonus.IsReferral())
        {
            _AppFramework.SendAppInvitation(true);
        }
        else
        {
            string details = " has just collected a " + gameBonus.Name + " of " + userBonus.BonusUnits.ToString("N0") + " chips from Tongits Wars!";
            string imageKey = userBonus.IsMega() ? userBonus.Status.ToString() : string.Empty;
            _AppFramework.PostToTimeline(gameBonus.Name.ToUpper(), FacebookManager.Instance.LoggedInUser.FirstName + details, imageKey);
        }

        OnBonusComplete(serializedParams);
    }

    /// <summary>
    /// Collects a bonus: credits the lobby displays, then reschedules or removes the bonus and
    /// continues.
    /// </summary>
    private void OnBonusComplete(string serializedParams)
    {
        bool bonusReceived = false;

        TraceMessage("Bonus Complete: " + serializedParams);
        int bonusId = Convert.ToInt32(serializedParams);
        UserBonus userBonus = UserDataManager.Instance.UserBonuses.GetData(bonusId);
        GameBonus gameBonus = GameDataManager.Instance.GameBonuses.GetData(userBonus.BonusId);
        UserStats userStats = UserDataManager.Instance.GetUserProfile().GetUserStats();

        // Mega bonuses take their units from AppFramework. Referral bonuses pay units times
        // Status, so 100 units at status 3 pay 300.
        int chipsBonus = (userBonus.IsMega()) ? _AppFramework.GetMegaBonusUnits(userBonus) : userBonus.BonusUnits;

		// Gift Chips
        if (userBonus.IsReferral())
        {
            chipsBonus = (userBonus.BonusUnits * userBonus.Status);
        }

		if (chipsBonus > 0)
		{
	        _AppFramework.UpdateLobbyChips(userStats.GameUnits, (userStats.GameUnits + chipsBonus), true);
		}
		
		// Gift Gold
		if (userBonus.BonusCurrency > 0)
		{
            _AppFramework.UpdateLobbyCoins(userStats.GameCurrency, (userStats.GameCurrency + userBonus.BonusCurrency), true);
		}

        bonusReceived = (chipsBonus > 0 || userBonus.BonusCurrency > 0) ? true : false;

        // Non-mega bonuses are reported to the server.
        if (!userBonus.IsMega())
        {
            _AppFramework.RelayProcessBonus(bonusId);
        }

        // Increment Mega & Update Bonus Timeout
        if (userBonus.IsDaily())
        {
            // Increment Daily Bonus Counter or Reset to 0
            int bonusCounter = ((userBonus.Status + 1) > 4 || userBonus.IsOverdue(gameBonus.Interval, gameBonus.GetIntervalTimeUnits())) ? 0 : (userBonus.Status + 1);

            // Increment Mega after Daily
            UserBonus megaBonus = UserDataManager.Instance.GetUserBonusByType(GameBonus.GameBonusTypes.MEGA);

            // The daily counter rises by one and wraps to 0 past 4 or when the bonus is overdue,
            // so status 3 gives 4 and status 4 gives 0. An empty mega bonus is then rescheduled 4
            // minus the counter intervals ahead, and it takes the daily units once the counter
            // reaches 4.
            if (megaBonus != null && megaBonus.BonusUnits == 0)
            {
                if (bonusCounter == 4)
                {
                    megaBonus.BonusUnits = userBonus.BonusUnits;
                }

                megaBonus.Reschedule(gameBonus.GetNextBonusDate(4 - bonusCounter));
                _AppFramework.SetMegaBonusProgress(bonusCounter);
                _AppFramework.SetMegaBonusWaitTime(megaBonus.GetWaitTimeSeconds());
            }
        }

        // Update Bonus Timeout, Remove Collected Bonus or Reset Mega Counter
        if (userBonus.IsFreeChips())
        {
            // Free chips come back one interval later, a collected mega is reset four intervals
            // ahead with no units, and any other bonus is removed.
            userBonus.Reschedule(gameBonus.GetNextBonusDate(1));
            _AppFramework.SetFreeChipsWaitTime(userBonus.GetWaitTimeSeconds());
        }
        else if (userBonus.IsMega())
        {
            // Reset Mega Date
            userBonus.Reschedule(gameBonus.GetNextBonusDate(4));

            // reset mega details
            userBonus.BonusUnits = 0;
            _AppFramework.SetMegaBonusProgress(0);
            _AppFramework.SetMegaBonusWaitTime(userBonus.GetWaitTimeSeconds());
        }
        else
        {
            UserDataManager.Instance.UserBonuses.RemoveData(bonusId);
        }

        // Play Congrats Sound
        if (bonusReceived) 
        {
            SoundClipManager.Instance.PlaySound("BONUS_CHIPS", 0.0f);
        }

        // One-off bonuses chain to the next ready bonus after 2 s, and a chow treat resumes the
        // round; free chips, hitter spin and mega stop here.
        if (!userBonus.IsFreeChips() && !userBonus.IsHitterSpin() && !userBonus.IsChowTreat() && !userBonus.IsMega())
        {
            LockScreen();
            ProcessUserBonus(2.0f);
        }
        else if (userBonus.IsChowTreat())
        {
            ProcessNotificationsAndContinue();
        }
    }

    private void OnItemUse(string serializedParams)
    {
        // Every value falls to the empty default case, so nothing happens.
        switch (serializedParams)
        {
            default:
            break;
        }
    }

    public void ProcessGameNotifications(TransitionStates transitionState, bool priorityOnly = false, float startDelay = 0.2f)
    {
        // Records where to go once the notifications run out, then starts the queue after
        // startDelay.
        _transitionState = transitionState;
        StartCoroutine(QueueNotification(priorityOnly, startDelay));
    }

    private IEnumerator QueueNotification(bool priorityOnly, float startDelay = 0.2f)
    {
        yield return new WaitForSeconds(startDelay);

        // The list is reloaded on each pass, so notifications removed by OnNotificationComplete
        // drop out.
        _userNotifications = (priorityOnly) ? UserDataManager.Instance.GetPriorityUserNotifications() : UserDataManager.Instance.UserNotifications.GetDataList(1);

        // With none left, the stored transition runs; SHOW_LOBBY unlocks the lobby and opens the
        // promo splash.
        if (_userNotifications.Count == 0)
        {
            switch (_transitionState)
            {
                case TransitionStates.CONTINUE_GAME:
                    ContinueGame();
                break;

                case TransitionStates.QUIT_GAME:
                    QuitGame();
                break;

                case TransitionStates.SHOW_LOBBY:
                    UnlockScreen();
                    _AppFramework.UnlockLobby();
                    _AppFramework.ProcessPromoSplash();
                break;
            }
        }
        else
        {
            // Only the first notification is shown. Its completion removes it and calls
            // ProcessGameNotifications again, so dialogs appear one at a time.
            UserNotification userNotification = _userNotifications[0];

            switch ((UserNotification.NotificationTypes)userNotification.GroupId)
            {
                case UserNotification.NotificationTypes.LEVEL_UP:
                    ShowLevelUp(userNotification.ReferenceId, userNotification.Id);
                break;

                case UserNotification.NotificationTypes.PROCESS_ORDER:
                    ShowOrderComplete(userNotification.ReferenceId, userNotification.Id);
                break;

                case UserNotification.NotificationTypes.COMPLETE_ORDER:
                    UserOrder userOrder = UserDataManager.Instance.UserOrders.GetData(userNotification.ReferenceId);
                    ShowOrderComplete(userOrder.ProductId, userNotification.Id);
                break;

                case UserNotification.NotificationTypes.VIP_UPGRADE:
                    ShowVipUpgrade(userNotification.ReferenceId, userNotification.Id);
                break;

                case UserNotification.NotificationTypes.PROMO_CODE:
                    ShowVoucherCodeComplete(userNotification.ReferenceId, userNotification.Id, true);
                break;

                case UserNotification.NotificationTypes.GIFT_VOUCHER:
                    ShowVoucherCodeComplete(userNotification.ReferenceId, userNotification.Id, false);
                break;

                case UserNotification.NotificationTypes.TAPJOY_CURRENCY:
                    ShowTapJoyBonus(userNotification.ReferenceId, userNotification.Id);
                break;

                case UserNotification.NotificationTypes.MEGA_JACKPOT:
                    ShowJackpotWinner(userNotification.ReferenceId, userNotification.Id);
                break;

                // Record types land here. A type that ShowNewRecord does not handle shows no
                // dialog, and nothing re-queues from here.
                default:
                    ShowNewRecord(userNotification.Id, userNotification.GroupId);
                break;
            }
        }
    }

    public void ProcessUserBonus(float startDelay = 0.2f)
    {
        StartCoroutine(QueueBonus(startDelay));
    }

    /// <summary>
    /// Shows the first READY bonus that can be claimed here and has value. Mega bonuses only update
    /// their progress or wait time. Interval bonuses need IsReady and must not be free chips,
    /// hitter spin or chow treat; bonuses without an interval always qualify.
    /// </summary>
    private IEnumerator QueueBonus(float startDelay = 0.2f)
    {
        yield return new WaitForSeconds(startDelay);

        List<UserBonus> userBonuses = UserDataManager.Instance.UserBonuses.GetDataList(UserBonus.BonusStatus.READY);
        bool mustProcess = false;

        if (userBonuses.Count == 0)
        {
            CompleteBonusProcessing();
        }
        else
        {
            foreach (UserBonus userBonus in userBonuses)
            {
                mustProcess = false;
                // bonusType is 1 for a bonus with an interval and 2 for a one-off bonus, and it is
                // passed to the dialog.
                int bonusType = 2;
                GameBonus gameBonus = GameDataManager.Instance.GameBonuses.GetData(userBonus.BonusId);
                TraceMessage("Name=" + gameBonus.Name + " BonusId=" + userBonus.BonusId + " Status=" + userBonus.Status.ToString() + " Units=" + userBonus.BonusUnits.ToString() +
                            " WaitTime:" + DateTimeUtils.GetTimeDiff(userBonus.BonusDate, userBonus.ServerDate, DateTimeUtils.TimeIntervals.SECONDS) + "s");

                if (gameBonus.Interval > 0)
                {
                    bonusType = 1;

                    if (userBonus.IsMega())
                    {
                        if (userBonus.BonusUnits > 0)
                        {
                            // Reset Mega
                            _AppFramework.SetMegaBonusProgress(4);
                            _AppFramework.SetMegaBonusWaitTime(0);
                        }
                        else
                        {
                            // Show Countdown
                            _AppFramework.SetMegaBonusWaitTime(userBonus.GetWaitTimeSeconds());
                        }
                    }
                    else
                    {
                        mustProcess = (userBonus.IsReady() && !userBonus.IsFreeChips() && !userBonus.IsHitterSpin() && !userBonus.IsChowTreat());

                        if (userBonus.IsDaily())
                        {
                            _AppFramework.SetMegaBonusProgress(userBonus.Status);
                        }

                        if (userBonus.IsFreeChips())
                        {
                            _AppFramework.SetFreeChipsWaitTime(userBonus.GetWaitTimeSeconds());
                        }
                    }
                }
                else
                {
                    mustProcess = true;
                }

                if (mustProcess) // Daily, Free Chips & Mega must be claimed from Lobby
                {
                    UnlockScreen();

                    // A qualifying bonus worth nothing is skipped, and the loop goes on.
                    if (userBonus.BonusUnits > 0 || userBonus.BonusCurrency > 0)
                    {
                        bool isVIP = GameDataManager.Instance.IsMembershipVIP(UserDataManager.Instance.GetUserProfile().Membership);
                        bool isReferral = userBonus.IsReferral();
                        string extraText = (isReferral) ? "Invite Facebook Friends to increase your bonus!" : string.Empty;
                        // Referral dialogs show units times Status, so 100 units at status 0 show
                        // 0 chips, with the guide and an OK button instead of Collect.
                        int bonusChips = (isReferral) ? (userBonus.BonusUnits * userBonus.Status) : userBonus.BonusUnits;
                        int bonusMultiplier = (isReferral) ? userBonus.Status : 0;
                        bool showGuide = (isReferral && bonusChips == 0) ? true : false;

                        _DialogPanelManager.ShowBonusDialog
                        (
                            gameBonus.Name,
                            _spriteLibrary,
                            userBonus.Id,
                            bonusChips.ToString("N0"),
                            bonusType, 
                            bonusMultiplier,
                            isVIP,
                            showGuide,
                            extraText,
                            isReferral ? "Invite" : "Share",
                            (isReferral && bonusChips == 0) ? "OK" : "Collect"
                        );
                        TraceMessage("Name=" + gameBonus.Name + " BonusId=" + userBonus.BonusId + " processed!");
                        // The loop stops after the first dialog; collecting that bonus continues
                        // through OnBonusComplete.
                        break;
                    }
                    else
                    {
                        mustProcess = false;
                    }
                }
            }

            // When no bonus produced a dialog, the lobby is unlocked and notifications are
            // processed.
            if (!mustProcess)
            {
                CompleteBonusProcessing();
            }
        }
    }

    private void CompleteBonusProcessing()
    {
        _AppFramework.UnlockLobby();
        _AppFramework.ProcessNotifications();
    }

    /// <summary>
    /// Collects the thumbnails of items unlocked at this level for the dialog.
    /// </summary>
    private void ShowLevelUp(int levelId, int notificationId)
    {
        List<string> unlockedItemImages = new List<string>();
        foreach (GameItem gameItem in GameDataManager.Instance.GetUnlockedItemsForLevel(levelId))
        {
            unlockedItemImages.Add(gameItem.Thumbnail);
        }

        UnlockScreen();
        _DialogPanelManager.ShowLevelUpDialog
        (
            "Level Up",
            "Chips Blast",
            _spriteLibrary,
            levelId,
            notificationId,
            GameDataManager.Instance.GameLevels.GetData(levelId).BonusUnits.ToString("N0"),
            unlockedItemImages
        );
    }

    /// <summary>
    /// Shows the current stat for a record notification; an unhandled type leaves the title empty
    /// and shows nothing.
    /// </summary>
    private void ShowNewRecord(int notificationId, int notificationType)
    {
        string title = string.Empty;
        string value = string.Empty;
        UserStats userStats = UserDataManager.Instance.GetUserProfile().GetUserStats();

        switch ((UserNotification.NotificationTypes)notificationType)
        {
            case UserNotification.NotificationTypes.BEST_COMBO:
                title = "Best Winning Combo";
                value = userStats.DecodeBestCombo(true);
            break;

            case UserNotification.NotificationTypes.BIGGEST_POT:
                title = "Biggest Pot Won";
                value = userStats.BiggestPot.ToString("N0") + "\nchips";
            break;

            case UserNotification.NotificationTypes.LONGEST_HITS:
                title = "Longest Hits";
                value = userStats.LongestHits.ToString("N0") + "\nrounds";
            break;

            case UserNotification.NotificationTypes.WIN_STREAK:
                title = "Winning Streak";
                value = userStats.StraightWins.ToString("N0") + "\nrounds";
            break;
        }

        if (title != string.Empty)
        {
            UnlockScreen();
            _DialogPanelManager.ShowNewRecordDialog("New Record", title, _spriteLibrary, notificationId, value);
        }
    }

    /// <summary>
    /// Shows a finished order and deducts gold from the coin displays when the product's
    /// BaseCurrency is "GOL". Tong jar and hitter spin products show their own name, description
    /// and value.
    /// </summary>
    private void ShowOrderComplete(int productId, int notificationId)
    {
        UserProfile userProfile = UserDataManager.Instance.GetUserProfile();
        UserStats userStats = userProfile.GetUserStats();
        GameProduct gameProduct = GameDataManager.Instance.GameProducts.GetData(productId);
        int currentMembership = userProfile.Membership;
        long currentCoins = userStats.GameCurrency;
        int productCost = (gameProduct.BaseCurrency == "GOL") ? (int)gameProduct.Price : 0;
        int multiplier = 0;
        bool isVIP = GameDataManager.Instance.IsMembershipVIP(currentMembership);

        UnlockScreen();

        string title = "Order Complete";
        string desc = gameProduct.ProdName;
        string totalValue = GameDataManager.Instance.GetProductTotalValue(currentMembership, gameProduct).ToString("N0");

        // Override for Specials
        if (gameProduct.IsTongJar())
        {
            title = gameProduct.ProdName;
            desc = gameProduct.Description;
            totalValue = userProfile.GetUserStats().TongJar.ToString("N0") + " chips";
        }
        else if (gameProduct.IsHitterSpin())
        {
            UserBonus hitterSpin = UserDataManager.Instance.GetUserBonusByType(GameBonus.GameBonusTypes.HITTER_SPIN);

            if (hitterSpin != null)
            {
                title = gameProduct.ProdName;
                desc = gameProduct.Description;
                // A hitter spin shows the full total, units times the multiplier: 500 units at 3x
                // show 1,500, while OnNotificationComplete credits the extra 1,000.
                multiplier = _AppFramework.GetHitterSpinMultiplier(hitterSpin.Status, gameProduct.IsSpecialHitterSpin());
                totalValue = (hitterSpin.BonusUnits * multiplier).ToString("N0") + " chips";
            }
        }

        DeductCostFromGoldCoins(currentCoins, productCost);
        _DialogPanelManager.ShowOrderDialog(title, desc, _spriteLibrary, notificationId, totalValue, gameProduct.Category, isVIP, multiplier);
    }

    /// <summary>
    /// Only a non-VIP pays the vipclub product's price in gold. The dialog image is the membership
    /// thumbnail with a _BIG suffix.
    /// </summary>
    private void ShowVipUpgrade(int membershipId, int notificationId)
    {
        UserProfile userProfile = UserDataManager.Instance.GetUserProfile();
        UserStats userStats = userProfile.GetUserStats();
        GameMembership gameMembership = GameDataManager.Instance.GameMemberships.GetData(membershipId);
        GameProduct gameProduct = GameDataManager.Instance.GetProductByCode("vipclub");
        long currentCoins = userStats.GameCurrency;
        int productCost = 0;

        if (!GameDataManager.Instance.IsMembershipVIP(userProfile.Membership))
        {
            productCost = (int)gameProduct.Price;
        }

        DeductCostFromGoldCoins(currentCoins, productCost);
        UnlockScreen();
        _DialogPanelManager.ShowVipUpgradeDialog("VIP Upgrade", gameMembership.Name, _spriteLibrary, (gameMembership.Thumbnail + "_BIG"), notificationId);
    }

    /// <summary>
    /// Only the display counters change here, and a zero cost changes nothing.
    /// </summary>
    private void DeductCostFromGoldCoins(long gameCurrency, int productCost)
    {
        if (productCost > 0)
        {
            _TableController.UpdatePlayerCoins(gameCurrency, (gameCurrency - productCost));
            _AppFramework.UpdateLobbyCoins(gameCurrency, (gameCurrency - productCost), true);
        }
    }

    /// <summary>
    /// Promo codes grant chips and gift vouchers grant gold, matching the rewards in
    /// OnNotificationComplete.
    /// </summary>
    private void ShowVoucherCodeComplete(int prizeId, int notificationId, bool isPromo)
    {
        GamePrize gamePrize = GameDataManager.Instance.GamePrizes.GetData(prizeId);
        UnlockScreen();
        _DialogPanelManager.ShowVoucherRedeemDialog
        (
            isPromo ? "Promo Code Chips" : "E-PIN Gold Coins",
            isPromo ? (gamePrize.BonusUnits.ToString("N0") + " chips") : (gamePrize.BonusCurrency.ToString("N0") + " gold"),
            _spriteLibrary,
            string.Empty,
            notificationId,
            isPromo
        );
    }

    /// <summary>
    /// The currency passed in is the notification's ReferenceId, which is the gold amount.
    /// </summary>
    private void ShowTapJoyBonus(int currency, int notificationId)
    {
        UnlockScreen();
        _DialogPanelManager.ShowVoucherRedeemDialog("Free Gold Coins", (currency.ToString("N0") + " gold"), _spriteLibrary, string.Empty, notificationId, false);
    }

    /// <summary>
    /// A known winner gets the jackpot dialog, in style 1 for the "luckyaces" code and style 2
    /// otherwise. An unknown id traces the completed winners, drops the notification and resumes
    /// the queue.
    /// </summary>
    private void ShowJackpotWinner(int winnerId, int notificationId)
    {
        GameWinner gameWinner = GameDataManager.Instance.GetJackpotWinnerById(winnerId);

        if (gameWinner != null)
        {
            GameJackpot gameJackpot = GameDataManager.Instance.GameJackpots.GetData(gameWinner.JackpotId);
            UnlockScreen();
            _DialogPanelManager.ShowJackpotWinnerDialog("Mega Jackpot",  gameJackpot.JackpotName, _spriteLibrary, notificationId, gameWinner.JackpotPrize, ((gameJackpot.JackpotCode == "luckyaces") ? 1 : 2));
        }
        else
        {
            // Trace Lucky Aces Winners
            List<GameWinner> gameWinners = GameDataManager.Instance.GameLuckyAces.GetDataList(GameWinner.WinnerStatus.COMPLETED_ORDER);
            foreach (GameWinner winner in gameWinners)
            {
                TraceMessage("ID:" + winner.Id + " Name:" + winner.Firstname + " Prize:" + winner.JackpotPrize.ToString() + " Date:" + winner.WonDate.ToString());
            }

            UserDataManager.Instance.UserNotifications.RemoveData(notificationId);
            ProcessGameNotifications(_transitionState, _gameState.GameSetting.IsMultiplayerGame());
        }
    }

    /// <summary>
    /// Writes the serialized card bytes as text. Area bytes become labels, the four marker values
    /// get the labels written below, and any other byte is written as a number followed by a comma.
    /// </summary>
    private void TraceCardState()
    {
        byte[] cardBytes = _gameState.SerializeCardsToByteArray(_CardController.GetCardPileState());
        string data = string.Empty;

        foreach (byte card in cardBytes)
        {
            switch (card)
            {
                case CardLogic.AREA_P1HAND: data += "P1HAND:"; break;
                case CardLogic.AREA_P2HAND: data += "P2HAND:"; break;
                case CardLogic.AREA_P3HAND: data += "P3HAND:"; break;
                case CardLogic.AREA_P1DROP: data += "P1DROP:"; break;
                case CardLogic.AREA_P2DROP: data += "P2DROP:"; break;
                case CardLogic.AREA_P3DROP: data += "P3DROP:"; break;
                case CardLogic.AREA_DECK: data += "DECK:"; break;
                case CardLogic.AREA_DUMP: data += "DUMP:"; break;

                case 99: data += "DEFAULT-"; break;
                case 96: data += "GROUP-"; break;
                case 97: data += "SKIPS1-"; break;
                case 98: data += "SKIPS2-"; break;

                default: data += card.ToString() + ","; break;
            }
        }

        TraceMessage("CardBytes: {" + data + "}");
    }

    /// <summary>
    /// Flips the hands of seats 2 and 3.
    /// </summary>
    public void FlipEnemyCards()
    {
        _CardController.FlipHand(2, true);
        _CardController.FlipHand(3, true);
    }
}
