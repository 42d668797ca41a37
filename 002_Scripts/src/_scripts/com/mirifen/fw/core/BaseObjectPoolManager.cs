using UnityEngine;
using System.Collections.Generic;


namespace com.mirifen.fw.core
{
	/// <summary>
	/// Base object pool manager.
	/// </summary>
	public abstract class BaseObjectPoolManager : MonoBehaviour 
	{
		/// <summary>
		/// One pool per prefab, keyed by the prefab's RecyclableObject component.
		/// </summary>
		private Dictionary<RecyclableObject, ObjectPool> _objPools = new Dictionary<RecyclableObject, ObjectPool>();
		
		
		/// <summary>
		/// Instantiates a prefab to the specified position.
		/// Second variant
		/// </summary>
		/// <returns>The instance of the instantiated prefab.</returns>
		/// <param name="prefab">Reference to the prefab.</param>
		/// <param name="pos">Local Position.</param>
		/// <param name="objectPoolContainer">Game Object to be used as a parent Object to the ObjectPool</param>
		/// <param name="useIndexedName">Use an incremental number to the Name of the object</param>
		public GameObject Instantiate(GameObject prefab, Vector3 pos, Transform objectPoolContainer, bool useIndexedName = false)
		{
			GameObject retObj = null;
			// Prefabs without a RecyclableObject are not pooled; they get a plain copy with no
			// pool container as parent.
			RecyclableObject pooledObj = prefab.GetComponent<RecyclableObject>();
		  
			if (pooledObj != null)
			{
				// objectPoolContainer matters only when the pool is first created. Later calls
				// return the existing pool under its original parent.
				ObjectPool objPool = GetObjectPool(pooledObj, objectPoolContainer);			
				retObj = objPool.NextObject(pos).gameObject;			
			}
			else 
			{
				AppDebug.LogError("There is no RecyclableObject component attached to " + prefab.name + " and cannot be added to the ObjectPool. Performing normal instantiation.", string.Empty);
				retObj = GameObject.Instantiate(prefab) as GameObject;
				// This sets the world position, while pooled objects get pos as a position local
				// to their pool.
				retObj.transform.position = pos;
			}
			return retObj;
		}
		
		
		/// <summary>
		/// Destroy the specified GameObject.
		/// </summary>
		/// <param name="gameObject">Game object to destroy</param>
		public void Destroy(GameObject gameObject)
		{
			RecyclableObject objRef = gameObject.GetComponent<RecyclableObject>();
			
			if (objRef != null) 
			{
				// Pooled objects are handed back through Shutdown instead of being destroyed, so
				// they stay in the pool for reuse.
				objRef.Shutdown();				
			} 
			else 
			{
				MonoBehaviour.Destroy(gameObject);
			}
		}
		
		
		/// <summary>
		/// Gets the object pool of the specified GameObject.
		/// </summary>
		/// <returns>Returns the Object Pool of the specified Game Object</returns>
		/// <param name="refObj">Reference to a Recyclable Object.</param>
		/// <param name="objectPoolContainer">Game Object to be used as a parent Object to the ObjectPool</param>
		public ObjectPool GetObjectPool(RecyclableObject refObj, Transform objectPoolContainer)
		{
			ObjectPool retPool = null;

			if (refObj != null)
			{
				// Check if object pool exists for the specified recyclable object
				if (_objPools.ContainsKey(refObj))
				{
					retPool = _objPools[refObj];
				}
				else
				{
					GameObject objContainer = new GameObject(refObj.gameObject.name + " ObjectPool");
					retPool = objContainer.AddComponent<ObjectPool>();

					if (objectPoolContainer != null) {
						// UI prefabs get a RectTransform container parented with
						// worldPositionStays false, so it keeps the stretch layout set below.
						// Other containers are moved to the world origin after parenting.
						if (refObj.gameObject.GetComponent<RectTransform>() != null) {
							AddRectTransformComponent(objContainer);
							retPool.transform.SetParent(objectPoolContainer, false);
						}
						else {
							retPool.transform.SetParent(objectPoolContainer);
							retPool.transform.position = Vector3.zero;
						}
					}					
			
					retPool.prefab = refObj;
					_objPools.Add(refObj, retPool);
				}
			}
			
			return retPool;
		}

		
		private void AddRectTransformComponent(GameObject poolContainer) {
			// Layer 5 is Unity's built-in UI layer.
			poolContainer.layer = 5;
			RectTransform containerRectTrans = poolContainer.AddComponent<RectTransform>();			  
			// Anchors 0..1 with zero offsets make the container fill its parent exactly.
			containerRectTrans.anchorMin = new Vector2(0f, 0f);
			containerRectTrans.anchorMax = new Vector2(1f, 1f);
			containerRectTrans.anchoredPosition3D = new Vector3(0f, 0f, 0f);
			containerRectTrans.anchoredPosition = new Vector2(0f, 0f);
			containerRectTrans.offsetMin = new Vector2(0f, 0f);
			containerRectTrans.offsetMax = new Vector2(0f, 0f);
			containerRectTrans.localPosition = new Vector3(0f, 0f, 0f);

			containerRectTrans.sizeDelta = new Vector2(0f, 0f);
			containerRectTrans.localScale = new Vector3(1f, 1f, 1f);
		
		}

		/// <summary>
		/// Add an Object pool to the list of Recyclable Objects.
		/// </summary>
		/// <param name="objPool">Object pool.</param>
		public void AddObjectPool(ObjectPool objPool)
		{
			if (objPool != null) 
			{
				RecyclableObject refObj = objPool.prefab;
				
				// If a pool for the same prefab is already registered it is kept, and this one is
				// not added.
				if (! _objPools.ContainsKey(refObj))
				{
					_objPools.Add(refObj, objPool);
				}
			}
			else
			{
				AppDebug.LogError("There is no ObjectPool specified and it cannot be added to the list of Object Pools.", string.Empty);
			}
		}


		/// <summary>
		/// Gets all the pooled objects under the specified Recyclable object.
		/// </summary>
		/// <returns>The pooled objects.</returns>
		/// <param name="refObj">Reference object.</param>
		/// <param name="activeOnly">Indicate False if all the pooled objects are to be retrieved, True if only the ACTIVE pooled objects are to be retrieved</param>
		public List<RecyclableObject> GetPooledObjects(RecyclableObject refObj, bool activeOnly = false)
		{
			List<RecyclableObject> pooledObjList = null; 

			if (refObj != null)
			{
				if (_objPools.ContainsKey(refObj))
				{
					pooledObjList = _objPools[refObj].GetObjects(activeOnly);
				}
			}
			
			// Never returns null; an unknown or null prefab gives an empty list. Without
			// activeOnly this is the pool's own list, not a copy.
			return (pooledObjList != null) ? pooledObjList : new List<RecyclableObject>();
		}

		
		/// <summary>
		/// Clear the specified Object Pool.
		/// </summary>
		/// <param name="refObj">Reference object.</param>
		public void ClearObjectPool(RecyclableObject refObj) 
		{
			if (refObj != null)
			{
				if (_objPools.ContainsKey(refObj))
				{
					ObjectPool objPool = _objPools[refObj];
					// Only active objects are shut down; every instance stays in the pool.
					objPool.ClearObjects();
				}
			}
		}
	}
}
