/*
 * Unity component that maps string keys to RectTransform anchors. The map is filled from an
 * inspector array when the object wakes or is enabled, and from code through AddAnchor. Lookups go
 * through the dictionary; SetAnchor can repoint an existing key but never adds one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalraNix.UI
{
    public class AnchorLibrary : MonoBehaviour
    {
        [SerializeField]
        private AnchorEntry[] AnchorEntries;

        private Dictionary<string, AnchorEntry> _anchorEntries = new Dictionary<string, AnchorEntry>();

        private void OnEnable()
        {
            LoadAnchors();
        }

        private void Awake()
        {
            LoadAnchors();
        }

        private void LoadAnchors()
        {
            // Loading runs only while the dictionary is empty, so the second call from Awake or
            // OnEnable and any later re-enable do nothing. Any entry added through AddAnchor
            // before then also stops the inspector array from loading.
            if (AnchorEntries != null && _anchorEntries.Count == 0)
            {
                if (_anchorEntries.Count != AnchorEntries.Length)
                    _anchorEntries = new Dictionary<string, AnchorEntry>();

                foreach (AnchorEntry entry in AnchorEntries)
                {
                    AddAnchor(entry.AnchorKey, entry.AnchorObj);
                }
            }
        }

        public void AddAnchor(string anchorKey, RectTransform anchorObj)
        {
            // A duplicate key keeps its first entry, so a repeated key in the inspector array is
            // ignored. A null key makes ContainsKey throw ArgumentNullException.
            if (!_anchorEntries.ContainsKey(anchorKey))
            {
                _anchorEntries.Add(anchorKey, new AnchorEntry() { AnchorKey = anchorKey, AnchorObj = anchorObj });
            }
        }

        public void SetAnchor(string anchorKey, RectTransform anchorObj)
        {
            if (_anchorEntries.ContainsKey(anchorKey))
            {
                _anchorEntries[anchorKey].AnchorObj = anchorObj;
            }
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing, so callers must check the result.
        /// </summary>
        public RectTransform GetAnchorByKey(string anchorKey)
        {
            if (_anchorEntries.ContainsKey(anchorKey))
            {
                return _anchorEntries[anchorKey].AnchorObj;
            }

            return null;
        }

        [Serializable]
        public class AnchorEntry
        {
            public string AnchorKey;
            public RectTransform AnchorObj;
        }
    }
}
