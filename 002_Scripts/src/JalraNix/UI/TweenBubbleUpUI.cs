/*
 * Moves a UI element up by Distance along its local y axis and back, by tweening a plain LeanTween
 * float instead of the transform itself. InitTween records the current local y as the start and
 * start plus Distance as the end. TweenStart tweens between them, and TweenUpdate writes each
 * value into localPosition.y, leaving x and z untouched.
 */
using UnityEngine;

namespace JalraNix.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TweenBubbleUpUI : TweenBase
    {
        public float Distance = 10.0f;
        private float _fromY;
        private float _toY;
        private RectTransform _rectTransform = null;

        protected override void InitTween()
        {
            _tweenParams.TweenEventId = _TweenEventId;

            if (_rectTransform == null)
                _rectTransform = GetComponent<RectTransform>();

            if (_rectTransform == null)
            {
                TraceError("There is no RectTransform component attached to " + transform.name);
            }
            else
            {
                // Example: a local y of 100 with Distance 10 gives 100 to 110 forward and 110 to
                // 100 reversed. Both ends are read again every time InitTween runs.
                _fromY = _rectTransform.localPosition.y;
                _toY = _rectTransform.localPosition.y + Distance;
            }
        }

        protected override void TweenStart(bool reverse = false)
        {
            float fromValue = reverse ? _toY : _fromY;
            float toValue = reverse ? _fromY : _toY;

            CancelTween(_tweenParams.TweenUniqueId);

            // This value overload carries no update callback of its own; the y value is applied in
            // TweenUpdate below.
            LTDescr tween = LeanTween.value(gameObject, fromValue, toValue, _Duration)
                .setDelay(_StartDelay)
                .setEase(_TweenEaseType);

            SetEventHandlers(tween, true);
            _tweenParams.TweenUniqueId = tween.uniqueId;
        }

        protected override void TweenUpdate(float val)
        {
            _rectTransform.localPosition = new Vector3(_rectTransform.localPosition.x, val, _rectTransform.localPosition.z);
        }

        protected override void TweenStop()
        {
            CancelTween(_tweenParams.TweenUniqueId);
        }
    }
}
