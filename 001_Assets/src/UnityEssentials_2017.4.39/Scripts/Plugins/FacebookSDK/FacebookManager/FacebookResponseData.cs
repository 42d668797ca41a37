/*
 * Plain holder for the outcome of one Facebook operation: an event code, a success flag, the raw
 * JSON and a list of strings. The constructor starts with DEFAULT, unsuccessful, an empty string
 * and an empty list, so no field begins as null.
 */
using System.Collections.Generic;

namespace com.mirifen.fw.core.facebook
{
	public class FacebookResponseData 
	{
        public enum EventCodes { DEFAULT, LOGIN_SUCCESS, LOGIN_FAIL, LOGIN_PUBLISH_SUCCESS, LOGIN_PUBLISH_FAIL, LINK_SHARE, PHOTO_SHARE, APP_REQUEST, GET_APP_USERS, UNKNOWN_EVENT };

        public EventCodes EventCode;
        public bool IsSuccessful;               
        public string RawJson;             

		public List<string> DataList;

        public FacebookResponseData()
        {
            this.EventCode = EventCodes.DEFAULT;
            this.IsSuccessful = false; ;
            this.RawJson = string.Empty;            
            this.DataList = new List<string>();
        }
               
	}
}
