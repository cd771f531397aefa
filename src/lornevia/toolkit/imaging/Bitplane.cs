/*
 * Client-side proxy for a server bitplane that combines a source input and a modifier input under
 * an operation and an incremental mode. Setters cache state locally and send Specific requests.
 * loadBitmap, loadSegmentMap, loadContourMap and clear all send the same load request code, each
 * with a different encoding. export sends a get request carrying a listener id and a Format, and
 * replies with code BP_REPLY are decoded by ExportReply. constructEvent, constructReply and
 * constructError turn incoming codes into the nested event, reply and error types. The Ordinal
 * enumerations OperationType, Mode and Format supply the values these messages carry.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.awt;
using lornevia.toolkit.utility;
using lornevia.util;
namespace lornevia.toolkit.imaging
{
	
	[JavaInterfaces("1;lornevia/toolkit/imaging/Topology+BinaryExporter;")]
	public partial class Bitplane:Proxy, Topology.BinaryExporter
	{
		
		/// <summary>
		/// Event codes that constructEvent switches on and that the add and remove listener methods
		/// use as keys.
		/// </summary>
		private const int PRE_BP_INPUT = 65;
		private const int PRE_BP_OP = 66;
		private const int PRE_BP_FINISH = 67;
		
		[JavaFlags(4)]
		public OperationType bpop;
		
		[JavaFlags(4)]
		public Bitplane.Mode mode;
		
		/// <summary>
		/// Request codes for sending the operation and mode together, and for labelling an input as
		/// source or modifier.
		/// </summary>
		private const int BP_SET_OP = 772;
		private const int BP_CN_LABEL = 774;
		/// <summary>
		/// Current inputs. setInput compares against these to avoid resending an unchanged input.
		/// </summary>
		private Topology.BinaryExporter source;
		private Topology.BinaryExporter modifier;
		
		private const int BP_DELTA_PRIORITY = 776;
		
		private int delta;
		
		private const int szCARD32 = 4;
		
		public static Bitplane newInstance(ImagingConnection connection)
		{
			return new Bitplane(connection);
		}
		
		[JavaFlags(4)]
		public Bitplane(Connection connection):base(connection, 128)
		{
			// Defaults are the Copy operation, Static mode, no inputs and delta 0. They stay local
			// until a setter sends them.
			bpop = Bitplane.OperationType.Copy;
			mode = Bitplane.Mode.Static;
			source = null;
			modifier = null;
			delta = 0;
			ZERO = new Point(0, 0);
		}
		
		[JavaFlags(4)]
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			Proxy.Event evt;
			switch (type)
			{
				
				case PRE_BP_INPUT: 
					evt = new Bitplane.InputEvent(this, message);
					break;
				
				case PRE_BP_OP: 
					evt = new Bitplane.OperationEvent(this, message);
					break;
				
				case PRE_BP_FINISH: 
					evt = new Bitplane.FinishEvent(this, message);
					break;
				
				// Unknown event codes yield null.
				default: 
					evt = null;
					break;
				
			}
			return evt;
		}
		
		private const int BP_REPLY = 210;
		
		[JavaFlags(4)]
		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			Proxy.Reply reply;
			// Only BP_REPLY is recognized; any other reply code yields null.
			switch (type)
			{
				
				case BP_REPLY: 
					reply = new Bitplane.ExportReply(this, message);
					break;
				
				default: 
					reply = null;
					break;
				
			}
			return reply;
		}
		
		public virtual void  addInputListener(Proxy.Listener listener)
		{
			addEventListener(Bitplane.PRE_BP_INPUT, listener);
		}
		
		public virtual void  removeInputListener(Proxy.Listener listener)
		{
			removeEventListener(Bitplane.PRE_BP_INPUT, listener);
		}
		
		public virtual void  addOperationListener(Proxy.Listener listener)
		{
			addEventListener(Bitplane.PRE_BP_OP, listener);
		}
		
		public virtual void  removeOperationListener(Proxy.Listener listener)
		{
			removeEventListener(Bitplane.PRE_BP_OP, listener);
		}
		
		public virtual void  addFinishListener(Proxy.Listener listener)
		{
			addEventListener(Bitplane.PRE_BP_FINISH, listener);
		}
		
		public virtual void  removeFinishListener(Proxy.Listener listener)
		{
			removeEventListener(Bitplane.PRE_BP_FINISH, listener);
		}
		
		private void  setOpMode()
		{
			// Operation and mode travel in one request, so changing either one resends both
			// current values.
			new Bitplane.Specific(this, Bitplane.BP_SET_OP).pack(bpop.value).pack(mode.value).send();
		}
		
		public virtual void  setOperation(Bitplane.OperationType operation)
		{
			bpop = operation;
			setOpMode();
		}
		
		public virtual Bitplane.OperationType getOperation()
		{
			return bpop;
		}
		
		public virtual void  setIncrementalMode(Bitplane.Mode mode)
		{
			this.mode = mode;
			setOpMode();
		}
		
		public virtual Bitplane.Mode getIncrementalMode()
		{
			return mode;
		}
		
		private Topology.BinaryExporter setInput(Topology.BinaryExporter val, bool isSource)
		{
			// Selects the slot being replaced: source when isSource is true, modifier otherwise.
			Topology.BinaryExporter tmp = (isSource ? source : modifier);
			Topology.BinaryExporter returnval;
			// Reference comparison, so passing the object already set sends nothing.
			if ((System.Object) val == (System.Object) tmp)
			{
				returnval = val;
			}
			else
			{
				// The old and new proxies go to the base setInput even when val is null, which is
				// how an input is cleared.
				setInput((Proxy) tmp, (Proxy) val, 17);
				if (val != null)
				{
					// Only a non-null input is labelled, with its handle and 1 for source or 0 for
					// modifier.
					new Bitplane.Specific(this, Bitplane.BP_CN_LABEL).pack(((Proxy) val).handle).pack(isSource?1:0).send();
				}
				// The caller stores this return value into source or modifier.
				returnval = val;
			}
			return returnval;
		}
		
		public virtual void  setSource(Topology.BinaryExporter value)
		{
			source = setInput(value, true);
		}
		
		public virtual Topology.BinaryExporter getSource()
		{
			return source;
		}
		
		public virtual void  setModifier(Topology.BinaryExporter value)
		{
			modifier = setInput(value, false);
		}
		
		public virtual Topology.BinaryExporter getModifier()
		{
			return modifier;
		}
		
		public virtual void  setDeltaPriority(int value)
		{
			delta = value;
			new Bitplane.Specific(this, Bitplane.BP_DELTA_PRIORITY).pack(delta).send();
		}
		
		public virtual int getDeltaPriority()
		{
			return delta;
		}
		
		private const int BP_LOAD = 770;
		private const int sz_bpLoad = 24;
		
		/// <summary>
		/// Origin used by the single-argument loadContourMap.
		/// </summary>
		private readonly Point ZERO;
		
		public virtual void  loadBitmap(Rectangle rect, sbyte[] bits)
		{
			// A rectangle with zero or negative width or height sends nothing.
			if (rect.width <= 0 || rect.height <= 0)
				return ;
			
			Bitplane.PackedMap map = new Bitplane.PackedMap(rect, bits, false);
			// An empty PackedMap also returns without building a request.
			if (map.isEmpty())
				return ;
			
			Bitplane.Specific request = new Bitplane.Specific(this, Bitplane.BP_LOAD);
			// The packed form is used only if the buffer has room for the 24-byte header plus the
			// whole bits array. For example, 1000 bytes of bits need 1024 available; with less
			// room, a SegmentMap encoding of the same rectangle is packed instead.
			if (request.available() >= Bitplane.sz_bpLoad + bits.Length)
				map.pack(request);
			else
				new Bitplane.SegmentMap(rect, bits).pack(request);
			// A negative available() means the chosen encoding overflowed the message, and its
			// magnitude is reported. An available() of -12 reports 12 bytes.
			if (request.available() < 0)
				throw new java.lang.IllegalArgumentException("bitmap encoding exceeds message capacity by " + - request.available() + " bytes.");
			
			request.send();
		}
		
		public virtual void  loadSegmentMap(Bitplane.SegmentMap segments)
		{
			Bitplane.Specific request = new Bitplane.Specific(this, Bitplane.BP_LOAD);
			segments.pack(request);
			// Same overflow check as loadBitmap, but without the byte count in the message.
			if (request.available() < 0)
			{
				throw new java.lang.IllegalArgumentException("bitmap too large");
			}
			request.send();
		}
		
		private const int sz_BPCONTOURMAP = 4;
		private const int sz_BPPOLY = 8;
		private const int sz_BPPOINT = 4;
		
		public virtual void  loadContourMap(Bitplane.Contour[] contours)
		{
			loadContourMap(ZERO, contours);
		}
		
		public virtual void  loadContourMap(Point origin, Bitplane.Contour[] contours)
		{
			// An empty array sends nothing. Otherwise the first point of the first contour seeds
			// all four bounds.
			if (contours.Length == 0)
				return ;
			
			int xMax = contours[0].xpoints[0];
			int yMax = contours[0].ypoints[0];
			int xMin = xMax;
			int yMin = yMax;
			
            int nPoints = 0;
            for (int i = 0; i < contours.Length; ++i)
			{
				Bitplane.Contour c = contours[i];
				for (int j = 0; j < c.npoints; ++j)
				{
					int x = c.xpoints[j];
					// else-if is enough here because xMin never exceeds xMax, so one value cannot
					// be both above the maximum and below the minimum.
					if (x > xMax)
						xMax = x;
					else if (x < xMin)
						xMin = x;
					
					int y = c.ypoints[j];
					if (y > yMax)
						yMax = y;
					else if (y < yMin)
						yMin = y;
					nPoints += 1;
				}
			}
			
			Bitplane.Specific request = new Bitplane.Specific(this, Bitplane.BP_LOAD);
			// The header is format, origin, size and payload length, the same layout that clear
			// sends with Format.Null.
			request.pack(Bitplane.Format.Contour.value);
			// The bounding box's top-left corner, shifted by origin, becomes the placement.
			request.pack(origin.x + xMin);
			request.pack(origin.y + yMin);
			// Width and height are inclusive, so x values from 2 to 9 give a width of 8.
			request.pack(xMax - xMin + 1);
			request.pack(yMax - yMin + 1);
			// Payload length is 4 bytes for the count, 8 per contour and 4 per point. Two contours
			// of 3 and 4 points give 4 + 16 + 28 = 48.
			request.pack(sz_BPCONTOURMAP + contours.Length * sz_BPPOLY + nPoints * sz_BPPOINT);
			
			// Every contour header (point count, closed flag) is written before any point, and
			// ExportReply reads contours back in this layout.
			request.pack(contours.Length);
			for (int i = 0; i < contours.Length; ++i)
			{
				Bitplane.Contour contour = contours[i];
				request.pack(contour.npoints);
				request.pack(contour.getClosed());
			}
			
			for (int i = 0; i < contours.Length; ++i)
			{
				Bitplane.Contour contour = contours[i];
				for (int j = 0; j < contour.npoints; ++j)
				{
					// Points go out as 16-bit offsets from the bounding-box minimum, so each
					// offset is at least 0 and the placement travels only in the header.
					short xShort = (short) (contour.xpoints[j] - xMin);
					short yShort = (short) (contour.ypoints[j] - yMin);
					request.pack(xShort).pack(yShort);
				}
			}
			request.send();
		}
		
		public virtual void  clear()
		{
			// A load with format 1 (Format.Null) and zero origin, size and payload length.
			new Bitplane.Specific(this, Bitplane.BP_LOAD).pack(1).pack(0).pack(0).pack(0).pack(0).pack(0).send();
		}
		
		private const int BP_GET = 771;
		
		public virtual void  export(Proxy.Listener listener, System.Object token, Bitplane.Format format)
		{
			// addListener registers the listener with its token, and the id it returns is what the
			// request carries.
			new Bitplane.Specific(this, BP_GET).pack(addListener(listener, token)).pack(format.value).send();
		}
		
		public virtual AsyncResult export(System.Object token, Bitplane.Format format)
		{
			// The AsyncReply serves as the listener and is returned to the caller as the
			// AsyncResult.
			AsyncReply result = new AsyncReply(this);
			export(result, token, format);
			return result;
		}
		
		[JavaFlags(4)]
		public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
		{
			Proxy.Error error;
			switch (major)
			{
				
				// InvalidConversion gets its own warning type, the other four bitplane codes share
				// BaseError, and any other code falls back to the base class.
				case BaseError.InvalidConversion: 
					error = new Bitplane.InvalidConversionWarning(this, message);
					break;
				
				case BaseError.NoData: 
				case BaseError.InvalidBitmap: 
				case BaseError.InvalidOperation: 
				case BaseError.InvalidFormat: 
					error = new Bitplane.BaseError(this, message);
					break;

                default:
                    error = base.constructError(major, minor, message); 
                    break;
				
			}
			return error;
		}
		
		[JavaFlags(34)][InnerAttribute]
		internal class Specific:Proxy.Specific
		{
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] [JavaFlags(32770)] private Bitplane owner;
			
			[JavaFlags(0)]
			public Specific(Bitplane a, int type):base(a.me(), type)
			{
				this.owner = a;if (a == null) ObjectImpl.getClass(null);
			}
		}
		[JavaFlags(57)]
		public sealed class InputEvent:Proxy.Event
		{
			
			public readonly int handle;
			public readonly bool is_add;
			public readonly int ctype;
			public readonly bool is_source;
			
			[JavaFlags(0)]
			public InputEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// Four ints in order: handle, add flag, ctype and source flag. Each flag is true
				// when its int is nonzero.
				handle = message.getInt();
				this.is_add = message.getInt() != 0;
				ctype = message.getInt();
				this.is_source = message.getInt() != 0;
			}
		}
		[JavaFlags(57)]
		public sealed class OperationEvent:Proxy.Event
		{
			
			public readonly Bitplane.OperationType operation;
			public readonly Bitplane.Mode mode;
			
			[JavaFlags(0)]
			public OperationEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// Both ints are mapped back through their Ordinal lookup tables.
				operation = Bitplane.OperationType.lookup(message.getInt());
				mode = Bitplane.Mode.lookup(message.getInt());
			}
		}
		[JavaFlags(57)]
		public sealed class FinishEvent:Proxy.Event
		{
			
			public readonly Bitplane.OperationType op;
			
			public readonly int x;
			public readonly int y;
			public readonly int width;
			public readonly int height;
			
			[JavaFlags(0)]
			public FinishEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// The operation comes first, followed by the rectangle as x, y, width and height.
				op = Bitplane.OperationType.lookup(message.getInt());
				x = message.getInt();
				y = message.getInt();
				width = message.getInt();
				height = message.getInt();
			}
		}
		/// <summary>
		/// Operation codes sent by setOpMode. Unlike Format, these constructors pass no explicit
		/// value, so each value comes from the Ordinal base and its ordinals list.
		/// </summary>
		[JavaFlags(57)]
		public sealed class OperationType:Ordinal
		{
			private static java.util.Vector ordinals = new java.util.Vector();
			
			
			
			[JavaFlags(24)]
			public static Bitplane.OperationType lookup(int value)
			{
				return (Bitplane.OperationType) Ordinal.lookup(value, ordinals);
			}
			public static readonly Bitplane.OperationType Noop = new Bitplane.OperationType("Noop");
			public static readonly Bitplane.OperationType Copy = new Bitplane.OperationType("Copy");
			public static readonly Bitplane.OperationType Complement = new Bitplane.OperationType("Complement");
			public static readonly Bitplane.OperationType Add = new Bitplane.OperationType("Add");
			public static readonly Bitplane.OperationType Intersect = new Bitplane.OperationType("Intersect");
			public static readonly Bitplane.OperationType Minus = new Bitplane.OperationType("Minus");
			public static readonly Bitplane.OperationType Erode = new Bitplane.OperationType("Erode");
			public static readonly Bitplane.OperationType Dilate = new Bitplane.OperationType("Dilate");
			
			private OperationType(System.String name):base(name, ordinals)
			{
			}
			
			[JavaFlags(4227077)][JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
		[JavaFlags(57)]
		public sealed class Mode:Ordinal
		{
			private static java.util.Vector ordinals = new java.util.Vector();
			
			
			
			[JavaFlags(24)]
			public static Bitplane.Mode lookup(int value)
			{
				return (Bitplane.Mode) Ordinal.lookup(value, ordinals);
			}
			public static readonly Bitplane.Mode Static = new Bitplane.Mode("Static");
			public static readonly Bitplane.Mode Modify = new Bitplane.Mode("Modify");
			
			private Mode(System.String name):base(name, ordinals)
			{
			}
			
			[JavaFlags(4227077)][JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
		[JavaFlags(57)]
		public sealed class Format:Ordinal
		{
			private static java.util.Vector ordinals = new java.util.Vector();
			
			
			
			[JavaFlags(24)]
			public static Bitplane.Format lookup(int value)
			{
				return (Bitplane.Format) Ordinal.lookup(value, ordinals);
			}
			/// <summary>
			/// Values are fixed at 1 to 5 and are what the load and export requests carry. clear
			/// depends on Null being 1.
			/// </summary>
			public static readonly Bitplane.Format Null = new Bitplane.Format("Null", 1);
			public static readonly Bitplane.Format Segment = new Bitplane.Format("Segment", 2);
			public static readonly Bitplane.Format Contour = new Bitplane.Format("Contour", 3);
			public static readonly Bitplane.Format Map = new Bitplane.Format("Map", 4);
			public static readonly Bitplane.Format MapPacked = new Bitplane.Format("MapPacked", 5);
			
			private Format(System.String name, int value):base(name, value, ordinals)
			{
			}
			
			[JavaFlags(4227077)][JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
		[JavaFlags(41)]
		public class Contour:Polygon
		{
			public Contour()
			{
				// A contour built with no arguments is closed.
				closed = true;
			}
			private bool closed;
			
			/// <summary>
			/// This constructor lets the caller choose between an open and a closed contour.
			/// </summary>
			public Contour(int[] xpoints, int[] ypoints, int npoints, bool closed):base(xpoints, ypoints, npoints)
			{
				this.closed = closed;
			}
			
			/// <summary>
			/// Copies the x coordinates out of a Point array. An empty array gives an empty result.
			/// </summary>
			private static int[] getXPoints(Point[] points)
			{
				int[] xt;
				int i;
				
				xt = new int[points.Length];
				
				for (i = 0; i < points.Length; i++)
				{
					xt[i] = points[i].x;
				}
				
				return xt;
			}
			
			private static int[] getYPoints(Point[] points)
			{
				int[] yt;
				int i;
				
				yt = new int[points.Length];
				
				for (i = 0; i < points.Length; i++)
				{
					yt[i] = points[i].y;
				}
				
				return yt;
			}
			
			/// <summary>
			/// npoints is the length of the points array.
			/// </summary>
			public Contour(bool closed, Point[] points):this(getXPoints(points), getYPoints(points), points.Length, closed)
			{
			}
			
			public virtual void  setClosed(bool value)
			{
				closed = value;
			}
			
			public virtual bool getClosed()
			{
				return closed;
			}
			
			[JavaFlags(4227077)][JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[JavaFlags(57)]
		public sealed partial class ExportReply:Proxy.Reply
		{
			
			[JavaFlags(0)]
			public Bitplane.Format format;
			[JavaFlags(0)]
			public int x;
			[JavaFlags(0)]
			public int y;
			[JavaFlags(0)]
			public int width;
			[JavaFlags(0)]
			public int height;
			[JavaFlags(0)]
			public int total_bytes;
			
			private sbyte[] data;
			private Bitplane.SegmentMap rle;
			private Bitplane.Contour[] contours;
			
			[JavaFlags(0)]
			public ExportReply(Proxy source, ReadBuffer message):base(source, message)
			{
				bool[] complementFlags;
				int i;
				int[] xpointbuffer;
				int[] ypointbuffer;
				int j;
				
				// One int comes before the format id and is skipped.
				message.skipInt();
				int formatid = message.getInt();
				x = message.getInt();
				y = message.getInt();
				width = message.getInt();
				height = message.getInt();
				total_bytes = message.getInt();
				format = Bitplane.Format.lookup(formatid);
				// Only Map, Segment and Contour fill a payload. For Null and MapPacked, the data,
				// segment and contour fields stay null.
				if (format == Bitplane.Format.Map)
				{
					data = message.getBytes(total_bytes);
					// Receiving fewer than total_bytes bytes means a truncated reply, which is
					// rejected.
					if (data.Length != total_bytes)
					{
						throw new java.lang.IllegalStateException("got partial Bitplane export reply");
					}
				}
				else if (format == Bitplane.Format.Segment)
				{
					// The segment decoder gets the reply rectangle and continues reading from the
					// same message.
					rle = new Bitplane.SegmentMap(getRectangle(), message);
				}
				else if (format == Bitplane.Format.Contour)
				{
					int numContours = message.getInt();
					// long arithmetic keeps the size checks from overflowing int. remaining starts
					// at total_bytes minus the 4-byte count.
					long remaining = (long) total_bytes - Bitplane.sz_BPCONTOURMAP;
					// Each contour header needs 8 bytes. With total_bytes 48 and 2 contours,
					// remaining is 44 and drops to 36.
					if (numContours < 0 || remaining < 0 || (long) numContours * Bitplane.sz_BPPOLY > remaining)
					{
						throw new java.lang.IllegalStateException("invalid contour count in Bitplane export reply");
					}
					remaining -= (long) numContours * Bitplane.sz_BPPOLY;
					
					int[] npoints = new int[numContours];
					
					complementFlags = new bool[numContours];
					
					contours = new Bitplane.Contour[numContours];
					
					for (i = 0; i < numContours; ++i)
					{
						npoints[i] = message.getInt();
						// Each point costs 4 bytes against what is left. Continuing the example, 3
						// points leave 24 and then 4 points leave 8; leftover bytes are accepted.
						if (npoints[i] < 0 || (long) npoints[i] * Bitplane.sz_BPPOINT > remaining)
						{
							throw new java.lang.IllegalStateException("invalid point count in Bitplane export reply");
						}
						remaining -= (long) npoints[i] * Bitplane.sz_BPPOINT;
						// The second int of each header becomes that contour's closed flag.
						complementFlags[i] = message.getInt() != 0;
					}
					
					for (i = 0; i < numContours; ++i)
					{
						
						xpointbuffer = new int[npoints[i]];
						
						ypointbuffer = new int[npoints[i]];
						
						for (j = 0; j < npoints[i]; ++j)
						{
							// Points are read as shorts and kept as read, without adding x or y.
							xpointbuffer[j] = message.getShort();
							ypointbuffer[j] = message.getShort();
						}
						
						contours[i] = new Bitplane.Contour(xpointbuffer, ypointbuffer, npoints[i], complementFlags[i]);
					}
				}
			}
			
			public int getX()
			{
				return x;
			}
			
			public int getY()
			{
				return y;
			}
			
			public int getWidth()
			{
				return width;
			}
			
			public int getHeight()
			{
				return height;
			}
			
			public Bitplane.Format getFormat()
			{
				return format;
			}
			
			public Rectangle getRectangle()
			{
				return new Rectangle(x, y, width, height);
			}
			
			public sbyte[] getData()
			{
				// Returns the stored array itself, which is null unless the format is Map.
				return data;
			}
			
			public Bitplane.SegmentMap getSegments()
			{
				return rle;
			}
			
			public Bitplane.Contour[] getContours()
			{
				return contours;
			}
		}
		[JavaFlags(41)]
		public class BaseError:Proxy.BaseError
		{
			/// <summary>
			/// Bitplane error codes sit just above the 1100 base, and constructError matches on the
			/// five public ones.
			/// </summary>
			private const int PR_ERR_BP = 1100;
			public const int NoData = 1101;
			public const int InvalidBitmap = 1102;
			public const int InvalidOperation = 1103;
			public const int InvalidFormat = 1104;
			public const int InvalidConversion = 1105;
			
			[JavaFlags(0)]
			public BaseError(Bitplane owner, ReadBuffer message):base(owner, message)
			{
			}
		}
		[JavaFlags(41)]
		public class InvalidConversionWarning:Bitplane.BaseError
		{
			[JavaFlags(0)]
			public InvalidConversionWarning(Bitplane owner, ReadBuffer message):base(owner, message)
			{
			}
			
			[JavaFlags(4)]
			public override System.String specific()
			{
				return "... invalid format conversion; possible error in bitmap data";
			}
		}
	}
}
