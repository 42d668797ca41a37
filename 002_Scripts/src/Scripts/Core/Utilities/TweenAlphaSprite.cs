/*
 * Fades a SpriteRenderer by tweening a float with LeanTween.value and writing each value into the
 * cached color's alpha. InitTween caches the renderer and its RGB with FromAlpha. TweenStart picks
 * the ends by reverse, sets the start alpha at once, cancels the previous tween by stored id and
 * records the new id.
 */
using UnityEngine;
using com.mirifen.fw.core;

public class TweenAlphaSprite : BaseObjectTween {

    public float FromAlpha = 1.0f;
    public float ToAlpha = 0;

    private Color _spriteColor;
    private SpriteRenderer _spriteRenderer;

    protected override void InitTween() {
        _tweenParams.TweenEventId = TweenEventId;

        if (_spriteRenderer == null) {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }
        if (_spriteRenderer == null) {
            AppDebug.LogError("There is no SpriteRenderer component attached to " + transform.name);
        } else {
            _spriteColor = new Color(_spriteRenderer.color.r, _spriteRenderer.color.g, _spriteRenderer.color.b, FromAlpha);
        }
    }

    protected override void TweenStart(bool reverse = false) {
        float startAlpha = !reverse ? FromAlpha : ToAlpha;
        float endAlpha = !reverse ? ToAlpha : FromAlpha;

        _spriteColor.a = startAlpha;
        _spriteRenderer.color = _spriteColor;

        CancelTween(_tweenParams.TweenUniqueId);

        LTDescr ltTween = LeanTween.value(gameObject, startAlpha, endAlpha, Duration)
            .setDelay(StartDelay)
            .setEase(TweenEaseType)
            .setOnUpdate((float val) => {
                // Only alpha changes per frame, and RGB stays as captured in InitTween.
                _spriteColor.a = val;
                _spriteRenderer.color = _spriteColor;
            });

        // Set false before SetEventHandlers runs, because the per-frame alpha writes already come
        // from the callback above.
        _SendOnUpdateEvent = false;

        SetEventHandlers(ltTween);

        _tweenParams.TweenUniqueId = ltTween.uniqueId;
    }

    protected override void TweenStop() {
        CancelTween(_tweenParams.TweenUniqueId);
    }
}
