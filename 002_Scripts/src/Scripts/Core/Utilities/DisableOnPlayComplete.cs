/*
 * Each time the object is enabled, schedules it to deactivate after the assigned AudioSource
 * clip's length in seconds. It logs an error instead when no source is assigned.
 */
using com.mirifen.fw.core;
using UnityEngine;
using UnityEngine.Assertions;

public class DisableOnPlayComplete : MonoBehaviour {

    [SerializeField]
    private AudioSource _AudioSource;

    private void OnEnable() {
        if (_AudioSource != null) {
            Invoke("DisableOnComplete", _AudioSource.clip.length);
        } else {
            AppDebug.LogError(transform.name + " needs to be attached to an AudioSource.");
        }
    }

    private void DisableOnComplete() {
        gameObject.SetActive(false);
    }
}
