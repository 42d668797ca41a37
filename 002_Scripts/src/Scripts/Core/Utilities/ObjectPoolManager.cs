using com.mirifen.fw.core;
using UnityEngine;

public class ObjectPoolManager : BaseObjectPoolManager {

    private static ObjectPoolManager _instance = null; // Singleton instance
    public static ObjectPoolManager Instance {
        get {
            if (_instance == null) {
                _instance = new ObjectPoolManager();
            }
            return _instance;
        }
    }

    private void Awake() {
        if (_instance) {
            DestroyImmediate(gameObject);
        } else {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
