/*
 * Drives a screen window held by the peer on an imaging connection. The scheme and policy setters
 * store the value locally and send a numbered message built through the nested Specific class, and
 * their getters return only that stored value. The construct overrides turn incoming probe replies
 * and redraw events into ProbeReply and RedrawEvent objects by matching on the message type. A
 * native window proxy is made from each window handle through ixtevio.dll and torn down in two
 * steps: disposed at once, then destroyed later on the connection's postmaster. The overlay
 * methods send properties whose atom numbers the per-connection Names cache resolves when the
 * constructor calls init.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.awt;
using java.lang;
using java.util;
using Vector = java.util.Vector;
using lornevia.util;
using lornevia.toolkit.utility;
using Monitor = System.Threading.Monitor;

namespace lornevia.toolkit.imaging
{
	
	/// <summary>
	/// The getters for scheme, background, blanking and update policy report the last value set
	/// through this object; nothing is read back from the peer.
	/// </summary>
	public sealed class  ScreenWindow:lornevia.toolkit.Proxy
	{
		/// <summary>
		/// Holds the exporter last stored by setInput and is returned unchanged by getInput.
		/// </summary>
		[JavaFlags(0)]
		public Topology.DisplayExporter display;
		private const int SW_QCOORD = 522;
		private const int SW_QVECTOR = 523;
		private const int SW_GET_SCHEME = 526;
		private const int SW_SET_COLFRACS = 710;
		private const int SW_GET_COLFRACS = 711;
		private const int SW_QUERY = 713;
		private const int SW_PALETTECHANGED = 715;
		private const int SW_PALETTEFOCUS = 716;
		private const int SWV_GET = 719;

		/// <summary>
		/// Current native window handle, where 0 means no window. setWindowHandle compares against
		/// it so that setting the same handle twice sends nothing.
		/// </summary>
		private int window;
		/// <summary>
		/// Native proxy for the current window, set to null whenever the handle is set to 0.
		/// </summary>
		private WindowProxy winpxy;

		private const int SW_SET_WINDOW = 520;
		private const int SW_SET_SCHEME = 521;

		private ScreenDisplay.Scheme scheme;
		private const int SW_SET_BG = 527;

		private BackgroundPolicy background;
		private const int SW_SET_BRAS = 524;

		private BlankingPolicy blanking;
		private const int SW_SET_UPDATE = 528;

		private UpdatePolicy update;
		private const int SW_PAINT = 712;
		private const int SW_SIZE = 714;
		private const int SWV_SIZE = 717;
		private const int SWV_SET_VISUAL = 718;
		private const int PRE_SWREDRAW = 95;
		private const int SW_PROBE = 525;
		private const int SW_MATCH = 109;
		
		[JavaFlags(0x18)]
		public const string FIXED_FONT_FAMILY = "ScreenWindow.FixedFontFamily";
		[JavaFlags(0x18)]
		public const int SW_PROP_BASE = 4000;
		[JavaFlags(0x18)]
		public const int SW_PROP_SET_META = 4001;
		[JavaFlags(0x18)]
		public const int SW_PROP_UNSET_META = 4002;
		/// <summary>
		/// SW_PROP_FONT_FIXSIZES is the property id that setFixedFontFamily sets, with 0 as its
		/// second argument.
		/// </summary>
		[JavaFlags(0x18)]
		public const int SW_PROP_FONT_FIXSIZES = 4003;

		/// <summary>
		/// A zero return from WinProxy_create means failure, and WindowProxy turns it into an
		/// exception. A created thunk is later passed to WinProxy_dispose and then to
		/// WinProxy_destroy, in that order.
		/// </summary>
		[DllImport("ixtevio.dll", EntryPoint="WinProxy_create")]
		[JavaFlags(0x10a)]
		private static extern long winProxyCreate(long connection,int handle,int window);
		[DllImport("ixtevio.dll", EntryPoint="WinProxy_dispose")]
		[JavaFlags(0x10a)]
		private static extern void winProxyDispose(long thunk);
		[DllImport("ixtevio.dll", EntryPoint="WinProxy_destroy")]
		[JavaFlags(0x10a)]
		private static extern void winProxyDestroy(long thunk);
		[DllImport("ixtevio.dll", EntryPoint="WinProxy_begin_update")]
		[JavaFlags(0x10a)]
		private static extern void winProxyBeginUpdate(long thunk);
		[DllImport("ixtevio.dll", EntryPoint="WinProxy_end_update")]
		[JavaFlags(0x10a)]
		private static extern void winProxyEndUpdate(long thunk);

		private readonly Names names;
		/// <summary>
		/// Factory that hands the connection straight to the constructor.
		/// </summary>
		public static ScreenWindow newInstance(ImagingConnection connection)
		{
			return new ScreenWindow(connection);
		}
		[JavaFlags(0)]
		public ScreenWindow(Connection connection):base(connection, 145)
		{
			System.Object fixedFontFamily;
			// The value is cast to string only when it is non-null, so a non-string value stored
			// under this key makes the cast throw InvalidCastException.
			fixedFontFamily = connection.getAssociation().get(FIXED_FONT_FAMILY);
			
			// These local defaults are not sent to the peer; the getters report them until a
			// setter is called.
			scheme = ScreenDisplay.Scheme.Greyscale;
			background = BackgroundPolicy.Black;
			blanking = BlankingPolicy.Idle;
			update = UpdatePolicy.Smooth;
			{
				if (fixedFontFamily != null)
					setFixedFontFamily((System.String)fixedFontFamily);
			}
			// One Names instance is shared by every ScreenWindow on the connection. init resolves
			// only the fields that are still 0, so later constructions on the same connection do
			// not look the atoms up again.
			names = Names.getInstance(connection);
			names.init();
		}
		[JavaFlags(0x4)]
		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			Proxy.Reply result;
			int messageType;
			messageType = type;
			if (messageType == SW_MATCH)
				result = new ProbeReply(this, message);
			else
				result = null;
			return result;
		}
		[JavaFlags(0x4)]
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			Proxy.Event result;
			int messageType;
			messageType = type;
			if (messageType == PRE_SWREDRAW)
				result = new RedrawEvent(this, message);
			else
				result = null;
			return result;
		}
		public void setInput(Topology.DisplayExporter display)
		{
			// The inherited setInput receives both the old and the new proxy, and its return value
			// becomes the stored exporter.
			this.display = (Topology.DisplayExporter)setInput((Proxy)this.display, (Proxy)display, 2);
		}
		public Topology.DisplayExporter getInput()
		{
			return display;
		}
		/// <summary>
		/// The old proxy is disposed before the new one is made. If the WindowProxy constructor
		/// throws, window keeps its old value and no message is sent.
		/// </summary>
		public  void  setWindowHandle(int peer)
		{
			if (window == peer)
				return ;
			
			if (winpxy != null)
				winpxy.dispose();
			
			if (peer != 0)
			{
				winpxy = new WindowProxy(this, getConnectionPeer(), handle, peer);
			}
			else
				winpxy = null;
			
			window = peer;
			// Every change of handle is reported to the peer, including a change to 0.
			new Specific(this, SW_SET_WINDOW).pack(window).pack("").send();
		}
		public int getWindowHandle()
		{
			return window;
		}
		public WindowProxy getWindowProxy()
		{
			return winpxy;
		}
		public void setScheme(ScreenDisplay.Scheme scheme)
		{
			this.scheme = scheme;
			// Sends the ordinal's value field, not its name.
			new Specific(this, SW_SET_SCHEME).pack(scheme.value).send();
		}
		public ScreenDisplay.Scheme getScheme()
		{
			return scheme;
		}
		public void setBackgroundPolicy(BackgroundPolicy policy)
		{
			background = policy;
			new Specific(this, SW_SET_BG).pack(policy.value).send();
		}
		public BackgroundPolicy getBackgroundPolicy()
		{
			return background;
		}
		public void setBlankingPolicy(BlankingPolicy policy)
		{
			blanking = policy;
			new Specific(this, SW_SET_BRAS).pack(policy.value).send();
		}
		public BlankingPolicy getBlankingPolicy()
		{
			return blanking;
		}
		public void setUpdatePolicy(UpdatePolicy policy)
		{
			update = policy;
			new Specific(this, SW_SET_UPDATE).pack(policy.value).send();
		}
		public UpdatePolicy getUpdatePolicy()
		{
			return update;
		}
		public void  invalidate(Rectangle region)
		{
			// Sends corners, not a size: for x 10, y 20, width 30 and height 40 the message
			// carries 10, 20, 40, 60.
			new Specific(this, SW_PAINT).pack(region.x).pack(region.y).pack(region.x + region.width).pack(region.y + region.height).send();
		}
		public void  setSize(Dimension size)
		{
			// Width is packed before height, and SWV_SIZE in setVirtualSize uses the same order.
			new Specific(this, SW_SIZE).pack(size.width).pack(size.height).send();
		}
		public void  setVirtualSize(Dimension size)
		{
			new Specific(this, SWV_SIZE).pack(size.width).pack(size.height).send();
		}
		public void  setVirtualVisual(VirtualVisual visual)
		{
			new Specific(this, SWV_SET_VISUAL).pack(visual.value).send();
		}
		public void  addRedrawListener(Listener listener)
		{
			// Listeners are kept under PRE_SWREDRAW, so they receive the RedrawEvent objects built
			// by constructEvent.
			addEventListener(PRE_SWREDRAW, listener);
		}
		public void  removeRedrawListener(Listener listener)
		{
			removeEventListener(PRE_SWREDRAW, listener);
		}
		
		private void  _queryProbe(int x, int y, ProbePolicy policy, float tolerance, int objType, lornevia.toolkit.Proxy from, SearchPolicy search, Listener listener, System.Object token)
		{
			// addListener registers the listener with its token and returns a key, which is packed
			// first. Then come x, y, object type, the base proxy handle (0 when from is null),
			// search policy, probe policy, the constant 4 and the tolerance.
			new Specific(this, SW_PROBE).pack(addListener(listener, token)).pack(x).pack(y).pack(objType).pack(from == null?0:from.handle).pack(search.value).pack(policy.value).pack(4).pack(tolerance).send();
		}
		public void  queryProbe(int x, int y, ProbePolicy policy, float tolerance, lornevia.toolkit.Proxy from, SearchPolicy search, Listener listener, System.Object token)
		{
			// from must be non-null, because its type is read before _queryProbe is called.
			_queryProbe(x, y, policy, tolerance, from.getType(), from, search, listener, token);
		}
		public AsyncResult queryProbe(int x, int y, ProbePolicy policy, float tolerance, lornevia.toolkit.Proxy from, SearchPolicy search, System.Object token)
		{
			// The AsyncReply serves both as the listener and as the returned handle; the result
			// arrives later, when the reply message is received.
			AsyncReply reply = new AsyncReply(this);
			queryProbe(x, y, policy, tolerance, from, search, reply, token);
			return reply;
		}
		public void  queryTextProbe(int x, int y, ProbePolicy policy, float tolerance, Listener listener, System.Object token)
		{
			// Text probes use object type 120 with no base object and SearchPolicy.All.
			_queryProbe(x, y, policy, tolerance, 120, null, SearchPolicy.All, listener, token);
		}
		public AsyncReply queryTextProbe(int x, int y, ProbePolicy policy, float tolerance, System.Object token)
		{
			AsyncReply reply = new AsyncReply(this);
			queryTextProbe(x, y, policy, tolerance, reply, token);
			return reply;
		}
		public void  queryGeometryProbe(int x, int y, ProbePolicy policy, float tolerance, Listener listener, System.Object token)
		{
			// Geometry probes use object type 121, the same value at which ProbeReply skips an
			// extra int for each match.
			_queryProbe(x, y, policy, tolerance, 121, null, SearchPolicy.All, listener, token);
		}
		public AsyncResult queryGeometryProbe(int x, int y, ProbePolicy policy, float tolerance, System.Object token)
		{
			AsyncReply reply = new AsyncReply(this);
			queryGeometryProbe(x, y, policy, tolerance, reply, token);
			return reply;
		}
		/// <summary>
		/// Rounds up to a multiple of 4: 13 gives a remainder of 1 and becomes 16, and 12 stays 12.
		/// For -5 the C# remainder is -1, so the value is returned unchanged.
		/// </summary>
		public static int  adjustWidth(int width)
		{
			int adjusted = width;
			int ex = adjusted % 4;
			if (ex > 0)
				adjusted += 4 - ex;
			return adjusted;
		}
		
		public void  setFixedFontFamily(System.String fixedFontFamily)
		{
			setProperty(SW_PROP_FONT_FIXSIZES, 0, fixedFontFamily);
		}
		[JavaFlags(0x4)]
		public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
		{
			Proxy.Error result;
			int errorCode;
			errorCode = major;
			if (errorCode == BaseError.InvalidWindow || errorCode == BaseError.InvalidKey)
				result = new BaseError(this, message);
			else if (errorCode == BaseError.InvalidAttachment)
				result = new InvalidAttachmentWarning(this, message);
			else
				result = base.constructError(major, minor, message);
			return result;
		}

		/*  0 - width  */
		/*  1 - height */
		public Dimension overlaySize;
		/// <summary>
		/// The existing Dimension is reused when there is one. The peer receives the CANVAS
		/// property in IAP_SIZE format as the array {width, height}.
		/// </summary>
		public void setOverlaySize(int width, int height)
		{
			if (overlaySize == null)
			{
				overlaySize = new Dimension(width, height);
			}
			else
			{
				overlaySize.setSize(width, height);
			}
			
			    setProperty(
				names.CANVAS, 
				names.IAP_SIZE, 
				new int[2]{width, height}
				);
		}
		/// <summary>
		/// After this call getOverlaySize returns false until setOverlaySize is called again.
		/// </summary>
		public void removeOverlay()
		{
			overlaySize = null;
			removeProperty(names.CANVAS);
		}
		/// <summary>
		/// Copies into the caller's Dimension only when an overlay size exists, and leaves dim
		/// untouched when it returns false. dim must be non-null in the true case.
		/// </summary>
		public bool getOverlaySize(Dimension dim)
		{
			bool result;
			if (overlaySize == null)
				result = false;
			else
			{
				dim.setSize(overlaySize);
				result = true;
			}
			return result;
		}
		
		public void  setOverlayOffset(int left, int top)
		{
			// Sends four ints, left, top, 1000 and 1000, in IAP_POINT format under the SRC atom.
			setProperty(
				names.SRC, 
				names.IAP_POINT, 
				new int[4]{left, top, 1000, 1000}
				);
		}
		public void setOverlayScale(float scale)
		{
			// The same factor is used for both axes, so a scale of 1.5 is sent as {1.5, 1.5}.
			setProperty(
				names.MAG, 
				names.IAP_FLOATS, 
				new float[2]{scale, scale});
		}
		public void  setOverlayMode(int rop)
		{
			setProperty(
				names.ROP, 
				names.IAP_INTEGER, 
				new int[1]{rop});
		}
		public void  setOverlayTargets(params Proxy[] underlay)
		{
			// Sends the handle of each proxy in argument order. With no arguments an empty array
			// is sent, and a null element throws when its handle is read.
			int[] target = new int[underlay.Length];
			int i;
			for (i = 0; i < underlay.Length; i++)
				target[i] = underlay[i].handle;
			setProperty(
				names.TARGET, 
				names.IAP_INTEGERS, 
				target
				);
		}
		
		[JavaFlags(0x22)]
		[Inner]
		private class Specific:Proxy.Specific
		{
			[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(0x8002)]
            private ScreenWindow outer;
			[JavaFlags(0)]
			public Specific(ScreenWindow owner, int type):base(owner.me(), type)
			{
				outer = owner;
			}
		}
		
		[JavaFlags(0x39)]
		public sealed class  BlankingPolicy:Ordinal
		{
			
			/// <summary>
			/// The list must be declared above the instances, because static initializers run in
			/// textual order and it would otherwise still be null when the constructors run. The
			/// same holds in the sibling ordinal classes.
			/// </summary>
			private static readonly Vector ordinals = new java.util.Vector();
			
			public static readonly BlankingPolicy Noop = new BlankingPolicy("Noop");
			public static readonly BlankingPolicy Blank;
			public static readonly BlankingPolicy Idle = new BlankingPolicy("Idle");
			
			private BlankingPolicy(System.String name):base(name, ordinals)
			{
			}
		}
		
		[JavaFlags(0x39)]
		public sealed class  BackgroundPolicy:Ordinal
		{
			
			private static readonly Vector ordinals = new java.util.Vector();
			
			public static readonly BackgroundPolicy Black = new BackgroundPolicy("Black");
			public static readonly BackgroundPolicy Background = new BackgroundPolicy("Background");
			public static readonly BackgroundPolicy BlackMetagraphics = new BackgroundPolicy("BlackMetagraphics");
			public static readonly BackgroundPolicy BackgroundMetagraphics = new BackgroundPolicy("BackgroundMetagraphics");
			
			private BackgroundPolicy(System.String name):base(name, ordinals)
			{
			}
		}
		
		[JavaFlags(0x39)]
		public sealed class  UpdatePolicy:Ordinal
		{
			
			private static readonly Vector ordinals = new java.util.Vector();
			
			public static readonly UpdatePolicy Smooth = new UpdatePolicy("Smooth");
			public static readonly UpdatePolicy Fast = new UpdatePolicy("Fast");
			
			private UpdatePolicy(System.String name):base(name, ordinals)
			{
			}
		}
		
		[JavaFlags(0x39)]
		public sealed class  ProbePolicy:Ordinal
		{
			
			private static readonly Vector ordinals = new java.util.Vector();
			
			public static readonly ProbePolicy Nearest = new ProbePolicy("Nearest");
			public static readonly ProbePolicy Inside = new ProbePolicy("Inside");
			public static readonly ProbePolicy Innermost = new ProbePolicy("Innermost");
			public static readonly ProbePolicy Within = new ProbePolicy("Within");
			public static readonly ProbePolicy Tolerant = new ProbePolicy("Tolerant");
			
			private ProbePolicy(System.String name):base(name, ordinals)
			{
			}
		}
		
		[JavaFlags(0x39)]
		public sealed class  SearchPolicy:Ordinal
		{
			
			private static readonly Vector ordinals = new java.util.Vector();
			
			public static readonly SearchPolicy All = new SearchPolicy("All");
			public static readonly SearchPolicy One = new SearchPolicy("One");
			public static readonly SearchPolicy Upstream = new SearchPolicy("Upstream");
			
			private SearchPolicy(System.String name):base(name, ordinals)
			{
			}
		}
		
		[JavaFlags(0x39)]
		public sealed class  VirtualVisual:Ordinal
		{
			
			private static readonly Vector ordinals = new java.util.Vector();
			
			public static readonly VirtualVisual Grey8 = new VirtualVisual("Grey8");
			public static readonly VirtualVisual True32 = new VirtualVisual("True32");
			
			private VirtualVisual(System.String name):base(name, ordinals)
			{
			}
		}
		
		[JavaFlags(0x3A)]
		[JavaInterfaces("1;java/lang/Runnable;")]
		private sealed class  WindowProxyCleaner:java.lang.Runnable
		{
			private readonly long thunk;
			[JavaFlags(0)]
			public WindowProxyCleaner(long thunk)
			{
				this.thunk = thunk;
			}
			
			public  void  run()
			{
				winProxyDestroy(thunk);
			}
		}
		
		[JavaFlags(0x31)]
		public sealed class  WindowProxy
		{
			/// <summary>
			/// Guards thunk in dispose so that two threads cannot both release the same thunk.
			/// </summary>
			private readonly System.Object mutex;
			public readonly int handle;
			
			private long thunk;
			[JavaFlags(0x8002)]
			[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ScreenWindow outer;
			[JavaFlags(0x4)]
			public WindowProxy(ScreenWindow owner, long connection, int iaphan, int hwnd)
			{
				outer = owner;
				mutex = new System.Object();
				
				// A zero thunk means the native side refused the handle, and the object is left
				// unusable by throwing before handle is set.
				thunk = winProxyCreate(connection, iaphan, hwnd);
				if (thunk == 0)
					throw new java.lang.IllegalArgumentException("Invalid window handle.");
				
				handle = hwnd;
			}
			public void  beginUpdate()
			{
				// Passes the current thunk straight to native code, outside the mutex, as
				// endUpdate also does.
				winProxyBeginUpdate(thunk);
			}
			public void  endUpdate()
			{
				winProxyEndUpdate(thunk);
			}
			
			[JavaFlags(0x4)]
			public void  dispose()
			{
				lock(mutex)
				{
					if (thunk != 0)
					{
						winProxyDispose(thunk);
						outer.connection.postmaster.post(new WindowProxyCleaner(thunk));
						
						thunk = 0;
					}
				}
			}
		}
		
		[JavaFlags(0x39)]
		public sealed class  RedrawEvent:Proxy.Event
		{
			public readonly int x;
			public readonly int y;
			public readonly int width;
			public readonly int height;
			public readonly int reason;
			public readonly int dim_x;
			public readonly int dim_y;
			public readonly Transform[] transforms;
			/// <summary>
			/// reason is a bit set. For example, 49 is 1 + 16 + 32, so isForced, hasImage and
			/// hasText return true and the other tests return false.
			/// </summary>
			public const int Force = 1 << 0;
			public const int InputChanged = 1 << 1;
			public const int Image = 1 << 4;
			public const int Text = 1 << 5;
			public const int Geom2 = 1 << 6;
			public const int Blank = 1 << 7;
			public const int DataReceived = 1 << 8;
			
			[JavaFlags(0)]
			public RedrawEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				x = message.getInt();
				y = message.getInt();
				width = message.getInt();
				height = message.getInt();
				reason = message.getInt();
				dim_x = message.getInt();
				dim_y = message.getInt();
				// A negative count makes the array allocation throw OverflowException.
				int count = message.getInt();
				transforms = new Transform[count];
				for (int index = 0; index < transforms.Length; index++)
					transforms[index] = new Transform(message);
			}
			
			[JavaFlags(0)]
			public Dimension size()
			{
				return new Dimension(width, height);
			}
			[JavaFlags(0)]
			public Rectangle region()
			{
				return new Rectangle(x, y, width, height);
			}
			[JavaFlags(0)]
			public Point location()
			{
				return new Point(x, y);
			}
			
			public bool isForced()
			{
                return ((reason & Force) != 0);
			}
			public bool isBlank()
			{
                return ((reason & Blank) != 0);
			}
			public bool isInputChanged()
			{
                return ((reason & InputChanged) != 0);
			}
			public bool hasReceivedData()
			{
				return ((reason & DataReceived) != 0);
			}
			public bool hasImage()
			{
                return ((reason & Image) != 0);
			}
			public bool hasText()
			{
                return ((reason & Text) != 0);
			}
			public bool hasGeometry()
			{
                return ((reason & Geom2) != 0);
			}
			
			[JavaFlags(0x29)]
			public class  Transform
			{
                        public readonly int handle;
                        public readonly int tag;
                        public readonly Matrix forward;

                        /// <summary>
                        /// The handle and tag of the transformed object, then its forward 3x3
                        /// matrix as nine doubles, row by row (the layout Matrix.pack writes).
                        /// </summary>
                        [JavaFlags(0)]
                        public Transform(ReadBuffer message)
                        {
                            handle = message.getInt();
                            tag = message.getInt();
                            // All nine cells are overwritten, so none of the identity values
                            // survive; the call only supplies the 3x3 storage.
                            forward = Matrix.identity();
                            for (int row = 0; row < 3; row++)
                                for (int column = 0; column < 3; column++)
                                    forward.matrix[row][column] = message.getDouble();
                        }
                        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                        [com.ms.vjsharp.cor.JavaFlags(4227077)]
                        public virtual  object MemberwiseClone()
                        {
							com.ms.vjsharp.lang.ObjectImpl.clone(this);
							System.Object clone;
							clone = base.MemberwiseClone();
							return clone;
						}
                        [com.ms.vjsharp.cor.JavaFlags(4227073)]
                        public override  System.String ToString()
                        {
							return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
						}
			}
		}

        [JavaFlags(0x29)]
        public class ProbeReply : Proxy.Reply
        {
            private int key;
            private readonly int cntMatch;
            private readonly Status status;
            private readonly int matchType;
            private readonly int[] id;
            private readonly int[] extId;
            [JavaFlags(0)]
            public ProbeReply(Proxy source, ReadBuffer message)
                : base(source, message)
            {
                // Header order is key, match count, status code and match type.
                key = message.getInt();
                cntMatch = message.getInt();
                status = Status.lookup(message.getInt());
                matchType = message.getInt();
                int index;
                int count;
                count = cntMatch;
                // A negative count is rejected with NegativeArraySizeException before either array
                // is allocated.
                if (count < 0)
                    throw new java.lang.NegativeArraySizeException();
                id = new int[count];
                count = cntMatch;
                if (count < 0)
                    throw new java.lang.NegativeArraySizeException();
                extId = new int[count];
                // Each match reads an external id, skips one int and reads an id, then skips one
                // more int for match type 121. For example, 2 matches of type 121 use 8 ints,
                // while type 120 uses 6.
                for (index = 0; index < cntMatch; index++)
                {
                    extId[index] = message.getInt();
                    message.skipInt();
                    id[index] = message.getInt();
                    if (matchType == 121)
                        message.skipInt();
                }
            }
            public virtual int getMatchType()
            {
                return matchType;
            }
            public virtual int getCount()
            {
                return cntMatch;
            }
            public virtual Status getStatus()
            {
                return status;
            }
            /// <summary>
            /// Resolves the external id through the connection. An index outside 0 to getCount()-1
            /// throws IndexOutOfRangeException.
            /// </summary>
            public virtual lornevia.toolkit.Proxy getProxy(int index)
            {
                lornevia.toolkit.Proxy result;
                result = proxy.connection.getProxyInstance(extId[index]);
                return result;
            }
            public virtual int getId(int index)
            {
                return id[index];
            }

            [JavaFlags(0x39)]
            public sealed class Status : Ordinal
            {
                private static readonly Vector ordinals = new java.util.Vector();
                public static readonly Status Okay = new Status("Okay");
                private static readonly Status BadSearchPolicy = new Status("BadSearchPolicy");
                private static readonly Status BadProbePolicy = new Status("BadProbePolicy");
                public static readonly Status BadBaseObject = new Status("BadBaseObject");
                public static readonly Status ProbeUnresolved = new Status("ProbeUnresolved");
                private Status(System.String name)
                    : base(name, ordinals)
                {
                }

                [JavaFlags(0x8)]
                public static Status lookup(int value)
                {
                    return (Status)Ordinal.lookup(value, ordinals);
                }
            }
        }
		
		[JavaFlags(0x29)]
		public class  BaseError:Proxy.BaseError
		{
			/// <summary>
			/// The three codes below are 3101, 3102 and 3103.
			/// </summary>
			private const int PR_ERR_SW = 3100;
			

			
			public const int InvalidWindow = PR_ERR_SW + 1;
			public const int InvalidKey = PR_ERR_SW + 2;
			public const int InvalidAttachment = PR_ERR_SW + 3;
			
			[JavaFlags(0)]
			public BaseError(ScreenWindow owner, ReadBuffer message):base(owner, message)
			{
			}
		}


        [JavaFlags(0x29)]
        public class InvalidAttachmentWarning : BaseError
        {
            [JavaFlags(0)]
            public InvalidAttachmentWarning(ScreenWindow owner, ReadBuffer message)
                : base(owner, message)
            {
            }

            [JavaFlags(0x4)]
            public override System.String specific()
            {
                System.String text;
                text = new System.Text.StringBuilder().Append("... invalid text attachment for shape [").Append(getMinor()).Append("]").ToString();
                return text;
            }
        }
		
		[JavaFlags(0x2a)]
		private class  Names:Atoms
		{
			private const System.String KEY = "..oereserved.ScreenWindow.Names";
			
			private static readonly Association.Factory FACTORY = new NamesFactory();
			private const System.String _CANVAS = "Sw.CanvasSize";
			private const System.String _TARGET = "Sw.UnderlayExternalHandles";
			private const System.String _ROP = "Sw.UnderlayCompositingMode";
			private const System.String _SRC = "Sw.CanvasOffsetInMagnifiedOverlay";
			private const System.String _MAG = "Sw.UnderlayScaleFactor";
			
			public int IAP_POINT;
			public int IAP_INTEGER;
			public int IAP_INTEGERS;
			public int IAP_SIZE;
			public int IAP_FLOATS;
			public int CANVAS;
			public int TARGET;
			public int ROP;
			public int SRC;
			public int MAG;
			
			private Names(Connection connection):base(connection)
			{
				// The five overlay names are preloaded here; init then reads them back with get.
				preload(new System.String[5]{_CANVAS, _TARGET, _ROP, _SRC, _MAG});
			}
			
			public virtual void  init()
			{
				// A field of 0 means the atom is not yet resolved, so each one is looked up only
				// while it is still 0.
				if (CANVAS == 0)
					CANVAS = @get(_CANVAS);
				
				if (TARGET == 0)
					TARGET = @get(_TARGET);
				if (ROP == 0)
					ROP = @get(_ROP);
				if (SRC == 0)
					SRC = @get(_SRC);
				if (MAG == 0)
					MAG = @get(_MAG);
				
				if (IAP_INTEGER == 0)
					IAP_INTEGER = @get("IAP_INTEGER");
				if (IAP_INTEGERS == 0)
					IAP_INTEGERS = @get("IAP_INTEGERS");
				// IAP_POINT and IAP_SIZE come from inline property descriptions: a Float pair of x
				// and y, and an Int pair of Width and Height.
				if (IAP_POINT == 0)
					IAP_POINT = @get("<property inputFormat=\"Float\"><value>x</value><value>y</value></property>");
				if (IAP_FLOATS == 0)
					IAP_FLOATS = @get("IAP_FLOATS");
				if (IAP_SIZE == 0)
					IAP_SIZE = @get("<property inputFormat=\"Int\"><value>Width</value><value>Height</value></property>");
			}
			[JavaFlags(0x8)]
			public static Names getInstance(Connection connection)
			{
				// On the first request for this connection the factory builds the instance, with
				// the connection as args; later calls return the stored one.
				return (Names)connection.getAssociation().get(KEY, FACTORY, connection);
			}
			[JavaFlags(0x20), JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
			[Inner]
			public class  NamesFactory:Association.Factory
			{
				/// <summary>
				/// args must be a Connection, or the cast throws InvalidCastException.
				/// </summary>
				public virtual System.Object newInstance(System.String key, System.Object args)
				{
					return new Names((Connection)args);
				}
			}
		}
	}
}
