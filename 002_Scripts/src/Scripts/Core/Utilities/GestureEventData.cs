/*
 * Carries one pointer sample, the raw screen position and its 2D world position, both zero until
 * set.
 */
using UnityEngine;

namespace com.mirifen.fw.core {

    public class GestureEventData {

        public Vector3 ScreenPosition { get; set; }
        public Vector2 WorldPosition { get; set; }

        public GestureEventData() {
            ScreenPosition = Vector3.zero;
            WorldPosition = Vector2.zero;
        }
    }
}
