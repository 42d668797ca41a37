/*
 * Invokes the UnityEvent configured in the inspector each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoEnabler : MonoBehaviour {

    [SerializeField]
    private UnityEvent _onEnable = new UnityEvent();

    private void OnEnable() {
        _onEnable.Invoke();
    }
}
