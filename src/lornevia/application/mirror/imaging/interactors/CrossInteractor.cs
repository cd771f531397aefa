using System;

using java.awt.geom;
using java.text;

using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit.utility;
using lornevia.util;
using lornevia.imaging.viewer;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.data.utilities;

namespace lornevia.application.mirror.imaging.interactors
{
    /// <summary>
    /// Contains all methods to create a cross lesion
    /// </summary>
    public class CrossInteractor : KernelInteractorExt, Attachable, lornevia.data.model.Context
    {
        /// <summary>
        /// Modes currently suported
        /// </summary>
        public class Mode
        {
            public const string drawTarget = "drawtarget";
            public const string modify = "modify";
            public const string menu = "menu";

            public Mode(CrossInteractor cl)
            {
            }
        }

        /// <summary>
        /// Contains all possible edit handle values for a given
        /// cross being edited.
        /// </summary>
        private class EditHandle
        {
            public const int none = 0;
            public const int point1 = 1;
            public const int point2 = 2;
            public const int point3 = 3;
            public const int point4 = 4;
            public const int majorAxis = 5;
            public const int minorAxis = 6;
            public const int bothAxis = 7;

            private EditHandle(CrossInteractor cl)
            {
            }
        } //EditHandle

        /// <summary>
        /// Contains all the information regarding an axis
        /// </summary>
        private class Axis
        {
            public Vector p1;
            public Vector p2;
            public Vector intersectPoint;
            public double alpha1;
            public double alpha2;
            public bool isMajor;

            public Axis(
                CrossInteractor cl,
                Vector p1,
                Vector p2,
                Vector intersectPoint,
                bool isMajor)
            {
                this.p1 = p1;
                this.p2 = p2;
                this.intersectPoint = intersectPoint;
                this.isMajor = isMajor;
                Vector dir = getDir();
                // alpha1 is the signed distance from p1 to the intersection point along the unit
                // direction, and alpha2 is the distance from there to p2. For p1=(0,0), p2=(10,0)
                // and intersectPoint=(4,0), alpha1 is 4 and alpha2 is 6.
                alpha1 = intersectPoint.subtract(p1).scalarproduct(dir);
                alpha2 = p2.subtract(intersectPoint).scalarproduct(dir);
            } //Axis()

            public virtual Vector getP1()
            {
                return p1;
            } //getP1()

            public virtual Vector getP2()
            {
                return p2;
            } //getP2()

            public virtual void setP1(
                Vector p)
            {
                p1 = p;
                Vector dir = getDir();
                // The intersection point is rebuilt from p2 using the saved alpha2, so moving p1
                // keeps the crossing at the same distance from the far end.
                intersectPoint = p2.subtract(dir.scale(alpha2));
                alpha1 = intersectPoint.subtract(p1).scalarproduct(dir);
                // A negative alpha1 means the intersection would lie beyond p1. It is clamped onto
                // p1 and alpha2 is recomputed, so the crossing never leaves the segment.
                if (alpha1 < 0)
                {
                    alpha1 = 0;
                    intersectPoint = new Vector(p1);
                    alpha2 = p2.subtract(intersectPoint).scalarproduct(dir);
                }
            } //setP1()

            public virtual void setP2(
                Vector p)
            {
                p2 = p;
                Vector dir = getDir();
                // This mirrors setP1. The crossing keeps its distance alpha1 from p1, and alpha2
                // is clamped at zero if p2 is dragged back past it.
                intersectPoint = p1.add(dir.scale(alpha1));
                alpha2 = p2.subtract(intersectPoint).scalarproduct(dir);
                if (alpha2 < 0)
                {
                    alpha2 = 0;
                    intersectPoint = new Vector(p2);
                    alpha1 = intersectPoint.subtract(p1).scalarproduct(dir);
                }
            } //setP2()

            public virtual void setIntersectPoint(
                Vector p)
            {
                intersectPoint = p;
                Vector dir = getDir();
                // The point is projected onto the current direction. The alphas assume it lies on
                // the axis, and any perpendicular offset is dropped from them.
                alpha1 = intersectPoint.subtract(p1).scalarproduct(dir);
                alpha2 = p2.subtract(intersectPoint).scalarproduct(dir);
            } //setIntersectPoint()

            public virtual void setDir(
                Vector dir,
                Vector intersectPoint)
            {
                this.intersectPoint = intersectPoint;
                // The endpoints are rebuilt from the saved half-lengths, so the axis keeps its two
                // arm lengths and only turns and shifts onto the new direction and crossing.
                p1 = intersectPoint.subtract(dir.scale(alpha1));
                p2 = intersectPoint.add(dir.scale(alpha2));
            } //setDir()

            public virtual double getLength()
            {
                return p2.subtract(p1).magnitude();
            } //getLength()

            public virtual Vector getDir()
            {
                Vector dir = p2.subtract(p1);
                // Coincident endpoints, for example just after beginDraw, would give a zero vector
                // that cannot be normalised. The x axis is used instead so later projections stay
                // finite.
                if (dir.isZero())
                {
                    dir = new Vector(1, 0);
                }
                else
                    dir.normalize();

                return dir;
            } //getDir()

            public virtual Vector getPerpendicularDir()
            {
                Vector dir = getDir();
                // This is a 90 degree rotation of the direction. The minor axis negates it, so
                // constraining either axis to the other's perpendicular flips consistently and
                // does not swap p3 and p4 around.
                Vector p_dir = new Vector(-dir.y(), dir.x());
                if (!isMajor)
                    p_dir = p_dir.scale(-1);

                return p_dir;
            } //getPerpendicularDir()

            /// <summary>
            /// Returns true if the point p is within a distance of tolerance from the axis
            /// Otherwise returns false.
            /// </summary>
            public virtual bool pointOnAxis(
                Vector p,
                double tolerance)
            {
                Vector dir = getDir();
                double tdotp = p.subtract(p1).scalarproduct(dir);
                double distance;

                // The point is projected onto the segment. Beyond either end, the distance to the
                // nearest endpoint is used instead of the distance to the infinite line.
                if (tdotp < 0)
                {
                    distance = p.subtract(p1).magnitude();
                }
                else if (tdotp > p2.subtract(p1).magnitude())
                {
                    distance = p.subtract(p2).magnitude();
                }
                else
                {
                    distance = p.subtract(p1.add(dir.scale(tdotp))).magnitude();
                }

                return ((distance < tolerance));
            } //pointOnAxis()

            /// <summary>
            /// This function determines whether a line segment intersects this axis.
            /// </summary>
            public virtual bool intersects(
                Axis axis)
            {
                Vector dir = getDir();
                // Only the other axis's p1 is projected onto this axis. The resulting foot point
                // must lie on both segments within EPSILON for them to count as crossing.
                double tdotp = axis.getP1().subtract(p1).scalarproduct(dir);
                Vector pt = p1.add(dir.scale(tdotp));

                if (pointOnAxis(pt, EPSILON) && axis.pointOnAxis(pt, EPSILON))
                    return true;
                else
                    return false;
            } //intersects()

            /// <summary>
            /// This function constraints the normal of this axis to
            /// be along the normal of the reference axis.
            /// </summary>
            public virtual void constrain(
                Axis axis)
            {
                // Only direction and crossing change here. The half-lengths alpha1 and alpha2 of
                // this axis are kept.
                Vector dir = axis.getPerpendicularDir();
                Vector intersectPoint = axis.getIntersectPoint();
                setDir(dir, intersectPoint);
            } //constrain()

            /// <summary>
            /// This function constrains this axis and sets each of its halves
            /// to the given fraction of half the length of the reference axis
            /// </summary>
            public virtual void constrainFrac(
                Axis axis,
                double frac)
            {
                Vector dir = axis.getPerpendicularDir();
                Vector intersectPoint = axis.getIntersectPoint();
                // Both halves are set equal. For a major length of 20 and frac 0.5, each half is
                // 5, so the minor axis is 10 long and centred on the crossing.
                alpha1 = axis.getLength() * 0.5 * frac;
                alpha2 = alpha1;

                setDir(dir, intersectPoint);
            } //constrainFrac()

            public virtual Vector getIntersectPoint()
            {
                return intersectPoint;
            } //getIntersectPoint()
        } //Axis

        /// <summary>
        /// This class contains all the information necessary to
        /// represent a cross. It is use to help simpify the comuptation
        /// associated with manipulating a cross during a modification-mode
        /// interaction.
        /// </summary>
        private class Cross
        {
            public Axis major;
            public Axis minor;

            private DataSet graphic;
            /// <summary>
            /// Key under which this Cross is cached as an aspect of its graphic, so that later
            /// edits reuse the same Axis state.
            /// </summary>
            public const int ME = 1;

            private CrossInteractor interactor;

            public Cross(CrossInteractor interactor, DataSet graphic)
            {
                this.interactor = interactor;
                this.graphic = graphic;
                // GRAPHIC_DATA holds four x,y pairs in this order: major p1, major p2, minor p1
                // (p3), minor p2 (p4). It must have at least eight values.
                float[] data = ((float[])graphic.get(GRAPHIC_DATA).toArray());
                Vector mp1 = new Vector(data[0], data[1]);
                Vector mp2 = new Vector(data[2], data[3]);
                Vector mp3 = new Vector(data[4], data[5]);
                Vector mp4 = new Vector(data[6], data[7]);

                // The cache is set before the axes are built, so the graphic's aspect points to
                // this instance from then on.
                graphic.setAspect(interactor, ME, this);

                Vector maxisdir = mp2.subtract(mp1);
                if (maxisdir.isZero())
                {
                    // This is a three-component vector, unlike the two-component fallback used by
                    // Axis.getDir.
                    maxisdir = new Vector(1, 0, 0);
                }
                else
                    maxisdir.normalize();
                // The crossing is taken as the foot of p3 on the major line. p4 is not used to
                // find it.
                double dist3 = mp3.subtract(mp1).scalarproduct(maxisdir);
                Vector intersectPt = mp1.add(maxisdir.scale(dist3));

                major = new Axis(interactor, mp1, mp2, intersectPt, true);
                minor = new Axis(interactor, mp3, mp4, intersectPt, false);
            } //Cross()

            public virtual void movePoint1(
                double deltax,
                double deltay)
            {
                major.setP1(major.getP1().add(new Vector(deltax, deltay)));
                // After the major axis changes, the minor axis is turned back to stay
                // perpendicular through the new crossing.
                minor.constrain(major);
                updateGraphic();
            } //movePoint1()

            public virtual void movePoint2(
                double deltax,
                double deltay,
                bool isNew)
            {
                if (isNew)
                {
                    // when it's new, the intersect point should be kept in the middle
                    Vector p2 = major.getP2().add(new Vector(deltax, deltay));
                    Vector p1 = major.getP1();
                    Vector ip = (p1.add(p2)).scale(0.5);
                    major = new Axis(interactor, p1, p2, ip, true);
                    minor.constrainFrac(major, 0.5);
                }
                else
                {
                    major.setP2(major.getP2().add(new Vector(deltax, deltay)));
                    minor.constrain(major);
                }
                updateGraphic();
            } //movePoint2()

            public virtual void movePoint3(
                double deltax,
                double deltay)
            {
                minor.setP1(minor.getP1().add(new Vector(deltax, deltay)));
                // A minor-axis endpoint drag re-aligns the major axis to stay perpendicular to the
                // minor axis.
                major.constrain(minor);
                updateGraphic();
            } //movePoint3()

            public virtual void movePoint4(
                double deltax,
                double deltay)
            {

                minor.setP2(minor.getP2().add(new Vector(deltax, deltay)));
                major.constrain(minor);
                updateGraphic();
            } //movePoint4()

            public virtual void moveMajorAxis(
                double deltax,
                double deltay)
            {
                Vector p1 = major.getP1().add(new Vector(deltax, deltay));
                Vector p2 = major.getP2().add(new Vector(deltax, deltay));
                Vector dir = major.getDir();

                Vector minorp1 = minor.getP1();
                // The crossing is recomputed as the foot of the minor axis's p1 on the moved major
                // axis.
                double dist = minorp1.subtract(p1).scalarproduct(dir);
                Vector ip = p1.add(dir.scale(dist));

                Axis axis = new Axis(interactor, p1, p2, ip, true);

                // The move is applied only while the axes still cross. Otherwise the drag is
                // ignored and the graphic is left unchanged.
                if (minor.intersects(axis))
                {
                    major = axis;
                    minor.setIntersectPoint(ip);
                    updateGraphic();
                }
            } //moveMajorAxis()

            public virtual void moveMinorAxis(
                double deltax,
                double deltay)
            {
                Vector p1 = minor.getP1().add(new Vector(deltax, deltay));
                Vector p2 = minor.getP2().add(new Vector(deltax, deltay));
                Vector dir = minor.getDir();

                Vector majorp1 = major.getP1();
                // This mirrors moveMajorAxis, with the foot of the major axis's p1 on the moved
                // minor axis.
                double dist = majorp1.subtract(p1).scalarproduct(dir);
                Vector ip = p1.add(dir.scale(dist));

                Axis axis = new Axis(interactor, p1, p2, ip, false);

                if (major.intersects(axis))
                {
                    minor = axis;
                    major.setIntersectPoint(ip);
                    updateGraphic();
                }
            } //moveMinorAxis()

            public virtual void moveAxis(
                double deltax,
                double deltay)
            {
                Vector axisVector = new Vector(deltax, deltay);
                Vector p1 = major.getP1().add(axisVector);
                Vector p2 = major.getP2().add(axisVector);
                Vector ip = major.getIntersectPoint().add(axisVector);
                // Both axes and the crossing are shifted by the same delta, so the shape and the
                // half-lengths are preserved.
                major = new Axis(interactor, p1, p2, ip, true);

                Vector q1 = minor.getP1().add(axisVector);
                Vector q2 = minor.getP2().add(axisVector);
                minor = new Axis(interactor, q1, q2, ip, false);
                updateGraphic();
            } //moveAxis()

            public virtual void updateGraphic()
            {
                // The order written here must match the order read in the Cross constructor and
                // the MAJOR_AXIS_OFFSET and MINOR_AXIS_OFFSET values.
                float[] data = new float[]{
							(float) major.getP1().x(),
							(float) major.getP1().y(),
							(float) major.getP2().x(),
							(float) major.getP2().y(),
							(float) minor.getP1().x(),
							(float) minor.getP1().y(),
							(float) minor.getP2().x(),
							(float) minor.getP2().y()
			};
                graphic.set(GRAPHIC_DATA, data);
            } //updateGraphic()

            public virtual int getEditHandle(
                Vector point,
                bool marker,
                double tolerance)
            {
                // In marker mode, the nearest of the four endpoints is chosen and no tolerance is
                // applied. Ties go to the earlier point.
                if (marker)
                {
                    double min = major.getP1().subtract(point).magnitude();
                    int handle = EditHandle.point1;

                    double dist = major.getP2().subtract(point).magnitude();
                    if (dist < min)
                    {
                        min = dist;
                        handle = EditHandle.point2;
                    } //if				

                    dist = minor.getP1().subtract(point).magnitude();
                    if (dist < min)
                    {
                        min = dist;
                        handle = EditHandle.point3;
                    } //if				

                    dist = minor.getP2().subtract(point).magnitude();
                    if (dist < min)
                    {
                        min = dist;
                        handle = EditHandle.point4;
                    } //if				

                    return handle;
                }
                else
                {
                    double dist1 = getDistance(point, major.getP1(), major.getP2());
                    double dist2 = getDistance(point, minor.getP1(), minor.getP2());

                    // When the click is about equally close to both axes, within the pixel
                    // tolerance converted to image units, the whole cross is moved.
                    if (System.Math.Abs(dist1 - dist2) < tolerance)
                        return EditHandle.bothAxis;
                    else if (dist1 < dist2)
                        return EditHandle.majorAxis;
                    else
                        return EditHandle.minorAxis;
                } //if
            } //getEditHandle()

            /// <summary>
            /// Determines the minimum distance of a given point p to a line
            /// segment defined by the points p1 and p2. Specifically, if
            /// we draw a line perpendicular to the segment from point p2,
            /// we get three regions of interest:
            /// 
            ///       |   1   |   2   |  3
            /// --------------------------
            ///       p1                p2
            ///       +------------------+
            /// 
            /// Then if p is in region 1, the distance returned is the distance
            /// from p1 to p. If p is in region 2 the distance is the perpendicular
            /// distance from the line segment to p. If p is in region 3, then the
            /// distance is the distance from p2 to p.
            /// </summary>
            private double getDistance(
                Vector p,
                Vector p1,
                Vector p2)
            {
                // This is the same clamped projection as Axis.pointOnAxis, with an explicit guard
                // for a zero-length segment, which cannot be normalised.
                Vector dir = new Vector(p2.subtract(p1));
                if (dir.isZero())
                    return p.subtract(p1).magnitude();

                dir.normalize();
                double tdotp = p.subtract(p1).scalarproduct(dir);
                if (tdotp < 0)
                    return p.subtract(p1).magnitude();
                else if (tdotp > p2.subtract(p1).magnitude())
                    return p.subtract(p2).magnitude();
                else
                    return p.subtract(p1.add(dir.scale(tdotp))).magnitude();
            }
        } //Cross

        /// <summary>
        /// This class is responsible for responding to any updates to any
        /// model node which this interactor is listening in on.
        /// </summary>
        public class ModelChangeManager : StateChangeListener
        {
            private CrossInteractor interactor;

            public ModelChangeManager(CrossInteractor interactor)
            {
                this.interactor = interactor;
            }

            public virtual void occurred(
                object source,
                StateChangeEvent e)
            {
                // A change event can carry several changes. Only active-graphic aspect changes
                // cause the selection marker to be resynchronised with the graphic's points.
                for (int j = 0; j < e.size(); ++j)
                {
                    if (e.get(j) is AspectStateChange)
                    {
                        AspectStateChange ast = (AspectStateChange)e.get(j);

                        if (ast.tag() == TAG_ACTIVE_GRAPHIC)
                        {
                            DataSet graphic =
                                (DataSet)interactor.getModel()
                                .aspects(ast.context()).get(TAG_ACTIVE_GRAPHIC);

                            if (graphic != null)
                            {
                                DataSet marker =
                                    (DataSet)graphic.aspects(
                                    interactor.contextAspect).get(TAG_SELECTED_OVERLAY);

                                if (marker != null)
                                {
                                    ImageUtils.setMarkerAttributes(marker);
                                    interactor.setMarkerData(graphic, marker);
                                } //if					
                            } //if
                        } //if				
                    } //if			
                } //for				
            } //occured()
        } //class

        public CrossInteractor()
        {
            modelSink = new ModelChangeManager(this);
            // The context aspect scopes every aspect this interactor sets or reads on shared model
            // nodes.
            contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
            logger = Log.getLogger(this);
            lineWidth = Preference.getDouble(
                java.lang.Class.FromType(GetType()), CROSSHAIRLINEWIDTH_PREFERENCE, CROSSHAIRLINEWIDTH_DEFAULT);
            displayCrosshairMeasurement = Preference.getBoolean(
                java.lang.Class.FromType(GetType()), CROSSHAIRDISPLAYMEASUREMENT_PREFERENCE, CROSSHAIRDISPLAYMEASUREMENT_DEFAULT);
            // The leading space separates each displayed length from whatever text precedes it.
            decimalFormat = new DecimalFormat(new System.Text.StringBuilder(" ").Append(ImageUtils.getMeasurementsDecimalFormat()).ToString());
        } //CrossInteractor()

        /// <summary>
        /// Utility function for obtaining the template for the model
        /// this interactor manipulates.
        /// </summary>
        public static DataSet template()
        {
            // The array doubles as the lock object, so only one thread loads the shared template.
            // Callers get a copy so they never change the cached one.
            lock (_template)
            {
                if (_template[0] == null)
                    _template[0] = Preference.getTemplate(
                        java.lang.Class.FromType(typeof(CrossInteractor)),
                        "CrossInteractor.model",
                        "CrossInteractor.graft",
                        "resources/CrossInteractor.xml");
            }

            return (DataSet)(_template[0].copy());
        } //template()

        public override void attached(
            Pin pin)
        {
            base.attached(pin);
            Portal portal = pin.port().actor;

            if (portal is LesionManager)
            {
                lesionManager = (LesionManager)portal;

                if (contextMenu != null)
                    contextMenu.setLesionManager(lesionManager);
            }
            else if (portal is LayerManager)
                layerManager = (LayerManager)portal;
        } //attached()

        public override void detached(
            Pin pin)
        {
            base.detached(pin);
            Portal portal = pin.port().actor;

            // A port is cleared only if it is the one currently held, so detaching some other
            // manager of the same type leaves the current reference in place.
            if (portal is LesionManager && (object)portal == (object)lesionManager)
            {
                lesionManager = null;

                if (contextMenu != null)
                    contextMenu.setLesionManager(null);
            }
            else if ((portal is LayerManager) && ((object)portal == (object)layerManager))
                layerManager = null;
        } //detached()

        /// <summary>
        /// Completes the interactor model from the template and follows its active graphic.
        /// </summary>
        public override DataSet complete(DataSet model)
        {
            KernelInteractorExt.complete(model, template());
            model.addListener(modelSink);
            return model;
        } //complete()

        /// <summary>
        /// Offers the drawing mode on any press, the modify and menu modes only on a press that
        /// hits a crosshair (an axis, a handle or its label) that the user may edit: a press
        /// elsewhere goes on to drawing or to another interactor.
        /// </summary>
        public override String solicit(String[] candidates)
        {
            lornevia.imaging.viewer.events.MouseEvent e = getEvent() as lornevia.imaging.viewer.events.MouseEvent;
            java.util.ArrayList offered = new java.util.ArrayList();
            for (int i = 0; i < candidates.Length; i++)
            {
                if (candidates[i].Equals(Mode.drawTarget, StringComparison.OrdinalIgnoreCase) || e != null && hitCross(e))
                    offered.add(candidates[i]);
            }
            reset();
            return base.solicit((String[])offered.toArray(new String[offered.size()]));
        } //solicit()

        /// <summary>
        /// Whether the press hits a crosshair that the user may edit; the hit crosshair is then
        /// the current graphic.
        /// </summary>
        private bool hitCross(lornevia.imaging.viewer.events.MouseEvent e)
        {
            return getHitCross(e.cell().probe(null, new java.awt.Point(e.getCellX(), e.getCellY()), Viewer.Cell.ProbePolicy.Tolerant, tolerance));
        } //hitCross()

        /// <summary>
        /// Draws a crosshair (started on the first move away from the press), modifies the
        /// crosshair, axis or handle hit by the press, or opens the lesion menu on the crosshair
        /// hit. Drawing needs an editable layer and room for another crosshair; a refused drawing
        /// is reported when the button is released. Always returns false.
        /// </summary>
        public override bool action(String mode, String phase)
        {
            lornevia.imaging.viewer.events.MouseEvent e = getEvent() as lornevia.imaging.viewer.events.MouseEvent;
            if (e == null)
                return false;
            Viewer.Cell cell = e.cell();
            java.awt.Point cellPoint = new java.awt.Point(e.getCellX(), e.getCellY());
            Point2D imagePoint = cell.cellToImage(cellPoint);
            bool draw = mode.Equals(Mode.drawTarget, StringComparison.OrdinalIgnoreCase);

            if (phase.Equals("#start", StringComparison.OrdinalIgnoreCase))
            {
                reset();
                ptLast = imagePoint;
                if (draw)
                {
                    graphicAnnotationType = 7;
                    String layerId = getLayerId();
                    invalidLayer = layerId == null || lesionManager == null;
                    tooManyLesions = !invalidLayer && LesionManager.getNumberOfLesions(ImageUtils.getFirstDataView(getViewer()), layerId, graphicAnnotationType) >= lesionManager.getMaximumLesions(graphicAnnotationType);
                    return false;
                }
                if (!hitCross(e))
                    return false;
                if (mode.Equals(Mode.menu, StringComparison.OrdinalIgnoreCase))
                {
                    getContextMenu().show(new java.awt.Point(cellPoint.x + cell.getLocation().x, cellPoint.y + cell.getLocation().y), graphicAnnotation, graphic);
                    reset();
                }
                else
                {
                    editHandle = getEditHandle(cell, imagePoint);
                    // the lengths drawn with the crosshair follow it
                    setTextObjects(graphic);
                }
            }
            else if (phase.Equals("#continue", StringComparison.OrdinalIgnoreCase))
            {
                if (draw && graphic == null && !invalidLayer && !tooManyLesions && !closeEnough(imagePoint, ptLast))
                    beginDraw(ptLast);
                // While drawing, the crossing is kept in the middle of the major axis.
                if (graphic != null)
                {
                    modify(imagePoint, draw);
                    ptLast = imagePoint;
                }
            }
            else if (phase.Equals("#stop", StringComparison.OrdinalIgnoreCase))
            {
                LocaleResourceManager lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                if (draw && invalidLayer)
                    UiUtils.displayWarning(lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", "InvalidLayerMsg"));
                else if (draw && tooManyLesions)
                    UiUtils.displayWarning(string.Format(lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", "TooManyLesionsMsg"), lesionManager.getMaximumLesions(graphicAnnotationType)));
                else if (draw && graphic != null)
                    endDraw();
                else if (graphic != null && lesionManager != null)
                {
                    GraphicUtils.selectOverlay(getModel(), graphic);
                    lesionManager.modifyLesion(ImageUtils.getFirstDataView(getViewer()), graphicAnnotation, graphic);
                }
                reset();
            }
            return false;
        } //action()

        /// <summary>
        /// The lesion menu, made on first use with the lesion manager attached by then.
        /// </summary>
        private LesionContextMenu getContextMenu()
        {
            if (contextMenu == null)
            {
                contextMenu = new LesionContextMenu(this);
                contextMenu.setLesionManager(lesionManager);
            }
            return contextMenu;
        } //getContextMenu()

        /// <summary>
        /// Called when the user starts drawing a cross marker
        /// </summary>
        public virtual void beginDraw(Point2D imagePoint)
        {
            // get active lesion color preference
            // create Graphic
            DataSet presentation = this.presentation();

            graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
            graphic.beginUpdate();
            try
            {
                graphic.aspects(contextAspect).set(TAG_PRESENTATION, presentation);

                graphic.aspects(contextAspect).set(TAG_GRAPHIC_ANNOTATION, graphicAnnotation);
                graphic.aspects(contextAspect).set(TAG_IMAGE, image());

                int color = getColor();
                String lineStyle = "SOLID";
                String layerId = getLayerId();

                // This lookup uses the graphicAnnotation field from before the call, which is the
                // value stored above at line 635. The new annotation is stored on the graphic
                // again at line 666.
                graphicAnnotation = LesionManager.findGraphicAnnotation(presentation, layerId,
                    graphicAnnotationType, true);

                graphic.setAt(LINE_WIDTH, 0, lineWidth);
                graphic.setAt(GRAPHIC_COLOR, 0, color);
                graphic.setAt(LINE_TYPE, 0, lineStyle);

                graphic.setAt(GRAPHIC_TYPE, 0, "POLYSEGMENT");
                // All four points start at the click, so the cross has zero size until it is
                // dragged. Axis.getDir falls back to the x direction for this case.
                graphic.set(GRAPHIC_DATA, new float[]{
									(float) imagePoint.getX(),
									(float) imagePoint.getY(),
									(float) imagePoint.getX(),
									(float) imagePoint.getY(),
									(float) imagePoint.getX(),
									(float) imagePoint.getY(),
									(float) imagePoint.getX(),
									(float) imagePoint.getY()});
                graphic.setAt(GRAPHIC_UNITS, 0, "PIXEL");
                graphic.setAt(GRAPHIC_CATEGORY, 0, 2);
                graphic.setAt(GRAPHIC_SUBCATEGORY, 0, 4);

                // This is the current lesion number, despite the variable's name. It is copied
                // onto the graphic so later labels and measurement texts can be matched to it.
                int Length = lesionManager.getCurrentLesion();
                graphic.setAt(CURRENT_LESION, 0, Length);

                graphic.aspects(contextAspect).set(TAG_GRAPHIC_ANNOTATION, graphicAnnotation);
            }
            finally
            {
                graphic.endUpdate();
            }

            graphicAnnotation.add(GRAPHICS, graphic);
            // A new cross is drawn by dragging major p2. movePoint2 with isNew keeps the crossing
            // centred while drawing.
            editHandle = EditHandle.point2;
        } //beginDraw()

        /// <summary>
        /// Called when the user is done drawing a cross marker. 
        /// </summary>
        private void endDraw()
        {
            if (lesionManager == null)
                return;

            Viewer viewer = getViewer();
            DataView dataview = ImageUtils.getFirstDataView(viewer);

            double major = LesionManager.getLength(image(), presentation(), graphic, MAJOR_AXIS_OFFSET);
            double minor = LesionManager.getLength(image(), presentation(), graphic, MINOR_AXIS_OFFSET);

            // The check uses the product of the two axis lengths. If it fails, the crosshair is
            // deleted instead of being kept out of range.
            if (!lesionManager.isCrosshairValid(major * minor))
            {
                // crosshair is not valid so delete
                // warn user that this crosshair will be deleted

                LocaleResourceManager lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String message = lrm.getStringResource(
                    System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes",
                    "InvalidCrosshairMsg");
                message = string.Format(message, lesionManager.getCrosshairAllowedRange());

                UiUtils.displayWarning(message);
                lesionManager.deleteGraphic(dataview, presentation(), graphicAnnotation, graphic);
            }
            else
            {
                // instructs the viewer to show overlays where graphic is found
                GraphicUtils.selectOverlay(getModel(), graphic);

                String layerId = graphicAnnotation.getStringAt(GRAPHIC_LAYER, 0);
                String layerName = layerManager.getLayerName(layerId);

                // The number stored on the graphic wins, and the lesion manager's current lesion
                // is only the fallback.
                int Length = graphic.getIntAt(CURRENT_LESION, 0, lesionManager.getCurrentLesion());

                DataSet label = GraphicUtils.generateLabelForGraphic(graphic);
                label.beginUpdate();
                label.setAt(GRAPHIC_ANNOTATION_TEXT, 0, 
                    new System.Text.StringBuilder(layerName).Append(
                    " ").Append(
                    global::System.Convert.ToString(Length)).ToString());

                label.setAt(DISPLAY_MODE, 0, 7);
                label.setAt(HORIZONTAL_BEARING, 0, "IGNORE");
                GraphicUtils.setLabelPosition(graphic, label);
                label.endUpdate();

                DataNode image = this.image();
                // On an MPR image, a LesionData object ties the graphic, its label and any
                // measurement texts to the plane.
                if (ImageUtils.isMPRImage(image) && lesionManager.isAssociateMPRLesionToPlane())
                {
                    // associate this cross with the multi-plane image
                    LesionData lesionData = new LesionData(lesionManager, image, this.graphic, label);

                    if (measurementText1 != null)
                        lesionData.addText(measurementText1);

                    if (measurementText2 != null)
                        lesionData.addText(measurementText2);
                }

                lesionManager.addLesion(dataview, graphicAnnotation, this.graphic);
            }
        } //endDraw()

        /// <summary>
        /// Called to modify the currently modify graphic
        /// </summary>
        private void modify(
            Point2D imagePoint,
            bool isNew)
        {
            // compute delta
            double deltax = (float)(imagePoint.getX() - ptLast.getX());
            double deltay = (float)(imagePoint.getY() - ptLast.getY());

            // overlays are no longer selected
            if (graphic.aspects(contextAspect).contains(TAG_SELECTED_OVERLAY))
                GraphicUtils.unselectOverlayFromModel(getModel());

            // retrieve Cross
            Cross cross = (Cross)graphic.getAspect(this, Cross.ME);

            // create a new Cross if needed
            if (cross == null)
            {
                cross = new Cross(this, graphic);
            }

            // update cross information
            switch (editHandle)
            {
                case (EditHandle.point1):
                    cross.movePoint1(deltax, deltay);
                    break;
                case (EditHandle.point2):
                    cross.movePoint2(deltax, deltay, isNew);
                    break;
                case (EditHandle.point3):
                    cross.movePoint3(deltax, deltay);
                    break;
                case (EditHandle.point4):
                    cross.movePoint4(deltax, deltay);
                    break;
                case (EditHandle.majorAxis):
                    cross.moveMajorAxis(deltax, deltay);
                    break;
                case (EditHandle.minorAxis):
                    cross.moveMinorAxis(deltax, deltay);
                    break;
                case (EditHandle.bothAxis):
                    cross.moveAxis(deltax, deltay);
                    break;
            } //switch

            // reposition the label unless it is one of the measurement texts
            DataSet change = GraphicUtils.findLabel(graphic);
            // Only the lesion label is repositioned. Measurement texts are placed by their own
            // TOPRIGHT position.
            if (change != measurementText1 && change != measurementText2)
                GraphicUtils.setLabelPosition(graphic);

            if (lesionManager != null)
                updateMeasurementText(graphic);
        } //modify()

        /// <summary>
        /// Clears all the local state of this interactor.
        /// </summary>
        private void reset()
        {
            graphic = null;
            graphicAnnotation = null;
            // A value of -1 matches no EditHandle case, so modify does nothing until a handle is
            // chosen.
            editHandle = -1;
            markerHit = false;
            tooManyLesions = false;
            measurementText1 = null;
            measurementText2 = null;
        } //reset()

        private bool getHitCross(DataSet[] hits)
        {
            // State is cleared first, so a miss leaves no stale graphic or annotation from a
            // previous hit.
            reset();

            if (hits == null)
            {
                return false;
            }

            UserRoleManager userRoleManager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            if (!userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.editOwnMeasurements, 0, false))
            {
                return false;
            }

            String layerId = getLayerId();
            if (layerId == null)
            {
                return false;
            }

            DataSet presentation = this.presentation();

            for (int j = 0; j < hits.Length; ++j)
            {
                DataSet graphicAnnotation = getGraphicAnnotation(presentation, hits[j]);
                DataSet marker = null;
                if (graphicAnnotation != null)
                {

                    String layerId1 =
                        graphicAnnotation.getStringAt(GRAPHIC_LAYER, 0, "");

                    // Only crosshairs on layers owned by the active user, compared without regard
                    // to case, can be picked for editing.
                    if (!layerManager.getUserInfo(layerId1).Equals(getUserName(), StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (!ContourUtils.isCrosshair(graphicAnnotation, null))
                    {
                        continue;
                    }

                    this.graphicAnnotation = graphicAnnotation;

                    // A hit was found
                    // Test to see if the target is the entire Cross
                    // or one of its handles
                    marker = (DataSet)(hits[j].aspects(contextAspect).get(
                        TAG_CURSOR));
                    // A hit on the cursor marker means endpoint editing, while a hit on the
                    // graphic or its text means whole-axis editing.
                    if (marker != null)
                    {
                        this.graphic = marker;
                        markerHit = true;
                    }
                    else if ((hits[j].name()).Equals(Dicom.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        this.graphic = GraphicUtils.findGraphic(hits[j]);
                    }
                    else if ((hits[j].name()).Equals(Dicom.Graphic, StringComparison.OrdinalIgnoreCase))
                    {
                        // sometimes the text annotation is before the graphic
                        // so this is to double check if it is a marker
                        for (int k = j + 1; k < hits.Length; ++k)
                        {
                            marker = (DataSet)(hits[k].aspects(contextAspect).get(
                                TAG_CURSOR));
                            if (marker != null)
                            {
                                this.graphic = marker;
                                markerHit = true;
                            }
                        }
                        if (!markerHit)
                        {
                            this.graphic = hits[j];
                        }
                    }

                    DataNode image = this.image();

                    // These aspects let later steps, such as label, length and measurement text
                    // updates, find the annotation, presentation and image from the graphic alone.
                    graphic.setAspect(contextAspect, TAG_GRAPHIC_ANNOTATION, graphicAnnotation);
                    graphic.setAspect(contextAspect, TAG_PRESENTATION, presentation);
                    graphic.setAspect(contextAspect, TAG_IMAGE, image);

                    // flag the graphic annotation such that
                    // only the relevant parent lesion for this piece of annotation
                    // will be shown highlighted
                    graphicAnnotation.setAspect(graphicAnnotation, TAG_VIEWER, getViewer());

                    // associate model with image, later used for updating image information
                    if ((lesionManager != null) && ImageUtils.isMPRImage(image))
                    {
                        if (lesionManager.isAssociateMPRLesionToPlane())
                        {
                            LesionData lesionData =
                                (LesionData)graphic.getAspect(lesionManager, LESION_DATA_TAG);

                            // An existing LesionData is reused, so repeated hits do not create
                            // duplicate plane associations.
                            if (lesionData == null)
                            {
                                DataSet label = GraphicUtils.findLabel(graphic);

                                lesionData = new LesionData(lesionManager, image, this.graphic, label);

                                if (measurementText1 != null)
                                    lesionData.addText(measurementText1);

                                if (measurementText2 != null)
                                    lesionData.addText(measurementText2);
                            }
                        }
                    } // if

                    // an adequate graphic annotation has been found
                    return true;
                } // if
            } // for

            // No hit passed the layer, owner and crosshair checks.
            return false;

        } //getHitCross()

        /// <summary>
        /// This function determines which handle is being hit.
        /// </summary>
        private int getEditHandle(
            Viewer.Cell cell,
            Point2D imagePoint)
        {
            Cross cross = (Cross)graphic.getAspect(this, Cross.ME);

            // create a new Cross if needed
            if (cross == null)
            {
                cross = new Cross(this, graphic);
            }

            Point2D o = cell.cellToImage(new java.awt.Point(0, 0));
            // The pixel tolerance is turned into image units by mapping a horizontal offset of
            // that many pixels, so it scales with zoom.
            Point2D p1 = cell.cellToImage(new java.awt.Point(tolerance, 0));
            double imageTolerance = p1.distance(o);

            return cross.getEditHandle(
                new Vector(imagePoint.getX(), imagePoint.getY()), markerHit, imageTolerance);
        } //getEditHandle()

        /// <summary>
        /// This function determines whether two points are considered equal
        /// under a small epsilon tolerance
        /// </summary>
        private bool closeEnough(
            Point2D pt1,
            Point2D pt2)
        {
            if (System.Math.Abs(pt1.getX() - pt2.getX()) < (float)EPSILON &&
                System.Math.Abs(pt1.getY() - pt2.getY()) < (float)EPSILON)
                return true;
            else
                return false;

        } //closeEnough()

        private bool closeEnough(
            double a,
            double b)
        {
            if (System.Math.Abs(a - b) < EPSILON)
                return true;
            else
                return false;

        } //closeEnough()

        /// <summary>
        /// This function returns the currently selected layer id,
        /// or null if the user does not have edit permissions for 
        /// the current layer.
        /// </summary>
        private String getLayerId()
        {
            if (layerManager != null &&
                layerManager.getEditable(layerManager.getActiveLayerName(),
                layerManager.getActiveUserName()))
            {
                return layerManager.getActiveLayerId();
            } // if

            return null;
        } //getLayerId()

        /// <summary>
        /// This function returns the currently selected user name,
        /// or null if the user does not have edit permissions for 
        /// the current layer.
        /// </summary>
        private String getUserName()
        {
            if (layerManager != null &&
                layerManager.getEditable(layerManager.getActiveLayerName(),
                layerManager.getActiveUserName()))
            {
                return layerManager.getActiveUserName();
            } // if

            return null;
        } //getUserName()

        /// <summary>
        /// Returns the color held by the colour property of the
        /// model, or the default if the property doesn't exist.
        /// </summary>
        private int getColor()
        {
            DataEntity[] overlays = getModel().select(".//config:Property[config:name='#colour']");

            if (overlays != null && overlays.Length > 0)
            {
                DataSet overlay = (DataSet)overlays[0];
                // The first #colour property is used, and only when it has a value. Otherwise the
                // default orange-like colour applies.
                if (overlay.contains(PROPERTY_COLOR) && overlay.sizeOf(PROPERTY_COLOR) > 0)
                {
                    return overlay.getIntAt(PROPERTY_COLOR, 0);
                } //if
            } //if

            //if not found returns default
            return defaultColor;
        } //getColor()

        /// <summary>
        /// This function will search for a graphic annotation node belonging
        /// to the presentation node that contains a reference to the given
        /// graphic node.
        /// </summary>
        private DataSet getGraphicAnnotation(
            DataSet presentation,
            DataSet graphic)
        {
            // An annotation already stored on the graphic is preferred over searching the
            // presentation's annotation sequence.
            if (graphic.aspects(contextAspect).contains(TAG_GRAPHIC_ANNOTATION))
            {
                return (DataSet)graphic.aspects(contextAspect).get(TAG_GRAPHIC_ANNOTATION);
            }

            if (presentation.contains(GRAPHIC_ANNOTATION_SEQUENCE))
            {
                for (int j = 0; j < presentation.sizeOf(GRAPHIC_ANNOTATION_SEQUENCE); ++j)
                {
                    DataSet graphicAnnotation = presentation.getDataSetAt(GRAPHIC_ANNOTATION_SEQUENCE, j);

                    if (graphicAnnotation.contains(GRAPHICS, graphic))
                    {
                        return graphicAnnotation;
                    } //if
                } //for
            } //if

            return null;
        } //getGraphicAnnotation()

        /// <summary>
        /// Call this function to add/update the marker attribute
        /// information for a crosshair lesion (GSPS graphic).
        /// </summary>
        private void setMarkerData(
            DataSet graphic,
            DataSet marker)
        {
            // The marker mirrors the same eight coordinates as the graphic, in the same point
            // order.
            float[] graphicData = ((float[])graphic.get(GRAPHIC_DATA).toArray());
            float[] markerData = new float[]{
							graphicData[0], graphicData[1],
							graphicData[2], graphicData[3],
							graphicData[4], graphicData[5],
							graphicData[6], graphicData[7]};
            marker.set(GRAPHIC_DATA, markerData);
        } //setMarkerData()

        /// <summary>
        /// This function creates a pair of measurements texts for display the length of the graphic.
        /// For crosshair, there are two lengths measureds.
        /// </summary>
        public virtual void createMeasurementText(DataSet graphic)
        {
            DataSet GraphicAnnotation =
                (DataSet)graphic.aspects(contextAspect).get(
                TAG_GRAPHIC_ANNOTATION);

            // This is the lesion number, defaulting to 1. Both texts carry it so setTextObjects
            // can find them again by lesion.
            int Length = graphic.getIntAt(CURRENT_LESION, 0, 1);

            DataSet text = ContextBroker.infospace().createDataSet(Dicom.Text);
            text.beginUpdate();
            text.setAt(TEXT_STYLE, 0, "Arial");
            text.setAt(GRAPHIC_ANNOTATION_TEXT, 0, "");
            text.setAt(TEXT_POSITION, 0, "TOPRIGHT");
            text.setAt(CURRENT_LESION, 0, Length);

            if (graphic.contains(GRAPHIC_COLOR))
            {
                int color = graphic.getIntAt(GRAPHIC_COLOR, 0);
                text.setAt(TEXT_COLOR, 0, color);
            }

            text.setAt(TEXT_FILLED, 0, 0);
            // MEASUREMENT_TEXT1 and MEASUREMENT_TEXT2 tell the major-axis text from the minor-axis
            // text within the same annotation.
            text.setAt(MEASUREMENT_TEXT_TAG, 0, MEASUREMENT_TEXT1);
            text.setAt(DISPLAY_MODE, 0, 7);
            text.setAt(HORIZONTAL_BEARING, 0, "IGNORE");
            text.aspects(contextAspect).set(TAG_GRAPHIC_ANNOTATION,
                graphic.aspects(contextAspect).get(TAG_GRAPHIC_ANNOTATION));
            text.endUpdate();

            GraphicAnnotation.add(TEXT_OBJECTS, text);
            measurementText1 = text;

            // Create a new text object for the crosshair's second measurement
            text = ContextBroker.infospace().createDataSet(Dicom.Text);
            text.beginUpdate();
            text.setAt(TEXT_STYLE, 0, "Arial");
            text.setAt(GRAPHIC_ANNOTATION_TEXT, 0, "");
            text.setAt(TEXT_POSITION, 0, "TOPRIGHT");
            text.setAt(CURRENT_LESION, 0, Length);

            if (graphic.contains(GRAPHIC_COLOR))
            {
                int color = graphic.getIntAt(GRAPHIC_COLOR, 0);
                text.setAt(TEXT_COLOR, 0, color);
            } //if

            text.setAt(TEXT_FILLED, 0, 0);
            text.setAt(MEASUREMENT_TEXT_TAG, 0, MEASUREMENT_TEXT2);
            text.setAt(DISPLAY_MODE, 0, 7);
            text.setAt(HORIZONTAL_BEARING, 0, "IGNORE");
            text.aspects(contextAspect).set(TAG_GRAPHIC_ANNOTATION,
                graphic.aspects(contextAspect).get(TAG_GRAPHIC_ANNOTATION));
            text.endUpdate();

            GraphicAnnotation.add(TEXT_OBJECTS, text);
            measurementText2 = text;
        } //createMeasurementText()

        /// <summary>
        /// This function gets called after the graphic has been modifed, it gets the corresponding measurement
        /// text and modify the text information to fit with the new graphic.
        /// </summary>
        public virtual void updateMeasurementText(DataSet graphic)
        {
            // If measurements are displayed, existing texts for this lesion are adopted first, so
            // new ones are created only when none exist.
            if (displayCrosshairMeasurement)
                setTextObjects(graphic);

            if (measurementText1 == null)
                createMeasurementText(graphic);

            // The lengths come from the graphic data at the major and minor offsets, which match
            // updateGraphic's point order.
            double length = LesionManager.getLength(image(), presentation(), graphic, MAJOR_AXIS_OFFSET);

            measurementText1.setAt(GRAPHIC_ANNOTATION_TEXT, 0, decimalFormat.format(length));

            double length2 = LesionManager.getLength(image(), presentation(), graphic, MINOR_AXIS_OFFSET);

            measurementText2.setAt(GRAPHIC_ANNOTATION_TEXT, 0, decimalFormat.format(length2));
        } //updateMeasurementText()

        /// <summary>
        /// This function gets called after loading the segmentation which contains ROI measurements in the feature section.
        /// So we can get the measurement text data set if isDisplayCrosshairMeasurement is set to true.
        /// </summary>
        private void setTextObjects(DataSet graphic)
        {
            DataSet graphicAnnotation =
                (DataSet)graphic.aspects(contextAspect).get(
                TAG_GRAPHIC_ANNOTATION);

            int Length = graphic.getIntAt(CURRENT_LESION, 0, 0);

            if (graphicAnnotation.contains(TEXT_OBJECTS))
            {
                for (int j = 0; j < graphicAnnotation.sizeOf(TEXT_OBJECTS); ++j)
                {
                    DataSet text = graphicAnnotation.getDataSetAt(TEXT_OBJECTS, j);
                    // select the text object belongs to the current graphic if there are more than one.
                    if (text.getIntAt(CURRENT_LESION, 0) == Length)
                        if (text.getIntAt(MEASUREMENT_TEXT_TAG, 0, 0) ==
                            MEASUREMENT_TEXT1)
                            measurementText1 = text;
                        else if (text.getIntAt(MEASUREMENT_TEXT_TAG, 0, 0) ==
                            MEASUREMENT_TEXT2)
                            measurementText2 = text;
                }
            }
        } //setTextObjects()

        /// <summary>
        /// This function removes the measurement text if it gets created in createMeasurementText().
        /// </summary>
        public virtual void removeMeasurementText(DataSet graphic)
        {
            // Both texts are created and cleared together, so checking only the first is enough.
            if (measurementText1 != null)
            {
                DataSet GraphicAnnotation =
                    (DataSet)graphic.aspects(contextAspect).get(
                    TAG_GRAPHIC_ANNOTATION);

                GraphicAnnotation.remove(TEXT_OBJECTS, measurementText1);
                GraphicAnnotation.remove(TEXT_OBJECTS, measurementText2);
                measurementText1 = null;
                measurementText2 = null;

            }
        } //removeMeasurementText()

        /// <summary>
        /// The cross graphic
        /// </summary>
        private DataSet graphic;

        /// <summary>
        /// The graphic annotation corresponding to the above graphic
        /// </summary>
        private DataSet graphicAnnotation;

        /// <summary>
        /// last location of mouse position in image coordinate
        /// </summary>
        private Point2D ptLast;

        /// <summary>
        /// the current edit handle
        /// </summary>
        private int editHandle;

        /// <summary>
        /// indicates whether the cursor (marker) has been hit
        /// </summary>
        private bool markerHit;

        /// <summary>
        /// context sensitive pop up menu
        /// </summary>
        private LesionContextMenu contextMenu;

        /// <summary>
        /// The pair of text associated with this crosshair graphic
        /// </summary>
        private DataSet measurementText1;
        private DataSet measurementText2;

        /// <summary>
        /// number of pixels per handle tolerance.
        /// </summary>
        private int tolerance = 5;

        /// <summary>
        /// default color used when overlay color is not found
        /// </summary>
        private int defaultColor = ImagingUtility.dicomRGB(255, 153, 0);


        private int graphicAnnotationType;


        /// <summary>
        /// lesion manager
        /// </summary>
        private LesionManager lesionManager = null;

        /// <summary>
        /// layer manager
        /// </summary>
        private LayerManager layerManager = null;

        private double lineWidth = CROSSHAIRLINEWIDTH_DEFAULT;
        private bool tooManyLesions;

        /// <summary>
        /// Preference for line width
        /// </summary>
        public const string CROSSHAIRLINEWIDTH_PREFERENCE = "CrosshairLineWidth";
        /// <summary>
        /// Default rendering line width
        /// </summary>
        public const double CROSSHAIRLINEWIDTH_DEFAULT = 1;

        private readonly ContextAspectFactory contextAspect;
        private bool invalidLayer;

        /// <summary>
        /// small tolerance value
        /// </summary>
        private const double EPSILON = 0.0001;

        /// <summary>
        /// the logger object
        /// </summary>
        private lornevia.application.core.interfaces.Logger logger;

        private DecimalFormat decimalFormat;
        private bool displayCrosshairMeasurement;

        /// <summary>
        /// Preference for display ROI measurements or not
        /// </summary>
        public const string CROSSHAIRDISPLAYMEASUREMENT_PREFERENCE = "CrosshairDisplayMeasurement";

        /// <summary>
        /// Default rendering whether displays the measurement or not
        /// </summary>
        public const bool CROSSHAIRDISPLAYMEASUREMENT_DEFAULT = false;

        /// <summary>
        /// A template for the model used by the interactor
        /// </summary>
        private static readonly DataSet[] _template = new DataSet[1];

        /// <summary>
        /// Attaches response to changes to selected nodes
        /// </summary> 
        private readonly StateChangeListener modelSink;

        /// <summary>
        /// Aspect tags used on the model nodes
        /// </summary>
        private const int TAG_GRAPHIC_ANNOTATION = 800;
        private const int TAG_SELECTED_OVERLAY = 801;
        private const int TAG_CURSOR = 802;
        private const int TAG_ACTIVE_GRAPHIC = 803;
        private const int TAG_IMAGE = 806;
        private const int TAG_PRESENTATION = 807;
        private const int TAG_VIEWER = 809;
        private const int LESION_DATA_TAG = 0;

        /// <summary>
        /// Attribute tags of the presentation nodes
        /// </summary>
        private const int GRAPHIC_ANNOTATION_SEQUENCE = 7340033;
        private const int GRAPHIC_LAYER = 7340034;
        private const int GRAPHIC_UNITS = 7340037;
        private const int GRAPHIC_ANNOTATION_TEXT = 7340038;
        private const int TEXT_OBJECTS = 7340040;
        private const int GRAPHICS = 7340041;
        private const int GRAPHIC_CATEGORY = 7340064;
        private const int GRAPHIC_SUBCATEGORY = 7340065;
        private const int GRAPHIC_DATA = 7340066;
        private const int GRAPHIC_TYPE = 7340067;
        private const int LINE_TYPE = 536940614;
        private const int LINE_WIDTH = 536940615;
        private const int GRAPHIC_COLOR = 536940629;
        private const int TEXT_STYLE = 536940653;
        private const int TEXT_POSITION = 536940672;
        private const int CURRENT_LESION = 536940699;
        private const int TEXT_COLOR = 536940707;
        private const int TEXT_FILLED = 536940709;
        private const int HORIZONTAL_BEARING = 537350193;
        private const int DISPLAY_MODE = 537350196;
        private const int MEASUREMENT_TEXT_TAG = 537350197;
        private const int PROPERTY_COLOR = 1074221074;

        /// <summary>
        /// Values identifying the two measurement texts
        /// </summary>
        private const int MEASUREMENT_TEXT1 = 1;
        /// <summary>
        /// These values are stored in MEASUREMENT_TEXT_TAG and are used to pick each text back out
        /// when loading.
        /// </summary>
        private const int MEASUREMENT_TEXT2 = 3;

        /// <summary>
        /// Offsets of the axes in the graphic data
        /// </summary>
        private const int MAJOR_AXIS_OFFSET = 0;
        /// <summary>
        /// The minor axis starts at the fifth float, which is point 3, right after the major axis's
        /// two points.
        /// </summary>
        private const int MINOR_AXIS_OFFSET = 4;

    }; //CrossInteractor
} //lornevia.application.mirror.imaging.interactors
