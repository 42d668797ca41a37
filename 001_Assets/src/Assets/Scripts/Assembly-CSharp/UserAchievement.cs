/*
 * A player's achievement entry; the constructor only forwards its four values to
 * UserAchievementBase.
 */
using JalraNix.Entities;
using System;

public class UserAchievement : UserAchievementBase
{
	public UserAchievement()
	{
	}

	public UserAchievement(int id, int achievementId, int status, DateTime achievedDate) : base(id, achievementId, status, achievedDate)
	{
	}
}
