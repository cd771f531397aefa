/*
 * Ellipse shape proxy; it passes the fixed name "Ellipse" to GeometricShapeProxy.
 */
namespace valnenor
{
    public class EllipseProxy : GeometricShapeProxy
    {
        public EllipseProxy() : base("Ellipse")
        {
        }
    }
}
