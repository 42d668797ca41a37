using System;
using System.Collections.Generic;
using System.Linq;

namespace com.mirifen.fw.core
{
    /// <summary>
    /// Data container class with access methods
    /// </summary>
    /// @generic.type <K> Dictionary key
    /// @generic.type <V> Dictionary value
    public class DataManager<K, V>  where K: IComparable
	{
		/// <summary>
		/// Constant indicating no sorting of the list is applied
		/// </summary>
		public const int SORT_NONE = 0;

		/// <summary>
		/// Constant indicating that the list is sorted in ascending order
		/// </summary>
		public const int SORT_ASC = 1;

		/// <summary>
		/// Constant indicating that the list is sorted in descending order
		/// </summary>
		public const int SORT_DESC = 2;

		private Dictionary<K, V> _dataObjects;

		/// <summary>
		/// Initializes a new instance of the <see cref="com.mirifen.fw.core.DataManager"/> class.
		/// </summary>
		public DataManager() 
		{
			_dataObjects = new Dictionary<K, V>();
		}

		/// <summary>
		/// Puts the data.
		/// </summary>
		/// <param name="key">Key of a specified object</param>
		/// <param name="value">Value of the data object</param>
		public void PutData(K key, V value)
		{
			// PutData inserts or replaces, while SetData only replaces and ignores missing keys.
			if (_dataObjects.ContainsKey(key) == true)
			{
				SetData(key, value);
			}
			else
			{
				_dataObjects.Add(key, value);
			}
		}

		/// <summary>
		/// Set the data.
		/// </summary>
		/// <param name="key">Key of a specified object</param>
		/// <param name="value">Value of the data object</param>
		public void SetData(K key, V value)
		{
            if (_dataObjects.ContainsKey(key))
            {
                _dataObjects[key] = value;
            }
		}

		
		/// <summary>
		/// Removes the data.
		/// </summary>
		/// <param name="key">Key of a specified object</param>
		public void RemoveData(K key)
		{
			if (_dataObjects.ContainsKey(key) == true) 
			{				
				_dataObjects.Remove(key);
			}
		}
		
		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="key">Key of a specified object</param>
		public V GetData(K key)
		{
			if (_dataObjects.ContainsKey(key) == true)
			{
                return _dataObjects[key];
			}
                
			// A missing key returns default(V), such as null or 0, which cannot be told apart from
			// a stored default.
			return default(V);			
		}
		
		/// <summary>
		/// Returns a count of the objects in the data container
		/// </summary>
		/// <returns>The number of objects in the container</returns>
		public int Count()
		{
			return _dataObjects.Count();
		}
		
		/// <summary>
		/// Clear all contents of the data container
		/// </summary>
		public void ClearList()
		{
			_dataObjects.Clear();
		}
		
		/// <summary>
		/// Gets the list of data.
		/// </summary>
		/// <returns>The data in List format.</returns>
		/// <param name="sortMode">Sort mode.</param>
		public List<V> GetDataList(int sortMode = SORT_ASC) 
		{
			List<V> dataList = new List<V>();

			// SORT_NONE returns values in dictionary enumeration order, which is not a defined
			// order.
			if (sortMode == SORT_NONE) {
				return _dataObjects.Values.ToList();
			}

			K[] arrKeys = _dataObjects.Keys.ToArray();
			
			// Any mode other than SORT_NONE and SORT_ASC sorts descending. Sorting uses
			// K.CompareTo, so keys 3, 1, 2 give the values for 1, 2, 3 in ascending mode.
			if (sortMode == SORT_ASC) {
				Array.Sort(arrKeys, (k1, k2) => k1.CompareTo(k2));
			} else {
				Array.Sort(arrKeys, (k1, k2) => k2.CompareTo(k1));
			}
			
			foreach (K k in arrKeys) {
				dataList.Add(_dataObjects[k]);
			}

			return dataList;
		}

		/// <summary>
		/// Gets the list of Keys in data.
		/// </summary>
		/// <returns>The data in List format.</returns>
		/// <param name="sortMode">Sort mode.</param>
		public K[] GetKeyList(int sortMode = SORT_ASC) 
		{
			// Returns a new array, so callers can change it without touching the container.
			K[] arrKeys = _dataObjects.Keys.ToArray();

			if (sortMode != SORT_NONE) {
				if (sortMode == SORT_ASC) {
					Array.Sort(arrKeys, (k1, k2) => k1.CompareTo(k2));
				} else {
					Array.Sort(arrKeys, (k1, k2) => k2.CompareTo(k1));
				}
			}

			return arrKeys;
		}		
    }
}
