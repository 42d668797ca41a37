using UnityEngine;
using System;


namespace JalraNix.Utilities
{
	/// <summary>
	/// A collection of global utility methods for the app
	/// </summary>
	public static class CTSystemUtils
	{
		/// <summary>
		/// Generates a unique machine id for the device that is being used
		/// </summary>
		public static string GetUniqueSystemIdentifier()
		{
			// Returns a new random GUID on every call. It is not stable across calls or launches,
			// so callers must store it to reuse it.
			return System.Guid.NewGuid().ToString();
		}
	}
}
