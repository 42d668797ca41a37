using System;
using System.Collections.Generic;
using System.Linq;

namespace JalraNix.Utilities
{
    public static class CollectionUtils
    {
        public const int SORT_NONE = 0; // no sorting - use the default behavior
        public const int SORT_ASC = 1; // ascending order
        public const int SORT_DESC = 2; // descending order

        /**
         * Get a random element from an array
         * @param T[] elements: the element list
         * @return T: a random element from the element list
         */
        public static T GetRandomElement<T>(this T[] elements)
        {
            // The int overload of Range excludes the maximum, so the index is 0 to Length-1. An
            // empty array throws IndexOutOfRangeException.
            return elements[UnityEngine.Random.Range(0, elements.Length)];
        }

        /**
         * Get a random value from a dictionary
         * @param IDictionary<K, V> dict: 
         * @return V: a random value from the dictionary
         */
        public static V GetRandomValue<K, V>(IDictionary<K, V> dict)
        {
            return RandomValues(dict).First();
        }

        /// <summary>
        /// The sequence never ends, so callers must take a finite number of values, as First()
        /// does. An empty dictionary makes Next(0) return 0, and values[0] then throws.
        /// </summary>
        private static IEnumerable<V> RandomValues<K, V>(IDictionary<K, V> dict)
        {
            System.Random random = new System.Random();
            List<V> values = Enumerable.ToList(dict.Values);
            int size = dict.Count;

            while (true)
            {
                yield return values[random.Next(size)];
            }
        }

        /**
         * Shuffle the elements of an array
         * @param Array<T> elements: the element array
         * @return Array<T>: the list of shuffled elements
         */
        public static T[] ShuffleElements<T>(this T[] elements)
        {
            // make a copy of the array to shuffle
            T[] shuffled = (T[])elements.Clone();

            System.Random rng = new System.Random();
            int n = shuffled.Length;

            // Fisher-Yates: Next(n--) picks k from 0 to n-1 and swaps it into the last unshuffled
            // slot. With n=3, k is 0..2 and is swapped with index 2. The input array is left
            // unchanged.
            while (n > 1)
            {
                int k = rng.Next(n--);
                T temp = shuffled[n];
                shuffled[n] = shuffled[k];
                shuffled[k] = temp;
            }

            return shuffled;
        }

        /**
         * Sort a dictionary by its keys and return the list of result values
         * @param Dictionary<K, V> dict: the dictionary to be sorted
         * @param int sortMode: the sorting strategy: SORT_ASC, SORT_DESC
         * @return List<V>: the list of sorted values
         */
        public static List<V> SortValuesByKey<K, V>(IDictionary<K, V> dict, int sortMode = 1) where K : IComparable
        {
            List<V> sortedValues = new List<V>();

            // return all dictionary values without sorting
            if (sortMode == SORT_NONE)
            {
                // SORT_NONE keeps the dictionary's own enumeration order.
                sortedValues = dict.Values.ToList<V>();
                return sortedValues;
            }

            K[] keys = dict.Keys.ToArray<K>();

            // Any sortMode other than SORT_NONE or SORT_ASC sorts in descending order.
            if (sortMode == SORT_ASC)
                Array.Sort(keys, delegate (K k1, K k2) { return k1.CompareTo(k2); });
            else
                Array.Sort(keys, delegate (K k1, K k2) { return k2.CompareTo(k1); });

            foreach (K key in keys)
            {
                sortedValues.Add(dict[key]);
            }

            return sortedValues;
        }

        /**
         * Sort a dictionary by its values and return the list of result values
         * @param Dictionary<K, V> dict: the dictionary to be sorted
         * @param int sortMode: the sorting strategy: SORT_ASC, SORT_DESC
         * @return List<V>: the list of sorted values
         */
        public static List<V> SortValuesByValue<K, V>(IDictionary<K, V> dict, int sortMode = 1) where V : IComparable
        {
            List<V> sortedValues = new List<V>();

            // return all dictionary values without sorting
            if (sortMode == SORT_NONE)
            {
                sortedValues = dict.Values.ToList<V>();
                return sortedValues;
            }

            V[] values = dict.Values.ToArray<V>();

            // Array.Sort is unstable, so equal values may come out in any order.
            if (sortMode == SORT_ASC)
                Array.Sort(values, delegate (V v1, V v2) { return v1.CompareTo(v2); });
            else
                Array.Sort(values, delegate (V v1, V v2) { return v2.CompareTo(v1); });

            foreach (V value in values)
            {
                sortedValues.Add(value);
            }

            return sortedValues;
        }
    }
}
