/*
 * Holds localized strings parsed from a serialized XML text asset into a flat dictionary. Each key
 * is the language code and the text key joined by a dash. LoadContent must run before
 * GetLocalizedString, because it creates the dictionary; SetLocale only picks the language code
 * that later lookups put in front. A lookup returns an empty string when the current language has
 * no entry for the key.
 */
using System;
using UnityEngine;  
using System.Collections.Generic;

namespace JalraNix
{
    /// <summary>
    /// Expected XML structure
    /// <Content textKey="WELCOME"><US>Welcome</US><PH>Maligayang Pagdating</PH></Content>
    /// <Content textKey="EXPIRED"><US>Expired</US></Content>
    /// </summary>
    public class LocalizationManager : MonoSingletonBase<LocalizationManager>
    {
        //-----------------------------------------------------------------

        #region My types

        //Lookup: https://cldr.unicode.org/translation/language-codes
        public enum LanguageCodes
        {
            US, //reserved for standard US/English
            PH, //Filippino
            ES, //Spanish 
        }

        #endregion

        //-----------------------------------------------------------------

        #region Private Vars

        [SerializeField]
        private TextAsset _ContentFile;
       
        Dictionary<string, string> _localeEntries;
        /// <summary>
        /// Starts as US, the enum's first member, until SetLocale is called.
        /// </summary>
        private LanguageCodes _languageCode;

        #endregion

        //-----------------------------------------------------------------

        #region MonoSingletonBase Implementations

        protected override void InitSingleton()
        {
            InitStrings();
        }

        public override void LinkExternalManagers()
        {
        }

        #endregion 
       
        //-----------------------------------------------------------------

        #region Methods

        private void InitStrings()
        { 

        }
        
        //-----------------------------------------------------------------
 
        private System.Xml.XmlDocument _xmlDoc = new System.Xml.XmlDocument();
        
        public void LoadContent()
        { 
            // A new dictionary is made on each call, so reloading drops every earlier entry.
            _localeEntries = new Dictionary<string, string>();
            
            // With XmlResolver cleared, the parser does not fetch external DTDs or entities. Any
            // parse error goes to the catch.
            try
            {
                //load XML document   
                _xmlDoc.XmlResolver = null;
                _xmlDoc.LoadXml(_ContentFile.text); 
                TraceLog("Loaded XML Resource file: " + _ContentFile.name);

                //Select all <Content> root nodes
                var rootNodes = _xmlDoc.GetElementsByTagName("Content");

                //iterate over each root node
                foreach(System.Xml.XmlNode eachNode in rootNodes)
                {
                    //select all child nodes under the root node tag w/ attribute key 
                    var leafNodes = eachNode.ChildNodes;  

                    // Each child element's tag is the language code and its text is the
                    // translation. A Content with textKey "WELCOME" and a US child holding
                    // "Welcome" becomes the entry "US-WELCOME". A Content without textKey, or a
                    // repeated language/key pair, throws; the catch logs it, every entry after
                    // that point is skipped, and earlier entries stay.
                    foreach(System.Xml.XmlNode childNode in leafNodes)
                    {
                        // update the content dictionary data with new values
                        _localeEntries.Add(
                            ToLocaleKey(childNode.Name, eachNode.Attributes["textKey"].Value),
                            childNode.InnerText
                        );
                    }
                }
            }
            catch(Exception ex)
            {
                TraceError("Unable to load XML Resource file: " + _ContentFile.name  + "\n Error: " + ex);
            }
        } 
        #endregion

        //-----------------------------------------------------------------

        #region Public Methods

        public void SetLocale(LanguageCodes languageCode = LanguageCodes.US)
        {
            _languageCode = languageCode;
        }

        /// <summary>
        /// Builds the same "CODE-key" form as GetLocaleKey, but for a language given by the caller.
        /// </summary>
        private string ToLocaleKey(LanguageCodes languageCode, string stringKey)
        {
            return languageCode.ToString() + "-" + stringKey;
        }
        
        private string ToLocaleKey(string languageCode, string stringKey)
        {
            return languageCode + "-" + stringKey;
        }
        
        private string GetLocaleKey(string stringKey)
        {
            return _languageCode.ToString() + "-" + stringKey;
        }
        
        public string GetLocalizedString(string stringKey)
        {
            string localizedString = string.Empty;

            // With locale PH and key "EXPIRED", the lookup key is "PH-EXPIRED". If only a US entry
            // exists, the result is empty; there is no fallback to US.
            var localeKey = GetLocaleKey(stringKey);
            
            if(_localeEntries.ContainsKey(localeKey))
            {
                localizedString = _localeEntries[localeKey];
            }
            return localizedString;
        }


        #endregion
    }
}
