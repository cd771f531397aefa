/*
 * Drives a Reformat pipeline from image, geometry, volume and 3D-render state. The constructor
 * builds a Transformer3D, a CutSurface and a Reformat, makes the Reformat the raster's input and
 * registers the Reformat and CutSurface on this render under keys 10 and 11. Inner listener
 * classes, registered in initializeDispatcher, each react to a group of state-change tags and push
 * the new value into rf, cs, tx3 or the spline in curve. Whether the geometry host contains tag
 * 537350840 selects curved or planar output, so calling both apply methods in turn acts at most
 * once. Size flows both ways: host width and height drive rf.setSize, and rf's size-changed
 * messages write back one-pixel corrections, guarded by inReformatSizeChanged.
 */
using System;
using com.ms.vjsharp.util;
using lornevia;
using System.ComponentModel;
using com.ms.vjsharp;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using lornevia.util;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.toolkit;
using lornevia.core;
using Proxy = lornevia.toolkit.Proxy;
using lornevia.data;
using lornevia.imaging.volume;
using lornevia.data.model;

namespace lornevia.imaging.volume {
/// <summary>
/// Its inner listener classes reach back through their owner field and read or replace rf, cs, tx3
/// and curve directly, so every change to those fields is seen by all of them.
/// </summary>
[JavaFlags(0x20)]
public class ReformatRender : RenderEngine
{
    /// <summary>
    /// Every listener object is created first, before anything is wired, so later registrations
    /// never hand out a null listener. If Reformat.newInstance returns null, a NullPointerException
    /// is thrown after tx3 and cs already exist but before anything is registered.
    /// </summary>
    [JavaFlags(0)]
    public ReformatRender(Image image) : 
            base(image)
    {
        this.disposed = false;
        this.updateCutSurfaceProperties = new CutSurfacePropertiesUpdater(this);
        this.updateZoom = new ZoomUpdater(this);
        this.updateThickness = new ThicknessUpdater(this);
        this.updateOrientation = new OrientationUpdater(this);
        this.updateInterpolation = new InterpolationUpdater(this);
        this.updateInteractivity = new InteractivityUpdater(this);
        this.updatePriority = new PriorityUpdater(this);
        this.updateRenderMode = new RenderModeUpdater(this);
        this.updatePixelRescale = new PixelRescaleUpdater(this);
        this.updateRenderBackground = new RenderBackgroundUpdater(this);
        this.updateCurve = new CurveUpdater(this);
        this.updateSize = new SizeUpdater(this);
        this.updateCurveSpace = new CurveSpaceUpdater(this);
        this.updateCurveType = new CurveTypeUpdater(this);
        this.updateCurveOrder = new CurveOrderUpdater(this);
        this.updateCurvePoints = new CurvePointsUpdater(this);
        this.volumeListSink = new VolumeListSink(this);
        this.onReformatFinished = new ReformatFinishedListener(this);
        this.inReformatSizeChanged = false;
        this.onReformatSizeChanged = new ReformatSizeChangedListener(this);
        this.handler = new ReformatErrorHandler(this);
        this.handleBadStackCoordinates = new BadStackCoordinatesHandler(this);
        this.tx3 = Transformer3D.newInstance(this.connection());
        this.cs = CutSurface.newInstance(this.connection());
        // Zero thickness and a 256×256 flat surface are the starting defaults; 256 matches the
        // fallback used for host width and height elsewhere in this class.
        this.cs.setThickness((double) 0.0f);
        this.cs.setPlanar((double) 256.0f, (double) 256.0f, (double) 0.0f, (double) 0.0f);
        this.curve = null;
        this.rf = Reformat.newInstance(this.connection());
        if (this.rf == null)
        {
            throw new java.lang.NullPointerException();
        }
        else
        {
            this.rf.addErrorHandler(this.handler);
            this.rf.setOrientation(Reformat.OrientationPolicy.@Patient);
            this.rf.setCutSurface(this.cs);
            // The raster now reads from rf; dispose clears this input only if the raster still
            // points at rf.
            this.raster().setInput(this.rf);
            this.rf.addSizeChangedListener(this.onReformatSizeChanged);
            // Both registrations happen inside one host update batch, and endUpdate in finally
            // keeps the batch balanced if a set throws.
            this.host().beginUpdate();
            try
            {
                this.@set(10, this.rf);
                this.@set(11, this.cs);
            }
            finally
            {
                this.host().endUpdate();
            }
            this.tx3.setPolicy(Transformer3D.TransformPolicy.Default);
            this.resetPixelFormat();
            // With this listener, the first volume added and the last one removed re-point rf at a
            // slice stack through resetSeries.
            this.volumeList().addListener(this.volumeListSink);
            this.sync();
        }
    }

    /// <summary>
    /// Guarded by disposed, so a second call does nothing. Teardown runs in one host update batch:
    /// listeners and registrations go first, the image type returns to the default, then every link
    /// from cs and rf to other objects is cut before the fields are nulled.
    /// </summary>
    [JavaFlags(0)]
    public override void dispose()
    {
        if (!this.disposed)
        {
            this.disposed = true;
            this.host().beginUpdate();
            try
            {
                base.dispose();
                this.volumeList().removeListener(this.volumeListSink);
                this.dispatcher().clear();
                this.@remove(10, this.rf);
                this.@remove(11, this.cs);
                this.@remove(30, this.curve);
                this.host().@set(524296, Image.defaultImageType);
                this.rf.removeSizeChangedListener(this.onReformatSizeChanged);
                this.cs.setTransformer(null);
                this.rf.setCutSurface(null);
                this.rf.setSlicestack(null);
                // The raster input is cleared only while it is still rf, so an input set by other
                // code is left in place.
                if (((this.raster() != null) && (this.raster().getInput() == this.rf)))
                {
                    this.raster().setInput(null);
                }
                this.rf = null;
                this.cs = null;
                this.tx3 = null;
                this.curve = null;
            }
            finally
            {
                this.host().endUpdate();
            }
        }
    }

    /// <summary>
    /// Builds the dispatcher once; later calls keep the existing one. Several tags feed more than
    /// one listener. Series tag 3 reaches zoom, thickness, orientation, curve space and cut-surface
    /// properties. Host tag 2621488 reaches both zoom and curve space. One change can therefore
    /// retune cs and also rerun applyCurvedReformat.
    /// </summary>
    [JavaFlags(4)]
    public override void initializeDispatcher()
    {
        if (this.eventDispatcher == null)
        {
            this.eventDispatcher = new Dispatcher(this.factory());
            this.eventDispatcher.addListener(Image.hostName, 537350821, this.updateInteractivity);
            this.eventDispatcher.addListener(Image.hostName, 537350822, this.updatePriority);
            this.eventDispatcher.addListener(Image.hostName, 2621488, this.updateZoom);
            this.eventDispatcher.addListener("volume:Series", 3, this.updateZoom);
            // Width 2621457 and height 2621456 both go to updateSize, which compares them with
            // rf's current size.
            this.eventDispatcher.addListener(Image.hostName, 2621456, this.updateSize);
            this.eventDispatcher.addListener(Image.hostName, 2621457, this.updateSize);
            this.eventDispatcher.addListener("volume:Geometry", 537350405, this.updateInterpolation);
            this.eventDispatcher.addListener("volume:Geometry", 537350407, this.updateThickness);
            this.eventDispatcher.addListener("volume:Series", 3, this.updateThickness);
            this.eventDispatcher.addListener("volume:Geometry", 0, this.updateOrientation);
            this.eventDispatcher.addListener("volume:Geometry", 1, this.updateOrientation);
            this.eventDispatcher.addListener("volume:Series", 3, this.updateOrientation);
            this.eventDispatcher.addListener("volume:Volume", 537350416, this.updateRenderMode);
            this.eventDispatcher.addListener("volume:Volume", 537350754, this.updateRenderBackground);
            this.eventDispatcher.addListener("volume:Geometry", 537350840, this.updateCurve);
            this.eventDispatcher.addListener("volume:Geometry", 537350688, this.updateCurveType);
            this.eventDispatcher.addListener("volume:Geometry", 537350690, this.updateCurveOrder);
            this.eventDispatcher.addListener("volume:Geometry", 537350689, this.updateCurvePoints);
            this.eventDispatcher.addListener(Image.hostName, 2621488, this.updateCurveSpace);
            this.eventDispatcher.addListener("volume:Series", 3, this.updateCurveSpace);
            // Series tags 6, 7 and 8 all rerun the background computation through
            // updatePixelRescale.
            this.eventDispatcher.addListener("volume:Series", 6, this.updatePixelRescale);
            this.eventDispatcher.addListener("volume:Series", 7, this.updatePixelRescale);
            this.eventDispatcher.addListener("volume:Series", 8, this.updatePixelRescale);
            this.eventDispatcher.addListener("volume:Series", 3, this.updateCutSurfaceProperties);
        }
    }

    /// <summary>
    /// Refits curve from the geometry's current points and lays cs out as an extrusion along it. It
    /// uses curve, which CurveUpdater creates when tag 537350840 first appears. The output height
    /// is then derived from the curve's arc length, and the start tangent and start point are
    /// published.
    /// </summary>
    private void applyCurvedReformat()
    {
        if (((this.geometry() != null) && this.geometry().host().contains(537350840)))
        {
            this.curve.fitPoints(this.getCurvePoints(this.geometry().host().getDataSetAt(537350840, 0)));
            // Width falls back to 256. num3 is both the first stack pixel size and the fallback
            // spacing, so a missing 2621488 leaves the scale factor at 1.
            int num = this.host().getIntAt(2621457, 0, ((int) 256));
            double num2 = ((double) num) * 0.5;
            double num3 = this.stackTransform().stackPixelSize()[0];
            // Converts half the output width into stack pixels. Example: width 512 gives 256;
            // spacing 1.0 over stack pixel size 0.5 doubles it to 512.
            num2 *= ((double) this.host().getDoubleAt(2621488, 0, num3)) / ((double) this.stackTransform().stackPixelSize()[0]);
            this.cs.setExtruded(num2, this.curve);
            double num4 = this.curve.getArcLengths(2)[1];
            // Turns arc length back into output pixels, rounding by adding 0.5. Example: length
            // 100, pixel size 0.5 and spacing 1.0 give doubleToInt(0.5 + 50) = 50.
            int num5 = Utilities.doubleToInt((((double) 0.5f) + ((num4 * ((double) this.stackTransform().stackPixelSize()[0])) / ((double) this.host().getDoubleAt(2621488, 0, num3)))));
            // rf is resized only for a positive height.
            if (num5 > 0)
            {
                this.rf.setSize(new java.awt.Dimension(num, num5));
            }
            // Tangent and start point are converted from stack to patient space and set together
            // in one host update batch: key 32 gets the direction and key 31 the position.
            this.host().beginUpdate();
            try
            {
                Coordinate coordinate = this.curve.getTangents(2)[0];
                Vector vector = new Vector(coordinate.x, coordinate.y, coordinate.z);
                vector = this.stackTransform().stackToPatient(vector);
                // normalize is skipped for a zero tangent, which has no length to divide by.
                if (!vector.isZero())
                {
                    vector.normalize();
                }
                this.@set(32, vector);
                Coordinate coordinate2 = this.curve.getPoints(2)[0];
                Vector vector2 = this.stackTransform().stackToPatient(new Vector(coordinate2.x, coordinate2.y, coordinate2.z));
                this.@set(31, vector2);
                // The curve-derived height is written to 2621456 only when it differs, so an equal
                // value raises no change.
                if (this.host().getIntAt(2621456, 0, ((int) 256)) != num5)
                {
                    this.host().@set(2621456, new short[] { ((short) num5) });
                }
            }
            finally
            {
                this.host().endUpdate();
            }
        }
    }

    /// <summary>
    /// Acts only when the geometry has no curve data. It makes cs a flat width×height surface
    /// (256×256 by default) and sizes rf to the same dimensions.
    /// </summary>
    private void applyPlanarReformat()
    {
        if ((this.geometry() != null) && !this.geometry().host().contains(537350840))
        {
            java.awt.Dimension size = new java.awt.Dimension(this.host().getIntAt(2621457, 0, ((int) 256)), this.host().getIntAt(2621456, 0, ((int) 256)));
            this.cs.setPlanar((double) size.width, (double) size.height, (double) 0.0f, (double) 0.0f);
            this.rf.setSize(size);
        }
    }

    /// <summary>
    /// Only CARDINALSPLINE, in any letter case, selects a cardinal spline; a missing value or any
    /// other text gives a B-spline.
    /// </summary>
    private Spline3D.Type getCurveType(DataSet curve)
    {
        Spline3D.Type bSpline;
        string stringAt = curve.getStringAt(537350688, 0, "BSPLINE");
        if (StringImpl.equalsIgnoreCase(stringAt, "CARDINALSPLINE"))
        {
            bSpline = Spline3D.Type.CardinalSpline;
        }
        else
        {
            bSpline = Spline3D.Type.BSpline;
        }
        return bSpline;
    }

    private int getCurveOrder(DataSet curve)
    {
        // Order defaults to 1 when the data set lacks 537350690.
        return curve.getIntAt(537350690, 0, ((int) 1));
    }

    /// <summary>
    /// Reads a flat x,y,z array and turns each triple into a Coordinate bound to tx3. Dividing by
    /// the first stack pixel size, used for all three axes, moves values into stack pixels. Values
    /// past the last full triple are dropped, so eight values yield two coordinates.
    /// </summary>
    private Coordinate[] getCurvePoints(DataSet curve)
    {
        // With no stored points or a DB-null entry, these six values give two identical points at
        // (1000000, 1000000, 1000000) before the pixel-size division.
        double num = 1000000.0;
        double[] values = new double[] { num, num, num, num, num, num };
        if ((curve.contains(537350689) && !curve.@get(537350689).isDBNull()))
        {
            values = (double[]) curve.@get(537350689).toArray();
        }
        Coordinate[] coordinateArray = new Coordinate[values.Length / 3];
        for (int i = 0; i < coordinateArray.Length; i++)
        {
            coordinateArray[i] = new Coordinate(this.tx3, new Vector(values[i * 3], values[(i * 3) + 1], values[(i * 3) + 2]).divide(this.stackTransform().stackPixelSize()[0]));
        }
        return coordinateArray;
    }

    [JavaFlags(0)]
    public override void reconnect()
    {
        // Re-associates the series and then points rf at the first volume's stack.
        this.associateSeries();
        this.resetSeries();
    }

    /// <summary>
    /// Only the first volume counts; an empty list, or a first volume without a series, gives rf a
    /// null slice stack.
    /// </summary>
    private void resetSeries()
    {
        Series activeSeries = null;
        if (this.volumeList().size() > 0)
        {
            activeSeries = ((Volume) this.volumeList().@get(0)).series();
        }
        this.rf.setSlicestack((Topology.StackExporter) ((activeSeries == null) ? null : activeSeries.stack()));
    }

    /// <summary>
    /// Finish notifications come from rf; this and unsubscribeFromFinish must be paired, or
    /// ReformatFinishedListener stays attached to rf.
    /// </summary>
    [JavaFlags(4)]
    public override void subscribeForFinish()
    {
        this.rf.addFinishListener(this.onReformatFinished);
    }

    [JavaFlags(4)]
    public override void unsubscribeFromFinish()
    {
        this.rf.removeFinishListener(this.onReformatFinished);
    }

    /// <summary>
    /// Both agile-finish hooks are empty here, so subscribing to them has no effect on this render.
    /// </summary>
    [JavaFlags(4)]
    public override void subscribeForAgileFinish()
    {
    }

    [JavaFlags(4)]
    public override void unsubscribeFromAgileFinish()
    {
    }

    /// <summary>
    /// Looks the logger up on each call rather than keeping it in a field.
    /// </summary>
    [JavaFlags(8)]
    public static Logger logger()
    {
        return Logger.getLogger(java.lang.Class.FromType(typeof(ReformatRender)));
    }

    /// <summary>
    /// Errors are only logged as the exception's string form; nothing is rethrown to the caller.
    /// </summary>
    private void onError(java.lang.Exception exception)
    {
        logger().error(Platform.toString(exception));
    }

    /// <summary>
    /// On series tag 3, stores the first stack pixel size on cs as a one-element float array, under
    /// the stack-pixel-size tag that CrossReference gives for this connection, at index 0.
    /// </summary>
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20), InnerAttribute]
    public class CutSurfacePropertiesUpdater : StateChangeListener
    {
        /// <summary>
        /// Back-reference to the enclosing render, set once by the constructor; every inner class
        /// keeps one the same way.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            CutSurface cs = this.owner.cs;
            int stackPixelSizeTag = CrossReference.getStackPixelSizeTag(this.owner.connection());
            int num2 = 0;
            float[] pixSize = new float[] { ((float) this.owner.stackTransform().stackPixelSize()[0]) };
            cs.setProperty(stackPixelSizeTag, num2, pixSize);
        }

        public CutSurfacePropertiesUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Derives the cs zoom as stack pixel size divided by output spacing, and clamps it to
    /// CompositeProjector's minimum and maximum. Example: pixel size 0.5 and spacing 0.25 give zoom
    /// 2. If clamping changed the zoom, the spacing is rewritten to match the clamped value.
    /// Otherwise both spacing axes are forced equal to the first.
    /// </summary>
    [JavaFlags(0x20), InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class ZoomUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            double doubleAt = this.owner.host().getDoubleAt(2621488, 0, this.owner.stackTransform().stackPixelSize()[0]);
            // A zero spacing would divide by zero, so it is treated as 1.0.
            if (doubleAt == 0.0)
            {
                doubleAt = 1.0;
            }
            double num2 = this.owner.stackTransform().stackPixelSize()[0] / doubleAt;
            bool flag = false;
            if (num2 < CompositeProjector.getMinimumZoom())
            {
                flag = true;
                num2 = CompositeProjector.getMinimumZoom();
            }
            if (num2 > CompositeProjector.getMaximumZoom())
            {
                flag = true;
                num2 = CompositeProjector.getMaximumZoom();
            }
            // setZoom is skipped when the value is unchanged.
            if (this.owner.cs.getZoom() != num2)
            {
                this.owner.cs.setZoom(num2);
            }
            if (flag)
            {
                // Example: pixel size 0.5 and spacing 0.01 give zoom 50. If the maximum were 20,
                // the spacing becomes 0.5 / 20 = 0.025 on both axes.
                double num3 = this.owner.stackTransform().stackPixelSize()[0] / num2;
                this.owner.host().@set(2621488, new double[] { num3, num3 });
            }
            else
            {
                // Both axes are read with the first value as fallback. Unequal values are replaced
                // by (first, first) and a warning is logged. A stored (0, 0) becomes (1.0, 1.0)
                // here, because doubleAt was already moved to 1.0.
                double[] scaleArray = new double[] { this.owner.host().getDoubleAt(2621488, 0, doubleAt), this.owner.host().getDoubleAt(2621488, 1, doubleAt) };
                if (((scaleArray[0] != doubleAt) || (scaleArray[1] != doubleAt)))
                {
                    this.owner.host().@set(2621488, new double[] { doubleAt, doubleAt });
                    VolumeContext.logger().warn(new java.lang.StringBuffer().append(this.ToString()).append(": Pixel spacing was corrected to (").append(doubleAt).append(",").append(doubleAt).append(")").ToString());
                }
            }
        }

        public ZoomUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Converts the geometry's 537350407 thickness (default 0) into stack pixels: 2.0 with pixel
    /// size 0.5 gives 4.
    /// </summary>
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20), InnerAttribute]
    public class ThicknessUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;
        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((this.owner.geometry() != null))
            {
                double doubleAt = this.owner.geometry().host().getDoubleAt(537350407, 0, 0.0);
                this.owner.cs.setThickness(doubleAt / ((double) this.owner.stackTransform().stackPixelSize()[0]));
            }
        }

        public ThicknessUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Builds tx3 from geometry entry 0 as matrix M and entry 1 as point p, defaulting to the
    /// identity and the zero vector. The translation is -(M × (p / pixelSize)). Example: p = (10,
    /// 0, 0), pixel size 0.5 and identity M give (-20, 0, 0). cs is attached to tx3 only while it
    /// has no transformer; dispose detaches it.
    /// </summary>
    [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class OrientationUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((this.owner.geometry() != null))
            {
                Matrix matrix = (Matrix) this.owner.geometry().@get(0);
                if ((matrix == null))
                {
                    matrix = Matrix.identity();
                }
                Vector point = (Vector) this.owner.geometry().@get(1);
                if ((point == null))
                {
                    point = Vector.Zero;
                }
                Vector vector3 = point.divide((double) this.owner.stackTransform().stackPixelSize()[0]);
                vector3 = Vector.multiply(matrix, vector3);
                vector3 = vector3.scale((double) ((double) -1.0f));
                this.owner.tx3.@set(matrix, vector3, (double) 1.0f);
                if ((this.owner.cs.getTransformer() == null))
                {
                    this.owner.cs.setTransformer(this.owner.tx3);
                }
            }
        }

        public OrientationUpdater(ReformatRender owner) : 
            base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Maps the geometry's 537350405 text, ignoring letter case: NN, LINEAR and LINEAR_CUBIC pick
    /// their policies. Anything else, including the default NN_LINEAR for a missing value, selects
    /// NearestNeighborLinear.
    /// </summary>
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20), InnerAttribute]
    public class InterpolationUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;
        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((this.owner.geometry() != null))
            {
                string stringAt = this.owner.geometry().host().getStringAt(537350405, 0, "NN_LINEAR");
                if (StringImpl.equalsIgnoreCase(stringAt, "NN"))
                {
                    this.owner.rf.setInterpolation(Reformat.InterpolationPolicy.NearestNeighbor);
                }
                else if (StringImpl.equalsIgnoreCase(stringAt, "LINEAR"))
                {
                    this.owner.rf.setInterpolation(Reformat.InterpolationPolicy.Trilinear);
                }
                else if (StringImpl.equalsIgnoreCase(stringAt, "LINEAR_CUBIC"))
                {
                    this.owner.rf.setInterpolation(Reformat.InterpolationPolicy.LinearCubic);
                }
                else
                {
                    this.owner.rf.setInterpolation(Reformat.InterpolationPolicy.NearestNeighborLinear);
                }
            }
        }

        public InterpolationUpdater(ReformatRender owner) : 
            base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Forwards the render3D 537350821 value to rf, defaulting to 1.0; with no render3D, rf keeps
    /// its current setting.
    /// </summary>
    [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class InteractivityUpdater : StateChangeListener
    {
        [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
        private ReformatRender owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((this.owner.render3D() != null))
            {
                this.owner.rf.setInteractivity(this.owner.render3D().getDoubleAt(537350821, 0, 1.0));
            }
        }

        public InteractivityUpdater(ReformatRender owner) : 
            base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Rounds the 537350822 value up before passing it to rf: 1.2 becomes 2 and -1.5 becomes -1.
    /// Without render3D nothing changes.
    /// </summary>
    [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class PriorityUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;
        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((this.owner.render3D() != null))
            {
                double num2 = this.owner.render3D().getDoubleAt(537350822, 0, 0.0);
                int num = Utilities.doubleToInt(java.lang.Math.ceil(num2));
                this.owner.rf.setDeltaPriority(num);
            }
        }

        public PriorityUpdater(ReformatRender owner) : 
            base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Reads the first volume's 537350416 text. MAXIP and MINIP, in any case, select those
    /// policies; anything else, or an empty volume list, gives Average.
    /// </summary>
    [InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20)]
    public class RenderModeUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            string str = "AVERAGE";
            if ((this.owner.volumeList().size() > 0))
            {
                str = ((Volume) this.owner.volumeList().@get(0)).host().getStringAt(537350416, 0, "AVERAGE");
            }
            if (StringImpl.equalsIgnoreCase(str, "MAXIP"))
            {
                this.owner.rf.setRender(Reformat.RenderPolicy.MaxIP);
            }
            else if (StringImpl.equalsIgnoreCase(str, "MINIP"))
            {
                this.owner.rf.setRender(Reformat.RenderPolicy.MinIP);
            }
            else
            {
                this.owner.rf.setRender(Reformat.RenderPolicy.Average);
            }
        }

        public RenderModeUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Reruns the background computation with the first volume's sentry as source and a null event;
    /// it does nothing when the list is empty.
    /// </summary>
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20), InnerAttribute]
    public class PixelRescaleUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((this.owner.volumeList().size() > 0))
            {
                this.owner.updateRenderBackground.occurred(((Volume) this.owner.volumeList().@get(0)).sentry(), null);
            }
        }

        public PixelRescaleUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// A stored 537350754 value is a modality value, converted to a stored value through the
    /// series' PixelRescale. Without one, the background is the rescale's minimum stored value, or
    /// 0 when there is no volume or no series.
    /// </summary>
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20), InnerAttribute]
    public class RenderBackgroundUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            Volume volume = null;
            if ((this.owner.volumeList().size() > 0))
            {
                volume = (Volume) this.owner.volumeList().@get(0);
            }
            if (((((volume != null) && (volume.series() != null)) && volume.host().contains(537350754)) && (volume.host().sizeOf(537350754) > 0)))
            {
                PixelRescale rescale = volume.series().pixelRescale();
                this.owner.rf.setBackground(rescale.storedFromModality(volume.host().getIntAt(537350754, 0)));
            }
            else
            {
                this.owner.rf.setBackground(((volume != null) && (volume.series() != null)) ? volume.series().pixelRescale().minStoredValue() : 0);
            }
        }

        public RenderBackgroundUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Switches between curved and planar mode in one host update batch. When 537350840 is present
    /// and curve is null, a new open three-dimensional spline is built from the current type, order
    /// and points. An existing curve is kept and only refitted by applyCurvedReformat; type and
    /// order changes reach it through their own updaters. Image type 524296 and key 30 are set to
    /// match the mode.
    /// </summary>
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20), InnerAttribute]
    public class CurveUpdater : StateChangeListener
    {
        [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
        private ReformatRender owner;
        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((this.owner.geometry() != null))
            {
                this.owner.host().beginUpdate();
                try
                {
                    if (this.owner.geometry().host().contains(537350840))
                    {
                        if ((this.owner.curve == null))
                        {
                            this.owner.curve = new Spline3D();
                            this.owner.curve.setDimension(3);
                            this.owner.curve.setShape(Spline3D.Shape.Open);
                            DataSet curve = this.owner.geometry().host().getDataSetAt(537350840, 0);
                            this.owner.curve.setType(this.owner.getCurveType(curve));
                            this.owner.curve.setOrder(this.owner.getCurveOrder(curve));
                            this.owner.curve.fitPoints(this.owner.getCurvePoints(curve));
                        }
                        this.owner.applyCurvedReformat();
                        this.owner.host().@set(524296, Image.curvedImageType);
                        this.owner.@set(30, this.owner.curve);
                    }
                    else
                    {
                        // Leaving curved mode drops the spline, so a later return builds a fresh
                        // one with the type and order current at that time.
                        this.owner.@remove(30, this.owner.curve);
                        this.owner.curve = null;
                        this.owner.applyPlanarReformat();
                        this.owner.host().@set(524296, Image.defaultImageType);
                    }
                }
                finally
                {
                    this.owner.host().endUpdate();
                }
            }
        }

        public CurveUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Ignores host size writes made by ReformatSizeChangedListener, flagged by
    /// inReformatSizeChanged, so rf's own adjustment is not fed back to it. Otherwise, when rf's
    /// size differs from host width×height (each defaulting to 256), both apply methods run; at
    /// most one acts, depending on the curve tag.
    /// </summary>
    [InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20)]
    public class SizeUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            if (!this.owner.inReformatSizeChanged)
            {
                java.awt.Dimension size = this.owner.rf.getSize();
                if (((size.width != this.owner.host().getIntAt(2621457, 0, ((int) 256))) || (size.height != this.owner.host().getIntAt(2621456, 0, ((int) 256)))))
                {
                    this.owner.applyCurvedReformat();
                    this.owner.applyPlanarReformat();
                }
            }
        }

        public SizeUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// On spacing or series tag 3 changes, recomputes extrusion width and output height from the
    /// new scale. It does nothing unless the geometry holds curve data.
    /// </summary>
    [JavaFlags(0x20), InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class CurveSpaceUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;
        public virtual void occurred(object source, StateChangeEvent e)
        {
            this.owner.applyCurvedReformat();
        }

        public CurveSpaceUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Requires an existing curve, so a type set before CurveUpdater builds the spline is read when
    /// the spline is built.
    /// </summary>
    [InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20)]
    public class CurveTypeUpdater : StateChangeListener
    {
        [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
        private ReformatRender owner;
        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((((this.owner.geometry() != null) && this.owner.geometry().host().contains(537350840)) && (this.owner.curve != null)))
            {
                this.owner.curve.setType(this.owner.getCurveType(this.owner.geometry().host().getDataSetAt(537350840, 0)));
                this.owner.applyCurvedReformat();
            }
        }

        public CurveTypeUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Same rule as the type updater: without a curve, the order is read later, when CurveUpdater
    /// builds the spline.
    /// </summary>
    [JavaFlags(0x20), InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class CurveOrderUpdater : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;
        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((((this.owner.geometry() != null) && this.owner.geometry().host().contains(537350840)) && (this.owner.curve != null)))
            {
                this.owner.curve.setOrder(this.owner.getCurveOrder(this.owner.geometry().host().getDataSetAt(537350840, 0)));
                this.owner.applyCurvedReformat();
            }
        }

        public CurveOrderUpdater(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Skips when no curve exists. applyCurvedReformat refits the points itself, so this listener
    /// needs no separate fit.
    /// </summary>
    [JavaFlags(0x20), InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class CurvePointsUpdater : StateChangeListener
    {
        [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
        private ReformatRender owner;
        public virtual void occurred(object source, StateChangeEvent e)
        {
            if ((this.owner.curve != null))
            {
                this.owner.applyCurvedReformat();
            }
        }

        public CurvePointsUpdater(ReformatRender owner) : 
            base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Reacts only when the list changes between empty and non-empty: adding the first volume or
    /// removing the last resets rf's slice stack. Adding a second volume, or removing one while
    /// others remain, leaves rf on its current stack even if the first entry changed.
    /// </summary>
    [JavaFlags(0x20), InnerAttribute, JavaInterfaces("1;lornevia/imaging/volume/AspectList+Listener;")]
    public class VolumeListSink : AspectList.Listener
    {
        [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
        private ReformatRender owner;
        public virtual void added(AspectList sender, ContextAspect aspect)
        {
            if ((sender.size() == 1))
            {
                this.owner.resetSeries();
            }
        }

        public virtual void removed(AspectList sender, ContextAspect aspect)
        {
            if ((sender.size() == 0))
            {
                this.owner.resetSeries();
            }
        }

        public virtual void updated(AspectList sender)
        {
        }

        public VolumeListSink(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Forwards every finish message from rf to raiseFinish, ignoring the message contents.
    /// </summary>
    [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
    public class ReformatFinishedListener : Proxy.Listener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;

        public virtual void occurred(Proxy.Message message)
        {
            this.owner.raiseFinish();
        }

        public ReformatFinishedListener(ReformatRender owner) : 
            base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Accepts rf's reported size only where it differs from the host by exactly one pixel on that
    /// axis. Host width 256 with a reported 257 sets 257, while a report of 300 is ignored. Missing
    /// host values read as 0 here, so an unset axis is written only when rf reports 1. The flag
    /// stays true during these writes so SizeUpdater ignores them.
    /// </summary>
    [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
    public class ReformatSizeChangedListener : Proxy.Listener
    {
        [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
        private ReformatRender owner;
        public virtual void occurred(Proxy.Message message)
        {
            this.owner.inReformatSizeChanged = true;
            Reformat.SizeChangedEvent event2 = (Reformat.SizeChangedEvent) message;
            this.owner.host().beginUpdate();
            try
            {
                if (((this.owner.host().getIntAt(2621457, 0, ((int) 0)) != event2.getWidth()) && (java.lang.Math.abs((this.owner.host().getIntAt(2621457, 0, ((int) 0)) - event2.getWidth())) == 1)))
                {
                    this.owner.host().@set(2621457, new short[] { ((short) event2.getWidth()) });
                }
                if (((this.owner.host().getIntAt(2621456, 0, ((int) 0)) != event2.getHeight()) && (java.lang.Math.abs((this.owner.host().getIntAt(2621456, 0, ((int) 0)) - event2.getHeight())) == 1)))
                {
                    this.owner.host().@set(2621456, new short[] { ((short) event2.getHeight()) });
                }
            }
            finally
            {
                this.owner.host().endUpdate();
            }
            this.owner.inReformatSizeChanged = false;
        }

        public ReformatSizeChangedListener(ReformatRender owner) : 
            base()
        {
            this.owner = owner;
        }
    }
    /// <summary>
    /// Reports every error as handled. Codes 0x837 and 0x836 get a name in the logged message, and
    /// other codes log their number. Code 0x835 is not logged here; it is posted through the
    /// factory's #Postmaster to BadStackCoordinatesHandler for a later check.
    /// </summary>
    [InnerAttribute, JavaInterfaces("1;lornevia/toolkit/Proxy+ErrorHandler;"), JavaFlags(0x20)]
    public class ReformatErrorHandler : Proxy.ErrorHandler
    {
        [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
        private ReformatRender owner;

        public virtual bool handled(Proxy.Error e)
        {
            string str = java.lang.Integer.toString(e.getMajor());
            switch (e.getMajor())
            {
                case 0x837:
                    str = "BadSliceOverlap";
                    break;

                case 0x836:
                    str = "BadSliceSizes";
                    break;

                case 0x835:
                    {
                        Postmaster postmaster = (Postmaster) this.owner.factory().@get("#Postmaster");
                        postmaster.post(this.owner.handleBadStackCoordinates);
                        return true;
                    }
            }
            this.owner.onError(new java.lang.RuntimeException(new java.lang.StringBuffer("reformat processing failure with syntax [").append(str).append("]").ToString()));
            return true;
        }

        public ReformatErrorHandler(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Runs when the Postmaster delivers it, and only for a first volume whose series stack has
    /// inputs. It reads series entry 11 as two patient-space points (at least six doubles) and
    /// converts both to stack coordinates. It logs an error if they share a z value or any
    /// coordinate lies outside ±32677.
    /// </summary>
    [JavaFlags(0x20), InnerAttribute, JavaInterfaces("1;java/lang/Runnable;")]
    public class BadStackCoordinatesHandler : java.lang.Runnable
    {
        [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
        private ReformatRender owner;

        public virtual void run()
        {
            Series activeSeries = null;
            if (this.owner.volumeList().size() > 0)
            {
                activeSeries = ((Volume) this.owner.volumeList().@get(0)).series();
            }
            if (((activeSeries != null) && (activeSeries.stack().getInputCount() > 0)))
            {
                double[] scales = (double[]) activeSeries.@get(11);
                StackTransform st = new StackTransform(this.owner.factory(), activeSeries.host());
                Vector vector = st.patientToStack(new Vector(scales[0], scales[1], scales[2]));
                Vector vector2 = st.patientToStack(new Vector(scales[3], scales[4], scales[5]));
                if ((((((java.lang.Math.abs((vector.z() - vector2.z())) == 0.0) || (vector.x() < -32677.0)) || ((vector.x() > 32677.0) || (vector.y() < -32677.0))) || ((((vector.y() > 32677.0) || (vector.z() < -32677.0)) || ((vector.z() > 32677.0) || (vector2.x() < -32677.0)))) || ((((vector2.x() > 32677.0) || (vector2.y() < -32677.0)) || ((vector2.y() > 32677.0) || (vector2.z() < -32677.0))) || (vector2.z() > 32677.0)))))
                {
                    this.owner.onError(new java.lang.RuntimeException(new java.lang.StringBuffer("reformat processing failure with syntax [").append("BadStackCoordinates").append("]").ToString()));
                }
            }
        }

        public BadStackCoordinatesHandler(ReformatRender owner) : 
                base()
        {
            this.owner = owner;
        }
    }
    /// <summary>
    /// Created in the constructor and nulled by dispose; the listeners call it without a null
    /// check.
    /// </summary>
    private Reformat rf;
    private CutSurface cs;
    private Transformer3D tx3;
    /// <summary>
    /// Non-null only while the geometry holds 537350840 and CurveUpdater has built it; while in
    /// curved mode it is registered under key 30.
    /// </summary>
    private Spline3D curve;
    /// <summary>
    /// Makes dispose run its teardown at most once.
    /// </summary>
    private bool disposed;
    private readonly StateChangeListener updateCutSurfaceProperties;
    private readonly StateChangeListener updateZoom;
    private readonly StateChangeListener updateThickness;
    private readonly StateChangeListener updateOrientation;
    private readonly StateChangeListener updateInterpolation;
    private readonly StateChangeListener updateInteractivity;
    private readonly StateChangeListener updatePriority;
    private readonly StateChangeListener updateRenderMode;
    private readonly StateChangeListener updatePixelRescale;
    private readonly StateChangeListener updateRenderBackground;
    private readonly StateChangeListener updateCurve;
    private readonly StateChangeListener updateSize;
    private readonly StateChangeListener updateCurveSpace;
    private readonly StateChangeListener updateCurveType;
    private readonly StateChangeListener updateCurveOrder;
    private readonly StateChangeListener updateCurvePoints;
    private readonly AspectList.Listener volumeListSink;
    private readonly Proxy.Listener onReformatFinished;
    /// <summary>
    /// True while ReformatSizeChangedListener writes host width or height; SizeUpdater checks it.
    /// </summary>
    private bool inReformatSizeChanged;
    private readonly Proxy.Listener onReformatSizeChanged;
    private readonly Proxy.ErrorHandler handler;
    /// <summary>
    /// Posted by ReformatErrorHandler rather than called directly, so the coordinate check runs
    /// later, outside the error callback.
    /// </summary>
    private java.lang.Runnable handleBadStackCoordinates;
}
}
