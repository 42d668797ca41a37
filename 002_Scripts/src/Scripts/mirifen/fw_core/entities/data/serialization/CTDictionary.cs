using System.Collections.Generic;
using UnityEngine;

namespace com.mirifen.fw.entities.data.serialization
{
	/// <summary>
	/// A thin wrapper over Dictionary in which reads and updates of missing keys never throw.
	/// </summary>
	public class CTDictionary<K, V> 
	{
		#region Fields
		/// <summary>
		/// The value objects.
		/// </summary>
		private Dictionary<K, V> _valObjects;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="com.mirifen.fw.entities.data.serialization.CTDictionary`2"/> class.
		/// </summary>
		public CTDictionary()
		{
			// prepare dictionary
			_valObjects = new Dictionary<K, V> ();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Puts the value.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void PutValue( K key, V value )
		{
			// Inserts a missing key or overwrites an existing one. A null key throws from
			// ContainsKey.
			if (_valObjects.ContainsKey (key)) {
				this.SetValue (key, value);
			} else {
				_valObjects.Add (key, value);
			}
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetValue( K key, V value )
		{
			// Updates only an existing key. A missing key is ignored without error.
			if (_valObjects.ContainsKey (key)) {
				_valObjects [key] = value;
			}
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="key">Key.</param>
		public V GetValue( K key )
		{
			// A missing key returns default(V), which is 0, false or null, so it cannot be told
			// apart from a stored default.
			if (_valObjects.ContainsKey (key)) {
				return _valObjects [key];
			} else {
				return default(V);
			}
		}

		#endregion
	}
}
