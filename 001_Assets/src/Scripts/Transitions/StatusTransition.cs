/*
 * Shows a status line taken from the params' Data field and reports one action back to the caller.
 * Show sets the text and registers the callback. OnTransition sends a single action as JSON with
 * the transition key and then drops the callback. Hide clears the text and switches the object
 * off.
 */
#region Namespaces
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;
#endregion

public class StatusTransition : TransitionBase
{
    #region Event / Transition Class(es)
    public enum Actions { START, COMPLETE }

    /// <summary>
    /// It adds no fields of its own; the Data and Command read from it come from
    /// TransitionParamsBase.
    /// </summary>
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
    [SerializeField] private TextMeshProUGUI _StatusText = null;
    #endregion

    #region Private Variables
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

        _StatusText.text = string.Empty;
        // The animate flag is not used; the text is cleared before the object goes off.
        gameObject.SetActive(false);
    }

    public override void Show(string transitionKey, bool animate, string serializedParams, UnityAction<string, string> onTransition)
    {
        gameObject.SetActive(true);

        _transitionKey = transitionKey;

        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
            // FromJsonOverwrite keeps fields that are absent, so a JSON without Data shows the
            // Data from an earlier call, while {"Data":"Loading"} shows Loading.
            _StatusText.text = _transitionParams.Data;
        }
        else
        {
            // Empty or null params clear the text instead of keeping the earlier one.
            _StatusText.text = string.Empty;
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

    public override void OnTransition(string popupAction)
    {
        _transitionEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        // Only the first action after a Show reaches the caller, because the listener is removed
        // right after.
        _onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));

        //EventHandler reset
        _onTransition.RemoveAllListeners();
    }
    #endregion
}
