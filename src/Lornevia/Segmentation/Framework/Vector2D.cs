namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// A 2-D vector of doubles (a gradient, a direction, a blob centre).
    /// </summary>
    public class Vector2D
    {
        public double X;
        public double Y;

        public Vector2D(double x, double y)
        {
            X = x; Y = y;
        }
    }
}
