// Stand-in for the SmartFoxServer 2X C# client API: the requests the client sends (SmartFox.Send).
// Each keeps what it was given; the in-process server (Sfs2X.StandIn.GameServer) reads it.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    /// <summary>
    /// Empty here, unlike the client API's IRequest, which declares validation and execution
    /// members.
    /// </summary>
    public interface IRequest
    {
    }

    public class LoginRequest : IRequest
    {
        public LoginRequest(string userName) : this(userName, string.Empty, null, null)
        {
        }

        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
        {
            UserName = userName;
            Password = password;
            ZoneName = zoneName;
            Params = parameters;
        }

        internal string UserName { get; private set; }
        internal string Password { get; private set; }
        internal string ZoneName { get; private set; }
        internal ISFSObject Params { get; private set; }
    }

    /// <summary>
    /// Takes only a name here; the client API also accepts a room id, password and room to leave.
    /// </summary>
    public class JoinRoomRequest : IRequest
    {
        public JoinRoomRequest(string roomName)
        {
            RoomName = roomName;
        }

        internal string RoomName { get; private set; }
    }

    public class LeaveRoomRequest : IRequest
    {
    }

    public class ExtensionRequest : IRequest
    {
        public ExtensionRequest(string command, ISFSObject parameters) : this(command, parameters, null)
        {
        }

        public ExtensionRequest(string command, ISFSObject parameters, Room room)
        {
            Command = command;
            Params = parameters;
            Room = room;
        }

        internal string Command { get; private set; }
        internal ISFSObject Params { get; private set; }
        internal Room Room { get; private set; }
    }

    public class PublicMessageRequest : IRequest
    {
        public PublicMessageRequest(string message, ISFSObject parameters)
        {
            Message = message;
            Params = parameters;
        }

        internal string Message { get; private set; }
        internal ISFSObject Params { get; private set; }
    }
}
