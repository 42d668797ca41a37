/*
 * Abstract level record holding an id, the required points, two bonus amounts and a name, all as
 * unchecked read-write properties.
 */
namespace JalraNix.Entities
{
    public abstract class GameLevelBase
    {
        #region Constructors
        public GameLevelBase()
        {
            // A default level gets id DEFAULT (-1) and uses 1, not 0, for required points and both
            // bonuses.
            LevelId = GameLevelBase.DEFAULT;
            RequiredPoints = 1;
            BonusUnits = 1;
            BonusCurrency = 1;
            LevelName = string.Empty;
        }

        public GameLevelBase(int levelId, int requiredPoints, int bonusUnits, int bonusCurrency, string levelName)
        {
            LevelId = levelId;
            RequiredPoints = requiredPoints;
            BonusUnits = bonusUnits;
            BonusCurrency = bonusCurrency;
            LevelName = levelName;
        }
        #endregion

        #region Properties
        public int LevelId { get; set; }
        public int RequiredPoints { get; set; }
        public int BonusUnits { get; set; }
        public int BonusCurrency { get; set; }
        public string LevelName { get; set; }
        #endregion


        public static int DEFAULT = -1;
    }
}
