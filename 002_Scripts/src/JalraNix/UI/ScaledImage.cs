/*
 * Resizes a UI Image's RectTransform along its width, height or both to preferred sizes, keeping
 * the size it had at load for any axis that is not scaled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalraNix.UI {

    [RequireComponent(typeof(Image))]
    public class ScaledImage : MonoActorBase {

        [SerializeField]
        private float _PreferredWidth;
        [SerializeField]
        private float _PreferredHeight;
        [SerializeField]
        private bool _ScaleBasedOnWidth;
        [SerializeField]
        private bool _ScaleBasedOnHeight = true;

        private Image _image;
        private RectTransform _imageRect;
        private Vector2 _baseSize = Vector2.zero;

        private void Awake() {
            _image = GetComponent<Image>();
            if(_image == null) {
                TraceError("There is no Image component attached to " + transform.name);
            } else {
                _imageRect = GetComponent<RectTransform>();
                // The base size is read only once, here; a zero preferred size falls back to it,
                // so an unset axis keeps its original length.
                _baseSize = new Vector2(_imageRect.rect.width, _imageRect.rect.height);
                if(_PreferredWidth == 0) {
                    _PreferredWidth = _baseSize.x;
                }
                if(_PreferredHeight == 0) {
                    _PreferredHeight = _baseSize.y;
                }
            }
        }

        private void Start() {
            Refresh();
        }

        public void Refresh() {
            if(_image != null) {
                // Aspect is preserved unless both axes are forced. For example, a base of 100x50
                // with height-only scaling and a preferred height of 200 gives sizeDelta (100,
                // 200), and the sprite keeps its ratio inside it.
                _image.preserveAspect = !(_ScaleBasedOnWidth && _ScaleBasedOnHeight);
                float w = _ScaleBasedOnWidth ? _PreferredWidth : _baseSize.x;
                float h = _ScaleBasedOnHeight ? _PreferredHeight : _baseSize.y;
                _imageRect.sizeDelta = new Vector2(w, h);
                TraceLog("[SCALE IMAGE] Base:" + _baseSize.ToString() + " ImageW:" + w.ToString() + " ImageH:" + h.ToString());
            }
        }
    }
}
