/*
 * Scales the object with LeanTween between the local scale recorded by InitTween and ToScale,
 * swapping the ends when reversed. TweenStart snaps to the start scale before tweening. TweenStop
 * cancels the tween and restores the recorded scale.
 */
using UnityEngine;
using com.mirifen.fw.core;

public class TweenScale : BaseObjectTween {

    private Vector3 _fromScale;

    public Vector3 ToScale = new Vector3(0.8f, 0.8f, 0.8f);

    protected override void InitTween() {
        _tweenParams.TweenEventId = TweenEventId;

        // Whatever scale the object has when InitTween runs becomes both the start and the rest
        // scale.
        _fromScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }

    protected override void TweenStart(bool reverse = false) {
        Vector3 startScale = !reverse ? _fromScale : ToScale;
        Vector3 endScale = !reverse ? ToScale : _fromScale;

        transform.localScale = startScale;

        CancelTween(_tweenParams.TweenUniqueId);

        LTDescr ltTween = LeanTween.scale(gameObject, endScale, Duration).setDelay(StartDelay).setEase(TweenEaseType);

        SetEventHandlers(ltTween);

        _tweenParams.TweenUniqueId = ltTween.uniqueId;
    }

    protected override void TweenStop() {
        CancelTween(_tweenParams.TweenUniqueId);
        gameObject.transform.localScale = _fromScale;
    }
}
