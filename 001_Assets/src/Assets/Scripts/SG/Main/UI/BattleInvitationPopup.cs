/*
 * Shows an invitation from another player. Show overwrites the reused _popupParams from JSON.
 * SetFields then fills the title, content, icon, player avatar and bet value, and can play a
 * sound. SetButtons shows only the buttons that have labels. Every button action goes to the
 * caller as JSON holding the action and the Command and Data copied at Show time, and the popup
 * then auto-hides if configured. LinkExternalManagers must run first, since SetFields uses the
 * sprite library without a check.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;

public class BattleInvitationPopup : PopupBase {
	#region CUSTOM CLASSES
	[System.Serializable]
	public class PopupParams : PopupParamsBase {
		// Custom Popup Params
		public string AcctId;
		public string PlayerName;
		/// <summary>
		/// The bet is kept as a string and shown exactly as received.
		/// </summary>
		public string BetChipValue;
		/// <summary>
		/// False by default, so the sound plays only when the JSON asks for it.
		/// </summary>
		public bool PlaySound;

		public PopupParams() : base() {
			AcctId = string.Empty;
			PlayerName = string.Empty;
			BetChipValue = string.Empty;
			PlaySound = false;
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
		/// These serialize as integers in the event JSON, e.g. JOIN as 2 and EXIT as 4.
		/// </summary>
		INIT = 0, RESERVE, JOIN, DENY, EXIT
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
	[SerializeField] private AudioSource _AudioSource;
	/// <summary>
	/// The avatar, bet label and audio source are used without null checks, unlike the captions, so
	/// they must be assigned in the inspector.
	/// </summary>
	[SerializeField] private PlayerAvatar _PlayerAvatar;
	[SerializeField] private TextMeshProUGUI _BetChipValue;

	#endregion


	#region MEMBERS

	private SpriteLibrary _spriteLibrary;

	private SerializedEvent _onPopupAction = new SerializedEvent();

	private PopupEventData _popupEventData = new PopupEventData();
	private PopupParams _popupParams = new PopupParams();

	#endregion



	public BattleInvitationPopup() : base() {

	}

	public override void LinkExternalManagers() {
		if(_spriteLibrary == null) {
			_spriteLibrary = SpriteLibrary.Instance;
		}
	}

	public override void Hide(string serializedParams) {
		if(!string.IsNullOrEmpty(serializedParams)) {
		}
	}

	public override void Show(string popupKey, string serializedParams, UnityAction<string,string> onPopupAction) {
		_popupKey = popupKey;

		if(!string.IsNullOrEmpty(serializedParams)) {
			// Fields missing from the JSON keep the values of the previous invitation, because the
			// params object is overwritten, not recreated.
			JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);
			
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
		if(_Title != null) _Title.text = _popupParams.Title;
		if(_Content != null) _Content.text = _popupParams.Content;
		if(_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey)) _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);

		// The avatar always uses the "DEFAULT" sprite instead of IconKey, and it gets the params'
		// Data, which the event also sends back to the caller.
		_PlayerAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), _popupParams.PlayerName, _popupParams.Data, null);
		_BetChipValue.text = _popupParams.BetChipValue;

		// The sound plays on every Show that has non-empty params with PlaySound set.
		if(_popupParams.PlaySound) _AudioSource.Play();
	}


	public override void OnPopupAction(string popupAction) {
		_popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);

		// Every action, EXIT included, is reported before any auto-hide.
		_onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

		if(_AutoHideOnButtonClick) AutoHide();
	}
}
