/*
 * Client-side proxy for one raster object on a connection. Each setter or query packs a request
 * code and its arguments into a Specific message and sends it. Incoming traffic comes back through
 * constructEvent, constructReply and constructError, which pick a nested event, reply or error
 * class by type code; each class reads its fields in wire order. Local copies of the frame
 * vectors, delta priority and input mode are kept alongside the pull key and a count of
 * outstanding engaged pull deliveries. The export path has a required order: export() stores the
 * access mode under hook plus the reply key, the ExportReply constructor removes it, and disposing
 * the reply or its mapping releases the export and may also end pull.
 */
using System;

namespace lornevia.toolkit.imaging
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/imaging/Topology+RasterExporter;")]
	public partial class Raster : lornevia.toolkit.Proxy, lornevia.toolkit.imaging.Topology.RasterExporter
	{
		/// <summary>
		/// Per-connection atom table used by stale(). It is resolved in both constructors.
		/// </summary>
		private readonly lornevia.toolkit.imaging.Raster.Names names;

		/// <summary>
		/// Factory that only wraps the public constructor, so the new proxy gets no existing
		/// handle.
		/// </summary>
		public static lornevia.toolkit.imaging.Raster newInstance(lornevia.toolkit.imaging.ImagingConnection connection)
		{
			lornevia.toolkit.imaging.Raster
				i = null;
			i = new lornevia.toolkit.imaging.Raster(
				connection);
			return i;
		}

		/// <summary>
		/// Both constructors pass the same fixed code 106 to the base proxy; this one passes no
		/// handle.
		/// </summary>
		public Raster(lornevia.toolkit.Connection connection)
			: base(connection, 106)
		{
			// getInstance returns the Names shared by every raster on this connection, and init
			// fetches only atoms still at 0, so later rasters on the same connection usually fetch
			// nothing new.
			names = lornevia.toolkit.imaging.Raster.Names.getInstance(connection);
			names.init();
		}

		/// <summary>
		/// Same as the first constructor, but the handle is handed to the base proxy so this object
		/// refers to an existing raster.
		/// </summary>
		public Raster(lornevia.toolkit.Connection connection, int handle)
			: base(connection, 106, handle)
		{
			names = lornevia.toolkit.imaging.Raster.Names.getInstance(connection);
			names.init();
		}

		/// <summary>
		/// Request codes are private constants packed into Specific messages; event, reply and
		/// error codes are listed near the types that decode them.
		/// </summary>
		private const int RAS_LOAD = 530;

		private const int RAS_VECTOR = 531;

		private const int RAS_GET = 533;

		/// <summary>
		/// Called with an incoming event's type code and its buffer; the buffer is positioned for
		/// the matching nested class to read its own fields.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override lornevia.toolkit.Proxy.Event constructEvent(int type, lornevia.toolkit.ReadBuffer
			 message)
		{
			// Five event codes are recognised, and any other code returns null with nothing read
			// from the buffer.
			switch (type)
			{ 
				case lornevia.toolkit.imaging.Raster.PRE_RASFRAME:
				{
					return new lornevia.toolkit.imaging.Raster.FrameEvent(this, message);
				}

				case lornevia.toolkit.imaging.Raster.PRE_RASCAPTURED:
				{
					return new lornevia.toolkit.imaging.Raster.CapturedEvent(this, message);
				}

				case lornevia.toolkit.imaging.Raster.PRE_RAS_FINISH:
				{
					return new lornevia.toolkit.imaging.Raster.FinishEvent(this, message);
				}

				case lornevia.toolkit.imaging.Raster.PRE_RAS_NEW:
				{
					return new lornevia.toolkit.imaging.Raster.NewEvent(this, message);
				}

				case lornevia.toolkit.imaging.Raster.PRE_RAS_DISPOSED:
				{
					return new lornevia.toolkit.imaging.Raster.DisposedEvent(this, message);
				}

				default:
				{
					return null;
				}
			}
		}

		private const int RAS_SET_FRAME = 536;

		/// <summary>
		/// Counterpart of constructEvent for replies to requests that registered a listener key.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override lornevia.toolkit.Proxy.Reply constructReply(int type, lornevia.toolkit.ReadBuffer
			 message)
		{
			// Five reply codes are recognised; any other code returns null. CapturedEvent and
			// NewEvent are events, not replies, so they are not listed here.
			switch (type)
			{ 
				case lornevia.toolkit.imaging.Raster.RAS_REPLY:
				{
					return new lornevia.toolkit.imaging.Raster.InfoReply(this, message);
				}

				case lornevia.toolkit.imaging.Raster.RAS_REPLY_FRAME:
				{
					return new lornevia.toolkit.imaging.Raster.FrameReply(this, message);
				}

				case lornevia.toolkit.imaging.Raster.RAS_REPLY_EXPORT:
				{
					return new lornevia.toolkit.imaging.Raster.ExportReply(this, message);
				}

				case lornevia.toolkit.imaging.Raster.RAS_REPLY_PULL:
				{
					return new lornevia.toolkit.imaging.Raster.PullReply(this, message);
				}

				case lornevia.toolkit.imaging.Raster.RAS_REPLY_IMPORT:
				{
					return new lornevia.toolkit.imaging.Raster.ImportReply(this, message);
				}

				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Upstream raster exporter; it changes only through setInput, which stores whatever the
		/// base slot-1 call returns.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.toolkit.imaging.Topology.RasterExporter source;

		public virtual void setInput(lornevia.toolkit.imaging.Topology.RasterExporter source
			)
		{
			// The old and new sources are both handed to the base setInput on slot 1, so the base
			// can detach the previous input before the new one is recorded here.
			this.source = (lornevia.toolkit.imaging.Topology.RasterExporter)setInput((lornevia.toolkit.Proxy)this.
				source, (lornevia.toolkit.Proxy)source, 1);
		}

		public virtual lornevia.toolkit.imaging.Topology.RasterExporter getInput()
		{
			return this.source;
		}

		/// <summary>
		/// Kept only locally; changing it sends nothing until the next enablePull packs it.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public int timeout;

		/// <summary>
		/// No lock and no request: a pull already enabled keeps the timeout that was sent when it
		/// was enabled.
		/// </summary>
		public virtual void setPullTimeout(int timeout)
		{
			this.timeout = timeout;
		}

		public virtual int getPullTimeout()
		{
			return this.timeout;
		}

		private const int RAS_GET_FRAME = 537;

		/// <summary>
		/// Frame vectors written only by setFrame. FrameEvent and FrameReply carry their own
		/// vectors and never update these fields.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.toolkit.utility.Vector origin;

		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.toolkit.utility.Vector row;

		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.toolkit.utility.Vector column;

		/// <summary>
		/// Sends the three vectors in the order origin, row, column, the same order in which
		/// FrameReply and FrameEvent unpack them.
		/// </summary>
		public virtual void setFrame(lornevia.toolkit.utility.Vector origin, lornevia.toolkit.utility.Vector
			 row, lornevia.toolkit.utility.Vector column)
		{
			// The lock keeps getFrame from seeing a mix of old and new vectors while the three
			// copies are written.
			lock (this)
			{
				// The request is sent before the local copies change. The copies keep a caller's
				// later edits to its vectors from reaching this proxy.
				new lornevia.toolkit.imaging.Raster.Specific(this,
					lornevia.toolkit.imaging.Raster.RAS_SET_FRAME).pack(origin).pack(row).pack(column
					).send();
				this.origin = new lornevia.toolkit.utility.Vector(origin);
				this.row = new lornevia.toolkit.utility.Vector(row);
				this.column = new lornevia.toolkit.utility.Vector(column);
			}
		}

		/// <summary>
		/// Returns copies of origin, row and column, so changing the returned array does not change
		/// this proxy's state. The fields are null until setFrame has been called.
		/// </summary>
		public virtual lornevia.toolkit.utility.Vector[] getFrame()
		{
			lock (this)
			{
				lornevia.toolkit.utility.Vector[
					] r = new lornevia.toolkit.utility.Vector[3];
				r[0] = new lornevia.toolkit.utility.Vector(this.origin
					);
				r[1] = new lornevia.toolkit.utility.Vector(this.row);
				r[2] = new lornevia.toolkit.utility.Vector(this.column);
				return r;
			}
		}

		/// <summary>
		/// The listener and token are registered first, and the key returned by addListener is the
		/// only value packed into the request.
		/// </summary>
		public virtual void queryFrame(lornevia.toolkit.Proxy.Listener listener, object token
			)
		{
			new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
				.RAS_GET_FRAME).pack(addListener(listener, token)).send();
		}

		/// <summary>
		/// AsyncReply serves as the listener, and the same object is returned to the caller as the
		/// AsyncResult to wait on.
		/// </summary>
		public virtual lornevia.util.AsyncResult queryFrame(object token)
		{
			lornevia.toolkit.utility.AsyncReply result = new lornevia.toolkit.utility.AsyncReply
				(this);
			queryFrame(result, token);
			return result;
		}

		/// <summary>
		/// Reply code recognised by constructReply for FrameReply.
		/// </summary>
		private const int RAS_REPLY_FRAME = 172;

		/// <summary>
		/// Answer to queryFrame. After the base header, the three vectors follow one after another
		/// and must be unpacked in this order.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class FrameReply : lornevia.toolkit.Proxy.Reply
		{
			public readonly lornevia.toolkit.utility.Vector origin;

			public readonly lornevia.toolkit.utility.Vector row;

			public readonly lornevia.toolkit.utility.Vector column;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public FrameReply(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message
				)
				: base(source, message)
			{
				// Vector.unpack advances the shared buffer, so the order of these three calls
				// defines the wire layout.
				this.origin = lornevia.toolkit.utility.Vector.unpack(message);
				this.row = lornevia.toolkit.utility.Vector.unpack(message);
				this.column = lornevia.toolkit.utility.Vector.unpack(message);
			}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override int getKeyOffset()
			{
				// Fixed key offset for this reply, 18 ints (72 bytes) into the message.
				return 18 * 4;
			}
		}

		/// <summary>
		/// Transform source kept on base input slot 5; it is read and written only under this
		/// proxy's lock.
		/// </summary>
		private lornevia.toolkit.imaging.Topology.Transform3Exporter tx3Input;

		private const int PRE_RASFRAME = 125;

		/// <summary>
		/// Locked so that a caller never reads the field while setFrameSource is between the base
		/// call and the assignment.
		/// </summary>
		public virtual lornevia.toolkit.imaging.Topology.Transform3Exporter getFrameSource()
		{
			lock (this)
			{
				return this.tx3Input;
			}
		}

		/// <summary>
		/// Same pattern as setInput, but on slot 5 and guarded by the lock.
		/// </summary>
		public virtual void setFrameSource(lornevia.toolkit.imaging.Topology.Transform3Exporter
			 value)
		{
			lock (this)
			{
				// The previous input is replaced on slot 5. setInput uses slot 1 for the raster
				// source.
				this.setInput((lornevia.toolkit.Proxy)this.tx3Input, (lornevia.toolkit.Proxy)value, 5);
				this.tx3Input = value;
			}
		}

		/// <summary>
		/// Unsolicited frame notification with the same three-vector payload as FrameReply. It
		/// reaches listeners added through addOrientListener, because both use PRE_RASFRAME.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class FrameEvent : lornevia.toolkit.Proxy.Event
		{
			public readonly lornevia.toolkit.utility.Vector origin;

			public readonly lornevia.toolkit.utility.Vector row;

			public readonly lornevia.toolkit.utility.Vector column;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public FrameEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message
				)
				: base(source, message)
			{
				this.origin = lornevia.toolkit.utility.Vector.unpack(message);
				this.row = lornevia.toolkit.utility.Vector.unpack(message);
				this.column = lornevia.toolkit.utility.Vector.unpack(message);
			}
		}

		/// <summary>
		/// Registers for PRE_RASFRAME, so the listener receives FrameEvent instances built by
		/// constructEvent.
		/// </summary>
		public virtual void addOrientListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.addEventListener(lornevia.toolkit.imaging.Raster.PRE_RASFRAME,
				listener);
		}

		public virtual void removeOrientListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.removeEventListener(lornevia.toolkit.imaging.Raster.PRE_RASFRAME,
				listener);
		}

		private const int PRE_RASCAPTURED = 127;

		/// <summary>
		/// Same payload and parsing as InfoEvent; only its type code, PRE_RASCAPTURED, sets it
		/// apart.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class CapturedEvent : lornevia.toolkit.imaging.Raster.InfoEvent
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public CapturedEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message
				)
				: base(source, message)
			{
			}
		}

		/// <summary>
		/// Listener receives CapturedEvent instances, since constructEvent maps PRE_RASCAPTURED to
		/// that class.
		/// </summary>
		public virtual void addCapturedListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.addEventListener(lornevia.toolkit.imaging.Raster.PRE_RASCAPTURED,
				listener);
		}

		public virtual void removeCapturedListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.removeEventListener(lornevia.toolkit.imaging.Raster.PRE_RASCAPTURED,
				listener);
		}

		private const int PRE_RAS_FINISH = 274;

		/// <summary>
		/// Notification carrying six ints, read in the fixed order op, nx, ny, bpp, skip_bits,
		/// size.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class FinishEvent : lornevia.toolkit.Proxy.Event
		{
			public readonly int op;

			public readonly int nx;

			public readonly int ny;

			public readonly int bpp;

			public readonly int skip_bits;

			public readonly int size;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public FinishEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message
				)
				: base(source, message)
			{
				// Each getInt consumes four bytes, so reordering these assignments would shift
				// every field after the change.
				this.op = message.getInt();
				this.nx = message.getInt();
				this.ny = message.getInt();
				this.bpp = message.getInt();
				this.skip_bits = message.getInt();
				this.size = message.getInt();
			}
		}

		/// <summary>
		/// Listener receives FinishEvent, which constructEvent builds for PRE_RAS_FINISH.
		/// </summary>
		public virtual void addFinishListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.addEventListener(lornevia.toolkit.imaging.Raster.PRE_RAS_FINISH,
				listener);
		}

		public virtual void removeFinishListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.removeEventListener(lornevia.toolkit.imaging.Raster.PRE_RAS_FINISH,
				listener);
		}

		private const int RAS_SET_INFO = 298;

		private const int RAS_GET_INFO = 532;

		private const int PRE_RAS_NEW = 33;

		private const int RAS_DELTA_PRIORITY = 276;

		/// <summary>
		/// Starts at 0 and is never read from the server. getDeltaPriority reports 0 until
		/// setDeltaPriority is called.
		/// </summary>
		private int delta = 0;

		/// <summary>
		/// The local value is kept so getDeltaPriority can return it without asking the server.
		/// </summary>
		public virtual void setDeltaPriority(int delta)
		{
			this.delta = delta;
			new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
				.RAS_DELTA_PRIORITY).pack(delta).send();
		}

		public virtual int getDeltaPriority()
		{
			return this.delta;
		}

		/// <summary>
		/// Defaults to true locally, and no request is sent until setInputMode is called, so
		/// getInputMode reflects only what this proxy last sent.
		/// </summary>
		private bool passthrough = true;

		private const int RAS_SET_IMODE = 535;

		/// <summary>
		/// The local flag is updated before the request is sent, so getInputMode returns the new
		/// value even if sending throws.
		/// </summary>
		public virtual void setInputMode(bool passthrough)
		{
			this.passthrough = passthrough;
			// Passthrough goes on the wire as 0 and non-passthrough as 1.
			new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
				.RAS_SET_IMODE).pack(passthrough ? 0 : 1).send();
		}

		public virtual bool getInputMode()
		{
			return this.passthrough;
		}

		private const int RAS_CLEAR = 534;

		/// <summary>
		/// Unsolicited notification with the InfoEvent payload, raised under PRE_RAS_NEW.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class NewEvent : lornevia.toolkit.imaging.Raster.InfoEvent
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public NewEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message
				)
				: base(source, message)
			{
			}
		}

		public virtual void addNewListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.addEventListener(lornevia.toolkit.imaging.Raster.PRE_RAS_NEW,
				listener);
		}

		public virtual void removeNewListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.removeEventListener(lornevia.toolkit.imaging.Raster.PRE_RAS_NEW,
				listener);
		}

		/// <summary>
		/// Packs the whole options set with no listener key, so no reply is matched to this call.
		/// </summary>
		public virtual void setInfo(lornevia.toolkit.imaging.RasterOptions options)
		{
			new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
				.RAS_SET_INFO).pack(options).send();
		}

		/// <summary>
		/// The answer is an InfoReply, which constructReply builds for RAS_REPLY.
		/// </summary>
		public virtual void queryInfo(lornevia.toolkit.Proxy.Listener listener, object token
			)
		{
			new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
				.RAS_GET_INFO).pack(addListener(listener, token)).send();
		}

		/// <summary>
		/// Asynchronous form of queryInfo, built like the async queryFrame.
		/// </summary>
		public virtual lornevia.util.AsyncResult queryInfo(object token)
		{
			lornevia.toolkit.utility.AsyncReply result = new lornevia.toolkit.utility.AsyncReply
				(this);
			queryInfo(result, token);
			return result;
		}

		private const int RAS_REPLY = 170;

		/// <summary>
		/// Answer to queryInfo. total, offset and length are plain ints in wire order, followed by
		/// a variable options block whose shape is given by the bit mask.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class InfoReply : lornevia.toolkit.Proxy.Reply
		{
			public readonly int total;

			public readonly int offset;

			public readonly int length;

			public readonly lornevia.toolkit.imaging.RasterOptions opts;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public InfoReply(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message
				)
				: base(source, message)
			{
				// The first int is skipped. The next int gives the option bit mask that
				// RasterOptions.construct uses to read the trailing options.
				message.skipInt();
				// The mask must be read before total, offset and length and kept until the end,
				// because RasterOptions.construct needs it to know which options follow.
				int bits = message.getInt();
				this.total = message.getInt();
				this.offset = message.getInt();
				this.length = message.getInt();
				this.opts = lornevia.toolkit.imaging.RasterOptions.construct(message
					, bits);
			}
		}

		private const int RAS_REPLY_DATA = 171;

		private const int RAS_EXPORT_LOCK = 538;

		/// <summary>
		/// Prefix for association keys. export() puts the access mode under hook plus the listener
		/// key, and the ExportReply constructor removes it under hook plus the reply key.
		/// </summary>
		private const string hook = "..oereserved.raster.hook.";

		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed partial class ExportReply : lornevia.toolkit.Proxy.Reply
		{
			/// <summary>
			/// Export key returned by the server, which is separate from base.key (the reply key).
			/// dispose passes this one to release and sets it to 0 afterwards.
			/// </summary>
			private int key;

			public readonly lornevia.toolkit.imaging.Raster.ExportReply.Status status;

			private readonly lornevia.toolkit.imaging.Raster.ExportDomain domain;

			private readonly lornevia.toolkit.imaging.Raster.ExportMode xmode;

			public readonly lornevia.toolkit.imaging.Memory.Access mode;

			public readonly string file;

			public readonly int offset;

			public readonly int size;

			private readonly lornevia.toolkit.imaging.RasterOptions opts;

			private long address;

			/// <summary>
			/// After the reply key come the export key, the status, domain and mode, the option
			/// byte count, a reserved int, the file name length, the offset and size of the data in
			/// the file, the options, the file name (wide when the status is OkayUnicode) and, on a
			/// peer connection, the address as hex text. The access mode is the one export() kept
			/// under hook + the reply key.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public ExportReply(lornevia.toolkit.Proxy proxy, lornevia.toolkit.ReadBuffer message)
				: base(proxy, message)
			{
				message.skipInt();
				// The export key read here is what release later sends back to the server.
				this.key = message.getInt();
				// Status.lookup maps the wire int to one of eight Status instances; createMapping
				// accepts only Okay and OkayUnicode.
				this.status = lornevia.toolkit.imaging.Raster.ExportReply.Status.lookup(message.getInt());
				this.domain = lornevia.toolkit.imaging.Raster.ExportDomain.lookup(message.getInt());
				this.xmode = lornevia.toolkit.imaging.Raster.ExportMode.lookup(message.getInt());
				int bits = message.getInt();
				message.skipInt();
				int length = message.getInt();
				this.offset = message.getInt();
				this.size = message.getInt();
				this.opts = lornevia.toolkit.imaging.RasterOptions.construct(message, bits);
				// length was read earlier, before offset, size and the options, but the name
				// itself sits after the options, so its read comes last in the fixed part.
				this.file = status == lornevia.toolkit.imaging.Raster.ExportReply.Status.OkayUnicode ? message.getWideString(length) : message.getString(length);
				// The hex address is optional; when no bytes remain, an empty string stands in so
				// the next line yields 0.
				string text = message.remaining() <= 0 ? "" : message.getString();
				// Parsed as base 16, so the text "7f00" gives 32512. A result of 0 makes
				// createMapping fall back to the file mapping.
				this.address = text.Length > 0 ? java.lang.Long.parseLong(text, 16) : 0;
				// remove, not get: the stored mode is consumed by the first reply for this key and
				// is no longer kept in the association.
				this.mode = (lornevia.toolkit.imaging.Memory.Access)proxy.getAssociation().remove(Raster.hook + base.key);
			}

			public lornevia.toolkit.Mapping createMapping()
			{
				// Only Okay and OkayUnicode produce a mapping. Any other status, such as NoData or
				// MappingFailure, throws here.
				if (status != lornevia.toolkit.imaging.Raster.ExportReply.Status.Okay && status !=
					 lornevia.toolkit.imaging.Raster.ExportReply.Status.OkayUnicode)
				{
					throw new java.lang.IllegalStateException("failed export: " + status.ToString());
				}
				// Shared memory is handed out directly only on a peer connection whose reply
				// carried a nonzero address. Every other case falls back to mapping the named file
				// at the given offset and size.
				if (proxy.connection.isPeer() && address != 0)
				{
					return new PeerMapping(this);
				}
				else
				{
					return new FileMapping(this, this.file, this.offset, this.size);
				}
			}

			public void dispose()
			{
				// dispose is idempotent. The key is zeroed after the first release, so later calls
				// release nothing and only clear the address.
				lock (this)
				{
					// Only the first call with a nonzero key lowers the outstanding count through
					// disengage and sends the unlock through release.
					if (key != 0)
					{
						((lornevia.toolkit.imaging.Raster)proxy).disengage();
						((lornevia.toolkit.imaging.Raster)proxy).release(key, mode);
						// Zeroing the key under the reply's lock is what makes a second dispose,
						// from either mapping type, release nothing.
						key = 0;
					}
					address = 0;
				}
			}

			public lornevia.toolkit.imaging.RasterOptions options()
			{
				return opts;
			}

			/// <summary>
			/// Formats an ExportReply for logging. It reads the same fields in the same order as
			/// the constructor, but does not build a reply object.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(56)]
			public sealed class Decoder : lornevia.toolkit.Proxy.ReplyDecoder
			{
				public override java.lang.StringBuffer decode(lornevia.toolkit.ReadBuffer message
					, java.lang.StringBuffer sb)
				{
					// The base decoder handles the common header first. The skipInt that follows
					// matches the skip at the start of the constructor.
					sb = base.decode(message, sb);
					message.skipInt();
					sb.append(": ").append(java.lang.Class.FromType(typeof(lornevia.toolkit.imaging.Raster.ExportReply
						)).getName()).append(" ... ");
					sb.append(" key: ").append(message.getInt());
					sb.append(" status: ").append(lornevia.toolkit.imaging.Raster.ExportReply.Status.lookup
						(message.getInt()));
					sb.append(" domain: ").append(lornevia.toolkit.imaging.Raster.ExportDomain.lookup
						(message.getInt()));
					sb.append(" xmode: ").append(lornevia.toolkit.imaging.Raster.ExportMode.lookup(message
						.getInt()));
					// The field order here must follow the export reply's wire layout. The
					// file-name length is read before the name itself, which comes after the
					// options. The address is present only if bytes remain.
					int bits = message.getInt();
					// This skipped int sits between the option mask and the file-name length, the
					// same reserved slot the constructor skips.
					message.skipInt();
					int length = message.getInt();
					sb.append(" offset: ").append(message.getInt());
					sb.append(" length: ").append(message.getInt());
					sb.append(" opts: ").append(lornevia.toolkit.imaging.RasterOptions.construct(message
						, bits));
					sb.append(" file: ").append(message.getString(length));
					string address = message.remaining() <= 0 ? "" : message.getString();
					if (address.Length > 0)
					{
						sb.append(" address: 0x").append(address);
					}
					return sb;
				}

				[com.ms.vjsharp.cor.JavaFlags(0)]
				public Decoder()
				{
				}
			}

			/// <summary>
			/// Export outcome codes, 0 through 7, as the server sends them. NoAccelerator and
			/// DomainError are private but lookup can still return them.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Status : lornevia.toolkit.utility.Ordinal
			{
				private const int RASEXP_OK = 0;

				private const int RASEXP_NO_ACCELERATOR = 1;

				private const int RASEXP_DOMAIN_ERROR = 2;

				private const int RASEXP_MMAP_NOT = 3;

				private const int RASEXP_BAD_MALLOC = 4;

				private const int RASEXP_NO_PERM = 5;

				/// <summary>
				/// Declared before the Status instances on purpose: static initializers run in
				/// textual order, so each constructor below registers into a list that already
				/// exists.
				/// </summary>
				private static readonly java.util.Vector ordinals = new java.util.Vector();

				/// <summary>
				/// Only Okay and OkayUnicode let createMapping succeed. OkayUnicode also makes the
				/// constructor read the file name as a wide string.
				/// </summary>
				public static readonly lornevia.toolkit.imaging.Raster.ExportReply.Status Okay = new Status("Okay", RASEXP_OK);

				private static readonly lornevia.toolkit.imaging.Raster.ExportReply.Status NoAccelerator = new Status("NoAccelerator", RASEXP_NO_ACCELERATOR);

				private static readonly lornevia.toolkit.imaging.Raster.ExportReply.Status DomainError = new Status("DomainError", RASEXP_DOMAIN_ERROR);

				public static readonly lornevia.toolkit.imaging.Raster.ExportReply.Status MappingFailure = new Status("MappingFailure", RASEXP_MMAP_NOT);

				public static readonly lornevia.toolkit.imaging.Raster.ExportReply.Status AllocationFailure = new Status("AllocationFailure", RASEXP_BAD_MALLOC);

				public static readonly lornevia.toolkit.imaging.Raster.ExportReply.Status PermissionFailure = new Status("PermissionFailure", RASEXP_NO_PERM);

				private const int RASEXP_OK_UNICODE_FNAME = 6;

				public static readonly lornevia.toolkit.imaging.Raster.ExportReply.Status OkayUnicode = new Status("OkayUnicode", RASEXP_OK_UNICODE_FNAME);

				private const int RASEXP_NO_DATA = 7;

				public static readonly lornevia.toolkit.imaging.Raster.ExportReply.Status NoData = new Status("NoData", RASEXP_NO_DATA);

				/// <summary>
				/// Each instance registers its name and wire value in ordinals, which lookup then
				/// searches.
				/// </summary>
				private Status(string name, int value)
					: base(name, value, lornevia.toolkit.imaging.Raster.ExportReply.Status.ordinals)
				{
				}

				/// <summary>
				/// Resolves a wire int to its Status through the shared Ordinal lookup over
				/// ordinals.
				/// </summary>
				[com.ms.vjsharp.cor.JavaFlags(8)]
				public static lornevia.toolkit.imaging.Raster.ExportReply.Status lookup(int value
					)
				{
					return (lornevia.toolkit.imaging.Raster.ExportReply.Status)lornevia.toolkit.utility.Ordinal.lookup
						(value, lornevia.toolkit.imaging.Raster.ExportReply.Status.ordinals);
				}
			}

			/// <summary>
			/// Mapping over memory the server exposes by address on a peer connection. All four
			/// accessors read through to the reply, and dispose delegates to it.
			/// </summary>
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Mapping;")]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			public class PeerMapping : lornevia.toolkit.Mapping
			{
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				private lornevia.toolkit.imaging.Raster.ExportReply reply;

				/// <summary>
				/// The file name, length and offset are still reported on this path, even though
				/// the mapping is identified by its address.
				/// </summary>
				public virtual string filename()
				{
					return this.reply.file;
				}

				public virtual int length()
				{
					return this.reply.size;
				}

				public virtual int offset()
				{
					return this.reply.offset;
				}

				public virtual long address()
				{
					return this.reply.address;
				}

				/// <summary>
				/// Ends the export by disposing the reply, which releases the export key once.
				/// </summary>
				public virtual void dispose()
				{
					this.reply.dispose();
				}

				public PeerMapping(lornevia.toolkit.imaging.Raster.ExportReply reply)
				{
					this.reply = reply;
					if (null == reply)
					{
						com.ms.vjsharp.lang.ObjectImpl.getClass(reply);
					}
				}
			}

			/// <summary>
			/// Fallback mapping over the named file at the reply's offset and size, used whenever
			/// createMapping does not hand out an address.
			/// </summary>
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			public class FileMapping : lornevia.toolkit.imaging.MappedFile
			{
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				private lornevia.toolkit.imaging.Raster.ExportReply reply;

				/// <summary>
				/// The export is released first, and the base mapping is disposed in finally, so
				/// the file mapping is closed even if release throws.
				/// </summary>
				public override void dispose()
				{
					try
					{
						this.reply.dispose();
					}
					finally
					{
						// Runs whether or not reply.dispose succeeded.
						base.dispose();
					}
				}

				public FileMapping(lornevia.toolkit.imaging.Raster.ExportReply reply, string file
					, long offset, int size)
					: base(file, offset, size)
				{
					this.reply = reply;
					if (null == reply)
					{
						com.ms.vjsharp.lang.ObjectImpl.getClass(reply);
					}
				}
			}
		}

		/// <summary>
		/// Starts an export whose answer is an ExportReply. The request packs the key, the domain,
		/// the export mode, the byte total from options and then the options themselves.
		/// </summary>
		public virtual void export(lornevia.toolkit.Proxy.Listener listener, object token, lornevia.toolkit.imaging.RasterOptions
			 options, lornevia.toolkit.imaging.Memory.Access mode)
		{
			// The access mode is stored under hook + key, so it can be found again when the
			// matching reply arrives. The key is the same one sent in the request.
			int key = addListener(listener, token);
			// This entry must exist before the request goes out, because the reply constructor
			// removes it as soon as the reply arrives.
			getAssociation().put(Raster.hook + key, mode);
			// Exports are always requested in the Host domain. ReadOnly access maps to
			// ExportMode.ReadOnly, and every other access maps to ReadWrite.
			new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
				.RAS_EXPORT_LOCK).pack(key).pack(lornevia.toolkit.imaging.Raster.ExportDomain.Host
				.value).pack(lornevia.toolkit.imaging.Raster.ExportMode.lookup(mode).value).pack
				(options.totalBytes()).pack(options).send();
		}

		/// <summary>
		/// Asynchronous form of export. The AsyncReply both receives the ExportReply and is
		/// returned to the caller.
		/// </summary>
		public virtual lornevia.util.AsyncResult export(object token, lornevia.toolkit.imaging.RasterOptions
			 options, lornevia.toolkit.imaging.Memory.Access mode)
		{
			lornevia.toolkit.utility.AsyncReply result = new lornevia.toolkit.utility.AsyncReply
				(this);
			export(result, token, options, mode);
			return result;
		}

		private const int RAS_REPLY_EXPORT = 173;

		/// <summary>
		/// Wire values for export access; they are decoded with lookup(int) and encoded from
		/// Memory.Access by lookup(Access).
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class ExportMode : lornevia.toolkit.utility.Ordinal
		{
			/// <summary>
			/// As with the other Ordinal types, ordinals is declared before the instances so that
			/// their constructors can register into it.
			/// </summary>
			private static readonly java.util.Vector ordinals = new java.util.Vector();

			public static readonly lornevia.toolkit.imaging.Raster.ExportMode ReadOnly = new ExportMode("ReadOnly");

			public static readonly lornevia.toolkit.imaging.Raster.ExportMode ReadWrite = new ExportMode("ReadWrite");

			private ExportMode(string name)
				: base(name, lornevia.toolkit.imaging.Raster.ExportMode.ordinals)
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static lornevia.toolkit.imaging.Raster.ExportMode lookup(int value)
			{
				return (lornevia.toolkit.imaging.Raster.ExportMode)lornevia.toolkit.utility.Ordinal
					.lookup(value, lornevia.toolkit.imaging.Raster.ExportMode.ordinals);
			}

			/// <summary>
			/// Two-way choice: ReadOnly gives ReadOnly, and every other access, including
			/// WriteOnce, gives ReadWrite.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static lornevia.toolkit.imaging.Raster.ExportMode lookup(lornevia.toolkit.imaging.Memory.Access
				 mode)
			{
				return mode == lornevia.toolkit.imaging.Memory.Access.ReadOnly ? lornevia.toolkit.imaging.Raster.ExportMode
					.ReadOnly : lornevia.toolkit.imaging.Raster.ExportMode.ReadWrite;
			}
		}

		/// <summary>
		/// RAS_PULL_MODE carries the pull key, an enabled flag (1 or 0) and a timeout, in that
		/// order. enablePull, disablePull and release all use this layout.
		/// </summary>
		private const int RAS_PULL_MODE = 294;

		private const int RAS_PULL_ENABLED = 1;

		private const int RAS_PULL_DISABLED = 0;

		private const int RAS_EXPORT_UNLOCK = 539;

		private const int RAS_EXPORT_UNLOCK_OFF = 555;

		/// <summary>
		/// 0 means pull is off. Any other value is the listener key from enablePull, which unpull
		/// clears.
		/// </summary>
		private int pullKey = 0;

		/// <summary>
		/// Target domain of an export. export() always sends Host, while the reply may report
		/// either value.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class ExportDomain : lornevia.toolkit.utility.Ordinal
		{
			private static readonly java.util.Vector ordinals = new java.util.Vector();

			public static readonly lornevia.toolkit.imaging.Raster.ExportDomain Host = new ExportDomain("Host");

			public static readonly lornevia.toolkit.imaging.Raster.ExportDomain Accelerator = new ExportDomain("Accelerator");

			private ExportDomain(string name)
				: base(name, lornevia.toolkit.imaging.Raster.ExportDomain.ordinals)
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static lornevia.toolkit.imaging.Raster.ExportDomain lookup(int value)
			{
				return (lornevia.toolkit.imaging.Raster.ExportDomain)lornevia.toolkit.utility.Ordinal
					.lookup(value, lornevia.toolkit.imaging.Raster.ExportDomain.ordinals);
			}
		}

		/// <summary>
		/// Locked read of pullKey; PullReply.dispatch and release both consult it.
		/// </summary>
		public virtual bool isPullEnabled()
		{
			lock (this)
			{
				return pullKey != 0;
			}
		}

		/// <summary>
		/// Registers a single pull listener and asks the server to start pull deliveries, which
		/// then come back as PullReply messages.
		/// </summary>
		public virtual void enablePull(lornevia.toolkit.Proxy.Listener listener, object token
			)
		{
			lock (this)
			{
				// Only one pull registration may exist at a time. Call disablePull before enabling
				// again.
				if (pullKey != 0)
				{
					throw new java.lang.UnsupportedOperationException("pull already enabled"
						);
				}
				else
				{
					// The key is stored before the request goes out, so isPullEnabled is already
					// true for any PullReply that arrives right after sending.
					pullKey = addListener(listener, token);
					// The current pull timeout is sent here, so setPullTimeout only affects later
					// enablePull calls.
					new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
						.RAS_PULL_MODE).pack(pullKey).pack(lornevia.toolkit.imaging.Raster.RAS_PULL_ENABLED
						).pack(timeout).send();
				}
			}
		}

		/// <summary>
		/// Clears the pull state and returns the old key, or 0 if pull was not enabled. It also
		/// consumes one engaged count when pull was enabled.
		/// </summary>
		private int unpull()
		{
			// Same lock as enablePull and disablePull, so clearing the key and lowering the count
			// cannot interleave with those methods.
			lock (this)
			{
				lornevia.toolkit.imaging.Raster raster = this;
				int key = pullKey;
				// With the key at 0 nothing changes and 0 is returned, so calling twice is
				// harmless.
				if (key != 0)
				{
					pullKey = 0;
					raster.disengage();
					removeListener(key);
				}
				return key;
			}
		}

		/// <summary>
		/// Ends pull deliveries on the server and, through unpull, on this side as well.
		/// </summary>
		public virtual void disablePull()
		{
			// The lock is held across the check and the send, so a concurrent enablePull cannot
			// slip in between them.
			lock (this)
			{
				lornevia.toolkit.imaging.Raster raster = this;
				// Disabling when pull is already off sends nothing.
				if (pullKey == 0)
				{
					return;
				}
				// unpull runs as an argument, so the old key is packed and the local state is
				// cleared before sending. With pullKey at 7, the message carries 7, 0, 0 and
				// pullKey becomes 0.
				new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
					.RAS_PULL_MODE).pack(raster.unpull()).pack(lornevia.toolkit.imaging.Raster.RAS_PULL_DISABLED
					).pack(0).send();
			}
		}

		/// <summary>
		/// Count of Engaged pull replies not yet consumed. engaged() raises it, and disengage()
		/// lowers it from ExportReply.dispose, unpull and importFile; loadPending reports whether
		/// it is above 0.
		/// </summary>
		private int outstanding;

		/// <summary>
		/// Called from ExportReply.dispose under that reply's lock, and it takes this raster's lock
		/// as well. Another path that takes these two locks in the opposite order would risk
		/// deadlock.
		/// </summary>
		private void release(int key, lornevia.toolkit.imaging.Memory.Access mode)
		{
			lock (this)
			{
				lornevia.toolkit.imaging.Raster raster = this;
				// The combined unlock-and-disable message is used only for a WriteOnce export
				// while pull is enabled. Every other case sends a plain unlock carrying only the
				// key.
				int RAS_EXPORT_UNLOCK = this.isPullEnabled() == false || mode != lornevia.toolkit.imaging.Memory.Access.WriteOnce
					 ? lornevia.toolkit.imaging.Raster.RAS_EXPORT_UNLOCK : lornevia.toolkit.imaging.Raster
					.RAS_EXPORT_UNLOCK_OFF;
				// The local name shadows the constant and holds whichever request code was chosen
				// on the line above.
				lornevia.toolkit.imaging.Raster.Specific message = new lornevia.toolkit.imaging.Raster.Specific
					(this, RAS_EXPORT_UNLOCK);
				// The export key always comes first. The pull fields are appended only for the
				// combined unlock-and-disable message.
				message.pack(key);
				if (RAS_EXPORT_UNLOCK == lornevia.toolkit.imaging.Raster.RAS_EXPORT_UNLOCK_OFF)
				{
					// unpull() clears pullKey and removes the pull listener before the message is
					// sent. The pull key sent here is therefore the last one that was enabled.
					message.pack(raster.unpull()).pack(lornevia.toolkit.imaging.Raster.RAS_PULL_DISABLED
						).pack(0);
				}
				message.send();
				// After every release, a posted task runs MappedFile.clean(), so cleanup of mapped
				// files happens later and does not run on this call path.
				this.connection.postmaster.post(lornevia.toolkit.imaging.Raster.cleaner, lornevia.toolkit.imaging.Raster.quiescent
					);
			}
		}

		/// <summary>
		/// Server status for the pull registration. Replies share the pull key, so several may
		/// arrive for one enablePull.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class PullReply : lornevia.toolkit.Proxy.Reply
		{
			public readonly lornevia.toolkit.imaging.Raster.PullReply.Status status;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public PullReply(lornevia.toolkit.Proxy proxy, lornevia.toolkit.ReadBuffer
				 message)
				: base(proxy, message)
			{
				// Like the other replies, the first int after the base header is skipped before
				// the status is read.
				message.skipInt();
				this.status = lornevia.toolkit.imaging.Raster.PullReply.Status.lookup(message.getInt
					());
			}

			/// <summary>
			/// Overridden to return getToken(key). In this class the pull listener itself is
			/// removed only by unpull's removeListener.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override object removeToken(int key)
			{
				return this.getToken(key);
			}

			public override void dispatch()
			{
				// An Off reply removes the pull token. The listener is not invoked for it.
				if (status == lornevia.toolkit.imaging.Raster.PullReply.Status.Off)
				{
					removeToken(key);
				}
				else if (((lornevia.toolkit.imaging.Raster)proxy).isPullEnabled())
				{
					// Each Engaged reply raises the outstanding count. Export release and import
					// each lower it by one.
					if (status == lornevia.toolkit.imaging.Raster.PullReply.Status.Engaged)
					{
						lornevia.toolkit.imaging.Raster.engaged(proxy);
					}
					invoke();
				}
				else
				{
					// Replies that arrive after pull was disabled on this side are logged and
					// dropped.
					lornevia.toolkit.Connection.getLogger().debug("Pull disabled: no listener for PullReply@status: "
						 + status);
				}
			}

			/// <summary>
			/// Pull states Off, On, Engaged and Denied. dispatch treats Off and Engaged specially,
			/// and On and Denied are only passed on to the listener.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Status : lornevia.toolkit.utility.Ordinal
			{
				private static readonly java.util.Vector ordinals = new java.util.Vector();

				public static readonly lornevia.toolkit.imaging.Raster.PullReply.Status Off = new Status("Off");

				public static readonly lornevia.toolkit.imaging.Raster.PullReply.Status On = new Status("On");

				public static readonly lornevia.toolkit.imaging.Raster.PullReply.Status Engaged = new Status("Engaged");

				public static readonly lornevia.toolkit.imaging.Raster.PullReply.Status Denied = new Status("Denied");

				private Status(string name)
					: base(name, lornevia.toolkit.imaging.Raster.PullReply.Status.ordinals)
				{
				}

				[com.ms.vjsharp.cor.JavaFlags(8)]
				public static lornevia.toolkit.imaging.Raster.PullReply.Status lookup(int value)
				{
					return (lornevia.toolkit.imaging.Raster.PullReply.Status)lornevia.toolkit.utility.Ordinal
						.lookup(value, lornevia.toolkit.imaging.Raster.PullReply.Status.ordinals);
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(56)]
			public sealed class Decoder : lornevia.toolkit.Proxy.ReplyDecoder
			{
				public override java.lang.StringBuffer decode(lornevia.toolkit.ReadBuffer message
					, java.lang.StringBuffer sb)
				{
					sb = base.decode(message, sb);
					sb.append(": ").append(java.lang.Class.FromType(typeof(lornevia.toolkit.imaging.Raster.PullReply
						)).getName()).append(" ... ");
					message.skipInt();
					sb.append(lornevia.toolkit.imaging.Raster.PullReply.Status.lookup(message.getInt
						()));
					return sb;
				}

				[com.ms.vjsharp.cor.JavaFlags(0)]
				public Decoder()
				{
				}
			}
		}

		/// <summary>
		/// Server notice that the raster's content was discarded or swapped, delivered to listeners
		/// added with addDisposeListener.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class DisposedEvent : lornevia.toolkit.Proxy.Event
		{
			public readonly lornevia.toolkit.imaging.Raster.DisposedEvent.Action action;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public DisposedEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer
				 message)
				: base(source, message)
			{
				// A single int selects the Action; nothing else is read after it.
				this.action = lornevia.toolkit.imaging.Raster.DisposedEvent.Action.lookup(message
					.getInt());
			}

			/// <summary>
			/// Two-value Ordinal that follows the same registration pattern as the other status
			/// types.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Action : lornevia.toolkit.utility.Ordinal
			{
				private static readonly java.util.Vector ordinals = new java.util.Vector();

				public static readonly lornevia.toolkit.imaging.Raster.DisposedEvent.Action Discarded = new Action("Discarded");

				public static readonly lornevia.toolkit.imaging.Raster.DisposedEvent.Action Swapped = new Action("Swapped");

				private Action(string name)
					: base(name, lornevia.toolkit.imaging.Raster.DisposedEvent.Action.ordinals)
				{
				}

				[com.ms.vjsharp.cor.JavaFlags(8)]
				public static lornevia.toolkit.imaging.Raster.DisposedEvent.Action lookup(int value
					)
				{
					return (lornevia.toolkit.imaging.Raster.DisposedEvent.Action)lornevia.toolkit.utility.Ordinal
						.lookup(value, lornevia.toolkit.imaging.Raster.DisposedEvent.Action.ordinals
						);
				}
			}

			/// <summary>
			/// Formats the event for logging: the base header, then the type name, then the Action
			/// after skipping the same leading int.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(56)]
			public sealed class Decoder : lornevia.toolkit.Proxy.ReplyDecoder
			{
				public override java.lang.StringBuffer decode(lornevia.toolkit.ReadBuffer message
					, java.lang.StringBuffer sb)
				{
					sb = base.decode(message, sb);
					sb.append(": ").append(java.lang.Class.FromType(typeof(lornevia.toolkit.imaging.Raster.DisposedEvent
						)).getName()).append(" ... ");
					message.skipInt();
					sb.append(lornevia.toolkit.imaging.Raster.DisposedEvent.Action.lookup(message.getInt
						()));
					return sb;
				}

				[com.ms.vjsharp.cor.JavaFlags(0)]
				public Decoder()
				{
				}
			}
		}

		/// <summary>
		/// Reply code that constructReply maps to PullReply.
		/// </summary>
		private const int RAS_REPLY_PULL = 295;

		/// <summary>
		/// Event code used both by the dispose listener methods and by constructEvent.
		/// </summary>
		private const int PRE_RAS_DISPOSED = 129;

		/// <summary>
		/// Listener receives DisposedEvent instances.
		/// </summary>
		public virtual void addDisposeListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.addEventListener(lornevia.toolkit.imaging.Raster.PRE_RAS_DISPOSED
				, listener);
		}

		public virtual void removeDisposeListener(lornevia.toolkit.Proxy.Listener listener)
		{
			this.removeEventListener(lornevia.toolkit.imaging.Raster.PRE_RAS_DISPOSED
				, listener);
		}

		/// <summary>
		/// Request code for importFile.
		/// </summary>
		private const int RAS_IMPORTW = 554;

		/// <summary>
		/// Keeps the low 32 bits of the offset. For example, 0x1_0000_0010 gives 0x10, and the high
		/// part is sent separately.
		/// </summary>
		private static int loword(long offset)
		{
			// The mask is applied before the narrowing cast, so bit 31 of the offset becomes the
			// sign bit of the result.
			return unchecked((int)(offset & 0xFFFFFFFFL));
		}

		/// <summary>
		/// Keeps the high 32 bits of the offset. For example, 0x1_0000_0010 gives 0x1.
		/// </summary>
		private static int hiword(long offset)
		{
			// This is an arithmetic shift, so a negative offset such as -1 gives -1 here, and -1
			// from loword as well.
			return unchecked((int)(offset >> 32));
		}

		/// <summary>
		/// Size of one packed int. The 24 in offset(file) equals six of these.
		/// </summary>
		private const int szCARD32 = 4;
		
		/// <summary>
		/// Size of the fixed part of an import request plus the file name as wide characters with a
		/// terminator, rounded up to a multiple of 8. For example, a 10-character name gives 24 +
		/// 11 * 2 = 46, which rounds up to 48.
		/// </summary>
		private static int offset(string file)
		{
			// Bytes are counted as UTF-16 code units, two per character, matching packWideString.
			int VARIABLE_OFFSET = 24 + (file.Length + 1) * 2;
			// Rounds up to a multiple of 8. An empty name gives 24 + 2 = 26, which becomes 33 / 8
			// * 8 = 32; a value that is already a multiple, such as 48, stays 48.
			VARIABLE_OFFSET = (VARIABLE_OFFSET + 7) / 8 * 8;
			return VARIABLE_OFFSET;
		}

		private const int RAS_REPLY_IMPORT = 299;

		/// <summary>
		/// Answer to importFile, carrying a status and whether the imported data is read-only.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class ImportReply : lornevia.toolkit.Proxy.Reply
		{
			public readonly lornevia.toolkit.imaging.Raster.ImportReply.Status status;

			public readonly bool @readonly;

			public ImportReply(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer
				 message)
				: base(source, message)
			{
				// The skipped int keeps the layout aligned with the other replies, which all skip
				// one int first.
				message.skipInt();
				this.status = lornevia.toolkit.imaging.Raster.ImportReply.Status.lookup(message.getInt
					());
				// Any nonzero wire value counts as read-only.
				this.@readonly = message.getInt() != 0;
			}

			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Status : lornevia.toolkit.utility.Ordinal
			{
				private static readonly java.util.Vector ordinals = new java.util.Vector();

				public static readonly lornevia.toolkit.imaging.Raster.ImportReply.Status Okay = new Status("Okay");

				public static readonly lornevia.toolkit.imaging.Raster.ImportReply.Status MappingFailure = new Status("MappingFailure");

				public static readonly lornevia.toolkit.imaging.Raster.ImportReply.Status AllocationFailure = new Status("AllocationFailure");

				public static readonly lornevia.toolkit.imaging.Raster.ImportReply.Status PermissionFailure = new Status("PermissionFailure");

				private Status(string name)
					: base(name, lornevia.toolkit.imaging.Raster.ImportReply.Status.ordinals)
				{
				}

				[com.ms.vjsharp.cor.JavaFlags(8)]
				public static lornevia.toolkit.imaging.Raster.ImportReply.Status lookup(int value
					)
				{
					return (lornevia.toolkit.imaging.Raster.ImportReply.Status)lornevia.toolkit.utility.Ordinal
						.lookup(value, lornevia.toolkit.imaging.Raster.ImportReply.Status.ordinals);
				}
			}
		}

		/// <summary>
		/// The 64-bit file offset travels as two ints, high part first. The packed value from
		/// offset(file) tells the server where the options begin after the padded name.
		/// </summary>
		public virtual void importFile(lornevia.toolkit.Proxy.Listener listener, object token
			, lornevia.toolkit.imaging.RasterOptions options, string file, long offset)
		{
			// The local alias only points back to this proxy.
			lornevia.toolkit.imaging.Raster raster = this;
			// Starting an import consumes one engaged pull delivery, so the outstanding count
			// drops by one. It never goes below zero.
			raster.disengage();
			// The packed layout must match offset(file): six ints (24 bytes) come first, then the
			// wide-string name, then padding to 8, then the options. Changing the field count or
			// order requires changing offset(file) as well.
			new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
				.RAS_IMPORTW).pack(addListener(listener, token)).pack(hiword(offset
				)).pack(loword(offset)).pack(lornevia.toolkit.imaging.Raster.offset(file)).pack(
				options.totalBytes()).pack(0).packWideString(file).pad(8).pack(options).send();
		}

		/// <summary>
		/// Shared payload of CapturedEvent and NewEvent. The fields are read into named ints and a
		/// RasterOptions keyed by fixed option numbers.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class InfoEvent : lornevia.toolkit.Proxy.Event
		{
			public readonly int src_ext_han;

			public readonly lornevia.toolkit.imaging.RasterOptions opts;

			public readonly int stride;

			public readonly int loaded;

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public InfoEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer
				 message)
				: base(source, message)
			{
				// Fields are read in wire order. The int after option 12 is read and discarded to
				// keep the later fields aligned.
				this.src_ext_han = message.getInt();
				// Options are built one key at a time from single ints or a float, unlike
				// InfoReply, which uses a bit mask.
				this.opts = new lornevia.toolkit.imaging.RasterOptions();
				this.opts.add(16, message.getInt
					());
				this.opts.add(17, message.getInt
					());
				this.stride = message.getInt();
				this.opts.add(13, message.getInt
					());
				this.opts.add(14, message.getInt
					());
				this.opts.add(12, message.getInt());
				message.getInt();
				this.loaded = message.getInt();
				this.opts.add(19, message.getFloat
					());
			}
		}

		private const int RAS_GET_IMATTR = 300;

		private const int RAS_SET_IMATTR = 301;

		private const int RAS_REPLY_IMATTR = 302;

		private const int MEM_QUERY_1 = 0;

		private const int MEM_QUERY_2 = 1;

		/// <summary>
		/// Task posted after each release; it runs the static MappedFile.clean and keeps no state
		/// of its own.
		/// </summary>
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class Cleaner : java.lang.Runnable
		{
			public virtual void run()
			{
				lornevia.toolkit.imaging.MappedFile.clean();
			}
			public Cleaner()
			{
			}
		}

		/// <summary>
		/// Second argument that release passes to postmaster.post along with cleaner.
		/// </summary>
		private static readonly int quiescent = 1000;

		/// <summary>
		/// One shared Cleaner serves every raster in the process.
		/// </summary>
		private static readonly java.lang.Runnable cleaner = new lornevia.toolkit.imaging.Raster.Cleaner
			();

		/// <summary>
		/// True while Engaged pull replies are still waiting to be consumed by an export release,
		/// an import or unpull.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual bool loadPending()
		{
			return outstanding > 0;
		}

		/// <summary>
		/// Static and takes the base Proxy type because PullReply.dispatch passes its proxy field.
		/// The cast assumes that field holds a Raster.
		/// </summary>
		private static void engaged(lornevia.toolkit.Proxy ras)
		{
			((lornevia.toolkit.imaging.Raster) ras).outstanding += 1;
		}

		/// <summary>
		/// Never goes below zero: with outstanding at 0 a call changes nothing, and with 2 it
		/// becomes 1.
		/// </summary>
		private void disengage()
		{
			// The check makes extra releases or imports harmless to the count.
			if (outstanding > 0)
			{
				outstanding -= 1;
			}
		}

		/// <summary>
		/// Called with the major and minor codes; the dedicated error classes read nothing from the
		/// buffer beyond what the base does.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override lornevia.toolkit.Proxy.Error constructError(int major, int minor, lornevia.toolkit.ReadBuffer
			 message)
		{
			// Majors outside 401 to 414 go to the base proxy. Inside that range, majors without a
			// dedicated class become a plain BaseError.
			if (major < lornevia.toolkit.imaging.Raster.BaseError.InputConnected ||
                major > lornevia.toolkit.imaging.Raster.BaseError.OperationFailure)
			{
				// For example, major 400 is outside the range and goes to the base proxy, while
				// 405 (InvalidExportKey) falls to the default case below.
				return base.constructError(major, minor, message);
			}
			else
			{
				// Four codes have their own classes. The other ten codes in 401 to 414 produce a
				// plain BaseError whose code can still be read by the caller.
				switch (major)
				{ 
					case lornevia.toolkit.imaging.Raster.BaseError.OperationFailure
						:
					{
						return new lornevia.toolkit.imaging.Raster.OperationFailure(this, message);
					}

					case lornevia.toolkit.imaging.Raster.BaseError.OperationParameterError
						:
					{
						return new lornevia.toolkit.imaging.Raster.OperationParameterError(this, message);
					}

					case lornevia.toolkit.imaging.Raster.BaseError.UnknownOption
						:
					{
						return new lornevia.toolkit.imaging.Raster.UnknownOptionWarning(this, message);
					}

					case lornevia.toolkit.imaging.Raster.BaseError.InputConnected
						:
					{
						return new lornevia.toolkit.imaging.Raster.InputConnectedWarning(this, message);
					}

					default:
					{
						return new lornevia.toolkit.imaging.Raster.BaseError(this, message);
					}
				}
			}
		}

		/// <summary>
		/// Raster error base class. Its public constants are the major codes constructError checks
		/// against.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class BaseError : lornevia.toolkit.Proxy.BaseError
		{
			/// <summary>
			/// Private and outside the range that constructError dispatches, so major 400 itself
			/// goes to the base proxy.
			/// </summary>
			private const int PR_ERR_RAS = 400;

			public const int InputConnected = 401;

			public const int NotLoaded = 402;

			public const int UnknownOption = 403;

			public const int BadOption = 404;

			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const int InvalidExportKey = 405;

			public const int NoTable = 406;

			public const int PullDenied = 407;

			public const int UnknownPullClient = 408;

			public const int PullExpired = 409;

			public const int RedundantPullEnable = 410;

			public const int RedundantPullDisable = 411;

			public const int OperationParameterError = 412;

			public const int OperationNotFound = 413;

			/// <summary>
			/// Upper bound of the range constructError handles; InputConnected is the lower bound.
			/// </summary>
			public const int OperationFailure = 414;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public BaseError(lornevia.toolkit.imaging.Raster owner, lornevia.toolkit.ReadBuffer
				 message)
				: base(owner, message)
			{
			}
		}

		/// <summary>
		/// Dedicated error for major 414. specific() supplies its message suffix.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class OperationFailure : lornevia.toolkit.imaging.Raster.BaseError
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public OperationFailure(lornevia.toolkit.imaging.Raster owner, lornevia.toolkit.ReadBuffer
				 message)
				: base(owner, message)
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override string specific()
			{
				return "... operation failed";
			}
		}

		/// <summary>
		/// Dedicated error for major 403. The message includes the minor code, for example "...
		/// unknown option [7]" when the minor is 7.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class UnknownOptionWarning : lornevia.toolkit.imaging.Raster.BaseError
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public UnknownOptionWarning(lornevia.toolkit.imaging.Raster owner, lornevia.toolkit.ReadBuffer
				 message)
				: base(owner, message)
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override string specific()
			{
				return "... unknown option [" + this.getMinor() + "]";
			}
		}

		/// <summary>
		/// Dedicated error for major 401, with a fixed message suffix.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class InputConnectedWarning : lornevia.toolkit.imaging.Raster.BaseError
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public InputConnectedWarning(lornevia.toolkit.imaging.Raster owner, lornevia.toolkit.ReadBuffer
				 message)
				: base(owner, message)
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override string specific()
			{
				return "... request (load/info/clear) ignored on connected raster";
			}
		}

		/// <summary>
		/// Dedicated error for major 412. Like UnknownOptionWarning, it appends the minor code in
		/// brackets.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class OperationParameterError : lornevia.toolkit.imaging.Raster.BaseError
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public OperationParameterError(lornevia.toolkit.imaging.Raster owner, lornevia.toolkit.ReadBuffer
				 message)
				: base(owner, message)
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override string specific()
			{
				return "... operation parameter error [" + this.getMinor() + "]";
			}
		}

		/// <summary>
		/// Request builder bound to this raster. Every outgoing message in the class is built
		/// through it, as new Specific(this, code), then packed and sent.
		/// </summary>
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class Specific : lornevia.toolkit.Proxy.Specific
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private lornevia.toolkit.imaging.Raster owner;

			/// <summary>
			/// owner.me() goes to the base builder, and the owner is also kept on this object.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Specific(lornevia.toolkit.imaging.Raster owner, int type)
				: base(owner.me(), type)
			{
				this.owner = owner;
				if (null == owner)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
				}
			}
		}

		/// <summary>
		/// Per-connection atom table holding the two swap-level atoms and IAP_INTEGER, which
		/// stale() uses.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class Names : lornevia.toolkit.utility.Atoms
		{
			/// <summary>
			/// Only these two names are preloaded. IAP_INTEGER is fetched by name in init.
			/// </summary>
			private static readonly string[] names = { "SWAP_LEVEL", "SWAP_PULL_LEVEL"
				 };

			public int SWAP_LEVEL;

			public int SWAP_PULL_LEVEL;

			public int IAP_INTEGER;

			/// <summary>
			/// Private constructor: instances are created only by NamesFactory through getInstance.
			/// </summary>
			private Names(lornevia.toolkit.Connection connection)
				: base(connection)
			{
				this.preload(lornevia.toolkit.imaging.Raster.Names.names);
			}

			/// <summary>
			/// Association key under which the shared instance is stored on the connection.
			/// </summary>
			private const string KEY = "..oereserved.Raster.Names";

			public virtual void init()
			{
				// Each atom is fetched once per shared Names instance. A field that is still 0 is
				// treated as not yet resolved.
				if (this.SWAP_LEVEL == 0)
				{
					this.SWAP_LEVEL = this.get(lornevia.toolkit.imaging.Raster.Names.names
						[0]);
				}
				if (this.SWAP_PULL_LEVEL == 0)
				{
					this.SWAP_PULL_LEVEL = this.get(lornevia.toolkit.imaging.Raster.Names.names
						[1]);
				}
				if (this.IAP_INTEGER == 0)
				{
					this.IAP_INTEGER = this.get("IAP_INTEGER");
				}
			}

			/// <summary>
			/// Passed to the association lookup so that a Names can be created when none is stored
			/// under KEY yet.
			/// </summary>
			private static readonly lornevia.toolkit.Association.Factory FACTORY = new lornevia.toolkit.imaging.Raster.Names.NamesFactory
				();

			/// <summary>
			/// Both Raster constructors call this and then init, so the atoms are resolved before
			/// stale can use them.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static lornevia.toolkit.imaging.Raster.Names getInstance(lornevia.toolkit.Connection
				 connection)
			{
				// One Names instance is shared per connection, looked up through the connection's
				// association under KEY.
				return (lornevia.toolkit.imaging.Raster.Names)connection.getAssociation().
					get(lornevia.toolkit.imaging.Raster.Names.KEY, lornevia.toolkit.imaging.Raster.Names
					.FACTORY, connection);
			}

			/// <summary>
			/// Builds Names from the connection passed as args. The key argument is ignored.
			/// </summary>
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			public class NamesFactory : lornevia.toolkit.Association.Factory
			{
				public virtual object newInstance(string key, object args)
				{
					return new lornevia.toolkit.imaging.Raster.Names((lornevia.toolkit.Connection)
						args);
				}

				public NamesFactory()
				{
				}
			}
		}

		/// <summary>
		/// Sends the clear request with no payload and no listener key.
		/// </summary>
		public virtual void clear()
		{
			new lornevia.toolkit.imaging.Raster.Specific(this, lornevia.toolkit.imaging.Raster
				.RAS_CLEAR).send();
		}

		/// <summary>
		/// Sets two properties in turn, each taking the atom as the name and IAP_INTEGER as the
		/// type; the values array holds the single int.
		/// </summary>
		public virtual void stale(bool stale)
		{
			int[
				] values = new int[1];
			// Stale is written as 0 and not-stale as 1. The same value goes to both the swap level
			// and the swap-pull level.
			values[0] = stale ? 0 : 1;
			// The atoms come from the shared Names resolved in the constructor, so no atom lookup
			// happens on this path.
			this.setProperty(this.names.SWAP_LEVEL, this.names.IAP_INTEGER, values);
			this.setProperty(this.names.SWAP_PULL_LEVEL, this.names.IAP_INTEGER,
				values);
		}
	}
}
