// Stands in for the UI-side engine types of UnityEngine: Canvas, RenderMode, CanvasRenderer, RectTransformUtility.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }

        public bool pixelPerfect { get; set; }

        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class CanvasRenderer : Component
    {
    }

    /// <summary>Screen / rectangle conversions by plain arithmetic: with no camera, world units are screen pixels.</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Always gives true in this stub; Unity gives false when the ray from the screen point
        /// does not hit the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            if (cam == null)
            {
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                float depth = rect.position.z - cam.transform.position.z;
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 screen = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }
    }
}
