/*
 * Shows one of three mascot objects, chosen by the Expression parameter, and passes the user's
 * actions on to the caller. Show reads the JSON params into a kept TransitionParams, switches the
 * matching object on and the other two off, and registers the caller's callback. OnTransition then
 * reports each action as JSON together with the transition key. Hide drops the callback and
 * switches the whole object off.
 */
#region Namespaces
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
#endregion

public class MascotExpressionTransition : TransitionBase
{
    #region Event / Transition Class(es)
    public enum Expressions { WIN_NORMAL, WIN_DOUBLE, LOSE_NORMAL }

    public enum Actions { REPORT_ISSUE, VIEW_TABLE_TOUCH_DOWN, VIEW_TABLE_TOUCH_UP }

    [System.Serializable]
    public class TransitionParams : TransitionParamsBase
    {
        public Expressions Expression = Expressions.WIN_NORMAL;
    }

    [System.Serializable]
    public class TransitionEventData : TransitionEventBase
    {
        public Actions Action = Actions.REPORT_ISSUE;
    }
    #endregion

    #region Serialized Unity Fields
    [SerializeField] private GameObject _WinNormal = null;
    [SerializeField] private GameObject _WinDouble = null;
    [SerializeField] private GameObject _LoseNormal = null;
    #endregion

    #region Private Variables
    /// <summary>
    /// After Show this holds at most one listener, the callback given to Show; Show and Hide both
    /// remove it before anything else is added.
    /// </summary>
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

        //EventHandler reset
        _onTransition.RemoveAllListeners();

        // The animate flag is not used here; the object goes off at once.
        gameObject.SetActive(false);
    }

    public override void Show(string transitionKey, bool animate, string serializedParams, UnityAction<string, string> onTransition)
    {
        gameObject.SetActive(true);

        _transitionKey = transitionKey;

        if (!string.IsNullOrEmpty(serializedParams))
        {
            // FromJsonOverwrite changes only the fields present in the JSON, so an Expression set
            // by an earlier call stays until a later JSON names another.
            JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
        }

        TraceLog("Show: " + _transitionParams.Expression);

        // Exactly one of the three is active afterwards: with LOSE_NORMAL, _WinNormal and
        // _WinDouble go off and _LoseNormal goes on.
        _WinNormal.SetActive(_transitionParams.Expression == Expressions.WIN_NORMAL);
        _WinDouble.SetActive(_transitionParams.Expression == Expressions.WIN_DOUBLE);
        _LoseNormal.SetActive(_transitionParams.Expression == Expressions.LOSE_NORMAL);

        //EventHandler reset
        _onTransition.RemoveAllListeners();

        if (onTransition != null)
        {
            _onTransition.AddListener(onTransition);
        }

        // Data
        _transitionEventData.Command = _transitionParams.Command;
    }

    public override void OnTransition(string transitionAction)
    {
        // The table can be viewed (touch down, touch up) any number of times while the mascot is shown,
        // so the listener stays until the transition is shown again or hidden.
        _transitionEventData.Action = SerializedEvent.GetSerializedAction<Actions>(transitionAction);
        // The JSON carries this Action together with the Command copied in the last Show.
        _onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));
    }
    #endregion
}
