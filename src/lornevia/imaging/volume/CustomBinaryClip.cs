/*
 * Clip that keeps a shrunken copy of the host's binary volume in slot 3. The constructor creates a
 * BinaryVolume set to copy at half size and stores it. The dispatcher listens for event 2 under
 * CustomBinaryClipping's host name and points that copy at whatever binary volume the host holds
 * on aspect 2. dispose detaches the copy and removes slot 3.
 */
using lornevia.data.model;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;

namespace lornevia.imaging.volume
{
public class CustomBinaryClip : Clip
{
    private bool disposed;

    private BinaryVolume bvAgility;

    private readonly StateChangeListener updateBinaryVolume;

    public override void  dispose()
    {
        if (!disposed)
        {
            disposed = true;

            base.dispose();

            // detach any listeners registered with host
            dispatcher().clear();

            bvAgility.setSource(null);
            bvAgility.setModifier(null);
            bvAgility = null;

            // beginUpdate and endUpdate bracket the removal, and the finally block makes endUpdate
            // run even if remove throws.
            host().beginUpdate();

            try
            {
                remove(3);
            }
            finally
            {
                host().endUpdate();
            }
        }
    }

    public CustomBinaryClip(Clipping clipping)
        : base(clipping)
    {
        disposed = false;

        updateBinaryVolume = new CustomBinaryClip.AgilitySourceUpdater(this);

        bvAgility = BinaryVolume.newInstance(connection());
        bvAgility.setOperation(BinaryVolume.OperationType.Copy);
        bvAgility.setIncrementalMode(BinaryVolume.Mode.Static);
        bvAgility.setFactor(BinaryVolume.Shrink.ByHalf);

        set(3, bvAgility);

        sync();
    }

    public override void  initializeDispatcher()
    {
        // The dispatcher is created lazily and only once, so repeated calls do not register the
        // updater twice.
        if (null == this.eventDispatcher)
        {
            this.eventDispatcher = new Dispatcher(this.factory());

            this.eventDispatcher.addListener(CustomBinaryClipping.hostName, 
                                2, 
                                this.updateBinaryVolume);
        }
    }

    public class AgilitySourceUpdater : StateChangeListener
    {
        private CustomBinaryClip owner;

        public virtual void occurred(object source, StateChangeEvent e)
        {
            BinaryVolume _source = (BinaryVolume)this.owner.host().
                                                      aspects(this.owner.factory()).get(2);
            this.owner.bvAgility.setSource(_source);
        }
        public AgilitySourceUpdater(CustomBinaryClip owner)
        {
            this.owner = owner;
        }
    }
}
}
