/*
 * Fades a UI Image's alpha between FromAlpha and ToAlpha with LeanTween, forwards or reversed.
 * InitTween finds the RectTransform and the Image and caches the Image colour with FromAlpha as
 * its alpha. TweenStart snaps the Image to the start alpha, cancels the tween it started last,
 * then launches a new one and keeps its id so the next start or TweenStop can cancel it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalraNix.UI
{
    [RequireComponent(typeof(Image))]
    public class TweenAlphaImage : TweenBase
    {
        public float FromAlpha = 1.0f;
        public float ToAlpha = 0.0f;

        /// <summary>
        /// Holds the Image's RGB as read in InitTween; TweenStart writes these cached channels
        /// back, so a colour change made to the Image after InitTween is replaced on the next
        /// start.
        /// </summary>
        private Color _spriteColor;
        private RectTransform _rectTransform = null;
        private Image _spriteRenderer = null;

        protected override void InitTween()
        {
            _tweenParams.TweenEventId = _TweenEventId;

            if (_rectTransform == null)
                _rectTransform = GetComponent<RectTransform>();

            if (_rectTransform == null)
                TraceError("There is no RectTransform component attached to " + transform.name);

            if (_spriteRenderer == null)
                _spriteRenderer = GetComponent<Image>();

            if (_spriteRenderer == null)
                TraceError("There is no Image component attached to " + transform.name);

            _spriteColor = new Color(_spriteRenderer.color.r, _spriteRenderer.color.g, _spriteRenderer.color.b, FromAlpha);
        }

        protected override void TweenStart(bool reverse = false)
        {
            // Reverse swaps the ends: with the defaults a forward run fades 1 to 0 and a reversed
            // run 0 to 1.
            float fromValue = reverse ? ToAlpha : FromAlpha;
            float toValue = reverse ? FromAlpha : ToAlpha;

            _spriteColor.a = fromValue;
            _spriteRenderer.color = _spriteColor;

            CancelTween(_tweenParams.TweenUniqueId);

            LTDescr tween = LeanTween.alpha(_rectTransform, toValue, _Duration)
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
