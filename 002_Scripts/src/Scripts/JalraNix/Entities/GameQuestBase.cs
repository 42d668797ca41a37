/*
 * Abstract quest record of fifteen values: ids for the quest, next quest, world and task; a type;
 * level and membership gates; bonus amounts; trial and score targets; a code; a name; and a lock
 * flag. All are unchecked read-write properties.
 */
namespace JalraNix.Entities
{
    public abstract class GameQuestBase
    {
        #region Constructors
        /// <summary>
        /// Unlike GameItemBase and GameLevelBase, every id here defaults to 0 rather than -1. The
        /// strings default to empty and Locked to false, so a default-built quest starts unlocked.
        /// </summary>
        public GameQuestBase()
        {
            QuestId = 0;
            NextQuestId = 0;
            WorldId = 0;
            TaskId = 0;
            QuestType = 0;
            RequiredLevel = 0;
            RequiredMembership = 0;
            BonusPoints = 0;
            BonusUnits = 0;
            BonusCurrency = 0;
            // MaxTrials and TargetScore both default to 0, and this class gives 0 no special
            // meaning.
            MaxTrials = 0;
            TargetScore = 0;
            QuestCode = string.Empty;
            QuestName = string.Empty;
            Locked = false;
        }

        /// <summary>
        /// Parameters follow the order the properties are declared. Twelve consecutive ints mean a
        /// misplaced argument still compiles, so named arguments are the safer way to call this.
        /// </summary>
        public GameQuestBase(int questId, int nextQuestId, int worldId, int taskId, int questType, int requiredLevel, int requiredMembership, int bonusPoints, int bonusUnits, int bonusCurrency,
                             int maxTrials, int targetScore, string questCode, string questName, bool locked)
        {
            QuestId = questId;
            NextQuestId = nextQuestId;
            WorldId = worldId;
            TaskId = taskId;
            QuestType = questType;
            RequiredLevel = requiredLevel;
            RequiredMembership = requiredMembership;
            BonusPoints = bonusPoints;
            BonusUnits = bonusUnits;
            BonusCurrency = bonusCurrency;
            MaxTrials = maxTrials;
            TargetScore = targetScore;
            QuestCode = questCode;
            QuestName = questName;
            Locked = locked;
        }
        #endregion


        #region Properties
        public int QuestId { get; set; }
        public int NextQuestId { get; set; }
        public int WorldId { get; set; }
        public int TaskId { get; set; } // Represents the game to launch
        public int QuestType { get; set; }
        public int RequiredLevel { get; set; }
        public int RequiredMembership { get; set; }
        public int BonusPoints { get; set; }
        public int BonusUnits { get; set; }
        public int BonusCurrency { get; set; }
        public int MaxTrials { get; set; }
        public int TargetScore { get; set; }
        public string QuestCode { get; set; }
        public string QuestName { get; set; }
        public bool Locked { get; set; }
        #endregion
    }
}
