/*
 * Moves a UI element between a start anchored position and the fixed MoveTo target. InitTween
 * captures the current anchoredPosition as the start; with _InitializeOnce set it does so only on
 * the first call, so later calls keep that first start. TweenStart snaps to the start end, cancels
 * its previous tween and launches a LeanTween move toward the other end.
 */
using UnityEngine;

namespace JalraNix.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TweenPositionUI : TweenBase
    {
        /// <summary>
        /// When false, the start is captured again on every InitTween, so it follows wherever the
        /// element sits at that moment.
        /// </summary>
        public bool _InitializeOnce = false;

        public Vector3 MoveTo = new Vector3(0, 0, 0);
        private Vector3 _moveFrom;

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

                // z is forced to 0; only the anchored x and y are kept.
                _moveFrom = new Vector3(_rectTransform.anchoredPosition.x, _rectTransform.anchoredPosition.y, 0);
            }
        }

        protected override void TweenStart(bool reverse = false)
        {
            Vector3 fromValue = reverse ? MoveTo : _moveFrom;
            Vector3 toValue = reverse ? _moveFrom : MoveTo;

            // Snapping first means a reversed run begins exactly at MoveTo: with MoveTo (0,0,0)
            // and a captured start of (50,20,0) it goes from (0,0) to (50,20).
            _rectTransform.anchoredPosition = fromValue;

            CancelTween(_tweenParams.TweenUniqueId);

            LTDescr tween = LeanTween.move(_rectTransform, toValue, _Duration)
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
