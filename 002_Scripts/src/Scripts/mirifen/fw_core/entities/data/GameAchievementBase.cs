/*
 * Abstract record for an achievement definition: an integer id, category, group, requirement and
 * prize id, plus name and description text, all settable.
 */
namespace com.mirifen.fw.entities.data
{
	/// Achievement Class
	public abstract class GameAchievementBase
	{
		#region Constructors
		/// <summary>
		/// Every integer starts at 0 and both strings start empty rather than null.
		/// </summary>
		public GameAchievementBase()
		{
			this.AchievementId = 0;
			this.Category = 0;
			this.AchievementGroup = 0;
			this.Requirement = 0;
			this.PrizeId = 0;
			this.Name = string.Empty;
			this.Description = string.Empty;
		}

		/// <summary>
		/// Copies the arguments as given, so a null name or description stays null, unlike with the
		/// parameterless constructor.
		/// </summary>
		public GameAchievementBase( int achievementId, int category, int achievementGroup, int requirement, 
			int prizeId, string name, string description )
		{
			this.AchievementId = achievementId;
			this.Category = category;
			this.AchievementGroup = achievementGroup;
			this.Requirement = requirement;
			this.PrizeId = prizeId;
			this.Name = name;
			this.Description = description;
		}
		#endregion

		#region Properties
		public int AchievementId { get; set; }

		public int Category { get; set; }

		public int AchievementGroup { get; set; }

		public int Requirement { get; set; }

		public int PrizeId { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
