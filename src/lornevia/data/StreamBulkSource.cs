/*
 * Transfers streamed pixel data: the constructor starts the export step, and run transfers
 * source(), which has already replaced the streaming bulk with its stream.
 */
namespace lornevia.data
{
	using System.Management;

	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class StreamBulkSource : AbstractBulkSource {
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public StreamBulkSource(lornevia.data.model.DataSet host, MemoryBulk target, lornevia.data.model.DataSet opts) : base(host, target, opts) {
			provide(source());
		}
		public override void  run() {
			transfer((BulkStream) source());
		}
	} //end of class StreamBulkSource
} //end of namespace lornevia.data
