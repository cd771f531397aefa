/*
 * Draws measurement rulers as graphic annotations along chosen sides of each viewer's image area,
 * sized to the area's current virtual size. RulerSet reads the side names and the ruler presets
 * from its model, turns each preset into two Ruler objects and sorts them longest first. Each
 * RulerInset watches presentation and image changes and calls update, which picks one preset per
 * side and has Ruler.draw fill a Graphic and two Text datasets. Annotations are cached per viewer
 * under the rounded area size and reused when the size returns. Model changes clear that cache, so
 * every inset builds new annotations on its next update.
 */
using System;
using java.awt.geom;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;

namespace lornevia.imaging.activator
{
    public partial class RulerSet : Activator
    {
        /// <summary>
        /// Both qualifiers are built in the constructor and handed out unchanged by
        /// presentationQualifier and imageQualifier.
        /// </summary>
        private DataDomainSentry.Qualifier presentationQualifierInstance;
        private DataDomainSentry.Qualifier imageQualifierInstance;

        private partial class RulerInset : Activator.Inset
        {
            /// <summary>
            /// Gives the inset access to the shared presets, sides, visibility flag and annotation
            /// cache.
            /// </summary>
            private readonly RulerSet owner;

            internal RulerInset(RulerSet owner, Viewer.Activation activation)
                : base(activation, true)
            {
                this.owner = owner;
                // Starts the change mark at zero, so annotations built before any presentation
                // change are stamped with 0.
                changedSource = new java.lang.Integer(0);
                // Makes sure the annotation sequence exists, since update and reset cast
                // data.get(0x00700001) to a SequenceAttribute without a null check.
                if (!data.contains(0x00700001))
                    data.set(data.infospace().createDataAttribute(0x00700001));
            }

            /// <summary>
            /// Redraws on presentation changes and records the hash code of the changed dataset,
            /// which update compares with the mark stored on a cached annotation.
            /// </summary>
            public override void presentationChanged(object source, StateChangeEvent e)
            {
                DataDomainSentry s = (DataDomainSentry) source;
                if (s.origin() == null)
                    return;
                // For a presentation state only a change of tag 0x0070005A triggers a redraw;
                // other attribute changes in the same event are ignored.
                if (s.origin().name().Equals(Dicom.PresentationState))
                {
                    for (int i = 0; i < e.size(); i++)
                    {
                        StateChange sc = e.get(i);
                        if (sc is AttributeStateChange && ((AttributeStateChange) sc).tag() == 0x0070005A)
                        {
                            changedSource = new java.lang.Integer(s.origin().GetHashCode());
                            update(false);
                            break;
                        }
                    }
                }
                else if (s.origin().name().Equals(Dicom.DisplayedAreaSelection) || s.origin().name().Equals(Dicom.SpatialTransformation))
                {
                    changedSource = new java.lang.Integer(s.origin().GetHashCode());
                    update(false);
                }
            }

            /// <summary>
            /// Redraws at most once per event, on the first change to any of four image attributes.
            /// </summary>
            public override void imageChanged(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    StateChange sc = e.get(i);
                    if (sc is AttributeStateChange)
                    {
                        int tag = ((AttributeStateChange) sc).tag();
                        if (tag == 0x00280030 || tag == 0x00181164 || tag == 0x00280011 || tag == 0x00280010)
                        {
                            update(false);
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Compares with an absolute tolerance of 0.000001, so a size below that counts as
            /// zero.
            /// </summary>
            private bool close(double x, double y)
            {
                return java.lang.Math.abs(x - y) <= 0.000001f;
            }

            /// <summary>
            /// With reset false, an inset that is not visible only sets dirty and returns, which
            /// defers the work.
            /// </summary>
            public override void update(bool reset)
            {
                if (reset)
                    this.reset(false);
                else if (!visible)
                {
                    dirty = true;
                    return;
                }
                if (!owner.visibleRuler)
                    return;
                // A missing or zero-sized area has nowhere to draw, so any current annotation is
                // dropped.
                Dimension2D areaSize = getVirtualSize();
                if (areaSize == null || close(areaSize.getWidth(), 0.0) || close(areaSize.getHeight(), 0.0))
                {
                    this.reset(false);
                    return;
                }
                // Sizes that round to the same whole numbers share a key: 512.4 by 511.6 and 511.8
                // by 512.2 both map to (512, 512).
                object key = getHashKey(areaSize);
                DataSet ga = null;
                if (key != null)
                {
                    // A cached annotation for this exact size is reused as is, with no redraw.
                    ga = owner.cachedAnnotations.get(viewer(), key);
                    if (ga == null)
                    {
                        if (annotationKey != null)
                            ga = owner.cachedAnnotations.get(viewer(), annotationKey);
                        // The previous annotation is reshaped in place when no other user shares
                        // it, or when it was stamped by the same change source; its cache entry
                        // then moves to the new key.
                        if (ga != null && (!owner.cachedAnnotations.isShared(viewer(), annotationKey) || changedSource.Equals(ga.aspects(owner).get(0))))
                        {
                            setupAnnotation(ga, areaSize, false);
                            owner.cachedAnnotations.reposition(viewer(), annotationKey, key);
                            annotationKey = key;
                        }
                        else
                        {
                            // Otherwise a new annotation is drawn with reset true, so its graphic
                            // and texts are first completed from the preset templates.
                            ga = createRulerSetGraphicAnnotation();
                            setupAnnotation(ga, areaSize, true);
                            ga.aspects(owner).set(0, changedSource);
                        }
                    }
                }
                // When the key moved, the annotation is attached to the sequence only if it is not
                // there yet; the old contents are cleared first so the sequence holds one
                // annotation.
                if (annotationKey == null || !annotationKey.Equals(key))
                {
                    if (!((SequenceAttribute) data.get(0x00700001)).contains(ga))
                    {
                        this.reset(false);
                        if (ga != null)
                        {
                            owner.cachedAnnotations.add(viewer(), key, ga);
                            ((SequenceAttribute) data.get(0x00700001)).add(ga);
                        }
                    }
                }
                // An annotation whose stamp no longer matches the latest change source loses its
                // stamp, so update will not treat it as belonging to that source.
                if (!changedSource.Equals(ga.aspects(owner).get(0)))
                    ga.aspects(owner).set(0, null);
                annotationKey = key;
            }

            /// <summary>
            /// Drops the cache entry only when the first annotation in the sequence is the one
            /// cached under the current key. With lazy true the sequence keeps its contents and
            /// only the key is cleared.
            /// </summary>
            private void reset(bool lazy)
            {
                if (data.getDataSetAt(0x00700001, 0, null) == owner.cachedAnnotations.get(viewer(), annotationKey))
                    owner.cachedAnnotations.remove(viewer(), annotationKey);
                annotationKey = null;
                if (!lazy)
                {
                    SequenceAttribute list = (SequenceAttribute) data.get(0x00700001);
                    while (list.size() > 0)
                        list.remove(0);
                }
            }

            /// <summary>
            /// Runs the base disposal first and then detaches this inset's annotation.
            /// </summary>
            public override void dispose(bool lazy)
            {
                base.dispose(lazy);
                reset(lazy);
            }

            /// <summary>
            /// Rounds width and height to the nearest whole number, so tiny size changes keep
            /// hitting the same cache entry.
            /// </summary>
            private object getHashKey(Dimension2D areaSize)
            {
                return new java.awt.Point((int) java.lang.Math.round(areaSize.getWidth()), (int) java.lang.Math.round(areaSize.getHeight()));
            }

            /// <summary>
            /// Allocates one Graphic and two Texts per configured side, in the order
            /// setupAnnotation reads them: graphic j goes with texts 2j and 2j + 1.
            /// </summary>
            private DataSet createRulerSetGraphicAnnotation()
            {
                DataSet ga = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
                ga.set(0x00700009, null);
                ga.set(0x00700008, null);
                for (int i = 0; i < owner.sides.Length; i++)
                {
                    ga.add(0x00700009, ContextBroker.infospace().createDataSet(Dicom.Graphic));
                    ga.add(0x00700008, ContextBroker.infospace().createDataSet(Dicom.Text));
                    ga.add(0x00700008, ContextBroker.infospace().createDataSet(Dicom.Text));
                }
                // Starts the annotation's own 0x40075180 value at zero.
                ga.setAt(0x40075180, 0, 0);
                return ga;
            }

            /// <summary>
            /// Walks the four side slots from suggestPresets and hands each chosen preset the next
            /// free graphic and text pair. Empty slots use no pair, and the loop stops once the
            /// pairs run out.
            /// </summary>
            public virtual void setupAnnotation(DataSet ga, Dimension2D areaSize, bool reset)
            {
                DataSet[] tSets = (DataSet[]) ga.get(0x00700008).toArray();
                DataSet[] gSets = (DataSet[]) ga.get(0x00700009).toArray();
                Ruler[] suggested = owner.suggestPresets(areaSize);
                for (int i = 0, j = 0; areaSize != null && i < suggested.Length; i++)
                {
                    if (suggested[i] == null)
                        continue;
                    else if (j >= tSets.Length || j >= gSets.Length)
                        break;
                    Side side = suggested[i].side;
                    // Left and Right rulers measure along the area's height; Top and Bottom ones
                    // along its width.
                    float baselength = side == Side.Left || side == Side.Right ? (float) areaSize.getHeight() : (float) areaSize.getWidth();
                    suggested[i].draw(gSets[j], new DataSet[] { tSets[2 * j], tSets[2 * j + 1] }, baselength, reset);
                    j++;
                }
            }
        }

        public partial class Model
        {
            public class Graphic
            {
                public const int name = 0x40075000;
            }

            public class Text
            {
                public class Template
                {
                    public const int name = 0x40075000;
                    /// <summary>
                    /// Name of the label template that Ruler.draw completes the text datasets from.
                    /// </summary>
                    public const string Name = "#Label.Template";
                }

                public class Label
                {
                    public const int name = 0x40075000;
                }
            }

            /// <summary>
            /// A preset names, in its value list, the baseline graphic, the major and minor tick
            /// graphics, the label text and the unit; its length is in the image's physical unit.
            /// </summary>
            public class Preset
            {
                /// <summary>
                /// A preset's value list names its baseline graphic, major and minor tick graphics,
                /// label text and unit.
                /// </summary>
                public const string Name = "activator:Preset";
                public const int name = 0x40075000;
                public const int value = 0x40075004;
                public static readonly int length = Activator.Infoset.tag("length");
                public static readonly int majors = Activator.Infoset.tag("majors");
                public static readonly int minors = Activator.Infoset.tag("minors");
            }

            /// <summary>
            /// A unit names the text shown after the length and the factor the length is divided by.
            /// </summary>
            public class Unit
            {
                /// <summary>
                /// A unit's factor divides the ruler length to give the number shown in the label.
                /// </summary>
                public const string Name = "activator:Unit";
                public const int name = 0x40075000;
                public const int value = 0x40075004;
                public static readonly int factor = Activator.Infoset.tag("factor");
            }

            public class Aspects
            {
                /// <summary>
                /// Index of the aspect slot where an annotation keeps the change source it was
                /// built for.
                /// </summary>
                public const int source = 0;

                private Aspects()
                {
                }
            }

            public static DataSet template()
            {
                // Returns null when no template is cached.
                return cachedTemplate != null ? (DataSet) cachedTemplate.copy() : null;
            }
        }

        internal partial class Side : Ordinal
        {
            private Side(string name, int value)
                : base(name, value, ordinals)
            {
            }

            /// <summary>
            /// Names that are not registered, or that map to something other than a Side, give
            /// Unknown instead of null.
            /// </summary>
            public static Side lookup(string name)
            {
                object result = Ordinal.lookup(name, ordinals);
                if (result is Side)
                    return (Side) result;
                else
                    return Unknown;
            }
        }

        internal partial class Ruler
        {
            /// <summary>
            /// All three datasets stay inside beginUpdate and endUpdate while the baseline, ticks
            /// and labels are rewritten.
            /// </summary>
            public virtual void draw(DataSet graphic, DataSet[] text, double areaLength, bool reset)
            {
                graphic.beginUpdate();
                text[0].beginUpdate();
                text[1].beginUpdate();
                // Reset fills both texts from the label template and sets 0x20075035 to 0 on the
                // first text and 3 on the second. The second text's 0x20075030 comes from the
                // label's "dual" value, defaulting to "Y" if the label has 0x40075011 and "N" if
                // not.
                if (reset)
                {
                    graphic.complete(ruler);
                    text[0].complete(label);
                    text[0].setAt(0x20075035, 0, 0);
                    text[1].complete(label);
                    text[1].setAt(0x20075035, 0, 3);
                    int textTag = Activator.Infoset.tag("dual");
                    string dual = label.contains(0x40075011) ? "Y" : "N";
                    text[1].setAt(0x20075030, 0, label.getStringAt(textTag, 0, dual));
                }
                // Gives the share of the area the ruler spans: a length of 50 on an area 200 long
                // gives 0.25.
                double ratio = length / areaLength;
                // Holds four floats per segment: two baseline halves, nMajors + 1 major ticks and
                // nMinors - 1 minor ticks in each major interval. With 5 majors and 2 minors that
                // is (2 + 6 + 5) * 4 = 52 floats.
                float[] temporary = new float[(2 + (nMajors + 1) + nMajors * java.lang.Math.max(nMinors - 1, 0)) * 4];
                int j = 0;
                float[] f = new float[0];
                float[] v = (float[]) (object) baseline.get(0x00700022).toArray(f);
                double[] atts = new double[v.Length];
                for (int i = 0; i < v.Length; i++)
                    atts[i] = v[i];
                // Resizes the template baseline to the span ratio while keeping its middle. A
                // baseline from 0.3 to 0.7 with lengthF 0.4 and ratio 0.25 becomes 0.375 to 0.625.
                if (vertical)
                {
                    double mid = 0.5 * (atts[1] + atts[3]);
                    atts[1] = mid - (mid - atts[1]) / lengthF * ratio;
                    atts[3] = atts[1] + ratio;
                    // Mirrors the baseline across the centre when the template puts it on the
                    // other half from the ruler's side; for example, a Left ruler must have x at
                    // or below 0.5.
                    if (side == Side.Left && atts[0] > 0.5 || side == Side.Right && atts[0] < 0.5)
                    {
                        atts[0] = 1.0 - atts[0];
                        atts[2] = 1.0 - atts[2];
                    }
                }
                else
                {
                    double middle = 0.5 * (atts[0] + atts[2]);
                    atts[0] = middle - (middle - atts[0]) / lengthF * ratio;
                    atts[2] = atts[0] + ratio;
                    if (side == Side.Top && atts[1] > 0.5 || side == Side.Bottom && atts[1] < 0.5)
                    {
                        atts[1] = 1.0 - atts[1];
                        atts[3] = 1.0 - atts[3];
                    }
                }
                double[] pos = new double[2];
                pos[0] = 0.5 * (atts[2] + atts[0]);
                pos[1] = 0.5 * (atts[3] + atts[1]);
                // The first text's position decides how the baseline splits at its midpoint: both
                // halves run outward from it for "Center". For "Right" (horizontal) or "Bottom"
                // (vertical) they run from the end inward, and otherwise from the start outward.
                // Matching is case-sensitive.
                string position = text[0].getStringAt(0x20011080, 0, "BOTTOMLEFT");
                if (position.IndexOf("Center", StringComparison.Ordinal) >= 0)
                {
                    temporary[j++] = (float) pos[0];
                    temporary[j++] = (float) pos[1];
                    temporary[j++] = (float) atts[0];
                    temporary[j++] = (float) atts[1];
                    temporary[j++] = (float) pos[0];
                    temporary[j++] = (float) pos[1];
                    temporary[j++] = (float) atts[2];
                    temporary[j++] = (float) atts[3];
                }
                else if (!vertical && position.IndexOf("Right", StringComparison.Ordinal) >= 0 || vertical && position.IndexOf("Bottom", StringComparison.Ordinal) >= 0)
                {
                    temporary[j++] = (float) atts[2];
                    temporary[j++] = (float) atts[3];
                    temporary[j++] = (float) pos[0];
                    temporary[j++] = (float) pos[1];
                    temporary[j++] = (float) pos[0];
                    temporary[j++] = (float) pos[1];
                    temporary[j++] = (float) atts[0];
                    temporary[j++] = (float) atts[1];
                }
                else
                {
                    temporary[j++] = (float) atts[0];
                    temporary[j++] = (float) atts[1];
                    temporary[j++] = (float) pos[0];
                    temporary[j++] = (float) pos[1];
                    temporary[j++] = (float) pos[0];
                    temporary[j++] = (float) pos[1];
                    temporary[j++] = (float) atts[2];
                    temporary[j++] = (float) atts[3];
                }
                // Ticks are laid out from the baseline's start point; for a vertical ruler that
                // start holds both the column and the top end.
                double begPos = atts[0];
                double lPos = atts[1];
                if (major != null)
                {
                    v = (float[]) (object) major.get(0x00700022).toArray(f);
                    double[] mrkr = new double[v.Length];
                    for (int i = 0; i < v.Length; i++)
                        mrkr[i] = v[i];
                    // Bottom and Right rulers subtract template lengths with a positive sign, Top
                    // and Left ones with a negative sign, so the two kinds of tick point in
                    // opposite directions.
                    double sign = side == Side.Bottom || side == Side.Right ? 1 : -1;
                    // A zero count gives a zero step, so all ticks of that kind sit at the start
                    // instead of dividing by zero. With ratio 0.25, 5 majors and 2 minors the
                    // steps are 0.05 and 0.025.
                    double majStep = nMajors == 0 ? 0.0 : ratio / nMajors;
                    double minStep = nMinors == 0 ? 0.0 : majStep / nMinors;
                    double hPos = 0.0;
                    double vPos = 0.0;
                    double[] minr = new double[0];
                    // Minor tick lengths come from the minor template; with no minor template the
                    // array stays empty.
                    if (minor != null)
                    {
                        v = (float[]) (object) minor.get(0x00700022).toArray(f);
                        minr = new double[v.Length];
                        for (int i = 0; i < v.Length; i++)
                            minr[i] = v[i];
                    }
                    // Tick length comes from the template's third coordinate for vertical rulers
                    // and its fourth for horizontal ones.
                    for (int i = 0; i < nMajors + 1; i++)
                    {
                        if (vertical)
                        {
                            vPos = lPos + majStep * i;
                            temporary[j++] = (float) (begPos - sign * mrkr[2]);
                            temporary[j++] = (float) vPos;
                            temporary[j++] = (float) begPos;
                            temporary[j++] = (float) vPos;
                        }
                        else
                        {
                            hPos = begPos + majStep * i;
                            temporary[j++] = (float) hPos;
                            temporary[j++] = (float) (lPos - sign * mrkr[3]);
                            temporary[j++] = (float) hPos;
                            temporary[j++] = (float) lPos;
                        }
                        // The last major tick ends the ruler, so no minor ticks follow it.
                        if (i == nMajors)
                            break;
                        for (int k = 1; k < nMinors; k++)
                        {
                            if (vertical)
                            {
                                vPos += minStep;
                                temporary[j++] = (float) (begPos - sign * minr[2]);
                                temporary[j++] = (float) vPos;
                                temporary[j++] = (float) begPos;
                                temporary[j++] = (float) vPos;
                            }
                            else
                            {
                                hPos += minStep;
                                temporary[j++] = (float) hPos;
                                temporary[j++] = (float) (lPos - sign * minr[3]);
                                temporary[j++] = (float) hPos;
                                temporary[j++] = (float) lPos;
                            }
                        }
                    }
                }
                graphic.set(0x00700022, temporary);
                // The label shows the length divided by the unit factor, rounded, then a space and
                // the unit text; a length of 50 with factor 10 gives "5" followed by the units.
                string labelString = java.lang.Integer.toString(java.lang.Math.round(length / unitF)) + " " + units;
                text[0].setAt(0x00700006, 0, labelString);
                text[1].setAt(0x00700006, 0, labelString);
                graphic.endUpdate();
                text[0].endUpdate();
                text[1].endUpdate();
            }
        }

        /// <summary>
        /// Unrecognised side names become Side.Unknown, and the ruler is shown only if at least one
        /// name is given. Any change clears every cached annotation.
        /// </summary>
        public virtual void sidesChanged()
        {
            if (getModel() == null)
                return;
            string[] strSides = new string[0];
            if (getModel().contains(0x40075004))
                strSides = (string[]) getModel().get(0x40075004).toArray();
            sides = new Side[strSides.Length];
            for (int i = 0; i < strSides.Length; i++)
                sides[i] = Side.lookup(strSides[i]);
            visibleRuler = sides.Length > 0;
            reset();
        }

        /// <summary>
        /// Each configured ruler gives two presets: Left and Right when its name contains
        /// "#Baseline.Vertical", otherwise Top and Bottom. Sorting puts the longest first, which
        /// upperBound and lowerBound depend on.
        /// </summary>
        public virtual void presetsChanged()
        {
            if (getModel() == null || !getModel().contains(0x40075300))
                return;
            DataSet[] rulers = (DataSet[]) getModel().get(0x40075300).toArray();
            presets = new Ruler[rulers.Length * 2];
            for (int i = 0; i < rulers.Length; i++)
            {
                string name = rulers[i].getStringAt(0x40075004, 0);
                bool vertical = name.IndexOf("#Baseline.Vertical", StringComparison.Ordinal) >= 0;
                presets[i * 2] = new Ruler(this, name, vertical ? Side.Left : Side.Top);
                presets[i * 2 + 1] = new Ruler(this, name, vertical ? Side.Right : Side.Bottom);
            }
            java.util.Arrays.sort(presets, new RulerLengthComparator(this));
            reset();
        }

        /// <summary>
        /// Empties the shared cache for all viewers, so insets cannot reuse annotations drawn from
        /// the old sides or presets.
        /// </summary>
        private void reset()
        {
            cachedAnnotations.clearAll();
        }

        public override DataSet template()
        {
            return Model.template();
        }

        /// <summary>
        /// Sides are read before presets; each call clears the annotation cache.
        /// </summary>
        public override bool onModelSet()
        {
            sidesChanged();
            presetsChanged();
            return true;
        }

        public override bool onModelChange(object source, AttributeStateChange asc)
        {
            bool processed = false;
            // Relayed changes are left unhandled and reported as not processed.
            if (asc.transition() == StateTransition.Relayed)
            {
                processed = false;
            }
            else
            {
                switch (asc.tag())
                {
                    // Only the sides tag rebuilds the side list; any other model tag rebuilds the
                    // presets.
                    case 0x40075004:
                        sidesChanged();
                        processed = true;
                        break;
                    default:
                        presetsChanged();
                        processed = true;
                        break;
                }
            }
            return processed;
        }

        /// <summary>
        /// Aspect changes on the model are never handled here.
        /// </summary>
        public override bool onModelChange(object source, AspectStateChange asc)
        {
            return false;
        }

        public override Activator.Inset newInset(Viewer.Activation activation)
        {
            return new RulerInset(this, activation);
        }

        public override DataDomainSentry.Qualifier presentationQualifier()
        {
            return presentationQualifierInstance;
        }

        public override DataDomainSentry.Qualifier imageQualifier()
        {
            return imageQualifierInstance;
        }

        /// <summary>
        /// Because presets are sorted longest first, this returns the longest preset for the side
        /// whose length is at most len times its lengthF. With len 200 and lengthF 0.4 the limit is
        /// 80: from 100, 50 and 20 it returns 50. Presets with zero lengthF are skipped.
        /// </summary>
        internal virtual Ruler upperBound(float len, Side side)
        {
            for (int i = 0; i < presets.Length; i++)
            {
                if (presets[i].lengthF == 0.0 || presets[i].side != side || presets[i].length > len * presets[i].lengthF)
                    continue;
                return presets[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the first preset for the side, in longest-first order, whose length is at least
        /// len times its lengthF, so it yields the longest such preset. Presets with zero lengthF
        /// are skipped.
        /// </summary>
        internal virtual Ruler lowerBound(float len, Side side)
        {
            for (int i = 0; i < presets.Length; i++)
            {
                if (presets[i].lengthF == 0.0 || presets[i].side != side || presets[i].length < len * presets[i].lengthF)
                    continue;
                return presets[i];
            }
            return null;
        }

        /// <summary>
        /// Holds one slot per side, indexed by the side's value. A side listed twice overwrites its
        /// own slot, and a side with no fitting preset leaves its slot null.
        /// </summary>
        internal virtual Ruler[] suggestPresets(Dimension2D areaSize)
        {
            Ruler[] suggested = new Ruler[4];
            for (int i = 0; i < sides.Length; i++)
            {
                Side side = sides[i];
                float baselength = side == Side.Left || side == Side.Right ? (float) areaSize.getHeight() : (float) areaSize.getWidth();
                suggested[side.value] = upperBound(baselength, side);
            }
            return suggested;
        }

        public class PresentationQualifier : DataDomainSentry.Qualifier
        {
            private readonly RulerSet owner;

            public PresentationQualifier(RulerSet owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Accepts only displayed area selection and spatial transformation datasets.
            /// </summary>
            public virtual bool belongs(DataSet dataset, DataSet parent)
            {
                return dataset.name().Equals(Dicom.DisplayedAreaSelection) || dataset.name().Equals(Dicom.SpatialTransformation);
            }
        }

        public class ImageQualifier : DataDomainSentry.Qualifier
        {
            private readonly RulerSet owner;

            public ImageQualifier(RulerSet owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Accepts no dataset at all.
            /// </summary>
            public virtual bool belongs(DataSet dataset, DataSet parent)
            {
                return false;
            }
        }

        public class RulerLengthComparator : java.util.Comparator
        {
            private readonly RulerSet owner;

            public RulerLengthComparator(RulerSet owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Counts only the same comparator object as equal.
            /// </summary>
            public override bool Equals(object o)
            {
                return o == this;
            }

            /// <summary>
            /// Reverses the usual order, so longer rulers sort first; equal lengths compare as 0.
            /// </summary>
            public virtual int compare(object o1, object o2)
            {
                float difference = ((Ruler) o2).length - ((Ruler) o1).length;
                return difference > 0 ? 1 : (difference < 0 ? -1 : 0);
            }
        }

        /// <summary>
        /// Starting with an empty preset array lets upperBound and lowerBound return null before
        /// any model is set.
        /// </summary>
        public RulerSet()
        {
            presets = new Ruler[0];
            presentationQualifierInstance = new PresentationQualifier(this);
            imageQualifierInstance = new ImageQualifier(this);
        }
    }
}
