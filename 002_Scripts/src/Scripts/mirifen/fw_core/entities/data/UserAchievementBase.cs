/*
 * Abstract record linking a user entry to an achievement id, with a status code and the date it
 * was achieved.
 */
using System;

namespace com.mirifen.fw.entities.data
{
	/// User Achievement
	public abstract class UserAchievementBase
	{
		#region Constructors
		public UserAchievementBase()
		{
			this.Id = 0;
			this.AchievementId = 0;
			this.Status = 0;
			// An unset achieved date equals DateTime.MinValue.
			this.AchievedDate = new DateTime();
		}

		public UserAchievementBase( int id, int achievementId, int status, DateTime achievedDate )
		{
			this.Id = id;
			this.AchievementId = achievementId;
			this.Status = status;
			this.AchievedDate = achievedDate;
		}
		#endregion

		#region Properties
		public int Id { get; set; }

		public int AchievementId { get; set; }

		public int Status { get; set; }

		public DateTime AchievedDate { get; set; }
		#endregion

		#region Methods
		#endregion

	}
}
