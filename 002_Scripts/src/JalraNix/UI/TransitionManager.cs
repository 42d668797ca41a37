/*
 * Singleton that maps string keys set in the inspector to TransitionWindow objects and forwards
 * show, hide and close-all requests to them. The table is built in InitSingleton and rebuilt from
 * the same array whenever LinkExternalManagers runs, replacing the previous dictionary. Unknown
 * keys are ignored, and show and hide animate by default.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace JalraNix.UI {

    /// <summary>
    /// This class handles Transition Windows.
    /// 
    /// Register all instances of TransitionWindow having at least a TransitionBase
    /// implementation attached to the gameObject.
    /// </summary>
    public class TransitionManager : MonoSingletonBase<TransitionManager>  {

        /// <summary>
        /// A TransitionWindow entry contains a unique string Key and a TransitionWindow
        /// instance containing the ITransitionable component.
        /// </summary>
        [System.Serializable]
        private class TransitionEntry {
            public string TransitionKey;
            public TransitionWindow Transition;
            public TransitionEntry() {
                TransitionKey = string.Empty;
                Transition = null;
            }
        }

        [SerializeField]
        private TransitionEntry[] _TransitionWindows;

        /// <summary>
        /// Rebuilt by InitTransitions, with the serialized array as its source.
        /// </summary>
        private Dictionary<string, TransitionEntry> _transitionWindows;

        protected override void InitSingleton() {
            InitTransitions();
        }

        public override void LinkExternalManagers() {
            InitTransitions();
        }

        private void InitTransitions() {
            _transitionWindows = new Dictionary<string, TransitionEntry>();
            if(_TransitionWindows != null) {
                foreach(TransitionEntry entry in _TransitionWindows) {
                    // For duplicate keys the first entry in the array is kept, and later ones
                    // cannot be reached.
                    if(!_transitionWindows.ContainsKey(entry.TransitionKey)) {
                        _transitionWindows.Add(entry.TransitionKey, entry);
                    }
                }
            }
        }

        public void CloseAllTransitions() {
            foreach(KeyValuePair<string, TransitionEntry> entry in _transitionWindows) {
                // Passes animate as false, so each window hides immediately instead of waiting for
                // a tween.
                entry.Value.Transition.Hide(false, string.Empty);
            }
        }

        public void ShowTransition(string transitionKey, bool animate = true, string serializedParams = "", UnityAction<string, string> onTransition = null) {
            if(_transitionWindows.ContainsKey(transitionKey)) {
                // The key is forwarded so the component can return it with its callbacks.
                _transitionWindows[transitionKey].Transition.Show(transitionKey, animate, serializedParams, onTransition);
            }
        }

        public void HideTransition(string transitionKey, bool animate = true, string serializedParams = "") {
            if(_transitionWindows.ContainsKey(transitionKey)) {
                _transitionWindows[transitionKey].Transition.Hide(animate, serializedParams);
            }
        }
    }
}
