/*
 * Exposes a binary clipping volume as a measurable aspect. The constructor creates bv in Copy
 * operation and static incremental mode. It then wires a dispatcher so that key 2 on this host
 * runs BinaryVolumeListener, and invokes that key once. The listener makes bv's source the
 * BinaryVolume held at index 2 of the host's aspects under the render context, or an empty volume
 * when none is there. dispose clears bv's source and drops both bv and the dispatcher wiring.
 */
namespace lornevia.imaging.volume
{

using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.utility;
using lornevia.data.model;
using lornevia.core;

using lornevia.toolkit;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System.ComponentModel;

[JavaFlags(32)]
public class MeasurableBinaryClipping : MeasurableAspect
{

    [JavaFlags(24)]
    public static readonly int[] attributeSensors = new int[0];

    /// <summary>
    /// This is the key registered in initializeDispatcher, so invokeListeners in the constructor
    /// reaches BinaryVolumeListener.
    /// </summary>
    [JavaFlags(24)]
    public static readonly int[] aspectSensors = new int[]
        {
        2,
        };

    private BinaryVolume bv;

    private bool disposed;

    private Dispatcher eventDispatcher;

    private readonly StateChangeListener updateBinaryVolume;

    [JavaFlags(0)]
    public MeasurableBinaryClipping(DataSet host, MeasurableVolumeContext factory)
    : base(host, factory)
    {
        bv = null;
        disposed = false;
        eventDispatcher = null;
        updateBinaryVolume =
        new BinaryVolumeListener(this);
        bv = BinaryVolume.newInstance(connection());
        bv.setOperation(BinaryVolume.OperationType.Copy);
        bv.setIncrementalMode(BinaryVolume.Mode.Static);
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
            // The source is detached before the reference is dropped; after dispose,
            // getBinaryVolume returns null.
            bv.setSource(null);
            bv = null;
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
            // The listener is registered under this host's own name rather than under a fixed host
            // name.
            eventDispatcher.addListener(this.host().name(), 2, updateBinaryVolume);
        }
    }

    public override BinaryVolumeExporter getBinaryVolume()
    {
        return bv;
    }

    [InnerAttribute]
    [JavaFlags(32)]
    [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class BinaryVolumeListener : StateChangeListener
    {
        [JavaFlags(32770)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private MeasurableBinaryClipping enclosingInstance;

        public virtual void occurred(
            object source,
            StateChangeEvent e
        )
        {
            // A null entry at index 2 passes the cast and reaches the fallback below; an entry of
            // another type makes the cast throw.
            BinaryVolume volume =
                (BinaryVolume)enclosingInstance.host().aspects(
                    enclosingInstance.renderContext()
                ).get(2);
            // A missing volume is replaced by the zero-size box from createEmptyBinaryVolume, so
            // bv is not left with a null source by this listener.
            enclosingInstance.bv.setSource(
            (volume == null)
            ?
            enclosingInstance.createEmptyBinaryVolume()
            : volume
        );
        }

        public BinaryVolumeListener(MeasurableBinaryClipping enclosingInstance)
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
