/*
 * Shows a level-up popup. Show overwrites the kept PopupParams from JSON and writes the title and
 * content. SetFields fills the level and bonus text and lights up unlock slots in order, and
 * SetButtons hides any button without a label. Command and Data from the params are copied into
 * the event payload. OnPopupAction deserializes the pressed action, passes the popup key and JSON
 * payload to the listener registered in Show, and auto-hides when _AutoHideOnButtonClick is set.
 * The sprite library must be linked through LinkExternalManagers before Show runs with unlock
 * keys, because each key is resolved to a sprite through it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;

/// <summary>
/// Level up
/// A popup component
/// </summary>
public class LevelUpPopup : PopupBase
{
	#region InspectorVars
	[SerializeField] private TextMeshProUGUI _Title;
	[SerializeField] private TextMeshProUGUI _Content;
	[SerializeField] private TextMeshProUGUI _LevelId;
	[SerializeField] private TextMeshProUGUI _Bonus;
	[SerializeField] private TextMeshProUGUI _ButtonCaption1;
	[SerializeField] private TextMeshProUGUI _ButtonCaption2;
	[SerializeField] private TextMeshProUGUI _ButtonCaption3;
	[SerializeField] private GameObject _ButtonContainer1;
	[SerializeField] private GameObject _ButtonContainer2;
	[SerializeField] private GameObject _ButtonContainer3;
	/// <summary>
	/// A fixed set of slots assigned in the Inspector. Its length caps how many unlocked items can
	/// be shown.
	/// </summary>
	[SerializeField] private UnlockItemEntry[] _UnlockItems;
	#endregion
	#region StructuresUI
	/// <summary>
	/// Pairs a slot's root object, which is toggled on or off, with the Image whose sprite is
	/// replaced by an unlock icon.
	/// </summary>
	[System.Serializable] private class UnlockItemEntry
	{
		public GameObject ItemObj;
		public Image Thumbnail;

		public UnlockItemEntry() 
		{
			this.ItemObj = null;
			this.Thumbnail = null;
		}
	}
	#endregion
	#region StructuresLocal
	[System.Serializable]
	public class PopupParams : PopupParamsBase
	{
		public string LevelId;
		public string Bonus;
		/// <summary>
		/// Icon keys are taken in list order, and each one fills the slot with the same index.
		/// </summary>
		public List<string> UnlockItemIconKeys;

		/// <summary>
		/// Show overwrites this same instance, so a field left out of later JSON keeps its previous
		/// value rather than these defaults.
		/// </summary>
		public PopupParams() : base()
		{
			this.LevelId = "1";
			this.Bonus = "0";
			this.UnlockItemIconKeys = new List<string>();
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
	#region SharedVars
	#endregion
	#region StateVars
	#endregion
	#region LocalVars
	private SpriteLibrary _spriteLibrary;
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
			_Content.text = _popupParams.Content;
			SetFields();
			SetButtons();
			_popupEventData.Command = _popupParams.Command;
			_popupEventData.Data = _popupParams.Data;
		}

		// Link response method
		if (onPopupAction != null) 
		{
			// The listener is swapped only when a non-null callback is passed. Otherwise the
			// earlier one stays attached.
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

		if (_ButtonContainer1 != null)
		{
			// A container stays visible only when its label is non-empty.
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
		_LevelId.text = _popupParams.LevelId;
		// Bonus is shown exactly as given in the params, with no number formatting applied.
		_Bonus.text =  _popupParams.Bonus;
		SetUnlockableItems(_popupParams.UnlockItemIconKeys);
	}

	private void SetUnlockableItems(List<string> unlockItemIconKeys)
	{
		// Hides every slot first, so a shorter key list than last time leaves no old icons
		// showing. An empty list leaves all slots hidden.
		foreach (UnlockItemEntry unlockItem in _UnlockItems) 
		{
			unlockItem.ItemObj.SetActive(false);
		}

		int idx = 0;
		int itemCnt = _UnlockItems.Length;
		foreach (string itemKey in unlockItemIconKeys) 
		{
			// Keys beyond the slot count are skipped while idx keeps counting. For example, with 3
			// slots and 5 keys, keys 0–2 fill the slots and keys 3 and 4 are ignored.
			if (idx < itemCnt)
			{
				_UnlockItems[idx].Thumbnail.sprite = _spriteLibrary.GetSpriteByKey(itemKey);
				_UnlockItems[idx].ItemObj.SetActive(true);
			}
			idx++;
		}
	}

	/// <summary>
	/// Maps the button's action string to an Actions value and stores it in the shared payload. The
	/// payload then goes to the registered listener as JSON.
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
