using com.mirifen.fw.entities.data.serialization;

namespace com.mirifen.fw.entities
{
	/// <summary>
	/// Holds an actor's stats and writes them into a CTObject under the fixed PROF_ keys.
	/// </summary>
	public abstract class BaseObjectProfile
	{
		#region Object profile keys
		/// <summary>
		/// These strings are the stored keys. Changing one means data written under the old key can
		/// no longer be read by that name.
		/// </summary>
		public const string PROF_ACTOR_ID = "PROF_AID";
		public const string PROF_NAME = "PROF_NAM";
		public const string PROF_DESCRIPTION = "PROF_DES";
		public const string PROF_CATEGORY = "PROF_CAT";
		public const string PROF_ROLE = "PROF_ROL";
		public const string PROF_VARIATION = "PROF_VAR";
		public const string PROF_EXP_LEVEL = "PROF_EXL";
		public const string PROF_EXP_VALUE = "PROF_EXV";
		public const string PROF_LIFE = "PROF_LFV";
		public const string PROF_LIFE_MAX = "PROF_LFM";
		public const string PROF_ENERGY = "PROF_EGV";
		public const string PROF_ENERGY_MAX = "PROF_EGM";
		public const string PROF_HP = "PROF_HPV";
		public const string PROF_HP_MAX = "PROF_HPM";
		public const string PROF_DPH = "PROF_DPH";
		public const string PROF_DPS = "PROF_DPS";
		#endregion

		#region Constructors
		public BaseObjectProfile()
		{
			// DEFAULT is a mutable static rather than a const, so this reads whatever value it
			// holds at construction time.
			ActorId = DEFAULT;
			Name = string.Empty;
			Description = string.Empty;
			Category = 0;
			Role = 0;
			Variation = 0;
			ExpLevel = 0;
			ExpValue = 0;
			Life = 0;
			LifeMax = 0;
			Energy = 0;
			EnergyMax = 0;
			HP = 0;
			HPMax = 0;
			DamagePerHit = 0;
			DamagePerSec = 0;
		}

		/// <summary>
		/// Arguments are stored as given, with no checks that Life stays within LifeMax or HP
		/// within HPMax.
		/// </summary>
		public BaseObjectProfile(int actorId, string name, string description,
			int category, int role, int variation, int expLevel, int expValue,
			int life, int lifeMax, int energy, int energyMax, float hp, float hpMax,
			float damagePerHit, float damagePerSec)
		{
			ActorId = actorId;
			Name = name;
			Description = description;
			Category = category;
			Role = role;
			Variation = variation;
			ExpLevel = expLevel;
			ExpValue = expValue;
			Life = life;
			LifeMax = lifeMax;
			Energy = energy;
			EnergyMax = energyMax;
			HP = hp;
			HPMax = hpMax;
			DamagePerHit = damagePerHit;
			DamagePerSec = damagePerSec;
		}
		#endregion

		#region Static
		/// <summary>
		/// Default Identifier
		/// </summary>
		public static int DEFAULT = -1;
		#endregion

		#region Properties
		/// <summary>
		/// The Actor Catalog Identifier
		/// </summary>
		/// <value>The identifier.</value>
		public int ActorId { get; set; }

		/// <summary>
		/// The Actor name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }

		/// <summary>
		/// The Actor description.
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; set; }

		/// <summary>
		/// The Actor category.
		/// </summary>
		/// <value>The category.</value>
		public int Category { get; set; }

		/// <summary>
		/// The Actor role.
		/// </summary>
		/// <value>The role.</value>
		public int Role { get; set; }

		/// <summary>
		/// The Actor variation.
		/// </summary>
		/// <value>The variation.</value>
		public int Variation { get; set; }

		/// <summary>
		/// The Actor experience level.
		/// </summary>
		/// <value>The level.</value>
		public int ExpLevel { get; set; }

		/// <summary>
		/// The Actor experience value.
		/// </summary>
		/// <value>The value.</value>
		public int ExpValue { get; set; }

		/// <summary>
		/// The Actor live value
		/// </summary>
		/// <value>The life.</value>
		public int Life { get; set; }

		/// <summary>
		/// The Actor maximum life value
		/// </summary>
		/// <value>The life max.</value>
		public int LifeMax { get; set; }

		/// <summary>
		/// The Actor current energy level
		/// </summary>
		/// <value>The energy.</value>
		public int Energy { get; set; }

		/// <summary>
		/// The Actor maximum energy level.
		/// </summary>
		/// <value>The energy max.</value>
		public int EnergyMax { get; set; }

		/// <summary>
		/// The Actor current health.
		/// </summary>
		/// <value>The hp.</value>
		public float HP { get; set; }

		/// <summary>
		/// The Actor maximum health value
		/// </summary>
		/// <value>The hp max.</value>
		public float HPMax { get; set; }

		/// <summary>
		/// The Actor damage done per hit
		/// </summary>
		/// <value>The damage per hit.</value>
		public float DamagePerHit { get; set; }

		/// <summary>
		/// The Actor damage done per second
		/// </summary>
		/// <value>The damage per sec.</value>
		public float DamagePerSec { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Serialize to the specified profile object.
		/// </summary>
		/// <param name="objProfile">Profile object.</param>
		public virtual void Serialize( CTObject objProfile )
		{
			// Put adds a missing key or overwrites an existing one, so serializing twice into the
			// same object leaves the latest values.
			objProfile.PutInt( PROF_ACTOR_ID, ActorId );
			objProfile.PutString( PROF_NAME, Name );
			objProfile.PutString( PROF_DESCRIPTION, Description );
			objProfile.PutInt( PROF_CATEGORY, Category );
			objProfile.PutInt( PROF_ROLE, Role );
			objProfile.PutInt( PROF_VARIATION, Variation );
			objProfile.PutInt( PROF_EXP_LEVEL, ExpLevel );
			objProfile.PutInt( PROF_EXP_VALUE, ExpValue );
			objProfile.PutInt( PROF_LIFE, Life );
			objProfile.PutInt( PROF_LIFE_MAX, LifeMax );
			objProfile.PutInt( PROF_ENERGY, Energy );
			objProfile.PutInt( PROF_ENERGY_MAX, EnergyMax );
			// HP, HPMax, DPH and DPS go to the float store, so they must be read back with
			// GetFloat; GetInt on these keys returns 0.
			objProfile.PutFloat( PROF_HP, HP );
			objProfile.PutFloat( PROF_HP_MAX, HPMax );
			objProfile.PutFloat( PROF_DPH, DamagePerHit );
			objProfile.PutFloat( PROF_DPS, DamagePerSec ); 
		}

		/// <summary>
		/// Saves to player prefs.
		/// </summary>
		public virtual void SaveToPrefs()
		{
		}

		/// <summary>
		/// Loads from player prefs.
		/// </summary>
		public virtual void LoadFromPrefs()
		{
		}

		/// <summary>
		/// Clears the stored player prefs.
		/// </summary>
		public virtual void ClearPrefs()
		{
		}
		#endregion
	}
}
