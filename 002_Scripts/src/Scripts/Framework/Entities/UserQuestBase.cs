/*
 * Abstract data holder for a player's progress on one quest in one world: a numeric status, the
 * number of trials, the current score and the best score.
 */
namespace JalraNix.Entities
{
    public abstract class UserQuestBase
    {
        public UserQuestBase()
        {
            QuestId = 0;
            WorldId = 0;
            Status = 0;
            Trials = 0;
            Score = 0;
            BestScore = 0;
        }

        /// <summary>
        /// Score and BestScore are stored independently, and nothing here keeps BestScore at or
        /// above Score.
        /// </summary>
        public UserQuestBase(int questId, int worldId, int status, int trials, int score, int bestScore)
        {
            QuestId = questId;
            WorldId = worldId;
            Status = status;
            Trials = trials;
            Score = score;
            BestScore = bestScore;
        }

        public int QuestId { get; set; }
        public int WorldId { get; set; }
        public int Status { get; set; }
        public int Trials { get; set; }
        public int Score { get; set; }
        public int BestScore { get; set; }
    }
}
