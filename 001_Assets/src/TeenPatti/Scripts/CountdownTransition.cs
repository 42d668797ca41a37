/*
 * Shows an optional message and a seconds countdown, and reports completion to one listener as a
 * JSON string. Show takes the message from the params' Data and the starting seconds from Command,
 * then runs a coroutine that prints the remaining seconds once per second. When the count reaches
 * zero, the coroutine hides the object and reports COMPLETE. Example: Command "3" shows 3, 2 and 1
 * one second apart, then completes on the fourth step. Hide stops the countdown and either blanks
 * the message or deactivates the object.
 */
#region Namespaces
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;
#endregion

public class CountdownTransition : TransitionBase
{
    #region Event / Transition Class(es)
    public enum Actions { START, COMPLETE }

    [System.Serializable]
    public class TransitionParams : TransitionParamsBase
    {
        /* Used for serialization requirements, custom method where needed */
    }

    [System.Serializable]
    public class TransitionEventData : TransitionEventBase
    {
        public Actions Action = Actions.START;
    }
    #endregion

    #region Serialized Unity Fields
    [SerializeField] private TextMeshProUGUI _Message = null;
    [SerializeField] private GameObject _Container = null;
    [SerializeField] private TextMeshProUGUI _Timer = null;
    #endregion

    #region Private Variables
    /// <summary>
    /// Holds the latest countdown step, so Show and Hide can stop it.
    /// </summary>
    private Coroutine _coTimer;
    private int _timerSecs;
    /// <summary>
    /// Guards rescheduling: a step waiting when this turns false ends the chain.
    /// </summary>
    private bool _showTimer;

    private SerializedEvent _onTransition = new SerializedEvent();
    private TransitionEventData _transitionEventData = new TransitionEventData();
    private TransitionParams _transitionParams = new TransitionParams();
    #endregion

    #region TransitionBase Implemented Method(s)
    public override void Hide(bool animate, string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
        }

        // Resetting the timer state here means a pending countdown step will not reschedule
        // itself.
        _Container.SetActive(false);
        _Timer.text = string.Empty;
        _timerSecs = 0;
        _showTimer = false;

        if (_coTimer != null)
            StopCoroutine(_coTimer);

        // The animated path only blanks the message and leaves the object active.
        if (animate)
        {
            _Message.text = string.Empty;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public override void Show(string transitionKey, bool animate, string serializedParams, UnityAction<string, string> onTransition)
    {
        gameObject.SetActive(true);
        // Cleared first so a countdown from an earlier show cannot continue unless this call
        // starts a new one.
        _showTimer = false;

        _transitionKey = transitionKey;

        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
            _Message.text = _transitionParams.Data;

            // The message container appears only for non-empty text.
            if(!string.IsNullOrEmpty(_transitionParams.Data))
                _Container.SetActive(true);

            // Convert.ToInt32 throws on non-numeric text. A value of zero or less ends the
            // countdown on its first step.
            _timerSecs = System.Convert.ToInt32(_transitionParams.Command);
            _showTimer = true;
            // Stopping the previous chain keeps two countdowns from decrementing the same counter.
            if (_coTimer != null)
                StopCoroutine(_coTimer);
            _coTimer = StartCoroutine(CoTimerCountdown());
        }
        else
        {
            _Message.text = string.Empty;
            _Timer.text = string.Empty;
            _Container.SetActive(false);
        }

        //EventHandler reset
        _onTransition.RemoveAllListeners();

        if (onTransition != null)
        {
            _onTransition.AddListener(onTransition);

            // Data
            _transitionEventData.Command = _transitionParams.Command;
        }
        else
        {
            _transitionEventData.Action = Actions.START;
            _transitionEventData.Command = string.Empty;
        }
    }

    /// <summary>
    /// Each step starts a fresh coroutine instead of looping and stores it in _coTimer, so only the
    /// newest step needs stopping. Example with 2 seconds: shows 2, waits, shows 1, waits, then
    /// hides and reports COMPLETE.
    /// </summary>
    private IEnumerator CoTimerCountdown()
    {
        if(_timerSecs <= 0)
        {
            _Timer.text = string.Empty;
            Hide(false, string.Empty);
            OnTransition("COMPLETE");
        }
        else
        {
            _Timer.text = _timerSecs.ToString();
        }

        // The decrement happens after displaying, so the shown number is the count before this
        // second elapses.
        _timerSecs--;

        yield return new WaitForSeconds(1f);

        // Rescheduling needs the timer still enabled and the object active, so a Hide between
        // steps ends the chain.
        if(_showTimer && gameObject.activeInHierarchy)
        {
            _coTimer = StartCoroutine(CoTimerCountdown());
        }
    }

    public override void OnTransition(string popupAction)
    {
        _transitionEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));

        //EventHandler reset
        _onTransition.RemoveAllListeners();
    }

    /// <summary>
    /// Reports COMPLETE and deactivates the object; unlike OnTransition, it leaves the listener
    /// registered.
    /// </summary>
    private void OnTweenComplete()
    {
        _transitionEventData.Action = Actions.COMPLETE;
        _onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));

        gameObject.SetActive(false);
    }
    #endregion
}
