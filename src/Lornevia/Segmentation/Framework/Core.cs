namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// Constants shared by the framework.
    /// </summary>
    public class Core
    {
        /// <summary>
        /// Degrees to radians.
        /// </summary>
        public const double PI_OVER_180 = System.Math.PI / 180.0;
    }
}
