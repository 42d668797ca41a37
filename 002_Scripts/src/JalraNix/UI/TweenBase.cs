/*
 * Base class for LeanTween-driven animation components. Subclasses capture start values in
 * InitTween, launch the tween in TweenStart, cancel it in TweenStop and register it through
 * SetEventHandlers, while this class handles delay, direction, callbacks and repetition. Enabling
 * the object captures start values and starts the tween if _AutoStart is set; disabling stops it
 * under the same flag. When a run completes, callbacks passed to StartTween fire once and are
 * cleared, the inspector events fire only in ONCE mode, and LOOP or PINGPONG then starts the next
 * run.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix.UI {

    public class TweenParams {
        public float FromValue;
        public float ToValue;
        public float CurrentValue;
        /// <summary>
        /// LeanTween id of the running tween, where 0 means none is recorded.
        /// </summary>
        public int TweenUniqueId;
        public string TweenEventId;
        public TweenParams() {
            FromValue = 0;
            ToValue = 0;
            CurrentValue = 0;
            TweenUniqueId = 0;
            TweenEventId = string.Empty;
        }
    }

	public abstract class TweenBase : MonoSerializableBase {

        public float _StartDelay;
		public TweenType _TweenMode;
        public float _Duration = 1.0f;
        public Vector2 _StartDelayRange = Vector2.zero;
		public LeanTweenType _TweenEaseType = LeanTweenType.easeInOutQuad;
		public bool _AutoStart = true;
        public string _TweenEventId = string.Empty;
        [Tooltip("This Callback is only triggered when TweenMode is ONE SHOT")]
        [SerializeField]
        UnityEvent _OnTweenStart = new UnityEvent();
        [Tooltip("This Callback is only triggered when TweenMode is ONE SHOT")]
        [SerializeField]
        UnityEvent _OnTweenComplete = new UnityEvent();
        [Tooltip("This Callback is only triggered when TweenMode is ONE SHOT")]
        [SerializeField]
        UnityEvent _OnTweenReverseComplete = new UnityEvent();
        [Tooltip("This Callback is only triggered when TweenMode is ONE SHOT")]
        [SerializeField]
        UnityEvent _OnTweenUpdate = new UnityEvent();

        private UnityEvent _onTweenComplete = new UnityEvent();
        private UnityEvent _onTweenUpdate = new UnityEvent();
		/// <summary>
		/// Direction of the current ping-pong leg, flipped after each completed leg and reset by
		/// StopTween.
		/// </summary>
		private bool _pingPong;
		/// <summary>
		/// Kept so that completion can tell a reverse run from a forward one.
		/// </summary>
		private bool _isReverse;

        protected TweenParams _tweenParams = new TweenParams();

		void OnDisable() {
			AutoStopTween();
		}

		void OnEnable() {
			AutoStartTween();
		}

        public void RestartTween(bool reverse = false, UnityAction onTweenUpdate = null, UnityAction onTweenComplete = null) {
            // Recaptures start values first, unlike StartTween, which reuses the values from the
            // last InitTween.
            InitTween();
            StartTween(reverse, onTweenUpdate, onTweenComplete);
        }

		public void ReverseTween() {
			StartTween(true, null, null);
		}

		public void ReverseTween(UnityAction onTweenUpdate = null, UnityAction onTweenComplete = null) {
			StartTween(true, onTweenUpdate, onTweenComplete);
		}

		public void StartTween() {
			StartTween(false, null, null);
		}

		public void StartTween(bool reverse, UnityAction onTweenUpdate = null, UnityAction onTweenComplete = null) {
			// While the object is inactive in the hierarchy, nothing starts and no callbacks are
			// registered.
			if(gameObject.activeInHierarchy) {
                // Select Mode
                _isReverse = reverse;
                // Random Delay
                if(_StartDelayRange != Vector2.zero) {
                    // A non-zero range overrides _StartDelay with a random value on each start;
                    // for example, (0.2, 0.5) gives a delay somewhere between the two.
                    _StartDelay = Random.Range(_StartDelayRange.x, _StartDelayRange.y);
                }
                // Execute Animation
                if(_TweenMode == TweenType.PINGPONG) {
					// Ping-pong ignores the reverse argument and uses its own leg flag.
					TweenStart(_pingPong);
				} else {
					TweenStart(reverse);
				}
                // Set Callback
                RemoveListeners();
				// Earlier callbacks were just cleared, so only this call's callbacks are attached
				// to the new run.
				if(onTweenUpdate != null) {
					_onTweenUpdate.AddListener(onTweenUpdate);
				}
				if(onTweenComplete != null) {
					_onTweenComplete.AddListener(onTweenComplete);
				}
				if(_TweenMode == TweenType.ONCE) {
                    _OnTweenStart.Invoke();
				}
			}
		}

		/// <summary>
		/// Stops Tween when it is playing.
		/// </summary>
		public void StopTween() {
            _pingPong = false;
			_isReverse = false;
			TweenStop();
		}

		virtual protected void TweenReverse() {
		}

		virtual protected void TweenStart(bool reverse = false) {
		}

		virtual protected void TweenStop() {
		}

        virtual protected void InitTween() {
        }

        override protected void InitParams() {
        }

        override public void ExecuteCmd(string cmd, string serializedParams) {
        }

        override public void SetData(string serializedData) {
            if(serializedData != string.Empty) {
            }
        }

        override public string GetData() {
            return JsonUtility.ToJson(_tweenParams);
        }

		void AutoStartTween() {
            InitTween();
			if(_AutoStart) {
				StartTween();
			}
		}

		void AutoStopTween() {
			if(_AutoStart) {
				StopTween();
			}
		}

		void LoopTween() {
			if(_TweenMode == TweenType.LOOP) {
				StartTween();
			} else if(_TweenMode == TweenType.PINGPONG) {
				// Each completed leg flips the direction: forward, reverse, forward, and so on.
				_pingPong = !_pingPong;
				StartTween(_pingPong);
			}
		}

		protected void RemoveListeners() {
			_onTweenComplete.RemoveAllListeners();
			_onTweenUpdate.RemoveAllListeners();
		}

		/// <summary>
		/// Subclasses must route their LTDescr through here, or completion, looping and callbacks
		/// never run; update events are opt-in.
		/// </summary>
		protected void SetEventHandlers(LTDescr ltDescr, bool includeOnUpdateEvent = false) {
			ltDescr.setOnComplete(OnTweenComplete);
			if(includeOnUpdateEvent) {
				ltDescr.setOnUpdate(OnTweenUpdate);
			}
		}

		private void OnTweenUpdate(float val) {
            _tweenParams.CurrentValue = val;
            _onTweenUpdate.Invoke();
			if(_TweenMode == TweenType.ONCE) {
				_OnTweenUpdate.Invoke();
			}
			TweenUpdate(val);
		}

		virtual protected void TweenUpdate(float val) {
		}

        private void OnTweenComplete() {
			_onTweenComplete.Invoke();
			if(_TweenMode == TweenType.ONCE) {
				if(_isReverse) {
					_OnTweenReverseComplete.Invoke();
				} else {
					_OnTweenComplete.Invoke();
				}
			}
			// Clearing after invoking limits callbacks to a single run, and LoopTween then starts
			// the next run without them.
			RemoveListeners();
			LoopTween();
		}

		protected void CancelTween(int uniqueId) {
            if(uniqueId != 0) {
                // Cancelling with callOnComplete set to false skips OnTweenComplete, so a stopped
                // or replaced tween neither loops nor fires callbacks.
                _tweenParams.TweenUniqueId = 0;
                LeanTween.cancel(gameObject, uniqueId, false);
            }
        }
    }
}
