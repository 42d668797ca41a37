/*
 * Abstract record for a world: an id, a required world id, level and membership requirements, unit
 * and currency unlock costs, an unlock code, name, description, thumbnail and a locked flag.
 */
namespace com.mirifen.fw.entities.data
{
	/// Game world.
	public abstract class GameWorldBase
	{
		#region Constructors
		/// <summary>
		/// All numbers start at 0, all strings start empty and Locked starts false.
		/// </summary>
		public GameWorldBase()
		{
			this.WorldId = 0;
			this.RequiredWorld = 0;
			this.RequiredLevel = 0;
			this.RequiredMembership = 0;
			this.UnlockUnits = 0;
			this.UnlockCurrency = 0;

			this.WorldName = string.Empty;
			this.Description = string.Empty;
			this.Thumbnail = string.Empty;
			this.UnlockCode = string.Empty;
			this.Locked = false;
		}

		/// <summary>
		/// Argument order differs from property order: unlockCode comes before worldName here but
		/// is declared after thumbnail, so positional calls must follow this signature.
		/// </summary>
		public GameWorldBase( int worldId, int requiredWorld, int requiredLevel, int requiredMembership, 
			int unlockUnits, int unlockCurrency, string unlockCode, string worldName, string description, string thumbnail,
			bool locked )
		{
			this.WorldId = worldId;
			this.RequiredWorld = requiredWorld;
			this.RequiredLevel = requiredLevel;
			this.RequiredMembership = requiredMembership;
			this.UnlockUnits = unlockUnits;
			this.UnlockCurrency = unlockCurrency;

			this.WorldName = worldName;
			this.Description= description;
			this.Thumbnail = thumbnail;
			this.UnlockCode = unlockCode;
			this.Locked = locked;
		}
		#endregion

		#region Properties
		public int WorldId { get; set; }

		public int RequiredWorld { get; set; }

		public int RequiredLevel { get; set; }

		public int RequiredMembership { get; set; }

		public int UnlockUnits { get; set; }

		public int UnlockCurrency { get; set; }

		public string WorldName { get; set; }

		public string Description { get; set; }

		public string Thumbnail { get; set; }

		public string UnlockCode { get; set; }

		public bool Locked { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
