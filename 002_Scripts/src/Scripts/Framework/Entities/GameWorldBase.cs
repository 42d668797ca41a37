/*
 * Holds the settings of one game world as plain settable properties: its id, the world, level and
 * membership it requires, the units, currency and code tied to unlocking it, display text and
 * image, and a locked flag. The class is abstract and adds no behaviour of its own.
 */
namespace JalraNix.Entities
{
    public abstract class GameWorldBase
    {
        public GameWorldBase()
        {
            // The parameterless constructor sets every string to empty rather than null and every
            // number to zero, so a fresh instance can be read without null checks.
            WorldId = 0;
            RequiredWorld = 0;
            RequiredLevel = 0;
            RequiredMembership = 0;
            UnlockUnits = 0;
            UnlockCurrency = 0;
            WorldName = string.Empty;
            Description = string.Empty;
            Thumbnail = string.Empty;
            UnlockCode = string.Empty;
            Locked = false;
        }

        /// <summary>
        /// Arguments are stored as passed, with no checks. unlockCode comes before worldName in
        /// this list, unlike the property order, so positional calls must follow the parameter
        /// order.
        /// </summary>
        public GameWorldBase(int worldId, int requiredWorld,
            int requiredLevel, int requiredMembership, 
            int unlockUnits, int unlockCurrency, 
            string unlockCode, string worldName, 
            string description, string thumbnail, bool locked)
        {
            WorldId = worldId;
            RequiredWorld = requiredWorld;
            RequiredLevel = requiredLevel;
            RequiredMembership = requiredMembership;
            UnlockUnits = unlockUnits;
            UnlockCurrency = unlockCurrency;
            WorldName = worldName;
            Description = description;
            Thumbnail = thumbnail;
            UnlockCode = unlockCode;
            Locked = locked;
        }

        public int WorldId { get; set; }
        public int RequiredWorld { get; set; }
        public int RequiredLevel { get; set; }
        public int RequiredMembership { get; set; }
        public int UnlockUnits { get; set; }
        public int UnlockCurrency { get; set; }
        public string WorldName { get; set; }
        public string Description { get; set; }
        public string Thumbnail { get; set; }
        public string UnlockCode { get; set; }
        public bool Locked { get; set; }
    }
}
