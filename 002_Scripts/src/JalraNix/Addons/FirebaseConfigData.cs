using System;

namespace JalraNix.Addons
{
    /// <summary>
    /// A Remote Config key and its default value, set in the inspector.
    /// </summary>
    [Serializable]
    public class FirebaseConfigData
    {
        /// <summary>
        /// Keys must be unique and non-null, or Dictionary.Add in InitManager throws.
        /// </summary>
        public string Key;
        public string Value;
    }
}
