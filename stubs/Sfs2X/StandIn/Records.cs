// Stand-in for the SmartFoxServer 2X C# client API, server side: what GameServer, a plain in-process stand-in for the
// game's SmartFox server, records (it records requests and answers only with what the run gives it).
using Sfs2X.Entities.Data;

namespace Sfs2X.StandIn
{
    /// <summary>
    /// An extension request as the server received it (Params is a copy taken when it was sent).
    /// RoomId is -1 for a request to the zone extension.
    /// </summary>
    public class RecordedRequest
    {
        internal RecordedRequest(string command, ISFSObject parameters, int roomId, string userName)
        {
            Command = command;
            Params = parameters;
            RoomId = roomId;
            UserName = userName;
        }

        public string Command { get; private set; }
        public ISFSObject Params { get; private set; }
        public int RoomId { get; private set; }
        public string UserName { get; private set; }

        /// <summary>
        /// The game's operation code: the "OPC" string each of its extension requests carries, or null.
        /// </summary>
        public string OpCode
        {
            get
            {
                if (Params == null || !(Params.ContainsKey("OPC")))
                {
                    return null;
                }
                return Params.GetUtfString("OPC");
            }
        }

        public override string ToString()
        {
            return Command + " " + (Params == null ? "null" : Params.ToJson()) + " (user " + UserName + ", room " + RoomId + ")";
        }
    }

    /// <summary>
    /// A login request as the server received it.
    /// </summary>
    public class RecordedLogin
    {
        internal RecordedLogin(string userName, string password, string zone, ISFSObject parameters)
        {
            UserName = userName;
            Password = password;
            Zone = zone;
            Params = parameters;
        }

        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string Zone { get; private set; }
        public ISFSObject Params { get; private set; }
    }

    /// <summary>
    /// A public message (Kind "public", To = the room name) or a buddy message (Kind "buddy", To = the buddy name)
    /// a client sent.
    /// </summary>
    public class RecordedMessage
    {
        internal RecordedMessage(string kind, string from, string to, string message, ISFSObject data)
        {
            Kind = kind;
            From = from;
            To = to;
            Message = message;
            Data = data;
        }

        public string Kind { get; private set; }
        public string From { get; private set; }
        public string To { get; private set; }
        public string Message { get; private set; }
        public ISFSObject Data { get; private set; }

        public override string ToString()
        {
            return Kind + " " + Message + " " + (Data == null ? "null" : Data.ToJson()) + " (user " + From + ", to " + To + ")";
        }
    }
}
