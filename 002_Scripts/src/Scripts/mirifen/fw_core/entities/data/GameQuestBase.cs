/*
 * Abstract record for a quest: its id and the id of the next quest, world and task ids, a type,
 * level and membership requirements, bonus amounts, a trial limit, a target score, code and name
 * strings, and a locked flag.
 */
namespace com.mirifen.fw.entities.data
{
	/// Game Quest
	public abstract class GameQuestBase
	{
		#region Constructors
		/// <summary>
		/// Every integer starts at 0, including NextQuestId; both strings start empty and Locked
		/// starts false.
		/// </summary>
		public GameQuestBase()
		{
			this.QuestId = 0;
			this.NextQuestId = 0;
			this.WorldId = 0;
			this.TaskId = 0;
			this.QuestType = 0;
			this.RequiredLevel = 0;
			this.RequiredMembership = 0;
			this.BonusPoints = 0;
			this.BonusUnits = 0;
			this.BonusCurrency = 0;
			this.MaxTrials = 0;
			this.TargetScore = 0;

			this.QuestCode = string.Empty;
			this.QuestName = string.Empty;

			this.Locked = false;
		}

		/// <summary>
		/// The fifteen arguments (twelve ints, two strings and a bool) follow the order in which
		/// the properties are declared, and values are stored unchecked.
		/// </summary>
		public GameQuestBase( int questId, int nextQuestId, int worldId, int taskId, int questType, int requiredLevel, int requiredMembership,
			int bonusPoints, int bonusUnits, int bonusCurrency, int maxTrials, int targetScore, string questCode, string questName, 
			bool locked )
		{
			this.QuestId = questId;
			this.NextQuestId = nextQuestId;
			this.WorldId = worldId;
			this.TaskId = taskId;
			this.QuestType = questType;
			this.RequiredLevel = requiredLevel;
			this.RequiredMembership = requiredMembership;
			this.BonusPoints = bonusPoints;
			this.BonusUnits = bonusUnits;
			this.BonusCurrency = bonusCurrency;
			this.MaxTrials = maxTrials;
			this.TargetScore = targetScore;

			this.QuestCode = questCode;
			this.QuestName = questName;

			this.Locked = locked;
		}
		#endregion

		#region Properties
		public int QuestId { get; set; }

		/// <summary>
		/// Holds another quest's id; nothing here checks that it names an existing quest or that it
		/// does not point back at this one.
		/// </summary>
		public int NextQuestId { get; set; }

		public int WorldId { get; set; }

		public int TaskId { get; set; }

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

		#region Methods
		#endregion
	}
}
