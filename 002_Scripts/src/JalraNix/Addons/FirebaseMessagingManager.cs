/*
 * Connects Firebase Cloud Messaging to the app. Start hooks the SDK's message and token events and
 * subscribes to each serialized topic. Each incoming message becomes a FirebaseMessageData, filled
 * from the notification block and then from known data-payload keys. It is added to a queue, and
 * listeners registered through OnMessageReceived(UnityAction) are told. Consumers take messages
 * from the queue oldest first with FetchMessage. OnDestroy removes both SDK handlers, so the
 * static events no longer refer to this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine; 
using UnityEngine.UI;
using UnityEngine.Events; 
using Firebase;
using Firebase.Messaging;

namespace JalraNix.Addons
{
    /// <summary>
    /// Handles the Firebase Cloud Messaging features of the app.
    /// </summary>
    public class FirebaseMessagingManager : MonoSingletonBase <FirebaseMessagingManager>
    {
        //-----------------------------------------------------------------

        #region Private Vars

        [SerializeField]
        private string[] _Topics;
        [SerializeField] 
        private Text _DebugText;

        /// <summary>
        /// Carries no payload. Listeners only learn that a message arrived and must call
        /// FetchMessage to read it.
        /// </summary>
        private UnityEvent _onMessageReceived = new UnityEvent();
        
        /// <summary>
        /// Works as a FIFO queue: the handler adds at the end, and FetchMessage removes index 0.
        /// </summary>
        private List<FirebaseMessageData> _firebaseMessages = new List<FirebaseMessageData>();

        #endregion
        
        //-----------------------------------------------------------------

        #region MonoSingletonBase Implementations

        protected override void InitSingleton()
        {
        }

        public override void LinkExternalManagers()
        {
        }

        #endregion

        //-----------------------------------------------------------------

        #region Unity Life-cycle

        private void Start()
        {
            LinkExternalManagers();
            InitManager();
        }

        private void OnDestroy()
        {
            //unsubscribe from Message received and token received event handlers
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
        }

        #endregion
        
        //-----------------------------------------------------------------    
        
        #region Firebase SDK Integration

        private void InitManager()
        {
            //subscribe to Message received and token received event handlers
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;

            // An empty topic array skips subscribing; topics can still be added later through
            // SubscribeToTopic.
            if (_Topics.Length > 0)
            {
                foreach (var topic in _Topics)
                {
                    SubscribeToTopic(topic);
                }
            }
            
            DebugLog("Firebase Messaging Initialized");
        }

        private void DebugLog(string logText)
        {
            TraceLog(logText);
        }

        /// <summary>
        /// Shares its name with the SDK handler below. The += in InitManager binds the (object,
        /// MessageReceivedEventArgs) overload, because only that one matches the event's delegate
        /// type. A null action is ignored.
        /// </summary>
        public void OnMessageReceived(UnityAction onMessageReceived)
        {
            if (onMessageReceived != null)
            {
                _onMessageReceived.AddListener(onMessageReceived);
            }
        }

        public void SubscribeToTopic(string topic)
        {
            // Starts the subscription and returns without waiting for the returned task, so its
            // completion or failure is not observed here.
            FirebaseMessaging.SubscribeAsync(topic);
        }

        public void UnsubscribeToTopic(string topic)
        {
            FirebaseMessaging.UnsubscribeAsync(topic);
        }

        public FirebaseMessageData FetchMessage()
        {
            var msgData = new FirebaseMessageData();

            // With nothing queued, the result is a newly constructed FirebaseMessageData. Init has
            // not been called on it, unlike the messages built by the handler.
            if (_firebaseMessages.Count > 0)
            {
                msgData = _firebaseMessages[0];
                _firebaseMessages.RemoveAt(0);
            }   
            
            return msgData;
        }
        
        // Handle message received event
        public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            //auto populate FCM data in fields
            var notif = e.Message.Notification;
            var fcmData = new FirebaseMessageData();
            fcmData.Init();

            // The notification title and body are set first so the data-payload loop below can
            // override them. A notification Title of "A" with a data Title of "B" ends as "B".
            if (notif != null)
            {
                fcmData.Title   = notif.Title;
                fcmData.Contents = notif.Body;    
            }

            //check for "From" if exists - this is equivalent as the Sender
            if (e.Message.From.Length > 0)
                fcmData.Sender = e.Message.From;
            
            //check for notification payload data
            if (e.Message.Data.Count > 0)
            {
                // Keys are matched exactly, including case. Keys not in this list are dropped.
                foreach (KeyValuePair<string, string> iter in e.Message.Data)
                {
                    switch (iter.Key)
                    {
                        case "Title":
                            fcmData.Title = iter.Value;
                            break;
                        case "Contents":
                            fcmData.Contents = iter.Value;
                            break;
                        case "OkPrompt":
                            fcmData.OkPrompt = iter.Value;
                            break;
                        case "CancelPrompt":
                            fcmData.CancelPrompt = iter.Value;
                            break;
                        case "Action":
                            fcmData.Action = iter.Value;
                            break;
                        case "Target":
                            fcmData.Target = iter.Value;
                            break;
                        case "ImageUrl":
                            fcmData.ImageUrl = iter.Value;
                            break;
                        case "ThumbnailUrl":
                            fcmData.ThumbnailUrl = iter.Value;
                            break;
                        default:
                            break;
                    }
                }
            }
            
            DebugLog("Received FCM : " + fcmData);
            // The message is queued before listeners run. A listener that calls FetchMessage gets
            // the oldest queued message, which is this one only when the queue was empty.
            _firebaseMessages.Add(fcmData);

            _onMessageReceived.Invoke();
        }

        // Handle token received event
        public virtual void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            DebugLog("Received Registration Token: " + token.Token);
        }

        #endregion        
    }
}
