using System;
using java.util;
using Lornevia.Segmentation.Framework;
using com.ms.vjsharp.lang;

namespace lornevia.application.fdm
{
	/// <summary>A class that calculates ADC maps given a set of high B value images and a set of low B value images.  An ADC map can also be generated with a single set of DWI images.
	/// <p>To generate an ADC map using two sets of images, call the generate method with the acquired high B value and low B value images.
	/// <p>To generate with a single set of DWI images, call the generate method with the acquired set of DWI images, and the implementation will internally calculate the high B value and low B value images.
	/// <p>
	/// <h3>Threshold Policy</h3>
	/// The ADC Generator class implements several different policies for checking whether a given pixel should be included in the ADC map calculation.
	/// A pixel will be included in the ADC map if:
	/// <ul>
	/// <li><b>HighPix:</b> The corresponding pixel value in the high b value image is greater than the threshold.
	/// <li><b>LowPix:</b> The corresponding pixel value in the low b value image is greater than the threshold.
	/// <li><b>LowMinusHigh:</b> The difference between the low b value and high b value images is greater than the threshold.
	/// <li><b>AbsLowMinusHigh:</b> The absolute value of the difference between the low b value and high b value images is greater than the threshold.
	/// </ul>
	/// </p>
	/// </summary>
	public class ADCGenerator
	{
		/// <summary>A class that encapsulates the policies for selecting the pixels that will be included in the ADC map calculation.</summary>
		public class Policy
		{
			/// <summary>Pixels will be included if the corresponding pixel value in the high B value image is greater than the threshold.</summary>
			public const int HighPixOnly = 0;
			/// <summary>Pixels will be included if the corresponding pixel value in the low B value image is greater than the threshold.</summary>
			public const int LowPixOnly = 1;
			/// <summary>Pixels will be included if the difference between the low B value and high B value images is greater than the threshold.</summary>
			public const int LowMinusHigh = 2;
			/// <summary>Pixels will be included if the absolute value of the difference between the low B value and high B value images is greater than the threshold.</summary>
			public const int AbsLowMinusHigh = 3;
		}
		/// <summary>An interface that defines the progress reporting methods required by this implementation.</summary>
		public interface ProgressListener : EventListener
		{
			/// <summary>Called after each thread has finished operating on one slice of the dataset to notify the user of the total number of slices and the number of slices that have been processed.</summary>
			/// <param name="total">The total number of slices in the dataset.</param>
			/// <param name="count">The number of slices that have been processed so far.</param>
			void report(int total, int count);

			/// <summary>Called when all slices in the given dataset have been processed.</summary>
			/// <param name="outputImages">The ADC images created from the input DWI images.</param>
			void finished(Image[] outputImages);
		}
		/// <summary>A utility class that is used to generate ADC maps.</summary>
		private class Generator : java.lang.Thread
		{
			private Image[] highBImages;
			private Image[] lowBImages;
			private float bValueScaleFactor;
			private float[] logeTable;

			/// <summary>A constructor for this implementation of the Threaded utility.</summary>
			/// <param name="images">The dataset that the threaded operation will be applied to.</param>
			public Generator(ADCGenerator enclosing, Image[] images)
			{
				this.enclosing_instance = enclosing;
				// Half the input count is the number of slices. For example, 10 images give 5 low
				// B and 5 high B images.
				int numberOfImages = images.Length / 2;
				java.util.ArrayList imageList = new java.util.ArrayList(images.Length);
				for (int j = 0; j < images.Length; j++)
				{
					imageList.add(images[j]);
				}
				// Sorting by slice location brings the two images taken at each location next to
				// each other, so items 2i and 2i+1 form one pair. Which of the two is the low B
				// image is settled only after the swap check below.
				Collections.sort(imageList, new ImageLocationComparator());
				this.lowBImages = new Image[numberOfImages];
				this.highBImages = new Image[numberOfImages];
				for (int i = 0; i < numberOfImages; i++)
				{
					this.lowBImages[i] = (Image)imageList.get(2 * i);
					this.highBImages[i] = (Image)imageList.get(2 * i + 1);
				}
				// Only the middle slice is used for the check. For example, 10 images give 5
				// pairs, and pair index 2 is compared.
				float[] lowBPixelData = this.lowBImages[numberOfImages / 2].getPixelData();
				float[] highBPixelData = this.highBImages[numberOfImages / 2].getPixelData();
				// Signal falls as the B value rises, so the set with the higher mean must be the
				// low B set, and the two arrays are swapped as a whole. If the mean is NaN the
				// comparison is false and no swap happens.
				if (enclosing.getMean(highBPixelData) > enclosing.getMean(lowBPixelData))
				{
					Image[] temp = this.lowBImages;
					this.lowBImages = this.highBImages;
					this.highBImages = temp;
				}
			}
			/// <summary>A constructor for this implementation of the Threaded utility.</summary>
			/// <param name="lowBImages">The low b value images to be used to generate the ADC map.</param>
			/// <param name="highBImages">The high b value images to be used to generate the ADC map.</param>
			public Generator(ADCGenerator enclosing, Image[] lowBImages, Image[] highBImages)
			{
				this.enclosing_instance = enclosing;
				// The arrays are copied so that later changes to the caller's arrays do not change
				// the pairing. The Image objects themselves are shared.
				this.lowBImages = (Image[])lowBImages.Clone();
				this.highBImages = (Image[])highBImages.Clone();
			}

			private void createOutputImages()
			{
				// Any extra slices in the longer of the two sets are ignored.
				int numberOfImages = System.Math.Min(this.lowBImages.Length, this.highBImages.Length);
				// The timer compares count against this total to decide when the run has finished.
				this.enclosing_instance.total = numberOfImages;
				this.enclosing_instance.outputImages = new java.util.ArrayList(numberOfImages);
				for (int i = 0; i < numberOfImages; i++)
				{
					Image image = this.lowBImages[i];
					// The output copies the geometry of the low B image and is numbered from 1.
					// Its pixel data is replaced in generateImage.
					Image outputImage = new Image(string.Empty, image.getRows(), image.getColumns(), i + 1, image.getSliceThickness(), image.getPixelSpacing(), image.getImagePosition(), image.getImageOrientation(), image.getPixelData());
					this.enclosing_instance.outputImages.add(outputImage);
				}
			}

			/// <summary>This function initialises the log table used in the ADC calculation.</summary>
			private void initializeLogeTable()
			{
				// There is one entry per value that can be stored. For example, 12-bit gives 4096
				// entries, and signed 16-bit gives 65536 entries, where pixel 0 sits at index
				// 32768.
				int numOfEntries = this.enclosing_instance.maxPixel - this.enclosing_instance.minPixel + 1;
				this.logeTable = new float[numOfEntries];
				this.logeTable[0] = 0.0f;
				for (int i = this.enclosing_instance.minPixel, j = 0; i <= this.enclosing_instance.maxPixel; i++, j++)
				{
					// The log of zero or a negative value is undefined, so those entries hold 0.
					// generateImage skips non-positive pixels before it reads the table.
					if (i <= 0)
					{
						this.logeTable[j] = 0.0f;
					}
					else
					{
						this.logeTable[j] = (float)System.Math.Log(i);
					}
				}
				// The map value is ln(low) - ln(high) divided by the B value difference, times
				// scaleFactor. The cast to float makes this a float division. For example,
				// scaleFactor 1000 with B values 0 and 1000 gives 1.0.
				this.bValueScaleFactor = (float)this.enclosing_instance.scaleFactor / (this.enclosing_instance.highBValue - this.enclosing_instance.lowBValue);
			}

			/// <summary>Generates an ADC image from the lowB and highB images specified by the index parameter.</summary>
			private void generateImage(int index)
			{
				float[] lowPixels = this.lowBImages[index].getPixelData();
				float[] highPixels = this.highBImages[index].getPixelData();
				Image outputImage = (Image)this.enclosing_instance.outputImages.get(index);
				float[] adcPixels = new float[lowPixels.Length];
				// The enabled flag is checked on every pixel, so a stop takes effect partway
				// through a slice.
				for (int i = 0; i < adcPixels.Length && this.enclosing_instance.enabled; i++)
				{
					// Pixels that are zero or negative in either image get 0 before any policy
					// runs, so the threshold is tested only on positive pixels.
					if (highPixels[i] <= 0 || lowPixels[i] <= 0)
					{
						adcPixels[i] = 0.0f;
						continue;
					}
					switch (this.enclosing_instance.policy)
					{
						case ADCGenerator.Policy.HighPixOnly:
						{
							// The test uses <, so a value equal to the threshold is kept. The same
							// holds in the other cases.
							if (highPixels[i] < this.enclosing_instance.threshold)
							{
								adcPixels[i] = 0.0f;
								continue;
							}
							break;
						}

						case ADCGenerator.Policy.LowPixOnly:
						{
							if (lowPixels[i] < this.enclosing_instance.threshold)
							{
								adcPixels[i] = 0.0f;
								continue;
							}
							break;
						}

						case ADCGenerator.Policy.LowMinusHigh:
						{
							if (lowPixels[i] - highPixels[i] < this.enclosing_instance.threshold)
							{
								adcPixels[i] = 0.0f;
								continue;
							}
							break;
						}

						case ADCGenerator.Policy.AbsLowMinusHigh:
						{
							if (System.Math.Abs(lowPixels[i] - highPixels[i]) < this.enclosing_instance.threshold)
							{
								adcPixels[i] = 0.0f;
								continue;
							}
							break;
						}
					}
					// The rounded offset from minPixel is the table index. Every pixel must lie
					// within the range set by calculateMinMaxPixel, or the index falls outside the
					// table.
					int highMinLimitOffset = java.lang.Math.round(highPixels[i] - this.enclosing_instance.minPixel);
					int lowMinLimitOffset = java.lang.Math.round(lowPixels[i] - this.enclosing_instance.minPixel);
					// For example, low 1000 and high 368 give ln 1000 - ln 368 ≈ 1.0, which is
					// then multiplied by bValueScaleFactor.
					adcPixels[i] = (this.logeTable[lowMinLimitOffset] - this.logeTable[highMinLimitOffset]) * this.bValueScaleFactor;
				}
				outputImage.setPixelData(adcPixels);
			}
			/// <summary>Makes the output images and the log table, then generates the ADC map of one slice after
			/// another; count is advanced after each slice. The run is enabled only once total is set, so the timer
			/// can't take the run for finished before it starts.</summary>
			public override void run()
			{
				this.createOutputImages();
				this.initializeLogeTable();
				lock (this)
				{
					this.enclosing_instance.enabled = true;
				}
				for (int i = 0; i < this.enclosing_instance.total && this.enclosing_instance.enabled; i++)
				{
					this.generateImage(i);
					this.enclosing_instance.count = i + 1;
				}
			}
			/// <summary>Stops the generation process.</summary>
			public virtual void stopGeneration()
			{
				// Clearing outputImages makes any finished report from this run carry null.
				lock (this)
				{
					this.enclosing_instance.enabled = false;
					this.enclosing_instance.outputImages = null;
				}
			}

			private ADCGenerator enclosing_instance;
		}
		private int lowBValue;
		private int highBValue;
		private int scaleFactor;
		private int threshold;
		private int policy;
		private java.util.ArrayList listeners;
		private ADCGenerator.Generator generator;
		private java.util.ArrayList outputImages;
		private bool enabled;
		private int count;
		private int total;
		private int minPixel;
		private int maxPixel;
		private System.Windows.Forms.Timer timer;
		private const int timerInterval = 500;

		/// <summary>Creates a new uninitialized ADCGenerator.</summary>
		public ADCGenerator()
		{
			// Callers from the two named assemblies skip the licence lookup. Any other caller
			// throws here unless the licence is present.
			string assemblyName = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
			if (!assemblyName.Equals("lornevia.application.mirror.ui") && !assemblyName.Equals("lornevia.application.mirror.test.ui"))
			{
				TalvetroLicense license = new TalvetroLicense("Software\\Talvetro\\fDM", "fdm.base");
				if (!license.IsAcquired)
				{
					throw new java.lang.IllegalStateException("fDM.base license not found. Please contact Talvetro Software to obtain a license.");
				}
			}
			this.lowBValue = 0;
			this.highBValue = 1000;
			this.scaleFactor = 100000;
			this.policy = ADCGenerator.Policy.AbsLowMinusHigh;
			this.threshold = 0;
			this.listeners = new java.util.ArrayList(1);
			this.outputImages = null;
			this.generator = null;
			this.enabled = false;
			this.count = 0;
			this.total = 0;
			this.timer = new System.Windows.Forms.Timer();
			this.timer.Interval = timerInterval;
			this.timer.Tick += new System.EventHandler(this.timerTick);
		}
		/// <summary>Generates ADC maps for the given low B value and high B value images.
		/// <p>If listeners are registered, each time a portion of the data has been processed, their report methods are called.  When
		/// the calculations are complete their finished methods are called with the generated ADC images.</p>
		/// </summary>
		/// <param name="highBImages">The high B value images.</param>
		/// <param name="lowBImages">The low B value images.</param>
		/// <param name="bitsStored">The bitsStored of the output images.  Must be either 8, 12 or 16.</param>
		/// <param name="pixelRepresentation">The representation type of the pixels of the image.  Must be either 0 (unsigned) or 1 (signed).</param>
		public virtual void generate(Image[] highBImages, Image[] lowBImages, int bitsStored, int pixelRepresentation)
		{
			// Any earlier run is stopped first, even when the checks below then throw.
			stopGeneration();
			if (lowBImages == null)
			{
				throw new java.lang.IllegalArgumentException("Null low B images array");
			}
			if (highBImages == null)
			{
				throw new java.lang.IllegalArgumentException("Null high B images array");
			}
			switch (bitsStored)
			{
				case 8:
				case 12:
				case 16:
				{
					switch (pixelRepresentation)
					{
						case 0:
						case 1:
						{
							// The pixel range must be set before the generator is built, because
							// the log table is sized from it.
							calculateMinMaxPixel(bitsStored, pixelRepresentation);
							this.generator = new ADCGenerator.Generator(this, lowBImages, highBImages);
							startGeneration();
							break;
						}

						default:
						{
							throw new java.lang.IllegalArgumentException("Unsupported pixel representation");
						}
					}
					break;
				}

				default:
				{
					throw new java.lang.IllegalArgumentException("Invalid bitsStored argument");
				}
			}
		}
		/// <summary>Generates ADC maps for the given set of DWI images, which hold both the high B value and the low B value images.
		/// <p>If listeners are registered, each time a portion of the data has been processed, their report methods are called.  When
		/// the calculations are complete their finished methods are called with the generated ADC images.</p>
		/// </summary>
		/// <param name="images">The DWI images.  Must hold an even number of images.</param>
		/// <param name="bitsStored">The bitsStored of the output images.  Must be either 8, 12 or 16.</param>
		/// <param name="pixelRepresentation">The representation type of the pixels of the image.  Must be either 0 (unsigned) or 1 (signed).</param>
		public virtual void generate(Image[] images, int bitsStored, int pixelRepresentation)
		{
			stopGeneration();
			if (images == null)
			{
				throw new java.lang.IllegalArgumentException("Null input images");
			}
			// An empty array passes the even test, so the next check catches it.
			if (images.Length % 2 != 0)
			{
				throw new java.lang.IllegalArgumentException("Input images size is not an even number");
			}
			if (images.Length == 0)
			{
				throw new java.lang.IllegalArgumentException("Empty input images array");
			}
			switch (bitsStored)
			{
				case 8:
				case 12:
				case 16:
				{
					switch (pixelRepresentation)
					{
						case 0:
						case 1:
						{
							calculateMinMaxPixel(bitsStored, pixelRepresentation);
							this.generator = new ADCGenerator.Generator(this, images);
							startGeneration();
							break;
						}

						default:
						{
							throw new java.lang.IllegalArgumentException("Unsupported pixel representation");
						}
					}
					break;
				}

				default:
				{
					throw new java.lang.IllegalArgumentException("Invalid bitsStored argument");
				}
			}
		}

		/// <summary>Sets the high B value and low B value that will be used if calculating the data using methods that do not provide this data.
		/// <p>By default high B value="1000" low B value="0"</p>
		/// </summary>
		/// <param name="lowBValue">The low B value.</param>
		/// <param name="highBValue">The high B value.</param>
		public virtual void setBValues(int lowBValue, int highBValue)
		{
			stopGeneration();
			// The low B value must be strictly lower, which keeps the divisor in bValueScaleFactor
			// positive and nonzero.
			if (lowBValue >= highBValue)
			{
				throw new java.lang.IllegalArgumentException("High B value must be bigger than the low B value");
			}
			this.highBValue = highBValue;
			this.lowBValue = lowBValue;
		}

		/// <summary>Returns the high B value which will be used if calculating the data using methods that do not provide this data.</summary>
		/// <returns>The high B value.</returns>
		public virtual int getHighBValue()
		{
			return this.highBValue;
		}
		/// <summary>Returns the low B value which will be used if calculating the data using methods that do not provide this data.</summary>
		/// <returns>The low B value.</returns>
		public virtual int getLowBValue()
		{
			return this.lowBValue;
		}
		/// <summary>Sets the scale factor used to store the ADC values as integers in the output images.</summary>
		/// <param name="scaleFactor">The scale factor.  Must be a positive number.</param>
		public virtual void setScaleFactor(int scaleFactor)
		{
			stopGeneration();
			this.scaleFactor = scaleFactor;
		}
		/// <summary>Returns the scale factor used to store the ADC values as integers in the output images.</summary>
		/// <returns>The scale factor.</returns>
		public virtual int getScaleFactor()
		{
			return this.scaleFactor;
		}
		/// <summary>Sets the threshold to be used during ADC calculation.
		/// <p>The behaviour of the threshold depends on the threshold policy, see <see cref="setPolicy">setPolicy</see>.</p>
		/// <p>By default 0.</p>
		/// </summary>
		/// <param name="threshold">The threshold.</param>
		public virtual void setThreshold(int threshold)
		{
			stopGeneration();
			this.threshold = threshold;
		}
		/// <summary>Returns the threshold used during ADC calculation.</summary>
		/// <returns>The threshold.</returns>
		public virtual int getThreshold()
		{
			return this.threshold;
		}
		/// <summary>Sets the threshold policy to be used during ADC calculation.
		/// <p>The following policies are supported:</p>
		/// 	<ul>
		/// 	<li><see cref="Policy.HighPixOnly"/> A pixel will be included in the ADC map if its corresponding pixel value in the high B value image is greater than the threshold.
		/// 	<li><see cref="Policy.LowPixOnly"/> A pixel will be included in the ADC map if its corresponding pixel value in the low B value image is greater than the threshold.
		/// 	<li><see cref="Policy.LowMinusHigh"/> A pixel will be included in the ADC map if the difference between the low B value and high B value images is greater than the threshold.
		/// 	<li><see cref="Policy.AbsLowMinusHigh"/> A pixel will be included in the ADC map if the absolute value of the difference between the low B value and high B value images is greater than the threshold.
		/// 	</ul>
		/// <p>By default the absolute lowB - highB threshold policy will be used.</p>
		/// </summary>
		/// <param name="policy">The new threshold policy.</param>
		public virtual void setPolicy(int policy)
		{
			stopGeneration();
			switch (policy)
			{
				case ADCGenerator.Policy.HighPixOnly:
				case ADCGenerator.Policy.LowPixOnly:
				case ADCGenerator.Policy.LowMinusHigh:
				case ADCGenerator.Policy.AbsLowMinusHigh:
				{
					this.policy = policy;
					break;
				}

				default:
				{
					throw new java.lang.IllegalArgumentException("Unsupported threshold policy");
				}
			}
		}
		/// <summary>Returns the threshold policy used during ADC calculation.</summary>
		/// <returns>The threshold policy.</returns>
		public virtual int getPolicy()
		{
			return this.policy;
		}
		/// <summary>Adds a listener which will be notified of the generator's progress.</summary>
		/// <param name="listener">The listener to be added.</param>
		public virtual void addListener(ADCGenerator.ProgressListener listener)
		{
			lock (this.listeners)
			{
				this.listeners.add(listener);
			}
		}
		/// <summary>Removes the specified listener from the list of registered listeners.</summary>
		/// <param name="listener">The listener to be removed.</param>
		public virtual void removeListener(ADCGenerator.ProgressListener listener)
		{
			lock (this.listeners)
			{
				this.listeners.remove(listener);
			}
		}
		/// <summary>Stops the current generation.</summary>
		public virtual void stopGeneration()
		{
			// Does nothing when no run is active.
			if (this.generator != null)
			{
				this.timer.Stop();
				this.generator.stopGeneration();
				this.generator = null;
			}
		}
		/// <summary>This method is called when the data has been validated.  It starts the generator thread and the timer.</summary>
		private void startGeneration()
		{
			this.count = 0;
			this.total = 0;
			generator.start();
			this.timer.Start();
		}
		/// <summary>The timer's action performed method.</summary>
		private void timerTick(object sender, System.EventArgs e)
		{
			// A copy of the listener list is used, so a listener can add or remove listeners
			// during a callback.
			ADCGenerator.ProgressListener[] progressListeners = (ADCGenerator.ProgressListener[])this.listeners.toArray(new ADCGenerator.ProgressListener[0]);
			// The Windows Forms timer ticks on the UI thread every 500 ms, so listeners are called
			// on that thread.
			if (this.enabled)
			{
				for (int i = 0; i < progressListeners.Length; i++)
				{
					progressListeners[i].report(this.total, this.count);
				}
				// finished is sent once, when count reaches total. After this, outputImages,
				// enabled and generator are reset.
				if (this.count == this.total)
				{
					this.timer.Stop();
					for (int j = 0; j < progressListeners.Length; j++)
					{
						if (this.outputImages == null)
						{
							progressListeners[j].finished(null);
						}
						else
						{
							progressListeners[j].finished((Image[])this.outputImages.toArray(new Image[0]));
						}
					}
					this.outputImages = null;
					this.enabled = false;
					this.generator = null;
				}
			}
		}
		/// <summary>Calculates the minimum and maximum values that the Image pixels may contain, given the number of bits used to store each pixel, and
		/// the pixel representation.
		/// </summary>
		/// <param name="bitsStored">The number of bits used to store each pixel.</param>
		/// <param name="pixelRepresentation">The pixel representation.</param>
		private void calculateMinMaxPixel(int bitsStored, int pixelRepresentation)
		{
			switch (bitsStored)
			{
				// 12-bit data always uses the unsigned range 0 to 4095, whatever the pixel
				// representation.
				case 12:
				{
					this.minPixel = 0;
					this.maxPixel = 4095;
					break;
				}

				case 16:
				{
					if (pixelRepresentation == 0)
					{
						this.minPixel = 0;
						this.maxPixel = 65535;
					}
					else
					{
						this.minPixel = -32768;
						this.maxPixel = 32767;
					}
					break;
				}

				case 8:
				{
					if (pixelRepresentation == 0)
					{
						this.minPixel = 0;
						this.maxPixel = 255;
					}
					else
					{
						this.minPixel = -128;
						this.maxPixel = 127;
					}
					break;
				}
			}
		}
		/// <summary>Calculate the mean a float[] of pixel values.  This does not take into account image spacings.</summary>
		/// <returns>The mean pixel value.</returns>
		private double getMean(float[] pixelValues)
		{
			double total = 0;
			for (int i = 0; i < pixelValues.Length; i++)
			{
				total += pixelValues[i];
			}
			// An empty array gives 0/0, which is NaN.
			return total / pixelValues.Length;
		}
	}
}
