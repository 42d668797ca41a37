/*
 * Shows a popup with a record value, a title, a message and up to three buttons, and reports which
 * button was pressed. Show fills _popupParams from JSON, copies its fields into the labels and
 * buttons, and copies Command and Data into _popupEventData. OnPopupAction later sets the chosen
 * action on that same object and sends it as JSON to the callback that Show registered, so Command
 * and Data only carry values once Show has received parameters.
 */
using JalraNix;
using JalraNix.UI;
using System;
using UnityEngine;

public class NewRecordPopup : PopupBase {
    /// <summary>
    /// JsonUtility writes these as integers, so the event JSON carries INIT as 0, OK as 1, SHARE as
    /// 2 and EXIT as 3.
    /// </summary>
    public enum Actions { INIT, OK, SHARE, EXIT }

    [Serializable]
    public class PopupParams : PopupParamsBase {
        public string Record;
        /// <summary>
        /// Starts as empty so that _Record shows blank text when the JSON never supplies a record.
        /// </summary>
        public PopupParams() { Record = string.Empty; }
    }

    [Serializable]
    public class PopupEventData : PopupEventBase {
        public Actions Action;
        public PopupEventData() { Action = Actions.INIT; }
    }

    [SerializeField] private TMPro.TextMeshProUGUI _Title;
    [SerializeField] private TMPro.TextMeshProUGUI _Content;
    [SerializeField] private TMPro.TextMeshProUGUI _Record;

    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption1;
    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption2;
    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption3;

    [SerializeField] private GameObject _ButtonContainer1;
    [SerializeField] private GameObject _ButtonContainer2;
    [SerializeField] private GameObject _ButtonContainer3;

    private SpriteLibrary _spriteLibrary;
    private SerializedEvent _onPopupAction = new SerializedEvent();

    /// <summary>
    /// One instance is reused for every button press, so Command and Data stay as the last Show set
    /// them.
    /// </summary>
    private PopupEventData _popupEventData = new PopupEventData();
    private PopupParams _popupParams = new PopupParams();

    public override void LinkExternalManagers() {
        if (_spriteLibrary == null) { _spriteLibrary = SpriteLibrary.Instance; }
    }

    public override void Hide(string serializedParams) {
        if (!string.IsNullOrEmpty(serializedParams)) {
        }
    }

    public override void Show(string popupKey, string serializedParams, UnityEngine.Events.UnityAction<string, string> onPopupAction) {
        _popupKey = popupKey;

        if (!string.IsNullOrEmpty(serializedParams)) {
            // FromJsonOverwrite only replaces fields present in the JSON; a field missing from
            // this call keeps the value from the previous Show.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            _Title.text = _popupParams.Title;
            _Content.text = _popupParams.Content;
            SetFields();
            SetButtons();

            // Copied so that every later action event sends the caller's own Command and Data back
            // to it.
            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        // A null callback keeps whatever listener an earlier Show registered. Clearing first means
        // only the newest caller receives button events.
        if (onPopupAction != null) {
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        if (_SetOnTop) { transform.SetAsLastSibling(); }
    }

    protected override void SetButtons() {
        if (_ButtonCaption1 != null) { _ButtonCaption1.text = _popupParams.ButtonLabel1; }
        if (_ButtonCaption2 != null) { _ButtonCaption2.text = _popupParams.ButtonLabel2; }
        if (_ButtonCaption3 != null) { _ButtonCaption3.text = _popupParams.ButtonLabel3; }

        // A button appears only when it has a label; with labels "OK", "" and "", only the first
        // container stays active.
        if (_ButtonContainer1 != null) { _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1)); }
        if (_ButtonContainer2 != null) { _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2)); }
        if (_ButtonContainer3 != null) { _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3)); }
    }

    protected override void SetFields() {
        _Record.text = _popupParams.Record;
    }

    public override void OnPopupAction(string popupAction) {
        // Turns the button's action string into an Actions value before the whole event is
        // serialized.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));
        if (_AutoHideOnButtonClick) { AutoHide(); }
    }
}
