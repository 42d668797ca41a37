/*
 * Shows a prize popup whose title, content, icon, buttons and backdrop come from JSON parameters.
 * When a button is pressed, it sends back the pressed action together with the Command and Data it
 * was shown with. The numeric Category chooses which of three backdrops appears. Show has to run
 * with non-empty parameters before OnPopupAction for the echoed values to be current.
 */
using System;
using JalraNix;
using JalraNix.UI;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class SpecialPrizePopup : PopupBase
{
	public enum Actions
	{
		INIT,
		COLLECT,
		EXIT,
	}

	[System.Serializable]
	public class PopupParams : PopupParamsBase
	{
		public int Category;

		public PopupParams()
		{
			Category = 0;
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

	[SerializeField] private Image _Icon = null;
	[SerializeField] private TextMeshProUGUI _Title = null;
	[SerializeField] private TextMeshProUGUI _Content = null;
	[SerializeField] private TextMeshProUGUI _ButtonCaption1 = null;
	[SerializeField] private TextMeshProUGUI _ButtonCaption2 = null;
	[SerializeField] private TextMeshProUGUI _ButtonCaption3 = null;
	[SerializeField] private GameObject _ButtonContainer1 = null;
	[SerializeField] private GameObject _ButtonContainer2 = null;
	[SerializeField] private GameObject _ButtonContainer3 = null;
    [SerializeField] private GameObject _Backdrop1 = null;
    [SerializeField] private GameObject _Backdrop2 = null;
    [SerializeField] private GameObject _Backdrop3 = null;

	private SpriteLibrary _spriteLibrary;
	private LocalizationManager _localizationManager;

	private SerializedEvent _onPopupAction = new SerializedEvent();
	private PopupEventData _popupEventData = new PopupEventData();
	private PopupParams _popupParams = new PopupParams();

	public override void LinkExternalManagers()
	{
		if (_spriteLibrary == null) {
			_spriteLibrary = MonoSingletonBase<SpriteLibrary>.Instance;
		}
		if (_localizationManager == null) {
			_localizationManager = MonoSingletonBase<LocalizationManager>.Instance;
		}
	}

	public override void Hide(string serializedParams)
	{
		if (!string.IsNullOrEmpty(serializedParams)) {
		}
	}

	public override void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction)
	{
		_popupKey = popupKey;

		if (!string.IsNullOrEmpty(serializedParams)) {
			// Only the fields present in the JSON overwrite the reused parameters; anything left
			// out keeps its value from the last Show.
			JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

			_Title.text = _popupParams.Title;
			_Content.text = _popupParams.Content;
			SetFields();
			SetButtons();

			// These values are stored at show time so that every button press returns them
			// unchanged along with the action.
			_popupEventData.Command = _popupParams.Command;
			_popupEventData.Data = _popupParams.Data;
		}

		if (onPopupAction != null) {
			_onPopupAction.RemoveAllListeners();
			_onPopupAction.AddListener(onPopupAction);
		}

		if(_SetOnTop) {
			gameObject.transform.SetAsLastSibling();
		}
	}

	protected override void SetButtons()
	{
		if (_ButtonCaption1 != null) {
			_ButtonCaption1.text = _popupParams.ButtonLabel1;
		}
		if (_ButtonCaption2 != null) {
			_ButtonCaption2.text = _popupParams.ButtonLabel2;
		}
		if (_ButtonCaption3 != null) {
			_ButtonCaption3.text = _popupParams.ButtonLabel3;
		}

		// Don't display empty buttons.
		if (_ButtonContainer1 != null) {
			_ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
		}
		if (_ButtonContainer2 != null) {
			_ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
		}
		if (_ButtonContainer3 != null) {
			_ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
		}
	}

	protected override void SetFields()
	{
        SetBackdrop(_popupParams.Category);

		// With an empty icon key the previous sprite stays.
		if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey)) {
			_Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
		}
	}

    /// <summary>
    /// Categories 1, 2 and 3 each turn on one backdrop. For example, 2 leaves only _Backdrop2
    /// active, while 0 or any other value leaves all three hidden.
    /// </summary>
    private void SetBackdrop(int category)
    {
        // Clearing all three first keeps the backdrop from a previous show from staying on.
        _Backdrop1.SetActive(false);
        _Backdrop2.SetActive(false);
        _Backdrop3.SetActive(false);
        switch (category)
        {
            case 1:
                _Backdrop1.SetActive(true);
                break;
            case 2:
                _Backdrop2.SetActive(true);
                break;
            case 3:
                _Backdrop3.SetActive(true);
                break;
        }

    }

	public override void OnPopupAction(string popupAction)
	{
		// The action name from the button is turned into an Actions value before being sent.
		var serializedAction = SerializedEvent.GetSerializedAction<Actions>(popupAction);
		_popupEventData.Action = serializedAction;

		_onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

		// The popup hides only after the listener has received the event.
		if (_AutoHideOnButtonClick) {
			AutoHide();
		}
	}
}
