/*
 * Plays pooled sound objects by key. PlaySound links the shared ObjectPoolManager on demand and,
 * if it is found, starts a coroutine that waits and then spawns the keyed object through the pool
 * at the origin.
 */
using UnityEngine;
using System.Collections; 

namespace JalraNix
{
    /// <summary>
    /// Centralized manager of all sound 
    /// </summary>
    public class SoundClipManager : MonoSingletonBase<SoundClipManager>
    {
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
            // Looks the pool up only while the field is null, which in Unity includes a destroyed
            // pool object.
            if(_objectPoolManager == null)
            {
                _objectPoolManager = ObjectPoolManager.Instance;
            }
        }

        #endregion

        //-----------------------------------------------------------------

        #region Public Methods

        public void PlaySound(string soundClipKey, float startDelay = 0)
        {
            LinkExternalManagers();

            if (_objectPoolManager != null)
            {
                StartCoroutine(CoSpawnSoundClip(soundClipKey, startDelay));
            }
        }

        private IEnumerator CoSpawnSoundClip(string soundClipKey, float startDelay)
        {
            // A delay of zero or less still waits one frame. Deactivating or destroying this
            // manager during the wait cancels the spawn.
            if (startDelay > 0)
            {
                yield return new WaitForSeconds(startDelay);
            }
            else
            {
                yield return null;
            }

            _objectPoolManager.Spawn(soundClipKey, Vector3.zero);
        }

        #endregion
    }
}
