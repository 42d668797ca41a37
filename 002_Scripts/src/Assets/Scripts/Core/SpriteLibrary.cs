using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.mirifen.fw.core {
    /// <summary>
    /// Attach this script to hold all references of sprites frequently used by the game
    /// </summary>
    public class SpriteLibrary : MonoBehaviour {
        public SpriteEntry[] SpriteEntries;

        private Dictionary<string, SpriteEntry> _spriteEntries = new Dictionary<string, SpriteEntry>();

        /// <summary>
        /// Awake runs first and loads. This second call finds matching sizes and does nothing.
        /// </summary>
        private void OnEnable() {
            LoadSprites();
        }

        private void Awake() {
            LoadSprites();
        }

        /// <summary>
        /// Initialize the sprite dictionary
        /// </summary>
        private void LoadSprites() {
            // The dictionary is rebuilt only when its size differs from the array. A rebuild
            // starts from an empty dictionary, so sprites added through AddSprite are dropped.
            if (SpriteEntries != null && _spriteEntries.Count != SpriteEntries.Length) {
                if (_spriteEntries.Count != SpriteEntries.Length) {
                    _spriteEntries = new Dictionary<string, SpriteEntry>();
                }

                foreach (SpriteEntry entry in SpriteEntries) {
                    AddSprite(entry.SpriteKey, entry.SpriteObj);
                }
            }
        }

        private void LoadAtlases() {
        }

        /// <summary>
        /// Adding new sprite that doesn't exist in the SpriteLibrary
        /// </summary>
        /// <param name="spriteKey"></param>
        /// <param name="spriteObj"></param>
        public void AddSprite(string spriteKey, Sprite spriteObj) {
            // The first entry for a key wins and later duplicates are ignored. Use SetSprite to
            // replace a sprite. A null key makes the dictionary throw.
            if (!_spriteEntries.ContainsKey(spriteKey)) {
                _spriteEntries.Add(spriteKey, new SpriteEntry {
                    SpriteKey = spriteKey,
                    SpriteObj = spriteObj
                });
            }
        }

        /// <summary>
        /// Setting & overriding the sprite that already exists in the dictionary
        /// </summary>
        /// <param name="spriteKey"></param>
        /// <param name="spriteObj"></param>
        public void SetSprite(string spriteKey, Sprite spriteObj) {
            // Unknown keys are ignored. The stored SpriteEntry is changed in place.
            if (_spriteEntries.ContainsKey(spriteKey)) {
                _spriteEntries[spriteKey].SpriteObj = spriteObj;
            }
        }

        /// <summary>
        /// Get any Sprite object based on its Sprite Key
        /// e.g. Sprite sprite = GameObject.GetComponent&lt;SpriteLibrary&gt;.GetSpriteByKey("Demo_Green");
        /// </summary>
        /// <param name="spriteKey"></param>
        /// <returns></returns>
        public Sprite GetSpriteByKey(string spriteKey) {
            // Returns null for a key that was never loaded or added.
            if (_spriteEntries.ContainsKey(spriteKey)) {
                return _spriteEntries[spriteKey].SpriteObj;
            }
            return null;
        }

        [Serializable]
        public class SpriteEntry {
            public string SpriteKey;
            public Sprite SpriteObj;
        }
    } // end SpriteLibrary
} // end namespace com.mirifen.fw.core
