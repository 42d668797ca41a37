/*
 * Integer codes that classify scene objects, from NONE (0) to ENVIRONMENT (11).
 */
namespace com.mirifen.fw.entities.data.statics
{
	public class ObjectCategory
	{
		#region Static
		public const int NONE = 0;
        public const int LOCAL_PLAYER = 1;
		public const int REMOTE_PLAYER = 2;
		public const int NPC = 3;
		public const int ENEMY = 4;
		public const int STRUCTURE = 5;
		public const int PROPS = 6;
		public const int TRIGGER = 7;
		public const int PARTICLE_FX = 8;
		public const int UI_ELEMENT = 9;
		public const int TERRAIN = 10;
		public const int ENVIRONMENT = 11;
		/// <summary>
		/// CORE is an alias of ENVIRONMENT, so both equal 11 and cannot be told apart by value.
		/// </summary>
		public const int CORE = ENVIRONMENT;
		#endregion
	}
}
