using UnityEngine;

namespace com.mirifen.fw.core {

    /// <summary>
    /// Wrapper around gesture and pointer events such as press down, press up, touch, release.
    /// Currently only listens to MouseDown, MouseUp, etc.
    /// This is setup to monitor gestures from a single Main camera only.
    /// </summary>
    public class GestureManager : MonoBehaviour {

        public delegate void GestureEventAction(GestureEventType type, GestureEventData gestureEventData);

        /// <summary>
        /// Update only raises TOUCH_BEGAN, TOUCH_MOVED and TOUCH_ENDED. The other values are never
        /// raised here.
        /// </summary>
        public enum GestureEventType {
            POINTER_DOWN,
            POINTER_UP,
            TOUCH_BEGAN,
            TOUCH_MOVED,
            TOUCH_ENDED,
            TOUCH_RELEASED
        };

        private static GestureManager _instance = null; // Singleton instance
        public static GestureManager Instance {
            get {
                // Creates a manager when none exists in the scene, so this never returns null.
                if (_instance == null) {
                    _instance = FindObjectOfType<GestureManager>();
                    if (_instance == null) {
                        _instance = new GameObject(typeof(GestureManager).Name).AddComponent<GestureManager>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Cannot rely on default EventSystems since we circumvent the interface work of UI.
        /// EventSystem events rely on canvas and GraphicRaycaster and presently deal with UI only.
        /// </summary>
        public static event GestureEventAction OnGestureEventAction;

        private bool _touchedDown;
        private Vector3 _lastMousePosition = Vector3.zero;

        #region UNITY

        private void Awake() {
            if (_instance && _instance != this) {
                // A second copy is destroyed at once so that only one manager survives scene
                // loads.
                DestroyImmediate(gameObject);
            } else {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        #endregion

        #region PRIVATE

        private static void RelayEvent(GestureEventType gestureEventType, GestureEventData gestureEventData) {
            // Having no subscribers is valid, and the event is then dropped.
            if (OnGestureEventAction != null) {
                OnGestureEventAction(gestureEventType, gestureEventData);
            }
        }

        private void Update() {
            Vector3 mousePosition = Input.mousePosition;

            // Only mouse button 0 is tracked. The release branch runs only on frames where the
            // button is no longer held.
            if (Input.GetMouseButton(0)) {
                if (!_touchedDown) {
                    _touchedDown = true;
                    RelayEvent(GestureEventType.TOUCH_BEGAN, GetGestureEventData(mousePosition));
                } else {
                    // A held pointer that does not move sends nothing. TOUCH_MOVED fires only when
                    // the position changed since the previous frame.
                    if (_lastMousePosition != mousePosition) {
                        RelayEvent(GestureEventType.TOUCH_MOVED, GetGestureEventData(mousePosition));
                    }
                }
                _lastMousePosition = mousePosition;
            } else if (Input.GetMouseButtonUp(0)) {
                _touchedDown = false;
                _lastMousePosition = mousePosition;
                RelayEvent(GestureEventType.TOUCH_ENDED, GetGestureEventData(mousePosition));
            }
        }

        private GestureEventData GetGestureEventData(Vector3 mousePosition) {
            // Camera.main must exist whenever an event is raised.
            Vector3 worldPosition = Camera.main.ScreenToWorldPoint(mousePosition);
            return new GestureEventData {
                ScreenPosition = mousePosition,
                WorldPosition = new Vector2(worldPosition.x, worldPosition.y)
            };
        }

        #endregion
    }
}
