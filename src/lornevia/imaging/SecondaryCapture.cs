using System.ComponentModel;
using com.ms.vjsharp.cor;
namespace lornevia.imaging
{
	
	using AsyncResult = lornevia.util.AsyncResult;
	using BulkMapping = lornevia.data.BulkMapping;
	using DataSet = lornevia.data.model.DataSet;
	using Proxy = lornevia.toolkit.Proxy;
	using Interposer = lornevia.toolkit.imaging.Interposer;
	using Raster = lornevia.toolkit.imaging.Raster;
	using RasterExporter = lornevia.toolkit.imaging.Topology.RasterExporter;
	using VirtualWindow = lornevia.toolkit.imaging.VirtualWindow;
	
	/// <summary> Models a collection of graphics and text captured to a static image.</summary>
	public class SecondaryCapture:ImageFrame
	{
		
		private RasterExporter source;
		private readonly Snapshot _snap;
		
		/// <summary> Constructs secondary capture bulk source.
		/// 
		/// </summary>
		/// <param name="host">    host data 
		/// </param>
		/// <param name="factory"> factory for creating image frame bulk sources 
		/// </param>
		[JavaFlags(0)]
		public SecondaryCapture(DataSet host, lornevia.core.ContextAspectFactory factory):base(host, factory)
		{
			_snap = new Snapshot(this);
		}
		
		[JavaFlags(0x4)]
		public override void  setupAsync()
		{
			base.setupAsync();
			// The capture supplier is registered under the pixel-data tag, so reading pixel data
			// on the host runs obtain through CaptureBulk.
			host().setAt(0x7FE00010, 0, new CaptureBulk(this));
		}
		
		[JavaFlags(0x4)]
		public override void  engage()
		{
		}
		
		[JavaFlags(0x4)]
		public override void  disengage()
		{
		}
		
		public override bool canWrite()
		{
			return false;
		}
		
		public override bool canImport()
		{
			return false;
		}
		
		public override AsyncResult importMapping(BulkMapping mapping, DataSet options, bool @readonly)
		{
			throw new java.lang.UnsupportedOperationException();
		}
		
		public override void  setSupplier(lornevia.data.MemoryBulk.Supplier source)
		{
			throw new java.lang.UnsupportedOperationException();
		}
		
		/// <summary> Augments base class return types to add capture capability.
		/// 
		/// </summary>
		/// <param name="params">  optional parameters obtained with bulk, and override host values 
		/// </param>
		/// <param name="readonly"> true if bulk access is readonly 
		/// </param>
		public override AsyncResult obtain(DataSet @params, bool @readonly)
		{
			// Only read-only access is accepted; a writable request throws before any capture work
			// is queued.
			if (!@readonly)
			{
				throw new java.lang.IllegalArgumentException("bulk access is readonly");
			}
			// The result polls until the snapshot completes, so a caller may obtain before the
			// source has been captured.
			return new CapturedAsyncResult(this, @params, @readonly).init();
		}
		
		/// <summary> Sets input as a combination of image and presentation states.
		/// 
		/// If the presentation state is null it is derived from the image 
		/// attribution.
		/// 
		/// </summary>
		/// <param name="image"> source image status data 
		/// </param>
		/// <param name="ps">    optional source presentation state data 
		/// 
		/// </param>
		/// <returns> result for intialised source 
		/// </returns>
		public virtual AsyncResult setSource(DataSet image, DataSet ps)
		{
			// Rows and columns are read before the presentation state is bound, and the window is
			// sized to the host's own geometry.
			int height = host().getIntAt(0x280010, 0);
			int width = host().getIntAt(0x280011, 0);
			if (ps == null)
			{
				// A derived presentation state is cached so it stays reachable for as long as this
				// capture uses it.
				ps = lornevia.data.dicom.SoftcopyPresentation.derive((lornevia.data.model.DataNode) image);
				cache(ps);
			}
			PresentationStateView aspect = (PresentationStateView) factory().bind(ps);
			// disengageable as virtual window is not added as remoted child to 
			// this - it is just set as this's source
			lornevia.toolkit.imaging.VirtualWindow window = lornevia.toolkit.imaging.VirtualWindow.newInstance(connection());
			lornevia.toolkit.imaging.Viewport viewport = aspect.attach(window);
			aspect.update(window, new java.awt.Dimension(width, height));
			ImageFrame img = (ImageFrame) factory().bind(image);
			// attach input and output
			viewport.setRasterInput(img.raster());
			window.addInput(viewport);
			AsyncResult result = setSource(window);
			// make this source for this secondary capture
			return result;
		}
		
		/// <summary> Sets input as an immediate raster point.
		/// 
		/// </summary>
		/// <param name="image"> source image data 
		/// 
		/// </param>
		/// <returns> result for initalised source 
		/// </returns>
		public virtual AsyncResult setSource(DataSet image)
		{
			ImageFrame img = (ImageFrame) factory().bind(image);
			return setSource(img.raster());
		}
		
		public virtual AsyncResult setSource(RasterExporter source)
		{
			AsyncResult result;
			// A source can be set only once per capture; a second call returns null and leaves the
			// first source and snapshot untouched.
			if (this.source != null)
			{
				result = null;
			}
			else
			{
				this.source = source;
				if (source is VirtualWindow)
				{
					VirtualWindow window = (VirtualWindow) source;
					// only virtual windows support setting display format
					System.String photometric = (System.String) host().getAt(0x280004, 0, "");
					VirtualWindow.Format format = VirtualWindow.Format.TrueColor32;
					lornevia.toolkit.imaging.ScreenDisplay.Scheme scheme = lornevia.toolkit.imaging.ScreenDisplay.Scheme.Greyscale;
					// RGB keeps 32-bit true colour; anything else picks its format from
					// bits-stored, e.g. 8 gives PseudoColor8, 12 gives Grayscale12, and any other
					// value, such as 10 or 16, gives Grayscale16.
					if (photometric.Equals("RGB"))
					{
						format = VirtualWindow.Format.TrueColor32;
					}
					else
					{
						// choose the format from the stored bit depth
						int bpp = host().getIntAt(0x280101, 0, 8);
						format = (bpp == 8)?VirtualWindow.Format.PseudoColor8:((bpp == 12)?VirtualWindow.Format.Grayscale12:VirtualWindow.Format.Grayscale16);
					}
					window.setFormat(format);
					window.setScheme(scheme);
					// Here a missing dimension falls back to 128, while the overload taking image
					// and presentation state falls back to 0.
					int width = host().getIntAt(0x280011, 0, 128);
					int height = host().getIntAt(0x280010, 0, 128);
					window.open(new java.awt.Dimension(width, height));
					raster().setInput(window);
				}
				// The snapshot is started after the source field is set, because init reads
				// owner.source as the capture's proxy.
				_snap.init();
				// Obtaining right away queues the export, which keeps reposting itself until the
				// snapshot completes.
				result = obtain(null, true);
			}
			return result;
		}

		[JavaFlags(0x20), InnerAttribute]
		public class Snapshot:lornevia.util.AbstractAsyncResult
		{
			private Interposer interposer;
			
			/// <summary> Interposee notifies once super source has been captured into.</summary>
			private readonly Proxy.Listener interposee;
			private int cols;
			private int rows;
			
			/// <summary> Informs of locked display page size.</summary>
			private readonly Proxy.Listener informer;
			
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
			private SecondaryCapture owner;
			
			public virtual void  init()
			{
				interposer = Interposer.newInstance(owner.connection());
				interposer.capture(interposee, null, (Proxy) owner.source, owner.raster());
			}
			
			
			/// <summary> Conforms column and row data to configured raster.</summary>
			private void  conform()
			{
				DataSet host = owner.host();
				int cols = host.getIntAt(0x280011, 0, 0);
				int rows = host.getIntAt(0x280010, 0, 0);
				// The host is rewritten only when its geometry differs from the captured raster,
				// and it is updated as one batch so listeners see rows and columns change
				// together.
				if (rows != this.rows || cols != this.cols)
				{
					host.beginUpdate();
					host.setAt(0x280010, 0, this.rows);
					host.setAt(0x280011, 0, this.cols);
					host.endUpdate();
				}
			}
			
			public override System.Object state()
			{
				return null;
			}
			
			public override System.Object identity()
			{
				return null;
			}
			[JavaFlags(0)]
			public Snapshot(SecondaryCapture a)
			{
				owner = a;
				interposee = new CaptureListener(this);
				cols = 0;
				rows = 0;
				informer = new InfoListener(this);
			}
			
			/// <summary> Handles the reply of the capture operation.</summary>

			[JavaFlags(0x20), InnerAttribute, JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
			public class CaptureListener:Proxy.Listener
			{
				[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
				private Snapshot snapshot;
				
				public virtual void  occurred(Proxy.Message m)
				{
					Interposer.CaptureReply reply = (Interposer.CaptureReply) m;
					if (reply.status == Interposer.CaptureReply.Status.Okay)
					{
						// On success the captured raster is queried for its geometry; completion
						// waits for that reply, not for this one.
						snapshot.owner.raster().queryInfo(snapshot.informer, null);
					}
					else
					{
						// On a failed capture the snapshot never completes, so pending results
						// time out after their expiry.
						ImagingContext.logger().error(new System.Text.StringBuilder().Append("failed capture <" ).Append(reply.status).Append(">").ToString());
					}
				}
				public CaptureListener(Snapshot a)
				{
					snapshot = a;
				}
			}
			
			/// <summary> Callback occurs once source's geometry info become available.</summary>

			[JavaFlags(0x20), JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;"), InnerAttribute]
			public class InfoListener:Proxy.Listener
			{
				[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
				private Snapshot snapshot;
				
				public virtual void  occurred(Proxy.Message m)
				{
					Raster.InfoReply info = (Raster.InfoReply) m;
					snapshot.cols = info.opts.getColumns();
					snapshot.rows = info.opts.getRows();
					// Fields are cleared and the host is conformed before complete, so waiting
					// results see the final rows and columns.
					snapshot.interposer = null;
					snapshot.conform();
					// close virtual source to guarantee target now owns its resource
					if (snapshot.owner.source is VirtualWindow)
					{
						((VirtualWindow) snapshot.owner.source).close();
					}
					// Clearing the source lets setSource accept a new one after this capture has
					// finished.
					snapshot.owner.source = null;
					snapshot.complete();
				}
				public InfoListener(Snapshot a)
				{
					snapshot = a;
				}
			}
		}
		
		
		/// <summary> Exports a captured graphic.</summary>

		[JavaFlags(0x20), InnerAttribute]
		public class CapturedAsyncResult:ImageFrame.ExportAsyncResult
		{
			[JavaFlags(0x10)]
			public readonly long expiry;
			
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
			private SecondaryCapture owner;
			
			public CapturedAsyncResult(SecondaryCapture a, DataSet @params, bool @readonly):base(a, @params, @readonly)
			{
				owner = a;
				// Expiry is thirty seconds from now in Unix-epoch milliseconds; subtracting the
				// ticks for 1970-01-01 and dividing by 10000 turns .NET ticks into milliseconds.
				expiry = (System.DateTime.UtcNow.Ticks - 621355968000000000) / 10000 + 30000;
			}
			
			public override void  run()
			{
				// reinvoke requests until snapshot's captured
				if (owner._snap.isCompleted())
				{
					base.run();
				}
				else
				{
					if ((System.DateTime.UtcNow.Ticks - 621355968000000000) / 10000 > expiry)
					{
						throw new java.lang.IllegalStateException("result timed out");
					}
					// The result is reposted to itself every 50 ms until the snapshot completes or
					// the expiry passes.
					owner.connection().postmaster.post(this, 50);
				}
			}
			
			[JavaFlags(0x0)]
			public override int total(lornevia.data.EncodedBulk bulk)
			{
				return 0;
			}
			
			[JavaFlags(0x0)]
			public override lornevia.data.EncodedBulk ebulk()
			{
				return null;
			}
		}
		
		/// <summary> Bulk supplier captures user graphic and content as a raster image.</summary>

		[JavaFlags(0x20), JavaInterfaces("1;lornevia/data/DeferredBulk;"), InnerAttribute]
		public class CaptureBulk : lornevia.data.DeferredBulk
		{
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
			private SecondaryCapture owner;
			
			public virtual AsyncResult provide()
			{
				return owner.obtain(null, true);
			}
			
			public virtual System.String getFileName()
			{
				return null;
			}
			
			public virtual System.String getTransferSyntax()
			{
				// These are the DICOM implicit VR little endian and explicit VR big endian
				// transfer syntaxes, chosen to match the platform's byte order.
				return lornevia.util.Platform.isLittleEndian() ? "1.2.840.10008.1.2" : "1.2.840.10008.1.2.2";
			}
			public CaptureBulk(SecondaryCapture a)
			{
				owner = a;
			}
		}
	}
}
