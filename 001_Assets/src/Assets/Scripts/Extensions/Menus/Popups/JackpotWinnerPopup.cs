/*
 * Shows a jackpot-win popup. Show overwrites the one kept PopupParams instance from the JSON
 * string and writes the title and a localized prize line. SetFields then turns on one of two
 * backdrops by JackpotType, and SetButtons shows only the buttons that have a label. The params'
 * Command and Data are copied into the event payload, so a later button press reports them back.
 * OnPopupAction turns the pressed action string into an Actions value, sends the popup key and the
 * JSON payload to the listener set in Show, and may auto-hide. LinkExternalManagers has to run
 * before Show, because Show reads the localization manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;

/// <summary>
/// Jackpot winner
/// A popup component
/// </summary>
public class JackpotWinnerPopup : PopupBase
{
	#region InspectorVars
	[SerializeField] private TextMeshProUGUI _Title;
	[SerializeField] private TextMeshProUGUI _Content;
	[SerializeField] private TextMeshProUGUI _ButtonCaption1;
	[SerializeField] private TextMeshProUGUI _ButtonCaption2;
	[SerializeField] private TextMeshProUGUI _ButtonCaption3;
	[SerializeField] private GameObject _ButtonContainer1;
	[SerializeField] private GameObject _ButtonContainer2;
	[SerializeField] private GameObject _ButtonContainer3;
	[SerializeField] private GameObject _Backdrop1;
	[SerializeField] private GameObject _Backdrop2;
	[SerializeField] private TextMeshProUGUI _JackpotName1;
	[SerializeField] private TextMeshProUGUI _JackpotName2;
	#endregion
	#region SharedVars
	#endregion
	#region StateVars
	#endregion
	#region Structures
	[System.Serializable]
	public class PopupParams : PopupParamsBase
	{
		/// <summary>
		/// Picks the backdrop in SetJackpot: 1 shows the first, 2 shows the second, and any other
		/// value shows neither.
		/// </summary>
		public int JackpotPrize;
		public int JackpotType;

		/// <summary>
		/// Show deserializes into this same instance with FromJsonOverwrite. A field left out of a
		/// later JSON string therefore keeps its value from the previous Show, not these defaults.
		/// </summary>
		public PopupParams() : base()
		{
			this.JackpotPrize = 0;
			this.JackpotType = 0;
		}
	}
	[System.Serializable]
	public class PopupEventData : PopupEventBase
	{
		public Actions Action;

		public PopupEventData() : base()
		{
			this.Action = Actions.INIT;
		}
	}
	public enum Actions
	{
		INIT,
		COLLECT,
		SHARE,
		EXIT
	}
	#endregion
	#region LocalVars
	private SpriteLibrary _spriteLibrary;
	private LocalizationManager _localizationManager;
	/// <summary>
	/// Holds at most the one callback passed to Show. OnPopupAction invokes it with the popup key
	/// and the serialized event data.
	/// </summary>
	private SerializedEvent _onPopupAction = new SerializedEvent();
	private PopupEventData _popupEventData = new PopupEventData();
	private PopupParams _popupParams = new PopupParams();
	#endregion

	public override void LinkExternalManagers()
	{
		// Link sprite sheet library
		if (_spriteLibrary == null)
		{
			_spriteLibrary = SpriteLibrary.Instance;
		}
		// Link localization manager
		if (_localizationManager == null)
		{
			_localizationManager = LocalizationManager.Instance;
		}
	}

	public override void Hide(string serializedParams)
	{
		// Check if params has values or custom handling to do
		if (!string.IsNullOrEmpty(serializedParams))
		{
		}	
	}

	public override void Show(string popupKey, string serializedParams, UnityEngine.Events.UnityAction<string, string> onPopupAction)
	{
		// Tag popup key
		_popupKey = popupKey;

		// Check if params has values or custom handling to do
		if (!string.IsNullOrEmpty(serializedParams)) 
		{
			JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);
			_Title.text = _popupParams.Title;
			// The localized text is used as a format string for the prize. For example,
			// JackpotPrize 1500000 with "N0" gives "1,500,000", with separators set by the current
			// culture.
			_Content.text = string.Format(_localizationManager.GetLocalizedString("LBL_CHIPS_VALUE"), _popupParams.JackpotPrize.ToString("N0"));
			SetFields();
			SetButtons();
			_popupEventData.Command = _popupParams.Command;
			// Keeps the caller's Data so it comes back unchanged in every action payload.
			_popupEventData.Data = _popupParams.Data;
		}

		// Link response method
		if (onPopupAction != null) 
		{
			// The listener is replaced only when a callback is given. Passing null leaves the
			// previous listener wired.
			_onPopupAction.RemoveAllListeners();
			_onPopupAction.AddListener(onPopupAction);
		}

		// Bring popup on top
		if (_SetOnTop) 
		{
			this.transform.SetAsLastSibling();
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

		// A container is shown only when its label is non-empty, so a button left unlabeled in the
		// params is hidden.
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
		// Content from the params becomes the jackpot name on the backdrop. The Content text field
		// has already been set to the prize line in Show.
		SetJackpot(_popupParams.JackpotType, _popupParams.Content);
	}

	private void SetJackpot(int jackpotType, string jackpotName)
	{
		// Clears both backdrops and names first, so switching jackpot types on a reused popup
		// leaves no stale backdrop.
		_Backdrop1.SetActive(false);
		_Backdrop2.SetActive(false);

		_JackpotName1.text = string.Empty;
		_JackpotName2.text = string.Empty;

		switch (jackpotType) 
		{
			case 1:
				_Backdrop1.SetActive(true);
				_JackpotName1.text = jackpotName;
			break;
			case 2:
				_Backdrop2.SetActive(true);
				_JackpotName2.text = jackpotName;
			break;
		}
	}

	/// <summary>
	/// Called with an action name from a button. The resulting Actions value is written into the
	/// shared payload before the listener sees it.
	/// </summary>
	public override void OnPopupAction(string popupAction)
	{
		// Deserialize action value
		_popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);

		// Calls the method that was defined on Show
		_onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

		// Automatically hides the popup after any actions
		if (_AutoHideOnButtonClick) 
		{
			AutoHide();
		}
	}
}
