/*
 * Scales a UI element between _ScaleFrom and _ScaleTo, swapping them when reversed. InitTween only
 * looks up the RectTransform. TweenStart sets the start scale, cancels its previous tween and
 * launches a LeanTween scale toward the other end. TweenStop cancels and, outside loop mode, snaps
 * back to _ScaleFrom.
 */
using UnityEngine;

namespace JalraNix.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TweenScaleUI : TweenBase
    {
        public Vector3 _ScaleFrom = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3 _ScaleTo = new Vector3(0.8f, 0.8f, 0.8f);
        /// <summary>
        /// When set, the scale the element already has replaces the start in both directions, so a
        /// run cut off midway carries on from where it stopped.
        /// </summary>
        public bool _ScaleFromCurrent = false;

        private RectTransform _rectTransform = null;

        protected override void InitTween()
        {
            _tweenParams.TweenEventId = _TweenEventId;

            if (_rectTransform == null)
                _rectTransform = GetComponent<RectTransform>();

            if (_rectTransform == null)
                TraceError("There is no RectTransform component attached to " + transform.name);
        }

        protected override void TweenStart(bool reverse = false)
        {
            // Example: with the defaults a forward run goes from 1 to 0.8 and a reversed run from
            // 0.8 to 1.
            Vector3 fromScale = reverse ? _ScaleTo : _ScaleFrom;
            Vector3 toScale = reverse ? _ScaleFrom : _ScaleTo;

            if (_ScaleFromCurrent)
                fromScale = _rectTransform.localScale;

            _rectTransform.localScale = fromScale;

            CancelTween(_tweenParams.TweenUniqueId);

            LTDescr tween = LeanTween.scale(_rectTransform, toScale, _Duration)
                .setDelay(_StartDelay)
                .setEase(_TweenEaseType);

            SetEventHandlers(tween);
            _tweenParams.TweenUniqueId = tween.uniqueId;
        }

        protected override void TweenStop()
        {
            CancelTween(_tweenParams.TweenUniqueId);

            // In LOOP mode the scale stays where the cancelled tween left it; in any other mode it
            // returns to _ScaleFrom, even after a reversed run.
            if (_rectTransform != null && _TweenMode != TweenType.LOOP)
                _rectTransform.localScale = _ScaleFrom;
        }
    }
}
