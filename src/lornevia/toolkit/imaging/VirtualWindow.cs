/*
 * Acts as the client-side proxy for a remote virtual window. It caches the allocated size and
 * pixel format, sends configuration requests (scheme, position, border, pixel mixing, clip region)
 * and asks for exports of the rendered surface. open must run before export, because export throws
 * while no size is cached; close clears that cache again. An export answer is decoded into an
 * ExportReply whose buffers each send an unlock request for their external memory identifier when
 * disposed. ConfirmResult repeatedly queries the run queue and the upstream connection path until
 * no upstream node is busy or loading, or its timeout passes.
 */
using System;
using java.util;
using Vector = java.util.Vector;
using java.awt;
using java.lang;
using lornevia.toolkit;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.toolkit.imaging {


public class VirtualWindow: Proxy, Topology.DisplayExporter, Topology.RasterExporter
{
    /// <summary>
    /// Size from the last open that sent a request; null means not opened, and export refuses to
    /// run in that state.
    /// </summary>
    private java.awt.Dimension cachedSize = null;
    /// <summary>
    /// Format in effect at the last open; compared by reference with getFormat(), which works
    /// because each Format is a single shared instance.
    /// </summary>
    private Format cachedFormat = Format.None;

    internal Proxy.LinkMap inputs;

    public static VirtualWindow newInstance(ImagingConnection connection){
	return new VirtualWindow(connection);
    }
 
    /** Construct a proxy Virtual Window on the specified Server. */

    public VirtualWindow(Connection connection) : base(connection, 200303)
    {
	// Both constructors create the input map the same way, so the add/remove/contains methods work
	// whichever constructor is used.
	inputs = new Proxy.LinkMap(this, 2);
    }

    public VirtualWindow(Connection connection, int type, int handle) : base(connection, type, handle)
    {
	inputs = new Proxy.LinkMap(this, 2);
    }

    public override Proxy.Reply constructReply(int type, ReadBuffer message)
    {
	// Only the export reply type is decoded here; any other type gives null.
	switch (type) {
	case VW_EXP_REPLY: return new ExportReply(this, message);
	} return null;
    }

    public override Proxy.Event constructEvent(int type, ReadBuffer message)
    {
	// Only redraw events are decoded; any other event type gives null.
	switch (type) {
	case PRE_VWREDRAW: return new RedrawEvent(this, message);
	} return null;
    }

    public virtual void addInput(Topology.DisplayExporter source)
    {
	inputs.put(source);
    }

    public virtual void removeInput(Topology.DisplayExporter source)
    {
	inputs.remove(source);
    }

    public virtual void clearInput()
    {
	inputs.clear();
    }

    public virtual bool containsInput(Topology.DisplayExporter source)
    {
	// A null source answers false without consulting the map.
	return (source == null ? false : inputs.containsKey(source));
    }

    public virtual int getInputCount()
    {
	return inputs.size();
    }

    /** Open the virtual window.

	Cache the allocation so that it can be queried by export. */

    public virtual void open(java.awt.Dimension size)
    {
	// Sends an open request only when the size or format differs from the cached one. On the first
	// call cachedSize is null, so Equals is false and the request goes out. size itself must be
	// non-null.
	if (size.Equals(cachedSize)==false || cachedFormat!=getFormat()) {
	    
	    // Stores a copy, so later changes to the caller's Dimension do not change the cache or
	    // defeat the comparison above.
	    cachedSize = new java.awt.Dimension(size);
	    cachedFormat = getFormat();
	    // Keeps a screen window created by probeProxy in step with the new size.
	    if (sw != null) sw.setVirtualSize(cachedSize);

	    // Request fields in order: width, height, format code and bits stored as shorts, scheme
	    // value, then a false flag.
	    new Specific(this, VW_OPENSTUB)
		.pack(size.width).pack(size.height)
		.packShort(getFormat().value).packShort(getFormat().bitsStored)
		.pack(getScheme().value)
		.pack(false)
		.send();
	}
    }
    
    public virtual void close()
    {
	// Resetting both caches makes the next open send its request even if it uses the same size and
	// format.
	cachedSize = null;
	cachedFormat = Format.None;
	new Specific(this, VW_CLOSESTUB)
	    .pack(0)			// flags
	    .send();
    }

    public virtual void setElement(Element element)
    {
	this.element = element;
    }

    public virtual Element getElement()
    {
	return element;
    }
    
    /// <summary>
    /// Uses cookie 0 and returns an AsyncReply that acts as both the listener and the result handed
    /// back to the caller.
    /// </summary>
    public virtual AsyncResult export(System.Object token) {return export(token, 0);}
    private AsyncResult export(System.Object token, int cookie)
    {
	AsyncReply ar = new AsyncReply(this);
	export(ar, token, cookie);
	return ar;
    }
    public virtual void export(Proxy.Listener listener, System.Object token, int cookie)
    {
	// open must have been called first; close also puts the window back into this state.
	if (cachedSize==null) {
	    throw new java.lang.IllegalStateException("surface must be allocated before export");
	}

	// The importer needs to be flushed before the show.
    	connection.remoteflush();
	// The request carries the listener id from addListener, which lets the reply be routed back,
	// plus the caller's cookie and the element bit mask.
	new Specific(this, VW_EXP_REQ)
	    .pack(addListener(listener, token))
	    .pack(cookie)
	    .pack(element.value)	// general element
	    .send();
    }
    public virtual void export(Proxy.Listener listener, System.Object token)
    {
	this.export(listener, token, 0);
    }

    public virtual void setFixedFontFamily(System.String fff)
    {
	setProperty(VW_SET_FONT_FIXSIZE, 0, fff);
    }

    public virtual java.awt.Dimension getSize()
    {
	return cachedSize;
    }

    public virtual void setFixedLineWidthFamily(System.String flwf)
    {
	setProperty(VW_SET_LINEWIDTH_FAMILY, 0, flwf);
    }

    public virtual void setPosition(Proxy up, java.awt.Rectangle posn)
    {
	// A null up sends handle 0; rectangle fields go as x, y, width, height.
	new Specific(this, VW_SET_Position)
	    .pack(posn.x).pack(posn.y)
	    .pack(posn.width).pack(posn.height)
	    .pack((up!=null ? up.handle : 0))
	    .send();
    }

    private const int VW_SET_FONT_FIXSIZE		= 4003;
    private const int VW_SET_LINEWIDTH_FAMILY		= 4005;

    private const int VW_SET_Scheme			= 20030001;
    private const int VW_SET_Format			= 20030002;
    private const int VW_SET_Border			= 20030003;
    private const int VW_SET_Position			= 20030004;
    private const int VW_SET_PixMixOp			= 20030007;

    /// <summary>
    /// Also packed by open, so a scheme set before open is part of the open request.
    /// </summary>
    private ScreenDisplay.Scheme scheme = ScreenDisplay.Scheme.Greyscale;

    public virtual void setScheme(ScreenDisplay.Scheme scheme)
    {
	this.scheme = scheme;
	// The scheme is cached before sending so getScheme and later open calls see it even if no
	// reply comes.
	new Specific(this, VW_SET_Scheme)
	    .pack(scheme.value)
	    .send();
	
    }

    public virtual ScreenDisplay.Scheme getScheme()
    {
	return scheme;
    }

    /// <summary>
    /// Bit set of the parts a window exports or redraws: image 1, geometry 2, text 4.
    /// </summary>
    public sealed class Element
    {
	private const int IMAGE = 1;
	private const int GEOMETRY = 2;
	private const int TEXT = 4;

	public readonly int value;
	private Element(int reason) {value = reason;}

	public static readonly Element All=new Element(TEXT|GEOMETRY|IMAGE);
	public static readonly Element Image=new Element(IMAGE);
	public static readonly Element ImageGeometry=new Element(IMAGE|GEOMETRY);
	public static readonly Element ImageText=new Element(IMAGE|TEXT);

	/// <summary>
	/// The four named combinations 7, 5, 3 and 1 return the shared instances, so reference
	/// comparisons hold for them; any other value, for example 6 (geometry and text), gets a new
	/// Element each call.
	/// </summary>
	public static Element getInstance(int reason) {
	    Element e;
	    if (reason == All.value) e = All;
	    else if (reason == ImageText.value) e = ImageText;
	    else if (reason == ImageGeometry.value) e = ImageGeometry;
	    else if (reason == Image.value) e = Image;
	    else e = new Element(reason);
	    return e;
	}
	
	public bool hasImage() {return ((value & IMAGE) == IMAGE);}
	public bool hasGeometry() {return ((value & GEOMETRY) == GEOMETRY);}
	public bool hasText() {return ((value & TEXT) == TEXT);}

	public override System.String ToString() {
	    // For example, value 3 gives "3..+Image+Geometry".
	    System.String s = value+".."
		+(hasImage()?"+Image":"")+(hasGeometry()?"+Geometry":"")+(hasText()?"+Text":"");
	    return s;
	}
    }

    #region Specific
    private class Specific : Proxy.Specific 
    {
	/// <summary>
	/// Every request built in this file goes through this subclass, which passes window.me() rather
	/// than the window itself to the base.
	/// </summary>
	public Specific(VirtualWindow window, int type) : base(window.me(), type) {}
    }
    #endregion

    /** Format of image transmissions.

	This specifies both the number of bits stored per pixel, and
	some encoding of the bits being stored. 

	bitsStored specifies the number of bits which will be
	transmitted here; and it refers to accepted bits stored (such
	as for Dicom BitsStored values).

	It is an error for some other process (such as an importer)
	to then claim that there will be more bits.
    */

    public class Format : Ordinal
    {
	public readonly int bytesPerPixel;
	public readonly int bitsStored;

	// mirrors SurfaceWindowSourceImpl
	private const int SW_UNKNOWN = 0;
	private const int SW_PSEUDO1 = 1;
	private const int SW_PSEUDO8 = 2;
	private const int SW_STATICGRAY16 = 3;
	private const int SW_TRUE32 = 4;
	private const int SW_HIGH15 = 5;
	private const int SW_HIGH16 = 6;
	private const int SW_TRUE24 = 7;

	/// <summary>
	/// Declared before the static Format fields, so it exists when their constructors register with
	/// it; static initializers run in textual order.
	/// </summary>
	private static Vector ordinals = new Vector();

	public static readonly Format None = new Format("None", SW_UNKNOWN, 0);
	public static readonly Format PseudoColor8 = new Format("PseudoColor8", SW_PSEUDO8, 1, 8);
	/// <summary>
	/// Grayscale12 and Grayscale16 share the same code and differ only in bitsStored, which is why
	/// lookup matches on both.
	/// </summary>
	public static readonly Format Grayscale12 = new Format("Grayscale12", SW_STATICGRAY16, 2, 12);
	public static readonly Format Grayscale16 = new Format("Grayscale16", SW_STATICGRAY16, 2, 16);
	/// <summary>
	/// Built by the three-argument constructor, so its bitsStored is 0.
	/// </summary>
	public static readonly Format TrueColor24 = new Format("TrueColor24", SW_TRUE24, 3);
	public static readonly Format TrueColor32 = new Format("TrueColor32", SW_TRUE32, 4, 24);
	public static readonly Format TrueColor15 = new Format("TrueColor15", SW_HIGH15, 2, 15);
	public static readonly Format TrueColor16 = new Format("TrueColor16", SW_HIGH16, 2, 16);

	private Format(System.String name, int value, int bytesPerPixel) : this(name, value, bytesPerPixel, 0) {return;}
	private Format(System.String name, int value, int bytesPerPixel, int bitsStored) : base(name, value, ordinals)
	{
	    this.bytesPerPixel = bytesPerPixel;
	    this.bitsStored = bitsStored;
	}
	
	/// <summary>
	/// Linear search for an exact code and bitsStored match, or null. For example, lookup(3, 12)
	/// gives Grayscale12, while lookup(7, 24) gives null because TrueColor24 has bitsStored 0.
	/// </summary>
	public static Format lookup(int value, int bitsStored)
	{
	    for (int x=0; x<ordinals.size(); x++) {
		Format f = (Format)ordinals.elementAt(x);
		if (f.value==value && f.bitsStored==bitsStored) return f;
	    }
	    return null;
	}
    }
    
    private const int MAXDEPTH = 64;
    private const int MAXRUNS = 1024;
    private const int QUIESCENT = 5;

    private const int MEM_UNLOCKEXPORT = 20019999;

    /// <summary>
    /// Builds the result and starts its first round of queries before returning it.
    /// </summary>
    public virtual AsyncResult confirm(int timeout) {return new ConfirmResult(this, timeout).init();}

    #region ConfirmResult
    /// <summary>
    /// Completes once every node on the window's upstream path is neither queued nor, for type-106
    /// nodes, loading, or once the timeout passes. In the timeout case, state() is an
    /// IllegalStateException instead of the window.
    /// </summary>
    public class ConfirmResult : AbstractAsyncResult
    {
	private System.Object _state;
	public override System.Object state() {return _state;}

	public override System.Object identity() {return this.window;}

	private AsyncResult runs;
	private AsyncResult tree;
	private long expiry;

	public readonly int timeout; // ms
	public AsyncResult.Listener subscriber;
	public java.lang.Runnable later;

	private VirtualWindow window;

	public ConfirmResult(VirtualWindow window, int timeout)
	{
	    this.window = window;
	    this.timeout = timeout;
	    subscriber = new CompletionListener(this);
	    later = new RestartTask(this);
	}

	public virtual AsyncResult init()
	{
	    ConfirmResult ar = this;
	    ar._state = identity();

	    // For example, timeout 500 means any restart later than 500 ms from now completes with the
	    // expiry error instead of polling again.
	    expiry = java.lang.System.currentTimeMillis() + this.timeout;
	    ar.start();
	    return this;
	}

	private void start()
	{
	    // Each round issues fresh run-queue and upstream-path queries and replaces the previous
	    // results; both report to the same subscriber.
	    runs = Administrator.getInstance(window.connection)
		.queryRunQueue(null, MAXRUNS);
	    runs.notify(subscriber);
	    tree = Administrator.getInstance(window.connection)
		.queryConnectionPath(null, window.handle, MAXDEPTH, Administrator.Flow.Upstream);
	    tree.notify(subscriber);
	}

	public virtual void evaluate()
	{
	    Administrator.ConnectionPathReply tr
		= (Administrator.ConnectionPathReply)tree.state();
	  
	    Administrator.RunQueueReply qr =
		(Administrator.RunQueueReply)runs.state();

	    // Any busy node, or any type-106 node whose proxy reports a pending load, starts a new
	    // round at once. Only a full pass with neither completes the result.
	    for (int t=0; t<tr.tiers.Length; t++) {
		Administrator.ConnectionPathReply.Tier tier = tr.tiers[t];
		for (int n=0; n<tier.nodes.Length; n++) {
		    Administrator.ConnectionPathReply.Node node = tier.nodes[n];
		    if (busy(qr, node.handle)) {
			restart();
			return;
		    }
		    if (node.type==106) {
			// limits to Raster subclasses, using non-public intf
			Raster r = (Raster)tr.proxy.connection.getProxyInstance(node.handle);
			// A handle with no local proxy instance is skipped rather than treated as busy.
			if (r==null) continue;
			if (r.loadPending()) {
			    restart();
			    return;
			}
		    }
		}
	    }

	    complete();
	}

	public virtual bool busy(Administrator.RunQueueReply q, int handle)
	{
	    // Linear scan; a node counts as busy if its handle appears anywhere in the queue.
	    for (int n=0; n<q.entries.Length; n++) {
		Administrator.RunQueueReply.Entry e = q.entries[n];
		if (e.handle==handle) return true;
	    }
	    
	    return false;
	}

	public virtual void restart()
	{
	    // Checked only between rounds, so expiry can be noticed up to one round after the
	    // deadline.
	    if (java.lang.System.currentTimeMillis() > expiry) {
		_state = new java.lang.IllegalStateException("expired after "+this.timeout+" ms");
		complete();
	    }
	    else window.connection.postmaster.post(later, QUIESCENT);
	}

	public class RestartTask : java.lang.Runnable
	{
	    private ConfirmResult owner;

	    public RestartTask(ConfirmResult owner) {this.owner = owner;}

	    public virtual void run() {
		owner.start();
	    }
	}

	public class CompletionListener : AsyncResult.Listener
	{
	    private ConfirmResult owner;

	    public CompletionListener(ConfirmResult owner) {this.owner = owner;}

	    public virtual void completed(AsyncResult result) {

		// Each query notifies this listener separately; evaluation waits until both have finished,
		// since it reads both results.
		if (owner.runs.isCompleted() && owner.tree.isCompleted()) {
		    owner.evaluate();
		}
	    }
	}
    }
    #endregion

    private const int VW_OPENSTUB			= 20030309;
    private const int VW_CLOSESTUB			= 20030310;

    private const int VW_EXP_REQ			= 20030306;

    private const int VW_EXP_REPLY			= 20030307;

    private const int PRE_VWREDRAW			= 20030308;

    #region ExportReply
    public class ExportReply : Proxy.Reply, IDisposable
    {
	public readonly Buffer image;
	public readonly Buffer[] text;
	public readonly Buffer[] geom;
	public readonly java.awt.Dimension size;
	public readonly Format format;
	public readonly int pitch;
	/// <summary>
	/// Echo of the cookie passed to export.
	/// </summary>
	public readonly int cookie;	// tag behind token

	#region Buffer
	public class Buffer : IDisposable
	{
	    private Mapping mapping;
	    private readonly int ext;

	    private long mapAddress;
	    private System.String file;
	    private int size;
	    private long mapOffset;

	    private ExportReply reply;

	    public Buffer(ExportReply reply, ReadBuffer message)
	    {
		this.reply = reply;
		// Field order must match the message: identifier int, address long, file string, size int,
		// offset long.
		ext = message.getInt();
		mapAddress = message.getLong();
		file = message.pullString();
		size = message.getInt();
		mapOffset = message.getLong();
		
		this.mapping = new BufferMapping(this);
	    }

	    public virtual void Dispose() {dispose();}
	    public virtual void dispose()
	    {
		// The null check makes dispose idempotent. It also ends the recursion when
		// BufferMapping.dispose calls back here, because mapping is cleared before anything else
		// runs.
		if (mapping == null) return;    // already called

		if (mapping is MappedFile) mapping.dispose();
		mapping = null;
		// Sends an unlock for this identifier with a non-zero flag, even when the buffer is empty
		// (identifier 0).
		release(ext);
		file = null;
		size = 0;
		mapAddress = 0;
		mapOffset = 0;

		// Schedules the Cleaner with a delay of 50 rather than running it inline; each disposed
		// buffer posts it again.
		reply.proxy.connection.postmaster.post(reply.cleaner, 50);
	    }

	    private void release(int ext)
	    {
		new Specific((VirtualWindow)reply.proxy, MEM_UNLOCKEXPORT)
		    .pack(1)		// non-zero turns off ref-counting
		    .pack(ext)		// external memory identifier
		    .send();
	    }

	    public virtual bool empty()
	    {
		// An identifier of 0 marks a buffer with no data; the ExportReply constructor relies on
		// this to skip the image header.
		return (this.ext == 0);
	    }

	    private void validate()
	    {
		// After dispose every accessor throws, because mapping has been cleared.
		if (mapping==null) throw new java.lang.IllegalStateException("buffer already disposed");
	    }

	    public virtual System.String filename()
	    {
		validate();
		return mapping.filename();
	    }

	    public virtual int length()
	    {
		validate();
		return mapping.length();
	    }

	    public virtual int offset()
	    {
		validate();
		return mapping.offset();
	    }

	    public virtual long address()
	    {
		validate();
		return mapping.address();
	    }

	    #region BufferMapping
	    public class BufferMapping : Mapping
	    {
		private Buffer buffer;

		public BufferMapping(Buffer buffer) {this.buffer = buffer;}

		public virtual System.String filename() {
		    return buffer.file;
		}
		public virtual int length() {return buffer.size;}
		/// <summary>
		/// The offset is narrowed to int, so only the low 32 bits of mapOffset are returned.
		/// </summary>
		public virtual int offset() {return (int)buffer.mapOffset;}
		public virtual long address() {
		    return buffer.mapAddress;
		}
		public virtual void dispose() {buffer.dispose();}
	    }
	    #endregion
	}
	#endregion

	public class Cleaner : java.lang.Runnable
	{
	    private ExportReply reply;

	    public Cleaner(ExportReply reply) {this.reply = reply;}

	    public virtual void run() {
		MappedFile.clean();
	    }
	}

        public ExportReply(Proxy proxy, ReadBuffer message) : base(proxy, message)
	{
	    cleaner = new Cleaner(this);

	    // Reads in wire order: two skipped ints, cookie, text count, geometry count, one skipped
	    // int, then the image buffer, the text buffers and the geometry buffers.
	    message.skipInt();		// surface tag
	    message.skipInt();
	    cookie = message.getInt();
	    int texts = message.getInt();
	    int geoms = message.getInt();
	    message.skipInt();
	    this.image = new Buffer(this, message);
	    this.text = new Buffer[texts];
	    this.geom = new Buffer[geoms];
	    for (int t=0; t<text.Length; t++) text[t] = new Buffer(this, message);
	    for (int g=0; g<geom.Length; g++) geom[g] = new Buffer(this, message);

	    // An empty image sends no dimensions, so size is 0x0, format is None and pitch is 0.
	    if (image.empty()) {
		this.size = new java.awt.Dimension();
		this.format = Format.None;
		this.pitch = 0;
	    }
	    else {
		this.size = new java.awt.Dimension(message.getInt(), message.getInt());
		int fvalue = message.getShort();
		int bits = message.getShort();
		// Format is matched on both code and bits; an unknown pair throws.
		this.format = Format.lookup(fvalue, bits);
		if (this.format==null) throw new java.lang.IncompatibleClassChangeError("unsupported format ? "+this.format);
		// Pitch is bytes per row: for example, TrueColor32 (4 bytes) with a row value of 640 gives
		// 2560.
		this.pitch = this.format.bytesPerPixel * message.getInt();
	    }
	}

	private bool disposed=false;

	public virtual void Dispose() {dispose();}
	public virtual void dispose()
	{
	    // The flag makes repeated Dispose/dispose calls harmless; each buffer is disposed once,
	    // which unlocks it and posts the cleaner.
	    if (disposed) return;
	    disposed=true;

	    image.dispose();
	    for (int x=0; x<text.Length; x++) text[x].dispose();
	    for (int x=0; x<geom.Length; x++) geom[x].dispose();
	}

	private readonly java.lang.Runnable cleaner;
    }
    #endregion

    #region RedrawEvent
    public sealed class RedrawEvent : Proxy.Event 
    {
	public readonly Element element;
	public readonly int serial;
        public RedrawEvent(Proxy source, ReadBuffer message) : base(source, message)
	{
	    // Element bits come first, then the serial; the common bit combinations map to shared
	    // Element instances.
	    element = Element.getInstance(message.getInt());
	    serial = message.getInt();
	}
    }
    #endregion

    #region MixOperation
    private class MixOperation : Ordinal
    {
	// mirrors Compositor.ogfx
	private static Vector ordinals = new Vector();
	public static readonly MixOperation None=new MixOperation("None", 0);
	public static readonly MixOperation CopySource=new MixOperation("CopySource", 1);
	public static readonly MixOperation TransparentColor=new MixOperation("TransparentColor", 2);
	public static readonly MixOperation ClipRegion=new MixOperation("ClipRegion", 3);
	public static readonly MixOperation Unknown=new MixOperation("Unknown", -1);
	private MixOperation(System.String name, int val) : base(name, val, ordinals) {return;}

	public static MixOperation lookup(System.String name)
	{
	    // A missing name, or an entry of another type, gives Unknown (-1) rather than null.
	    object a = Ordinal.lookup(name, ordinals);
	    if (a is MixOperation) return (MixOperation)a;
	    return Unknown;
	}
    }
    #endregion
	
    #region FillMode
    public class FillMode : Ordinal
    {
	// mirrors Compositor.ogfx
	// no need for geometry server translation (but if it ever
	// becomes significant, it can be added.)
	private static Vector ordinals = new Vector();
	public static readonly FillMode Alternate=new FillMode("Alternate", 0);
	public static readonly FillMode Winding=new FillMode("Winding", 1);
	public static readonly FillMode Unknown=new FillMode("Unknown", -1);
	private FillMode(System.String name, int val) : base(name, val, ordinals) {return;}

	public static FillMode lookup(System.String name)
	{
	    // Same fallback as MixOperation: a missing name gives Unknown.
	    object a = Ordinal.lookup(name, ordinals);
	    if (a is FillMode) return (FillMode)a;
	    return Unknown;
	}
    }
    #endregion

    public virtual ScreenWindow probeProxy()
    {
	// Created only on the first call; the True32 visual and this window as input are set just that
	// once.
	if (sw == null) {
	    sw = ScreenWindow.newInstance((ImagingConnection)connection);
	    sw.setVirtualVisual(ScreenWindow.VirtualVisual.True32);
	    sw.setInput(this);
	}
	// Runs on every call, so a probe made before open passes the null cached size.
	sw.setVirtualSize(getSize());
	return sw;
    }

    private ScreenWindow sw = null;

    public virtual void setFormat(Format format) {this.format = format;}
    public virtual Format getFormat() {return format;}

    /** Provides back the byte offsets in each color pixel triplet. */

    public virtual int[] getColorByteOrder()
    {
	int bands=3;
	// Bit offsets divided by 8 give byte indexes; the defaults 16, 8, 0 give [2, 1, 0].
	int[] v = new int[bands]; v[0] = ofsRed/8; v[1] = ofsGreen/8; v[2] = ofsBlue/8;
	return v;
    }


    public virtual void setBorder(Proxy up, int width, java.awt.Color color) {
	// up is dereferenced without a null check, so it must be non-null here.
	new Specific(this, VW_SET_Border)
	    .pack(width).pack(color.getRed()).pack(color.getGreen()).pack(color.getBlue())
	    .pack(up.handle)
	    .send();
    }

    public virtual void addRedrawListener(Proxy.Listener listener)
    {
	addEventListener(PRE_VWREDRAW, listener);
    }

    public virtual void removeRedrawListener(Proxy.Listener listener)
    {
	removeEventListener(PRE_VWREDRAW, listener);
    }
    

    public virtual void setNoMix()
    {
	// Sends only the mode code, with no handle or further fields.
	new Specific(this, VW_SET_PixMixOp)
	    .pack(MixOperation.None.value)
	    .send();
    }
    public virtual void setCopySource(Proxy up)
    {
	// A null up sends handle 0, as in the other mixing requests.
	new Specific(this, VW_SET_PixMixOp)
	    .pack(MixOperation.CopySource.value)
	    .pack((up!=null ? up.handle : 0))
	    .send();
    }
    public virtual void setTransparentColor(Proxy up, int r, int g, int b)
    {
	new Specific(this, VW_SET_PixMixOp)
	    .pack(MixOperation.TransparentColor.value)
	    .pack((up!=null ? up.handle : 0))
	    .pack(r).pack(g).pack(b)
	    .send();
    }

    public virtual void setClipRegion(Proxy up, FillMode fillMode, int[] points)
    {
	// points holds flat x,y pairs; 8 ints give a count of 4. A null fillMode is sent as Alternate.
	new Specific(this, VW_SET_PixMixOp)
	    .pack(MixOperation.ClipRegion.value)
	    .pack((up!=null ? up.handle : 0))
	    .pack((fillMode!=null ? fillMode.value : FillMode.Alternate.value))
	    .pack(points.Length/2)
	    .pack(points)
	    .send();
    }

    /// <summary>
    /// Default pixel format, read by open through getFormat().
    /// </summary>
    private Format format = Format.TrueColor32;
    /// <summary>
    /// Offsets are in bits within a packed pixel; getColorByteOrder converts them to byte indexes.
    /// </summary>
    private int ofsRed = 16;		// leftmost byte
    private int ofsGreen = 8;
    private int ofsBlue = 0;		// rightmost byte
    private int greyDepth = 16;		// bits per gray level
    
    /// <summary>
    /// Default parts requested by export; element.value is packed into every export request.
    /// </summary>
    private Element element = Element.All;
}

}
