/*
 * Deactivates a pooled particle effect once the system and its children have no live particles.
 * PoolableObject.Restart reaches this component's Restart, OnEnable caches the ParticleSystem, and
 * Update polls it every frame. The deactivated object then becomes an inactive instance that
 * ObjectPool.NextObject can reuse.
 */
using UnityEngine;

namespace JalraNix
{
    /// <summary>
    /// Attached to pooled game objects to pop it back to the pool after
    /// the particle system completes its playback. 
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class DisableShurikenOnComplete : MonoBehaviour, IPoolable
    {
        #region Editor Assignable Properties
        [SerializeField]
        private float _AliveLimit;
        #endregion


        #region Fields
        private ParticleSystem _particleSystem;
        #endregion


        #region Unity Overrides
        void OnEnable()
        {
            if (_particleSystem == null)
            {
                _particleSystem = GetComponent<ParticleSystem>();
            }
            if (_particleSystem != null)
            {
                // A zero limit takes the system's main duration on the first enable. The field is
                // not reset, so later enables keep that value.
                if (_AliveLimit == 0f)
                {
                    _AliveLimit = _particleSystem.main.duration;
                }
            }
            else
            {
                AppDebug.LogError("There is no ParticleSystem component attached to " + transform.name, string.Empty);
            }
        }
        void Update()
        {
            if (_particleSystem != null)
            {

                // IsAlive(true) also checks child systems, so a child with longer-lived particles
                // keeps the object active until that child finishes.
                if (!_particleSystem.IsAlive(true))
                {
                    Shutdown();
                }
            }
        }
        #endregion


        #region Interface Methods - IPoolable
        public void Restart(string serializedParams = "", UnityEngine.Events.UnityAction<string, string> onAction = null)
        {
            gameObject.SetActive(true);
        }

        public void Execute(string cmd, string serializedParams)
        {
        }

        /// <summary>
        /// This only deactivates the object. Unlike PoolableObject.Shutdown, it does not notify the
        /// sibling IPoolable components.
        /// </summary>
        public void Shutdown(string serializedParams = "")
        {
            gameObject.SetActive(false);
        }
        #endregion
    }
}
