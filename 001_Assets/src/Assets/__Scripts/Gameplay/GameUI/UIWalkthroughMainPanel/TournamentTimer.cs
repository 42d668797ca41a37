/*
 * Shows a countdown for the tournament schedule. Show takes the first non-null tournament from
 * game data and labels the timer as a start countdown, an end countdown or a results prompt.
 * OnTimerComplete reschedules every tournament and raises _OnReady. Show must run first, because
 * it links the game data manager that OnTimerComplete reads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;

public class TournamentTimer : JalraNix.MonoActorBase 
{
	[SerializeField] TimeRemaining 		_TimeRemaining;
	[SerializeField] TextMeshProUGUI 	_Label;
	[SerializeField] UnityEvent			_OnReady;

	private GameDataManager _gameDataManager;

	private void LinkExternalManagers()
	{
		if (_gameDataManager == null)
		{
			_gameDataManager = GameDataManager.Instance;
		}
	}

	public void Show()
	{
		LinkExternalManagers();
		var gameTournaments = _gameDataManager.GameTournaments.GetDataList((int)GameDataManager.DescriptorListIndex.ALL);
		foreach (GameTournament gameTournament in gameTournaments)
		{
			if(gameTournament != null)
			{
				// An active tournament not yet started counts down to its start, and an active one
				// not yet ended counts down to its end; anything else, including an inactive
				// tournament, shows the results text with no label.
				if(!gameTournament.HasStarted() && gameTournament.IsActive())
				{
					_Label.text = "Starts in:";
					SetWaitTime(gameTournament.GetStartTimeSeconds());
				}
				else if(!gameTournament.HasEnded() && gameTournament.IsActive())
				{
					_Label.text = "Ends in:";
					SetWaitTime(gameTournament.GetEndTimeSeconds());
				}
				else
				{
					_Label.text = string.Empty;
					_TimeRemaining.SetTimerText("View Results!");
				}
				break;
			}
		}
	}

	public void OnTimerComplete()
	{
		SetWaitTime(0);

		// Re-Schedule tournaments
		var gameTournaments = _gameDataManager.GameTournaments.GetDataList((int)GameDataManager.DescriptorListIndex.ALL);
		foreach (GameTournament gameTournament in gameTournaments)
		{
			if(!gameTournament.HasStarted())
			{
				gameTournament.RescheduleStartDate();
			}
			else
			{
				gameTournament.RescheduleEndDate();
			}
		}

		_OnReady.Invoke ();
	}

	private void SetWaitTime(long remainingSecs = 0)
	{
		if(gameObject.activeInHierarchy)
		{
			_TimeRemaining.SetTimer(remainingSecs);
		}
	}
}
