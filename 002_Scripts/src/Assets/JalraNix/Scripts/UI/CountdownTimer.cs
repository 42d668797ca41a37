using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;


namespace JalraNix.UI
{
	/// <summary>
	/// Provides a countdown timer that ticks corresponding to the local system time and displays the total time in "mm:ss" format.
	/// </summary>
	public class CountdownTimer : MonoActorBase
	{
		#region Properties
		
		/// Clock icon image instance
		[SerializeField]
		private Image _TimerIcon;

		/// Timer text instance
		[SerializeField]
		private TextMeshProUGUI _TimerText;
		
		/// Number of seconds remaining
		private int _timerSecs;

		/// Starting time offset (Note this gets inverted if counting up vs. down)
		private int _fromValue;

		/// Ending time offset value
		private int _toValue;

		/// Specifies whether the countdown has started or not
		private bool _countdownStarted;

		/// Warning threshold before notifying on warning
		[SerializeField]
		private int _WarningThreshold = 10;

		/// On complete event
		private UnityEvent _onComplete = new UnityEvent();

		/// On warning event which is fired within a certain time threshold before the timer is complete
		private UnityEvent _onWarning = new UnityEvent();

		#endregion

		#region Public Methods
		
		/// <summary>
		/// Resets timer values
		/// </summary>
		private void Reset()
		{
			StopCountdown();
			// The flag is cleared only after StopCountdown, which needs it still set to stop the
			// coroutine.
			_countdownStarted = false;
			_timerSecs = 0;
			_fromValue = 0;
			_toValue = 0;
		}

		/// <summary>
		/// Assigns properties and preloads timer with specified values
		/// </summary>
		/// <param name="fromValue">From time value (seconds)</param>
		/// <param name="toValue">To time value (seconds)</param>
		/// <param name="onWarning">On warning event</param>
		/// <param name="onComplete">On complete event</param>
		public void SetTimer(int fromValue, int toValue, UnityAction onWarning, UnityAction onComplete)
		{
			// Clears any previous run before the new values are taken.
			Reset();
            
			_fromValue = fromValue;
			_toValue = toValue;
			// Direction is chosen on each tick by comparing from and to: 60 to 0 counts down, 0 to
			// 60 counts up.
			_timerSecs = fromValue;

			// Add timer complete listener
			if (onComplete != null)
			{
				// A null action keeps the earlier listener; a non-null one replaces it.
				_onComplete.RemoveAllListeners();
				_onComplete.AddListener(onComplete);
			}

			// Add timer warning listener
			if (onWarning != null)
			{
				_onWarning.RemoveAllListeners();
				_onWarning.AddListener(onWarning);
			}
			
			DisplayValue();
		}

		/// <summary>
		/// Starts the timer.
		/// </summary>
		public void StartTimer()
		{
			// Stops any running tick chain so two coroutines never count at once.
			StopCountdown();
			// Started by name so StopCoroutine("Countdown") can find it.
			StartCoroutine("Countdown");
		}
		
		/// <summary>
		/// Updates the timer by a specified number of seconds
		/// </summary>
		/// <param name="deltaSecs">Delta secs.</param>
		public void UpdateTimer(int deltaSecs)
		{
			// A negative delta subtracts time. The result is clamped at 0 but not at the end
			// value.
			_timerSecs += deltaSecs;
			if (_timerSecs < 0)
				_timerSecs = 0;

			// This can fire the warning straight away if the new value is within the threshold.
			CheckValue();
			DisplayValue();
		}

		/// <summary>
		/// Pauses the timer.
		/// </summary>
		public void PauseTimer()
		{
			StopCountdown();
		}
		
		/// <summary>
		/// Stops the timer and resets all values.
		/// </summary>
		public void StopTimer()
		{
			StopCountdown();
			Reset();
			DisplayValue();
		}

		/// <summary>
		/// Gets the remaining seconds on the timer clock.
		/// </summary>
		/// <returns>The remaining seconds.</returns>
		public int GetRemainingSecs()
		{
			return _timerSecs;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Stops existing countdown coroutine.
		/// </summary>
		private void StopCountdown()
		{
			if (_countdownStarted)
			{
				StopCoroutine("Countdown");
			}
		}
        
		/// <summary>
		/// Checks proximity of current seconds on timer clock relative to warning threshold, and relays event.
		/// </summary>
		private void CheckValue()
		{
			// Using the absolute gap lets one threshold serve both directions. With threshold 10,
			// counting down to 0 warns from 10 left; counting up to 60 warns from 50.
			float diff = Mathf.Abs(_timerSecs - _toValue);
			// The warning fires on every check inside the threshold, not just once.
			if (diff <= _WarningThreshold)
				_onWarning.Invoke();
		}

		/// <summary>
		/// Displays the value of the timer in "mm:ss" format.
		/// </summary>
		private void DisplayValue()
		{
			// Show seconds remaining
			TimeSpan t = TimeSpan.FromSeconds(_timerSecs);
			// Only the minutes and seconds parts are shown: 3725 seconds is 1h 2m 5s and displays
			// "02:05".
			_TimerText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
		}

		#endregion

		#region Coroutines

		/// <summary>
		/// Handles the local time countdown ticks; in coroutine format using a wait period of 1 second per clock cycle.
		/// </summary>
		/// <returns>The System.Collections.IEnumerator to process while the coroutine waits.</returns>
		private IEnumerator Countdown()
		{
			// Each run handles a single one-second tick, then restarts itself by name if not
			// finished.
			bool countdownComplete = false;
			_countdownStarted = true;

			// Update values
			yield return new WaitForSeconds(1f);
			// When from equals to, this takes the counting-up branch and completes on the first
			// tick.
			if (_fromValue > _toValue)
			{
				_timerSecs --;
				if (_timerSecs <= _toValue)
				{
					_timerSecs = _toValue;
					countdownComplete = true;
				}
			}
			else
			{
				_timerSecs ++;
				if (_timerSecs >= _toValue)
				{
					_timerSecs = _toValue;
					countdownComplete = true;
				}
			}
			
			CheckValue();
			DisplayValue();
            
			// Call countdown event?
			if (countdownComplete)
			{
				// The chain is stopped before the completion listener runs, so the listener can
				// restart the timer.
				StopCountdown();
				_onComplete.Invoke();
			}
			else StartCoroutine("Countdown");
		}
		
		#endregion
	}
}
