/*
 * Reads and writes app settings through static PlayerPrefs calls. A getter returns its default (0,
 * 0f or an empty string unless the caller passes one) when the key is missing.
 */
using UnityEngine;

namespace JalraNix
{
    /// <summary>
    /// App-wide Preferences API
    /// Hands on to PlayerPrefs and saves after each change
    /// </summary>
    public static class AppPrefs
    {
        #region Getters

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        #endregion

        #region Setters

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            // Save runs on every set, so a batch of setter calls writes to disk once per call.
            PlayerPrefs.Save();
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            PlayerPrefs.Save();
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public static void DeleteAll()
        {
            // This removes every PlayerPrefs key of the app, including keys not written through
            // this class.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        #endregion
    }
}
