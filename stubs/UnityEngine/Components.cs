// Stand-in for the Unity engine's scene components the game uses: Camera, Renderer, SpriteRenderer, Animator,
// ParticleSystem, Collider2D and BoxCollider2D. They keep their values on the simulated clock; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        /// <summary>Screen pixels are world units (as with no camera); z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x, position.y, transform.position.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x, position.y, position.z - transform.position.z);
        }
    }

    public class Renderer : Component
    {
        private Material _material;

        /// <summary>The renderer's own material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = new Material();
                }
                return _material;
            }
            set
            {
                _material = value;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    /// <summary>Keeps its parameters; a trigger stays set (no state machine consumes it).</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetTrigger(string name)
        {
            _bools[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        /// <summary>A bool or a trigger's state.</summary>
        public bool GetBool(string name)
        {
            return _bools.TryGetValue(name, out bool value) && value;
        }
    }

    /// <summary>
    /// Plays when its object is enabled (play on awake) and stops when it is disabled, which is why the stand-in
    /// derives from MonoBehaviour: the engine tells it. It is alive from Play until Stop or until its duration has
    /// passed on the simulated clock.
    /// </summary>
    public class ParticleSystem : MonoBehaviour
    {
        private bool _playing;
        private float _startTime;
        private float _duration = 1f;

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get { return _system._duration; }
                set { _system._duration = value; }
            }
        }

        public MainModule main => new MainModule(this);

        public float duration => _duration;

        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop()
        {
            _playing = false;
        }

        public bool IsAlive(bool withChildren)
        {
            if (_playing && Time.time < _startTime + _duration)
            {
                return true;
            }
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    if (child != this && child.IsAlive(false))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>A collider with no shape holds no point.</summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public Vector2 offset { get; set; }

        /// <summary>The box around the object's position, scaled by its world scale (rotation is not taken into account).</summary>
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 position = transform.position;
            Vector3 scale = transform.lossyScale;
            float halfWidth = Mathf.Abs(size.x * scale.x) / 2f;
            float halfHeight = Mathf.Abs(size.y * scale.y) / 2f;
            float centerX = position.x + offset.x * scale.x;
            float centerY = position.y + offset.y * scale.y;
            return Mathf.Abs(point.x - centerX) <= halfWidth && Mathf.Abs(point.y - centerY) <= halfHeight;
        }
    }
}
