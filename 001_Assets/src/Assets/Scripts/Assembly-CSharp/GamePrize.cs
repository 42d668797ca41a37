/*
 * Prize record that only forwards its constructor arguments to GamePrizeBase unchanged.
 */
using JalraNix.Entities;

public class GamePrize : GamePrizeBase
{
	public GamePrize()
	{
	}

	public GamePrize(int prizeId, int bonusItemId, int bonusUnits, int bonusCurrency, string name) : base(prizeId, bonusItemId, bonusUnits, bonusCurrency, name)
	{
	}
}
