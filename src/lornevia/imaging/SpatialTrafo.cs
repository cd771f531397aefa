/*
 * Pushes flip and rotation values from the host data set into viewer proxies, each cast to
 * GeometricTransformer. attributeTags tells the framework which three tags to route here, and
 * updateAspect switches on the tag it receives. Values are always read from host(), not from the
 * proxy argument, which is only null-checked.
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
namespace lornevia.imaging
{
    /// <summary>
    /// Applies horizontal flip and rotation settings to every open viewer.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(32)]
    public class SpatialTrafo : GeometricTransformationAspect
    {
        /// <summary>
        /// These tags must match the case labels in updateAspect, because the switch has no default
        /// and any other tag is ignored.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(24)]
        public static readonly int[] m_tags = new int[] { 7340097, 7340098, 537350292 };

        public SpatialTrafo(DataSet host, ContextAspectFactory factory)
            : base(host, factory)
        {
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int[] attributeTags()
        {
            return m_tags;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void updateAspect(DataSet proxy, int tag, Proxy[] pxs)
        {
            // A null data set, a null proxy array or an empty array makes the call do nothing.
            if (proxy == null || pxs == null || pxs.Length == 0)
            {
            }
            else
            {
                switch (tag)
                {
                    case 7340097:
                        // A missing value defaults to "N"; any value starting with Y in any case,
                        // such as "yes", turns the flip on.
                        string flipValue = com.ms.vjsharp.lang.StringImpl.toUpperCase(base.host().getStringAt(tag, 0, "N"));
                        bool flip = com.ms.vjsharp.lang.StringImpl.startsWith(flipValue, "Y");
                        for (int i = 0; i < pxs.Length; i++)
                        {
                            // Null entries are skipped so the remaining proxies are still updated.
                            if (pxs[i] == null)
                            {
                                continue;
                            }

                            // This cast throws if a proxy is not a GeometricTransformer, the type
                            // named by transformer() in the base class.
                            GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                            transformer.setHorizontalFlip(flip);
                        }

                        break;
                    case 7340098:
                        // A missing angle defaults to 0, which passes the right-angle check, so
                        // the viewers are set to ZeroDegrees rather than left unchanged.
                        int angle = base.host().getIntAt(tag, 0, 0);
                        // Only right angles are applied; any other stored angle leaves the
                        // viewers' rotation unchanged.
                        if (angle == 0 || angle == 90 || angle == 180 || angle == 270)
                        {
                            // For example, 180 maps to OneHundredEightyDegrees; only 270 reaches
                            // the last branch, because the check above allows just four values.
                            GeometricTransformer.Turn turn = ((angle == 0) ? GeometricTransformer.Turn.ZeroDegrees : ((angle == 90) ? GeometricTransformer.Turn.NinetyDegrees : ((angle == 180) ? GeometricTransformer.Turn.OneHundredEightyDegrees : GeometricTransformer.Turn.TwoHundredSeventyDegrees)));
                            for (int i = 0; i < pxs.Length; i++)
                            {
                                if (pxs[i] == null)
                                {
                                    continue;
                                }

                                GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                                // The turn is computed once before the loop, so every proxy gets
                                // the same one.
                                transformer.rotate(turn);
                            }
                        }

                        break;
                    case 537350292:
                        // Missing components default to 0.0; the three values are handed to rotate
                        // as they stand, in stored order.
                        double first = base.host().getDoubleAt(tag, 0, 0.0);
                        // Index 1 and index 2 are read separately, so a value with fewer
                        // components still yields 0.0 for the missing ones.
                        double second = base.host().getDoubleAt(tag, 1, 0.0);
                        double third = base.host().getDoubleAt(tag, 2, 0.0);
                        for (int i = 0; i < pxs.Length; i++)
                        {
                            if (pxs[i] == null)
                            {
                                continue;
                            }

                            GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                            transformer.rotate(first, second, third);
                        }

                        break;
                }
            }
        }
    }
}
