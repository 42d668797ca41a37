/*
 * Extends the two-coordinate point with a mutable Z, giving three float coordinates.
 */
namespace com.mirifen.fw.entities.data
{
	public class Axis3D : Axis2D
	{
		#region Constructors
		/// <summary>
		/// The base constructor zeroes X and Y, and Z keeps its float default of 0.
		/// </summary>
		public Axis3D ()
		{
		}

		public Axis3D( float x, float y, float z ):base( x, y )
		{
			this.Z = z;
		}
		#endregion

		#region Properties
		public float Z { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
