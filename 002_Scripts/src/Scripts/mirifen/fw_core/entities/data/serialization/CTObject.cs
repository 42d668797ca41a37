using System;

namespace com.mirifen.fw.entities.data.serialization
{
	public class CTObject
	{

		#region Fields

		/// <summary>
		/// The bool objects.
		/// </summary>
		private CTDictionary<string, bool> _boolObjects;
		/// <summary>
		/// The int objects.
		/// </summary>
		private CTDictionary<string, int> _intObjects;
		/// <summary>
		/// The float objects.
		/// </summary>
		private CTDictionary<string, float> _floatObjects;
		/// <summary>
		/// The double objects.
		/// </summary>
		private CTDictionary<string, double> _doubleObjects;
		/// <summary>
		/// The string objects.
		/// </summary>
		private CTDictionary<string, string> _stringObjects;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="com.mirifen.fw.entities.data.serialization.CTObject"/> class.
		/// </summary>
		public CTObject()
		{
			// initialize data containers
			_boolObjects = new CTDictionary<string, bool>();
			// Each type has its own store, so the same key can hold an int and a float
			// independently.
			_intObjects = new CTDictionary<string, int>();
			_floatObjects = new CTDictionary<string, float>();
			_doubleObjects = new CTDictionary<string, double>();
			_stringObjects = new CTDictionary<string, string>();
		}

		#endregion

		#region Static

		/// <summary>
		/// Creates a new CTObject
		/// </summary>
		/// <returns>The instance.</returns>
		public static CTObject NewInstance()
		{
			// Equivalent to calling the constructor directly.
			return new CTObject ();
		}

		#endregion

		#region Methods

		#region Bool

		/// <summary>
		/// Puts the bool.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void PutBool( string key, bool value )
		{
			this._boolObjects.PutValue (key, value);
		}

		/// <summary>
		/// Sets the bool.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetBool( string key, bool value )
		{
			// Has no effect unless PutBool has already added the key.
			this._boolObjects.SetValue (key, value);
		}

		/// <summary>
		/// Gets the bool.
		/// </summary>
		/// <returns>The bool.</returns>
		/// <param name="key">Key.</param>
		public bool GetBool( string key )
		{
			// Returns false for a missing key.
			return this._boolObjects.GetValue (key);
		}

		#endregion

		#region Int

		/// <summary>
		/// Puts the int.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void PutInt( string key, int value )
		{
			this._intObjects.PutValue (key, value);
		}

		/// <summary>
		/// Sets the int.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetInt( string key, int value )
		{
			this._intObjects.SetValue (key, value);
		}

		/// <summary>
		/// Gets the int.
		/// </summary>
		/// <returns>The int.</returns>
		/// <param name="key">Key.</param>
		public int GetInt( string key )
		{
			// Returns 0 for a missing key, including a key stored only as a float or double.
			return this._intObjects.GetValue (key);
		}

		#endregion

		#region Float

		/// <summary>
		/// Puts the float.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void PutFloat( string key, float value )
		{
			this._floatObjects.PutValue (key, value);
		}

		/// <summary>
		/// Sets the float.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetFloat( string key, float value )
		{
			this._floatObjects.SetValue (key, value);
		}

		/// <summary>
		/// Gets the float.
		/// </summary>
		/// <returns>The float.</returns>
		/// <param name="key">Key.</param>
		public float GetFloat( string key )
		{
			// Returns 0 for a missing key.
			return this._floatObjects.GetValue (key);
		}

		#endregion

		#region Double

		/// <summary>
		/// Puts the double.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void PutDouble( string key, double value )
		{
			this._doubleObjects.PutValue (key, value);
		}

		/// <summary>
		/// Sets the double.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetDouble( string key, double value )
		{
			this._doubleObjects.SetValue (key, value);
		}

		/// <summary>
		/// Gets the double.
		/// </summary>
		/// <returns>The double.</returns>
		/// <param name="key">Key.</param>
		public double GetDouble( string key )
		{
			return this._doubleObjects.GetValue (key);
		}

		#endregion

		#region String

		/// <summary>
		/// Puts the string.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void PutString( string key, string value )
		{
			// A null value is stored as given.
			this._stringObjects.PutValue (key, value);
		}

		/// <summary>
		/// Sets the string.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetString( string key, string value )
		{
			this._stringObjects.SetValue (key, value);
		}

		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="key">Key.</param>
		public string GetString( string key )
		{
			// Returns null both for a missing key and for a stored null.
			return this._stringObjects.GetValue (key);
		}

		#endregion

		#endregion
	}
}
