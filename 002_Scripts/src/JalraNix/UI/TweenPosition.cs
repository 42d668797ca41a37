/*
 * Moves an object between a captured start position and MoveTo, using anchoredPosition for objects
 * with a RectTransform and localPosition otherwise; reverse runs swap the two ends.
 */
using UnityEngine;

namespace JalraNix.UI {

    public class TweenPosition : TweenBase {

        public Vector3 MoveTo = new Vector3(0, 0, 0);
        public bool _InitializeOnce;

        private Vector3 _moveFrom;
        private RectTransform _rectTransform;
        private bool _isInitialized;

        /// <summary>
        /// Initializes Tween parameters
        /// </summary>
        protected override void InitTween() {
            _tweenParams.TweenEventId = _TweenEventId;
            if(_rectTransform == null) {
                _rectTransform = GetComponent<RectTransform>();
            }
            // Plain transforms recapture the local position every time; UI objects recapture the
            // anchored position, with z dropped, unless _InitializeOnce has locked in the first
            // capture.
            if(_rectTransform == null) {
                _moveFrom = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            } else if(!_isInitialized) {
                if(_InitializeOnce) {
                    _isInitialized = true;
                }
                _moveFrom = new Vector3(_rectTransform.anchoredPosition.x, _rectTransform.anchoredPosition.y, 0.0f);
            }
        }

        /// <summary>
        /// Starts the Tween action
        /// </summary>
        protected override void TweenStart(bool reverse = false) {
            Vector3 moveFrom = reverse ? MoveTo : _moveFrom;
            Vector3 moveTo = reverse ? _moveFrom : MoveTo;
            // Snapping to the start point first makes each run cover the full path instead of
            // continuing from wherever a cancelled run stopped.
            if(_rectTransform != null) {
                _rectTransform.anchoredPosition = moveFrom;
            } else {
                transform.localPosition = moveFrom;
            }
            // Any earlier tween is cancelled before the new one begins, so two moves never
            // compete.
            CancelTween(_tweenParams.TweenUniqueId);
            LTDescr lt;
            if(_rectTransform != null) {
                lt = LeanTween.move(_rectTransform, moveTo, _Duration).setDelay(_StartDelay).setEase(_TweenEaseType);
            } else {
                lt = LeanTween.moveLocal(gameObject, moveTo, _Duration).setDelay(_StartDelay).setEase(_TweenEaseType);
            }
            SetEventHandlers(lt);
            _tweenParams.TweenUniqueId =  lt.uniqueId;
        }

        /// <summary>
        /// Stops the Tween action
        /// </summary>
        protected override void TweenStop() {
            CancelTween(_tweenParams.TweenUniqueId);
        }
    }
}
