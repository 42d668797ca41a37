/*
 * Shows a four-day bonus track with a countdown: SetProgress lights one toggle per day reached
 * plus glow and rays at four, and OnTimerComplete fills the track and raises the ready event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JalraNix.UI;

public class MegaBonus : MonoBehaviour
{
	[SerializeField] GameObject 		_Glow;
	[SerializeField] GameObject 		_Rays;

	[SerializeField] Toggle 			_Day1;
	[SerializeField] Toggle 			_Day2;
	[SerializeField] Toggle 			_Day3;
	[SerializeField] Toggle 			_Day4;

	[SerializeField] TimeRemaining 		_TimeRemaining;
	[SerializeField] AnimatedChest 		_AnimatedChest;
	[SerializeField] UnityEvent			_OnBonusReady;

	public void OnTimerComplete()
	{
		SetProgress(4);
		_OnBonusReady.Invoke();
	}

	public void SetProgress(int progress = 0)
	{
		// Example: progress 2 turns Day1 and Day2 on, Day3 and Day4 off, and hides glow and rays;
		// any value above 4 behaves like 4.
		bool showRays = progress >= 4;

		_Glow.SetActive(showRays);
		_Rays.SetActive(showRays);

		_Day4.isOn = (progress >= 4) ? true : false;
		_Day3.isOn = (progress >= 3) ? true : false;
		_Day2.isOn = (progress >= 2) ? true : false;
		_Day1.isOn = (progress >= 1) ? true : false;
	}

	public void SetWaitTime(long remainingSecs = 0)
	{
		if(gameObject.activeInHierarchy)
		{
			_TimeRemaining.SetTimer(remainingSecs);
		}
	}

	public string GetWaitTime()
	{
		return _TimeRemaining.GetTimerText();
	}
}
