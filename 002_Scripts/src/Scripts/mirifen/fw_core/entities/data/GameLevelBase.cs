/*
 * Abstract record for a level: an id, the points required, unit and currency bonuses, and a name.
 */
namespace com.mirifen.fw.entities.data
{
	public abstract class GameLevelBase
	{
		#region Constants
		/// <summary>
		/// Level identifier DEFAULT
		/// </summary>
		public static int DEFAULT = -1;
		#endregion

		#region Constructors
		/// <summary>
		/// LevelId starts at DEFAULT (-1), while the required points and both bonuses start at 1
		/// rather than 0.
		/// </summary>
		public GameLevelBase ()
		{
			// Reads the mutable static DEFAULT at construction, so reassigning it affects only
			// later instances.
			this.LevelId = DEFAULT;
			this.RequiredPoints = 1;
			this.BonusUnits = 1;
			this.BonusCurrency = 1;
			this.LevelName = string.Empty;
		}

		public GameLevelBase( int levelId, int requiredPoints, int bonusUnits, int bonusCurrency, string levelName )
		{
			this.LevelId = levelId;
			this.RequiredPoints = requiredPoints;
			this.BonusUnits = bonusUnits;
			this.BonusCurrency = bonusCurrency;
			this.LevelName = levelName;
		}
		#endregion

		#region Properties
		public int LevelId { get; set; }

		public int RequiredPoints { get; set; }

		public int BonusUnits { get; set; }

		public int BonusCurrency { get; set; }

		public string LevelName { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
