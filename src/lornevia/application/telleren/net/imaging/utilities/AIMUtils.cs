/*
 * Converts annotations in both directions between presentation-state datasets and AIM
 * ImageAnnotation XML. createAnnotationsFromPresentationState builds annotation proxies from a
 * dataset, and WriteAnnotationsToString joins their serialized forms under one Annotations root
 * element. ReadAnnotationsFromString reverses that: it splits the root and parses each child back
 * into a proxy. createPresentationStateFromAim parses AIM XML through an "aim" namespace prefix
 * and builds a new presentation state. In it, Ref3D-named annotations become pseudo image
 * references that carry plane geometry, and all other annotations become graphic annotations with
 * texts, graphics and an image reference. Every dataset and attribute comes from the default
 * infospace returned by ContextBroker.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using valnenor;


namespace lornevia.application.telleren.net.imaging.utilities
{
    /// <summary>
    /// Holds only static helpers, and the private constructor prevents instances. The reading and
    /// writing halves rely on each other's layouts: instance numbers stand in for pseudo image
    /// UIDs, and the "Ref3D" name marks 3D plane annotations in both directions.
    /// </summary>
    public sealed class AIMUtils
    {
        static string aimVersion = "3.0";
        static string aimComment = "";
        /// <summary>
        /// Name given to an exported graphic annotation that has no 0x65091800 value.
        /// </summary>
        static string aimName = "Markup";
        /// <summary>
        /// XPath prefix that createPresentationStateFromAim binds to aimNameSpace; every
        /// SelectNodes or SelectSingleNode query with this prefix must run with that namespace
        /// manager.
        /// </summary>
        const string aimPre = "aim";
        const string aimNameSpace = "gme://caCORE.caCORE/3.2/edu.northwestern.radiology.AIM";
        /// <summary>
        /// Annotation name that marks a 3D plane reference. It is written for each pseudo image on
        /// export and checked on import to route the annotation into the pseudo image sequence.
        /// </summary>
        const string Reference3D = "Ref3D";

        /// <summary>
        /// Private so that the class can't be instantiated; all members are static.
        /// </summary>
        private AIMUtils()
        {
        }

        /// <summary>
        /// Flattens the base plane of a pseudo image's first presented state into nine doubles,
        /// three from each of 0x20075116, 0x20075117 and 0x20075118. completeVolumeGeometry writes
        /// the origin, X vector and Y vector under those tags, so the result runs origin xyz, then
        /// X xyz, then Y xyz. It walks the same nesting that completePseudoImageReference builds.
        /// </summary>
        private static double[] get3DPlaneVectors(DataSet pseudoImgRef)
        {
            double[] nativeVectors = new double[9];

            // Each step takes item 0 only. A pseudo image built by this class has exactly one
            // presented state, base plane and geometry.
            DataSet presentedStates = pseudoImgRef.getDataSetAt(0x20075101, 0);
            DataSet presentedState = presentedStates.getDataSetAt(0x20075102, 0);
            DataSet basePlaneGeometry = presentedState.getDataSetAt(0x20075108, 0);
            double[] vectorX = (double[])basePlaneGeometry
                .get(0x20075116)
                .toArray(new double[0]);
            double[] vectorY = (double[])basePlaneGeometry
                .get(0x20075117)
                .toArray(new double[0]);
            double[] vectorZ = (double[])basePlaneGeometry
                .get(0x20075118)
                .toArray(new double[0]);

            // Only the first three values of each triple are read. A triple with fewer than three
            // values raises IndexOutOfRangeException.
            nativeVectors[0] = vectorX[0];
            nativeVectors[1] = vectorX[1];
            nativeVectors[2] = vectorX[2];
            nativeVectors[3] = vectorY[0];
            nativeVectors[4] = vectorY[1];
            nativeVectors[5] = vectorY[2];
            nativeVectors[6] = vectorZ[0];
            nativeVectors[7] = vectorZ[1];
            nativeVectors[8] = vectorZ[2];

            return nativeVectors;
        }

        /// <summary>
        /// Builds the presented-state tree under a pseudo image reference as 0x20075101 ›
        /// presentedState › 0x20075102 › geometry › 0x20075108 › base plane. get3DPlaneVectors
        /// later reads back exactly this nesting, so both must change together.
        /// </summary>
        private static void completePseudoImageReference(XmlNode imageAnnotation, DataSet pseudoImgRef, XmlNamespaceManager nsm)
        {
            Infospace infospace = ContextBroker.infospace();

            DataAttribute presentedStates = infospace.createDataAttribute(0x20075101);
            DataSet presentedState = infospace.createDataSet("volume:Render3D");
            presentedStates.add(presentedState);

            presentedState.setAt(0x20075149, 0, "REFORMAT");

            DataAttribute viewingParameters = infospace.createDataAttribute(0x20075100);
            DataSet viewingParameter = infospace.createDataSet("volume:Series");
            // The viewing parameters and pixel transformation items each carry "0" under
            // 0x20075147.
            viewingParameter.setAt(0x20075147, 0, "0");
            viewingParameters.add(viewingParameter);
            presentedState.set(viewingParameters);

            DataAttribute pixelTransformations = infospace.createDataAttribute(0x20075103);
            DataSet pixelTransformation = infospace.createDataSet("volume:Volume");
            pixelTransformation.setAt(0x20075147, 0, "0");
            pixelTransformations.add(pixelTransformation);
            presentedState.set(pixelTransformations);

            DataAttribute basePlane = infospace.createDataAttribute(0x20075102);
            DataSet geometry = infospace.createDataSet("volume:Geometry");
            basePlane.add(geometry);
            presentedState.set(basePlane);
            // The geometry item is already attached to the tree, so filling it in afterwards still
            // lands inside presentedState.
            completeVolumeGeometry(geometry, imageAnnotation, nsm);

            // The whole tree is attached to the pseudo image reference only once it is complete.
            pseudoImgRef.set(presentedStates);
        }

        /// <summary>
        /// Reads plane geometry from the annotation's SpatialCoordinate nodes in document order:
        /// the first is taken as the origin, the second as the X vector and the third as the Y
        /// vector. Fewer than three nodes makes the indexer return null and the attribute reads
        /// throw.
        /// </summary>
        private static void completeVolumeGeometry(DataSet geometry, XmlNode imageAnnotation, XmlNamespaceManager nsm)
        {
            Infospace infospace = ContextBroker.infospace();

            XmlNodeList geometryNodes = imageAnnotation.SelectNodes(".//" + aimPre + ":SpatialCoordinate", nsm);
            XmlNode origin = geometryNodes[0];
            XmlNode vectorX = geometryNodes[1];
            XmlNode vectorY = geometryNodes[2];

            DataAttribute basePlane = infospace.createDataAttribute(0x20075108);
            geometry.set(basePlane);

            DataSet m_basePlaneGeometry = infospace.createDataSet("volume:BasePlane");
            basePlane.add(m_basePlaneGeometry);
            
            // Parsing with the invariant culture keeps "." as the decimal separator whatever the
            // machine's locale; a value such as "1.5" would otherwise misparse under locales that
            // use a comma.
            double[] originVector = new double[] {
				Convert.ToDouble(origin.Attributes["x"].Value, CultureInfo.InvariantCulture), 
				Convert.ToDouble(origin.Attributes["y"].Value, CultureInfo.InvariantCulture), 
				Convert.ToDouble(origin.Attributes["z"].Value, CultureInfo.InvariantCulture) 
			};
            double[] vectorXVector = new double[] {
				Convert.ToDouble(vectorX.Attributes["x"].Value, CultureInfo.InvariantCulture), 
				Convert.ToDouble(vectorX.Attributes["y"].Value, CultureInfo.InvariantCulture), 
				Convert.ToDouble(vectorX.Attributes["z"].Value, CultureInfo.InvariantCulture) 
			};
            double[] vectorYVector = new double[] {
				Convert.ToDouble(vectorY.Attributes["x"].Value, CultureInfo.InvariantCulture), 
				Convert.ToDouble(vectorY.Attributes["y"].Value, CultureInfo.InvariantCulture), 
				Convert.ToDouble(vectorY.Attributes["z"].Value, CultureInfo.InvariantCulture) 
			};

            // 3D plane
            m_basePlaneGeometry.set(0x20075116, originVector);
            // The X and Y vectors go to the tags that get3DPlaneVectors reads as its second and
            // third triples.
            m_basePlaneGeometry.set(0x20075117, vectorXVector);
            m_basePlaneGeometry.set(0x20075118, vectorYVector);
        }

        /// <summary>
        /// Takes the series UID from the first referenced series item, or else from the first
        /// pseudo-images-per-series item. It returns empty when neither exists. Imported states
        /// that have only Ref3D annotations lack 0x00081115, but their pseudo image container still
        /// carries the series UID, so the fallback finds it.
        /// </summary>
        private static string getSeriesInstanceUid(DataSet presentation)
        {
            string seriesUID = string.Empty;

            if (presentation.contains(0x00081115))
            {
                DataSet referencedSeriesSequence = presentation.getDataSetAt(0x00081115, 0);
                seriesUID = referencedSeriesSequence.getStringAt(0x0020000E, 0);
            }
            else if (presentation.contains(0x2007510A))
            {
                DataSet referencedSeriesSequence = presentation.getDataSetAt(0x2007510A, 0);
                seriesUID = referencedSeriesSequence.getStringAt(0x0020000E, 0);
            }

            return seriesUID;
        }

        /// <summary>
        /// Maps a graphic item to a shape proxy by its 0x00700023 type, ignoring case. Only ELLIPSE
        /// and POLYLINE produce a shape; any other type, or a null item, yields null, which the
        /// caller drops.
        /// </summary>
        private static GeometricShapeProxy extractGeometricShape(DataSet graphic)
        {
            GeometricShapeProxy geometricShape = null;
            if (graphic == null)
            {
                return geometricShape;
            }

            string graphicType = graphic.getStringAt(0x00700023, 0, "");
            if (string.Equals(graphicType, "ELLIPSE", StringComparison.OrdinalIgnoreCase))
            {
                geometricShape = new EllipseProxy();
            }
            else if (string.Equals(graphicType, "POLYLINE", StringComparison.OrdinalIgnoreCase))
            {
                geometricShape = new PolylineProxy();
            }
            else
            {
                return geometricShape;
            }

            // The flat point array and its length go to the proxy unchanged; with x,y pairs as
            // createGraphics writes them, 3 points give 6 floats.
            float[] graphicData = (float[])graphic.get(0x00700022).toArray(new float[0]);
            geometricShape.SetSpatialCoordinateCollection(graphicData, graphicData.Length);
            // The shape ID is copied only when present. createGraphics writes it only for positive
            // IDs.
            if (graphic.contains(0x2001109B))
            {
                geometricShape.SetShapeID(graphic.getIntAt(0x2001109B, 0));
            }

            return geometricShape;
        }

        /// <summary>
        /// Returns null for a null item. Otherwise it returns a proxy, even when the text is empty,
        /// so the caller's text list keeps one entry per text item.
        /// </summary>
        private static TextAnnotationProxy extractTextAnnotation(DataSet text)
        {
            TextAnnotationProxy textAnnotation = null;
            if (text == null)
            {
                return textAnnotation;
            }

            textAnnotation = new TextAnnotationProxy();

            string unformattedText = text.getStringAt(0x00700006, 0, string.Empty);
            // An item without text gets no text and no connector points.
            if (string.IsNullOrEmpty(unformattedText))
            {
                return textAnnotation;
            }

            textAnnotation.SetText(unformattedText);

            if (text.contains(0x00700014))
            {
                // Anchor coordinates are wrapped in a multipoint proxy as a flat list; createText
                // writes a single x,y pair here.
                float[] connectorPoints = (float[])text.get(0x00700014).toArray(new float[0]);
                MultiPointProxy connectorPointsList = new MultiPointProxy();
                connectorPointsList.SetSpatialCoordinateCollection(connectorPoints, connectorPoints.Length);

                textAnnotation.SetConnectorPoints(connectorPointsList);
            }

            return textAnnotation;
        }

        /// <summary>
        /// Produces the image proxy for a graphic annotation. A real image reference supplies the
        /// SOP class and instance UIDs. A pseudo image supplies its instance number as the instance
        /// UID and leaves the class UID empty, and createImageReference reads that empty class UID
        /// as a sign of a pseudo image on import.
        /// </summary>
        private static ImageProxy extractImageInformation(DataSet ga)
        {
            string sopClassUID = string.Empty;
            string sopInstanceUID = string.Empty;
            if (ga.contains(0x00081140))
            {
                DataSet imageReference = ga.getDataSetAt(0x00081140, 0);
                sopClassUID = imageReference.getStringAt(0x00081150, 0);
                sopInstanceUID = imageReference.getStringAt(0x00081155, 0);
            }
            else if (ga.contains(0x2007510B))
            {
                DataSet pseudoImageReference = ga.getDataSetAt(0x2007510B, 0);
                sopInstanceUID = Convert.ToString(pseudoImageReference.getIntAt(0x00200013, 0));
            }

            var image = new ImageProxy();
            image.setSopClassUID(sopClassUID);
            image.setSopInstanceUID(sopInstanceUID);
            return image;
        }

        /// <summary>
        /// Nests one image in one series in one study. Each graphic annotation gets its own
        /// reference chain, even when several point to the same image.
        /// </summary>
        private static DicomImageReferenceProxy createDicomImageRef(string studyID, string seriesID, ImageProxy img)
        {
            ImageSeriesProxy series = new ImageSeriesProxy();
            series.setInstanceUID(seriesID);
            series.setImageCollection(new ImageProxy[] { img });

            var study = new ImageStudyProxy();
            study.setInstanceUID(studyID);
            study.setSeries(series);

            var imageReference = new DicomImageReferenceProxy();
            imageReference.setImageStudy(study);
            return imageReference;
        }

        /// <summary>
        /// Turns a presentation state into AIM annotations: one per graphic annotation, named by
        /// its kind (0x65091800), commented with its layer and identified by its number, referencing its image
        /// and carrying its shapes and texts; and one "Ref3D" annotation per pseudo image, holding
        /// the plane of the 3D view (origin, X and Y vectors) that the pseudo image stands for.
        /// </summary>
        public static AnnotationProxy[] createAnnotationsFromPresentationState(DataNode presentationState)
        {
            // Ref3D annotations are added first, then graphic annotations in sequence order, so
            // the output order is stable for a given dataset.
            ArrayList annotationsList = new ArrayList();
            DataSet presentation = (DataSet)presentationState;
            string seriesUid = getSeriesInstanceUid(presentation);
            string studyUid = presentation.getStringAt(0x0020000D, 0, string.Empty);

            // Only the first pseudo-images-per-series item is read. The importer creates exactly
            // one.
            if (presentation.contains(0x2007510A))
            {
                DataSet pseudoImagesPerSeries = presentation.getDataSetAt(0x2007510A, 0);
                for (int i = 0; i < pseudoImagesPerSeries.sizeOf(0x2007510B, 0); i++)
                {
                    DataSet pseudoImgRef = pseudoImagesPerSeries.getDataSetAt(0x2007510B, i);
                    // The pseudo image's instance number becomes the annotation UID.
                    // createPresentationStateFromAim parses it back with Convert.ToInt32.
                    ImageAnnotationProxy reference = newAnnotation(Reference3D, aimComment, Convert.ToString(pseudoImgRef.getIntAt(0x00200013, 0)));
                    MultiPointProxy plane = new MultiPointProxy();
                    // The nine plane values go out as a single multipoint shape, with the origin
                    // and both vectors in one flat list.
                    double[] vectors = get3DPlaneVectors(pseudoImgRef);
                    plane.SetSpatialCoordinateCollection(vectors, vectors.Length);
                    reference.SetGeometricShapeCollection(new GeometricShapeProxy[] { plane });
                    annotationsList.Add(reference);
                }
            }

            for (int i = 0; i < presentation.sizeOf(0x00700001, 0); i++)
            {
                DataSet ga = presentation.getDataSetAt(0x00700001, i);
                // A missing number reads as -1 and becomes an empty UID. initGraphicAnnotation
                // turns an empty UID back into "no number", so the round trip stays symmetric.
                int number = ga.getIntAt(0x65091700, 0, -1);
                // The kind under 0x65091800 becomes the name, and the importer passes that name to
                // createDefaultGraphic to choose the graphic type.
                ImageAnnotationProxy annotation = newAnnotation(ga.getStringAt(0x65091800, 0, aimName), ga.getStringAt(0x00700002, 0, aimComment), number < 0 ? string.Empty : Convert.ToString(number));
                annotation.SetImageReferenceCollection(new ImageReferenceProxy[] { createDicomImageRef(studyUid, seriesUid, extractImageInformation(ga)) });
                ArrayList shapes = new ArrayList();
                // Graphics whose type extractGeometricShape doesn't map are skipped rather than
                // stored as nulls.
                for (int j = 0; j < ga.sizeOf(0x00700009, 0); j++)
                {
                    GeometricShapeProxy shape = extractGeometricShape(ga.getDataSetAt(0x00700009, j));
                    if (shape != null)
                    {
                        shapes.Add(shape);
                    }
                }
                annotation.SetGeometricShapeCollection((GeometricShapeProxy[])shapes.ToArray(typeof(GeometricShapeProxy)));
                ArrayList texts = new ArrayList();
                // Unlike shapes, every text item adds an entry, because extractTextAnnotation
                // returns null only for a null item.
                for (int j = 0; j < ga.sizeOf(0x00700008, 0); j++)
                {
                    texts.Add(extractTextAnnotation(ga.getDataSetAt(0x00700008, j)));
                }
                annotation.SetTextAnnotationCollection((TextAnnotationProxy[])texts.ToArray(typeof(TextAnnotationProxy)));
                annotationsList.Add(annotation);
            }

            // ToArray with the element type gives a typed array that can be cast to
            // AnnotationProxy[].
            return (AnnotationProxy[])annotationsList.ToArray(typeof(AnnotationProxy));
        }

        /// <summary>
        /// Every annotation built here is an image annotation with just these three fields set; the
        /// caller adds references, shapes and texts.
        /// </summary>
        private static ImageAnnotationProxy newAnnotation(string name, string comment, string uid)
        {
            ImageAnnotationProxy annotation = new ImageAnnotationProxy();
            annotation.SetName(name);
            annotation.SetComment(comment);
            annotation.SetUID(uid);
            return annotation;
        }

        /// <summary>
        /// Serializes each annotation separately, then merges the results into one document whose
        /// root element is Annotations, with one child per annotation. ReadAnnotationsFromString
        /// expects exactly that shape.
        /// </summary>
        public static string WriteAnnotationsToString(AnnotationProxy[] annotations)
        {
            string xmlString = string.Empty;
            // An empty array gives an empty string rather than an empty Annotations element.
            if (annotations.Length == 0)
            {
                return xmlString;
            }

            XmlModelProxy serializer = new XmlModelProxy();
            XmlNode rootNode = null;
            XmlDocument rootDocument = null;
            for (int i = 0; i < annotations.Length; i++)
            {
                string serializedAnnotation = serializer.WriteAnnotationToString(annotations[i]);
                // If any annotation fails to serialize, the whole result is an empty string, and
                // the already merged annotations are discarded.
                if (string.IsNullOrEmpty(serializedAnnotation))
                {
                    return "";
                }
                XmlDocument childDocument = new XmlDocument();
                childDocument.LoadXml(serializedAnnotation);

                // The root document is built lazily on the first annotation, because its XML
                // declaration is copied from that annotation's serialized form.
                if (rootDocument == null)
                {
                    rootDocument = new XmlDocument();
                    rootDocument.AppendChild(rootDocument.ImportNode(getXmlDeclaration(childDocument), true));
                    rootNode = rootDocument.CreateElement("Annotations");
                    rootDocument.AppendChild(rootNode);
                }

                // Get the nodes to import
                XmlNode n = childDocument.SelectSingleNode("/*");
                // The child's document element is imported into rootDocument before appending,
                // because XmlNode instances can't move between documents directly.
                rootNode.AppendChild(rootDocument.ImportNode(n, true));
            }

            xmlString = getXmlDocString(rootDocument);
            return xmlString;
        }

        /// <summary>
        /// Writes the document through an XmlTextWriter over a StringWriter, so the declaration and
        /// all nodes end up in the returned string.
        /// </summary>
        private static string getXmlDocString(XmlDocument xmlDoc)
        {
            string docString = string.Empty;
            StringWriter writer = new StringWriter();
            XmlTextWriter w = new XmlTextWriter(writer);
            xmlDoc.WriteTo(w);
            docString = writer.ToString();
            return docString;
        }

        /// <summary>
        /// Returns the document's first child if it is an XML declaration, otherwise null.
        /// </summary>
        private static XmlNode getXmlDeclaration(XmlDocument xmlDoc)
        {
            XmlNode node = xmlDoc.FirstChild;
            if (!(node is XmlDeclaration))
            {
                node = null;
            }

            return node;
        }

        /// <summary>
        /// Parses the AIM string into an array of AIM annotations.
        /// </summary>
        /// <param name="annotations">The aim annotations in the form of an XML string.</param>
        /// <returns>An array of AnnotationProxy.</returns>
        public static AnnotationProxy[] ReadAnnotationsFromString(string annotations)
        {
            ArrayList annotationsList = new ArrayList();
            XmlModelProxy serializer = new XmlModelProxy();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(annotations);
            XmlNode xmlDec = getXmlDeclaration(xmlDoc);

            // Only direct children of a root named Annotations are read, so a single
            // ImageAnnotation document without that wrapper yields an empty array.
            XmlNodeList nodes = xmlDoc.SelectNodes("/Annotations/*");
            foreach (XmlNode n in nodes)
            {
                XmlDocument singleAnnotDoc = new XmlDocument();

                // Append XML header that some serializer require
                if (xmlDec != null)
                {
                    // Each annotation becomes its own document, prefixed with the outer
                    // declaration when there is one, and is then serialized back to a string for
                    // the parser.
                    singleAnnotDoc.AppendChild(singleAnnotDoc.ImportNode(xmlDec, true));
                }
                singleAnnotDoc.AppendChild(singleAnnotDoc.ImportNode(n, true));
                string singleAnnotString = getXmlDocString(singleAnnotDoc);

                ImageAnnotationProxy annot = new ImageAnnotationProxy();
                // Every parsed element is read as an image annotation, whatever its element name.
                serializer.ReadFromXmlString(annot, singleAnnotString);
                annotationsList.Add(annot);
            }

            return (AnnotationProxy[])annotationsList.ToArray(typeof(AnnotationProxy));
        }

        /// <summary>
        /// Builds a new presentation state from AIM XML. Its fixed header has a fresh SOP instance
        /// UID and instance number 1, and its study and series UIDs come from the first ImageStudy
        /// and ImageSeries in the document. Each Ref3D annotation adds a pseudo image under one
        /// shared per-series container. Each other annotation becomes a graphic annotation with an
        /// image or pseudo image reference, texts and graphics. Distinct real images are gathered
        /// into the series reference afterwards.
        /// </summary>
        public static DataNode createPresentationStateFromAim(string aimString)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(aimString);

            // All AIM lookups below use the aim prefix, so it must be bound to the AIM namespace
            // before any query runs.
            XmlNamespaceManager nsm = new XmlNamespaceManager(doc.NameTable);
            nsm.AddNamespace(aimPre, aimNameSpace);
            XmlNode xmlDec = getXmlDeclaration(doc);

            // Use default infospace
            Infospace infospace = ContextBroker.infospace();
            DataSet presentationState = infospace.createDataSet(Dicom.PresentationState);

            // The UID generator is bound by name through ContextBroker, so a fresh SOP instance
            // UID is drawn on each call.
            DicomUIDGenerator uidGenerator = (DicomUIDGenerator)ContextBroker.bindToObject("#UIDGenerator");
            presentationState.set(0x00080016, "1.2.840.10008.5.1.4.1.1.11.1");
            presentationState.set(0x00080018, uidGenerator.getNextUID());
            presentationState.set(0x00080060, "PR");
            presentationState.set(0x00080070, "TALVETRO");
            presentationState.set(0x00700080, "Markups");
            presentationState.set(0x00700084, "I-Response");

            presentationState.setAt(0x00200013, 0, 1);

            // ReferencedSeriesSequence (0008,1115)
            DataAttribute normalAlternateSequence = infospace.createDataAttribute(0x00081115);
            // A missing ImageSeries or ImageStudy node makes these lookups throw
            // NullReferenceException.
            string seriesInstanceUid = getSeriesInstanceUid(doc, nsm);
            DataSet imageSeriesReference = infospace.createDataSet(Dicom.ImagesPerSeriesReference);
            imageSeriesReference.set(0x0020000E, seriesInstanceUid);
            normalAlternateSequence.set(imageSeriesReference);
            string studyInstanceUid = getStudyInstanceUid(doc, nsm);
            presentationState.set(0x0020000D, studyInstanceUid);
            // The image references attribute is attached to the series item now but filled only
            // after the loop, once duplicates have been merged.
            DataAttribute imageReferences = infospace.createDataAttribute(0x00081140);
            imageSeriesReference.set(imageReferences);

            XmlNodeList nodes = doc.SelectNodes(".//" + aimPre + ":ImageAnnotation", nsm);
            // Keyed by SOP instance UID, so an image referenced by several annotations is listed
            // once; the first reference wins. Hashtable enumeration order isn't insertion order,
            // so the final list order isn't tied to the annotation order.
            Hashtable referencedImages = new Hashtable();

            DataAttribute graphicsAnnotationSequence = infospace.createDataAttribute(0x00700001);
            presentationState.set(graphicsAnnotationSequence);

            // iterate over each annotation
            foreach (XmlNode imageAnnotation in nodes)
            {
                // the name will tell whether it is a regular annotation or reference to a 3D reference
                string name = imageAnnotation.Attributes["name"].Value;
                if (Reference3D.Equals(name))
                {
                    DataAttribute pseudoImgRefSeq;
                    // The single pseudo-images-per-series item is created on the first Ref3D
                    // annotation and reused after that, so every pseudo image ends up under item
                    // 0, where get3DPlaneVectors and getSeriesInstanceUid look.
                    if (!presentationState.contains(0x2007510A))
                    {
                        DataAttribute pseudoImagesReferences = infospace.createDataAttribute(0x2007510A);
                        DataSet pseudoImageReferencePerSeries = infospace.createDataSet(Dicom.PseudoImagesPerSeriesReference);
                        pseudoImgRefSeq = infospace.createDataAttribute(0x2007510B);
                        pseudoImageReferencePerSeries.set(0x0020000E, seriesInstanceUid);
                        pseudoImageReferencePerSeries.set(pseudoImgRefSeq);
                        pseudoImagesReferences.add(pseudoImageReferencePerSeries);
                        presentationState.set(pseudoImagesReferences);
                    }
                    else
                    {
                        DataSet pseudoImageReferencePerSeries = presentationState.getDataSetAt(0x2007510A, 0);
                        pseudoImgRefSeq = pseudoImageReferencePerSeries.get(0x2007510B);
                    }

                    DataSet pseudoImgRef = infospace.createDataSet(Dicom.PseudoImageReference);
                    // The UID must be an integer string, since it becomes the pseudo image's
                    // instance number; a non-numeric value raises FormatException.
                    int uid = Convert.ToInt32(imageAnnotation.Attributes["uniqueIdentifier"].Value);
                    pseudoImgRef.setAt(0x00200013, 0, uid);
                    completePseudoImageReference(imageAnnotation, pseudoImgRef, nsm);
                    pseudoImgRefSeq.add(pseudoImgRef);
                    continue;
                }

                //*** this must be a regular annotation ***
                DataSet annotation = initGraphicAnnotation(imageAnnotation, nsm);

                // Create AnnotationReferences - images, pseudo images or 3D
                DataSet imgRef = createImageReference(imageAnnotation, nsm);
                // A pseudo image reference is attached only to its own annotation and isn't added
                // to the series-level image list.
                if (imgRef.name().Equals(Dicom.PseudoImageReference))
                {
                    DataAttribute pseudoImageReferences = infospace.createDataAttribute(0x2007510B);
                    pseudoImageReferences.add(imgRef);
                    annotation.set(pseudoImageReferences);
                }
                else
                {
                    // The referenced series sequence is attached only when at least one real image
                    // is referenced, so a state with only pseudo images keeps its series UID
                    // solely in the pseudo container.
                    if (!presentationState.contains(0x00081115))
                    {
                        presentationState.set(normalAlternateSequence);
                    }

                    DataAttribute refs = infospace.createDataAttribute(0x00081140);
                    refs.add(imgRef);
                    annotation.set(refs);
                    string refSOPInstanceUid = imgRef.getStringAt(0x00081155, 0);
                    if (!referencedImages.ContainsKey(refSOPInstanceUid))
                    {
                        referencedImages.Add(refSOPInstanceUid, imgRef);
                    }
                }

                // Create Text and Graphics
                DataAttribute texts = createText(imageAnnotation, nsm);
                annotation.set(texts);

                // The annotation name is passed as the description that selects the graphic type
                // in createDefaultGraphic.
                DataAttribute graphics = createGraphics(imageAnnotation, name, nsm);
                annotation.set(graphics);

                graphicsAnnotationSequence.add(annotation);
            }

            // Now add the referenced images
            IEnumerator refImages = referencedImages.Values.GetEnumerator();
            while (refImages.MoveNext())
            {
                DataSet imgRef = (DataSet)refImages.Current;
                imageReferences.add(imgRef);
            }

            return (DataNode)presentationState;
        }

        /// <summary>
        /// Copies comment, number and name onto a new graphic annotation. Any of these attributes
        /// missing raises NullReferenceException. An empty uniqueIdentifier leaves 0x65091700
        /// unset, and a non-numeric one raises FormatException.
        /// </summary>
        private static DataSet initGraphicAnnotation(XmlNode imageAnnotation, XmlNamespaceManager nsm)
        {
            DataSet annotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);

            string comment = imageAnnotation.Attributes["comment"].Value;
            string num = imageAnnotation.Attributes["uniqueIdentifier"].Value;
            int number = String.IsNullOrEmpty(num) ? -1 : Convert.ToInt32(num);
            string name = imageAnnotation.Attributes["name"].Value;

            annotation.set(0x00700002, comment);
            if (number >= 0)
            {
                annotation.setAt(0x65091700, 0, number);
            }
            annotation.set(0x65091800, name);

            return annotation;
        }

        /// <summary>
        /// Chooses the reference kind from the first Image node: an empty sopClassUID means a
        /// pseudo image whose instance number is parsed from sopInstanceUID, and otherwise it is a
        /// normal image reference with both UIDs. This mirrors extractImageInformation.
        /// </summary>
        private static DataSet createImageReference(XmlNode imageAnnotation, XmlNamespaceManager nsm)
        {
            DataSet newImageReference = ContextBroker.infospace().createDataSet(Dicom.ImageReference);
            XmlNode imgRef = imageAnnotation.SelectSingleNode(".//" + aimPre + ":Image", nsm);
            string sopClassUID = imgRef.Attributes["sopClassUID"].Value;
            string sopInstanceUID = imgRef.Attributes["sopInstanceUID"].Value;

            if (string.IsNullOrEmpty(sopClassUID))
            {
                newImageReference = ContextBroker.infospace().createDataSet(Dicom.PseudoImageReference);
                newImageReference.setAt(0x00200013, 0, Convert.ToInt32(sopInstanceUID));
            }
            else
            {
                newImageReference = ContextBroker.infospace().createDataSet(Dicom.ImageReference);
                newImageReference.set(0x00081150, sopClassUID);
                newImageReference.set(0x00081155, sopInstanceUID);
            }

            return newImageReference;
        }

        /// <summary>
        /// Takes instanceUID from the first ImageSeries anywhere below the given node, so in a
        /// document holding several series only the first is used.
        /// </summary>
        private static string getSeriesInstanceUid(XmlNode Annotations, XmlNamespaceManager nsm)
        {
            XmlNode series = Annotations.SelectSingleNode(".//" + aimPre + ":ImageSeries", nsm);
            string seriesUID = series.Attributes["instanceUID"].Value;
            return seriesUID;
        }

        private static string getStudyInstanceUid(XmlNode Annotations, XmlNamespaceManager nsm)
        {
            XmlNode study = Annotations.SelectSingleNode(".//" + aimPre + ":ImageStudy", nsm);
            string studyUID = study.Attributes["instanceUID"].Value;
            return studyUID;
        }

        /// <summary>
        /// Builds one graphic per GeometricShape node. Each holds the x,y pairs of the shape's
        /// SpatialCoordinate nodes as a flat float array; z is ignored. For example, 4 points give
        /// the array x0,y0,x1,y1,x2,y2,x3,y3 of length 8.
        /// </summary>
        private static DataAttribute createGraphics(XmlNode imageAnnotation, string description, XmlNamespaceManager nsm)
        {
            DataAttribute possibleGraphicSet = ContextBroker.infospace().createDataAttribute(0x00700009);

            XmlNodeList nodes = imageAnnotation.SelectNodes(".//" + aimPre + ":GeometricShape", nsm);
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode geom = (XmlNode)nodes[i];
                DataSet graphic = createDefaultGraphic(description);

                // Only positive shape IDs are stored, so "0", a negative value or an empty value
                // leaves the graphic without 0x2001109B. A non-numeric ID raises FormatException.
                string sid = geom.Attributes["shapeIdentifier"].Value;
                if (!string.IsNullOrEmpty(sid))
                {
                    int shapeId = Convert.ToInt32(sid);
                    if (shapeId > 0)
                    {
                        graphic.setAt(0x2001109B, 0, shapeId);
                    }
                }

                XmlNodeList points = geom.SelectNodes(".//" + aimPre + ":SpatialCoordinate", nsm);
                int size = points.Count;
                // createDefaultGraphic sets 0x00700020 to 2, so this branch runs for each graphic
                // built here. For "contour", which is matched exactly and case-sensitively, the
                // count is one less than the points, so 5 points store 4; any other description
                // stores 5.
                if (graphic.contains(0x00700020))
                {
                    if ("contour".Equals(description))
                    {
                        graphic.setAt(0x00700021, 0, size - 1);
                    }
                    else
                    {
                        graphic.setAt(0x00700021, 0, size);
                    }
                }

                // Build point pairs
                int pointCount = size * 2;
                float[] pointData = new float[pointCount];

                for (int j = 0; j < pointCount; j += 2)
                {
                    XmlNode point = (XmlNode)points[j / 2];
                    float x = (float)Convert.ToDouble(point.Attributes["x"].Value, CultureInfo.InvariantCulture);
                    float y = (float)Convert.ToDouble(point.Attributes["y"].Value, CultureInfo.InvariantCulture);
                    pointData[j] = x;
                    pointData[j + 1] = y;
                }

                graphic.set(0x00700022, pointData);
                possibleGraphicSet.add(graphic);
            }

            return possibleGraphicSet;
        }

        /// <summary>
        /// Creates a pixel-unit graphic with fixed style values. Its 0x00700023 type comes from the
        /// description, ignoring case: lesion gives POLYLINE plus a LINE style, crosshair gives
        /// POLYSEGMENT, contour gives POLYGON, nontarget gives ELLIPSE, and anything else gives
        /// POLYLINE.
        /// </summary>
        private static DataSet createDefaultGraphic(string description)
        {
            // Use default infospace
            DataSet graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
            graphic.set(0x20011046, "SOLID");
            graphic.setAt(0x20011047, 0, 1.0);

            // Only pixel type is supported
            graphic.set(0x00700005, "PIXEL");
            // createGraphics checks for this attribute before writing the point count.
            graphic.setAt(0x00700020, 0, 2);

            if (string.Equals(description, "lesion", StringComparison.OrdinalIgnoreCase))
            {
                graphic.set(0x00700023, "POLYLINE");
                graphic.set(0x20011071, "LINE");
            }
            else if (string.Equals(description, "crosshair", StringComparison.OrdinalIgnoreCase))
            {
                graphic.set(0x00700023, "POLYSEGMENT");
            }
            else if (string.Equals(description, "contour", StringComparison.OrdinalIgnoreCase))
            {
                graphic.set(0x00700023, "POLYGON");
            }
            else if (string.Equals(description, "nontarget", StringComparison.OrdinalIgnoreCase))
            {
                graphic.set(0x00700023, "ELLIPSE");
            }
            else
            {
                graphic.set(0x00700023, "POLYLINE");
            }

            // Use green color.
            graphic.setAt(0x20011055, 0, 65280);
            graphic.set(0x20075010, "Y");

            return graphic;
        }

        /// <summary>
        /// Builds one text item per TextAnnotation node, from defaults plus the text, an optional
        /// trailing marker number and an optional anchor point from the first SpatialCoordinate.
        /// </summary>
        private static DataAttribute createText(XmlNode imageAnnotation, XmlNamespaceManager nsm)
        {
            DataAttribute textSet = ContextBroker.infospace().createDataAttribute(0x00700008);

            XmlNodeList texts = imageAnnotation.SelectNodes(".//" + aimPre + ":TextAnnotation", nsm);
            IEnumerator textEnum = texts.GetEnumerator();
            while (textEnum.MoveNext())
            {
                XmlNode text = (XmlNode)textEnum.Current;
                string textValue = text.Attributes["text"].Value;
                DataSet textSpec = createEmptyTextObject();
                textSpec.set(0x00700006, textValue);

                // Here we have same assumption that the AIM editor has
                // that the label number comes last.
                int markerNum = extractGraphicNumber(textValue);
                if (markerNum >= 0)
                {
                    textSpec.setAt(0x2001109B, 0, markerNum);
                }
                // Without a coordinate node, the anchor stays the empty float array set by
                // createEmptyTextObject.
                XmlNode coord = text.SelectSingleNode(".//" + aimPre + ":SpatialCoordinate", nsm);
                if (coord != null)
                {
                    float x = (float)Convert.ToDouble(coord.Attributes["x"].Value, CultureInfo.InvariantCulture);
                    float y = (float)Convert.ToDouble(coord.Attributes["y"].Value, CultureInfo.InvariantCulture);
                    textSpec.set(0x00700014, new float[] { x, y });
                }
                textSet.add(textSpec);
            }

            return textSet;
        }

        /// <summary>
        /// Creates a text item with default values: empty text, an empty anchor array and fixed
        /// font, position, color and display settings. createText overwrites the text and, when
        /// there is one, the anchor.
        /// </summary>
        private static DataSet createEmptyTextObject()
        {
            // Use default infospace
            DataSet newText = ContextBroker.infospace().createDataSet(Dicom.Text);
            newText.set(0x00700006, "");
            newText.set(0x00700014, new float[0]);
            newText.set(0x2001106D, "Microsoft Sans Serif");
            newText.set(0x20011080, "TOPRIGHT");
            newText.setAt(0x200110A3, 0, 65280);
            newText.set(0x20075031, "IGNORE");
            newText.setAt(0x20075034, 0, 7);
            newText.set(0x20075030, "Y");
            return newText;
        }

        /// <summary>
        /// Returns the integer in the last whitespace-separated token of the trimmed label, or -1.
        /// For "Lesion 3" it returns 3. For "3" alone it returns -1, because a single token counts
        /// as no number. For "Lesion A" it returns -1 because parsing fails.
        /// </summary>
        private static int extractGraphicNumber(string label)
        {
            // Here we have an assumption that the AIM editor is using it
            // to put the number at the end of the label
            string[] toks = label.Trim().Split(null);
            int number;
            // The short-circuit skips parsing when there is only one token, and a failed TryParse
            // also falls through to -1, so number is always assigned.
            if (toks.Length == 1 || !int.TryParse(toks[toks.Length - 1], out number))
            {
                number = -1;
            }

            return number;
        }
    }
}
