/*
 * Multi-point shape proxy; it passes "MultiPoint" to GeometricShapeProxy.
 */
namespace valnenor
{
    public class MultiPointProxy : GeometricShapeProxy
    {
        public MultiPointProxy() : base("MultiPoint")
        {
        }
    }
}
