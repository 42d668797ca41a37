/*
 * Singleton that maps string keys set in the inspector to PopupWindow objects and routes show,
 * hide and close-all requests to them. The lookup table is built in InitSingleton, and requests
 * for keys not in it are ignored without error.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace JalraNix.UI {

    public class PopupWindowManager : MonoSingletonBase<PopupWindowManager> {

        [SerializeField]
        private PopupWindowEntry[] _PopupWindows;

        private Dictionary<string, PopupWindowEntry> _popupWindows;

        [System.Serializable]
        private class PopupWindowEntry {
            public string PopupKey;
            public PopupWindow Popup;
            public PopupWindowEntry() {
                PopupKey = string.Empty;
                Popup = null;
            }
        }

		protected override void InitSingleton() {
            InitPopups();
		}

        public override void LinkExternalManagers() {
        }

        private void InitPopups() {
            _popupWindows = new Dictionary<string, PopupWindowEntry>();
            if(_PopupWindows != null) {
                foreach(PopupWindowEntry entry in _PopupWindows) {
                    // When several entries share a key, the first in the array wins and the later
                    // ones can never be reached by key.
                    if(!_popupWindows.ContainsKey(entry.PopupKey)) {
                        _popupWindows.Add(entry.PopupKey, entry);
                    }
                }
            }
        }

        public void CloseAllPopups() {
            foreach(KeyValuePair<string, PopupWindowEntry> entry in _popupWindows) {
                // Hides every registered window with empty params; PopupWindow deactivates the
                // object before forwarding the call to its component.
                entry.Value.Popup.Hide(string.Empty);
            }
        }

        public void ShowPopup(string popupKey, string serializedParams = "", UnityAction<string, string> onPopupAction = null) {
            if(_popupWindows.ContainsKey(popupKey)) {
                _popupWindows[popupKey].Popup.Show(popupKey, serializedParams, onPopupAction);
            }
        }

        public void HidePopup(string popupKey, string serializedParams = "") {
            if(_popupWindows.ContainsKey(popupKey)) {
                _popupWindows[popupKey].Popup.Hide(serializedParams);
            }
        }
    }
}
