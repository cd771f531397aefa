/*
 * Supplies a MemoryBulk with a transfer job for a host's pixel data and decides the free result.
 * required picks a source class by the kind of bulk the host holds, stores the new job as the
 * host's pixel-data aspect under this context, and returns the free policy. failure stores an
 * error source instead. The policy is the bulk itself when it implements Policy; otherwise it is a
 * shared DefaultPolicy that reads preferences, whose defaults depend on whether the data can be
 * reloaded.
 */
namespace lornevia.data
{
	using System;
	using System.Management;

	[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/data/MemoryBulk+Supplier;lornevia/data/model/Context;")]
	public class BulkSupplier : MemoryBulk.Supplier, lornevia.data.model.Context {
		virtual public bool @required(MemoryBulk target, lornevia.data.model.DataSet host, lornevia.data.model.DataSet options) {
			// Constructing a source starts its import or export at once, so the job is already
			// under way when it is coupled.
			couple(host, newInstance(host, target, options));
			// Uses the static free method, which lets a bulk that implements Policy override the
			// default policy.
			bool val = BulkSupplier.free(host, options);
			return val;
		}
		virtual public void  failure(MemoryBulk target, lornevia.data.model.DataSet host) {
			couple(host, new ErrorBulkSource(target, host));
		}
		virtual public void  disposed(MemoryBulk source, lornevia.data.model.DataSet host) {
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public void  couple(lornevia.data.model.DataSet host, System.Object source) {
			host.aspects(this).set(lornevia.data.dicom.Dicom.pixelData, source);
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public System.Object newInstance(lornevia.data.model.DataSet host, MemoryBulk target, lornevia.data.model.DataSet opts) {
			// The order of the checks matters: a bulk that is both a mapping and a stream gets a
			// MappingBulkSource.
			lornevia.data.model.Bulk bulk = AbstractBulkSource.source(host);
			System.Object job;
			if (bulk is BulkMapping) {
				job = new MappingBulkSource(host, target, opts);
			}
			else if (bulk is BulkStreaming) {
				job = new StreamBulkSource(host, target, opts);
			}
			else if (bulk is DeferredBulk) {
				job = new DeferredBulkSource(host, target, opts);
			}
			else {
				lornevia.util.Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).error("unknown bulk type");
				job = new ErrorBulkSource(target, opts);
			}
			return job;
		}
		static private readonly Policy policy = new DefaultPolicy();
		[com.ms.vjsharp.cor.JavaFlags(25)]
		static public bool free(lornevia.data.model.DataSet host, lornevia.data.model.DataSet options) {
			Policy policy = BulkSupplier.policy;
			lornevia.data.model.Bulk bulk = AbstractBulkSource.source(host);
			if (bulk is Policy) {
				policy = (Policy) bulk;
			}
			return policy.free(host, options);
		}
		static private java.lang.Boolean bulkSupplierFree;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		static public readonly Blank blank = new BlankBulk();
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface Blank {
			void   clear(MemoryBulk target, lornevia.data.model.DataSet host, lornevia.data.model.DataSet opts, java.lang.Exception reason);
		}
		[com.ms.vjsharp.cor.JavaFlags(41), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/BulkSupplier+Policy;")]
		public class DefaultPolicy : Policy {
			virtual public bool free(lornevia.data.model.DataSet host, lornevia.data.model.DataSet opts) {
				lornevia.data.model.Bulk bulk = AbstractBulkSource.source(host);
				bool val;
				if (bulk is BulkMapping) {
					// The preference wins when set; its default is whether the host's transfer
					// syntax lets the image be reloaded.
					val = System.Convert.ToBoolean(lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(BulkSupplier)), "BulkSupplier.freeMapping", policy(host, (BulkMapping) bulk)));
				}
				else if (bulk is BulkStreaming) {
					val = System.Convert.ToBoolean(lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(BulkSupplier)), "BulkSupplier.freeStreaming", policy(host, (BulkStreaming) bulk)));
				}
				else {
					// Read once and kept in a static field, so later changes to the
					// BulkSupplier.free preference are not seen while the process runs.
					if (BulkSupplier.bulkSupplierFree == null) {
						BulkSupplier.bulkSupplierFree = new java.lang.Boolean(lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(BulkSupplier)), "BulkSupplier.free", true));
					}
					val = BulkSupplier.bulkSupplierFree.booleanValue();
				}
				return val;
			}
			[com.ms.vjsharp.cor.JavaFlags(4)]
			virtual public bool policy(lornevia.data.model.DataSet host, BulkMapping b) {
				return lornevia.imaging.ImageMarshaller.isReloadable(host, b.getTransferSyntax());
			}
			[com.ms.vjsharp.cor.JavaFlags(4)]
			virtual public bool policy(lornevia.data.model.DataSet host, BulkStreaming b) {
				System.String resource = null;
				bool val = true;
				try {
					resource = b == null?null:b.getFileName();
				}
				finally {
				bool val2;
				// A missing or empty file name, or one starting with http: or https:, gives false;
				// a local name such as scan.dcm gives true. A null bulk has no name, so it gives
				// false.
				if ((resource == null) || (resource.Length == 0) || (resource.StartsWith("http:")) || (resource.StartsWith("https:")))
				{
					val2 = false;
				} else
				{
					val2 = true;
				}
				val = val2;
				}
				return val;
			}
		}
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface Policy {
			bool   free(lornevia.data.model.DataSet host, lornevia.data.model.DataSet opts);
		}
	} //end of class BulkSupplier
} //end of namespace lornevia.data
