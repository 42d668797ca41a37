/*
 * Runs queued game actions one at a time, in sequence-number order. AddAction numbers each action
 * that isn't a duplicate and stores it under that number. After StartExecution, a self-restarting
 * coroutine polls every _PollingInterval seconds and hands the action at the execute pointer to
 * the registered listener. The listener must then call ActionDone or ActionFailed, which stamps
 * the status and, after an optional delay, advances the pointer and clears the busy flag so the
 * next poll can dispatch the following action. Finished actions stay in the dictionary, so they
 * still count in duplicate checks until StopExecution or a restart clears it.
 */
#region Namespaces/Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using JalraNix;

using UnityEngine;
using UnityEngine.Events;

#endregion

public class ActionExecutor : MonoActorBase
{
    #region Inner Classes

    private class ExecutorEvent : UnityEvent<GameAction>
    {
    }

    #endregion

    #region Fields/Variables/Constants

    public float _PollingInterval = 0.3f;
    public float _ActionDoneDelay;

    /// <summary>
    /// Keyed by sequence number; the execute pointer looks up the next action to dispatch here.
    /// </summary>
    private Dictionary<int, GameAction> _gameActions = new Dictionary<int, GameAction>();
    private ExecutorEvent _onNextAction = null;

    /// <summary>
    /// Last number handed out by AddAction; at start the pointer sits one ahead of it, so the first
    /// action added is the first one run.
    /// </summary>
    private int _actionSequence;
    private int _executeActionPtr;
    private bool _isExecuting;
    private bool _isStarted;
    private bool _runExecutor;
    private Coroutine _coExecutor;

    #endregion

    #region Class Methods

    public void StartExecution(UnityAction<GameAction> onNextAction, int startSequence = 0, float startDelay = 0.0f)
    {
        // The listener is attached only when the event is first created; a listener passed on any
        // later call is ignored.
        if (_onNextAction == null)
        {
            _onNextAction = new ExecutorEvent();
            if (onNextAction != null)
            {
                _onNextAction.AddListener(onNextAction);
            }
        }

        if (_isStarted == false) // don't re-start if already started
        {
            _isStarted = true;

            // Example: startSequence 0 gives sequence 0 and pointer 1, so the first AddAction gets
            // number 1 and runs first; startSequence 5 gives sequence 5 and pointer 6, so
            // numbering and execution resume at 6.
            if (startSequence == 0)
            {
                _actionSequence = 0;
                _executeActionPtr = 1;
            }
            else
            {
                _actionSequence = startSequence;
                _executeActionPtr = startSequence + 1;
            }

            _gameActions.Clear();
            _isExecuting = false;
            // Polling begins only after startDelay seconds, through a name-based Invoke.
            Invoke("DelayInitialExecution", startDelay);
        }
    }

    void DelayInitialExecution()
    {
        _runExecutor = true;
        _coExecutor = StartCoroutine(CoExecutor());
    }

    public void StopExecution()
    {
        _isStarted = false;
        _runExecutor = false;
        _executeActionPtr = 0;
        _gameActions.Clear();
        // Cancels any pending pointer advance so it cannot move the pointer after this reset.
        StopCoroutine("CompleteAction");

        if (_coExecutor != null)
        {
            StopCoroutine(_coExecutor);
        }
    }

    public void AddAction(GameAction gameAction)
    {
        if (NoDuplicates(gameAction) == true)
        {
            _actionSequence++; // use incremented value
            gameAction.ActionSeq = _actionSequence;
            _gameActions.Add(_actionSequence, gameAction);

            TraceLog("Add Action: " + JsonUtility.ToJson(gameAction));
        }
        else
        {
            TraceLog("Duplicate Action: " + JsonUtility.ToJson(gameAction));
        }
    }

    public void ActionDone(bool noDelay = true, float minDelay = 0.4f, float maxDelay = 1.0f)
    {
        // With noDelay false, the pointer advance waits a random time between minDelay and
        // maxDelay, 0.4 to 1.0 seconds by default.
        UpdateGameAction(GameAction.ExecutionStatus.SUCCESFUL, noDelay ? 0.0f : UnityEngine.Random.Range(minDelay, maxDelay));
    }

    public void ActionFailed(bool noDelay = true, float minDelay = 0.4f, float maxDelay = 1.0f)
    {
        UpdateGameAction(GameAction.ExecutionStatus.FAILED, noDelay ? 0.0f : UnityEngine.Random.Range(minDelay, maxDelay));
    }

    public int GetActionSequence()
    {
        return _actionSequence;
    }

    public bool IsIdle()
    {
        // Idle means nothing is stored under the pointer: either every queued action has been
        // completed or none has been added yet.
        return _gameActions.ContainsKey(_executeActionPtr) ? false : true;
    }

    #endregion

    #region Utilities

    void UpdateGameAction(GameAction.ExecutionStatus status, float actionDelay)
    {
        // Works on the action at the pointer, so it must be called while that action is being
        // executed.
        _gameActions[_executeActionPtr].Status = status;
        _gameActions[_executeActionPtr].SetSignature();

        _ActionDoneDelay = actionDelay;
        // Started by name so that StopExecution can stop it by the same name.
        StartCoroutine("CompleteAction");
    }

    IEnumerator CompleteAction()
    {
        yield return new WaitForSeconds(_ActionDoneDelay);
        // Moving the pointer and clearing the flag lets the next poll dispatch the following
        // sequence number.
        _executeActionPtr++;
        _isExecuting = false;
    }

    IEnumerator CoExecutor()
    {
        // Each pass waits one polling interval, dispatches at most one action, then starts a fresh
        // copy of itself while _runExecutor stays true.
        yield return new WaitForSeconds(_PollingInterval);
        if (_isExecuting == false && _gameActions.ContainsKey(_executeActionPtr))
        {
            // Set before invoking, so the same action isn't handed out again on the next poll
            // while the listener is still working on it.
            _isExecuting = true;
            var gameAction = _gameActions[_executeActionPtr];
            _onNextAction.Invoke(gameAction); // send to executor
        }

        if (_runExecutor == true)
        {
            _coExecutor = StartCoroutine(CoExecutor());
        }
    }

    bool NoDuplicates(GameAction gameAction)
    {
        var noDuplicate = true;
        // Linear scan comparing signatures against every stored action, including finished ones.
        foreach (var action in _gameActions)
        {
            if (action.Value.GetSignature() == gameAction.GetSignature())
            {
                noDuplicate = false;
                break;
            }
        }
        return noDuplicate;
    }

    #endregion
}
