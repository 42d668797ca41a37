/*
 * Fades a UI Image's alpha between FromAlpha and ToAlpha with LeanTween on the RectTransform, and
 * reverse swaps the two ends. InitTween caches the RectTransform, the Image and the Image's color
 * with FromAlpha. TweenStart snaps to the start alpha, cancels this object's previous tween by its
 * stored id, starts a new one and records that id for the next start or TweenStop.
 */
using UnityEngine;
using UnityEngine.UI;
using com.mirifen.fw.core;

public class TweenAlphaImage : BaseObjectTween {

    public float FromAlpha = 1.0f;
    public float ToAlpha = 0;
 
    private Color _spriteColor;
    private RectTransform _rectTransform;
    protected Image _spriteRenderer;

    protected override void InitTween() {
        _tweenParams.TweenEventId = TweenEventId;

        if (_rectTransform == null) {
            _rectTransform = GetComponent<RectTransform>();
        }
        if (_rectTransform == null) {
            AppDebug.LogError("There is no RectTransform component attached to " + transform.name);
        }

        if (_spriteRenderer == null) {
            _spriteRenderer = GetComponent<Image>();
        }
        if (_spriteRenderer == null) {
            AppDebug.LogError("There is no Image component attached to " + transform.name);
        }

        _spriteColor = new Color(_spriteRenderer.color.r, _spriteRenderer.color.g, _spriteRenderer.color.b, FromAlpha);
    }

    protected override void TweenStart(bool reverse = false) {
        // With reverse the ends swap, so FromAlpha 1 and ToAlpha 0 run from 0 to 1 instead.
        float startAlpha = !reverse ? FromAlpha : ToAlpha;
        float endAlpha = !reverse ? ToAlpha : FromAlpha;

        _spriteColor.a = startAlpha;
        _spriteRenderer.color = _spriteColor;

        CancelTween(_tweenParams.TweenUniqueId);

        // The tween changes alpha through the RectTransform, so only the starting alpha is written
        // to the Image directly above.
        LTDescr ltTween = LeanTween.alpha(_rectTransform, endAlpha, Duration).setDelay(StartDelay).setEase(TweenEaseType);

        SetEventHandlers(ltTween);

        _tweenParams.TweenUniqueId = ltTween.uniqueId;
    }

    protected override void TweenStop() {
        CancelTween(_tweenParams.TweenUniqueId);
    }
}
