/*
 * Shows an end-of-game summary popup with up to three player avatars and names, a refund label and
 * value, and a single OK action. Show merges the JSON into the kept PopupParams, fills the shared
 * title, content and icon fields and then the per-player and refund fields, sets up the buttons,
 * and stores the callback. OnPopupAction sends the chosen action together with the Command and
 * Data from the last Show as JSON under the popup key, then hides if auto-hide is set. Every Show
 * with params reads the sprite library for the avatar icons, so LinkExternalManagers must run
 * before Show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using JalraNix;
using JalraNix.UI;

using TMPro;

public class GameOverPopup : PopupBase
{
    [System.Serializable]
    public class PopupParams : PopupParamsBase
    {
        /// <summary>
        /// Names and Show flags pair by number with the three avatar slots; a slot is hidden unless
        /// its flag is true.
        /// </summary>
        public string P1Name;
        public string P2Name;
        public string P3Name;
        public bool ShowP1;
        public bool ShowP2;
        public bool ShowP3;
        /// <summary>
        /// The refund strings are shown verbatim in the two refund text fields.
        /// </summary>
        public string RefundLabel;
        public string RefundValue;
        public PopupParams() : base()
        {
            P1Name = string.Empty;
            P2Name = string.Empty;
            P3Name = string.Empty;
            RefundLabel = string.Empty;
            RefundValue = string.Empty;
            ShowP1 = false;
            ShowP2 = false;
            ShowP3 = false;
        }
    }

    [System.Serializable]
    public class PopupEventData : PopupEventBase
    {
        public Actions Action;

        public PopupEventData()
        {
            Action = Actions.INIT;
        }
    }

    /// <summary>
    /// INIT stays in PopupEventData until the first button press sets the action.
    /// </summary>
    public enum Actions { INIT = 0, OK = 1 }

    [SerializeField] private Image _Icon = null;

    [SerializeField] private TextMeshProUGUI _Title = null;
    [SerializeField] private TextMeshProUGUI _Content = null;
    [SerializeField] private TextMeshProUGUI _ButtonCaption1 = null;
    [SerializeField] private TextMeshProUGUI _ButtonCaption2 = null;
    [SerializeField] private TextMeshProUGUI _ButtonCaption3 = null;
    [SerializeField] private GameObject _ButtonContainer1 = null;
    [SerializeField] private GameObject _ButtonContainer2 = null;
    [SerializeField] private GameObject _ButtonContainer3 = null;

    [SerializeField] private GameObject _P1Avatar = null;
    [SerializeField] private GameObject _P2Avatar = null;
    [SerializeField] private GameObject _P3Avatar = null;
    [SerializeField] private Image _P1Icon = null;
    [SerializeField] private Image _P2Icon = null;
    [SerializeField] private Image _P3Icon = null;
    [SerializeField] private TextMeshProUGUI _P1Name = null;
    [SerializeField] private TextMeshProUGUI _P2Name = null;
    [SerializeField] private TextMeshProUGUI _P3Name = null;
    [SerializeField] private TextMeshProUGUI _PotRefundLabel = null;
    [SerializeField] private TextMeshProUGUI _PotRefundValue = null;

    private SpriteLibrary _spriteLibrary;

    private SerializedEvent _onPopupAction = new SerializedEvent();
    private PopupEventData _popupEventData = new PopupEventData();
    private PopupParams _popupParams = new PopupParams();

    public override void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
            _spriteLibrary = SpriteLibrary.Instance;
    }

    public override void Hide(string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams)) { }
    }

    public override void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction)
    {
        _popupKey = popupKey;

        if (!string.IsNullOrEmpty(serializedParams))
        {
            // Absent fields keep old values, so a ShowP2 of true from an earlier Show stays true
            // unless the new JSON sets it to false.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            SetFields();
            SetButtons();

            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        // A null callback keeps the previous listener.
        if (onPopupAction != null)
        {
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        if (_SetOnTop)
        {
            // Last sibling draws above the other popups under the same parent.
            transform.SetAsLastSibling();
        }
    }

    protected override void SetButtons()
    {
        if (_ButtonCaption1 != null)
        {
            _ButtonCaption1.text = _popupParams.ButtonLabel1;
        }

        if (_ButtonCaption2 != null)
        {
            _ButtonCaption2.text = _popupParams.ButtonLabel2;
        }

        if (_ButtonCaption3 != null)
        {
            _ButtonCaption3.text = _popupParams.ButtonLabel3;
        }

        if (_ButtonContainer1 != null)
        {
            // A button container is active only when its label is non-empty, e.g. a lone "OK"
            // label shows just the first button.
            _ButtonContainer1.SetActive(!(string.IsNullOrEmpty(_popupParams.ButtonLabel1)));
        }

        if (_ButtonContainer2 != null)
        {
            _ButtonContainer2.SetActive(!(string.IsNullOrEmpty(_popupParams.ButtonLabel2)));
        }

        if (_ButtonContainer3 != null)
        {
            _ButtonContainer3.SetActive(!(string.IsNullOrEmpty(_popupParams.ButtonLabel3)));
        }
    }

    protected override void SetFields()
    {
        if (_Title != null)
        {
            _Title.text = _popupParams.Title;
        }

        if (_Content != null)
        {
            _Content.text = _popupParams.Content;
        }

        // only setting the icon if one was actually provided, otherwise it may inadvertently blank out an existing icon
        if (_Icon != null && (!string.IsNullOrEmpty(_popupParams.IconKey)))
        {
            _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
        }

        // From here on the references are used without null checks, so every player and refund
        // field must be assigned in the inspector.
        _PotRefundLabel.text = _popupParams.RefundLabel;
        _PotRefundValue.text = _popupParams.RefundValue;
        // The flags default to false, so if no JSON has set them yet all three avatars stay
        // hidden.
        _P1Avatar.SetActive(_popupParams.ShowP1);
        _P2Avatar.SetActive(_popupParams.ShowP2);
        _P3Avatar.SetActive(_popupParams.ShowP3);
        // Avatar icons come from fixed keys rather than params, so they are the same for every
        // game.
        _P1Icon.sprite = _spriteLibrary.GetSpriteByKey("P1");
        _P2Icon.sprite = _spriteLibrary.GetSpriteByKey("P2");
        _P3Icon.sprite = _spriteLibrary.GetSpriteByKey("P3");
        // Names are written even into hidden avatars.
        _P1Name.text = _popupParams.P1Name;
        _P2Name.text = _popupParams.P2Name;
        _P3Name.text = _popupParams.P3Name;
    }

    public override void OnPopupAction(string popupAction)
    {
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        // Every action goes through unchecked, carrying the Command and Data copied in the last
        // Show.
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

        if (_AutoHideOnButtonClick)
        {
            // Hides only when the popup is configured to auto-hide on a button click.
            AutoHide();
        }
    }
}
