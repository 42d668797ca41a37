/*
 * Moves the object up by Distance in local Y with LeanTween, or back to its start height when
 * reversed. InitTween records both heights once, so later starts tween from wherever the object is
 * toward those fixed targets.
 */
using UnityEngine;
using com.mirifen.fw.core;

public class TweenBubbleUp : BaseObjectTween {

    private float _fromY;
    private float _toY;

    public float Distance = 10f;

    protected override void InitTween() {
        _tweenParams.TweenEventId = TweenEventId;

        _fromY = transform.localPosition.y;
        // For example, a start Y of 5 with Distance 10 gives a target of 15.
        _toY = transform.localPosition.y + Distance;
    }

    protected override void TweenStart(bool reverse = false) {
        float posY = !reverse ? _toY : _fromY;

        CancelTween(_tweenParams.TweenUniqueId);

        LTDescr ltTween = LeanTween.moveLocalY(gameObject, posY, Duration).setDelay(StartDelay).setEase(TweenEaseType);

        SetEventHandlers(ltTween);

        _tweenParams.TweenUniqueId = ltTween.uniqueId;
    }

    protected override void TweenStop() {
        CancelTween(_tweenParams.TweenUniqueId);
    }

}
