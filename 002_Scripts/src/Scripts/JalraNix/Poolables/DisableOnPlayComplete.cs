using UnityEngine;

namespace JalraNix
{
    /// <summary>
    /// Attached to pooled game objects to pop it back to the pool after
    /// its audio clip has finished playing
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class DisableOnPlayComplete : MonoBehaviour
    {
        #region Fields
        private AudioSource _audioSource;
        #endregion


        #region Unity Overrides
        void OnEnable()
        {
            // The AudioSource is cached on the first enable and reused each time the pooled object
            // is re-enabled.
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            if (_audioSource != null)
            {
                // Schedules the disable one clip length after enabling, e.g. a 2.5 s clip turns
                // the object off 2.5 s later. The method is invoked by name, so renaming
                // DisableOnComplete breaks this without a compile error.
                Invoke("DisableOnComplete", _audioSource.clip.length);
            }
            else
            {
                AppDebug.LogError("There is no AudioSource component attached to " + transform.name, string.Empty);
            }
        }
        #endregion


        #region Support Methods
        void DisableOnComplete()
        {
            gameObject.SetActive(false);
        }
        #endregion
    }
}
