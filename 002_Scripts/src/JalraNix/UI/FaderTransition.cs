/*
 * Fades a full-screen image in and out and reports progress to a caller. Show activates the
 * object, merges JSON params and registers the callback, then either runs the alpha tween forward
 * or sets the alpha at once. When the image is fully shown, it sends a FADE_OUT event as JSON with
 * the key and drops the callback, so each Show reports once. Hide plays the same tween reversed
 * and deactivates when it completes, or deactivates at once. The tween event id set before each
 * run tells OnTweenComplete which case finished.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JalraNix.UI {

	public class FaderTransition : TransitionBase {

		/// <summary>
		/// Transition Packaging Class
		/// </summary>
		[System.Serializable]
		public class TransitionParams : TransitionParamsBase {
			public TransitionParams()
				: base() {
			}
		}

		/// <summary>
		/// Transition Communication Class
		/// </summary>
		[System.Serializable]
		public class TransitionEventData : TransitionEventBase {
			public FaderTransition.Actions Action;
			public TransitionEventData() {
				Action = FaderTransition.Actions.START;
			}
		}

		public enum Actions {
			START,
			COMPLETE,
			FADE_IN,
			FADE_OUT
		}

		[SerializeField]
		private Image _FaderImage;
		[SerializeField]
		private TweenAlphaImage _FaderTweener;
		[SerializeField]
		private float _Duration = 0.5f;
		[SerializeField]
		private float _AlphaIntensity = 1.0f;

		/// <summary>
		/// Holds at most one caller callback, because Show clears it before adding and it is
		/// cleared again after the FADE_OUT report.
		/// </summary>
		private SerializedEvent _onTransition = new SerializedEvent();
		private TransitionEventData _transitionEventData = new TransitionEventData();
		private TransitionParams _transitionParams = new TransitionParams();
		/// <summary>
		/// The colour is black, and only its alpha changes, to _AlphaIntensity, on the non-animated
		/// path.
		/// </summary>
		private Color _faderColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

		public override void Hide(bool animate, string serializedParams) {
			if(!string.IsNullOrEmpty(serializedParams)) {
				JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
			}
			if(animate) {
				_FaderTweener._TweenEventId = "FADER_HIDE";
				_FaderTweener._Duration = _Duration;
				_FaderTweener.RestartTween(true, null, OnTweenComplete);
			} else {
				gameObject.SetActive(false);
			}
		}

		public override void Show(string transitionKey, bool animate, string serializedParams, UnityAction<string, string> onTransition) {
			gameObject.SetActive(true);
			_transitionKey = transitionKey;
			if(!string.IsNullOrEmpty(serializedParams)) {
				JsonUtility.FromJsonOverwrite(serializedParams, _transitionParams);
			}
			_onTransition.RemoveAllListeners();
			if(onTransition != null) {
				_onTransition.AddListener(onTransition);
				_transitionEventData.Command = _transitionParams.Command;
			} else {
				// With no caller nothing listens, so this only resets the state used by later
				// reports.
				_transitionEventData.Action = Actions.START;
				_transitionEventData.Command = string.Empty;
			}
			if(animate) {
				_FaderTweener._TweenEventId = "FADER_SHOW";
				_FaderTweener._Duration = _Duration;
				_FaderTweener.ToAlpha = _AlphaIntensity;
				_FaderTweener.RestartTween(false, null, OnTweenComplete);
			} else {
				_faderColor.a = _AlphaIntensity;
				_FaderImage.color = _faderColor;
				_transitionEventData.Action = Actions.FADE_OUT;
				// Reports completion at once with the same payload that the animated path sends
				// from OnTweenComplete.
				_onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));
				_onTransition.RemoveAllListeners();
			}
		}

		public override void OnTransition(string popupAction) {
			// Maps the action string to an Actions value and forwards it, with the stored key, to
			// the current callback if there is one.
			_transitionEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
			_onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));
		}

		private void OnTweenComplete() {
			// The id set in Show or Hide identifies which tween finished; any other id is ignored.
			switch(_FaderTweener._TweenEventId) {
				case "FADER_SHOW":
					_transitionEventData.Action = Actions.FADE_OUT;
					_onTransition.Invoke(_transitionKey, JsonUtility.ToJson(_transitionEventData));
					_onTransition.RemoveAllListeners();
					break;
				case "FADER_HIDE":
					gameObject.SetActive(false);
					break;
			}
		}
	}
}
