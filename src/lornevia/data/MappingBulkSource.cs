/*
 * Transfers pixel data held as a BulkMapping: the constructor starts import or export, and run
 * transfers the cached source as a mapping.
 */
namespace lornevia.data
{
	using System.Management;

	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class MappingBulkSource : AbstractBulkSource {
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public MappingBulkSource(lornevia.data.model.DataSet host, MemoryBulk target, lornevia.data.model.DataSet opts) : base(host, target, opts) {
			provide(source());
		}
		public override void  run() {
			transfer((BulkMapping) source());
		}
	} //end of class MappingBulkSource
} //end of namespace lornevia.data
