/*
 * Mutable holders for coordinates and bounds. The parameterless constructors set every value to
 * zero, and Axis3D reuses Axis2D's X and Y through base-constructor chaining. Bounds2D stores its
 * four edges as plain floats and does not check that they are in order.
 */
namespace JalraNix.Entities
{
    public class Axis2D
    {
        public Axis2D()
        {
            X = 0;
            Y = 0;
        }

        public Axis2D(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }
        public float Y { get; set; }
    }

    public class Axis3D : Axis2D
    {
        public Axis3D()
            : base()
        {
        }

        public Axis3D(float x, float y, float z)
            : base(x, y)
        {
            Z = z;
        }

        public float Z { get; set; }
    }

    public class Bounds2D
    {
        public Bounds2D()
        {
            Top = 0;
            Left = 0;
            Bottom = 0;
            Right = 0;
        }

        public Bounds2D(float top, float left, float bottom, float right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public float Top { get; set; }
        public float Left { get; set; }
        public float Bottom { get; set; }
        public float Right { get; set; }

        public override string ToString()
        {
            // Each float is formatted with the current culture. For example, Top=1.5, Left=0,
            // Bottom=3, Right=4 gives "(T=1.5,L=0,B=3,R=4)", but a culture that uses a decimal
            // comma prints "T=1,5".
            return "(T=" + Top.ToString() + ",L=" + Left.ToString() + ",B=" + Bottom.ToString() + ",R=" + Right.ToString() + ")";
        }
    }
}
