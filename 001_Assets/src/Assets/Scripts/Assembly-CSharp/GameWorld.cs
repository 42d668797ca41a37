/*
 * World definition that keeps every field, including unlock cost, code and lock flag, in
 * GameWorldBase; both constructors only forward their arguments.
 */
using JalraNix.Entities;

public class GameWorld : GameWorldBase
{
	public GameWorld()
	{
	}

	public GameWorld(int worldId, int requiredWorld, int requiredLevel, int requiredMembership, int unlockUnits, int unlockCurrency, string unlockCode, string worldName, string description, string thumbnail, bool locked) : base(worldId, requiredWorld, requiredLevel, requiredMembership, unlockUnits, unlockCurrency, unlockCode, worldName, description, thumbnail, locked)
	{
	}
}
