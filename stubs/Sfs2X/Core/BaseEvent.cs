// Stand-in for the SmartFoxServer 2X C# client API: an event delivered to listeners, its type and its parameters.
// Params is a Hashtable: reading a key that is not there gives null.
using System.Collections;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, Hashtable args)
        {
            Type = type;
            Params = args ?? new Hashtable();
        }

        public string Type { get; private set; }

        public Hashtable Params { get; private set; }

        public override string ToString()
        {
            return Type;
        }
    }
}
