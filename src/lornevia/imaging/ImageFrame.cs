/*
 * Binds an image data set to a Raster proxy. The constructor creates or reuses the raster, gives
 * each overlay its own Bitplane, installs an async mapper and a change listener, and runs setup
 * once the host holds bulk data. Setup registers a dispose listener, configures frame, pixel size
 * and options once, and engages pull; teardown undoes this when the bulk tag is modified or
 * removed. Pull replies drive load, which asks the memory supplier for the data, and a discard
 * resets the loaded flag. Export and import requests are posted to the connection's postmaster and
 * then queued in per-connection venues that cap how many readers, writers and importers run at
 * once.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.util;
namespace lornevia.imaging
{
    
    
    /// <summary>
    /// Aspect that owns the raster of one image data set and serves its pixel data to readers,
    /// writers and importers. As a MemoryBulk it is loaded through the supplier and unloaded
    /// through the Administrator, and engage passes it to any BulkEngager bulk.
    /// </summary>
    [JavaFlags(32)]
    [JavaInterfaces("2;lornevia/data/MemoryBulk;lornevia/imaging/BulkEngager+Reconfigurable;")]
    public class ImageFrame : ImagingAspect, MemoryBulk, BulkEngager.Reconfigurable
    {
        
        /// <summary>
        /// Association key under which the raster keeps the Bitplane array, so later overlay()
        /// calls bind the stored planes instead of creating new ones.
        /// </summary>
        private const string OVERLAYS = "..oereserved.imageframe.overlays";
        [JavaFlags(8)]
        public static string HOST;
        /// <summary>
        /// Hands back its argument, so looking up HOST with it records the given host only when the
        /// key is still absent.
        /// </summary>
        private static readonly Association.Factory HOSTING;
        private bool configured;
        /// <summary>
        /// Association key for the RasterOptions last applied; reconfigure compares new options
        /// against it through differs().
        /// </summary>
        private const string LAST_OPTIONS = "..oereserved.imageframe.info.checksum";
        /// <summary>
        /// Sentinel compared by reference: differs() always treats it as changed, so the first
        /// reconfigure on a raster always applies its options.
        /// </summary>
        private static readonly RasterOptions EMPTY_OPTIONS;
        private static readonly Association.Factory LAST_FACTORY;
        /// <summary>
        /// Non-null only between setup and teardown; teardown removes it from the raster and nulls
        /// it so the next setup registers a fresh listener.
        /// </summary>
        private Proxy.Listener disposer;
        /// <summary>
        /// Marker in the raster association; engage and disengage test and change it under a lock
        /// on the association, so pull is enabled once and not again until disengage removes it.
        /// </summary>
        [JavaFlags(28)]
        public const string ENGAGED_KEY = "..oereserved.imageframe.pull.engaged";
        [JavaFlags(28)]
        public const string DISPOSED_KEY = "..oereserved.imageframe.disposed";
        /// <summary>
        /// One listener instance is kept so the same object goes to enablePull each time; it
        /// forwards pull replies to onPull.
        /// </summary>
        private readonly Proxy.Listener puller;
        [JavaFlags(66)]
        private volatile bool loaded;
        /// <summary>
        /// Holds the supplier's answer from load; a writable export asks for ReadWrite access when
        /// it is true and WriteOnce when it is false.
        /// </summary>
        private bool free;
        /// <summary>
        /// Lock shared by load and disposed, so a discard cannot interleave with the check-and-set
        /// of loaded.
        /// </summary>
        private readonly object loadSync;
        /// <summary>
        /// Built on first use by encoded() and kept afterwards, so it carries the encoding seen at
        /// that first call.
        /// </summary>
        private DataSet _encoded;
        /// <summary>
        /// Default error handler on the raster; each request's ErrorHandler swaps it out for the
        /// request's duration and puts it back in dispose.
        /// </summary>
        private readonly Proxy.ErrorHandler tracker;
        /// <summary>
        /// Answer of canImport when the bulk is absent or not a BulkEngager; read from preference
        /// imageframe.import, default true.
        /// </summary>
        private static bool importDefault;
        private static readonly Association.Factory FACTORY;
        /// <summary>
        /// Connection association key for the three-element Venue array built by VenueFactory; its
        /// indices 0, 1 and 2 match READERS, WRITERS and IMPORTERS below.
        /// </summary>
        private const string KEY = "..oereserved.ImageFrame.venues";
        private const int READERS = 0;
        private const int WRITERS = 1;
        private const int IMPORTERS = 2;
        /// <summary>
        /// When true, a successful writable export keeps its writer venue slot until all addresses
        /// taken from the mapping are released.
        /// </summary>
        private static bool coupleWritePacing;
        /// <summary>
        /// Resolved lazily by supplier() or replaced by setSupplier; disposed(action) reads the
        /// field directly.
        /// </summary>
        private MemoryBulk.Supplier _supplier;
        
        static ImageFrame()
        {
            // The raster keeps its image under HOST; the factories give the stored value, the
            // empty-options marker and the venues of a connection on first use.
            HOST = "..oereserved.imageframe.host";
            HOSTING = new IdentityFactory();
            EMPTY_OPTIONS = new RasterOptions();
            LAST_FACTORY = new EmptyOptionsFactory();
            FACTORY = new VenueFactory();
            // Both preferences are read once when the class loads; the fields are not assigned
            // anywhere else, so later preference changes do not reach them.
            importDefault = Preference.getBoolean(Class.FromType(typeof(ImageFrame)), "imageframe.import", true);
            coupleWritePacing = Preference.getBoolean(Class.FromType(typeof(ImageFrame)), "imageframe.pacing.coupled", false);
        }
        
        /// <summary>
        /// Order matters: raster() must exist before overlay() stores planes in its association,
        /// and the async mapper and change listener are installed before setup. Setup runs here
        /// only when a bulk is already present; otherwise the change listener runs it when a bulk
        /// tag is added.
        /// </summary>
        public ImageFrame(DataSet host, core.ContextAspectFactory factory) : 
                base(host, factory)
        {
            this.configured = false;
            this.puller = new PullListener(this);
            this.loaded = false;
            this.free = false;
            this.loadSync = new object();
            this.tracker = new ErrorTracker(this);
            this.raster();
            this.overlay();
            this.setupAsync();
            // Events from sentry() reach onChange through ChangeListener, which skips recurrent
            // events.
            this.sentry().addListener(new ChangeListener(this));
            if (this.bulk() != null)
            {
                this.setup();
            }
        }
        
        [JavaFlags(4)]
        public virtual void setupAsync()
        {
            // Publishes the AsyncMapper under 1074597889, where ExportRequest.completed reads it
            // back to hand to readers and writers.
            this.@set(1074597889, new AsyncMapper(this));
        }
        
        /// <summary>
        /// Gives each overlay data set in the host's list a Bitplane in its own aspect slot. On the
        /// first run for a raster it creates one plane per overlay and writes to the raster a flat
        /// int array of handle/origin pairs; for two overlays with origins 0 and 8 and plane
        /// handles h0 and h1 that array is [h0, 0, h1, 8]. Nothing happens when the host has no
        /// overlay list.
        /// </summary>
        private void overlay()
        {
            DataSet host = this.host();
            if (host.contains(host) && host.aspects(host).contains(536940645))
            {
                List overlays = ((List)host.aspects(host).@get(536940645));
                Bitplane[] planes;
                int i;
                int max;
                int[] flat;
                int count;
                int j;
                DataSet overlay;
                int origin;
                // Planes are created only once per raster and then stored under OVERLAYS; later
                // calls read them back from the association.
                if (!this.raster().getAssociation().containsKey(OVERLAYS))
                {
                    max = overlays.size();
                    if (max >= 0)
                    {
                    }
                    else
                    {
                        throw new NegativeArraySizeException();
                    }
                    planes = new Bitplane[max];
                    for (i = 0; i < planes.Length; i++)
                    {
                        planes[i] = Bitplane.newInstance(this.connection());
                    }
                    // Two ints per overlay: the plane handle followed by the origin read from the
                    // overlay at 1610612994.
                    max = overlays.size() * 2;
                    if (max >= 0)
                    {
                    }
                    else
                    {
                        throw new NegativeArraySizeException();
                    }
                    flat = new int[max];
                    count = 0;
                    for (j = 0; j < overlays.size(); j++)
                    {
                        overlay = ((DataSet)(overlays.@get(j)));
                        origin = overlay.getIntAt(1610612994, 0);
                        flat[count++] = planes[j].handle;
                        flat[count++] = origin;
                    }
                    this.raster().setProperty(536940645, 0, flat);
                    this.raster().getAssociation().put(OVERLAYS, planes);
                }
                else
                {
                    planes = ((Bitplane[])this.raster().getAssociation().@get(OVERLAYS));
                }
                // Runs on both paths, so overlay data sets are bound to the planes again when a
                // raster's planes are reused.
                for (i = 0; i < overlays.size(); i++)
                {
                    overlay = ((DataSet)(overlays.@get(i)));
                    overlay.aspects(this.factory()).@set(1074598152, planes[i]);
                }
            }
        }
        
        public virtual Raster raster()
        {
            Raster raster = ((Raster)this.@get(1074598148));
            if (raster == null)
            {
                raster = Raster.newInstance(this.connection());
                if (raster == null)
                {
                    throw new NullPointerException(new StringBuffer().append(ObjectImpl.getClass(((object)this))).append(" - null Raster.newInstance()").ToString());
                }
                this.@set(1074598148, raster);
                // Records this host under HOST in the raster association the first time the raster
                // is created.
                raster.getAssociation().@get(ImageFrame.HOST, ImageFrame.HOSTING, this.host());
                ImageCalculator calc = new ImageCalculator(this.host());
                lornevia.toolkit.utility.Vector[] centre = calc.xyzposition();
                // The frame is positioned from the three vectors of xyzposition here and again on
                // every reconfigure.
                raster.setFrame(centre[0], centre[1], centre[2]);
            }
            return raster;
        }
        
        [JavaFlags(4)]
        public virtual EncodedBulk bulk()
        {
            // Reads the bulk at tag 536940669 when the host has it, otherwise at 2145386512, and
            // returns null when there is none. A stored bulk of another type makes the cast to
            // EncodedBulk throw.
            Bulk bulk = this.host().getBulkAt(((this.host().contains(536940669) ? 536940669 : 2145386512)), 0, ((Bulk)(null)));
            return ((EncodedBulk)(bulk));
        }
        
        [JavaFlags(4)]
        public virtual string encoding()
        {
            EncodedBulk bulk = this.bulk();
            // Without a bulk the fixed default syntax string is returned, the same string
            // options(DataSet) and ExportRequest fall back to.
            return (((object)(bulk)) != null ? bulk.getTransferSyntax() : "0.0.0.0.0.0.0");
        }
        
        /// <summary>
        /// Only changes to the two bulk tags matter. Added runs setup, modified tears down and sets
        /// up again so the new bulk gets a fresh configuration, and removed tears down; other kinds
        /// of state change are ignored.
        /// </summary>
        private void onChange(StateChange sc)
        {
            if (sc is AttributeStateChange)
            {
                AttributeStateChange asc = ((AttributeStateChange)(sc));
                int tag = asc.tag();
                if ((tag != 2145386512) && (tag != 536940669))
                {
                    return;
                }
                else if (asc.transition() == StateTransition.Added)
                {
                    this.setup();
                }
                else if (asc.transition() == StateTransition.Modified)
                {
                    this.teardown();
                    this.setup();
                }
                else if (asc.transition() == StateTransition.Removed)
                {
                    this.teardown();
                }
            }
        }
        
        private void configure()
        {
            // The flag is set before reconfigure runs, so a reentrant call during reconfiguration
            // returns at once; teardown clears it so setup after teardown reconfigures the new raster.
            if (this.configured)
            {
                return;
            }
            this.configured = true;
            this.reconfigure();
        }
        
        /// <summary>
        /// A reference match with EMPTY_OPTIONS on either side means no options were stored yet, so
        /// it counts as changed. Otherwise only rows, columns, bits per pixel and skip are
        /// compared; 512x512 at 16 bits against 512x512 at 12 bits differs, while options that
        /// differ only in other settings do not.
        /// </summary>
        private static bool differs(RasterOptions nxt, RasterOptions prv)
        {
            if ((prv == ImageFrame.EMPTY_OPTIONS) || (nxt == ImageFrame.EMPTY_OPTIONS))
            {
                return true;
            }
            else if (nxt.getRows() != prv.getRows())
            {
                return true;
            }
            else if (nxt.getColumns() != prv.getColumns())
            {
                return true;
            }
            else if (nxt.getBitsPerPixel() != prv.getBitsPerPixel())
            {
                return true;
            }
            else if (nxt.getSkip() != prv.getSkip())
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Re-binds overlays if the raster has no planes, then sets frame position and pixel size
        /// on every call. Options are computed with total -1 and compared with the stored ones;
        /// only on a change are the raster info, the stored options and the scalar updated and pull
        /// engaged.
        /// </summary>
        public virtual void reconfigure()
        {
            Association association = this.raster().getAssociation();
            if (!association.containsKey(OVERLAYS))
            {
                this.overlay();
            }
            ImageCalculator calc = new ImageCalculator(this.host());
            lornevia.toolkit.utility.Vector[] centre = calc.xyzposition();
            this.raster().setFrame(centre[0], centre[1], centre[2]);
            // calc is disposed only after both the position and the pixel size have been read from
            // it.
            CrossReference.setRasterPixelSize(this.raster(), calc.pixelsize());
            calc.dispose();
            RasterOptions nxt = this.options(this.encoding(), this.encoded(), -1);
            // With nothing stored yet, LAST_FACTORY supplies EMPTY_OPTIONS, which differs() always
            // treats as changed.
            RasterOptions prv = ((RasterOptions)(association.@get(LAST_OPTIONS, LAST_FACTORY, ((object)(null)))));
            if (ImageFrame.differs(nxt, prv))
            {
                // Info is set only while the raster has no input; a raster that has one keeps its
                // info, though the new options are still stored below.
                if (this.raster().getInput() == null)
                {
                    this.raster().setInfo(nxt);
                }
                association.put(LAST_OPTIONS, nxt);
                // A grey float scalar is published as a Float under 1074597890; for any other data
                // an earlier value is removed so it is not left behind.
                if (nxt.getGreyFloatScalar())
                {
                    this.@set(1074597890, new Float(nxt.getScalar()));
                }
                else
                {
                    this.@remove(1074597890);
                }
                // Safe to repeat: engage does nothing once ENGAGED_KEY is present, so this call
                // and the one in setup enable pull only once.
                this.engage();
            }
        }
        
        /// <summary>
        /// Adds the dispose listener once, then configures (a no-op when already configured) and
        /// engages.
        /// </summary>
        private void setup()
        {
            if (this.disposer == null)
            {
                this.disposer = new DisposeListener(this);
                this.raster().addDisposeListener(this.disposer);
            }
            this.configure();
            this.engage();
        }
        
        /// <summary>
        /// Reverses setup: drops the dispose listener, disengages and clears the raster, removes
        /// the raster and scalar slots from the host aspects, and resets configured so the next
        /// setup reconfigures.
        /// </summary>
        private void teardown()
        {
            if (this.disposer != null)
            {
                this.raster().removeDisposeListener(this.disposer);
                this.disposer = null;
            }
            // Disengage and clear run before the slots are removed, while raster() still returns
            // the raster that was engaged.
            this.disengage();
            this.raster().clear();
            this.host().aspects(this.factory()).@remove(1074598148);
            this.host().aspects(this.factory()).@remove(1074597890);
            this.configured = false;
        }
        
        /// <summary>
        /// Only a Discarded action on a loaded frame reports back to the supplier. loaded is reset
        /// first, so a later pull reply can load the data again.
        /// </summary>
        private void disposed(Raster.DisposedEvent.Action action)
        {
            lock (this.loadSync)
            {
                if (this.loaded && (action == Raster.DisposedEvent.Action.Discarded))
                {
                    this.loaded = false;
                    this._supplier.disposed(this, this.host());
                }
            }
        }
        
        /// <summary>
        /// Asks the connection's Administrator to dispose the raster's memory; the reply comes back
        /// through DisposalListener to disposed(MemDisposalReply).
        /// </summary>
        private void dispose()
        {
            Administrator admin = Administrator.getInstance(((Connection)(this.connection())));
            admin.memDispose(new DisposalListener(this), ((object)(null)), this.raster().handle, 1, 0, ((int[])(null)));
        }
        
        /// <summary>
        /// Scans every disposal in the reply; a Freed entry owned by this raster's handle is
        /// handled as a discard, entries of other owners are ignored.
        /// </summary>
        private void disposed(Administrator.MemDisposalReply r)
        {
            for (int i = 0; i < r.disposals.Length; i++)
            {
                Administrator.MemDisposalReply.Disposal d = r.disposals[i];
                if ((d.owner == this.raster().handle) && (d.disposition == Administrator.MemDisposalReply.Disposition.Freed))
                {
                    this.disposed(Raster.DisposedEvent.Action.Discarded);
                }
            }
        }
        
        /// <summary>
        /// Does nothing without a bulk. The check-and-put of ENGAGED_KEY under the association lock
        /// makes enabling pull and engaging a BulkEngager bulk happen once until disengage.
        /// </summary>
        [JavaFlags(4)]
        public virtual void engage()
        {
            Bulk bulk = this.bulk();
            if (bulk != null)
            {
                Association association = this.raster().getAssociation();
                lock (association)
                {
                    if (!association.containsKey(ENGAGED_KEY))
                    {
                        association.put(ENGAGED_KEY, this);
                        this.raster().enablePull(this.puller, ((object)(null)));
                        if (bulk is BulkEngager)
                        {
                            ((BulkEngager)(bulk)).engage(this);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Mirror of engage: removing ENGAGED_KEY under the same lock lets a later engage enable
        /// pull again. Does nothing without a bulk, even if pull is still enabled.
        /// </summary>
        [JavaFlags(4)]
        public virtual void disengage()
        {
            Bulk bulk = this.bulk();
            if (bulk != null)
            {
                Association association = this.raster().getAssociation();
                lock (association)
                {
                    if (association.containsKey(ENGAGED_KEY))
                    {
                        association.@remove(ENGAGED_KEY);
                        this.raster().disablePull();
                        if (bulk is BulkEngager)
                        {
                            ((BulkEngager)(bulk)).disengage();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Calls raster(), so printing a frame that has no raster yet creates one.
        /// </summary>
        public override string ToString()
        {
            return new StringBuffer(base.ToString()).append("@").append(this.raster().ToString()).ToString();
        }
        
        /// <summary>
        /// Runs at most once until disposed resets loaded. loaded is set before the bulk check, so
        /// without a bulk later calls return at once and the supplier is not asked.
        /// </summary>
        public virtual void load()
        {
            lock (this.loadSync)
            {
                if (this.loaded)
                {
                    return;
                }
                this.loaded = true;
                if (this.bulk() == null)
                {
                    return;
                }
                this.free = this.supplier().required(this, this.host(), this.encoded());
            }
        }
        
        /// <summary>
        /// Does not reset loaded itself; that happens when the disposal reply reports the raster's
        /// memory Freed.
        /// </summary>
        public virtual void unload()
        {
            this.dispose();
        }
        
        public virtual bool isLoaded()
        {
            return this.loaded;
        }
        
        public virtual void stale(bool state)
        {
            this.raster().stale(state);
        }
        
        /// <summary>
        /// Ignored once loaded or when the raster has an input. With a BulkEngager bulk only an
        /// Engaged reply loads, and only while the engager is not active; with any other bulk On
        /// configures and Engaged loads.
        /// </summary>
        private void onPull(Raster.PullReply r)
        {
            if (this.loaded || (this.raster().getInput() != null))
            {
                return;
            }
            Bulk bulk = this.bulk();
            if (bulk is BulkEngager)
            {
                if (r.status == Raster.PullReply.Status.Engaged)
                {
                    BulkEngager engager = ((BulkEngager)(bulk));
                    if (!engager.isActive())
                    {
                        this.load();
                    }
                }
            }
            else if (r.status == Raster.PullReply.Status.On)
            {
                this.configure();
            }
            else if (r.status == Raster.PullReply.Status.Engaged)
            {
                this.load();
            }
        }
        
        /// <summary>
        /// Built once from the host's infospace with the current encoding stored under 131088, the
        /// key options(DataSet) reads back.
        /// </summary>
        private DataSet encoded()
        {
            if (this._encoded == null)
            {
                this._encoded = ((DataEntity)(this.host())).infospace().createDataSet(Config.Element);
                this._encoded.setAt(131088, 0, this.encoding());
            }
            return this._encoded;
        }
        
        /// <summary>
        /// Prefers the bulk itself as the marshaller hook, then the supplier; null when neither
        /// implements ImageMarshaller.Hook. Calling supplier() here also caches the supplier.
        /// </summary>
        [JavaFlags(4)]
        public virtual ImageMarshaller.Hook hook()
        {
            Bulk bulk = this.host().getBulkAt(((this.host().contains(536940669) ? 536940669 : 2145386512)), 0, ((Bulk)(null)));
            MemoryBulk.Supplier supplier;
            ImageMarshaller.Hook hook;
            if (bulk is ImageMarshaller.Hook)
            {
                hook = ((ImageMarshaller.Hook)(bulk));
            }
            else
            {
                supplier = this.supplier();
                if (supplier is ImageMarshaller.Hook)
                {
                    hook = ((ImageMarshaller.Hook)(supplier));
                }
                else
                {
                    hook = null;
                }
            }
            return hook;
        }
        
        /// <summary>
        /// Builds a short-lived ImageMarshaller over the raster, host, hook and params, asks it for
        /// options for the syntax and total length, and disposes it. Callers pass -1 as total when
        /// the length is not known.
        /// </summary>
        [JavaFlags(4)]
        public virtual RasterOptions options(string syntax, DataSet @params, int total)
        {
            ImageMarshaller marshaller = new ImageMarshaller(this.raster(), this.host(), this.hook(), @params);
            RasterOptions options = marshaller.options(syntax, total);
            marshaller.dispose();
            return options;
        }
        
        /// <summary>
        /// Takes the syntax from params under 131088, falling back to the fixed default string when
        /// params is null or lacks that key.
        /// </summary>
        private RasterOptions options(DataSet @params)
        {
            string syntax = "0.0.0.0.0.0.0";
            if ((@params != null) && @params.contains(131088))
            {
                syntax = @params.getStringAt(131088, 0);
            }
            return this.options(syntax, @params, -1);
        }
        
        public virtual Context context()
        {
            return this.factory();
        }
        
        public virtual bool canRead()
        {
            return true;
        }
        
        public virtual bool canWrite()
        {
            return true;
        }
        
        /// <summary>
        /// Each call makes a new export request that is cached on the frame and posted; once
        /// complete its state is a BulkMapping, a failure mapping or null.
        /// </summary>
        public virtual AsyncResult obtain(DataSet options, bool @readonly)
        {
            return new ExportAsyncResult(this, options, @readonly).init();
        }
        
        /// <summary>
        /// A BulkEngager bulk decides through shouldImport; any other bulk, or none, gets the
        /// preference default.
        /// </summary>
        public virtual bool canImport()
        {
            Bulk bulk = this.bulk();
            return ((((object)(bulk)) == null) || (!(bulk is BulkEngager))) ? ImageFrame.importDefault : ((BulkEngager)(bulk)).shouldImport();
        }
        
        /// <exception cref="UnsupportedOperationException">if (!canImport()) throw new UnsupportedOperationException()</exception>
        public virtual AsyncResult importMapping(BulkMapping mapping, DataSet options, bool @readonly)
        {
            if (!this.canImport())
            {
                throw new UnsupportedOperationException();
            }
            return new ImportAsyncResult(this, mapping, options, @readonly).init();
        }
        
        /// <summary>
        /// The venue array lives on the raster connection's association and is built by
        /// VenueFactory on first lookup, so every frame on that connection shares the same limits.
        /// </summary>
        private Venue venue(int which)
        {
            Venue[] venueSet = ((Venue[])this.raster().connection.getAssociation().@get(KEY, ImageFrame.FACTORY, ((object)(null))));
            return venueSet[which];
        }
        
        /// <summary>
        /// Resolves once and caches: the bulk if it is a Supplier, then this aspect's slot
        /// 2145386512, then slot 536940669, then the object bound in the context broker.
        /// </summary>
        private MemoryBulk.Supplier supplier()
        {
            if (this._supplier == null)
            {
                Bulk bulk = this.host().getBulkAt(((this.host().contains(536940669) ? 536940669 : 2145386512)), 0, ((Bulk)(null)));
                if (bulk is MemoryBulk.Supplier)
                {
                    this._supplier = (MemoryBulk.Supplier)(bulk);
                }
                if (this._supplier == null)
                {
                    this._supplier = ((MemoryBulk.Supplier)(this.@get(2145386512)));
                }
                if (this._supplier == null)
                {
                    this._supplier = ((MemoryBulk.Supplier)(this.@get(536940669)));
                }
                if (this._supplier == null)
                {
                    this._supplier = ((MemoryBulk.Supplier)(core.ContextBroker.bindToObject("#BulkSupplier")));
                }
            }
            return this._supplier;
        }
        
        /// <summary>
        /// Clearing an existing supplier also disengages pull; setting a new one does not engage
        /// again.
        /// </summary>
        public virtual void setSupplier(MemoryBulk.Supplier supplier)
        {
            if ((supplier == null) && (this._supplier != null))
            {
                this.disengage();
            }
            this._supplier = supplier;
        }
        
        /// <summary>
        /// The ExportRequest constructor starts the export and registers itself as listener, so no
        /// reference needs to be kept here.
        /// </summary>
        [JavaFlags(4)]
        public virtual void enqueue(object accessor, string syntax)
        {
            new ExportRequest(this, accessor, syntax);
        }
        
        /// <summary>
        /// Runs transactions in arrival order up to a capacity. With capacity 2 and A, B and C
        /// added, A and B begin at once and C begins when one of them is removed. No locking is
        /// done here.
        /// </summary>
        [JavaFlags(40)]
        public class Venue
        {
            
            private readonly Vector waiting;
            private readonly Vector executing;
            private readonly int capacity;
            
            [JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
            [JavaFlags(1545)]
            [JavaInterface]
            public interface Transaction : Proxy.Listener
            {
                void begin();
            }
            
            public Venue(int capacity)
            {
                // A capacity below 1 becomes 1, so a plain venue admits at least one transaction.
                this.capacity = ((capacity >= 1) ? capacity : 1);
                this.waiting = new Vector();
                this.executing = new Vector();
            }
            
            /// <summary>
            /// begin may run inside this call when a slot is free.
            /// </summary>
            public virtual void add(Venue.Transaction item)
            {
                this.waiting.add(item);
                this.next();
            }
            
            /// <summary>
            /// Removing an executing item frees a slot; removing a waiting one just drops it.
            /// Either way next tries to start one waiting item.
            /// </summary>
            public virtual void remove(Venue.Transaction item)
            {
                if (!this.executing.remove(item))
                {
                    this.waiting.remove(item);
                }
                this.next();
            }
            
            /// <summary>
            /// Starts at most one waiting item per call, which is enough because each add or remove
            /// changes occupancy by at most one.
            /// </summary>
            private void next()
            {
                if ((this.waiting.size() == 0) || (this.executing.size() == this.capacity))
                {
                    return;
                }
                Venue.Transaction next = ((Venue.Transaction)(this.waiting.remove(0)));
                this.executing.add(next);
                next.begin();
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        /// <summary>
        /// Life of a paced request: init caches and posts it, the postmaster calls run, which
        /// queues it in its venue, and begin issues the raster call with a fresh ErrorHandler as
        /// token. The reply comes to occurred, which clears the cache, lets end build the state,
        /// frees the venue slot and completes.
        /// </summary>
        [JavaInterfaces("2;lornevia/imaging/ImageFrame+Venue+Transaction;java/lang/Runnable;")]
        [JavaFlags(1056)]
        [InnerAttribute()]
        public abstract class PacedAsyncResult : AbstractAsyncResult, Venue.Transaction, Runnable
        {
            
            [JavaFlags(16)]
            public readonly bool @readonly;
            [JavaFlags(16)]
            public readonly DataSet @params;
            
            /// <summary>
            /// While it lives it replaces the frame's tracker on the raster, so errors during the
            /// request are recorded here instead of reaching the supplier's failure path; dispose
            /// restores the tracker.
            /// </summary>
            [JavaInterfaces("1;lornevia/toolkit/Proxy+ErrorHandler;")]
            [InnerAttribute()]
            [JavaFlags(32)]
            public class ErrorHandler : Proxy.ErrorHandler
            {
                private int major;
                private int minor;
                private string cause;
                
                public ErrorHandler(ImageFrame.PacedAsyncResult owner)
                {
                    this.owner = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(((object)(owner)));
                    }
                    this.major = 0;
                    this.minor = 0;
                    // The swap happens in the constructor, which begin runs just before issuing
                    // the raster request.
                    this.owner.frame.raster().removeErrorHandler(this.owner.frame.tracker);
                    this.owner.frame.raster().addErrorHandler(this);
                }
                
                public virtual void dispose()
                {
                    this.owner.frame.raster().removeErrorHandler(this);
                    this.owner.frame.raster().addErrorHandler(this.owner.frame.tracker);
                }
                
                /// <summary>
                /// Keeps only the latest error's codes and text, logs a warning and returns false.
                /// </summary>
                public virtual bool handled(Proxy.Error e)
                {
                    this.major = e.getMajor();
                    this.minor = e.getMinor();
                    this.cause = e.ToString();
                    ImagingContext.logger().warn(this.ToString());
                    return false;
                }
                
                /// <summary>
                /// A request is valid when no error was recorded; major stays 0 from the
                /// constructor until handled runs.
                /// </summary>
                [JavaFlags(0)]
                public virtual bool valid()
                {
                    return this.major == 0;
                }
                
                /// <summary>
                /// Major 0 gives null, 4 gives an OutOfMemoryMapping with the minor code, and any
                /// other value a FailedMapping carrying the cause text.
                /// </summary>
                public virtual BulkMapping mapping()
                {
                    if (this.major == 0)
                    {
                        return null;
                    }
                    else if (this.major == 4)
                    {
                        return new OutOfMemoryMapping(this.cause, this.minor);
                    }
                    return new FailedMapping(this.cause);
                }
                
                public override string ToString()
                {
                    return new StringBuffer(this.owner.ToString()).append("\n\t.. ").append(this.cause).ToString();
                }
                
                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public virtual object MemberwiseClone()
                {
                    ObjectImpl.clone(((object)this));
                    return base.MemberwiseClone();
                }
                [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                [JavaFlags(32770)]
                private ImageFrame.PacedAsyncResult owner;
            }
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            
            /// <summary>
            /// Raster callback thread
            /// </summary>
            [JavaFlags(1024)]
            public abstract void end(Proxy.Message m);
            
            /// <summary>
            /// Venue activity thread.
            /// </summary>
            public abstract void begin();
            
            [JavaFlags(0)]
            public PacedAsyncResult(ImageFrame frame, DataSet @params, bool @readonly) : 
                    base()
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
                this.@readonly = @readonly;
                this.@params = @params;
            }
            
            /// <summary>
            /// Returns itself so callers can chain; the venue is joined later in run, when the
            /// postmaster delivers it.
            /// </summary>
            public virtual AsyncResult init()
            {
                this.frame.cache(this);
                ((Connection)(this.frame.connection())).postmaster.post(this);
                return this;
            }
            
            /// <summary>
            /// Returns the Venue for the state/method.
            /// </summary>
            [JavaFlags(4)]
            public virtual Venue venue()
            {
                // Read-only requests use index 0 and others index 1; ImportAsyncResult overrides
                // this to use index 2.
                return (this.@readonly ? this.frame.venue(0) : this.frame.venue(1));
            }
            
            public virtual void run()
            {
                this.venue().add(this);
            }
            
            public override object identity()
            {
                return this.frame;
            }
            
            [JavaFlags(4)]
            public virtual void next()
            {
                this.venue().remove(this);
            }
            
            /// <summary>
            /// Order matters: uncache, let end set the state, free the venue slot (which may begin
            /// the next waiting request), and only then complete, so listeners see the state end
            /// built.
            /// </summary>
            public virtual void occurred(Proxy.Message m)
            {
                this.frame.clear(this);
                this.end(m);
                this.next();
                this.complete();
            }
            
            /// <summary>
            /// Unwraps DeferredBulk layers by asking each to provide its state, up to five levels;
            /// after five unwraps the result is returned even if it is still a DeferredBulk.
            /// </summary>
            [JavaFlags(0)]
            public virtual EncodedBulk ebulk()
            {
                EncodedBulk bulk = this.frame.bulk();
                for (int i = 0; ((i < 5) && (bulk is DeferredBulk)); bulk = ((EncodedBulk)(((DeferredBulk)(bulk)).provide().state())), i++)
                {
                }
                return bulk;
            }
            
            /// <summary>
            /// Looks at the cached raster slot without creating a raster; true only when a raster
            /// exists and has an input.
            /// </summary>
            [JavaFlags(0)]
            public virtual bool isSink()
            {
                Raster r = ((Raster)this.frame.@get(1074598148));
                return ((r != null) && (r.getInput() != null));
            }
            
            /// <summary>
            /// -1 for a sink or for a bulk that is neither a BulkMapping nor a BulkStreaming;
            /// otherwise the mapping's length, or the stream's length.
            /// </summary>
            [JavaFlags(0)]
            public virtual int total(EncodedBulk bulk)
            {
                return (!this.isSink() ? ((!(bulk is BulkMapping)) ? ((!(bulk is BulkStreaming)) ? -1 : ((BulkStreaming)(bulk)).getStream().getLength()) : ((BulkMapping)(bulk)).getLength()) : -1);
            }
            
            /// <summary>
            /// Sinks, and requests with no bulk, take their syntax from params. Otherwise a
            /// read-only request without params uses the fixed default syntax, while a writable
            /// request or one with params uses the bulk's transfer syntax.
            /// </summary>
            [JavaFlags(0)]
            public virtual RasterOptions opts(EncodedBulk bulk)
            {
                if (this.isSink())
                {
                    return this.frame.options(this.@params);
                }
                if (bulk == null)
                {
                    bulk = this.ebulk();
                }
                if (bulk == null)
                {
                    return this.frame.options(this.@params);
                }
                string ts = (((!this.@readonly) || (this.@params != null)) ? bulk.getTransferSyntax() : "0.0.0.0.0.0.0");
                return this.frame.options(ts, this.@params, this.total(bulk));
            }
            
            /// <summary>
            /// Computes opts twice, each time building and disposing a marshaller.
            /// </summary>
            public override string ToString()
            {
                EncodedBulk bulk = this.ebulk();
                return new StringBuffer(ObjectImpl.jloToString(this)).append("\n\t.. bulk: ").append(((object)(bulk)) != null ? ((object)(bulk)).ToString() : "<<null>>").append("\n\t.. opts: ").append(((object)(this.opts(bulk)))).append("\n\t.. opcode: ").append(ImageMarshaller.getOperationName(((Connection)(this.frame.connection())), this.opts(bulk))).ToString();
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
        }
        
        /// <summary>
        /// Imports a file-backed BulkMapping into the raster; its state is null until end sets TRUE
        /// or FALSE.
        /// </summary>
        [JavaFlags(32)]
        [InnerAttribute()]
        public class ImportAsyncResult : PacedAsyncResult
        {
            private BulkMapping map;
            private java.lang.Boolean inner;
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            
            public ImportAsyncResult(ImageFrame frame, BulkMapping map, DataSet @params, bool @readonly) : 
                    base(frame, @params, @readonly)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
                this.map = map;
            }
            
            public override object state()
            {
                return this.inner;
            }
            
            /// <summary>
            /// Uses the importers venue, which starts imports at once when
            /// imageframe.pacing.importers is 0 or less.
            /// </summary>
            [JavaFlags(4)]
            public override Venue venue()
            {
                return this.frame.venue(2);
            }
            
            /// <summary>
            /// Options come from the mapping's own syntax and length; the import mode follows the
            /// readonly flag, and the raster reads the mapping's file from its offset.
            /// </summary>
            public override void begin()
            {
                RasterOptions opts = this.opts(this.map);
                if (this.@readonly)
                {
                    opts.setReadOnlyImport();
                }
                else
                {
                    opts.setReadWriteImport();
                }
                this.frame.raster().importFile(this, new PacedAsyncResult.ErrorHandler(this), opts, this.map.getFileName(), ((long)(this.map.getOffset())));
            }
            
            /// <summary>
            /// The mapping is dropped first. Success needs both no recorded error and an Okay
            /// status; a failure is logged with the reply, the handler text and the frame's bulk,
            /// then the handler is disposed to restore the tracker.
            /// </summary>
            public override void end(Proxy.Message m)
            {
                this.map = null;
                Raster.ImportReply r = ((Raster.ImportReply)(m));
                PacedAsyncResult.ErrorHandler errors = ((PacedAsyncResult.ErrorHandler)(r.token));
                this.inner = (((!errors.valid()) || (r.status != Raster.ImportReply.Status.Okay)) ? ((java.lang.Boolean)(java.lang.Boolean.FALSE)) : ((java.lang.Boolean)(java.lang.Boolean.TRUE)));
                if (!this.inner.booleanValue())
                {
                    StringBuffer b = new StringBuffer("Import failure <").append(((object)(r))).append(',').append(((object)(errors))).append(">:").append(((object)(this.frame.bulk())));
                    ImagingContext.logger().warn(b);
                }
                errors.dispose();
            }
            
            public override string ToString()
            {
                return new StringBuffer(base.ToString()).append("\n\tinner: ").append(((object)(this.inner))).ToString();
            }
        }
        
        /// <summary>
        /// Maps the raster's memory for a reader or writer; its state is the mapping built in end.
        /// </summary>
        [JavaFlags(32)]
        [InnerAttribute()]
        public class ExportAsyncResult : PacedAsyncResult
        {
            
            /// <summary>
            /// Keeps the writer slot busy after completion; when the last address taken from the
            /// mapping is released it removes the export from its venue, which starts the next
            /// waiting writer.
            /// </summary>
            [InnerAttribute()]
            [JavaFlags(32)]
            public class CoupledExport : WriteExport
            {
                
                [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                [JavaFlags(32770)]
                private ImageFrame.ExportAsyncResult export;
                
                [JavaFlags(0)]
                public CoupledExport(ImageFrame.ExportAsyncResult owner, Raster.ExportReply er) : 
                        base(er)
                {
                    this.export = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(((object)(owner)));
                    }
                }
                
                public override void releaseAddress()
                {
                    base.releaseAddress();
                    if (this.count == 0)
                    {
                        this.export.venue().remove(this.export);
                    }
                }
            }
            
            private BulkMapping inner;
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            
            public ExportAsyncResult(ImageFrame frame, DataSet @params, bool @readonly) : 
                    base(frame, @params, @readonly)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
            }
            
            public override object state()
            {
                return this.inner;
            }
            
            /// <summary>
            /// opts(null) makes opts resolve the bulk through ebulk. Read-only requests get
            /// ReadOnly access; writable ones get ReadWrite when load found the memory free,
            /// otherwise WriteOnce.
            /// </summary>
            public override void begin()
            {
                RasterOptions opts = this.opts(null);
                this.frame.raster().export(this, new PacedAsyncResult.ErrorHandler(this), opts, ((this.@readonly) ? Memory.Access.ReadOnly : (this.frame.free ? Memory.Access.ReadWrite : Memory.Access.WriteOnce)));
            }
            
            public override void end(Proxy.Message m)
            {
                Raster.ExportReply r = ((Raster.ExportReply)(m));
                PacedAsyncResult.ErrorHandler errors = ((PacedAsyncResult.ErrorHandler)(r.token));
                // Both Okay and OkayUnicode count as success, provided no error was recorded.
                if (errors.valid() && ((r.status == Raster.ExportReply.Status.Okay) || (r.status == Raster.ExportReply.Status.OkayUnicode)))
                {
                    if (this.@readonly)
                    {
                        this.inner = new ReadExport(r);
                    }
                    else if (ImageFrame.coupleWritePacing)
                    {
                        this.inner = new CoupledExport(this, r);
                    }
                    else
                    {
                        this.inner = new WriteExport(r);
                    }
                }
                else
                {
                    // The state becomes the handler's mapping, which is null when no error was
                    // recorded despite a bad status; the reply is disposed and the raster cleared.
                    this.inner = errors.mapping();
                    r.dispose();
                    this.frame.raster().clear();
                }
                errors.dispose();
            }
            
            /// <summary>
            /// A CoupledExport keeps the venue slot past completion; its releaseAddress frees it
            /// instead.
            /// </summary>
            [JavaFlags(4)]
            public override void next()
            {
                if (this.inner is CoupledExport)
                {
                    return;
                }
                base.next();
            }
            
            public override string ToString()
            {
                return new StringBuffer(base.ToString()).append("\n\t.. inner: ").append(this.inner != null ? ((object)(this.inner)).ToString() : "<<null>>").ToString();
            }
        }
        
        /// <summary>
        /// Connects BulkMappingAsync callers to obtain. A Writer gets a params set carrying the
        /// requested syntax, or the default when syntax is null, and a writable export; a Reader
        /// gets a read-only export with no params.
        /// </summary>
        [InnerAttribute()]
        [JavaFlags(34)]
        [JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
        private class ExportRequest : AsyncResult.Listener
        {
            [JavaFlags(20)]
            public readonly AsyncResult result;
            private readonly object accessor;
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            [JavaFlags(2)]
            public ExportRequest(ImageFrame frame, object accessor, string syntax)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
                DataSet p = null;
                this.accessor = accessor;
                if (accessor is BulkMappingAsync.Writer)
                {
                    p = ((DataEntity)(((ImagingAspect)(frame)).host())).infospace().createDataSet("config:Element");
                    p.setAt(131088, 0, ((syntax != null) ? syntax : "0.0.0.0.0.0.0"));
                }
                this.result = frame.obtain(p, accessor is BulkMappingAsync.Reader);
                this.result.notify(this);
            }
            
            /// <summary>
            /// The accessor receives the AsyncMapper that setupAsync stored and the mapping from
            /// the result's state.
            /// </summary>
            public virtual void completed(AsyncResult result)
            {
                BulkMappingAsync async = ((BulkMappingAsync)(frame.@get(1074597889)));
                BulkMapping bulk = ((BulkMapping)(result.state()));
                if (accessor is BulkMappingAsync.Reader)
                {
                    ((BulkMappingAsync.Reader)(accessor)).available(async, bulk);
                }
                else
                {
                    ((BulkMappingAsync.Writer)(accessor)).available(async, bulk);
                }
            }
            
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        /// <summary>
        /// Stores the lookup argument itself, which is how raster() records the host under HOST.
        /// </summary>
        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
        public class IdentityFactory : Association.Factory
        {
            public virtual object newInstance(string key, object arg)
            {
                return arg;
            }
            
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
        public class EmptyOptionsFactory : Association.Factory
        {
            /// <summary>
            /// Returns the shared sentinel instead of a new instance, so differs can recognise it
            /// by reference.
            /// </summary>
            public virtual object newInstance(string key, object arg)
            {
                return ((object)(ImageFrame.EMPTY_OPTIONS));
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute()]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
        public class VenueFactory : Association.Factory
        {
            
            /// <summary>
            /// No queue and no limit: add begins the item at once and remove does nothing, so any
            /// number of imports run together.
            /// </summary>
            [InnerAttribute()]
            [JavaFlags(32)]
            public class ImmediateVenue : ImageFrame.Venue
            {
                
                [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                [JavaFlags(32770)]
                private ImageFrame.VenueFactory factory;
                
                public override void add(ImageFrame.Venue.Transaction item)
                {
                    item.begin();
                }
                
                public override void remove(ImageFrame.Venue.Transaction item)
                {
                }
                
                public ImmediateVenue(ImageFrame.VenueFactory owner, int capacity) : 
                        base(capacity)
                {
                    this.factory = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(((object)(owner)));
                    }
                }
            }
            
            /// <summary>
            /// imageframe.pacing, when set, overrides both the reader and the writer limits, each
            /// of which defaults to 4. Importers default to 0, which picks the immediate venue; for
            /// example pacing 2 and importers 3 give venues of capacity 2, 2 and 3.
            /// </summary>
            public virtual object newInstance(string key, object arg)
            {
                int readers = Preference.getInt(Class.FromType(typeof(ImageFrame)), "imageframe.pacing", Preference.getInt(Class.FromType(typeof(ImageFrame)), "imageframe.pacing.readers", 4));
                int writers = Preference.getInt(Class.FromType(typeof(ImageFrame)), "imageframe.pacing", Preference.getInt(Class.FromType(typeof(ImageFrame)), "imageframe.pacing.writers", 4));
                int importers = Preference.getInt(Class.FromType(typeof(ImageFrame)), "imageframe.pacing.importers", 0);
                int max = 3;
                Venue[] venues = new Venue[max];
                venues[0] = new Venue(readers);
                venues[1] = new Venue(writers);
                venues[2] = ((importers <= 0) ? new VenueFactory.ImmediateVenue(this, 0) : new Venue(importers));
                return ((object)(venues));
            }
            
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute()]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
        public class PullListener : Proxy.Listener
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            
            /// <summary>
            /// Hands each reply to onPull, which decides whether to configure or load.
            /// </summary>
            public virtual void occurred(Proxy.Message m)
            {
                this.frame.onPull(((Raster.PullReply)(m)));
            }
            
            public PullListener(ImageFrame frame)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
            }
            
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/toolkit/Proxy+ErrorHandler;")]
        public class ErrorTracker : Proxy.ErrorHandler
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            
            /// <summary>
            /// Major codes 412, 413 and 414 report a failure to the supplier; any other code is
            /// ignored, and false is returned in every case.
            /// </summary>
            public virtual bool handled(Proxy.Error e)
            {
                int ec = e.getMajor();
                if ((ec == 414) || (ec == 413) || (ec == 412))
                {
                    this.frame.supplier().failure(this.frame, this.frame.host());
                }
                return false;
            }
            
            public ErrorTracker(ImageFrame frame)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute()]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class ChangeListener : StateChangeListener
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            
            /// <summary>
            /// Recurrent events are skipped entirely; otherwise each change is passed to onChange
            /// in order, so an add and a remove in one event set up and then tear down.
            /// </summary>
            public virtual void occurred(object sender, StateChangeEvent @event)
            {
                if (@event.isRecurrent())
                {
                    return;
                }
                for (int i = 0; i < @event.size(); i++)
                {
                    this.frame.onChange(@event.get(i));
                }
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            public ChangeListener(ImageFrame frame)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [JavaInterfaces("1;lornevia/data/BulkMappingAsync;")]
        [JavaFlags(32)]
        [InnerAttribute()]
        public class AsyncMapper : BulkMappingAsync
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            
            /// <summary>
            /// Configures before queuing, so the raster's options are in place before the export's
            /// begin computes its own.
            /// </summary>
            public virtual void obtain(BulkMappingAsync.Reader reader, string syntax)
            {
                this.frame.configure();
                this.frame.enqueue(reader, syntax);
            }
            
            public virtual void obtain(BulkMappingAsync.Writer writer, string syntax)
            {
                this.frame.configure();
                this.frame.enqueue(writer, syntax);
            }
            
            public virtual bool canRead()
            {
                return true;
            }
            
            public virtual bool canWrite()
            {
                return true;
            }
            
            public AsyncMapper(ImageFrame frame)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute()]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
        public class DisposeListener : Proxy.Listener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ImageFrame frame;
            
            /// <summary>
            /// Forwards the raster's disposal action; only Discarded has an effect in disposed.
            /// </summary>
            public virtual void occurred(Proxy.Message m)
            {
                this.frame.disposed(((Raster.DisposedEvent)(m)).action);
            }
            
            public DisposeListener(ImageFrame frame)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
        [InnerAttribute()]
        [JavaFlags(32)]
        public class DisposalListener : Proxy.Listener
        {
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ImageFrame frame;
            
            /// <summary>
            /// Receives the Administrator reply that dispose() asked for and passes it on for the
            /// Freed check.
            /// </summary>
            public virtual void occurred(Proxy.Message m)
            {
                this.frame.disposed(((Administrator.MemDisposalReply)(m)));
            }
            
            public DisposalListener(ImageFrame frame)
            {
                this.frame = frame;
                if (frame == null)
                {
                    ObjectImpl.getClass(((object)(frame)));
                }
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(((object)this));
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
