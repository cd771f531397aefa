/*
 * Exposes a box-shaped clipping region as a measurable binary volume. The constructor creates
 * bvBox in Complement operation and static mode and builds a dispatcher. When a Clipping aspect is
 * found on this host, the dispatcher's listener hub is also added to that aspect's dispatcher for
 * volume:Series. ExtentsListener maps the six stored box bounds from patient to stack coordinates
 * and sets them as bvBox's bounding box. OrientationListener copies six values from the series
 * into bvBox's two vectors. dispose removes the hub from the Clipping dispatcher before clearing
 * its own dispatcher.
 */
namespace lornevia.imaging.volume
{

using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.utility;
using lornevia.data.model;
using lornevia.core;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System.ComponentModel;

[JavaFlags(32)]
public class MeasurableBoxClipping : MeasurableAspect
{

    [JavaFlags(24)]
    public static readonly int[] attributeSensors = new int[0];

    /// <summary>
    /// These are the keys invoked in the constructor: the BoxClip key plus keys 2 and 3, which
    /// initializeDispatcher registers for volume:Series.
    /// </summary>
    [JavaFlags(24)]
    public static readonly int[] aspectSensors = new int[]
        {
        537350725,
        2,
        3
        };

    private BinaryVolume bvBox;

    private bool disposed;

    private Dispatcher eventDispatcher;

    private readonly StateChangeListener updateOrientation;

    /// <summary>
    /// One listener instance is registered three times (the BoxClip key and series keys 2 and 3),
    /// so a change to any of them rebuilds the box extents.
    /// </summary>
    private readonly StateChangeListener updateExtents;

    [JavaFlags(0)]
    public MeasurableBoxClipping(DataSet host, MeasurableVolumeContext factory)
    : base(host, factory)
    {
        bvBox = null;
        disposed = false;
        eventDispatcher = null;
        updateOrientation =
        new OrientationListener(this);
        updateExtents =
        new ExtentsListener(this);
        bvBox = BinaryVolume.newInstance(connection());
        bvBox.setOperation(BinaryVolume.OperationType.Complement);
        bvBox.setIncrementalMode(BinaryVolume.Mode.Static);
        initializeDispatcher();
        eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);
        // OrientationListener is also called directly, so bvBox takes the series vectors at
        // construction; it does nothing while series() is null.
        updateOrientation.occurred(null, null);
    }

    [JavaFlags(4)]
    public override void dispose()
    {
        if (!disposed)
        {
            disposed = true;
            base.dispose();
            bvBox = null;
            // The Clipping aspect is looked up again because no reference to it is kept from
            // initializeDispatcher.
            Clipping c = (Clipping)ImagingAspect.seek(
                                       host(),
                                       renderContext()
                                   );

            if (c != null)
            {
                // This removes the same hub that initializeDispatcher added under volume:Series.
                c.dispatcher().removeListener("volume:Series", eventDispatcher.listenerHub);
            }

            eventDispatcher.clear();
            eventDispatcher.removeSentry(sentry());
        }
    }

    [JavaFlags(0)]
    public virtual Dispatcher dispatcher()
    {
        return eventDispatcher;
    }

    private void initializeDispatcher()
    {
        if (eventDispatcher == null)
        {
            eventDispatcher = new Dispatcher(factory());
            eventDispatcher.addSentry(sentry());
            Clipping c = (Clipping)ImagingAspect.seek(
                                       host(),
                                       renderContext()
                                   );

            if (c != null)
            {
                // When no Clipping aspect is found, the hub is not added to its dispatcher, and
                // the volume:Series registrations below are made regardless.
                c.dispatcher().addListener("volume:Series", eventDispatcher.listenerHub);
            }
            eventDispatcher.addListener("volume:BoxClip", 537350725, updateExtents);
            eventDispatcher.addListener("volume:Series", 2, updateExtents);
            eventDispatcher.addListener("volume:Series", 3, updateExtents);
            // Key 2 on volume:Series is registered for both listeners, so a change there updates
            // both the extents and the orientation.
            eventDispatcher.addListener("volume:Series", 2, updateOrientation);
        }
    }

    public override BinaryVolumeExporter getBinaryVolume()
    {
        return bvBox;
    }

    [InnerAttribute]
    [JavaFlags(32)]
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class OrientationListener : StateChangeListener
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JavaFlags(32770)]
        private MeasurableBoxClipping enclosingInstance;

        public virtual void occurred(
            object source,
            StateChangeEvent e
        )
        {
            // Without a series there are no bounds to read, and bvBox keeps whatever vectors it
            // had.
            if (enclosingInstance.series() != null)
            {
                // The entry at index 2 of the series host's aspects must hold at least six
                // doubles: 0..2 form the first vector and 3..5 the second.
                double[] bounds =
                    (double[])enclosingInstance.series().host().aspects(
                        enclosingInstance.renderContext()
                    ).get(2);
                enclosingInstance.bvBox.setVector(
                new Vector(
                                bounds[0],
                                bounds[1],
                                bounds[2]
                            ),
                new Vector(
                                bounds[3],
                                bounds[4],
                                bounds[5]
                            )
            );
            }
        }

        public OrientationListener(MeasurableBoxClipping enclosingInstance)
        {

            this.enclosingInstance = enclosingInstance;
            if (enclosingInstance == null)
            {
                ObjectImpl.getClass((object)enclosingInstance);
            }
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone((object)this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

    }
    [InnerAttribute]
    [JavaFlags(32)]
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class ExtentsListener : StateChangeListener
    {

        [JavaFlags(32770)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private MeasurableBoxClipping enclosingInstance;

        public virtual void occurred(
            object source,
            StateChangeEvent e
        )
        {
            // The six components form two corners. Indices 0..2 are read with -32768 and indices
            // 3..5 with 32767 as the third argument, which are the ends of the signed 16-bit
            // range.
            double[] bounds =
                new double[] {
        
        enclosingInstance.host().getDoubleAt(537350725, 0, -32768 )
        ,

                    enclosingInstance.host().getDoubleAt(537350725, 1, -32768 )
                    ,

                    enclosingInstance.host().getDoubleAt(537350725, 2, -32768 )
                    ,

                    enclosingInstance.host().getDoubleAt(537350725, 3, 32767 )
                    ,

                    enclosingInstance.host().getDoubleAt(537350725, 4, 32767 )
                    ,

                    enclosingInstance.host().getDoubleAt(537350725, 5, 32767 )
                };
            // The transform is built from the render context and from the series that Renderer3D
            // finds for this host, so the box follows the current stack's geometry.
            StackTransform v = new StackTransform(
                               enclosingInstance.renderContext(),
                               Renderer3D.series(
                                   enclosingInstance.host(),
                                   enclosingInstance.renderContext()
                               )
                           );
            Vector p1 = v.patientToStack(
                            new Vector(
                                bounds[0],
                                bounds[1],
                                bounds[2]
                            )
                        );
            Vector p2 = v.patientToStack(
                            new Vector(
                                bounds[3],
                                bounds[4],
                                bounds[5]
                            )
                        );
            // The corners are passed to Extents in the order they were read, after mapping into
            // stack coordinates.
            enclosingInstance.bvBox.setBoundingBox(new Extents(p1, p2));
        }

        public ExtentsListener(MeasurableBoxClipping enclosingInstance)
        {

            this.enclosingInstance = enclosingInstance;
            if (enclosingInstance == null)
            {
                ObjectImpl.getClass((object)enclosingInstance);
            }
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone((object)this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

    }
}
}
