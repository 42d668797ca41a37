using UnityEngine;
using System.Collections.Generic;
using JalraNix.Utilities;

namespace com.mirifen.fw.core
{
	/// <summary>
	/// Object pool.
	/// This class dynamically increases the number of Objects
	/// based on the instance of the prefab.
	/// </summary>
	public class ObjectPool : MonoBehaviour
	{
		public RecyclableObject prefab;
		public bool _useIndexedName = false;
		
		private List<RecyclableObject> _recyclableObjs = new List<RecyclableObject>();

		/// <summary>
		/// Create a new instance of Recyclable Object
		/// </summary>
		/// <returns>The instance.</returns>
		/// <param name="pos">Position.</param>
		private RecyclableObject CreateInstance(Vector3 pos)
		{
			GameObject obj = Instantiate(prefab.gameObject) as GameObject;
			RecyclableObject refObj = obj.GetComponent<RecyclableObject>();
			
			Transform parentTransform = this.transform;
			// Under a UI container the instance is parented with worldPositionStays false so it
			// keeps its prefab layout.
			if (parentTransform.GetComponent<RectTransform>() != null) {
				refObj.transform.SetParent(this.transform, false);
			} else {
				refObj.transform.SetParent(this.transform);
			}

			// pos is local to the pool object.
			refObj.transform.localPosition = pos;

			// The suffix is the list count before Add, so it equals the instance's list index; the
			// third instance gets "-2".
			if (_useIndexedName)
				refObj.transform.name = prefab.transform.name + "-" + _recyclableObjs.Count;
					
			_recyclableObjs.Add(refObj);
			
			return refObj;
		}	
	
		
		/// <summary>
		/// Retrieve the next available object in the list
		/// If there are no more inactive objects available
		/// a new instance will be created
		/// </summary>
		/// <returns>The object.</returns>
		/// <param name="pos">Position.</param>
		public RecyclableObject NextObject(Vector3 pos)
		{	
			RecyclableObject refObj = null;
			
			foreach (RecyclableObject obj in _recyclableObjs)
			{
				// The scan does not stop at the first match, so the last inactive object in the
				// list is returned.
				if (! obj.gameObject.activeSelf)
				{
					refObj = obj;
					refObj.transform.localPosition = pos;					
				}
			}
			
			if (refObj == null) 
			{
				refObj = CreateInstance(pos);
			}

			// Restart runs for both reused and newly created objects.
			refObj.Restart();
						
			return refObj;
		}


		/// <summary>
		/// Gets the recyclable object by indexed name.
		/// </summary>
		/// <returns>The object by indexed name.</returns>
		/// <param name="objName">Object name.</param>
		public RecyclableObject GetObjectByIndexedName(string objName)
		{
			RecyclableObject recycleObj = null;
			if (_useIndexedName)
			{
				// The suffix after "-" is used as a list index, which matches only names given by
				// CreateInstance. Without _useIndexedName this returns null.
				string objIndex = StringUtils.StrSplit(objName, "-", -1);
				recycleObj = _recyclableObjs[System.Convert.ToInt32(objIndex)];
			}
			
			return recycleObj;
		}
		

		/// <summary>
		/// Gets the objects.
		/// </summary>
		/// <returns>List of all pooled objects</returns>
		/// <param name="activeOnly">Indicate False if all the pooled objects are to be retrieved, True if only the ACTIVE pooled objects are to be retrieved</param>
		public List<RecyclableObject> GetObjects(bool activeOnly = false)
		{
			if (! activeOnly)
				return _recyclableObjs;
			
			List<RecyclableObject> activeList = new List<RecyclableObject>();
			foreach (RecyclableObject obj in _recyclableObjs)
			{
				if (obj.gameObject.activeSelf)
				{
					activeList.Add(obj);
				}
			}
			return activeList;
		}
		
		
		/// <summary>
		/// Clears the objects.
		/// </summary>
		public void ClearObjects()
		{
			// Only active objects are shut down; the instances stay in the list for reuse.
			foreach (RecyclableObject obj in _recyclableObjs)
			{
				if (obj.gameObject.activeSelf)
				{
					obj.Shutdown();
				}
			}
		}
	}
}
