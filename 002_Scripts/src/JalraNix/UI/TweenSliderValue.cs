/*
 * Animates a UI Slider's value from FromValue to ToValue, or back when reversed. InitTween finds
 * the Slider. TweenStart cancels its previous tween and starts a LeanTween float tween whose
 * per-frame callback, OnValueUpdate, copies each value into the slider, and keeps the tween id for
 * TweenStop.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalraNix.UI
{
    [RequireComponent(typeof(Slider))]
    public class TweenSliderValue : TweenBase
    {
        public float FromValue = 0.0f;
        public float ToValue = 1.0f;
        private Slider _slider;

        protected override void InitTween()
        {
            _tweenParams.TweenEventId = _TweenEventId;

            if (_slider == null)
                _slider = GetComponent<Slider>();

            if (_slider == null)
                TraceError("There is no Slider component attached to " + transform.name);
        }

        protected override void TweenStart(bool reverse = false)
        {
            float from = reverse ? ToValue : FromValue;
            float to = reverse ? FromValue : ToValue;

            CancelTween(_tweenParams.TweenUniqueId);

            LTDescr tween = LeanTween.value(gameObject, OnValueUpdate, from, to, _Duration)
                .setDelay(_StartDelay)
                .setEase(_TweenEaseType);

            SetEventHandlers(tween);
            _tweenParams.TweenUniqueId = tween.uniqueId;
        }

        /// <summary>
        /// The second argument goes unused. Assigning Slider.value clamps it to the slider's range
        /// and raises its onValueChanged listeners on each frame of the tween.
        /// </summary>
        void OnValueUpdate(float value, float ratio)
        {
            _slider.value = value;
        }

        protected override void TweenStop()
        {
            CancelTween(_tweenParams.TweenUniqueId);
        }
    }
}
