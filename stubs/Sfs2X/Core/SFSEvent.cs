// Stand-in for the SmartFoxServer 2X C# client API: the client's event types.
using System.Collections;

namespace Sfs2X.Core
{
    /// <summary>
    /// Only some event types are defined in this stub, while the SmartFoxServer 2X SFSEvent class
    /// has many more, such as USER_ENTER_ROOM.
    /// </summary>
    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string CRYPTO_INIT = "cryptoInit";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string PING_PONG = "pingPong";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string USER_COUNT_CHANGE = "userCountChange";
        public const string PROXIMITY_LIST_UPDATE = "proximityListUpdate";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string PUBLIC_MESSAGE = "publicMessage";

        public SFSEvent(string type, Hashtable args) : base(type, args)
        {
        }
    }
}
