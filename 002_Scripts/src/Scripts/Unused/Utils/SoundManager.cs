/*
 * Keeps one persistent SoundManager: Instance returns the cached one, else finds one in the scene,
 * else creates a new GameObject carrying it. Awake destroys any later duplicate and marks the
 * survivor to persist across scene loads. In both cases it then runs InitSoundManager, which sets
 * the manager unmuted at full volume after the base setup.
 */
using UnityEngine;
using com.mirifen.fw.core;

public class SoundManager : BaseSoundManager {
    public SoundManager() {
    }

    private static SoundManager _instance = null;

    public static SoundManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<SoundManager>();
                if (_instance == null) {
                    _instance = new GameObject("SoundManager").AddComponent<SoundManager>();
                }
            }

            return _instance;
        }
    }

    private void Awake() {
        if (_instance && _instance != this) {
            DestroyImmediate(gameObject);
        }
        else {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // Initilaize sound manager
        InitSoundManager();
    }

    public override void InitSoundManager() {
        base.InitSoundManager();

        // Invoke Overriden methods
        IsSoundMuted = false;
        GeneralVolume = 1f;
    }
} // end SoundManager
