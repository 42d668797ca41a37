/*
 * Configures the Canvas and CanvasScaler on the same object once in Awake, so later edits to these
 * fields are not applied.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.mirifen.fw.ui {
    /// <summary>
    /// Use this script on Canvas UI component
    /// </summary>
    public class PixelPerfectCanvas : MonoBehaviour {
        public bool _autoRotateEnabled = false;

        public Vector2 _nativeResolution = new Vector2(1024f, 768f);

        public bool _gameIs2D = true;

        private void Awake() {
            Canvas canvas = GetComponent<Canvas>();

            // Canvas Properties
            canvas.pixelPerfect = true;
            // 2D games render the canvas through a camera; otherwise it draws as a screen overlay.
            canvas.renderMode = _gameIs2D ? RenderMode.ScreenSpaceCamera : RenderMode.ScreenSpaceOverlay;

            // Canvas Scaler properties
            CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.referenceResolution = _nativeResolution;
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // A weight of 1 scales by height alone, while 0.5 blends width and height equally,
            // which is used when auto-rotation is enabled.
            canvasScaler.matchWidthOrHeight = _autoRotateEnabled ? 0.5f : 1f;
            canvasScaler.referencePixelsPerUnit = 1f;
        }
    } // end PixelPerfectCanvas
}  // end namespace com.mirifen.fw.ui
