/*
 * Shows a message popup with a title, content, up to three buttons and one of two backdrops chosen
 * by IsPromo. Show reads the JSON parameters, fills the fields and buttons, and keeps Command and
 * Data for the event. Each button action sends them with the action as JSON to the listener
 * registered in Show, then auto-hides if that is turned on.
 */
using JalraNix;
using JalraNix.UI;
using UnityEngine;
using TMPro;

public class VoucherRedeemPopup : PopupBase
{
    /// <summary>
    /// JsonUtility writes enums as integers, so INIT, COLLECT and EXIT reach listeners as 0 to 2.
    /// </summary>
    public enum Actions
	{
        INIT,
        COLLECT,
        EXIT
	}

    [System.Serializable]
    public class PopupParams : PopupParamsBase
    {
        /// <summary>
        /// Selects the backdrop: true shows _Backdrop1 and false shows _Backdrop2. It is not copied
        /// into the event data.
        /// </summary>
        public bool IsPromo;

        public PopupParams() : base()
        {
            IsPromo = false;
        }
    }

    [System.Serializable]
    public class PopupEventData : PopupEventBase
    {
        public Actions Action;

        public PopupEventData() : base()
        {
            Action = Actions.INIT;
        }
    }

    [Header("Popup Fields")]
    [SerializeField]
    private TextMeshProUGUI _Title = null;
    [SerializeField]
    private TextMeshProUGUI _Content = null;
    [SerializeField]
    private TextMeshProUGUI _ButtonCaption1 = null;
    [SerializeField]
    private TextMeshProUGUI _ButtonCaption2 = null;
    [SerializeField]
    private TextMeshProUGUI _ButtonCaption3 = null;
    [SerializeField]
    private GameObject _ButtonContainer1 = null;
    [SerializeField]
    private GameObject _ButtonContainer2 = null;
    [SerializeField]
    private GameObject _ButtonContainer3 = null;
    [SerializeField]
    private GameObject _Backdrop1 = null;
    [SerializeField]
    private GameObject _Backdrop2 = null;

    private SpriteLibrary _spriteLibrary;
    private SerializedEvent _onPopupAction = new SerializedEvent();
    private PopupEventData _popupEventData = new PopupEventData();
    private PopupParams _popupParams = new PopupParams();

	#region PopupBase Methods
    public override void LinkExternalManagers()
    {
        // Fills the sprite library reference only while it is still null.
        if (_spriteLibrary == null)
		{
            _spriteLibrary = SpriteLibrary.Instance;
		}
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
            // FromJsonOverwrite keeps fields the JSON omits, so an IsPromo from an earlier Show
            // stays unless the new JSON sets it. With null or empty params, nothing on screen
            // changes.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);
            SetFields();
            SetButtons();

            // Command and Data from the params are sent back unchanged with every action.
            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

		if (onPopupAction != null)
		{
            // A null callback keeps the listener from an earlier Show.
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        if (_SetOnTop)
        {
            transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Each caption takes its label, and each container is active only when its label is non-empty.
    /// For example, "Collect", "", "" shows one button.
    /// </summary>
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
            _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
        }

        if (_ButtonContainer2 != null)
        {
            _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
        }

        if (_ButtonContainer3 != null)
        {
            _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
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

        // Exactly one backdrop is active for either IsPromo value. Both references are used
        // without null checks, so both must be assigned.
        _Backdrop1.SetActive(_popupParams.IsPromo);
        _Backdrop2.SetActive(!_popupParams.IsPromo);
    }
	#endregion

	#region Event Methods
    public override void OnPopupAction(string popupAction)
	{
        // Turns the action name into the enum value, sends the event as JSON, and only then
        // auto-hides.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

        if (_AutoHideOnButtonClick)
        {
            AutoHide();
        }
    }
    #endregion
}
