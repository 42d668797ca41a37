/*
 * Checks every frame and deactivates its object once the assigned particle system, children
 * included, has no live particles. As an IRecyclable, it also activates or deactivates the object
 * when told to restart or shut down.
 */
using com.mirifen.fw.core;
using UnityEngine;

public class DisableShurikenOnComplete : MonoBehaviour, IRecyclable {

    [SerializeField]
    private ParticleSystem _ParticleSystem;

    [SerializeField]
    private float _AliveLimit;

    private void OnEnable() {
        if (_ParticleSystem != null && _AliveLimit == 0) {
            _AliveLimit = _ParticleSystem.duration;
        }
    }

    // Update is called once per frame
    void Update() {
        if (_ParticleSystem != null) {
            if (!_ParticleSystem.IsAlive(true)) {
                Shutdown();
            }
        }
    }

    #region IRecyclable

    public void Restart() {
        gameObject.SetActive(true);
    }

    public void Shutdown() {
        gameObject.SetActive(false);
    }

    #endregion

}
