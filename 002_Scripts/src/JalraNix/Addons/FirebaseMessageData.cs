using System;
using UnityEngine;

namespace JalraNix.Addons
{
    /// <summary>
    /// A push message received through Firebase Cloud Messaging, filled from its notification and data payload.
    /// </summary>
    [Serializable]
    public class FirebaseMessageData
    {
        //-----------------------------------------------------------------

        #region Fields

        public string Title;
        public string Contents;
        public string Sender;
        public string OkPrompt;
        public string CancelPrompt;
        public string Action;
        public string Target;
        public string ImageUrl;
        public string ThumbnailUrl;

        #endregion

        //-----------------------------------------------------------------

        #region Public Methods

        public void Init()
        {
            // Resets every field so a reused instance carries nothing over from the previous
            // message.
            Title = string.Empty;
            Contents = string.Empty;
            Sender = string.Empty;
            OkPrompt = string.Empty;
            CancelPrompt = string.Empty;
            Action = string.Empty;
            Target = string.Empty;
            ImageUrl = string.Empty;
            ThumbnailUrl = string.Empty;
        }

        /// <summary>
        /// True when there is a message to show: it has a title or contents.
        /// </summary>
        public bool IsValid()
        {
            // Null and empty both count as missing. The other fields never make a message valid on
            // their own.
            return !string.IsNullOrEmpty(Title) || !string.IsNullOrEmpty(Contents);
        }

        public override string ToString()
        {
            // JsonUtility serializes the public fields, so the result is the message as JSON.
            return JsonUtility.ToJson(this);
        }

        #endregion
    }
}
