/*
 * Wraps a toolkit light in a 3D aspect and keeps it in step with the position and intensity stored
 * on the host data set. The constructor creates the toolkit light and stores it in slot 0. It then
 * builds a dispatcher that routes the two keys in aspectSensors to a position listener and an
 * intensity listener, and invokes those keys once. dispose reverses this: it runs the base
 * teardown, removes slot 0, clears the dispatcher and drops its sentry.
 */
namespace lornevia.imaging.volume
{

using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.data.model;
using lornevia.core;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System.ComponentModel;

[JavaFlags(32)]
public class Light : ImagingAspect3D
{

    [JavaFlags(24)]
    public const string hostName = "volume:Light";

    [JavaFlags(24)]
    public static readonly int[] attributeSensors = new int[0];

    /// <summary>
    /// These keys are the ones registered in initializeDispatcher and read by the two listeners, so
    /// invoking them reaches both listeners.
    /// </summary>
    [JavaFlags(24)]
    public static readonly int[] aspectSensors = new int[]
        {
        537350704,
        537350705
        };

    private lornevia.toolkit.imaging.Light toolkitLight;

    /// <summary>
    /// This flag is separate from the base class flag, so this class's teardown runs once and still
    /// calls base.dispose.
    /// </summary>
    private bool disposed;

    private Dispatcher eventDispatcher;

    private readonly StateChangeListener updatePosition;

    private readonly StateChangeListener updateIntensity;

    [JavaFlags(0)]
    public Light(DataSet host, VolumeContext factory)
    : base(host, factory)
    {
        disposed = false;
        eventDispatcher = null;
        updatePosition =
        new PositionListener(this);
        updateIntensity =
        new IntensityListener(this);

        // The toolkit light must exist before the dispatcher is invoked, because both listeners
        // write to it.
        toolkitLight = lornevia.toolkit.imaging.Light.newInstance(connection());
        set(0, toolkitLight);
        // The listener fields are assigned above, because initializeDispatcher registers them and
        // invokeListeners needs the dispatcher it creates.
        initializeDispatcher();
        eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);
    }

    [JavaFlags(4)]
    public override void dispose()
    {
        if (!disposed)
        {
            disposed = true;
            base.dispose();
            remove(0);
            eventDispatcher.clear();
            eventDispatcher.removeSentry(sentry());
        }
    }

    [JavaFlags(0)]
    public virtual lornevia.toolkit.imaging.Light light()
    {
        return toolkitLight;
    }

    [JavaFlags(0)]
    public virtual Dispatcher dispatcher()
    {
        return eventDispatcher;
    }

    private void initializeDispatcher()
    {
        // The null check means a second call registers nothing, so no listener is added twice.
        if (eventDispatcher == null)
        {
            eventDispatcher = new Dispatcher(factory());
            eventDispatcher.addSentry(sentry());
            eventDispatcher.addListener(hostName, 537350704, updatePosition);
            eventDispatcher.addListener(hostName, 537350705, updateIntensity);
        }
    }

    [JavaFlags(0)]
    public override Series series()
    {
        // A light has no series of its own.
        return null;
    }

    [JavaFlags(32)]
    [InnerAttribute]
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class PositionListener : StateChangeListener
    {
        /// <summary>
        /// The outer Light whose host is read and whose toolkit light is updated.
        /// </summary>
        [JavaFlags(32770)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private Light enclosingInstance;

        public virtual void occurred(
            object source,
            StateChangeEvent e
        )
        {
            // Components 0, 1 and 2 of the stored position are read. They become the light's
            // source vector.
            Vector v = new Vector(
                           enclosingInstance.host().getDoubleAt(537350704, 0, 0),
                           enclosingInstance.host().getDoubleAt(537350704, 1, 0),
                           enclosingInstance.host().getDoubleAt(537350704, 2, 0)
                       );

            // Each change replaces the light's source with a newly built vector.
            enclosingInstance.toolkitLight.setSource(v);
        }

        public PositionListener(Light enclosingInstance)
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
    public class IntensityListener : StateChangeListener
    {

        [EditorBrowsable(EditorBrowsableState.Never)]
        [JavaFlags(32770)]
        private Light enclosingInstance;

        public virtual void occurred(
            object source,
            StateChangeEvent e
        )
        {
            // Component 0 of the stored value is scaled by 255, so a stored 0.5 gives 127.5 before
            // conversion to int.
            int intensity =
                com.ms.vjsharp.util.Utilities.doubleToInt(255 *
                                      enclosingInstance.host().getDoubleAt(537350705, 0, 1));

            // Clamping keeps out-of-range stored values in 0..255: a stored 1.2 gives 306, which
            // becomes 255, and any negative product ends as 0.
            if (intensity < 0)
            {
                intensity = 0;
            }
            if (intensity > 255)
            {
                intensity = 255;
            }
            enclosingInstance.toolkitLight.setIntensity(intensity);
        }

        public IntensityListener(Light enclosingInstance)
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
