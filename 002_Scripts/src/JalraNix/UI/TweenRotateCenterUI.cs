/*
 * Rotates a UI element about its local z axis, the one facing the viewer, by RotateTo degrees, or
 * by minus RotateTo when reversed. InitTween looks up the RectTransform and reads its current z
 * angle. TweenStart cancels the previous tween, copies the event id again, and starts a LeanTween
 * local rotation whose id it keeps for cancelling.
 */
using UnityEngine;

namespace JalraNix.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TweenRotateCenterUI : TweenBase
    {
        public float RotateTo = 90.0f;
        private float _rotateFrom;

        private RectTransform _rectTransform = null;

        protected override void InitTween()
        {
            _tweenParams.TweenEventId = _TweenEventId;

            if (_rectTransform == null)
                _rectTransform = GetComponent<RectTransform>();

            if (_rectTransform == null)
                TraceError("There is no RectTransform component attached to " + transform.name);
            else
                _rotateFrom = _rectTransform.localRotation.eulerAngles.z;
        }

        protected override void TweenStart(bool reverse = false)
        {
            // The angle is relative to the current rotation: with 90, forward turns by +90 and
            // reverse by -90, which brings a finished forward run back to where it began.
            float toValue = reverse ? -RotateTo : RotateTo;

            CancelTween(_tweenParams.TweenUniqueId);
            _tweenParams.TweenEventId = _TweenEventId;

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
