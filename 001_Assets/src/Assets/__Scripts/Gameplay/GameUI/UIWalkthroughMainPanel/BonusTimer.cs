/*
 * Wraps a bonus countdown display: SetWaitTime pushes seconds into the timer and toggles glow and
 * rays, while OnTimerComplete zeroes the timer and then raises the bonus-ready event.
 */
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;

// Utility script to manage a TimeRemaining Control inside the Gameplay Main Panel (Walkthrough Version)
public class BonusTimer : JalraNix.MonoActorBase 
{
	[SerializeField] GameObject 		_Glow;
	[SerializeField] GameObject 		_Rays;
	[SerializeField] TimeRemaining 		_TimeRemaining;
	[SerializeField] UnityEvent			_OnBonusReady;

	public void OnTimerComplete()
	{
		SetWaitTime(0);
		_OnBonusReady.Invoke();
	}

	public void SetWaitTime(long remainingSecs = 0)
	{
		// Any value of zero or more counts as ready here, so rays and glow show for 120 as well as
		// for 0; only a negative value hides them, and nothing changes while the object is
		// inactive.
		if(gameObject.activeInHierarchy)
		{
			bool isReady = (remainingSecs >= 0);

			_TimeRemaining.SetTimer(remainingSecs);
			if (_Rays != null)
			{
				_Rays.SetActive(isReady);
			}
			if (_Glow != null)
			{
				_Glow.SetActive(isReady);
			}
		}
	}

	public string GetWaitTime()
	{
		return _TimeRemaining.GetTimerText();
	}

    public long GetRemainingSecs()
    {
        return _TimeRemaining.GetRemainingSecs();
    }

    public bool IsReady()
    {
        return _TimeRemaining.IsReady();
    }

    public void OverrideTimerText(string timerText)
	{
        _TimeRemaining.SetTimerText(timerText);
	}
}
