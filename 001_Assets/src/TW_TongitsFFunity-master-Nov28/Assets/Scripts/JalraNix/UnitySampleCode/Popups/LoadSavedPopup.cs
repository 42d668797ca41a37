/*
 * Shows a popup summarizing a saved game and offers buttons to create a new game or continue the
 * saved one. Show overwrites _popupParams from JSON, then SetFields writes the title, content,
 * player names, summary, bet value and rounds played. SetFields also looks up the player, bet and
 * hitter sprites by key in the sprite library. SetButtons shows only the buttons that have labels.
 * OnPopupAction sends the chosen action, with the Command and Data copied at Show, to the
 * registered callback as JSON.
 */
using JalraNix;
using JalraNix.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadSavedPopup : PopupBase
{
    /// <summary>
    /// JsonUtility writes these as integers: INIT 0, CREATE 1, CONTINUE 2, EXIT 99.
    /// </summary>
    public enum Actions { INIT, CREATE, CONTINUE, EXIT = 99 }

    [Serializable]
    public class PopupParams : PopupParamsBase
    {
        /// <summary>
        /// All of these strings are sprite-library keys or text that SetFields shows unchanged.
        /// Numeric values such as BetChipValue and RoundsPlayed arrive already formatted as
        /// strings.
        /// </summary>
        public string P2PicKey;
        public string P3PicKey;
        public string HitterPicKey;
        public string P2Name;
        public string P3Name;
        public string Summary;
        public string BetChipKey;
        public string BetChipValue;
        public string RoundsPlayed;
        public PopupParams()
        {
            P2PicKey = string.Empty;
            P3PicKey = string.Empty;
            // Empty means no hitter, and SetFields hides the hitter icon in that case.
            HitterPicKey = string.Empty;
            P2Name = string.Empty;
            P3Name = string.Empty;
            Summary = string.Empty;
            BetChipKey = string.Empty;
            BetChipValue = string.Empty;
            RoundsPlayed = string.Empty;
        }
    }
    [Serializable]
    public class PopupEventData : PopupEventBase
    {
        public Actions Action;
        public PopupEventData() { Action = Actions.INIT; }
    }

    [SerializeField] private Image _Icon;
    [SerializeField] private Image _P2Icon;
    [SerializeField] private Image _P3Icon;
    [SerializeField] private Image _BetIcon;
    [SerializeField] private Image _HitterIcon;

    [SerializeField] private TMPro.TextMeshProUGUI _Title;
    [SerializeField] private TMPro.TextMeshProUGUI _Content;

    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption1;
    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption2;
    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption3;

    [SerializeField] private GameObject _ButtonContainer1;
    [SerializeField] private GameObject _ButtonContainer2;
    [SerializeField] private GameObject _ButtonContainer3;

    [SerializeField] private TMPro.TextMeshProUGUI _P2Name;
    [SerializeField] private TMPro.TextMeshProUGUI _P3Name;
    [SerializeField] private TMPro.TextMeshProUGUI _Summary;
    [SerializeField] private TMPro.TextMeshProUGUI _BetChipValue;
    [SerializeField] private TMPro.TextMeshProUGUI _RoundsPlayed;

    private SpriteLibrary _spriteLibrary;
    private SerializedEvent _onPopupAction = new SerializedEvent();

    private PopupEventData _popupEventData = new PopupEventData();
    private PopupParams _popupParams = new PopupParams();

    public override void LinkExternalManagers()
    {
        // Needs to be linked before Show, since SetFields looks up up to five sprites through it.
        if (_spriteLibrary == null) { _spriteLibrary = SpriteLibrary.Instance; }
    }

    public override void Hide(string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams))
        {
        }
    }

    public override void Show(string popupKey, string serializedParams, UnityEngine.Events.UnityAction<string, string> onPopupAction)
    {
        _popupKey = popupKey;

        if (!string.IsNullOrEmpty(serializedParams))
        {
            // A field missing from the JSON keeps its earlier value; for example, an omitted
            // HitterPicKey keeps the last shown hitter.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            SetFields();
            SetButtons();

            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        if (onPopupAction != null)
        {
            // Only the newest non-null callback receives events; a null argument keeps the
            // previous one.
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        if (_SetOnTop) { transform.SetAsLastSibling(); }
    }

    protected override void SetButtons()
    {
        if (_ButtonCaption1 != null) { _ButtonCaption1.text = _popupParams.ButtonLabel1; }
        if (_ButtonCaption2 != null) { _ButtonCaption2.text = _popupParams.ButtonLabel2; }
        if (_ButtonCaption3 != null) { _ButtonCaption3.text = _popupParams.ButtonLabel3; }

        // A container is active only when its label is non-empty, so a label of "" hides that
        // button.
        if (_ButtonContainer1 != null) { _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1)); }
        if (_ButtonContainer2 != null) { _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2)); }
        if (_ButtonContainer3 != null) { _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3)); }
    }

    protected override void SetFields()
    {
        if (_Title != null) { _Title.text = _popupParams.Title; }
        if (_Content != null) { _Content.text = _popupParams.Content; }
        // The main icon is optional, but the player, bet and hitter fields below are assigned
        // without null checks, so the prefab must provide all of them.
        if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey)) { _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey); }

        _P2Name.text = _popupParams.P2Name;
        _P3Name.text = _popupParams.P3Name;
        _Summary.text = _popupParams.Summary;
        _BetChipValue.text = _popupParams.BetChipValue;
        _RoundsPlayed.text = _popupParams.RoundsPlayed;
        // Each key is passed straight to the sprite library, even when the key is empty.
        _P2Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.P2PicKey);
        _P3Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.P3PicKey);
        _BetIcon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.BetChipKey);
        // Compared with string.Empty, so only an empty key hides the icon. Any other value, for
        // example "p1", shows it and loads the matching sprite.
        if (_popupParams.HitterPicKey != string.Empty)
        {
            _HitterIcon.gameObject.SetActive(true);
            _HitterIcon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.HitterPicKey);
        }
        else _HitterIcon.gameObject.SetActive(false);
    }

    public override void OnPopupAction(string popupAction)
    {
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        // The JSON carries the action number together with the Command and Data from the last Show
        // with parameters.
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));
        // Auto-hide follows the event, so the callback runs while the popup is still shown.
        if (_AutoHideOnButtonClick) { AutoHide(); }
    }
}
