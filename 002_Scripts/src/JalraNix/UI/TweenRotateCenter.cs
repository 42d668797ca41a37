/*
 * Rotates around the local z axis by RotateTo degrees, and in reverse turns back to the angle
 * captured by InitTween.
 */
using UnityEngine;

namespace JalraNix.UI {

    public class TweenRotateCenter : TweenBase {

        public float RotateTo = 90.0f;

        private float _rotateFrom;

        protected override void InitTween() {
            _tweenParams.TweenEventId = _TweenEventId;
            _rotateFrom = transform.localRotation.eulerAngles.z;
        }

        protected override void TweenStart(bool reverse = false) {
            // Forward rotation is relative; reverse uses the shortest signed angle back, so a
            // current angle of 90 and a start of 0 give DeltaAngle -90.
            float rotateTo = reverse ? Mathf.DeltaAngle(transform.localRotation.eulerAngles.z, _rotateFrom) : RotateTo;
            CancelTween(_tweenParams.TweenUniqueId);
            _tweenParams.TweenEventId = _TweenEventId;
            LTDescr lt = LeanTween.rotateAroundLocal(gameObject, Vector3.forward, rotateTo, _Duration).setDelay(_StartDelay).setEase(_TweenEaseType);
            SetEventHandlers(lt);
            _tweenParams.TweenUniqueId = lt.uniqueId;
        }

        protected override void TweenStop() {
            CancelTween(_tweenParams.TweenUniqueId);
        }
    }
}
