// Stand-in for Firebase Dynamic Links (Firebase.DynamicLinks): no link arrives unless the run sends one with
// DynamicLinks.Deliver.
using System;

namespace Firebase.DynamicLinks
{
    public class ReceivedDynamicLink
    {
        public Uri Url { get; internal set; }
    }

    public sealed class ReceivedDynamicLinkEventArgs : EventArgs
    {
        internal ReceivedDynamicLinkEventArgs(ReceivedDynamicLink link)
        {
            ReceivedDynamicLink = link;
        }

        public ReceivedDynamicLink ReceivedDynamicLink { get; private set; }
    }

    public static class DynamicLinks
    {
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

        /// <summary>Stand-in only: the app is opened through a link; every DynamicLinkReceived handler gets it.</summary>
        public static void Deliver(Uri url)
        {
            EventHandler<ReceivedDynamicLinkEventArgs> handlers = DynamicLinkReceived;
            if (handlers != null)
            {
                handlers(null, new ReceivedDynamicLinkEventArgs(new ReceivedDynamicLink { Url = url }));
            }
        }
    }
}
