/*
 * Works out the density range of a seed point from the pixel values around it, and doubles as a
 * Portal by forwarding every Portal call to an internal PortalImpl with a model port and a
 * seed-interactor port. For 2D images it measures a square polygon with Measurer and sets the
 * density at once. For 3D images it first checks the seed against a box, widens the measuring size
 * to the local slice spacing, and sends a cube query to Measure3, whose reply sets the density
 * later through MeasureReplyListener. The field delta, the measuring side length, is shared by
 * both paths and persists between calls. Connecting the model or interactor port clears the seed
 * points through the port listeners.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using java.awt.geom;
using lornevia.core;
using lornevia.util;
using lornevia.toolkit;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit.utility;
using lornevia.imaging.viewer;
using lornevia.imaging.volume;
using static lornevia.toolkit.imaging.Topology;
using lornevia.application.imaging.utilities;
using lornevia.application.data;
using lornevia.toolkit.imaging;
using System.Drawing;
using System.ComponentModel;
using lornevia.application.imaging;

namespace lornevia.application.mirror.imaging.utilities
{
    [JavaInterfaces("2;lornevia/core/Actor;lornevia/core/Portal;")]
    public partial class SeedManager : lornevia.application.imaging.utilities.SeedManager, lornevia.core.Actor, lornevia.core.Portal
    {
        /// <summary>
        /// Return an iterator over the ports of this portal.
        /// </summary>
        public virtual java.util.Iterator ports()
        {
            // The Portal members below all forward to the PortalImpl built in the constructor, so
            // ports and listeners live there.
            return portal.ports();
        }

        /// <summary>
        /// Return the port with the given <code>name</code>.
        /// </summary>
        public virtual Port port(string name)
        {
            return portal.port(name);
        }

        /// <summary>
        /// Add a port with the given definition.
        /// </summary>
        public virtual void addPort(Port.Definition defn)
        {
            portal.addPort(defn);
        }

        /// <summary>
        /// Returns <code>true</code> if a port with the given role name exists;
        /// <code>false</code> otherwise.
        /// </summary>
        public virtual bool containsPort(string role)
        {
            return portal.containsPort(role);
        }

        /// <summary>
        /// Clear all ports of the portal.
        /// </summary>
        public virtual void clear()
        {
            portal.clear();
        }

        /// <summary>
        /// Adds a Listener.
        /// </summary>
        /// <param name="listener">the listener to be added</param>
        public virtual void addListener(lornevia.core.Portal.Listener listener)
        {
            portal.addListener(listener);
        }

        /// <summary>
        /// Remove an existing Listener.
        /// </summary>
        /// <param name="listener">a registered listener
        /// </param>
        public virtual void removeListener(lornevia.core.Portal.Listener listener)
        {
            portal.removeListener(listener);
        }

        /// <summary>
        /// Return a DataSet object representing the model.
        /// </summary>
        public virtual DataSet getModel()
        {         
            Port modelPort= port(MODEL);
            // Yields the DataSet wired to the model port's first pin, or null when nothing is
            // connected.
            return modelPort.count() > 0 ? (DataSet)modelPort.pin(0).wire() : null;
        }

        public virtual void setModel(DataSet model)
        {         
            DataSet current= getModel();
            // Reference comparison: passing the instance already connected, or null when none is,
            // changes nothing and fires no port listener.
            if (current == model)
                return;
            // The old model is disconnected before the new one is connected, so ModelPortListener
            // resets the sentry and seed points before binding the replacement.
            if (current != null)
                port(MODEL).disconnect(current);
            if (model != null)
                port(MODEL).connect(model);
        }
        public const string MODEL= "#ModelPort";
        public const string SEED_INTERACTOR= "#SeedInteractorPort";
        private lornevia.core.ContextAspectFactory volumeContext;
        private lornevia.imaging.ImagingContext imagingContext;
        public Measurer meas;
        public Measure3 meas3;
        /// <summary>
        /// Side length of the measuring square (2D) or cube (3D); updateSeedPoint may widen it for
        /// 3D seeds, and the widened value also applies to later 2D seeds.
        /// </summary>
        private float delta;
        /// <summary>
        /// Lower bound for delta when it is widened from the slice spacing.
        /// </summary>
        private int seedBoundingBox;
        private PortalImpl portal;
        private Portal.Listener modelPortSink;
        private Portal.Listener interactorPortSink;
        /// <summary>
        /// Holds the connected model; AcceptAllQualifier lets every data set in.
        /// </summary>
        private readonly DataSentry model;
        private Proxy.Listener meas3Listener;
        public SeedManager()
		{
            this.volumeContext= (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");
            this.imagingContext= (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
            SeedManager portal_x= this;          
            SeedManager portal_y= this;
            // The port definitions must exist before PortalImpl is built from them; the listeners
            // are attached below, once the ports exist.
            Port.Definition[] p= new Port.Definition[2];
            p[0]= new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))});
            p[1]= new Port.Definition(SEED_INTERACTOR, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.imaging.viewer.KernelInteractor))});
            portal_x.portal= new PortalImpl(portal_y, p);
            this.modelPortSink= new ModelPortListener(this);
            this.interactorPortSink= new InteractorPortListener(this);
            this.model= new DataDomainSentry(new AcceptAllQualifier(this));
            this.meas3Listener= new MeasureReplyListener(this);

			portal.port(MODEL).addListener(modelPortSink);
			portal.port(SEED_INTERACTOR).addListener(interactorPortSink);
			// get from user preferences
			this.seedBoundingBox = Preference.getInt(ObjectImpl.getClass(this), "SeedBoundingBoxSize", 8);
			// With the default preference, the first seed is measured with an 8-unit square or
			// cube.
			this.delta = this.seedBoundingBox;
        }
        
        /// <summary>
        /// Seeds are DensitySeedPoints, which the casts in updateSeedPoint and MeasureReplyListener
        /// rely on.
        /// </summary>
        public override SeedPoint getNewSeedPoint(Viewer viewer)
        {
            DensitySeedPoint point= new DensitySeedPoint(viewer);
            return point;
        }

        public override void updateSeedPoint(SeedPoint seedPoint, DataNode image, DataNode presentation, Point2D imagePoint)
        {
            // The base update runs first so getPoint returns the seed's current position.
            updateSeedPoint(seedPoint);
            Vector point = seedPoint.getPoint();
            // The test ignores case, and a missing imageType reads as an empty string, so such
            // images take the 2D path.
            bool is3D = image.getStringAt(DataDictionary.Attributes.imageType, 0, "").ToUpper().Equals("3D");
            if (is3D)
            {
                // The stack transform converts patient coordinates into stack coordinates, in
                // which the box test and slice search are done.
                StackTransform transform= (StackTransform)image.aspects(this.volumeContext).get(21);
                DataView stack= (DataView)transform.series().aspects(this.volumeContext).get(1);
                // is point inside topview?
                double[] tw = (double[])transform.series().aspects(this.volumeContext).get(11);
                Vector s = transform.patientToStack(new Vector(tw[0], tw[1], tw[2]));
                Vector e = transform.patientToStack(new Vector(tw[3], tw[4], tw[5]));
                Vector sp = transform.patientToStack(point);
                // Inclusive test on all three axes; a seed outside the box gets no density update
                // at all.
                if (sp.x() >= s.x() && sp.x() <= e.x() && sp.y() >= s.y() && sp.y() <= e.y() && sp.z() >= s.z() && sp.z() <= e.z())
                {
                    // find the two adjacent slices that enclose the point
                    for (int i = 0; i < stack.length(0) - 1; i++)
                    {
                        DataNode n = stack.image(new DataPoint(i));// iterating through slices
                        double[] p = (double[])n.get(Dicom.imagePositionPatient).toArray(); // Image Position (Patient)
                        Vector v = transform.patientToStack(new Vector(p));
                        double d1 = sp.z() - v.z();
                        n = stack.image(new DataPoint(i + 1));
                        p = (double[])n.get(Dicom.imagePositionPatient).toArray();
                        v = transform.patientToStack(new Vector(p));
                        double d2 = sp.z() - v.z();
                        // A product of zero or less means the seed lies between or on the two
                        // slices. For example, slices at z 0 and 10 with the seed at 3 give d1 = 3
                        // and d2 = -7, so delta = max(8, 14) = 14. Only the first enclosing pair
                        // counts; if none encloses the seed, delta keeps its earlier value.
                        if (d1 * d2 <= 0)
                        {
                            // we're in between
                            delta = (float)Math.Max(this.seedBoundingBox, 2 * Math.Max(Math.Abs(d1), Math.Abs(d2))); // at least the seed bounding box size
                            break;
                        }
                    }

                    // Runs whether or not an enclosing slice pair was found.
                    this.setDensity3D(transform, (DensitySeedPoint)seedPoint, presentation);
                }
            }
            else {
                this.setDensity2D((DensitySeedPoint)seedPoint, image, presentation, imagePoint);
            }
        }

        private void setDensity2D(DensitySeedPoint point, DataNode image, DataNode ps, Point2D imagePoint)
        {
            // Created on first use and reused for later 2D seeds.
            if (this.meas == null)
                this.meas = new Measurer();
            DataSet graphicAnnotation= ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
            DataSet g= ContextBroker.infospace().createDataSet(Dicom.Graphic);
            g.setAt(Dicom.graphicType, 0, "POLYGON"); // Graphic Type
            float vx= (float)imagePoint.getX();
            float vy= (float)imagePoint.getY();
            // Square of side delta centred on the image point: for (100, 50) and delta 8 the
            // corners are (96,46), (104,46), (104,54) and (96,54).
            float x1= vx - delta / 2f;
            float y1= vy - delta / 2f;
            float x2= x1 + delta;
            float y2= y1;
            float x3= x2;
            float y3= y1 + delta;
            float x4= x1;
            float y4= y3;
            // The first vertex is repeated at the end to close the polygon, giving five points.
            float[] coords= {x1,y1,x2,y2,x3,y3,x4,y4,x1,y1};
            g.set(Dicom.graphicData, coords); // Graphic Data
            graphicAnnotation.add(0x00700009, g); // Graphic Object Sequence
            
            // The annotation is bound to the imaging context before the pixel measurements on g.
            imagingContext.bind(graphicAnnotation);
            // Minimum and maximum pixel values inside the polygon are converted to modality units
            // with the presentation's transform before being stored as the seed's density.
            double min1= toModalityUnits(meas.pixelMinimum(image, g), ps);
            double max1= toModalityUnits(meas.pixelMaximum(image, g), ps);
            point.setDensity( min1, max1 );
        }

        /// <summary>
        /// Measures the density range of a 3D seed: the stack of the seed's series inside a cube of
        /// side delta (stack units) centred on the seed. The reply goes to meas3Listener, which
        /// sets the seed's density.
        /// </summary>
        private void setDensity3D(StackTransform transform, DensitySeedPoint point, DataNode ps)
        {
            // The same toolkit connection serves both the Measure3 instance and the cube volume.
            ImagingConnection connection = (ImagingConnection)this.volumeContext.get("#Toolkit");
            if (this.meas3 == null)
                this.meas3 = Measure3.newInstance(connection);
            // Binds the series into the volume context to reach its slice stack.
            Series series = (Series)this.volumeContext.bind(transform.series());
            Vector centre = transform.patientToStack(point.getPoint());
            Vector half = new Vector(delta / 2, delta / 2, delta / 2);
            BinaryVolume cube = BinaryVolume.newInstance(connection);
            // For a centre of (10, 20, 30) and delta 8, the cube spans (6, 16, 26) to (14, 24,
            // 34).
            cube.setBoundingBox(new Extents(Vector.subtract(centre, half), Vector.add(centre, half)));
            this.meas3.setSliceStack(series.stack());
            this.meas3.setShape(cube);
            // The DensityQuery token carries the seed and presentation to the reply handler; only
            // Minimum and Maximum are requested, with the bounds -32768 and 65536 and a step of 1.
            this.meas3.queryPixelStatistics(this.meas3Listener, new DensityQuery(this, point, ps), new Measure3.PixelStatistics[] { Measure3.PixelStatistics.Minimum, Measure3.PixelStatistics.Maximum }, short.MinValue, ushort.MaxValue + 1, 1);
        }

        private int toModalityUnits(double pixelValue, DataSet ps)
        {
            // Applies the first item of the presentation's modality transform sequence; the result
            // is an int, so stored densities are whole numbers.
            return com.ms.vjsharp.util.Utilities.doubleToInt(ModalityTransform.toModalityValue(ps.getDataSetAt(Dicom.modalityGlTrafoSequence, 0), pixelValue));
        }

        public sealed class Model
        {		        
            public static DataSet template()
            {
                return SeedManager.Model.modelTemplate;
            }
			
			private static DataSet modelTemplate;        
            public Model()
            {
            }
        }

        [InnerAttribute]
        public class DensityQuery
        {
            /// <summary>
            /// Token state read back by MeasureReplyListener when the Measure3 reply arrives.
            /// </summary>
            private DensitySeedPoint point;
            private DataSet presentation;
            public DensityQuery(SeedManager dm, DensitySeedPoint point, DataNode ps)
            {
                this.dm= dm;
                if (dm == null)
                {
                    ObjectImpl.getClass(dm);
                }
                this.point= point;
                this.presentation= ps;
            }

            public virtual DensitySeedPoint getSeedPoint()
            {
                return point;
            }

            public virtual DataSet getPresentation()
            {
                return presentation;
            }			
            
            [EditorBrowsable(EditorBrowsableState.Never)]
            private SeedManager dm;
        }
        /// <summary>
        /// Connect model with the DataSentry.
        /// </summary>
        [InnerAttribute]
        public class ModelPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            private SeedManager owner;

            public virtual void connected(Pin pin)
            {
                // A pin without a wired DataSet leaves the sentry and seed points as they are.
                DataSet newModel= (DataSet)pin.wire();
                if (newModel == null)
                    return;
                // The new model is completed from the template before it reaches the sentry.
                newModel.complete(SeedManager.Model.template());
                this.owner.model.setDataSet(newModel);
                // Seeds are cleared because they belong to the previous model.
                this.owner.clearSeedPoints();
            }

            public virtual void disconnected(Pin pin)
            {
                // Runs on any disconnect, so the sentry is empty until a new model connects.
                this.owner.model.setDataSet(null);
                this.owner.clearSeedPoints();
            }

            public ModelPortListener(SeedManager owner)
            {
                this.owner= owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
        }
        [InnerAttribute]
        public class InteractorPortListener : Portal.Listener
        {
            public virtual void connected(Pin pin)
            {
                // A newly connected interactor starts with no seed points; disconnecting leaves
                // them in place.
                owner.clearSeedPoints();
            }

            public virtual void disconnected(Pin pin)
            {
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private SeedManager owner;
            
            public InteractorPortListener(SeedManager owner)
            {
                this.owner= owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
        }

		/// <summary>
        /// Accepts every candidate for every parent.
        /// </summary>
        [InnerAttribute]
        public class AcceptAllQualifier : DataDomainSentry.Qualifier
        {
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                // Returns true for any candidate and parent, so the sentry filters nothing.
                return true;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private SeedManager owner;
            
            public AcceptAllQualifier(SeedManager owner)
            {
                this.owner= owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
        }
        /// <summary>
        /// This is a class which implements the Java interface: Proxy.Listener, which is the
        /// callback interface to receive measure reply events.
        /// </summary>
        /// <seealso cref="Proxy.Listener"/>
        [InnerAttribute]
        public class MeasureReplyListener : Proxy.Listener
        {
            public virtual void occurred(Proxy.Message message)
            {
                // The casts rely on Measure3 replies carrying the DensityQuery token set in
                // setDensity3D.
                Measure3.Reply reply= (Measure3.Reply)message;
                DensityQuery query= (DensityQuery)reply.token;
                DataSet presentation= query.getPresentation();
                DensitySeedPoint seedPoint= query.getSeedPoint();
                // Only statistics replies set a density; any other reply leaves the seed and meas3
                // unchanged.
                if (reply.specific is Measure3.Reply.StatisticsReply)
                {
                    Measure3.Reply.StatisticsReply r3= (Measure3.Reply.StatisticsReply)reply.specific;
                    double min= r3.getValue(Measure3.PixelStatistics.Minimum);
                    double max= r3.getValue(Measure3.PixelStatistics.Maximum);
                    // Conversion uses the presentation captured when the query was sent, not
                    // whichever one is current now.
                    min= this.owner.toModalityUnits(min, presentation);
                    max= this.owner.toModalityUnits(max, presentation);
                    seedPoint.setDensity(min, max);
                    // Detaches the stack and cube after use; the next setDensity3D call sets them
                    // again.
                    owner.meas3.setSliceStack(null);
                    owner.meas3.setShape(null);
                }
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private SeedManager owner;//host pointer
            public MeasureReplyListener(SeedManager owner)
            {
                this.owner= owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
        }
}
}
