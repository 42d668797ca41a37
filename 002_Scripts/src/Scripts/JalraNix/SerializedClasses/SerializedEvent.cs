/*
 * Static helpers for this two-string UnityEvent: they parse an action name into an enum with a
 * fallback, and convert values to and from JSON with JsonUtility.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix
{
    /// <summary>
    /// Common structure used to stipulate action/data information inside of poolable and
    /// serializable component overrides and serialization as a string.
    /// </summary>
    [System.Serializable]
    public class SerializedEvent : UnityEvent<string, string>
    {
        #region Serialization Methods - STATIC
        public static T GetSerializedAction<T>(string actionString)
        {
            // T must be an enum with at least one member. GetValues runs outside the try block,
            // and its first entry is the fallback result.
            T retVal = (T)Enum.GetValues(typeof(T)).GetValue(0);

            try
            {
                var action = (T)Enum.Parse(typeof(T), actionString);
                // Parse also accepts numbers. For example, "7" for a two-member enum fails
                // IsDefined and falls back, while a flags combination such as "A, B" passes the
                // comma check. Null or unknown names throw an ArgumentException, which is caught,
                // and the fallback is returned.
                if (Enum.IsDefined(typeof(T), action) | action.ToString().Contains(","))
                {
                    retVal = action;
                }
            }
            catch (ArgumentException)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Fields missing from the JSON keep the values new T() gave them. Public properties are
        /// not filled.
        /// </summary>
        public static T Deserialize<T>(string serializedEvent) where T: new()
        {
            T retVal = new T();
            JsonUtility.FromJsonOverwrite(serializedEvent, retVal);
            return retVal;
        }

        public static string Serialize<T>(T value)
        {
            return JsonUtility.ToJson(value);
        }
        #endregion
    }
}
