/*
 * Exposes a stored persistent volume as an imaging series by keeping its attributes in step with
 * reads. Writing a view string under key 19 fires updateInputListener, which moves the read
 * listener onto the new view and starts a read of the standard persistent volume. Each read event
 * that comes back is stored under key 16, and the dispatcher then runs updateReadListener to
 * refresh the header attributes, aspects and pixel rescale. The geometry getters all read from
 * that stored event, and changes to rescale constraints are copied into the stored and modality
 * range attributes.
 */
using System;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume
{
    public class StoredSeries : Series
    {
        /// <summary>
        /// updateInputListener reads into this volume; persistentVolumeAgile is only created,
        /// published under key 18 and handed out through persvolAgile.
        /// </summary>
        private PersistentVolume persistentVolume;
        private PersistentVolume persistentVolumeAgile;
        /// <summary>
        /// Last view string taken from key 19. While it is null no read listener is attached, and
        /// updateInputListener relies on that when deciding whether to detach.
        /// </summary>
        private String dataView;
        readonly StateChangeListener updateInput;
        readonly StateChangeListener updateRead;
        readonly Proxy.Listener onReadEvent;
        /// <summary>
        /// Raised by one on every updateSeriesDicom and published under key 26, so each header
        /// refresh carries a new value.
        /// </summary>
        private int inputOrdinal;
        readonly PixelRescale.Listener rescaleConstraintsChanged;


        public override lornevia.toolkit.imaging.Stack stack()
        {
            return null;
        }


        public StoredSeries(DataSet host, VolumeContext factory)
            : base(host, factory)
        {
            dataView = null;
            // Created before baseInit so the fields are already set when initializeDispatcher
            // registers updateInput and updateRead.
            updateInput = new updateInputListener (this);
            updateRead = new updateReadListener(this);
            onReadEvent = new onReadEventListener(this);
            inputOrdinal = 0;
            rescaleConstraintsChanged = new rescaleConstraintsChangedListener(this); 
            rescale.addListener(rescaleConstraintsChanged);
            
            baseInit(host, factory);
        }

        public override void initialize(VolumeContext factory)
        {
            // Each volume is kept both in a field and as an attribute, and teardown clears both in
            // the same pairs.
            persistentVolume = PersistentVolume.newInstance(connection());
            set(17, persistentVolume);
            persistentVolumeAgile = PersistentVolume.newInstance(connection());
            set(18, persistentVolumeAgile);
        }

        public override void teardown()
        {
            persistentVolume = null;
            remove(17);
            persistentVolumeAgile = null;
            remove(18);
        }

        public virtual PersistentVolume persvol()
        {
            PersistentVolume volume = this.persistentVolume;

            return volume;
        }

        public virtual PersistentVolume persvolAgile()
        {
            PersistentVolume volume = this.persistentVolumeAgile;

            return volume;
        }

        public override void initializeDispatcher()
        {
            base.initializeDispatcher();
            // A new view string under key 19 starts a read, and a new read event under key 16
            // refreshes the derived attributes.
            eventDispatcher.addListener(hostName, 19, updateInput);
            eventDispatcher.addListener(hostName, 16, updateRead);
        }

        public override Vector getRowdirAt(int index)
        {
            // The index is ignored: the event gives a single row direction, normalised in place,
            // for every slice. getColdirAt works the same way.
            PersistentVolume.ReadEvent readEvent = (PersistentVolume.ReadEvent)get(16);
            Vector rowdir = readEvent.getRowdir();
            rowdir.normalize();
            Vector vector = rowdir;

            return vector;
        }

        public override Vector getColdirAt(int index)
        {
            PersistentVolume.ReadEvent readEvent = (PersistentVolume.ReadEvent)get(16);
            Vector coldir = readEvent.getColdir();
            coldir.normalize();
            Vector vector = coldir;

            return vector;
        }

        public override Vector getOriginAt(int index)
        {
            PersistentVolume.ReadEvent readEvent = (PersistentVolume.ReadEvent)get(16);
            // Unlike the directions, the origin is taken per slice from the event's coordinate at
            // index.
            Vector vector = readEvent.getCoord(index);

            return vector;
        }

        public override int getColsAt(int index)
        {
            PersistentVolume.ReadEvent readEvent = (PersistentVolume.ReadEvent)get(16);
            int nx = readEvent.getNx(index);

            return nx;
        }

        public override int getRowsAt(int index)
        {
            PersistentVolume.ReadEvent readEvent = (PersistentVolume.ReadEvent)get(16);
            int ny = readEvent.getNy(index);

            return ny;
        }

        /// <summary>
        /// Pixel size is fixed at one by one. The event's real spacing is written under key 25 by
        /// updateSeriesDicom instead.
        /// </summary>
        public override double[] getPixelSize()
        {
            double[] ds = new double[2];
            ds[0] = 1;
            ds[1] = 1;
            double[] op = ds;

            return op;
        }

        public override DataSet getModality()
        {
            return null;
        }

        public override void constrainRescale()
        {
            // Only a real range is constrained. When min equals or exceeds max, the rescale keeps
            // its previous constraints.
            int i = this.rescale.minStoredValue();
            int j = this.rescale.maxStoredValue();
            if (i < j)
            {
                this.rescale.constrain(i, j);
            }
        }

        public override void updateSeriesDicom()
        {
            // This is null until the first read event is stored, and the empty branch below covers
            // that case.
            PersistentVolume.ReadEvent readEvent = (PersistentVolume.ReadEvent)get(16);

            // All the sets run between beginUpdate and endUpdate, with endUpdate in finally so the
            // update is closed even if a getter throws.
            this.host().beginUpdate();
            try
            {
                // With no event or no slices, the spacing is removed and fixed defaults are
                // written. Otherwise values come from the event: for 12 bits per pixel with 4
                // skipped, key 9 gets 12, key 21 gets 16 and key 22 gets 11.
                if (readEvent == null || readEvent.getNumSlices() == 0)
                {
                    this.remove(25);
                    set(20, new int[] { 0 });
                    set(21, new int[] { 8 });
                    set(9, new int[] { 8 });
                    set(22, new int[] { 7 });
                    set(23, new double[] { 0 });
                    set(24, new double[] { 1 });
                    set(10, new int[] { 0 });
                }
                else
                {
                    set(25, readEvent.getPixelSpacing());
                    set(20, new int[] { readEvent.getNumSlices() });
                    set(9, new int[] { readEvent.getBitsPerPixel() });
                    set(21, new int[] { readEvent.getBitsPerPixel() + readEvent.getBitsSkipped() });
                    set(22, new int[] { readEvent.getBitsPerPixel() - 1 });
                    set(23, new double[] { 0 });
                    set(24, new double[] { readEvent.getScalar(0) });
                    set(10, new int[] { readEvent.getSigned(0) });
                    // Only grey scalar data also publishes the event's first scalar under key 14.
                    PersistentVolume.ReadEvent.Format format = readEvent.getFormat();
                    if (format == PersistentVolume.ReadEvent.Format.GreyScalar)
                    {
                        set(14, new java.lang.Float(readEvent.getScalar(0)));
                    }
                }

                set(26, new int[] { ++inputOrdinal });
            }
            finally
            {
                this.host().endUpdate();
            }
        }

        public class updateInputListener : StateChangeListener
        {
            private StoredSeries owner;

            public virtual void occurred(Object source, StateChangeEvent e)
            {
                // Equal strings, including two nulls, mean the view is unchanged, so nothing is
                // detached or re-read.
                String str = (String)this.owner.get(19);
                if (str == owner.dataView)
                {
                }
                else
                {
                    // The listener leaves the old view first, so later events from that read are
                    // no longer stored under key 16.
                    if (this.owner.dataView != null)
                    {
                        this.owner.persistentVolume.removeReadEventListener(this.owner.onReadEvent);
                    }
                    this.owner.dataView = str;
                    if (this.owner.dataView != null)
                    {
                        // The listener is attached before read is called, so events the read
                        // produces can be caught.
                        this.owner.persistentVolume.addReadEventListener(this.owner.onReadEvent);
                        PersistentVolume.PVOptions pVOptions
                            = new PersistentVolume.PVOptions().setUnshaded8();
                        this.owner.persistentVolume.read(pVOptions, this.owner.dataView);
                    }
                }
            }

            public updateInputListener(StoredSeries enclosing_instance)
            {
                this.owner = enclosing_instance;
            }
        }

        public class updateReadListener : StateChangeListener
        {
            private StoredSeries owner;

            public virtual void occurred(Object source, StateChangeEvent e)
            {
                // Runs for each new read event stored under key 16, rebuilding the header
                // attributes before aspects and rescale.
                owner.updateSeriesDicom();
                owner.updateSeriesAspects();
                owner.updatePixelRescale();
            }

            public updateReadListener(StoredSeries enclosing_instance)
            {
                this.owner = enclosing_instance;
            }
        }
            public class onReadEventListener : Proxy.Listener
            {
                readonly private StoredSeries owner;

                public virtual void occurred(Proxy.Message message)
                {
                    // The cast is unchecked, so any message that is not a read event throws here.
                    // Storing the event under key 16 triggers updateReadListener.
                    PersistentVolume.ReadEvent readEvent = (PersistentVolume.ReadEvent)message;
                    owner.set(16, readEvent);
                }

                public onReadEventListener(StoredSeries enclosing_instance)
                {
                    owner = enclosing_instance;
                }
            }
            public class rescaleConstraintsChangedListener : PixelRescale.Listener
            {
                readonly private StoredSeries owner;

                public virtual void constraintsChanged(PixelRescale sender)
                {
                    // All range attributes are written within one begin and end update, closed in
                    // finally.
                    owner.host().beginUpdate();
                    try
                    {
                        int int0 = owner.rescale.minStoredValue();
                        this.owner.set(7, new int[] { int0 });

                        int int1 = owner.rescale.maxStoredValue();
                        this.owner.set(8, new int[] { int1 });

                        // modalityFromStored can reverse order, so the smaller and larger mapped
                        // ends are taken. If stored 0 maps to 100 and stored 4095 maps to -300,
                        // key 12 gets -300 and key 13 gets 100; the int casts truncate toward
                        // zero.
                        double d1 = owner.rescale.modalityFromStored(int0);
                        double d2 = owner.rescale.modalityFromStored(int1);
                        owner.set(12, new int[] { (int)Math.Min(d1, d2) });
                        owner.set(13, new int[] { (int)Math.Max(d1, d2) });
                        owner.set(15, owner.rescale.modalityGL());
                    }
                    finally
                    {
                        owner.host().endUpdate();
                    }
                }

                public rescaleConstraintsChangedListener(StoredSeries enclosing_instance)
                {
                    owner = enclosing_instance;
                }
            }
    }

}
