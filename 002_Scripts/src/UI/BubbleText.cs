/*
 * Pops a text message up at a given position and hides it once its animations end. SetParams, or
 * enabling with AutoBubble set, switches on the scale, alpha and rise tweens together. An
 * EVT_TWEEN_COMPLETE command switches them off and deactivates the object, leaving it ready to be
 * reused.
 */
using System;
using com.mirifen.fw.core;
using TMPro;
using UnityEngine;

/// <summary>
/// Bubbles an notification text onto the screen
/// </summary>
public class BubbleText : BaseSerializableObject {
    [SerializeField]
    private TextMeshProUGUI _textRenderer;

    [SerializeField]
    private TweenScaleUI _tweenScale;

    [SerializeField]
    private TweenAlphaTextPro _tweenAlpha;

    [SerializeField]
    private TweenBubbleUpUI _tweenBubbleUp;

    [SerializeField]
    private bool AutoBubble;

    // Local variables
    private BubbleTextParams _bubbleTextParams = new BubbleTextParams();

    [Serializable]
    public class BubbleTextParams {
        public string TextMessage;
        public string TextPrefix;
        public Vector3 BubblePos;

        public BubbleTextParams() {
            TextMessage = string.Empty;
            TextPrefix = string.Empty;
            BubblePos = Vector3.zero;
        }
    }

    private void OnEnable() {
        InitObject();

        if (AutoBubble) {
            BubbleUp();
        }
    }

    private void OnDisable() {
        if (AutoBubble) {
            BubbleUp(false);
        }
    }

    protected override void InitObject() {
        if (_textRenderer == null) {
            AppDebug.LogError("There is no Text component attached to " + transform.name, string.Empty);
        }
    }

    public override void ExecuteCmd(string cmd, string serializedParams) {
        switch (cmd) {
            case "EVT_TWEEN_COMPLETE":
                OnTweenComplete();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// An empty string changes nothing and starts no tweens.
    /// </summary>
    public override void SetParams(string serializedParams) {
        if (serializedParams != string.Empty) {
            // Overwrites only the fields present in the JSON, so omitted fields keep the values of
            // the previous bubble.
            JsonUtility.FromJsonOverwrite(serializedParams, _bubbleTextParams);

            // Prefix and message are joined with no separator.
            _textRenderer.text = _bubbleTextParams.TextPrefix + _bubbleTextParams.TextMessage;
            // BubblePos is a position relative to the parent.
            transform.localPosition = _bubbleTextParams.BubblePos;

            // Trigger the tweens
            BubbleUp();
        }
    }

    public override string GetParams() {
        return string.Empty;
    }

    private void BubbleUp(bool show = true) {
        _tweenScale.enabled = show;
        _tweenAlpha.enabled = show;
        _tweenBubbleUp.enabled = show;
    }

    private void OnTweenComplete() {
        // All tweens are done!
        BubbleUp(false);

        // Deactivating triggers OnDisable, which with AutoBubble set disables the tweens a second
        // time; the next enable starts them again.
        gameObject.SetActive(false);
    }
} // end BubbleText
