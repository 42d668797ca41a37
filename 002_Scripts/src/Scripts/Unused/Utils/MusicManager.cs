using com.mirifen.fw.core;
using UnityEngine;

/// <summary>
/// The music manager class deals with all the music inside a game with support for multiple music tracks with crossfade capabilities
/// </summary>
public class MusicManager : BaseSoundManager {
    public MusicManager() {
    }

    private static MusicManager _instance = null;

    /// <summary>
    /// Lazy singleton. It returns the scene instance if one exists, otherwise it creates a new
    /// GameObject.
    /// </summary>
    public static MusicManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<MusicManager>();
                if (_instance == null) {
                    _instance = new GameObject("MusicManager").AddComponent<MusicManager>();
                }
            }

            return _instance;
        }
    }

    private void Awake() {
        // A duplicate destroys its own GameObject. The kept instance survives scene loads.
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

    /// <summary>
    /// After base setup, sound is always unmuted and volume set to 1 on every init.
    /// </summary>
    public override void InitSoundManager() {
        base.InitSoundManager();

        // Invoke Overriden methods
        IsSoundMuted = false;
        GeneralVolume = 1f;
    }
} // end MusicManager
