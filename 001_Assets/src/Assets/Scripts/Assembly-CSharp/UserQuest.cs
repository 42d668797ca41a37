/*
 * A player's progress on one quest; the constructor forwards the status, trials and scores to
 * UserQuestBase.
 */
using JalraNix.Entities;

public class UserQuest : UserQuestBase
{
	public UserQuest()
	{
	}

	public UserQuest(int questId, int worldId, int status, int trials, int score, int bestScore) : base(questId, worldId, status, trials, score, bestScore)
	{
	}
}
