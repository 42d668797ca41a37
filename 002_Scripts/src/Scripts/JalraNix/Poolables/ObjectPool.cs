using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using JalraNix.Utilities;

namespace JalraNix
{
    /// <summary>
    /// The ObjectPool component is placed on an empty game object to assign a parent for pooled object instances instantiated
    /// by the ObjectPoolManager
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        #region Editor Assignable Properties
        [SerializeField]
        private string _PoolKey;

        [SerializeField]
        private PoolableObject _Prefab; // Assign a PoolableObject based prefab

        [SerializeField]
        private bool _UseIndexedName;

        [SerializeField]
        private bool _InitializeOnAwake = true;
        #endregion


        #region Fields
        private ObjectPoolManager _objectPoolManager;
        private RectTransform _rect;
        private List<PoolableObject> _poolableObjs = new List<PoolableObject>();
        #endregion


        #region Unity Overrides
        /// <summary>
        /// Start caches the RectTransform before Initialize. On the first activation OnEnable has
        /// already run, while _rect was still null.
        /// </summary>
        void Start()
        {
            _rect = GetComponent<RectTransform>();
            Initialize();
        }

        /// <summary>
        /// Runs on every enable, including the first, which comes before Start. The HasObjectPool
        /// check in InitPool keeps the pool from registering twice.
        /// </summary>
        void OnEnable()
        {
            Initialize();
        }

        /// <summary>
        /// Drops this pool's key and prefab entries from the manager so lookups stop reaching a
        /// destroyed pool.
        /// </summary>
        private void OnDestroy()
        {
            DestroyPool();
        }
        #endregion


        #region Pool Support
        void Initialize()
        {
            if (_InitializeOnAwake)
            {
                InitPool();
            }
            else
            {
                // Registration is deferred by half a second. InitPool is invoked by name, so
                // renaming it breaks this without a compile error.
                Invoke("InitPool", 0.5f);
            }
        }

        void InitPool()
        {
            // Needs both a prefab and a key. Pools the manager creates in GetObjectPool have no
            // key, so they never register through here.
            if (_Prefab != null && !string.IsNullOrEmpty(_PoolKey))
            {
                // Reading Instance creates the manager if none exists yet.
                _objectPoolManager = ObjectPoolManager.Instance;
                if (_objectPoolManager != null && !_objectPoolManager.HasObjectPool(_Prefab))
                {
                    _objectPoolManager.AddObjectPool(_PoolKey, this); // Add the pool to the Object Pool Singleton
                }
            }
        }

        void DestroyPool()
        {
            // Uses the cached manager rather than Instance, so destroying a pool never creates a
            // new manager.
            if (_Prefab != null && !string.IsNullOrEmpty(_PoolKey) && _objectPoolManager != null)
            {
                _objectPoolManager.RemoveObjectPool(_PoolKey, _Prefab);
            }
        }

        /// <summary>
        /// Instantiates a pooled game object that serves as the base prefab for the pool container
        /// </summary>
        PoolableObject CreateInstance(Vector3 pos)
        {
            GameObject obj = Instantiate(_Prefab.gameObject) as GameObject;
            PoolableObject pooledObject = obj.GetComponent<PoolableObject>();

            // Under a RectTransform the instance is parented with worldPositionStays false, so it
            // keeps its prefab-local layout. Otherwise its world position is kept.
            var poolRect = transform.GetComponent<RectTransform>(); // We need to determine now what the parent pools object must be parented to

            if (poolRect != null)
            {
                pooledObject.transform.SetParent(transform, false);
            }
            else
            {
                pooledObject.transform.SetParent(transform);
            }

            // _rect is set in Start. Plain transforms take a local position; UI objects take an
            // anchored position, and z is dropped.
            if (_rect == null)
            {
                pooledObject.transform.localPosition = pos;
            }
            else
            {
                pooledObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, pos.y);
            }

            if (_UseIndexedName)
            {
                // Names use the prefab name, a hyphen and the list index before the add, e.g.
                // Coin-0, Coin-1. GetObjectByIndexedName depends on this.
                pooledObject.transform.name = _Prefab.transform.name + "-" + _poolableObjs.Count.ToString();
            }

            _poolableObjs.Add(pooledObject);
            return pooledObject;
        }

        public Transform GetPoolContainer()
        {
            return transform;
        }

        public PoolableObject GetPrefab()
        {
            return _Prefab;
        }

        public void SetPrefab(PoolableObject prefab)
        {
            _Prefab = prefab;
        }

        /// <summary>
        /// Retrieves an inactive game object in the pool or if none are available, creates a new instanced object
        /// </summary>
        public PoolableObject NextObject(Vector3 pos, string serializedParams = "", UnityAction<string, string> onAction = null)
        {
            PoolableObject obj = null;

            // Search our list for an available inactive object
            foreach (PoolableObject po in _poolableObjs)
            {
                // An object counts as free when its own active flag is off; the state of its
                // parents is ignored.
                if (po.gameObject.activeSelf == false)
                {
                    obj = po;

                    // Position the object
                    if (_rect == null)
                    {
                        obj.transform.localPosition = pos;
                    }
                    else
                    {
                        obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, pos.y);
                    }
                }
            }

            // If no inactive game objects were found, create a new instance of the prefab
            if (obj == null)
            {
                // The pool grows by one whenever nothing is free, and it has no upper limit.
                obj = CreateInstance(pos);
            }

            // Restart activates the object and passes the parameters to every IPoolable on it.
            obj.Restart(serializedParams, onAction);
            return obj;
        }

        /// <summary>
        /// Returns a GameObject by it's indexed name. Use this method only if the
        /// _UseIndexedName bool is set to true.
        /// </summary>
        public PoolableObject GetObjectByIndexedName(string objName)
        {
            PoolableObject retObj = null;

            // Returns null when indexed names are off.
            if (_UseIndexedName)
            {
                string index = StringUtils.StrSplit(objName, "-", -1);
                // The split text is converted to an int and used directly as the list index.
                // Non-numeric text throws from Convert.ToInt32, and an index out of range throws
                // from the list.
                retObj = _poolableObjs[System.Convert.ToInt32(index)];
            }

            return retObj;
        }

        /// <summary>
        /// Returns the list of PoolableObjects from the pool container
        /// </summary>
        /// <param name="activeOnly">When false, returns ALL pooled objects</param>
        public List<PoolableObject> GetObjects(bool activeOnly = false)
        {
            if (activeOnly == false)
            {
                // This returns the pool's own list, so changes a caller makes alter the pool. The
                // active-only path below builds a new list.
                return _poolableObjs;
            }

            var activeObjs = new List<PoolableObject>();
            foreach (PoolableObject po in _poolableObjs)
            {
                if (po.gameObject.activeSelf)
                {
                    activeObjs.Add(po);
                }
            }
            return activeObjs;
        }

        /// <summary>
        /// Shuts down only active objects, which makes them free for NextObject again. Nothing is
        /// destroyed.
        /// </summary>
        public void ClearObjects(string serializedParams = "")
        {
            foreach (PoolableObject po in _poolableObjs)
            {
                if (po.gameObject.activeSelf)
                {
                    po.Shutdown(serializedParams);
                }
            }
        }
        #endregion
    }
}
