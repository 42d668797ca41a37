/*
 * Abstract holder for an achievement's numeric ids, requirement, prize id and display text.
 * Because it is abstract, only a subclass can be created.
 */
namespace JalraNix.Entities
{
    public abstract class GameAchievementBase
    {
        #region Constructors
        /// <summary>
        /// Every number starts at 0 and both strings start empty. Name and Description are null
        /// only if a caller passes null to the full constructor or a setter.
        /// </summary>
        public GameAchievementBase()
        {
            AchievementId = 0;
            Category = 0;
            AchievementGroup = 0;
            Requirement = 0;
            PrizeId = 0;
            Name = string.Empty;
            Description = string.Empty;
        }

        public GameAchievementBase(int achievementId, int category, int achievementGroup, int requirement, int prizeId, string name, string description)
        {
            AchievementId = achievementId;
            Category = category;
            AchievementGroup = achievementGroup;
            Requirement = requirement;
            PrizeId = prizeId;
            Name = name;
            Description = description;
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
    }
}
