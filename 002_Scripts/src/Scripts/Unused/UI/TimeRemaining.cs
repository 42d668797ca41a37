/*
 * Counts whole seconds down on a TextMeshPro label and raises an event when the count runs out.
 * SetTimer stores and redraws the value, and StartTimer launches the Countdown coroutine, which
 * waits a second, redraws, decrements and reschedules itself. DisplayTime both formats the text
 * and fires _OnTimerComplete once per started run. OnEnable restarts from _AutoCountdownSecs on
 * every enable when that value is positive.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Attach this script to a "Label" component.
/// Formated Countdown timer.
/// </summary>
public class TimeRemaining : MonoBehaviour {
    /// <summary>
    /// Text renderer UI for the to display the timer value. 
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _TimerText;

    /// <summary>
    /// Starts the timer with the pre-defined value specificed in this variable.
    /// </summary>
    [SerializeField]
    private int _AutoCountdownSecs;

    [SerializeField]
    private UnityEvent _OnTimerComplete;

    // Private variables
    private long _remainingSecs;

    /// <summary>
    /// True from StartTimer until the completion text is first shown or StopTimer runs; it gates
    /// the completion event.
    /// </summary>
    private bool _timerStarted;

    // Save some time doing the timer formatting
    [SerializeField]
    private string _DaySign = "D";

    [SerializeField]
    private string _HourSign = "H";

    [SerializeField]
    private string _MinuteSign = "M";

    [SerializeField]
    private string _SecondSign = "S";

    [SerializeField]
    private string _TimerCompleteText = "Get it now!";

    private void OnEnable() {
        if (_AutoCountdownSecs > 0) {
            SetTimer(_AutoCountdownSecs, true);
        }
    }

    public void SetTimer(long remainingSecs, bool autoStart = false) {
        // Negative input is treated as its magnitude.
        _remainingSecs = Math.Abs(remainingSecs);

        // Redraws without raising the completion event; a zero value during an active run ends the
        // run silently.
        DisplayTime(false);

        if (autoStart) {
            StartTimer();
        }
    }

    public void StartTimer() {
        // An inactive object cannot run coroutines, so the call does nothing then.
        if (gameObject.activeSelf) {
            _timerStarted = true;

            // Stopping by name first keeps only one countdown chain alive.
            StopCoroutine("Countdown");
            StartCoroutine("Countdown");
        }
    }

    public void StopTimer() {
        _timerStarted = false;

        StopCoroutine("Countdown");
        DisplayTime();
    }

    private IEnumerator Countdown() {
        yield return new WaitForSeconds(1f);

        // The value is drawn before it is decremented. Starting at 2 shows 2 after one second, 1
        // after two, and the completion text after three; the count then goes below 0, is clamped
        // back to 0, and the chain stops.
        DisplayTime();

        _remainingSecs--;
        if (_remainingSecs < 0) {
            _remainingSecs = 0;
        }
        else if (gameObject.activeSelf) {
            StartCoroutine("Countdown");
        }
    }

    private void DisplayTime(bool relayEvent = true) {
        if (_TimerText != null) {
            string formattedText = string.Empty;

            if (_remainingSecs > 0) {
                TimeSpan timeSpan = TimeSpan.FromSeconds(_remainingSecs);

                // Parts equal to zero are skipped, and minutes and seconds appear only under one
                // day: 3725 seconds reads 1H 2M 5S, 3600 reads 1H, and 90061 reads 1D 1H.
                if (timeSpan.Days > 0) {
                    if (formattedText != string.Empty) {
                        formattedText += " ";
                    }

                    formattedText += string.Format("{0:D1}" + _DaySign, timeSpan.Days);
                }

                if (timeSpan.Hours > 0) {
                    if (formattedText != string.Empty) {
                        formattedText += " ";
                    }

                    formattedText += string.Format("{0:D1}" + _HourSign, timeSpan.Hours);
                }

                if (timeSpan.Days == 0) {
                    if (timeSpan.Minutes > 0) {
                        if (formattedText != string.Empty) {
                            formattedText += " ";
                        }

                        formattedText += string.Format("{0:D1}" + _MinuteSign, timeSpan.Minutes);
                    }

                    if (timeSpan.Seconds > 0) {
                        if (formattedText != string.Empty) {
                            formattedText += " ";
                        }

                        formattedText += string.Format("{0:D1}" + _SecondSign, timeSpan.Seconds);
                    }
                }
            }
            else {
                // Show complete text!
                formattedText = _TimerCompleteText;

                if (_timerStarted) {
                    if (relayEvent) {
                        _OnTimerComplete.Invoke();
                    }

                    _timerStarted = false;
                }
            }

            _TimerText.text = formattedText;
        }
    }

    /// <summary>
    /// Returns empty once the count is zero, rather than the completion text.
    /// </summary>
    public string GetTimerText() {
        return _remainingSecs > 0 ? _TimerText.text : string.Empty;
    }

    public long GetRemainingSecs() {
        return _remainingSecs;
    }

    public bool IsReady() {
        return GetRemainingSecs() == 0;
    }
} // end TimeRemaining
