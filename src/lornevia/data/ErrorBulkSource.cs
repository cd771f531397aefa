namespace lornevia.data
{
	using System.Management;

	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class ErrorBulkSource : AbstractBulkSource {
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public ErrorBulkSource(MemoryBulk target, lornevia.data.model.DataSet host) : base(host, target, null) {
			// A null source always takes the export path, which later runs erase.
			provide(null);
		}
		public override void  run() {
			// Always paints the placeholder; no pixel data is moved.
			erase(null);
		}
	} //end of class ErrorBulkSource
} //end of namespace lornevia.data
