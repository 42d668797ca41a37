/*
 * While rotation is switched on by the inspector flag or by SetAutoRotate, each frame turns this
 * object around its z axis to the angle AngleUtils.GetRotationAngle2D returns for the main camera,
 * optionally clamped between two limits. The last computed angle is kept for GetRotationAngle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using JalraNix.Entities;
using JalraNix.Utilities;

namespace JalraNix.UI
{
    public class FaceTouchPoint2D : MonoActorBase
    {
        [SerializeField]
        private bool _AutoRotate = false;

        [SerializeField]
        private Vector2 _RotateLimit = new Vector2(0.0f, 0.0f);

        private RectTransform _rect;
        private Vector3 _rotateAngle = Vector3.zero;
        private Vector3 _mousePos;
        private bool _enabled = false;

        private void Awake()
        {
            _rect = GetComponent<RectTransform>();
        }

        public void SetAutoRotate(bool enabled = true)
        {
            _enabled = enabled;
        }

        public void ResetRotation()
        {
            this.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        public Vector3 GetRotationAngle()
        {
            return _rotateAngle;
        }

        private void Update()
        {
            if (_enabled || _AutoRotate)
            {
                RotateZ();
            }
        }

        private void RotateZ()
        {
            _rotateAngle = AngleUtils.GetRotationAngle2D(this.transform, Camera.main);

            // Limits apply only when both components are non-zero. x is the upper bound and y the
            // lower, so limits (45, -45) turn a computed 60 into 45 and -80 into -45.
            bool hasLimits = _RotateLimit.x != 0.0f && _RotateLimit.y != 0.0f;
            if (hasLimits)
            {
                if (_rotateAngle.z >= _RotateLimit.x)
                {
                    _rotateAngle.z = _RotateLimit.x;
                }
                else if (_rotateAngle.z <= _RotateLimit.y)
                {
                    _rotateAngle.z = _RotateLimit.y;
                }
            }

            // After clamping, the rotation is applied only if the angle lies between the limits.
            // If x is set below y, the clamped angle falls outside that range and the object keeps
            // its last rotation.
            if (!hasLimits || (hasLimits && (_rotateAngle.z <= _RotateLimit.x && _rotateAngle.z >= _RotateLimit.y)))
            {
                Quaternion rotate = Quaternion.Euler(_rotateAngle);

                if (_rect != null)
                {
                    _rect.localRotation = rotate;
                }
                else
                {
                    this.transform.localRotation = rotate;
                }
            }
        }
    }
}
