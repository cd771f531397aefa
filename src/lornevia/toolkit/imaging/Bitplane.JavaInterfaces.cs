namespace lornevia.toolkit.imaging {
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/imaging/Topology+BinaryExporter;")]
	public partial class Bitplane : Proxy, Topology.BinaryExporter {
	}
}
