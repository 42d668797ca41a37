/*
 * Abstract data holder that links an achievement id to a record id, a numeric status and the date
 * it was achieved, with no logic of its own.
 */
using System;

namespace JalraNix.Entities
{
    public abstract class UserAchievementBase
    {
        public UserAchievementBase()
        {
            Id = 0;
            AchievementId = 0;
            Status = 0;
            AchievedDate = default(DateTime);
        }

        public UserAchievementBase(int id, int achievementId, int status, DateTime achievedDate)
        {
            Id = id;
            AchievementId = achievementId;
            Status = status;
            AchievedDate = achievedDate;
        }

        public int Id { get; set; }
        public int AchievementId { get; set; }
        public int Status { get; set; }
        public DateTime AchievedDate { get; set; }
    }
}
