/*
 * Sizes an orthographic camera on the same object to the screen height relative to a native
 * resolution. It publishes the results in static fields that other code reads: scale, pixels per
 * unit, native resolution and screen bounds in world units. Refresh runs on Awake and on every
 * enable, and does nothing for a perspective camera.
 */
using UnityEngine;

using JalraNix.Entities;

namespace JalraNix.UI
{
    public class PixelPerfectCamera : MonoBehaviour
    {
        public static float PixelsToUnits = 1.0f;
        public static float CameraScale = 1.0f;
        public static Vector2 NativeResolution = Vector2.zero;
        public static Bounds2D ScreenBounds = new Bounds2D();

        private Camera _camera;
        [SerializeField]
        private float _PixelsToUnits = 1.0f;
        [SerializeField]
        private Vector2 _NativeResolution = new Vector2(1024, 768);

        void Awake()
        {
            SetCamera();
        }

        void OnEnable()
        {
            SetCamera();
        }

        private void SetCamera()
        {
            _camera = GetComponent<Camera>();

            Refresh();
        }

        public void Refresh()
        {
            if (_camera.orthographic)
            {
                // Example: a native height of 768 and a 1536-pixel screen give a CameraScale of 2.
                // With _PixelsToUnits at 100, PixelsToUnits becomes 200 and orthographicSize
                // becomes Ceil(768 / 200) = 4.
                CameraScale = (float)Screen.height / _NativeResolution.y;
                PixelsToUnits = _PixelsToUnits * CameraScale;
                _camera.orthographicSize = Mathf.Ceil((Screen.height / 2f) / PixelsToUnits);
                NativeResolution = _NativeResolution;
                SetScreenBounds();
            }
        }

        private void SetScreenBounds()
        {
            // Bounds are half the screen size in world units, rounded up and centred on zero, so
            // they ignore the camera's position.
            float camHeight = Mathf.Ceil(Screen.height / PixelsToUnits / 2);
            float camWidth = Mathf.Ceil(Screen.width / PixelsToUnits / 2);
            ScreenBounds = new Bounds2D() { Top = camHeight, Left = -camWidth, Bottom = -camHeight, Right = camWidth };
        }

        public override string ToString()
        {
            string serializedObject = "Screen:(" + Screen.width + "," + Screen.height + ")";
            serializedObject += " Native Resolution:" + NativeResolution.ToString();
            serializedObject += " Pixels To Units:" + PixelsToUnits;
            serializedObject += " Camera Scale:" + CameraScale;
            serializedObject += " Camera Ortho:" + _camera.orthographicSize;
            serializedObject += " WScale:" + (Screen.width / NativeResolution.x); 
            serializedObject += " HScale:" + (Screen.height / NativeResolution.y);
            serializedObject += " Bounds:" + ScreenBounds.ToString();

            return serializedObject;
        }
    }
}
