/*
 * Popup built on PopupBase that turns a button's action name into an Actions value and reports it,
 * as JSON, to the listener given to Show. Show stores the popup key, overwrites its parameters
 * from JSON, registers the listener in place of any earlier one, and can bring the popup to the
 * front. OnPopupAction then sends the chosen action along with that key. The field and button
 * setup hooks are empty here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using JalraNix;
using JalraNix.Entities;
using JalraNix.UI;
using JalraNix.Utilities;

namespace JalraNix.UI
{
    public class GenericPopup : PopupBase
    {
        /// <summary>
        /// Explicit numbers, with a gap after 23, fix each action's integer value regardless of
        /// declaration order.
        /// </summary>
        public enum Actions
        {
            INIT = 0,
            OK = 1,
            CANCEL = 2,
            YES = 3,
            NO = 4,
            EXIT = 5,
            QUIT = 6,
            PLAY = 7,
            STOP = 8,
            PAUSE = 9,
            RESUME = 10,
            RETRY = 11,
            HOME = 12,
            SHOP = 13,
            SETTINGS = 14,
            LEADERBOARD = 15,
            ACHIEVEMENTS = 16,
            MAP = 17,
            CUTSCENE = 18,
            DISCLAIMER = 19,
            PURCHASE = 20,
            GO_WEBSITE = 21,
            GO_FACEBOOK = 22,
            GO_TWITTER = 23,
            MORE = 50,
            LOGIN = 51,
            LOGOUT = 52,
            SIGNUP = 53
        }

        private SerializedEvent _onPopupAction = new SerializedEvent();
        private PopupEventData _popupEventData = new PopupEventData();
        private PopupParams _popupParams = new PopupParams();

        public override void LinkExternalManagers()
        {
            
        }

        [Serializable]
        public class PopupParams : PopupParamsBase
        {
            public PopupParams()
            { }
        }

        [Serializable]
        public class PopupEventData : PopupEventBase
        {
            public Actions Action = Actions.INIT;

            public PopupEventData()
            { }
        }

        public override void Hide(string serializedParams)
        {
            if (!string.IsNullOrEmpty(serializedParams))
            {
            }
        }

        public override void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction)
        {
            _popupKey = popupKey;

            if (!string.IsNullOrEmpty(serializedParams))
            {
                // FromJsonOverwrite replaces only the fields present in the JSON, so parameters
                // from an earlier Show survive unless the new JSON overwrites them.
                JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

                SetFields();
                SetButtons();
            }

            // A null listener leaves in place whatever listener an earlier Show registered.
            if (onPopupAction != null)
            {
                _onPopupAction.RemoveAllListeners();
                _onPopupAction.AddListener(onPopupAction);
            }

            if (_SetOnTop)
            {
                this.transform.SetAsLastSibling();
            }
        }

        protected override void SetButtons()
        {
            
        }

        protected override void SetFields()
        {
            
        }

        public override void OnPopupAction(string popupAction)
        {
            _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);

            // The event data object is reused, so each call overwrites Action and sends a fresh
            // JSON snapshot of it.
            _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

            if (_AutoHideOnButtonClick)
            {
                AutoHide();
            }
        }
    }
}
