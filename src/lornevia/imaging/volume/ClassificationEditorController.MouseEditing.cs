using System;
using java.awt;
using lornevia.data.model;
using lornevia.toolkit.utility;
using lornevia.util;
using Color = java.awt.Color;
using Math = java.lang.Math;
using Utilities = com.ms.vjsharp.util.Utilities;

namespace lornevia.imaging.volume
{
    /// The editing half of the Classification Editor controller: DRC, zoom, histogram colours,
    /// node and segment hits, and the level, width, segment, DRC and opacity modulation drags.
    public partial class ClassificationEditorController
    {
        // The opacity modulation maps are (magnitude, opacity) pairs with a step at the threshold
        // magnitude (slots 2 and 4); the last opacity tells the mode apart.
        private const double DEFAULT_OPACITY_MODULATION = 0.5;

        // The opacity map of the classification as it was when a level or width drag began.
        private double[] levelMap = null;

        /// The number of classifications of the volume; 0 without a volume or classifications.
        internal int classificationCount()
        {
            return volumeModel != null && volumeModel.contains(VOLUME_CLASSIFICATION) ? getNumClassifications() : 0;
        }

        /// <summary>
        /// The volume's own density range when it has one, the scale otherwise (setDRC removes the
        /// volume's range when it equals the scale).
        /// </summary>
        public virtual int[] getDRC()
        {
            if (volumeModel != null && volumeModel.contains(VOLUME_SCALE) && volumeModel.sizeOf(VOLUME_SCALE) == 2)
            {
                return new int[] {volumeModel.getIntAt(VOLUME_SCALE, 0), volumeModel.getIntAt(VOLUME_SCALE, 1)};
            }
            return getScale();
        }

        /// <summary>
        /// Asks for the pixel histogram of the volume; HistogramListener takes the answer.
        /// </summary>
        private void setHistogram()
        {
            AsyncResult result = m3D.pixelHistogram(volumeModel, null);
            result.notify(measurer3DListener);
        }

        /// <summary>
        /// Colours each histogram bin with the classifications at the bin's density, each weighted
        /// by its opacity there.
        /// </summary>
        private NormalizedColor[] generateHistogramColors(double[] hist)
        {
            NormalizedColor[] colours = new NormalizedColor[hist.Length];
            int n = classificationCount();
            for (int i = 0; i < hist.Length; i++)
            {
                colours[i] = new NormalizedColor(this);
                if (histDensity == null || i >= histDensity.Length)
                {
                    continue;
                }
                double density = histDensity[i];
                for (int c = 0; c < n; c++)
                {
                    DataSet cl = getClassification(c);
                    double opacity = interpolate(getOpacityMap(cl), density);
                    if (opacity > 0)
                    {
                        colours[i].add(new NormalizedColor(this, interpolate(getRedMap(cl), density),
                            interpolate(getGreenMap(cl), density), interpolate(getBlueMap(cl), density)).MultiplyBy(opacity));
                    }
                }
                colours[i].truncate();
            }
            return colours;
        }

        /// <summary>
        /// The value of a flat (x, value) map at x, linear between the nodes and held flat beyond
        /// the first and the last; 0 for an empty map.
        /// </summary>
        internal static double interpolate(double[] map, double x)
        {
            if (map == null || map.Length < 2)
            {
                return 0;
            }
            if (x <= map[0])
            {
                return map[1];
            }
            for (int i = 2; i + 1 < map.Length; i += 2)
            {
                if (x <= map[i])
                {
                    double dx = map[i] - map[i - 2];
                    return dx == 0 ? map[i + 1] : map[i - 1] + (map[i + 1] - map[i - 1])*(x - map[i - 2])/dx;
                }
            }
            return map[(map.Length & ~1) - 1];
        }

        /// <summary>
        /// One colour per node: the node colours, or the colour maps read at each node.
        /// </summary>
        public virtual Color[] getClassificationColor(DataSet cl)
        {
            ClassificationProxy proxy = new ClassificationProxy(cl);
            if (proxy.hasVertices())
            {
                return proxy.getColors();
            }
            double[] om = getOpacityMap(cl);
            double[] red = getRedMap(cl);
            double[] green = getGreenMap(cl);
            double[] blue = getBlueMap(cl);
            Color[] colours = new Color[om == null ? 0 : om.Length/2];
            for (int i = 0; i < colours.Length; i++)
            {
                colours[i] = intArrayToColor(new int[]
                    {
                        (int) Math.round(interpolate(red, om[2*i])*ClassificationProxy.COLOR_RANGE),
                        (int) Math.round(interpolate(green, om[2*i])*ClassificationProxy.COLOR_RANGE),
                        (int) Math.round(interpolate(blue, om[2*i])*ClassificationProxy.COLOR_RANGE)
                    });
            }
            return colours;
        }

        /// <summary>
        /// The node of cl within reach of the point (node radius plus click tolerance), the last
        /// drawn first; a selection of type None otherwise.
        /// </summary>
        private SelectionArgs checkForNodeSelection(DataSet cl, Point ptPixels)
        {
            double[] map = getOpacityMap(cl);
            int reach = uiParams.nodeRadius + uiParams.clickTolerance;
            for (int i = map == null ? -1 : map.Length/2 - 1; i >= 0; i--)
            {
                Vector node = new Vector(map[2*i], map[2*i + 1]);
                Point pt = scaledToClassifArea(node);
                if (Math.abs(pt.x - ptPixels.x) <= reach && Math.abs(pt.y - ptPixels.y) <= reach)
                {
                    return new SelectionArgs(ItemType.Node, ptPixels, cl, node, null, null, -1, i);
                }
            }
            return new SelectionArgs(ptPixels);
        }

        /// <summary>
        /// Moves one node of cl to the scaled point, in whichever form cl keeps its nodes.
        /// </summary>
        private void setOpacityNode(DataSet cl, int index, Vector scaled)
        {
            if (cl.contains(CLASSIFICATION_NODES))
            {
                string node = (string) cl.getAt(CLASSIFICATION_NODES, index);
                node = ClassificationProxy.replaceNodeDensity(node, scaled.x());
                cl.setAt(CLASSIFICATION_NODES, index, ClassificationProxy.replaceNodeOpacity(node, scaled.y()));
            }
            else if (cl.contains(CLASSIFICATION_OPACITY))
            {
                cl.beginUpdate();
                try
                {
                    cl.setAt(CLASSIFICATION_OPACITY, 2*index, scaled.x());
                    cl.setAt(CLASSIFICATION_OPACITY, 2*index + 1, scaled.y());
                    cl.setAt(CLASSIFICATION_RED, 2*index, scaled.x());
                    cl.setAt(CLASSIFICATION_GREEN, 2*index, scaled.x());
                    cl.setAt(CLASSIFICATION_BLUE, 2*index, scaled.x());
                }
                finally
                {
                    cl.endUpdate();
                }
            }
        }

        /// <summary>
        /// Offers the press to the listeners; true when one of them showed a menu.
        /// </summary>
        private bool fireShowContextMenu(SelectionArgs details)
        {
            if (multicaster == null)
            {
                return false;
            }
            bool shown = false;
            object[] array = multicaster.invocations();
            for (int i = 0; i < array.Length; i++)
            {
                shown |= ((ClassificationEditor.Listener) array[i]).showContextMenu(widget, details);
            }
            return shown;
        }

        /// <summary>
        /// Zoomed out, the zoom closes in on the DRC; zoomed in, it opens to the whole scale.
        /// </summary>
        private void doDRCZooming()
        {
            int[] range = determineZoomInOrOut() ? getDRC() : getScale();
            if (range[0] >= range[1])
            {
                return;
            }
            setZoom(range[0], range[1]);
            java.util.Vector propertyPaths = new java.util.Vector();
            propertyPaths.add(Model.Property.ZOOM);
            widget.updateConfig(propertyPaths);
        }

        /// <summary>
        /// Steps cl to the next modulation mode: Disabled removes the maps; the others write a
        /// step at the current (or default) threshold opacity and the tissue's density range.
        /// </summary>
        private void toggleOpacityModulationMode(DataSet cl)
        {
            OpacityModulationMode mode = getOpacityModulationMode(cl).next();
            double om = getOpacityModulation(cl);
            if (om < 0)
            {
                om = DEFAULT_OPACITY_MODULATION;
            }
            cl.beginUpdate();
            try
            {
                if (mode == OpacityModulationMode.Disabled)
                {
                    cl.remove(CLASSIFICATION_OPACITY_MODULATION_THRESHOLD);
                    cl.remove(CLASSIFICATION_OPACITY_MODULATION);
                }
                else
                {
                    double below = mode == OpacityModulationMode.ReduceRinging ? 1 : 0;
                    cl.set(CLASSIFICATION_OPACITY_MODULATION, new double[] {0, below, om, below, om, 1 - below});
                    updateModulationDensityRange(cl);
                }
            }
            finally
            {
                cl.endUpdate();
            }
        }

        private void doMoveDRC(Point ptPixels)
        {
            selections().ptPixels = new Point(ptPixels);
            int[] drc = getDRC();
            int[] scale = getScale();
            int density = (int) Math.round(classifAreaToScaled(ptPixels).x());
            if (action == Action.LowerDRC)
            {
                drc[0] = Math.max(scale[0], Math.min(density, drc[1] - 1));
            }
            else
            {
                drc[1] = Math.min(scale[1], Math.max(density, drc[0] + 1));
            }
            selections().node = new Vector(action == Action.LowerDRC ? drc[0] : drc[1], 0);
            setDRC(drc[0], drc[1]);
        }

        private void doMoveOM(Point ptPixels)
        {
            selections().ptPixels = new Point(ptPixels);
            double om = Math.max(0.0, Math.min(1.0, classifAreaToScaled(ptPixels).y()));
            selections().node = new Vector(0, om);
            setOpacityModulation(om);
        }

        private void startLevelClassification(Point ptPixels)
        {
            moveClass = selections().cl;
            levelMap = getOpacityMap(moveClass);
            scaledLevel = classifAreaToScaled(ptPixels).x();
            updater = new ModelUpdater(this, moveClass, getUpdateInterval());
        }

        /// <summary>
        /// Shifts every node by the density moved since the press, kept within the scale.
        /// </summary>
        private void doLevelClassification(Point ptPixels)
        {
            if (moveClass == null || levelMap == null || levelMap.Length < 2)
            {
                return;
            }
            int[] scale = getScale();
            double delta = classifAreaToScaled(ptPixels).x() - scaledLevel;
            delta = Math.max(delta, scale[0] - levelMap[0]);
            delta = Math.min(delta, scale[1] - levelMap[levelMap.Length - 2]);
            selections().ptPixels = new Point(ptPixels);
            for (int i = 0; i < levelMap.Length/2; i++)
            {
                setOpacityNode(moveClass, i, new Vector(levelMap[2*i] + delta, levelMap[2*i + 1]));
            }
        }

        private void startWidthClassification(Point ptPixels)
        {
            startLevelClassification(ptPixels);
        }

        /// <summary>
        /// Widens (or narrows) the classification about its centre by the density moved since the
        /// press on each side, kept within the scale.
        /// </summary>
        private void doWidthClassification(Point ptPixels)
        {
            if (moveClass == null || levelMap == null || levelMap.Length < 2)
            {
                return;
            }
            int[] scale = getScale();
            double first = levelMap[0];
            double last = levelMap[levelMap.Length - 2];
            double centre = (first + last)/2;
            double half = (last - first)/2;
            double newHalf = Math.max(0.0, half + classifAreaToScaled(ptPixels).x() - scaledLevel);
            newHalf = Math.min(newHalf, Math.min(centre - scale[0], scale[1] - centre));
            double ratio = half == 0 ? 0 : newHalf/half;
            selections().ptPixels = new Point(ptPixels);
            for (int i = 0; i < levelMap.Length/2; i++)
            {
                setOpacityNode(moveClass, i, new Vector(centre + (levelMap[2*i] - centre)*ratio, levelMap[2*i + 1]));
            }
        }

        /// <summary>
        /// Opens a batched update and records how far the segment may move: not past its
        /// neighbouring nodes (or the scale) in density, and within 0..1 in opacity.
        /// </summary>
        private void startMoveSegment(Point ptPixels)
        {
            updater = new ModelUpdater(this, selections().cl, getUpdateInterval());
            selections().ptPixels = new Point(ptPixels);
            action = Action.Segment;
            moveClass = selections().cl;
            segLeft = new Vector(selections().segmentStart);
            segRight = new Vector(selections().segmentEnd);
            scaledLevel = 0;
            int[] scale = getScale();
            double[] map = getOpacityMap(moveClass);
            int index = selections().segmentIndex;
            double left = index > 0 ? map[2*(index - 1)] : scale[0];
            double right = 2*(index + 2) < map.Length ? map[2*(index + 2)] : scale[1];
            maxScaledDeltaTopLeft = new Vector(left - segLeft.x(), 1 - Math.max(segLeft.y(), segRight.y()));
            maxScaledDeltaBottomRight = new Vector(right - segRight.x(), -Math.min(segLeft.y(), segRight.y()));
        }

        private void doMoveSegment(Point ptPixels)
        {
            Vector delta = classifAreaToScaled(ptPixels).subtract(classifAreaToScaled(mouseHandler.ptMouseDown));
            delta.set(0, Math.max(maxScaledDeltaTopLeft.x(), Math.min(delta.x(), maxScaledDeltaBottomRight.x())));
            delta.set(1, Math.max(maxScaledDeltaBottomRight.y(), Math.min(delta.y(), maxScaledDeltaTopLeft.y())));
            selections().ptPixels = new Point(ptPixels);
            selections().segmentStart = segLeft.add(delta);
            selections().segmentEnd = segRight.add(delta);
            setOpacityNode(moveClass, selections().segmentIndex, selections().segmentStart);
            setOpacityNode(moveClass, selections().segmentIndex + 1, selections().segmentEnd);
        }

        /// <summary>
        /// Fills the format's flags (toolTipFlags) with the selection's values: density, opacity,
        /// classification name and node or segment number. Null without a format.
        /// </summary>
        private static string generateTooltip(string format, SelectionArgs selection, int decimalPlaces)
        {
            if (format == null || selection == null)
            {
                return null;
            }
            Vector node = selection.node;
            string[] values =
                {
                    node == null ? "" : java.lang.Double.toString(roundToDecimalPlace(node.x(), decimalPlaces)),
                    node == null ? "" : java.lang.Double.toString(roundToDecimalPlace(node.y(), decimalPlaces)),
                    selection.cl == null ? "" : selection.cl.getStringAt(CONFIG_PROPERTY_NAME, 0, ""),
                    java.lang.Integer.toString(Math.max(selection.nodeIndex, selection.segmentIndex) + 1)
                };
            string text = format;
            for (int i = 0; i < toolTipFlags.Length; i++)
            {
                text = text.Replace(toolTipFlags[i], values[i]);
            }
            return text;
        }

        private partial class MouseHandler
        {
            /// <summary>
            /// A resting pointer shows the tooltip of what lies under it, or none.
            /// </summary>
            public void onMouseHover(Point ptPixels)
            {
                ptMouseMove = ptPixels;
                string txt = delegate_this.getToolTipText(ptPixels);
                if (txt != null)
                {
                    delegate_this.widget.showToolTip(ptPixels, txt);
                }
                else
                {
                    delegate_this.widget.hideToolTip();
                }
            }
        }

        public partial class UIManager
        {
            public virtual Point scaledToClassifArea(Vector scaled)
            {
                return new Point(scaledToClassifArea_x(scaled.x()), scaledToClassifArea_y(scaled.y()));
            }

            /// The zoom's density and the opacity 0..1 of a point of the classification area.
            public virtual Vector classifAreaToScaled(Point pt)
            {
                Vector normalized = classifAreaToNormalized(pt);
                int[] zoom = delegate_this.getZoom();
                return new Vector(zoom[0] + normalized.x()*(zoom[1] - zoom[0]), normalized.y());
            }

            /// The point as fractions of the classification area, 0 at its left and bottom.
            public virtual Vector classifAreaToNormalized(Point pt)
            {
                Rectangle area = delegate_this.uiParams.classifArea;
                return new Vector((pt.x - area.x)/(double) area.width, 1 - (pt.y - area.y)/(double) area.height);
            }

            /// The classification whose handle holds the point, or null.
            public virtual DataSet checkInsideWidthLevelHandle(Point ptPixels)
            {
                if (delegate_this.uiParams == null || delegate_this.uiParams.classifArea == null)
                {
                    return null;
                }
                for (int i = delegate_this.classificationCount() - 1; i >= 0; i--)
                {
                    DataSet cl = delegate_this.getClassification(i);
                    if (delegate_this.ptInRect(ptPixels, calcClassificationHandle(cl)))
                    {
                        return cl;
                    }
                }
                return null;
            }

            /// <summary>
            /// What lies under the point, first hit first: zoom button, DRC handles (above the
            /// area), the selected classification's modulation threshold, classification handles,
            /// the graph, then the scales; null over nothing.
            /// </summary>
            public virtual SelectionArgs determineSelection(Point ptPixels)
            {
                WidgetUIParams ui = delegate_this.uiParams;
                if (ui == null || ui.classifArea == null)
                {
                    return null;
                }
                if (checkInsideZoomButton(ptPixels))
                {
                    return new SelectionArgs(delegate_this.determineZoomInOrOut() ? ItemType.ZoomInButton : ItemType.ZoomOutButton, ptPixels);
                }
                int[] drc = delegate_this.getDRC();
                for (int i = 0; i < 2; i++)
                {
                    int x = scaledToClassifArea_x(drc[i]);
                    if (delegate_this.ptInRect(ptPixels, x - ui.drcHandleRadius, ui.classifArea.y - 2*ui.drcHandleRadius,
                        2*ui.drcHandleRadius, 2*ui.drcHandleRadius))
                    {
                        return new SelectionArgs(i == 0 ? ItemType.LowerDRC : ItemType.UpperDRC, ptPixels, null,
                            new Vector(drc[i], 0), null, null, -1, -1);
                    }
                }
                DataSet selected = delegate_this.selections().cl;
                if (selected != null && delegate_this.getOpacityModulationMode(selected) != OpacityModulationMode.Disabled &&
                    checkInsideOM(ptPixels))
                {
                    return new SelectionArgs(ItemType.OpacityModulation, ptPixels, selected,
                        new Vector(0, getOpacityModulation(selected)), null, null, -1, -1);
                }
                DataSet handle = checkInsideWidthLevelHandle(ptPixels);
                if (handle != null)
                {
                    return new SelectionArgs(ItemType.ClassificationHandle, ptPixels, handle, null, null, null, -1, -1);
                }
                if (checkInsideGraph(ptPixels))
                {
                    return delegate_this.determineGraphSelection(ptPixels);
                }
                if (checkInsideOpacityScale(ptPixels))
                {
                    return new SelectionArgs(ItemType.OpacityScale, ptPixels, null, classifAreaToScaled(ptPixels), null, null, -1, -1);
                }
                if (checkInsideDensityScale(ptPixels))
                {
                    return new SelectionArgs(ItemType.DensityScale, ptPixels, null, classifAreaToScaled(ptPixels), null, null, -1, -1);
                }
                return null;
            }
        }
    }
}
