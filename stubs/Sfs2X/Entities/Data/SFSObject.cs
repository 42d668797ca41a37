// Stand-in for the SmartFoxServer 2X C# client API: SFSObject, a typed key/value container.
// Values are kept as plain .NET values (string, int, long, double, bool, byte, SFSObject, SFSArray, null).
// Numeric getters read any numeric value (a long read by GetInt works); a value-type getter on a missing or
// null key, or on a value of another kind, raises SFSError. Reference getters give null for a missing key.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Exceptions;

namespace Sfs2X.Entities.Data
{
    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public static SFSObject NewInstance()
        {
            return new SFSObject();
        }

        /// <summary>
        /// Build an SFSObject from JSON text: integers become int (long when they do not fit), reals double,
        /// strings, bools and null as they are, objects SFSObject and arrays SFSArray.
        /// </summary>
        public static SFSObject NewFromJsonData(string json)
        {
            JToken token = SFSDataConvert.ParseJson(json);
            if (token.Type != JTokenType.Object)
            {
                throw new SFSError("The JSON text is not an object: " + json);
            }
            return (SFSObject)SFSDataConvert.FromToken(token);
        }

        #region Keys

        public bool ContainsKey(string key)
        {
            return _data.ContainsKey(key);
        }

        public bool IsNull(string key)
        {
            return Find(key) == null;
        }

        public string[] GetKeys()
        {
            string[] keys = new string[_data.Count];
            _data.Keys.CopyTo(keys, 0);
            return keys;
        }

        public int Size()
        {
            return _data.Count;
        }

        #endregion

        #region Put

        public void PutNull(string key)
        {
            Put(key, null);
        }

        public void PutUtfString(string key, string value)
        {
            Put(key, value);
        }

        public void PutInt(string key, int value)
        {
            Put(key, value);
        }

        public void PutLong(string key, long value)
        {
            Put(key, value);
        }

        public void PutDouble(string key, double value)
        {
            Put(key, value);
        }

        public void PutBool(string key, bool value)
        {
            Put(key, value);
        }

        public void PutByte(string key, byte value)
        {
            Put(key, value);
        }

        public void PutSFSObject(string key, ISFSObject value)
        {
            Put(key, value);
        }

        public void PutSFSArray(string key, ISFSArray value)
        {
            Put(key, value);
        }

        #endregion

        #region Get

        public string GetUtfString(string key)
        {
            return SFSDataConvert.ToUtfString(Find(key), Describe(key));
        }

        public int GetInt(string key)
        {
            return SFSDataConvert.ToInt(Find(key), Describe(key));
        }

        public long GetLong(string key)
        {
            return SFSDataConvert.ToLong(Find(key), Describe(key));
        }

        public double GetDouble(string key)
        {
            return SFSDataConvert.ToDouble(Find(key), Describe(key));
        }

        public bool GetBool(string key)
        {
            return SFSDataConvert.ToBool(Find(key), Describe(key));
        }

        public byte GetByte(string key)
        {
            return SFSDataConvert.ToByte(Find(key), Describe(key));
        }

        public ISFSObject GetSFSObject(string key)
        {
            return SFSDataConvert.ToSFSObject(Find(key), Describe(key));
        }

        public ISFSArray GetSFSArray(string key)
        {
            return SFSDataConvert.ToSFSArray(Find(key), Describe(key));
        }

        #endregion

        public string ToJson()
        {
            return SFSDataConvert.ToToken(this).ToString(Formatting.None);
        }

        public override string ToString()
        {
            return ToJson();
        }

        internal IEnumerable<KeyValuePair<string, object>> Entries
        {
            get
            {
                return _data;
            }
        }

        internal void Put(string key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            _data[key] = value;
        }

        /// <summary>
        /// A deep copy, as the other side of a connection would receive it.
        /// </summary>
        internal SFSObject Copy()
        {
            SFSObject copy = new SFSObject();
            foreach (KeyValuePair<string, object> entry in _data)
            {
                copy.Put(entry.Key, SFSDataConvert.Copy(entry.Value));
            }
            return copy;
        }

        private object Find(string key)
        {
            object value;
            if (key != null && _data.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        private static string Describe(string key)
        {
            return "SFSObject key \"" + key + "\"";
        }
    }
}
