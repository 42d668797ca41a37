/*
 * Wraps one SmartFoxServer 2X client in a Unity component. Connect builds a client, registers
 * every listener and connects over TCP, and Update pumps the queued events once per frame. Each
 * private callback logs the event and forwards it to a protected virtual hook with an empty body,
 * which subclasses override. Calls must run in order: Connect, then Login once the connection hook
 * fires, then room calls. A successful login stores the returned device and server IDs in
 * PlayerPrefs, and the next non-guest login sends them back.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Exceptions;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;

using com.mirifen.fw.utilities;

public abstract class SmartFoxPeerBase : MonoBehaviour 
{
	/// <summary>
	/// The value is cast to byte and sent under "LLT" in the login parameters, so renumbering a
	/// member changes what is sent.
	/// </summary>
	public enum LoginTypes : byte{ USERNAME=0, EMAIL=1, FACEBOOK=2, GOOGLE=3, UDID=4};

	/// <summary>
	/// The tooltip attaches to _HostIP, which ConnectSFS copies into ConfigData.Host.
	/// </summary>
	[Tooltip("IP address or domain name of the SmartFoxServer 2X instance")]
	
	
	public 	string 	_HostIP 		= "127.0.0.1";						
	/// <summary>
	/// Not used for the connection; it is only sent as "LUI" in the login parameters.
	/// </summary>
	public 	string 	_UserIP 		= "127.0.0.1";						
	/// <summary>
	/// Sent as the LoginRequest user name, and overwritten with a random guest name when
	/// _LoginAsGuest is set.
	/// </summary>
	public 	string 	_Username 		= string.Empty;
	public 	string 	_Password 		= string.Empty;
	public 	string 	_FirstName 		= "You";
	public 	string 	_LastName 		= "-";
	public 	string 	_Email 			= "-";
	public 	string 	_CountryCode 	= string.Empty;
	public 	string 	_Gender 		= "-";
	/// <summary>
	/// Sent verbatim as the "LBD" string; nothing here parses or checks its format.
	/// </summary>
	public 	string 	_BirthDate 		= "1970-01-01 00:00:00";

	/// <summary>
	/// ConnectSFS copies this into _hostPort and ConfigData.Port.
	/// </summary>
	public 	int 	_HostTcpPort 	= 9933;
	public 	int 	_HostWsPort 	= 8888;
	public 	int 	_HostWssPort 	= 8843;
	public 	int 	_HostHttpsPort 	= 8443;
	/// <summary>
	/// Sets ConfigData.Debug, and together with _ShowTrace decides whether ShowLogMessage emits
	/// anything.
	/// </summary>
	public 	bool 	_DebugEnabled 	= false;
	public 	bool 	_ShowTrace 		= false;

	/// <summary>
	/// Used twice: as the zone in the connection config and as the zone in the non-guest
	/// LoginRequest.
	/// </summary>
	public 	string 	_HostZone 		= "BasicExamples";
	/// <summary>
	/// Only compared with the joined room's name to write a trace line.
	/// </summary>
	public 	string 	_HostLobby 		= "The Lobby";
	public 	string 	_ProtocolVersion= "1.0.0";

	/// <summary>
	/// PlayerPrefs keys. OnLoginCallback writes the device ID and server ID here, and LoginSFS
	/// reads them back.
	/// </summary>
	public 	string 	_AppKeyUDID 	= "TW_UDID";
	public 	string 	_AppKeySID 		= "TW_SID";

	public LoginTypes _LoginType = LoginTypes.FACEBOOK;

	/// <summary>
	/// A guest login sends only a generated user name, with no parameter object.
	/// </summary>
	public bool 			_LoginAsGuest;
	/// <summary>
	/// When set, Login starts crypto initialisation and defers the login request to
	/// OnCryptoInitCallback.
	/// </summary>
	public bool 			_UseEncryption;

	/// <summary>
	/// Null until ConnectSFS runs, and set back to null by ResetSFS, including after a failed
	/// connection. Update and OnApplicationQuit check for null first.
	/// </summary>
	protected SmartFox 		_sfsPeer;
	private int 			_hostPort;




	//---------------------------------------
	//				UPDATE - Process events		
	//---------------------------------------
	void Update ()
	{
		// With ThreadSafeMode on, the client queues its events, and ProcessEvents dispatches them
		// here on Unity's main thread. Callbacks therefore fire only while this component is
		// updating.
		if (_sfsPeer != null)
			_sfsPeer.ProcessEvents();		
	}



	//---------------------------------------
	//			    APPLICATION QUIT
	//---------------------------------------
	void OnApplicationQuit()
	{
		if (_sfsPeer != null)
		{
			// Listeners are removed before Disconnect, so the disconnection raises no callbacks
			// into a quitting application.
			_sfsPeer.RemoveAllEventListeners();

			if (_sfsPeer.IsConnected)
				_sfsPeer.Disconnect();
		}

		ShowLogMessage (DebugLevels.TRACE, "SmartFoxServer Terminated");
	}

	//--------------------------------------
	//	SFS2X connection management
	//--------------------------------------

	private void ConnectSFS ()
	{
		// Are we connected already?
		if ((_sfsPeer == null) || (!_sfsPeer.IsConnected))
		{
			_hostPort		= _HostTcpPort;
			
			// Create SFS2X client instance
			_sfsPeer 		= new SmartFox();
			// Queues events for the ProcessEvents call in Update instead of raising them on
			// network threads.
			_sfsPeer.ThreadSafeMode = true;
			
			// Set connection parameters
			SetListeners();
			ConfigData cfg 	= new ConfigData();
			cfg.Host 			= _HostIP;			
			cfg.Port 			= _hostPort;
			cfg.HttpsPort 		= _HostHttpsPort;
			cfg.Zone 			= _HostZone;
			cfg.Debug 			= _DebugEnabled;

			ShowLogMessage (DebugLevels.TRACE, "Host:" + _HostIP + " Port:" + _hostPort + " Zone:" + _HostZone);

			// Connect to SFS2X
			_sfsPeer.Connect(cfg);
			return;
		}
		
		// We are already connected
		else if (_sfsPeer.IsConnected)
		{
			ShowLogMessage (DebugLevels.TRACE, "Already connected");
			// Hooks are called with a null event when already connected, so overrides of
			// OnConnection must handle a null evt.
			OnConnection(null);
		}
	}

	/// <summary>
	/// Does nothing when no client exists or it is not connected. Listeners stay attached, so the
	/// resulting CONNECTION_LOST still reaches OnConnectionLostCallback.
	/// </summary>
	private void DisconnectSFS ()
	{
		if (_sfsPeer != null)
			if (_sfsPeer.IsConnected)
				_sfsPeer.Disconnect();
	}

	/// <summary>
	/// SetListeners dereferences _sfsPeer, so this needs an existing client. Afterwards the next
	/// Connect builds a fresh one.
	/// </summary>
	private void ResetSFS()
	{
		SetListeners (false);
		_sfsPeer = null;
	}

	//--------------------------------------
	//		Application event listeners
	//--------------------------------------
	private void SetListeners (bool register = true)
	{
		// The false branch removes exactly the handlers the true branch adds; a new event must be
		// added to both lists.
		if (register)
		{
			_sfsPeer.AddEventListener(SFSEvent.CONNECTION					, OnConnectionCallback);
			_sfsPeer.AddEventListener(SFSEvent.CONNECTION_LOST 				, OnConnectionLostCallback);
			_sfsPeer.AddEventListener(SFSEvent.CRYPTO_INIT 					, OnCryptoInitCallback);
			_sfsPeer.AddEventListener(SFSEvent.LOGIN						, OnLoginCallback);
			_sfsPeer.AddEventListener(SFSEvent.LOGIN_ERROR					, OnLoginErrorCallback);
			_sfsPeer.AddEventListener(SFSEvent.LOGOUT       				, OnLogoutCallback);
			_sfsPeer.AddEventListener(SFSEvent.PING_PONG        			, OnPingPongCallback);
			_sfsPeer.AddEventListener(SFSEvent.ROOM_JOIN                    , OnRoomJoinCallback);
			_sfsPeer.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE		, OnUserVariableUpdateCallback);
			_sfsPeer.AddEventListener(SFSEvent.USER_COUNT_CHANGE			, OnUserCountChangeCallback);
			_sfsPeer.AddEventListener (SFSEvent.PROXIMITY_LIST_UPDATE		, OnProximityListUpdateCallback);
			_sfsPeer.AddEventListener (SFSEvent.EXTENSION_RESPONSE			, OnExtensionResponseCallback);
			_sfsPeer.AddEventListener (SFSEvent.PUBLIC_MESSAGE				, OnPublicMessageCallback);
			_sfsPeer.AddEventListener (SFSBuddyEvent.BUDDY_LIST_INIT		, OnBuddyListInitCallback);
			_sfsPeer.AddEventListener (SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, OnBuddyOnlineStateUpdateCallback);
			_sfsPeer.AddEventListener (SFSBuddyEvent.BUDDY_MESSAGE			, OnBuddyMessageCallback);

			// Add log listeners
			_sfsPeer.AddLogListener(LogLevel.DEBUG, OnDebugMessage);
			// Each SFS log level feeds a handler that maps it to a DebugLevels value before
			// ShowLogMessage.
			_sfsPeer.AddLogListener(LogLevel.INFO, OnInfoMessage);
			_sfsPeer.AddLogListener(LogLevel.WARN, OnWarnMessage);
			_sfsPeer.AddLogListener(LogLevel.ERROR, OnErrorMessage);
		}
		else
		{
			// Remove SFS2X listeners
			_sfsPeer.RemoveEventListener(SFSEvent.CONNECTION				, OnConnectionCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.CONNECTION_LOST			, OnConnectionLostCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.CRYPTO_INIT				, OnCryptoInitCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.LOGIN         			, OnLoginCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.LOGIN_ERROR				, OnLoginErrorCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.LOGOUT        			, OnLogoutCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.PING_PONG 				, OnPingPongCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.ROOM_JOIN          		, OnRoomJoinCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.USER_VARIABLES_UPDATE		, OnUserVariableUpdateCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.USER_COUNT_CHANGE			, OnUserCountChangeCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.PROXIMITY_LIST_UPDATE		, OnProximityListUpdateCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE        , OnExtensionResponseCallback);
			_sfsPeer.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE			, OnPublicMessageCallback);
			_sfsPeer.RemoveEventListener (SFSBuddyEvent.BUDDY_LIST_INIT		, OnBuddyListInitCallback);
			_sfsPeer.RemoveEventListener (SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, OnBuddyOnlineStateUpdateCallback);
			_sfsPeer.RemoveEventListener (SFSBuddyEvent.BUDDY_MESSAGE		, OnBuddyMessageCallback);

			// Remove log listeners
			_sfsPeer.RemoveLogListener(LogLevel.DEBUG, OnDebugMessage);
			_sfsPeer.RemoveLogListener(LogLevel.INFO, OnInfoMessage);
			_sfsPeer.RemoveLogListener(LogLevel.WARN, OnWarnMessage);
			_sfsPeer.RemoveLogListener(LogLevel.ERROR, OnErrorMessage);
		}
	}

	//--------------------------------------
	//		    LOGIN: CONNECTION
	//--------------------------------------

	private void LoginSFS ()
	{
		// Auto logins if user has already logged in
		var alreadyLogged = false;
		// A non-null MySelf means this session already has a logged-in user, so no second
		// LoginRequest is sent and the login hook runs directly.
		if (_sfsPeer.MySelf != null)
		{
			if (_sfsPeer.MySelf.IsStandardUser() || _sfsPeer.MySelf.IsGuest())
			{
				ShowLogMessage (DebugLevels.TRACE, "Already logged in");
				// As with OnConnection, the hook receives a null event here.
				OnLogin(null);
				alreadyLogged = true;
			}
		}

		// Login request
		if (!alreadyLogged)
		{
			if ( _LoginAsGuest )
			{
				// Random.Range with ints excludes the maximum, so the suffix is 10000 to 49999,
				// for example "Guest-23817".
				_Username 				= "Guest-" + UnityEngine.Random.Range (10000, 50000);
				_sfsPeer.Send(new LoginRequest(_Username));
			}
			else
			{
				// On the first run nothing is stored yet, so Unity's deviceUniqueIdentifier is
				// used. Afterwards the value saved from the last login response is used.
				var deviceId 			= GetLoggedInDeviceId();
				// Read from PlayerPrefs as the server ID stored at the last login, falling back to
				// CTSystemUtils.GetUniqueSystemIdentifier() when none is stored.
				var serverId 			= PlayerPrefs.GetString(_AppKeySID, CTSystemUtils.GetUniqueSystemIdentifier());

				// The "LDI" and "LSI" keys must match the keys OnLoginCallback reads back from the
				// login response.
				ISFSObject parameterObj = new SFSObject();
				parameterObj.PutByte	("LLT", (byte) _LoginType);
				parameterObj.PutUtfString("LPV", _ProtocolVersion);		
				parameterObj.PutUtfString("LDI", deviceId);				
				parameterObj.PutUtfString("LSI", serverId);				
				parameterObj.PutUtfString("LFN", _FirstName);			
				parameterObj.PutUtfString("LLA", _LastName);			
				parameterObj.PutUtfString("LEM", _Email);				
				parameterObj.PutUtfString("LGE", _Gender);				
				parameterObj.PutUtfString("LUI", _UserIP);				
				parameterObj.PutUtfString("LCO", _CountryCode);			
				parameterObj.PutUtfString("LPL", Application.platform.ToString());
				parameterObj.PutUtfString("LBD", _BirthDate);			
				
				// Passes the user name, password, zone and custom parameters in one request. The
				// result arrives as LOGIN or LOGIN_ERROR.
				_sfsPeer.Send(new LoginRequest(_Username, _Password, _HostZone, parameterObj));
			}
		}

	}

	//--------------------------------------
	//			      Connection Methods
	//--------------------------------------
	
	public void Connect()
	{
		ConnectSFS();
	}

	public void Disconnect()
	{
		DisconnectSFS();
	}
	
	public void Login()
	{
		// Needs Connect to have created _sfsPeer. With encryption, only the coroutine starts here;
		// LoginSFS runs later from OnCryptoInitCallback, and only on success.
		if (_UseEncryption==true)
			StartCoroutine(_sfsPeer.InitCrypto());
		else
			LoginSFS (); 
	}
	
	public void Reset()
	{
		ResetSFS();
	}

	//--------------------------------------
	//			ROOM MANAGEMENT
	//--------------------------------------

	public void JoinRoom(string roomName)
	{
		// The outcome arrives through ROOM_JOIN and reaches OnRoomJoinCallback.
		_sfsPeer.Send (new JoinRoomRequest(roomName)); // Join game room
	}

	public void LeaveRoom()
	{
		_sfsPeer.Send(new LeaveRoomRequest());
	}
	
	//--------------------------------------
	//			Utility Methods
	//--------------------------------------
	
	public string GetLoggedInDeviceId()
	{
		// Falls back to Unity's device identifier when no ID has been saved under _AppKeyUDID.
		return PlayerPrefs.GetString (_AppKeyUDID, SystemInfo.deviceUniqueIdentifier);
	}

	//---------------------------------------
	// 		CONNECTION EVENTS
	//---------------------------------------
	private void OnConnectionCallback (BaseEvent evt)
	{
		// Both values come from the event's parameter table and are cast to their expected types.
		bool success 		= (bool)evt.Params["success"];
		string error 		= (string)evt.Params["errorMessage"];
		
		ShowLogMessage (DebugLevels.TRACE, "On Connection callback got: " + success + " (error : <" + error + ">)");
		
		if (success)
		{
			ShowLogMessage (DebugLevels.TRACE, "Connection established successfully");
			ShowLogMessage (DebugLevels.TRACE, "SFS2X API version: " + _sfsPeer.Version);
			ShowLogMessage (DebugLevels.TRACE, "Connection mode is: " + _sfsPeer.ConnectionMode);

			OnConnection(evt);
		}	
		else
		{
			ShowLogMessage (DebugLevels.ERROR, "Connection Failed");
			
			OnConnectionError(evt);
			// The failure hook runs before the reset, so overrides can still read _sfsPeer. After
			// the reset, Connect starts from a new client.
			ResetSFS();
		}

	}

	private void OnConnectionLostCallback(BaseEvent evt)
	{
		ShowLogMessage (DebugLevels.TRACE, "OnConnectionLost: " + (string) evt.Params["reason"]);
		
		// The reason is upper-cased before the comparison, so "manual" in any casing is filtered
		// out. Disconnects the client itself asked for never reach OnConnectionLost; other
		// reasons, such as idle or kick, do.
		if (((string)evt.Params["reason"]).ToUpper() != "MANUAL")
		{
			OnConnectionLost (evt);
		}
	}

	protected virtual void OnConnection (BaseEvent evt)
	{
		
	}
	
	protected virtual void OnConnectionError (BaseEvent evt)
	{
		
	}

	protected virtual void OnConnectionLost(BaseEvent evt)
	{

	}

	//-----------------------------------------
	// 		LOGIN EVENTS: LOGIN, LOGOUT
	//-----------------------------------------
	private void OnCryptoInitCallback(BaseEvent evt)
	{
		if ((bool)evt.Params["success"])
		{
			ShowLogMessage (DebugLevels.TRACE, "Encryption initialized successfully");
			// This is the second half of the encrypted login that Login started.
			LoginSFS ();
		}
		else
		{
			ShowLogMessage (DebugLevels.ERROR, "Encryption initialization failed: " + (string)evt.Params["errorMessage"]);
		}
	}
	
	private void OnLoginCallback(BaseEvent evt)
	{
		ShowLogMessage (DebugLevels.TRACE, "Logged in successfully");
		string[] keys = new string[evt.Params.Count];
		evt.Params.Keys.CopyTo(keys, 0);

		// The login response carries a data object with the IDs echoed back under the same keys
		// that LoginSFS sent.
		SFSObject obj = (SFSObject) evt.Params["data"];

		PlayerPrefs.SetString(_AppKeyUDID, obj.GetUtfString("LDI"));
		PlayerPrefs.SetString(_AppKeySID, obj.GetUtfString("LSI"));

		OnLogin(evt);
	}
	
	private void OnLoginErrorCallback(BaseEvent evt)
	{
		ShowLogMessage (DebugLevels.ERROR, "Login error: " + (string)evt.Params["errorMessage"]);
		// The error code is boxed, so it is logged through ToString rather than cast.
		ShowLogMessage (DebugLevels.ERROR, "Error code: " + evt.Params["errorCode"].ToString());

		OnLoginError(evt);
	}

	private void OnLogoutCallback(BaseEvent evt)
	{
		ShowLogMessage (DebugLevels.TRACE, "OnLogout");
		OnLogout(evt);
	}

	protected virtual void OnLogin (BaseEvent evt)
	{
		
	}
	
	protected virtual void OnLoginError (BaseEvent evt)
	{
		
	}

	protected virtual void OnLogout (BaseEvent evt)
	{
		
	}

	//-------------------------------------
	// 		CONNECTION LAG EVENTS
	//-------------------------------------
	private void OnPingPongCallback(BaseEvent evt)
	{
		OnLag (evt);
	}

	protected virtual void OnLag(BaseEvent evt)
	{

	}

	//-----------------------------------------
	// 		ROOM EVENTS
	//-----------------------------------------

	private void OnRoomJoinCallback(BaseEvent evt)
	{
		// The derived OnRoomJoin hook runs before the lobby check, so it sees every room join, the
		// lobby included.
		Room room = (Room)evt.Params["room"];

		ShowLogMessage (DebugLevels.TRACE, "Joined room: " + room.Name);

		//Call derived method to handle even when room has been joined
		OnRoomJoin(evt);

		// Report when the joined room is the Lobby
		if (room.Name == _HostLobby)
		{
			ShowLogMessage (DebugLevels.TRACE, "Lobby Joined!");
		}
	}

	protected virtual void OnRoomJoin(BaseEvent evt)
	{
		
	}

	//---------------------------------------
	// 		PROXIMITY EVENT ROUTINES
	//---------------------------------------
	private void OnProximityListUpdateCallback( BaseEvent evt )
	{
		OnProximityListUpdate (evt);
	}
	
	protected virtual void OnProximityListUpdate(BaseEvent evt)
	{

	}

	//---------------------------------------
	// 		USER VARIABLE UPDATE EVENT ROUTINES
	//---------------------------------------
	private void OnUserVariableUpdateCallback( BaseEvent evt )
	{
		OnUserVariableUpdate (evt);
	}
	
	protected virtual void OnUserVariableUpdate(BaseEvent evt)
	{

	}

	//---------------------------------------
	// 		USER COUNT CHANGE EVENT ROUTINES
	//---------------------------------------
	private void OnUserCountChangeCallback( BaseEvent evt )
	{
		OnUserCountChange (evt);
	}
	
	protected virtual void OnUserCountChange(BaseEvent evt)
	{

	}

	//-----------------------------------------
	// 		Public Messaging Callback
	//-----------------------------------------
	private void OnPublicMessageCallback (BaseEvent evt) 
	{
		OnPublicMessage (evt);
	}

	protected virtual void OnPublicMessage(BaseEvent evt)
	{
	}

	//---------------------------------------
	// 		SERVER RESPONSE EVENT ROUTINES
	//---------------------------------------
	private void  OnExtensionResponseCallback( BaseEvent evt )
	{
		// Only the command name is read here. OnOperationResponse gets the whole event and must
		// read "cmd" and "params" itself.
		string cmd			= (string)evt.Params["cmd"];
		
		ShowLogMessage (DebugLevels.TRACE, "Server Operation: " + cmd);

		OnOperationResponse (evt);
	}

	protected virtual void OnOperationResponse (BaseEvent evt)
	{

	}

	//---------------------------------------
	//  DYNAMIC SERVER LOG RECEIVER INTERFACE
	//---------------------------------------
	protected virtual void OnDebugTrace (string traceMessage)
	{
		// This is the single sink for all log output; passing an empty string as the second
		// argument gives no source name. Override it to redirect logs.
		AppDebug.Log (traceMessage, string.Empty);
	}

	//---------------------------------------
	// 		BUDDY EVENT ROUTINES
	//---------------------------------------
	private void OnBuddyListInitCallback(BaseEvent evt)
	{
		OnBuddyListInit (evt);
	}
	
	protected virtual void OnBuddyListInit(BaseEvent evt)
	{
		
	}
	
	private void OnBuddyOnlineStateUpdateCallback(BaseEvent evt)
	{
		OnBuddyOnlineStateUpdate (evt);
	}
	
	protected virtual void OnBuddyOnlineStateUpdate(BaseEvent evt)
	{
		
	}

	
	private void OnBuddyMessageCallback(BaseEvent evt)
	{
		OnBuddyMessage (evt);
	}
	
	protected virtual void OnBuddyMessage(BaseEvent evt)
	{
		
	}

	//---------------------------------------
	//  LOGGING SUPPORT
	//---------------------------------------
	protected void DebugEventKeys(BaseEvent evt)
	{
		// Make sure to know what's being sent
		// Code to help find issues while debugging
		foreach (string key in evt.Params.Keys)
		{
			// Goes through ShowLogMessage, so nothing is printed unless both _DebugEnabled and
			// _ShowTrace are set.
			ShowLogMessage (DebugLevels.TRACE, "key: " + key);
		}
	}
	//-----------------------------------------
	// 		DEBUG OUTPUT
	//-----------------------------------------

	private enum DebugLevels : int {TRACE=0, INFO=1, WARN=2, ERROR=3 }

	private void OnDebugMessage(BaseEvent evt)
	{	
		string message = (string)evt.Params["message"];
		// SFS DEBUG messages map to TRACE, so they are printed without a level prefix.
		ShowLogMessage (DebugLevels.TRACE, message);
	}

	private void OnInfoMessage(BaseEvent evt)
	{	
		string message = (string)evt.Params["message"];
		ShowLogMessage (DebugLevels.INFO, message);
	}
		
	private void OnWarnMessage(BaseEvent evt)
	{
		string message = (string)evt.Params["message"];
		ShowLogMessage (DebugLevels.WARN, message);
	}
		
	private void OnErrorMessage(BaseEvent evt)
	{
		string message = (string)evt.Params["message"];
		ShowLogMessage (DebugLevels.ERROR, message);
	}
	
	private void ShowLogMessage(DebugLevels debugLevel,  string message)
	{
		if (_DebugEnabled && _ShowTrace)
		{
			// Only non-trace levels get a prefix. For example, ERROR with "Connection Failed"
			// becomes "[SFS > ERROR] Connection Failed", while a TRACE message passes through
			// unchanged.
			message = (debugLevel == DebugLevels.TRACE) ? message : "[SFS > " + debugLevel.ToString() + "] " + message;
			OnDebugTrace (message);
		}
	}
}
