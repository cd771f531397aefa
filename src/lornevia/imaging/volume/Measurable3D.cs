/*
 * Declares access to a binary volume, a stack with its value range and scale, and a stack region.
 */
using com.ms.vjsharp;
using lornevia.toolkit.imaging;

namespace lornevia.imaging.volume
{
	public interface Measurable3D
	{
		Topology.BinaryVolumeExporter getBinaryVolume();
		Topology.StackExporter getStack();
		int[] getStackValueRange();
		Topology.BinaryVolumeExporter getStackRegion();
		float getStackScale();
	}
}
