using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simply store all sprites within a ScriptableObject and make it a Singleton
///
/// Usage:
/// 1) Create/Modify--> Sprite Store : Assets/Resources/_SFW/Core
/// 2) Create/Modify--> Prefab : Assets/Resources/_SFW/Managers/Prefabs
/// 3) Fetch the sprites:--> SpriteManager.Instance.GetSpriteByName("Spin17");
///
/// </summary>
public class SpriteManager : MonoBehaviour {
    public SpriteEntry[] SpriteEntries;

    private Dictionary<string, SpriteEntry> _spriteEntries;

    public SpriteManager() {
    }

    private static SpriteManager _instance = null;

    /// <summary>
    /// Lazy singleton. A found instance whose Awake has not yet built the dictionary is initialized
    /// here, so lookups work right away.
    /// </summary>
    public static SpriteManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<SpriteManager>();
                if (_instance == null) {
                    // AddComponent runs Awake at once, so the new manager initializes with no
                    // sprite entries.
                    _instance = new GameObject("SpriteManager").AddComponent<SpriteManager>();
                }
                else if (_instance._spriteEntries == null) {
                    _instance.InitManager();
                }
            }
            return _instance;
        }
    }

    private void Awake() {
        // A duplicate removes its own GameObject. The kept instance persists across scene loads.
        if (_instance && _instance != this) {
            DestroyImmediate(gameObject);
        }
        else {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // Initilize the singleton
        InitManager();
    }

    private void InitManager() {
        InitSprites();
    }

    private void InitSprites() {
        // Convert the Sprite Store into a Sprite Dictionary
        _spriteEntries = new Dictionary<string, SpriteEntry>();
        // The dictionary is rebuilt from scratch. A null array leaves it empty.
        if (SpriteEntries != null) {
            foreach (SpriteEntry entry in SpriteEntries) {
                // The first entry for a name wins, and duplicates are skipped.
                if (!_spriteEntries.ContainsKey(entry.SpriteName)) {
                    _spriteEntries.Add(entry.SpriteName, entry);
                }
            }
        }
    }

    private void LoadAtlases() {
    }

    private void Start() {
    }

    private void Update() {
    }

    /// <summary>
    /// e.g. Sprite sprite = SpriteManager.Instance.GetSpriteByName("Spin17");
    /// </summary>
    /// <param name="spriteName"></param>
    /// <returns></returns>
    public Sprite GetSpriteByName(string spriteName) {
        // Returns null for unknown names.
        if (_spriteEntries.ContainsKey(spriteName)) {
            return _spriteEntries[spriteName].SpriteObj;
        }
        return null;
    }

    [Serializable]
    public class SpriteEntry {
        public string SpriteName;
        public Sprite SpriteObj;
    }
} // end SpriteManager
