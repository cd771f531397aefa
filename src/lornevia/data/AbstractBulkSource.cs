/*
 * Drives one pixel-data transfer into a MemoryBulk as a runnable job. A subclass constructor calls
 * provide with its source. A BulkMapping the target can import goes to importMapping; every other
 * source, and an import that reports false, goes to export, which asks the target for a mapping.
 * When that mapping arrives it is stored in dst, and the source queues itself so that the subclass
 * run performs the transfer. The listeners are created first in the constructor because subclass
 * constructors call provide straight after it.
 */
namespace lornevia.data
{
	using System;
	using System.Management;
	using System.ComponentModel;

	using lornevia.imaging;
	using lornevia.data.dicom;
	using lornevia.toolkit;
	using lornevia.util;
	[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
	[com.ms.vjsharp.cor.JavaFlags(1056)]
	public abstract partial class AbstractBulkSource : java.lang.Runnable {
		public abstract void  run();
		/// <summary>
		/// Shared by every source, so jobs queued from all instances run through this one pool.
		/// </summary>
		private static readonly SyncThreadPool transferor = new SyncThreadPool();
		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly lornevia.data.model.DataSet host;
		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly MemoryBulk target;
		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly lornevia.data.model.DataSet opts;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public BulkMapping dst = null;
		private lornevia.data.model.Bulk _source = null;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public AbstractBulkSource(lornevia.data.model.DataSet host, MemoryBulk target, lornevia.data.model.DataSet opts) {
			onImport = new AbstractBulkSource.ImportListener(this);
			onExport = new AbstractBulkSource.ExportListener(this);
			this.host = host;
			this.target = target;
			this.opts = opts;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public lornevia.data.model.Bulk source() {
			// Resolved once and cached, so the host lookup and the stream replacement happen only
			// on the first call.
			if (_source == null) {
				_source = source(host);
				// A streaming bulk that is not also a mapping is replaced by its stream, so
				// subclasses see the stream and not the wrapper.
				if (!(_source is BulkMapping) && _source is BulkStreaming) {
					_source = ((BulkStreaming) _source).getStream();
				}
			}
			return _source;
		}
		private readonly AsyncResult.Listener onImport;
		private readonly AsyncResult.Listener onExport;
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		public class ImportListener : AsyncResult.Listener {
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private AbstractBulkSource owner;
			virtual public void  completed(AsyncResult result) {
				java.lang.Boolean val = (java.lang.Boolean) result.state();
				// The result state is a Boolean. False means the import did not take place, so the
				// target is asked for a mapping instead. True calls queue with null, which the
				// base queue ignores, so no job is added to the pool.
				if (!val.booleanValue()) {
					owner.export();
				}
				else {
					owner.queue(null);
				}
			}
			public ImportListener(AbstractBulkSource b) {
				owner = b;
				if (b == null) {
					throw new System.NullReferenceException();
				}
			}
		} //end of class ImportListener
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		public class ExportListener : AsyncResult.Listener {
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private AbstractBulkSource owner;
			virtual public void  completed(AsyncResult result) {
				owner.dst = (BulkMapping) result.state();
				owner.queue(owner);
			}
			public ExportListener(AbstractBulkSource b) {
				owner = b;
				if (b == null) {
					throw new System.NullReferenceException();
				}
			}
		} //end of class ExportListener
		[com.ms.vjsharp.cor.JavaFlags(12)]
		public static lornevia.data.model.Bulk source(lornevia.data.model.DataSet host) {
			// Prefers Dicom.framePixelData when the host contains it, else Dicom.pixelData, and
			// always takes the bulk at index 0; a null host gives null.
			return host == null?null:host.getBulkAt(host.contains(Dicom.framePixelData)?Dicom.framePixelData:Dicom.pixelData, 0, null);
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public void  provide(lornevia.data.model.Bulk source) {
			AbstractBulkSource alias = this;
			// Only a mapping can be imported; any other source, including null, goes to export.
			if (source is BulkMapping && shouldImport()) {
				target.importMapping((BulkMapping) source, opts, true).notify(onImport);
				return ;
			}
			alias.export();
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public bool shouldImport() {
			return target.canImport();
		}
		private void  export() {
			target.obtain(opts, false).notify(onExport);
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public void  queue(java.lang.Runnable job) {
			if (job != null) {
				transferor.queueWorkItem(job);
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public void  erase(java.lang.Exception reason) {
			BulkSupplier.blank.clear(target, host, opts, reason);
		}
	} //end of class AbstractBulkSource
} //end of namespace lornevia.data
