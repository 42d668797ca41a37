/*
 * Integer role codes with values 0 to 3.
 */
namespace com.mirifen.fw.entities.data.statics
{
	public class ObjectRole
	{
		#region Static
		public const int NONE = 0;
		public const int HERO = 1;
		public const int CIVILIAN = 2;
		public const int MERCENARY = 3;
		/// <summary>
		/// VILLAIN equals CIVILIAN (2) and BOSS equals MERCENARY (3), so each pair compares equal.
		/// </summary>
		public const int VILLAIN = CIVILIAN;
		public const int BOSS = MERCENARY;
		#endregion
	}
}
