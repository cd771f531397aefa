/*
 * Ties a child graphic annotation of the host data set to a CrossReference, registering the
 * annotation's line as an intersection against an image that is a raster, a cut surface, or an id
 * built from the geometry. attach runs reconfigure, which reads the image, intersection type and
 * cross reference from the host's aspects, adds the intersection and its markers, stores the id
 * used under RefId on the image and adds listeners. detach runs reset, which removes these and
 * clears xref. Since reconfigure returns early while xref is set, reset must run before any second
 * reconfigure. ImageSink and AnnotationSink re-enter this code on data changes, and
 * RetrieveGeometry fills the copies made by shadowModel.
 */
using com.ms.vjsharp.lang;

using java.util;

using lornevia.data.model;
using lornevia.core;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.imaging {

    /// <summary>
    /// Implements cross reference data aspect.
    /// </summary>
    public class CrossReferenceAnnotation : OrphanGraphicAnnotation {
        #region Attribute

        /// <summary>
        /// Keys for values kept in the aspects of the host and of the image; RefId is read and
        /// written on the image, the others on the host.
        /// </summary>
        public sealed class Attribute {
            /// <summary>
            /// Holds the image data set that the annotation's line is intersected with; without it
            /// reconfigure registers nothing.
            /// </summary>
            public const int Image = 0;

            /// <summary>
            /// Holds a CrossReference.IntersectionType; when absent, reconfigure and AnnotationSink
            /// use IntersectionType.Line.
            /// </summary>
            public const int IntersectionType = 1;

            /// <summary>
            /// Holds the CrossReference that receives the intersection; when absent, xref stays
            /// null and no markers or host listener are added.
            /// </summary>
            public const int XRef = 2;

            /// <summary>
            /// Used for XRefs that have the original volume below it in a data set.
            /// </summary>
            public const int ShadowModel = 3;

            /// <summary>
            /// Written on the image by reconfigure with the intersection id it used, so
            /// updateReferenceFromImage and AnnotationSink can find that intersection again.
            /// </summary>
            public const int RefId = 100;
        }

        #endregion

        /// <summary>
        /// Tag under which a child graphic's id for the line is looked up, and under which
        /// RetrieveGeometry writes the flattened points.
        /// </summary>
        private const int LineGeometry = 7340066;
        /// <summary>
        /// Marker children are told apart from the line by whether their data set contains this
        /// tag; its string value names the marker's image resource.
        /// </summary>
        private const int MarkerOriginHost = 536940624;
        /// <summary>
        /// Optional pair of shorts giving the marker's hot spot.
        /// </summary>
        private const int MarkerHotspot = 537350161;
        /// <summary>
        /// Optional list of strings, each parsed as a float to place the marker fractionally along
        /// the intersection.
        /// </summary>
        private const int MarkerPosition = 1074221060;
        /// <summary>
        /// Key on the image's aspects under which a Raster may be stored; ImageSink also watches it
        /// for changes.
        /// </summary>
        private const int ModelAsRaster = 1074598148;
        //remark: 2621456  corresponds to Number of rows: 0028,0010
        private const int ImageRows = 2621456;
        //remark: 2621457  corresponds to Number of columns: 0028,0011
        private const int ImageColumns = 2621457;

        /// <summary>
        /// Renderer3D tags copied into fields; they are used as aspect keys under the volume
        /// context and compared with the tags in change events.
        /// </summary>
        private static readonly int Renderer3D_RenderContext_Image_cutSurface = lornevia.imaging.volume.Renderer3D.RenderContext.Image.cutSurface;
        private static readonly int Renderer3D_Render_render3D = lornevia.imaging.volume.Renderer3D.Render.render3D;

        /// <summary>
        /// Non-null only after reconfigure found a positive line id and an XRef on the host; it
        /// marks the annotation as configured, and reset sets it back to null.
        /// </summary>
        private CrossReference xref;

        /// <summary>
        /// Id of the line geometry inside ga(), or 0 when none was found; reset only removes
        /// anything when it is non-zero.
        /// </summary>
        private int lineId = 0;

        /// <summary>
        /// Added to the image only in the branch where the intersection id is built from the
        /// geometry handle.
        /// </summary>
        public readonly StateChangeListener imageSink;

        /// <summary>
        /// Added to the host only at the end of a reconfigure that set xref.
        /// </summary>
        public readonly StateChangeListener annotationSink;

        public CrossReferenceAnnotation(DataSet host, ContextAspectFactory factory)
            : base(host, factory) {
            // Both listeners are created once here, so the same instances that were added can
            // later be passed to removeListener.
            imageSink = new ImageSink(this);
            annotationSink = new AnnotationSink(this);
        }

        /// <see cref="lornevia.imaging.GraphicAnnotation.attach"/>
        ///
        public override void attach(PresentationStateView psv, Proxy cookie, bool update) {
            // reconfigure exits at once when xref is already set or there is no child graphic
            // annotation, so a repeated attach does not add the intersection twice.
            base.attach(psv, cookie, update);
            reconfigure();
        }

        /// <see cref="lornevia.imaging.GraphicAnnotation.detach"/>
        ///
        public override void detach(bool clear) {
            // reset runs before base detach; it only removes the intersection when ga() is
            // non-null.
            reset();
            base.detach(clear);
        }

        /// <summary>
        /// Only the first child is checked; if it is not a GraphicAnnotation, or there are no
        /// children, the result is null.
        /// </summary>
        private GraphicAnnotation ga() {
            ImagingAspect[] children = getChildren();
            GraphicAnnotation result;
            if (children.Length > 0 && children[0] is GraphicAnnotation) {
                result = (GraphicAnnotation) children[0];
            } else {
                result = null;
            }
            return result;
        }

        private void reset() {
            // When any of the three conditions fails, nothing is removed, but xref is still
            // cleared; lineId is left as is and reconfigure sets it to 0 again.
            if (xref != null && ga() != null && lineId != 0) {
                DataSet owner = host();
                owner.removeListener(annotationSink);
                xref.removeIntersection(ga().geom(), lineId);
                // imageSink is removed only when RefId is present on the image; the RefId value
                // itself is left in place.
                if (owner.aspects(factory()).contains(Attribute.Image)) {
                    DataSet image = (DataSet) owner.aspects(factory()).get(Attribute.Image);
                    if (image.aspects(factory()).contains(Attribute.RefId)) {
                        image.removeListener(imageSink);
                    }
                    // Drops the parent link that reconfigure added through the same volume
                    // context.
                    ContextAspectFactory context = (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");
                    ImagingAspect imgctx = (ImagingAspect) ImagingAspect.seek(image, context);
                    if (imgctx != null) {
                        imgctx.removeParent(this);
                    }
                }
            }
            xref = null;
        }

        private void reconfigure() {
            // Returns while already configured, which is why ImageSink calls reset first before
            // calling this again.
            if (xref != null || ga() == null) {
                return;
            }
            lineId = 0;
            if (host().aspects(factory()).contains(Attribute.Image)) {
                DataSet image = (DataSet) host().aspects(factory()).get(Attribute.Image);
                int intersectingId = 0;
                CutSurface cutsurface = null;
                Raster raster = null;
                Context context = (Context)ContextBroker.bindToObject("#VolumeContext");

                ContextAspectFactory bulkless;
                // A cut surface is looked up only when the class of "volume.downstream" equals
                // ImagingContext; otherwise only a raster can be used.
                if (ObjectImpl.getClass(((ContextAspectFactory) context).get("volume.downstream")) == java.lang.Class.FromType(typeof(ImagingContext))) {
                    if (image.aspects(context).contains(Renderer3D_RenderContext_Image_cutSurface)) {
                        cutsurface = (CutSurface) image.aspects(context).get(Renderer3D_RenderContext_Image_cutSurface);
                    } else if (image.contains(Renderer3D_Render_render3D)) {
                        bulkless = (ContextAspectFactory)ContextBroker.bindToObject("#BulklessVolumeContext");
                        bulkless.bind(image);
                        if (image.aspects(context).contains(Renderer3D_RenderContext_Image_cutSurface)) {
                            cutsurface = (CutSurface) image.aspects(context).get(Renderer3D_RenderContext_Image_cutSurface);
                        }
                    }
                }
                // A raster is used only when no cut surface was found, so a cut surface takes
                // precedence.
                if (cutsurface == null && image.aspects(factory()).contains(ModelAsRaster)) {
                    raster = (Raster) image.aspects(factory()).get(ModelAsRaster);
                }

                // The parent link is added whenever the host has an image, even if no line or
                // cross reference follows.
                ImagingAspect imgctx = (ImagingAspect) ImagingAspect.seek(image, (ContextAspectFactory) context);
                if (imgctx != null) {
                    imgctx.addParent(this);
                }
                GraphicAspect line = getLine();
                if (line != null) {
                    // Only a positive id lets the intersection be registered; 0 or a negative
                    // value leaves the annotation unconfigured.
                    lineId = line.id(ga(), LineGeometry);
                    if (lineId > 0) {
                        CrossReference.IntersectionType type = CrossReference.IntersectionType.Line;
                        if (host().aspects(factory()).contains(Attribute.IntersectionType)) {
                            type = (CrossReference.IntersectionType) host().aspects(factory()).get(Attribute.IntersectionType);
                        }
                        if (host().aspects(factory()).contains(Attribute.XRef)) {
                            xref = (CrossReference) host().aspects(factory()).get(Attribute.XRef);
                        }
                        // The intersection source is chosen in this order: raster, then cut
                        // surface, then an id built from the geometry handle.
                        if (xref != null) {
                            if (raster != null) {
                                // The raster's handle becomes the intersection id that is stored
                                // under RefId.
                                xref.addIntersection(raster, ga().geom(), lineId);
                                //use a references as value something bigger than any intersection id 
                                //to store the image id in a data set so when the intersection changes the programm
                                //is able to update the values
                                intersectingId = raster.handle;
                                image.aspects(factory()).set(Attribute.RefId, new java.lang.Integer(intersectingId));
                            } else if (cutsurface != null) {
                                // Here the cut surface's handle becomes the intersection id.
                                xref.addIntersection(cutsurface, ga().geom(), lineId);
                                //use a references as value something bigger than any intersection id 
                                //to store the image id in a data set so when the intersection changes the programm
                                //is able to update the values
                                intersectingId = cutsurface.handle;
                                image.aspects(factory()).set(Attribute.RefId, new java.lang.Integer(intersectingId));
                            } else {
                                // Example: a geometry handle of 12 and lineId 3 give 12*100+3 =
                                // 1203.
                                intersectingId = ga().geom().handle*100 + lineId;
                                xref.addIntersection(intersectingId, ga().geom(), lineId);
                                //use a references as value something bigger than any intersection id 
                                //to store the image id in a data set so when the intersection changes the programm
                                //is able to update the values
                                image.aspects(factory()).set(Attribute.RefId, new java.lang.Integer(intersectingId));
                                // This must follow the RefId set just above, because
                                // updateReferenceFromImage returns at once when RefId is missing.
                                updateReferenceFromImage(image);
                                // Only this branch follows image size and geometry changes; raster
                                // and cut surface changes reach ImageSink through aspect events.
                                image.addListener(imageSink);
                            }
                            // The type is applied after the intersection is added, under the same
                            // id.
                            xref.updateIntersectionType(intersectingId, type);
                            // The array has one slot per child, with null for children that are
                            // not markers, so those slots are skipped.
                            GraphicAspect[] markers = getMarkers();
                            for (int index = 0; index < markers.Length; index++) {
                                if (markers[index] == null) {
                                    continue;
                                }
                                // The marker id and the resource name both come from
                                // MarkerOriginHost; a missing name reads as an empty string.
                                int markerid = markers[index].id(ga(), MarkerOriginHost);
                                string resource = markers[index].host().getStringAt(MarkerOriginHost, 0, "");
                                Pixmap marker = (Pixmap) ImagingUtility.getObject(getResourceProvider(), resource);
                                if (marker == null) {
                                    // When the resource is not found, it is registered as an
                                    // "IMAGE" resource through the resource manager and looked up
                                    // once more.
                                    ResourceBundler rm = (ResourceBundler) ContextBroker.bindToObject("#ResourceManager");
                                    if (rm != null) {
                                        rm.registerResources(new string[]{resource}, "IMAGE");
                                        marker = (Pixmap) ImagingUtility.getObject(getResourceProvider(), resource);
                                    }
                                }
                                if (marker == null) {
                                    // A marker whose pixmap still cannot be made is logged and
                                    // skipped, while the other markers are processed.
                                    Logger logger = Logger.getLogger(ObjectImpl.getClass(this));
                                    logger.error("Can't create graphic marker <" + resource + ">");

                                } else {
                                    // A hot spot is applied only when it has exactly two values;
                                    // when the tag is absent, the pixmap centre is used, so a 16
                                    // by 10 pixmap gets a hot spot of (8, 5).
                                    if (markers[index].host().contains(MarkerHotspot)) {
                                        short[] hotSpot = (short[]) (object) markers[index].host().get(MarkerHotspot).toArray();
                                        if (hotSpot.Length == 2) {
                                            marker.setHotX(hotSpot[0]);
                                            marker.setHotY(hotSpot[1]);
                                        }
                                    } else {
                                        marker.setHotX(marker.getWidth()/2);
                                        marker.setHotY(marker.getHeight()/2);
                                    }
                                    xref.addIntersectionMarker(intersectingId, markerid, marker);
                                    string[] aux = new string[0];
                                    // Each MarkerPosition string is parsed as a float, so "0.25"
                                    // and "0.75" give fractions {0.25, 0.75} with positions {0,
                                    // 0}; a string that is not a number makes the Float
                                    // constructor throw.
                                    if (markers[index].host().contains(MarkerPosition)) {
                                        aux = (string[]) (object) markers[index].host().get(MarkerPosition).toArray();
                                    }
                                    int[] positionarray = new int[(aux.Length)];
                                    float[] frarray = new float[(aux.Length)];
                                    if (aux.Length > 0) {
                                        Arrays.fill(positionarray, 0);
                                        for (int i = 0; i < aux.Length; i++) {
                                            frarray[i] = new java.lang.Float(aux[i]).floatValue();
                                        }
                                        xref.updateMarkerLocation(intersectingId, markerid, CrossReference.MarkerLocation.Fractional, positionarray, frarray);
                                    } else {
                                        // With no MarkerPosition, Index placement is used with
                                        // empty arrays.
                                        xref.updateMarkerLocation(intersectingId, markerid, CrossReference.MarkerLocation.Index, positionarray, frarray);
                                    }
                                }
                            }
                            // The host listener is added only once xref is set, so AnnotationSink
                            // changes go to a configured cross reference.
                            host().addListener(annotationSink);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first child matching the following definition: child is a
        /// graphic and has no attribute GraphicGeom.Marker.Position.originHost .
        /// </summary>
        /// <returns></returns>
        public virtual GraphicAspect getLine() {
            // ga() must be non-null here; reconfigure checks this before calling.
            ImagingAspect[] children = ga().getChildren();
            for (int i = 0; i < children.Length; i++) {
                if (!(children[i] is GraphicAspect)) {
                    continue;
                }
                // The first graphic child without MarkerOriginHost is taken as the line; later
                // ones are ignored.
                if (!children[i].host().contains(MarkerOriginHost)) {
                    return (GraphicAspect) children[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns all children matching the following definition: child is a
        /// graphic and has attribute GraphicGeom.Marker.Position.originHost .
        /// </summary>
        /// <returns></returns>
        public virtual GraphicAspect[] getMarkers() {
            ImagingAspect[] children = ga().getChildren();
            // Slots for children that are not marker graphics stay null, so callers must skip
            // them.
            GraphicAspect[] result = new GraphicAspect[children.Length];
            for (int i = 0; i < children.Length; i++) {
                if (!(children[i] is GraphicAspect)) {
                    continue;
                }
                if (children[i].host().contains(MarkerOriginHost)) {
                    result[i] = (GraphicAspect) children[i];
                }
            }
            return result;
        }

        public virtual void updateReferenceFromImage(DataSet image) {
            // Without RefId there is no intersection to update, so the method does nothing.
            if (!image.aspects(factory()).contains(Attribute.RefId)) {
                return;
            }
            int intersectingId = ((java.lang.Integer) image.aspects(factory()).get(Attribute.RefId)).intValue();
            ImageTransform rasterx = new ImageTransform(image);
            // Passes columns and then rows, the image row and column directions, and the origin
            // divided by the first pixel-size entry.
            xref.updateIntersection(intersectingId, image.getIntAt(ImageColumns, 0, 0), image.getIntAt(ImageRows, 0, 0), 0.0, rasterx.imageRow(), rasterx.imageColumn(), lornevia.toolkit.utility.Vector.divide(rasterx.imageOrigin(), rasterx.imagePixelSize()[0]));
            // Pixel spacing is read with {1, 1} as the fallback passed in.
            xref.updateIntersectionPixelSize(intersectingId, ImagingUtility.getPixelSpacing(image, new double[] {
                1,1 }));
        }

        /// <summary>
        /// Updates a data set model reference of the original volume model below it
        /// in the data tree. If no shadow model exists, no action is
        /// performed.
        /// 
        /// Copies of the children geometry of the hosting graphic aspect
        /// are attached to the shadow model.
        /// </summary>
        public virtual void shadowModel() {
            DataSet image = null;
            // Without a ShadowModel value, or without a child graphic annotation, no copies are
            // made.
            if (host().aspects(factory()).contains(Attribute.ShadowModel)) {
                image = (DataSet) host().aspects(factory()).get(Attribute.ShadowModel);
            }

            if (image == null || ga() == null) {
                return;
            }

            ImagingAspect[] children = ga().getChildren();
            for (int i = 0; i < children.Length; i++) {
                if (children[i] is GraphicAspect) {
                    // Every graphic child, line or marker, is copied into the shadow image; the
                    // copy is also the token that RetrieveGeometry fills later.
                    DataSet clone = (DataSet) children[i].host().copy();
                    image.add(7340041, clone);
                    // Marker children are looked up under MarkerOriginHost and the line under
                    // LineGeometry; an id of 0 leaves the copy as it was copied.
                    int id = children[i].host().contains(MarkerOriginHost) ? ((GraphicAspect) children[i]).id(ga(), MarkerOriginHost) : ((GraphicAspect) children[i]).id(ga(), LineGeometry);
                    if (id == 0) {
                        continue;
                    }
                    ga().geom().retrieve(id, new RetrieveGeometry(this), clone);
                }
                // Text children are copied without any geometry retrieval.
                if (children[i] is TextAspect) {
                    image.add(7340040, children[i].host().copy());
                }
            }
        }

        /// <seealso cref="Aspect.clear"></seealso>
        public virtual void clear() {
        }

        /// <summary>
        /// Watches the image, which this listener is added to only for intersections whose id was
        /// built from the geometry handle.
        /// </summary>
        public class ImageSink : StateChangeListener {
            private CrossReferenceAnnotation parent;

            public ImageSink(CrossReferenceAnnotation owner) {
                parent = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e) {
                // Several matching attribute changes in one event still lead to a single
                // updateReferenceFromImage call.
                bool once = true;
                for (int i = 0; i < e.size(); i++) {
                    if (e.get(i) is AttributeStateChange) {
                        if (once) {
                            int tag = ((ContentStateChange) e.get(i)).tag();
                            // Rows, columns and the other listed tags trigger a refresh of size
                            // and geometry from the image.
                            if (tag == ImageColumns || tag == ImageRows || tag == 2621488 || tag == 1577316 || tag == 2097207 || tag == 2097202 || tag == 2097184) {
                                parent.updateReferenceFromImage((DataSet) source);
                                once = false;
                            }
                        }
                    } else if (e.get(i) is AspectStateChange) {
                        // A raster or cut surface change can alter the intersection source, so the
                        // annotation is fully rebuilt; reset must come before reconfigure, and the
                        // rest of the event is ignored.
                        if (((ContentStateChange) e.get(i)).tag() == ModelAsRaster || ((ContentStateChange) e.get(i)).tag() == CrossReferenceAnnotation.Renderer3D_RenderContext_Image_cutSurface) {
                            parent.reset();
                            parent.reconfigure();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Watches the host for changes to the intersection type or the shadow model.
        /// </summary>
        public class AnnotationSink : StateChangeListener {
            private CrossReferenceAnnotation parent;

            public AnnotationSink(CrossReferenceAnnotation owner) {
                parent = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e) {
                for (int i = 0; i < e.size(); i++) {
                    if (e.get(i) is AspectStateChange) {
                        if (((ContentStateChange) e.get(i)).tag() == Attribute.IntersectionType) {
                            // Nothing is pushed while the annotation is not configured.
                            if (parent.xref == null) {
                                continue;
                            }
                            CrossReference.IntersectionType type = CrossReference.IntersectionType.Line;
                            DataSet source1 = (DataSet) source;
                            if (source1.aspects(parent.factory()).contains(Attribute.IntersectionType)) {
                                type = (CrossReference.IntersectionType) parent.host().aspects(parent.factory()).get(Attribute.IntersectionType);
                            }
                            DataSet image = (DataSet) parent.host().aspects(parent.factory()).get(Attribute.Image);
                            // The intersection is found through RefId on the image; when either is
                            // missing, the change is skipped.
                            if (image == null || !image.aspects(parent.factory()).contains(Attribute.RefId)) {
                                continue;
                            }
                            int intersectingId = ((java.lang.Integer) image.aspects(parent.factory()).get(Attribute.RefId)).intValue();
                            parent.xref.updateIntersectionType(intersectingId, type);
                        } else if (((ContentStateChange) e.get(i)).tag() == Attribute.ShadowModel) {
                            // A new ShadowModel value copies the current child graphics and texts
                            // into it.
                            parent.shadowModel();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles geometry replies for shadowModel; the reply token is the copied data set to
        /// fill.
        /// </summary>
        public class RetrieveGeometry : Proxy.Listener {
            private CrossReferenceAnnotation parent;

            public RetrieveGeometry(CrossReferenceAnnotation owner) {
                parent = owner;
            }

            public virtual void occurred(Proxy.Message message) {
                Geometry.RetrieveReply reply = (Geometry.RetrieveReply) message;
                Geometry.RetrieveReply.RetrieveResult result = reply.getResult();
                DataSet dataset = (DataSet) reply.token;
                Coordinate[] points = null;
                // The reply kind is written as a geometry type string; other result kinds leave
                // points null and write nothing.
                if (result is Geometry.RetrieveReply.Line) {
                    dataset.set(7340067, "POLYLINE");
                    Geometry.RetrieveReply.Line l = (Geometry.RetrieveReply.Line) result;
                    points = l.points;
                } else if (result is Geometry.RetrieveReply.Polygon) {
                    dataset.set(7340067, "POLYGON");
                    Geometry.RetrieveReply.Polygon g = (Geometry.RetrieveReply.Polygon) result;
                    points = g.points;
                } else if (result is Geometry.RetrieveReply.Segment) {
                    dataset.set(7340067, "POLYSEGMENT");
                    Geometry.RetrieveReply.Segment line = (Geometry.RetrieveReply.Segment) result;
                    points = line.points;
                } else if (result is Geometry.RetrieveReply.Marker) {
                    dataset.set(7340067, "POINT");
                    Geometry.RetrieveReply.Marker m = (Geometry.RetrieveReply.Marker) result;
                    points = m.points;
                }
                if (points != null) {
                    // Only x and y are copied, in pairs, so points (1, 2) and (3, 4) become {1, 2,
                    // 3, 4}.
                    float[] pointsarray = new float[(points.Length*2)];
                    for (int i = 0; i < points.Length; i++) {
                        pointsarray[2*i] = (float) points[i].x;
                        pointsarray[2*i + 1] = (float) points[i].y;
                    }
                    // Units are set to "PIXEL" together with the points, and the points overwrite
                    // the line tag in the copy.
                    dataset.set(7340037, "PIXEL");
                    dataset.set(LineGeometry, pointsarray);
                }
            }
        }
    }
}
