// Stand-in for the SmartFoxServer 2X C# client API: the value conversions behind SFSObject and SFSArray
// (typed reads, JSON in and out through Newtonsoft.Json, deep copies).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Exceptions;

namespace Sfs2X.Entities.Data
{
    internal static class SFSDataConvert
    {
        #region Typed reads

        public static int ToInt(object value, string what)
        {
            return Convert.ToInt32(RequireNumber(value, what), CultureInfo.InvariantCulture);
        }

        public static long ToLong(object value, string what)
        {
            return Convert.ToInt64(RequireNumber(value, what), CultureInfo.InvariantCulture);
        }

        public static double ToDouble(object value, string what)
        {
            return Convert.ToDouble(RequireNumber(value, what), CultureInfo.InvariantCulture);
        }

        public static byte ToByte(object value, string what)
        {
            return Convert.ToByte(RequireNumber(value, what), CultureInfo.InvariantCulture);
        }

        public static bool ToBool(object value, string what)
        {
            if (value is bool)
            {
                return (bool)value;
            }
            throw Mismatch(value, what, "a bool");
        }

        public static string ToUtfString(object value, string what)
        {
            if (value == null || value is string)
            {
                return (string)value;
            }
            throw Mismatch(value, what, "a string");
        }

        public static ISFSObject ToSFSObject(object value, string what)
        {
            if (value == null || value is ISFSObject)
            {
                return (ISFSObject)value;
            }
            throw Mismatch(value, what, "an SFSObject");
        }

        public static ISFSArray ToSFSArray(object value, string what)
        {
            if (value == null || value is ISFSArray)
            {
                return (ISFSArray)value;
            }
            throw Mismatch(value, what, "an SFSArray");
        }

        private static object RequireNumber(object value, string what)
        {
            bool isNumber = value is byte || value is sbyte || value is short || value is ushort || value is int
                || value is uint || value is long || value is ulong || value is float || value is double
                || value is decimal;
            if (!isNumber)
            {
                throw Mismatch(value, what, "a number");
            }
            return value;
        }

        private static SFSError Mismatch(object value, string what, string wanted)
        {
            if (value == null)
            {
                return new SFSError(what + " has no value (wanted " + wanted + ")");
            }
            return new SFSError(what + " holds a " + value.GetType().Name + ", not " + wanted);
        }

        #endregion

        #region JSON

        public static JToken ParseJson(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return JToken.ReadFrom(reader);
            }
        }

        public static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    SFSObject obj = new SFSObject();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        obj.Put(property.Name, FromToken(property.Value));
                    }
                    return obj;

                case JTokenType.Array:
                    SFSArray array = new SFSArray();
                    foreach (JToken item in (JArray)token)
                    {
                        array.Add(FromToken(item));
                    }
                    return array;

                case JTokenType.Integer:
                    long number = token.Value<long>();
                    if (number >= int.MinValue && number <= int.MaxValue)
                    {
                        return (int)number;
                    }
                    return number;

                case JTokenType.Float:
                    return token.Value<double>();

                case JTokenType.String:
                    return token.Value<string>();

                case JTokenType.Boolean:
                    return token.Value<bool>();

                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;

                default:
                    throw new SFSError("Unsupported JSON value: " + token.ToString(Formatting.None));
            }
        }

        public static JToken ToToken(object value)
        {
            SFSObject obj = value as SFSObject;
            if (obj != null)
            {
                JObject json = new JObject();
                foreach (KeyValuePair<string, object> entry in obj.Entries)
                {
                    json[entry.Key] = ToToken(entry.Value);
                }
                return json;
            }

            SFSArray array = value as SFSArray;
            if (array != null)
            {
                JArray json = new JArray();
                foreach (object item in array.Items)
                {
                    json.Add(ToToken(item));
                }
                return json;
            }

            if (value == null)
            {
                return JValue.CreateNull();
            }
            return new JValue(value);
        }

        #endregion

        public static object Copy(object value)
        {
            SFSObject obj = value as SFSObject;
            if (obj != null)
            {
                return obj.Copy();
            }

            SFSArray array = value as SFSArray;
            if (array != null)
            {
                return array.Copy();
            }

            // Every other value kept is immutable.
            return value;
        }
    }
}
