/*
 * Drives one frame of a hardcopy job through messages on the job's connection. Frame.newInstance
 * builds the frame on job.connection and records the job and a name. Each command is one private
 * Specific message: an HCF_* code followed by ints packed in call order, then send. importFile
 * takes a fresh id from the association and registers the listener under it, then sends
 * HCF_IMAGE_OPTS with an Options record that carries the id. The HCF_MMAP_DONE reply comes back as
 * an ImportReply with a Status. Errors with the FRAME_FATAL or FRAME_WARNING major become
 * FrameError, which renders the minor code as text.
 */
using lornevia;
namespace lornevia.toolkit.hardcopy
{
	public sealed class Frame : Proxy
	{
		/// <summary>
		/// Frame printing callbacks
		/// </summary>
		private const int HCF_TEXT = 600;
		private const int HCF_IMAGE = 601;
		private const int HCF_IMAGE_DATA = 602;
		private const int HCF_LINE = 603;
		private const int HCF_BLOCK = 604;
		private const int HCF_CLIP = 605;
		private const int HCF_FONT = 606;
		private const int HCF_FORE = 607;
		private const int HCF_BACK = 608;
		private const int HCF_DRAW_FUNC = 609;
		private const int HCF_POSITION = 610;
		private const int HCF_CENTER = 611;
		private const int HCF_INCREMENT = 612;
		private const int HCF_TEXT_BACK = 613;
		private const int HCF_EJECT = 614;
		private const int HCF_SIZE = 615;
		private const int HCF_TEST = 616;
		private const int HCF_VIEWPORT = 617;
		private const int HCF_IMAGE_OPTS = 618;
		private const int HCF_LOCALE = 619;
		private const int HCF_TEXT_FORMAT = 620;
		private const int HCF_FONTSET = 621;
		private const int HCF_FOREGROUND = 622;
		private const int HCF_BACKGROUND = 623;
		private const int HCF_CURS_POSITION = 624;
		private const int HCF_BACK_SHADOW = 625;
		private const int HCF_LINE_THICKNESS = 626;
		private const int HCF_LINE_STYLE = 627;
		private const int HCF_JOIN_STYLE = 628;
		private const int HCF_CAP_STYLE = 629;
		private const int HCF_FILL_STYLE = 630;
		private const int HCF_SET_TILE = 631;
		private const int HCF_SET_STIPPLE = 632;
		private const int HCF_LINES = 633;
		private const int HCF_SEGMENTS = 634;
		private const int HCF_ARC = 635;
		private const int HCF_POLYGON = 636;
		private const int HCF_MARKERS = 637;
		private const int HCF_TEXTW = 638;
		private const int HCF_FONTW = 639;
		private const int HCF_FONTSETW = 640;
		private const int HCF_FOREGROUNDW = 641;
		private const int HCF_BACKGROUNDW = 642;
		private const int HCF_LOCALEW = 643;
		private const int HCF_ATTACH = 644;
		private const int HCF_ATTACH_ORIGIN = 645;
		private const int HCF_ATTACH_SPACE = 646;
		private const int HCF_ATTACH_CLIP = 647;
		private const int HCF_FRAME_BACK = 648;
		private const int HCF_PRN_LUT_TYPE = 649;
		/// <summary>
		/// HCF_MMAP_DONE is the only reply code that constructReply decodes; it answers the request
		/// importFile sends.
		/// </summary>
		private const int HCF_MMAP_DONE = 650;
		/// <summary>
		/// Values for Options.byte_order. The Options constructor sets RF_LITTLE_ENDIAN, and
		/// handpack sends that field as the sixth int.
		/// </summary>
		private const int RF_BIG_ENDIAN = 66;
		private const int RF_LITTLE_ENDIAN = 108;
		/// <summary>
		/// Values for the public Options.interp_mode, which starts as RF_INTERP_CU. A caller may
		/// assign RF_INTERP_NN or RF_INTERP_BI directly.
		/// </summary>
		private const int RF_INTERP_NN = 90;
		private const int RF_INTERP_BI = 91;
		private const int RF_INTERP_CU = 92;
		/// <summary>
		/// Assigned only by initialise, so getName returns null for a Frame made with the
		/// constructor instead of newInstance.
		/// </summary>
		private string name;
		/// <summary>
		/// The owning job, recorded together with the name by initialise.
		/// </summary>
		private Job job;

		/// <summary>
		/// Builds the frame on job.connection, so its messages share the job's connection. The job
		/// must not be null.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(8)]
		public static Frame newInstance(Job job, string name)
		{
			Frame frame;
			Frame result;
			frame = new Frame(job.connection);
			result = frame.initialise(job, name);
			return result;
		}
		
		/// <summary>
		/// Only the connection and HC_FRAME go to Proxy; unlike Formatter, no fixed handle is
		/// passed.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Frame(Connection connection) : base(connection, Catalog.HC_FRAME)
		{
		}
		
		/// <summary>
		/// A reply type other than HCF_MMAP_DONE makes this method return null.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			Proxy.Reply reply;
			switch (type)
			{
				case HCF_MMAP_DONE:
					reply = new Frame.ImportReply(this, message);
					break;
				default:
					reply = null;
					break;
			}
			return reply;
		}
		
		/// <summary>
		/// Returns this, so newInstance can construct and initialise in one chain.
		/// </summary>
		private Frame initialise(Job job, string name)
		{
			this.name = name;
			this.job = job;
			return this;
		}
		
		public string getName()
		{
			return this.name;
		}
		
		/// <summary>
		/// The listener is registered under the new key before the request goes out, so the
		/// HCF_MMAP_DONE reply that carries the key has a listener to match. For example, if
		/// getNextId returns 7, the listener is added under 7 and handpack writes 7 as the first
		/// int. The caller's Options object is changed here: setImageKey and setImport write into
		/// it.
		/// </summary>
		public void importFile(Proxy.Listener listener, object token, Frame.Options options, string file, int ofs, int len)
		{
			int key;
			key = this.connection.getAssociation().getNextId();

			this.addListener(listener, token, key);
			// The options argument must not be null. setImport records the file, offset and
			// length, and pack(Options) then has handpack write the whole record into this
			// message.
			new Frame.Specific(this, HCF_IMAGE_OPTS).pack(options.setImageKey(key).setImport(file, ofs, len)).send();
		}
		
		public void setClip(java.awt.Rectangle r)
		{
			// Sends code 605 (HCF_CLIP) with x, y, width and height in that order.
			new Frame.Specific(this, HCF_CLIP).pack(r.x).pack(r.y).pack(r.width).pack(r.height).send();
		}
		
		/// <summary>
		/// Packs the horizontal value and then the vertical one. For example, Right with Lower
		/// sends 1, 1, and Center with Center sends 2, 2.
		/// </summary>
		public void setJustify(Frame.Horizontal h, Frame.Vertical v)
		{
			new Frame.Specific(this, HCF_CENTER).pack(h.value).pack(v.value).send();
		}
		
		public void setTextBacking(Frame.Backing mode)
		{
			// Transparent sends 0, Solid 1 and Shadow 2. The shadow offset is a separate message,
			// sent by setTextBackingShadow.
			new Frame.Specific(this, HCF_TEXT_BACK).pack(mode.value).send();
		}
		
		public void eject()
		{
			// Carries no arguments. The FRAME_EJECTED text in humanReadableError describes
			// commands sent to a frame after this.
			new Frame.Specific(this, HCF_EJECT).send();
		}
		
		public void setSize(java.awt.Dimension size)
		{
			// Width is packed before height.
			new Frame.Specific(this, HCF_SIZE).pack(size.width).pack(size.height).send();
		}
		
		public void testImage()
		{
			// A bare HCF_TEST message with no payload.
			new Frame.Specific(this, HCF_TEST).send();
		}
		
		public void setViewport(java.awt.Rectangle r)
		{
			// Same field order as setClip: x, y, width, height.
			new Frame.Specific(this, HCF_VIEWPORT).pack(r.x).pack(r.y).pack(r.width).pack(r.height).send();
		}
		
		public void setTextBackingShadow(int x, int y)
		{
			// Packs the two offsets, x then y.
			new Frame.Specific(this, HCF_BACK_SHADOW).pack(x).pack(y).send();
		}
		
		/// <summary>
		/// Both frame majors produce FrameError. getMajor still tells them apart, so
		/// humanReadableError can label the error FATAL or WARNING. Every other major falls back to
		/// Proxy's constructError.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
		{
			Proxy.Error error;
			switch (major)
			{
				// FRAME_FATAL and FRAME_WARNING lead to the same construction. Adding a
				// major-specific error type means splitting these two cases.
				case BaseError.FRAME_FATAL:
					error = new Frame.FrameError(this, message);
					break;
				case BaseError.FRAME_WARNING:
					error = new Frame.FrameError(this, message);
					break;
				default:
					error = base.constructError(major, minor, message);
					break;
			}
			return error;
		}
		
		/// <summary>
		/// Message builder for this frame. Besides the base pack overloads, it adds pack(Options),
		/// which streams a whole Options record into the message.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private class Specific : Proxy.Specific
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private Frame owner;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Specific(Frame frame, int type) : base(frame.me(), type)
			{
				this.owner = frame;
				if (frame == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(frame);
				}
			}
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual Frame.Specific pack(Frame.Options opts)
			{
				// This message itself is passed as the WriteBuffer, so handpack's fields land
				// directly in it. The method returns this so send can follow.
				opts.handpack(this);
				return this;
			}
		}
		
		/// <summary>
		/// Reply to importFile, built by constructReply when the code is HCF_MMAP_DONE.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class ImportReply : Proxy.Reply
		{
			public readonly Frame.ImportReply.Status status;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public ImportReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				// The first int is the status, mapped through Status.lookup. The next int is
				// skipped, so reading leaves the buffer past both.
				this.status = Frame.ImportReply.Status.lookup(message.getInt());
				message.skipInt();
			}
			
			/// <summary>
			/// Reports 4 as where the key lies in this reply's message. Change it together with the
			/// reads in the constructor if the layout changes.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override int getKeyOffset()
			{
				return 4;
			}
			
			/// <summary>
			/// The four statuses pass no number, only the shared ordinals vector. Their ints come
			/// from Ordinal and that vector, so adding or reordering the statics can change which
			/// int lookup maps to which status.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Status : lornevia.toolkit.utility.Ordinal
			{
				/// <summary>
				/// Must stay above the statics. C# runs static initializers in textual order, so if
				/// this came later, each Status constructor would receive a null vector.
				/// </summary>
				private static readonly java.util.Vector ordinals = new java.util.Vector();
				
				public static readonly Frame.ImportReply.Status Okay = new Status("Okay");
				
				public static readonly Frame.ImportReply.Status MappingFailure = new Status("MappingFailure");
				
				public static readonly Frame.ImportReply.Status AllocationFailure = new Status("AllocationFailure");
				
				public static readonly Frame.ImportReply.Status PermissionFailure = new Status("PermissionFailure");
				
				private Status(string name) : base(name, Frame.ImportReply.Status.ordinals)
				{
				}
				
				[com.ms.vjsharp.cor.JavaFlags(8)]
				public static Frame.ImportReply.Status lookup(int value)
				{
					Frame.ImportReply.Status status;
					// The cast relies on the private vector being filled only through this class's
					// private constructor, which adds only Status objects.
					status = (Frame.ImportReply.Status)lornevia.toolkit.utility.Ordinal.lookup(value, Frame.ImportReply.Status.ordinals);
					return status;
				}
				
				#region VJ++ INSERTED METHODS
				/// <summary>
				/// Provides default implementation for Object.MemberwiseClone ().
				/// </summary>
				/// <returns>A copy of this object.</returns>
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public override object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				#endregion
				
				// End of VJ++ INSERTED methods
			}
		}
		
		/// <summary>
		/// Each value is given explicitly and no ordinals vector is kept, so there is no lookup.
		/// setJustify packs the value as is.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Horizontal : lornevia.toolkit.utility.Ordinal
		{
			public static readonly Frame.Horizontal Left = new Horizontal("Left", 0);
			
			public static readonly Frame.Horizontal Right = new Horizontal("Right", 1);
			
			public static readonly Frame.Horizontal Center = new Horizontal("Center", 2);
			
			private Horizontal(string name, int value) : base(name, value)
			{
			}
			
			#region VJ++ INSERTED METHODS
			/// <summary>
			/// Provides default implementation for Object.MemberwiseClone ().
			/// </summary>
			/// <returns>A copy of this object.</returns>
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			#endregion
			
			// End of VJ++ INSERTED methods
		}
		
		/// <summary>
		/// Upper is 0, Lower 1 and Center 2; both Center constants have the value 2 in their own
		/// class.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Vertical : lornevia.toolkit.utility.Ordinal
		{
			public static readonly Frame.Vertical Upper = new Vertical("Upper", 0);
			
			public static readonly Frame.Vertical Lower = new Vertical("Lower", 1);
			
			public static readonly Frame.Vertical Center = new Vertical("Center", 2);
			
			private Vertical(string name, int value) : base(name, value)
			{
			}
			
			#region VJ++ INSERTED METHODS
			/// <summary>
			/// Provides default implementation for Object.MemberwiseClone ().
			/// </summary>
			/// <returns>A copy of this object.</returns>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			#endregion
			
			// End of VJ++ INSERTED methods
		}
		
		/// <summary>
		/// Only setTextBacking reads these values, and it packs them as the single argument of
		/// HCF_TEXT_BACK.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Backing : lornevia.toolkit.utility.Ordinal
		{
			public static readonly Frame.Backing Transparent = new Backing("Transparent", 0);
			
			public static readonly Frame.Backing Solid = new Backing("Solid", 1);
			
			public static readonly Frame.Backing Shadow = new Backing("Shadow", 2);
			
			private Backing(string name, int value) : base(name, value)
			{
			}
			
			#region VJ++ INSERTED METHODS
			/// <summary>
			/// Provides default implementation for Object.MemberwiseClone ().
			/// </summary>
			/// <returns>A copy of this object.</returns>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			#endregion
			
			// End of VJ++ INSERTED methods
		}
		
		/// <summary>
		/// Has explicit values 0 to 7 and is also registered in ordinals, so lookup can map an int
		/// back. The M-prefixed values sit 4 above their counterparts; for example, MRotate_90 is 1
		/// + 4 = 5.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class OrientationMode : lornevia.toolkit.utility.Ordinal
		{
			/// <summary>
			/// As in Status, this field must stay before the constants below, or they would
			/// register into a null vector.
			/// </summary>
			private static readonly java.util.Vector ordinals = new java.util.Vector();
			
			public static readonly Frame.OrientationMode Rotate_0 = new OrientationMode("Rotate_0", 0);
			
			public static readonly Frame.OrientationMode Rotate_90 = new OrientationMode("Rotate_90", 1);
			
			public static readonly Frame.OrientationMode Rotate_180 = new OrientationMode("Rotate_180", 2);
			
			public static readonly Frame.OrientationMode Rotate_270 = new OrientationMode("Rotate_270", 3);
			
			public static readonly Frame.OrientationMode MRotate_0 = new OrientationMode("MRotate_0", 4);
			
			public static readonly Frame.OrientationMode MRotate_90 = new OrientationMode("MRotate_90", 5);
			
			public static readonly Frame.OrientationMode MRotate_180 = new OrientationMode("MRotate_180", 6);
			
			public static readonly Frame.OrientationMode MRotate_270 = new OrientationMode("MRotate_270", 7);
			
			private OrientationMode(string name, int val) : base(name, val, Frame.OrientationMode.ordinals)
			{
			}
			
			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static Frame.OrientationMode lookup(int value)
			{
				return (Frame.OrientationMode)lornevia.toolkit.utility.Ordinal.lookup(value, Frame.OrientationMode.ordinals);
			}
			
			#region VJ++ INSERTED METHODS
			/// <summary>
			/// Provides default implementation for Object.MemberwiseClone ().
			/// </summary>
			/// <returns>A copy of this object.</returns>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			#endregion
			
			// End of VJ++ INSERTED methods
		}
		
		/// <summary>
		/// The image description sent with HCF_IMAGE_OPTS. Fixed fields go out in a set order, and
		/// tagged entries added through the base class's add are counted by totalBytes and written
		/// by pack; handpack combines both parts with the file name.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Options : lornevia.toolkit.utility.Options
		{
			/// <summary>
			/// Identifier
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public int image_key;
			
			private const int RF_NO_COMPRESS = 0;
			private const int RF_BIT12PACK_A = 1;
			private const int RF_COMP6_9_16 = 2;
			private const int RF_COLOR8_LUT = 3;
			/// <summary>
			/// Starts as 0 (RF_NO_COMPRESS) and is the second int handpack writes.
			/// </summary>
			private int compression;
			private const int RF_GREY_SCALE = 50;
			private const int RF_TRUE_COLOR = 51;
			private const int RF_SV_GROUP = 52;
			private const int RF_GREY_USGN = 53;
			private const int RF_GREY_SGN = 54;
			private const int RF_GREY_FSCALAR_SGN = 55;
			/// <summary>
			/// Switched between RF_GREY_SCALE and RF_TRUE_COLOR by setGrayscale and setTrueColor.
			/// The default is greyscale.
			/// </summary>
			private int pixel_format;
			private int bits_per_pixel;
			/// <summary>
			/// Set by setSkip and written as the fifth int.
			/// </summary>
			private int skip_bits;
			private int byte_order;
			/// <summary>
			/// xsize holds the columns and ysize the rows; both start at 0 until setColumns or
			/// setRows is called.
			/// </summary>
			private int xsize;
			private int ysize;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public float xpan;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public float ypan;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public float xzoom;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public float yzoom;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public int interp_mode;
			
			/// <summary>
			/// handpack reads orient_mode.value, so this field must not be set to null.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Frame.OrientationMode orient_mode;
			/// <summary>
			/// Tag numbers for add. setImport uses RF_IMG_MMAP_FILENAME_SIZE, RF_IMG_MMAP_OFFSET
			/// and RF_IMG_MMAP_SIZE, and setColorByteOrder uses RF_COLOR_OFFSETS_ENCODE.
			/// </summary>
			private const int RF_IMG_BYTES = 1;
			private const int RF_IMG_CADDR = 2;
			private const int RF_IMG_FSCALAR = 3;
			private const int RF_LUT_TYPE = 4;
			private const int RF_LUT_COUNT = 5;
			private const int RF_LUT_CADDR = 6;
			private const int RF_LUT_FN_BNDRY = 7;
			private const int RF_LUT_FN_TYPE = 8;
			private const int RF_LUT_FN_NUM = 9;
			private const int RF_LUT_FN_CADDR = 10;
			private const int RF_IMG_CLR_SPC = 11;
			private const int RF_IMG_ROT = 12;
			private const int RF_CLR_LUT_FN_BNDRY = 13;
			private const int RF_CLR_LUT_FN_TYPE = 14;
			private const int RF_CLR_LUT_FN_NUM = 15;
			private const int RF_CLR_LUT_FN_CADDR = 16;
			private const int RF_LUT_CENTER = 17;
			private const int RF_LUT_WIDTH = 18;
			private const int RF_IMG_MMAP_FILENAME = 19;
			private const int RF_IMG_MMAP_OFFSET = 20;
			private const int RF_IMG_MMAP_SIZE = 21;
			private const int RF_IMG_MMAP_FILENAME_SIZE = 22;
			private const int RF_IMG_MMAP_FILENAME_SIZE_W = 23;
			private const int RF_IMG_MMAP_CALLBACK = 24;
			private const int RF_IMG_MMAP_CALLDATA = 25;
			private const int RF_COLOR_OFFSETS = 26;
			private const int RF_COLOR_OFFSETS_ENCODE = 27;
			private const int szUNICODE = 2;
			private const int szBYTE = 1;
			private const int szCHAR = 1;
			private const int FILENAME_SIZE = 22;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public string file;
			
			public Options()
			{
				// The defaults are 8-bit greyscale, little-endian, 0 by 0 pixels, unit zoom, no
				// pan, RF_INTERP_CU and Rotate_0.
				this.compression = 0;
				this.pixel_format = RF_GREY_SCALE;
				this.bits_per_pixel = 8;
				this.skip_bits = 0;
				this.byte_order = RF_LITTLE_ENDIAN;
				this.xsize = 0;
				this.ysize = 0;
				this.xpan = 0f;
				this.ypan = 0f;
				this.xzoom = 1f;
				this.yzoom = 1f;
				this.interp_mode = RF_INTERP_CU;
				this.orient_mode = lornevia.toolkit.hardcopy.Frame.OrientationMode.Rotate_0;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual lornevia.toolkit.hardcopy.Frame.Options setImageKey(int key)
			{
				// Called by importFile with the association id, which replaces any earlier key.
				this.image_key = key;
				return this;
			}
			
			public virtual lornevia.toolkit.hardcopy.Frame.Options setGrayscale()
			{
				this.pixel_format = RF_GREY_SCALE;
				return this;
			}
			
			public virtual lornevia.toolkit.hardcopy.Frame.Options setTrueColor()
			{
				this.pixel_format = RF_TRUE_COLOR;
				return this;
			}
			
			public virtual lornevia.toolkit.hardcopy.Frame.Options setBitsPerPixel(int bpp)
			{
				this.bits_per_pixel = bpp;
				return this;
			}
			
			public virtual lornevia.toolkit.hardcopy.Frame.Options setSkip(int skip)
			{
				this.skip_bits = skip;
				return this;
			}
			
			public virtual lornevia.toolkit.hardcopy.Frame.Options setColumns(int columns)
			{
				this.xsize = columns;
				return this;
			}
			
			public virtual lornevia.toolkit.hardcopy.Frame.Options setRows(int rows)
			{
				this.ysize = rows;
				return this;
			}
			
			public virtual lornevia.toolkit.hardcopy.Frame.Options setRotate(lornevia.toolkit.hardcopy.Frame.OrientationMode orient_mode)
			{
				this.orient_mode = orient_mode;
				return this;
			}
			
			/// <summary>
			/// The rgb array needs at least three elements; with fewer, the array reads throw
			/// IndexOutOfRangeException before any range check. Each offset must lie in 0 to 3.
			/// </summary>
			public virtual lornevia.toolkit.hardcopy.Frame.Options setColorByteOrder(int[] rgb)
			{
				int red;
				int green;
				int blue;
				red = rgb[0];
				green = rgb[1];
				blue = rgb[2];
				if (red < 0 || red > 3)
				{
					throw new java.lang.IndexOutOfBoundsException("red byte offset must be in the range [0..3]");
				}
				if (green < 0 || green > 3)
				{
					throw new java.lang.IndexOutOfBoundsException("green byte offset must be in the range [0..3]");
				}
				if (blue < 0 || blue > 3)
				{
					throw new java.lang.IndexOutOfBoundsException("blue byte offset must be in the range [0..3]");
				}
				// Packs the three offsets as decimal digits, red then green then blue. For
				// example, {2,1,0} gives 2*100 + 1*10 + 0 = 210, and {0,1,2} gives 12.
				this.add(RF_COLOR_OFFSETS_ENCODE, red * 100 + green * 10 + blue);
				return this;
			}
			
			private void putFile(lornevia.toolkit.WriteBuffer wb)
			{
				wb.putString(this.file);
			}
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual lornevia.toolkit.hardcopy.Frame.Options setImport(string file, int ofs, int len)
			{
				this.file = file;
				// The size entry counts one more than the name's length; for example, "a.raw" has
				// length 5 and gives 6.
				this.add(RF_IMG_MMAP_FILENAME_SIZE, (com.ms.vjsharp.lang.StringImpl.length(file) + 1) * 1);
				// The offset and length are stored exactly as the caller passed them, with no
				// check.
				this.add(RF_IMG_MMAP_OFFSET, ofs);
				this.add(RF_IMG_MMAP_SIZE, len);
				return this;
			}
			
			/// <summary>
			/// Writes a fixed layout that the receiver must read in the same order: eight ints
			/// (image_key, compression, pixel_format, bits_per_pixel, skip_bits, byte_order, xsize,
			/// ysize), four doubles (pans, then zooms), and two ints (interp_mode,
			/// orient_mode.value). Then come the tagged entries' byte count, the entries
			/// themselves, and the file name.
			/// </summary>
			public virtual void handpack(lornevia.toolkit.WriteBuffer wb)
			{
				wb.putInt(this.image_key);
				wb.putInt(this.compression);
				wb.putInt(this.pixel_format);
				wb.putInt(this.bits_per_pixel);
				wb.putInt(this.skip_bits);
				wb.putInt(this.byte_order);
				wb.putInt(this.xsize);
				wb.putInt(this.ysize);
				wb.putDouble((double)this.xpan);
				wb.putDouble((double)this.ypan);
				wb.putDouble((double)this.xzoom);
				wb.putDouble((double)this.yzoom);
				wb.putInt(this.interp_mode);
				wb.putInt(this.orient_mode.value);
				// The byte count is written before the entries it counts.
				wb.putInt(this.totalBytes());
				this.pack(wb);
				this.putFile(wb);
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class BaseError : Proxy.BaseError
		{
			/// <summary>
			/// FRAME_FATAL and FRAME_WARNING are major codes; the 1100 to 1111 values are minor
			/// codes read through getMinor.
			/// </summary>
			public const int FRAME_FATAL = 1001;
			public const int FRAME_WARNING = 1002;
			/// <summary>
			/// FRAME_OK has no case below, so a minor of 0 renders as "unknown minor code[0]".
			/// </summary>
			public const int FRAME_OK = 0;
			public const int FRAME_BAD_FRAME = 1100;
			public const int FRAME_EJECTED = 1101;
			public const int FRAME_FILE_ERROR = 1102;
			public const int FRAME_NO_MORE_COMMANDS = 1103;
			public const int FRAME_INVALID_MESSAGE = 1104;
			public const int FRAME_TOO_MUCH_DATA = 1105;
			public const int FRAME_MALLOC_ERROR = 1106;
			public const int FRAME_ARRAY_ERROR = 1107;
			public const int FRAME_UNEXPECTED_END_OF_FILE = 1108;
			public const int FRAME_FILE_KEY_ERROR = 1109;
			public const int FRAME_CONSISTANCY_ERROR = 1110;
			public const int FRAME_INVALID_ARGS = 1111;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public BaseError(Frame owner, ReadBuffer message) : base(owner, message)
			{
			}
			
			/// <summary>
			/// Builds "LABEL[major] - LABEL[minor]: text". For example, major 1001 with minor 1101
			/// gives "FRAME_FATAL[1001] - FRAME_EJECTED[1101]: the frame has already been ejected,
			/// ...".
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public virtual string humanReadableError()
			{
				java.lang.StringBuffer text;
				int minor;
				text = new java.lang.StringBuffer();
				if (this.getMajor() == FRAME_FATAL)
				{
					text.append("FRAME_FATAL[").append(this.getMajor()).append("] - ");
				}
				else if (this.getMajor() == FRAME_WARNING)
				{
					text.append("FRAME_WARNING[").append(this.getMajor()).append("] - ");
				}
				else
				{
					text.append("unknown major code[").append(this.getMajor()).append("] - ");
				}

				// The switch tests the stored minor, but each case appends a fresh getMinor
				// result.
				minor = this.getMinor();
				switch (minor)
				{
					case FRAME_BAD_FRAME:
						text.append("FRAME_BAD_FRAME[").append(this.getMinor()).append("]: the frame specified is invalid");
						break;
					case FRAME_EJECTED:
						text.append("FRAME_EJECTED[").append(this.getMinor()).append("]: the frame has already been ejected, cannot receive further commands");
						break;
					case FRAME_FILE_ERROR:
						text.append("FRAME_FILE_ERROR[").append(this.getMinor()).append("]: a system file error occured, through no direct fault of the client");
						break;
					case FRAME_NO_MORE_COMMANDS:
						text.append("FRAME_NO_MORE_COMMANDS[").append(this.getMinor()).append("]: FrameNextCmd has returned all stored commands");
						break;
					case FRAME_INVALID_MESSAGE:
						text.append("FRAME_INVALID_MESSAGE[").append(this.getMinor()).append("]: Frame was asked to do something it did not recognize");
						break;
					case FRAME_TOO_MUCH_DATA:
						text.append("FRAME_TOO_MUCH_DATA[").append(this.getMinor()).append("]: Frame was sent more data than expected, rest ignored");
						break;
					case FRAME_MALLOC_ERROR:
						text.append("FRAME_MALLOC_ERROR[").append(this.getMinor()).append("]: Frame died trying to malloc some space");
						break;
					case FRAME_ARRAY_ERROR:
						text.append("FRAME_ARRAY_ERROR[").append(this.getMinor()).append("]: Frame died trying to perform a dynamic array operation");
						break;
					case FRAME_UNEXPECTED_END_OF_FILE:
						text.append("FRAME_UNEXPECTED_END_OF_FILE[").append(this.getMinor()).append("]: expected more data but got EOF");
						break;
					case FRAME_FILE_KEY_ERROR:
						text.append("FRAME_FILE_KEY_ERROR[").append(this.getMinor()).append("]: Couldn't get a file key from a given handle");
						break;
					case FRAME_CONSISTANCY_ERROR:
						text.append("FRAME_CONSISTANCY_ERROR[").append(this.getMinor()).append("]: expected data was not found, a frame bug.");
						break;
					case FRAME_INVALID_ARGS:
						text.append("FRAME_INVALID_ARGS[").append(this.getMinor()).append("]: Frame received invalid arguments");
						break;
					default:
						text.append("unknown minor code[").append(this.getMinor()).append("]");
						break;
				}
				return text.ToString();
			}
		}
		
		/// <summary>
		/// The error type constructReply's sibling constructError builds for both frame majors.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class FrameError : Frame.BaseError
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public FrameError(Frame owner, ReadBuffer message) : base(owner, message)
			{
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override string specific()
			{
				string text;
				// Puts "... " before the full text. For example, major 1002 with minor 7 gives
				// "... FRAME_WARNING[1002] - unknown minor code[7]".
				text = new java.lang.StringBuffer().append("... ").append(this.humanReadableError()).ToString();
				return text;
			}
		}
	}
}
