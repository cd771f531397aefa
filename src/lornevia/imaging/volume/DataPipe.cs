/*
 * Declares what a volume pipeline exposes: its exporter output, its multiclassifier and its
 * toolkit volume.
 */
using lornevia.toolkit.imaging;

namespace lornevia.imaging.volume
{
	public abstract class DataPipe
	{
		public abstract Topology.VolumeExporter output();
		public abstract Multiclassifier mclvol();
		public abstract lornevia.toolkit.imaging.Volume vol();
	}
}
