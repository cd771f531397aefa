namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// A 4-D vector of doubles (x, y, z and scale). Invalid (all NaN) marks a value not yet computed.
    /// </summary>
    public class Vector4D
    {
        public double X;
        public double Y;
        public double Z;
        public double W;

        public Vector4D(double x, double y, double z, double w)
        {
            X = x; Y = y; Z = z; W = w;
        }

        public static Vector4D Invalid
        {
            get { return new Vector4D(double.NaN, double.NaN, double.NaN, double.NaN); }
        }

        public bool IsInvalid
        {
            get { return double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z) || double.IsNaN(W); }
        }
    }
}
