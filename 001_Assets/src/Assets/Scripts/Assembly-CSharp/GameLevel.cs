/*
 * Level definition that only forwards its five constructor arguments to GameLevelBase.
 */
using JalraNix.Entities;

public class GameLevel : GameLevelBase
{
	public GameLevel()
	{
	}

	public GameLevel(int levelId, int requiredPoints, int bonusUnits, int bonusCurrency, string levelName) : base(levelId, requiredPoints, bonusUnits, bonusCurrency, levelName)
	{
	}
}
