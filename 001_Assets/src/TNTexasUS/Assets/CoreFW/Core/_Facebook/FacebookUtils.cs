/*
 * Static helpers that build Graph API paths and turn MiniJSON-parsed responses into string
 * dictionaries and lists. Most of them parse with Json.Deserialize, cast the result to
 * Dictionary<string, object>, and read keys with an empty string or empty collection as the
 * default when a key is missing. The manager uses GetProfileDataURL, FromJsonToDict and
 * DeserializeFriendIds for its profile and friend requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook;
using Facebook.MiniJSON;

namespace com.mirifen.fw.core.facebook
{
    public static class FacebookUtils
    {
        //Given list of string and facebook id, path will be 
        // /[facebook id]/?fields=[list of string seperated by comma]
        public static string GetProfileDataURL(string facebookID, List<string> fields)
        {
            // id is always requested first; "me" with [first_name, email] gives
            // "/me?fields=id,first_name,email", and an empty list gives "/me?fields=id".
            string path = string.Format("/{0}?fields=id", facebookID);
            foreach (string field in fields)
            {
                path += "," + field;
            }

            return path;
        }

        //Width, Height, Type(normal,small,album)
        public static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
        {
            string path = string.Format("/{0}/picture", facebookID);

            // Each non-null argument adds an "&name=value" pair; with all three null, the bare
            // picture path is returned with no query.
            string query = width != null ? "&width=" + width.ToString() : string.Empty;
            query += height != null ? "&height=" + height.ToString() : string.Empty;
            query += type != null ? "&type=" + type : string.Empty;

            if (query != string.Empty)
            {
                path += ("?g" + query);
            }

            return path;
        }

        public static Dictionary<string, string> FromJsonToDict(string response)
        {            
            // Values go through Convert.ToString, so numbers and booleans become text and a JSON
            // null becomes an empty string.
            var responseObjs = Json.Deserialize(response) as Dictionary<string, object>;
            var responseDict = new Dictionary<string, string>();

            foreach (KeyValuePair<string, object> pair in responseObjs)
            {
                responseDict.Add(pair.Key, Convert.ToString(pair.Value));
            }

            return responseDict;
        }

        public static Dictionary<string, object> FromJsontoDictObjs(string response)
        {
            return Json.Deserialize(response) as Dictionary<string, object>;
        }

        /// <summary>
        /// Expects the permissions shape {"data":[{"permission":…,"status":…}]} and returns true
        /// only when the key matches with status "granted", stopping at the first match.
        /// </summary>
        public static bool HasPermission(Dictionary<string,object> permissionDict, string permissionKey)
        {
            bool hasPermission = false;

            var responseDict = permissionDict;
            var dataList = (List<object>)responseDict["data"];
            foreach (IDictionary<string, object> perm in dataList)
            {
                var key = (string)perm["permission"];
                var status = (string)perm["status"];
                if ((key == permissionKey) && (status == "granted"))
                {
                    hasPermission = true;
                    break;
                }
            }

            return hasPermission;
        }

        public static Dictionary<string, string> FromJsonToProfile(string response)
        {
            object dataValue;

            // Keeps only first_name; every other profile field is dropped.
            var responseDict = Json.Deserialize(response) as Dictionary<string, object>;            
            var deserialized = new Dictionary<string, string>();

            //only use first name at get
            if (responseDict.TryGetValue("first_name", out dataValue))
            {
                deserialized["first_name"] = (string)dataValue;
            }

            return deserialized;
        }

        public static List<object> FromJsonToArray(string response, string arrayKey)
        {
            object dataValue;
            var responseDict = Json.Deserialize(response) as Dictionary<string, object>;
            var retList = new List<object>();
            // A missing key leaves the empty list, so callers can iterate without a null check.
            if (responseDict.TryGetValue(arrayKey, out dataValue))
            {
                retList = (List<object>)dataValue;
            }

            return retList;
        }

        public static List<string> DeserializeFriendIds(string rawData)
        {
            List<object> dataList = FromJsonToArray(rawData, "data");
            List<string> friendsIds = new List<string>();

            foreach (object dataObj in dataList)
            {
                // Entries whose id is missing give an empty string and are skipped.
                var objectDict = (Dictionary<string, object>)dataObj;
                var facebookId = GetDataValueForKey(objectDict, "id");

                if (facebookId != string.Empty)
                {
                    friendsIds.Add(facebookId);
                }
            }

            return friendsIds;
        }

        public static List<string> FromJsonToListString(string rawData, string arrayKey)
        {
            List<string> dataList = new List<string>();

            // A "[" anywhere selects the array path; otherwise the key's string value is split on
            // commas, so {"to":"1,2"} gives ["1","2"], and a missing key gives one empty string.
            if (rawData.IndexOf("[") >= 0)
            {
                List<object> friendList = FromJsonToArray(rawData, arrayKey);

                foreach (object friend in friendList)
                {
                    dataList.Add(Convert.ToString(friend));
                }
            } 
            else
            {
                var dict = FromJsonToDict(rawData);
                var idsString = GetField(dict, arrayKey);
                dataList = new List<string>(idsString.Split(','));
            }
            

            return dataList;
        }

        public static string DebugJSON(IDictionary<string, object> responseObjs)
        {
            string debug = string.Empty;
            foreach (KeyValuePair<string, object> pair in responseObjs)
            {
                // Every pair ends with a comma, including the last one.
                debug += (pair.Key + ":" + Convert.ToString(pair.Value) + ",");
            }

            return debug;
        }

        public static bool IsFieldTrue(string value)
        {
            // Case-insensitive, so "True" and "TRUE" also count as true.
            return (value.ToLower() == "true") ? true : false;
        }

        public static string GetField(Dictionary<string, string> deserializedJSON, string fieldKey)
        {
            // Missing keys give an empty string rather than throwing.
            return deserializedJSON.ContainsKey(fieldKey) ? deserializedJSON[fieldKey] : string.Empty;
        }

        //Link Share Response: {"didComplete":true,"postId":"<post id>"}
        //didComplete does not appear to be included every time
        public static string GetLinkSharePostId(Dictionary<string, string> deserializedJSON)
        {
            return GetField(deserializedJSON,"postId");
        }

        //App Request Response: {"to":["<user id>", ...],"request":"<request id>"}
        public static string GetAppRequestId(Dictionary<string, string> deserializedJSON)
        {
            return GetField(deserializedJSON, "request");
        }

        //Pay Response: {"response":{"payment_id":"<id>", ...}} -> the object under "response"
        //Empty when the answer has no object under that key
        public static Dictionary<string, object> GetObjectForKey(string json, string key)
        {
            object dataValue;
            var responseDict = Json.Deserialize(json) as Dictionary<string, object>;
            // The empty dictionary is also returned when the JSON does not parse to an object.
            if (responseDict != null && responseDict.TryGetValue(key, out dataValue) && dataValue is Dictionary<string, object>)
            {
                return (Dictionary<string, object>)dataValue;
            }

            return new Dictionary<string, object>();
        }

        public static string GetDataValueForKey(Dictionary<string,object> dictObj, string key)
        {
            object dataValue;
            // The value is cast to string, so the key must hold a JSON string; a missing key gives
            // an empty string.
            if (dictObj.TryGetValue(key, out dataValue))
            {
                return (string) dataValue;
            }

            return string.Empty;
        }


    }
}
