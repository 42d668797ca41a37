/*
 * Shows a settings popup with a sound toggle that reflects the live sound setting and two consent
 * toggles preset from JSON params. Show overwrites the reused _popupParams from that JSON, fills
 * text and icon, runs SetFields and SetButtons, and copies Command and Data into the event object
 * sent back later. Button clicks arrive at OnPopupAction as action strings: the sound toggle takes
 * effect at once through the settings manager, and only OK reports to the caller, with Data
 * rebuilt from the consent toggles. LinkExternalManagers must run before Show, because SetFields
 * uses the settings manager without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;

public class AppSettingsPopup : PopupBase {
	#region CUSTOM CLASSES

	[System.Serializable]
	public class PopupParams : PopupParamsBase {
		// Custom Popup Params

		public bool GrantedGDPR;
		public bool GrantedProfile;

		public PopupParams() : base() {
			GrantedGDPR = false;
			GrantedProfile = false;
		}
	}

	[System.Serializable]
	public class PopupEventData : PopupEventBase {
		// Custom Action Enums

		public Actions Action;

		public PopupEventData() : base() {
			Action = Actions.INIT;
		}
	}

	public enum Actions {
		/// <summary>
		/// JsonUtility writes enums as integers, so the event JSON carries OK as 1 and EXIT as 99.
		/// </summary>
		INIT = 0, OK, CANCEL, TOGGLE_SFX, SET_LANGUAGE, TOGGLE_CONSENT, EXIT = 99
	}

	#endregion
	

	#region INSPECTOR FIELDS

	[SerializeField] private Image _Icon;
	[SerializeField] private TextMeshProUGUI _Title;
	[SerializeField] private TextMeshProUGUI _Content;
	[SerializeField] private TextMeshProUGUI _ButtonCaption1;
	[SerializeField] private TextMeshProUGUI _ButtonCaption2;
	[SerializeField] private TextMeshProUGUI _ButtonCaption3;
	[SerializeField] private GameObject _ButtonContainer1;
	[SerializeField] private GameObject _ButtonContainer2;
	[SerializeField] private GameObject _ButtonContainer3;
	[SerializeField] private Toggle _SoundFX;
	[SerializeField] private Toggle _GDPR;
	[SerializeField] private Toggle _ProfileData;

	#endregion


	#region MEMBERS

	private SpriteLibrary _spriteLibrary;
	private AppSettingsManager _appSettingsManager;

	/// <summary>
	/// Show clears this event before adding the new callback, so a reused popup reports to the
	/// latest caller.
	/// </summary>
	private SerializedEvent _onPopupAction = new SerializedEvent();

	/// <summary>
	/// Both objects are reused across shows; FromJsonOverwrite only replaces fields present in the
	/// JSON, so omitted fields keep their previous values.
	/// </summary>
	private PopupEventData _popupEventData = new PopupEventData();
	private PopupParams _popupParams = new PopupParams();

	#endregion



	public AppSettingsPopup() : base() {

	}

	public override void LinkExternalManagers() {
		if(_spriteLibrary == null) {
			_spriteLibrary = SpriteLibrary.Instance;
		}
		if(_appSettingsManager == null) {
			_appSettingsManager = AppSettingsManager.Instance;
		}
	}

	public override void Hide(string serializedParams) {
		if(!string.IsNullOrEmpty(serializedParams)) {
		}
	}

	public override void Show(string popupKey, string serializedParams, UnityAction<string,string> onPopupAction) {
		_popupKey = popupKey;

		// With empty params nothing is refreshed, and the text, toggles and Command/Data from the
		// previous Show stay as they were.
		if(!string.IsNullOrEmpty(serializedParams)) {
			JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

			if(_Title != null) _Title.text = _popupParams.Title;
			if(_Content != null) _Content.text = _popupParams.Content;
			if(_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey)) _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);

			SetFields();
			SetButtons();

			_popupEventData.Command = _popupParams.Command;
			_popupEventData.Data = _popupParams.Data;
		}
		if(onPopupAction != null) {
			_onPopupAction.RemoveAllListeners();
			_onPopupAction.AddListener(onPopupAction);
		}
		// Moving to last sibling draws the popup above its siblings in the canvas.
		if(_SetOnTop) transform.SetAsLastSibling();
	}

	protected override void SetButtons() {
		if(_ButtonCaption1 != null) _ButtonCaption1.text = _popupParams.ButtonLabel1;
		if(_ButtonCaption2 != null) _ButtonCaption2.text = _popupParams.ButtonLabel2;
		if(_ButtonCaption3 != null) _ButtonCaption3.text = _popupParams.ButtonLabel3;
		// A button is hidden when its label is null or empty; labels "OK", "", "" show only the
		// first button.
		if(_ButtonContainer1 != null) _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
		if(_ButtonContainer2 != null) _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
		if(_ButtonContainer3 != null) _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
	}
		

	protected override void SetFields() {
		// The sound state is read from the manager, but the consent states come only from the
		// caller's params.
		_SoundFX.isOn = _appSettingsManager.IsSoundEnabled();
		_GDPR.isOn = _popupParams.GrantedGDPR;
		_ProfileData.isOn = _popupParams.GrantedProfile;
	}


	public override void OnPopupAction(string popupAction) {
		_popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);

		// Data is rebuilt on every action and replaces the Data copied in Show; GDPR on with
		// profile off gives "GDPR_ON,PROFILE_OFF".
		_popupEventData.Data = _GDPR.isOn ? "GDPR_ON" : "GDPR_OFF";
		_popupEventData.Data += _ProfileData.isOn ? ",PROFILE_ON" : ",PROFILE_OFF";

		bool doNotAutoHide = false;
		switch(_popupEventData.Action) {
			case Actions.TOGGLE_SFX:
				// The volume follows the toggle's current state directly, without the caller being
				// told.
				_appSettingsManager.SetMainVolume(_SoundFX.isOn);
				doNotAutoHide = true;
				break;
			case Actions.TOGGLE_CONSENT:
				doNotAutoHide = true;
				break;
			case Actions.SET_LANGUAGE:
				break;
			case Actions.OK:
				_onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));
				break;
			default:
				break;
		}

		// Both toggles keep the popup open; any other action, including CANCEL and EXIT,
		// auto-hides when configured without notifying the caller.
		if(_AutoHideOnButtonClick && !doNotAutoHide) AutoHide();
	}
}
