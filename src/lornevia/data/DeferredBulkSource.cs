/*
 * Transfers pixel data whose bulk is not yet available. The constructor asks the deferred bulk to
 * provide itself. ProvideListener follows chained deferred bulks until a concrete one arrives,
 * stores it in src and hands it to the base provide step. When the deferred bulk is a BulkEngager,
 * it also decides whether to import and whether to stream, and while active it runs queued jobs
 * itself instead of the shared pool.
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
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class DeferredBulkSource : AbstractBulkSource {
		private lornevia.data.model.Bulk src = null;
		private readonly AsyncResult.Listener listener;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public DeferredBulkSource(lornevia.data.model.DataSet host, MemoryBulk target, lornevia.data.model.DataSet opts) : base(host, target, opts) {
			listener = new DeferredBulkSource.ProvideListener(this);
			DeferredBulk bulk = (DeferredBulk) source();
			bulk.provide().notify(listener);
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void  queue(java.lang.Runnable job) {
			// source() here is the cached deferred bulk, not the resolved src.
			if (this.source() is BulkEngager) {
				BulkEngager eng = (BulkEngager) this.source();
				if (eng.isActive()) {
					eng.transfer(job);
					return ;
				}
			}
			base.queue(job);
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool shouldImport() {
			return (this.source() is BulkEngager)?((BulkEngager) this.source()).shouldImport():base.shouldImport();
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public bool shouldStream() {
			return (this.source() is BulkEngager) && ((BulkEngager) this.source()).shouldStream();
		}
		public override void  run() {
			try {
				// A mapping is streamed only when the engager asks for it and a stream can be
				// taken from it; otherwise it is transferred as a mapping.
				if (src is BulkMapping) {
					if (shouldStream()) {
						if (src is BulkStreaming) {
							transfer(((BulkStreaming) src).getStream());
						} else if (src is DcmBulkMapping) {
							transfer(((DcmBulkMapping) src).getStream());
						} else {
							transfer((BulkMapping) src);
						}
					}
					else {
						transfer((BulkMapping) src);
					}
				}
				else if (src is BulkStreaming) {
					transfer(((BulkStreaming) src).getStream());
				}
				else {
					lornevia.util.Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).error("invalid deferred bulk");
					erase(null);
				}
			}
			finally {
				// Cleared whatever happens, so a second run without a new provide takes the error
				// branch.
				src = null;
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		public class ProvideListener : AsyncResult.Listener {
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private DeferredBulkSource owner;
			virtual public void  completed(AsyncResult result) {
				lornevia.data.model.Bulk next = (lornevia.data.model.Bulk) result.state();
				// Another deferred bulk restarts the wait with the same listener.
				if (next is DeferredBulk) {
					((DeferredBulk) next).provide().notify(owner.listener);
				}
				else {
					owner.src = next;
					owner.provide(owner.src);
				}
			}
			public ProvideListener(DeferredBulkSource b) {
				owner = b;
				if (b == null) {
					throw new System.NullReferenceException();
				}
			}
		} //end of class ProvideListener
	} //end of class DeferredBulkSource
} //end of namespace lornevia.data
