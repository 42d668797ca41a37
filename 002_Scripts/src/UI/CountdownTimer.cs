using System;
using System.Collections;
using com.mirifen.fw.core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attach this script to the object you want to use as timer.
///
/// The minimum requirement for this script are as follows:
/// 1) SoundClipLibrary  --> Used to play the timer warning sounds
/// 2) TweenScaleUI      --> Used to animate the timer graphics when it is nearing to reach 0
///
/// </summary>
public class CountdownTimer : BaseSerializableObject {
    public Image TimerIcon;

    public Text TimerValue;

    public int WarningThreshold = 10; // in seconds

    // Used this to trigger the toggle
    private TweenScaleUI _tweenScaleUI;

    private SoundClipLibrary _soundClipLibrary;

    // Local
    private TweenParams _timerParams = new TweenParams();

    private float _timerSecs = 0;

    private bool _countdownStarted;

    // Timer events
    public const string CMD_TIMER_WARNING = "CMD_TMR_WARNING";

    public const string CMD_TIMER_DONE = "CMD_TMR_DONE";

    // Timer objects
    public const string KEY_SECS_LEFT = "KEY_SECS_LEFT";

    private void Awake() {
        InitObject();
    }

    protected override void InitObject() {
        // TweenScaleUI and SoundClipLibrary must be on this object, because SetWarning and
        // CheckValue use them without null checks.
        _tweenScaleUI = GetComponent<TweenScaleUI>();
        _soundClipLibrary = GetComponent<SoundClipLibrary>();
        Reset();
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    private void Reset() {
        _countdownStarted = false;
        _timerSecs = 0;

        _timerParams.FromValue = 0;
        _timerParams.ToValue = 0;
        _timerParams.CurrentValue = _timerSecs;

        SetWarning(false);
    }

    public override void ExecuteCmd(string cmd, string serializedParams) {
        switch (cmd) {
            case "OBJ_RESET":
                break;

            case "OBJ_UPDATE":
                break;

            case "OBJ_START":
                break;

            case "OBJ_PAUSE":
                break;
        }
    }

    public override void SetParams(string serializedParams) {
        if (serializedParams != string.Empty) {
        }
    }

    public override string GetParams() {
        return JsonUtility.ToJson(_timerParams);
    }

    /// <summary>
    /// The direction follows the values: from above to counts down, otherwise it counts up.
    /// SetTimer(60, 0) counts down a minute.
    /// </summary>
    public void SetTimer(float fromValue, float toValue) {
        Reset();

        _timerParams.FromValue = fromValue;
        _timerParams.ToValue = toValue;
        _timerParams.CurrentValue = fromValue;

        _timerSecs = fromValue;

        // Show timer default value
        DisplayValue();
    }

    public void StartTimer() {
        StopCoroutine("Countdown");
        StartCoroutine("Countdown");
    }

    /// <summary>
    /// The timer is clamped at 0 only. It is not clamped to ToValue, and reaching ToValue this way
    /// does not end the countdown.
    /// </summary>
    public void UpdateTimer(int deltaSecs) {
        _timerSecs += deltaSecs;
        if (_timerSecs < 0) {
            _timerSecs = 0;
        }

        // Check remaining time and warning threshold
        CheckValue();

        // Display time remaining
        DisplayValue();
    }

    /// <summary>
    /// Keeps _timerSecs, so StartTimer resumes from the same value.
    /// </summary>
    public void PauseTimer() {
        StopCoroutine("Countdown");
    }

    public void StopTimer() {
        StopCoroutine("Countdown");

        // Reset to default
        Reset();

        // Show timer default value
        DisplayValue();
    }

    /// <summary>
    /// Each pass waits one second and steps one second toward ToValue. It clamps on reaching or
    /// passing ToValue.
    /// </summary>
    private IEnumerator Countdown() {
        bool countdownComplete = false;

        yield return new WaitForSeconds(1f);

        // Equal values take the counting-up path and complete on the first pass.
        if (_timerParams.FromValue > _timerParams.ToValue) {
            _timerSecs--;
            if (_timerSecs <= _timerParams.ToValue) {
                _timerSecs = _timerParams.ToValue;
                countdownComplete = true;
            }
        }
        else {
            _timerSecs++;
            if (_timerSecs >= _timerParams.ToValue) {
                _timerSecs = _timerParams.ToValue;
                countdownComplete = true;
            }
        }

        // Check remaining time and warning threshold
        CheckValue();

        // Display time remaining
        DisplayValue();

        // CheckValue has just entered warning mode at the end, so it is switched off here.
        if (countdownComplete) {
            // Disable warning mode
            SetWarning(false);

            // Stop current trigger
            StopCoroutine("Countdown");

            // The parent receives the done command with the timer values as JSON.
            RelayCmd(CMD_TIMER_DONE, GetParams());
        }
        else {
            // The coroutine chains itself once per second until it completes.
            StartCoroutine("Countdown");
        }
    }

    private void SetWarning(bool showAnimation = true) {
        if (showAnimation) {
            _tweenScaleUI.StartTween();
            TimerValue.color = Color.red;
        }
        else {
            _tweenScaleUI.StopTween();
            TimerValue.color = Color.white;
        }

        // This flag tracks warning mode, so the tween starts once on entering the threshold rather
        // than every tick.
        _countdownStarted = showAnimation;
    }

    private void CheckValue() {
        _timerParams.CurrentValue = _timerSecs;
        // Distance to the end value. Counting from 60 to 0, warnings begin at 10 seconds left with
        // the default threshold of 10. The sound and relay then repeat every tick.
        float threshold = Math.Abs(_timerSecs - _timerParams.ToValue);

        if (threshold <= WarningThreshold) {
            if (!_countdownStarted) {
                SetWarning();
            }

            // Start sound warning
            _soundClipLibrary.PlaySound("TIMER_WARNING");

            // Relay sound warning
            RelayCmd(CMD_TIMER_WARNING, GetParams());
        }
        else {
            // Leaving the threshold, for example after UpdateTimer adds time, stops the warning
            // tween and restores white text.
            SetWarning(false);
        }
    }

    private void DisplayValue() {
        TimeSpan timeSpan = TimeSpan.FromSeconds(_timerSecs);

        // Hours are dropped: 3700 seconds shows "01:40".
        TimerValue.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
    }
} // end CountdownTimer
