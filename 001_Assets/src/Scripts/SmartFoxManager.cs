/*
 * Connects the game client to a SmartFox server through the Sfs2X API. Public calls such as
 * DataOperation, GameOperation and FetchLobbyData build SFSObject requests and send them as
 * extension requests, and OnOperationResponse routes each reply by its command string to handlers
 * that unpack it. Catalog and user data go into the GameDataManager and UserDataManager
 * singletons, while table state is decoded in place into one shared GameState. Results reach
 * callers through three single-listener events for server, data and game operations, and played
 * actions carry sequence numbers that the server acknowledges before later ones are released.
 * LinkExternalManagers and FetchLobbyData must run first, because the populators use the linked
 * managers and only FetchLobbyData creates the GameState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Util;
using Sfs2X.Logging;
using JalraNix;
using JalraNix.Entities;
using JalraNix.Utilities;
using JalraNix.Addons;
using JalraNix.Addons.TongitsWarsApi;

/// <summary>
/// Uses the peer connection members it inherits (_sfsPeer, _HostLobby, JoinRoom, TraceLog) and
/// overrides the inherited event hooks; everything game-specific in the protocol is built on top of
/// them here.
/// </summary>
public class SmartFoxManager : SmartFoxPeerBase
{
    #region Main Routines

    ///////////////////////////////////////////////////////////////////////////////////////////////
    // PRIVATE VARIABLES
    ///////////////////////////////////////////////////////////////////////////////////////////////

    private static SmartFoxManager _instance = null;
    /// <summary>
    /// Number of end-game polls that pass without the acknowledgement catching up before
    /// CoProcessEndGame resends the unacknowledged buffered actions; with _PollingInterval at 0.4 s
    /// a resend happens about every 1.2 s (3 × 0.4).
    /// </summary>
    private const int ACTION_RETRY = 3;

    /// <summary>
    /// Single table snapshot created once by InitServerGameState and overwritten field by field by
    /// DeserializeGameState whenever a reply carries DGS; GetServerGameState hands out this same
    /// object, so holders always see the latest decode.
    /// </summary>
    private GameState _gameState;
    /// <summary>
    /// Guards InitServerGameState so repeated lobby fetches keep the existing GameState instance
    /// instead of replacing it.
    /// </summary>
    private bool _gameStateInitialized = false;
    /// <summary>
    /// Picks the extension name in SendGameOperation (OBG when true, OPG when false), lets played
    /// actions skip the ordering buffer, and makes received battle actions advance _lastActionSeq.
    /// </summary>
    private bool _isMultiplayer = false;
    /// <summary>
    /// This client's server seat, 1 to 3, used by TranslatePlayerId and RotatePlayerId; it stays 0
    /// until a load sets it to 1 or a decoded game state sets the real seat.
    /// </summary>
    private int _seatId = 0;
    /// <summary>
    /// Sequence number of the first action in the latest batch given to QueueGameActions;
    /// CoProcessEndGame waits until _lastActionSeq reaches it.
    /// </summary>
    private int _nextActionSeq = 0;
    /// <summary>
    /// Highest sequence acknowledged so far, taken from XAC in GPG replies or, in multiplayer, from
    /// received battle actions; ResetActionBuffer puts it back to 0.
    /// </summary>
    private int _lastActionSeq = 0;
    /// <summary>
    /// Counts end-game polls since the last resend and returns to 0 whenever it reaches
    /// ACTION_RETRY.
    /// </summary>
    private int _actionRetries = 0;
    /// <summary>
    /// Profile, achievements and items filled by a GUD reply, kept apart from the profile that
    /// UserDataManager holds for the logged-in user.
    /// </summary>
    private UserProfile _userProfile;
    private List<UserAchievement> _userAchievements;
    private List<UserItem> _userItems;
    /// <summary>
    /// Actions that arrived before their predecessor was acknowledged, held until the acknowledged
    /// sequence catches up with them.
    /// </summary>
    private List<GameAction> _gameActionBuffer;
    /// <summary>
    /// Actions decoded from the latest GBA message; the list is cleared and refilled each time one
    /// arrives.
    /// </summary>
    private List<GameAction> _battleActions;
    /// <summary>
    /// Moment the GLD request was sent, used by OnGetLobbyData to measure the round trip.
    /// </summary>
    private DateTime _startDate;
    /// <summary>
    /// Lobby round trip in milliseconds; stored on the server by OpSetNetworkLatency and also sent
    /// as GNL with create and auto-join requests.
    /// </summary>
    private int _networkLatency = 0;
    private GameDataManager _gameDataManager;
    private UserDataManager _userDataManager;
    private TongitsWarsApiManager _tongitsWarsApi;
    /// <summary>
    /// Each of these events has at most one listener at a time, installed through the matching
    /// Set...Callback method.
    /// </summary>
    private ServerResponseEvent _onServerOperation = new ServerResponseEvent();
    private ServerResponseEvent _onDataOperation = new ServerResponseEvent();
    private ServerResponseEvent _onGameOperation = new ServerResponseEvent();
    /// <summary>
    /// Seconds between polls of the action buffer and of the end-game acknowledgement; as a public
    /// field it can be tuned in the Unity inspector.
    /// </summary>
    public float _PollingInterval = 0.4f;

    //Set seat order for three player table
    private int[] _playerPos = { 0, 1, 2, 3, 1, 2 };

    /// <summary>
    /// Lazy singleton: returns _instance if set, otherwise finds an existing component in the
    /// scene, otherwise creates a new GameObject carrying one; adding the component runs its Awake,
    /// which registers it as _instance.
    /// </summary>
    public static SmartFoxManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SmartFoxManager>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(SmartFoxManager).Name).AddComponent<SmartFoxManager>();
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // A second instance destroys its own GameObject, so only the first survives; the first is
        // kept across scene loads by DontDestroyOnLoad.
        if (_instance && _instance != this)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // Replaces the three events built by the field initializers with new ones, so callbacks
        // must be registered after Awake has run.
        InitManagerData();
    }

    /// <summary>
    /// Initialize all global objects
    /// </summary>
    private void InitManagerData()
    {
        _onServerOperation = new ServerResponseEvent();
        _onDataOperation = new ServerResponseEvent();
        _onGameOperation = new ServerResponseEvent();
        _userProfile = new UserProfile();
        _userAchievements = new List<UserAchievement>();
        _userItems = new List<UserItem>();
        _gameActionBuffer = new List<GameAction>();
        _battleActions = new List<GameAction>();
        // FacebookBuddies has to be a list before OpGetLobbyData reads its Count, which is why it
        // is created here.
        FacebookBuddies = new List<string>();
    }
    
    /// <summary>
    /// Link the external singleton managers
    /// </summary>
    public void LinkExternalManagers()
    {
        // Each manager is linked once and then reused; the Populate methods, PopulateUserProfile
        // and DeserializeGameSettings dereference these fields, so this must run before any lobby
        // or game reply is handled.
        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }

        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
        }

        if (_tongitsWarsApi == null)
        {
            _tongitsWarsApi = TongitsWarsApiManager.Instance;
        }
    }

    /// <summary>
    /// Set accessor to server operation response
    /// </summary>
    /// <param name="onServerOperation"></param>
    public void SetServerOperationCallback(UnityAction<ServerResponseData> onServerOperation)
    {
        // A null callback is ignored and the previous listener stays; otherwise all old listeners
        // are removed first so exactly one receives server events.
        if (onServerOperation != null)
        {
            _onServerOperation.RemoveAllListeners();
            _onServerOperation.AddListener(onServerOperation);
        }
    }

    /// <summary>
    /// Set accessor to data operation response
    /// </summary>
    /// <param name="onDataOperation"></param>
    public void SetDataOperationCallback(UnityAction<ServerResponseData> onDataOperation)
    {
        // Same single-listener rule as SetServerOperationCallback, for replies routed through
        // OnDataOperation.
        if (onDataOperation != null)
        {
            _onDataOperation.RemoveAllListeners();
            _onDataOperation.AddListener(onDataOperation);
        }
    }

    /// <summary>
    /// Set accessor to game operation response
    /// </summary>
    /// <param name="onGameOperation"></param>
    public void SetGameOperationCallback(UnityAction<ServerResponseData> onGameOperation)
    {
        // Same single-listener rule, for replies routed through OnGameOperation.
        if (onGameOperation != null)
        {
            _onGameOperation.RemoveAllListeners();
            _onGameOperation.AddListener(onGameOperation);
        }
    }

    /// <summary>
    /// Execute a data operation
    /// </summary>
    /// <param name="opCode"></param>
    /// <param name="opType"></param>
    /// <param name="opData"></param>
    /// <param name="opValue"></param>
    public void DataOperation(DataOperationCodes opCode, string opType, string opData, string opValue = "")
    {
        // Any request with a null or empty opData is dropped silently, so no data callback follows
        // it; replies to sent requests arrive later through OnDataOperation.
        switch (opCode)
        {
            case DataOperationCodes.GET_USER_DATA:
                if (!string.IsNullOrEmpty(opData))
                    OpFetchUserData(opData);
                break;

            case DataOperationCodes.GET_USER_NOTIFICATIONS:
                if (!string.IsNullOrEmpty(opData))
                    OpFetchUserNotifications(opData);
                break;

            // opType "GIFT" sends the code as a gift voucher under VGC; every other opType,
            // including an empty one, sends it as a promo voucher under VPC.
            case DataOperationCodes.PROCESS_VOUCHER:
                if (!string.IsNullOrEmpty(opData))
                    OpProcessVoucher(opData, opType == "GIFT" ? false : true);
                break;

            // opData and opValue are parsed with Convert.ToInt32, so both must hold integer text;
            // the default empty opValue would make it throw a FormatException.
            case DataOperationCodes.SUBMIT_ORDER:
                if (!string.IsNullOrEmpty(opData))
                    OpSubmitOrder(Convert.ToInt32(opData), Convert.ToInt32(opValue));
                break;

            case DataOperationCodes.PROCESS_ORDER:
                // Only opType "1" marks the order as a quick buy. A QUICK_BUY_SUCCESS reply (5312)
                // is not OPERATION_SUCCESS (5000), so ProcesseOrderResponseData skips its
                // success-only fields for it.
                if (!string.IsNullOrEmpty(opData))
                    OpProcessOrder(Convert.ToInt32(opData), Convert.ToInt32(opValue), opType == "1" ? true : false);
                break;

            // opData becomes the order id, opType is sent as the store name and opValue as the
            // external id.
            case DataOperationCodes.FULFILL_ORDER:
                if (!string.IsNullOrEmpty(opData))
                    OpFulfillOrder(Convert.ToInt32(opData), opType, opValue);
                break;
        };
    }

    /// <summary>
    /// Dispatches table requests. Create and join paths clear IsBattleReady so a stale GBY is not
    /// answered, and the start, load, continue and join paths reset the action buffer so sequence
    /// tracking restarts at 0 for the new table. Replies come back through OnGameOperation.
    /// </summary>
    public void GameOperation(GameOperationCodes opCode, bool isMultiplayer, List<GameAction> gameActions = null, GameSettings gameSettings = null, int battleData = 0, int eventId = 0)
    {
        switch (opCode)
        {
            case GameOperationCodes.CREATE_GAME:
                // Needs the GameState created by FetchLobbyData; OpCreateGame serializes these
                // settings from there and derives _isMultiplayer from them, overriding the
                // isMultiplayer argument.
                _gameState.GameSetting = gameSettings;
                IsBattleReady = false;
                OpCreateGame();
                break;

            case GameOperationCodes.START_GAME:
                _isMultiplayer = isMultiplayer;
                ResetActionBuffer();
                OpStartGame();
                break;

            case GameOperationCodes.PLAY_GAME:
                // A null list is ignored; ordering against acknowledgements is handled by
                // QueueGameActions.
                if (gameActions != null)
                    QueueGameActions(isMultiplayer, gameActions);
                break;

            case GameOperationCodes.LOAD_GAME:
                _isMultiplayer = isMultiplayer;
                // Seat 1 is assumed until the reply's game state names the real seat, so player
                // ids pass through TranslatePlayerId unchanged meanwhile; gameSettings must be
                // non-null here because its GameMode is read.
                _seatId = 1;
                ResetActionBuffer();
                OpLoadGame(gameSettings.GameMode);
                break;

            case GameOperationCodes.LOAD_VERSUS:
                _isMultiplayer = isMultiplayer;
                _seatId = 1;
                ResetActionBuffer();
                OpLoadVersus();
                break;

            case GameOperationCodes.JOIN_VERSUS:
                _isMultiplayer = isMultiplayer;
                IsBattleReady = false;
                ResetActionBuffer();
                OpJoinVersus(battleData, eventId);
                break;

            case GameOperationCodes.CONTINUE_GAME:
                ResetActionBuffer();
                OpContinueGame();
                break;

            case GameOperationCodes.PROCESS_GAME:
                // Starting by name lets CoProcessEndGame restart itself and stop the buffer
                // coroutine by name, since StopCoroutine(string) only finds coroutines started
                // with a string.
                StartCoroutine("CoProcessEndGame");
                break;

            case GameOperationCodes.JOIN_GAME:
                _isMultiplayer = isMultiplayer;
                IsBattleReady = false;
                ResetActionBuffer();
                OpJoinGame();
                break;

            case GameOperationCodes.AUTO_JOIN:
                _isMultiplayer = isMultiplayer;
                IsBattleReady = false;
                ResetActionBuffer();
                OpAutoJoinGame(battleData);
                break;

            case GameOperationCodes.RESERVE_PRIVATE:
                // Reserving changes neither _isMultiplayer nor the buffer and always goes to the
                // OBG extension.
                OpReservePrivateGame(battleData);
                break;

            case GameOperationCodes.JOIN_PRIVATE:
                _isMultiplayer = isMultiplayer;
                IsBattleReady = false;
                ResetActionBuffer();
                OpJoinPrivateGame(battleData);
                break;

            case GameOperationCodes.BATTLE_ACK:
                _isMultiplayer = isMultiplayer;
                // battleData carries the lock-step tick being acknowledged, sent as GBT.
                OpBattleAcknowledge(battleData);
                break;

            case GameOperationCodes.BATTLE_DONE:
                _isMultiplayer = isMultiplayer;
                OpBattleDone();
                break;

            case GameOperationCodes.NPC_MARK:
                // battleData carries the player number, sent as GP1 through SendGameOperation.
                OpMarkNPC(battleData);
                break;
        }
    }

    /// <summary>
    /// After this reset a batch starting at sequence 1 is relayed immediately, since 1 - 0 == 1.
    /// </summary>
    private void ResetActionBuffer()
    {
        _lastActionSeq = 0;
        _gameActionBuffer.Clear();
        TraceLog("GAME ACTION BUFFER CLEARED!");
    }

    /// <summary>
    /// Sends a batch at once when its first sequence directly follows the last acknowledged one,
    /// and always in multiplayer; otherwise buffers it and polls. Example: last ack 4, a batch
    /// starting at 5 goes out now, a batch starting at 7 waits until the ack reaches 6.
    /// </summary>
    private void QueueGameActions(bool isMultiplayer, List<GameAction> gameActions)
    {
        if (gameActions.Count > 0)
        {
            // Only the first action's sequence is kept, so each new batch overwrites it and
            // CoProcessEndGame waits on the newest batch's first action.
            _nextActionSeq = gameActions[0].ActionSeq;
            
            if (_nextActionSeq - _lastActionSeq == 1 || isMultiplayer)
            {
                TraceLog("RELAY ACTIONS:" + gameActions.Count.ToString());
                OpPlayGame(gameActions);
            }
            else
            {
                TraceLog("QUEUE ACTIONS:" + gameActions.Count.ToString() + " TOTAL QUEUE:" + _gameActionBuffer.Count.ToString());
                _gameActionBuffer.AddRange(gameActions);
                // Every buffered batch starts its own polling coroutine, which repeats until the
                // buffer is sent or emptied.
                StartCoroutine("CoProcessGameActionBuffer");
            }

            TraceLog("ACTION QUEUE : LAST SEQ=" + _lastActionSeq.ToString() + " NEXT SEQ=" + _nextActionSeq.ToString());
        }
        else
        {
            TraceLog("ACTION QUEUE : EMPTY ACTION LIST");
        }
    }

    /// <summary>
    /// Checks for next actions in queue and acknowledge them if last ACK is previous to the first action of queue
    /// </summary>
    /// <returns></returns>
    private IEnumerator CoProcessGameActionBuffer()
    {
        // Waits one polling interval first so a GPG reply has time to raise _lastActionSeq.
        yield return new WaitForSeconds(_PollingInterval);

        if (_gameActionBuffer.Count > 0)
        {
            List<GameAction> gameActions = new List<GameAction>();

            // Drops acknowledged actions and sends the rest together only when the first kept
            // entry, in buffer order, is exactly one past the last ack. Example: buffer [7, 8]
            // with ack 6 sends both; with ack 5 it polls again; with ack 8 nothing is left and the
            // buffer is cleared.
            foreach (GameAction ga in _gameActionBuffer)
            {
                //Remove ACK actions
                if (ga.ActionSeq > _lastActionSeq)
                    gameActions.Add(ga);
            }

            if (gameActions.Count > 0)
            {
                if (gameActions[0].ActionSeq - _lastActionSeq == 1)
                {
                    // Cleared before sending, so once sent these actions are no longer held in the
                    // buffer for CoProcessEndGame to resend.
                    _gameActionBuffer.Clear();
                    OpPlayGame(gameActions);
                }
                else
                {
                    // Schedules a new poll instead of looping inside this coroutine, keeping the
                    // name usable by StopCoroutine.
                    StartCoroutine("CoProcessGameActionBuffer");
                }
            }
            else
            {
                _gameActionBuffer.Clear();
            }
        }
    }

    private IEnumerator CoProcessEndGame()
    {
        // Polls until the acknowledgement reaches _nextActionSeq, and only then asks the server to
        // process the end of the game.
        yield return new WaitForSeconds(_PollingInterval);

        if (_lastActionSeq >= _nextActionSeq)
        {
            // Stops any pending buffer poll by name so buffered actions are not sent after the end
            // request.
            StopCoroutine("CoProcessGameActionBuffer");
            TraceLog("OPERATION : PROCESS END GAME");
            OpProcessGame();
        }
        else
        {
            TraceLog("WAITING FOR ACKNOWLEDGE... TOTAL QUEUE:" + _gameActionBuffer.Count.ToString()); 
            // Every ACTION_RETRY waits, actions newer than the last ack are resent from
            // _gameActionBuffer; batches relayed directly were never buffered, so the resend
            // carries only actions still held there. Example: ack 5, buffer [6, 7], third wait
            // resends 6 and 7.
            _actionRetries++;

            if (_actionRetries >= ACTION_RETRY)
            {
                //Reset counter
                _actionRetries = 0;

                //Previous action missing ack found, relay all missing actions
                List<GameAction> queuedActions = new List<GameAction>();

                foreach (GameAction ga in _gameActionBuffer)
                {
                    //Take only actions greater than latest acknowledged action
                    if (ga.ActionSeq > _lastActionSeq)
                        queuedActions.Add(ga);
                }

                OpPlayGame(queuedActions);
            }

            // Repeats until the acknowledgement catches up with _nextActionSeq.
            StartCoroutine("CoProcessEndGame");
        }
    }

    /// <summary>
    /// Creates GameState once, then requests lobby data directly if already in the lobby room or
    /// joins it first, in which case OnRoomJoin sends the request.
    /// </summary>
    public void FetchLobbyData()
    {
        InitServerGameState();
        TryJoinLobby();
    }

    public void ProcessNotification(int uniqueId)
    {
        OpProcessNotification(uniqueId);
    }

    public void ProcessBonus(int uniqueId)
    {
        OpProcessBonus(uniqueId);
    }

    public void BannerResponse(int bannerId, bool isClicked, bool isRewardedVideo)
    {
        OpBannerResponse(bannerId, isClicked, isRewardedVideo);
    }

    public void MessageResponse(int messageId, string response = "")
    {
        OpMessageResponse(messageId, response);
    }

    public void SendMessage(int messageType, int recipientId, int referenceId = 0, string message = "")
    {
        OpSendMessage(messageType, recipientId, referenceId, message);
    }

    public void SendInvitation(List<string> invitees)
    {
        OpSendInvitation(invitees);
    }

    public void SendGameInvitation(string buddyId, int invitationType, int battleId, int betId)
    {
        OpSendGameInvitation(buddyId, invitationType, battleId, betId);
    }

    /// <summary>
    /// Feature to broadcast message in lobby space
    /// </summary>
    /// <param name="senderName"></param>
    /// <param name="senderAvatar"></param>
    /// <param name="message"></param>
    public void SendPublicMessage(string senderName, string senderAvatar, string message)
    {
        OpSendPublicMessage(senderName, senderAvatar, message);
    }

    public void LeaveBattleGame()
    {
        OpLeaveBattle();
    }

    public int GetLastJoinedRoomId()
    {
        // Reads the peer's LastJoinedRoom, which must be non-null, so call this only after a room
        // has been joined.
        return _sfsPeer.LastJoinedRoom.Id;
    }

    public GameState GetServerGameState()
    {
        // Returns the live shared GameState, which later replies overwrite in place.
        return _gameState;
    }

    public UserProfile GetUserProfile()
    {
        // Returns the profile filled by the last GUD reply, not the logged-in user's profile held
        // by UserDataManager.
        return _userProfile;
    }

    public List<UserAchievement> GetUserAchievements()
    {
        return _userAchievements;
    }

    public List<UserItem> GetUserItems()
    {
        return _userItems;
    }

    public List<GameAction> GetBattleActions()
    {
        // The returned list is cleared and refilled by the next GBA message, so copy it if the
        // actions must outlive that.
        return _battleActions;
    }

    public int GetSeatId()
    {
        return _seatId;
    }

    /// <summary>
    /// Gates the reply to GBY: OpBattleReady is sent only while this is true, and create and join
    /// operations reset it to false.
    /// </summary>
    public bool IsBattleReady
    {
        get;
        set;
    }

    /// <summary>
    /// Names sent as DUF with the lobby request; when the list is empty DUF is sent as null.
    /// </summary>
    public List<string> FacebookBuddies
    {
        get;
        set;
    }

    #endregion

    #region User Defined Routines

    /// <summary>
    /// Event Handler OnConnection
    /// </summary>
    override protected void OnConnection(BaseEvent evt)
    {
        // Connection events carry no payload; listeners tell them apart by EventCode alone.
        _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.CONNECTION, ResultCode = ServerResultCodes.OPERATION_SUCCESS });
    }

    /// <summary>
    /// Event Handler OnConnectionError
    /// </summary>
    override protected void OnConnectionError(BaseEvent evt)
    {
        // Reported with the ENTER_LOBBY code and a failure result, the same pair that OnLoginError
        // and OnGetLobbyData use for their failures.
        _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.ENTER_LOBBY, ResultCode = ServerResultCodes.OPERATION_FAILURE });
    }

    /// <summary>
    /// Event Handler OnConnectionLost
    /// </summary>
    override protected void OnConnectionLost(BaseEvent evt)
    {
        _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.DISCONNECTION, ResultCode = ServerResultCodes.OPERATION_SUCCESS });
    }

    /// <summary>
    /// Event Handler OnLogin
    /// </summary>
    override protected void OnLogin(BaseEvent evt)
    {
        // evt may be null here and the success callback still fires; the LDI value is read only
        // for the log line.
        if (evt != null)
        {
            User user = (User)evt.Params["user"];
            ISFSObject dataObj = (SFSObject)evt.Params["data"];

            TraceLog("Logged in as " + user.Name + " ID:" + user.Id.ToString() +
                " UDID:" + dataObj.GetUtfString("LDI"));
        }

        _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.LOGIN, ResultCode = ServerResultCodes.OPERATION_SUCCESS });
    }

    /// <summary>
    /// Event Handler OnLoginError
    /// </summary>
    override protected void OnLoginError(BaseEvent evt)
    {
        // Server error code "10" is reported as WRONG_CLIENT_VERSION; every other login error
        // becomes an ENTER_LOBBY failure.
        if (evt.Params["errorCode"].ToString() == "10")
        {
            _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.WRONG_CLIENT_VERSION, ResultCode = ServerResultCodes.OPERATION_FAILURE });
        }
        else
        {
            _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.ENTER_LOBBY, ResultCode = ServerResultCodes.OPERATION_FAILURE });
        }
    }

    override protected void OnDebugTrace(string traceMessage)
    {
        TraceLog(traceMessage);
    }

    override protected void OnRoomJoin(BaseEvent evt)
    {
        Sfs2X.Entities.Room joinedRoom = (Sfs2X.Entities.Room)evt.Params["room"];

        // Only joining the lobby room triggers the lobby data request; other room joins are
        // ignored here.
        if (joinedRoom.Name == _HostLobby)
        {
            OpGetLobbyData();
        }
    }

    /// <summary>
    /// Event Handler OnUserCountChange
    /// </summary>
    override protected void OnUserCountChange(BaseEvent evt)
    {
        TraceLog("User Count Changed");
    }

    /// <summary>
    /// Event Handler OnBuddyListInit
    /// </summary>
    override protected void OnBuddyListInit(BaseEvent evt)
    {
        // Each buddy name is parsed as an integer and used as a UserBuddies key, so names must be
        // numeric text; buddies without a matching stored entry are skipped and no callback is
        // raised.
        if (evt.Params.Contains("buddyList"))
        {
            DataManager<int, UserBuddy> userBuddies = _userDataManager.UserBuddies;
            List<Buddy> bl_buddies = (List<Buddy>)evt.Params["buddyList"];

            foreach (Buddy b in bl_buddies)
            {
                UserBuddy userBuddy = userBuddies.GetData(Convert.ToInt32(b.Name));

                if (userBuddy != null)
                {
                    userBuddy.IsOnline = b.IsOnline;
                }
            }
        }
    }

    /// <summary>
    /// Event Handler OnBuddyOnlineStateUpdate
    /// </summary>
    override protected void OnBuddyOnlineStateUpdate(BaseEvent evt)
    {
        // Updates about this client itself are skipped; a stored buddy matches when its BuddyId as
        // text equals the buddy's name.
        bool isItMe = (bool)evt.Params["isItMe"];

        if (!isItMe && evt.Params.Contains("buddy"))
        {
            Buddy collocutor = (Buddy)evt.Params["buddy"];

            foreach (UserBuddy ub in _userDataManager.UserBuddies.GetDataList(1))
            {
                if (ub.BuddyId.ToString() == collocutor.Name)
                {
                    ub.IsOnline = collocutor.IsOnline;
                }
            }

            _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.BUDDY_ONLINE_STATE_UPDATE, ResultCode = ServerResultCodes.OPERATION_SUCCESS });
        }
    }

    /// <summary>
    /// Event Handler OnBuddyMessage
    /// </summary>
    override protected void OnBuddyMessage(BaseEvent evt)
    {
        // GP1 to GP3 are the same keys OpSendGameInvitation writes, and OpStatus carries the
        // sender's buddy name.
        bool isItMe = (bool)evt.Params["isItMe"];

        if (!isItMe && evt.Params.Contains("data"))
        {
            SFSObject soData = (SFSObject)evt.Params["data"];
            Buddy collocutor = (Buddy)evt.Params["buddy"];

            _onServerOperation.Invoke(new ServerResponseData
            {
                EventCode = ServerEventCodes.BUDDY_MESSAGE,
                ResultCode = ServerResultCodes.OPERATION_SUCCESS,
                OpType = soData.GetInt("GP1").ToString(), //Invitation Type
                OpData = soData.GetInt("GP2").ToString(), //Battle Id
                OpValue = soData.GetInt("GP3").ToString(), //Bet Id
                OpStatus = collocutor.Name, //Inviter
            });
        }
    }

    /// <summary>
    /// Event Handler OnPublicMessage
    /// </summary>
    override protected void OnPublicMessage(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];
        // Reference comparison with this client's own user object; the result reaches listeners as
        // OpStatus through NumberUtils.BoolToInt.
        bool isItMe = (sender == _sfsPeer.MySelf);
        SFSObject soData = (SFSObject)evt.Params["data"];

        // MSI and MSN are the keys OpSendPublicMessage writes, and the chat text arrives in
        // OpValue; a message without data raises no callback.
        if (soData != null)
        {
            _onServerOperation.Invoke(new ServerResponseData
            {
                EventCode = ServerEventCodes.PUBLIC_MESSAGE,
                ResultCode = ServerResultCodes.OPERATION_SUCCESS,
                OpType = soData.GetUtfString("MSI"),
                OpData = soData.GetUtfString("MSN"),
                OpValue = (string)evt.Params["message"],
                OpStatus = NumberUtils.BoolToInt(isItMe).ToString(),
            });
        }
    }

    /// <summary>
    /// Event Handler OnOperationResponse
    /// </summary>
    override protected void OnOperationResponse(BaseEvent evt)
    {
        // Routes each extension reply by its cmd string; commands not listed are only logged.
        ISFSObject responseObj = (ISFSObject)evt.Params["params"];
        string opCode = (string)evt.Params["cmd"];

        switch (opCode)
        {
            case "GLD":
                OnGetLobbyData(responseObj);
                break;

            case "ZSM":
                OnSystemMaintenance();
                break;

            case "ZFD":
                OnForceDisconnect();
                break;

            case "GUD":
            case "GUN":
            case "GPV":
            case "GSO":
            case "GPO":
            case "GFO":
            case "GSM":
                OnDataOperation(opCode, responseObj);
                break;

            case "GCG":
            case "GSG":
            case "GPG":
            case "GLG":
            case "GNG":
            case "GLV":
            case "GJV":
                OnGameOperation(opCode, responseObj);
                break;

            case "GEG":
                // A GEG reply that carries DUP refreshes the UserDataManager profile and several
                // user and jackpot lists before the game callback runs.
                if (!responseObj.IsNull("DUP"))
                {
                    PopulateUserProfile(responseObj.GetSFSObject("DUP"), _userDataManager.GetUserProfile());
                    PopulateUserAchievements(responseObj.GetSFSArray("DUA"));
                    PopulateUserNotifications(responseObj.GetSFSArray("DUN"));
                    PopulateUserBonuses(responseObj.GetSFSArray("DUB"));
                    PopulateGameJackpots(responseObj.GetSFSArray("DGJ"));
                    PopulateGameLuckyAces(responseObj.GetSFSArray("DLA"));
                    PopulateGameGrandTongits(responseObj.GetSFSArray("DGT"));
                }

                OnGameOperation(opCode, responseObj);
                break;

            case "GJG":
            case "GJP":
            case "GAJ":
            case "GRP":
            case "GBW":
            case "GBS":
            case "GBC":
            case "GBA":
            case "GBD":
            case "GBN":
            case "GBF":
                OnGameOperation(opCode, responseObj);
                break;

            case "GBY":
                // GBY is answered only while IsBattleReady is true; otherwise nothing is sent
                // back.
                if (IsBattleReady)
                {
                    TraceLog("SEND BATTLE READY");
                    OpBattleReady();
                }
                break;

            default:
                TraceLog("Unhandled Server Operation: " + opCode);
                break;
        }
    }

    private bool IsOperationSuccessful(ISFSObject soResponse)
    {
        // True only when OPR equals OPERATION_SUCCESS (5000); other codes, QUICK_BUY_SUCCESS
        // (5312) among them, count as failure here.
        return (soResponse.GetInt("OPR") == (int)ServerResultCodes.OPERATION_SUCCESS);
    }

    #region handling Data Operation Response

    /// <summary>
    /// Wrapper for data operations
    /// </summary>
    /// <param name="opCode"></param>
    /// <param name="soResponse"></param>
    private void OnDataOperation(string opCode, ISFSObject soResponse)
    {
        bool isSuccessful = IsOperationSuccessful(soResponse);
        // ResultCode copies OPR as is, so listeners also see specific codes such as
        // INVALID_VOUCHER_CODE.
        ServerResponseData responseData = new ServerResponseData { ResultCode = (ServerResultCodes)soResponse.GetInt("OPR") };

        TraceLog("Data Operation: " + opCode + " Result: " + responseData.ResultCode);

        switch (opCode)
        {
            case "GUD":
                // GUD and GUN replies lacking their data key produce no callback at all.
                if (!soResponse.IsNull("DUP"))
                {
                    // Passing a list switches PopulateUserAchievements and PopulateUserItems to
                    // fill this manager's own fields instead of UserDataManager.
                    PopulateUserProfile(soResponse.GetSFSObject("DUP"), _userProfile);
                    PopulateUserAchievements(soResponse.GetSFSArray("DUA"), _userAchievements);
                    PopulateUserItems(soResponse.GetSFSArray("DUI"), _userItems);
                    responseData.DataOperationCode = DataOperationCodes.GET_USER_DATA;
                    _onDataOperation.Invoke(responseData);
                }
                break;

            case "GUN":
                if (!soResponse.IsNull("DUN"))
                {
                    PopulateUserNotifications(soResponse.GetSFSArray("DUN"));
                    responseData.DataOperationCode = DataOperationCodes.GET_USER_NOTIFICATIONS;
                    _onDataOperation.Invoke(responseData);
                }
                break;

            case "GPV":
                // GPV always calls back; the notification list is refreshed only on success.
                if (isSuccessful)
                    PopulateUserNotifications(soResponse.GetSFSArray("DUN"));

                responseData.DataOperationCode = DataOperationCodes.PROCESS_VOUCHER;
                _onDataOperation.Invoke(responseData);
                break;

            case "GSO":
            case "GPO":
            case "GFO":
                // Order replies always call back, with the extra fields filled only on success.
                ProcesseOrderResponseData(soResponse, responseData, opCode, isSuccessful);
                _onDataOperation.Invoke(responseData);
                break;

            case "GSM":
                responseData.DataOperationCode = DataOperationCodes.SEND_MESSAGE;
                // Message type and reference id are handed back as text in OpType and OpData.
                responseData.OpType = soResponse.GetInt("MMT").ToString();
                responseData.OpData = soResponse.GetInt("MRI").ToString();
                _onDataOperation.Invoke(responseData);
                break;

            default:
                TraceLog("Unhandled Data Operation Event: OP_CODE=" + opCode);
                break;
        }
    }

    /// <summary>
    /// Copies optional reply fields into responseData only on success, then picks the operation
    /// code from opCode. GP1 and GP3 both write OpValue, so GP3 wins when both are present; GP2
    /// lands in OpType as BoolToInt text.
    /// </summary>
    private void ProcesseOrderResponseData(ISFSObject soResponse, ServerResponseData responseData, string opCode, bool isSuccessful)
    {
        if (isSuccessful)
        {
            if (!soResponse.IsNull("DUN"))
                PopulateUserNotifications(soResponse.GetSFSArray("DUN"));
            if (!soResponse.IsNull("DUO"))
                PopulateUserOrders(soResponse.GetSFSArray("DUO"));
            if (!soResponse.IsNull("PPI"))
                responseData.OpData = soResponse.GetInt("PPI").ToString();
            if (!soResponse.IsNull("GP1"))
                responseData.OpValue = soResponse.GetInt("GP1").ToString();
            if (!soResponse.IsNull("GP2"))
                responseData.OpType = NumberUtils.BoolToInt(soResponse.GetBool("GP2")).ToString();
            if (!soResponse.IsNull("GP3"))
                responseData.OpValue = soResponse.GetUtfString("GP3");
        }

        switch (opCode)
        {
            case "GFO":
                responseData.DataOperationCode = DataOperationCodes.FULFILL_ORDER;
                break;

            case "GSO":
                responseData.DataOperationCode = DataOperationCodes.SUBMIT_ORDER;
                break;

            // GPO, and any other code reaching here, maps to PROCESS_ORDER.
            default:
                responseData.DataOperationCode = DataOperationCodes.PROCESS_ORDER;
                break;
        }
    }

    #endregion

    #region handling Game Operation Response

    /// <summary>
    /// Warper for GAME operations
    /// </summary>
    /// <param name="opCode"></param>
    /// <param name="soResponse"></param>
    private void OnGameOperation(string opCode, ISFSObject soResponse)
    {
        // ResultCode starts at DEFAULT and each case sets it.
        ServerResponseData responseData = new ServerResponseData();
        bool isSuccessful = false;

        TraceLog("Game Operation: " + opCode + " Result: " + ((ServerResultCodes)soResponse.GetInt("OPR")).ToString());

        //Unpack server gamestate when returned
        if (!soResponse.IsNull("DGS"))
        {
            // Decoded before the switch so every listener below sees the updated GameState;
            // JsonUtility only turns it into text for the log.
            DeserializeGameState(soResponse.GetSFSObject("DGS"));
            TraceLog("Server GameState received - " + JsonUtility.ToJson(_gameState));
        }

        switch (opCode)
        {
            case "GCG":
                // Create counts as successful whenever a game state came back, whatever OPR says.
                if (!soResponse.IsNull("DGS"))
                    responseData.ResultCode = ServerResultCodes.OPERATION_SUCCESS;
                else
                    responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");

                responseData.GameOperationCode = GameOperationCodes.CREATE_GAME;

                _onGameOperation.Invoke(responseData);
                break;

            case "GSG":
                responseData.GameOperationCode = GameOperationCodes.START_GAME;
                // Start is always reported as success without reading OPR.
                responseData.ResultCode = ServerResultCodes.OPERATION_SUCCESS;
                _onGameOperation.Invoke(responseData);
                break;

            case "GLG":
                responseData.GameOperationCode = GameOperationCodes.LOAD_GAME;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);
                break;

            case "GLV":
                responseData.GameOperationCode = GameOperationCodes.LOAD_VERSUS;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);
                break;

            case "GJV":
                responseData.GameOperationCode = GameOperationCodes.JOIN_VERSUS;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);
                break;

            case "GNG":
            case "GBC":
                responseData.GameOperationCode = GameOperationCodes.CONTINUE_GAME;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);
                break;

            case "GEG":
                responseData.GameOperationCode = GameOperationCodes.PROCESS_GAME;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");

                // Multiplayer end replies also pass the GBT tick in OpValue.
                if (_isMultiplayer)
                    responseData.OpValue = soResponse.GetInt("GBT").ToString();

                TraceLog("PROCESS GAME received! ResultCode=" + responseData.ResultCode.ToString());

                _onGameOperation.Invoke(responseData);
                break;

            case "GPG":
                isSuccessful = IsOperationSuccessful(soResponse);

                if (isSuccessful)
                {
                    // XAC is the acknowledged sequence; only a positive value above the current
                    // one moves _lastActionSeq, so late or repeated replies never lower it.
                    // Example: ack 5, then a late ack 4 leaves 5.
                    int actionAck = soResponse.GetInt("XAC");

                    if (actionAck > 0 && (actionAck > _lastActionSeq))
                    {
                        _lastActionSeq = actionAck;
                        TraceLog("PLAY GAME : ACKNOWLEDGE : SERVER SEQ=" + _lastActionSeq.ToString() + ", LOCAL SEQ=" + _nextActionSeq.ToString());
                    }
                }

                responseData.GameOperationCode = GameOperationCodes.PLAY_GAME;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);

                break;

            case "GJG":
                responseData.GameOperationCode = GameOperationCodes.JOIN_GAME;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);
                break;

            case "GRP":
                responseData.GameOperationCode = GameOperationCodes.RESERVE_PRIVATE;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);
                break;

            case "GJP":
                responseData.GameOperationCode = GameOperationCodes.JOIN_PRIVATE;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);
                break;

            case "GAJ":
                responseData.GameOperationCode = GameOperationCodes.AUTO_JOIN;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                _onGameOperation.Invoke(responseData);
                break;

            case "GBW":
                responseData.GameOperationCode = GameOperationCodes.BATTLE_WAIT;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                responseData.OpValue = soResponse.GetInt("GBT").ToString();
                responseData.OpStatus = soResponse.GetInt("GP1").ToString(); //Current number of players waiting (for private join)
                TraceLog("BATTLE WAIT received! ResultCode=" + responseData.ResultCode.ToString() + ", BattleTick=" + responseData.OpValue);
                _onGameOperation.Invoke(responseData);
                break;

            case "GBS":
                responseData.GameOperationCode = GameOperationCodes.BATTLE_GETSET;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                responseData.OpValue = soResponse.GetInt("GBT").ToString();
                TraceLog("BATTLE GET SET received! ResultCode=" + responseData.ResultCode.ToString() + ", BattleTick=" + responseData.OpValue);
                _onGameOperation.Invoke(responseData);
                break;

            case "GBN":
                responseData.GameOperationCode = GameOperationCodes.BATTLE_NEXT;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                responseData.OpValue = soResponse.GetInt("GBT").ToString();
                TraceLog("BATTLE NEXT received! ResultCode=" + responseData.ResultCode.ToString() + ", BattleTick=" + responseData.OpValue);
                _onGameOperation.Invoke(responseData);
                break;

            case "GBA":
                // Decodes DGX into _battleActions, which in multiplayer also advances
                // _lastActionSeq, before listeners call GetBattleActions.
                DeserializeGameActions(soResponse.GetSFSArray("DGX"));

                responseData.GameOperationCode = GameOperationCodes.BATTLE_ACTION;
                // Battle actions are always reported as success; OPR is not read.
                responseData.ResultCode = ServerResultCodes.OPERATION_SUCCESS;
                responseData.OpValue = soResponse.GetInt("GBT").ToString();

                _onGameOperation.Invoke(responseData);
                break;

            case "GBD":
                responseData.GameOperationCode = GameOperationCodes.BATTLE_DONE;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                TraceLog("BATTLE DONE received! ResultCode=" + responseData.ResultCode.ToString());
                _onGameOperation.Invoke(responseData);
                break;

            case "GBF":
                responseData.GameOperationCode = GameOperationCodes.BATTLE_WIFI;
                responseData.ResultCode = (ServerResultCodes)soResponse.GetInt("OPR");
                responseData.OpValue = soResponse.GetUtfString("GP1"); //Wifi Status
                TraceLog("BATTLE WIFI received! ResultCode=" + responseData.ResultCode.ToString() + ", WiFiStatus=" + responseData.OpValue);
                _onGameOperation.Invoke(responseData);
                break;

            default:
                TraceLog("Unhandled Game Operation Event: OP_CODE=" + opCode);
                break;
        }
    }

    #endregion

    #region handling Get Lobby Data Response

    private void OnGetLobbyData(ISFSObject soResponse)
    {
        // Milliseconds since OpGetLobbyData stamped _startDate.
        _networkLatency = (int)DateTimeUtils.GetTimeDiff(_startDate, DateTime.Now, DateTimeUtils.TimeIntervals.MILLISECONDS);

        //Populate data manager
        PopulateGameLevels(soResponse.GetSFSArray("DGL"));
        // Each populator skips a null array; the leaderboard step below instead expects all its
        // inner arrays to be present.
        PopulateGameItems(soResponse.GetSFSArray("DGI"));
        PopulateGameProducts(soResponse.GetSFSArray("DGP"));
        PopulateGameBonuses(soResponse.GetSFSArray("DGB"));
        PopulateGameAchievements(soResponse.GetSFSArray("DGA"));
        PopulateGameMemberships(soResponse.GetSFSArray("DGM"));
        PopulateGamePrizes(soResponse.GetSFSArray("DPR"));
        PopulateGameTournaments(soResponse.GetSFSArray("DTU"));
        PopulateGameJackpots(soResponse.GetSFSArray("DGJ"));
        PopulateGameLuckyAces(soResponse.GetSFSArray("DLA"));
        PopulateGameGrandTongits(soResponse.GetSFSArray("DGT"));
        PopulateGameLeaderboards(soResponse.GetSFSObject("DLB"));

        // DSD is parsed as the server's current date and stored on GameDataManager.
        _gameDataManager.SetServerDate(DateTimeUtils.StrToDate(soResponse.GetUtfString("DSD")));

        // A reply without DUP is reported as a failed lobby entry and none of the user data below
        // is touched.
        if (!soResponse.IsNull("DUP"))
        {
            PopulateUserProfile(soResponse.GetSFSObject("DUP"), _userDataManager.GetUserProfile());
            PopulateUserItems(soResponse.GetSFSArray("DUI"));
            PopulateUserOrders(soResponse.GetSFSArray("DUO"));
            PopulateUserBonuses(soResponse.GetSFSArray("DUB"));
            PopulateUserAchievements(soResponse.GetSFSArray("DUA"));
            PopulateUserNotifications(soResponse.GetSFSArray("DUN"));
            PopulateUserMessages(soResponse.GetSFSArray("DUM"));
            PopulateUserBuddies(soResponse.GetSFSArray("DUF"));
            PopulateUserQuests(soResponse.GetSFSArray("DUQ"));
            PopulateUserSavedGames(soResponse.GetSFSArray("DUG"));
            PopulateUserInvites(soResponse.GetSFSArray("DUV"));

            _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.ENTER_LOBBY, ResultCode = ServerResultCodes.OPERATION_SUCCESS });
            // Sent only after listeners have heard of the successful lobby entry, storing the
            // measured latency on the server.
            OpSetNetworkLatency();
        }
        else
        {
            _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.ENTER_LOBBY, ResultCode = ServerResultCodes.OPERATION_FAILURE });
        }
    }

    #endregion

    #region handling System messages

    private void OnSystemMaintenance()
    {
        // Maintenance and forced-disconnect notices carry no payload; listeners act on the event
        // code alone.
        _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.MAINTENANCE_WARNING, ResultCode = ServerResultCodes.OPERATION_SUCCESS });
    }

    private void OnForceDisconnect()
    {
        _onServerOperation.Invoke(new ServerResponseData { EventCode = ServerEventCodes.FORCE_DISCONNECT, ResultCode = ServerResultCodes.OPERATION_SUCCESS });
    }

    #endregion

    private void InitServerGameState()
    {
        // Creates GameState only on the first call, so references from GetServerGameState stay
        // valid across lobby refreshes.
        if (!_gameStateInitialized)
        {
            _gameStateInitialized = true;
            _gameState = new GameState();
        }
    }

    #region Populating Data manager

    private void PopulateGameLevels(ISFSArray saData)
    {
        if (saData != null)
        {
            // Levels are put under their LevelId without clearing the store first, unlike items
            // and products.
            foreach (ISFSObject item in saData)
            {
                GameLevel gameLevel = new GameLevel
                {
                    LevelId = item.GetInt("LLI"),
                    RequiredPoints = item.GetInt("LLE"),
                    BonusUnits = item.GetInt("LBU"),
                    BonusCurrency = item.GetInt("LBC"),
                    LevelName = item.GetUtfString("LLN")
                };

                _gameDataManager.GameLevels.PutData(gameLevel.LevelId, gameLevel);
            }
        }
    }

    private void PopulateGameItems(ISFSArray saData)
    {
        if (saData != null)
        {
            // The item store is cleared only when a new array arrives, so a null array keeps the
            // previous catalog.
            _gameDataManager.GameItems.ClearList();

            foreach (ISFSObject item in saData)
            {
                GameItem gameItem = new GameItem
                {
                    ItemId = item.GetInt("IID"),
                    Category = item.GetInt("IIC"),
                    ItemGroup = item.GetInt("IIG"),
                    RequiredLevel = item.GetInt("IRL"),
                    RequiredMembership = item.GetInt("IUC"),
                    BonusPoints = item.GetInt("IBE"),
                    BonusUnits = item.GetInt("IBU"),
                    BonusHP = item.GetInt("IBH"),
                    BonusOffense = item.GetInt("IBO"),
                    BonusDefense = item.GetInt("IBD"),
                    PriceUnits = item.GetInt("IPU"),
                    PriceCurrency = item.GetInt("IPC"),
                    MaxUsage = item.GetInt("IMU"),
                    ItemCode = item.GetUtfString("ICO"),
                    ItemName = item.GetUtfString("IIN"),
                    Description = item.GetUtfString("IDE"),
                    Thumbnail = item.GetUtfString("IIP")
                };

                _gameDataManager.GameItems.PutData(gameItem.ItemId, gameItem);
            }
        }
    }

    private void PopulateGameProducts(ISFSArray saData)
    {
        if (saData != null)
        {
            // Same rule as items: cleared only when a replacement array is present.
            _gameDataManager.GameProducts.ClearList();

            foreach (ISFSObject item in saData)
            {
                GameProduct gameProd = new GameProduct
                {
                    ProdId = item.GetInt("PPI"),
                    Category = item.GetInt("PPC"),
                    StoreId = item.GetInt("PSI"),
                    ItemId = item.GetInt("IID"),
                    MembershipPoints = item.GetInt("PMP"),
                    Value = item.GetInt("PPV"),
                    ValueBonus = item.GetInt("PVB"),
                    Price = (float)item.GetDouble("PPP"),
                    BaseCurrency = item.GetUtfString("PBC"),
                    ProdCode = item.GetUtfString("PCO"),
                    ProdName = item.GetUtfString("PPN"),
                    ProdType = item.GetUtfString("PPT"),
                    Description = item.GetUtfString("PPD"),
                    Thumbnail = item.GetUtfString("PTH"),
                    PromoText = item.GetUtfString("PMO")
                };

                _gameDataManager.GameProducts.PutData(gameProd.ProdId, gameProd);
            }
        }
    }

    private void PopulateGameBonuses(ISFSArray saData)
    {
        if (saData != null)
        {
            // Bonuses are put by BonusId without clearing first; the BIU integer is cut to a byte
            // before becoming an IntervalUnits value.
            foreach (ISFSObject item in saData)
            {
                GameBonus gameBonus = new GameBonus
                {
                    BonusId = item.GetInt("BBI"),
                    BonusUnits = item.GetInt("BBU"),
                    BonusCurrency = item.GetInt("BBC"),
                    Interval = item.GetInt("BIV"),
                    IntervalUnit = (GameBonus.IntervalUnits)(byte)item.GetInt("BIU"),
                    Name = item.GetUtfString("BBN"),
                    SpecialDate = DateTimeUtils.StrToDate(item.GetUtfString("BSD"))
                };

                _gameDataManager.GameBonuses.PutData(gameBonus.BonusId, gameBonus);
            }
        }
    }

    private void PopulateGameAchievements(ISFSArray saData)
    {
        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                GameAchievement gameAchieve = new GameAchievement
                {
                    AchievementId = item.GetInt("AAI"),
                    Category = item.GetInt("AAC"),
                    AchievementGroup = item.GetInt("AAG"),
                    Requirement = item.GetInt("AAR"),
                    PrizeId = item.GetInt("API"),
                    Name = item.GetUtfString("AAN"),
                    Description = item.GetUtfString("ADE")
                };

                _gameDataManager.GameAchievements.PutData(gameAchieve.AchievementId, gameAchieve);
            }
        }
    }

    private void PopulateGameMemberships(ISFSArray saData)
    {
        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                GameMembership gameMem = new GameMembership
                {
                    MembershipId = item.GetInt("MMI"),
                    Category = item.GetInt("MMC"),
                    RequiredPoints = item.GetInt("MRP"),
                    ScoreFactor = (float)item.GetDouble("MSF"),
                    BonusFactor = (float)item.GetDouble("MBF"),
                    DiscountFactor = (float)item.GetDouble("MDF"),
                    MaxReferrals = item.GetInt("MMR"),
                    MaxGifts = item.GetInt("MMG"),
                    MaxJar = item.GetInt("MMJ"),
                    MaxGiftChipId = item.GetInt("MGC"),
                    Name = item.GetUtfString("MMN"),
                    Description = item.GetUtfString("MDE"),
                    Thumbnail = item.GetUtfString("MTH")
                };

                _gameDataManager.GameMemberships.PutData(gameMem.MembershipId, gameMem);
            }
        }
    }

    private void PopulateGamePrizes(ISFSArray saData)
    {
        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                GamePrize gamePrize = new GamePrize
                {
                    PrizeId = item.GetInt("PRI"),
                    BonusItemId = item.GetInt("PRB"),
                    BonusUnits = item.GetInt("PRU"),
                    BonusCurrency = item.GetInt("PRC"),
                    Name = item.GetUtfString("PRN")
                };

                _gameDataManager.GamePrizes.PutData(gamePrize.PrizeId, gamePrize);
            }
        }
    }

    private void PopulateGameTournaments(ISFSArray saData)
    {
        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                // TRQ is hex text that must decode to at least two bytes: byte 0 feeds
                // MustNonGuest and byte 1 MustLikePage.
                byte[] tqBytes = NumberUtils.HexStringToByteArray(item.GetUtfString("TRQ"));

                GameTournament gameTour = new GameTournament
                {
                    TournamentId = item.GetInt("TTI"),
                    BuyinId = item.GetInt("TBC"),
                    RebuyinId = item.GetInt("TBG"),
                    TokenCredits = item.GetInt("TTC"),
                    BetUnitsId = item.GetInt("TBU"),
                    Criteria = item.GetInt("TCR"),
                    Status = item.GetInt("TST"),
                    Title = item.GetUtfString("TTL"),
                    Thumbnail = item.GetUtfString("TTH"),
                    PrizeUrl = item.GetUtfString("TPU"),
                    StatsUrl = item.GetUtfString("TSU"),
                    StartDate = DateTimeUtils.StrToDate(item.GetUtfString("TSD")),
                    EndDate = DateTimeUtils.StrToDate(item.GetUtfString("TED")),
                    ServerDate = DateTimeUtils.StrToDate(item.GetUtfString("TTD")),
                    MustNonGuest = NumberUtils.IntToBool(tqBytes[0]),
                    MustLikePage = NumberUtils.IntToBool(tqBytes[1])
                };

                _gameDataManager.GameTournaments.PutData(gameTour.TournamentId, gameTour);
            }
        }
    }

    private void PopulateGameJackpots(ISFSArray saData)
    {
        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                GameJackpot gameJP = new GameJackpot
                {
                    JackpotId = item.GetInt("JJI"),
                    JackpotCode = item.GetUtfString("JJC"),
                    JackpotName = item.GetUtfString("JJN"),
                    Thumbnail = item.GetUtfString("JJT"),
                    JackpotPrize = item.GetInt("JJP")
                };

                _gameDataManager.GameJackpots.PutData(gameJP.JackpotId, gameJP);
            }
        }
    }

    private void PopulateGameLuckyAces(ISFSArray saData)
    {
        if (saData != null)
        {
            // Winner lists are cleared and rebuilt on each non-null array, keyed by the winner
            // record id rather than the jackpot id.
            _gameDataManager.GameLuckyAces.ClearList();

            foreach (ISFSObject item in saData)
            {
                GameWinner gameWinner = new GameWinner
                {
                    Id = item.GetInt("JWI"),
                    AcctId = item.GetUtfString("JAI"),
                    JackpotId = item.GetInt("JJI"),
                    JackpotPrize = item.GetInt("JJP"),
                    FacebookId = item.GetUtfString("JFI"),
                    Firstname = item.GetUtfString("JWN"),
                    WonDate = DateTimeUtils.StrToDate(item.GetUtfString("JWD"))
                };

                _gameDataManager.GameLuckyAces.PutData(gameWinner.Id, gameWinner);
            }
        }
    }

    private void PopulateGameGrandTongits(ISFSArray saData)
    {
        if (saData != null)
        {
            // Same clear-and-rebuild rule as the lucky aces list.
            _gameDataManager.GameGrandTongits.ClearList();

            foreach (ISFSObject item in saData)
            {
                GameWinner gameWinner = new GameWinner
                {
                    Id = item.GetInt("JWI"),
                    AcctId = item.GetUtfString("JAI"),
                    JackpotId = item.GetInt("JJI"),
                    JackpotPrize = item.GetInt("JJP"),
                    FacebookId = item.GetUtfString("JFI"),
                    Firstname = item.GetUtfString("JWN"),
                    WonDate = DateTimeUtils.StrToDate(item.GetUtfString("JWD"))
                };

                _gameDataManager.GameGrandTongits.PutData(gameWinner.Id, gameWinner);
            }
        }
    }

    private void PopulateGameLeaderboards(ISFSObject soData)
    {
        if (soData != null)
        {
            GameDataManager.GameLeaderboards lbs = _gameDataManager.Leaderboards();
            lbs.LeaderboardDate = soData.GetUtfString("LDT");
            lbs.CountryFlag = soData.GetUtfString("LCC");

            // LCM sets how many placeholder rows each rank list receives.
            int maximumRank = soData.GetInt("LCM");

            //Papulate with default output
            PopulateLeaderboardRanks(lbs.LBRanksWorld, maximumRank);
            PopulateLeaderboardRanks(lbs.LBRanksCountry, maximumRank);
            PopulateLeaderboardRanks(lbs.LBRanksBuddies, maximumRank);

            //Populate leaderboard records
            PopulateLeaderboard(lbs.LBRecordsWorld, soData.GetSFSArray("LWR"));
            // The record and column lists are separate from the rank lists above; every one of
            // these arrays must be present because PopulateLeaderboard has no null check.
            PopulateLeaderboard(lbs.LBRecordsCountry, soData.GetSFSArray("LCR"));
            PopulateLeaderboard(lbs.LBRecordsBuddies, soData.GetSFSArray("LBR"));

            PopulateLeaderboard(lbs.LBCol1World, soData.GetSFSArray("LW1"));
            PopulateLeaderboard(lbs.LBCol2World, soData.GetSFSArray("LW2"));
            PopulateLeaderboard(lbs.LBCol3World, soData.GetSFSArray("LW3"));
            PopulateLeaderboard(lbs.LBCol4World, soData.GetSFSArray("LW4"));
            PopulateLeaderboard(lbs.LBCol5World, soData.GetSFSArray("LW5"));
            PopulateLeaderboard(lbs.LBCol6World, soData.GetSFSArray("LW6"));
            PopulateLeaderboard(lbs.LBCol7World, soData.GetSFSArray("LW7"));

            PopulateLeaderboard(lbs.LBCol1Country, soData.GetSFSArray("LC1"));
            PopulateLeaderboard(lbs.LBCol2Country, soData.GetSFSArray("LC2"));
            PopulateLeaderboard(lbs.LBCol3Country, soData.GetSFSArray("LC3"));
            PopulateLeaderboard(lbs.LBCol4Country, soData.GetSFSArray("LC4"));
            PopulateLeaderboard(lbs.LBCol5Country, soData.GetSFSArray("LC5"));
            PopulateLeaderboard(lbs.LBCol6Country, soData.GetSFSArray("LC6"));
            PopulateLeaderboard(lbs.LBCol7Country, soData.GetSFSArray("LC7"));

            PopulateLeaderboard(lbs.LBCol1Buddies, soData.GetSFSArray("LB1"));
            PopulateLeaderboard(lbs.LBCol2Buddies, soData.GetSFSArray("LB2"));
            PopulateLeaderboard(lbs.LBCol3Buddies, soData.GetSFSArray("LB3"));
            PopulateLeaderboard(lbs.LBCol4Buddies, soData.GetSFSArray("LB4"));
            PopulateLeaderboard(lbs.LBCol5Buddies, soData.GetSFSArray("LB5"));
            PopulateLeaderboard(lbs.LBCol6Buddies, soData.GetSFSArray("LB6"));
            PopulateLeaderboard(lbs.LBCol7Buddies, soData.GetSFSArray("LB7"));
        }
    }

    private void PopulateLeaderboard(DataManager<int, GameLeaderboard> gameLeaderboard, ISFSArray saData)
    {
        // Clears the board, then keys each record by its LRK rank; saData must not be null, since
        // foreach over a null array throws NullReferenceException.
        gameLeaderboard.ClearList();

        foreach (ISFSObject gld in saData)
        {
            int rank = gld.GetInt("LRK");
            gameLeaderboard.PutData(rank, new GameLeaderboard(rank, gld.GetUtfString("LAI"),
                gld.GetUtfString("LNA"), gld.GetUtfString("LAV"), gld.GetUtfString("LTI"), gld.GetUtfString("LDE")));
        }
    }

    private void PopulateLeaderboardRanks(DataManager<int, GameLeaderboard> gameLeaderboard, int maxRank)
    {
        // Fills ranks 1 to maxRank with empty rows whose rank text sits in the slot
        // PopulateLeaderboard fills from LTI. Example: maxRank 3 gives rows "1", "2", "3"; maxRank
        // 0 or less leaves the board empty.
        gameLeaderboard.ClearList();

        for (int rank = 1; rank <= maxRank; rank++)
        {
            gameLeaderboard.PutData(rank, new GameLeaderboard(rank, string.Empty, string.Empty, string.Empty, rank.ToString(), string.Empty));
        }
    }

    private void PopulateUserProfile(ISFSObject soData, UserProfile userProfile)
    {
        // Writes into the given profile in place, so the same method serves the UserDataManager
        // profile and this manager's GUD copy.
        userProfile.AcctId = soData.GetUtfString("FAI");
        userProfile.UserName = soData.GetUtfString("FUN");
        userProfile.FirstName = soData.GetUtfString("FFN");
        userProfile.LastName = soData.GetUtfString("FLN");
        userProfile.Email = soData.GetUtfString("FEM");
        userProfile.Gender = soData.GetUtfString("FGE");
        userProfile.LoginType = soData.GetUtfString("LLT");
        userProfile.ConnectionType = soData.GetUtfString("FCO");
        userProfile.BirthDate = DateTimeUtils.StrToDate(soData.GetUtfString("FBD"));
        userProfile.PlayerSinceDate = DateTimeUtils.StrToDate(soData.GetUtfString("FPS"));
        userProfile.LastLoginDate = DateTimeUtils.StrToDate(soData.GetUtfString("FLL"));
        userProfile.VipExpiryDate = DateTimeUtils.StrToDate(soData.GetUtfString("FVE"));
        userProfile.Membership = soData.GetInt("FUC");
        userProfile.EventId = soData.GetInt("FEV");
        userProfile.Status = soData.GetInt("FUS");

        // Statistics go into the profile's own UserStats object; SCB arrives as hex text and is
        // stored as raw bytes.
        UserStats us = userProfile.GetUserStats();
        us.GameUnits = soData.GetLong("SGU");
        us.GameCurrency = soData.GetLong("SGC");
        us.GameTokens = soData.GetLong("STK");
        us.Winnings = soData.GetLong("SWI");
        us.ExpLevel = soData.GetInt("SEL");
        us.ExpValue = soData.GetInt("SEV");
        us.LastBattleId = soData.GetInt("SLB");
        us.VipPoints = soData.GetInt("SVV");
        us.TongJar = soData.GetInt("STJ");

        us.GamesPlayed = soData.GetInt("SGP");
        us.GamesWon = soData.GetInt("SGW");
        us.BasicsPlayed = soData.GetInt("SBP");
        us.BasicsWon = soData.GetInt("SBW");
        us.HeroesPlayed = soData.GetInt("SHP");
        us.HeroesWon = soData.GetInt("SHW");
        us.DreamsPlayed = soData.GetInt("SDP");
        us.DreamsWon = soData.GetInt("SDW");
        us.CharitiesPlayed = soData.GetInt("SCP");
        us.CharitiesWon = soData.GetInt("SCW");
        us.BattlesPlayed = soData.GetInt("SVP");
        us.BattlesWon = soData.GetInt("SVW");
        us.FriendsPlayed = soData.GetInt("SFP");
        us.FriendsWon = soData.GetInt("SFW");
        us.KillersPlayed = soData.GetInt("SKP");
        us.KillersWon = soData.GetInt("SKW");

        us.SideBets = soData.GetInt("SSB");
        us.Fights = soData.GetInt("SFI");
        us.Tongits = soData.GetInt("STO");
        us.TwoHits = soData.GetInt("STH");
        us.KillerHits = soData.GetInt("SKH");
        us.GrandSlams = soData.GetInt("SGS");
        us.GrandTongits = soData.GetInt("SGT");
        us.LuckyAces = soData.GetInt("SLU");
        us.StraightWins = soData.GetInt("SSW");
        us.LongestHits = soData.GetInt("SLH");
        us.BiggestPot = soData.GetInt("SPO");
        us.TotalReferrals = soData.GetInt("STR");
        us.BestComboHand = NumberUtils.HexStringToByteArray(soData.GetUtfString("SCB"));

        //Initialize external api access
        _tongitsWarsApi.InitAccess(userProfile.AcctId, soData.GetUtfString("FAT"));
    }

    private void PopulateUserItems(ISFSArray saData, List<UserItem> userItems = null)
    {
        // With no list argument, items go into the UserDataManager store by ItemId; with any list,
        // _userItems is cleared and filled instead, and a null array then leaves it empty.
        if (userItems != null)
            _userItems.Clear();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                UserItem userItem = new UserItem { ItemId = item.GetInt("IID"), Quantity = item.GetInt("IQY") };

                if (userItems == null)
                {
                    _userDataManager.UserItems.PutData(userItem.ItemId, userItem);
                }
                else
                {
                    _userItems.Add(userItem);
                }
            }
        }
    }

    private void PopulateUserBonuses(ISFSArray saData)
    {
        // Cleared even when saData is null, so a missing key empties the store; orders,
        // notifications, messages, buddies, quests and saved games follow the same rule.
        _userDataManager.UserBonuses.ClearList();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                UserBonus userBonus = new UserBonus
                {
                    Id = item.GetInt("BUI"),
                    BonusDate = DateTimeUtils.StrToDate(item.GetUtfString("BBD")),
                    ServerDate = DateTimeUtils.StrToDate(item.GetUtfString("BSV")),
                    BonusId = item.GetInt("BBI"),
                    BonusUnits = item.GetInt("BBU"),
                    BonusCurrency = item.GetInt("BBC"),
                    Status = item.GetInt("BBS")
                };

                _userDataManager.UserBonuses.PutData(userBonus.Id, userBonus);
            }
        }
    }

    private void PopulateUserOrders(ISFSArray saData)
    {
        _userDataManager.UserOrders.ClearList();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                UserOrder userOrder = new UserOrder
                {
                    Id = item.GetInt("OUI"),
                    ProductId = item.GetInt("OPI"),
                    PlaceDate = DateTimeUtils.StrToDate(item.GetUtfString("OOD")),
                    DisputeDate = DateTimeUtils.StrToDate(item.GetUtfString("ODD")),
                    RefundDate = DateTimeUtils.StrToDate(item.GetUtfString("ORD")),
                    PurchaseDate = DateTimeUtils.StrToDate(item.GetUtfString("OPD")),
                    ExternalId = item.GetUtfString("OEI"),
                    OrderStatus = item.GetUtfString("OOS")
                };

                _userDataManager.UserOrders.PutData(userOrder.Id, userOrder);
            }
        }
    }

    private void PopulateUserAchievements(ISFSArray saData, List<UserAchievement> userAchievements = null)
    {
        // Same two modes as PopulateUserItems: without a list, entries go to UserDataManager keyed
        // by AchievementId rather than the AUI id; with any list, _userAchievements is cleared and
        // refilled.
        if (userAchievements != null)
            _userAchievements.Clear();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                UserAchievement userAchieve = new UserAchievement
                {
                    Id = item.GetInt("AUI"),
                    AchievementId = item.GetInt("AAI"),
                    Status = item.GetInt("AAS"),
                    AchievedDate = DateTimeUtils.StrToDate(item.GetUtfString("AAD"))
                };

                if (userAchievements == null)
                {
                    _userDataManager.UserAchievements.PutData(userAchieve.AchievementId, userAchieve);
                }
                else
                {
                    _userAchievements.Add(userAchieve);
                }
            }
        }
    }

    private void PopulateUserNotifications(ISFSArray saData)
    {
        _userDataManager.UserNotifications.ClearList();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                UserNotification userNotify = new UserNotification
                {
                    Id = item.GetInt("NUI"),
                    Category = item.GetInt("NNC"),
                    GroupId = item.GetInt("NGI"),
                    ReferenceId = item.GetInt("NRI"),
                    ExternalId = item.GetUtfString("NEI"),
                    Details = item.GetUtfString("NDE"),
                    NotifiedDate = DateTimeUtils.StrToDate(item.GetUtfString("NND"))
                };

                _userDataManager.UserNotifications.PutData(userNotify.Id, userNotify);
            }
        }
    }

    private void PopulateUserMessages(ISFSArray saData)
    {
        _userDataManager.UserMessages.ClearList();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                // Status is set to 1 for every message instead of being read from the reply.
                UserMessage userMessage = new UserMessage
                {
                    Id = item.GetInt("MUI"),
                    SenderId = item.GetInt("MSI"),
                    MessageType = item.GetInt("MMT"),
                    MessageId = item.GetInt("MID"),
                    ReferenceId = item.GetInt("MRI"),
                    Status = 1,
                    Subject = item.GetUtfString("MSU"),
                    Content = item.GetUtfString("MCO"),
                    SendDate = DateTimeUtils.StrToDate(item.GetUtfString("MSD"))
                };

                _userDataManager.UserMessages.PutData(userMessage.Id, userMessage);
            }
        }
    }

    private void PopulateUserBuddies(ISFSArray saData)
    {
        _userDataManager.UserBuddies.ClearList();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                // Name comes from FFN and Avatar from FUN here, while PopulateUserProfile reads
                // FUN as the user name.
                UserBuddy userBuddy = new UserBuddy
                {
                    BuddyId = item.GetInt("FAI"),
                    ExpLevel = item.GetInt("SEL"),
                    ExpValue = item.GetInt("SEV"),
                    Membership = item.GetInt("FUC"),
                    GameUnits = item.GetLong("SGU"),
                    GameCurrency = item.GetLong("SGC"),
                    Name = item.GetUtfString("FFN"),
                    Avatar = item.GetUtfString("FUN"),
                    IsOnline = item.GetBool("FNU")
                };

                _userDataManager.UserBuddies.PutData(userBuddy.BuddyId, userBuddy);
            }
        }
    }

    private void PopulateUserQuests(ISFSArray saData)
    {
        _userDataManager.UserQuests.ClearList();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                UserQuest userQuest = new UserQuest
                {
                    QuestId = item.GetInt("QQI"),
                    WorldId = item.GetInt("QWI"),
                    Status = item.GetInt("QST"),
                    Trials = item.GetInt("QTR"),
                    Score = item.GetInt("QQS"),
                    BestScore = item.GetInt("QBS")
                };

                _userDataManager.UserQuests.PutData(userQuest.QuestId, userQuest);
            }
        }
    }

    private void PopulateUserSavedGames(ISFSArray saData)
    {
        _userDataManager.UserSavedGames.Clear();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                // GMS must decode to at least six bytes: status, deck, bet id, mode, hitter id,
                // hitter flag. A zero in bytes 0, 1 or 3 is replaced by a fixed default; when the
                // flag is set, HitterId and HitterPot become 0 and GHP is not read.
                byte[] sgBytes = NumberUtils.HexStringToByteArray(item.GetUtfString("GMS"));
                bool isHitter = NumberUtils.IntToBool(sgBytes[5]);

                SavedGame savedGame = new SavedGame
                {
                    Status = (GameState.GameStatus)(sgBytes[0] != 0 ? sgBytes[0] : 50),
                    GameMode = (GameSettings.GameModes)(sgBytes[3] != 0 ? sgBytes[3] : 21),
                    LastUpdate = DateTimeUtils.StrToDate(item.GetUtfString("GLU")),
                    TableName = item.GetUtfString("GTN"),
                    P2AcctId = item.GetUtfString("GI2"),
                    P3AcctId = item.GetUtfString("GI3"),
                    DeckType = (GameSettings.DeckTypes)(sgBytes[1] != 0 ? sgBytes[1] : 52),
                    BetUnitsId = sgBytes[2],
                    HitterId = isHitter ? 0 : sgBytes[4],
                    HitterPot = isHitter ? 0 : item.GetInt("GHP"), //Only attempt to read GHP if player is not the hitter
                    KillerPot = item.GetInt("GKP"),
                    RoundsPlayed = item.GetInt("GRP")
                };

                _userDataManager.UserSavedGames.Add(savedGame);
            }
        }
    }

    private void PopulateUserInvites(ISFSArray saData)
    {
        // Replaces the list object on each call, so references taken earlier keep the old
        // contents.
        _userDataManager.UserInvites = new List<string>();

        if (saData != null)
        {
            foreach (ISFSObject item in saData)
            {
                _userDataManager.UserInvites.Add(item.GetUtfString("FUN"));
            }
        }
    }

    #endregion

    #region prepare data operation requests

    private void TryJoinLobby()
    {
        bool isLobby = false;

        Room lastLobby = _sfsPeer.LastJoinedRoom;

        // If the last joined room is the lobby, lobby data is requested at once; otherwise the
        // join's OnRoomJoin event sends the request.
        if (lastLobby != null && lastLobby.Name == _HostLobby)
        {
            isLobby = true;
            OpGetLobbyData();
        }

        if (!isLobby)
        {
            JoinRoom(_HostLobby);
        }
    }

    private void OpSendGameInvitation(string buddyId, int invitationType, int battleId, int betId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutInt("GP1", invitationType);
        soParams.PutInt("GP2", battleId);
        soParams.PutInt("GP3", betId);

        // Invitations go only to names in the peer's buddy list; any other name sends nothing and
        // no callback follows.
        if (_sfsPeer.BuddyManager.ContainsBuddy(buddyId))
        {
            _sfsPeer.Send(new BuddyMessageRequest(buddyId, _sfsPeer.BuddyManager.GetBuddyByName(buddyId), soParams));
        }
    }

    private void OpSendPublicMessage(string senderName, string senderAvatar, string message)
    {
        ISFSObject soData = new SFSObject();
        soData.PutUtfString("MSN", senderName);
        soData.PutUtfString("MSI", senderAvatar);

        // Sender name and avatar travel as MSN and MSI, read back by OnPublicMessage.
        _sfsPeer.Send(new PublicMessageRequest(message, soData));
    }

    private void OpFetchUserData(string acctId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GUD");
        soParams.PutUtfString("FAI", acctId);

        // Data requests go to the OPD extension with the operation named in OPC;
        // OnOperationResponse handles the GUD reply.
        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpFetchUserNotifications(string acctId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GUN");
        soParams.PutUtfString("FAI", acctId);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpProcessVoucher(string voucherCode, bool isPromo)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GPV");

        // Both voucher keys are always present, the unused one set explicitly to null.
        if (isPromo)
        {
            soParams.PutUtfString("VPC", voucherCode);
            soParams.PutNull("VGC");
        }
        else
        {
            soParams.PutUtfString("VGC", voucherCode);
            soParams.PutNull("VPC");
        }

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpSubmitOrder(int productId, int value)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GSO");
        soParams.PutInt("PPI", productId);
        soParams.PutInt("GP1", value);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpProcessOrder(int productId, int quantity, bool isQuickBuy)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GPO");
        soParams.PutInt("PPI", productId);
        soParams.PutInt("GP1", quantity);
        soParams.PutBool("GP2", isQuickBuy);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpFulfillOrder(int orderId, string storeName, string externalId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GFO");
        soParams.PutInt("OUI", orderId);
        soParams.PutUtfString("OSN", storeName);
        soParams.PutUtfString("OEI", externalId);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpSendMessage(int messageType, int recipientId, int referenceId, string message)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GSM");
        soParams.PutInt("MMT", messageType);
        soParams.PutInt("MSI", recipientId);
        soParams.PutInt("MRI", referenceId);
        soParams.PutUtfString("MCO", message);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    #endregion
    
    #region prepare game operation requests
    
    private void OpGetLobbyData()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GLD");

        // DUF is sent as an explicit null when there are no names.
        if (FacebookBuddies.Count > 0)
            soParams.PutSFSArray("DUF", SerializeBuddies());
        else
            soParams.PutNull("DUF");

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
        // Stamped after Send; OnGetLobbyData measures latency from this moment.
        _startDate = DateTime.Now;
    }

    private void OpCreateGame()
    {
        ISFSObject soParams = SerializeGameSettings();
        soParams.PutUtfString("OPC", "GCG");
        soParams.PutInt("GNL", _networkLatency);

        // Set before sending so SendGameOperation picks the extension matching the new table's
        // settings.
        _isMultiplayer = _gameState.GameSetting.IsMultiplayerGame();

        SendGameOperation(soParams);
    }

    private void OpStartGame()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GSG");

        SendGameOperation(soParams);
    }

    private void OpPlayGame(List<GameAction> gameActions)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GPG");
        soParams.PutSFSArray("DGX", SerializeGameActions(gameActions));

        SendGameOperation(soParams);
    }

    private void OpProcessGame()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GEG");
        // Always sent to OPG, whatever _isMultiplayer holds.
        _sfsPeer.Send(new ExtensionRequest("OPG", soParams));
    }

    private void OpContinueGame()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GNG");

        SendGameOperation(soParams);
    }

    private void OpLoadGame(GameSettings.GameModes gameMode)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GLG");
        // Game mode is sent as a single byte under GGS.
        soParams.PutByte("GGS", (byte)gameMode);
        _sfsPeer.Send(new ExtensionRequest("OPG", soParams));
    }

    private void OpLoadVersus()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GLV");

        SendGameOperation(soParams);
    }

    private void OpJoinVersus(int betRange, int eventId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GJV");
        soParams.PutInt("GBR", betRange);
        soParams.PutInt("FEV", eventId);

        SendGameOperation(soParams);
    }

    private void OpMarkNPC(int player)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GNM");
        soParams.PutInt("GP1", player);

        SendGameOperation(soParams);
    }

    private void OpJoinGame()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GJG");
        // Join, private join and auto join always go to OBG and then set _isMultiplayer, so later
        // game operations also use OBG.
        _sfsPeer.Send(new ExtensionRequest("OBG", soParams));

        _isMultiplayer = true;
    }

    private void OpJoinPrivateGame(int battleId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GJP");
        soParams.PutInt("GP1", battleId);
        _sfsPeer.Send(new ExtensionRequest("OBG", soParams));

        _isMultiplayer = true;
    }

    private void OpReservePrivateGame(int battleId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GRP");
        soParams.PutInt("GP1", battleId);
        _sfsPeer.Send(new ExtensionRequest("OBG", soParams));
    }

    private void OpAutoJoinGame(int betRange)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GAJ");
        soParams.PutInt("GBR", betRange);
        // Auto join always sends event id 0, while JOIN_VERSUS passes the caller's event id.
        soParams.PutInt("FEV", 0);
        soParams.PutInt("GNL", _networkLatency);
        _sfsPeer.Send(new ExtensionRequest("OBG", soParams));

        _isMultiplayer = true;
    }

    private void OpLeaveBattle()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GBL");
        _sfsPeer.Send(new ExtensionRequest("OBG", soParams));
    }

    private void OpBattleReady()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GBY");
        _sfsPeer.Send(new ExtensionRequest("OBG", soParams));
    }

    private void OpBattleAcknowledge(int lockStepTick)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GBK");
        soParams.PutInt("GBT", lockStepTick);
        _sfsPeer.Send(new ExtensionRequest("OBG", soParams));
    }

    private void OpBattleDone()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GBD");
        _sfsPeer.Send(new ExtensionRequest("OBG", soParams));
    }

    private void SendGameOperation(ISFSObject soParams)
    {
        // Single routing point for create, start, play, continue, versus and NPC requests.
        _sfsPeer.Send(new ExtensionRequest(_isMultiplayer ? "OBG" : "OPG", soParams));
    }

    private void OpSetNetworkLatency()
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "SUD");
        soParams.PutInt("GNL", _networkLatency);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }
    #endregion

    #region behavior response operation requests

    private void OpProcessNotification(int uniqueId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GPN");
        soParams.PutInt("NUI", uniqueId);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpProcessBonus(int uniqueId)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GPB");
        soParams.PutInt("BUI", uniqueId);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpBannerResponse(int bannerId, bool isClicked, bool isRewardedVideo)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GBR");
        soParams.PutInt("ABI", bannerId);
        soParams.PutBool("ABA", isClicked);
        soParams.PutBool("ABS", isRewardedVideo);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpMessageResponse(int messageId, string response)
    {
        ISFSObject soParams = new SFSObject();
        soParams.PutUtfString("OPC", "GMR");
        soParams.PutInt("MUI", messageId);
        soParams.PutUtfString("MCO", response);

        _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
    }

    private void OpSendInvitation(List<string> invitees)
    {
        // An empty invitee list sends nothing.
        if (invitees.Count > 0)
        {
            ISFSObject soParams = new SFSObject();
            soParams.PutUtfString("OPC", "GSI");
            soParams.PutSFSArray("DUV", SerializeInvitees(invitees));

            _sfsPeer.Send(new ExtensionRequest("OPD", soParams));
        }
    }

    #endregion

    #region Serializing to ISFSObject

    private ISFSObject SerializeGameSettings()
    {
        // Packs the settings into 32 bytes sent as hex under GGS; DeserializeGameSettings reads
        // the same positions, so both must change together. Each cast keeps only the low 8 bits,
        // so values must stay within 0 to 255: a TournamentId of 300 would arrive as 44.
        ISFSObject soParams = new SFSObject();
        GameSettings gameSetting = _gameState.GameSetting;

        //Serialice GAME SETTINGS Object: 32 bytes (index from 0 to 31)
        byte[] gsBytes = new byte[32];

        //PACK GAME SETTING BYTE ARRAY
        byte bEmpty = 0; //EMPTY

        gsBytes[0] = (byte)gameSetting.GameType;
        gsBytes[1] = (byte)gameSetting.GameMode;
        gsBytes[2] = (byte)gameSetting.DeckType;
        gsBytes[3] = (byte)gameSetting.QuestType;
        gsBytes[4] = (byte)gameSetting.BonusCard;
        gsBytes[5] = (byte)gameSetting.SideBetType;
        gsBytes[6] = (byte)gameSetting.FightMode;
        gsBytes[7] = (byte)gameSetting.ChallengeMode;
        gsBytes[8] = (byte)gameSetting.RotationMode;
        // Bytes 9 to 14 and 25 to 31 are sent as zero.
        gsBytes[9] = bEmpty;  
        gsBytes[10] = bEmpty; 
        gsBytes[11] = bEmpty; 
        gsBytes[12] = bEmpty; 
        gsBytes[13] = bEmpty; 
        gsBytes[14] = bEmpty; 
        gsBytes[15] = (byte)gameSetting.TournamentId;
        gsBytes[16] = (byte)gameSetting.BetUnitsId;
        gsBytes[17] = (byte)gameSetting.QuestId;
        gsBytes[18] = (byte)gameSetting.MinimumRounds;
        gsBytes[19] = (byte)gameSetting.TurnDuration;
        gsBytes[20] = (byte)NumberUtils.BoolToInt(gameSetting.SapawMandatory);
        gsBytes[21] = (byte)NumberUtils.BoolToInt(gameSetting.PayDroppedBonusCards);
        gsBytes[22] = (byte)NumberUtils.BoolToInt(gameSetting.InvitationOnly);
        gsBytes[23] = (byte)NumberUtils.BoolToInt(gameSetting.ContinuousHits);
        gsBytes[24] = (byte)NumberUtils.BoolToInt(gameSetting.PlayRight);
        gsBytes[25] = bEmpty; //EMPTY
        gsBytes[26] = bEmpty; //EMPTY
        gsBytes[27] = bEmpty; //EMPTY
        gsBytes[28] = bEmpty; //EMPTY
        gsBytes[29] = bEmpty; //EMPTY
        gsBytes[30] = bEmpty; //EMPTY
        gsBytes[31] = bEmpty; //EMPTY

        //Convert byte array to HEX string and put into param
        soParams.PutUtfString("GGS", NumberUtils.ByteArrayToHexString(gsBytes));

        return soParams;
    }

    /// <summary>
    /// Serialize game actions
    /// </summary>
    /// <param name="gameActions"></param>
    /// <returns></returns>
    private ISFSArray SerializeGameActions(List<GameAction> gameActions)
    {
        // Each action becomes a 12-byte hex string under XAP plus its cards as hex under XSC;
        // player ids are translated to server seats here and rotated back in
        // DeserializeGameActions. ActionSeq is cut to a byte, so a sequence of 256 would be sent
        // as 0.
        ISFSArray saGameActions = new SFSArray();

        foreach (GameAction ga in gameActions)
        {
            SFSObject sfsGameAction = SFSObject.NewInstance();

            //Serialize GAME ACTION Object : 12 bytes (index from 0 to 11)
            byte[] gaBytes = new byte[12];
            byte bEmpty = 0; //EMPTY

            gaBytes[0] = (byte)ga.ActionSeq;
            gaBytes[1] = (byte)ga.Action;
            // Translating 0 returns 0, so an empty player slot survives the trip.
            gaBytes[2] = (byte)TranslatePlayerId(ga.SourcePlayer);
            gaBytes[3] = (byte)TranslatePlayerId(ga.TargetPlayer);
            gaBytes[4] = (byte)ga.TurnTimer;
            gaBytes[5] = (byte)ga.TargetCard;
            gaBytes[6] = (byte)NumberUtils.BoolToInt(ga.FightEnabled);
            gaBytes[7] = (byte)NumberUtils.BoolToInt(ga.DeckEnabled);
            gaBytes[8] = (byte)NumberUtils.BoolToInt(ga.DumpEnabled);
            gaBytes[9] = (byte)ga.Status;
            gaBytes[10] = (byte)NumberUtils.BoolToInt(ga.Penalty);
            gaBytes[11] = bEmpty; //EMPTY

            sfsGameAction.PutUtfString("XAP", NumberUtils.ByteArrayToHexString(gaBytes));
            sfsGameAction.PutUtfString("XSC", NumberUtils.ByteArrayToHexString(ga.SourceCards));

            saGameActions.AddSFSObject(sfsGameAction);
        }

        return saGameActions;
    }

    private ISFSArray SerializeInvitees(List<string> invitees)
    {
        ISFSArray saInvitees = new SFSArray();

        foreach (string inviteeAcct in invitees)
        {
            SFSObject sfsObject = SFSObject.NewInstance();
            sfsObject.PutUtfString("FUN", inviteeAcct);
            saInvitees.AddSFSObject(sfsObject);
        }

        return saInvitees;
    }

    private ISFSArray SerializeBuddies()
    {
        ISFSArray saBuddies = new SFSArray();

        foreach (string b in FacebookBuddies)
        {
            SFSObject so = SFSObject.NewInstance();
            so.PutUtfString("FUN", b);
            saBuddies.AddSFSObject(so);
        }

        return saBuddies;
    }

    #endregion

    #region Deserializing from ISFSObject

    /// <summary>
    /// Deserialize game settings
    /// </summary>
    /// <param name="gsBytes"></param>
    private void DeserializeGameSettings(byte[] gsBytes)
    {
        // Writes into the existing settings object of _gameState, reading the positions
        // SerializeGameSettings writes and skipping bytes 9 to 14.
        GameSettings gameSetting = _gameState.GameSetting;

        gameSetting.GameType = (GameSettings.GameTypes)gsBytes[0];
        gameSetting.GameMode = (GameSettings.GameModes)gsBytes[1];
        gameSetting.DeckType = (GameSettings.DeckTypes)gsBytes[2];
        gameSetting.QuestType = (GameSettings.QuestTypes)gsBytes[3];
        gameSetting.BonusCard = (GameSettings.BonusCards)gsBytes[4];
        gameSetting.SideBetType = (GameSettings.SideBetTypes)gsBytes[5];
        gameSetting.FightMode = (GameSettings.FightModes)gsBytes[6];
        gameSetting.ChallengeMode = (GameSettings.ChallengeModes)gsBytes[7];
        gameSetting.RotationMode = (GameSettings.RotationModes)gsBytes[8];
        gameSetting.TournamentId = gsBytes[15];
        gameSetting.BetUnitsId = gsBytes[16];
        gameSetting.QuestId = gsBytes[17];
        gameSetting.MinimumRounds = gsBytes[18];
        gameSetting.TurnDuration = gsBytes[19];
        gameSetting.SapawMandatory = NumberUtils.IntToBool(gsBytes[20]);
        gameSetting.PayDroppedBonusCards = NumberUtils.IntToBool(gsBytes[21]);
        gameSetting.InvitationOnly = NumberUtils.IntToBool(gsBytes[22]);
        gameSetting.ContinuousHits = NumberUtils.IntToBool(gsBytes[23]);
        gameSetting.PlayRight = NumberUtils.IntToBool(gsBytes[24]);

        // BetAmount is looked up in the item catalog by BetUnitsId, so lobby data holding that
        // item must already have been loaded.
        gameSetting.BetAmount = _gameDataManager.GameItems.GetData(gameSetting.BetUnitsId).BonusUnits;
    }

    /// <summary>
    /// Deserialize game actions
    /// </summary>
    /// <param name="saGameActions"></param>
    private void DeserializeGameActions(ISFSArray saGameActions)
    {
        // A null array leaves the previous actions in place; otherwise the list is rebuilt.
        if (saGameActions != null)
        {
            _battleActions.Clear();

            foreach (ISFSObject soData in saGameActions)
            {
                byte[] gaBytes = NumberUtils.HexStringToByteArray(soData.GetUtfString("XAP"));

                GameAction ga = new GameAction
                {
                    ActionSeq = gaBytes[0],
                    Action = (GameAction.GameActions)gaBytes[1],
                    SourcePlayer = (byte)RotatePlayerId(gaBytes[2]),
                    TargetPlayer = (byte)RotatePlayerId(gaBytes[3]),
                    TurnTimer = gaBytes[4],
                    TargetCard = gaBytes[5],
                    FightEnabled = NumberUtils.IntToBool(gaBytes[6]),
                    DeckEnabled = NumberUtils.IntToBool(gaBytes[7]),
                    DumpEnabled = NumberUtils.IntToBool(gaBytes[8]),
                    Status = (GameAction.ExecutionStatus)gaBytes[9],
                    Penalty = NumberUtils.IntToBool(gaBytes[10]),
                    SourceCards = NumberUtils.HexStringToByteArray(soData.GetUtfString("XSC"))
                };

                _battleActions.Add(ga);

                // In multiplayer each received action counts as acknowledged, so _lastActionSeq
                // ends at the last action's sequence in array order.
                if (_isMultiplayer)
                {
                    _lastActionSeq = ga.ActionSeq;
                }
            }
        }
    }

    private void DeserializeTableState(byte[] tsBytes)
    {
        // Byte 0 is the side-bet winner and bytes 1 to 3 the pair ranks by server seat; later
        // bytes hold status, turn and player roles, each id rotated to the local view. Example
        // with seat 2: local P1's rank comes from byte 2.
        SideBetResult sideBet = _gameState.SideBet;
        sideBet.WinnerId = (byte)RotatePlayerId(tsBytes[0]);
        sideBet.P1PairRank = tsBytes[TranslatePlayerId(1)];
        sideBet.P2PairRank = tsBytes[TranslatePlayerId(2)];
        sideBet.P3PairRank = tsBytes[TranslatePlayerId(3)];
        _gameState.Status = (GameState.GameStatus)tsBytes[4];
        _gameState.ServerActionPtr = tsBytes[5];
        _gameState.PlayerTurn = RotatePlayerId(tsBytes[6]);
        _gameState.CreatorId = RotatePlayerId(tsBytes[7]);
        _gameState.WinnerId = RotatePlayerId(tsBytes[8]);
        _gameState.HitterId = RotatePlayerId(tsBytes[9]);
        _gameState.SlammerId = RotatePlayerId(tsBytes[10]);
        _gameState.IsBisaklatPhase = NumberUtils.IntToBool(tsBytes[11]);
        _gameState.IsTwoHits = NumberUtils.IntToBool(tsBytes[12]);
        _gameState.IsKillerHits = NumberUtils.IntToBool(tsBytes[13]);
        _gameState.IsGrandSlam = NumberUtils.IntToBool(tsBytes[14]);
        _gameState.BattleTimer = tsBytes[15];
    }

    private void DeserializePlayerState(ISFSObject soData, PlayerState pState, int player)
    {
        // player is a server seat, so with seat 2 the local P1 state reads GI2, GN2 and the other
        // seat-2 keys; numbers outside 1 to 3 leave pState unchanged.
        switch (player)
        {
            case 1:
                pState.AcctId = soData.GetUtfString("GI1");
                pState.Name = soData.GetUtfString("GN1");
                pState.Avatar = soData.GetUtfString("GA1");
                pState.CountryCode = soData.GetUtfString("GL1");
                pState.Chips = soData.GetLong("GC1");
                pState.BuyinChips = soData.GetInt("GB1");
                pState.ChipsWon = soData.GetInt("GW1");
                pState.RoundsWon = soData.GetInt("GR1");
                pState.StraightWins = soData.GetInt("GS1");

                DeserializePlayerGameStats(pState, NumberUtils.HexStringToByteArray(soData.GetUtfString("GP1")));
                break;

            case 2:
                pState.AcctId = soData.GetUtfString("GI2");
                pState.Name = soData.GetUtfString("GN2");
                pState.Avatar = soData.GetUtfString("GA2");
                pState.CountryCode = soData.GetUtfString("GL2");
                pState.Chips = soData.GetLong("GC2");
                pState.BuyinChips = soData.GetInt("GB2");
                pState.ChipsWon = soData.GetInt("GW2");
                pState.RoundsWon = soData.GetInt("GR2");
                pState.StraightWins = soData.GetInt("GS2");

                DeserializePlayerGameStats(pState, NumberUtils.HexStringToByteArray(soData.GetUtfString("GP2")));
                break;

            case 3:
                pState.AcctId = soData.GetUtfString("GI3");
                pState.Name = soData.GetUtfString("GN3");
                pState.Avatar = soData.GetUtfString("GA3");
                pState.CountryCode = soData.GetUtfString("GL3");
                pState.Chips = soData.GetLong("GC3");
                pState.BuyinChips = soData.GetInt("GB3");
                pState.ChipsWon = soData.GetInt("GW3");
                pState.RoundsWon = soData.GetInt("GR3");
                pState.StraightWins = soData.GetInt("GS3");

                DeserializePlayerGameStats(pState, NumberUtils.HexStringToByteArray(soData.GetUtfString("GP3")));
                break;
        }
    }

    private void DeserializePlayerGameStats(PlayerState pState, byte[] psBytes)
    {
        // Decodes 32 bytes; the score and payout bytes go through NumberUtils.JavaBytesToCsharp,
        // while ids, health and flags are taken as unsigned bytes.
        EndResult charLog = pState.EndGameState;
        pState.SeatId = psBytes[0];
        pState.BoosterId = psBytes[1];
        pState.Health = psBytes[2];
        pState.HealthMax = psBytes[3];
        pState.BonusHP = psBytes[4];
        pState.BonusOffense = psBytes[5];
        pState.BonusDefense = psBytes[6];
        pState.ScoreFactor = psBytes[7];
        pState.DrawPhaseEnabled = NumberUtils.IntToBool(psBytes[8]);
        pState.DiscardPhaseEnabled = NumberUtils.IntToBool(psBytes[9]);
        charLog.Status = (GameState.GameStatus)psBytes[10];
        charLog.HandsValue = psBytes[11];
        charLog.NormalPayoutUnits = NumberUtils.JavaBytesToCsharp(psBytes[12]);
        charLog.NormalScore = NumberUtils.JavaBytesToCsharp(psBytes[13]);
        charLog.TongitsPayoutUnits = NumberUtils.JavaBytesToCsharp(psBytes[14]);
        charLog.TongitsScore = NumberUtils.JavaBytesToCsharp(psBytes[15]);
        charLog.SecretsPayoutUnits = NumberUtils.JavaBytesToCsharp(psBytes[16]);
        charLog.SecretsScore = NumberUtils.JavaBytesToCsharp(psBytes[17]);
        charLog.BonusPayoutUnits = NumberUtils.JavaBytesToCsharp(psBytes[18]);
        charLog.BonusScore = NumberUtils.JavaBytesToCsharp(psBytes[19]);
        charLog.BurnedPayoutUnits = NumberUtils.JavaBytesToCsharp(psBytes[20]);
        charLog.BurnedScore = NumberUtils.JavaBytesToCsharp(psBytes[21]);
        charLog.FightPayoutUnits = NumberUtils.JavaBytesToCsharp(psBytes[22]);
        charLog.FightScore = NumberUtils.JavaBytesToCsharp(psBytes[23]);
        charLog.DeltaPayoutUnits = NumberUtils.JavaBytesToCsharp(psBytes[24]);
        charLog.DeltaScore = NumberUtils.JavaBytesToCsharp(psBytes[25]);
        charLog.ExtraScore = NumberUtils.JavaBytesToCsharp(psBytes[26]);
        pState.IsNpc = NumberUtils.IntToBool(psBytes[27]);
        pState.IsSeated = NumberUtils.IntToBool(psBytes[28]);
        pState.IsConnected = NumberUtils.IntToBool(psBytes[29]);
        pState.IsReserved = NumberUtils.IntToBool(psBytes[30]);
        pState.TurnTimer = psBytes[31];
    }
    
    /// <summary>
    /// Deserialize Game State
    /// </summary>
    /// <param name="soData"></param>
    private void DeserializeGameState(ISFSObject soData)
    {
        // The seat must be set first, because the table, player and card steps below translate and
        // rotate ids through it.
        _seatId = GetSeatIdFromAcctId(soData);

        PlayerState ps1 = _gameState.P1State;
        PlayerState ps2 = _gameState.P2State;
        PlayerState ps3 = _gameState.P3State;

        DeserializeGameSettings(NumberUtils.HexStringToByteArray(soData.GetUtfString("GGS")));
        DeserializeTableState(NumberUtils.HexStringToByteArray(soData.GetUtfString("GTS")));
        // Local P1 is always this client, since TranslatePlayerId(1) yields its own server seat.
        DeserializePlayerState(soData, ps1, TranslatePlayerId(1));
        DeserializePlayerState(soData, ps2, TranslatePlayerId(2));
        DeserializePlayerState(soData, ps3, TranslatePlayerId(3));
        _gameState.DeserializeCardsFromByteArray(NumberUtils.HexStringToByteArray(soData.GetUtfString("GCP")));
        // Cards are decoded in server order, then rotated to the local view by seat.
        _gameState.RotatePlayerCards(_seatId);
        _gameState.TableName = soData.GetUtfString("GTN");
        _gameState.BattleMessage = soData.GetUtfString("GBM");
        _gameState.RoundsPlayed = soData.GetInt("GRP");
        _gameState.HitterPot = soData.GetInt("GHP");
        _gameState.KillerPot = soData.GetInt("GKP");
    }

    /// <summary>
    /// Get seat-id from account id
    /// </summary>
    /// <param name="soData"></param>
    /// <returns></returns>
    private int GetSeatIdFromAcctId(ISFSObject soData)
    {
        // Falls back to seat 1 when the account id matches none of GI1 to GI3.
        int c_seatId = 1;
        string acctId = _userDataManager.GetUserProfile().AcctId;

        if (soData.GetUtfString("GI1") == acctId)
        {
            c_seatId = 1;
        }
        else if (soData.GetUtfString("GI2") == acctId)
        {
            c_seatId = 2;
        }
        else if (soData.GetUtfString("GI3") == acctId)
        {
            c_seatId = 3;
        }

        return c_seatId;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////
    // TO/FROM SERVER TRANSLATION
    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Translate player id to match server seat ids
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public int TranslatePlayerId(int player)
    {
        // Indexes {0, 1, 2, 3, 1, 2} at _seatId + player - 1, which wraps 3 back to 1. Example
        // with seat 3: players 1, 2, 3 map to 3, 1, 2. Player 0 returns 0 before the array is
        // read.
        int tplayer = _seatId + (player - 1);

        //Handle EMPTY seat (player=0)
        return player == 0 ? 0 : _playerPos[tplayer];
    }

    /// <summary>
    /// Rotate back player id to match user (local) view
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public int RotatePlayerId(int player)
    {
        // Inverse of TranslatePlayerId for seats 1 to 3: with seat 3, server ids 3, 1, 2 map back
        // to 1, 2, 3. Ids of 0 or less, or a seat outside 1 to 3, give 0.
        int rplayer = 0;

        if (player > 0)
        {
            switch (_seatId)
            {
                case 1:
                    rplayer = player;
                    break;

                case 2:
                    switch (player)
                    {
                        case 1:
                            rplayer = 3;
                            break;

                        case 2:
                            rplayer = 1;
                            break;

                        case 3:
                            rplayer = 2;
                            break;
                    }
                    break;

                case 3:
                    switch (player)
                    {
                        case 1:
                            rplayer = 2;
                            break;

                        case 2:
                            rplayer = 3;
                            break;

                        case 3:
                            rplayer = 1;
                            break;
                    }
                    break;
            }
        }

        return rplayer;
    }

    #endregion

    #endregion

    #region class ServerResponse

    /// <summary>
    /// Class to produce a response data to queueing control
    /// </summary>
    [Serializable]
    public class ServerResponseData
    {
        /// <summary>
        /// EventCode is set for connection-level events, DataOperationCode or GameOperationCode for
        /// operation replies; the four strings carry per-operation extras as text.
        /// </summary>
        public ServerEventCodes EventCode;
        public ServerResultCodes ResultCode;
        public DataOperationCodes DataOperationCode;
        public GameOperationCodes GameOperationCode;
        public string OpType;
        public string OpData;
        public string OpValue;
        public string OpStatus;

        public ServerResponseData()
        {
            // Resetting in the constructor makes unset strings empty rather than null.
            Reset();
        }

        public void Reset()
        {
            EventCode = ServerEventCodes.DEFAULT;
            ResultCode = ServerResultCodes.DEFAULT;
            DataOperationCode = DataOperationCodes.DEFAULT;
            GameOperationCode = GameOperationCodes.DEFAULT;
            OpType = string.Empty;
            OpData = string.Empty;
            OpValue = string.Empty;
            OpStatus = string.Empty;
        }
    }

    #endregion

    #region class ServerResponseEvent

    /// <summary>
    /// Class to inherit UnityEvent for SFS response
    /// </summary>
	private class ServerResponseEvent : UnityEvent<ServerResponseData>
    {
    }

    #endregion

    /// <summary>
    /// DEFAULT is 0, the value Reset assigns; the other members number upward in declaration order.
    /// </summary>
    public enum DataOperationCodes
    {
        DEFAULT,
        GET_USER_DATA, //Get latest user data
        GET_USER_NOTIFICATIONS, //Get latest user notifications
        PROCESS_VOUCHER, //Process voucher code redeem
        SUBMIT_ORDER, //Submit order request
        PROCESS_ORDER, //Process final order request
        FULFILL_ORDER, //Process order fulfillment response
        SEND_MESSAGE, //Process user message sent
    }

    /// <summary>
    /// OnGameOperation maps reply commands onto these members, and GameOperation dispatches
    /// requests by them.
    /// </summary>
    public enum GameOperationCodes
    {
        DEFAULT,
        CREATE_GAME, //Player create a new game / Player created game updated
        START_GAME, //Player start an existing game / Player started game updated
        PLAY_GAME, //Player played game / Player played game updated
        PROCESS_GAME, //Game ended / Next player replaces exited player
        CONTINUE_GAME, //Player request to continue game / Continuation request updated / Player left when game ended and times up
        LOAD_GAME,
        LOAD_VERSUS,
        JOIN_VERSUS,
        JOIN_GAME,
        AUTO_JOIN,
        JOIN_PRIVATE,
        RESERVE_PRIVATE,
        BATTLE_WAIT, //Player waiting for BATTLE to join
        BATTLE_GETSET, //All players ready to battle
        BATTLE_ACTION, //New action pending for processing
        BATTLE_CONTINUE, //Battle round ended, continue battle
        BATTLE_ACK, //Packet sent by client to indicate the latest ticker processed
        BATTLE_DONE, //DONE battle
        BATTLE_NEXT, //Battle round ended, proceed to next round
        BATTLE_WIFI, //Battle user wifi connection status change
        NPC_MARK,
    }

    /// <summary>
    /// Tags for connection, login, lobby and chat events sent through the server-operation event.
    /// </summary>
    public enum ServerEventCodes
    {
        DEFAULT,
        INITIALIZE,
        CONNECTION,
        DISCONNECTION,
        ENTER_LOBBY,
        WRONG_CLIENT_VERSION,
        MAINTENANCE_WARNING,
        FORCE_DISCONNECT,
        LOGIN,
        PUBLIC_MESSAGE,
        BUDDY_MESSAGE,
        BUDDY_ONLINE_STATE_UPDATE,
    }

    /// <summary>
    /// Cast straight from the reply's OPR integer, so a code not listed here still reaches
    /// listeners as its number.
    /// </summary>
    public enum ServerResultCodes
    {
        DEFAULT,
        /// <summary>
        /// IsOperationSuccessful accepts only this value.
        /// </summary>
        OPERATION_SUCCESS = 5000,
        OPERATION_FAILURE = 5001,

        GAME_CREATE_FAILURE = 5100,
        GAME_START_FAILURE = 5101,
        GAME_CONTINUE_FAILURE = 5102,
        GAME_PLAY_FAILURE = 5103,
        GAME_JOIN_FAILURE = 5104,
        GAME_AUTOJOIN_FAILURE = 5105,
        GAME_AUTOJOIN_CHIPS_ERROR = 5106,
        GAME_AUTOJOIN_TOKENS_ERROR = 5107,
        GAME_CREATE_CHIPS_ERROR = 5108,
        GAME_CREATE_BATTLE_CHIPS_ERROR = 5109,
        GAME_BATTLE_GAME_UNAVAILABLE = 5110,

        INSUFFICIENT_EXP_LEVEL_TO_PLAY = 5200,
        SETTINGS_VIP_ONLY = 5201,
        CHIP_LOCKED = 5202,
        CHIP_MULTI_ONLY = 5203,
        CHIP_VIP_ONLY = 5204,
        COMING_SOON_ON_R1 = 5205,
        COMING_SOON_ON_R2 = 5206,
        COMING_SOON_ON_R3 = 5207,
        TONG_JAR_LOCKED = 5208,
        TONG_JAR_EMPTY = 5209,
        BATTLE_VIP_ONLY = 5210,
        FRIENDS_VIP_ONLY = 5211,
        FREESPIN_VIP_ONLY = 5212,
        FREESPIN_NOT_READY = 5213,

        INSUFFICIENT_GOLD_TO_PURCHASE = 5300,
        INSUFFICIENT_CHIPS_TO_PURCHASE = 5301,
        INSUFFICIENT_ITEMS_TO_PURCHASE = 5302,
        ORDER_CREATION_ERROR = 5303,
        ORDER_PROCESSING_ERROR = 5304,

        INVALID_VOUCHER_CODE = 5305,
        USER_BARRED = 5306,
        INVALID_MAIL = 5307,
        NOT_FB_LOGGED_IN = 5308,
        INVALID_GIFT = 5309,
        GIFT_ALREADY_SENT = 5310,
        GIFT_LIMIT_REACHED = 5311,
        QUICK_BUY_SUCCESS = 5312,

        TOURNAMENT_NOT_STARTED = 5313,
        TOURNAMENT_INACTIVE = 5314,

        ACCOUNT_RESTRICTED = 5315,
        ACCOUNT_RESTRICTED_BET = 5316,
        ALREADY_VIP_UNLIMITED = 5317,
    }
}
