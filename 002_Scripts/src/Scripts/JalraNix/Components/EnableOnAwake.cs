/*
 * Raises the event assigned in the Inspector each time this component becomes enabled, not only on
 * the first activation.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix
{
    public class EnableOnAwake : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent _onEnable = new UnityEvent();

        void OnEnable()
        {
            _onEnable.Invoke();
        }
    }
}
