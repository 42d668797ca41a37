// Stand-in for the SmartFoxServer 2X C# client API: the SmartFox client.
// There is no socket: Connect reaches the in-process stand-in server (Sfs2X.StandIn.GameServer) when the host is a
// loopback address or "localhost"; any other host fails. In ThreadSafeMode (the default) events and log messages
// are queued and delivered to the listeners only when ProcessEvents is called, on the caller's thread.
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Managers;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.StandIn;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        private readonly object _queueLock = new object();
        private readonly Queue<PendingEvent> _queue = new Queue<PendingEvent>();
        private readonly Dictionary<string, List<EventListenerDelegate>> _listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Dictionary<LogLevel, List<EventListenerDelegate>> _logListeners = new Dictionary<LogLevel, List<EventListenerDelegate>>();
        private readonly SFSBuddyManager _buddyManager = new SFSBuddyManager();
        private ConfigData _config;
        private bool _isConnected;

        public SmartFox()
        {
            ThreadSafeMode = true;
        }

        #region State

        public bool ThreadSafeMode { get; set; }

        public string Version
        {
            get
            {
                // A fixed text, not the version number that the SmartFoxServer client API reports.
                return "stand-in 1.0";
            }
        }

        public string ConnectionMode
        {
            get
            {
                // Gives "in-process" or "none". The real client names its transport, such as
                // socket or HTTP.
                return _isConnected ? "in-process" : "none";
            }
        }

        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
        }

        public User MySelf { get; internal set; }

        public Room LastJoinedRoom { get; internal set; }

        public SFSBuddyManager BuddyManager
        {
            get
            {
                return _buddyManager;
            }
        }

        internal ConfigData Config
        {
            get
            {
                return _config;
            }
        }

        #endregion

        #region Connection and requests

        public void Connect(ConfigData config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            if (_isConnected)
            {
                WriteLog(LogLevel.WARN, "Connect ignored: already connected");
                return;
            }

            _config = config;
            WriteLog(LogLevel.INFO, "Connecting to " + config.Host + ":" + config.Port + " zone " + config.Zone);

            if (GameServer.IsReachable(config.Host))
            {
                _isConnected = true;
                GameServer.Accept(this);
            }
            else
            {
                Hashtable args = new Hashtable();
                args["success"] = false;
                args["errorMessage"] = "Connection failed: " + config.Host + ":" + config.Port + " cannot be reached";
                Raise(new SFSEvent(SFSEvent.CONNECTION, args));
            }
        }

        public void Disconnect()
        {
            if (!_isConnected)
            {
                return;
            }
            GameServer.Release(this);
            ForgetConnection();

            Hashtable args = new Hashtable();
            args["reason"] = "manual";
            Raise(new SFSEvent(SFSEvent.CONNECTION_LOST, args));
        }

        public void Send(IRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (!_isConnected)
            {
                WriteLog(LogLevel.WARN, "Not connected: " + request.GetType().Name + " not sent");
                return;
            }
            WriteLog(LogLevel.DEBUG, "Sending " + request.GetType().Name);
            GameServer.Receive(this, request);
        }

        /// <summary>
        /// Nothing is encrypted in process: the returned coroutine ends at once and CRYPTO_INIT reports success
        /// when the client is connected.
        /// </summary>
        public IEnumerator InitCrypto()
        {
            Hashtable args = new Hashtable();
            args["success"] = _isConnected;
            if (!_isConnected)
            {
                args["errorMessage"] = "Not connected";
            }
            Raise(new SFSEvent(SFSEvent.CRYPTO_INIT, args));
            // CRYPTO_INIT is queued before the caller even iterates the coroutine. The real client
            // raises it only after the coroutine has fetched the key over HTTPS.
            return new List<object>().GetEnumerator();
        }

        #endregion

        #region Listeners and events

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            List<EventListenerDelegate> list;
            if (!_listeners.TryGetValue(eventType, out list))
            {
                list = new List<EventListenerDelegate>();
                _listeners[eventType] = list;
            }
            list.Add(listener);
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            List<EventListenerDelegate> list;
            if (_listeners.TryGetValue(eventType, out list))
            {
                list.Remove(listener);
            }
        }

        public void RemoveAllEventListeners()
        {
            _listeners.Clear();
        }

        public void AddLogListener(LogLevel level, EventListenerDelegate listener)
        {
            List<EventListenerDelegate> list;
            if (!_logListeners.TryGetValue(level, out list))
            {
                list = new List<EventListenerDelegate>();
                _logListeners[level] = list;
            }
            list.Add(listener);
        }

        public void RemoveLogListener(LogLevel level, EventListenerDelegate listener)
        {
            List<EventListenerDelegate> list;
            if (_logListeners.TryGetValue(level, out list))
            {
                list.Remove(listener);
            }
        }

        /// <summary>
        /// Deliver the events queued so far, in order. Events raised while delivering wait for the next call.
        /// </summary>
        public void ProcessEvents()
        {
            int count;
            lock (_queueLock)
            {
                count = _queue.Count;
            }

            for (int i = 0; i < count; i++)
            {
                PendingEvent pending;
                lock (_queueLock)
                {
                    if (_queue.Count == 0)
                    {
                        return;
                    }
                    pending = _queue.Dequeue();
                }
                Dispatch(pending);
            }
        }

        #endregion

        #region Used by the stand-in server

        internal void Raise(BaseEvent evt)
        {
            Enqueue(new PendingEvent { Event = evt });
        }

        internal void WriteLog(LogLevel level, string message)
        {
            bool debug = _config != null && _config.Debug;
            if (!debug && (level == LogLevel.DEBUG || level == LogLevel.INFO))
            {
                return;
            }

            Hashtable args = new Hashtable();
            args["message"] = message;
            Enqueue(new PendingEvent { Event = new BaseEvent("log" + level, args), IsLog = true, Level = level });
        }

        /// <summary>
        /// Drop what the connection held: the user, the room, the buddy list.
        /// </summary>
        internal void ForgetConnection()
        {
            _isConnected = false;
            MySelf = null;
            LastJoinedRoom = null;
            _buddyManager.Clear();
        }

        internal void ClearQueue()
        {
            lock (_queueLock)
            {
                _queue.Clear();
            }
        }

        private void Enqueue(PendingEvent pending)
        {
            if (!ThreadSafeMode)
            {
                // With ThreadSafeMode off, listeners run inside the call that raised the event, on
                // the caller's thread. The real client calls them from its network thread.
                Dispatch(pending);
                return;
            }
            lock (_queueLock)
            {
                _queue.Enqueue(pending);
            }
        }

        private void Dispatch(PendingEvent pending)
        {
            List<EventListenerDelegate> list;
            bool found = pending.IsLog
                ? _logListeners.TryGetValue(pending.Level, out list)
                : _listeners.TryGetValue(pending.Event.Type, out list);
            if (!found)
            {
                return;
            }

            // A listener may add or remove listeners while it runs.
            foreach (EventListenerDelegate listener in list.ToArray())
            {
                listener(pending.Event);
            }
        }

        private class PendingEvent
        {
            public BaseEvent Event;
            public bool IsLog;
            public LogLevel Level;
        }

        #endregion
    }
}
