/*
 * Builds a key-to-prefab table in Awake from the inspector array and spawns entries through
 * ObjectPoolManager, parented under this transform. After spawning, it finds the instance's
 * RecyclableObject and hands serialized params and an optional parent to its serializable object.
 * It also keeps each prefab's RecyclableObject, so GetActivePooledObjects can ask the pool for
 * live instances. Awake must run before Spawn, SpawnRandom or GetActivePooledObjects, because the
 * dictionary is created there.
 */
using System;
using System.Collections.Generic;
using com.mirifen.fw.utilities;
using UnityEngine;

namespace com.mirifen.fw.core {

    /// <summary>
    /// The IndexedPrefabEntry struct associates a prefab with a string key.
    /// This allows you to spawn an object via a prefab reference decoupling it
    /// from the path which it is stored in the project.
    /// </summary>
    [Serializable]
    public class IndexedPrefabEntry {
        /// <summary>
        /// Keys should be unique within IndexedPrefabs, because Awake skips any later entry with a
        /// key already seen.
        /// </summary>
        public string PrefabKey;
        public GameObject PrefabObj;
    }

    /// <summary>
    /// The BasicIndexedSpawner creates an indexed collection of scene or prefab objects intended to spawn at runtime.
    /// This is a universal manager which populates prefab collections via scene/prefab reference, not path.
    /// or via scene associations.
    /// </summary>
    public class BasicIndexedSpawner : MonoBehaviour {

        [Serializable]
        public class SpawnerParams {
            public string PrefabKey;
            public Vector3 SpawnPos;

            public SpawnerParams() {
                PrefabKey = string.Empty;
                SpawnPos = Vector3.zero;
            }
        }

        public IndexedPrefabEntry[] IndexedPrefabs;

        /// <summary>
        /// Created only in Awake and null before it runs.
        /// </summary>
        private Dictionary<string, IndexedPrefabEntry> _indexedPrefabs;

        /// <summary>
        /// Prefab-side RecyclableObject components used to query the pool in
        /// GetActivePooledObjects. A prefab without one can still be spawned by key but is never
        /// reported here.
        /// </summary>
        private List<RecyclableObject> _refPrefabs = new List<RecyclableObject>();

        private void Awake() {
            _indexedPrefabs = new Dictionary<string, IndexedPrefabEntry>();

            if (IndexedPrefabs != null) {
                foreach (IndexedPrefabEntry entry in IndexedPrefabs) {
                    // First entry per key wins. For example, two entries keyed "coin" keep only
                    // the first prefab.
                    if (!_indexedPrefabs.ContainsKey(entry.PrefabKey)) {
                        _indexedPrefabs.Add(entry.PrefabKey, entry);
                        RecyclableObject recyclableObject = entry.PrefabObj.GetComponent<RecyclableObject>();
                        if (recyclableObject != null) {
                            _refPrefabs.Add(recyclableObject);
                        } else {
                            AppDebug.LogError("There is no RecyclableObject component attached to " + entry.PrefabObj.name + " and cannot be added to the ObjectPool");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks one value from the dictionary with CollectionUtils.GetRandomValue, then spawns it
        /// by its key through the normal Spawn path.
        /// </summary>
        public void SpawnRandom(Vector3 pos, string serializedParams = "", BaseSerializableObject parentSerializableObj = null, bool useIndexedName = false) {
            IndexedPrefabEntry indexedPrefabEntry = CollectionUtils.GetRandomValue<string, IndexedPrefabEntry>(_indexedPrefabs);
            Spawn(indexedPrefabEntry.PrefabKey, pos, serializedParams, parentSerializableObj, useIndexedName);
        }

        public void Spawn(string prefabKey, Vector3 pos, string serializedParams = "", BaseSerializableObject parentSerializableObj = null, bool useIndexedName = false) {
            // An unknown key does nothing and logs nothing.
            if (_indexedPrefabs.ContainsKey(prefabKey)) {
                // The pooled instance is placed at pos and parented to this spawner's transform,
                // and useIndexedName is passed straight to the pool.
                GameObject spawnedObject = ObjectPoolManager.Instance.Instantiate(_indexedPrefabs[prefabKey].PrefabObj, pos, transform, useIndexedName);
                RecyclableObject recyclableObject = spawnedObject.GetComponent<RecyclableObject>();
                if (recyclableObject == null) {
                    AppDebug.LogError("There is no RecyclableObject component attached to " + spawnedObject.name);
                } else {
                    BaseSerializableObject serializableObjectRef = recyclableObject.GetSerializableObj();
                    if (serializableObjectRef != null) {
                        // An empty string skips SetParams, so the default "" leaves the object's
                        // params untouched, and the parent is set only when one is given.
                        if (serializedParams != string.Empty) {
                            serializableObjectRef.SetParams(serializedParams);
                        }
                        if (parentSerializableObj != null) {
                            serializableObjectRef.SetSerializableParent(parentSerializableObj);
                        }
                    }
                }
            }
        }

        public List<RecyclableObject> GetActivePooledObjects() {
            List<RecyclableObject> result = new List<RecyclableObject>();
            foreach (RecyclableObject refPrefab in _refPrefabs) {
                // Results are concatenated per prefab in IndexedPrefabs order, and the flag true
                // is passed unchanged to the pool's query.
                List<RecyclableObject> prefabSet = ObjectPoolManager.Instance.GetPooledObjects(refPrefab, true);
                if (prefabSet.Count > 0) {
                    result.AddRange(prefabSet);
                }
            }
            return result;
        }
    }
}
