/*
 * Presents a bonus award. Show overwrites the reused params from JSON, sets the title, and puts
 * Content into a localized chips label. SetFields then chooses the backdrop, the guide arrow, the
 * multiplier text, and the extra line with the VIP badge. Both managers are used without checks,
 * so LinkExternalManagers must run before Show. Every button action goes to the caller with the
 * Command and Data copied at Show time, and the popup then auto-hides if configured.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;

public class BonusPopup : PopupBase {
	#region CUSTOM CLASSES

	[System.Serializable]
	public class PopupParams : PopupParamsBase {
		public string Extra;
		/// <summary>
		/// Values 1 and 2 each select a backdrop; any other value hides both.
		/// </summary>
		public int BonusType;
		/// <summary>
		/// A value of zero or below clears the multiplier text.
		/// </summary>
		public int BonusMultiplier;
		public bool IsVIP;
		public bool ShowGuide;

		public PopupParams() : base() {
			Extra = string.Empty;
			BonusType = 0;
			BonusMultiplier = 0;
			IsVIP = false;
			ShowGuide = false;
		}
	}

	[System.Serializable]
	public class PopupEventData : PopupEventBase {
		public Actions Action;

		public PopupEventData() : base() {
			Action = Actions.INIT;
		}
	}

	public enum Actions {
		INIT = 0, COLLECT, SHARE, EXIT
	}

	#endregion
	

	#region INSPECTOR FIELDS

	[SerializeField] private TextMeshProUGUI _Title;
	[SerializeField] private TextMeshProUGUI _Content;
	[SerializeField] private TextMeshProUGUI _MegaBonus;
	[SerializeField] private TextMeshProUGUI _Extra;

	[SerializeField] private TextMeshProUGUI _ButtonCaption1;
	[SerializeField] private TextMeshProUGUI _ButtonCaption2;
	[SerializeField] private TextMeshProUGUI _ButtonCaption3;
	[SerializeField] private GameObject _ButtonContainer1;
	[SerializeField] private GameObject _ButtonContainer2;
	[SerializeField] private GameObject _ButtonContainer3;

	[SerializeField] private GameObject _Backdrop1;
	[SerializeField] private GameObject _Backdrop2;
	[SerializeField] private GameObject _VIP;

	[SerializeField] private GameObject _ArrowGuide;
	#endregion


	#region MEMBERS

	private SpriteLibrary _spriteLibrary;
	private LocalizationManager _localizationManager;

	private SerializedEvent _onPopupAction = new SerializedEvent();

	private PopupEventData _popupEventData = new PopupEventData();
	private PopupParams _popupParams = new PopupParams();

	#endregion


	public BonusPopup() : base() {

	}

	public override void LinkExternalManagers() {
		if(_spriteLibrary == null) {
			_spriteLibrary = SpriteLibrary.Instance;
		}
		if(_localizationManager == null) {
			_localizationManager = LocalizationManager.Instance;
		}
	}

	public override void Hide(string serializedParams) {
		if(!string.IsNullOrEmpty(serializedParams)) {
		}
	}

	public override void Show(string popupKey, string serializedParams, UnityAction<string,string> onPopupAction) {
		_popupKey = popupKey;

		if(!string.IsNullOrEmpty(serializedParams)) {
			JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

			// Unlike the other popups, _Title and _Content are not null-checked, so both must be
			// assigned.
			_Title.text = _popupParams.Title;
			// Content fills the localized "LBL_CHIPS_VALUE" pattern; with a pattern "{0} Chips"
			// and Content "5000", the label reads "5000 Chips".
			_Content.text = string.Format(_localizationManager.GetLocalizedString("LBL_CHIPS_VALUE"), _popupParams.Content);
			
			SetFields();
			SetButtons();

			_popupEventData.Command = _popupParams.Command;
			_popupEventData.Data = _popupParams.Data;
		}

		if(onPopupAction != null) {
			_onPopupAction.RemoveAllListeners();
			_onPopupAction.AddListener(onPopupAction);
		}
		if(_SetOnTop) transform.SetAsLastSibling();
	}

	protected override void SetButtons() {
		if(_ButtonCaption1 != null) _ButtonCaption1.text = _popupParams.ButtonLabel1;
		if(_ButtonCaption2 != null) _ButtonCaption2.text = _popupParams.ButtonLabel2;
		if(_ButtonCaption3 != null) _ButtonCaption3.text = _popupParams.ButtonLabel3;
		if(_ButtonContainer1 != null) _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
		if(_ButtonContainer2 != null) _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
		if(_ButtonContainer3 != null) _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
	}
		

	protected override void SetFields() {
		// BonusType 1 shows only the first backdrop, 2 only the second, and any other value shows
		// neither.
		_Backdrop1.SetActive(_popupParams.BonusType == 1 ? true : false);
		_Backdrop2.SetActive(_popupParams.BonusType == 2 ? true : false);

		_ArrowGuide.SetActive(_popupParams.ShowGuide);

		if(_popupParams.BonusMultiplier > 0) {
			// With a multiplier of 3, the string 3 fills the localized "LBL_MULTIPLIER" pattern
			// before TextStyles.Format is applied.
			string multiplier = string.Format(_localizationManager.GetLocalizedString("LBL_MULTIPLIER"),_popupParams.BonusMultiplier.ToString());
			_MegaBonus.text = TextStyles.Format(multiplier);
		} else {
			_MegaBonus.text = string.Empty;
		}

		// A non-empty Extra takes precedence and leaves the VIP badge as a previous Show set it.
		// Otherwise IsVIP sets the badge, and only BonusType 1 gets a localized VIP or non-VIP
		// line.
		if(_popupParams.Extra != string.Empty) {
			_Extra.text = _popupParams.Extra;
		} else if(_popupParams.IsVIP) {
			_VIP.SetActive(true);
			_Extra.text = _popupParams.BonusType == 1 ? _localizationManager.GetLocalizedString("POPUP_BONUS_VIP") : string.Empty;
		} else {
			_VIP.SetActive(false);
			_Extra.text = _popupParams.BonusType == 1 ? _localizationManager.GetLocalizedString("POPUP_BONUS_NONVIP") : string.Empty;
		}
	}


	public override void OnPopupAction(string popupAction) {
		_popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
		// Every action is reported, whatever its value, before any auto-hide.
		_onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

		if(_AutoHideOnButtonClick) AutoHide();
	}
}
