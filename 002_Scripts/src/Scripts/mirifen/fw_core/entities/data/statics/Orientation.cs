/*
 * Integer orientation codes: DEFAULT is 0, then vertical, horizontal and diagonal are 1 to 3.
 */
namespace com.mirifen.fw.entities.data.statics
{
	public class Orientation
	{
		#region Orientations
		public const int DEFAULT = 0;
		public const int VERTICAL = 1;
		public const int HORIZONTAL = 2;
		public const int DIAGONAL = 3;
		#endregion
	}
}
