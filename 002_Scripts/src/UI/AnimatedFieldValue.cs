/*
 * Shows a numeric change by tweening text from one value to another, optionally pulsing an icon at
 * the same time.
 */
using UnityEngine;
using com.mirifen.fw.core;
using JalraNix.UI;

public class AnimatedFieldValue : BaseSerializableObject {
    public TweenScaleUI _IconTweener;

    public TweenValueTextPro _TextTweener;

    public bool _TweenIconOnUpdate;

    private void Awake() {
        InitObject();
    }

    protected override void InitObject() {
    }

    /// <summary>
    /// The icon pulse is switched off when a tween reports completion through this command.
    /// </summary>
    public override void ExecuteCmd(string cmd, string serializedParams) {
        switch (cmd) {
            case "EVT_TWEEN_COMPLETE":
                _IconTweener.enabled = false;
                break;
        }
    }

    public override void SetParams(string serializedParams) {
        if (serializedParams != string.Empty) {
        }
    }

    public override string GetParams() {
        return string.Empty;
    }

    public void UpdateValue(float valueFrom, float valueTo, bool animate = true) {
        // The icon animates only when both _TweenIconOnUpdate and animate are true; the text tween
        // starts either way.
        _IconTweener.enabled = _TweenIconOnUpdate && animate;
        _TextTweener.FromValue = valueFrom;
        _TextTweener.ToValue = valueTo;
        _TextTweener.StartTween();
    }
} // end AnimatedFieldValue
