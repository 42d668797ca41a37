using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.Utilities;


namespace JalraNix.UI
{
	/// <summary>
	/// Provides a timer that ticks corresponding to the local system time and displays the total time.
	/// </summary>
	public class TimeRemaining : MonoBehaviour
	{
		#region Properties
		
		/// <summary>
		/// Timer text component instance
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI _TimerText;

		/// <summary>
		/// Specifies whether to autoload the counter on the enabling of the game object
		/// </summary>
		[SerializeField]
		private int _AutoCountdownSecs;

		/// <summary>
		/// On timer complete event.
		/// </summary>
		[SerializeField]
		private UnityEvent _OnTimerComplete;
        
		/// <summary>
		/// Time Remaining clock.
		/// </summary>
		private long _remainingSecs;

		/// <summary>
		/// Specifies whether this instance of the TimeRemaining class has any active counting timers.
		/// </summary>
		private bool _timerStarted;
		
		/// Days sign (as prefix)
		[SerializeField]
		private string _DaySign = "D";

		/// Hour sign (as prefix)
		[SerializeField]
		private string _HourSign = "H";

		/// Minute sign (as prefix)
		[SerializeField]
		private string _MinuteSign = "M";

		/// Second sign (as prefix)
		[SerializeField]
		private string _SecondSign = "S";

		/// If timer is ready, text that is displayed
		[SerializeField]
		private string _TimerCompleteText = "Get it now!";

		#endregion
		
		#region Initializers
		
		/// <summary>
		/// Raises the enable event.
		/// Checks if the game object allows autoloading of the counter.
		/// </summary>
		private void OnEnable()
		{
			// Zero or a negative value disables the automatic start.
			if (_AutoCountdownSecs > 0)
				SetTimer(_AutoCountdownSecs, true);
		}

		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Sets the timer with the remaining seconds.
		/// </summary>
		/// <param name="remainingSecs">Remaining seconds.</param>
		/// <param name="autoStart">Specifies whether or no timer should start immediately</param>
		public void SetTimer(long remainingSecs, bool autoStart = false)
		{
			// The sign is dropped, so -90 and 90 both give 90 seconds.
			_remainingSecs = Math.Abs(remainingSecs);
			// No event is relayed here. Setting a zero timer clears a running flag without firing
			// completion, and with autoStart a zero timer is not started.
			DisplayTime(false);
			
			// Auto start the timer?
			if (autoStart && _remainingSecs > 0)
				StartTimer();
		}

		/// <summary>
		/// Starts the timer which checks each consecutive second.
		/// </summary>
		public void StartTimer()
		{
			// A coroutine cannot run on an inactive object, so this does nothing while inactive.
			if (gameObject.activeInHierarchy)
			{
				if (_timerStarted)
				{
					StopCoroutine("Countdown");
				}
				// The flag lets the zero display fire completion once for this run.
				_timerStarted = true;
				
				// Start the clock ticking.
				StartCoroutine("Countdown");
			}
		}
		
		/// <summary>
		/// Stops the current countdown timer from ticking, also stopping the system local time check.
		/// </summary>
		public void StopTimer()
		{
			// Stop the clock ticking.
			_timerStarted = false;
			// The flag is cleared first so this display never fires the completion event.
			StopCoroutine("Countdown");
			DisplayTime();
		}

		#endregion

		#region Coroutines
		
		/// <summary>
		/// Handles the time counting down.  If when counted down, the timer hits 0, it stops and checks the current local time versus the last dispatched time
		/// </summary>
		/// <returns>The down.</returns>
		private IEnumerator Countdown()
		{
			// Update values
			yield return new WaitForSeconds(1f);
			// The display runs before the decrement. From 3 seconds it shows 3, 2, 1, then the
			// complete text, with the event on the fourth tick.
			DisplayTime();

			// Update seconds on timer
			_remainingSecs --;
			// The chain ends once the value would go below zero, or when the object is no longer
			// active.
			if (_remainingSecs < 0)
				_remainingSecs = 0;
			else if (gameObject.activeInHierarchy)
			{
				// Recursion coroutine
				StartCoroutine("Countdown");
			}
		}
		
		#endregion

		#region Private Methods
		
		/// <summary>
		/// Displays the time.
		/// </summary>
		private void DisplayTime(bool relayEvent = true)
		{
			if (_TimerText != null)
			{
				string timeRemaining = string.Empty;
				if (_remainingSecs > 0)
				{
					// Positive values are formatted with the configured day, hour, minute and
					// second signs.
					timeRemaining = DateTimeUtils.FormatRemainingTime(_remainingSecs, _DaySign, _HourSign, _MinuteSign, _SecondSign);
				}
				else
				{
					timeRemaining = _TimerCompleteText;
					// The flag is cleared before invoking, so later displays at zero do not fire
					// the event again.
					if (_timerStarted)
					{
						_timerStarted = false;
                        
						// Send event if toggled (Ex. for auto-dismissing of countdown timer game object)
						if (relayEvent)
						{
							_OnTimerComplete.Invoke();
						}
					}
				}
				_TimerText.text = timeRemaining;
			}
		}
		
		/// <summary>
		/// Sets the timer text with a specified message.
		/// </summary>
		/// <param name="message">Message to display on the timer text box</param>
		public void SetTimerText(string message)
		{
			_TimerText.text = message;
		}
		
		/// <summary>
		/// Gets the timer text.
		/// </summary>
		/// <returns>The timer text.</returns>
		public string GetTimerText()
		{
			// Returns empty once the clock is at zero, even though the text then shows the
			// complete message.
			return (_remainingSecs > 0) ? _TimerText.text : string.Empty; 
		}
		
		/// <summary>
		/// Gets the remaining seconds on the timer clock.
		/// </summary>
		/// <returns>The remaining seconds.</returns>
		public long GetRemainingSecs()
		{
			return _remainingSecs;
		}

		/// <summary>
		/// Specifies whether this time remaining timer has been hit zero
		/// </summary>
		public bool IsReady()
		{
			return GetRemainingSecs() == 0;
		}

		#endregion
	}
}
