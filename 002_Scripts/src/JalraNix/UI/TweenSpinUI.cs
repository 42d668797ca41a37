/*
 * Spins a UI element about its local z axis by RotateTo degrees, a full turn by default, or by
 * minus RotateTo when reversed. InitTween finds the RectTransform and records its z angle, just
 * once when _InitializeOnce is set. TweenStart cancels the previous tween and starts a LeanTween
 * rotation relative to the current orientation, storing its id for TweenStop.
 */
using UnityEngine;

namespace JalraNix.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TweenSpinUI : TweenBase
    {
        /// <summary>
        /// When false, the z angle is read again on every InitTween.
        /// </summary>
        public bool _InitializeOnce = false;

        public float RotateTo = 360.0f;
        private float _rotateFrom;

        private RectTransform _rectTransform = null;
        private bool _isInitialized = false;

        protected override void InitTween()
        {
            _tweenParams.TweenEventId = _TweenEventId;

            if (_rectTransform == null)
                _rectTransform = GetComponent<RectTransform>();

            if (_rectTransform == null)
                TraceError("There is no RectTransform component attached to " + transform.name);
            else if (!_isInitialized)
            {
                if (_InitializeOnce)
                    _isInitialized = true;

                _rotateFrom = _rectTransform.localRotation.eulerAngles.z;
            }
        }

        protected override void TweenStart(bool reverse = false)
        {
            // Example: with 360, forward adds one full turn and reverse takes one away, so the
            // element ends at its starting angle either way.
            float toValue = reverse ? -RotateTo : RotateTo;

            CancelTween(_tweenParams.TweenUniqueId);

            LTDescr tween = LeanTween.rotateAroundLocal(_rectTransform, Vector3.forward, toValue, _Duration)
                .setDelay(_StartDelay)
                .setEase(_TweenEaseType);

            SetEventHandlers(tween);
            _tweenParams.TweenUniqueId = tween.uniqueId;
        }

        protected override void TweenStop()
        {
            CancelTween(_tweenParams.TweenUniqueId);
        }
    }
}
