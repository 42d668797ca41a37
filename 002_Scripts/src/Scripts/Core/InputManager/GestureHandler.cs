/*
 * Turns global pointer gestures into commands on this object. While enabled it listens to the
 * static gesture event and checks whether the gesture's world position lies inside the attached 2D
 * collider. Hits relay a touch-began, touch-moved or touch-ended command. A touch that ends
 * outside the collider relays a released command instead. Awake caches the collider, and without
 * one every gesture counts as outside.
 */
using com.mirifen.fw.core;
using UnityEngine;

public class GestureHandler : BaseSerializableObject {

    private Collider2D _collider2D;

    private void OnEnable() {
        // Subscribing here and unsubscribing in OnDisable means only enabled handlers receive the
        // static event.
        GestureManager.OnGestureEventAction += HandleEvent;
    }

    private void OnDisable() {
        GestureManager.OnGestureEventAction -= HandleEvent;
    }

    private void Awake() {
        _collider2D = GetComponent<Collider2D>();
        if (_collider2D == null) {
            AppDebug.LogError("There is no Collider2D component attached to " + transform.name);
        }
    }

    protected override void InitObject() {

    }

    public override void ExecuteCmd(string cmd, string serializedParams) {

    }

    public override void SetParams(string serializedParams) {
        if (serializedParams != string.Empty) {
        }
    }

    #region PUBLIC

    public override string GetParams() {
        return string.Empty;
    }

    #endregion

    #region PRIVATE

    /// <summary>
    /// Hits map one-to-one to commands, but a miss relays only on TOUCH_ENDED, so a press or drag
    /// outside the collider relays nothing.
    /// </summary>
    private void HandleEvent(GestureManager.GestureEventType gestureEventType, GestureEventData gestureEventData) {
        if (IsGestureValid(gestureEventData)) {
            switch (gestureEventType) {
                case GestureManager.GestureEventType.TOUCH_BEGAN:
                    RelayCmd("EVT_TOUCH_BEGAN", string.Empty);
                    break;
                case GestureManager.GestureEventType.TOUCH_ENDED:
                    RelayCmd("EVT_TOUCH_ENDED", string.Empty);
                    break;
                case GestureManager.GestureEventType.TOUCH_MOVED:
                    RelayCmd("EVT_TOUCH_MOVED", string.Empty);
                    break;
            }
        } else {
            if (gestureEventType == GestureManager.GestureEventType.TOUCH_ENDED) {
                RelayCmd("EVT_TOUCH_RELEASED", string.Empty);
            }
        }
    }

    private bool IsGestureValid(GestureEventData gestureEventData) {
        bool result = false;
        if ((_collider2D != null) && _collider2D.OverlapPoint(gestureEventData.WorldPosition)) {
            result = true;
        }
        return result;
    }

    #endregion
}
