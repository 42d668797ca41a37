/*
 * Drives a popup with up to three buttons that also fills two extra text fields straight from the
 * params' Command and Data strings. Show merges the JSON into the kept params, fills the text,
 * icon and those two fields, copies Command and Data into the event data, and stores the caller's
 * callback. Each button press turns the action string into an Actions value and sends the event as
 * JSON under the popup key, then hides if auto-hide is set. SetFields reads the sprite library
 * when an icon key is given, so LinkExternalManagers has to run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using JalraNix;
using JalraNix.UI;

using TMPro;

public class FriendsBattlePopup : PopupBase
{
    /// <summary>
    /// Adds nothing of its own; the base Command and Data strings double as the text for the two
    /// total fields.
    /// </summary>
    [System.Serializable]
    public class PopupParams : PopupParamsBase
    {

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

    public enum Actions { INIT = 0, CREATE = 1, VIEW = 2, EXIT = 3 }

    [SerializeField] private Image _Icon = null;

    [SerializeField] private TextMeshProUGUI _Title = null;
    [SerializeField] private TextMeshProUGUI _Content = null;
    [SerializeField] private TextMeshProUGUI _ButtonCaption1 = null;
    [SerializeField] private TextMeshProUGUI _ButtonCaption2 = null;
    [SerializeField] private TextMeshProUGUI _ButtonCaption3 = null;
    [SerializeField] private GameObject _ButtonContainer1 = null;
    [SerializeField] private GameObject _ButtonContainer2 = null;
    [SerializeField] private GameObject _ButtonContainer3 = null;

    [SerializeField] private TextMeshProUGUI _TotalOnlineBuddies = null;
    [SerializeField] private TextMeshProUGUI _TotalInvitations = null;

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
            // Fields missing from the JSON keep their earlier values; with empty input nothing on
            // screen is refreshed and the event keeps the old Command and Data.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            SetFields();
            SetButtons();

            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        // A null callback leaves the listener from the previous Show in place.
        if (onPopupAction != null)
        {
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        if (_SetOnTop)
        {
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
            // A button container is active only when its label is non-empty.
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

        // A missing icon key hides the icon object rather than leaving the old sprite showing; a
        // later key shows it again.
        if (_Icon != null)
        {
            if (!string.IsNullOrEmpty(_popupParams.IconKey))
            {
                _Icon.gameObject.SetActive(true);
                _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
            }
            else 
            {
                _Icon.gameObject.SetActive(false);
            }
        }

        // Command and Data are shown as they arrive, so the caller sends them as ready-made text;
        // no null checks here, so both fields must be assigned in the inspector.
        _TotalOnlineBuddies.text = _popupParams.Command;
        _TotalInvitations.text = _popupParams.Data;
    }

    public override void OnPopupAction(string popupAction)
    {
        // No validation: every action, EXIT included, reaches the callback with the Command and
        // Data from the last Show.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

        if (_AutoHideOnButtonClick)
        {
            AutoHide();
        }
    }
}
