/*
 * Gives the pool manager one instance that persists across scene loads. Instance finds an existing
 * manager in the scene or creates a new GameObject with one. Awake destroys any later copy and
 * keeps the first.
 */
using com.mirifen.fw.core;
using UnityEngine;

public class ObjectPoolManager : BaseObjectPoolManager {

    private static ObjectPoolManager _instance = null; // Singleton instance
    public static ObjectPoolManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ObjectPoolManager>();
                if (_instance == null) {
                    _instance = new GameObject(typeof(ObjectPoolManager).Name).AddComponent<ObjectPoolManager>();
                }
            }
            return _instance;
        }
    }

    private void Awake() {
        if (_instance && _instance != this) {
            DestroyImmediate(gameObject);
        } else {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
