/*
 * Shows a loader image with optional text, fades it in and out with an alpha tweener, and reports
 * progress to one listener as a JSON string. Show stores the transition key and reads text and a
 * command from JSON params. When the fade-in tween ends, it reports FADE_OUT. Hide fades out when
 * animating and the image is active, and otherwise deactivates at once. Each report removes all
 * listeners, so one Show delivers at most one callback.
 */
#region Namespaces
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using JalraNix;
using JalraNix.UI;
#endregion

public class LoaderTransition : TransitionBase
{
    #region Event / Transition Class(es)
    public enum Actions { START, FADE_IN, FADE_OUT, COMPLETE = 1 }

    [System.Serializable]
    public class TransitionParams : TransitionParamsBase
    {
        /* Used for serialization requirements, custom method where needed */
    }

    [System.Serializable]
    public class TransitionEventData : TransitionEventBase
    {
        /// <summary>
        /// Starts at START; each report sets it first.
        /// </summary>
        public Actions Action = Actions.START;
    }
    #endregion

    #region Serialized Unity Fields
    [SerializeField] private TextMeshProUGUI _LoaderText = null;
    [SerializeField] private Image _LoaderImage = null;
    [SerializeField] private TweenAlphaImage _LoaderTweener = null;
    [SerializeField] private float _Duration = 0.5f;
    #endregion

    #region Private Variables
    private SerializedEvent _onTransition = new SerializedEvent();
    private TransitionEventData _transitionEventData = new TransitionEventData();
    private TransitionParams _transitionParams = new TransitionParams();
    /// <summary>
    /// Opaque white, applied when Show runs without animation.
    /// </summary>
    private Color _loaderColor = new Color(1f, 1f, 1f, 1f);
    #endregion

    #region TransitionBase Implemented Method(s)
    /// <summary>
    /// When the image is already inactive there is nothing to fade, so the object is deactivated
    /// immediately even if animate is true.
    /// </summary>
    public override void Hide(bool animate, string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
        }

        if (animate && _LoaderImage.gameObject.activeSelf)
        {
            // The tween id lets OnTweenComplete tell which of the two tweens finished.
            _LoaderTweener._TweenEventId = "LOADER_HIDE";
            _LoaderTweener._Duration = _Duration;
            _LoaderTweener.RestartTween(true, null, OnTweenComplete);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public override void Show(string transitionKey, bool animate, string serializedParams, UnityAction<string, string> onTransition)
    {
        gameObject.SetActive(true);

        // Sent back as the first argument of every report so the caller can match it.
        _transitionKey = transitionKey;

        if (!string.IsNullOrEmpty(serializedParams))
        {
            // FromJsonOverwrite keeps any field missing from the JSON, so Data or Command from an
            // earlier Show can carry over.
            JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
            _LoaderText.text = _transitionParams.Data;
        }
        else
        {
            _LoaderText.text = string.Empty;
        }

        //EventHandler reset
        _onTransition.RemoveAllListeners();

        // Action is not reset in this branch; OnTransition and OnTweenComplete set it before every
        // report.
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

        if (animate)
        {
            _LoaderTweener._TweenEventId = "LOADER_SHOW";
            _LoaderTweener._Duration = _Duration;
            _LoaderTweener.ToAlpha = 1f;
            _LoaderTweener.RestartTween(false, null, OnTweenComplete);
        }
        else
        {
            // Without animation no tween runs, so no FADE_OUT report follows.
            _LoaderImage.color = _loaderColor;
        }
    }

    /// <summary>
    /// Converts the action name to an Actions value with GetSerializedAction, reports it, then
    /// drops the listener.
    /// </summary>
    public override void OnTransition(string popupAction)
    {
        _transitionEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));

        //EventHandler reset
        _onTransition.RemoveAllListeners();
    }

    /// <summary>
    /// A show tween reports FADE_OUT and clears the listener; a hide tween only deactivates the
    /// object.
    /// </summary>
    private void OnTweenComplete()
    {
        switch (_LoaderTweener._TweenEventId)
        {
            case "LOADER_SHOW":
                _transitionEventData.Action = Actions.FADE_OUT;
                _onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));
                //EventHandler reset
                _onTransition.RemoveAllListeners();
                break;
            case "LOADER_HIDE":
                gameObject.SetActive(false);
                break;
        }
    }
    #endregion
}
