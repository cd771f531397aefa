/*
 * Maps the displayed-area attributes of a host data set onto each GeometricTransformer proxy
 * passed in. update walks a StateChangeEvent and sends each changed attribute tag to updateAspect,
 * except the four corner tags. It also forwards aspect changes raised under this aspect's own
 * factory. Changes to the corner tags are only noted during the walk and pushed once the walk
 * ends. updateAspect reads the current value of one tag from base.host(), turns stored names into
 * transformer policies, and calls the matching setter on every non-null proxy. The static corner
 * helpers split a Point2D into a whole-pixel tag and an offset tag and join them back, writing
 * inside beginUpdate/endUpdate so the two halves change together.
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using System;
namespace lornevia.imaging
{
    /// <summary>
    /// Maps stored displayed-area attributes onto GeometricTransformer calls for every open viewer.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(32)]
    public class DisplayedArea : GeometricTransformationAspect
    {
        /// <summary>
        /// The nine tags are exactly the cases of updateAspect, one entry per case label, so a tag
        /// added to one place needs adding to the other.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(24)]
        public static readonly int[] m_tags = new int[] { 7340288, 7340289, 7340290, 7340291, 7340115, 537350291, 7340114, 537350290, 536940607 };

        /// <summary>
        /// These six names are not used by updateAspect, which compares against string literals of
        /// the same text, so editing a constant here does not change what is matched.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const string SCALE_TO_FIT = "SCALE TO FIT";

        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const string TRUE_SIZE = "TRUE SIZE";

        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const string MAGNIFY = "MAGNIFY";

        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const string REPLICATE = "REPLICATE";

        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const string INTERPOLATE = "INTERPOLATE";

        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const string BI_CUBIC = "BI_CUBIC";

        /// <summary>
        /// Adds no state of its own; every value the methods below read comes through base.host().
        /// </summary>
        public DisplayedArea(DataSet host, ContextAspectFactory factory)
            : base(host, factory)
        {
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int[] attributeTags()
        {
            // Returns the shared static array itself, so writing into the result changes the tag
            // list for every instance.
            return m_tags;
        }

        /// <summary>
        /// Every proxy slot is cast to GeometricTransformer; an event with no changes still reaches
        /// updated().
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void update(StateChangeEvent @event, Proxy[] pxs)
        {
            // A null event, null proxy array or empty proxy array does nothing, and updated() is
            // then not called either.
            if (@event == null || pxs == null || pxs.Length == 0)
            {
            }
            else
            {
                // Set while scanning and acted on only after the scan, so a corner changed several
                // times in one event is pushed once.
                bool topLeftChanged = false;
                bool bottomRightChanged = false;
                // Corner changes are only collected while scanning the event, so that a change to
                // both corners ends in one setCorners call instead of two separate updates.
                for (int i = 0; i < @event.size(); i++)
                {
                    // Changes that are neither attribute nor aspect changes are skipped without
                    // effect.
                    StateChange change = @event.get(i);
                    if (change is AttributeStateChange)
                    {
                        AttributeStateChange attributeChange = ((AttributeStateChange)change);
                        // A corner is stored as an integer pixel tag plus a separate offset tag; a
                        // change to either of the pair marks that corner as changed.
                        int changedTag = attributeChange.tag();
                        switch (changedTag)
                        {
                            case 7340114:
                            case 537350290:
                                topLeftChanged = true;
                                break;
                            case 7340115:
                            case 537350291:
                                bottomRightChanged = true;
                                break;
                            default:
                                // Non-corner tags are applied one by one as they are met, so a tag
                                // that appears twice in the event is pushed twice.
                                updateAspect(sentry().origin(), changedTag, pxs);
                                break;
                        }
                    }
                    else if (change is AspectStateChange)
                    {
                        AspectStateChange aspectChange = ((AspectStateChange)change);
                        // Aspect changes raised by another factory's context are skipped; only
                        // this aspect's own context is applied.
                        if (aspectChange.context() != this.factory())
                        {
                            continue;
                        }

                        updateAspect(sentry().origin(), aspectChange.tag(), pxs);
                    }
                }

                // When both corners changed they are set together, so the viewer never sees a new
                // top-left paired with a stale bottom-right.
                if (topLeftChanged && bottomRightChanged)
                {
                    // Both corners are read back from the host after the scan, so the viewers get
                    // the data set's present values, not the values carried in the individual
                    // changes.
                    java.awt.geom.Point2D topLeft = this.getTLHC();
                    java.awt.geom.Point2D bottomRight = this.getBRHC();
                    for (int i = 0; i < pxs.Length; i++)
                    {
                        if (pxs[i] == null)
                        {
                            continue;
                        }

                        GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                        transformer.setCorners(topLeft, bottomRight);
                    }
                }
                else if (bottomRightChanged)
                {
                    java.awt.geom.Point2D bottomRight = this.getBRHC();
                    for (int i = 0; i < pxs.Length; i++)
                    {
                        if (pxs[i] == null)
                        {
                            continue;
                        }

                        GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                        transformer.setBottomRightHandCorner(bottomRight);
                    }
                }
                else if (topLeftChanged)
                {
                    java.awt.geom.Point2D topLeft = this.getTLHC();
                    for (int i = 0; i < pxs.Length; i++)
                    {
                        if (pxs[i] == null)
                        {
                            continue;
                        }

                        GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                        transformer.setTopLeftHandCorner(topLeft);
                    }
                }

                // Runs once after the whole event, whether or not any tag was recognised.
                this.updated();
            }
        }

        /// <summary>
        /// Tags not handled below are ignored. Each case does nothing when the host lacks the tag,
        /// and null proxy slots are skipped.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void updateAspect(DataSet origin, int tag, Proxy[] pxs)
        {
            // Starts true and is cleared only inside the two name-matching cases; only one case
            // runs per call, so a false set in one case never reaches another.
            bool known = true;
            switch (tag)
            {
                case 7340288:
                    if (base.host().contains(tag))
                    {
                        // The first value of the tag, read only after contains(tag) holds, and
                        // cast to string.
                        string policyName = ((string)base.host().getAt(tag, 0, ""));
                        // Unrecognised policy names leave the viewers unchanged rather than
                        // falling back to this default; the match ignores case.
                        GeometricTransformer.Policy policy = GeometricTransformer.Policy.ScaleToFit;
                        // Example: a stored "true size" selects TrueSize because the match ignores
                        // case, while "TRUE_SIZE" with an underscore matches nothing and sets
                        // known to false.
                        if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policyName, "SCALE TO FIT"))
                        {
                            policy = GeometricTransformer.Policy.ScaleToFit;
                        }
                        else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policyName, "TRUE SIZE"))
                        {
                            policy = GeometricTransformer.Policy.TrueSize;
                        }
                        else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policyName, "MAGNIFY"))
                        {
                            policy = GeometricTransformer.Policy.Magnify;
                        }
                        else
                        {
                            known = false;
                        }

                        if (known)
                        {
                            for (int i = 0; i < pxs.Length; i++)
                            {
                                if (pxs[i] == null)
                                {
                                    continue;
                                }

                                GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                                transformer.setDisplayedAreaPolicy(policy);
                            }
                        }
                    }

                    break;
                case 7340289:
                    if (base.host().contains(tag))
                    {
                        // Spacing is stored row first, column second, so index 1 is passed as the
                        // horizontal value; fewer than two values are ignored.
                        double[] spacing = ((double[])base.host().get(tag).toArray());
                        if (spacing.Length <= 1)
                        {
                            break;
                        }

                        for (int i = 0; i < pxs.Length; i++)
                        {
                            if (pxs[i] == null)
                            {
                                continue;
                            }

                            GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                            // Example: stored spacing {0.5, 0.25} calls setPixelSpacing(0.25f,
                            // 0.5f).
                            transformer.setPixelSpacing(((float)spacing[1]), ((float)spacing[0]));
                        }
                    }

                    break;
                case 7340290:
                    if (base.host().contains(tag))
                    {
                        // Also stored in vertical, horizontal order, so the Dimension gets index 1
                        // as its width; unlike spacing, this array's length is not checked.
                        int[] ratio = ((int[])base.host().get(7340290).toArray());
                        for (int i = 0; i < pxs.Length; i++)
                        {
                            if (pxs[i] == null)
                            {
                                continue;
                            }

                            GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                            // Example: a stored ratio {4, 3} becomes Dimension(3, 4), width 3 and
                            // height 4.
                            transformer.setPixelAspectRatio(new java.awt.Dimension(ratio[1], ratio[0]));
                        }
                    }

                    break;
                case 7340291:
                    if (base.host().contains(tag))
                    {
                        // Only the first value is used, and it is narrowed from double to float
                        // before being handed on.
                        float magnification = ((float)base.host().getDoubleAt(7340291, 0));
                        for (int i = 0; i < pxs.Length; i++)
                        {
                            if (pxs[i] == null)
                            {
                                continue;
                            }

                            GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                            transformer.setPixelMagnificationRatio(magnification);
                        }
                    }

                    break;
                case 7340115:
                case 537350291:
                    // Only the changed tag must be present; getBRHC rebuilds the corner from both
                    // tags of the pair, counting a missing one as 0.
                    if (base.host().contains(tag))
                    {
                        java.awt.geom.Point2D bottomRight = this.getBRHC();
                        for (int i = 0; i < pxs.Length; i++)
                        {
                            if (pxs[i] == null)
                            {
                                continue;
                            }

                            GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                            transformer.setBottomRightHandCorner(bottomRight);
                        }
                    }

                    break;
                case 7340114:
                case 537350290:
                    // As with the bottom-right pair, either the pixel tag or the offset tag leads
                    // to the whole corner being rebuilt and set.
                    if (base.host().contains(tag))
                    {
                        java.awt.geom.Point2D topLeft = this.getTLHC();
                        for (int i = 0; i < pxs.Length; i++)
                        {
                            if (pxs[i] == null)
                            {
                                continue;
                            }

                            GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                            transformer.setTopLeftHandCorner(topLeft);
                        }
                    }

                    break;
                case 536940607:
                    if (base.host().contains(tag))
                    {
                        // Read like the zoom policy name: the first value as a string, reached
                        // only when the host holds the tag.
                        string interpolationName = ((string)base.host().getAt(tag, 0, ""));
                        // As with the zoom policy, an unknown name leaves interpolation untouched;
                        // "INTERPOLATE" selects bilinear.
                        GeometricTransformer.InterpolationPolicy interpolation = GeometricTransformer.InterpolationPolicy.Replicate;
                        // Sets known afresh so this case stands on its own, whatever value known
                        // had on entry.
                        known = true;
                        if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(interpolationName, "REPLICATE"))
                        {
                            interpolation = GeometricTransformer.InterpolationPolicy.Replicate;
                        }
                        else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(interpolationName, "INTERPOLATE"))
                        {
                            interpolation = GeometricTransformer.InterpolationPolicy.Bilinear;
                        }
                        else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(interpolationName, "BI_CUBIC"))
                        {
                            interpolation = GeometricTransformer.InterpolationPolicy.Bicubic;
                        }
                        else
                        {
                            known = false;
                        }

                        if (known)
                        {
                            for (int i = 0; i < pxs.Length; i++)
                            {
                                if (pxs[i] == null)
                                {
                                    continue;
                                }

                                GeometricTransformer transformer = ((GeometricTransformer)pxs[i]);
                                transformer.setInterpolation(interpolation);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Rebuilds a corner from the whole-pixel tag plus the fractional offset tag; a missing
        /// value counts as 0. Example: pixel (10, 20) with offset (0.25, 0.5) gives (10.25, 20.5).
        /// </summary>
        private static java.awt.geom.Point2D getCorner(DataSet da, int cornerTag, int offsetTag)
        {
            // Index 0 is x and index 1 is y in both tags, the same layout setCorner writes, so a
            // point stored by setCorner and read back here returns the same coordinates for values
            // within int range.
            double x = da.getIntAt(cornerTag, 0, 0) + da.getDoubleAt(offsetTag, 0, 0.0);
            double y = da.getIntAt(cornerTag, 1, 0) + da.getDoubleAt(offsetTag, 1, 0.0);
            return new java.awt.geom.Point2D.Double(x, y);
        }

        private static void setCorner(DataSet da, java.awt.geom.Point2D corner, int cornerTag, int offsetTag)
        {
            // Floor, not truncation, so negative coordinates keep a non-negative offset: -2.25
            // stores pixel -3 and offset 0.75.
            int x = com.ms.vjsharp.util.Utilities.doubleToInt(java.lang.Math.floor(corner.getX()));
            int y = com.ms.vjsharp.util.Utilities.doubleToInt(java.lang.Math.floor(corner.getY()));
            // The offset is the fractional remainder after flooring, from 0 up to but not
            // including 1; example: 10.25 stores pixel 10 and offset 0.25.
            double xOffset = corner.getX() - x;
            double yOffset = corner.getY() - y;
            // The four writes are grouped in one update so listeners never see a pixel value
            // without its matching offset.
            da.beginUpdate();
            da.setAt(cornerTag, 0, x);
            da.setAt(offsetTag, 0, xOffset);
            da.setAt(cornerTag, 1, y);
            da.setAt(offsetTag, 1, yOffset);
            // Closes the update opened above; if an exception occurs between the two calls, this
            // line is never reached.
            da.endUpdate();
        }

        public static java.awt.geom.Point2D getTLHC(DataSet da)
        {
            // The top-left pair: whole-pixel tag first, offset tag second, the same pair update
            // watches for topLeftChanged.
            return DisplayedArea.getCorner(da, 7340114, 537350290);
        }

        public static void setTLHC(DataSet da, java.awt.geom.Point2D corner)
        {
            DisplayedArea.setCorner(da, corner, 7340114, 537350290);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual java.awt.geom.Point2D getTLHC()
        {
            // The instance forms act on the host data set through the static helpers, so they
            // share the same tag pairs and rounding.
            return DisplayedArea.getTLHC(base.host());
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void setTLHC(java.awt.geom.Point2D corner)
        {
            DisplayedArea.setTLHC(base.host(), corner);
        }

        public static java.awt.geom.Point2D getBRHC(DataSet da)
        {
            // The bottom-right pair, matching the tags update watches for bottomRightChanged.
            return DisplayedArea.getCorner(da, 7340115, 537350291);
        }

        public static void setBRHC(DataSet da, java.awt.geom.Point2D corner)
        {
            DisplayedArea.setCorner(da, corner, 7340115, 537350291);
        }

        /// <summary>
        /// The outer update wraps both corner writes, which nest their own updates, so both corners
        /// are applied as one change.
        /// </summary>
        public static void setCorners(DataSet da, java.awt.geom.Point2D tlhc, java.awt.geom.Point2D brhc)
        {
            da.beginUpdate();
            DisplayedArea.setTLHC(da, tlhc);
            DisplayedArea.setBRHC(da, brhc);
            da.endUpdate();
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual java.awt.geom.Point2D getBRHC()
        {
            // Reads the corner fresh from the host on each call; no corner value is cached in this
            // class.
            return DisplayedArea.getBRHC(base.host());
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void setBRHC(java.awt.geom.Point2D corner)
        {
            // Writes through setCorner, so listeners on the host see this corner as one grouped
            // update.
            DisplayedArea.setBRHC(base.host(), corner);
        }
    }
}
