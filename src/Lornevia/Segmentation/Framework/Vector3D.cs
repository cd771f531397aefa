namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// A 3-D vector of doubles. Invalid (all NaN) marks a value not yet computed.
    /// </summary>
    public class Vector3D
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }

        /// <summary>
        /// A vector whose components are NaN; a new instance each time, so that it can't be changed for others.
        /// </summary>
        public static Vector3D Invalid
        {
            get { return new Vector3D(double.NaN, double.NaN, double.NaN); }
        }

        public bool IsInvalid
        {
            get { return double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z); }
        }

        /// <summary>
        /// Scales the vector to unit length; a zero vector stays zero.
        /// </summary>
        public void Normalize()
        {
            double length = System.Math.Sqrt(X * X + Y * Y + Z * Z);
            if (length > 0)
            {
                X /= length; Y /= length; Z /= length;
            }
        }

        public static double Dot(Vector3D a, Vector3D b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3D Cross(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
    }
}
