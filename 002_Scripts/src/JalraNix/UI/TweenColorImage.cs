/*
 * Tweens a UI Image's colour from ColorFrom to ColorTo, or the other way when reversed. InitTween
 * looks up the RectTransform and the Image. TweenStart sets the Image to the start colour at once,
 * cancels the tween it started last, starts a LeanTween colour tween on the RectTransform and
 * stores its id for the next cancel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalraNix.UI
{
    [RequireComponent(typeof(Image))]
    public class TweenColorImage : TweenBase
    {
        public Color ColorFrom = new Color(1, 1, 1, 1);
        public Color ColorTo = new Color(0, 0, 0, 0);
        private RectTransform _rectTransform = null;
        /// <summary>
        /// Protected, unlike the RectTransform field, so derived classes can reach the Image.
        /// </summary>
        protected Image _spriteRenderer = null;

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
        }

        protected override void TweenStart(bool reverse = false)
        {
            Color fromValue = reverse ? ColorTo : ColorFrom;
            Color toValue = reverse ? ColorFrom : ColorTo;

            // Setting the start colour before the possibly delayed tween begins keeps the Image
            // from showing whatever colour an earlier run left behind.
            _spriteRenderer.color = fromValue;

            CancelTween(_tweenParams.TweenUniqueId);

            LTDescr tween = LeanTween.color(_rectTransform, toValue, _Duration)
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
