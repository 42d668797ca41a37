/*
 * Plays pooled effects by key. SpawnFX links the shared ObjectPoolManager on demand and, if one
 * exists, starts a coroutine that waits and then asks the pool to spawn the keyed object at the
 * given position.
 */
using System.Collections;
using UnityEngine;  

namespace JalraNix
{
    /// <summary>
    /// Centralized manager of all particle effects
    /// </summary>
    public class ParticleFxManager : MonoSingletonBase<ParticleFxManager>
    {
        public enum ParticleFXs { CHALLENGE, FIGHT_HIT, FOLD, FIREWORKS }

        //-----------------------------------------------------------------

        #region Private Vars

        ObjectPoolManager _objectPoolManager;

        #endregion 

        //-----------------------------------------------------------------

        #region MonoSingletonBase Implementations

        protected override void InitSingleton()
        {
        }

        public override void LinkExternalManagers()
        {
            // The pool is looked up once and reused. Unity's null test also looks it up again
            // after the pool object is destroyed.
            if(_objectPoolManager == null)
            {
                _objectPoolManager = ObjectPoolManager.Instance;
            }
        }

        #endregion

        //-----------------------------------------------------------------

        #region Public Methods

        public void SpawnFX(string fxKey, Vector3 pos = default(Vector3), float startDelay = 0)
        {
            LinkExternalManagers();

            if (_objectPoolManager != null)
            {
                StartCoroutine(CoSpawnParticle(fxKey, pos, startDelay));
            }
        }

        private IEnumerator CoSpawnParticle(string fxKey, Vector3 pos, float startDelay)
        {
            // A zero or negative delay still waits one frame. The coroutine runs on this manager,
            // so deactivating or destroying the manager before the wait ends cancels the spawn.
            if (startDelay > 0)
            {
                yield return new WaitForSeconds(startDelay);
            }
            else
            {
                yield return null;
            }

            _objectPoolManager.Spawn(fxKey, pos);
        }
        #endregion
    }
}
