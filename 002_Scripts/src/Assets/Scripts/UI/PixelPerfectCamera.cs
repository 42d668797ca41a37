/*
 * Sizes an orthographic camera from a native resolution and publishes the results in static fields
 * that other scripts read. Awake caches the Camera and calls Refresh. Refresh derives CameraScale
 * from the screen height, scales the pixels-per-unit value, sets the orthographic size, then
 * derives ScreenBounds from that same value. The fields are static, so the last instance to
 * refresh sets them for every reader, and a perspective camera leaves them unchanged.
 */
using com.mirifen.fw.entities.data;
using UnityEngine;
namespace com.mirifen.fw.ui {
    /// <summary>
    /// Variables that needs to be accessed by other scripts -->
    /// * xPixelsToUnits -->
    /// Used in Camera zoom in/out & Pixel-Perfect snap
    /// * xCameraScale -->
    /// Used in TiledTexture to scale the #units based on camera viewport
    /// </summary>
    public class PixelPerfectCamera : MonoBehaviour {
        // Public variables
        public static float PixelsToUnits = 1f;
        public static float CameraScale = 1f;
        public static Vector2 NativeResolution = Vector2.zero;
        public static Bounds2D ScreenBounds = new Bounds2D();

        public Vector2 _NativeResolution = new Vector2(1024f, 768f);

        public float _PixelsToUnits = 1f;

        // Hidden variables
        private Camera _camera;

        private void Awake() {
            _camera = GetComponent<Camera>();

            Refresh();
        }

        public void Refresh() {
            if (_camera.orthographic) {
                // Example: a 1536-pixel-high screen, native height 768 and _PixelsToUnits 1 give
                // CameraScale 2, PixelsToUnits 2 and orthographicSize ceil(1536 / 2 / 2) = 384.
                CameraScale = Screen.height / _NativeResolution.y;
                PixelsToUnits = _PixelsToUnits * CameraScale;
                _camera.orthographicSize = Mathf.Ceil(Screen.height / 2f / PixelsToUnits);

                NativeResolution = _NativeResolution;

                SetScreenBounds();
            }
        }

        private void SetScreenBounds() {
            // These are half-extents in world units, rounded up like orthographicSize; a 2048 by
            // 1536 screen at PixelsToUnits 2 gives Top 384 and Right 512.
            float top = Mathf.Ceil(Screen.height / PixelsToUnits / 2f);
            float right = Mathf.Ceil(Screen.width / PixelsToUnits / 2f);

            ScreenBounds = new Bounds2D {
                Top = top,
                Left = -right,
                Bottom = -top,
                Right = right
            };
        }

        public override string ToString() {
            string str = "Screen:(" + Screen.width + "," + Screen.height + ") " +
                         "Native Resolution:" + NativeResolution + " " +
                         "Pixels To Units:" + PixelsToUnits + " " +
                         "Camera Scale:" + CameraScale + " " +
                         "Camera Ortho:" + _camera.orthographicSize + " " +
                         "WScale:" + Screen.width / NativeResolution.x + " " +
                         "HScale:" + Screen.height / NativeResolution.y + " " +
                         "Bounds:" + ScreenBounds.ToString();

            return str;
        }
    } // end PixelPerfectCamera
} // end namespace com.mirifen.fw.ui
