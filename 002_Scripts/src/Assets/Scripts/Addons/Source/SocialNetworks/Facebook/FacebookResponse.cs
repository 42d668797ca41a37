/*
 * Carries the outcome of a Facebook operation, defaulting to an unsuccessful, uncanceled DEFAULT
 * event with empty strings and an empty list. It also defines a UnityEvent type that passes one
 * such object to its listeners.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace JalraNix.Addons
{
    public class FacebookResponseData
    {
        public FacebookResponseData()
        {
            EventCode = FacebookEventCodes.DEFAULT;
            IsSuccessful = false;
            IsCanceled = false;
            Payload = string.Empty;
            RawJson = string.Empty;
            DataList = new List<string>();
        }

        public FacebookEventCodes EventCode;
        public bool IsSuccessful;
        public bool IsCanceled;
        public string Payload;
        public string RawJson;
        public List<string> DataList;
    }

    public class FacebookResponseEvent : UnityEvent<FacebookResponseData>
    {

    }
}
