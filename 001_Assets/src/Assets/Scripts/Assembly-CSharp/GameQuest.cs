/*
 * Quest definition with no extra behaviour. The full constructor passes all fifteen values,
 * including the next-quest link and the lock flag, straight to GameQuestBase.
 */
using JalraNix.Entities;

public class GameQuest : GameQuestBase
{
	public GameQuest()
	{
	}

	public GameQuest(int questId, int nextQuestId, int worldId, int taskId, int questType, int requiredLevel, int requiredMembership, int bonusPoints, int bonusUnits, int bonusCurrency, int maxTrials, int targetScore, string questCode, string questName, bool locked) : base(questId, nextQuestId, worldId, taskId, questType, requiredLevel, requiredMembership, bonusPoints, bonusUnits, bonusCurrency, maxTrials, targetScore, questCode, questName, locked)
	{
	}
}
