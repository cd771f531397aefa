/*
 * Client-side proxy for a remote reformat node that resamples a slice stack, or a cut surface,
 * into a raster image. Each parameter setter stores the new value in a local field and then sends
 * one Specific message to the server. The message carries the parameter's RF_ code and the packed
 * value. Each getter returns only that cached field and never queries the server. Incoming server
 * messages enter through constructEvent and constructError, which turn them into typed events or
 * warnings. A size-changed event also overwrites the cached output size. The two inputs are linked
 * through Proxy.setInput, and listeners are keyed by the same PRE_ message types that
 * constructEvent switches on.
 */
namespace lornevia.toolkit.imaging
{
	using System;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	using java.awt;
	using java.util;
	using Vector = java.util.Vector;

	using lornevia.toolkit.utility;   // ordinals


	[JavaInterfaces("1;lornevia/toolkit/imaging/Topology+RasterExporter;")]
	sealed public class Reformat : Proxy, Topology.RasterExporter
	{
		#region Parameters

		/// <summary>
		/// Each RF_ constant is the type code given to Specific to name a remote parameter, and the
		/// field under it caches the last value sent; deltaPriority starts at 0 and is sent only
		/// when setDeltaPriority is called.
		/// </summary>
		const int RF_DELTA_PRIORITY = 690;
			private int deltaPriority = 0x0;

		/// <summary>
		/// Stored as a double but packed as a float by setInteractivity, so getInteractivity can
		/// return more precision than the server received.
		/// </summary>
		const int RF_INTERACTIVE = 691;
			[JavaFlags(0)]
			public double interactivity = 1.0;

		const int RF_INTERP = 692;
			[JavaFlags(0)]
			public InterpolationPolicy interp = InterpolationPolicy.Trilinear;

		/// <summary>
		/// setSize replaces this object, and size-changed events overwrite its width and height in
		/// place.
		/// </summary>
		const int RF_SIZE = 693;
			[JavaFlags(0)]
			public Dimension sz = new Dimension(256, 256);

		const int RF_SET_XFORM = 696;
			[JavaFlags(0)]
			public TransformPolicy     xform  = TransformPolicy.CutSurface;

		const int RF_SET_ORIENT = 698;
			[JavaFlags(0)]
			public OrientationPolicy   orient = OrientationPolicy.SliceStack;

		const int RF_SET_BG = 2100;
			[JavaFlags(0)]
			public int  background = 0;

		const int RF_SET_RENDER = 2103;
			[JavaFlags(0)]
			public RenderPolicy render = RenderPolicy.Average;


		/** An enumerated type representing transform policies.
		 * @see Reformat#getXform
		 */
		[JavaFlags(57)]
		sealed public class TransformPolicy :  Ordinal
		{
		    /** The cutsurface transform bit. */
			public static readonly TransformPolicy CutSurface = new TransformPolicy("cutSurface", 1);

		    /** The slicestack transform bit. */
			public static readonly TransformPolicy SliceStack = new TransformPolicy("sliceStack", 2);

		    /// <summary>
		    /// The constructor is private, so CutSurface (1) and SliceStack (2) are the only
		    /// instances; setXform sends the instance's GetHashCode as the wire value.
		    /// </summary>
		    private TransformPolicy(String name, int value) : base(name, value)
			{
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public override Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}


		[JavaFlags(57)]
		sealed public class OrientationPolicy : Ordinal
		{
		    /** slicestack orientation bit. */
			public static readonly OrientationPolicy SliceStack = new OrientationPolicy("sliceStack", 1);

		    /** patient orientation bit. */
			public static readonly OrientationPolicy Patient = new OrientationPolicy("patient", 4);

		    /// <summary>
		    /// Private constructor; SliceStack (1) and Patient (4) are the only instances.
		    /// </summary>
		    private OrientationPolicy(String name, int value) : base(name, value)
			{
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public override Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}



		/** An enumerated type representing texturing interpolation policies.
		 * @see Reformat#setInterpolation
		 * @see Reformat#getInterpolation
		 */
		[JavaFlags(57)]
		sealed public class InterpolationPolicy : HashOrdinal
		{
			/// <summary>
			/// Registry handed to the base constructor so lookup can find policies by value; it is
			/// declared above the static instances because C# runs static initializers in textual
			/// order, so it is already non-null when their constructors receive it.
			/// </summary>
			private static Vector	ordinals = new Vector(4);

			/** Nearest To Voxel, Nearest To Voxel. */
			public static readonly InterpolationPolicy NearestNeighbor = new InterpolationPolicy("nn", 0);
			/** Nearest To Voxel, Linear Interpolation Inbetween. */
			public static readonly InterpolationPolicy NearestNeighborLinear = new InterpolationPolicy("nn+l", 1);
			/** Linear Interpolation, Linear Interpolation. */
			public static readonly InterpolationPolicy Trilinear = new InterpolationPolicy("l+l+l", 2);
			/** Linear Interpolation, Cubic Interpolation Inbetween. */
			public static readonly InterpolationPolicy LinearCubic = new InterpolationPolicy("l+c", 3);

			private InterpolationPolicy(String name, int value) : base(name, value, ordinals)
			{
			}

			/// <summary>
			/// Maps a wire value back to a policy, for example when FinishEvent decodes a message.
			/// </summary>
			public static InterpolationPolicy lookup(int value)
			{
				Object obj = HashOrdinal.seek((int) value, ordinals);
				// A value not found in the registry yields a new policy named after its decimal
				// text, e.g. lookup(7) returns one named "7" with value 7, so callers never
				// receive null here.
				return (obj is InterpolationPolicy)? (InterpolationPolicy) obj: new InterpolationPolicy(StringImpl.valueOf(value), value);
			}
		}




		/** An enumerated type representing render policies.
		 * @see Reformat#setRender
		 * @see Reformat#getRender
		 */
		[JavaFlags(57)]
		sealed public class RenderPolicy : Ordinal
		{
			/** Average intensity. */
			public static readonly RenderPolicy Average = new RenderPolicy("average", 0);
			/** Minimum intensity projection. */
			public static readonly RenderPolicy MinIP = new RenderPolicy("minIP", 1);
			/** Maximum intensity projection. */
			public static readonly RenderPolicy MaxIP = new RenderPolicy("maxIP", 2);

			private RenderPolicy(String name, int value) : base(name, value)
			{
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public override Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}




		// resample finishing messages
		const int PRE_RF_FINISH = 48;

		[JavaFlags(57)]
		sealed public class FinishEvent : Proxy.Event
		{
			public readonly InterpolationPolicy interp;

			[JavaFlags(0)]
			public FinishEvent(Proxy source, ReadBuffer message) : base(source, message)
			{
				// After the base Event constructor has taken its part of the message, the next int
				// is the interpolation policy the server finished with.
				interp = InterpolationPolicy.lookup(message.getInt());
			}
		}




		// size changed message
		const int PRE_RF_SIZE=294;

		[JavaFlags(57)]
		sealed public class SizeChangedEvent : Proxy.Event
		{
		    /// <summary>
		    /// Starts at 256x256, and the constructor then overwrites both fields from the message.
		    /// </summary>
		    private Dimension sz = new Dimension(256, 256);

			[JavaFlags(0)]
			public SizeChangedEvent(Proxy source, ReadBuffer message) : base(source, message)
			{
				// Width is read before height; swapping these two reads would transpose the size
				// that constructEvent copies into the cached size.
				sz.width = message.getInt();
				sz.height = message.getInt();
			}

			public int getWidth()
			{
				return sz.width;
			}

			public int getHeight()
			{
				return sz.height;
			}
		}




		// pixel change informs
		const int PRE_RFPIXCHANGE = 297;

		[JavaFlags(57)]
		sealed public class PixelFormatEvent : Proxy.Event
		{
			[JavaFlags(57)]
			sealed public class Format : Ordinal
			{
				/// <summary>
				/// Declared above the constants so it exists when their constructors pass it to the
				/// base class.
				/// </summary>
				private static Vector ordinals = new Vector();
				public static readonly Format Grey = new Format("grey", 0);
				public static readonly Format TrueColor = new Format("trueColor", 1);
				public static readonly Format GreyScalar = new Format("greyScalar", 3);
				public static readonly Format GreySigned = new Format("greySigned", 5);

				private Format(String name, int value) : base(name, value, ordinals)
				{
				}

				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[JavaFlags(4227077)]
				public override Object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
			}


			/** A representation of the output pixel format. */
			[JavaFlags(0)]
			public Format format = Format.Grey;

			/** in bits-per-pixel. */
			[JavaFlags(0)]
			public int bits_per_pixel;

			/** The number of bits between a pixel's end and start. */
			[JavaFlags(0)]
			public int bits_skip;
			[JavaFlags(0)]
			public float scalar;


			[JavaFlags(0)]
			public PixelFormatEvent(Proxy source, ReadBuffer mess) : base(source, mess)
			{
				// The four fields are read in a fixed order: format code, bits per pixel, bits
				// skipped and the float scalar.
				int c = mess.getInt();
				bits_per_pixel = mess.getInt();
				bits_skip = mess.getInt();
				scalar = mess.getFloat();

				// Codes 1, 3 and 5 select a specific format, and any other code (0, or e.g. 2)
				// falls back to Grey.
				if (c == 1)
				{
					format = Format.TrueColor;
				}
				else if (c == 3)
					format = Format.GreyScalar;
				else if (c == 5)
					format = Format.GreySigned;
				else
					format = Format.Grey;
			}


			public Format getFormat()
			{
				return format;
			}


			public int getBitsPerPixel()
			{
				return bits_per_pixel;
			}


			public int getBitsSkipped()
			{
				return bits_skip;
			}


			public float getScalar()
			{
				return scalar;
			}
		}



		/** Common error behavior. */
		[JavaFlags(41)]
		public class BaseError : Proxy.BaseError
		{
			/// <summary>
			/// Reformat error majors lie just above the PR_ERR_RF base of 2100; constructError and
			/// DegenerateStackWarning.specific both switch on these three values.
			/// </summary>
			private const int PR_ERR_RF = 2100;
			public const int BadStackCoordinates = 2101;
			public const int BadSliceSizes = 2102;
			public const int BadSliceOverlap = 2103;

			[JavaFlags(0)]
			public BaseError(Reformat owner, ReadBuffer message) : base(owner, message)
			{
			}
		}


		/** Warning class for degenerate stack geometry. */

		[JavaFlags(41)]
		public class DegenerateStackWarning : Reformat.BaseError
		{
			[JavaFlags(0)]
			public DegenerateStackWarning(Reformat owner, ReadBuffer message) : base(owner, message)
			{
			}

			/**
			 * @java.lang.Override
			 */
			[JavaFlags(4)]
			public override String specific()
			{
				// Picks a hint from the major code; any other major keeps the generic text from
				// Proxy.BaseError.
				int major = getMajor();
				String spec;
				switch (major)
				{
					case Reformat.BaseError.BadStackCoordinates:
						spec = "... degenerate stack geometry; possibly too few slices";
						break;
					case Reformat.BaseError.BadSliceSizes:
						spec = "... degenerate stack geometry; possible dimensions too small";
						break;
					case Reformat.BaseError.BadSliceOverlap:
						spec = "... degenerate stack geometry; overlapping slices";
						break;
					default:
						spec = base.specific();
						break;
				}
				return spec;
			}
		}


		#endregion

		#region Overrides
		/// <summary>
		/// Maps a server message type to its event, and returns null for any type this proxy does
		/// not handle.
		/// </summary>
		[JavaFlags(4)]
		public override Event constructEvent(int type, ReadBuffer message)
		{
			Event e;
			switch (type)
			{
				// switches make this prettier and more efficient
				case Reformat.PRE_RF_SIZE:
					SizeChangedEvent se = new SizeChangedEvent(this, message);

					// Writes into the cached Dimension rather than replacing it; if the caller
					// passed that object to setSize, the caller's own Dimension changes too.
					sz.width = se.getWidth();
					sz.height = se.getHeight();
					e = se;
					break;

				case Reformat.PRE_RF_FINISH:
					e = new FinishEvent(this, message);
					break;

				case Reformat.PRE_RFPIXCHANGE:
					e = new PixelFormatEvent(this, message);
					break;

				default:
					e = null;
					break;
			}

			return e;
		}


		/// <summary>
		/// The three degenerate-stack majors become DegenerateStackWarning, and every other major
		/// goes to Proxy.constructError.
		/// </summary>
		[JavaFlags(4)]
		public override Error constructError(int major, int minor, ReadBuffer message)
		{
			Error e;
			switch (major)
			{
				case Reformat.BaseError.BadStackCoordinates:
				case Reformat.BaseError.BadSliceSizes:
				case Reformat.BaseError.BadSliceOverlap:
					e = new DegenerateStackWarning(this, message);
					break;

				default:
					e = base.constructError(major, minor, message);
					break;
			}

			return e;
		}
		#endregion

		#region Accessors

		#region Basic Paramter Accessors
		/// <summary>
		/// Wraps a Proxy.Specific built from owner.me() and a parameter code; the pack calls return
		/// this so values can be chained, and send goes last. Setters build a new instance for each
		/// change.
		/// </summary>
		[JavaFlags(34)]
		[InnerAttribute]
		private class Specific
		{
			private readonly Proxy.Specific inner;

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			Reformat outer;

			public Specific(Reformat owner, int type)
			{
				outer = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
				inner = new Proxy.Specific(owner.me(), type);
			}


			public virtual void send()
			{
				inner.send();
			}




			public virtual Specific pack(int value)
			{
				inner.pack(value);
				return this;
			}




			public virtual Specific pack(float value)
			{
				inner.pack(value);
				return this;
			}


			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}


			/**
			 * @java.lang.Override
			 */
			[JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}




		/** Remote deltaPriority (default 0). */
		public int setDeltaPriority(int deltaPriority)
		{
			this.deltaPriority = deltaPriority;

			// The field is assigned before sending, so the cache holds the new value even if send
			// fails.
			new Reformat.Specific(this, RF_DELTA_PRIORITY).pack((int) this.deltaPriority).send();

			return deltaPriority;
		}


		public int getDeltaPriority()
		{
			return deltaPriority;
		}




		/** Remote interactivity property (default 1.0). */
		public double setInteractivity(double interactivity)
		{
			this.interactivity = interactivity;
			new Reformat.Specific(this, RF_INTERACTIVE).pack((float) this.interactivity).send();
			return this.interactivity;
		}


		public double getInteractivity()
		{
			return interactivity;
		}




		/** Remote interpolation policy (default Trilinear). */
		public InterpolationPolicy setInterpolation(InterpolationPolicy interp)
		{
			this.interp = interp;
			// The policy is encoded as its GetHashCode; a null interp is stored first and then
			// throws here, so the cache changes but nothing is sent.
			new Reformat.Specific(this, RF_INTERP).pack((int) this.interp.GetHashCode()).send();
			return interp;
		}


		public InterpolationPolicy getInterpolation()
		{
			return interp;
		}




		/** Remote output image size (default 256x256). */
		public Dimension setSize(Dimension sz)
		{
			// Height is checked before width, and both checks run before any state changes; for
			// example, a 0 by 256 Dimension throws "Width should be positive." and leaves the
			// cached size unchanged.
			if (sz.height <= 0)
			{
				throw new java.lang.IllegalArgumentException("Height should be positive.");
			}
			if (sz.width <= 0)
			{
				throw new java.lang.IllegalArgumentException("Width should be positive.");
			}

			// Keeps the caller's object by reference, not a copy, so later size events change it.
			this.sz = sz;
			// Packs width and then height as two ints after the RF_SIZE code.
			new Reformat.Specific(this, RF_SIZE).pack((int) this.sz.width).pack((int) this.sz.height).send();
			return this.sz;
		}


		public Dimension getSize()
		{
			// Returns the live cached object, which size-changed events can change later.
			return sz;
		}




		/** Remote rendering transform (default cut surface). */
		private TransformPolicy setXform(TransformPolicy xform)
		{
			this.xform = xform;
			new Reformat.Specific(this, RF_SET_XFORM).pack((int) this.xform.GetHashCode()).send();
			return this.xform;
		}

		public TransformPolicy getXform()
		{
			return xform;
		}




		/** Remote orientation policy (default slicestack). */
		public OrientationPolicy setOrientation(OrientationPolicy orient)
		{
			this.orient = orient;
			new Reformat.Specific(this, RF_SET_ORIENT).pack((int) this.orient.GetHashCode()).send();
			return orient;
		}

		public OrientationPolicy getOrientation()
		{
			return orient;
		}




		/** Remote background color (default 0). */
		public int setBackground(int background)
		{
			this.background = background;
			new Reformat.Specific(this, RF_SET_BG).pack((int) this.background).send();
			return background;
		}


		public int getBackground()
		{
			return background;
		}




		/** Remote render mode (default average). */
		public RenderPolicy setRender(RenderPolicy render)
		{
			this.render = render;
			new Reformat.Specific(this, RF_SET_RENDER).pack((int) this.render.GetHashCode()).send();
			return this.render;
		}


		public RenderPolicy getRender()
		{
			return render;
		}

		#endregion Basic Paramter Accessors

		#region Events

		public void addFinishListener(Proxy.Listener listener)
		{
			// Listeners are keyed by the same message-type constants that constructEvent switches
			// on.
			addEventListener(Reformat.PRE_RF_FINISH, listener);
		}


		public void removeFinishListener(Proxy.Listener listener)
		{
			removeEventListener(Reformat.PRE_RF_FINISH, listener);
		}


		public void addSizeChangedListener(Proxy.Listener listener)
		{
			addEventListener(Reformat.PRE_RF_SIZE, listener);
		}


		public void removeSizeChangedListener(Proxy.Listener listener)
		{
			removeEventListener(Reformat.PRE_RF_SIZE, listener);
		}


		public void addPixelFormatListener(Proxy.Listener listener)
		{
			addEventListener(Reformat.PRE_RFPIXCHANGE, listener);
		}


		public void removePixelFormatListener(Proxy.Listener listener)
		{
			removeEventListener(Reformat.PRE_RFPIXCHANGE, listener);
		}

		#endregion Events

		#region Connection I/0 Nodes
		private Topology.StackExporter slicestack = null;

		/** Sets the stackfile slicestack. */
		public void setSlicestack(Topology.StackExporter input)
		{
			// setInput gets the old input, the new input and input slot 14, and its return value
			// becomes the stored slicestack.
			slicestack = (Topology.StackExporter) base.setInput((Proxy) slicestack, (Proxy) input, 14);
		}


		/** Returns a reference to the current stackfile slicestack if any. */
		public Topology.StackExporter getSlicestack() 
		{
			return slicestack;
		}




		private Topology.CutSurfaceExporter cutSurface = null;

		/** Sets the cutsurface input. */
		public void setCutSurface(Topology.CutSurfaceExporter input)
		{
			// Same linking as setSlicestack, but on input slot 13.
			cutSurface = (Topology.CutSurfaceExporter) base.setInput((Proxy) cutSurface, (Proxy) input, 13);
		}


		/** Returns a reference to the current cutsurface input if any. */
		public Topology.CutSurfaceExporter getCutSurface() 
		{
			return cutSurface;
		}

		#endregion Connection I/0 Nodes
		#endregion Accessors

		#region Static Methods

		/// <summary>
		/// Factory that requires an ImagingConnection, while the constructor accepts any
		/// Connection.
		/// </summary>
		public static Reformat newInstance(ImagingConnection connection)
		{
			return new Reformat(connection);
		}

		#endregion

		#region Constructors


		/// <summary>
		/// Passes the connection and the fixed type code 125 to Proxy.
		/// </summary>
		[JavaFlags(0)]
		public Reformat(Connection connection) : base(connection, 125)
		{
		}

		#endregion

	}
}
