// Stand-in for the SmartFoxServer 2X C# client API: the buddy list event types.
using System.Collections;

namespace Sfs2X.Core
{
    public class SFSBuddyEvent : BaseEvent
    {
        public const string BUDDY_LIST_INIT = "buddyListInit";
        public const string BUDDY_ONLINE_STATE_UPDATE = "buddyOnlineStateChange";
        public const string BUDDY_MESSAGE = "buddyMessage";

        public SFSBuddyEvent(string type, Hashtable args) : base(type, args)
        {
        }
    }
}
