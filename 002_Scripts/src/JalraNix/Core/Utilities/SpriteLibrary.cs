/*
 * Keeps a lookup of sprites by string key. It is filled from the serialized SpriteEntries on
 * InitSingleton and on every OnEnable, plus any sprites added at runtime. The map holds its own
 * SpriteEntry objects, so SetSprite changes the lookup but never the serialized array. Unknown
 * keys return null.
 */
using System;
using System.Collections.Generic;   
using UnityEngine;  

namespace JalraNix
{
    /// <summary>
    /// Simple Sprite manager that sets-up/maintains a map of attached Image referrences
    /// Meant for UI Image components
    /// </summary>
    public class SpriteLibrary : MonoSingletonBase<SpriteLibrary>
    {
        //-----------------------------------------------------------------

        #region Private Vars 

        [Serializable]
        class SpriteEntry   
        {
            public string SpriteKey;
            public Sprite SpriteObj;

            public SpriteEntry()
            {
                SpriteKey = string.Empty;
                SpriteObj = null;
            }
        }

        [SerializeField]
        SpriteEntry[] SpriteEntries;

        /// <summary>
        /// Lookup keyed by SpriteKey; LoadSprites replaces it as a whole when it rebuilds.
        /// </summary>
        private Dictionary<string, SpriteEntry> _spriteEntries = new Dictionary<string, SpriteEntry>();

        #endregion

        //-----------------------------------------------------------------

        #region MonoSingletonBase Implementations

        protected override void InitSingleton()
        {
            LoadSprites();
        }

        public override void LinkExternalManagers()
        {
        }
        
        #endregion

        //-----------------------------------------------------------------

        #region Unity Life-cycle

        private void OnEnable()
        {
            LoadSprites();
        }

        #endregion

        //-----------------------------------------------------------------

        #region Public Methods

        private void LoadSprites()
        {
            // Rebuilds only when the map size differs from the array length. Duplicate keys keep
            // the first entry, so an array of "a", "a", "b" gives 2 entries against a length of 3
            // and rebuilds on every enable. Runtime additions that change the size are also
            // dropped by the next rebuild.
            if(SpriteEntries != null && _spriteEntries.Count != SpriteEntries.Length)
            {
                if(_spriteEntries.Count != SpriteEntries.Length)
                {
                    _spriteEntries = new Dictionary<string, SpriteEntry>();
                }

                foreach(var spriteEntry in SpriteEntries)
                {
                    AddSprite(spriteEntry.SpriteKey, spriteEntry.SpriteObj);
                }
            }
        }

        private void LoadAtlases()
        {

        }

        public void AddSprite(string spriteKey, Sprite spriteObj)
        {
            // An existing key is left unchanged; use SetSprite to replace its sprite.
            if(!_spriteEntries.ContainsKey(spriteKey))
            {
                _spriteEntries.Add(spriteKey, new SpriteEntry() {SpriteKey = spriteKey, SpriteObj = spriteObj});
            }
        }

        public void SetSprite(string spriteKey, Sprite spriteObj)
        {
            // A missing key is ignored rather than added.
            if(_spriteEntries.ContainsKey(spriteKey))
            {
                _spriteEntries[spriteKey].SpriteObj = spriteObj;
            }
        }

        public Sprite GetSpriteByKey(string spriteKey)
        {
            if(_spriteEntries.ContainsKey(spriteKey))
            {
                return _spriteEntries[spriteKey].SpriteObj;
            }

            return null;
        }

        #endregion
    }
}
