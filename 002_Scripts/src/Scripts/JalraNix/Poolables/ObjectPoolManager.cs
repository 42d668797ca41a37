/*
 * Singleton registry that maps each PoolableObject prefab to one ObjectPool, and maps a string key
 * to the same pool for pools that register themselves. ObjectPool components call AddObjectPool
 * when they initialize and RemoveObjectPool when destroyed. Spawn resolves a key to the pool's
 * prefab, and the private Instantiate looks the pool up again by that prefab and calls NextObject
 * to reuse or create an instance. Destroy returns pooled objects by deactivating them. Pools built
 * on demand by GetObjectPool get only a prefab entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix
{
    /// <summary>
    /// Singleton that manages the Object pools created by the ObjectPool component
    /// </summary>
    public class ObjectPoolManager : MonoSingletonBase<ObjectPoolManager>
    {
        #region Fields
        /// <summary>
        /// Holds one pool per prefab reference. AddObjectPool fills it, and so does GetObjectPool
        /// when it creates a pool on demand.
        /// </summary>
        private Dictionary<PoolableObject, ObjectPool> _objPools = new Dictionary<PoolableObject, ObjectPool>();
        /// <summary>
        /// Only AddObjectPool fills this, and it skips a key that is already taken.
        /// </summary>
        private Dictionary<string, ObjectPool> _indexedPools = new Dictionary<string, ObjectPool>(); // for fast lookups using a string key
        #endregion


        #region Framework Overrides
        /// <summary>
        /// No setup is needed here, because field initializers build both dictionaries before the
        /// base Awake calls this.
        /// </summary>
        protected override void InitSingleton()
        {
        }

        public override void LinkExternalManagers()
        {
        }
        #endregion


        #region Accessor Methods
        /// <summary>
        /// A prefab with a PoolableObject is served by its pool, and a pool is created under
        /// objectPoolContainer if none exists. Any other prefab is cloned normally and is never
        /// tracked.
        /// </summary>
        GameObject Instantiate(GameObject prefab, Vector3 pos, Transform objectPoolContainer, bool useIndexedName = false,
                                string serializedData = "", UnityAction<string, string> onAction = null)
        {
            GameObject obj = null;
            PoolableObject pooledObject = prefab.GetComponent<PoolableObject>();
            if (pooledObject != null)
            {
                ObjectPool pool = GetObjectPool(pooledObject, objectPoolContainer);
                obj = pool.NextObject(pos, serializedData, onAction).gameObject;
            }
            else
            {
                AppDebug.LogError("There is no PoolableObject component attached to " + prefab.name +
                                " and cannot be added to the ObjectPool. Performing normal instantiation.", string.Empty);
                // The untracked clone is placed at pos in world space, whereas NextObject applies
                // pos as a local or anchored position to pooled instances.
                obj = Object.Instantiate(prefab);
                obj.transform.position = pos;
            }

            return obj;
        }

        /// <summary>
        /// Destroy() can only be called from game actors that know how to shutdown the game object and pop it back to the object pool.
        /// </summary>
        public void Destroy(GameObject gameObject, string serializedParams = "")
        {
            // A pooled object is deactivated and its IPoolable components are notified, so it
            // stays in its pool's list for reuse. Any other object is destroyed outright.
            PoolableObject pooledObject = gameObject.GetComponent<PoolableObject>();
            if (pooledObject != null)
            {
                pooledObject.Shutdown(serializedParams);
            }
            else
            {
                // The Object qualifier is required. An unqualified Destroy(gameObject) would bind
                // to this method, because its optional second parameter makes it applicable, and
                // the call would recurse.
                Object.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Spawn is called by ObjectPoolManager clients to instantiate monobehaviours that are based on pooled game objects
        /// </summary>
        public GameObject Spawn(string poolKey, Vector3 pos = default(Vector3), string serializedData = "", bool useIndexedName = false, UnityAction<string, string> onAction = null)
        {
            GameObject obj = null;

            if (_indexedPools.ContainsKey(poolKey))
            {
                ObjectPool pool = _indexedPools[poolKey];
                // AddObjectPool adds a key only together with a new prefab entry, so Instantiate
                // finds this same pool by its prefab and does not use the container argument.
                obj = Instantiate(pool.GetPrefab().gameObject, pos, pool.GetPoolContainer(), useIndexedName, serializedData, onAction);

                var poolableObj = obj.GetComponent<PoolableObject>();
                if (poolableObj == null)
                {
                    TraceError("Spawn Error! There is no PoolableObject component attached to " + obj.name);
                }
                else
                {
                    // NextObject has already called Restart with these same arguments. Non-empty
                    // data therefore triggers a second Restart, while empty data leaves only the
                    // first.
                    if (!string.IsNullOrEmpty(serializedData))
                    {
                        poolableObj.Restart(serializedData, onAction); // Reset the action object to prepare for invocation by consumer
                    }
                }
            }
            else
            {
                // For an unknown key, obj stays null and the method returns null.
                TraceError("Spawn Error! No ObjectPool defined for Key: " + poolKey);
            }

            return obj;
        }

        public Transform GetObjectPoolContainer(string poolKey)
        {
            Transform container = null;
            if (_indexedPools.ContainsKey(poolKey))
            {
                container = _indexedPools[poolKey].GetPoolContainer();
            }

            return container;
        }

        /// <summary>
        /// Returns null only when refObj is null. Adding the ObjectPool component runs its OnEnable
        /// immediately, but with no prefab set, InitPool registers nothing. Its later Start finds
        /// the key empty, so the manual Add below is the only registration.
        /// </summary>
        public ObjectPool GetObjectPool(PoolableObject refObj, Transform objectPoolContainer)
        {
            ObjectPool pool = null;

            if (refObj != null)
            {
                if (_objPools.ContainsKey(refObj))
                {
                    pool = _objPools[refObj];
                }
                else
                {
                    // Create parent game object
                    GameObject obj = new GameObject(refObj.gameObject.name + " ObjectPool");
                    pool = obj.AddComponent<ObjectPool>();

                    if (objectPoolContainer != null) // This means that we have a parented container in the hierarchy
                    {
                        if (refObj.gameObject.GetComponent<RectTransform>() != null) // We need to determine if RectTransform is the context for this prefab
                        {
                            AddRectTransformComponent(obj);
                            // Passing worldPositionStays false keeps the stretched layout relative
                            // to the UI parent.
                            pool.transform.SetParent(objectPoolContainer, false);
                        }
                        else // We're using a standar transform, so unanchored
                        {
                            pool.transform.SetParent(objectPoolContainer);
                            // This zeroes the world position, not the local one. The pool matches
                            // its parent's origin only when that parent sits at the world origin.
                            pool.transform.position = Vector3.zero; // Make sure the recieving parent (object pool) is at respective 0 after parenting it
                        }
                    }

                    pool.SetPrefab(refObj);
                    // The pool is registered under its prefab only. It never enters _indexedPools,
                    // so Spawn and the key-based getters cannot reach it.
                    _objPools.Add(refObj, pool);
                }
            }

            return pool;
        }

        /// <summary>
        /// Layer 5 is Unity's built-in UI layer, and adding a RectTransform replaces the plain
        /// Transform. Anchors from 0 to 1 with zero offsets and size delta stretch the container to
        /// fill its parent exactly, and unit scale leaves child sizes unchanged.
        /// </summary>
        void AddRectTransformComponent(GameObject poolContainer)
        {
            // Add the expected RectTransform component specific for container parent so the pool can instantiate its prefab RectTransform objects
            poolContainer.layer = 5;
            RectTransform rt = poolContainer.AddComponent<RectTransform>();
            rt.anchorMin = new Vector2(0f, 0f);
            rt.anchorMax = new Vector2(1f, 1f);
            rt.anchoredPosition3D = new Vector3(0f, 0f, 0f);
            rt.anchoredPosition = new Vector2(0f, 0f);
            rt.offsetMin = new Vector2(0f, 0f);
            rt.offsetMax = new Vector2(0f, 0f);
            rt.localPosition = new Vector3(0f, 0f, 0f);
            rt.sizeDelta = new Vector2(0f, 0f);
            rt.localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// ObjectPool.InitPool calls this. Nothing changes if the pool has no prefab or its prefab
        /// is already registered. A duplicate key still registers the prefab, so that pool is
        /// reachable by prefab but not by key.
        /// </summary>
        public void AddObjectPool(string poolKey, ObjectPool objPool)
        {
            string objName = objPool.gameObject.name;

            if (objPool.GetPrefab() != null)
            {
                PoolableObject refObj = objPool.GetPrefab();

                // If an ObjectPool already exists for the prefab, don't add
                if (!HasObjectPool(refObj))
                {
                    _objPools.Add(refObj, objPool);

                    // Dictionary for key-based access
                    if (!HasObjectPoolKey(poolKey))
                    {
                        _indexedPools.Add(poolKey, objPool);
                    }
                    else
                    {
                        TraceError("Duplicate ObjectPool Key: " + poolKey + " for " + objName);
                    }
                }
                else
                {
                    TraceError(objName + " is already added to the list of Object Pools.");
                }
            }
            else
            {
                TraceError("There is no PoolableObject prefab assigned to " + objName + " and cannot be added to the list of Object Pools.");
            }
        }

        /// <summary>
        /// The key and the prefab are removed under separate checks, and the stored pools are not
        /// compared with the caller. Whichever pool currently holds that key or prefab loses its
        /// entry.
        /// </summary>
        public void RemoveObjectPool(string poolKey, PoolableObject refPrefab)
        {
            // Remove the object pool to prefab container dictionary entry
            if (HasObjectPoolKey(poolKey))
            {
                _indexedPools.Remove(poolKey);
            }

            if (HasObjectPool(refPrefab))
            {
                _objPools.Remove(refPrefab);
            }
        }

        /// <summary>
        /// Dictionary lookups throw ArgumentNullException for a null key, so poolKey must not be
        /// null here or in the other key-based methods.
        /// </summary>
        public bool HasObjectPoolKey(string poolKey)
        {
            bool retVal = false;

            if (_indexedPools.ContainsKey(poolKey))
            {
                retVal = true;
            }

            return retVal;
        }

        public bool HasObjectPool(PoolableObject refPrefab)
        {
            bool retVal = false;

            if (_objPools.ContainsKey(refPrefab))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Returns null for an unknown key. Otherwise it resolves the key to the pool's prefab and
        /// calls the prefab overload.
        /// </summary>
        public List<PoolableObject> GetPooledObjects(string poolKey, bool activeOnly = false)
        {
            List<PoolableObject> retVal = null;

            if (_indexedPools.ContainsKey(poolKey))
            {
                retVal = GetPooledObjects(_indexedPools[poolKey].GetPrefab(), activeOnly);
            }

            return retVal;
        }

        public List<PoolableObject> GetPooledObjects(PoolableObject refObj, bool activeOnly = false)
        {
            List<PoolableObject> retVal = null;

            if (refObj != null)
            {
                if (_objPools.ContainsKey(refObj))
                {
                    // When activeOnly is false, this returns the pool's own list, so a caller's
                    // edits change the pool. When it is true, the caller gets a new list.
                    retVal = _objPools[refObj].GetObjects(activeOnly);
                }
            }

            return retVal;
        }

        public void ClearObjectPool(string poolKey)
        {
            if (_indexedPools.ContainsKey(poolKey))
            {
                ClearObjectPool(_indexedPools[poolKey].GetPrefab());
            }
        }

        /// <summary>
        /// Active objects are shut down with empty parameters and stay in the pool for reuse. A
        /// null or unknown prefab is ignored.
        /// </summary>
        public void ClearObjectPool(PoolableObject refObj)
        {
            if (refObj != null)
            {
                if (_objPools.ContainsKey(refObj))
                {
                    ObjectPool objPool = _objPools[refObj];
                    objPool.ClearObjects();
                }
            }
        }
        #endregion
    }
}
