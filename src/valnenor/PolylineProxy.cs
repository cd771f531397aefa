/*
 * Polyline shape proxy; it passes "Polyline" to GeometricShapeProxy.
 */
namespace valnenor
{
    public class PolylineProxy : GeometricShapeProxy
    {
        public PolylineProxy() : base("Polyline")
        {
        }
    }
}
