// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): no messages arrive unless the run sends one with
// FirebaseMessaging.Deliver.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title { get; set; }

        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public FirebaseMessage()
        {
            From = string.Empty;
            Data = new Dictionary<string, string>();
        }

        public string From { get; set; }

        public IDictionary<string, string> Data { get; set; }

        public FirebaseNotification Notification { get; set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; private set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public static class FirebaseMessaging
    {
        private static readonly List<string> _topics = new List<string>();

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Raised only by DeliverToken; the real SDK raises it by itself once the device gets a
        /// registration token.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        /// <summary>
        /// Only records the topic in memory and completes at once; the real SDK registers the
        /// subscription with the messaging service.
        /// </summary>
        public static Task SubscribeAsync(string topic)
        {
            if (!_topics.Contains(topic))
            {
                _topics.Add(topic);
            }
            return Task.CompletedTask;
        }

        public static Task UnsubscribeAsync(string topic)
        {
            _topics.Remove(topic);
            return Task.CompletedTask;
        }

        #region Stand-in only

        /// <summary>Stand-in only: the topics subscribed to so far.</summary>
        public static IList<string> SubscribedTopics
        {
            get { return _topics.AsReadOnly(); }
        }

        /// <summary>Stand-in only: a message arrives (on the caller's thread) and goes to every MessageReceived handler.</summary>
        public static void Deliver(FirebaseMessage message)
        {
            EventHandler<MessageReceivedEventArgs> handlers = MessageReceived;
            if (handlers != null)
            {
                handlers(null, new MessageReceivedEventArgs(message));
            }
        }

        /// <summary>Stand-in only: a registration token arrives and goes to every TokenReceived handler.</summary>
        public static void DeliverToken(string token)
        {
            EventHandler<TokenReceivedEventArgs> handlers = TokenReceived;
            if (handlers != null)
            {
                handlers(null, new TokenReceivedEventArgs(token));
            }
        }

        #endregion
    }
}
