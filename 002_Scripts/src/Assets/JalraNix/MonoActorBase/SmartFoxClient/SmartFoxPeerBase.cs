/*
 * Wraps a SmartFoxServer 2X client in a Unity behaviour. It builds connection, login and room
 * requests from inspector fields and turns the client's events into protected virtual hooks for
 * subclasses. The client lives in _sfsPeer: ConnectSFS creates it and registers listeners before
 * connecting, and Update dispatches its queued events each frame. Callers are expected to Connect,
 * wait for OnConnection, then Login (through crypto init when enabled) and then join rooms. Device
 * and system identifiers are kept in AppPrefs, sent with the login, and replaced by the values the
 * server returns; all logging goes through ShowLogMessage to the overridable OnDebugTrace.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;
using JalraNix.Utilities;

namespace JalraNix.Addons
{
	public abstract class SmartFoxPeerBase : MonoActorBase
	{

		/// <summary>
		/// GUEST and FIREBASE are aliases, not new values: GUEST equals UDID (4) and FIREBASE
		/// equals EMAIL (1). Since LoginSFS sends the cast byte as "LLT", the server cannot tell an
		/// alias from its target.
		/// </summary>
		public enum LoginTypes : byte { USERNAME=0, EMAIL, FACEBOOK, GOOGLE, UDID, APPLE, GUEST = UDID, FIREBASE = EMAIL };
		
		
		[Tooltip("IP address or domain name of the SmartFoxServer 2X instance")]
		public string _HostIP = "127.0.0.1";
		/// <summary>
		/// Not detected here; whatever is set is sent unchanged as "LUI" in the login parameters.
		/// </summary>
		public string _UserIP = "127.0.0.1";
		public string _Username = string.Empty;
		public string _Password = string.Empty;
		public string _FirstName = "You";
		public string _LastName = "-";
		public string _Email = "-";
		public string _CountryCode = string.Empty;
		public string _Gender = "-";
		/// <summary>
		/// Sent as the "LBD" string in the login parameters, in this text form.
		/// </summary>
		public string _BirthDate = "1970-01-01 00:00:00";
		

		/// <summary>
		/// Cast to byte and sent as "LLT"; ignored when _LoginAsGuest is set.
		/// </summary>
		public LoginTypes _LoginType = LoginTypes.FACEBOOK;
		
		/// <summary>
		/// ConnectSFS connects on this TCP port and passes _HostHttpsPort in ConfigData alongside
		/// it.
		/// </summary>
		public int _HostTcpPort = 9933;
		public int _HostWsPort  = 8888;
		public int _HostWssPort = 8843;
		public int _HostHttpsPort = 8443;
		
		/// <summary>
		/// Used both as the ConfigData zone and as the zone of the full LoginRequest.
		/// </summary>
		public string _HostZone  = "BasicExamples";
		/// <summary>
		/// Compared with the joined room's name only to write a trace line.
		/// </summary>
		public string _HostLobby = "The Lobby";
		public string _ProtocolVersion = "1.0.0";
		
		
		public bool _ShowTrace;
		/// <summary>
		/// Makes LoginSFS send a random guest name with no password or login parameters.
		/// </summary>
		public bool _LoginAsGuest;
		/// <summary>
		/// When set, Login starts the crypto handshake and the login is sent from
		/// OnCryptoInitCallback instead.
		/// </summary>
		public bool _UseEncryption;
		
		/// <summary>
		/// AppPrefs key names for the stored identifiers; when left empty, the key getters fall
		/// back to names built from the product name.
		/// </summary>
		[SerializeField] protected string _AppKeyUDID 	= "APP_UDID";
		[SerializeField] protected string _AppKeySID 	= "APP_SID";

		
		/// <summary>
		/// Null until ConnectSFS and set back to null by ResetSFS; Login, JoinRoom and LeaveRoom
		/// dereference it without a check, so Connect must come first.
		/// </summary>
		protected SmartFox _sfsPeer;
		/// <summary>
		/// Snapshot of _HostTcpPort taken at connect time, used for ConfigData and the trace line.
		/// </summary>
		private int _hostPort;
		
		/// <summary>
		/// TRACE messages are logged as they are; the other levels get a "[SFS &gt; LEVEL]" prefix
		/// in ShowLogMessage.
		/// </summary>
		private enum DebugLevels { TRACE, INFO, WARN, ERROR };
		
		protected SmartFoxPeerBase()
		{

		}

		void Update()
		{
			// As Unity is not thread safe, we process the queued up callbacks on every frame
			if (_sfsPeer != null)
				_sfsPeer.ProcessEvents();
		}

		void OnApplicationQuit()
		{
			if (_sfsPeer != null)
			{
				// Listeners are removed before disconnecting, so the disconnect's events reach no
				// subclass hook during shutdown.
				_sfsPeer.RemoveAllEventListeners();

				// Disconnect from SFS2X
				if (_sfsPeer.IsConnected)
					_sfsPeer.Disconnect();
			}
			
			// Show Quit Trace
			ShowLogMessage(DebugLevels.TRACE, "SmartFoxServer Terminated");
		}

		void InitAppIds() 
		{
			// Called for their side effect: each getter stores a fresh identifier in AppPrefs on
			// first run.
			GetUniqueDeviceId();
			GetUniqueSystemId();
		}
		
		public string GetUniqueDeviceId()
		{
			// A stored value wins; only an empty or missing entry falls back to the Unity device
			// identifier, which is then saved so later calls return the same string.
			string deviceId = AppPrefs.GetString(GetAppKeyUDID());
			if (string.IsNullOrEmpty(deviceId))
			{
				deviceId = SystemInfo.deviceUniqueIdentifier;
				SetUniqueDeviceId(deviceId);
			}
			return deviceId;
		}
		
		void SetUniqueDeviceId(string deviceId)
		{
			AppPrefs.SetString(GetAppKeyUDID(), deviceId);
		}

		public string GetUniqueSystemId()
		{
			// Same pattern as the device id, but the fallback comes from CTSystemUtils and is
			// stored under the SID key.
			string systemId = AppPrefs.GetString(GetAppKeySID());
			if (string.IsNullOrEmpty(systemId))
			{
				systemId = CTSystemUtils.GetUniqueSystemIdentifier();
				SetUniqueSystemId(systemId);
			}
			return systemId;
		}
		
		void SetUniqueSystemId(string systemId)
		{
			AppPrefs.SetString(GetAppKeySID(), systemId);
		}


		public string GetAppKey()
		{
			// Spaces are stripped, e.g. product "My Game" gives "MyGame".
			return Application.productName.Replace(" ",string.Empty); // UNIQUE_APP_KEY
		}

		string GetAppKeyUDID()
		{
			// With _AppKeyUDID empty this gives "MyGame-UDID"; GetKeyUDID would give "My
			// Game-UDID" for the same product, so the two match only while the field is set.
			return (string.IsNullOrEmpty(_AppKeyUDID)) ? GetAppKey() + "-UDID" : _AppKeyUDID;
		}
		
		string GetAppKeySID()
		{
			return (string.IsNullOrEmpty(_AppKeySID)) ? GetAppKey() + "-SID" : _AppKeySID;
		}
		
		
		
		// Connect to SmartFoxServer
		void ConnectSFS()
		{
			
			// Init First.
			InitAppIds();
			
			// A new client is built on every call that finds no live connection, so listeners from
			// an older instance are not carried over.
			if (_sfsPeer == null || !_sfsPeer.IsConnected)
			{
				_hostPort = _HostTcpPort;
				_sfsPeer = new SmartFox();
				// Thread-safe mode queues events until ProcessEvents in Update runs them on the
				// main thread.
				_sfsPeer.ThreadSafeMode = true;

				// Set event listeners
				SetListeners();
				
				// Setup SFS2X connection (server address and port)
				ConfigData configData = new ConfigData();
				configData.Host = _HostIP;
				configData.Port = _hostPort;
				configData.HttpsPort = _HostHttpsPort;
				configData.Zone = _HostZone;
				configData.Debug = IsTraceEnabled(); 
				
				ShowLogMessage(DebugLevels.TRACE, "Host:" + _HostIP + " Port:" + _hostPort.ToString() + " Zone:" + _HostZone);
				// Connect to the server
				_sfsPeer.Connect(configData);
			}
			else if(_sfsPeer.IsConnected)
			{
				ShowLogMessage(DebugLevels.TRACE, "Already connected");
				// Overrides of OnConnection must accept a null event, since this path has no
				// server event to pass.
				OnConnection(null);
			}
		}

		// Disconnect from the server
		void DisconnectSFS()
		{
			if (_sfsPeer != null)
			{
				if (_sfsPeer.IsConnected)
					_sfsPeer.Disconnect();
			}
		}

		/// <summary>
		/// Drops the client without disconnecting it; the next Connect builds a new one.
		/// </summary>
		void ResetSFS()
		{
			if (_sfsPeer != null)
				SetListeners (false);
			_sfsPeer = null;
		}

		// Register/Remove SmartFoxServer listeners
		private void SetListeners(bool register = true)
		{
			// The add and remove lists mirror each other; an event added to one must be added to
			// the other. _sfsPeer must be non-null.
			if (register)
			{
			
				_sfsPeer.AddEventListener ( SFSEvent.CONNECTION, new EventListenerDelegate(OnConnectionCallback));
				_sfsPeer.AddEventListener ( SFSEvent.CONNECTION_LOST, new EventListenerDelegate(OnConnectionLostCallback));
				
				_sfsPeer.AddEventListener ( SFSEvent.CRYPTO_INIT, new EventListenerDelegate(OnCryptoInitCallback));
				
				_sfsPeer.AddEventListener ( SFSEvent.LOGIN, new EventListenerDelegate(OnLoginCallback));
				_sfsPeer.AddEventListener ( SFSEvent.LOGIN_ERROR, new EventListenerDelegate(OnLoginErrorCallback));
				_sfsPeer.AddEventListener ( SFSEvent.LOGOUT, new EventListenerDelegate(OnLogoutCallback));
				
				_sfsPeer.AddEventListener ( SFSEvent.PING_PONG,  new EventListenerDelegate(OnPingPongCallback));
				_sfsPeer.AddEventListener ( SFSEvent.ROOM_JOIN, new EventListenerDelegate(OnRoomJoinCallback));
				_sfsPeer.AddEventListener ( SFSEvent.USER_VARIABLES_UPDATE, new EventListenerDelegate(OnUserVariableUpdateCallback));
				_sfsPeer.AddEventListener ( SFSEvent.USER_COUNT_CHANGE, new EventListenerDelegate(OnUserCountChangeCallback));
				_sfsPeer.AddEventListener ( SFSEvent.PROXIMITY_LIST_UPDATE, new EventListenerDelegate(OnProximityListUpdateCallback));
				
				_sfsPeer.AddEventListener ( SFSEvent.EXTENSION_RESPONSE, new EventListenerDelegate(OnExtensionResponseCallback));
				_sfsPeer.AddEventListener ( SFSEvent.PUBLIC_MESSAGE, new EventListenerDelegate(OnPublicMessageCallback));

				// Buddy Events
				_sfsPeer.AddEventListener ( SFSBuddyEvent.BUDDY_LIST_INIT, new EventListenerDelegate(OnBuddyListInitCallback));
				_sfsPeer.AddEventListener ( SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, new EventListenerDelegate(OnBuddyOnlineStateUpdateCallback));
				_sfsPeer.AddEventListener ( SFSBuddyEvent.BUDDY_MESSAGE, new EventListenerDelegate(OnBuddyMessageCallback));
				
				// Set SmartFoxServer Logging Debug/Trace Levels
				_sfsPeer.AddLogListener(LogLevel.DEBUG, new EventListenerDelegate(OnDebugMessage));
				_sfsPeer.AddLogListener(LogLevel.INFO, 	new EventListenerDelegate(OnInfoMessage));
				_sfsPeer.AddLogListener(LogLevel.WARN, 	new EventListenerDelegate(OnWarnMessage));
				_sfsPeer.AddLogListener(LogLevel.ERROR, 	new EventListenerDelegate(OnErrorMessage));
			}
			else
			{
				_sfsPeer.RemoveEventListener ( SFSEvent.CONNECTION, new EventListenerDelegate(OnConnectionCallback));
				_sfsPeer.RemoveEventListener ( SFSEvent.CONNECTION_LOST, new EventListenerDelegate(OnConnectionLostCallback));
				
				_sfsPeer.RemoveEventListener ( SFSEvent.CRYPTO_INIT, new EventListenerDelegate(OnCryptoInitCallback));
				
				_sfsPeer.RemoveEventListener ( SFSEvent.LOGIN, new EventListenerDelegate(OnLoginCallback));
				_sfsPeer.RemoveEventListener ( SFSEvent.LOGIN_ERROR, new EventListenerDelegate(OnLoginErrorCallback));
				_sfsPeer.RemoveEventListener ( SFSEvent.LOGOUT, new EventListenerDelegate(OnLogoutCallback));
				
				_sfsPeer.RemoveEventListener ( SFSEvent.PING_PONG,  new EventListenerDelegate(OnPingPongCallback));
				_sfsPeer.RemoveEventListener ( SFSEvent.ROOM_JOIN, new EventListenerDelegate(OnRoomJoinCallback));
				_sfsPeer.RemoveEventListener ( SFSEvent.USER_VARIABLES_UPDATE, new EventListenerDelegate(OnUserVariableUpdateCallback));
				_sfsPeer.RemoveEventListener ( SFSEvent.USER_COUNT_CHANGE, new EventListenerDelegate(OnUserCountChangeCallback));
				_sfsPeer.RemoveEventListener ( SFSEvent.PROXIMITY_LIST_UPDATE, new EventListenerDelegate(OnProximityListUpdateCallback));
				
				_sfsPeer.RemoveEventListener ( SFSEvent.EXTENSION_RESPONSE, new EventListenerDelegate(OnExtensionResponseCallback));
				_sfsPeer.RemoveEventListener ( SFSEvent.PUBLIC_MESSAGE, new EventListenerDelegate(OnPublicMessageCallback));

				// Buddy Events
				_sfsPeer.RemoveEventListener ( SFSBuddyEvent.BUDDY_LIST_INIT, new EventListenerDelegate(OnBuddyListInitCallback));
				_sfsPeer.RemoveEventListener ( SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, new EventListenerDelegate(OnBuddyOnlineStateUpdateCallback));
				_sfsPeer.RemoveEventListener ( SFSBuddyEvent.BUDDY_MESSAGE, new EventListenerDelegate(OnBuddyMessageCallback));
				
				// Set SmartFoxServer Logging Debug/Trace Levels
				_sfsPeer.RemoveLogListener(LogLevel.DEBUG, new EventListenerDelegate(OnDebugMessage));
				_sfsPeer.RemoveLogListener(LogLevel.INFO,  new EventListenerDelegate(OnInfoMessage));
				_sfsPeer.RemoveLogListener(LogLevel.WARN,  new EventListenerDelegate(OnWarnMessage));
				_sfsPeer.RemoveLogListener(LogLevel.ERROR, new EventListenerDelegate(OnErrorMessage));
			}

		}

		// LOGIN
		private void LoginSFS()
		{
			bool isAlreadyLoggedIn = false;
			// MySelf is set once the server has accepted a login on this client, so a repeat Login
			// skips the request.
			if (_sfsPeer.MySelf != null)
			{
				if (_sfsPeer.MySelf.IsStandardUser() || _sfsPeer.MySelf.IsGuest())
				{
					ShowLogMessage(DebugLevels.TRACE, "Already logged in");
					// As in ConnectSFS, OnLogin then receives null rather than an event.
					OnLogin(null); // Continue with any logic that would have been invoked on Login Success
					isAlreadyLoggedIn = true;
				}
			}
			
			if (!isAlreadyLoggedIn)
			{
				if (_LoginAsGuest)
				{
					// Range with ints excludes the upper bound, so names run from "Guest-10000" to
					// "Guest-49999"; collisions are possible.
					_Username = "Guest-" + UnityEngine.Random.Range(10000,50000).ToString();
					_sfsPeer.Send(new LoginRequest(_Username));
					return;
				}
				
				// Login to the SmartFox Zone. 
				// This will fire the LOGIN event and invoke OnLogin via the callback function below if the login attempt is successful
				// Otherwise, the event will fire the LOGIN_ERROR event and invoke OnLoginError via the callback function below if it fails

				// LPV - Login Protocol Version (for the legacy auth system)
				// LDI - Login Device Id (UDID)
				// LSI - Login System Id (SID)
				// LFN - First Name
				// LLA - Last Name
				// LEM - User Email
				// LGE - User Gender
				// LUI - User IP
				// LCO - Country
				// LPL - Platform
				
				string _LDI = GetLoggedInDeviceId();
				// Prefers the SID stored after the last successful login, else a fresh system
				// identifier.
				string _LSI = AppPrefs.GetString(GetKeySID(),CTSystemUtils.GetUniqueSystemIdentifier());
				
				if (string.IsNullOrEmpty(_LDI))
				{
					_LDI = "UDID:" + _Username;
					_LDI = StringUtils.MD5Hash(_LDI);
				}
				if (string.IsNullOrEmpty(_LSI))
				{
					_LSI = "SID:" + _Username;
					_LSI = StringUtils.MD5Hash(_LSI);
				}
			
				ISFSObject _login_params = new SFSObject();
				// Every parameter below travels in one SFSObject, and the server reads them by
				// these three-letter keys.
				_login_params.PutByte("LLT",(byte)_LoginType);		// Login Type
				_login_params.PutUtfString("LPV",_ProtocolVersion);	// Login Protocol Version

				// Device Information
				_login_params.PutUtfString("LDI",_LDI); // UNIQUEIDENTIFIER
				_login_params.PutUtfString("LSI",_LSI); // UNIQUESYSTEM
			
				_login_params.PutUtfString("LFN",_FirstName);	// First Name if Exists
				_login_params.PutUtfString("LLA",_LastName);	// Last Name if Exists
				_login_params.PutUtfString("LEM",_Email);		// Email if Exists
				_login_params.PutUtfString("LGE",_Gender);		// Gender if Exists
				_login_params.PutUtfString("LUI",_UserIP);		// User IP
				_login_params.PutUtfString("LCO",_CountryCode); // Country Code

				_login_params.PutUtfString("LPL",Application.platform.ToString()); // User Platform

				_login_params.PutUtfString("LBD",_BirthDate);	// User BirthDate

				// Success fires LOGIN and lands in OnLoginCallback; failure fires LOGIN_ERROR.
				_sfsPeer.Send(new LoginRequest(_Username, _Password, _HostZone, _login_params));
			}
			
		}

		//--Public
		
		// Connect to SmartFox Server
		public void Connect()
		{
			// And connect to SmartFoxServer
			ConnectSFS();
		}
		
		// Disconnect from SmartFox Server
		public void Disconnect()
		{
			DisconnectSFS();
		}
		
		public void Login()
		{
			// Needs a connected client, since the handshake goes over the existing connection.
			if (_UseEncryption)
			{
				// Init Encryption before Login
				StartCoroutine(_sfsPeer.InitCrypto());
			}
			else
			{
				LoginSFS();
			}
		}
		
		// Delete the SmartFox Instance
		public void Reset()
		{
			ResetSFS();
		}

		public void JoinRoom(string roomName)
		{
			// The result arrives through ROOM_JOIN, handled by OnRoomJoinCallback.
			_sfsPeer.Send(new JoinRoomRequest(roomName));
		}
		
		public void LeaveRoom()
		{
			_sfsPeer.Send(new LeaveRoomRequest());
		}

		//--
		
		// Device Ids
		public string GetLoggedInDeviceId()
		{
			// Read under GetKeyUDID, which OnLoginCallback overwrites with the server's "LDI"
			// value; before any login it defaults to the Unity device identifier.
			return AppPrefs.GetString(GetKeyUDID(), SystemInfo.deviceUniqueIdentifier);
		}

		string GetKeyUDID()
		{
			// Unlike GetAppKeyUDID, the fallback keeps spaces in the product name.
			return (!string.IsNullOrEmpty(_AppKeyUDID)) ? _AppKeyUDID : Application.productName + "-UDID";
		}
		
		string GetKeySID()
		{
			return (!string.IsNullOrEmpty(_AppKeySID)) ? _AppKeySID : Application.productName + "-SID";
		}

		//--Signal Delegates
		
		// On Connection
		private void OnConnectionCallback(BaseEvent evt)
		{
			// Both keys are read even on success; a missing key would throw here before any hook
			// runs.
			bool success 		= 	(bool)evt.Params ["success"];
			string errorMessage = 	(string)evt.Params ["errorMessage"];

			ShowLogMessage(DebugLevels.TRACE, "On Connection callback got: " + success + " (error : <" + errorMessage + ">)");

			if (success)
			{
				ShowLogMessage(DebugLevels.TRACE, "Connection established successfully");
				ShowLogMessage(DebugLevels.TRACE, "SFS2X API version: " + _sfsPeer.Version);
				ShowLogMessage(DebugLevels.TRACE, "Connection mode is: " + _sfsPeer.ConnectionMode);
				
				OnConnection (evt);
			}
			else
			{
				ShowLogMessage(DebugLevels.ERROR, "Connection Failed");
				// The hook runs first, while _sfsPeer still exists, then ResetSFS clears it so the
				// next Connect starts fresh.
				OnConnectionError (evt);
				
				// Reset all SmartFoxServer events and properties
				ResetSFS();
			}
		}
		
		// On Connection Lost
		private void OnConnectionLostCallback(BaseEvent evt)
		{
			ShowLogMessage(DebugLevels.TRACE, "OnConnectionLost: " + (string)evt.Params["reason"]);
			
			// A "manual" reason, compared in upper case, marks a disconnect the client asked for,
			// so overrides hear only of other losses.
			if (((string)evt.Params["reason"]).ToUpper() != "MANUAL") 	// Custom Exit (Logout)
			{
				OnConnectionLost(evt);
			}
		}
		
		/// <summary>
		/// Also called with a null event when ConnectSFS finds an existing connection.
		/// </summary>
		protected virtual void OnConnection(BaseEvent evt)
		{
		}
		
		protected virtual void OnConnectionError(BaseEvent evt)
		{
		}
		
		protected virtual void OnConnectionLost(BaseEvent evt)
		{
		}

		//--Crypto
		
		// On Crypto Init
		private void OnCryptoInitCallback(BaseEvent evt)
		{
			// On failure only an error is logged; no login is sent and no subclass hook is called.
			if ((bool)evt.Params ["success"])
			{
				ShowLogMessage(DebugLevels.TRACE, "Encryption initialized successfully");
				LoginSFS();
			}
			else
			{
				ShowLogMessage(DebugLevels.ERROR, "Encryption initialization failed: " + (string)evt.Params ["errorMessage"]);
			}
		}
		
		//--Login
		
		// On Login
		private void OnLoginCallback(BaseEvent evt)
		{
			ShowLogMessage(DebugLevels.TRACE, "Logged in successfully");
			string[] _params = new string[evt.Params.Count];
			evt.Params.Keys.CopyTo(_params,0);
			
			// The server's reply must carry "LDI" and "LSI"; storing them makes the next LoginSFS
			// send the server's identifiers instead of local ones.
			SFSObject _login_info = (SFSObject)evt.Params["data"];
			AppPrefs.SetString(GetKeyUDID(),_login_info.GetUtfString("LDI"));
			AppPrefs.SetString(GetKeySID(),_login_info.GetUtfString("LSI"));
			
			OnLogin (evt);
		}
		
		// On Login Error
		private void OnLoginErrorCallback(BaseEvent evt)
		{
			ShowLogMessage(DebugLevels.ERROR, "Login error: " + (string)evt.Params["errorMessage"]);
			ShowLogMessage(DebugLevels.ERROR, "Error code: " + evt.Params["errorCode"].ToString());
			
			OnLoginError(evt);
		}
		
		// On Logout
		private void OnLogoutCallback(BaseEvent evt)
		{
			ShowLogMessage(DebugLevels.TRACE, "OnLogout");
			
			OnLogout(evt);
		}
		
		/// <summary>
		/// Receives null when LoginSFS finds the user already logged in.
		/// </summary>
		protected virtual void OnLogin (BaseEvent evt)
		{
		}
		
		protected virtual void OnLoginError (BaseEvent evt)
		{
		}
		
		protected virtual void OnLogout (BaseEvent evt)
		{
		}

		//--PingPong
		
		// On Ping Pong
		private void OnPingPongCallback (BaseEvent evt)
		{
			OnLag (evt);
		}
		
		
		protected virtual void OnLag (BaseEvent evt)
		{
		}

		//--Room
		
		// On Room Join
		private void OnRoomJoinCallback(BaseEvent evt)
		{
			// Cast directly, so the event must carry a Room under "room".
			Room room = (Room)evt.Params["room"];

			ShowLogMessage(DebugLevels.TRACE, "Joined room: " + room.Name);

			// Subclasses run before the lobby check, which only logs.
			OnRoomJoin(evt);
			
			if (room.Name == _HostLobby)
			{
				ShowLogMessage(DebugLevels.TRACE, "Lobby Joined!");
			}
		}
		
		protected virtual void OnRoomJoin(BaseEvent evt)
		{
		}

		//--Proximity

		// On Proximity List Update
		private void OnProximityListUpdateCallback(BaseEvent evt)
		{
			OnProximityListUpdate (evt);
		}

		protected virtual void OnProximityListUpdate (BaseEvent evt)
		{
		}

		//--Variables
		
		private void OnUserVariableUpdateCallback(BaseEvent evt)
		{
			OnUserVariableUpdate(evt);
		}

		protected virtual void OnUserVariableUpdate(BaseEvent evt)
		{
		}
		
		//--Count
		
		// On User Count Change
		private void OnUserCountChangeCallback(BaseEvent evt)
		{
			OnUserCountChange (evt);
		}

		protected virtual void OnUserCountChange (BaseEvent evt)
		{
		}

		//--Messages
		
		// On Public Message
		private void OnPublicMessageCallback(BaseEvent evt)
		{
			OnPublicMessage (evt);
		}

		protected virtual void OnPublicMessage (BaseEvent evt)
		{
		}
		
		//--Extension
		
		private void OnExtensionResponseCallback(BaseEvent evt)
		{
			// The command name is logged, and the full event is passed on so overrides can read
			// "cmd" and its parameters.
			string cmd = (string)evt.Params["cmd"];
			
			ShowLogMessage(DebugLevels.TRACE, "Server Operation: " + cmd);
			OnOperationResponse(evt);
		}
		
		protected virtual void OnOperationResponse (BaseEvent evt)
		{
		}

		//--Trace

		protected virtual void OnDebugTrace(string traceMessage)
		{
			// Override to use Trace Logging...
			AppDebug.Log(traceMessage, string.Empty);
		}
		
		//--Buddy
		
		// On Buddy List Init
		private void OnBuddyListInitCallback (BaseEvent evt)
		{
			OnBuddyListInit (evt);
		}

		protected virtual void OnBuddyListInit (BaseEvent evt)
		{
		}
		
		// On Buddy Online State Update
		private void OnBuddyOnlineStateUpdateCallback (BaseEvent evt)
		{
			OnBuddyOnlineStateUpdate (evt);
		}

		protected virtual void OnBuddyOnlineStateUpdate (BaseEvent evt)
		{
		}
		
		// On Buddy Message
		private void OnBuddyMessageCallback (BaseEvent evt)
		{
			OnBuddyMessage (evt);
		}
		
		protected virtual void OnBuddyMessage (BaseEvent evt)
		{
		}
		
		//--DEBUG
		protected void DebugEventKeys(BaseEvent evt)
		{
			// Output shows only when ShowLogMessage's trace conditions hold.
			foreach(string element in evt.Params.Keys)
			{
				ShowLogMessage(DebugLevels.TRACE, "key: " + element);
			}
		}

		/// <summary>
		/// The API's DEBUG level maps to TRACE, so these messages get no level prefix.
		/// </summary>
		private void OnDebugMessage (BaseEvent evt)
		{
			string message = (string)evt.Params["message"];
			ShowLogMessage (DebugLevels.TRACE, message);
		}
		
		private void OnInfoMessage (BaseEvent evt)
		{
			string message = (string)evt.Params["message"];
			ShowLogMessage (DebugLevels.INFO, message);
		}
		
		private void OnWarnMessage (BaseEvent evt)
		{
			string message = (string)evt.Params["message"];
			ShowLogMessage (DebugLevels.WARN, message);
		}
		
		private void OnErrorMessage (BaseEvent evt)
		{
			string message = (string)evt.Params["message"];
			ShowLogMessage (DebugLevels.ERROR, message);
		}

		
		//--Internal
		
		private void ShowLogMessage(DebugLevels debugLevel, string message)
		{
			// Both the inherited IsTraceEnabled() and _ShowTrace must be true, else the message is
			// dropped.
			if ((IsTraceEnabled() && _ShowTrace))
			{
				// E.g. WARN with "timeout" becomes "[SFS > WARN] timeout", while a TRACE message
				// passes unchanged.
				message = 	( debugLevel == DebugLevels.TRACE ) ? 
							message : "[SFS > " + debugLevel.ToString() + "] " + message;
				
				OnDebugTrace(message);
			}
		}
		

	}

}
