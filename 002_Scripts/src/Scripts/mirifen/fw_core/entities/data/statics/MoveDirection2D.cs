/*
 * Integer codes for eight movement directions, 1 to 8, with DEFAULT as 0.
 */
namespace com.mirifen.fw.entities.data.statics
{
	public class MoveDirection2D
	{
		#region Directions
		public const int DEFAULT = 0;
		public const int UP = 1;
		public const int DOWN = 2;
		public const int LEFT = 3;
		public const int RIGHT = 4;
		/// <summary>
		/// The four diagonals take codes 5 to 8.
		/// </summary>
		public const int UP_LEFT = 5;
		public const int UP_RIGHT = 6;
		public const int DOWN_LEFT = 7;
		public const int DOWN_RIGHT = 8;
		#endregion
	}
}
