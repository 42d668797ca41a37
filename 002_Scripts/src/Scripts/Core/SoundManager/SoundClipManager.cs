/*
 * Plays sounds by asking an indexed spawner to spawn the prefab registered under a key, optionally
 * after a delay. The manager is a single instance kept across scene loads. Awake keeps the first
 * instance and destroys later copies. Instance searches the scene when nothing is assigned yet.
 */
using System.Collections;
using System.Collections.Generic;
using com.mirifen.fw.core;
using UnityEngine;
using UnityEngine.Assertions;

public class SoundClipManager : MonoBehaviour {

    [SerializeField]
    private BasicIndexedSpawner _SoundClipSpawner;

    private static SoundClipManager _instance = null; // Singleton instance
    public static SoundClipManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<SoundClipManager>();
            }
            return _instance;
        }
    }

    private void Awake() {
        if (_instance && _instance != this) {
            // A second manager removes itself at once so the first one keeps serving Instance.
            DestroyImmediate(gameObject);
        } else {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        InitManager();
    }

    private void InitManager() {

    }

    #region PUBLIC

    public void PlaySound(string soundClipKey, float startDelay = 0) {
        StartCoroutine(SpawnSoundClip(soundClipKey, startDelay));
    }

    #endregion

    #region PRIVATE

    private IEnumerator SpawnSoundClip(string soundClipKey, float startDelay) {
        if (startDelay > 0) {
            yield return new WaitForSeconds(startDelay);
        } else {
            // Even with no delay the spawn waits one frame, so it never happens inside the
            // PlaySound call itself.
            yield return null;
        }
        // Every sound spawns at the origin, and a key the spawner doesn't hold spawns nothing.
        _SoundClipSpawner.Spawn(soundClipKey, Vector3.zero);
    }

    #endregion

}
