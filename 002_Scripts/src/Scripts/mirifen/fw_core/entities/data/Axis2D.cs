/*
 * Holds a mutable pair of float coordinates, X and Y, with no behaviour beyond storing them.
 */
namespace com.mirifen.fw.entities.data
{
	public class Axis2D
	{
		#region Constructors
		/// <summary>
		/// Starts at the origin (0, 0).
		/// </summary>
		public Axis2D ()
		{
			this.X = 0f;
			this.Y = 0f;
		}

		public Axis2D( float x, float y )
		{
			this.X = x;
			this.Y = y;
		}
		#endregion

		#region Properties
		public float X { get; set; }

		public float Y { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
