using lornevia.application.fdm;
using lornevia.application.mirror.imaging.utilities;
using lornevia.data.model;
using Double = java.lang.Double;
using Image = lornevia.application.fdm.Image;

namespace lornevia.application.mirror.ui.measurecontrols
{
	public partial class Measurement
	{
		/// <summary>
		/// Starts measuring this lesion from the given graphic. A RECIST or crosshair lesion is
		/// measured at once from its lines (the longest diameter, and for a crosshair the
		/// perpendicular one, whose product is the value). A contour's volume and extents, and
		/// its pixel statistics where the image allows them, come from the fDM calculator over
		/// the lesion's contours on the location-sorted images; in an MPR view (not lockstep)
		/// the MPR contours are first put on slices. Listeners hear when the results are in.
		/// </summary>
		public virtual void calculateMeasurements(DataNode image, DataNode presentation, DataSet graphicAnnotation, DataSet graphicObject)
		{
			this.stop();
			this.clearMeasurements();
			this.measurementInProgress = true;
			this.myGraphicAnnotation = graphicAnnotation;
			if (this.measurementType == 0 || this.measurementType == 1)
			{
				double length = LesionManager.getLength(image, presentation, graphicObject, 0);
				this.diameter = new Double(length);
				this.valueUnit = this.unit;
				if (this.measurementType == 1)
				{
					double width = LesionManager.getLength(image, presentation, graphicObject, 4);
					this.perpendicular = new Double(width);
					length = length * width;
					this.valueUnit = this.unit + "²";
				}
				this.value = new Double(length);
				this.position = this.getImagePosition(image);
				this.measurementsComplete();
				return;
			}
			if (this.measurementType != 2)
			{
				this.measurementsComplete();
				return;
			}
			this.calculatePixelMeasurements = this.canCalculatePixelMeasurements(image);
			if (this.mpr && !(this.dataView is lornevia.embryos.client.imaging.LockStepMpr))
			{
				this.mprImage = image;
				this.mprPresentation = presentation;
				this.generateImages();
				return;
			}
			this.createSortedDataView();
			try
			{
				this.calculator = new fDMCalculator();
			}
			catch (java.lang.IllegalStateException)
			{
				// A calculator refused by its licence fails as a failing one does: the row without values.
				this.progressListener.error();
				return;
			}
			this.calculator.addListener(this.progressListener);
			this.calculator.start(this.getImages(this.sortedDataView));
		}

		/// <summary>
		/// Measures the lesion from its MPR contours, once they are on slices of the sorted view
		/// (generateImages): one calculator image a slice location.
		/// </summary>
		private void calculateMPRVolumeMeasurements()
		{
			this.calculator = new fDMCalculator();
			this.calculator.addListener(this.progressListener);
			this.calculator.start(this.getMPRImages());
		}

		/// <summary>
		/// Calculates the contour's volume at once, on the calling thread, without pixel
		/// statistics; getValue() holds it on return (null when it can't be calculated).
		/// </summary>
		public virtual void calculateVolume(DataNode image, DataNode presentation, DataSet graphicAnnotation, DataSet graphicObject)
		{
			this.clearMeasurements();
			this.myGraphicAnnotation = graphicAnnotation;
			this.calculatePixelMeasurements = false;
			Image[] images;
			if (this.mpr && !(this.dataView is lornevia.embryos.client.imaging.LockStepMpr))
			{
				this.mprImage = image;
				this.mprPresentation = presentation;
				this.getLesionList();
				images = this.getMPRImages();
			}
			else
			{
				this.createSortedDataView();
				images = this.getImages(this.sortedDataView);
			}
			if (images.Length == 0)
			{
				return;
			}
			fDMCalculator volumeCalculator = new fDMCalculator();
			volumeCalculator.addListener(this.progressListener);
			volumeCalculator.calculateVolume(images);
		}

		private Image[] getMPRImages()
		{
			Image[] images = new Image[this.lesionList.size()];
			for (int i = 0; i < images.Length; i++)
			{
				images[i] = ((Measurement.MPRLesionData)this.lesionList.get(i)).constructImage();
			}
			return images;
		}
	}
}
