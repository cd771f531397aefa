/*
 * Builds measurement requests for pixel and shape statistics, histograms, profiles, locations and
 * biased means, sends them over the connection, and turns the answers into typed result objects.
 * Every query follows the same path. addListener registers the caller and returns a value that is
 * packed first. Next comes a type word, which carries a flag bit when a filter is supplied, then a
 * length-prefixed parameter block written between mark() and kram(), then the filter pairs, and
 * finally send(). Answers come back through constructReply, which builds a Reply that reads status
 * and type and picks a payload class. The raster and shape inputs are kept as handles and are
 * detached in destroy before the base teardown.
 */
using System;

using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
	/*
	 * A proxy class that encapsulates the [MEAS2] Measure2 scalar protocol.
	 *
	 * @see lornevia.toolkit.ImagingConnection
	 * @see lornevia.toolkit.Proxy
	 */
	public class Measure2 : Proxy
	{
	/*
	 * Creates a @Measure2 proxy instance.
	 *
	 * @param connection TheImagingConnection with PAK [MEAS2].
	 */
    public static Measure2 newInstance(ImagingConnection connection)
    {
        // The ImagingConnection is handed to the constructor, which accepts any Connection.
        return new Measure2(connection);
    }
    /*
	 * Initializes a new instance of this class.
	 *
	 * @param connection TheImagingConnection with PAK [MEAS2].
	 */
    public Measure2(Connection connection): base(connection, 118)
	{
	}
	/*
	 * Called when the underlying network connection closes. Should not need to be called in user
	 * code
	 *
	 * @see lornevia.Proxy
	 */
	public override void destroy()
	{
		// A zero handle means no input is attached. Passing null through the setter detaches the
		// input through setInput and stores the handle it returns.
		if (raster != 0)
		{
			setRaster(null);
		}
		if (shape != 0)
		{
			setShape(null);
		}
		// The base teardown runs only after both inputs have been released.
		base.destroy();
	}

	/*
	 * Non-blocking asynchronous protocol up-call method, invoked when MEAS2 returns a response.
	 * Should not need to be called in user code
	 *
	 * @param type
	 * @param message
	 * @see lornevia.Proxy
	 */
	public override Proxy.Reply constructReply(int type, ReadBuffer message)
	{
		// Only the MEAS2_REPLY message type yields a Reply. Any other type returns null.
		switch (type)
		{
		case MEAS2_REPLY:
			return new Measure2.Reply(this, message);
		}
		return null;
	}
	public class AsyncReply : lornevia.toolkit.utility.AsyncReply
	{
		/*
		 * @param source
		 */
		public AsyncReply(Object source): base(source)
		{
		}
		/*
		 * @return The Measure2.Reply
		 */
		public virtual Measure2.Reply inner()
		{
			// Casting a null state gives null, so the methods below must handle a missing reply. A
			// state of another type throws InvalidCastException.
			return (Measure2.Reply)state();
		}
		/*
		 * The reply is valid when its status is either Measure2.Reply.Status.Okay or
		 * Measure2.Reply.Status.ShapeBounded.
		 *
		 * @return indicator of success
		 */
		public virtual bool isValid()
		{
			Measure2.Reply reply = inner();
			// ShapeBounded counts as success along with Okay. A missing reply is reported as
			// invalid, not as an error.
			return (reply == null ? false : (reply.status == Measure2.Reply.Status.Okay || reply.status == Measure2.Reply.Status.ShapeBounded));
		}
		/*
		 * Returns the reply's status message.
		 *
		 * @return The status message or the empty string if unavailable
		 * @see Reply#status
		 */
		public virtual string status()
		{
			Measure2.Reply reply = inner();
			// Returns the empty string while no reply is available, so callers can print it
			// without a null check.
			return (reply == null) ? "" : reply.status.ToString();
		}

		/*
		 * Get the object that was given as the @Measure2.token during query execution.
		 */
		public virtual Object token()
		{
			// Unlike isValid and status, this dereferences inner() directly, so a reply must be
			// present before it is called.
			return inner().token;
		}
	}

	/// <summary>
	/// Adds nothing to AsyncReply and is kept only under the obsolete name.
	/// </summary>
	[Obsolete]
	public class HistogramAsyncReply : Measure2.AsyncReply
	{
		/*
		 * @param source
		 */
		public HistogramAsyncReply(Object source): base(source)
		{
		}
	}

	/*
	 * Builds a MEAS2 request, with support for length-prefixed parameter blocks.
	 */
	private class Specific
	{
		/// <summary>
		/// The underlying request buffer. Every pack call in this class forwards to it.
		/// </summary>
		public Proxy.Specific inner;
		/// <summary>
		/// Position of the length slot written by mark(). It is -1 while no block is open.
		/// </summary>
		private int offset;
		/// <summary>
		/// Buffer length just after mark() has written its two words, which is where the block body
		/// starts.
		/// </summary>
		private int length;
		/*
		 * @param proxy
		 * @param type
		 */
		public Specific(Measure2 proxy, int type)
		{
			// Starting at -1 makes kram() without an earlier mark() write nothing.
			offset = -1;
			inner = new Proxy.Specific(proxy.me(), type);
		}
		/*
		 * Starts a parameter block whose length is filled in by kram().
		 *
		 * @param placeholder
		 * @return this
		 */
		public virtual Measure2.Specific mark(int placeholder)
		{
			// Records where the placeholder goes, then packs the placeholder and a zero. The body
			// length is later measured from the position after the zero. In queryValue, for
			// example, the body is row, col and the raster handle, so kram() writes the growth
			// those three ints caused.
			offset = inner.length();
			inner.pack(placeholder);
			inner.pack(0);
			length = inner.length();
			return this;
		}
		/*
		 * Closes the parameter block started by mark().
		 *
		 * @return this
		 */
		public virtual Measure2.Specific kram()
		{
			if (offset > -1)
			{
				// Overwrites the placeholder with the body size, in the units that length()
				// counts. The zero packed after it stays as written.
				inner.poke(offset, inner.length() - length);
			}
			// Closing resets the offset, so a second kram() is a no-op until mark() is called
			// again.
			offset = -1;
			return this;
		}
		/*
		 * @param value
		 * @return this
		 */
		public virtual Measure2.Specific pack(int value)
		{
			inner.pack(value);
			return this;
		}
		/*
		 * @param value
		 * @return this
		 */
		public virtual Measure2.Specific pack(double value)
		{
			inner.pack(value);
			return this;
		}
		/*
		 * @param value
		 * @return this
		 */
		public virtual Measure2.Specific pack(float value)
		{
			inner.pack(value);
			return this;
		}
		/*
		 * @param filter
		 * @return this
		 */
		public virtual Measure2.Specific pack(Measure2.Filter filter)
		{
			// A null or empty filter appends nothing. In that case Filter.type also leaves the
			// flag bit clear, so the header and body agree.
			if (filter == null)
			{
				return this;
			}
			int size = filter.list.size();
			if (size == 0)
			{
				return this;
			}
			// The list holds flattened (ext, id) pairs, so the count sent is half its size. For
			// example, add(5, {7, 9}) gives [5, 7, 5, 9], which packs 2 and then 5, 7, 5, 9.
			inner.pack(size / 2);
			for (int i = 0;i < size;)
			{
				// Each loop pass consumes one pair. Entries are boxed java.lang.Integer values and
				// are unboxed here.
				inner.pack(((java.lang.Integer)filter.list.get(i++)).intValue());
				inner.pack(((java.lang.Integer)filter.list.get(i++)).intValue());
			}
			return this;
		}
		public virtual void send()
		{
			inner.send();
		}
	}
	/*
	 * @param listener
	 * @param token
	 * @param filter
	 * @param type
	 */
	public virtual void query(Proxy.Listener listener, Object token, Measure2.Filter filter, Measure2.Type type)
	{
		// Histogram needs bin parameters that this overload lacks, so it is rejected and
		// queryHistogram must be used.
		if (type.Equals(Measure2.Pixel.Histogram))
		{
			throw new java.lang.IllegalStateException("Histogram query parameters are missing." + "Use Measure2.queryHistogram() method for histogram queries.");
		}
		// The two zeros take the place of a parameter block. They match what mark(0) followed at
		// once by kram() would produce: a length slot of 0 and the zero after it.
		new Measure2.Specific(this,Measure2.MEAS2_QUERY).pack(addListener(listener, token)).pack(Measure2.Filter.type(filter, type)).pack(0).pack(0).pack(filter).send();
	}
	/*
	 * Creates an asynchronous Measure2_specific proxy query. The result (a Measure2.Reply) is
	 * delivered via the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * @param listener An unicast listener
	 * @param token Optional user-supplied token
	 * @param filter An exfiltration geometry (or null)
	 * @param type
	 * @param num_bins
	 * @param binstart
	 * @param binwidth
	 */
	public virtual void query(Proxy.Listener listener, Object token, Measure2.Filter filter, Measure2.Type type, int num_bins, double binstart, double binwidth)
	{
		// The type argument is ignored, and this overload always sends a histogram query.
		queryHistogram(listener, token, filter, num_bins, binstart, binwidth);
	}
	/*
	 * Query specific pixel values, by row and column offsets within a Raster.
	 *
	 * @param listener
	 * @param token
	 * @param row
	 * @param col
	 * @param raster
	 */
	public virtual void queryValue(Proxy.Listener listener, Object token, int row, int col, Raster raster)
	{
		// No filter is ever packed here, and the type word is the bare Value code without the
		// filter flag. The raster handle travels inside the parameter block.
		new Measure2.Specific(this,Measure2.MEAS2_QUERY).pack(addListener(listener, token)).pack(Measure2.Pixel.Value.value).mark(0).pack(row).pack(col).pack(raster.handle).kram().send();
	}
	/*
	 * Query raster statistics within a selected area of pixels.
	 *
	 * @param listener
	 * @param token
	 * @param type
	 * @param low
	 * @param high
	 * @param granularity
	 * @see Measure2.Pixel Measure2.Pixel
	 */
	public virtual void queryStatistics(Proxy.Listener listener, Object token, Measure2.Type type, int low, int high, int granularity)
	{
		// A null filter keeps the flag bit clear and appends no pairs.
		queryStatistics(listener, token, null, type, low, high, granularity);
	}
	/*
	 * Query raster statistics within a selected area of pixels.
	 *
	 * @param listener
	 * @param token
	 * @param filter
	 * @param type
	 * @param low
	 * @param high
	 * @param granularity
	 * @see Measure2.Pixel Measure2.Pixel
	 */
	public virtual void queryStatistics(Proxy.Listener listener, Object token, Measure2.Filter filter, Measure2.Type type, int low, int high, int granularity)
	{
		// The filter is packed after kram(), so its pairs are not counted in the block length.
		new Measure2.Specific(this,Measure2.MEAS2_QUERY).pack(addListener(listener, token)).pack(Measure2.Filter.type(filter, type)).mark(0).pack(low).pack(high).pack(granularity).kram().pack(filter).send();
	}
	/*
	 * Creates an asynchronous Measure2_specific proxy query. The result (a Measure2.Reply) is
	 * delivered via the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * @param listener
	 * @param token
	 * @param num
	 * @param start
	 * @param interval
	 */
	public virtual void queryHistogram(Proxy.Listener listener, Object token, int num, double start, double interval)
	{
		// Forwards with a null filter, so the whole input is measured.
		queryHistogram(listener, token, null, num, start, interval);
	}
	/*
	 * Creates an asynchronous Measure2_specific proxy query. The result (a Measure2.Reply) is
	 * delivered via the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * The explicit "num" option may be used to configure the number of bins for the resulting
	 * histogram, enabling the percentile statistics to be more accurately estimated.
	 *
	 * While most globally constrained by floating point limits, and the desired application's
	 * performance/latency, it generally speaking should be at least 8 times larger than the
	 * desired percentile count. 1000 strikes a good balance.
	 *
	 * If the number of bins allocated for the histogram is insufficient to cover the pixel
	 * value range, the Histogram will overflow, and a MeasureOverflow exception be raised to the
	 * handleExcetpion callback.
	 *
	 * @param listener
	 * @param token
	 * @param filter
	 * @param num
	 * @param start
	 * @param interval
	 */
	public virtual void queryHistogram(Proxy.Listener listener, Object token, Measure2.Filter filter, int num, double start, double interval)
	{
		// The block order is num, a zero, interval, then start, with interval before start.
		// HistogramReply reads its header back in the same order: count, a skipped int, interval,
		// start.
		new Measure2.Specific(this,Measure2.MEAS2_QUERY).pack(addListener(listener, token)).pack(Measure2.Filter.type(filter, Measure2.Pixel.Histogram)).mark(0).pack(num).pack(0).pack(interval).pack(start).kram().pack(filter).send();
	}
	
	/*
	 * Creates an asynchronous Measure2_specific proxy query. The result (a Measure2.Reply) is
	 * delivered via the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * @param listener
	 * @param token
	 * @param thickness
	 * @param policy
	 */
	public virtual void queryProfile(Proxy.Listener listener, Object token, float thickness, Interpolation policy)
	{
		// Forwards with a null filter.
		queryProfile(listener, token, null, thickness, policy);
	}
	/*
	 * Creates an asynchronous Measure2_specific proxy query. The result (a Measure2.Reply) is
	 * delivered via the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * @param listener
	 * @param token
	 * @param filter
	 * @param thickness
	 * @param policy
	 */
	public virtual void queryProfile(Proxy.Listener listener, Object token, Measure2.Filter filter, float thickness, Interpolation policy)
	{
		// The type is fixed to Profile, so only the filter can change the type word.
		Measure2.Type type = Measure2.Pixel.Profile;
		// Thickness is packed as a float, and the interpolation policy is sent as its integer
		// value.
		new Measure2.Specific(this,Measure2.MEAS2_QUERY).pack(addListener(listener, token)).pack(Measure2.Filter.type(filter, type)).mark(0).pack(thickness).pack(policy.value).kram().pack(filter).send();
	}
	/*
	 * Creates an asynchronous Measure2_specific proxy query. The result (a Measure2.Reply) is
	 * delivered via the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * @param listener
	 * @param token
	 * @param type
	 * @param val
	 * @param max
	 */
	public virtual void queryLocations(Proxy.Listener listener, Object token, Measure2.Type type, double val, int max)
	{
		// Forwards with a null filter.
		queryLocations(listener, token, null, type, val, max);
	}
	/*
	 * Creates an asynchronous Measure2_specific proxy query. The result (a Measure2.Reply) is
	 * delivered via the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * @param listener
	 * @param token
	 * @param filter
	 * @param type
	 * @param val
	 * @param max
	 */
	public virtual void queryLocations(Proxy.Listener listener, Object token, Measure2.Filter filter, Measure2.Type type, double val, int max)
	{
		// The block holds the threshold value as a double, the maximum count, and a trailing zero.
		new Measure2.Specific(this,Measure2.MEAS2_QUERY).pack(addListener(listener, token)).pack(Measure2.Filter.type(filter, type)).mark(0).pack(val).pack(max).pack(0).kram().pack(filter).send();
	}
	/*
	 * Non-blocking, Biased mean value query on Raster and Geom. The result is delivered
	 * to the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * @param listener
	 * @param token
	 * @param xDiv
	 * @param yDiv
	 * @param bias
	 */
	public virtual void queryBiasedMean(Proxy.Listener listener, Object token, int xDiv, int yDiv, double bias)
	{
		// Forwards with a null filter.
		queryBiasedMean(listener, token, null, xDiv, yDiv, bias);
	}
	/*
	 * Non-blocking, Biased mean value query on Raster and Geom. The result is delivered
	 * to the @Proxy.Listener.handleEvent(Object,ReadBuffer) Proxy.Listener callback.
	 *
	 * @param listener
	 * @param token
	 * @param filter
	 * @param xDiv
	 * @param yDiv
	 * @param bias
	 */
	public virtual void queryBiasedMean(Proxy.Listener listener, Object token, Measure2.Filter filter, int xDiv, int yDiv, double bias)
	{
		// The block holds the two divisors followed by the bias as a double.
		new Measure2.Specific(this,Measure2.MEAS2_QUERY).pack(addListener(listener, token)).pack(Measure2.Filter.type(filter,Measure2.Pixel.BiasedMean)).mark(0).pack(xDiv).pack(yDiv).pack(bias).kram().pack(filter).send();
	}
	/// <summary>
	/// Resolves the stored raster handle back to its proxy and casts it to a raster exporter.
	/// </summary>
	public virtual Topology.RasterExporter getRaster()
	{
		return (Topology.RasterExporter)fromHandle(raster);
	}
	/*
	 * @param raster
	 */
	public virtual void setRaster(Topology.RasterExporter raster)
	{
		// setInput receives the current handle, the new proxy and an input number (1 here, 12 for
		// the shape), and its result replaces the stored handle.
		this.raster = setInput(this.raster, (Proxy)raster, 1);
	}
	/// <summary>
	/// Resolves the stored shape handle back to its proxy and casts it to a geometry exporter.
	/// </summary>
	public virtual Topology.GeometryExporter getShape()
	{
		return (Topology.GeometryExporter)fromHandle(shape);
	}
	/*
	 * @param shape
	 */
	public virtual void setShape(Topology.GeometryExporter shape)
	{
		// Same pattern as setRaster, but with input number 12 and the shape field.
		this.shape = setInput(this.shape, (Proxy)shape, 12);
	}

	/// <summary>
	/// Raster input handle. Zero means none is attached, as destroy tests.
	/// </summary>
	private int raster;

	/// <summary>
	/// Shape input handle, with zero again meaning none.
	/// </summary>
	private int shape;

	/// <summary>
	/// Message type that constructReply accepts.
	/// </summary>
	private const int MEAS2_REPLY = 120;

	/// <summary>
	/// Request type used by every query in this class.
	/// </summary>
	public const int MEAS2_QUERY = 640;

	/// <summary>
	/// An ordered list of (ext, id) pairs that restricts a query. It is serialized by
	/// Specific.pack(Filter).
	/// </summary>
	public class Filter {
		/*
		 * @param geom
		 * @param id
		 */
		public virtual void add(Geometry geom, int id)
		{
			// Adds one pair that uses the geometry's handle as ext.
			add(geom.handle, new int[]{id});
		}
		/*
		 * @param ext
		 * @param ids
		 */
		public virtual void add(int ext, int[] ids)
		{
			// One boxed ext is reused for every pair, and each id gets its own entry after it. An
			// empty ids array adds nothing.
			java.lang.Integer ext_ = new java.lang.Integer(ext);
			for (int i = 0;i < ids.Length;i++)
			{
				list.add(ext_);
				list.add(new java.lang.Integer(ids[i]));
			}
		}
		/*
		 * @param filter
		 * @param type
		 * @return
		 */
		public static int type(Measure2.Filter filter, Measure2.Type type)
		{
			// The flag bit is ORed in only when the filter has entries. For example, Mean (111)
			// with one pair becomes 111 | 0x80000000, which is a negative int.
			return (filter == null || filter.list == null || filter.list.size() == 0) ? type.value : type.value | FILTER_FLAG;
		}

		public Filter()
		{
			// The list starts empty, so type() returns the bare code until add is called.
			list = new java.util.ArrayList();
		}
		public java.util.ArrayList list;

		/// <summary>
		/// unchecked is needed because 0x80000000 is larger than int.MaxValue. The result is the
		/// top bit alone.
		/// </summary>
		private const int FILTER_FLAG = unchecked((int)0x80000000);
	}

	new public class Type : Ordinal 
	{
		/// <summary>
		/// A single registry is shared by Shape and Pixel, because both construct through this
		/// class. Shape codes 1–9 and Pixel codes 101–115 do not overlap, so lookup finds exactly
		/// one instance for a code.
		/// </summary>
		private static java.util.Vector ordinals = new java.util.Vector();
		/*
    	 * @param name
    	 * @param value
    	 */
		public Type(string name, int value): base(name, value, ordinals)
		{
		}
		/*
    	 * @param value
    	 * @return 
    	 */
		public static Type lookup(int value)
		{
			// Reply uses this to turn the received type code into the shared instance that its
			// Equals checks compare against.
			return (Type)Ordinal.lookup(value, ordinals);
		}
		public override Object MemberwiseClone()
		{
			return base.MemberwiseClone();
		}
	}
	public sealed class Shape : Type {
		/// <summary>
		/// Shape measures take codes 1 through 9.
		/// </summary>
		public static readonly Shape Count = new Shape("Count", 1);
		public static readonly Shape Perimeter = new Shape("Perimeter", 2);
		public static readonly Shape Length = new Shape("Length", 3);
		public static readonly Shape Angle = new Shape("Angle", 4);
		public static readonly Shape Extents = new Shape("Extents", 5);
		public static readonly Shape Area = new Shape("Area", 6);
		public static readonly Shape Center = new Shape("Center", 7);
		public static readonly Shape Centroid = new Shape("Centroid", 8);
		public static readonly Shape Moment = new Shape("Moment", 9);
		/*
		 * @param name
		 * @param value
		 */
		private Shape(string name, int value): base(name, value)
		{
		}
	}

	public sealed class Pixel : Type {
		/// <summary>
		/// Pixel measures take codes 101 through 115.
		/// </summary>
		public static readonly Pixel Value = new Pixel("Value", 101);
		public static readonly Pixel Profile = new Pixel("Profile", 102);
		public static readonly Pixel Maxima = new Pixel("Maxima", 103);
		public static readonly Pixel Minima = new Pixel("Minima", 104);
		public static readonly Pixel Location = new Pixel("Location", 105);
		public static readonly Pixel Centroid = new Pixel("Centroid", 106);
		public static readonly Pixel StandardDeviation = new Pixel("StandardDeviation", 107);
		public static readonly Pixel Count = new Pixel("Count", 108);
		public static readonly Pixel Maximum = new Pixel("Maximum", 109);
		public static readonly Pixel Minimum = new Pixel("Minimum", 110);
		public static readonly Pixel Mean = new Pixel("Mean", 111);
		public static readonly Pixel Mode = new Pixel("Mode", 112);
		public static readonly Pixel Median = new Pixel("Median", 113);
		public static readonly Pixel Histogram = new Pixel("Histogram", 114);
		public static readonly Pixel BiasedMean = new Pixel("BiasedMean", 115);
		/*
		 * @param name
		 * @param value
		 */
		private Pixel(string name, int value): base(name, value)
		{
		}
	}

	public class Reply : Proxy.Reply {

		/*
    	 * @param source
    	 * @param message
    	 */
		public Reply(Proxy source, ReadBuffer message): base(source, message)
		{
			// The header is one skipped int, then the status, then the type. A payload follows
			// only on success.
			message.skipInt();
			status = Measure2.Reply.Status.lookup(message.getInt());
			type = Measure2.Type.lookup(message.getInt());
			// Overflow and every other non-success status leave specific null. The overflow case
			// is checked separately but ends the same way.
			if (status.value == Measure2.Reply.Status.HistogramOverflow.value)
			{
				specific = null;
			}
			else if (status.value != Measure2.Reply.Status.Okay.value && status.value != Measure2.Reply.Status.ShapeBounded.value)
			{
				specific = null;
			}
			else
			{
				// Three ints sit between the header and the type-specific payload on success.
				message.skipInt();
				message.skipInt();
				message.skipInt();
				// The dispatch is keyed by type alone. Shape.Count and Pixel.Count share
				// CountReply, and Shape.Centroid and Pixel.Centroid share CoordinateReply.
				if (type.Equals(Measure2.Pixel.Histogram))
				{
					specific = new Measure2.Reply.HistogramReply(message);
				}
				else if (type.Equals(Measure2.Pixel.Maxima) || type.Equals(Measure2.Pixel.Minima) || type.Equals(Measure2.Pixel.Location))
				{
					specific = new Measure2.Reply.LocationReply(this, message);
				}
				else if (type.Equals(Measure2.Shape.Extents))
				{
					specific = new Measure2.Reply.ExtentsReply(this, message);
				}
				else if (type.Equals(Measure2.Shape.Center) || type.Equals(Measure2.Shape.Centroid) || type.Equals(Measure2.Pixel.Centroid))
				{
					specific = new Measure2.Reply.CoordinateReply(this, message);
				}
				else if (type.Equals(Measure2.Shape.Perimeter) || type.Equals(Measure2.Shape.Length) || type.Equals(Measure2.Shape.Angle) || type.Equals(Measure2.Shape.Area) || type.Equals(Measure2.Shape.Moment) || type.Equals(Measure2.Pixel.Value) || type.Equals(Measure2.Pixel.BiasedMean) || type.Equals(Measure2.Pixel.Maximum) || type.Equals(Measure2.Pixel.Minimum) || type.Equals(Measure2.Pixel.Mean) || type.Equals(Measure2.Pixel.Mode) || type.Equals(Measure2.Pixel.Median) || type.Equals(Measure2.Pixel.StandardDeviation))
				{
					specific = new Measure2.Reply.StatisticReply(this, message);
				}
				else if (type.Equals(Measure2.Pixel.Profile))
				{
					specific = new Measure2.Reply.ProfileReply(this, message);
				}
				else if (type.Equals(Measure2.Shape.Count) || type.Equals(Measure2.Pixel.Count))
				{
					specific = new Measure2.Reply.CountReply(this, message);
				}
				else
				{
					// A successful reply whose type matches no branch makes the constructor throw,
					// so no Reply object is produced.
					throw new java.lang.IllegalStateException("unknown reply type");
				}
			}
		}

		public class CountReply {
			public readonly int value;
			/*
    		 * @param source
    		 * @param message
    		 */
			public CountReply(Measure2.Reply source, ReadBuffer message)
			{
				// The payload is a single int.
				value = message.getInt();
			}
		}

		public class CoordinateReply {
			public readonly Coordinate coordinate;
			/*
    		 * @param source
    		 * @param message
    		 */
			public CoordinateReply(Measure2.Reply source, ReadBuffer message)
			{
				// The payload is one coordinate in the layout that Coordinate.unpack reads.
				coordinate = Coordinate.unpack(message);
			}
		}

		public class ExtentsReply {
			public readonly Extents extents;
			/*
    		 * @param source
    		 * @param message
    		 */
			public ExtentsReply(Measure2.Reply source, ReadBuffer message)
			{
				// Two coordinates are read in arrival order, and the first becomes the first
				// Extents argument.
				extents = new Extents(Coordinate.unpack(message).toVector(), Coordinate.unpack(message).toVector());
			}
		}

		public class HistogramReply {
			/*
    		 * @param pixStart
    		 * @param pixInterval
    		 * @param binsCount
    		 */
			public HistogramReply(double pixStart, double pixInterval, int binsCount)
			{
				// Builds an empty histogram with zeroed bins, without reading any message.
				this.pixStart = pixStart;
				this.pixInterval = pixInterval;
				int tmp1 = binsCount;
				if (tmp1 < 0)
				{
					throw new java.lang.NegativeArraySizeException();
				}
				hists = new int[tmp1];
			}

			/*
    		 * @param message
    		 */
			public HistogramReply(ReadBuffer message)
			{
				// The layout is the bin count, a skipped int, interval, start, and then one int
				// per bin.
				int len = message.getInt();
				message.skipInt();
				pixInterval = message.getDouble();
				pixStart = message.getDouble();
				int tmp1 = len;
				if (tmp1 < 0)
				{
					throw new java.lang.NegativeArraySizeException();
				}
				// A count of zero gives an empty array. A negative count throws before anything is
				// allocated.
				hists = new int[tmp1];
				for (int i = 0;i < len;i++)
				{
					hists[i] = message.getInt();
				}
			}
			public readonly double pixInterval;
			public readonly double pixStart;
			public readonly int[] hists;
		}

		public class LocationReply {
			public readonly double location;
			public readonly Vector[] point;
			private readonly int raster_handle;
			/*
    		 * @param connection
    		 * @return
    		 */
			public Proxy getRaster(Connection connection)
			{
				// The raster handle is resolved only on request, through the connection passed in.
				return connection.getProxyInstance(raster_handle);
			}
			/*
    		 * @param source
    		 * @param message
    		 */
			public LocationReply(Measure2.Reply source, ReadBuffer message)
			{
				// The layout is a double, a raster handle, a point count, and then two shorts per
				// point, widened to doubles in the order read.
				location = message.getDouble();
				raster_handle = message.getInt();
				int len = message.getInt();
				int tmp1 = len;
				if (tmp1 < 0)
				{
					throw new java.lang.NegativeArraySizeException();
				}
				point = new Vector[tmp1];
				for (int i = 0;i < len;i++)
				{
					point[i] = new Vector((double)message.getShort(), (double)message.getShort());
				}
			}
		}

		public class ProfileReply {
			public readonly float scalar;
			public readonly int bits;
			public readonly bool signed;
			public readonly int count;
			public readonly Object profile;
			/*
    		 * @param source
    		 * @param message
    		 */
			public ProfileReply(Measure2.Reply source, ReadBuffer message)
			{
				// The header is scale, bit depth, signedness and count. count is a byte count:
				// 12-bit data with count 10 gives 5 samples, and 32-bit data with count 40 gives
				// 10.
				scalar = message.getFloat();
				bits = message.getInt();
				signed = (message.getInt() != 0);
				count = message.getInt();
				// Depths of up to 8 bits use one byte per sample, so count is the sample count
				// here.
				if (bits < 9)
				{
					int[] bs;
					int tmp1 = count;
					if (tmp1 < 0)
					{
						throw new java.lang.NegativeArraySizeException();
					}
					profile = bs = new int[tmp1];
					for (int i = 0;i < bs.Length;i++)
					{
						// Masking keeps the low eight bits, so each sample lands in 0–255.
						bs[i] = 0xff & message.getByte();
					}
				}
				else if (bits < 17)
				{
					int[] ss;
					int tmp2 = count / 2;
					if (tmp2 < 0)
					{
						throw new java.lang.NegativeArraySizeException();
					}
					ss = new int[tmp2];
					if (signed)
					{
						for (int i = 0;i < ss.Length;i++)
						{
							// Signed 16-bit samples keep their sign.
							ss[i] = message.getShort();
						}
					}
					else
					{
						for (int i = 0;i < ss.Length;i++)
						{
							// Unsigned 16-bit samples are masked, so a short of -1 becomes 65535.
							ss[i] = 0xffff & message.getShort();
						}
					}
					profile = ss;
				}
				else if (scalar == 1f)
				{
					int tmp3 = count / 4;
					if (tmp3 < 0)
					{
						throw new java.lang.NegativeArraySizeException();
					}
					int[] _s_ = new int[tmp3];
					profile = _s_;
					for (int i = 0;i < _s_.Length;i++)
					{
						_s_[i] = (int)message.getInt();
					}
				}
				else
				{
					int tmp4 = count / 4;
					if (tmp4 < 0)
					{
						throw new java.lang.NegativeArraySizeException();
					}
					float[] _d_ = new float[tmp4];
					profile = _d_;
					for (int i = 0;i < _d_.Length;i++)
					{
						_d_[i] = message.getFloat();
					}
				}
			}
		}

		public class StatisticReply {
			public readonly double value;
			/*
    		 * @param source
    		 * @param message
    		 */
			public StatisticReply(Measure2.Reply source, ReadBuffer message)
			{
				// The payload is a single double.
				value = message.getDouble();
			}
		}

		/// <summary>
		/// Status is assigned once by the constructor.
		/// </summary>
		public Status status;
		/// <summary>
		/// Holds one of the nested reply classes chosen by type, or null on any non-success status.
		/// </summary>
		public Object specific;
		public readonly Type type;

		public sealed class Status : Ordinal 
		{
			/// <summary>
			/// The status registry is kept apart from the Type registry, so status codes and type
			/// codes are resolved independently.
			/// </summary>
			private static readonly java.util.Vector ordinals = new java.util.Vector();
			/*
			* @param name
			*/
			private Status(string name): base(name, ordinals)
			{
			}
			public static readonly Status Okay = new Status("Okay");
			public static readonly Status BadMalloc = new Status("BadMalloc");
			public static readonly Status BadParameter = new Status("BadParameter");
			public static readonly Status BadType = new Status("BadType");
			public static readonly Status BadConnection = new Status("BadConnection");
			public static readonly Status BadShape = new Status("BadShape");
			public static readonly Status BadRaster = new Status("BadRaster");
			public static readonly Status SpaceMismatch = new Status("SpaceMismatch");
			public static readonly Status ShapeBounded = new Status("ShapeBounded");
			public static readonly Status ShapeOutOfBounds = new Status("ShapeOutOfBounds");
			public static readonly Status Failure = new Status("Failure");
			public static readonly Status HistogramOverflow = new Status("HistogramOverflow");
			
			/*
			* @param value
			* @return Status
			*/
			public static Status lookup(int value)
			{
				// Resolves a received status code against this registry only.
				return (Status)Ordinal.lookup(value, ordinals);
			}
			public override Object MemberwiseClone()
			{
				return base.MemberwiseClone();
			}
		}
	}
}
}
