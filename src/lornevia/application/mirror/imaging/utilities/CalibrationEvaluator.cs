/*
 * Yields a localized "UnCalibrated" label when pixel spacing cannot be found for an image, and an
 * empty string otherwise. The first argument is the image and the second a peer image. When the
 * image holds element 537350401, the first image of its source data view is checked instead.
 * Otherwise spacing is sought for the image with its peer if there is one, or for the image alone.
 */
namespace lornevia.application.mirror.imaging.utilities
{
	using lornevia.application.core.utilities;
	using lornevia.application.data.utilities;
	using lornevia.application.mirror.data;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging;
	using static lornevia.imaging.activator.Demographic;
	using lornevia.imaging.viewer;
	using lornevia.util;

	using System.Reflection;

	public class CalibrationEvaluator : BaseEvaluator
	{
		public override System.String format(DataSet line, ArgumentResolver[] args, Viewer.Activation activation)
		{
			System.String res = "";
			if (args.Length > 0)
			{
				DataSet img = args[0].getDataSet();
				DataSet peerImg = args[1].getDataSet();
				// A null image yields the empty string.
				if (img == null)
					return res;
				LocaleResourceManager resourceManager = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
				// The label is fetched before any check; every failing branch returns this same
				// string.
				System.String resString = resourceManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "UnCalibrated");
				if (img.contains(537350401))
				{
					DataView dataView = DataModelUtil.getSourceDataViewFromImage((DataNode) (object) img);
					// A missing or empty source data view leaves the result empty.
					if (dataView != null && dataView.length(0) > 0)
					{
						DataPoint dataPoint = new DataPoint(0);
						DataNode curr = dataView.image(dataPoint);
						if (ImagingUtility.getPixelSpacing(curr, null) == null)
						{
							//if current image cant be calibrated just return "UnCalibrated"
							res = resString;
						}
					}
				}
				else
				{
					if (peerImg != null)
					{
						// With a peer image, spacing is sought for the pair rather than for the
						// image alone.
						if (ImagingUtility.getPixelSpacing(img, peerImg, null) == null)
						{
							res = resString;
						}
					}
						//if calibration was failed just return "UnCalibrated" 
					else if (ImagingUtility.getPixelSpacing(img, null) == null)
					{
						res = resString;
					}
				}
			}
			return res;
		}
	}
}
