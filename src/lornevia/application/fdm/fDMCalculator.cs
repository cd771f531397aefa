using System;
using java.lang;
using java.util;
using Lornevia.Segmentation.Framework;
using com.ms.vjsharp.lang;

namespace lornevia.application.fdm
{
	/// <summary>A class that calculates measurements from DICOM image sets.</summary>
	public class fDMCalculator
	{
		/// <summary>An interface that defines the progress reporting methods required by the fDMCalculator.</summary>
		public interface ProgressListener : EventListener
		{
			/// <summary>Called after each thread has finished operating on one slice of the dataset to notify the user of the total number of slices and the number of slices that have been processed.</summary>
			/// <param name="total">The total number of slices in the dataset.</param>
			/// <param name="count">The number of slices that have been processed so far.</param>
			void report(int total, int count);

			/// <summary>Called when the threaded operation is complete.</summary>
			/// <param name="measurementData">The measurements calculated from the input images.</param>
			void finished(MeasurementData measurementData);

			/// <summary>Called when the threaded operation is complete.</summary>
			/// <param name="measurementData">The measurements calculated from the input images.</param>
			/// <param name="overlayData">The overlay slices.</param>
			/// <param name="increasing">The percentage of the pixels in the region of interest whose values have increased.</param>
			/// <param name="stable">The percentage of the pixels in the region of interest whose values have been constant.</param>
			/// <param name="decreasing">The percentage of the pixels in the region of interest whose values have decreased.</param>
			/// <param name="referenceTumorValues">The reference pixel tumor values.</param>
			/// <param name="compareTumorValues">The compare pixel tumor values.</param>
			/// <param name="overlayColors">The overlay colors.</param>
			void finishedCompare(MeasurementData measurementData, HashMap overlayData, double increasing, double stable, double decreasing, float[] referenceTumorValues, float[] compareTumorValues, int[] overlayColors);

			/// <summary>Called if there was a problem with the calculating measurements.</summary>
			void error();

			/// <summary>Called from the finishedCompare method if there is a problem while the compared images are being processed.</summary>
			void errorCompare();
		}

		/// <summary>A class that defines the valid overlay colors.</summary>
		public class OverlayColor
		{
			/// <summary>The color for a fully transparent overlay.</summary>
			public const int TRANSPARENT = 0;
			/// <summary>The color for a red overlay.</summary>
			public const int RED = 1;
			/// <summary>The color for a green overlay.</summary>
			public const int GREEN = 2;
			/// <summary>The color for a blue overlay.</summary>
			public const int BLUE = 3;
		}

		/// <summary>An inner class that is used to perfrom calculations in a separate thread.</summary>
		private class Calculator : java.lang.Thread
		{
			private int totalPixels;

			/// <summary>The class constructor.</summary>
			public Calculator(fDMCalculator enclosing)
			{
				this.enclosing_instance = enclosing;
			}

			/// <summary>Measures the reference images (unless an earlier run already did) and, in a compare run, the
			/// compare images, slice by slice, filling the overlay of each compare slice within its ROI; count is
			/// advanced after each slice. At the end the changed and stable pixels are turned into percentages of the
			/// ROI. A slice that can't be measured ends the run at once, so the timer reports error or errorCompare.</summary>
			public override void run()
			{
				fDMCalculator calc = this.enclosing_instance;
				lock (this)
				{
					calc.enabled = true;
				}
				try
				{
					bool measureReference = calc.referenceMeasurementData == null;
					if (measureReference)
					{
						calc.referenceMeasurementData = new MeasurementData(calc.referenceImages);
					}
					if (calc.compareImages != null)
					{
						calc.compareMeasurementData = new MeasurementData(calc.compareImages);
						calc.overlayData = new HashMap();
						calc.referencePixelValuesInROI = new ArrayList();
						calc.comparePixelValuesInROI = new ArrayList();
						calc.overlayColorsInROI = new ArrayList();
						calc.increasingPixels = 0.0;
						calc.stablePixels = 0.0;
						calc.decreasingPixels = 0.0;
						this.totalPixels = 0;
					}
					for (int i = 0; i < calc.total && calc.enabled; i++)
					{
						if (measureReference && i < calc.referenceImages.Length)
						{
							calc.referenceMeasurementData.calculateMeasurements(i);
						}
						if (calc.compareImages != null && i < calc.compareImages.Length)
						{
							Image compareImage = calc.compareImages[i];
							Mask2D mask = calc.compareMeasurementData.calculateMeasurements(i);
							if (mask != null && i < calc.referenceImages.Length)
							{
								int[] overlay = new int[compareImage.getRows() * compareImage.getColumns()];
								fillOverlayData(overlay, mask, calc.referenceImages[i].getPixelData(), compareImage.getPixelData());
								// 020 looks the overlays up by the compare image's SOP Instance UID.
								calc.overlayData.put(compareImage.getSopInstanceUid(), overlay);
							}
						}
						if (i == calc.total - 1 && this.totalPixels > 0)
						{
							calc.increasingPixels = calc.increasingPixels * 100.0 / this.totalPixels;
							calc.stablePixels = calc.stablePixels * 100.0 / this.totalPixels;
							calc.decreasingPixels = calc.decreasingPixels * 100.0 / this.totalPixels;
						}
						calc.count = i + 1;
					}
				}
				catch (System.Exception)
				{
					calc.count = calc.total;
				}
			}

			/// <summary>Stops the current calculation.</summary>
			public virtual void stopCalculation()
			{
				lock (this)
				{
					this.enclosing_instance.enabled = false;
				}
			}

			/// <summary>Calculates the overlay values for the given slice of the dataset.</summary>
			/// <param name="overlay">The existing overlay array.</param>
			/// <param name="mask">The mask specifying the ROI</param>
			/// <param name="referencePixels">The reference image's pixel data</param>
			/// <param name="comparePixels">The compare image's pixel data</param>
			private void fillOverlayData(int[] overlay, Mask2D mask, float[] referencePixels, float[] comparePixels)
			{
				bool[,] region = mask.Data;
				int width = mask.Width;
				int height = mask.Height;
				for (int indexVertical = 0; indexVertical < height; indexVertical++)
				{
					for (int indexHorizontal = 0; indexHorizontal < width; indexHorizontal++)
					{
						int index = indexVertical * width + indexHorizontal;
						// The mask is indexed [x, y], while the pixel arrays are row-major. For
						// example, width 256 at x = 3, y = 2 gives index 515. Both pixel arrays
						// need at least width × height items.
						if (region[indexHorizontal, indexVertical])
						{
							// The comparisons are strict, so a change exactly equal to the
							// threshold counts as stable. For example, with threshold 55 and
							// reference 100, compare 156 is red, 155 is green, 45 is green and 44
							// is blue.
							if (comparePixels[index] > referencePixels[index] + this.enclosing_instance.threshold)
							{
								overlay[index] = fDMCalculator.OverlayColor.RED;
								this.enclosing_instance.increasingPixels = this.enclosing_instance.increasingPixels + 1;
							}
							else if (comparePixels[index] < referencePixels[index] - this.enclosing_instance.threshold)
							{
								overlay[index] = fDMCalculator.OverlayColor.BLUE;
								this.enclosing_instance.decreasingPixels = this.enclosing_instance.decreasingPixels + 1;
							}
							else
							{
								overlay[index] = fDMCalculator.OverlayColor.GREEN;
								this.enclosing_instance.stablePixels = this.enclosing_instance.stablePixels + 1;
							}
							this.totalPixels++;
							// The three lists are filled in the same order, so item i in each
							// refers to the same ROI pixel. The float is boxed and is read back by
							// a cast in getPixelValuesInROI.
							this.enclosing_instance.referencePixelValuesInROI.add(referencePixels[index]);
							this.enclosing_instance.comparePixelValuesInROI.add(comparePixels[index]);
							this.enclosing_instance.overlayColorsInROI.add(new java.lang.Integer(overlay[index]));
						}
						else
						{
							overlay[index] = fDMCalculator.OverlayColor.TRANSPARENT;
						}
					}
				}
			}

			private fDMCalculator enclosing_instance;
		}
		private ArrayList listeners;
		private System.Windows.Forms.Timer timer;
		private Image[] referenceImages;
		private Image[] compareImages;
		private MeasurementData referenceMeasurementData;
		private MeasurementData compareMeasurementData;
		private HashMap overlayData;
		private fDMCalculator.Calculator calculator;
		private double threshold;
		private bool referenceMeasurementsReported;
		private double increasingPixels;
		private double decreasingPixels;
		private double stablePixels;
		private bool enabled;
		private int total;
		private int count;
		private ArrayList referencePixelValuesInROI;
		private ArrayList comparePixelValuesInROI;
		private ArrayList overlayColorsInROI;
		private const int timerInterval = 500;
		/// <summary>The default threshold</summary>
		private const double defaultThreshold = 55.0;
		/// <summary>Double comparison error</summary>
		private const double epsilon = 0.01;

		/// <summary>Creates a new uninitialised fDMCalculator.</summary>
		public fDMCalculator()
		{
			string assemblyName = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
			if (!assemblyName.Equals("lornevia.application.mirror.ui") && !assemblyName.Equals("lornevia.application.mirror.test.ui"))
			{
				TalvetroLicense license = new TalvetroLicense("Software\\Talvetro\\fDM", "fdm.base");
				if (!license.IsAcquired)
				{
					throw new java.lang.IllegalStateException("fDM.base license not found. Please contact Talvetro Software to obtain a license.");
				}
			}
			this.listeners = new ArrayList();
			this.enabled = false;
			this.count = 0;
			this.total = 0;
			this.timer = new System.Windows.Forms.Timer();
			this.timer.Interval = timerInterval;
			this.timer.Tick += new System.EventHandler(this.timerTick);
			this.calculator = null;
			this.threshold = defaultThreshold;
			this.referenceImages = null;
			this.compareImages = null;
			this.referenceMeasurementData = null;
			this.compareMeasurementData = null;
		}
		/// <summary>Adds a listener which will be notified of the calculator's progress.</summary>
		/// <param name="listener">The listener to be added.</param>
		public virtual void addListener(fDMCalculator.ProgressListener listener)
		{
			lock (this.listeners)
			{
				this.listeners.add(listener);
			}
		}
		/// <summary>Removes the specified listener from the list of registered listeners.</summary>
		/// <param name="listener">The listener to be removed.</param>
		public virtual void removeListener(fDMCalculator.ProgressListener listener)
		{
			lock (this.listeners)
			{
				this.listeners.remove(listener);
			}
		}
		/// <summary>Stops the current calculation.</summary>
		public virtual void stopCalculation()
		{
			if (this.calculator != null)
			{
				// The timer is stopped here, so no tick reports this run after a stop.
				this.calculator.stopCalculation();
				this.timer.Stop();
				this.calculator = null;
			}
		}
		/// <summary>Specifies the images to be used as the basis for comparison.</summary>
		/// <param name="referenceImages">The reference images.</param>
		public virtual void setReferenceImages(Image[] referenceImages)
		{
			stopCalculation();
			if (referenceImages == null || referenceImages.Length == 0)
			{
				throw new java.lang.IllegalArgumentException("Reference images array is null or empty");
			}
			this.referenceImages = referenceImages;
			this.referenceMeasurementData = null;
			this.referenceMeasurementsReported = false;
		}
		/// <summary>Specifies the minimum change to be considered positive or negative change.
		/// <p>By default 55.0.</p>
		/// </summary>
		/// <param name="threshold">The threshold.</param>
		public virtual void setThreshold(double threshold)
		{
			// The threshold must be greater than zero. Changing it does not stop a running
			// calculation.
			if (threshold <= 0.0)
			{
				throw new java.lang.IllegalArgumentException("The threshold must be bigger than zero.");
			}
			this.threshold = threshold;
		}
		/// <summary>Returns the threshold.</summary>
		/// <returns>The threshold</returns>
		public virtual double getThreshold()
		{
			return this.threshold;
		}
		/// <summary>Specifies the images for which to calculate the measurements.
		/// <p>If listeners are registered, each time a portion of the data has been processed, their report methods are called and when the calculations are complete their finished methods are called with the measurements calculated from the input data.</p>
		/// </summary>
		/// <param name="images">The images for which to calculate the measurements.</param>
		public virtual void start(Image[] images)
		{
			stopCalculation();
			if (images.Length == 0)
			{
				throw new java.lang.IllegalArgumentException("The images array is empty");
			}
			// The array is copied, and the Image objects are shared.
			this.referenceImages = (Image[])images.Clone();
			this.compareImages = null;
			this.compareMeasurementData = null;
			this.referenceMeasurementData = null;

			this.calculator = new fDMCalculator.Calculator(this);
			this.referenceMeasurementsReported = false;
			this.count = 0;
			this.total = this.referenceImages.Length;
			calculator.start();
			this.timer.Start();
		}
		/// <summary>Calculates the measurements from the given set of images without notifying the progress listeners until the task has been completed.</summary>
		/// <param name="images">The images for which to calculate the measurements.</param>
		public virtual void calculateVolume(Image[] images)
		{
			// This runs on the calling thread and calls finished directly, with no timer or report
			// calls.
			if (images.Length == 0)
			{
				throw new java.lang.IllegalArgumentException("The images array is empty");
			}
			MeasurementData data = new MeasurementData(images);
			data.calculateVolume();
			fDMCalculator.ProgressListener[] progressListeners = (fDMCalculator.ProgressListener[])this.listeners.toArray(new fDMCalculator.ProgressListener[0]);
			for (int i = 0; i < progressListeners.Length; i++)
			{
				progressListeners[i].finished(data);
			}
		}
		/// <summary>Compares the compare images with the reference images.
		/// <p>The output overlay display values are displayed in the HashMap that is part of the finishedCompare call back method of the ProgressListeners.
		/// The key of the HashMap is an Image object, and the values are integer arrays.  Each Image in the HashMap corresponds to an overlay image, and
		/// each integer in the arrays corresponds to an overlay pixel colour.</p>
		/// <p>See the class constants for the values that can be used for display.  The default colour scheme is:
		/// <p>	RED, GREEN and BLUE showing increase, no change, and decrease in the region of interest.
		/// <p>If listeners are registered, each time a portion of the data has been processed, their report methods are called and
		/// when all the calculations have completed their finishedCompare methods are called with the resulting overlay slices.</p>
		/// </summary>
		/// <param name="compareImages">The images to be compared with the reference images.</param>
		public virtual void startCompare(Image[] compareImages)
		{
			stopCalculation();
			if (referenceImages == null)
			{
				throw new java.lang.IllegalStateException("The reference images haven't been set");
			}
			if (compareImages == null || compareImages.Length == 0)
			{
				throw new java.lang.IllegalArgumentException("Compare images array is null or empty");
			}
			// Only the first image of each set is checked for size.
			if (referenceImages[0].getColumns() != compareImages[0].getColumns() || referenceImages[0].getRows() != compareImages[0].getRows())
			{
				throw new java.lang.IllegalArgumentException("The Compare images do not have the same size as the reference images");
			}
			// Position and orientation are checked slice by slice, up to the shorter set. Each
			// component may differ by less than 0.01.
			for (int i = 0; i < referenceImages.Length && i < compareImages.Length; i++)
			{
				if (!compareVectors(referenceImages[i].getImagePosition(), compareImages[i].getImagePosition()) || !compareVectors(referenceImages[i].getImageOrientation(), compareImages[i].getImageOrientation()))
				{
					throw new java.lang.IllegalArgumentException("The compare images do not have the same frame of reference as the reference images.");
				}
			}
			this.compareImages = (Image[])compareImages.Clone();
			this.compareMeasurementData = null;
			this.calculator = new fDMCalculator.Calculator(this);
			this.count = 0;
			// Progress is measured against the longer of the two sets.
			this.total = System.Math.Max(referenceImages.Length, compareImages.Length);
			calculator.start();
			this.timer.Start();
		}
		/// <summary>The timer's action performed method.</summary>
		private void timerTick(object sender, System.EventArgs e)
		{
			fDMCalculator.ProgressListener[] progressListeners;
			progressListeners = (fDMCalculator.ProgressListener[])this.listeners.toArray(new fDMCalculator.ProgressListener[0]);

			if (this.enabled)
			{
				for (int i = 0; i < progressListeners.Length; i++)
				{
					progressListeners[i].report(this.total, this.count);
				}
				if (this.count == this.total)
				{
					this.timer.Stop();
					// Reference results are sent only once. The flag is set at the end of every
					// run, so later compare runs do not report them again.
					if (!this.referenceMeasurementsReported)
					{
						for (int j = 0; j < progressListeners.Length; j++)
						{
							if (this.referenceMeasurementData == null || !this.referenceMeasurementData.measurementsCalculated())
							{
								progressListeners[j].error();
							}
							else
							{
								progressListeners[j].finished(this.referenceMeasurementData);
							}
						}
					}
					// After a compare run, the reference set is kept so that further compares can
					// use it. After a reference-only run, the reference images are cleared, so
					// setReferenceImages must be called before startCompare.
					if (this.compareImages != null)
					{
						for (int j = 0; j < progressListeners.Length; j++)
						{
							if (this.compareMeasurementData == null || !this.compareMeasurementData.measurementsCalculated())
							{
								progressListeners[j].errorCompare();
							}
							else
							{
								progressListeners[j].finishedCompare(this.compareMeasurementData, this.overlayData, this.increasingPixels, this.stablePixels, this.decreasingPixels, getPixelValuesInROI(this.referencePixelValuesInROI), getPixelValuesInROI(this.comparePixelValuesInROI), getOverlayColorsInROI());
							}
						}
						this.compareImages = null;
						this.compareMeasurementData = null;
					}
					else
					{
						this.referenceImages = null;
						this.referenceMeasurementData = null;
					}
					this.overlayData = null;
					this.referencePixelValuesInROI = null;
					this.comparePixelValuesInROI = null;
					this.overlayColorsInROI = null;
					this.enabled = false;
					this.referenceMeasurementsReported = true;
					calculator = null;
				}
			}
		}
		/// <summary>Converts the pixelValuesInROI ArrayList into a float array.</summary>
		/// <param name="pixelValuesInROI">The pixel values.</param>
		/// <returns>The pixelValuesInROI ArrayList converted into a float array.</returns>
		private float[] getPixelValuesInROI(ArrayList pixelValuesInROI)
		{
			float[] pixelValues = new float[pixelValuesInROI.size()];
			for (int i = 0; i < pixelValues.Length; i++)
			{
				// Each item is unboxed back to the float that fillOverlayData added.
				pixelValues[i] = (float)pixelValuesInROI.get(i);
			}
			return pixelValues;
		}
		/// <summary>Converts the overlayColorsInROI ArrayList into an int array.</summary>
		/// <returns>The overlayColorsInROI ArrayList converted into an int array.</returns>
		private int[] getOverlayColorsInROI()
		{
			int[] overlayColors = new int[overlayColorsInROI.size()];
			for (int i = 0; i < overlayColors.Length; i++)
			{
				overlayColors[i] = ((java.lang.Integer)overlayColorsInROI.get(i)).intValue();
			}
			return overlayColors;
		}

		private bool compareVectors(double[] vector1, double[] vector2)
		{
			// Only the common length of the two vectors is compared, so vectors of different
			// lengths can still match.
			for (int i = 0; i < vector1.Length && i < vector2.Length; i++)
			{
				if (!closeEnough(vector1[i], vector2[i]))
				{
					return false;
				}
			}
			return true;
		}

		private bool closeEnough(double a, double b)
		{
			// The difference must be strictly less than epsilon. For example, 0.005 apart matches,
			// while 0.01 apart does not.
			if (System.Math.Abs(a - b) < epsilon)
			{
				return true;
			}
			return false;
		}
	}
}
