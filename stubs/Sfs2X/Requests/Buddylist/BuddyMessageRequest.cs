// Stand-in for the SmartFoxServer 2X C# client API: a private message to a buddy.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests.Buddylist
{
    public class BuddyMessageRequest : IRequest
    {
        public BuddyMessageRequest(string message, Buddy targetBuddy, ISFSObject parameters)
        {
            Message = message;
            TargetBuddy = targetBuddy;
            Params = parameters;
        }

        internal string Message { get; private set; }
        internal Buddy TargetBuddy { get; private set; }
        internal ISFSObject Params { get; private set; }
    }
}
