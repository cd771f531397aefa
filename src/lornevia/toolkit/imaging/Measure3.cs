/*
 * Builds measurement requests for a 3D imaging proxy and decodes their replies. A caller sets a
 * slice stack and a binary volume through setInput, then calls a query method. That method
 * registers the listener and token with addListener and writes a MEAS3_QUERY message made of the
 * listener id, a major code, a minor code, a payload byte length and the payload. constructReply
 * turns a MEAS3_REPLY message into a Measure3.Reply, which reads the major and minor codes back
 * and picks a nested class to decode the payload. Majors, minors, statuses and path steps are
 * Ordinal subclasses, each registered in a static vector so lookup can map a wire integer back to
 * its instance.
 */
namespace lornevia.toolkit.imaging {
/// <summary>
/// Keeps only the two input references and the last delta priority sent; everything else is written
/// straight into outgoing messages.
/// </summary>
public sealed class Measure3 : Proxy {
	/// <summary>
	/// Only forwards to the constructor; the ImagingConnection is passed where a Connection is
	/// expected.
	/// </summary>
	public static Measure3 newInstance (ImagingConnection connection) { Measure3 proxy = new Measure3(connection); return proxy;}
	/// <summary>
	/// The connection and the integer 132 go to the Proxy base; delta starts at 0 locally and
	/// nothing is sent until setDeltaPriority is called.
	/// </summary>
	public Measure3 (Connection connection) : base(connection, 132) { this.delta = 0; }
	
			///////////////////////
		// Reply

	public override Proxy.Reply constructReply (int type, ReadBuffer message) { switch (type) { default: return null; case MEAS3_REPLY: return new Measure3.Reply(this, message);} }
	
	////////////////////////
		// DataFlow
	
	  public Topology.StackExporter stack;
	  
	/// <summary>
	/// The field takes whatever setInput returns for the old input, the new input and slot 14, not
	/// the argument directly.
	/// </summary>
	public void setSliceStack (Topology.StackExporter input) { this.stack = (Topology.StackExporter) setInput((Proxy) this.stack, (Proxy) input, 14); }
	
	  public Topology.StackExporter getSliceStack () { return this.stack;}
	
	  public Topology.BinaryVolumeExporter shape;
	  
	/// <summary>
	/// Same pattern as setSliceStack but with slot 7; the stored shape is setInput's return value.
	/// </summary>
	public void setShape (Topology.BinaryVolumeExporter input) { this.shape = (Topology.BinaryVolumeExporter) setInput((Proxy) this.shape, (Proxy) input, 7); }
	
	  public Topology.BinaryVolumeExporter getShape () { return this.shape;}
	
		//////////////////////
		// Query

	private const int PixStatSize = 16;
	  /// <summary>
	  /// Message type of every measurement request; replies arrive as MEAS3_REPLY, the only type
	  /// constructReply turns into a Reply.
	  /// </summary>
	  private const int MEAS3_QUERY = 810;
	  private const int MEAS3_REPLY = 213;
	  /// <summary>
	  /// Separate message type, used only by setDeltaPriority.
	  /// </summary>
	  private const int MEAS3_DELTA_PRIORITY = 811;
	/// <summary>
	/// Length declared for the start, stop and granularity values that packParam writes;
	/// PixStatSize, 16, is added once per requested statistic.
	/// </summary>
	private const int PixParamSize = 12;
	
	/// <summary>
	/// The declared length is types.Length * 16 + 12, so three statistics give 60 and an empty
	/// array gives 12. After the three parameters, every type code is written first, then one int
	/// offset and one double value per type, both always zero. The minor sent is
	/// PixelStatistics.List; the individual statistics travel only in the payload. StatisticsReply
	/// reads 16-byte entries back.
	/// </summary>
	public void queryPixelStatistics (Proxy.Listener listener, object token, Measure3.PixelStatistics[] types, float start, float stop, float granularity) { double value = (double) 0; int offset = 0; Measure3.Specific spec = new Measure3.Specific(this, MEAS3_QUERY).pack(addListener(listener, token)).pack(Measure3.Major.Statistics.value).pack(Measure3.PixelStatistics.List.value).pack(types.Length * PixStatSize + PixParamSize).packParam(start, stop, granularity); for (int i = 0; i < types.Length; ++i) {spec.pack(types[i].value);} for (int i = 0; i < types.Length; ++i) {spec.pack(offset); spec.pack(value); } spec.send();}
	
	/// <summary>
	/// mark(0) writes a placeholder length that send overwrites with the size of what follows it,
	/// here the three parameters. The Histogram minor makes the reply decode as a HistogramReply.
	/// </summary>
	public void queryHistogram (Proxy.Listener listener, object token, float start, float stop, float granularity) { new Measure3.Specific(this, MEAS3_QUERY).pack(addListener(listener, token)).pack(Measure3.Major.Statistics.value).pack(Measure3.PixelStatistics.Histogram.value).mark(0).packParam(start, stop, granularity).send();}
	
	/// <summary>
	/// Sends an explicit length of 0 and no payload, for measurements that need only the major and
	/// minor codes.
	/// </summary>
	private void queryMeasurement (Proxy.Listener listener, object token, Measure3.Major major, Measure3.Minor minor) { new Measure3.Specific(this, MEAS3_QUERY).pack(addListener(listener, token)).pack(major.value).pack(minor.value).pack(0).send();}
	
	/// <summary>
	/// Volume.Voxels is the only public Volume minor, so this is the only volume query offered.
	/// </summary>
	public void queryVoxelVolume (Proxy.Listener listener, object token) { Measure3 proxy = this; proxy.queryMeasurement (listener, token, Measure3.Major.Volume, Measure3.Volume.Voxels); }
	
	/// <summary>
	/// Edges and Coin are the two public SurfaceArea minors; Voxels, BrepBlock and BrepBevel are
	/// private and have no query method.
	/// </summary>
	public void querySurfaceAreaEdges (Proxy.Listener listener, object token) { Measure3 proxy = this; proxy.queryMeasurement (listener, token, Measure3.Major.SurfaceArea, Measure3.SurfaceArea.Edges); }
	
	public void querySurfaceAreaCoin (Proxy.Listener listener, object token) { Measure3 proxy = this; proxy.queryMeasurement (listener, token, Measure3.Major.SurfaceArea, Measure3.SurfaceArea.Coin); }
	
	/// <summary>
	/// The payload is four vectors after a mark(0) placeholder, back-patched with their total size
	/// in send. minor decides the reply: SurfaceDistance.Only decodes to one double, any other
	/// value to a SurfacePathReply.
	/// </summary>
	public void queryDistance (Proxy.Listener listener, object token, Measure3.SurfaceDistance minor, lornevia.toolkit.utility.Vector begin, lornevia.toolkit.utility.Vector end, lornevia.toolkit.utility.Vector inside, lornevia.toolkit.utility.Vector normal) { new Measure3.Specific(this, MEAS3_QUERY).pack(addListener(listener, token)).pack(Measure3.Major.SurfaceDistance.value).pack(minor.value).mark(0).pack(begin).pack(end).pack(inside).pack(normal).send();}
	
	/// <summary>
	/// The normal is the vectorproduct of begin − inside and end − inside, made unit length, so it
	/// depends on all three points. The seven-argument overload then does the sending.
	/// </summary>
	public void queryDistance (Proxy.Listener listener, object token, Measure3.SurfaceDistance minor, lornevia.toolkit.utility.Vector begin, lornevia.toolkit.utility.Vector end, lornevia.toolkit.utility.Vector inside) { Measure3 proxy = this; proxy.queryDistance (listener, token, minor, begin, end, inside, lornevia.toolkit.utility.Vector.vectorproduct (lornevia.toolkit.utility.Vector.subtract (begin, inside), lornevia.toolkit.utility.Vector.subtract (end, inside)).unit());}
	
	/// <summary>
	/// The caller's between point is sent as inside.
	/// </summary>
	public void querySurfaceDistance (Proxy.Listener listener, object token, lornevia.toolkit.utility.Vector begin, lornevia.toolkit.utility.Vector end, lornevia.toolkit.utility.Vector between) { this.queryDistance (listener, token, Measure3.SurfaceDistance.Only, begin, end, between); }
	
	public void querySurfaceDistance (Proxy.Listener listener, object token, lornevia.toolkit.utility.Vector begin, lornevia.toolkit.utility.Vector end, lornevia.toolkit.utility.Vector between, lornevia.toolkit.utility.Vector normal) { this.queryDistance (listener, token, Measure3.SurfaceDistance.Only, begin, end, between, normal); }
	
	/// <summary>
	/// Path variant of querySurfaceDistance; its reply also carries the step directions from start
	/// to end.
	/// </summary>
	public void querySurfacePath (Proxy.Listener listener, object token, lornevia.toolkit.utility.Vector begin, lornevia.toolkit.utility.Vector end, lornevia.toolkit.utility.Vector between) { this.queryDistance (listener, token, Measure3.SurfaceDistance.Path, begin, end, between); }
	
	public void querySurfacePath (Proxy.Listener listener, object token, lornevia.toolkit.utility.Vector begin, lornevia.toolkit.utility.Vector end, lornevia.toolkit.utility.Vector between, lornevia.toolkit.utility.Vector normal) { this.queryDistance (listener, token, Measure3.SurfaceDistance.Path, begin, end, between, normal); }
	
	/// <summary>
	/// Extents has no sub-kinds, so Minor.Zero, value 0, fills the minor field.
	/// </summary>
	public void queryExtents (Proxy.Listener listener, object token) { Measure3 proxy = this; proxy.queryMeasurement (listener, token, Measure3.Major.Extents, Measure3.Minor.Zero); }
	
		///////////////////////
		// Delta

	  public int delta;
	
	/// <summary>
	/// The field is updated before sending; getDeltaPriority returns this cached value and never
	/// asks the connection.
	/// </summary>
	public void setDeltaPriority (int delta) { this.delta = delta; new Measure3.Specific(this, MEAS3_DELTA_PRIORITY).pack(delta).send();}
	
	public int getDeltaPriority () { return this.delta;}
	  
		///////////////////////
		// Policy
	
	  private const int MEAS3_POLICY = 812;
	  private const int MEAS3_POLICY_QUERY = 813;
	  private const int MEAS3_POLICY_REPLY = 214;
	
	  /// <summary>
	  /// Top-level measurement kinds; the integer value is the major code written in requests and
	  /// read from replies.
	  /// </summary>
	  public sealed class Major : lornevia.toolkit.utility.Ordinal {
	  	/// <summary>
	  	/// Must stay above the instances: C# runs static initializers in text order, so each Major
	  	/// constructor receives this vector already created.
	  	/// </summary>
	  	private static java.util.Vector ordinals = new java.util.Vector();
  	  
public static readonly Measure3.Major Statistics = new Major("Statistics", 0);
public static readonly Measure3.Major Count = new Major("Count", 1);
public static readonly Measure3.Major SurfaceDistance = new Major("SurfaceDistance", 2);
public static readonly Measure3.Major SurfaceArea = new Major("SurfaceArea", 3);
public static readonly Measure3.Major Extents = new Major("Extents", 4);
public static readonly Measure3.Major Volume = new Major("Volume", 5);
/// <summary>
/// Private, so the six instances above are the full set of majors.
/// </summary>
private Major (string name, int value) : base(name, value, Measure3.Major.ordinals) {}

		 /// <summary>
		 /// Maps a wire integer back to its Major through the shared vector; the Reply constructor
		 /// uses it for the major field.
		 /// </summary>
		 public static Measure3.Major lookup (int value) { Measure3.Major result = (Measure3.Major) lornevia.toolkit.utility.Ordinal.lookup (value, Measure3.Major.ordinals); return result;}
}

	  /// <summary>
	  /// Not sealed: PixelStatistics, SurfaceArea, Volume and SurfaceDistance all derive from it
	  /// and register in this one vector. That is why their values sit in separate ranges, 1–9,
	  /// 101–105, 201–203 and 301–302, with Zero at 0.
	  /// </summary>
	  public class Minor : lornevia.toolkit.utility.Ordinal {
	  	/// <summary>
	  	/// Same ordering rule as Major: it must be created before Zero and any subclass instance.
	  	/// </summary>
	  	private static java.util.Vector ordinals = new java.util.Vector();
  	  
public static readonly Measure3.Minor Zero = new Minor("Zero", 0);

		 /// <summary>
		 /// Searches the values of every subclass, so callers cast the result to the expected
		 /// subclass, as seek does.
		 /// </summary>
		 public static Measure3.Minor lookup (int value) { Measure3.Minor result = (Measure3.Minor) lornevia.toolkit.utility.Ordinal.lookup (value, Measure3.Minor.ordinals); return result;}
		
	/// <summary>
	/// Public, unlike the subclass constructors, so a Minor built elsewhere also joins this vector.
	/// </summary>
	public Minor (string name, int value) : base(name, value, Measure3.Minor.ordinals) {}
}

	  public sealed class PixelStatistics : Minor {
	
/// <summary>
/// List is the minor that queryPixelStatistics sends. Count to StandardDeviation are the codes
/// placed in its payload and read back per entry. Histogram is sent by queryHistogram and selects
/// HistogramReply.
/// </summary>
public static readonly Measure3.PixelStatistics List = new PixelStatistics("List", 1);
public static readonly Measure3.PixelStatistics Count = new PixelStatistics("Count", 2);
public static readonly Measure3.PixelStatistics Mean = new PixelStatistics("Mean", 3);
public static readonly Measure3.PixelStatistics Mode = new PixelStatistics("Mode", 4);
public static readonly Measure3.PixelStatistics Median = new PixelStatistics("Median", 5);
public static readonly Measure3.PixelStatistics Maximum = new PixelStatistics("Maximum", 6);
public static readonly Measure3.PixelStatistics Minimum = new PixelStatistics("Minimum", 7);
public static readonly Measure3.PixelStatistics StandardDeviation = new PixelStatistics("StandardDeviation", 8);
public static readonly Measure3.PixelStatistics Histogram = new PixelStatistics("Histogram", 9);
		 /// <summary>
		 /// If the value was registered by another Minor subclass, the cast throws
		 /// InvalidCastException.
		 /// </summary>
		 public static Measure3.PixelStatistics seek (int value) { Measure3.PixelStatistics result = (Measure3.PixelStatistics) Minor.lookup (value); return result;}
		
	private PixelStatistics (string name, int value) : base(name, value) {}
}

	  public sealed class SurfaceArea : Minor {
	
/// <summary>
/// Private values still pass Minor's vector to the base constructor, the same vector Minor.lookup
/// searches.
/// </summary>
private static readonly Measure3.SurfaceArea Voxels = new SurfaceArea("Voxels", 101);
public static readonly Measure3.SurfaceArea Edges = new SurfaceArea("Edges", 102);
public static readonly Measure3.SurfaceArea Coin = new SurfaceArea("Coin", 103);
private static readonly Measure3.SurfaceArea BrepBlock = new SurfaceArea("BrepBlock", 104);
private static readonly Measure3.SurfaceArea BrepBevel = new SurfaceArea("BrepBevel", 105);
		
	private SurfaceArea (string name, int value) : base(name, value) {}
}

	  public sealed class Volume : Minor {
	
/// <summary>
/// 201 is the only public volume minor; Coin and BrepBevel, 202 and 203, are private.
/// </summary>
public static readonly Measure3.Volume Voxels = new Volume("Voxels", 201);
private static readonly Measure3.Volume Coin = new Volume("Coin", 202);
private static readonly Measure3.Volume BrepBevel = new Volume("BrepBevel", 203);
		 /// <summary>
		 /// Same cast rule as PixelStatistics.seek.
		 /// </summary>
		 public static Measure3.Volume seek (int value) { Measure3.Volume result = (Measure3.Volume) Minor.lookup (value); return result;}
		
	private Volume (string name, int value) : base(name, value) {}
}

	  public sealed class SurfaceDistance : Minor {
	
/// <summary>
/// Only, 301, yields SurfaceDistanceReply; in the Reply constructor every other SurfaceDistance
/// minor yields SurfacePathReply.
/// </summary>
public static readonly Measure3.SurfaceDistance Only = new SurfaceDistance("Only", 301);
public static readonly Measure3.SurfaceDistance Path = new SurfaceDistance("Path", 302);
		
	private SurfaceDistance (string name, int value) : base(name, value) {}
}

	  /// <summary>
	  /// Wraps a Proxy.Specific so that one length placeholder can be written early and filled in
	  /// at send time. pack, packParam and mark return this, so calls chain.
	  /// </summary>
	  private class Specific {
  	  
	  public Proxy.Specific inner;
  	  
		/// <summary>
		/// -1 means mark was never called, and send then patches nothing. A second mark overwrites
		/// both fields, so only the last placeholder is filled.
		/// </summary>
		private  int offset = -1;
		/// <summary>
		/// Message length just after the placeholder; send counts bytes from here.
		/// </summary>
		private  int length;
		
	  /// <summary>
	  /// defaultOuter.me() and the message type go to the wrapped Proxy.Specific.
	  /// </summary>
	  public Specific (Measure3 defaultOuter, int type) { inner = new Proxy.Specific (defaultOuter.me (), type);}

	  /// <summary>
	  /// Example: with 20 bytes already packed, offset becomes 20 and length becomes the size once
	  /// the placeholder is added.
	  /// </summary>
	  public virtual Measure3.Specific mark (int placeholder) { this.offset = this.inner.length (); this.inner.pack (placeholder); this.length = this.inner.length (); return this;}

	  public virtual Measure3.Specific pack (int value) { this.inner.pack (value); return this;}

	  /// <summary>
	  /// Writes inner.length() − length at offset, the number of bytes packed after the
	  /// placeholder, then sends.
	  /// </summary>
	  public virtual void send () { if ( this.offset > -1) {this.inner.poke (this.offset, this.inner.length () - this.length); } this.inner.send ();}

	  public virtual Measure3.Specific pack (double value) { this.inner.pack (value); return this;}

	  public virtual Measure3.Specific pack (lornevia.toolkit.utility.Vector value) { this.inner.pack (value); return this;}
	
	  /// <summary>
	  /// Always the three values in the order start, stop, granularity.
	  /// </summary>
	  public virtual Measure3.Specific packParam (float start, float stop, float granularity) {this.inner.pack (start); this.inner.pack (stop); this.inner.pack (granularity); return this;}
}

	  /// <summary>
	  /// Decoded reply to a measurement query; specific holds one nested reply object or null, and
	  /// its class follows from major and minor.
	  /// </summary>
	  public sealed class Reply : Proxy.Reply {
	  	  
	  /// <summary>
	  /// Null when status is neither Okay nor ShapeBounded, when the byte count is 0, or for the
	  /// Count major; callers check for null before casting.
	  /// </summary>
	  public object specific;
	  	  
	  private readonly Measure3.Major major;
	  	  
	  private readonly Measure3.Minor minor;
	  
	  public Measure3.Reply.Status status;
	  
	/// <summary>
	/// Header order is a skipped int, major, minor, status, payload byte count, then another
	/// skipped int. ShapeBounded counts as success, so a payload is decoded under that status too.
	/// For Statistics the Histogram minor gives HistogramReply and any other minor gives
	/// StatisticsReply, with count as its byte length. For SurfaceDistance the minor is cast to
	/// SurfaceDistance.
	/// </summary>
	public Reply (Proxy proxy, ReadBuffer message) : base(proxy, message) { message.skipInt (); this.major = Measure3.Major.lookup (message.getInt ()); this.minor = Measure3.Minor.lookup (message.getInt ()); this.status = Measure3.Reply.Status.lookup (message.getInt ()); int count = message.getInt (); message.skipInt (); if ((this.status.value != Measure3.Reply.Status.Okay.value && this.status.value != Measure3.Reply.Status.ShapeBounded.value) || count == 0) {this.specific = null; } else if (this.major.value == Measure3.Major.Statistics.value) { Measure3.PixelStatistics pixMinor = (Measure3.PixelStatistics)this.minor; if (pixMinor.value == Measure3.PixelStatistics.Histogram.value) {this.specific = new Measure3.Reply.HistogramReply (message); } else {this.specific = new Measure3.Reply.StatisticsReply (this, message, count); } } else if (this.major.value == Measure3.Major.SurfaceArea.value) {this.specific = new Measure3.Reply.SurfaceAreaReply (this, message); } else if ( ReferenceEquals (this.major, Measure3.Major.Volume)) {this.specific = new Measure3.Reply.VolumeReply (this, message); } else if ( ReferenceEquals (this.major, Measure3.Major.SurfaceDistance)) { Measure3.SurfaceDistance sMinor = (Measure3.SurfaceDistance)this.minor; if (sMinor.value == Measure3.SurfaceDistance.Only.value) {this.specific = new Measure3.Reply.SurfaceDistanceReply (this, message); } else {this.specific = new Measure3.Reply.SurfacePathReply (this, message); } } else if ( ReferenceEquals (this.major, Measure3.Major.Extents)) {this.specific = new Measure3.Reply.ExtentsReply (this, message); } else {this.specific = null; } }
	
	  /// <summary>
	  /// Ten codes, 0–9; only Okay and ShapeBounded let the Reply constructor decode a payload.
	  /// </summary>
	  public sealed class Status : lornevia.toolkit.utility.Ordinal { private static readonly java.util.Vector ordinals = new java.util.Vector(); public static readonly Reply.Status Okay = new Status("Okay", 0);public static readonly Reply.Status AllocationFailure = new Status("AllocationFailure", 1);public static readonly Reply.Status ParameterError = new Status("ParameterError", 2);public static readonly Reply.Status SlicestackError = new Status("SlicestackError", 3);public static readonly Reply.Status BinaryVolumeError = new Status("BinaryVolumeError", 4);public static readonly Reply.Status ShapeBounded = new Status("ShapeBounded", 5);public static readonly Reply.Status DisjointPath = new Status("DisjointPath", 6);public static readonly Reply.Status Failure = new Status("Failure", 7);public static readonly Reply.Status EmptySlicestack = new Status("EmptySlicestack", 8);public static readonly Reply.Status HistogramOverflow = new Status("HistogramOverflow", 9);
		
		private Status (string name, int value) : base(name, value, ordinals) {}

		  public static Reply.Status lookup (int value) { Reply.Status value2 = (Reply.Status) lornevia.toolkit.utility.Ordinal.lookup (value, Reply.Status.ordinals); return value2;}
	}

	  /// <summary>
	  /// Statistics payload: one 16-byte entry per statistic, made of an int code, a skipped int
	  /// and a double.
	  /// </summary>
	  public sealed class StatisticsReply {
	private const int size = 16;
	  
	  public readonly Measure3.PixelStatistics[] type;
  	  
	  public readonly double[] value;
	  	
	  /// <summary>
	  /// length is the reply's byte count, so 48 bytes give 3 entries. Integer division leaves any
	  /// remainder bytes unread.
	  /// </summary>
	  public StatisticsReply (Measure3.Reply defaultOuter, ReadBuffer message, int length) { int i; this.type = new Measure3.PixelStatistics[length / size]; this.value = new double[this.type.Length]; for (i = 0; i < this.type.Length; ++i) {this.type[i] = Measure3.PixelStatistics.seek (message.getInt ()); message.skipInt (); this.value[i] = message.getDouble (); } }

	  /// <summary>
	  /// Assumes the statistic is present: otherwise indexOf returns −1 and value[-1] throws
	  /// IndexOutOfRangeException. Use contains or the overload that takes a default.
	  /// </summary>
	  public double getValue (Measure3.PixelStatistics index) { Measure3.Reply.StatisticsReply proxy = this; int i = proxy.indexOf (index); double d = (double) this.value[i]; return d;}

	  /// <summary>
	  /// Returns defValue when the statistic is absent from the reply.
	  /// </summary>
	  public double getValue (Measure3.PixelStatistics index, double defValue) { Measure3.Reply.StatisticsReply proxy = this; int i = proxy.indexOf (index); double d = i < 0 ? (double) defValue : (double) this.value[i]; return d;}

	  public bool contains (Measure3.PixelStatistics stat) { Measure3.Reply.StatisticsReply proxy = this; int cond; if ((proxy.indexOf (stat)) < 0) {cond = 0; } else {cond = 1; } bool result = (bool)((int) cond != 0); return result;}
	
	/// <summary>
	/// Compares by value and returns the first match, so a duplicated statistic reports its first
	/// entry.
	/// </summary>
	private int indexOf (Measure3.PixelStatistics stat) { int index; for (index = 0; index < this.type.Length; ++index) {if (this.type[index].value == stat.value) {return index; } } return -1;}
}

	  /// <summary>
	  /// Histogram payload: the range parameters, fscalar, overflow and underflow counts, and count
	  /// bins.
	  /// </summary>
	  public sealed class HistogramReply {
	  	  
	  public float start;
	  	  
	  public float stop;
	  	  
	  public float granularity;
	  	  
	  public float fscalar;
	  	  
	  public int overflow;
	  	  
	  public int underflow;
	  	  
	  public int count;
	  	  
	  public int[] bins;
	  
	/// <summary>
	/// Builds an empty histogram locally with binsCount zeroed bins; fscalar, overflow and
	/// underflow stay 0.
	/// </summary>
	public  HistogramReply (float start, float stop, float granularity, int binsCount) { this.start=start; this.stop=stop; this.granularity=granularity; this.bins = new int[binsCount]; this.count = binsCount;}

	/// <summary>
	/// Reads in fixed order start, stop, granularity, fscalar, overflow, underflow and count, then
	/// count ints. A count of 0 or less gives an empty bins array.
	/// </summary>
	public HistogramReply (ReadBuffer message) { this.start = message.getFloat (); this.stop = message.getFloat (); this.granularity = message.getFloat (); this.fscalar = message.getFloat (); this.overflow = message.getInt (); this.underflow = message.getInt (); this.count = message.getInt (); System.Collections.Generic.List<int> read = new System.Collections.Generic.List<int> (); for (int i = 0; i < this.count; ++i) {read.Add (message.getInt ()); } this.bins = read.ToArray (); }
}

	  public sealed class VolumeReply {
  	  
	  public readonly double value;
	  	  
	  public readonly Measure3.Volume type;
	  
	  /// <summary>
	  /// type is the reply's minor cast to Volume; value is the single double in the payload.
	  /// </summary>
	  public VolumeReply (Measure3.Reply defaultOuter, ReadBuffer message) { this.type = (Measure3.Volume) defaultOuter.minor; this.value = (double) message.getDouble ();}  
}

	  public sealed class SurfaceAreaReply {
  	  
	  public readonly double value;
	  	  
	  public readonly Measure3.SurfaceArea type;
	  
	  /// <summary>
	  /// Same layout as VolumeReply, with the minor cast to SurfaceArea.
	  /// </summary>
	  public SurfaceAreaReply (Measure3.Reply defaultOuter, ReadBuffer message) { this.type = (Measure3.SurfaceArea) defaultOuter.minor; this.value = (double) message.getDouble ();}  
}

	  public sealed class SurfaceDistanceReply {
  	  
	  public readonly double value;
	  	  
	  public readonly Measure3.SurfaceDistance type;
	  
	  /// <summary>
	  /// One double; the minor cast succeeds here because only Only leads to this class.
	  /// </summary>
	  public SurfaceDistanceReply (Measure3.Reply defaultOuter, ReadBuffer message) { this.type = (Measure3.SurfaceDistance) defaultOuter.minor; this.value = (double) message.getDouble ();}  
}

	  /// <summary>
	  /// The distance, the reported start, end and inside points, and a path rebuilt from one
	  /// direction code per step.
	  /// </summary>
	  public sealed class SurfacePathReply {
	  	  
	  public readonly lornevia.toolkit.utility.Vector start;
	  	  
	  public readonly lornevia.toolkit.utility.Vector end;
	  	  
	  public readonly lornevia.toolkit.utility.Vector inside;
	  	  
		  public readonly double distance;
  	  
		  /// <summary>
		  /// path[0] is start and path[length] is end; the points between come from the codes.
		  /// </summary>
		  private  lornevia.toolkit.utility.Vector[] path;
	  
	  /// <summary>
	  /// The first two unpacked vectors, held in the locals begin and end, are step offsets, not
	  /// points. EAST adds begin, WEST subtracts it, SOUTH adds end, NORTH subtracts it, and the
	  /// diagonals combine both. Only the first length − 1 codes are applied, and the last slot
	  /// takes the field this.end. Example: length 3 with codes EAST, SOUTH, any gives start,
	  /// start+begin, start+begin+end, end. A code outside 0–7 leaves its slot null. With length 0
	  /// the path holds only start.
	  /// </summary>
	  public SurfacePathReply (Measure3.Reply defaultOuter, ReadBuffer message) { this.distance = (double) message.getDouble (); lornevia.toolkit.utility.Vector begin = lornevia.toolkit.utility.Vector.unpack (message); lornevia.toolkit.utility.Vector end = lornevia.toolkit.utility.Vector.unpack (message); this.start = lornevia.toolkit.utility.Vector.unpack (message); this.end = lornevia.toolkit.utility.Vector.unpack (message); this.inside = lornevia.toolkit.utility.Vector.unpack (message); int length = message.getInt (); sbyte[] passage = message.getBytes (length); this.path = new lornevia.toolkit.utility.Vector[length + 1]; this.path[0] = this.start; int i; for (i = 0; i < length - 1; ++i) { if (passage[i] == (sbyte) Measure3.Reply.PathDir.EAST.value) {this.path[i + 1] = lornevia.toolkit.utility.Vector.add (this.path[i], begin); } else if (passage[i] == (sbyte) Measure3.Reply.PathDir.SOUTHEAST.value) {this.path[i + 1] = lornevia.toolkit.utility.Vector.add (lornevia.toolkit.utility.Vector.add (this.path[i], begin), end); } else if (passage[i] == (sbyte) Measure3.Reply.PathDir.NORTHEAST.value) {this.path[i + 1] = lornevia.toolkit.utility.Vector.subtract (lornevia.toolkit.utility.Vector.add (this.path[i], begin), end); } else if (passage[i] == (sbyte) Measure3.Reply.PathDir.WEST.value) {this.path[i + 1] = lornevia.toolkit.utility.Vector.subtract (this.path[i], begin); } else if (passage[i] == (sbyte) Measure3.Reply.PathDir.SOUTHWEST.value) {this.path[i + 1] = lornevia.toolkit.utility.Vector.add (lornevia.toolkit.utility.Vector.subtract (this.path[i], begin), end); } else if (passage[i] == (sbyte) Measure3.Reply.PathDir.NORTHWEST.value) {this.path[i + 1] = lornevia.toolkit.utility.Vector.subtract (lornevia.toolkit.utility.Vector.subtract (this.path[i], begin), end); } else if (passage[i] == (sbyte) Measure3.Reply.PathDir.SOUTH.value) {this.path[i + 1] = lornevia.toolkit.utility.Vector.add (this.path[i], end); } else if (passage[i] == (sbyte) Measure3.Reply.PathDir.NORTH.value) {this.path[i + 1] = lornevia.toolkit.utility.Vector.subtract (this.path[i], end); } } if (length > 0) {this.path[length] = this.end; } }
	  
	  /// <summary>
	  /// Returns the internal array itself, so changes made by the caller alter this reply's path.
	  /// </summary>
	  public lornevia.toolkit.utility.Vector[] getPath () { lornevia.toolkit.utility.Vector[] result = this.path; return result;}
		}

		  /// <summary>
		  /// Eight step codes, 0–7, compared against the signed bytes of the path and mapped to
		  /// offsets in SurfacePathReply.
		  /// </summary>
		  public sealed class PathDir : lornevia.toolkit.utility.Ordinal { private static java.util.Vector ordinals = new java.util.Vector(); public static readonly Reply.PathDir EAST = new PathDir("EAST", 0);public static readonly Reply.PathDir SOUTHEAST = new PathDir("SOUTHEAST", 1);public static readonly Reply.PathDir SOUTH = new PathDir("SOUTH", 2);public static readonly Reply.PathDir SOUTHWEST = new PathDir("SOUTHWEST", 3);public static readonly Reply.PathDir WEST = new PathDir("WEST", 4);public static readonly Reply.PathDir NORTHWEST = new PathDir("NORTHWEST", 5);public static readonly Reply.PathDir NORTH = new PathDir("NORTH", 6);public static readonly Reply.PathDir NORTHEAST = new PathDir("NORTHEAST", 7);
		
		private  PathDir (string name, int value) : base(name, value, ordinals) {}
	}

	  public sealed class ExtentsReply {
	  	  
	  public readonly lornevia.toolkit.utility.Extents extents;
  	  
	  /// <summary>
	  /// The two vectors are read in order and passed to the Extents constructor as begin and end.
	  /// </summary>
	  public ExtentsReply (Measure3.Reply defaultOuter, ReadBuffer message) { lornevia.toolkit.utility.Vector begin = lornevia.toolkit.utility.Vector.unpack (message); lornevia.toolkit.utility.Vector end = lornevia.toolkit.utility.Vector.unpack (message); this.extents = new lornevia.toolkit.utility.Extents (begin, end); }  
}
	}
  }
}
