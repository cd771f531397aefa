using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using JEnumeration=System.Collections.IEnumerator;
using System.Collections;
using System.Drawing.Imaging;
using java.lang;
using java.awt.geom;
using lornevia.util;
using lornevia.core;
using lornevia.application.core.interfaces;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;

namespace lornevia.application.imaging.utilities {
        public partial class GraphicUtils : object {
                [JavaFlags(33)]
                public   class GraphicTypes {
            public const int graphicAnnotation = 0;
            public const int measurement = 1;
            public const int scoutGraphics = 2;
            public const int pixelValue = 3;
            public const int registrationPoint = 4;
            public const int targetLesion = 5;
            public const int nonTargetLesion = 6;
            public const int targetCrosshair = 7;
            public const int nonTargetCrosshair = 8;
            public const int nonTarget = 9;
        }

        [Obsolete (null, false)]
                public
                const
            int graphicsType = 0x000002bc;

                public const int nonValidMeasurementsWarning = 0x5000000E;

        [JavaFlags(33)]
        public   class HotSpotValueTypes {
            public const int crosspoint = 0;
        }

/** hotspot value for measurements */

        public const int hotspotValueType = 0x000002ee;
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        private static Class klass = Class.FromType(typeof(GraphicUtils));
        private static string fileBase = "Overlay";
        private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");

        [JavaFlags(33)]
        public   class AspectTypes {
            public const int annotation = 800;
            public const int markerObject = 801;
            public const int parentGraphic = 802;
            public const int selectedOverlay = 803;
            public const int textInset = 804;
            public const int selectedTool = 805;
            public const int image = 806;
            public const int presentation = 807;
            public const int profileGraph = 808;
            public const int viewer = 809;
            public const int imageSecond = 810;
            public const int presentationSecond = 811;
            public const int fusedViewport = 814;
            public const int secondaryGraphic = 815;
            public const int dataView = 816;
            public const int orphanAnnotation = 817;
            public const int previousGraphicData = 818;
            public const int editGraphic = 819;
            public const int patientSpaceCoordinates = 820;
            public const int secondaryPin = 821;
            public const int measure = 822;
            public const int frame = 823;
            public const int measurementLabel = 824;
        }

        [JavaFlags(41)]
        public   class HitResults {
            public DataSet hitObject;
            public bool markerHit;
        }

        private static lornevia.application.core.interfaces.Logger bpLogger;
        private static int maxLabelChars = Preference.getInt(klass, "MaxLabelChars", 64);
        private static int maxTextChars = Preference.getInt(klass, "MaxTextChars", 1024);
        private static string annotationFont = Preference.getString(klass, "AnnotationFont", "Arial");

        private static LocaleResourceManager getLrmInstance()
        {
            // Locking on the holder array makes the lazy lookup run once even when threads race on
            // first use.
            lock(lrm)
            {
                if (lrm[0] == null)
                {
                    lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }

            return lrm[0];
        }

        private static string getStringResource(string key)
        {
            return getLrmInstance().getStringResource(klass, fileBase, key);
        }

/// <summary>
/// Returns the annotation font name.
/// </summary>
        public static string getAnnotationFont()
        {
            return annotationFont;
        }

/// <summary>
/// Returns the maximum label characters.
/// </summary>
        public static int getMaxLabelChars()
        {
            return maxLabelChars;
        }

/// <summary>
/// Returns the maximum text characters.
/// </summary>
        public static int getMaxTextChars()
        {
            return maxTextChars;
        }

/**
 * Creates a new text inset from the supplied parameters.
 *
 * @param constructorParams viewer and dataSet.
 * @return a text inset.
 */

        [JavaFlags(0x0c)]
                public
                static
                ITextInset newTextInset(object[] constructorParams)
        {
            string klass = Preference.getString(GraphicUtils.klass, "TextInset.klass", null);

            // A configured class name overrides the default, and only the default path checks that
            // exactly three arguments were passed.
            if (klass == null || StringImpl.trim(klass).Equals(""))
            {
                if (constructorParams.Length != 3)
                {
                    throw new IllegalArgumentException("invalid number of TextInset constructor arguments");
                }

                klass = "lornevia.application.imaging.utilities.TextInset";
            }

            return (ITextInset) ContextBroker.construct(klass, constructorParams);
        }

/**
 * Unselect the overlay that is referenced in the given PR model.
 *
 * @param model the PR model.
 */

        public static void unselectOverlayFromModel(DataSet model)
        {
            // Aspect 803 holds the selected overlay; it is cleared only after that overlay has
            // been unselected.
            var overlay = (DataSet) model.aspects(contextAspect).get(AspectTypes.selectedOverlay);

            if (overlay != null)
            {
                unselectOverlay(overlay);
                model.aspects(contextAspect).set(AspectTypes.selectedOverlay, null);
            }
        }

/**
 * Unselects all of the overlays that in the given presentation state.
 *
 * @param presentationState the presentation state.
 */

        public static void unselectAllOverlays(DataSet presentationState)
        {
            // Every Graphic under the presentation state is matched; a null result is treated as
            // there being nothing to unselect.
            DataEntity[] graphics = presentationState.select("//dicom:Graphic");

            if (graphics != null)
            {
                for (int i = 0; i < graphics.Length; i++)
                {
                    unselectOverlay((DataSet) graphics[i]);
                }
            }
        }

/**
 * Sets the label position of the given graphic text.
 *
 * @param graphic the graphic.
 */

        public static void setLabelPosition(DataSet graphic)
        {
            DataSet label = findLabel(graphic);

            if (label == null)
            {
                return;
            }

            setLabelPosition(graphic, label);
        }

/**
 * Sets the label position of the given graphic text.
 *
 * @param graphic the graphic.
 * @param text    the text to set position.
 */

        public static void setLabelPosition(DataSet graphic, DataSet text)
        {
            // The zero-length array only supplies the element type for toArray.
            var graphicData = new float[0];
            graphicData = (float[]) graphic.get(0x00700022).toArray(graphicData);

            // Point data is x, y pairs, so at least one point is needed to place a label; a graphic
            // without a label yet (a new measurement, whose label editLabel then makes) has none to place.
            if (text == null || graphicData.Length < 2)
            {
                return;
            }

            var labelPoint = new
                             Point2D.Float(graphicData[0], graphicData[1]);

            string graphicType = (string) graphic.getAt(0x20011071, 0, "");

            string location = Preference.getString(Class.FromType(typeof (GraphicUtils)), "AnnotationLabelLocation", "start");

            // Tag changes are batched between beginUpdate and endUpdate; both are always reached
            // once the point check passes.
            text.beginUpdate();

            // With "start", arrows and lines put the label on their second point and record index
            // 1; other shapes keep the first point and leave the stored index unchanged.
            if (StringImpl.equalsIgnoreCase(location, "start"))
            {
                if ((StringImpl.equalsIgnoreCase(graphicType, "ARROW") || StringImpl.equalsIgnoreCase(graphicType, "LINE")) &&
                    graphicData.Length >= 4)
                {
                    // This reads indices 2 and 3, so an arrow or line with a single point keeps
                    // the first point.
                    labelPoint.setLocation(graphicData[2], graphicData[3]);
                    text.setAt(0x20075035, 0, 1);
                }
            }
            else if (StringImpl.equalsIgnoreCase(location, "end"))
            {
                // With "end", arrows and lines keep the first point, while other shapes move to
                // the last pair. For 10 values that is indices 8 and 9, and the recorded point
                // index is 10/2 - 1 = 4.
                if (!(StringImpl.equalsIgnoreCase(graphicType, "ARROW") ||
                      StringImpl.equalsIgnoreCase(graphicType, "LINE")))
                {
                    labelPoint.setLocation(graphicData[graphicData.Length - 2], graphicData[graphicData.Length - 1]);
                    text.setAt(0x20075035, 0, (graphicData.Length/2) - 1);
                }
            }

            // The anchor is always rewritten, even when no rule above moved it off the first
            // point.
            text.set(0x00700014, new
                                 float[] {labelPoint.x, labelPoint.y});

            text.endUpdate();
        }

/// <summary>
/// Invokes the TextInset's editing process.
/// </summary>
/// <param name="viewer">the viewer.</param>
/// <param name="text">the text.</param>
        public static void editText(object viewer, DataSet text)
        {
            editText(viewer, text, null);
        }

/// <summary>
/// Invokes the TextInset's editing process.
/// </summary>
/// <param name="viewer">the viewer.</param>
/// <param name="text">the text.</param>
/// <param name="listener">the end edit listener.</param>
        public static void editText(object viewer, DataSet text, ITextInset.EndEditListener listener)
        {
            var constructorParams = new
                                    object[3];
            constructorParams[0] = viewer;
            constructorParams[1] = text;
            // The third argument caps how many characters the edit may hold.
            constructorParams[2] = new Integer(maxTextChars);

            ITextInset inset = newTextInset(constructorParams);

            // The inset is stored on the text's aspects, so later lookups of the text inset find
            // this editor.
            text.aspects(contextAspect).set(AspectTypes.textInset, inset);

            if (listener != null)
            {
                inset.addEndEditListener(listener);
            }
        }

/// <summary>
/// The graphic annotation holding an overlay (aspect 800); a nested graphic annotation stands for
/// its parent.
/// </summary>
        private static DataSet annotationOf(DataSet overlay)
        {
            var annotation = (DataSet) overlay.aspects(contextAspect).get(AspectTypes.annotation);
            if (annotation != null && annotation.contains(0x00700001))
            {
                annotation = annotation.getDataSetAt(0x00700001, 0);
            }
            return annotation;
        }

/// <summary>
/// The label of a graphic: the last text of its graphic annotation that carries the graphic's
/// group id (0x2001109B), or null. A lesion's length texts carry it too and come first (its label
/// is made when its drawing ends), so while it is drawn this gives a length text.
/// </summary>
        public static DataSet findLabel(DataSet graphic)
        {
            DataSet annotation = annotationOf(graphic);
            if (annotation == null || !graphic.contains(0x2001109B) || !annotation.contains(0x00700008))
            {
                return null;
            }
            int id = graphic.getIntAt(0x2001109B, 0);
            var texts = (DataSet[]) annotation.get(0x00700008).toArray(new DataSet[0]);
            for (int i = texts.Length - 1; i >= 0; i--)
            {
                if (texts[i].getIntAt(0x2001109B, 0, -1) == id)
                {
                    return texts[i];
                }
            }
            return null;
        }

/// <summary>
/// The graphic a label belongs to (the reverse of findLabel); a graphic stands for itself.
/// </summary>
        public static DataSet findGraphic(DataSet label)
        {
            if (!StringImpl.equalsIgnoreCase(label.name(), Dicom.Text))
            {
                return label;
            }
            DataSet annotation = annotationOf(label);
            if (annotation == null || !label.contains(0x2001109B) || !annotation.contains(0x00700009))
            {
                return null;
            }
            int id = label.getIntAt(0x2001109B, 0);
            var graphics = (DataSet[]) annotation.get(0x00700009).toArray(new DataSet[0]);
            for (int i = 0; i < graphics.Length; i++)
            {
                if (graphics[i].getIntAt(0x2001109B, 0, -1) == id && graphics[i].aspects(contextAspect).get(AspectTypes.parentGraphic) == null)
                {
                    graphics[i].aspects(contextAspect).set(AspectTypes.annotation, label.aspects(contextAspect).get(AspectTypes.annotation));
                    return graphics[i];
                }
            }
            return null;
        }

/// <summary>
/// Opens the text editor on the label of the graphic, making the label from the given template
/// first when the graphic has none.
/// </summary>
        public static void editLabel(object viewer, DataSet graphic, DataSet label)
        {
            DataSet text = findLabel(graphic);
            if (text == null)
            {
                text = generateLabelForGraphic(graphic, label, false);
                setLabelPosition(graphic, text);
            }
            var constructorParams = new object[] {viewer, text, new Integer(maxLabelChars)};
            ITextInset inset = newTextInset(constructorParams);
            text.aspects(contextAspect).set(AspectTypes.textInset, inset);
        }

/// <summary>
/// Writes the handle points of an overlay into its marker: the eight outline points (corners and
/// edge middles, clockwise from the top left) of rectangles and ellipses, the vertices of other
/// graphics, and the anchor point or the bounding box corners of a text.
/// </summary>
        public static void setMarkerData(DataSet graphic, DataSet marker)
        {
            if (marker == null)
            {
                return;
            }
            float[] points;
            if (graphic.contains(0x00700022))
            {
                points = (float[]) graphic.get(0x00700022).toArray(new float[0]);
                string type = (string) graphic.getAt(0x00700023, 0, "");
                string subType = (string) graphic.getAt(0x20011071, 0, "");
                if (points.Length >= 4 && (StringImpl.equalsIgnoreCase(type, "ELLIPSE") || StringImpl.equalsIgnoreCase(subType, "RECTANGLE")))
                {
                    float x0 = points[0], y0 = points[1], x1 = points[0], y1 = points[1];
                    for (int i = 0; i + 1 < points.Length; i += 2)
                    {
                        x0 = System.Math.Min(x0, points[i]);
                        x1 = System.Math.Max(x1, points[i]);
                        y0 = System.Math.Min(y0, points[i + 1]);
                        y1 = System.Math.Max(y1, points[i + 1]);
                    }
                    float xm = (x0 + x1) / 2, ym = (y0 + y1) / 2;
                    points = new float[] {x0, y0, xm, y0, x1, y0, x1, ym, x1, y1, xm, y1, x0, y1, x0, ym};
                }
            }
            else if (graphic.contains(0x00700014))
            {
                points = (float[]) graphic.get(0x00700014).toArray(new float[0]);
            }
            else if (graphic.contains(0x00700010) && graphic.contains(0x00700011))
            {
                float[] tl = (float[]) graphic.get(0x00700010).toArray(new float[0]);
                float[] br = (float[]) graphic.get(0x00700011).toArray(new float[0]);
                points = new float[] {tl[0], tl[1], br[0], tl[1], br[0], br[1], tl[0], br[1]};
            }
            else
            {
                return;
            }
            marker.beginUpdate();
            marker.set(0x00700022, points);
            marker.setAt(0x00700021, 0, points.Length / 2);
            marker.endUpdate();
        }

/// <summary>
/// Selects an overlay in an interactor model (aspect 803): its marker, a POINT graphic with the
/// handle points, joins the overlay's graphic annotation until the overlay is unselected.
/// </summary>
        public static void selectOverlay(DataSet model, DataSet graphic)
        {
            unselectOverlayFromModel(model);
            DataSet annotation = annotationOf(graphic);
            if (annotation != null)
            {
                DataSet marker = ContextBroker.infospace().createDataSet(Dicom.Graphic);
                marker.beginUpdate();
                marker.setAt(0x00700005, 0, "PIXEL");
                marker.setAt(0x00700020, 0, 2);
                marker.setAt(0x00700023, 0, "POINT");
                marker.setAt(0x20011050, 0, "marker.png");
                marker.setAt(0x00700024, 0, "N");
                marker.endUpdate();
                setMarkerData(graphic, marker);
                marker.aspects(contextAspect).set(AspectTypes.parentGraphic, graphic);
                graphic.aspects(contextAspect).set(AspectTypes.markerObject, marker);
                annotation.add(0x00700009, marker);
            }
            model.aspects(contextAspect).set(AspectTypes.selectedOverlay, graphic);
        }

/// <summary>
/// Takes the marker of a selected overlay out of its graphic annotation.
/// </summary>
        public static void unselectOverlay(DataSet graphic)
        {
            var marker = (DataSet) graphic.aspects(contextAspect).get(AspectTypes.markerObject);
            if (marker == null)
            {
                return;
            }
            DataSet annotation = annotationOf(graphic);
            if (annotation != null && annotation.contains(0x00700009, marker))
            {
                annotation.remove(0x00700009, marker);
            }
            graphic.aspects(contextAspect).remove(AspectTypes.markerObject);
        }

/// <summary>
/// A hit marker, standing for its overlay and reported as a marker hit, or else the first hit of
/// the given data set name.
/// </summary>
        public static HitResults getHitObject(DataSet[] hits, string name)
        {
            var result = new HitResults();
            for (int i = 0; hits != null && i < hits.Length && result.hitObject == null; i++)
            {
                result.hitObject = (DataSet) hits[i].aspects(contextAspect).get(AspectTypes.parentGraphic);
                result.markerHit = result.hitObject != null;
            }
            for (int i = 0; hits != null && i < hits.Length && result.hitObject == null; i++)
            {
                if (StringImpl.equalsIgnoreCase(hits[i].name(), name))
                {
                    result.hitObject = hits[i];
                }
            }
            return result;
        }

/**
 * Creates a graphic annotation id.
 *
 * @param the the presention state
 * @return the new graphic annotation id.
 */

        public static int generateGraphicAnnotationID(DataSet presentationState)
        {
            int graphicAnnotationID;

            // An absent or empty annotation sequence starts numbering at 1.
            if (!presentationState.contains(0x00700001) || presentationState.sizeOf(0x00700001) == 0)
            {
                graphicAnnotationID = 1;
            }
            else
            {
                var annotations = new DataSet[0];
                annotations = (DataSet[]) presentationState.get(0x00700001).toArray(annotations);
                var ids = new int[annotations.Length];

                for (int i = 0; i < annotations.Length; i++)
                {
                    DataSet annotation = annotations[i];

                    if (annotation.contains(0x20011048))
                    {
                        // Parsing goes through the value's string form, so a stored id that is not
                        // an integer throws here.
                        int id = Integer.parseInt(annotation.getAt(0x20011048, 0).
                            ToString());

                        ids[i] = id;
                    }
                }

                // This branch is reached only when the sequence holds no entries, because the ids
                // array always has one slot per annotation.
                if (ids.Length == 0)
                {
                    graphicAnnotationID = 1;
                }
                else
                {
                    // Annotations without the id tag leave a 0 in their slot, so after sorting
                    // those zeros lead the array and count as taken values below 1.
                    Arrays.sort(ids);

                    graphicAnnotationID = 1;

                    // When the smallest id is above 1, id 1 is free and is returned. Otherwise the
                    // walk below climbs through consecutive or repeated ids and returns one past
                    // the end of the first run; for sorted ids {0, 1, 2, 4} the result is 3.
                    if (ids[0] <= 1)
                    {
                        int graphicID = ids[0];
                        int i = 1;

                        // A gap larger than 1 stops the walk, so a free id inside the range is
                        // reused before a new highest one is made.
                        while (i < ids.Length && (ids[i] - graphicID) <= 1)
                        {
                            graphicID = ids[i];
                            i++;
                        }

                        graphicAnnotationID = graphicID + 1;
                    }
                }
            }

            return graphicAnnotationID;
        }

/**
 * Gets a new graphic annotation with a new ID.
 * 
 * @param presentationState the presentation state to get a new graphic annotation from.
 * @return presentationState if supplied a new graphic annotation, otherwise null.
 */

        public static DataSet getGraphicAnnotation(DataSet presentationState)
        {
            DataSet graphicAnnotation = null;

            if (presentationState == null)
            {
                return graphicAnnotation;
            }

            graphicAnnotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);

            // The id is computed before the new annotation is added, so the new one is not counted
            // against itself.
            int graphicAnnotationID = generateGraphicAnnotationID(presentationState);

            graphicAnnotation.setAt(0x20011048, 0, graphicAnnotationID);

            // The add is wrapped in an update bracket so listeners see a single change.
            presentationState.beginUpdate();
            presentationState.add(0x00700001, graphicAnnotation);
            presentationState.endUpdate();

            return graphicAnnotation;
        }

/**
 * Generates a label data set for the given graphic.
 *
 * @param graphic graphic to generate label from.
 * @return the new text object.
 */

        public static DataSet generateLabelForGraphic(DataSet graphic)
        {
            return generateLabelForGraphic(graphic, null, false);
        }

/**
 * Generates a label data set for the given graphic and copy the specified label.
 *
 * @param graphic      graphic to generate label from.
 * @param label        the label to be copied.
 * @param sharePolicy  true to share the label; false to copy the label.
 * @return the new text object.
 */
        public static DataSet generateLabelForGraphic(DataSet graphic, DataSet label, bool sharePolicy)
        {
            // Aspect 800 must hold the presentation state, because it is dereferenced below
            // without a null check.
            var presentationState = (DataSet) graphic.aspects(contextAspect).get(AspectTypes.annotation);
            // A graphic with no group id gets 1 written back, so the graphic and its label always
            // carry the same id.
            int graphicAnnotationID = graphic.getIntAt(0x2001109B, 0, 1);
            graphic.setAt(0x2001109B, 0, graphicAnnotationID);

            DataSet text = null;
            // A new label uses the configured font. A shared label is a fresh text that shares the
            // given one, and otherwise the given label is copied whole.
            if (label == null)
            {
                text = ContextBroker.infospace().createDataSet(Dicom.Text);
                //Text font is delibrately set here rather than passing it by label object.
                text.setAt(0x2001106D, 0, annotationFont);
            }
            else if (sharePolicy)
            {
                text = ContextBroker.infospace().createDataSet(Dicom.Text);
                text.share(label);
            }
            else
            {
                text = (DataSet) label.copy();
            }
            text.setAt(0x2001109B, 0, graphicAnnotationID);
            
            text.setAt(0x20011080, 0, "TOPRIGHT");

            // Clearing the text here also clears text that came from a copied or shared label.
            text.setAt(0x00700006, 0, ""); // Initialise with empty string

            // The graphic's layer order is carried over so the label stacks with its shape.
            if (graphic.contains(0x20011055))
            {
                int layerOrder = graphic.getIntAt(0x20011055, 0);
                text.setAt(0x200110A3, 0, layerOrder);
            }

            text.aspects(contextAspect).set(AspectTypes.annotation, graphic.aspects(contextAspect).get(AspectTypes.annotation));

            DataSet graphicAnnotation = presentationState;

            // The label goes into the first graphic annotation when one exists; otherwise it is
            // added to the presentation state itself.
            if (graphicAnnotation.contains(0x00700001))
            {
                graphicAnnotation = graphicAnnotation.getDataSetAt(0x00700001, 0);
            }

            graphicAnnotation.add(0x00700008, text);

            return text;
        }

/**
 * Indicates whether the given image has a square pixel matrix.
 *
 * @param image the image.
 * @return <code>true</code> is the matrix is square.
 */

        public static bool isValidPixelSpacing(DataSet image)
        {
            if (image != null)
            {
                double[] pixelSpacing = ImagingUtility.getPixelSpacing(image, null);

                if (pixelSpacing == null)
                {
                    return false;
                }

                // Spacing must have exactly two values differing by no more than 0.001; for
                // example 0.5 and 0.5004 pass. A null image counts as valid.
                if ((pixelSpacing.Length != 2) ||
                    (java.lang.Math.abs(pixelSpacing[0] - pixelSpacing[1]) > 1E-3))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
