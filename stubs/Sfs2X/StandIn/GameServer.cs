// Stand-in for the SmartFoxServer 2X C# client API, server side: a plain in-process stand-in for the game's
// SmartFox server; it records requests and answers only with what the run gives it.
// It accepts connections from SmartFox clients aimed at a loopback host, accepts logins (unless told to refuse the
// next one), joins and leaves rooms (created on demand), passes public and buddy messages, and records every
// extension request. An answer to an extension request is delivered only when the run calls SendExtensionResponse.
// Nothing here touches the network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;

namespace Sfs2X.StandIn
{
    public static class GameServer
    {
        private static readonly object _lock = new object();
        private static readonly List<SmartFox> _clients = new List<SmartFox>();
        private static readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>();
        private static readonly List<Buddy> _buddies = new List<Buddy>();
        private static readonly List<RecordedRequest> _requests = new List<RecordedRequest>();
        private static readonly List<RecordedLogin> _logins = new List<RecordedLogin>();
        private static readonly List<RecordedMessage> _messages = new List<RecordedMessage>();
        private static readonly List<string> _log = new List<string>();
        private static int _lastUserId;
        private static int _lastRoomId;
        private static bool _refuseNextLogin;
        private static string _refuseMessage;
        private static int _refuseCode;

        #region What the run reads

        /// <summary>
        /// Every extension request received since the last Reset or ClearRequests, oldest first.
        /// </summary>
        public static IReadOnlyList<RecordedRequest> Requests
        {
            get
            {
                lock (_lock)
                {
                    return _requests.ToArray();
                }
            }
        }

        /// <summary>
        /// The last extension request with this command (e.g. "OPD"), and with this "OPC" operation code when one is
        /// given (e.g. "GLD"); null when there is none.
        /// </summary>
        public static RecordedRequest LastRequest(string command, string opCode = null)
        {
            lock (_lock)
            {
                for (int i = _requests.Count - 1; i >= 0; i--)
                {
                    RecordedRequest request = _requests[i];
                    if (request.Command == command && (opCode == null || request.OpCode == opCode))
                    {
                        return request;
                    }
                }
                return null;
            }
        }

        public static void ClearRequests()
        {
            lock (_lock)
            {
                _requests.Clear();
            }
        }

        /// <summary>
        /// Every login request received (accepted or refused), oldest first.
        /// </summary>
        public static IReadOnlyList<RecordedLogin> Logins
        {
            get
            {
                lock (_lock)
                {
                    return _logins.ToArray();
                }
            }
        }

        /// <summary>
        /// Every public and buddy message the clients sent, oldest first.
        /// </summary>
        public static IReadOnlyList<RecordedMessage> Messages
        {
            get
            {
                lock (_lock)
                {
                    return _messages.ToArray();
                }
            }
        }

        /// <summary>
        /// One line for each thing that happened on the server.
        /// </summary>
        public static IReadOnlyList<string> Log
        {
            get
            {
                lock (_lock)
                {
                    return _log.ToArray();
                }
            }
        }

        #endregion

        #region What the run tells the server

        /// <summary>
        /// The next login is answered with LOGIN_ERROR carrying this message and code.
        /// </summary>
        public static void RefuseNextLogin(string errorMessage, int errorCode = 0)
        {
            lock (_lock)
            {
                _refuseNextLogin = true;
                _refuseMessage = errorMessage;
                _refuseCode = errorCode;
                Write("will refuse the next login: " + errorMessage + " (code " + errorCode + ")");
            }
        }

        /// <summary>
        /// Send EXTENSION_RESPONSE (Params "cmd", "params") to the logged-in user of that name, or to every
        /// logged-in user when userName is null. It is delivered on the client's next ProcessEvents.
        /// </summary>
        public static void SendExtensionResponse(string cmd, ISFSObject parameters, string userName = null)
        {
            lock (_lock)
            {
                int sent = 0;
                foreach (SmartFox client in LoggedInClients())
                {
                    if (userName != null && client.MySelf.Name != userName)
                    {
                        continue;
                    }
                    Hashtable args = new Hashtable();
                    args["cmd"] = cmd;
                    args["params"] = CopyOf(parameters);
                    client.Raise(new SFSEvent(SFSEvent.EXTENSION_RESPONSE, args));
                    sent++;
                }
                Write("answer " + cmd + " " + (parameters == null ? "null" : parameters.ToJson())
                    + " to " + (userName ?? "every user") + (sent == 0 ? ": no logged-in user to receive it" : ""));
            }
        }

        /// <summary>
        /// SendExtensionResponse with the parameters given as JSON text (see SFSObject.NewFromJsonData).
        /// </summary>
        public static void SendExtensionResponse(string cmd, string json, string userName = null)
        {
            SendExtensionResponse(cmd, SFSObject.NewFromJsonData(json), userName);
        }

        /// <summary>
        /// A user who is not one of the clients writes in public: PUBLIC_MESSAGE to every logged-in client that is
        /// in a room.
        /// </summary>
        public static void SendPublicMessage(string senderName, string message, ISFSObject data)
        {
            lock (_lock)
            {
                User sender = new User(++_lastUserId, senderName, false);
                foreach (SmartFox client in LoggedInClients())
                {
                    if (client.LastJoinedRoom != null)
                    {
                        RaisePublicMessage(client, client.LastJoinedRoom, sender, message, data);
                    }
                }
                Write("public message from " + senderName + ": " + message);
            }
        }

        /// <summary>
        /// A user who is not one of the clients writes to the clients as a buddy: BUDDY_MESSAGE (isItMe false) to
        /// every logged-in client.
        /// </summary>
        public static void SendBuddyMessage(string senderName, string message, ISFSObject data)
        {
            lock (_lock)
            {
                User sender = new User(++_lastUserId, senderName, false);
                foreach (SmartFox client in LoggedInClients())
                {
                    Buddy buddy = client.BuddyManager.GetBuddyByName(senderName) ?? new Buddy(senderName, true);
                    RaiseBuddyMessage(client, buddy, false, sender, message, data);
                }
                Write("buddy message from " + senderName + ": " + message);
            }
        }

        /// <summary>
        /// Put a buddy on the buddy list the server keeps for its users (or change its online state). The clients
        /// learn the list with SendBuddyListInit.
        /// </summary>
        public static void AddBuddy(string name, bool online)
        {
            lock (_lock)
            {
                Buddy buddy = FindBuddy(name);
                if (buddy == null)
                {
                    _buddies.Add(new Buddy(name, online));
                }
                else
                {
                    buddy.IsOnline = online;
                }
                Write("buddy " + name + (online ? " (online)" : " (offline)"));
            }
        }

        /// <summary>
        /// Give every logged-in client the buddy list: their BuddyManager is filled and BUDDY_LIST_INIT
        /// (Params "buddyList", a List of Buddy) is raised.
        /// </summary>
        public static void SendBuddyListInit()
        {
            lock (_lock)
            {
                foreach (SmartFox client in LoggedInClients())
                {
                    List<Buddy> list = new List<Buddy>();
                    foreach (Buddy buddy in _buddies)
                    {
                        list.Add(new Buddy(buddy.Name, buddy.IsOnline));
                    }
                    client.BuddyManager.SetBuddies(list);

                    Hashtable args = new Hashtable();
                    args["buddyList"] = new List<Buddy>(list);
                    client.Raise(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_LIST_INIT, args));
                }
                Write("buddy list sent (" + _buddies.Count + " buddies)");
            }
        }

        /// <summary>
        /// A buddy goes online or offline: BUDDY_ONLINE_STATE_UPDATE (Params "buddy", "isItMe" false) to every
        /// logged-in client that has it on its buddy list.
        /// </summary>
        public static void SetBuddyOnline(string name, bool online)
        {
            lock (_lock)
            {
                Buddy known = FindBuddy(name);
                if (known != null)
                {
                    known.IsOnline = online;
                }

                int told = 0;
                foreach (SmartFox client in LoggedInClients())
                {
                    Buddy buddy = client.BuddyManager.GetBuddyByName(name);
                    if (buddy == null)
                    {
                        continue;
                    }
                    buddy.IsOnline = online;

                    Hashtable args = new Hashtable();
                    args["buddy"] = buddy;
                    args["isItMe"] = false;
                    client.Raise(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, args));
                    told++;
                }
                Write("buddy " + name + (online ? " online" : " offline") + (told == 0 ? ": on no client's buddy list" : ""));
            }
        }

        /// <summary>
        /// Every connection is lost: CONNECTION_LOST (Params "reason") to every connected client.
        /// </summary>
        public static void DropConnections(string reason = "unknown")
        {
            lock (_lock)
            {
                foreach (SmartFox client in _clients)
                {
                    client.ForgetConnection();
                    Hashtable args = new Hashtable();
                    args["reason"] = reason;
                    client.Raise(new SFSEvent(SFSEvent.CONNECTION_LOST, args));
                }
                Write("dropped " + _clients.Count + " connection(s): " + reason);
                _clients.Clear();
            }
        }

        /// <summary>
        /// Forget every client (they find themselves disconnected, with nothing left to deliver), every room, buddy,
        /// record and log line.
        /// </summary>
        public static void Reset()
        {
            lock (_lock)
            {
                foreach (SmartFox client in _clients)
                {
                    client.ForgetConnection();
                    client.ClearQueue();
                }
                _clients.Clear();
                _rooms.Clear();
                _buddies.Clear();
                _requests.Clear();
                _logins.Clear();
                _messages.Clear();
                _log.Clear();
                _lastUserId = 0;
                _lastRoomId = 0;
                _refuseNextLogin = false;
                _refuseMessage = null;
                _refuseCode = 0;
            }
        }

        #endregion

        #region What the clients do (SmartFox calls these)

        internal static bool IsReachable(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            IPAddress address;
            return IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address);
        }

        internal static void Accept(SmartFox client)
        {
            lock (_lock)
            {
                if (!_clients.Contains(client))
                {
                    _clients.Add(client);
                }
                Write("connection from a client (zone " + client.Config.Zone + ")");

                Hashtable args = new Hashtable();
                args["success"] = true;
                client.Raise(new SFSEvent(SFSEvent.CONNECTION, args));
            }
        }

        internal static void Release(SmartFox client)
        {
            lock (_lock)
            {
                _clients.Remove(client);
                Write("disconnected " + NameOf(client));
            }
        }

        internal static void Receive(SmartFox client, IRequest request)
        {
            lock (_lock)
            {
                if (!_clients.Contains(client))
                {
                    Write("request " + request.GetType().Name + " from a client that is no longer connected: ignored");
                    return;
                }

                if (request is LoginRequest)
                {
                    Login(client, (LoginRequest)request);
                }
                else if (request is JoinRoomRequest)
                {
                    JoinRoom(client, (JoinRoomRequest)request);
                }
                else if (request is LeaveRoomRequest)
                {
                    LeaveRoom(client);
                }
                else if (request is ExtensionRequest)
                {
                    Extension(client, (ExtensionRequest)request);
                }
                else if (request is PublicMessageRequest)
                {
                    PublicMessage(client, (PublicMessageRequest)request);
                }
                else if (request is BuddyMessageRequest)
                {
                    BuddyMessage(client, (BuddyMessageRequest)request);
                }
                else
                {
                    Write("request " + request.GetType().Name + " is not handled: ignored");
                    client.WriteLog(LogLevel.WARN, request.GetType().Name + " is not handled by the server");
                }
            }
        }

        private static void Login(SmartFox client, LoginRequest request)
        {
            string zone = string.IsNullOrEmpty(request.ZoneName) ? client.Config.Zone : request.ZoneName;
            _logins.Add(new RecordedLogin(request.UserName, request.Password, zone, CopyOf(request.Params)));

            if (_refuseNextLogin)
            {
                _refuseNextLogin = false;
                Write("login " + request.UserName + " refused: " + _refuseMessage);

                Hashtable error = new Hashtable();
                error["errorMessage"] = _refuseMessage;
                error["errorCode"] = _refuseCode;
                client.Raise(new SFSEvent(SFSEvent.LOGIN_ERROR, error));
                return;
            }

            int id = ++_lastUserId;
            bool isGuest = string.IsNullOrEmpty(request.UserName);
            User user = new User(id, isGuest ? "Guest#" + id : request.UserName, isGuest);
            client.MySelf = user;
            Write("login " + user.Name + " (id " + id + ", zone " + zone + ")");

            // The login answer's data is what the client sent with its login.
            Hashtable args = new Hashtable();
            args["user"] = user;
            args["zone"] = zone;
            // On SmartFoxServer this data comes only from a server-side login handler, and not
            // from the client's login parameters.
            args["data"] = request.Params == null ? new SFSObject() : CopyOf(request.Params);
            client.Raise(new SFSEvent(SFSEvent.LOGIN, args));
        }

        private static void JoinRoom(SmartFox client, JoinRoomRequest request)
        {
            string error = null;
            if (client.MySelf == null)
            {
                error = "Not logged in";
            }
            else if (client.LastJoinedRoom != null && client.LastJoinedRoom.Name == request.RoomName)
            {
                error = "Room already joined: " + request.RoomName;
            }

            if (error != null)
            {
                Write("join room " + request.RoomName + " by " + NameOf(client) + " refused: " + error);
                Hashtable errorArgs = new Hashtable();
                errorArgs["errorMessage"] = error;
                client.Raise(new SFSEvent(SFSEvent.ROOM_JOIN_ERROR, errorArgs));
                return;
            }

            Room room;
            // A room that does not exist yet is created here. SmartFoxServer instead answers a
            // join to an unknown room with ROOM_JOIN_ERROR.
            if (!_rooms.TryGetValue(request.RoomName, out room))
            {
                room = new Room(++_lastRoomId, request.RoomName);
                _rooms[request.RoomName] = room;
            }

            // Joining a room leaves the one joined before.
            client.LastJoinedRoom = room;
            Write("join room " + room.Name + " (id " + room.Id + ") by " + NameOf(client));

            Hashtable args = new Hashtable();
            args["room"] = room;
            client.Raise(new SFSEvent(SFSEvent.ROOM_JOIN, args));
        }

        private static void LeaveRoom(SmartFox client)
        {
            if (client.LastJoinedRoom == null)
            {
                Write("leave room by " + NameOf(client) + ": in no room");
                return;
            }
            Write("leave room " + client.LastJoinedRoom.Name + " by " + NameOf(client));
            client.LastJoinedRoom = null;
        }

        private static void Extension(SmartFox client, ExtensionRequest request)
        {
            if (client.MySelf == null)
            {
                Write("extension " + request.Command + " before login: ignored");
                client.WriteLog(LogLevel.WARN, "Extension request " + request.Command + " sent before login");
                return;
            }

            int roomId = request.Room == null ? -1 : request.Room.Id;
            RecordedRequest recorded = new RecordedRequest(request.Command, CopyOf(request.Params), roomId, client.MySelf.Name);
            _requests.Add(recorded);
            Write("extension " + recorded);
        }

        private static void PublicMessage(SmartFox client, PublicMessageRequest request)
        {
            Room room = client.LastJoinedRoom;
            if (client.MySelf == null || room == null)
            {
                Write("public message by " + NameOf(client) + " outside a room: ignored");
                client.WriteLog(LogLevel.WARN, "Public message sent outside a room");
                return;
            }

            _messages.Add(new RecordedMessage("public", client.MySelf.Name, room.Name, request.Message, CopyOf(request.Params)));
            Write("public message by " + client.MySelf.Name + " in " + room.Name + ": " + request.Message);

            // The room hears it, the sender included.
            foreach (SmartFox other in LoggedInClients())
            {
                if (other.LastJoinedRoom == room)
                {
                    RaisePublicMessage(other, room, client.MySelf, request.Message, request.Params);
                }
            }
        }

        private static void BuddyMessage(SmartFox client, BuddyMessageRequest request)
        {
            if (client.MySelf == null || request.TargetBuddy == null)
            {
                Write("buddy message by " + NameOf(client) + " without a login or a buddy: ignored");
                client.WriteLog(LogLevel.WARN, "Buddy message needs a login and a buddy");
                return;
            }

            User sender = client.MySelf;
            string target = request.TargetBuddy.Name;
            _messages.Add(new RecordedMessage("buddy", sender.Name, target, request.Message, CopyOf(request.Params)));
            Write("buddy message by " + sender.Name + " to " + target + ": " + request.Message);

            // The sender gets its message back; a client logged in as the buddy receives it.
            RaiseBuddyMessage(client, request.TargetBuddy, true, sender, request.Message, request.Params);
            foreach (SmartFox other in LoggedInClients())
            {
                if (other != client && other.MySelf.Name == target)
                {
                    Buddy buddy = other.BuddyManager.GetBuddyByName(sender.Name) ?? new Buddy(sender.Name, true);
                    RaiseBuddyMessage(other, buddy, false, sender, request.Message, request.Params);
                }
            }
        }

        #endregion

        #region Helpers

        private static List<SmartFox> LoggedInClients()
        {
            List<SmartFox> list = new List<SmartFox>();
            foreach (SmartFox client in _clients)
            {
                if (client.MySelf != null)
                {
                    list.Add(client);
                }
            }
            return list;
        }

        private static void RaisePublicMessage(SmartFox client, Room room, User sender, string message, ISFSObject data)
        {
            Hashtable args = new Hashtable();
            args["room"] = room;
            args["sender"] = sender;
            args["message"] = message;
            args["data"] = CopyOf(data);
            client.Raise(new SFSEvent(SFSEvent.PUBLIC_MESSAGE, args));
        }

        private static void RaiseBuddyMessage(SmartFox client, Buddy buddy, bool isItMe, User sender, string message, ISFSObject data)
        {
            Hashtable args = new Hashtable();
            args["buddy"] = buddy;
            args["isItMe"] = isItMe;
            args["sender"] = sender;
            args["message"] = message;
            args["data"] = CopyOf(data);
            client.Raise(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_MESSAGE, args));
        }

        private static Buddy FindBuddy(string name)
        {
            foreach (Buddy buddy in _buddies)
            {
                if (buddy.Name == name)
                {
                    return buddy;
                }
            }
            return null;
        }

        /// <summary>
        /// What crosses the connection is a copy (as SFSObject, since the game casts event data to SFSObject).
        /// </summary>
        private static SFSObject CopyOf(ISFSObject data)
        {
            if (data == null)
            {
                return null;
            }
            SFSObject obj = data as SFSObject;
            if (obj == null)
            {
                throw new ArgumentException("Only SFSObject data can be sent");
            }
            return obj.Copy();
        }

        private static string NameOf(SmartFox client)
        {
            return client.MySelf == null ? "a client not logged in" : client.MySelf.Name;
        }

        private static void Write(string line)
        {
            _log.Add(line);
        }

        #endregion
    }
}
