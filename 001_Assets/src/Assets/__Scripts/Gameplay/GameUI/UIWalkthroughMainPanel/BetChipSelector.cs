/*
 * Drives one selectable chip in a bet picker. SetChip stores an item id and fills the sprite,
 * value text and optional description. EnableChip and DisableChip set the toggle's interactable
 * flag together with the padlock, the VIP badge and the optional linked button. The query methods
 * read that state back from the UI itself, so IsChipEnabled, IsChipLocked and IsVipOnly report
 * whatever the last Enable or Disable call set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;

public class BetChipSelector : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] Toggle 				_Toggle;
	[SerializeField]Text 					_ChipsLabel;
	[SerializeField]TextMeshProUGUI 		_ChipsValue;
	[SerializeField]TextMeshProUGUI			_ChipsDescription;
	[SerializeField]Image 					_Skin;
	[SerializeField]GameObject 				_PadLockIcon;
	[SerializeField]GameObject 				_VipIcon;
	[SerializeField]GameObject				_LinkedButton;
	[SerializeField]UnityEvent				_OnClick;

	private int	_chipItemId;

	private void SetPadlock(bool showLock = false)
	{
		_PadLockIcon.SetActive(showLock);
	}

	private void SetVIP(bool showVIP = false)
	{
		_VipIcon.SetActive(showVIP);
	}

	public int GetItemId()
	{
		return _chipItemId;
	}

	public void SetChip(int itemId, Sprite icon, string value, string description = "")
	{
		_chipItemId = itemId;
		_Skin.sprite = icon;
		_ChipsValue.text = value;
		SetDescription(description);
	}

	private void SetDescription(string description)
	{
		if (_ChipsDescription != null)
		{
			_ChipsDescription.text = description;
		}
	}

	public void SelectChip()
	{
		_Toggle.isOn = true;
	}

	public void UnSelectChip()
	{
		_Toggle.isOn = false;
	}

	// Toggle Listener Action
	public void OnToggleChip()
	{
	}

	/// <summary>
	/// showVIP defaults to true, so a call that passes only the padlock flag shows the VIP badge;
	/// pass false explicitly to hide it.
	/// </summary>
	public void EnableChip(bool showPadLock, bool showVIP = true)
	{
		_Toggle.interactable = true;
		SetPadlock (showPadLock);
		SetVIP (showVIP);
		if (_LinkedButton != null)
		{
			_LinkedButton.SetActive (true);
		}
	}

	public void DisableChip(bool showPadlock, bool showVIP = true)
	{
		_Toggle.interactable = false;
		SetPadlock (showPadlock);
		SetVIP(showVIP);
		if (_LinkedButton != null)
		{
			_LinkedButton.SetActive (false);
		}
	}

	public bool IsChipEnabled()
	{
		return _Toggle.interactable;
	}

	public bool IsChipLocked()
	{
		return _PadLockIcon.activeSelf;
	}

	public bool IsVipOnly()
	{
		return _VipIcon.activeSelf;
	}

	/// <summary>
	/// Raises the inspector event for any pointer click on this object; the handler does not check
	/// the toggle's interactable flag.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		_OnClick.Invoke ();
	}
}
