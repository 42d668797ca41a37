/*
 * Wraps a Dictionary with lenient accessors. PutData inserts or replaces, while SetData only
 * replaces. Reading or removing a missing key returns default or does nothing. Keys must be
 * IComparable so GetKeyList can sort them; value lists are ordered through CollectionUtils.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine; 
using UnityEngine.Events;
using JalraNix.Utilities;

namespace JalraNix
{
    /// <summary>
    /// In-memory basic key-value dictionary that manages the lifecycle of its data objects. 
    /// </summary>
    public class DataManager <K, V> where K : IComparable
    {
        //-----------------------------------------------------------------
        
        #region Global Constants

        public const int SORT_NONE = 0;
        public const int SORT_ASC = 1;
        public const int SORT_DESC = 2;

        /// <summary>
        /// Which field orders a data list: the keys (ascending), or none (values as they were put).
        /// </summary>
        public enum Field
        {
            /// <summary>
            /// The values equal SORT_NONE and SORT_ASC, so a Field cast to int can be passed as a
            /// sortMode.
            /// </summary>
            VALUE = SORT_NONE,
            KEY = SORT_ASC
        }

        #endregion
        //-----------------------------------------------------------------

        #region Private Members

        private Dictionary<K,V> _dataObjects; 

        #endregion

        //-----------------------------------------------------------------

        #region Constructors

        public DataManager()
        {
            _dataObjects = new Dictionary<K, V>();
        }
        
        #endregion

        //-----------------------------------------------------------------

        #region Action Methods

        public void PutData(K key, V value)
        {
            // An existing key goes through SetData, so its value is replaced instead of
            // Dictionary.Add throwing on the duplicate.
            if(_dataObjects.ContainsKey(key))
            {
                SetData(key, value);
            }
            else
            {
                _dataObjects.Add(key, value);  
            }
        }  
        public void SetData(K key, V value)
        {
            // A missing key is ignored here; only PutData adds new keys.
            if(_dataObjects.ContainsKey(key))
            {
                _dataObjects[key] = value;
            }
        }  
        public void RemoveData(K key)
        {
            if(_dataObjects.ContainsKey(key))
            {
                _dataObjects.Remove(key); 
            }
        }  
            
        public V GetData(K key)
        { 
            if(_dataObjects.ContainsKey(key))
            {
                return _dataObjects[key];
            }

            // A missing key yields default(V), which is null for reference types and 0 for
            // numbers. A stored default value therefore looks the same as a missing key.
            return default(V);
        }

        #endregion

        #region Query and Information

        public int Count()
        {
            return _dataObjects.Count();
        }

        public void ClearList()
        {
            _dataObjects.Clear();
        }

        public List<V> GetDataList(int sortMode = SORT_ASC)
        {
            return CollectionUtils.SortValuesByKey(_dataObjects, sortMode);
        }

        public K[] GetKeyList(int sortMode = SORT_ASC)
        {
            var key_list = _dataObjects.Keys.ToArray();

            // Any mode other than SORT_ASC or SORT_DESC, including SORT_NONE, keeps the
            // dictionary's own enumeration order. Keys 3, 1, 2 give [1, 2, 3] ascending and [3, 2,
            // 1] descending.
            switch(sortMode)
            {
                case SORT_ASC: 
                    Array.Sort(key_list,  (k1, k2) => k1.CompareTo(k2)); 
                    break; 
                case SORT_DESC:
                    Array.Sort(key_list,  (k1, k2) => k2.CompareTo(k1));
                    break;
            }

            return key_list;
        }

        #endregion
    }
}
