using UnityEngine.EventSystems;
using UnityEngine;
using TMPro;
using JalraNix;
using System.Collections;

public class TablePanel : MonoActorBase, IPointerClickHandler
{
    [SerializeField] GameObject _PanelInfo;
    [SerializeField] GameObject _Action;
	[SerializeField] GameObject _Guide;
	[SerializeField] GameObject _Glow;
	[SerializeField] GameObject _Label;
	[SerializeField] TextMeshProUGUI _PanelAction;
	[SerializeField] float _TouchSensitivity = 0.3f;
	[SerializeField] UnityEngine.Events.UnityEvent _OnPanelTouch;

    RectTransform _rect;
    RectTransform _guideImageRect;

	float _prevTouchTime;

	bool _touchLocked = false;

    void Awake()
    {
		_rect = GetComponent<RectTransform>();
    }

	/// <summary>
	/// Gets the rectransform component
	/// </summary>
	public RectTransform GetRectTransform()
	{
		return _rect;
	}

    /// <summary>
    /// Show or hide panel info
    /// </summary>
    public void ShowPanel(bool show = true)
    {
		if (_PanelInfo != null)
		{
			_PanelInfo.SetActive(show);
		}
        // Guides are always hidden, whether the panel is being shown or hidden.
        ShowGuides(false);
    }

	/// <summary>
	/// Toggle selection glow
	/// </summary>
	public void SetGlow(bool show = true)
	{
		if (_Glow != null)
		{
			_Glow.SetActive(show);
		}
	}

	/// <summary>
	/// Shows or hides the drop/chow area guides
	/// </summary>
	public void ShowGuides(bool show = true, string panelAction="", bool showGlow=true)
	{
		if(showGlow)
		{
			_Glow.SetActive(show);
		}

		if (_Guide != null)
		{
			_Guide.SetActive(show);
		}

		if (_PanelAction != null && panelAction != string.Empty)
		{
			_PanelAction.text = panelAction;
		}

		if (_Action != null)
		{
			_Action.SetActive(show);
			_PanelAction.gameObject.SetActive(show);
		}

		if (_Label != null)
		{
			// The label is shown only while the guides are hidden.
			_Label.SetActive(!show);
		}
	}

	/// <summary>
	/// Relays a touch on the panel while its action is shown
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
    {
		// Touches count only while the action is visible and no TouchLock is running.
		if (_Action != null && _Action.activeSelf && !_touchLocked)
        {
			float currTime = Time.time;
			// A tap within twice _TouchSensitivity of the previous one is ignored, which is 0.6 s
			// by default. The time is updated even for ignored taps, so tapping steadily faster
			// than that fires only once.
			if ((currTime - _prevTouchTime) > (_TouchSensitivity * 2f))
			{
				_OnPanelTouch.Invoke();
			}
			_prevTouchTime = Time.time;
        }
    }

	/// <summary>
	/// Prevents touching the panel for a preset amount
	/// </summary>
	public void TouchLock(float delay = 0.9f)
	{
		_touchLocked = true;
		StartCoroutine(DelayedTouchUnlock(delay));
	}

	/// <summary>
	/// Simple internal delay to unlock a panel touch lock
	/// </summary>
	IEnumerator DelayedTouchUnlock(float delay)
	{
		// WaitForSeconds uses scaled time, so the lock lasts longer when Time.timeScale is below
		// 1.
		yield return new WaitForSeconds(delay);
		_touchLocked = false;
	} 
}
