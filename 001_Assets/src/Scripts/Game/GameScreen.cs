using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.Utilities;
using JalraNix.Addons;
using JalraNix.Addons.TongitsWarsApi;

public class GameScreen : GameManagerBase
{
    public const string CMD_SET_SYSTEM_MAINTENANCE = "CMD_SET_SYSTEM_MAINTENANCE";

    //CONSTANTS ------------------------------
    private const int QUITTER_MIN_ROUNDS = 20;

    //INSPECTOR ------------------------------
    [SerializeField] GameObject _SubscreenBG;

    /// <summary>
    /// Table-level UI. InitTable in OnReady routes every table button and panel event from it into
    /// OnTableControllerAction.
    /// </summary>
    [SerializeField] TableController _TableController;
    /// <summary>
    /// Owns the card pile on screen. InitCardController registers OnCardAction for its selection,
    /// deal and animation-complete events, and game-state snapshots are read back from it with
    /// GetCardPileState.
    /// </summary>
    [SerializeField] CardController _CardController;
    /// <summary>
    /// Runs queued GameAction records one at a time through OnNextGameAction. Handlers report back
    /// with ActionDone or ActionFailed, and GetActionSequence supplies the base for the sequence
    /// numbers on relayed actions.
    /// </summary>
    [SerializeField] ActionExecutor _actionExecutor;
    /// <summary>
    /// Floating chip and text bubbles for bets, payouts, penalties and player-left messages;
    /// SetAnchors is refreshed in SetGamePanels.
    /// </summary>
    [SerializeField] BubbleHUD _BubbleHUD;
    [SerializeField] SidekickScreen _SidekickScreen;
    [SerializeField] MegaJackpotScreen _MegaJackpotScreen;
    [SerializeField] GameSettingsScreen _GameSettingsScreen;
    [SerializeField] HitterSpinScreen _HitterSpinScreen;
    [SerializeField] ChatPanel _ChatPanel;
    [SerializeField] InviteToPlay _InviteToPlay;
    [SerializeField] FriendsWait _FriendsWait;
    [SerializeField] BattleWait _BattleWait;
    [SerializeField] BattleReady _BattleReady;
    [SerializeField] MascotDialog _MascotDialog;
    /// <summary>
    /// Per-seat low-signal badges. The versus code also shows them on simulated opponents, and they
    /// are hidden again once an enemy acts.
    /// </summary>
    [SerializeField] WiFiStatus _WifiStatus;
    /// <summary>
    /// Per-seat surrender badges, shown for seats that are reserved or whose simulated player has
    /// left.
    /// </summary>
    [SerializeField] SurrenderStatus _SurrenderStatus;
    /// <summary>
    /// Avatar used only for the tutorial table, where no real profile picture is loaded.
    /// </summary>
    [SerializeField] Sprite _DefaultPic;
    /// <summary>
    /// Deck backs: basic for single-player and practice tables, battle for multiplayer and versus
    /// tables, tournament when the settings say tournament (see SetGamePanels).
    /// </summary>
    [SerializeField] Sprite _BasicSkin;
    [SerializeField] Sprite _BattleSkin;
    [SerializeField] Sprite _TournamentSkin;

    //DEPENDENCIES --------------------------
    AppFramework _appFramework;
    SpriteLibrary _spriteLibrary;
    GameDataManager _gameDataManager;
    UserDataManager _userDataManager;
    SoundClipManager _soundClipManager;
    ParticleFxManager _particleFxManager;
    LocalizationManager _localizationManager;
    NotificationManager _notificationManager;
    AppSettingsManager _appSettingsManager;
    InGameAdsManager _inGameAdsManager;
    FacebookManager _facebookManager;
    LocalServer _localServer;
    /// <summary>
    /// Source of server game state. Each GetServerGameState call replaces _gameState as a whole,
    /// discarding the object held before, so state must be re-read after such a call.
    /// </summary>
    SmartFoxManager _smartFoxManager;
    ChatManager _chatManager;
    TongitsWarsApiManager _tongitsWarsApi;

    // PROPERTIES ---------------------------
    GameState _gameState;
    /// <summary>
    /// Captured from AppFramework in Show. It decides whether the server state or the local server
    /// is used, and whether server-side hooks such as notifications and API tasks run.
    /// </summary>
    bool _isOnline;
    /// <summary>
    /// Set by PrepareGameTable and cleared by StopGame. When PrepareGameTable finds it still true,
    /// it stops the previous game before rebuilding the table.
    /// </summary>
    bool _isPlaying;
    /// <summary>
    /// Checked by IsNormalPlayerTurn, FightAction and hand-panel touches; while true, the local
    /// seat is never treated as the acting player.
    /// </summary>
    bool _isSpectator;
    /// <summary>
    /// True while the dump pile is open for viewing. Taps on dump cards then do not become DUMP or
    /// CHOW actions, and OnCloseDump clears it.
    /// </summary>
    bool _isDumpViewed;
    /// <summary>
    /// True once a waiting panel has been shown, so PrepareGameTable refreshes it without the 0.5 s
    /// delay; SetCards clears it when the battle actually starts.
    /// </summary>
    bool _isBattleWaiting;
    /// <summary>
    /// Set when a GEG result arrives in multiplayer and cleared by StartMultiPlayerGame. It stops
    /// GBN from sending acknowledgements and turns a later GBS into a forced continue.
    /// </summary>
    bool _isBattleResultShown;
    /// <summary>
    /// Set in OnBattleLockstep for a GBS received after results were shown. PrepareGameTable then
    /// skips the waiting panel and goes to GetReadyForBattle, which clears the flag.
    /// </summary>
    bool _isBattleForceReady;
    /// <summary>
    /// Read from AppFramework in Show, then re-read from the game settings in SetGamePanels. When
    /// true, game actions come from the server's lockstep stream instead of the local server.
    /// </summary>
    bool _isMultiplayer;
    /// <summary>
    /// Versus games run on the local server with AI opponents. The UI mimics an online battle:
    /// buy-in chips, turn timers, random waits, substitutions and simulated quits.
    /// </summary>
    bool _isVersus;
    /// <summary>
    /// Records which end popup was shown last, the summary (true) or the payout (false). The mascot
    /// view-table touch and a cancelled quit use it to restore the same popup.
    /// </summary>
    bool _isEndSummaryShown;
    /// <summary>
    /// Moment at which a simulated opponent may drop in versus play. It starts at construction time
    /// and is rescheduled by SetRandomDisconnection on each new game.
    /// </summary>
    DateTime _nextDisconnection = DateTime.Now;
    /// <summary>
    /// Passed through to both waiting panels so that they can use the timer override requested by
    /// the caller of PrepareGameTable.
    /// </summary>
    bool _overrideBattleTimer;

    //VERSUS OPTIONS
    bool _forceHideP2;
    /// <summary>
    /// When true, seat 2 is drawn from a blank PlayerState, so it looks empty until
    /// CoStartVersusGame clears the flag to fake a player joining.
    /// </summary>
    bool _forceHideP3;
    bool _playerHasLeft;
    /// <summary>
    /// Copied from P2State.IsReserved after an end result in versus or multiplayer. On the next
    /// round, PrepareSinglePlayerGame shows "Player Substitution" and hides only the replaced
    /// seats.
    /// </summary>
    bool _replaceP2;
    bool _replaceP3;
    /// <summary>
    /// Set after a result when NPC seat 2 won as the hitter of an ended game; the waiting panels
    /// receive it for the next round, and CoSimulateWaitingForOpponents then waits longer.
    /// </summary>
    bool _showP2SpinWheel;
    bool _showP3SpinWheel;
    /// <summary>
    /// Set after an ended game for seats that do not get the spin-wheel flag; passed to the waiting
    /// panels.
    /// </summary>
    bool _showP2WatchVideo;
    bool _showP3WatchVideo;

    //TUTORIAL
    int _tutorialId;
    /// <summary>
    /// Current step of ShowBasicTutorial. Each call increments it first, so a stored value n means
    /// step n+1 is shown next; OnTutorialAction compares against it.
    /// </summary>
    int _tutorialSeq;
    /// <summary>
    /// Goal for the current tutorial step, checked by OnTutorialAction. It is -1 when the step has
    /// no numeric goal, and each step resets it.
    /// </summary>
    int _tutorialTarget = -1;

    //SIDEKICK
    int _selectedSidekickId;

    //OTHERS
    int _roundsPlayed;

    //=================================================================
    protected override void LinkExternalManagers()
    {
        // Each singleton is fetched only while the field is still null, so repeated calls keep the
        // references already resolved.
        if (_appFramework == null) _appFramework = AppFramework.Instance;
        if (_notificationManager == null) _notificationManager = NotificationManager.Instance;
        if (_inGameAdsManager == null) _inGameAdsManager = InGameAdsManager.Instance;
        if (_soundClipManager == null) _soundClipManager = SoundClipManager.Instance;
        if (_particleFxManager == null) _particleFxManager = ParticleFxManager.Instance;
        if (_spriteLibrary == null) _spriteLibrary = SpriteLibrary.Instance;
        if (_localizationManager == null) _localizationManager = LocalizationManager.Instance;
        if (_appSettingsManager == null) _appSettingsManager = AppSettingsManager.Instance;
        if (_localServer == null) _localServer = LocalServer.Instance;
        if (_gameDataManager == null) _gameDataManager = GameDataManager.Instance;
        if (_userDataManager == null) _userDataManager = UserDataManager.Instance;
        if (_smartFoxManager == null) _smartFoxManager = SmartFoxManager.Instance;
        // The chat panels are linked only on the first resolve of ChatManager, so they are not
        // re-linked when this method runs again.
        if (_chatManager == null) 
        { 
            _chatManager = ChatManager.Instance;
            _chatManager.LinkChatPanel(_ChatPanel);
            _chatManager.LinkInviteToPlay(_InviteToPlay);
            _chatManager.LinkFriendsWait(_FriendsWait);
        }
        if (_facebookManager == null) _facebookManager = FacebookManager.Instance;
        if (_tongitsWarsApi == null) _tongitsWarsApi = TongitsWarsApiManager.Instance;
    }

    //-----------------------------------------------------------------
    protected override void OnReady()
    {
        // A fresh, empty GameState exists before any game starts, so tutorial steps and panel
        // setup have settings to read. Show replaces it for real games, while the tutorial keeps
        // using this one.
        _gameState = new GameState();
        _roundsPlayed = 0;
        _CardController.ShowCardPile(false);
        // Every table button and panel event from here on is dispatched by
        // OnTableControllerAction.
        _TableController.InitTable(new UnityAction<TableController.ResponseData>(OnTableControllerAction));
        // With _IsLive set, this screen registers itself with AppFramework and starts nothing
        // itself; otherwise the basic tutorial is started right away.
        if (_IsLive)
        {
            if (_appFramework != null)
            {
                _appFramework.SetGameManager(this);
            }
        }
        else
        {
            // _tutorialSeq is 1 here, so the first ShowBasicTutorial call raises it to 2. The
            // welcome guide is skipped and the Hand Area step opens first.
            _tutorialId = 1;
            _tutorialSeq = 1;
            ShowTutorial(0.6f, true);
        }
    }

    protected override void InitParams() { }

    /// <summary>
    /// No state is serialized for this screen; SetData below ignores its input to match.
    /// </summary>
    public override string GetData()
    {
        return string.Empty;
    }

    //-----------------------------------------------------------------
    public override void SetData(string serializedData)
    { }

    //-----------------------------------------------------------------
    public override void ExecuteCmd(string cmd, string serializedData = "")
    {
        // The payload is parsed into eventData when it is present, but only the command string
        // picks a branch, and unknown commands do nothing.
        SerializedData eventData = new SerializedData();
        if (!string.IsNullOrEmpty(serializedData)) { JsonUtility.FromJsonOverwrite(serializedData, eventData); }

        switch (cmd)
        {
            case CMD_SET_SYSTEM_MAINTENANCE:
                _TableController.SetSystemMaintenance(true);
                break;
        }
    }

    public override void InitGame() { }

    //-----------------------------------------------------------------
    public override void StartGame()
    {
        // Starting simply shows the table; Show decides which game path to take.
        Show();
    }

    public override void PauseGame() { }
    public override void ResumeGame() { }
    //-----------------------------------------------------------------
    public override void StopGame()
    {
        // Clears guides and the turn timer, marks the table idle and halts the executor.
        // PrepareGameTable, GetEndGameResult and the quit paths all call this before the table is
        // reused.
        _TableController.ShowDeckGuides(false);
        _TableController.ShowDumpGuides(false);
        _TableController.ClearTurnTimer();
        _isPlaying = false;
        _isDumpViewed = false;
        _actionExecutor.StopExecution();
    }

    //-----------------------------------------------------------------
    public override void ExitGame() { }

    //-----------------------------------------------------------------
    private void Show()
    {
        // The screen stays locked until a later step unlocks it, such as ReadyForAction,
        // FlipCardsAndStartGame or a tutorial step.
        LockScreen();
        _isOnline = _appFramework.IsOnline();
        _isMultiplayer = _appFramework.IsMultiplayer;
        _tutorialId = _appFramework.TutorialId;
        // Every server play event, including all the lockstep opcodes, reaches this screen through
        // OnPlayGame from now on.
        _notificationManager.SetGamePlayListener(OnPlayGame);

        if (!_appFramework.IsTutorialMode())
        {
            if (_isOnline)
            {
                // Keeps a local "OpponentTapped" flag set when the API reports that the
                // enemy-profile task has already been shown.
                if (_tongitsWarsApi.IsEnemyProfileShown()) { AppPrefs.SetInt("OpponentTapped", 1); }

                TraceLog(string.Concat("Show GameScreen - LastGameOperation=", _notificationManager.LastGameOperation.ToString()));
                // LastGameOperation picks the entry path. Join and create codes start a fresh
                // game, LOAD_GAME resumes a saved single-player game, and LOAD_VERSUS resumes a
                // versus game after a random wait. Any other code leaves the table as it is.
                switch (_notificationManager.LastGameOperation)
                {
                    case SmartFoxManager.GameOperationCodes.JOIN_VERSUS:
                    case SmartFoxManager.GameOperationCodes.JOIN_GAME:
                    case SmartFoxManager.GameOperationCodes.AUTO_JOIN:
                    case SmartFoxManager.GameOperationCodes.JOIN_PRIVATE:
                    case SmartFoxManager.GameOperationCodes.BATTLE_WAIT:
                    case SmartFoxManager.GameOperationCodes.CREATE_GAME:
                        if (_isMultiplayer)
                        {
                            StartMultiPlayerGame();
                        }
                        else
                        {
                            StartSinglePlayerGame();
                        }
                        break;
                    case SmartFoxManager.GameOperationCodes.LOAD_GAME:
                        // The state is loaded first, with the same seat-hiding rules as a new
                        // game, before the saved actions are replayed.
                        PrepareSinglePlayerGame(true);
                        ResumeAndRelaySinglePlayerGame();
                        break;
                    case SmartFoxManager.GameOperationCodes.LOAD_VERSUS:
                        PrepareSinglePlayerGame(true);
                        LoadVersusGame();
                        break;
                }
            }
            else
            {
                // Offline play always takes the single-player path, which builds its game on the
                // local server.
                StartSinglePlayerGame();
            }
        }
        else
        {
            // The tutorial gets a fade-in here because none of the game-start paths run for it.
            _appFramework.FadeIn();
            InitTutorial();
        }
    }

    //-----------------------------------------------------------------
    private bool IsTutorialMode()
    {
        // _tutorialId comes from AppFramework.TutorialId in Show, or is set to 1 by OnReady on
        // non-live runs. Any positive value switches many handlers to their tutorial behaviour.
        return _tutorialId > 0;
    }

    private void InitTutorial()
    {
        // Builds a bare table: table locked, deck, dump, pot, sort and control panels hidden, and
        // only the P1 avatar shown. _tutorialSeq is reset to 0, so the next step shown is the
        // welcome guide.
        _gameState.GameSetting.GameMode = GameSettings.GameModes.TUTORIAL;
        _TableController.SetTableInfo(0, "TUTORIAL", "Basic Mechanics");
        _TableController.SetGameTableLock(true);
        _TableController.ShowDeckAndDumpPanel(false);
        _TableController.SetGamePotPanel(false);
        _TableController.SetSortPanel(false);
        _TableController.SetP1ControlPanel(false);
        _TableController.ResetPlayerAvatars();
        _TableController.SetPlayerAvatar(1, _DefaultPic);
        InitCardController();
        _WifiStatus.Hide();
        _SurrenderStatus.Hide();
        _tutorialSeq = 0;
        ShowTutorial(0.8f, true);
    }

    //-----------------------------------------------------------------
    private void ShowTutorial(float startDelay = 0.6f, bool hideMascotFirst = true)
    {
        // Every tutorial step is reached through this method. It optionally hides the mascot,
        // clears the guides, locks input and then calls ShowBasicTutorial after startDelay
        // seconds.
        if (hideMascotFirst) { _MascotDialog.Hide(); }
        _TableController.HideTutorialGuides();
        LockScreen();
        // MonoBehaviour.Invoke looks the method up by name at run time, so renaming
        // ShowBasicTutorial would silently stop the tutorial from advancing.
        Invoke("ShowBasicTutorial", startDelay);
    }

    //-----------------------------------------------------------------
    private void ShowBasicTutorial()
    {
        string tutorialStr = string.Empty;
        string tutorialInfo = string.Empty;
        string soundClipKey = string.Empty;
        // The step number is raised before the switch, so the case shown equals the new value. The
        // target goes back to -1, and a case sets its own goal for OnTutorialAction when it needs
        // one.
        _tutorialSeq++;
        _tutorialTarget = -1;
        UnlockScreen();
        // Steps 1, 9 and 16 advance through guide buttons; the others advance when
        // OnTutorialAction sees the player do what the step asks.
        switch (_tutorialSeq)
        {
            case 1:
                tutorialStr = "Welcome!";
                tutorialInfo = "Howdy! Welcome to Tongits Wars!\nMy name is Chow \"The Tarsier\" and I am going to show you the basic mechanics of the game. Please click OK to proceed.";
                _soundClipManager.PlaySound("CHOW_AHA", 0.5f);
                // OK moves to the next step through ShowTutorial, and Skip ends the tutorial
                // through FinishTutorial.
                _notificationManager.ShowGuide(
                    tutorialStr, 
                    tutorialInfo, 
                    soundClipKey,
                    _localizationManager.GetLocalizedString("BTN_OK"),
                    _localizationManager.GetLocalizedString("BTN_SKIP"),
                    () => { ShowTutorial(); },
                    () => { FinishTutorial(); });
                break;

            case 2:
                tutorialStr = "Hand Area";
                tutorialInfo = "This green-glowing panel is where you arrange your cards and make strategies. Any card on this area is not visible to your opponents.";
                ShowMascotDialog(tutorialStr, tutorialInfo);
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.HAND_AREA);
                // Highlights P1's seat as the active one without a timer, so the hand area glows
                // for this step.
                _TableController.SetPlayerTurn(1, -1, true, true);
                break;

            case 3:
                tutorialStr = "Group Your Cards";
                tutorialInfo = "Drag or move a card anywhere on your Hand Area and put another on top of it to form a meld or set.";
                ShowMascotDialog(tutorialStr, tutorialInfo);
                _CardController.ShowCardPile(true);
                // Setting PlayerTurn to 3 keeps IsNormalPlayerTurn false, so taps here only
                // rearrange cards. Progress is checked through UPDATE_THV events compared against
                // _tutorialTarget.
                _gameState.PlayerTurn = 3;
                OverrideCardsForTutorial();
                // Step 3 advances once the UPDATE_THV data equals 0.
                _tutorialTarget = 0;
                break;

            case 4:
                tutorialStr = "More Melds";
                tutorialInfo = "Group your cards to form a Four-of-a-Kind (Quadro) and a Straight Flush. Cards change their colors when grouped. Green for Melds, blue for Secret Melds and gray for invalid meld.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_GOOD");
                // Deals the step-4 layout from the local server, replacing the cards arranged in
                // step 3.
                OverrideCardsForTutorial();
                _tutorialTarget = 1;
                break;

            case 5:
                tutorialStr = "Ungroup Your Cards";
                tutorialInfo = "Once the cards are grouped, they will stick together as one when you drag or move them. Ungroup them by double tapping or clicking them twice";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_GREAT");
                // Step 5 advances once the UPDATE_THV data equals 59.
                _tutorialTarget = 59;
                break;

            case 6:
                tutorialStr = "Automatic Sort";
                tutorialInfo = "There is an easy trick to group your cards automatically. Click the Sort Best icon to group them in the best possible combination.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_GOOD");
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.SORT_BEST);
                OverrideCardsForTutorial();
                // The sort panel appears but stays locked, so only Sort Best works until step 7
                // asks for the padlock to be opened.
                _TableController.SetSortPanel(true);
                _TableController.SetSortLock(true);
                break;

            case 7:
                tutorialStr = "Unlock Sort Options";
                tutorialInfo = "Click the padlock icon to unlock the other sort options so that you can choose the best arrangement for your cards.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_EXCELLENT");
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.SORT_LOCK);
                break;

            case 8:
                tutorialStr = "Other Sort Options";
                tutorialInfo = "Click the Sort button a few times to change your card arrangement. Sorting the cards affects your total Hand's Value.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_GREAT");
                // At step 8, OnTutorialAction advances on a SORT_BEST press while the target is 2,
                // which this line sets; other values are only incremented.
                _tutorialTarget = 2;
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.SORT_BEST);
                break;

            case 9:
                tutorialStr = "Main Goal";
                tutorialInfo = "Fantastic! Now that you know how to strategize your cards, your next goal is to release them to have the lowest Hand Value. Let us do the Card Actions!";
                _soundClipManager.PlaySound("CHOW_FANTASTIC", 0.5f);
                _notificationManager.ShowGuide(
                    tutorialStr,
                    tutorialInfo,
                    soundClipKey,
                    _localizationManager.GetLocalizedString("BTN_OK"),
                    _localizationManager.GetLocalizedString("BTN_SKIP"),
                    () => { ShowTutorial(); },
                    () => { FinishTutorial(); });
                break;

            case 10:
                tutorialStr = "Pick";
                tutorialInfo = "To pick a new card, just tap the Deck pile.\nYou can only do this at the start of your turn.";
                ShowMascotDialog(tutorialStr, tutorialInfo);
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.PICK_POST);
                OverrideCardsForTutorial();
                // STARTED status, the executor started at sequence 0 and a queued SET_TURN for
                // player 1 with deck and dump enabled together make IsNormalPlayerTurn true. Deck
                // taps then become real PICK actions run through DoUserAction.
                _gameState.Status = GameState.GameStatus.STARTED;
                StartExecutor(0);
                List<GameAction> setTurn = new List<GameAction>();
                setTurn.Add(new GameAction() { Action = GameAction.GameActions.SET_TURN, SourcePlayer = 1, DeckEnabled = true, DumpEnabled = true, FightEnabled = false });
                AddActions(setTurn);
                break;

            case 11:
                tutorialStr = "Dump";
                tutorialInfo = "Tap a single card from your Hand Area, then tap the Dump pile. Generally, discard your highest value card or the one that will not likely make a set. Dumping a card ends your turn.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_GOOD");
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.DUMP_POST);
                break;

            case 12:
                tutorialStr = "Drop";
                tutorialInfo = "Form a meld or set, tap to select it, then tap your Drop Area. Generally, you need to drop a set at least once to be able to call a Fight on your next turn.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_GREAT");
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.P1_DROP_POST);
                OverrideCardsForTutorial();
                // Only the discard phase is on. DoUserAction lets DROP through in tutorial mode,
                // while CHOW needs the draw phase and a tutorial DUMP is accepted only at step 11.
                OverridePlayerPhaseForTutorial(false, true);
                _TableController.ShowDeckGuides(false);
                _TableController.ShowDumpGuides(false);
                break;

            case 13:
                tutorialStr = "Block or Sapaw";
                tutorialInfo = "Tap one or more cards that matches the set that you want to block, then tap the target set or meld. Blocking a set prevents the owner from calling a Fight for one turn.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_EXCELLENT");
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.SAPAW_POST);
                OverrideCardsForTutorial();
                // Same phase setup as the drop step, so a sapaw onto a meld is accepted while
                // dumping stays blocked.
                OverridePlayerPhaseForTutorial(false, true);
                _TableController.ShowDeckGuides(false);
                _TableController.ShowDumpGuides(false);
                break;

            case 14:
                tutorialStr = "Grab or Chow";
                tutorialInfo = "Group two or more cards that matches the card on the Dump pile, tap to select the group, then tap the Dump card. Grabbing a card automatically forms a set then drops it to your Drop Area.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_GREAT");
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.DUMP_POST);
                OverrideCardsForTutorial();
                // Only the draw phase is on, so tapping the dump pile tries CHOW with the selected
                // cards, and the CHOW guide is lit on the dump.
                OverridePlayerPhaseForTutorial(true, false);
                _TableController.ShowDeckGuides(false);
                _TableController.ShowDumpGuides(true, "CHOW");
                break;

            case 15:
                tutorialStr = "Fight";
                tutorialInfo = "If you believe that your total Hand Value is low enough to beat your opponents, click the Fight button to end the game. You can only do this at the start of your turn.";
                ShowMascotDialog(tutorialStr, tutorialInfo, "CHOW_FANTASTIC");
                _TableController.ShowTutorialGuide(TableController.TutorialIndicators.FIGHT_POST);
                _TableController.SetP1ControlPanel(true);
                _TableController.ShowDeckGuides(false);
                _TableController.ShowDumpGuides(false);
                // The fight button glows. CALL_FIGHT in tutorial mode goes to
                // OnTutorialAction("FIGHT") instead of RaiseFight.
                _TableController.SetFightGlow(true);
                break;

            case 16:
                tutorialStr = "Well Done!";
                tutorialInfo = "You have completed your basic Tongits course. Time to start a new game and learn more techniques to become a legendary Tongits Master! Good Luck!";
                _soundClipManager.PlaySound("CHOW_WELLDONE", 0.5f);
                // The closing guide has no skip button; OK finishes the tutorial.
                _notificationManager.ShowGuide(
                    tutorialStr,
                    tutorialInfo,
                    soundClipKey,
                    _localizationManager.GetLocalizedString("BTN_OK"),
                    string.Empty,
                    () => { FinishTutorial(); },
                    null);
                break;
        }
    }

    //-----------------------------------------------------------------
    private void ShowMascotDialog(string subject, string content, string soundClipKey = "", UnityAction onAcknowledge = null)
    {
        // The sound plays only on live runs and only when a key is given, so steps without a key
        // are silent apart from sounds played elsewhere.
        _MascotDialog.Show(subject, content);
        if (!string.IsNullOrEmpty(soundClipKey) && _IsLive)
        {
            _soundClipManager.PlaySound(soundClipKey, 0);
        }
    }

    //-----------------------------------------------------------------
    private void OverrideCardsForTutorial()
    {
        // The local server rewrites the card state for the current step. The controller then
        // rebuilds and repositions the pile and turns the P1 hand face up, so any arrangement the
        // player made is discarded.
        _localServer.OverrideCardsForTutorial(_gameState, _tutorialSeq);
        _CardController.SetCardPile(_gameState.CardPileState);
        _CardController.PositionCardPile();
        _CardController.FlipHand(1, true, false);
    }

    //-----------------------------------------------------------------
    private void OverridePlayerPhaseForTutorial(bool drawPhase, bool discardPhase)
    {
        // Marks P1's turn without a timer, hides the deck and dump panels and enables only the
        // requested phases, so DoUserAction accepts only what the step teaches.
        _TableController.SetPlayerTurn(1, -1, true, false);
        _TableController.ShowDeckAndDumpPanel(false);
        PlayerState playerState = _gameState.GetPlayerState(1);
        playerState.DrawPhaseEnabled = drawPhase;
        playerState.DiscardPhaseEnabled = discardPhase;
    }

    //-----------------------------------------------------------------
    private void OnTutorialAction(string action, string data)
    {
        // Each case advances only when the data fits and _tutorialSeq equals the step that expects
        // this action. Repeated or out-of-step events are ignored, so a stray tap cannot skip
        // ahead.
        switch (action)
        {
            case "HAND_AREA":
                if (string.IsNullOrEmpty(data) && _tutorialSeq == 2) { ShowTutorial(); }
                break;

            case "THV":
                // Steps 3 to 5 advance when the UPDATE_THV value equals _tutorialTarget (0, 1 and
                // 59, set by those steps); Convert.ToInt32 throws on data that is not numeric.
                if (!string.IsNullOrEmpty(data) && (_tutorialSeq == 3 || _tutorialSeq == 4 || _tutorialSeq == 5) && Convert.ToInt32(data) == _tutorialTarget) { ShowTutorial(1.0f, true); }
                break;

            case "SORT_BEST":
                // Sort Best completes step 6 at once. At step 8 the target check decides whether
                // to advance or to count the press.
                if (string.IsNullOrEmpty(data))
                {
                    if (_tutorialSeq == 6) { ShowTutorial(); }
                    else if (_tutorialSeq == 8)
                    {
                        if (_tutorialTarget == 2) { ShowTutorial(); }
                        else { _tutorialTarget++; }
                    }
                }
                break;

            case "SORT_UNLOCKED":
                // The mascot stays visible (hideMascotFirst false) when moving from the unlock
                // step to the sort-options step.
                if (string.IsNullOrEmpty(data) && _tutorialSeq == 7) { ShowTutorial(0.6f, false); }
                break;

            case "PICK":
                if (string.IsNullOrEmpty(data) && _tutorialSeq == 10) { ShowTutorial(1.2f); }
                break;

            case "DUMP":
                if (string.IsNullOrEmpty(data) && _tutorialSeq == 11) { ShowTutorial(1.4f); }
                break;

            case "DROP":
                // The longer delays on drop, sapaw and chow give the card animation time to finish
                // before the next guide appears.
                if (string.IsNullOrEmpty(data) && _tutorialSeq == 12) { ShowTutorial(2.5f); }
                break;

            case "SAPAW":
                if (string.IsNullOrEmpty(data) && _tutorialSeq == 13) { ShowTutorial(2.5f); }
                break;

            case "CHOW":
                if (string.IsNullOrEmpty(data) && _tutorialSeq == 14) { ShowTutorial(2.5f); }
                break;

            case "FIGHT":
                if (string.IsNullOrEmpty(data) && _tutorialSeq == 15)
                {
                    // The challenge effect plays in place of a real fight, since the tutorial has
                    // no opponents to resolve it.
                    _particleFxManager.SpawnFX(ParticleFxManager.ParticleFXs.CHALLENGE.ToString());
                    ShowTutorial(2.0f);
                }
                break;
        }
    }

    //-----------------------------------------------------------------
    private void FinishTutorial()
    {
        // Marks the tutorial complete, sorts the hand and locks sorting, then leaves the table;
        // online play first drains pending notifications.
        _appFramework.SetTutorialComplete();
        _CardController.SortBest();
        _TableController.SetSortLock(true);
        if (_isOnline)
        {
            ProcessNotifications(AnimateQuitGame, false);
        }
        else
        {
            AnimateQuitGame();
        }
    }

    //=================================================================
    private void PrepareSinglePlayerGame(bool isNewGame = true)
    {
        // Online games take the server's state and offline games build a local one from the
        // offline settings; either way _gameState is replaced here.
        if (_isOnline)
        {
            _gameState = _smartFoxManager.GetServerGameState();
        }
        else
        {
            _gameState = _localServer.CreateLocalGame(_appFramework.OfflineGameSettings);
            TraceLog("Playing on Offline Mode");
        }

        // In versus games the seating is staged. A new game hides both enemy seats, while a round
        // with substitutes hides only the replaced ones. For example, _replaceP2 true and
        // _replaceP3 false hides seat 2 and keeps seat 3.
        _isVersus = _gameState.GameSetting.IsVersusGame();
        if (_isVersus)
        {
            bool hasReplacePlayers = _replaceP2 || _replaceP3;
            _gameState.BattleMessage = hasReplacePlayers ? "Player Substitution" : "Waiting for players";
            if (isNewGame || hasReplacePlayers)
            {
                _forceHideP2 = hasReplacePlayers ? _replaceP2 : true;
                _forceHideP3 = hasReplacePlayers ? _replaceP3 : true;
                // Opens the waiting panel with a battle timer of 10, and overrideTimer set.
                PrepareGameTable(true, false, 10, string.Empty, true);
            }
        }
        else
        {
            PrepareGameTable(false);
        }

        // The executor starts at sequence 0 here; the start paths below queue the actual actions.
        StartExecutor();
    }

    //-----------------------------------------------------------------
    private void StartSinglePlayerGame()
    {
        PrepareSinglePlayerGame(true);
        GameSettings gameSettings = _gameState.GameSetting;
        // Practice games start straight from the local server, with optional forced cards. Other
        // non-versus games ask the server to start and then relay the local opening actions, and
        // versus games go through simulated matchmaking.
        if (gameSettings.IsPracticeGame())
        {
            _appFramework.FadeIn();
            if (_appFramework.IsOverrideCards())
            {
                _localServer.OverrideCards(_gameState);
            }
            AddActions(_localServer.StartLocalGame(_gameState));
        }
        else if (!_isVersus)
        {
            _appFramework.FadeIn();
            // StartAndRelaySinglePlayerGame runs only when the server call completes, so the
            // opening actions are generated after the start is confirmed.
            _notificationManager.StartGame(false, StartAndRelaySinglePlayerGame);
        }
        else
        {
            StartVersusGame(true);
        }

        TraceLog("INIT GameState: " + JsonUtility.ToJson(_gameState));
    }

    //-----------------------------------------------------------------
    private void StartVersusGame(bool isNewGame)
    {
        // A new game or a seat substitution rolls new enemy behaviour and a new disconnect time,
        // then waits a random 2 to 10 seconds (7 to 10 with substitutes). A continued round
        // without substitutes goes through CoSimulateWaitingForOpponents instead.
        bool hasReplacePlayers = _replaceP2 || _replaceP3;
        _appFramework.FadeIn();
        if (isNewGame || hasReplacePlayers)
        {
            SetEnemyBehaviors();
            SetRandomDisconnection();
            // Invoke resolves CoStartVersusGame by name, so renaming that method breaks this call.
            Invoke("CoStartVersusGame", UnityEngine.Random.Range(hasReplacePlayers ? 7.0f : 2.0f, 10.0f));
        }
        else
        {
            Invoke("CoSimulateWaitingForOpponents", 0.5f);
        }
    }

    //-----------------------------------------------------------------
    private void LoadVersusGame()
    {
        // A resumed versus game waits a random 2 to 3 seconds before seats are shown and the saved
        // actions are replayed.
        Invoke("CoLoadVersusGame", UnityEngine.Random.Range(2.0f, 3.0f));
    }

    //-----------------------------------------------------------------
    private void CoSimulateWaitingForOpponents()
    {
        // Reopens the waiting panel with a timer of 0 and the seats as currently flagged.
        PrepareGameTable(true, false, 0, string.Empty, true);
        float delay = UnityEngine.Random.Range(1.5f, 4.0f);
        if (!_gameState.GameSetting.IsTournamentGame())
        {
            // Tournament tables wait 1.5 to 4 s. Other tables wait 10 to 16 s when a spin wheel is
            // shown on a seat and 4.5 to 12 s otherwise.
            delay = (_showP2SpinWheel || _showP3SpinWheel) ? UnityEngine.Random.Range(10.0f, 16.0f) : UnityEngine.Random.Range(4.5f, 12.0f);
        }
        Invoke("CoStartVersusGame", delay);
    }

    //-----------------------------------------------------------------
    private void CoStartVersusGame()
    {
        // Clears the hide and replace flags so every seat shows. getReady true goes straight to
        // the ready panel, and the game starts 3.5 s later.
        _forceHideP2 = false;
        _forceHideP3 = false;
        _replaceP2 = false;
        _replaceP3 = false;
        PrepareGameTable(true, true, 3, string.Empty, true);
        Invoke("StartAndRelayVersusGame", 3.5f);
    }

    //-----------------------------------------------------------------
    private void CoLoadVersusGame()
    {
        // Like CoStartVersusGame, but the replace flags are kept and the saved game is resumed
        // instead of a new one being started.
        _forceHideP2 = false;
        _forceHideP3 = false;
        PrepareGameTable(true, true, 3, string.Empty, true);
        Invoke("ResumeAndRelaySinglePlayerGame", 3.5f);
    }

    //-----------------------------------------------------------------
    private void SetEnemyBehaviors()
    {
        // Only seats 2 and 3 get a behaviour; seat 1 is the local player.
        SetEnemyBehavior(2);
        SetEnemyBehavior(3);
    }

    //-----------------------------------------------------------------
    private void SetEnemyBehavior(int player)
    {
        PlayerState playerState = _gameState.GetPlayerState(player);
        // Random.Range with int bounds excludes the maximum, so this draws 1 to 4 and gives
        // QUITTER one time in four.
        int behaviorLuck = UnityEngine.Random.Range(1, 5);
        if (behaviorLuck == 1)
        {
            playerState.Behavior = PlayerState.Behaviors.QUITTER;
        }
        else
        {
            playerState.Behavior = PlayerState.Behaviors.NORMAL;
            // Non-quitters whose CountryCode is "PH" roll 1 to 3 and become STUBBORN on a 1, which
            // is about a quarter overall (3/4 × 1/3).
            if (playerState.CountryCode == "PH")
            {
                playerState.Behavior = (UnityEngine.Random.Range(1, 4) == 1) ? PlayerState.Behaviors.STUBBORN : PlayerState.Behaviors.NORMAL;
            }
        }

        TraceLog(string.Concat(">>> ENEMY", player.ToString(), " : ", playerState.Behavior.ToString()));
    }

    //-----------------------------------------------------------------
    private void SetEnemyAggressiveness()
    {
        // Called when a versus game starts, after the hitter is known, so each enemy's
        // aggressiveness depends on whether it is the hitter.
        int hitterId = _gameState.HitterId;
        SetAggressiveness(2, hitterId);
        SetAggressiveness(3, hitterId);
    }

    //-----------------------------------------------------------------
    private void SetAggressiveness(int player, int hitterId)
    {
        PlayerState playerState = _gameState.GetPlayerState(player);
        // LOW is the fallback; every branch below overwrites it.
        playerState.Aggressiveness = PlayerState.AggressivenessLevels.LOW;

        if (hitterId != 0)
        {
            // aggroLuck runs from 1 to 20. For the hitter seat: 1 gives INSANE (5%), 2 or 3 HIGH
            // (10%), 4, 5, 7 or 9 LOW (20%), and the other 13 values MED (65%).
            int aggroLuck = UnityEngine.Random.Range(1, 21);
            if (player == hitterId)
            {
                switch (aggroLuck)
                {
                    case 1:
                        playerState.Aggressiveness = PlayerState.AggressivenessLevels.INSANE;
                        break;
                    case 2:
                    case 3:
                        playerState.Aggressiveness = PlayerState.AggressivenessLevels.HIGH;
                        break;
                    case 4:
                    case 5:
                    case 7:
                    case 9:
                        playerState.Aggressiveness = PlayerState.AggressivenessLevels.LOW;
                        break;
                    default:
                        playerState.Aggressiveness = PlayerState.AggressivenessLevels.MED;
                        break;
                }
            }
            else
            {
                // For a non-hitter seat: 1 or 2 gives INSANE (10%), 3 or 4 LOW (10%), the six odd
                // values 5 to 15 HIGH (30%), and the rest MED (50%).
                switch (aggroLuck)
                {
                    case 1:
                    case 2:
                        playerState.Aggressiveness = PlayerState.AggressivenessLevels.INSANE;
                        break;
                    case 3:
                    case 4:
                        playerState.Aggressiveness = PlayerState.AggressivenessLevels.LOW;
                        break;
                    case 5:
                    case 7:
                    case 9:
                    case 11:
                    case 13:
                    case 15:
                        playerState.Aggressiveness = PlayerState.AggressivenessLevels.HIGH;
                        break;
                    default:
                        playerState.Aggressiveness = PlayerState.AggressivenessLevels.MED;
                        break;
                }
            }
        }
        else
        {
            // With no hitter (id 0) the roll is 1 to 5: INSANE one time in five, otherwise LOW.
            playerState.Aggressiveness = (UnityEngine.Random.Range(1, 6) == 1) ? PlayerState.AggressivenessLevels.INSANE : PlayerState.AggressivenessLevels.LOW;
        }

        TraceLog(string.Concat(">>> ENEMY", player.ToString(), " : AGRESSIVENES=", playerState.Aggressiveness.ToString()));
    }

    //-----------------------------------------------------------------
    private void SetRandomDisconnection()
    {
        // Picks 55 to 119 whole minutes and converts them to seconds; a roll of 60 gives 3600, one
        // hour after now.
        int dcnSeconds = UnityEngine.Random.Range(55, 120) * 60;
        _nextDisconnection = DateTimeUtils.GetTimeAdd(DateTime.Now, dcnSeconds, DateTimeUtils.TimeIntervals.SECONDS);
        TraceLog(string.Concat(">>> NEXT DISCONNECTION : ", DateTimeUtils.DateToStr(_nextDisconnection, "yyyy-MM-dd HH:mm:ss")));
    }

    //-----------------------------------------------------------------
    private bool IsTimeToDisconnect()
    {
        // True when DateTimeUtils reports a positive difference between the scheduled moment and
        // now.
        return DateTimeUtils.GetTimeDiff(_nextDisconnection, DateTime.Now, DateTimeUtils.TimeIntervals.SECONDS) > 0;
    }

    //-----------------------------------------------------------------
    private void TryDisconnectNPC()
    {
        // Looks at the player who moves next. The local player, the current hitter and seats
        // already reserved never drop.
        int player = _gameState.GetNextPlayerFromCurrent();
        if (player == 1) { return; }

        PlayerState playerState = _gameState.GetPlayerState(player);
        if (_gameState.HitterId == player || playerState.IsReserved) { return; }
        bool isDisconnect = false;
        if (IsTimeToDisconnect())
        {
            TraceLog(">>> TIME TO DISCONNECT");
            // Once the scheduled time has come, each check drops the player one time in three (1
            // to 3 drawn).
            isDisconnect = (UnityEngine.Random.Range(1, 4) == 1);
        }

        if (!isDisconnect && playerState.Behavior == PlayerState.Behaviors.QUITTER)
        {
            //Emulate Quitter Steals
            int rounds = _gameState.RoundsPlayed;
            // A QUITTER that was not picked above may leave only after more than
            // QUITTER_MIN_ROUNDS rounds and while the deck holds 7 to 15 cards, again one time in
            // three.
            int deck = _CardController.GetDeckCount();
            if (rounds > QUITTER_MIN_ROUNDS && deck >= 7 && deck <= 15)
            {
                TraceLog(">>> QUITTER DISCONNECT");
                isDisconnect = (UnityEngine.Random.Range(1, 4) == 1);
            }
        }

        if (isDisconnect)
        {
            EmulateQuitNPC(playerState, player);
        }
    }

    //-----------------------------------------------------------------
    private void EmulateQuitOnTwoHits()
    {
        // One time in three, and only once RoundsPlayed has reached QUITTER_MIN_ROUNDS. Seat 2 or
        // 3 is reserved without a bubble or sound, so it shows up as a substitution at the next
        // round.
        bool willQuit = (UnityEngine.Random.Range(1, 4) == 1);
        if (willQuit && _gameState.RoundsPlayed >= QUITTER_MIN_ROUNDS)
        {
            int player = UnityEngine.Random.Range(2, 4);
            PlayerState playerState = _gameState.GetPlayerState(player);
            playerState.IsReserved = true;
            _notificationManager.MarkNPC(player, null, null);
            TraceLog(">>> TWO HITS DISCONNECT");
        }
    }

    //-----------------------------------------------------------------
    private void EmulateQuitNPC(PlayerState pState, int player)
    {
        // _playerHasLeft makes the next penalty pick skip its PENALTY bubble once (see
        // PickAction). The seat is reserved, so later checks and SetTurn treat it as gone.
        _playerHasLeft = true;
        pState.IsReserved = true;
        BubbleTextMessage(player, "PLAYER HAS LEFT\nTHE GAME!");
        ShowSurrender(player);
        _soundClipManager.PlaySound("TABLE_SIT_OUT");
        _notificationManager.MarkNPC(player, null, null);
    }

    //-----------------------------------------------------------------
    private void ShowSurrender(int player)
    {
        // Seat numbers outside 1 to 3 show nothing.
        switch (player)
        {
            case 1:
                _SurrenderStatus.ShowP1();
                break;
            case 2:
                _SurrenderStatus.ShowP2();
                break;
            case 3:
                _SurrenderStatus.ShowP3();
                break;
        }
    }

    //-----------------------------------------------------------------
    private void StartAndRelayVersusGame()
    {
        // Used as a named Invoke target, so the server start call is made only after the ready
        // countdown delay.
        _notificationManager.StartGame(false, StartAndRelaySinglePlayerGame);
    }

    //-----------------------------------------------------------------
    private void StartMultiPlayerGame(bool overrideTimer = false)
    {
        // Always reloads the server state and sets the waiting message; friends-only tables also
        // clear the chat. The battle is marked ready and the lockstep tick reset to 0, so the next
        // server tick counts as new.
        _appFramework.FadeIn();
        _gameState = _smartFoxManager.GetServerGameState();
        if (_gameState.GameSetting.InvitationOnly)
        {
            _chatManager.ClearChatPanel();
            _gameState.BattleMessage = "Waiting for buddies";
        }
        else
        {
            _gameState.BattleMessage = "Waiting for players";
        }
        _smartFoxManager.IsBattleReady = true;
        _isBattleResultShown = false;
        _gameState.LockStepTick = 0;
        // Opens the waiting panel with a timer of 0 and passes the caller's timer override.
        PrepareGameTable(true, false, 0, string.Empty, overrideTimer);
    }

    //-----------------------------------------------------------------
    private void PrepareGameTable(bool waitForPlayers, bool getReady = false, int battleTimer = 0, string battleMessage = "", bool overrideTimer = false)
    {
        // Stops any running game first, so guides, the timer and the executor from the previous
        // round do not carry over.
        if (_isPlaying) { StopGame(); }
        SetGamePanels();
        _isPlaying = true;
        _isDumpViewed = false;
 
        if (waitForPlayers)
        {
            _BattleWait.Hide(false);
            _FriendsWait.Hide(false);
            _BattleReady.Hide();
            _appFramework.ClearPopups();
            _gameState.BattleTimer = battleTimer;
            // An empty battleMessage keeps whatever message _gameState already holds.
            if (battleMessage != string.Empty) { _gameState.BattleMessage = battleMessage; }
            _overrideBattleTimer = overrideTimer;
            // A forced-ready GBS or an explicit getReady skips the waiting panel and goes straight
            // to the ready screen.
            if (getReady || _isBattleForceReady)
            {
                GetReadyForBattle();
            }
            else
            {
                // The first waiting panel appears after 0.5 s; when one is already up, it
                // refreshes at once.
                Invoke("WaitForPlayers", !_isBattleWaiting ? 0.5f : 0);
            }
        }
    }

    //-----------------------------------------------------------------
    private void WaitForPlayers()
    {
        // Hidden seats are drawn from blank PlayerState objects, so their names, chips and flags
        // show as empty.
        PlayerState p1State = _gameState.P1State;
        PlayerState p2State = _forceHideP2 ? new PlayerState() : _gameState.P2State;
        PlayerState p3State = _forceHideP3 ? new PlayerState() : _gameState.P3State;
        string acctId = _userDataManager.GetUserProfile().AcctId;

        // When the local account is not in the server's seat list, P1 is filled from the local
        // profile and NPC seats are shown seated but disconnected, so P1 is never drawn empty.
        if (!_gameState.IsPlayerSeated(acctId))
        {
            OverridePlayerState(p1State, p2State, p3State);
        }

        TraceLog("BATTLE WAIT >>> GameStatus=" + _gameState.Status.ToString());
        // Friends tables use a panel keyed by account ids and seat ownership and also show chat;
        // other tables use the battle panel with a chip icon.
        if (_gameState.GameSetting.GameMode == GameSettings.GameModes.FRIENDS)
        {
            _FriendsWait.Show(
                p1State.AcctId,
                p2State.AcctId,
                p3State.AcctId,
                p1State.Avatar,
                p2State.Avatar,
                p3State.Avatar,
                p1State.Name,
                p2State.Name,
                p3State.Name,
                p1State.Chips,
                p2State.Chips,
                p3State.Chips,
                _gameState.GetPlayerConnectionStatus(1),
                _gameState.GetPlayerConnectionStatus(2),
                _gameState.GetPlayerConnectionStatus(3),
                p1State.IsSeated ? p1State.GetCountryFlagKey() : string.Empty,
                p2State.IsSeated ? p2State.GetCountryFlagKey() : string.Empty,
                p3State.IsSeated ? p3State.GetCountryFlagKey() : string.Empty,
                _showP2WatchVideo,
                _showP3WatchVideo,
                _showP2SpinWheel,
                _showP3SpinWheel,
                _gameState.BattleTimer,
                _gameState.BattleMessage,
                _gameState.GameSetting,
                _gameState.GetPlayerState(1).SeatId == 1,
                _overrideBattleTimer);
            _chatManager.ShowChatPanel();
        }
        else
        {
            // Hidden seats show "Not Seated" and no flag, even when their state says seated.
            _BattleWait.Show(
                p1State.Avatar,
                p2State.Avatar,
                p3State.Avatar,
                p1State.Name,
                p2State.Name,
                p3State.Name,
                p1State.Chips,
                p2State.Chips,
                p3State.Chips,
                _gameState.GetPlayerConnectionStatus(1),
                _forceHideP2 ? "Not Seated" : _gameState.GetPlayerConnectionStatus(2),
                _forceHideP3 ? "Not Seated" : _gameState.GetPlayerConnectionStatus(3),
                p1State.IsSeated ? p1State.GetCountryFlagKey() : string.Empty,
                p2State.IsSeated && !_forceHideP2 ? p2State.GetCountryFlagKey() : string.Empty,
                p3State.IsSeated && !_forceHideP3 ? p3State.GetCountryFlagKey() : string.Empty,
                _spriteLibrary.GetSpriteByKey("CHIP"),
                _showP2WatchVideo,
                _showP3WatchVideo,
                _showP2SpinWheel,
                _showP3SpinWheel,
                _gameState.BattleTimer,
                _gameState.BattleMessage,
                _overrideBattleTimer);
        }
        // Lets the next PrepareGameTable refresh the panel without the 0.5 s delay.
        _isBattleWaiting = true;
    }

    //-----------------------------------------------------------------
    private void GetReadyForBattle()
    {
        PlayerState p1State = _gameState.P1State;
        PlayerState p2State = _gameState.P2State;
        PlayerState p3State = _gameState.P3State;

        // The forced-ready request is used up here, so a later PrepareGameTable waits normally
        // again.
        _isBattleForceReady = false;

        TraceLog("BATTLE GET SET >>> GameStatus=" + _gameState.Status.ToString());
        // Shows the round label and the mode name, or TOURNAMENT for tournament tables.
        _BattleReady.Show(
            p1State.Avatar,
            p2State.Avatar,
            p3State.Avatar,
            p1State.Name,
            p2State.Name,
            p3State.Name,
            p1State.Chips,
            p2State.Chips,
            p3State.Chips,
            p1State.IsSeated ? p1State.GetCountryFlagKey() : string.Empty,
            p2State.IsSeated ? p2State.GetCountryFlagKey() : string.Empty,
            p3State.IsSeated ? p3State.GetCountryFlagKey() : string.Empty,
            _spriteLibrary.GetSpriteByKey("CHIP"),
            "Round " + _gameState.RoundsPlayed.ToString(),
            3,
            _gameState.GameSetting.IsTournamentGame() ? "TOURNAMENT" : GameSettings.GameModeToString(_gameState.GameSetting.GameMode));

        // Whichever waiting panel the mode uses is marked full before the game actions begin.
        if (_gameState.GameSetting.GameMode == GameSettings.GameModes.FRIENDS)
        {
            _FriendsWait.SetFullSeats();
        }
        else
        {
            _BattleWait.SetFullSeats();
        }
        // The executor starts from _gameState.ServerActionPtr rather than 0 for battles.
        StartExecutor(_gameState.ServerActionPtr);
    }

    //=================================================================
    private void SetGamePanels()
    {
        // Does nothing when no game state exists.
        if (_gameState != null)
        {
            _TableController.SetTablePanels(true);
            LockScreen();
            GameSettings gameSettings = _gameState.GameSetting;
            bool isTournament = gameSettings.IsTournamentGame();
            // Re-reads multiplayer from the settings, so a state loaded from the server can change
            // the mode chosen in Show.
            _isMultiplayer = gameSettings.IsMultiplayerGame();
            // Sidekick choice is per game; ShowSidekick passes this id to the sidekick screen.
            _selectedSidekickId = 0;

            PlayerState p1State = _gameState.P1State;
            // Hidden seats read from blank states, so their chips and stats display as those of an
            // empty PlayerState.
            PlayerState p2State = _forceHideP2 ? new PlayerState() : _gameState.P2State;
            PlayerState p3State = _forceHideP3 ? new PlayerState() : _gameState.P3State;

            if (_IsLive) { SetPlayerAvatars(); }
            _TableController.SetTableInfo(_gameState.RoundsPlayed, isTournament ? "TOURNAMENT" : gameSettings.GetGameMode(), _gameState.TableName);
            _TableController.SetPlayerTurn(0, -1, false, true);
            _TableController.ShowKillersPanel(gameSettings.IsKillersGame());
            _TableController.SetHitterPotIcon(_spriteLibrary.GetSpriteByKey("CHIPS_STACKED"));
            // Old and new values are equal, so each counter starts and ends at the current figure.
            _TableController.UpdatePlayerChips(1, p1State.Chips, p1State.Chips);
            _TableController.UpdatePlayerChips(2, p2State.Chips, p2State.Chips);
            _TableController.UpdatePlayerChips(3, p3State.Chips, p3State.Chips);
            _TableController.UpdatePlayerChipsWon(1, p1State.ChipsWon, p1State.ChipsWon);
            _TableController.UpdatePlayerChipsWon(2, p2State.ChipsWon, p2State.ChipsWon);
            _TableController.UpdatePlayerChipsWon(3, p3State.ChipsWon, p3State.ChipsWon);
            _TableController.UpdatePlayerRoundsWon(1, p1State.RoundsWon);
            _TableController.UpdatePlayerRoundsWon(2, p2State.RoundsWon);
            _TableController.UpdatePlayerRoundsWon(3, p3State.RoundsWon);
            // Buy-in chips exist only on battle-style tables (multiplayer or versus).
            _TableController.ShowBuyinChips(_isMultiplayer || _isVersus);

            if (_isMultiplayer || _isVersus)
            {
                _TableController.UpdatePlayerBuyinChips(1, p1State.BuyinChips, p1State.BuyinChips);
                _TableController.UpdatePlayerBuyinChips(2, p2State.BuyinChips, p2State.BuyinChips);
                _TableController.UpdatePlayerBuyinChips(3, p3State.BuyinChips, p3State.BuyinChips);
            }

            _TableController.UpdateHittersPot(_gameState.HitterPot, _gameState.HitterPot, gameSettings.BetAmount, false);
            _TableController.UpdateKillersPot(_gameState.KillerPot, _gameState.KillerPot, false);
            if (_IsLive) { _TableController.RefreshPlayerStats(isTournament); }
            _TableController.SetHitterAvatar(_gameState.HitterId);
            _TableController.SetGameControls(true);
            _TableController.ShowDeckAndDumpPanel(false);
            _TableController.ShowDeckGuides(false);
            _TableController.ShowDumpGuides(false);
            _TableController.UpdateHandsValue(0);
            // Card events are rewired and the pile hidden before any SET_CARDS action shows it.
            InitCardController();

            // Multiplayer and versus tables use the battle back, or the tournament back for
            // tournament tables; all others use the basic back.
            if (gameSettings.IsMultiplayerGame() || _isVersus)
            {
                if (isTournament) { _CardController.SetDeckSkin(_TournamentSkin); }
                else { _CardController.SetDeckSkin(_BattleSkin); }
            }
            else
            { _CardController.SetDeckSkin(_BasicSkin); }
            
            _BubbleHUD.SetAnchors();
            _WifiStatus.Hide();
            _SurrenderStatus.Hide();

            if (_IsLive)
            {
                _appFramework.HideMascotExpression();
                if (gameSettings.GameMode != GameSettings.GameModes.FRIENDS)
                {
                    _chatManager.HideChatPanel();
                }
            }
        }
    }

    //-----------------------------------------------------------------
    private void InitCardController()
    {
        // Routes card events to OnCardAction, resets anchors and idle state, and hides the pile
        // until a SET_CARDS or tutorial step shows it.
        _CardController.SetCardActionListener(new UnityAction<CardController.ResponseData>(OnCardAction));
        _CardController.SetAnchors();
        _CardController.ForceIdle();
        _CardController.ShowCardPile(false);
    }

    //-----------------------------------------------------------------
    private void SetPlayerAvatars()
    {
        // The P1 to P3 keys in SpriteLibrary are also the IconKey values used by the result and
        // payout popups, so they are set here and refreshed by RefreshPlayerAvatars.
        Sprite unknownFBPic = _spriteLibrary.GetSpriteByKey("DEFAULT");
        PlayerState p1State = _gameState.P1State;
        PlayerState p2State = _forceHideP2 ? new PlayerState() : _gameState.P2State;
        PlayerState p3State = _forceHideP3 ? new PlayerState() : _gameState.P3State;
        string p1Name = string.Empty;
        string p2Name = string.Empty;
        string p3Name = string.Empty;

        // Battle tables start from the default picture and take names from the seat states; the
        // real avatars are passed as ids to SetAvatars below.
        if (_isMultiplayer || _isVersus)
        {
            _spriteLibrary.SetSprite("P1", unknownFBPic);
            _spriteLibrary.SetSprite("P2", unknownFBPic);
            _spriteLibrary.SetSprite("P3", unknownFBPic);
            p1Name = p1State.Name;
            p2Name = p2State.Name;
            p3Name = p3State.Name;
        }
        else
        {
            _spriteLibrary.SetSprite("P1", unknownFBPic);
            p1Name = _gameState.GameSetting.IsPracticeGame() ? "You" : _userDataManager.GetUserProfile().FirstName;
            // Single-player opponents are looked up in GameOpponents by numeric AcctId
            // (Convert.ToInt32), using their thumbnail and short name. An empty AcctId leaves that
            // seat's sprite and name unset.
            if (!string.IsNullOrEmpty(_gameState.P2State.AcctId))
            {
                GameOpponent opponent = _gameDataManager.GameOpponents.GetData(Convert.ToInt32(_gameState.P2State.AcctId));
                _spriteLibrary.SetSprite("P2", _spriteLibrary.GetSpriteByKey(opponent.ThumbnailKey));
                p2Name = opponent.ShortName;
            }

            if (!string.IsNullOrEmpty(_gameState.P3State.AcctId))
            {
                GameOpponent opponent2 = _gameDataManager.GameOpponents.GetData(Convert.ToInt32(_gameState.P3State.AcctId));
                _spriteLibrary.SetSprite("P3", _spriteLibrary.GetSpriteByKey(opponent2.ThumbnailKey));
                p3Name = opponent2.ShortName;
            }
        }

        // Battle tables pass the default picture plus avatar ids and country flags; other tables
        // pass the library sprites set above and no flags.
        _TableController.SetAvatars(null,
            _isMultiplayer || _isVersus ? unknownFBPic : _spriteLibrary.GetSpriteByKey("P1"),
            _isMultiplayer || _isVersus ? unknownFBPic : _spriteLibrary.GetSpriteByKey("P2"),
            _isMultiplayer || _isVersus ? unknownFBPic : _spriteLibrary.GetSpriteByKey("P3"),
            string.Empty, p1Name, p2Name, p3Name,
            string.Empty,
            _isOnline ? _facebookManager.LoggedInUser.FbID : string.Empty,
            p2State.Avatar, p3State.Avatar,
            _isMultiplayer || _isVersus ? _spriteLibrary.GetSpriteByKey(p1State.GetCountryFlagKey()) : null,
            _isMultiplayer || _isVersus ? _spriteLibrary.GetSpriteByKey(p2State.GetCountryFlagKey()) : null,
            _isMultiplayer || _isVersus ? _spriteLibrary.GetSpriteByKey(p3State.GetCountryFlagKey()) : null);

        _TableController.SetChipIcons(_spriteLibrary.GetSpriteByKey("CHIP"));
    }

    //-----------------------------------------------------------------
    private void RefreshPlayerAvatars()
    {
        // Copies the avatars now on screen into the P1 to P3 sprites, so the end popups show the
        // same faces. This runs only for a non-empty FbID or on battle tables.
        if (_facebookManager.LoggedInUser.FbID != string.Empty || _isMultiplayer || _isVersus)
        {
            _spriteLibrary.SetSprite("P1", _TableController.GetPlayerAvatar(1).GetPlayerPic());
            _spriteLibrary.SetSprite("P2", _TableController.GetPlayerAvatar(2).GetPlayerPic());
            _spriteLibrary.SetSprite("P3", _TableController.GetPlayerAvatar(3).GetPlayerPic());
        }
    }

    //-----------------------------------------------------------------
    private void StartAndRelaySinglePlayerGame()
    {
        // The local server produces the opening actions; they are queued here and relayed, and
        // practice games skip the relay.
        List<GameAction> gameActions = _localServer.StartLocalGame(_gameState);
        AddActions(gameActions);
        RelayGameActions(gameActions);
    }

    //-----------------------------------------------------------------
    public void ResumeAndRelaySinglePlayerGame()
    {
        // A saved game that had already ended goes straight to the next round instead of being
        // replayed.
        if (_gameState.Status == GameState.GameStatus.ENDED)
        {
            ContinueGame();
        }
        else
        {
            _appFramework.FadeIn();
            // Resumed actions are queued and relayed just like a fresh start.
            List<GameAction> gameActions = _localServer.ResumeLocalGame(_gameState);
            AddActions(gameActions);
            RelayGameActions(gameActions);
        }

        TraceLog("RELOAD GameState: " + JsonUtility.ToJson(_gameState));
    }

    //-----------------------------------------------------------------
    private void ContinueGame()
    {
        // Practice games restart locally and at once. Other games first check for a reserved
        // private invitation, which takes priority over continuing.
        GameSettings gameSettings = _gameState.GameSetting;
        if (gameSettings.IsPracticeGame())
        {
            // The local server advances the state for the next round before the table is rebuilt
            // and its opening actions are queued.
            _localServer.ContinueLocalGame(_gameState);
            PrepareGameTable(false);
            StartExecutor();
            _appFramework.FadeIn();
            AddActions(_localServer.StartLocalGame(_gameState));
        }
        else if (!AutoJoinReservedPrivateGame())
        {
            // Runs only when no reserved invitation took over. The server continue callback
            // rebuilds the table for the next round according to the current mode.
            _notificationManager.ContinueGame(() =>
            {
                if (!_isMultiplayer)
                {
                    // isNewGame false keeps previous versus seats visible unless a substitution is
                    // pending.
                    PrepareSinglePlayerGame(false);
                    if (!_isVersus)
                    {
                        _appFramework.FadeIn();
                        StartAndRelaySinglePlayerGame();
                    }
                    else
                    {
                        StartVersusGame(false);
                    }
                }
                else
                {
                    // overrideTimer true is passed to the waiting panel for the continued battle.
                    StartMultiPlayerGame(true);
                }
            });
        }
    }

    //-----------------------------------------------------------------
    private bool AutoJoinReservedPrivateGame()
    {
        // Returns true when a RESERVED invitation existed and the join was started, so callers
        // skip their own continue or quit.
        bool isReservedSeenEl = false;
        UserInvitation userInvitation = _userDataManager.GetInvitationByState(UserInvitation.InvitationState.RESERVED);
        if (userInvitation != null)
        {
            isReservedSeenEl = true;
            // The current table is closed and the invitation list cleared before joining, and the
            // join callback re-enters Show in multiplayer mode.
            CloseGameTable();
            _userDataManager.UserInvitations.ClearList();
            _appFramework.FadeIn();
            _notificationManager.JoinPrivateGame(userInvitation.BattleId, () =>
            {
                TraceLog("JOIN PRIVATE GAME SUCCESS! ");
                _appFramework.IsMultiplayer = true;
                Show();
            });
        }

        return isReservedSeenEl;
    }

    //-----------------------------------------------------------------
    private void ProcessGame()
    {
        // Practice games compute the result locally and show it at once. Single-player online
        // games ask the server and show its result in OnProcessGame, while multiplayer results
        // arrive as GEG.
        GameSettings gameSettings = _gameState.GameSetting;
        if (gameSettings.IsPracticeGame())
        {
            _localServer.ProcessGameResult(_gameState);
            ShowEndGameResult();
            TraceLog("END GAME GameState: " + JsonUtility.ToJson(_gameState));
        }
        else if (!gameSettings.IsMultiplayerGame())
        {
            _notificationManager.ProcessGame(OnProcessGame);
        }
    }

    private void HideSubscreens()
    {
        // Hides every overlay panel and the subscreen backdrop in one go.
        HideSubscreenBG();
        _SidekickScreen.Hide();
        _MegaJackpotScreen.Hide();
        _GameSettingsScreen.Hide();
        _HitterSpinScreen.Hide();
        _ChatPanel.Hide();
        _InviteToPlay.Hide();
        _FriendsWait.Hide(false);
        _BattleWait.Hide(false);
        _BattleReady.Hide();
    }

    //-----------------------------------------------------------------
    private void ShowSubscreenBG()
    {
        // Locks input behind the backdrop; HideSubscreenBG removes only the backdrop, and
        // unlocking is left to the caller's next steps.
        LockScreen();
        _SubscreenBG.SetActive(true);
        _appFramework.FadeIn();
    }

    //-----------------------------------------------------------------
    private void HideSubscreenBG()
    {
        _SubscreenBG.SetActive(false);
    }

    //=================================================================
    private void OnPlayGame(NotificationManager.PlayGameData evtData)
    {
        // Entry point for the server's play events; the opcode selects the handling.
        TraceLog("ON PLAY GAME: Successful, OpCode=" + evtData.OpCode + ", OpValue=" + evtData.OpValue + ", OpStatus=" + evtData.OpStatus);
        string opCode = evtData.OpCode;
        switch (opCode)
        {
            // GBW resets the tick to 0, opens the waiting table with OpStatus as the battle timer,
            // and acknowledges tick 0.
            case "GBW":
                _gameState.LockStepTick = 0;
                PrepareGameTable(true, false, Convert.ToInt32(evtData.OpStatus));
                BattleAcknowledge();
                break;
            case "GBD":
                // GBD unlocks the screen, hides the progress wheel and low-signal badges, and
                // reports the battle as done.
                ReadyForAction();
                BattleDone();
                break;
            case "GBN":
                // GBN adopts the server's tick and acknowledges it unless results are already on
                // screen.
                _gameState.LockStepTick = Convert.ToInt32(evtData.OpValue);
                if (!_isBattleResultShown) { BattleAcknowledge(); }
                break;
            case "GBF":
                // GBF carries a list of players with weak connections in OpValue.
                OnLowWifi(evtData.OpValue);
                break;
            case "GBS":
            case "GBA":
                OnBattleLockstep(opCode, evtData.OpValue, evtData.OpStatus);
                break;
            case "GEG":
                // GEG goes through the lockstep check in multiplayer; single-player games go
                // straight to the result.
                if (_isMultiplayer)
                {
                    OnBattleLockstep(opCode, evtData.OpValue);
                }
                else
                {
                    OnProcessGame();
                }
                break;
        }
    }

    //-----------------------------------------------------------------
    private void OnBattleLockstep(string opCode, string opValue, string opStatus = "")
    {
        // Ticks must rise: one at or below the stored tick counts as a repeat. With 5 stored, a
        // GBA with 6 runs and stores 6; a second 6 is skipped and, if the executor is idle,
        // acknowledged with 6.
        int lockStepTick = Convert.ToInt32(opValue);
        // A GBS that arrives after results were shown forces the next round even if its tick is
        // not newer.
        _isBattleForceReady = opCode == "GBS" && _isBattleResultShown;
        if (lockStepTick > _gameState.LockStepTick || _isBattleForceReady)
        {
            _gameState.LockStepTick = lockStepTick;
            switch (opCode)
            {
                case "GBS":
                    if (_isBattleForceReady)
                    {
                        // Forced continue: piles closed, popups cleared, next round started, and
                        // this tick acknowledged one second later through CoBattleAcknowledge.
                        CleanupAndLock();
                        _appFramework.ClearPopups();
                        _appFramework.FadeOut(false);
                        ContinueGame();
                        StartCoroutine(CoBattleAcknowledge(lockStepTick, 1f));
                    }
                    else
                    {
                        // A normal GBS goes straight to the ready screen with getReady true and
                        // then acknowledges.
                        PrepareGameTable(true, true);
                        BattleAcknowledge();
                    }
                    break;
                case "GBA":
                    // GBA brings the server's batch of battle actions into the local queue.
                    AddActions(_smartFoxManager.GetBattleActions());
                    break;
                case "GEG":
                    // GEG marks results as shown, shows them, acknowledges and turns off battle
                    // readiness until the next StartMultiPlayerGame.
                    _isBattleResultShown = true;
                    OnProcessGame();
                    BattleAcknowledge();
                    _smartFoxManager.IsBattleReady = false;
                    break;
            }
        }
        else if (_actionExecutor.IsIdle())
        {
            // A repeated tick is acknowledged again only while nothing is executing; otherwise no
            // acknowledgement is sent for it.
            TraceLog("Bypassing Lockstep Action... Step=" + lockStepTick + " >>> ACK SENT!");
            BattleAcknowledge();
        }
        else
        {
            TraceLog("Bypassing Lockstep Action... Step=" + lockStepTick + " >>> ACK NOT SENT!");
        }
    }

    //-----------------------------------------------------------------
    private void OnLowWifi(string wifiStatus)
    {
        // OpValue is a comma list of server player ids, such as "2,3". Each one is translated to a
        // local seat, and the local player is skipped.
        string[] playerArray = StringUtils.StrToArray(wifiStatus, ",");
        for (int i = 0; i < playerArray.Length; i++)
        {
            int player = _smartFoxManager.TranslatePlayerId(Convert.ToInt32(playerArray[i]));
            if (player == 1) { continue; }

            WiFiLowAction(player);
        }
    }

    //-----------------------------------------------------------------
    private void StartExecutor(int startSequence = 0)
    {
        // Every path that begins a game calls this before queueing actions; startSequence is 0 for
        // local games and the server pointer for battles.
        _actionExecutor.StartExecution(OnNextGameAction, startSequence, 1f);
    }

    //-----------------------------------------------------------------
    private void OnNextGameAction(GameAction gameAction)
    {
        // Dispatches one queued action. Most branches report back with ActionDone or ActionFailed,
        // either directly or later from a coroutine or a CardController callback.
        TraceLog("EXECUTE: " + JsonUtility.ToJson(gameAction));

        switch (gameAction.Action)
        {
            case GameAction.GameActions.SET_CARDS:
                SetCards(gameAction);
                break;
            case GameAction.GameActions.DEDUCT_BETS:
                DeductBets();
                break;
            case GameAction.GameActions.DEAL_CARDS:
                // DeckEnabled doubles as the animate flag for the deal.
                DealCards(gameAction.DeckEnabled);
                break;
            case GameAction.GameActions.START:
                StartGameAction(gameAction.SourcePlayer);
                break;
            case GameAction.GameActions.PLAY:
                FlipCardsAndStartGame();
                break;
            case GameAction.GameActions.SET_TURN:
                SetTurn(gameAction);
                break;
            case GameAction.GameActions.END_TURN:
                // Turn bookkeeping runs first, then the card positions are redrawn in the default
                // grouping.
                EndTurn();
                RefreshCardPositions();
                break;
            case GameAction.GameActions.PICK:
                PickAction(gameAction);
                break;
            case GameAction.GameActions.DUMP:
                DumpAction(gameAction);
                break;
            case GameAction.GameActions.DROP:
                DropAction(gameAction);
                break;
            case GameAction.GameActions.SAPAW:
                SapawAction(gameAction);
                break;
            case GameAction.GameActions.CHOW:
                ChowAction(gameAction);
                break;
            case GameAction.GameActions.BISAKLAT:
            case GameAction.GameActions.TONGITS:
            case GameAction.GameActions.DECK_EMPTY:
                // All three endings share one handler, which records the status and the player
                // that caused it.
                EndGameAction(gameAction);
                break;
            case GameAction.GameActions.FIGHT:
                FightAction(gameAction);
                break;
            case GameAction.GameActions.CHALLENGE:
            case GameAction.GameActions.FOLD:
                FightResponseAction(gameAction);
                break;
            case GameAction.GameActions.NOCHIPS:
            case GameAction.GameActions.ABANDON:
                OnGameOverAction(gameAction);
                break;
            case GameAction.GameActions.TOURNAMENT_ENDED:
                OnTournamentEnded(gameAction);
                break;
            case GameAction.GameActions.ACKNOWLEDGE:
                AcknowledgeAction(gameAction.SourcePlayer);
                break;
            case GameAction.GameActions.ACTION_DELAY:
                ActionDelay(gameAction.TurnTimer);
                break;
            case GameAction.GameActions.WIFI_LOW:
                WiFiLowAction(gameAction.SourcePlayer, gameAction.TurnTimer);
                break;
            default:
                // An action type not listed above shows an error and is not reported back to the
                // executor.
                _notificationManager.ShowError(NotificationManager.ErrorCodes.UNKNOWN_GAME_ACTION, false, "Action:" + gameAction.Action.ToString());
                break;
        }
    }

    //-----------------------------------------------------------------
    public void AddAction(GameAction gameAction)
    {
        // Public so other components can push a single action into the queue.
        _actionExecutor.AddAction(gameAction);
    }

    //-----------------------------------------------------------------
    public void AddActions(List<GameAction> gameActions)
    {
        // Queues in list order; the executor runs them in that order.
        foreach (GameAction gameAction in gameActions) { _actionExecutor.AddAction(gameAction); }
    }

    //-----------------------------------------------------------------
    private void GetNextActions()
    {
        // Multiplayer games never run the local AI. Otherwise the card layout is copied from the
        // controller into _gameState so GameLogic.PlayAI sees the live pile, and the actions it
        // returns are relayed with fresh sequence numbers and queued.
        if (!_gameState.GameSetting.IsMultiplayerGame())
        {
            _gameState.CardPileState = _CardController.GetCardPileState();
            List<GameAction> gameActions = GameLogic.PlayAI(_gameState);
            RelayGameActions(gameActions, true);
            foreach (GameAction gameAction in gameActions) { AddAction(gameAction); }
        }
    }

    //-----------------------------------------------------------------
    private void RelayGameActions(GameAction gameAction, bool overrideSequence = false)
    {
        // Wraps one action in a list so the list overload handles numbering and sending.
        List<GameAction> gameActions = new List<GameAction>();
        gameActions.Add(gameAction);
        RelayGameActions(gameActions, overrideSequence);
    }

    //-----------------------------------------------------------------
    private void RelayGameActions(List<GameAction> gameActions, bool overrideSequence = false)
    {
        // Practice games are never relayed. Others may renumber first and then send the list to
        // the server.
        if (!_gameState.GameSetting.IsPracticeGame())
        {
            if (overrideSequence)
            {
                // Numbers continue from the executor's current sequence: at 12, two actions get 13
                // and 14.
                int seq = _actionExecutor.GetActionSequence();
                foreach (GameAction a in gameActions) { a.ActionSeq = ++seq; }
            }
            _notificationManager.RelayGameActionsToServer(gameActions, _isMultiplayer);
        }
    }

    //-----------------------------------------------------------------
    private IEnumerator CoBattleAcknowledge(int lockStepTick, float delay = 1)
    {
        // Waits before acknowledging so the acknowledgement follows the table rebuild started just
        // before.
        yield return new WaitForSeconds(delay);
        BattleAcknowledge(lockStepTick);
    }

    //-----------------------------------------------------------------
    private void BattleAcknowledge(int lockStepTick = -1)
    {
        // -1 means "use the stored tick".
        _notificationManager.BattleAcknowledge(lockStepTick == -1 ? _gameState.LockStepTick : lockStepTick);
    }

    //-----------------------------------------------------------------
    private void BattleDone()
    {
        _notificationManager.BattleDone();
    }

    //-----------------------------------------------------------------
    public void TestAck()
    {
        // Public helper that sends an acknowledgement for the stored tick.
        _notificationManager.BattleAcknowledge(_gameState.LockStepTick);
    }

    //-----------------------------------------------------------------
    private void ShowTurnGuides()
    {
        // The deck guide shows during the draw phase, dump and chow guides follow the current
        // selection, and the fight button glows only when a fight is allowed this turn.
        bool isDraw = _gameState.IsPlayerDrawPhase(1);
        _TableController.ShowDeckGuides(isDraw, "PICK");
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

    //-----------------------------------------------------------------
    private void ShowDumpGuides(bool dumpValid, bool chowValid)
    {
        // During the draw phase with a non-empty dump pile the CHOW guide is shown; otherwise the
        // DUMP guide follows the discard phase.
        bool isDraw = _gameState.IsPlayerDrawPhase(1);
        if (isDraw && _CardController.GetDumpCount() > 0)
        {
            _TableController.ShowDumpGuides(true, "CHOW", chowValid);
        }
        else
        {
            _TableController.ShowDumpGuides(_gameState.IsPlayerDiscardPhase(1), "DUMP", dumpValid);
        }
    }

    //-----------------------------------------------------------------
    private void RefreshCardPositions()
    {
        // Redraws the piles with the default grouping after a turn ends.
        _CardController.RefreshCardPilePositions(CardLogic.GroupMethods.DEFAULT);
    }

    //-----------------------------------------------------------------
    private void HighlightSmartDumpActions()
    {
        // Copies the selection so that adding the pile top leaves the controller's list unchanged.
        // One selected card lights a valid DUMP guide. Otherwise the selection plus the dump top
        // is grouped BEST, and CHOW is valid if the group is a meld; an empty dump (-1) marks both
        // invalid.
        List<int> selectedIndeces = new List<int>(_CardController.GetSelectedCardIndeces());
        if (selectedIndeces.Count == 1) { ShowDumpGuides(true, false); }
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

    //-----------------------------------------------------------------
    private void SetCards(GameAction gameAction)
    {
        // On battle tables the first SET_CARDS ends the waiting state: the panels close, chat
        // collapses, input locks and the start sound plays.
        if (_isMultiplayer || _isVersus)
        {
            _isBattleWaiting = false;
            _BattleWait.Hide(false);
            _FriendsWait.Hide(false);
            _BattleReady.Hide();
            _chatManager.CollapseChatPanel();
            LockScreen();
            _soundClipManager.PlaySound("BATTLE_START");
        }

        _appFramework.HideMascotExpression();
        _CardController.SetCardPile(_gameState.CardPileState);
        // The card layout in _gameState is applied here, so a state replaced earlier takes effect
        // at this point.
        _actionExecutor.ActionDone(true, 0.4f, 1.0f);
    }

    //-----------------------------------------------------------------
    private void DeductBets()
    {
        // Killers tables charge twice the bet. With BetAmount 100, each player pays 200: 100 to
        // the hitters pot and 100 to the killers pot (see CoOnBetComplete).
        GameSettings gameSettings = _gameState.GameSetting;
        int betAmount = gameSettings.IsKillersGame() ? gameSettings.BetAmount * 2 : gameSettings.BetAmount;
        bool withSparkles = false;
        if (_isMultiplayer || _isVersus)
        {
            // Battle tables take the bet from buy-in chips first, with any shortfall taken from
            // regular chips.
            DeductBuyinChips(1, betAmount);
            DeductBuyinChips(2, betAmount);
            DeductBuyinChips(3, betAmount);
        }
        else
        {
            // Other tables take the whole bet from chips and count it against each player's chips
            // won.
            UpdatePlayerPayout(1, -betAmount);
            UpdatePlayerPayout(2, -betAmount);
            UpdatePlayerPayout(3, -betAmount);
        }

        _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P1, BubbleHUD.BubbleLocations.HITTERS, withSparkles);
        _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P2, BubbleHUD.BubbleLocations.HITTERS, withSparkles);
        _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P3, BubbleHUD.BubbleLocations.HITTERS, withSparkles);

        if (_gameState.GameSetting.IsKillersGame())
        {
            _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P1, BubbleHUD.BubbleLocations.KILLERS, withSparkles);
            _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P2, BubbleHUD.BubbleLocations.KILLERS, withSparkles);
            _BubbleHUD.SpawnBetChips(BubbleHUD.BubbleLocations.P3, BubbleHUD.BubbleLocations.KILLERS, withSparkles);
        }

        // Started by name, so a StopCoroutine or StopAllCoroutines call can end it.
        StartCoroutine("CoOnBetComplete");
    }

    //-----------------------------------------------------------------
    private IEnumerator CoOnBetComplete()
    {
        // After a 0.9 s chip animation each pot grows by three bets; with BetAmount 100 that is
        // 300 per pot.
        yield return new WaitForSeconds(0.9f);
        int deltaValue = _gameState.GameSetting.BetAmount * 3;
        UpdateHittersPot(deltaValue);
        if (_gameState.GameSetting.IsKillersGame()) { UpdateKillersPot(deltaValue); }
        _soundClipManager.PlaySound("POT_CHIPS");
        _actionExecutor.ActionDone(false, 0.2f, 0.3f);
    }

    //-----------------------------------------------------------------
    private void DeductBuyinChips(int player, int betAmount)
    {
        // Splits a bet between buy-in and regular chips. Buy-in 80 with bet 50 gives buyinDelta
        // -50 and chipsDelta 0. Buy-in 30 gives -30 and -20. Buy-in 0 gives 0 and -50.
        PlayerState playerState = _gameState.GetPlayerState(player);
        int buyinChips = playerState.BuyinChips;
        int chipsDelta = 0;
        int buyinDelta = 0;

        //Get from Buyin Chips
        if (buyinChips > 0)
        {
            buyinDelta = playerState.BuyinChips >= betAmount ? -betAmount : -buyinChips;
        }

        //Get remaining from regular Chips
        if (betAmount > buyinChips)
        {
            chipsDelta = buyinChips - betAmount;
        }

        UpdatePlayerBuyin(player, chipsDelta, buyinDelta);
    }

    //-----------------------------------------------------------------
    private void DealCards(bool animate)
    {
        // The deck and dump panels show at once only when the deal is not animated.
        _CardController.ShowCardPile(true);
        _TableController.ShowDeckAndDumpPanel(!animate);
        if (animate)
        {
            // The animated deal finishes through the DEAL_COMPLETE card event, which calls
            // OnDealComplete.
            _CardController.DealCardPile();
        }
        else
        {
            _CardController.PositionCardPile();
            OnDealComplete();
            TraceCardState();
        }
    }

    //-----------------------------------------------------------------
    private void OnDealComplete()
    {
        // Outside multiplayer the hand is flipped here; in multiplayer a separate PLAY action does
        // it.
        if (!_isMultiplayer) { FlipCardsAndStartGame(); }
        _actionExecutor.ActionDone(true, 0.4f, 1.0f);
    }

    //-----------------------------------------------------------------
    private void FlipCardsAndStartGame()
    {
        // Turns P1's hand face up, shows the deck and dump, and unlocks input.
        _CardController.FlipHand(1, true, false);
        _TableController.ShowDeckAndDumpPanel(true);
        UnlockScreen();
        // Only multiplayer reports back here, because in other modes the deal step already did.
        if (_isMultiplayer) { _actionExecutor.ActionDone(true, 0.4f, 1.0f); }
    }

    //-----------------------------------------------------------------
    private void StartGameAction(int anchorPlayer)
    {
        // Marks the game started and sets per-mode opponent details; it also shows the first-time
        // help and the offline warning once each, using AppPrefs flags.
        GameSettings gameSettings = _gameState.GameSetting;
        if (!_isMultiplayer)
        {
            // Asks the AI for its actions before this action completes, so an opening that starts
            // with an opponent plays straight away.
            GetNextActions();
        }
        _gameState.Status = GameState.GameStatus.STARTED;
        _gameState.IsBisaklatPhase = false;
        if (_isVersus)
        {
            // Versus tables reset P1's turn timer, show surrender badges on reserved seats and
            // roll each enemy's aggressiveness.
            _gameState.P1State.TurnTimer = 0;
            if (_gameState.P2State.IsReserved) { ShowSurrender(2); }
            if (_gameState.P3State.IsReserved) { ShowSurrender(3); }
            SetEnemyAggressiveness();
        }
        else
        {
            _gameState.ResetPlayerAggressiveness();
        }

        // Other screens can tell a tournament is in progress from this user-data flag.
        _userDataManager.IsPlayingTournament = _gameState.GameSetting.IsTournamentGame();
        _actionExecutor.ActionDone(false, 0.4f, 1.0f);

        // The mechanics help appears once per install, unless the online API says it was already
        // shown; the API task is marked at the same time.
        bool isShowing = _isOnline ? _tongitsWarsApi.IsGameMechanicsShown() : false;
        if (AppPrefs.GetInt("MechanicsShown", 0) == 0 && !isShowing)
        {
            AppPrefs.SetInt("MechanicsShown", 1);
            if (_isOnline) { _tongitsWarsApi.SetGameMechanicsTask(); }
            OnGameHelp();
        }

        // Shown once, on the second round of a practice game.
        if (gameSettings.IsPracticeGame() && _gameState.RoundsPlayed == 2 && AppPrefs.GetInt("OfflineWarningShown", 0) == 0)
        {
            AppPrefs.SetInt("OfflineWarningShown", 1);
            _notificationManager.ShowInfo(NotificationManager.InfoCodes.OFFLINE_GAME, string.Empty);
        }
    }

    //-----------------------------------------------------------------
    private void AcknowledgeAction(int player)
    {
        // Multiplayer forwards the acknowledgement to the server before the action completes.
        if (_isMultiplayer)
        {
            BattleAcknowledge();
        }
        _actionExecutor.ActionDone(false, 0.4f, 1.0f);
    }

    //-----------------------------------------------------------------
    private void ReadyForAction()
    {
        // Unlocks input, hides the progress wheel and clears the low-signal badges.
        UnlockScreen();
        _appFramework.HideProgressWheel();
        _WifiStatus.Hide();
    }

    //-----------------------------------------------------------------
    private void WiFiLowAction(int player, int delay = 0)
    {
        // Shows the badge on the given seat; other seat numbers show nothing.
        switch (player)
        {
            case 1:
                _WifiStatus.ShowP1();
                break;
            case 2:
                _WifiStatus.ShowP2();
                break;
            case 3:
                _WifiStatus.ShowP3();
                break;
        }

        // Only in versus does this action complete itself, passing delay + 0.6 and delay + 0.7, so
        // a delay of 2 gives 2.6 and 2.7.
        if (_isVersus)
        {
            TraceLog(">>> WIFI LOW ENEMY" + player + " : Delay=" + delay);
            _actionExecutor.ActionDone(false, delay + 0.6f, delay + 0.7f);
        }
    }

    //-----------------------------------------------------------------
    private void ActionDelay(float delay)
    {
        // Passes the action's delay plus 0.6 and 0.7 to the executor, the same way as the versus
        // low-signal action.
        _actionExecutor.ActionDone(false, delay + 0.6f, delay + 0.7f);
    }

    //-----------------------------------------------------------------
    private void EndGameAction(GameAction gameAction)
    {
        // Records which ending happened and the player that caused it before the result is
        // fetched.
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

        TraceLog("END GAME:" + gameAction.Action.ToString() + " Player:" + gameAction.SourcePlayer);
        _actionExecutor.ActionDone(true, 0.4f, 1.0f);
        // The action completes first, then the result flow stops the game and processes it.
        GetEndGameResult();
    }

    //-----------------------------------------------------------------
    private void SetTurn(GameAction gameAction)
    {
        // The previous turn is kept so that the phases of the player leaving the turn can be
        // re-enabled.
        int currentPlayer = _gameState.PlayerTurn;
        // Only battle tables show a turn timer; -1 means none. Reserved versus seats also get
        // none.
        int playerTimer = (_isMultiplayer || _isVersus) ? gameAction.TurnTimer : -1;
        
        _gameState.PlayerTurn = gameAction.SourcePlayer;
        PlayerState playerState = _gameState.GetPlayerState(_gameState.PlayerTurn);
        playerState.DrawPhaseEnabled = gameAction.DeckEnabled;
        playerState.DiscardPhaseEnabled = gameAction.DumpEnabled;
        if (_isVersus && playerState.IsReserved) { playerTimer = -1; }
        _TableController.SetPlayerTurn(_gameState.PlayerTurn, playerTimer, IsTutorialMode());
        _TableController.ShowDeckGuides(false);
        _TableController.ShowDumpGuides(false);
        // On P1's turn the guides are lit and input unlocked; on other turns an open dump view is
        // closed and table controls re-enabled.
        if (_gameState.PlayerTurn == 1)
        {
            ShowTurnGuides();
            ReadyForAction();
        }
        else
        {
            OnCloseDump();
        }

        // When the turn moves to another player, the previous player's id is passed to
        // EnablePlayerPhase.
        if (_gameState.PlayerTurn != currentPlayer)
        {
            _gameState.EnablePlayerPhase(currentPlayer);
        }
        _actionExecutor.ActionDone(false, 0.6f, 0.7f);
    }

    //-----------------------------------------------------------------
    private void EndTurn()
    {
        // Draw skips for the player ending the turn are lowered on screen, and in multiplayer also
        // in _gameState.
        _CardController.DecrementDrawSkips(_gameState.PlayerTurn);
        if (_isMultiplayer)
        {
            _gameState.DecrementDrawSkips(_gameState.PlayerTurn);
            _TableController.ClearTurnTimer();
        }

        // The sidekick choice lasts only for P1's current turn.
        if (_gameState.PlayerTurn == 1) { _selectedSidekickId = 0; }
        if (_isVersus)
        {
            _TableController.ClearTurnTimer();
            // Versus tables may simulate an opponent dropping before the next turn starts.
            TryDisconnectNPC();
        }

        // Outside multiplayer the AI is asked for its next moves before this action completes.
        GetNextActions();
        _actionExecutor.ActionDone(true, 0.4f, 1.0f);
    }

    //-----------------------------------------------------------------
    private void PickAction(GameAction gameAction)
    {
        // CardController performs the pick and returns false for an invalid one, which
        // OnCardActionError reports. Battle tables pass the action's TurnTimer as the last
        // argument, others 0.1.
        if (_CardController.PickCard(gameAction.TargetCard, gameAction.SourcePlayer, _isMultiplayer || _isVersus ? gameAction.TurnTimer : 0.1f))
        {
            // For the local player's own move, the draw phase closes and input stays locked with a
            // progress wheel until the card-complete event reaches OnCardAction.
            if (IsNormalPlayerTurn())
            {
                _gameState.P1State.DrawPhaseEnabled = false;
                ShowTurnGuides();
                LockScreen();
                _appFramework.ShowProgressWheel();
                if (IsTutorialMode()) { OnTutorialAction("PICK", string.Empty); }
            }

            if (_isVersus)
            {
                if (gameAction.SourcePlayer > 1) { _WifiStatus.HideEnemies(); }
                // A penalty pick shows a PENALTY bubble, except right after a simulated player
                // left, when the flag is used up instead.
                if (gameAction.Penalty)
                {
                    if (!_playerHasLeft)
                    {
                        BubblePenalty(gameAction.SourcePlayer);
                    }
                    else
                    {
                        _playerHasLeft = false;
                    }
                }
            }

            //Update GameState
            if (_isMultiplayer)
            {
                // Multiplayer has no local server, so _gameState is updated here to mirror the
                // move.
                _gameState.PickCard(gameAction.TargetCard, CardLogic.GetCardAreaByPlayer(gameAction.SourcePlayer, true));
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    //-----------------------------------------------------------------
    private void DumpAction(GameAction gameAction)
    {
        // A successful dump by P1 closes the discard phase and hides the view-dump icon until the
        // next turn.
        if (_CardController.DumpCard(gameAction.TargetCard, gameAction.SourcePlayer))
        {
            if (IsNormalPlayerTurn())
            {
                _gameState.P1State.DiscardPhaseEnabled = false;
                _TableController.SetViewDumpIcon(false);
                ShowTurnGuides();
                LockScreen();
                _appFramework.ShowProgressWheel();
                if (IsTutorialMode()) { OnTutorialAction("DUMP", string.Empty); }
            }

            if (_isVersus && gameAction.SourcePlayer > 1) { _WifiStatus.HideEnemies(); }

            //Update GameState
            if (_isMultiplayer)
            {
                // In multiplayer the state mirrors the dump, and a dump flagged as a penalty shows
                // the bubble.
                _gameState.DumpCard(gameAction.TargetCard);
                if (gameAction.Penalty) { BubblePenalty(gameAction.SourcePlayer); }
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    //-----------------------------------------------------------------
    private void DropAction(GameAction gameAction)
    {
        // Drops the selected meld into the player's drop area; the phases are not changed.
        if (_CardController.DropCards(
            gameAction.SourceCards, gameAction.SourcePlayer, _isMultiplayer || _isVersus ? gameAction.TurnTimer : 0.1f))
        {
            if (IsNormalPlayerTurn())
            {
                LockScreen();
                _appFramework.ShowProgressWheel();
                if (IsTutorialMode()) { OnTutorialAction("DROP", string.Empty); }
            }

            if (_isVersus && gameAction.SourcePlayer > 1) { _WifiStatus.HideEnemies(); }

            //Update GameState
            if (_isMultiplayer)
            {
                // Card bytes are turned back into indices, and the player's drop area is the
                // destination.
                _gameState.DropMeld(
                    CardLogic.CardBytesToIndeces(gameAction.SourceCards),
                    CardLogic.GetCardAreaByPlayer(gameAction.SourcePlayer));
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    //-----------------------------------------------------------------
    private void SapawAction(GameAction gameAction)
    {
        // TargetCard identifies the meld being extended and TargetPlayer its owner.
        if (_CardController.SapawCards(
            gameAction.SourceCards, gameAction.TargetCard, gameAction.SourcePlayer, gameAction.TargetPlayer, _isMultiplayer || _isVersus ? gameAction.TurnTimer : 0.1f))
        {
            if (IsNormalPlayerTurn())
            {
                LockScreen();
                _appFramework.ShowProgressWheel();
                if (IsTutorialMode()) { OnTutorialAction("SAPAW", string.Empty); }
            }

            if (_isVersus && gameAction.SourcePlayer > 1) { _WifiStatus.HideEnemies(); }

            //Update GameState
            if (_isMultiplayer)
            {
                // The target meld is resolved through its group id, which is given as TargetCard.
                _gameState.SapawCard(
                    CardLogic.CardBytesToIndeces(gameAction.SourceCards),
                    _gameState.GetCardIndecesByGroupId(gameAction.TargetCard),
                    gameAction.SourcePlayer,
                    gameAction.TargetPlayer);
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    //-----------------------------------------------------------------
    private void ChowAction(GameAction gameAction)
    {
        // A chow uses the draw, so P1's draw phase closes just as after a pick.
        if (_CardController.ChowCards(
            gameAction.SourceCards, gameAction.TargetCard, gameAction.SourcePlayer, _isMultiplayer || _isVersus ? gameAction.TurnTimer : 0.1f))
        {
            if (IsNormalPlayerTurn())
            {
                _gameState.P1State.DrawPhaseEnabled = false;
                ShowTurnGuides();
                LockScreen();
                _appFramework.ShowProgressWheel();
                if (IsTutorialMode()) { OnTutorialAction("CHOW", string.Empty); }
            }

            if (_isVersus && gameAction.SourcePlayer > 1) { _WifiStatus.HideEnemies(); }

            //Update GameState
            if (_isMultiplayer)
            {
                // The state mirrors the grab for the source player, with TargetCard as the dump
                // card.
                _gameState.ChowCardByPlayer(
                        CardLogic.CardBytesToIndeces(gameAction.SourceCards),
                        gameAction.TargetCard,
                        gameAction.SourcePlayer);
            }
        }
        else
        {
            OnCardActionError(gameAction);
        }
    }

    //-----------------------------------------------------------------
    private void FightAction(GameAction gameAction)
    {
        // The fight ending is recorded first, so the result flow sees FIGHT whichever branch
        // follows.
        _gameState.SetEndGame(GameState.GameStatus.FIGHT, gameAction.SourcePlayer);
        // An opponent's fight waits for P1 to fold or challenge; P1's own fight, or any fight seen
        // as a spectator, ends at once.
        if (!_isSpectator && gameAction.SourcePlayer != 1)
        {
            RefreshPlayerAvatars();
            OnEnemyRaiseFight(gameAction.SourcePlayer);
        }
        else
        {
            _gameState.P1State.DrawPhaseEnabled = false;
            _gameState.P1State.DiscardPhaseEnabled = false;
            ShowTurnGuides();
            _actionExecutor.ActionDone(true, 0.4f, 1.0f);
            GetEndGameResult();
        }
    }

    //-----------------------------------------------------------------
    private void FightResponseAction(GameAction gameAction)
    {
        // Completes immediately, then collects the result.
        _actionExecutor.ActionDone(true, 0.4f, 1.0f);

        //Get End Game Result
        GetEndGameResult();
    }

    //-----------------------------------------------------------------
    private void OnGameOverAction(GameAction gameAction)
    {
        // Builds the game-over notice for a player who abandoned the game or ran out of chips;
        // TargetPlayer names a second affected player.
        bool isValidWinner = false;
        bool isHitter = false;
        bool isEndGame = false;
        string overMessage = string.Empty;
        string refundMessage = "Hitter's Pot Refund";
        int refundValue = 0;

        string p1Name = _userDataManager.GetUserProfile().FirstName;
        string p2Name = (_isMultiplayer || _isVersus) ? _gameState.P2State.Name : _gameDataManager.GetOpponentName(2, _gameState.P2State.AcctId);
        string p3Name = (_isMultiplayer || _isVersus) ? _gameState.P3State.Name : _gameDataManager.GetOpponentName(3, _gameState.P3State.AcctId);
        // Result panels are shown only for the seats named as source or target.
        bool showP1Result = gameAction.SourcePlayer == 1 || gameAction.TargetPlayer == 1;
        bool showP2Result = gameAction.SourcePlayer == 2 || gameAction.TargetPlayer == 2;
        bool showP3Result = gameAction.SourcePlayer == 3 || gameAction.TargetPlayer == 3;
        // The message starts with "Sorry, you" for P1 or an opponent's name, then adds " and "
        // plus the target's name.
        switch (gameAction.SourcePlayer)
        {
            case 1:
                overMessage = "Sorry, you";
                break;
            case 2:
                overMessage = p2Name;
                isValidWinner = true;
                break;
            case 3:
                overMessage = p3Name;
                isValidWinner = true;
                break;
        }

        switch (gameAction.TargetPlayer)
        {
            case 2:
                overMessage += " and " + p2Name;
                break;
            case 3:
                overMessage += " and " + p3Name;
                break;
        }

        // Only ABANDON ends the game and can make P1 the hitter; NOCHIPS only adds its reason.
        switch (gameAction.Action)
        {
            case GameAction.GameActions.ABANDON:
                overMessage += " left the battle game and a new player has joined in!";
                isHitter = _gameState.HitterId == 1;
                isEndGame = true;
                break;
            case GameAction.GameActions.NOCHIPS:
                overMessage += " don't have enough chips to continue this game.";
                break;
        }

        if (isValidWinner)
        {
            // When an opponent caused the game over, P1 gets a third of both pots, using integer
            // division: pots of 900 and 300 give 400, or 800 when P1 is the hitter.
            refundValue = (_gameState.HitterPot + _gameState.KillerPot) / 3;
            if (isHitter) { refundValue *= 2; }
            refundMessage += (isHitter) ? " (2/3):" : " (1/3):";
            if (refundValue > 0) { UpdatePlayerChips(1, refundValue); }
        }
        else
        {
            // When P1 caused it, the notice adds the minimum-chips rule and the refund stays 0.
            overMessage += " You need to have at least 10 times the Bet Amount to play.";
            refundMessage += " :";
        }

        RefreshPlayerAvatars();
        _gameState.Status = GameState.GameStatus.GAMEOVER;
        // ABANDON continues into a new round with a replacement; NOCHIPS leaves the table.
        if (isEndGame)
        {
            _notificationManager.ShowGameOver(
                overMessage, 
                p1Name, 
                p2Name, 
                p3Name, 
                showP1Result, 
                showP2Result, 
                showP3Result, 
                refundMessage, 
                refundValue.ToString("N0"), 
                _isMultiplayer, 
                () =>
                {
                    // The tick is read before ContinueGame, which may reset it, so the delayed
                    // acknowledgement uses this round's tick.
                    int seq = _gameState.LockStepTick;
                    CleanupAndLock();
                    _appFramework.ClearPopups();
                    _appFramework.FadeOut(false);
                    ContinueGame();
                    StartCoroutine(CoBattleAcknowledge(seq, 1));
                });
        }
        else
        {
            _notificationManager.ShowGameOver(
                overMessage, 
                p1Name, 
                p2Name, 
                p3Name, 
                showP1Result,
                showP2Result, 
                showP3Result, 
                refundMessage, 
                refundValue.ToString("N0"), 
                _isMultiplayer || _isVersus, 
                () =>
                {
                    // Leaving the table stops the game, unlocks input, disables controls and goes
                    // through the confirmed-quit flow.
                    StopGame();
                    UnlockScreen();
                    _TableController.SetGameControls(false);
                    OnConfirmQuit();
                });
        }

        // Single-player saves for this mode are removed because the game cannot continue.
        if (!_isMultiplayer && !_isVersus)
        {
            _userDataManager.RemoveSavedGame(_gameState.GameSetting.GameMode);
        }
    }

    //-----------------------------------------------------------------
    private void OnTournamentEnded(GameAction gameAction)
    {
        // Shows a final notice with a zero refund, and every seat's result is shown.
        string overMessage = "The Tournament has ended and the Official Winners will posted soon. You can check the results from the Lobby or from our Facebook Fan Page. Thank you for playing!";
        string refundMessage = "Hitter's Pot Refund:";
        int refundValue = 0;
        string p1Name = _userDataManager.GetUserProfile().FirstName;
        string p2Name = _gameState.P2State.Name;
        string p3Name = _gameState.P3State.Name;
        bool showP1Result = true;
        bool showP2Result = true;
        bool showP3Result = true;
        
        RefreshPlayerAvatars();
        _gameState.Status = GameState.GameStatus.GAMEOVER;
        // The popup's multiplayer flag is false here; closing it leaves the table.
        _notificationManager.ShowGameOver(overMessage, p1Name, p2Name, p3Name, showP1Result, showP2Result, showP3Result, refundMessage, refundValue.ToString("N0"), false, () =>
        {
            StopGame();
            UnlockScreen();
            _TableController.SetGameControls(false);
            OnConfirmQuit();
        });
    }

    //-----------------------------------------------------------------
    private void OnCardActionError(GameAction gameAction)
    {
        // Shows an error naming the sequence, action and card data, then reports the action as
        // failed.
        switch (gameAction.Action)
        {
            case GameAction.GameActions.PICK:
                _notificationManager.ShowError(NotificationManager.ErrorCodes.INVALID_GAME_ACTION, false, 
                    "Seq:" + gameAction.ActionSeq + " Action:PICK Index:" + gameAction.TargetCard);
                break;
            case GameAction.GameActions.DUMP:
                _notificationManager.ShowError(NotificationManager.ErrorCodes.INVALID_GAME_ACTION, false,
                    "Seq:" + gameAction.ActionSeq + " Action:DUMP Index:" + gameAction.TargetCard);
                break;
            case GameAction.GameActions.DROP:
                _notificationManager.ShowError(NotificationManager.ErrorCodes.INVALID_GAME_ACTION, false,
                    "Seq:" + gameAction.ActionSeq + " Action:DROP Index:" + gameAction.SourceCards);
                break;
            case GameAction.GameActions.SAPAW:
                _notificationManager.ShowError(NotificationManager.ErrorCodes.INVALID_GAME_ACTION, false,
                    "Seq:" + gameAction.ActionSeq + " Action:SAPAW Index:" + gameAction.SourceCards);
                break;
            case GameAction.GameActions.CHOW:
                _notificationManager.ShowError(NotificationManager.ErrorCodes.INVALID_GAME_ACTION, false,
                    "Seq:" + gameAction.ActionSeq + " Action:CHOW Index:" + gameAction.SourceCards);
                break;
        }
        // The executor is told the action failed instead of done.
        _actionExecutor.ActionFailed(true, 0.4f, 1.0f);
    }

    //-----------------------------------------------------------------
    private void OnEnemyRaiseFight(int player)
    {
        // The fight effect plays at once, and the popup follows after a short delay.
        ShowFightFX();
        StartCoroutine(CoAnimateRaiseFight(player));
    }

    private IEnumerator CoAnimateRaiseFight(int player)
    {
        // The 0.7 s wait lets the fight effect play before the popup.
        yield return new WaitForSeconds(0.7f);
        GameSettings gameSettings = _gameState.GameSetting;
        PlayerAvatar playerAvatar = _TableController.GetPlayerAvatar(player);
        // Whether P1 may challenge is fixed when the popup opens.
        bool canChallenge = _gameState.CanPlayerChallengeThisTurn(1);
        bool showSidekick = !gameSettings.IsPracticeGame();
        if (_isMultiplayer || _isVersus)
        {
            // Battle tables give 20 seconds, and expiry folds P1 and clears the popups.
            _appFramework.ShowCountdownTimer(20, "You will be considered FOLDED if the timer expires or if you QUIT the game", 
                (transitionKey, serializedEvent) => 
                {
                    OnUserChallenge(false);
                    _appFramework.ClearPopups();
                });
        }

        // The buttons map to fold, challenge (which folds when a challenge is not allowed) and the
        // sidekick screen.
        _notificationManager.ShowEnemyFight(player, playerAvatar.GetPlayerName(), _CardController.GetEffectiveHandsValue(), canChallenge, showSidekick,
            () => { OnUserChallenge(false); },
            () => { OnUserChallenge(canChallenge); },
            () => { ShowSidekick(false); });
    }

    //-----------------------------------------------------------------
    private void ShowFightFX()
    {
        _particleFxManager.SpawnFX(ParticleFxManager.ParticleFXs.FIGHT_HIT.ToString());
        _appFramework.ShowScreenFlasher();
    }

    //-----------------------------------------------------------------
    private void ShowSidekick(bool isFight)
    {
        // GameLogic decides whether the sidekick screen offers its extra analysis for this fight
        // or challenge decision.
        bool hasHexChecker = GameLogic.GetSidekickFightAnalysis(_gameState, isFight);
        _SidekickScreen.Show(_localizationManager.GetLocalizedString("TITLE_SIDEKICK"), isFight, hasHexChecker, (responseData) =>
        {
            // Data is parsed as a product id for every response, including the fight, fold and
            // challenge choices.
            int productId = Convert.ToInt32(responseData.Data);

            switch (responseData.Action)
            {
                case SidekickScreen.Actions.QUICK_BUY:
                    // A quick buy adds the item to the inventory and animates the coin display
                    // down by the price.
                    _notificationManager.ProcessOrder(productId: productId, quantity: 1, quickBuy: true, onSuccess: (prodId) =>
                    {
                        GameProduct gameProduct = _gameDataManager.GameProducts.GetData(prodId);
                        _appFramework.AddItemToInventory(gameProduct.ItemId, 1);
                        float currentCoins = _userDataManager.GetUserProfile().GetUserStats().GameCurrency;
                        UpdateCoins(currentCoins, currentCoins - gameProduct.Price);
                        _gameDataManager.GetServiceAttachedToQuickBuyItem(gameProduct);
                    });
                    break;

                case SidekickScreen.Actions.USE_SIDEKICK:
                    // Using an owned sidekick lowers the item count by the product's Value and
                    // remembers the sidekick for this turn.
                    _notificationManager.ProcessOrder(productId: productId, quantity: 1, quickBuy: false, onSuccess: (prodId) =>
                    {
                        GameProduct gameProduct = _gameDataManager.GameProducts.GetData(prodId);
                        UserItem userItem = _userDataManager.UserItems.GetData(gameProduct.ItemId);
                        if (userItem != null)
                        {
                            userItem.Quantity -=  gameProduct.Value;
                            _SidekickScreen.ShowSidekickConsultation(gameProduct.ProdId);
                            _selectedSidekickId = gameProduct.ProdId;
                        }
                    });
                    break;

                case SidekickScreen.Actions.SIDEKICK:
                    // Paying directly animates the coins down by the price and remembers the
                    // sidekick for this turn.
                    _notificationManager.ProcessOrder(productId: productId, quantity: 1, quickBuy: false, onSuccess: (prodId) =>
                    {
                        float currentCoins = _userDataManager.GetUserProfile().GetUserStats().GameCurrency;
                        GameProduct gameProduct = _gameDataManager.GameProducts.GetData(prodId);
                        UpdateCoins(currentCoins, currentCoins - gameProduct.Price);
                        _SidekickScreen.ShowSidekickConsultation(prodId);
                        _selectedSidekickId = prodId;
                    });
                    break;

                case SidekickScreen.Actions.FIGHT:
                    // FIGHT raises P1's own fight, while FOLD and CHALLENGE answer an opponent's
                    // fight.
                    OnUserFight();
                    break;

                case SidekickScreen.Actions.FOLD:
                    OnUserChallenge(false);
                    break;

                case SidekickScreen.Actions.CHALLENGE:
                    OnUserChallenge(true);
                    break;
            }
        }, _selectedSidekickId);
    }

    //-----------------------------------------------------------------
    public void OnUserZeroCount(bool declareTongits)
    {
        // Public entry for a zero-count choice: with exactly one card selected it queues a dump,
        // then TONGITS or END_TURN. Any other selection does nothing, and nothing is relayed here.
        List<int> selectedIndeces = _CardController.GetSelectedCardIndeces();
        if (selectedIndeces.Count == 1)
        {
            //has to dump and either tongits or end turn
            GameAction dumpAction = new GameAction() { Action = GameAction.GameActions.DUMP, SourcePlayer = 1, TargetCard = (byte)selectedIndeces[0] };
            if (declareTongits)
            {
                AddAction(dumpAction);
                AddAction(new GameAction() { Action = GameAction.GameActions.TONGITS, SourcePlayer = 1 });
            }
            else
            {
                AddAction(dumpAction);
                AddAction(new GameAction() { Action = GameAction.GameActions.END_TURN, SourcePlayer = 1 });
            }
        }
    }

    //-----------------------------------------------------------------
    private void OnUserChallenge(bool challenge)
    {
        // Stops the fight countdown on battle tables before recording the answer.
        if (_isMultiplayer || _isVersus) { _appFramework.HideCountdownTimer(); }
        // P1's own end status records the choice, which the result popups later show as Challenged
        // or Folded.
        _gameState.P1State.EndGameState.Status = challenge ? GameState.GameStatus.CHALLENGED : GameState.GameStatus.FOLDED;
        _particleFxManager.SpawnFX(challenge ? ParticleFxManager.ParticleFXs.CHALLENGE.ToString() : ParticleFxManager.ParticleFXs.FOLD.ToString());

        // Completes the pending fight action before any reply is queued.
        _actionExecutor.ActionDone(true, 0.4f, 1.0f);
        if (_gameState.GameSetting.IsPracticeGame())
        {
            GetEndGameResult();
        }
        else
        {
            List<GameAction> gameActions = new List<GameAction>();
            // The reply continues the executor's sequence after the completion: at 40 it gets 41.
            int seq = _actionExecutor.GetActionSequence() + 1;
            if (challenge)
            {
                gameActions.Add(new GameAction() { Action = GameAction.GameActions.CHALLENGE, SourcePlayer = 1, ActionSeq = seq });
            }
            else
            {
                gameActions.Add(new GameAction() { Action = GameAction.GameActions.FOLD, SourcePlayer = 1, ActionSeq = seq });
            }

            // The reply is queued and relayed, and then the screen locks, the sidekick screen
            // hides and the table fades out.
            AddActions(gameActions);
            RelayGameActions(gameActions);
            LockScreen();
            _SidekickScreen.Hide();
            _appFramework.FadeOut();
        }
    }

    //-----------------------------------------------------------------
    private void OnUserFight()
    {
        // Plays the effect, then builds the FIGHT action through the normal user-action path.
        _particleFxManager.SpawnFX(ParticleFxManager.ParticleFXs.CHALLENGE.ToString());
        DoUserAction(GameAction.GameActions.FIGHT, -1);
    }

    //-----------------------------------------------------------------
    private void DoUserAction(GameAction.GameActions gameAction, int cardIdx)
    {
        // Builds actions only on P1's own turn while the game is STARTED; everything else is
        // ignored.
        if (IsNormalPlayerTurn())
        {
            List<int> selectedIndeces;
            List<GameAction> gameActions = new List<GameAction>();
            switch (gameAction)
            {
                case GameAction.GameActions.PICK:
                    // A pick needs the draw phase and a card the controller accepts.
                    if (_gameState.IsPlayerDrawPhase(1) &&
                        _CardController.IsValidCardAction(GameAction.GameActions.PICK, new List<int>() { cardIdx }, 1))
                    {
                        gameActions.Add(new GameAction()
                        {
                            Action = GameAction.GameActions.PICK,
                            SourcePlayer = 1,
                            TargetCard = (byte)cardIdx
                        });
                    }
                    break;

                case GameAction.GameActions.DUMP:
                    // Touching the dump pile covers both moves: during the draw phase it tries
                    // CHOW with the selection, and during the discard phase it tries DUMP. The two
                    // checks are independent.
                    if (_gameState.IsPlayerDrawPhase(1))
                    {
                        selectedIndeces = _CardController.GetSelectedCardIndeces();
                        int pileTopIdx = _CardController.GetPileTopIdx(false);
                        // The selection must merge with the dump top before CHOW is even checked.
                        if (CardLogic.IsMergeable(selectedIndeces, new List<int>() { pileTopIdx }))
                        {
                            if (_CardController.IsValidCardAction(GameAction.GameActions.CHOW, selectedIndeces, 1, new List<int>() { pileTopIdx }))
                            {
                                gameActions.Add(new GameAction()
                                {
                                    Action = GameAction.GameActions.CHOW,
                                    SourcePlayer = 1,
                                    SourceCards = CardLogic.CardIndecesToBytes(selectedIndeces),
                                    TargetCard = (byte)pileTopIdx
                                });
                            }
                        }
                        else
                        {
                            TraceLog("Action:CHOW Count:" + selectedIndeces.Count + " Index:" + cardIdx);
                            _notificationManager.ShowError(NotificationManager.ErrorCodes.CHOW_NOT_ALLOWED, true);
                        }
                    }

                    // In tutorial mode a dump is allowed only at step 11.
                    if (_gameState.IsPlayerDiscardPhase(1) && (!IsTutorialMode() || _tutorialSeq == 11))
                    {
                        selectedIndeces = _CardController.GetSelectedCardIndeces();
                        if (selectedIndeces.Count == 1)
                        {
                            bool tongitsAfterDump = _CardController.IsTongitsAfterDump(selectedIndeces);
                            if (_CardController.IsValidCardAction(GameAction.GameActions.DUMP, new List<int>() { selectedIndeces[0] }, 1))
                            {
                                // With sapaw mandatory, the dump is refused while the controller
                                // still finds a card that could be added to a meld.
                                if (_gameState.GameSetting.SapawMandatory && _CardController.HighlightSmartActions())
                                {
                                    _notificationManager.ShowError(NotificationManager.ErrorCodes.SAPAW_MANDATORY, true);
                                }
                                else
                                {
                                    GameAction userDumpAction = new GameAction()
                                    {
                                        Action = GameAction.GameActions.DUMP,
                                        SourcePlayer = 1,
                                        TargetCard = (byte)selectedIndeces[0]
                                    };

                                    // Standard decks declare TONGITS right after the dump; other
                                    // decks go to DoUserConfirmTongits and add no actions here.
                                    if (tongitsAfterDump)
                                    {
                                        if (_gameState.GameSetting.DeckType == GameSettings.DeckTypes.STANDARD)
                                        {
                                            gameActions.Add(userDumpAction);
                                            if (!IsTutorialMode()) { gameActions.Add(new GameAction() { Action = GameAction.GameActions.TONGITS, SourcePlayer = 1 }); }
                                        }
                                        else
                                        {
                                            DoUserConfirmTongits();
                                        }
                                    }
                                    else
                                    {
                                        gameActions.Add(userDumpAction);
                                        // Tutorial dumps do not end the turn, so the tutorial
                                        // stays on P1's turn.
                                        if (!IsTutorialMode()) { gameActions.Add(new GameAction() { Action = GameAction.GameActions.END_TURN, SourcePlayer = 1 }); }
                                    }
                                }
                            }
                        }
                        else
                        {
                            TraceLog("Action:DUMP Count:" + selectedIndeces.Count);
                            _notificationManager.ShowError(NotificationManager.ErrorCodes.DUMP_NOT_ALLOWED, true);
                        }
                    }
                    break;

                case GameAction.GameActions.DROP:
                    // Drops need the drop phase, except in the tutorial.
                    if (_gameState.IsPlayerDropPhase(1) || IsTutorialMode())
                    {
                        selectedIndeces = _CardController.GetValidSelectedCardIndeces(-1);
                        // A drop needs at least three valid selected cards.
                        if (selectedIndeces.Count > 2)
                        {
                            if (_CardController.IsValidCardAction(GameAction.GameActions.DROP, selectedIndeces, 1))
                            {
                                // Briefly locks the drop panel against touches so a second tap
                                // cannot send the same drop twice.
                                _TableController._P1DropPanel.TouchLock(1.0f);
                                gameActions.Add(new GameAction()
                                {
                                    Action = GameAction.GameActions.DROP,
                                    SourcePlayer = 1,
                                    SourceCards = CardLogic.CardIndecesToBytes(selectedIndeces)
                                });
                            }
                        }
                        else
                        {
                            _notificationManager.ShowError(NotificationManager.ErrorCodes.INVALID_GAME_ACTION, false, 
                                "Action:DROP Count:" + selectedIndeces.Count);
                        }
                    }
                    else
                    {
                        _notificationManager.ShowError(NotificationManager.ErrorCodes.MUST_DRAW_PHASE, true);
                    }
                    break;

                case GameAction.GameActions.SAPAW:
                    if (_gameState.IsPlayerDropPhase(1) || IsTutorialMode())
                    {
                        selectedIndeces = _CardController.GetValidSelectedCardIndeces(cardIdx);
                        if (selectedIndeces.Count > 0)
                        {
                            // The owner of the target meld is read from its card area: 85, 86 and
                            // 87 give seats 1, 2 and 3, and anything else falls back to 1.
                            byte cardArea = _CardController.GetCardAreaById(cardIdx);
                            byte targetPlayer = 1;
                            switch (cardArea)
                            {
                                case 85: //P1 drop area
                                    targetPlayer = 1;
                                    break;
                                case 86: //P2 drop area
                                    targetPlayer = 2;
                                    break;
                                case 87: //P3 drop area
                                    targetPlayer = 3;
                                    break;
                            }
                            if (_CardController.IsValidCardAction(GameAction.GameActions.SAPAW, selectedIndeces, 1, _CardController.MergeIndecesToMeld(selectedIndeces, (byte)cardIdx)))
                            {
                                gameActions.Add(new GameAction()
                                {
                                    Action = GameAction.GameActions.SAPAW,
                                    SourcePlayer = 1,
                                    SourceCards = CardLogic.CardIndecesToBytes(selectedIndeces),
                                    TargetCard = (byte)cardIdx,
                                    TargetPlayer = targetPlayer
                                });
                            }
                        }
                        else
                        {
                            _notificationManager.ShowError(NotificationManager.ErrorCodes.INVALID_GAME_ACTION, false, 
                                "Action:SAPAW Count:" + selectedIndeces.Count + " Index:" + cardIdx);
                        }
                    }
                    else
                    {
                        _notificationManager.ShowError(NotificationManager.ErrorCodes.MUST_DRAW_PHASE, true);
                    }
                    break;

                case GameAction.GameActions.END_TURN:
                    // END_TURN, TONGITS and FIGHT carry the current turn's player and no cards.
                    gameActions.Add(new GameAction() { Action = GameAction.GameActions.END_TURN, SourcePlayer = (byte)_gameState.PlayerTurn });
                    break;

                case GameAction.GameActions.TONGITS:
                    gameActions.Add(new GameAction() { Action = GameAction.GameActions.TONGITS, SourcePlayer = (byte)_gameState.PlayerTurn });
                    break;

                case GameAction.GameActions.FIGHT:
                    gameActions.Add(new GameAction() { Action = GameAction.GameActions.FIGHT, SourcePlayer = (byte)_gameState.PlayerTurn });
                    break;

                default:
                    TraceLog("Unhandled User Action: " + gameAction.ToString());
                    break;
            }

            // Outside multiplayer the actions are queued locally. Outside the tutorial they are
            // relayed, and multiplayer first locks input and shows P1's low-signal badge while
            // waiting for the server.
            if (gameActions.Count > 0)
            {
                if (!_isMultiplayer) { AddActions(gameActions); }
                if (!IsTutorialMode())
                {
                    if (_isMultiplayer)
                    {
                        LockScreen();
                        _appFramework.ShowProgressWheel();
                        _WifiStatus.ShowP1();
                    }
                    RelayGameActions(gameActions);
                }
            }
        }
    }

    private void DoUserConfirmTongits()
    {
        TraceLog("Your current Hand's Value is zero, do you want to declare Tongits or just have Zero Count?");
    }

    //-----------------------------------------------------------------
    private bool IsNormalPlayerTurn()
    {
        // The local player acts only when not a spectator, the turn is seat 1 and the status is
        // STARTED.
        return !_isSpectator && _gameState.PlayerTurn == 1 && _gameState.Status == GameState.GameStatus.STARTED;
    }

    //-----------------------------------------------------------------
    private bool RaiseTongitsState(bool userInitiated = false)
    {
        // Returns whether a TONGITS action was raised.
        bool canRaiseTongits = false;
        CardController.ActionStates tongitsState = _CardController.GetTongitsState();
        if (tongitsState != CardController.ActionStates.IDLE)
        {
            bool isJokerGame = _gameState.GameSetting.DeckType == GameSettings.DeckTypes.JOKERS;
            bool isNormalTongits = tongitsState == CardController.ActionStates.TONGITS_NORMAL;
            bool isJokerTongits = tongitsState == CardController.ActionStates.TONGITS_JOKER;
            bool isMandatoryTongits = tongitsState == CardController.ActionStates.TONGITS_MANDATORY;
            bool canTongitsNow = isNormalTongits || isJokerTongits || isMandatoryTongits;
            if (canTongitsNow)
            {
                if (isMandatoryTongits) { canRaiseTongits = true; }
                // A joker tongits during the discard phase is always raised. Otherwise a player
                // request or a non-joker deck allows it, so without a request a joker game raises
                // only the mandatory state or a joker tongits during discard.
                if (_gameState.P1State.DiscardPhaseEnabled && isJokerTongits) { canRaiseTongits = true; }
                else if (userInitiated && canTongitsNow) { canRaiseTongits = true; }
                else if (!isJokerGame) { canRaiseTongits = true; }
            }

            if (canRaiseTongits)
            {
                // Goes through DoUserAction, so the normal turn checks and relaying apply;
                // multiplayer also clears the turn timer.
                DoUserAction(GameAction.GameActions.TONGITS, -1);
                if (_isMultiplayer) { _TableController.ClearTurnTimer(); }
            }
        }
        else if (userInitiated)
        {
            // A tap on the tongits button with nothing to declare explains how to reach a zero
            // hand value.
            _notificationManager.ShowError(NotificationManager.ErrorCodes.INVALID_TONGITS, false, "Please group and connect your cards to get a Hand's Value of zero.");
        }

        return canRaiseTongits;
    }

    //-----------------------------------------------------------------
    private void RaiseFight()
    {
        // Offers the fight popup only when a fight is allowed this turn; the sidekick button is
        // hidden in practice games.
        if (_gameState.CanPlayerFightThisTurn(1))
        {
            bool showSidekick = !_gameState.GameSetting.IsPracticeGame();
            _notificationManager.ShowPlayerFight(_CardController.GetEffectiveHandsValue(), showSidekick, OnUserFight, () =>
            {
                ShowSidekick(true);
            });
        }
        else
        {
            _notificationManager.ShowError(NotificationManager.ErrorCodes.FIGHT_NOT_ALLOWED, true);
        }
    }

    //-----------------------------------------------------------------
    private void DoPenaltyActions()
    {
        // Snapshots the cards, asks GameLogic for P1's penalty actions, then queues, relays and
        // announces them.
        _gameState.CardPileState = _CardController.GetCardPileState();
        List<GameAction> gameActions = GameLogic.PenaltyActions(_gameState, 1, false, true);
        AddActions(gameActions);
        RelayGameActions(gameActions);
        BubblePenalty(1);
    }

    //-----------------------------------------------------------------
    private void GetEndGameResult()
    {
        // Stops the game and fades out. Multiplayer waits for the server's GEG; other modes
        // snapshot the cards and process the result.
        StopGame();
        LockScreen();
        _appFramework.FadeOut();
        if (!_isMultiplayer)
        {
            _gameState.CardPileState = _CardController.GetCardPileState();
            // When P1 fights on their own turn in versus, processing waits a random 1 to 3.5 s to
            // mimic server latency.
            if (_isVersus && _gameState.Status == GameState.GameStatus.FIGHT && _gameState.PlayerTurn == 1)
            {
                Invoke("ProcessGame", UnityEngine.Random.Range(1f, 3.5f));
            }
            else
            {
                ProcessGame();
            }
        }
    }

    //-----------------------------------------------------------------
    private void OnProcessGame()
    {
        // Replaces _gameState with the server's result state before anything is shown.
        _gameState = _smartFoxManager.GetServerGameState();
        TraceLog("END GAME GameState: " + JsonUtility.ToJson(_gameState));
        TraceLog("User Achievements: " + _userDataManager.UserAchievements.Count());
        TraceLog("User Notifications: " + _userDataManager.UserNotifications.Count());
        ShowEndGameResult();
    }

    public void ShowEndGameResult()
    {
        // Hides jackpots, disables controls, refreshes stats and collapses chat before the reveal
        // coroutine runs.
        _TableController.HideJackpots();
        _TableController.SetGameControls(false);
        _TableController.RefreshPlayerStats(_gameState.GameSetting.IsTournamentGame());
        _chatManager.CollapseChatPanel();
        StartCoroutine(CoAnimateEndGameResult());
    }

    //-----------------------------------------------------------------
    private IEnumerator CoAnimateEndGameResult()
    {
        //Delay before fade out
        yield return new WaitForSeconds(1f);

        //Drumroll before showing the result
        if (!_gameState.IsWinnerTongits())
        {
            // The drum roll plays only when the winner did not win by tongits.
            _soundClipManager.PlaySound("DRUM_ROLL");
            yield return new WaitForSeconds(0.6f);
        }

        _appFramework.FadeIn();
        yield return new WaitForSeconds(1f);
        // Each player's cards are collected with both flags set and ordered by
        // CardLogic.MemberSort before being laid out face up.
        List<int> p1GroupedIndeces = CardLogic.MemberSort(_gameState.GetCardIndecesByPlayer(1, true, true), true, 51);
        List<int> p2GroupedIndeces = CardLogic.MemberSort(_gameState.GetCardIndecesByPlayer(2, true, true), true, 51);
        List<int> p3GroupedIndeces = CardLogic.MemberSort(_gameState.GetCardIndecesByPlayer(3, true, true), true, 51);
        _CardController.ArrangeAndRevealEndGameCards(p1GroupedIndeces, 1);
        _CardController.ArrangeAndRevealEndGameCards(p2GroupedIndeces, 2);
        _CardController.ArrangeAndRevealEndGameCards(p3GroupedIndeces, 3);
        _CardController.RevealEndPile();
        //Delay after cards are revealed
        yield return new WaitForSeconds(0.6f);
        // Payouts move chips and chips won, and the winner gets one round won.
        int winnerId = _gameState.WinnerId;
        bool isWinner = winnerId == 1;
        int hitterId = _gameState.HitterId;
        bool isGameEnded = _gameState.Status == GameState.GameStatus.ENDED;
        UpdatePlayerPayout(1, _gameState.GetPayoutForPlayer(1));
        UpdatePlayerPayout(2, _gameState.GetPayoutForPlayer(2));
        UpdatePlayerPayout(3, _gameState.GetPayoutForPlayer(3));
        UpdatePlayerRoundsWon(_gameState.WinnerId, 1);

        //SHOW SUMMARY AFTER CARDS ARE FLIPPED
        if (isWinner) { _soundClipManager.PlaySound(_gameState.IsTwoHits ? "WIN_TWOHITS" : "WIN_NORMAL"); } 
        else { _soundClipManager.PlaySound("LOSE_NORMAL"); }
        RefreshPlayerAvatars();
        _TableController.UpdateHandsValue(_gameState.P1State.EndGameState.HandsValue);
        ShowEndSummary();
        ShowMascot(isWinner);
        ReadyForAction();
        if (_isMultiplayer || _isVersus)
        {
            // Battle tables auto-continue after 15 seconds.
            _appFramework.ShowCountdownTimer(15, string.Empty,
                (transitionKey, serializedEvent) =>
                    {
                        _appFramework.ClearPopups();
                        OnContinueClick();
                    });

            // Versus two-hits endings may reserve a random enemy seat, which then appears as a
            // substitution next round.
            if (_isVersus && _gameState.IsTwoHits) { EmulateQuitOnTwoHits(); }
            // A spin wheel is flagged for an NPC seat that won as hitter in an ENDED game; other
            // seats in an ENDED game get the watch-video flag. For example, seat 2 winning as
            // hitter sets spin for seat 2 and video for seat 3.
            _showP2SpinWheel = winnerId == 2 && hitterId == 2 && isGameEnded;
            _showP3SpinWheel = winnerId == 3 && hitterId == 3 && isGameEnded;
            _showP2WatchVideo = isGameEnded & !_showP2SpinWheel;
            _showP3WatchVideo = isGameEnded & !_showP3SpinWheel;
            // Reserved seats are carried into the next round as replacements.
            _replaceP2 = _gameState.P2State.IsReserved;
            _replaceP3 = _gameState.P3State.IsReserved;
        }

        if (isWinner && _gameState.IsTwoHits) { ShowFireworks(); }
        TraceEndResult(winnerId, p1GroupedIndeces, p2GroupedIndeces, p3GroupedIndeces);
    }

    //-----------------------------------------------------------------
    private void ShowFireworks()
    {
        // Seven bursts at random positions and delays; the last three share one wide area.
        SpawnFireworks(-400, -250, -200, 0, 1.5f, 2.5f);
        SpawnFireworks(-400, -250, 0, 300, 1.6f, 2.8f);

        SpawnFireworks(230, 400, 0, 300, 1.7f, 3.0f);
        SpawnFireworks(230, 400, -200, 0, 1.5f, 3.2f);

        SpawnFireworks(-400, 300, -200, 300, 2.1f, 3.5f);
        SpawnFireworks(-400, 300, -200, 300, 2.1f, 3.5f);
        SpawnFireworks(-400, 300, -200, 300, 2.1f, 3.5f);
    }

    //-----------------------------------------------------------------
    private void SpawnFireworks(int x1, int x2, int y1, int y2, float startDelayX, float startDelayY)
    {
        // Draws x from [x1, x2], y from [y1, y2] and the delay from the two float bounds, with z
        // at 0.
        _particleFxManager.SpawnFX(
            ParticleFxManager.ParticleFXs.FIREWORKS.ToString(), 
            new Vector3(UnityEngine.Random.Range(x1, x2), UnityEngine.Random.Range(y1, y2)), 
            UnityEngine.Random.Range(startDelayX, startDelayY));
    }

    //-----------------------------------------------------------------
    private void ShowMascot(bool isWinner)
    {
        // The winner's voice line depends on two hits; the mascot expression then shows the win or
        // loss.
        if (isWinner)
        {
            if (_gameState.IsTwoHits)
            {
                _soundClipManager.PlaySound("CHOW_WOOHOO", 1.2f);
            }
            else
            {
                _soundClipManager.PlaySound("CHOW_YEAH", 0.8f);
            }
        }

        _appFramework.ShowMascotExpression(true,
             isWinner ? (_gameState.IsTwoHits ? MascotExpressionTransition.Expressions.WIN_DOUBLE : MascotExpressionTransition.Expressions.WIN_NORMAL) : MascotExpressionTransition.Expressions.LOSE_NORMAL,
             (transitionKey, serializedEvent) =>
                {
                    // Pressing view-table hides whichever end popup is open, and releasing it
                    // shows the same one again.
                    MascotExpressionTransition.TransitionEventData eventData = SerializedEvent.Deserialize<MascotExpressionTransition.TransitionEventData>(serializedEvent);
                    switch (eventData.Action)
                    {
                        case MascotExpressionTransition.Actions.REPORT_ISSUE:
                            _appFramework.HideMascotExpression();
                            OnSendGameReport(null);
                            break;
                        case MascotExpressionTransition.Actions.VIEW_TABLE_TOUCH_DOWN:
                            if (_isEndSummaryShown)
                            {
                                _notificationManager.HideEndResult();
                            }
                            else
                            {
                                _notificationManager.HideEndPayout();
                            }
                            break;
                        case MascotExpressionTransition.Actions.VIEW_TABLE_TOUCH_UP:
                            if (_isEndSummaryShown)
                            {
                                ShowEndSummary();
                            }
                            else
                            {
                                ShowEndPayout();
                            }
                            break;
                    }
                });
    }

    public void ShowEndSummary()
    {
        _isEndSummaryShown = true;
        // Offline mode uses a factor of 0, "x 0" and the VIP_BASIC logo; other modes read the
        // factor and logo from the user's membership.
        bool isOnlineGame = !(_gameState.GameSetting.GameMode == GameSettings.GameModes.OFFLINE);
        float scoreFactor = 0;
        string scoreFactorValue = "x 0";
        string membershipLogo = "VIP_BASIC";
        if (isOnlineGame)
        {
            GameMembership gameMembership = _gameDataManager.GameMemberships.GetData(_userDataManager.GetUserProfile().Membership);
            scoreFactor = gameMembership.ScoreFactor;
            scoreFactorValue = "x " + gameMembership.ScoreFactor;
            membershipLogo = gameMembership.Thumbnail;
        }
        // The popup buttons lead to quit, the payout view and continue.
        _notificationManager.ShowResult(GetEndTitle(), scoreFactorValue, membershipLogo, GetPlayerResultDetails(1, isOnlineGame, scoreFactor), GetPlayerResultDetails(2, isOnlineGame, scoreFactor), GetPlayerResultDetails(3, isOnlineGame, scoreFactor), OnQuitClick, ShowEndPayout, OnContinueClick);
    }

    //-----------------------------------------------------------------
    private void ShowEndPayout()
    {
        // Shows the per-category payouts; the pot columns show a pot only when the matching
        // two-hits or killer-hits win happened.
        _isEndSummaryShown = false;
        int betAmount = _gameState.GameSetting.BetAmount;
        _notificationManager.ShowPayout(
            "Payout Details", 
            "Normal Win", 
            "Tongits", 
            "Bonus Cards", 
            "Secret Melds",
            "Burned Players", 
            "Challengers", 
            "Variable Pay",
            StringUtils.FormatInt(_gameState.IsTwoHits ? _gameState.HitterPot : 0, 0, true),
            StringUtils.FormatInt(_gameState.IsKillerHits ? _gameState.KillerPot : 0, 0, true),
            GetPlayerPayoutDetails(1, betAmount),
            GetPlayerPayoutDetails(2, betAmount),
            GetPlayerPayoutDetails(3, betAmount),
            OnQuitClick,
            ShowEndSummary,
            OnContinueClick);
    }

    //-----------------------------------------------------------------
    private string GetEndTitle()
    {
        // Non-winners see "You Lose!", and the winner sees the special title or "You Win!".
        string endTitle = "You Lose!";
        if (_gameState.WinnerId == 1)
        {
            endTitle = GetWinnerTitle("You Win!");
        }
        return endTitle;
    }

    //-----------------------------------------------------------------
    private string GetWinnerTitle(string defaultTitle = "Winner!")
    {
        // Priority order: Grand Slam, then Two Hits (Auto Two Hits when the winner ended by
        // BISAKLAT), then Killer Hits, then Auto Two Hits for a BISAKLAT game status, and
        // otherwise the default.
        string winnerTitle = defaultTitle;
        if (_gameState.IsGrandSlam)
        {
            winnerTitle = "Grand Slam!";
        }
        else if (_gameState.IsTwoHits)
        {
            winnerTitle = "Two Hits!";
            if (_gameState.GetEndGameFromWinner() == GameState.GameStatus.BISAKLAT)
            {
                winnerTitle = "Auto Two Hits!";
            }
        }
        else if (_gameState.IsKillerHits)
        {
            winnerTitle = "Killer Hits!";
        }
        else if (_gameState.Status == GameState.GameStatus.BISAKLAT)
        {
            winnerTitle = "Auto Two Hits!";
        }
        return winnerTitle;
    }

    //-----------------------------------------------------------------
    private ResultPopup.PlayerResultDetails GetPlayerResultDetails(int player, bool isOnlineGame, float scoreFactor = 1)
    {
        // Builds one seat's result line from its avatar name and end state.
        PlayerAvatar playerAvatar = _TableController.GetPlayerAvatar(player);
        EndResult endResult = _gameState.GetPlayerState(player).EndGameState;
        string endTitle = string.Empty;
        switch (endResult.Status)
        {
            case GameState.GameStatus.BISAKLAT:
                endTitle = "Grand Tongits!";
                break;
            case GameState.GameStatus.TONGITS:
                endTitle = "Tongits!";
                break;
            case GameState.GameStatus.FIGHT:
                endTitle = "Fight!";
                break;
            case GameState.GameStatus.CHALLENGED:
                // A challenger for whom GetCardIndecesByPlayer with both flags false returns
                // nothing is labelled "Challenged with Secret Meld".
                if (_gameState.GetCardIndecesByPlayer(player, false, false).Count == 0)
                {
                    endTitle = "Challenged with Secret Meld";
                }
                else
                {
                    endTitle = "Challenged";
                }
                break;
            case GameState.GameStatus.FOLDED:
                endTitle = "Folded";
                break;
            case GameState.GameStatus.BURNED:
                endTitle = "Burned!";
                break;
            case GameState.GameStatus.DECK_EMPTY:
                endTitle = "Last Pick";
                break;
            default:
                endTitle = string.Empty;
                break;
        }

        bool isWinner = player == _gameState.WinnerId;
        // Burned players are found by the title text and shown with an empty end title and the
        // burned flag.
        bool isBurned = endTitle.IndexOf("Burn") >= 0;
        bool isTournament = _gameState.GameSetting.IsTournamentGame();
        // Experience is rounded up after the membership factor: score 150 with factor 1.5 gives
        // "+225 EXP". Offline tables show "0 EXP".
        string scoreDelta = isOnlineGame ? StringUtils.IntToCurrency((int)Mathf.Ceil(endResult.GetTotalScore() * scoreFactor), "+", 0, true) : string.Empty;
        // In tournaments, non-winners show a base score of 0.
        string baseScore = isTournament && !isWinner ? "0" : endResult.GetTotalScore().ToString("N0");
        ResultPopup.PlayerResultDetails details = new ResultPopup.PlayerResultDetails()
        {
            IconKey = "P" + player,
            ChipIconKey = "CHIP",
            Name = playerAvatar.GetPlayerName(),
            EndResult = isBurned ? string.Empty : endTitle,
            WinnerTitle = isWinner ? GetWinnerTitle("Winner!") : string.Empty,
            Winnings = StringUtils.FormatInt(_gameState.GetPayoutForPlayer(player), 0, false),
            Score = string.IsNullOrEmpty(scoreDelta) ? "0 EXP" : scoreDelta + " EXP",
            BaseScore = baseScore,
            HandsValue = endResult.HandsValue.ToString(),
            IsWinner = isWinner,
            IsBurned = isBurned,
            IsTwoHits = isWinner && (_gameState.IsTwoHits || _gameState.IsKillerHits || _gameState.IsGrandSlam)
        };
        return details;
    }

    //-----------------------------------------------------------------
    private PayoutPopup.PlayerPayoutDetails GetPlayerPayoutDetails(int player, int betAmount)
    {
        // Payout fields are units times the bet: 2 normal units with a bet of 100 display 200.
        PlayerAvatar playerAvatar = _TableController.GetPlayerAvatar(player);
        EndResult endResult = _gameState.GetPlayerEndResult(player);
        bool isWinner = player == _gameState.WinnerId;
        PayoutPopup.PlayerPayoutDetails details = new PayoutPopup.PlayerPayoutDetails()
        {
            IconKey = "P" + player,
            Name = playerAvatar.GetPlayerName(),
            NormalValue = StringUtils.FormatInt(endResult.NormalPayoutUnits * betAmount, 0, true),
            TongitsValue = StringUtils.FormatInt(endResult.TongitsPayoutUnits * betAmount, 0, true),
            BonusValue = StringUtils.FormatInt(endResult.BonusPayoutUnits * betAmount, 0, true),
            SecretsValue = StringUtils.FormatInt(endResult.SecretsPayoutUnits * betAmount, 0, true),
            BurnedValue = StringUtils.FormatInt(endResult.BurnedPayoutUnits * betAmount, 0, true),
            FightValue = StringUtils.FormatInt(endResult.FightPayoutUnits * betAmount, 0, true),
            DeltaValue = StringUtils.FormatInt(endResult.DeltaPayoutUnits * betAmount, 0, true),
            NormalScore = StringUtils.IntToCurrency(endResult.NormalScore, "+", 0, true),
            TongitsScore = StringUtils.IntToCurrency(endResult.TongitsScore, "+", 0, true),
            BonusScore = StringUtils.IntToCurrency(endResult.BonusScore, "+", 0, true),
            SecretsScore = StringUtils.IntToCurrency(endResult.SecretsScore, "+", 0, true),
            BurnedScore = StringUtils.IntToCurrency(endResult.BurnedScore, "+", 0, true),
            FightScore = StringUtils.IntToCurrency(endResult.FightScore, "+", 0, true),
            DeltaScore = StringUtils.IntToCurrency(endResult.DeltaScore, "+", 0, true),
            WinnerTittle = isWinner ? GetWinnerTitle("Winner!") : string.Empty,
            IsWinner = isWinner
        };
        return details;
    }

    //-----------------------------------------------------------------
    private void ProcessNotifications(UnityAction onComplete, bool autoUnlockScreen, float initialDelay = 0.5f)
    {
        // Locks input while pending notifications are processed; the optional unlock and callback
        // run once all are done.
        LockScreen();
        _notificationManager.ProcessAll(
            () => 
            { 
                if (autoUnlockScreen) { UnlockScreen(); }
                if (onComplete != null) { onComplete(); }
            }, 
            OnNotificationUpdate, 
            _isMultiplayer || _isVersus, 
            initialDelay);
    }

    //-----------------------------------------------------------------
    private void ProcessNotificationsAndContinue()
    {
        // Clears popups and the battle countdown before processing, then continues into the next
        // round.
        _appFramework.ClearPopups();
        if (_isMultiplayer || _isVersus) { _appFramework.HideCountdownTimer(); }
        ProcessNotifications(AnimateContinueGame, false);
    }

    //-----------------------------------------------------------------
    private void OnNotificationUpdate(NotificationManager.NotificationUpdateData eventData)
    {
        // Applies reward deltas from notifications to the game state, the user stats and the
        // displays.
        TraceLog("Notification Update: " + JsonUtility.ToJson(eventData));
        UserProfile userProfile = _userDataManager.GetUserProfile();
        UserStats userStats = userProfile.GetUserStats();
        if (eventData.ChipsDelta != 0)
        {
            // Chips on the table move from the old value to old + delta, so 1,000 chips and a +250
            // delta animate to 1,250.
            long oldValue = _gameState.P1State.Chips;
            _TableController.UpdatePlayerChips(1, oldValue, oldValue + eventData.ChipsDelta);
            _gameState.P1State.Chips = oldValue + eventData.ChipsDelta;
            _soundClipManager.PlaySound("BONUS_CHIPS");
        }

        if (eventData.CoinsDelta != 0)
        {
            long oldValue = userStats.GameCurrency;
            _TableController.UpdatePlayerCoins(oldValue, oldValue + eventData.CoinsDelta);
            userStats.GameCurrency = oldValue + eventData.CoinsDelta;
            _soundClipManager.PlaySound("BONUS_COINS");
        }

        // An item reward is added only with a positive id and a non-zero quantity.
        if (eventData.ItemId > 0 && eventData.ItemQuantity != 0)
        {
            _appFramework.AddItemToInventory(eventData.ItemId, eventData.ItemQuantity);
        }
    }

    //-----------------------------------------------------------------
    private void CleanupAndLock()
    {
        // Closes both piles, shows the dashboard and hides the mascot before leaving the result
        // screen.
        _CardController.CloseDumpPile();
        _CardController.CloseDeckPile();
        _TableController.SetDashboard(true);
        _appFramework.HideMascotExpression();
    }

    //-----------------------------------------------------------------
    private void CloseGameTable()
    {
        // Non-practice games leave the online game before the waiting panels and chat close and
        // the game stops.
        if (!_gameState.GameSetting.IsPracticeGame())
        {
            _appFramework.LeaveOnlineGame();
        }
        _BattleWait.Hide(true);
        _FriendsWait.Hide(true);
        _BattleReady.Hide();
        _chatManager.HideChatPanel();
        StopGame();
    }

    //-----------------------------------------------------------------
    private void OnContinueClick()
    {
        // Decides what comes before the next round: a hitter spin, a chips offer, an ad break or
        // nothing.
        CleanupAndLock();
        if (_isMultiplayer || _isVersus) { _appFramework.HideCountdownTimer(); }
        // Counts rounds since the last ad break; an ad resets it.
        _roundsPlayed++;
        GameSettings gameSettings = _gameState.GameSetting;
        bool isOnlineGame = !gameSettings.IsPracticeGame();
        bool isTournament = false;
        bool canContinue = true;
        bool hasFreeHit = false;
        int breakTimeRounds = _appSettingsManager.GetBreakTimeRounds();
        UserBonus cowTreat = _userDataManager.GetUserBonusByType(GameBonus.GameBonusTypes.CHOW_TREAT);
        UserBonus doubleUp = _userDataManager.GetUserBonusByType(GameBonus.GameBonusTypes.DOUBLE_UP);
        // Bonuses apply only to non-practice games; isTournament is false here, so that part of
        // the check always passes.
        if (isOnlineGame && !isTournament)
        {
            if (_gameState.WinnerId == 1)
            {
                // A two-hits win goes to the hitter spin instead of continuing.
                if (_gameState.IsTwoHits)
                {
                    canContinue = false;
                    ShowHitterSpin();
                }
                else if (doubleUp != null && !_appFramework.IsWebGL)
                {
                    // An unused double-up bonus is offered after a win; without units, non-VIP
                    // single-player games get an ad break once enough rounds have passed.
                    if (doubleUp.BonusUnits > 0)
                    {
                        canContinue = false;
                        _notificationManager.ShowChipsOffer(doubleUp, ProcessNotificationsAndContinue, OnNotificationUpdate, _isMultiplayer || _isVersus);
                    }
                    else if (!_isMultiplayer && !_isVersus && !_userDataManager.IsUserVIP())
                    {
                        // With breakTimeRounds 3, the third continue reaches 3 and triggers the
                        // ad; 0 triggers one after every such win.
                        if (_roundsPlayed >= breakTimeRounds || breakTimeRounds == 0)
                        {
                            hasFreeHit = true;
                        }
                    }
                }
            }
            else if (_gameState.WinnerId != 1 && cowTreat != null && !_appFramework.IsWebGL)
            {
                // After a loss an unused treat bonus is offered; otherwise an ad break happens
                // only when breakTimeRounds is 0.
                if (cowTreat.BonusUnits > 0)
                {
                    canContinue = false;
                    _notificationManager.ShowChipsOffer(cowTreat, ProcessNotificationsAndContinue, OnNotificationUpdate, _isMultiplayer || _isVersus);
                }
                else if (!_isMultiplayer && !_isVersus && !_userDataManager.IsUserVIP() && breakTimeRounds == 0)
                {
                    hasFreeHit = true;
                }
            }
        }
        
        // The ad's success and failure both continue, so a failed ad does not block the game.
        if (hasFreeHit)
        {
            _roundsPlayed = 0;
            canContinue = false;
            _inGameAdsManager.ShowStaticInterstitial(InGameAdsManager.AdTypes.GAME_BREAK,
                onSuccess: ProcessNotificationsAndContinue,
                onFailure: ProcessNotificationsAndContinue);
        }

        // Continues at once only when no spin, offer or ad took over.
        if (canContinue) { ProcessNotificationsAndContinue(); }
    }

    //-----------------------------------------------------------------
    public void AnimateContinueGame()
    {
        // Started by name; CoAnimateContinueGame fades out for one second before continuing.
        StartCoroutine("CoAnimateContinueGame");
    }

    //-----------------------------------------------------------------
    private IEnumerator CoAnimateContinueGame()
    {
        _appFramework.FadeOut();
        yield return new WaitForSeconds(1f);
        ContinueGame();
    }

    //-----------------------------------------------------------------
    public void OnQuitClick()
    {
        // Closes the result screen and processes notifications quickly (0.2 s) before asking to
        // quit.
        CleanupAndLock();
        ProcessNotifications(QuitGame, false, 0.2f);
    }

    //-----------------------------------------------------------------
    public void QuitGame()
    {
        // Battle tables warn that buy-in and pot chips are not refunded.
        UnlockScreen();
        string promptMessage = "Are you sure you want to quit your game?";
        if (_isMultiplayer || _isVersus)
        {
            promptMessage = "If you quit a Multi-player Game, your Buyin Chips and Pot Chips won't be refunded and you will still pay for the winnings of this game's winner. Are you sure you want to quit?";
        }
        _notificationManager.ShowConfirm("Quit Game", promptMessage, _localizationManager.GetLocalizedString("BTN_YES"), _localizationManager.GetLocalizedString("BTN_NO"),
            OnConfirmQuit,
            () =>
            {
                // Cancelling outside a running game restores the end popup that was open.
                OnCancelQuit(_gameState.Status != GameState.GameStatus.STARTED);
            });
    }

    //-----------------------------------------------------------------
    private void OnConfirmQuit()
    {
        // Stops every coroutine, including pending bet, result and continue animations, before
        // closing the table.
        StopAllCoroutines();
        CloseGameTable();
        // Non-practice games for non-VIP users show a quit video ad, and success or failure then
        // animates the quit.
        if (!_gameState.GameSetting.IsPracticeGame() && !_userDataManager.IsUserVIP())
        {
            _inGameAdsManager.ShowVideoAds(
                InGameAdsManager.AdTypes.GAME_QUIT, 
                AnimateQuitGame, 
                AnimateQuitGame);
        }
        else
        {
            AnimateQuitGame();
        }
    }

    //-----------------------------------------------------------------
    private void OnCancelQuit(bool showEndGame)
    {
        // Only restores a popup when the game is no longer STARTED; during play, cancelling just
        // closes the prompt.
        if (showEndGame)
        {
            if (_isEndSummaryShown)
            {
                ShowEndSummary();
            }
            else
            {
                ShowEndPayout();
            }
        }
    }

    //-----------------------------------------------------------------
    public void AnimateQuitGame()
    {
        // Started by name; a reserved private invitation, if any, takes over from the quit after
        // the fade.
        StartCoroutine("CoAnimateQuitGame");
    }

    //-----------------------------------------------------------------
    private IEnumerator CoAnimateQuitGame()
    {
        _appFramework.FadeOut();
        yield return new WaitForSeconds(1f);
        if (!AutoJoinReservedPrivateGame()) { _appFramework.QuitGame(); }
    }

    //-----------------------------------------------------------------
    private void OnTableControllerAction(TableController.ResponseData responseData)
    {
        // The response carries the action as an int, which is cast to the table action enum.
        TableController.Actions action = (TableController.Actions)responseData.Action;
        switch (action)
        {
            case TableController.Actions.PANEL_TOUCHED:
                OnTablePanelTouched(responseData.Data);
                break;

            case TableController.Actions.CALL_FIGHT:
                // In the tutorial the fight button only advances the tutorial; in play it needs
                // P1's turn.
                if (IsTutorialMode()) { OnTutorialAction("FIGHT", string.Empty); }
                else if (IsNormalPlayerTurn()) { RaiseFight(); }
                else
                {
                    _notificationManager.ShowError(NotificationManager.ErrorCodes.FIGHT_UNAVAILABLE, true);
                }
                break;

            case TableController.Actions.CALL_TONGITS:
                // Tongits on demand passes userInitiated, so a joker game also raises its normal
                // tongits state.
                if (IsNormalPlayerTurn()) { RaiseTongitsState(true); }
                else
                {
                    _notificationManager.ShowError(NotificationManager.ErrorCodes.TONGITS_UNAVAILABLE, true);
                }
                break;

            case TableController.Actions.LOGOUT:
                _appFramework.ConfirmLogout();
                break;

            case TableController.Actions.GO_LOBBY:
                // In tutorial mode this sends "QUIT", which matches no case in OnTutorialAction.
                if (IsTutorialMode()) { OnTutorialAction("QUIT", string.Empty); }
                else
                {
                    QuitGame();
                }
                break;

            case TableController.Actions.EXIT_GAME:
                _appFramework.ExitGame();
                break;

            case TableController.Actions.FORCE_QUIT_BATTLE:
                // Closes and quits at once, without the prompt or ads.
                CloseGameTable();
                _appFramework.QuitGame();
                break;

            case TableController.Actions.SORT_DEFAULT:
                _CardController.SortDefault();
                break;

            case TableController.Actions.SORT_RANKS:
                _CardController.SortRanks();
                break;

            case TableController.Actions.SORT_SUITS:
                _CardController.SortSuits();
                break;

            case TableController.Actions.SORT_BEST:
                _CardController.SortBest();
                // Sort Best also feeds the tutorial's steps 6 and 8.
                if (IsTutorialMode()) { OnTutorialAction("SORT_BEST", string.Empty); }
                break;

            case TableController.Actions.SORT_LOCKED:
            case TableController.Actions.SORT_UNLOCKED:
                // Padlock events matter only in the tutorial, where unlocking completes step 7.
                if (IsTutorialMode()) { OnTutorialAction(action.ToString(), string.Empty); }
                break;

            case TableController.Actions.VIEW_DUMP:
                if (!IsTutorialMode()) { OnViewDump(); }
                break;

            case TableController.Actions.APP_SETTINGS:
                _appFramework.ShowAppSettings();
                break;

            case TableController.Actions.GAME_SETTINGS:
                // Settings, help and dump viewing are disabled during the tutorial.
                if (!IsTutorialMode()) { _GameSettingsScreen.Show(_gameState.GameSetting); }
                break;

            case TableController.Actions.GAME_HELP:
                if (!IsTutorialMode()) { OnGameHelp(); }
                break;

            case TableController.Actions.PANEL_EXPIRED:
                // Fired when the turn panel's time runs out; a penalty may follow after a delay.
                OnTablePanelExpired();
                break;

            case TableController.Actions.VIEW_PROFILE_P1:
                OnViewProfile(1);
                break;

            case TableController.Actions.VIEW_PROFILE_P2:
                OnViewProfile(2);
                break;

            case TableController.Actions.VIEW_PROFILE_P3:
                OnViewProfile(3);
                break;

            case TableController.Actions.VIEW_ACHIEVEMENTS:
                // Opens P1's profile on page 4 instead of the default page 1.
                OnViewProfile(1, 4);
                break;

            case TableController.Actions.BUY_CHIPS:
                OnShopClick(1);
                break;

            case TableController.Actions.BUY_GOLD:
                OnShopClick(2);
                break;

            case TableController.Actions.SEND_REPORT:
                OnSendGameReport(null);
                break;

            default:
                TraceLog("Unhandled Table Action: " + action.ToString());
                break;
        }
    }

    //-----------------------------------------------------------------
    private void OnTablePanelTouched(string panel)
    {
        // Panel names from TableController decide the action; unknown panels do nothing.
        switch (panel)
        {
            case "PANEL_P1":
                // Touching the hand panel passes -1 to SelectCards with false, unless spectating.
                if (!_isSpectator) { _CardController.SelectCards(-1, false); }
                if (IsTutorialMode()) { OnTutorialAction("HAND_AREA", string.Empty); }
                break;

            case "PANEL_DUMP":
                // Dump and drop panel taps use -1 as the card index; DoUserAction reads the
                // selection instead.
                DoUserAction(GameAction.GameActions.DUMP, -1);
                break;

            case "PANEL_P1DROP":
                DoUserAction(GameAction.GameActions.DROP, -1);
                break;

            case "MEGA_JACKPOT1":
                _MegaJackpotScreen.Show(1, OnMegaJackpotAction);
                break;

            case "MEGA_JACKPOT2":
                _MegaJackpotScreen.Show(2, OnMegaJackpotAction);
                break;

            default:
                break;
        }
    }

    //-----------------------------------------------------------------
    private void OnMegaJackpotAction(MegaJackpotScreen.ResponseEventData eventData)
    {
        // Only the view-profile action is handled; its data is passed on as the profile to fetch.
        switch (eventData.Action)
        {
            case MegaJackpotScreen.Actions.VIEW_PROFILE:
                TraceLog("MEGA - VIEW PROFILE: " + eventData.Data);
                _notificationManager.FetchProfile(PlayerProfilePopup.ProfilePages.MAIN, eventData.Data, null, null);
                break;
        }
    }

    //-----------------------------------------------------------------
    private void OnViewDump()
    {
        // Viewing the dump disables table controls until HIDE_DUMP_PILE or another player's turn
        // closes it.
        _isDumpViewed = true;
        _TableController.SetGameControls(false);
        _CardController.ViewDumpPile();
    }

    //-----------------------------------------------------------------
    private void OnCloseDump()
    {
        _isDumpViewed = false;
        _CardController.CloseDumpPile();
        _TableController.SetGameControls(true);
    }

    //-----------------------------------------------------------------
    private void OnSendGameReport(UnityAction onComplete, UnityAction onCancel = null)
    {
        // Opens the report form with the user's details, table name and round count.
        UserProfile userProfile = _userDataManager.GetUserProfile();
        _notificationManager.ShowSendReport(userProfile.AcctId, userProfile.FirstName, userProfile.Email, _gameState.TableName, _gameState.RoundsPlayed, true, onComplete, onCancel);
    }

    //-----------------------------------------------------------------
    private void OnGameHelp()
    {
        _notificationManager.ShowInfo(NotificationManager.InfoCodes.GAME_MECHANICS, string.Empty);
    }

    //-----------------------------------------------------------------
    private void OnBattleRules()
    {
        _notificationManager.ShowInfo(NotificationManager.InfoCodes.BATTLE_RULES, string.Empty);
    }

    //-----------------------------------------------------------------
    private void OnTablePanelExpired()
    {
        // Locks input with a progress wheel for 1.5 s before the penalty check.
        LockScreen();
        _appFramework.ShowProgressWheel();
        Invoke("DelayedPenaltyAction", 1.5f);
    }

    //-----------------------------------------------------------------
    private void DelayedPenaltyAction()
    {
        // Penalties apply only in versus, on P1's turn, during the discard phase; every other case
        // just unlocks.
        bool showProgressWheel = false;

        if (_isVersus && _gameState.PlayerTurn == 1)
        {
            if (_gameState.P1State.DiscardPhaseEnabled)
            {
                _TableController.SetPlayerTurn(0, -1);
                // Range(1, 4) gives 1 to 3, so P1's low-signal badge appears one time in three
                // before the penalty.
                if (UnityEngine.Random.Range(1, 4) == 3) { _WifiStatus.ShowP1(true); }
                // The penalty actions are queued and relayed; the lock and wheel stay until they
                // complete.
                DoPenaltyActions();
            }
            else
            {
                showProgressWheel = true;
            }
        }
        else
        {
            showProgressWheel = true;
        }

        if (showProgressWheel)
        {
            UnlockScreen();
            _appFramework.HideProgressWheel();
        }
    }

    //-----------------------------------------------------------------
    private void OnViewProfile(int player, int profilePage = 1)
    {
        // Disabled in the tutorial. P1's own profile links to shop categories 3 and 5.
        if (!IsTutorialMode())
        {
            if (player == 1)
            {
                _notificationManager.FetchProfile((PlayerProfilePopup.ProfilePages)profilePage, string.Empty,
                    () => { OnShopClick(3); }, 
                    () => { OnShopClick(5); });
            }
            else
            {
                // Tapping an opponent sets the "OpponentTapped" flag and, when online, marks the
                // enemy-profile task.
                AppPrefs.SetInt("OpponentTapped", 1);
                if (_isOnline) { _tongitsWarsApi.SetEnemyProfileTask(); }
                string opponentAcctId = _gameState.GetPlayerState(player).AcctId;
                // Battle tables fetch the opponent's full profile; single-player tables show the
                // local opponent profile.
                if (_isMultiplayer || _isVersus)
                {
                    _notificationManager.FetchProfile(PlayerProfilePopup.ProfilePages.MAIN, opponentAcctId);
                }
                else
                {
                    _notificationManager.ShowOpponentProfile(opponentAcctId);
                }
            }
        }
    }

    //-----------------------------------------------------------------
    private void OnShopClick(int category = 2)
    {
        // The shop is off in the tutorial and in tournaments; after a purchase, notifications are
        // processed and input unlocked.
        if (!IsTutorialMode() && !_gameState.GameSetting.IsTournamentGame())
        {
            _appFramework.ShowInGameShop(onPurchaseSuccess: (purchasedProductId) =>
            {
                ProcessNotifications(null, true);
            },
            onVipBenefits: () => { OnViewProfile(1, 3); }, onFreeGold: null, category: category);
        }
    }

    //-----------------------------------------------------------------
    private void OnCardAction(CardController.ResponseData responseData)
    {
        // Card events either start a user action or report that a card animation finished.
        switch (responseData.Action)
        {
            case CardController.Actions.DEAL_COMPLETE:
                OnDealComplete();
                break;

            case CardController.Actions.CARD_SELECTED:
                OnCardSelected(Convert.ToInt32(responseData.Data));
                break;

            case CardController.Actions.HIDE_DUMP_PILE:
                OnCloseDump();
                break;

            case CardController.Actions.UPDATE_THV:
                // Hand-value updates matter only in the tutorial, where steps 3 to 5 compare them
                // with their targets.
                if (IsTutorialMode()) { OnTutorialAction("THV", responseData.Data); }
                break;

            default:
                // Completion events on P1's turn refresh tongits and dump guidance, except after a
                // dump, and outside multiplayer unlock input.
                if (IsNormalPlayerTurn())
                {
                    if (responseData.Action != CardController.Actions.DUMP_COMPLETE)
                    {
                        // Outside the tutorial a finished move can raise tongits automatically.
                        if (!IsTutorialMode()) { RaiseTongitsState(); }
                        HighlightSmartDumpActions();
                    }
                    
                    if (!_isMultiplayer)
                    {
                        UnlockScreen();
                        _appFramework.HideProgressWheel();
                    }
                }

                // Every completion event reports to the executor: multiplayer passes true, 0.4 and
                // 1.0, while local play uses 0.35 and 0.4 after a dump and 0.2 and 0.5 otherwise.
                if (_isMultiplayer)
                {
                    _actionExecutor.ActionDone(true, 0.4f, 1.0f);
                }
                else
                {
                    if (responseData.Action == CardController.Actions.DUMP_COMPLETE)
                    {
                        _actionExecutor.ActionDone(false, 0.35f, 0.4f);
                    }
                    else
                    {
                        _actionExecutor.ActionDone(false, 0.2f, 0.5f);
                    }
                }
                break;
        }
    }

    //-----------------------------------------------------------------
    private void OnCardSelected(int cardIdx)
    {
        // Card taps act only on P1's turn, and the tapped card's area code picks the action.
        if (IsNormalPlayerTurn() && cardIdx >= 0)
        {
            switch (_CardController.GetCardAreaById(cardIdx))
            {
                case 89: //Deck
                    DoUserAction(GameAction.GameActions.PICK, cardIdx);
                    break;

                case 90: //Dump
                    // Dump cards are ignored while the pile is open for viewing.
                    if (!_isDumpViewed) { DoUserAction(GameAction.GameActions.DUMP, cardIdx); }
                    break;

                case 81: //P1 hand
                    // Tapping a hand card refreshes both the controller's smart highlights and the
                    // dump guides.
                    _CardController.HighlightSmartActions();
                    HighlightSmartDumpActions();
                    break;

                case 85: //P1 drop area
                case 86: //P2 drop area
                case 87: //P3 drop area
                    DoUserAction(GameAction.GameActions.SAPAW, cardIdx);
                    break;
            }
        }
    }

    //-----------------------------------------------------------------
    private void ShowHitterSpin()
    {
        // The coroutine fades out first, so the spin screen opens on a dark table.
        StartCoroutine(CoShowHitterSpin());
    }

    //-----------------------------------------------------------------
    private IEnumerator CoShowHitterSpin()
    {
        // The bonus status stores the multiplier index plus one; 0 or no bonus skips straight to
        // continue.
        _appFramework.FadeOut();
        yield return new WaitForSeconds(1);

        UserBonus hitterSpinBonus = _userDataManager.GetUserBonusByType(GameBonus.GameBonusTypes.HITTER_SPIN);
        if (hitterSpinBonus != null)
        {
            int spinIndex = hitterSpinBonus.Status - 1;
            if (spinIndex >= 0)
            {
                int betAmount = _gameState.GameSetting.BetAmount;
                // Spin product codes depend on the table's bet, with a separate free-spin product.
                string normalSpinCode = _gameDataManager.GetHitterSpinCodeForBetAmount(betAmount, false);
                string specialSpinCode = _gameDataManager.GetHitterSpinCodeForBetAmount(betAmount, true);
                GameProduct normalSpin = _gameDataManager.GetProductByCode(normalSpinCode);
                GameProduct specialSpin = _gameDataManager.GetProductByCode(specialSpinCode);
                GameProduct freeSpin = _gameDataManager.GetProductByCode("freehitterspin");
                long freeSpinSecs = hitterSpinBonus.GetWaitTimeSeconds();
                TraceLog("HITTER SPIN : Multiplier Index=" + spinIndex + ", FreeSpinSecs=" + freeSpinSecs);

                // Battle tables close the spin screen automatically after 10 seconds.
                if (_isMultiplayer || _isVersus)
                {
                    _appFramework.ShowCountdownTimer(10, string.Empty,
                        (transitionKey, serializedEvent) =>
                        {
                            OnHitterSpinDone();
                        });
                }

                ShowSubscreenBG();
                // Each spin button submits an order for its product, and every close or finish
                // path goes to OnHitterSpinDone.
                _HitterSpinScreen.Show(
                    _localServer.GetHitterSpinMultipliers(false),
                    _localServer.GetHitterSpinMultipliers(true),
                    spinIndex, 
                    hitterSpinBonus.BonusUnits, 
                    _userDataManager.IsUserVIP(), 
                    freeSpinSecs, 
                    (int)normalSpin.Price, 
                    (int)specialSpin.Price, 
                    normalSpin.Description, 
                    specialSpin.Description,
                    () => { OnHitterSpinRequest(normalSpin.ProdId, HitterSpinScreen.SpinTypes.NORMAL); }, 
                    OnHitterSpinDone, 
                    () => { OnHitterSpinRequest(freeSpin.ProdId, HitterSpinScreen.SpinTypes.FREE); }, 
                    OnHitterSpinDone, 
                    () => { OnHitterSpinRequest(specialSpin.ProdId, HitterSpinScreen.SpinTypes.SPECIAL); }, 
                    OnHitterSpinDone, 
                    OnHitterSpinDone);
            }
            else
            {
                // A status of 0 gives index -1, so the spin is skipped.
                ProcessNotificationsAndContinue();
            }
        }
        else
        {
            ProcessNotificationsAndContinue();
        }
    }

    //-----------------------------------------------------------------
    private void OnHitterSpinRequest(int hitterSpinProductId, HitterSpinScreen.SpinTypes hitterSpinType)
    {
        // Spins are ordered only online; offline, the button does nothing.
        if (_isOnline)
        {
            _notificationManager.SubmitOrder((productId) => 
            {
                OnHitterSpinSuccess(productId, hitterSpinType);
            }, hitterSpinProductId);
        }
    }

    //-----------------------------------------------------------------
    private void OnHitterSpinSuccess(int productId, HitterSpinScreen.SpinTypes spinType)
    {
        // A paid spin stops the auto-close countdown before the wheel turns.
        if (_isMultiplayer || _isVersus) { _appFramework.HideCountdownTimer(); }
        ProcessHitterSpin(productId);
        switch (spinType)
        {
            case HitterSpinScreen.SpinTypes.NORMAL:
                _HitterSpinScreen.StartNormalSpin();
                break;

            case HitterSpinScreen.SpinTypes.FREE:
                _HitterSpinScreen.StartFreeSpin();
                break;

            case HitterSpinScreen.SpinTypes.SPECIAL:
                _HitterSpinScreen.StartSpecialSpin();
                break;
        }
    }

    //-----------------------------------------------------------------
    private void ProcessHitterSpin(int productId)
    {
        TraceLog("ProcessHitterSpin");
        // Processes the same product order again without a success callback.
        _notificationManager.ProcessOrder(productId: productId, quantity: 1, quickBuy: false, onSuccess: null);
    }

    //-----------------------------------------------------------------
    private void OnHitterSpinDone()
    {
        // Closing the spin screen always continues into the next round.
        TraceLog("OnHitterSpinDone");
        HideSubscreenBG();
        _HitterSpinScreen.Hide();
        ProcessNotificationsAndContinue();
    }

    //-----------------------------------------------------------------
    private void UpdatePlayerPayout(int player, int deltaValue)
    {
        // Payouts change both chips and chips won by the same amount.
        UpdatePlayerChips(player, deltaValue);
        UpdatePlayerChipsWon(player, deltaValue);
    }

    //-----------------------------------------------------------------
    private void UpdatePlayerBuyin(int player, int chipsDelta, int buyinDelta)
    {
        // Chips won counts the full bet from both sources, such as -20 chips plus -30 buy-in,
        // giving -50.
        UpdatePlayerChips(player, chipsDelta, buyinDelta);
        UpdatePlayerChipsWon(player, chipsDelta + buyinDelta);
    }

    //-----------------------------------------------------------------
    private void UpdatePlayerChips(int player, int chipsDelta, int buyinDelta = 0)
    {
        // Updates one seat's chips in state and on screen; the bubble shows the combined chips and
        // buy-in change.
        float oldValue = 0;
        float newValue = 0;
        BubbleHUD.BubbleLocations bubbleLocation = BubbleHUD.BubbleLocations.P1;
        switch (player)
        {
            case 1:
                bubbleLocation = BubbleHUD.BubbleLocations.P1;
                oldValue = _gameState.P1State.Chips;
                newValue = _gameState.P1State.Chips + chipsDelta;
                _gameState.P1State.Chips += chipsDelta;
                // Practice games store P1's chips locally after every change.
                if (_gameState.GameSetting.IsPracticeGame())
                {
                    SaveLocalGame();
                }
                break;
            case 2:
                bubbleLocation = BubbleHUD.BubbleLocations.P2;
                oldValue = _gameState.P2State.Chips;
                newValue = _gameState.P2State.Chips + chipsDelta;
                _gameState.P2State.Chips += chipsDelta;
                break;
            case 3:
                bubbleLocation = BubbleHUD.BubbleLocations.P3;
                oldValue = _gameState.P3State.Chips;
                newValue = _gameState.P3State.Chips + chipsDelta;
                _gameState.P3State.Chips += chipsDelta;
                break;
        }

        //Bubble Chips
        _BubbleHUD.BubbleChips(chipsDelta + buyinDelta, bubbleLocation);

        //UI Update
        _TableController.UpdatePlayerChips(player, oldValue, newValue);
        // Buy-in chips are updated only when a buy-in change was given.
        if (buyinDelta != 0)
        {
            switch (player)
            {
                case 1:
                    oldValue = _gameState.P1State.BuyinChips;
                    newValue = _gameState.P1State.BuyinChips + buyinDelta;
                    _gameState.P1State.BuyinChips += buyinDelta;
                    break;

                case 2:
                    oldValue = _gameState.P2State.BuyinChips;
                    newValue = _gameState.P2State.BuyinChips + buyinDelta;
                    _gameState.P2State.BuyinChips += buyinDelta;
                    break;

                case 3:
                    oldValue = _gameState.P3State.BuyinChips;
                    newValue = _gameState.P3State.BuyinChips + buyinDelta;
                    _gameState.P3State.BuyinChips += buyinDelta;
                    break;
            }
            _TableController.UpdatePlayerBuyinChips(player, oldValue, newValue);
        }
    }

    //-----------------------------------------------------------------
    public void UpdateCoins(float fromValue, float toValue)
    {
        // Public so purchase callbacks can animate the coin display.
        _TableController.UpdatePlayerCoins(fromValue, toValue);
    }

    //-----------------------------------------------------------------
    private void SaveLocalGame()
    {
        // Stores P1's chips under the "P1ChipsTemp" key.
        AppPrefs.SetFloat("P1ChipsTemp", _gameState.P1State.Chips);
        TraceLog("P1 Chips Saved: " + AppPrefs.GetFloat("P1ChipsTemp"));
    }

    //-----------------------------------------------------------------
    private void UpdatePlayerChipsWon(int player, int deltaValue)
    {
        // Adds the delta to one seat's chips won and animates the display from the old value.
        float oldValue = 0;
        float newValue = 0;
        switch (player)
        {
            case 1:
                oldValue = _gameState.P1State.ChipsWon;
                newValue = _gameState.P1State.ChipsWon + deltaValue;
                _gameState.P1State.ChipsWon += deltaValue;
                break;
            case 2:
                oldValue = _gameState.P2State.ChipsWon;
                newValue = _gameState.P2State.ChipsWon + deltaValue;
                _gameState.P2State.ChipsWon += deltaValue;
                break;
            case 3:
                oldValue = _gameState.P3State.ChipsWon;
                newValue = _gameState.P3State.ChipsWon + deltaValue;
                _gameState.P3State.ChipsWon += deltaValue;
                break;
        }
        _TableController.UpdatePlayerChipsWon(player, oldValue, newValue);
    }

    //-----------------------------------------------------------------
    private void UpdatePlayerRoundsWon(int player, int deltaValue)
    {
        // Adds wins to the given seat; any other seat number changes nothing and sends 0 to the
        // display.
        float newValue = 0;
        switch (player)
        {
            case 1:
                _gameState.P1State.RoundsWon += deltaValue;
                newValue = _gameState.P1State.RoundsWon;
                break;
            case 2:
                _gameState.P2State.RoundsWon += deltaValue;
                newValue = _gameState.P2State.RoundsWon;
                break;
            case 3:
                _gameState.P3State.RoundsWon += deltaValue;
                newValue = _gameState.P3State.RoundsWon;
                break;
        }
        _TableController.UpdatePlayerRoundsWon(player, newValue);
    }

    //-----------------------------------------------------------------
    private void UpdateHittersPot(int deltaValue)
    {
        // Increases bubble chips and animate with the rising flag; decreases animate without a
        // bubble.
        float oldValue = _gameState.HitterPot;
        int betAmount = _gameState.GameSetting.BetAmount;
        if (deltaValue > 0)
        {
            _BubbleHUD.BubbleChips(deltaValue, BubbleHUD.BubbleLocations.HITTERS);
            _TableController.UpdateHittersPot(oldValue, oldValue + deltaValue, betAmount, true);
        }
        else
        {
            _TableController.UpdateHittersPot(oldValue, oldValue + deltaValue, betAmount, false);
        }
        _gameState.HitterPot += deltaValue;
    }

    //-----------------------------------------------------------------
    private void UpdateKillersPot(int deltaValue)
    {
        // Same rule as the hitters pot, without a bet amount.
        float oldValue = _gameState.KillerPot;
        if (deltaValue > 0)
        {
            _BubbleHUD.BubbleChips(deltaValue, BubbleHUD.BubbleLocations.KILLERS);
            _TableController.UpdateKillersPot(oldValue, oldValue + deltaValue, true);
        }
        else
        {
            _TableController.UpdateKillersPot(oldValue, oldValue + deltaValue, false);
        }
        _gameState.KillerPot += deltaValue;
    }

    //-----------------------------------------------------------------
    private void BubblePenalty(int player)
    {
        BubbleTextMessage(player, "PENALTY!");
    }

    //-----------------------------------------------------------------
    private void BubbleTextMessage(int player, string textMessage)
    {
        // P1's bubbles appear over the hand, and opponents' over their drop areas.
        switch (player)
        {
            case 1:
                _BubbleHUD.BubbleText(textMessage, BubbleHUD.BubbleLocations.P1HAND);
                break;
            case 2:
                _BubbleHUD.BubbleText(textMessage, BubbleHUD.BubbleLocations.P2DROP);
                break;
            case 3:
                _BubbleHUD.BubbleText(textMessage, BubbleHUD.BubbleLocations.P3DROP);
                break;
        }
    }

    //-----------------------------------------------------------------
    private void OverridePlayerState(PlayerState p1State, PlayerState p2State, PlayerState p3State)
    {
        // Fills P1 from the local profile and marks NPC seats seated but disconnected, so the
        // waiting panel shows a full table.
        UserProfile userProfile = UserDataManager.Instance.GetUserProfile();
        p1State.AcctId = userProfile.AcctId;
        p1State.Avatar = FacebookManager.Instance.LoggedInUser.FbID;
        p1State.Name = userProfile.FirstName;
        p1State.IsSeated = true;
        p1State.IsConnected = true;
        p1State.Chips = userProfile.GetUserStats().GameUnits;
        p1State.CountryCode = userProfile.ConnectionType;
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

    //-----------------------------------------------------------------
    private void UseItemForService(GameProduct gameProduct)
    {
        // Uses one owned sidekick item of the product, lowering its count by the product's Value,
        // and opens the consultation.
        UserItem userItem = _userDataManager.UserItems.GetData(gameProduct.ItemId);
        if (userItem != null && gameProduct.IsSidekick())
        {
            userItem.Quantity -= gameProduct.Value;
            _SidekickScreen.ShowSidekickConsultation(gameProduct.ProdId);
        }
    }

    //-----------------------------------------------------------------
    private void TraceCardState()
    {
        // Writes the card layout to the log: known area and marker bytes become labels, and other
        // bytes are written as numbers.
        byte[] cardBytes = _gameState.SerializeCardsToByteArray(_CardController.GetCardPileState());
        string tempStr = string.Empty;
        for (int i = 0; i < cardBytes.Length; i++)
        {
            switch (cardBytes[i])
            {
                case 81:
                    tempStr += "P1HAND:";
                    break;
                case 82:
                    tempStr += "P2HAND:";
                    break;
                case 83:
                    tempStr += "P3HAND:";
                    break;
                case 85:
                    tempStr += "P1DROP:";
                    break;
                case 86:
                    tempStr += "P2DROP:";
                    break;
                case 87:
                    tempStr += "P3DROP:";
                    break;
                case 89:
                    tempStr += "DECK:";
                    break;
                case 90:
                    tempStr += "DUMP:";
                    break;
                case 99:
                    tempStr += "DEFAULT-";
                    break;
                case 96:
                    tempStr += "GROUP-";
                    break;
                case 97:
                    tempStr += "SKIPS1-";
                    break;
                case 98:
                    tempStr += "SKIPS2-";
                    break;
                default:
                    tempStr = tempStr + cardBytes[i] + ",";
                    break;
            }
        }

        TraceLog("CardBytes: {" + tempStr + "}");
    }

    //-----------------------------------------------------------------
    private void TraceEndResult(int winnerId, List<int> p1GroupedIndeces, List<int> p2GroupedIndeces, List<int> p3GroupedIndeces)
    {
        // Logs the end status, each player's end result and hand value, and the winner's and every
        // player's payout and score.
        TraceLog("END RESULT: " + _gameState.Status.ToString());
        TraceLog("P1 RESULT: " + _gameState.P1State.EndGameState.Status.ToString() + " VALUE:" + _gameState.P1State.EndGameState.HandsValue);
        TraceLog("P2 RESULT: " + _gameState.P2State.EndGameState.Status.ToString() + " VALUE:" + _gameState.P2State.EndGameState.HandsValue);
        TraceLog("P3 RESULT: " + _gameState.P3State.EndGameState.Status.ToString() + " VALUE:" + _gameState.P3State.EndGameState.HandsValue);
        TraceLog("WINNER: P" + _gameState.WinnerId + " WON:" + _gameState.GetPayoutForPlayer(winnerId, false));
        TraceLog("P1 PAYOUT:" + _gameState.GetPayoutForPlayer(1) + " SCORE:" + _gameState.GetScoreForPlayer(1));
        TraceLog("P2 PAYOUT:" + _gameState.GetPayoutForPlayer(2) + " SCORE:" + _gameState.GetScoreForPlayer(2));
        TraceLog("P3 PAYOUT:" + _gameState.GetPayoutForPlayer(3) + " SCORE:" + _gameState.GetScoreForPlayer(3));
    }

    public void FlipEnemyCards()
    {
        // Turns both opponents' hands face up.
        _CardController.FlipHand(2, true, false);
        _CardController.FlipHand(3, true, false);
    }
}
