using com.mirifen.fw.entities.data.serialization;

namespace com.mirifen.fw.core
{
	/// <summary>
	///  BaseGameHUD, base class for Game Heads-Up Display 
	/// </summary>

	public abstract class BaseGameHUD : BaseSerializableObject
	{
		#region Abstract Methods

		/// <summary>
		/// Shows this instance.
		/// </summary>
		public abstract void ShowHUD();

		/// <summary>
		/// Hides this instance.
		/// </summary>
		public abstract void HideHUD();

		/// <summary>
		/// Starts the game HUD.
		/// </summary>
		public abstract void StartHUD();

		/// <summary>
		/// Stops the game HUD.
		/// </summary>
		public abstract void StopHUD();

		#endregion

		#region Event Handlers

		/// <summary>
		/// Initializes the object.
		/// </summary>
		protected override void InitObject()
		{
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="cmd">Cmd.</param>
		/// <param name="serializedParams">Serialized parameters.</param>
		public override void ExecuteCmd( string cmd, string serializedParams )
		{
		}

		/// <summary>
		/// Sets the parameters.
		/// </summary>
		/// <param name="serializedParams">Serialized parameters.</param>
		public override void SetParams( string serializedParams )
		{
		}

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <returns>The parameters.</returns>
		public override string GetParams()
		{
			// Returns an empty string rather than null, so callers can use the result without a
			// null check.
			return string.Empty;
		}

		#endregion
	}
}
