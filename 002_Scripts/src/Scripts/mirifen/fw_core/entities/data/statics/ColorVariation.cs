/*
 * Integer codes naming colours, grouped as neutrals 0 to 5, reds and purples 6 to 11, greens to
 * golds 12 to 17, and blues 18 to 20.
 */
namespace com.mirifen.fw.entities.data.statics
{
	public class ColorVariation
	{
		#region Static
		public const int CLEAR = 0;
		public const int BLACK = 1;
		public const int BROWN = 2;
		public const int SILVER = 3;
		public const int GRAY = 4;
		public const int WHITE = 5;

		public const int MAROON = 6;
		public const int RED = 7;
		public const int INDIGO = 8;
		public const int PURPLE = 9;
		public const int MAGENTA = 10;
		public const int PINK = 11;

		public const int GREEN = 12;
		public const int LIME = 13;
		public const int OLIVE = 14;
		public const int YELLOW = 15;
		public const int ORANGE = 16;
		public const int GOLD = 17;

		public const int BLUE = 18;
		public const int TEAL = 19;
		public const int CYAN = 20;

		/// <summary>
		/// NONE is 99, outside the 0 to 20 run, so it cannot clash with any colour and stays
		/// distinct from CLEAR (0).
		/// </summary>
		public const int NONE = 99;
		#endregion
	}
}
