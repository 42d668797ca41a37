/*
 * Achievement record that adds nothing to GameAchievementBase; both constructors only pass their
 * arguments through, in order.
 */
using JalraNix.Entities;

public class GameAchievement : GameAchievementBase
{
	public GameAchievement()
	{
	}

	public GameAchievement(int achievementId, int category, int achievementGroup, int requirement, int prizeId, string name, string description) : base(achievementId, category, achievementGroup, requirement, prizeId, name, description)
	{
	}
}
