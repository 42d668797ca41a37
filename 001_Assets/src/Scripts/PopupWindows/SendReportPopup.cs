/*
 * Shows a problem-report form filled from JSON parameters and, on a button press, packs what the
 * player typed into one formatted string that goes to the caller's listener along with the chosen
 * action. Show overwrites the reused parameter object, fills the fields and buttons, and replaces
 * the listener. OnPopupAction reads the current input text at click time. The account id set
 * during SetFields travels back as the event's Command. LinkExternalManagers has to run before
 * Show whenever an icon key is given, because the sprite library is used without a null check.
 */
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class SendReportPopup : PopupBase
{
	public enum Actions
	{
		INIT,
		SEND,
		CANCEL,
		EXIT,
	}

	[System.Serializable]
	public class PopupParams : PopupParamsBase
	{
		public string AcctId;
		public bool IsGameIssue;

		public PopupParams()
		{
			AcctId = string.Empty;
			IsGameIssue = false;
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
	[SerializeField] private InputField _Email = null;
	[SerializeField] private InputField _Name = null;
	[SerializeField] private InputField _Description = null;
	[SerializeField] private InputField _Subject = null;
	[SerializeField] private GameObject _TableContainer = null;
	[SerializeField] private GameObject _SubjectContainer = null;
	[SerializeField] private TextMeshProUGUI _SubjectLabel = null;

	private SpriteLibrary _spriteLibrary = null;

	/// <summary>
	/// Holds only the most recent callback given to Show; a Show call with a null callback keeps
	/// the earlier one.
	/// </summary>
	private SerializedEvent _onPopupAction = new SerializedEvent();
	private PopupEventData _popupEventData = new PopupEventData();
	private PopupParams _popupParams = new PopupParams();

	public override void LinkExternalManagers()
	{
		if (_spriteLibrary == null) {
			_spriteLibrary = MonoSingletonBase<SpriteLibrary>.Instance;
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
			// FromJsonOverwrite updates only the fields present in the JSON. Since _popupParams is
			// reused, any field left out keeps its value from an earlier Show.
			JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

			SetFields();
			SetButtons();
		}

		if (onPopupAction != null) {
			_onPopupAction.RemoveAllListeners();
			_onPopupAction.AddListener(onPopupAction);
		}

		// Moving the popup to the end of its parent's children makes it draw above its siblings.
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
		if (_Title != null) {
			_Title.text = _popupParams.Title;
		}
		if (_Content != null) {
			_Content.text = _popupParams.Content;
		}

		// The sprite is replaced only when a key is given; otherwise the previous icon stays.
		if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey)) {
			_Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
		}

		_Email.text = _popupParams.Command != "-" ? _popupParams.Command : string.Empty;
		_Name.text = _popupParams.Data;
		_Description.text = string.Empty;
		// Game issues show the table row, and other reports show an editable subject; the label
		// switches to match.
		_TableContainer.SetActive(_popupParams.IsGameIssue);
		_SubjectContainer.SetActive(!_popupParams.IsGameIssue);
		_SubjectLabel.text = _popupParams.IsGameIssue ? "Table :" : " Title :";

		_popupEventData.Command = _popupParams.AcctId;
	}

	public override void OnPopupAction(string popupAction)
	{
		_popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
		_popupEventData.Data = string.Format(_popupParams.IsGameIssue ? "Email={0}, Name={1}, TableInfo={2}, Details={3}" : "Email={0}, Name={1}, Subject={2}, Details={3}", 
			_Email.text, StringUtils.CleanForDbEntry(_Name.text), 
				_popupParams.IsGameIssue ? _Content.text : StringUtils.CleanForDbEntry(_Subject.text),
				StringUtils.CleanForDbEntry(_Description.text));

		_onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

		// Hiding happens after the listener has run, so the listener still sees the popup open.
		if (_AutoHideOnButtonClick) {
			AutoHide();
		}
	}
}
