/*
 * Fades a mascot image in and out around a screen change and tells the caller when the fade-in is
 * done. Show reads the params, shows the progress wheel only when IsLoading is true, and registers
 * the caller's callback. It then starts the fade-in, or makes the image opaque at once. The
 * tweener calls OnTweenComplete, which reports FADE_OUT when the fade-in ends and switches the
 * object off when the fade-out ends. The tweener's _TweenEventId is the state shared between them:
 * it tells OnTweenComplete which fade finished, so it is set before every RestartTween.
 */
#region Namespaces
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JalraNix;
using JalraNix.UI;
#endregion

public class MascotTransition : TransitionBase
{
    #region Event / Transition Class(es)
    public enum Actions { START, FADE_IN, FADE_OUT, COMPLETE }

    [System.Serializable]
    public class TransitionParams : TransitionParamsBase
    {
        public bool IsLoading = false;
    }

    [System.Serializable]
    public class TransitionEventData : TransitionEventBase
    {
        public Actions Action = Actions.START;
    }
    #endregion

    #region Serialized Unity Fields
    [SerializeField] private Image _MascotImage = null;
    [SerializeField] private TweenAlphaImage _MascotTweener = null;
    [SerializeField] private GameObject _ProgressWheel = null;
    [SerializeField] private float _Duration = 0.5f;
    #endregion

    #region Private Variables
    private SerializedEvent _onTransition = new SerializedEvent();
    private TransitionEventData _transitionEventData = new TransitionEventData();
    private TransitionParams _transitionParams = new TransitionParams();
    /// <summary>
    /// Opaque white leaves the sprite untinted at full alpha; Show applies it when it skips the
    /// animation.
    /// </summary>
    private Color _mascotColor = new Color(1f, 1f, 1f, 1f);
    #endregion

    #region TransitionBase Implemented Method(s)
    public override void Hide(bool animate, string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
        }

        // Only an animated hide of a tweener that is active in the hierarchy leaves the switch-off
        // to OnTweenComplete; every other case switches the object off here.
        if (animate && _MascotTweener.gameObject.activeInHierarchy)
        {
            _MascotTweener._TweenEventId = "MASCOT_HIDE";
            _MascotTweener._Duration = _Duration;
            _MascotTweener.RestartTween(true, null, OnTweenComplete);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public override void Show(string transitionKey, bool animate, string serializedParams, UnityAction<string, string> onTransition)
    {
        gameObject.SetActive(true);

        _transitionKey = transitionKey;

        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
        }

        // Params are overwritten in place, so an IsLoading missing from the JSON keeps its value
        // from an earlier call.
        _ProgressWheel.SetActive(_transitionParams.IsLoading);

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
            // With no callback, the event data goes back to START and an empty command.
            _transitionEventData.Action = Actions.START;
            _transitionEventData.Command = string.Empty;
        }

        if (animate)
        {
            _MascotTweener._TweenEventId = "MASCOT_SHOW";
            _MascotTweener._Duration = _Duration;
            _MascotTweener.ToAlpha = 1f;
            _MascotTweener.RestartTween(false, null, OnTweenComplete);
        }
        else
        {
            // Without animation the tweener is stopped and the image is set straight to
            // _mascotColor, fully visible.
            _MascotTweener.StopTween();
            _MascotImage.color = _mascotColor;
        }
    }

    public override void OnTransition(string popupAction)
    {
        _transitionEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        // The listener is removed right after this, so only the first action after a Show reaches
        // the caller.
        _onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));

        //EventHandler reset
        _onTransition.RemoveAllListeners();
    }

    private void OnTweenComplete()
    {
        switch (_MascotTweener._TweenEventId)
        {
            case "MASCOT_SHOW":
                // The end of the fade-in is reported as FADE_OUT and the callback is then dropped,
                // so later actions reach no one until the next Show.
                _transitionEventData.Action = Actions.FADE_OUT;
                _onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));
                //EventHandler reset
                _onTransition.RemoveAllListeners();
                break;
            case "MASCOT_HIDE":
                gameObject.SetActive(false);
                break;
        }
    }
    #endregion
}
