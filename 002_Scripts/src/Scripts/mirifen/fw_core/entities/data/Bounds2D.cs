/*
 * Stores the four float edges of a rectangle and formats them as text; nothing checks that Top and
 * Bottom, or Left and Right, are in any order.
 */
namespace com.mirifen.fw.entities.data
{
	public class Bounds2D
	{
		#region Constructors
		public Bounds2D ()
		{
			this.Top = 0;
			this.Left = 0;
			this.Bottom = 0;
			this.Right = 0;
		}

		public Bounds2D( float top, float left, float bottom, float right )
		{
			this.Top = top;
			this.Left = left;
			this.Bottom = bottom;
			this.Right = right;
		}
		#endregion

		#region Properties
		public float Top { get; set; }

		public float Left { get; set; }

		public float Bottom { get; set; }

		public float Right { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// For edges 1, 2, 3 and 4 this gives "(T=1,L=2,B=3,R=4)"; the floats are formatted with
		/// the current culture's number format.
		/// </summary>
		public override string ToString ()
		{
			return "(T=" + this.Top + ",L=" + this.Left + ",B=" + this.Bottom + ",R=" + this.Right + ")";
		}
		#endregion
	}
}
