/*
 * Shows a promo widget and forwards its click to one listener. Show activates the object before
 * filling the texts and wait time, because SetWaitTime only reaches the timer while the object is
 * active in the hierarchy. Each Show call swaps in the new click listener. The icon is set only
 * through SetIcon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;

// A lobby side widget: title, caption, value, icon and an optional TimeRemaining control; a click runs its action
public class PromoWidget : JalraNix.MonoActorBase
{
	[SerializeField] TextMeshProUGUI 	_Title;
	[SerializeField] TextMeshProUGUI 	_Caption;
	[SerializeField] TextMeshProUGUI 	_Value;
	[SerializeField] Image 				_Icon;
	[SerializeField] TimeRemaining 		_TimeRemaining;

	private UnityEvent					_onWidgetClick = new UnityEvent();

	public void Show(string title, string caption, string value, int waitSecs, UnityAction onWidgetClick)
	{
		gameObject.SetActive(true);
		SetTitle(title);
		_Caption.text = caption;
		SetValue(value);
		SetWaitTime(waitSecs);

		// Clearing first keeps one listener per Show; a null callback leaves clicks doing nothing.
		_onWidgetClick.RemoveAllListeners();
		if (onWidgetClick != null)
		{
			_onWidgetClick.AddListener(onWidgetClick);
		}
	}

	public void OnWidgetClick()
	{
		_onWidgetClick.Invoke();
	}

	public void SetTitle(string title)
	{
		_Title.text = title;
	}

	public void SetValue(string value)
	{
		_Value.text = value;
	}

	public void SetIcon(Sprite icon)
	{
		_Icon.sprite = icon;
	}

	public void SetWaitTime(long remainingSecs = 0)
	{
		// If a parent is inactive, the call is skipped and the timer keeps its old value.
		if (gameObject.activeInHierarchy)
		{
			_TimeRemaining.SetTimer(remainingSecs);
		}
	}

	public string GetWaitTime()
	{
		return _TimeRemaining.GetTimerText();
	}
}
