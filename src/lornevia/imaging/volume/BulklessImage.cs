/*
 * Builds an imaging aspect whose Raster, stored under 1074598148, takes its frame from three
 * position vectors and its pixel size from an ImageCalculator over the host. The calculator is
 * disposed afterwards.
 */
using lornevia.data.model;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.volume
{
	public class BulklessImage: ImagingAspect
	{
		public BulklessImage(DataSet host, BulklessImagingContext factory) : base(host, factory)
		{
			Raster raster = Raster.newInstance(this.connection());
			this.set(1074598148, raster);
			ImageCalculator imageCalculator = new ImageCalculator(this.host());
			Vector[] array = imageCalculator.xyzposition();
			raster.setFrame(array[0], array[1], array[2]);
			CrossReference.setRasterPixelSize(raster, imageCalculator.pixelsize());
			imageCalculator.dispose();
		}
	}
}
