using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.nio;
using java.util.concurrent;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.dicom.channels;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.imaging.codecs;
using lornevia.util;
namespace lornevia.data
{
	/// <summary>The primary implementation of the progressive loading policy.
	/// The basic flow of progressive operations is to load header information
	/// (such as the raster geometry and image specifications), and then
	/// load an instance of the raster on demand. The image can then be
	/// displayed immediately at the transfer syntax's level of independent
	/// reproducability, and optionally transformed to caller-request
	/// drawing parameters.
	/// </summary>
	[JavaInterfaces("3;lornevia/data/ProgressiveBulk;lornevia/data/MemoryBulk+Supplier;lornevia/data/ProgressiveBulk+Provider+Listener;")]
	public partial class ProgressiveBulkImpl:ProgressiveBulk, MemoryBulk.Supplier,
		ProgressiveBulk.Provider.Listener
	{
		/// <summary>Implementations use this value to indicate that the pixel
		/// data are not available.
		/// </summary>
		private const int Unavailable=-1;
		/// <summary>The transfer syntax's contribution to drawing order,
		/// if the requested order is within an acceptable range.
		/// </summary>
		private const int thumbnailOrder=4;
		/// <summary>The locus of changes to mutable variables.</summary>
		private readonly object @lock;
		/// <summary>The manager of object conveyance operations.
		/// </summary>
		private readonly ProgressiveBulk.Relay relay;
		/// <summary>The data set with which the bulk is associated.
		/// </summary>
		private readonly DataNode host;
		/// <summary>The object that provides progressive bytewise
		/// access.
		/// </summary>
		private ProgressiveBulk.Provider provider;
		/// <summary>The object that provides progressive exportation.
		/// </summary>
		private ProgressiveBulkImpl.Exporter exporter;
		/// <summary>The object that provides collective storage of image
		/// data.
		/// </summary>
		private Raster raster;
		/// <summary>The exception that an erroneous exportation yielded.
		/// </summary>
		private java.lang.Exception error;
		/// <summary>The flag that indicates whether periodic header requests
		/// are forwarded to the manager.
		/// </summary>
		private bool engaged;
		/// <summary>The flag that indicates whether header requests can
		/// propagate through changes.
		/// </summary>
		private bool enforced;
		/// <summary>The terminal invariant flag.</summary>
		private volatile bool terminated;
		/// <summary>The resume-replace invariant discrete value.
		/// </summary>
		private volatile int serial;
		/// <summary>The draw-change invariant discrete value.
		/// </summary>
		private volatile int reading;
		/// <summary>The pending thumbnail request, if any.</summary>
		private volatile ProgressiveBulkImpl.Thumbnail preview;
		private readonly Runnable headerThunk;
		private readonly Runnable readThunk;
		/// <summary>Creates a bulk instance associated with the given
		/// host data set, content provider and work manager.
		/// </summary>
		/// <param name="host">a data set with which the bulk should
		/// be associated.
		/// </param>
		/// <param name="provider">an entity for progressive bytewise
		/// access.
		/// </param>
		/// <param name="relay">a special agent for scheduling
		/// delayed work.
		/// </param>
		public ProgressiveBulkImpl(DataNode host, ProgressiveBulk.Provider
			provider, ProgressiveBulk.Relay relay)
		{
			@lock=new object();
			headerThunk=new HeaderThunk(this);
			readThunk=new ReadThunk(this);
			this.host=host;
			this.provider=provider;
			this.relay=relay;
			// The listener is registered only after every field is assigned, so a change event
			// from the provider finds the lock, the thunks and the relay in place.
			provider.notify(this);
		}

		/// <summary>Gets the name of the file with which the bulk is
		/// associated.
		/// </summary>
		/// <returns>the file's name, including extension
		/// and parent container(s).
		/// </returns>
		public virtual string getFileName()
		{
			string a=provider.uri();
			return a;
		}

		/// <summary>Gets the transfer syntax with which the bulk is
		/// associated.
		/// </summary>
		/// <returns>the UID assigned to the transfer syntax.
		/// </returns>
		public virtual string getTransferSyntax()
		{
			string a=provider.syntax();
			return a;
		}

		/// <summary>Runs progressive scaling logic for an attached
		/// raster, and sends a summary of the bulk's image header
		/// to the raster source.
		/// </summary>
		/// <param name="source">a request that the bulk was required.
		/// </param>
		/// <param name="host">a data set from the node hierarchy of
		/// the source of the request.
		/// </param>
		/// <param name="options">a set of settings whose
		/// scales and offets must be preserved.
		/// </param>
		/// <returns>true, unless the bulk has already been disposed.
		/// </returns>
		public virtual bool required(MemoryBulk source, DataSet
			host, DataSet options)
		{
			ProgressiveBulkImpl c=this;
			// The source must belong to the same data set given as host; any other pairing is
			// rejected before the lock is taken.
			if ((object)((ImagingAspect)(object)source).host()!=(object)host)
			{
				throw new IllegalArgumentException();
			}
			object a=@lock;
			lock (a)
			{
				if (terminated)
				{
					return false;
				}
				// Setting enforced before resuming lets the read loop go on after a thumbnail has
				// finished.
				enforced=true;
				c.resume(source);
			}
			return true;
		}

		/// <summary>Propagates a ceasation of progressive event reporting
		/// from a raster source.
		/// </summary>
		/// <param name="source">a memory organizer that will no longer
		/// report progressive loading plans.
		/// </param>
		/// <param name="host">the vessel of the organizer.
		/// </param>
		public virtual void disposed(MemoryBulk source, DataSet host)
		{
			ProgressiveBulkImpl b=this;
			object a=@lock;
			lock (a)
			{
				if (terminated)
				{
					return;
				}
				b.abort(null);
				enforced=false;
				if (exporter!=null)
				{
					exporter.reset();
				}
			}
		}

		/// <summary>Has no effect.
		/// </summary>
		/// <param name="source">the memory organizer in question.
		/// </param>
		/// <param name="host">the vessel of the organizer.
		/// </param>
		public virtual void failure(MemoryBulk source, DataSet host)
		{
		}

		/// <summary>Causes the bulk to send state events to a factory
		/// given earlier. This method should not be called unless
		/// required has been called.
		/// </summary>
		/// <param name="factory">the factory that binds the host.
		/// </param>
		public virtual void resume(ContextAspectFactory factory)
		{
			ProgressiveBulkImpl b=this;
			object a=@lock;
			lock (a)
			{
				if (terminated)
				{
					return;
				}
				enforced=true;
				b.resume((MemoryBulk)(object)factory.bind
					(host));
			}
		}

		/// <summary>Causes the bulk to stop sending state events to
		/// the factory if any is bound.
		/// </summary>
		public virtual void suspend()
		{
			object a=@lock;
			lock (a)
			{
				if (terminated)
				{
					return;
				}
				// Clearing both flags stops the read loop at its next reengage check.
				enforced=engaged=false;
			}
		}

		/// <summary>Generates a thumbnail of the bulk's visual data.
		/// @param factory the factory that will provide the thumbnail
		/// with a drawing context.
		/// @param order the minimum unit of drawing order for which
		/// view settings are available. Usually, this will be the
		/// order of the requesting component.
		/// @return an implementation-ready status of the thumbnail's
		/// discrete state.
		/// </summary>
		public virtual AsyncResult thumbnail(ContextAspectFactory factory,
			int order)
		{
			ProgressiveBulkImpl c=this;
			object a=@lock;
			lock (a)
			{
				if (terminated)
				{
					// After disposal, callers get a result whose state is always an
					// IllegalStateException, never a null.
					return new DisposedResult(this);
				}
				// Only one thumbnail request is kept at a time. Later calls return the same
				// pending result, whatever order they ask for, and do not restart loading.
				if (preview==null)
				{
					preview=new ProgressiveBulkImpl.Thumbnail(this, order);
					if (exporter!=null)
					{
						// An exporter that already exists is told straight away, so a thumbnail
						// can come from data that are already loaded.
						exporter.thumbnail();
					}
					c.resume((MemoryBulk)(object)factory.bind(
                        host));
				}
				return preview;
			}
		}

		/// <summary>Releases system resources, whether they are
		/// managed (memory) or unmanaged (file-system, network,
		/// or graphical).
		/// </summary>
		public virtual void dispose()
		{
			object a=@lock;
			lock (a)
			{
				if (terminated)
				{
					return;
				}
				// Both suspend and disposed return at once once terminated is set, so they must
				// run before the flag is raised here.
				suspend();
				if (raster!=null)
				{
					raster.clear();
				}
				// Passing nulls is allowed because disposed ignores its arguments and only aborts,
				// clears enforcement and rewinds the exporter.
				disposed(null, null);
				terminated=true;
			}
		}

		/// <summary>Causes the bulk to re-open a fresh input channel,
		/// and discard the image data produced from its buffered source.</summary>
		/// <exception cref="java.io.IOException">if the underlying image cannot be re-opened.</exception>
		public virtual void contentChanged()
		{
			ProgressiveBulkImpl b=this;
			if (terminated)
			{
				return;
			}
			object a=@lock;
			lock (a)
			{
				// At this point, resources may be available, but
				// they will all apply to the previous source;
				// therefore, they must be invalidated.
				serial++;
				// The order matters: close the channel first, then rewind the exporter to position
				// 0, and only then release the mapping that the exporter reads through.
				if (provider.isOpen())
				{
					provider.close();
				}
				if (exporter!=null)
				{
					exporter.reset();
				}
				if (provider.isMapped())
				{
					provider.release();
				}
				// Restart the progressive loading cycle.
				if (enforced)
				{
					engaged=true;
					b.execute(headerThunk);
				}
			}
		}

		/// <summary>Gets the position to which the bulk has been read in
		/// its underlying provider.
		/// </summary>
		/// <returns>the absolute position.
		/// </returns>
		public virtual int position()
		{
			return provider.position();
		}

		/// <summary>Gets the length of the bulk's underlying provider.
		/// </summary>
		/// <returns>the length of the original data, in bytes.
		/// </returns>
		public virtual int length()
		{
			int a=provider.length();
			return a;
		}

		/// <summary>Gets the order of the final pixel data exported
		/// from the raster, or Unavailable if the final pixel data
		/// have not been received.
		/// </summary>
		/// <returns>the order, or Unavailable.
		/// </returns>
		public virtual int available()
		{
			// -1 here is Unavailable and means no exporter exists yet.
			int a=exporter==null?-1:exporter.available();
			return a;
		}

		/// <summary>Gets the order of the visual data (without the layout)
		/// most-recently exported from the raster, or
		/// Unavailable if no visual data ready.
		/// </summary>
		/// <returns>the order, or Unavailable.
		/// </returns>
		public virtual int rendered()
		{
			int a=exporter==null?-1:exporter.rendered();
			return a;
		}

		/// <summary>Executes the given work task as quickly as possible,
		/// as if at the beginning of the queue.
		/// </summary>
		/// <param name="work">a task to be executed as
		/// soon as possible.
		/// </param>
		private void post(Runnable work)
		{
			// A relay may return null for either service; the platform default is used in that
			// case.
			Postmaster a=relay.postmaster();
			if (a!=null)
			{
				a.post(work);
			}
			else
			{
				Platform.postmaster().post(work);
			}
		}

		/// <summary>Executes the given work task as quickly as possible,
		/// in an unguaranteed order, but for certain in a separate thread.
		/// </summary>
		/// <param name="work">a task to be executed
		/// as soon as possible.
		/// </param>
		private void execute(Runnable work)
		{
			// Unlike post, no order is implied, and the work runs on a separate thread.
			Executor a=relay.executor();
			if (a!=null)
			{
				a.execute(work);
			}
			else
			{
				Platform.executor().execute(work);
			}
		}

		private lornevia.util.Logger logger()
		{
			lornevia.util.Logger a=lornevia.util.Logger.getLogger(Class.FromType(typeof(ProgressiveBulk)));
			return a;
		}

		/// <exception cref="CloneNotSupportedException"></exception>
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object a=base.MemberwiseClone();
			return a;
		}

		public override string ToString()
		{
			string a=ObjectImpl.jloToString(this);
			return a;
		}

		[JavaFlags(1058)]
		[JavaInterfaces("2;lornevia/toolkit/Proxy+Listener;java/lang/Runnable;")]
		private abstract partial class Exporter:Proxy.Listener, Runnable
		{
			[JavaFlags(0)]
			public int renderedOrder;
			[JavaFlags(0)]
			public RasterOptions options;
			[JavaFlags(64)]
			public volatile int serial;
			[JavaFlags(64)]
			public volatile bool exporting;
			[JavaFlags(0)]
			public Mapping mapping;
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private ProgressiveBulkImpl outer;
			public abstract bool advance();

			public abstract int available();

			public abstract void thumbnail();

			/// <exception cref="Exception"></exception>
			public abstract void transfer();

			public Exporter(ProgressiveBulkImpl _enclosing_, RasterOptions options)
			{
				this.outer=_enclosing_;
				if (this.outer==null)
				{
					ObjectImpl.getClass(_enclosing_);
				}
				this.renderedOrder=-1;
				this.options=options;
			}

			public virtual void update()
			{
				// The rendered order is updated on every call, even when an export is already
				// running.
				this.renderedOrder=available();
				// The exporting flag keeps a second export from starting while one is running. The
				// serial copied here ties the export to the source that was current when it began.
				if (!exporting)
				{
					exporting=true;
					serial=this.outer.serial;
					this.outer.raster.export(this, null, options, Memory.Access.ReadWrite
						);
				}
			}

			public virtual void reset()
			{
				// Rewinding to position 0 makes the next read cycle start from the beginning of
				// the data.
				this.renderedOrder=-1;
				this.outer.provider.position(0);
			}

			public virtual int rendered()
			{
				int a=this.renderedOrder;
				return a;
			}

			/// <exception cref="CloneNotSupportedException"></exception>
			[JavaFlags(1)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				object a=base.MemberwiseClone();
				return a;
			}

			public override string ToString()
			{
				string a=ObjectImpl.jloToString(this);
				return a;
			}
		}

		/// <summary>The JPEG 2000 exporter.
		/// </summary>
		private partial class Jp2Exporter:ProgressiveBulkImpl.Exporter
		{
			public const int J2K_REQUIRED_LEVEL=5202;
			public const int J2K_STREAM_SIZE=5203;
			/// <summary>Indicates that a thumbnail be drawn using the
			/// lowest resolution data.
			/// </summary>
			public const int THUMBNAIL_ORDER=4;
			/// <summary>Performs the decoding itself.
			/// </summary>
			[JavaFlags(0)]
			public Jp2ImageCodec codec;
			/// <summary>Identifies the quality factor that this exporter
			/// requests.
			/// </summary>
			[JavaFlags(0)]
			public int level;
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProgressiveBulkImpl outer;

			public Jp2Exporter(ProgressiveBulkImpl _enclosing_, RasterOptions options):base(_enclosing_, options)
			{
				this.outer=_enclosing_;
				if (this.outer==null)
				{
					ObjectImpl.getClass(_enclosing_);
				}
				this.level=-1;
				// The output size is the decoded pixel count times the pixel size. For example, 2
				// bytes per pixel at 512 rows by 512 columns needs 524288 bytes.
				options.replaceTotalBytes(this.pixelSizeInBytes()*options.getRows
					()*options.getColumns());
				this.codec=new Jp2ImageCodec();
			}

			public override bool advance()
			{
				// The codec only sees the bytes up to the current read position, so the level it
				// reports grows as chunks arrive.
				int a=this.codec.available(this.outer.provider.address(), this.outer.provider.position
					());
				bool b;
				// The exporter counts as advanced only when the codec reports a positive level
				// that differs from the last one. Each new level also refreshes the thumbnail, so
				// a preview appears as soon as low-resolution data exist.
				if (a>0 && this.level!=a)
				{
					this.level=a;
					this.thumbnail();
					b=true;
				}
				else
				{
					b=false;
				}
				return b;
			}

			/// <summary>
			/// The level goes back to -1 so that the first level reported after a restart counts as
			/// a change again.
			/// </summary>
			public override void reset()
			{
				this.level=-1;
				base.reset();
			}

			public override int available()
			{
				int a=this.level;
				return a;
			}

			/// <exception cref="Exception">
			///     if an I/O operation or an image error occurs during the
			///     decoding process.
			/// </exception>
			public override void transfer()
			{
				// Decoding uses only the bytes read so far (up to position), not the full length,
				// so it can run on partial data.
				ByteBuffer a=Platform.Nio.wrap(this.outer.provider.address(), this.outer.provider
					.position());
				ByteBuffer b=Platform.Nio.wrap(this.mapping.address(), this.mapping.length());
				this.codec.decode(a, b);
			}
		}

		/// <summary>An exporter that copies uncompressed pixel data
		/// directly into the mapping.
		/// </summary>
		private class RasExporter:ProgressiveBulkImpl.Exporter
		{
			/// <summary>The most recent position of the provider.</summary>
			[JavaFlags(0)]
			public int position;
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProgressiveBulkImpl outer;

			public RasExporter(ProgressiveBulkImpl _enclosing_, RasterOptions
				options):base(_enclosing_, options)
			{
				this.outer=_enclosing_;
				if (this.outer==null)
				{
					ObjectImpl.getClass(_enclosing_);
				}
				// Raw data are copied as they are, so the output size equals the provider's byte
				// length.
				options.replaceTotalBytes(_enclosing_.provider.length());
			}

			public override bool advance()
			{
				this.position=this.outer.provider.position();
				int b;
				// Finished only when no bytes remain between position and limit.
				if (this.outer.provider.remaining()!=0)
				{
					b=0;
				}
				else
				{
					b=1;
				}
				bool a=b!=0;
				return a;
			}

			public override int available()
			{
				// Raw pixels have no partial levels: the order is -1 (Unavailable) until every
				// byte has been read, and then 1.
				int a=this.outer.provider.remaining()!=0?-1:1;
				return a;
			}

			public override void thumbnail()
			{
				// Raw data cannot give an early preview, so a pending thumbnail with no state yet
				// is failed with UnsupportedOperationException. A thumbnail that already has a
				// state is left as it is.
				if (this.outer.preview==null || this.outer.preview.state()!=null)
				{
					return;
				}
				this.outer.preview.state(new UnsupportedOperationException(), null);
			}

			/// <exception cref="Exception">
			///     if an I/O operation or an image error occurs during the
			///     decoding process.
			/// </exception>
			public override void transfer()
			{
				// Copies the full length at once. The NIO put throws if the mapping holds fewer
				// bytes than that.
				ByteBuffer a=Platform.Nio.wrap(this.outer.provider.address(), this.outer.provider.length
					());
				ByteBuffer b=Platform.Nio.wrap(this.mapping.address(), this.mapping.length());
				b.put(a);
			}
		}

		/// <summary>A pending thumbnail result.</summary>
		[JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(34)]
		private class Thumbnail:AbstractAsyncResult, Runnable
		{
			[JavaFlags(16)]
			public readonly int order;
			[JavaFlags(64)]
			public volatile object result;
			[JavaFlags(64)]
			public volatile RasterOptions options;
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProgressiveBulkImpl outer;

			public Thumbnail(ProgressiveBulkImpl _enclosing_, int order)
			{
				this.outer=_enclosing_;
				if (this.outer==null)
				{
					ObjectImpl.getClass(_enclosing_);
				}
				// The requested order is clamped to the range 0 to 4. For example, -3 becomes 0
				// and 9 becomes 4, so the order never exceeds the lowest-resolution thumbnail
				// order.
				this.order=java.lang.Math.min(java.lang.Math.max(order, 0), 4);
			}

			public override object state()
			{
				object a=this.result;
				return a;
			}

			public virtual void state(object value, RasterOptions opts)
			{
				this.result=value;
				this.options=opts;
				// Completion is posted, not run inline, so listeners are notified through the
				// postmaster rather than on the loading thread.
				this.outer.post(this);
			}

			public override object identity()
			{
				object a=this.options;
				return a;
			}

			public virtual void run()
			{
				this.complete();
			}

			/// <exception cref="CloneNotSupportedException"></exception>
			[JavaFlags(1)]
			public override object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				object a=base.MemberwiseClone();
				return a;
			}

			public override string ToString()
			{
				string a=ObjectImpl.jloToString(this);
				return a;
			}
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;java/lang/Runnable;")]
		public partial class HeaderThunk:Runnable
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProgressiveBulkImpl outer;

			public HeaderThunk(ProgressiveBulkImpl _enclosing_)
			{
				this.outer=_enclosing_;
				if (_enclosing_==null)
				{
					ObjectImpl.getClass(_enclosing_);
				}
			}

			/// <exception cref="CloneNotSupportedException"></exception>
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				object a=base.MemberwiseClone();
				return a;
			}

			public override string ToString()
			{
				string a=ObjectImpl.jloToString(this);
				return a;
			}
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;java/lang/Runnable;")]
		public partial class ReadThunk:Runnable
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProgressiveBulkImpl outer;

			/// <summary>Decides whether loading should go on, and
			/// records the decision on the bulk.
			/// </summary>
			[JavaFlags(0)]
			public virtual bool reengage()
			{
				ProgressiveBulkImpl c=outer;
				int e;
				// Loading goes on only while engaged. When no caller enforces it, it also stops
				// once the pending thumbnail has a state, because the preview was the only reason
				// left to read. The decision is stored back on the bulk, so one "no" stays off
				// until something sets engaged again.
				if (!outer.engaged || !outer.enforced && outer.preview.state()!=null)
				{
					e=0;
				}
				else
				{
					e=1;
				}
				bool a=e!=0;
				c.engaged=e!=0;
				bool b=a;
				return b;
			}

			public ReadThunk(ProgressiveBulkImpl _enclosing_)
			{
				this.outer=_enclosing_;
				if (_enclosing_==null)
				{
					ObjectImpl.getClass(_enclosing_);
				}
			}

			/// <exception cref="CloneNotSupportedException"></exception>
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				object a=base.MemberwiseClone();
				return a;
			}

			public override string ToString()
			{
				string a=ObjectImpl.jloToString(this);
				return a;
			}
		}

		[JavaFlags(32)]
		public class DisposedResult:AbstractAsyncResult
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private ProgressiveBulkImpl outer;

			public override object state()
			{
				object a=new IllegalStateException();
				return a;
			}

			public override object identity()
			{
				object a=null;
				return a;
			}

			public DisposedResult(ProgressiveBulkImpl _enclosing_)
			{
				this.outer=_enclosing_;
				if (_enclosing_==null)
				{
					ObjectImpl.getClass(_enclosing_);
				}
			}

			/// <exception cref="CloneNotSupportedException"></exception>
			public override object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				object a=base.MemberwiseClone();
				return a;
			}

			public override string ToString()
			{
				string a=ObjectImpl.jloToString(this);
				return a;
			}
		}
	}

	/// <summary>The coordinator of bytewise file access and work execution.
	/// </summary>
	[JavaInterfaces("2;lornevia/data/CustomBulkReader+Factory;lornevia/data/ProgressiveBulk+Relay;"
		)]
	public class ProgressiveBulkFactory:CustomBulkReader.Factory, ProgressiveBulk.Relay
	{
		private ProgressiveBulk.Relay _relay;

		public ProgressiveBulkFactory()
		{
			this._relay=this;
		}

		public ProgressiveBulkFactory(ProgressiveBulk.Relay relay)
		{
			// A null relay falls back to this factory, which hands out the platform postmaster and
			// executor.
			this._relay=relay==null?this:relay;
		}

		/// <exception cref="IOException"></exception>
		public virtual bool create(DataNode node, DcmChannelReader.BulkInfo
			 info)
		{
			// Returns false, creating nothing, when this value is greater than 1.
			if (node.getIntAt(Dicom.numberOfFrames, 0, 0)>1)
			{
				return false;
			}
			ProgressiveBulkProvider a=new ProgressiveBulkProvider(new ProgressiveBulkSource(
				node, info));
            info.channel().close();
            node.set(Dicom.pixelData, new ProgressiveBulkImpl(node, a,
				this._relay));
			return true;
		}

		/// <exception cref="IOException"></exception>
		public virtual bool create(DataNode node, ProgressiveBulk.Provider
			 provider)
		{
			// Frame nodes are never given a progressive bulk.
			if (StringImpl.equals(node.definition
                ().getQName(), Dicom.Frame) || node.getIntAt(Dicom.numberOfFrames, 0, 0)>1
				)
			{
				return false;
			}
            node.set(Dicom.pixelData, new ProgressiveBulkImpl(node,
				provider, this._relay));
			return true;
		}

		public virtual bool render(DataNode host, ProgressiveBulk bulk)
		{
			int b;
			// Reports false only while something has been rendered but the final order 1 has not
			// yet arrived; in every other state it reports true.
			if (bulk.rendered()>0 && bulk.available()!=1)
			{
				b=0;
			}
			else
			{
				b=1;
			}
			bool a=b!=0;
			return a;
		}

		/// <exception cref="Exception"></exception>
		public virtual DcmInputChannel channel(string uri)
		{
			DcmInputChannel a=null;
			return a;
		}

		public virtual Postmaster postmaster()
		{
			Postmaster a=Platform.postmaster();
			return a;
		}

		public virtual Executor executor()
		{
			Executor a=Platform.executor();
			return a;
		}

		/// <exception cref="CloneNotSupportedException"></exception>
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object a=base.MemberwiseClone();
			return a;
		}

		public override string ToString()
		{
			string a=ObjectImpl.jloToString(this);
			return a;
		}
	}

	/// <summary>A simple provider with history and replacement.
	/// </summary>
	[JavaInterfaces("1;lornevia/data/ProgressiveBulk+Provider;")]
	public partial class ProgressiveBulkProvider:ProgressiveBulk.Provider
	{
		private static int localChunk;
		private static int remoteChunk;
		/// <summary>The full description of the image data.
		/// </summary>
		private ProgressiveBulkProvider.Source active;
		/// <summary>The description that takes effect at the next open.
		/// </summary>
		private ProgressiveBulkProvider.Source replace;
		/// <summary>The closeable input channel of the image.
		/// </summary>
		private DcmInputChannel channel;
		/// <summary>The receiver, if any, of replacement events.
		/// </summary>
		private ProgressiveBulk.Provider.Listener listener;
		/// <summary>The number of bytes read per chunk.</summary>
		private int chunk;
		/// <summary>The OS-level section that holds the image data.
		/// </summary>
		private PageFile.Section section;
		/// <summary>The OS-level mapping that represents the section
		/// as virtual memory.
		/// </summary>
		private PageFile.Mapping mapping;
		/// <summary>Indicates the limit to which data are available
		/// from the input of the channel.
		/// </summary>
		[JavaFlags(4)]
		public ByteBuffer buffer;
		private static readonly ByteBuffer Zero;

		/// <summary>Creates a provider using the given data source.
		/// No files are created, and no external resources are referenced
		/// until an input channel is opened.
		/// </summary>
		/// <param name="source">the data source.
		/// </param>
		public ProgressiveBulkProvider(ProgressiveBulkProvider.Source
			 source)
		{
			// Until a channel is opened, the shared Zero buffer stands in, so length, position and
			// remaining read from it rather than failing on a null buffer.
			buffer=ProgressiveBulkProvider.Zero;
			this.active=this.replace=source;
		}

		/// <summary>Gets the universal identifier of the file that with
		/// which this provider is associated.
		/// </summary>
		/// <returns>a path to the image data accessible via the available
		/// input channel.
		/// </returns>
		public virtual string uri()
		{
			string a=this.active.uri();
			return a;
		}

		/// <summary>Gets the keyword—or, UID—of the transfer syntax in
		/// which the image data are stored.
		/// </summary>
		/// <returns>a string indicating the transfer syntax.
		/// </returns>
		public virtual string syntax()
		{
			string a=this.active.syntax();
			return a;
		}

		/// <summary>Gets a summary of the input that the provider represents.
		/// The metadata may include limited information about pixel data.
		/// </summary>
		/// <returns>an object representing metadata about the input.
		/// </returns>
		public virtual DataSet metadata()
		{
			DataSet a=this.active.metadata();
			return a;
		}

		/// <summary>Indicates whether the provider is associated with
		/// an open file system connection.
		/// </summary>
		/// <returns>true, if the underlying connection is open; otherwise,
		/// false.</returns>
		public virtual bool isOpen()
		{
			int b;
			// A provider with no channel counts as closed.
			if (this.channel==null || !((java.nio.channels.spi.AbstractInterruptibleChannel
				)this.channel).isOpen())
			{
				b=0;
			}
			else
			{
				b=1;
			}
			bool a=b!=0;
			return a;
		}

		/// <summary>Reassociates the provider with an open file system
		/// connection, closing any connection that is already open.
		/// </summary>
		/// <param name="input">a means of establishing a connection to
		/// the URI of the data.
		/// </param>
		/// <exception cref="System.IO.IOException">if some file system error occurs.
		/// </exception>
		/// <seealso cref="isOpen">For the state of the connection.</seealso>
		public virtual void open(DcmInputChannel input)
		{
			if (this.channel!=null)
			{
				this.close();
			}
			// The replacement source takes effect only here, when a channel is opened; until then
			// active keeps the old description.
			this.active=this.replace;
			// The chunk size depends on where the data live: URIs starting with "http" use the
			// remote size, all others the local size.
			this.chunk=!StringImpl.startsWith(this.uri(), "http")?ProgressiveBulkProvider
				.localChunk:ProgressiveBulkProvider.remoteChunk;
			this.channel=this.active.open(input);
			// The buffer is allocated from the source's length before the position is reset to 0.
			this.allocate(this.active.length());
			this.position(0);
		}

		/// <summary>Reads the next chunk of data from the open channel.
		/// </summary>
		/// <returns>the number of bytes read, or a negative number at
		/// the end of the input.
		/// </returns>
		/// <exception cref="System.IO.IOException">if an error occurs while reading the input.
		/// </exception>
		public virtual int read()
		{
			int a=this.readNextChunk(this.channel);
			return a;
		}

		/// <summary>Ends the file system connection using a channel that was
		/// opened in open earlier.
		/// </summary>
		/// <exception cref="System.IO.IOException">if an error occurs while closing the input.
		/// </exception>
		public virtual void close()
		{
			if (channel.isOpen())
			{
                channel.close();
			}
		}

		/// <summary>Gets the configuration of the mutable source.</summary>
		/// <returns>the mutable portions of the input source.
		/// </returns>
		public virtual ProgressiveBulkProvider.Source source()
		{
			ProgressiveBulkProvider.Source a=this.active;
			return a;
		}

		/// <param name="replace">the replacement source.
		/// </param>
		/// <exception cref="System.IO.IOException">if the data in use cannot be released.
		/// </exception>
		public virtual void source(ProgressiveBulkProvider.Source
			 replace)
		{
			// Only the pending source is replaced here; the listener is told at once, and the
			// switch itself waits for the next open.
			this.replace=replace;
			ProgressiveBulk.Provider.Listener a=this.listener;
			if (a!=null)
			{
				a.contentChanged();
			}
		}

		/// <summary>Registers a listener to whom the underlying bulk can send
		/// events.
		/// </summary>
		/// <param name="listener">a recipient of change events.
		/// </param>
		public virtual void notify(ProgressiveBulk.Provider.Listener
			 listener)
		{
			this.listener=listener;
		}

		public virtual bool isMapped()
		{
			int b;
			if (this.mapping==null)
			{
				b=0;
			}
			else
			{
				b=1;
			}
			bool a=b!=0;
			return a;
		}

		public virtual long address()
		{
			long a=this.mapping.address();
			return a;
		}

		public virtual int length()
		{
			int a= buffer.limit();
			return a;
		}

		public virtual int position()
		{
			int a= buffer.position();
			return a;
		}

		public virtual void position(int value)
		{
            buffer.position(value);
		}

		public virtual int remaining()
		{
			int a= buffer.remaining();
			return a;
		}

		/// <param name="channel">an input from which to read.</param>
		/// <exception cref="System.IO.IOException"></exception>
		[JavaFlags(4)]
		public virtual int readNextChunk(java.nio.channels.ReadableByteChannel
			 channel)
		{
			// Caps each read at one chunk without losing the true end of the data. The old limit
			// is kept, the limit is cut to position+chunk (never past capacity) for this read, and
			// it is restored afterwards. For example, at position 1000 with a chunk of 4096 and a
			// capacity of 3000, this read may fill only up to byte 3000.
			int a= buffer.limit();
            buffer.limit(java.lang.Math.min(buffer
                .position()+this.chunk, buffer.capacity()));
			try
			{
				int b=channel.read(this.buffer);
				// At the end of the input, the saved limit becomes the current position, so the
				// restored limit marks how many bytes truly arrived, and length() reports that
				// count from then on.
				if (b<0)
				{
					a= buffer.position();
				}
				return b;
			}
			finally
			{
                buffer.limit(a);
			}
		}

		/// <exception cref="CloneNotSupportedException"></exception>
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object a=base.MemberwiseClone();
			return a;
		}

		public override string ToString()
		{
			string a=ObjectImpl.jloToString(this);
			return a;
		}

		[JavaInterface]
		[JavaFlags(1545)]
		public interface Source
		{
			/// <summary>Returns the source's identifier.</summary>
			/// <returns>the URI that specifies the file.
			/// </returns>
			string uri();

			/// <summary>Gets the syntax of the file.</summary>
			/// <returns>the UID that indicates the transfer syntax
			/// in which bulk data are encoded.
			/// </returns>
			string syntax();

			/// <summary>Opens a channel to the source.</summary>
			/// <param name="input">the channel that was successfully opened
			/// to the whole file, or null.
			/// </param>
			/// <returns>the specification of the bulk-bytes until
			/// (but excluding) the end of the bulk-data element
			/// </returns>
			/// <exception cref="System.IO.IOException"></exception>
			DcmInputChannel open(DcmInputChannel input);

			/// <summary>Gets a data set that describes where bulk data
			/// can be found.
			/// </summary>
			/// <returns>a data set that will not be changed.
			/// </returns>
			DataSet metadata();

			/// <summary>Determines how many bytes are involved if the
			/// file is re-opened.
			/// </summary>
			/// <returns>the number of bytes to expect from the source,
			/// or a non-positive number if unknown.
			/// </returns>
			int length();
		}
	}
}
