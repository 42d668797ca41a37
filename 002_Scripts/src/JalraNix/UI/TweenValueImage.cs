/*
 * Drives an Image's fillAmount by tweening a float from FromValue to ToValue, or back when
 * reversed. InitTween finds the Image. TweenStart cancels its previous tween and starts a
 * LeanTween value tween, and TweenUpdate stores each value in the shared tween params and turns it
 * into a fill fraction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalraNix.UI
{
    [RequireComponent(typeof(Image))]
    public class TweenValueImage : TweenBase
    {
        /// <summary>
        /// Only decides whether _isInitialized is set on the first InitTween; the Image lookup and
        /// event id copy run on every call.
        /// </summary>
        public bool _InitializeOnce = false;

        public float FromValue = 1.0f;
        public float ToValue = 0.0f;

        private Image _image;

        private bool _isInitialized = false;

        protected override void InitTween()
        {
            _tweenParams.TweenEventId = _TweenEventId;

            if (_image == null)
                _image = GetComponent<Image>();

            if (_image == null)
                TraceError("There is no Image component attached to " + transform.name);
            else if (!_isInitialized)
            {
                if (_InitializeOnce)
                    _isInitialized = true;
            }
        }

        protected override void TweenStart(bool reverse = false)
        {
            float from = reverse ? ToValue : FromValue;
            float to = reverse ? FromValue : ToValue;

            CancelTween(_tweenParams.TweenUniqueId);

            LTDescr tween = LeanTween.value(gameObject, from, to, _Duration)
                .setDelay(_StartDelay)
                .setEase(_TweenEaseType);

            SetEventHandlers(tween, true);
            _tweenParams.TweenUniqueId = tween.uniqueId;
        }

        protected override void TweenUpdate(float val)
        {
            _tweenParams.CurrentValue = val;
            // The fill is the value measured against FromValue: with FromValue 10, ToValue 0 and a
            // current value of 4, the fill is 0.4, so the image is full when the value equals
            // FromValue.
            _image.fillAmount = val / FromValue;
        }

        protected override void TweenStop()
        {
            CancelTween(_tweenParams.TweenUniqueId);
        }
    }
}
