/*
 * Shows a modal dialog whose title, text, icon and up to three buttons come from JSON params, and
 * reports button presses back to the caller as JSON event data. Show merges the params into a kept
 * PopupParams object, fills the texts, picks the icon from the sprite library, toggles the buttons
 * and copies Command and Data into the event object that later reports echo. OnPopupAction turns
 * the pressed action name into an Actions value and invokes the caller's callback with the popup
 * key and event JSON. It then hides the popup unless the action was MORE or auto-hide is off.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JalraNix.UI {
    public class ModalPopup : PopupBase {

        [System.Serializable]
        public class PopupParams : PopupParamsBase {
            public PopupParams() : base() {
            }
        }

        [System.Serializable]
        public class PopupEventData : PopupEventBase {
            public Actions Action;
            public PopupEventData() {
                Action = Actions.INIT;
            }
        }

        /// <summary>
        /// JsonUtility writes enums as their integer values, so these explicit numbers are what
        /// appear in the event JSON; changing one changes what existing listeners receive.
        /// </summary>
        public enum Actions {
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
            SIGNUP = 53,
            CONFIRM = 54,
            SIDEKICK = 55,
        }

        [SerializeField]
        private Image _Icon;
        [SerializeField]
        private TextMeshProUGUI _Title;
        [SerializeField]
        private TextMeshProUGUI _Content;
        [SerializeField]
        private TextMeshProUGUI _ButtonCaption1;
        [SerializeField]
        private TextMeshProUGUI _ButtonCaption2;
        [SerializeField]
        private TextMeshProUGUI _ButtonCaption3;
        [SerializeField]
        private GameObject _ButtonContainer1;
        [SerializeField]
        private GameObject _ButtonContainer2;
        [SerializeField]
        private GameObject _ButtonContainer3;

        /// <summary>
        /// Set by LinkExternalManagers, which must run before Show because SetFields reads it
        /// whenever an icon key is given.
        /// </summary>
        private SpriteLibrary _spriteLibrary;

        private SerializedEvent _onPopupAction = new SerializedEvent();
        private PopupEventData _popupEventData = new PopupEventData();
        private PopupParams _popupParams = new PopupParams();

        public override void LinkExternalManagers() {
            if(_spriteLibrary == null) {
                _spriteLibrary = SpriteLibrary.Instance;
            }
        }

        public override void Hide(string serializedParams) {
            if(!string.IsNullOrEmpty(serializedParams)) {
            }
        }

        public override void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction) {
            _popupKey = popupKey;
            // FromJsonOverwrite replaces only the fields present in the JSON, so omitted fields
            // keep values from an earlier Show; with empty params the previous content stays on
            // screen.
            if(!string.IsNullOrEmpty(serializedParams)) {
                JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);
                SetFields();
                SetButtons();
                _popupEventData.Command = _popupParams.Command;
                _popupEventData.Data = _popupParams.Data;
            }
            // A null callback keeps whatever listener an earlier Show registered.
            if(onPopupAction != null) {
                _onPopupAction.RemoveAllListeners();
                _onPopupAction.AddListener(onPopupAction);
            }
            // As the last sibling, this popup draws above the other children of its parent.
            if(_SetOnTop) {
                transform.SetAsLastSibling();
            }
        }

        protected override void SetButtons() {
            if(_ButtonCaption1 != null) {
                _ButtonCaption1.text = _popupParams.ButtonLabel1;
            }
            if(_ButtonCaption2 != null) {
                _ButtonCaption2.text = _popupParams.ButtonLabel2;
            }
            if(_ButtonCaption3 != null) {
                _ButtonCaption3.text = _popupParams.ButtonLabel3;
            }
            if(_ButtonContainer1 != null) {
                // A button is shown only when its label is non-empty; for labels "OK", "",
                // "Cancel", buttons 1 and 3 show and button 2 hides.
                _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
            }
            if(_ButtonContainer2 != null) {
                _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
            }
            if(_ButtonContainer3 != null) {
                _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
            }
        }

        protected override void SetFields() {
            if(_Title != null) {
                _Title.text = _popupParams.Title;
            }
            if(_Content != null) {
                _Content.text = _popupParams.Content;
            }
            // The icon stays unchanged when no key is given.
            if(_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey)) {
                _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
            }
        }

        public override void OnPopupAction(string popupAction) {
            _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
            _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));
            // MORE leaves the popup open; every other action hides it when _AutoHideOnButtonClick
            // is set, after the callback has already run.
            switch(popupAction) {
                case "MORE": break;
                default:
                    if(_AutoHideOnButtonClick) {
                        AutoHide();
                    }
                    break;
            }
        }
    }
}
