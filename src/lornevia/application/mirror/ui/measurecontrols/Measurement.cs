/*
 * Keeps one lesion measurement, meaning the contours on one graphic layer that carry one lesion
 * number in a data view, and turns its calculated values into display strings. The units come from
 * the calibration and the source modality. recalculate finds the lesion's contour and passes it to
 * calculateMeasurements. The per-measurement CalculatorProgressListener takes the results, stores
 * them, tags the annotations, draws the RECIST line and notifies the Listener later through the
 * Postmaster. For MPR views, generateImages builds slice images at each contour location. One
 * static RegistrationImageGenerator is shared, so only one measurement generates at a time; the
 * others wait in a static queue, and every access is locked on that queue.
 */
using com.ms.vjsharp.lang;

using lornevia.application.data.utilities;

using lornevia.application.fdm;

using SuvUtils = lornevia.application.imaging.utilities.SuvUtils;

using lornevia.application.mirror.data.comparators;

using lornevia.application.mirror.imaging.utilities;

using lornevia.core;
using lornevia.data.model;

using lornevia.toolkit;

using lornevia.data;
using lornevia.data.dicom;
using lornevia.imaging;
using lornevia.util;
using Runnable = java.lang.Runnable;
using Double = java.lang.Double;
using Image = lornevia.application.fdm.Image;
using Vector = lornevia.toolkit.utility.Vector;
using java.text;
using java.util;
using System.Threading;

namespace lornevia.application.mirror.ui.measurecontrols
{
	public partial class Measurement
	{
		/// <summary>
		/// Gives Image objects their pixel values on demand, in modality units, read from one image
		/// and its presentation state.
		/// </summary>
		private class PixelDataProvider : Image.PixelDataProvider
		{
			public DataNode image;

			public DataNode presentation;

			private Measurement measurement;

			public PixelDataProvider(Measurement measurement, DataNode img, DataNode ps)
			{
				this.measurement = measurement;
				this.image = img;
				this.presentation = ps;
			}

			public virtual void setPixelData(float[] pixelData)
			{
				// If the lookup yields null, pixelData is left as it is. Otherwise pixelData must
				// hold at least values.Length elements, because every value is copied into the
				// same index.
				float[] values = ImageUtils.getPixelValuesInModalityUnits(this.image, this.presentation);
				if (values != null)
				{
					for (int i = 0; i < values.Length; i++)
					{
						pixelData[i] = values[i];
					}
				}
			}
		}

		/// <summary>
		/// Orders MPRLesionData entries by slice location, ascending. Equal locations compare as 0.
		/// </summary>
		private class LesionLocationComparator : Comparator
		{
			private Measurement measurement;

			public LesionLocationComparator(Measurement measurement)
			{
				this.measurement = measurement;
			}

			public virtual int compare(object o1, object o2)
			{
				Measurement.MPRLesionData first = (Measurement.MPRLesionData)o1;
				Measurement.MPRLesionData second = (Measurement.MPRLesionData)o2;
				double location = first.getLocation();
				double location2 = second.getLocation();
				int result;
				if (location < location2)
				{
					result = -1;
				}
				else
				{
					if (location > location2)
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Groups every contour annotation found at one slice location, within EPSILON, together
		/// with the image that stands for that slice.
		/// </summary>
		private class MPRLesionData
		{
			private double location;

			private ArrayList graphicList;

			private DataNode image;

			private Measurement measurement;

			public MPRLesionData(Measurement measurement, double location, DataNode image, DataSet graphicAnnotation)
			{
				this.measurement = measurement;
				this.location = location;
				this.graphicList = new ArrayList();
				this.image = image;
				this.addGraphic(graphicAnnotation);
			}

			public virtual double getLocation()
			{
				return this.location;
			}

			public virtual void addGraphic(DataSet graphicAnnotation)
			{
				this.graphicList.add(graphicAnnotation);
			}

			public virtual DataNode getImage()
			{
				return this.image;
			}

			/// <summary>
			/// Builds one Contour for each collected annotation, in the order they were added. It
			/// then wraps them in an Image that reads its pixels lazily through a PixelDataProvider
			/// using the sorted view's presentation.
			/// </summary>
			public virtual Image constructImage()
			{
				ArrayList contourList = new ArrayList(this.graphicList.size());
				for (int i = 0; i < this.graphicList.size(); i++)
				{
					DataSet graphicAnnotation = (DataSet)this.graphicList.get(i);
					DataSet graphicObject = graphicAnnotation.getDataSetAt(Dicom.graphicObjectSequence, 0);
					// The closed flag defaults to 1, so an annotation without that attribute gives
					// a closed contour.
					bool closed = graphicAnnotation.getIntAt(1695094788, 0, 1) == 1;
					float[] points = (float[])graphicObject.get(Dicom.graphicData).toArray();
					Contour contour = new Contour(closed, points);
					contourList.add(contour);
				}
				Contour[] contours = (Contour[])contourList.toArray(new Contour[0]);
				Measurement.PixelDataProvider dataProvider = new Measurement.PixelDataProvider(this.measurement, this.image, this.measurement.sortedDataView.presentation(this.image));
				string sopInstanceUid = this.image.getStringAt(Dicom.sopInstanceUid, 0, "");
				int rows = this.image.getIntAt(Dicom.rows, 0);
				int columns = this.image.getIntAt(Dicom.columns, 0);
				int instanceNumber = this.image.getIntAt(Dicom.instanceNumber, 0, -1);
				double sliceThickness = ImageUtils.getSliceThickness(this.image);
				// Used when the image has no pixel spacing, so a missing spacing measures in 1×1
				// pixel units.
				double[] defaultSpacing = new double[2];
				defaultSpacing[0] = 1.0;
				defaultSpacing[1] = 1.0;
				double[] imagePosition = (double[])this.image.get(Dicom.imagePositionPatient).toArray();
				double[] imageOrientation = (double[])this.image.get(Dicom.imageOrientationPatient).toArray();
				Image result = new Image(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, ImagingUtility.getPixelSpacing(this.image, defaultSpacing), imagePosition, imageOrientation, dataProvider, contours);
				// Pixel data is not cached on the Image. Values are fetched through the provider
				// each time they are needed.
				result.setKeepPixelData(false);
				return result;
			}
		}

		public class Aspects
		{
			/// <summary>
			/// Aspect key under which tagGraphicAnnotations stores the computed volume on matching
			/// annotations.
			/// </summary>
			public const int measurementTag = 6509;
			public Aspects()
			{
			}
		}

		public interface Listener : EventListener
		{
			void measurementsCalculated(Measurement measurement);
		}

		/// <summary>
		/// Static listener shared by every measurement for the one image generator. It finishes the
		/// current generation and starts the next queued one.
		/// </summary>
		public class ImageGeneratorListener : RegistrationImageGenerator.Listener
		{
			public virtual void progress(int count, int total)
			{
			}
			public virtual void completed()
			{
				// Takes the same lock as generateImages and stop, so the static queue, the
				// in-progress flag and the current measurement change together.
				object queueLock = Measurement.measurementsQueue;
				Monitor.Enter(queueLock);
				try
				{
					Measurement.generationInProgress = false;
					Measurement.imageGenerator.port("#InputPort").clear();
					Measurement.imageGenerator.port("#OutputPort").clear();
					// A measurement that was queued again while its images were generating is not
					// calculated now. It will regenerate when its turn comes.
					if (Measurement.currentMeasurement != null && !Measurement.measurementsQueue.contains(Measurement.currentMeasurement))
					{
						Measurement.currentMeasurement.calculateMPRVolumeMeasurements();
						Measurement.currentMeasurement = null;
					}
					if (Measurement.measurementsQueue.size() > 0)
					{
						Measurement.currentMeasurement = (Measurement)Measurement.measurementsQueue.get(0);
						Measurement.measurementsQueue.remove(0);
						// Called while the lock is still held. Monitor is re-entrant, so
						// generateImages can take it again, and because generationInProgress is
						// now false it starts instead of queueing.
						Measurement.currentMeasurement.generateImages();
					}
				}
				finally
				{
					Monitor.Exit(queueLock);
				}
			}
		}

		public class CalculatorProgressListener : fDMCalculator.ProgressListener
		{
			private Measurement measurement;

			public virtual void report(int total, int count)
			{
			}
			public virtual void error()
			{
				this.measurement.clearMeasurements();
				this.measurement.measurementsComplete();
			}
			/// <summary>
			/// Copies the calculator's results into the measurement. Min, max and mean are stored
			/// only when calculatePixelMeasurements is set; otherwise they keep their earlier
			/// values.
			/// </summary>
			public virtual void finished(MeasurementData measurementData)
			{
				if (this.measurement.calculatePixelMeasurements)
				{
					this.measurement.min = new Double(measurementData.getMin());
					this.measurement.max = new Double(measurementData.getMax());
					this.measurement.mean = new Double(measurementData.getMean());
				}
				this.measurement.value = new Double(measurementData.getVolume());
				this.measurement.tagGraphicAnnotations(this.measurement.value);
				// Volume takes the cube of the length unit, for example "mm" gives "mm³" and
				// "pixels" gives "pixels³".
				this.measurement.valueUnit = this.measurement.unit + "³";
				this.measurement.diameter = new Double(measurementData.getRecist());
				this.measurement.perpendicular = new Double(measurementData.getPerpendicular());
				this.measurement.height = new Double(measurementData.getHeight());
				// Position and the RECIST line are updated only when the RECIST image's SOP
				// instance UID is found in sortedDataView; otherwise getImageIndex returns -1 and
				// both are skipped.
				int imageIndex = this.measurement.getImageIndex(this.measurement.sortedDataView, measurementData.getRecistImageSopInstanceUid());
				if (imageIndex >= 0)
				{
					DataNode dataNode = this.measurement.sortedDataView.image(new DataPoint(imageIndex));
					this.measurement.position = this.measurement.getImagePosition(dataNode);
					// A non-lockstep MPR view draws the line on the MPR image at the slice
					// location. Other views draw it on the sorted view at the image index.
					if (this.measurement.mpr && !(this.measurement.dataView is lornevia.embryos.client.imaging.LockStepMpr))
					{
						VolumeRECISTMeasure.showRecistLine(this.measurement.lesionManager, this.measurement.mprImage, this.measurement.mprPresentation, ImageUtils.getSliceLocation(dataNode), this.measurement.layerId, measurementData.getMaxDiameterPoints());
					}
					else
					{
						VolumeRECISTMeasure.showRecistLine(this.measurement.sortedDataView, this.measurement.layerId, measurementData.getMaxDiameterPoints(), imageIndex);
					}
				}
				this.measurement.calculator = null;
				Postmaster postmaster = (Postmaster)ContextBroker.bindToObject("#Postmaster");
				// Completion is posted rather than called here, so measurementsComplete and the
				// Listener run when the Postmaster delivers it.
				postmaster.post(new Measurement.CalculatorProgressListener.CompletionRunnable(this));
			}
			public virtual void errorCompare()
			{
			}
			public virtual void finishedCompare(MeasurementData measurementData, HashMap overlayData, double increasing, double stable, double decreasing, float[] referencePixelValues, float[] comparePixelValues, int[] overlayColors)
			{
			}
			public CalculatorProgressListener(Measurement measurement)
			{
				this.measurement = measurement;
			}

			public class CompletionRunnable : Runnable
			{
				private Measurement.CalculatorProgressListener listener;

				public CompletionRunnable(Measurement.CalculatorProgressListener listener)
				{
					this.listener = listener;
				}

				public virtual void run()
				{
					this.listener.measurement.measurementsComplete();
				}
			}
		}

		public class GenerateImagesRunnable : Runnable
		{
			private Measurement measurement;

			public GenerateImagesRunnable(Measurement measurement)
			{
				this.measurement = measurement;
			}

			/// <summary>
			/// Runs the shared static generator with the shared static listener. The inputs were
			/// wired to its ports by generateImages before this was posted.
			/// </summary>
			public virtual void run()
			{
				Measurement.imageGenerator.generateImages(Measurement.imageGeneratorListener);
			}
		}

		private int measurementType;

		private string measurementTypeString;

		private int lesionNumber;

		private string label;

		private string layerId;

		private string setId;

		private lornevia.data.DataView dataView;

		private string studyDate;

		private string seriesDescription;

		private string layerName;

		private string userName;

		/// <summary>
		/// Length unit, set by getCalibrationUnits to "mm", "pixels" or "undefined unit".
		/// </summary>
		private string unit;

		/// <summary>
		/// Set to unit plus "³" only when a calculation finishes. It stays "" until then.
		/// </summary>
		private string valueUnit;

		/// <summary>
		/// "SUV" for PT, "HU" for CT, or "" for other modalities. Used by min, max and mean.
		/// </summary>
		private string minMaxUnit;

		private bool calibrated;

		/// <summary>
		/// Calculated volume, or null while no result is present. The display getters show "-" for
		/// any null value.
		/// </summary>
		private Double value;

		private Double diameter;

		private Double perpendicular;

		private Double height;

		private Double min;

		private Double max;

		private Double mean;

		private int recistImageIndex;

		private double[] position;

		private DecimalFormat decimalFormat;

		/// <summary>
		/// View of the images ordered by slice location. For MPR it also holds the synthetic slice
		/// images made by generateImages or getLesionList.
		/// </summary>
		private DataViewlet sortedDataView;

		private LesionManager lesionManager;

		private fDMCalculator calculator;

		private Measurement.Listener measurementListener;

		/// <summary>
		/// One MPRLesionData per distinct contour location, sorted by location. It is null until an
		/// MPR lesion list is built.
		/// </summary>
		private ArrayList lesionList;

		/// <summary>
		/// Set to true by getCalibrationUnits when the first image carries attribute 537350401.
		/// </summary>
		private bool mpr;

		private DataNode mprImage;

		private DataNode mprPresentation;

		private bool flag;

		private bool measurementInProgress;

		private bool calculatePixelMeasurements;

		private DataSet myGraphicAnnotation;

		/// <summary>
		/// Shared by all measurements. Only the measurement in currentMeasurement may have its
		/// ports connected.
		/// </summary>
		private static RegistrationImageGenerator imageGenerator = new RegistrationImageGenerator();

		/// <summary>
		/// Measurements waiting for the image generator, in arrival order, with no duplicates. It
		/// also serves as the lock object for all the static generation state.
		/// </summary>
		private static ArrayList measurementsQueue = new ArrayList();

		private static bool generationInProgress;

		private static Measurement currentMeasurement;

		private readonly Postmaster postmaster;

		private const string noValue = "-";

		/// <summary>
		/// Tolerance for matching slice locations. For example, 12.00005 and 12.0 count as the same
		/// slice.
		/// </summary>
		private const double EPSILON = 0.0001;

		private fDMCalculator.ProgressListener progressListener;

		private static RegistrationImageGenerator.Listener imageGeneratorListener = new Measurement.ImageGeneratorListener();

		public Measurement(LesionManager lesionManager, int measurementType, string layerId, string layerName, string userName, int lesionNumber, string setId, lornevia.data.DataView dataView)
		{
			this.progressListener = new Measurement.CalculatorProgressListener(this);
			this.lesionManager = lesionManager;
			this.measurementType = measurementType;
			this.lesionNumber = lesionNumber;
			this.layerId = layerId;
			this.setId = setId;
			this.dataView = dataView;
			this.userName = userName;
			this.layerName = layerName;
			// Example: layer name "Lesion", number 3 and setId "A" give "Lesion 3 A". An empty
			// setId gives "Lesion 3". setId must not be null, because Equals is called on it.
			this.label = layerName + " " + java.lang.Integer.toString(lesionNumber);
			if (!setId.Equals(""))
			{
				this.label = this.label + " " + setId;
			}
			LocaleResourceManager localeResourceManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
			// Type codes 0, 1, 3 and 2 map to the localized RECIST, crosshair, non-target and
			// volume texts. Any other code gets an empty string.
			if (measurementType == 0)
			{
				this.measurementTypeString = localeResourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes", "RecistText");
			}
			else
			{
				if (measurementType == 1)
				{
					this.measurementTypeString = localeResourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes", "CrosshairText");
				}
				else
				{
					if (measurementType == 3)
					{
						this.measurementTypeString = localeResourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes", "NonTargetText");
					}
					else
					{
						if (measurementType == 2)
						{
							this.measurementTypeString = localeResourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes", "VolumeText");
						}
						else
						{
							this.measurementTypeString = "";
						}
					}
				}
			}
			// The view must contain at least one image, and its source series must have a parent
			// study, because both are read here without a null check.
			DataNode dataNode = dataView.image(new DataPoint(0));
			DataNode sourceSeriesFromImage = DataModelUtil.getSourceSeriesFromImage(dataNode);
			DataNode parent = sourceSeriesFromImage.getParent();
			this.seriesDescription = sourceSeriesFromImage.getStringAt(Dicom.seriesDescription, 0, "");
			this.studyDate = parent.getStringAt(Dicom.studyDate, 0, "");
			this.value = null;
			this.diameter = null;
			this.perpendicular = null;
			this.height = null;
			this.position = null;
			this.min = null;
			this.max = null;
			this.mean = null;
			this.lesionList = null;
			this.mpr = false;
			ContextAspectFactory contextAspectFactory = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
			this.postmaster = (Postmaster)contextAspectFactory.get("#Postmaster");
			this.decimalFormat = new DecimalFormat(ImageUtils.getMeasurementsDecimalFormat());
			// Must run before anything reads unit or mpr. It also sets calibrated.
			this.getCalibrationUnits();
			this.getMinMaxUnit(sourceSeriesFromImage);
			this.measurementInProgress = false;
		}

		/// <summary>
		/// Keeps a single listener. A later call replaces the earlier one.
		/// </summary>
		public virtual void addListener(Measurement.Listener listener)
		{
			this.measurementListener = listener;
		}

		public virtual int getMeasurementType()
		{
			return this.measurementType;
		}

		public virtual int getLesionNumber()
		{
			return this.lesionNumber;
		}

		public virtual string getLabel()
		{
			return this.label;
		}

		public virtual string getLayerId()
		{
			return this.layerId;
		}

		public virtual string getSetId()
		{
			return this.setId;
		}

		public virtual lornevia.data.DataView getDataView()
		{
			return this.dataView;
		}

		public virtual string getStudyDate()
		{
			return this.studyDate;
		}

		public virtual string getSeriesDescription()
		{
			return this.seriesDescription;
		}

		public virtual Double getValue()
		{
			return this.value;
		}

		public virtual Double getDiameter()
		{
			return this.diameter;
		}

		public virtual Double getPerpendicular()
		{
			return this.perpendicular;
		}

		public virtual Double getHeight()
		{
			return this.height;
		}

		public virtual Double getMin()
		{
			return this.min;
		}

		public virtual Double getMax()
		{
			return this.max;
		}

		public virtual Double getMean()
		{
			return this.mean;
		}

		public virtual double[] getPosition()
		{
			return this.position;
		}

		public virtual string getUserName()
		{
			return this.userName;
		}

		public virtual string getDisplayMeasurementType()
		{
			return this.measurementTypeString;
		}

		/// <summary>
		/// Example: a volume of 1234.5 with unit "mm" shows as the decimal-formatted number
		/// followed by " mm³". With no volume it shows "-".
		/// </summary>
		public virtual string getDisplayValue()
		{
			string result;
			if (this.value != null)
			{
				result = this.decimalFormat.format(this.value.doubleValue()) + " " + this.valueUnit;
			}
			else
			{
				result = "-";
			}
			return result;
		}

		public virtual string getDisplayDiameter()
		{
			string result;
			if (this.diameter != null)
			{
				result = this.decimalFormat.format(this.diameter.doubleValue()) + " " + this.unit;
			}
			else
			{
				result = "-";
			}
			return result;
		}

		public virtual string getDisplayPerpendicular()
		{
			string result;
			if (this.perpendicular != null)
			{
				result = this.decimalFormat.format(this.perpendicular.doubleValue()) + " " + this.unit;
			}
			else
			{
				result = "-";
			}
			return result;
		}

		public virtual string getDisplayHeight()
		{
			string result;
			if (this.height != null)
			{
				result = this.decimalFormat.format(this.height.doubleValue()) + " " + this.unit;
			}
			else
			{
				result = "-";
			}
			return result;
		}

		public virtual string getDisplayMin()
		{
			string result;
			if (this.min != null)
			{
				result = this.decimalFormat.format(this.min.doubleValue()) + " " + this.minMaxUnit;
			}
			else
			{
				result = "-";
			}
			return result;
		}

		public virtual string getDisplayMax()
		{
			string result;
			if (this.max != null)
			{
				result = this.decimalFormat.format(this.max.doubleValue()) + " " + this.minMaxUnit;
			}
			else
			{
				result = "-";
			}
			return result;
		}

		public virtual string getDisplayMean()
		{
			string result;
			if (this.mean != null)
			{
				result = this.decimalFormat.format(this.mean.doubleValue()) + " " + this.minMaxUnit;
			}
			else
			{
				result = "-";
			}
			return result;
		}

		/// <summary>
		/// Joins the x, y and z patient coordinates with " \ " between them.
		/// </summary>
		public virtual string getDisplayPosition()
		{
			string result;
			if (this.position != null)
			{
				result = this.decimalFormat.format(this.position[0]) + " \\ " + this.decimalFormat.format(this.position[1]) + " \\ " + this.decimalFormat.format(this.position[2]);
			}
			else
			{
				result = "-";
			}
			return result;
		}

		/// <summary>
		/// Chooses the length unit from pixel spacing. An MPR view takes the spacing of the first
		/// image of its source view when that view is non-empty. If it has no source view, the MPR
		/// image's own spacing gives "mm", and without spacing the unit stays "undefined unit".
		/// Other views resolve the image and check spacing through its presentation when one
		/// exists, giving "mm" or "pixels".
		/// </summary>
		private void getCalibrationUnits()
		{
			this.calibrated = false;
			this.unit = "undefined unit";
			this.valueUnit = "";
			DataNode dataNode = this.dataView.image(new DataPoint(0));
			if (dataNode.contains(537350401))
			{
				this.mpr = true;
				lornevia.data.DataView sourceDataViewFromImage = DataModelUtil.getSourceDataViewFromImage(dataNode);
				if (sourceDataViewFromImage != null && sourceDataViewFromImage.length(0) > 0)
				{
					DataNode sourceImage = sourceDataViewFromImage.image(new DataPoint(0));
					if (ImagingUtility.getPixelSpacing(sourceImage, null) == null)
					{
						this.unit = "pixels";
					}
					else
					{
						this.unit = "mm";
						this.calibrated = true;
					}
				}
				else
				{
					if (ImagingUtility.getPixelSpacing(dataNode, null) != null)
					{
						this.unit = "mm";
						this.calibrated = true;
					}
				}
			}
			else
			{
				dataNode = DataModelUtil.getImageFromImage(dataNode);
				if (dataNode != null)
				{
					DataNode presentation = this.dataView.presentation(dataNode);
					if (presentation != null)
					{
						if (ImagingUtility.getPixelSpacing(dataNode, presentation, null) != null)
						{
							this.calibrated = true;
						}
					}
					else
					{
						if (ImagingUtility.getPixelSpacing(dataNode, null) != null)
						{
							this.calibrated = true;
						}
					}
				}
				if (this.calibrated)
				{
					this.unit = "mm";
				}
				else
				{
					this.unit = "pixels";
				}
			}
		}

		private void getMinMaxUnit(DataNode series)
		{
			string modality = series.getStringAt(Dicom.modality, 0, "");
			if (StringImpl.equalsIgnoreCase(modality, "PT"))
			{
				this.minMaxUnit = "SUV";
			}
			else
			{
				if (StringImpl.equalsIgnoreCase(modality, "CT"))
				{
					this.minMaxUnit = "HU";
				}
				else
				{
					this.minMaxUnit = "";
				}
			}
		}

		/// <summary>
		/// Builds sortedDataView from every image of dataView and its presentation. The puts sit
		/// between beginUpdate and endUpdate so they are applied as one batch.
		/// </summary>
		private void createSortedDataView()
		{
			this.sortedDataView = new DataViewlet();
			this.sortedDataView.setComparator(new ComparatorLocation(false));
			this.sortedDataView.beginUpdate();
			for (int i = 0; i < this.dataView.length(0); i++)
			{
				DataNode dataNode = this.dataView.image(new DataPoint(i));
				DataNode presentation = this.dataView.presentation(dataNode);
				this.sortedDataView.put(dataNode, presentation);
			}
			this.sortedDataView.endUpdate();
		}

		/// <summary>
		/// Builds one Image for each view entry. Rows and columns come from the first image, or
		/// from its parent when it is a frame, and are applied to all entries. Each presentation
		/// must be non-null because select is called on it.
		/// </summary>
		private Image[] getImages(lornevia.data.DataView dataView)
		{
			Image[] images = new Image[dataView.length(0)];
			DataNode dataNode = dataView.image(new DataPoint(0));
			if (ImageUtils.isFrame(dataNode))
			{
				dataNode = dataNode.getParent();
			}
			int rows = dataNode.getIntAt(Dicom.rows, 0);
			int columns = dataNode.getIntAt(Dicom.columns, 0);
			for (int i = 0; i < dataView.length(0); i++)
			{
				dataNode = dataView.image(new DataPoint(i));
				DataNode presentation = dataView.presentation(dataNode);
				Measurement.PixelDataProvider dataProvider = new Measurement.PixelDataProvider(this, dataNode, presentation);
				Contour[] contours = null;
				DataEntity[] annotations = presentation.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='" + this.layerId + "']");
				if (annotations != null)
				{
					ArrayList contourList = new ArrayList();
					for (int j = 0; j < annotations.Length; j++)
					{
						DataSet dataSet = (DataSet)annotations[j];
						if (dataSet.contains(Dicom.graphicObjectSequence) && dataSet.sizeOf(Dicom.graphicObjectSequence) > 0)
						{
							DataSet graphicObject = dataSet.getDataSetAt(Dicom.graphicObjectSequence, 0);
							if (ContourUtils.isContour(dataSet, graphicObject) && ContourUtils.getContourNumber(graphicObject) == this.lesionNumber)
							{
								bool extend = dataSet.getIntAt(1695094788, 0, 1) == 1;
								float[] points = (float[])graphicObject.get(Dicom.graphicData).toArray();
								Contour contour = new Contour(extend, points);
								contourList.add(contour);
							}
						}
					}
					// Images with no matching contour get null contours, not an empty array.
					if (contourList.size() > 0)
					{
						contours = (Contour[])contourList.toArray(new Contour[0]);
					}
				}
				ImageCalculator imageCalculator = new ImageCalculator(dataNode);
				// Vector 0 supplies the image position. Vectors 1 and 2 are the row and column
				// directions, flattened into the six-value orientation.
				Vector[] vector = imageCalculator.patientposition();
				double[] orientation = new double[6];
				orientation[0] = vector[1].x();
				orientation[1] = vector[1].y();
				orientation[2] = vector[1].z();
				orientation[3] = vector[2].x();
				orientation[4] = vector[2].y();
				orientation[5] = vector[2].z();
				images[i] = new Image(dataNode.getStringAt(Dicom.sopInstanceUid, 0, ""), rows, columns, dataNode.getIntAt(Dicom.instanceNumber, 0, -1), ImageUtils.getSliceThickness(dataNode), ImagingUtility.getPixelSpacing(dataNode, new double[]
				{
					1.0,
					1.0
				}), vector[0].toArray(), orientation, dataProvider, contours);
				images[i].setKeepPixelData(false);
			}
			return images;
		}

		/// <summary>
		/// Prepares the MPR slice images for this lesion. If another measurement is generating,
		/// this one is queued instead, once only. Otherwise it makes an image for each contour
		/// location that sortedDataView lacks and hands them to the shared generator. When no new
		/// images are needed, it goes straight to calculateMPRVolumeMeasurements.
		/// </summary>
		private void generateImages()
		{
			if (this.calculator != null)
			{
				this.calculator.stopCalculation();
			}
			this.clearMeasurements();
			object queueLock = Measurement.measurementsQueue;
			Monitor.Enter(queueLock);
			try
			{
				if (Measurement.generationInProgress)
				{
					if (!Measurement.measurementsQueue.contains(this))
					{
						Measurement.measurementsQueue.add(this);
					}
					return;
				}
			}
			finally
			{
				Monitor.Exit(queueLock);
			}
			// Without a source series nothing can be generated, so stop removes this measurement
			// from the queue and starts the next one.
			DataNode series = DataModelUtil.getSourceSeriesFromImage(this.mprImage);
			if (series == null)
			{
				this.stop();
			}
			else
			{
				DicomUIDGenerator uidGenerator = (DicomUIDGenerator)ContextBroker.bindToObject("#UIDGenerator");
				DataNode firstImage = (DataNode)series.children().get(0);
				// The series, study and patient are copied and chained together so new slice
				// images get a parent hierarchy without joining the real series.
				DataNode seriesCopy = (DataNode)series.copy();
				DataNode study = series.getParent();
				DataNode studyCopy = (DataNode)study.copy();
				DataNode patient = study.getParent();
				DataNode patientCopy = (DataNode)patient.copy();
				seriesCopy.setParent(studyCopy);
				studyCopy.setParent(patientCopy);
				if (this.sortedDataView == null)
				{
					this.sortedDataView = new DataViewlet();
					this.sortedDataView.setComparator(new ComparatorLocation());
				}
				DataViewlet generatedView = new DataViewlet();
				this.lesionList = new ArrayList();
				for (int i = 0; i < this.mprPresentation.sizeOf(Dicom.graphicAnnotationSequence, 0); i++)
				{
					DataSet graphicAnnotation = this.mprPresentation.getDataSetAt(Dicom.graphicAnnotationSequence, i);
					if (StringImpl.equals(graphicAnnotation.getStringAt(Dicom.graphicLayer, 0, ""), this.layerId) && graphicAnnotation.sizeOf(Dicom.graphicObjectSequence, 0) > 0)
					{
						DataSet graphicObject = graphicAnnotation.getDataSetAt(Dicom.graphicObjectSequence, 0);
						if (ContourUtils.isContour(graphicAnnotation, graphicObject) && ContourUtils.getContourNumber(graphicObject) == this.lesionNumber)
						{
							LesionData lesionData = (LesionData)graphicObject.getAspect(this.lesionManager, 0);
							if (lesionData != null)
							{
								double location = lesionData.getLocation();
								bool isNewLocation = true;
								// The scan does not break, so the annotation is added to every
								// existing group within EPSILON of its location.
								for (int j = 0; j < this.lesionList.size(); j++)
								{
									Measurement.MPRLesionData mprLesionData = (Measurement.MPRLesionData)this.lesionList.get(j);
									if (java.lang.Math.abs(location - mprLesionData.getLocation()) < EPSILON)
									{
										mprLesionData.addGraphic(graphicAnnotation);
										isNewLocation = false;
									}
								}
								if (isNewLocation)
								{
									DataNode sliceImage = null;
									// A slice image already in sortedDataView at this location is
									// reused and is not generated again.
									for (int k = 0; k < this.sortedDataView.length(0); k++)
									{
										DataNode candidate = this.sortedDataView.image(new DataPoint(k));
										if (java.lang.Math.abs(ImageUtils.getSliceLocation(candidate) - location) < EPSILON)
										{
											sliceImage = candidate;
											break;
										}
									}
									if (sliceImage == null)
									{
										sliceImage = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Image);
										sliceImage.complete(this.mprImage);
										if (!sliceImage.contains(Dicom.sliceThickness))
										{
											sliceImage.setAt(Dicom.sliceThickness, 0, ImageUtils.getSliceThickness(firstImage));
										}
										// Referenced file, URI, file id and pixel data are
										// stripped so the copied MPR attributes do not point at
										// the MPR image's pixels. The generator fills in this
										// image.
										if (sliceImage.contains(Dicom.referencedFilePath))
										{
											sliceImage.remove(Dicom.referencedFilePath);
										}
										if (sliceImage.contains(Dicom.referencedDataUri))
										{
											sliceImage.remove(Dicom.referencedDataUri);
										}
										if (sliceImage.contains(Dicom.referencedFileId))
										{
											sliceImage.remove(Dicom.referencedFileId);
										}
										if (sliceImage.contains(Dicom.pixelData))
										{
											sliceImage.remove(Dicom.pixelData);
										}
										sliceImage.setAt(Dicom.sopInstanceUid, 0, uidGenerator.getNextUID());
										sliceImage.set(Dicom.imagePositionPatient, lesionData.getPosition());
										sliceImage.setParent(seriesCopy);
										DataNode slicePresentation = (DataNode)this.mprPresentation.copy();
										// The slice's presentation is a copy of the MPR
										// presentation without its annotations. The contours stay
										// with the MPRLesionData.
										slicePresentation.remove(Dicom.graphicAnnotationSequence);
										this.sortedDataView.put(sliceImage, slicePresentation);
										generatedView.put(sliceImage, slicePresentation);
									}
									Measurement.MPRLesionData obj = new Measurement.MPRLesionData(this, location, sliceImage, graphicAnnotation);
									this.lesionList.add(obj);
								}
							}
						}
					}
				}
				Collections.sort(this.lesionList, new Measurement.LesionLocationComparator(this));
				if (generatedView.length(0) > 0)
				{
					queueLock = Measurement.measurementsQueue;
					Monitor.Enter(queueLock);
					try
					{
						Measurement.generationInProgress = true;
						Measurement.currentMeasurement = this;
						lornevia.data.DataView sourceDataViewFromImage = DataModelUtil.getSourceDataViewFromImage(this.mprImage);
						for (int l = 0; l < sourceDataViewFromImage.length(0); l++)
						{
							// Rescale intercept or slope entries that have no value at index 0 are
							// removed from the source images before they are fed to the generator.
							if (sourceDataViewFromImage.image(new DataPoint(l)).getAt(Dicom.rescaleIntercept, 0, null) == null)
							{
								sourceDataViewFromImage.image(new DataPoint(l)).remove(Dicom.rescaleIntercept);
							}
							if (sourceDataViewFromImage.image(new DataPoint(l)).getAt(Dicom.rescaleSlope, 0, null) == null)
							{
								sourceDataViewFromImage.image(new DataPoint(l)).remove(Dicom.rescaleSlope);
							}
						}
						Measurement.imageGenerator.port("#InputPort").connect("0", sourceDataViewFromImage);
						Measurement.imageGenerator.port("#OutputPort").connect("0", generatedView);
						// Generation runs when the Postmaster delivers the runnable.
						// ImageGeneratorListener.completed later calls
						// calculateMPRVolumeMeasurements.
						this.postmaster.post(new Measurement.GenerateImagesRunnable(this));
					}
					finally
					{
						Monitor.Exit(queueLock);
					}
				}
				else
				{
					this.calculateMPRVolumeMeasurements();
				}
			}
		}

		private void measurementsComplete()
		{
			this.measurementInProgress = false;
			if (this.measurementListener != null)
			{
				this.measurementListener.measurementsCalculated(this);
			}
		}

		/// <summary>
		/// Returns the index of the first image whose SOP instance UID matches, or -1 when the UID
		/// is null or not found.
		/// </summary>
		private int getImageIndex(lornevia.data.DataView dataView, string sopInstanceUid)
		{
			if (sopInstanceUid != null)
			{
				for (int i = 0; i < dataView.length(0); i++)
				{
					DataNode dataNode = dataView.image(new DataPoint(i));
					if (StringImpl.equals(dataNode.getStringAt(Dicom.sopInstanceUid, 0, ""), sopInstanceUid))
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// A frame is tested through its parent, which must have spatial slices, six orientation
		/// values and a slice spacing. Any other image fails only when it lacks both three position
		/// values and six orientation values, so either one is enough.
		/// </summary>
		private bool hasPosition(DataNode image)
		{
			if (ImageUtils.isFrame(image))
			{
				image = image.getParent();
				if (!ImageUtils.hasSpatialSlices(image) || image.sizeOf(Dicom.imageOrientationPatient, 0) < 6 || image.sizeOf(Dicom.spacingBetweenSlices, 0) == 0)
				{
					return false;
				}
			}
			else
			{
				if (image.sizeOf(Dicom.imagePositionPatient, 0) < 3 && image.sizeOf(Dicom.imageOrientationPatient, 0) < 6)
				{
					return false;
				}
			}
			return true;
		}

		private double[] getImagePosition(DataNode image)
		{
			ImageCalculator imageCalculator = new ImageCalculator(image);
			Vector vector = imageCalculator.patientposition()[0];
			return vector.toArray();
		}

		/// <summary>
		/// Resets every result to null and drops the calculator reference without stopping it. It
		/// then removes the RECIST line from the MPR presentation or from the sorted view, matching
		/// where finished draws it.
		/// </summary>
		private void clearMeasurements()
		{
			this.value = null;
			this.diameter = null;
			this.perpendicular = null;
			this.height = null;
			this.position = null;
			this.min = null;
			this.max = null;
			this.mean = null;
			this.calculator = null;
			if (this.mpr && !(this.dataView is lornevia.embryos.client.imaging.LockStepMpr))
			{
				VolumeRECISTMeasure.clearRecistLine(this.mprPresentation);
			}
			else
			{
				if (this.sortedDataView != null)
				{
					VolumeRECISTMeasure.clearRecistLine(this.sortedDataView);
				}
			}
		}

		public virtual string getSourceSeriesModality()
		{
			DataNode dataNode = this.dataView.image(new DataPoint(0));
			DataNode sourceSeriesFromImage = DataModelUtil.getSourceSeriesFromImage(dataNode);
			string modality = sourceSeriesFromImage.getStringAt(Dicom.modality, 0, "");
			return modality;
		}

		/// <summary>
		/// Finds this lesion's contour and starts a new calculation. A non-lockstep MPR view uses
		/// only the MPR image and does nothing until that image is set. Other views use the first
		/// image, in view order, that holds a matching contour. With no contour nothing is
		/// calculated and the earlier results are cleared.
		/// </summary>
		public virtual void recalculate()
		{
			// Cancels any generation or calculation still running for this measurement before the
			// contour is looked up again.
			this.stop();
			DataSet graphicAnnotation = null;
			DataNode image = null;
			DataNode presentation = null;
			if (this.mpr && !(this.dataView is lornevia.embryos.client.imaging.LockStepMpr) && this.mprImage == null)
			{
				return;
			}
			if (this.mpr && !(this.dataView is lornevia.embryos.client.imaging.LockStepMpr))
			{
				graphicAnnotation = this.getContour(this.mprImage, this.mprPresentation);
				image = this.mprImage;
				presentation = this.mprPresentation;
			}
			else
			{
				for (int i = 0; i < this.dataView.length(0); i++)
				{
					image = this.dataView.image(new DataPoint(i));
					presentation = this.dataView.presentation(image);
					graphicAnnotation = this.getContour(image, presentation);
					if (graphicAnnotation != null)
					{
						break;
					}
				}
			}
			if (graphicAnnotation != null)
			{
				DataSet graphicObject = graphicAnnotation.getDataSetAt(Dicom.graphicObjectSequence, 0);
				this.calculateMeasurements(image, presentation, graphicAnnotation, graphicObject);
			}
			else
			{
				this.clearMeasurements();
			}
		}

		/// <summary>
		/// Returns the first annotation on this layer whose first graphic object is a contour with
		/// this lesion number, or null. Graphic objects after the first are not checked.
		/// </summary>
		private DataSet getContour(DataNode image, DataNode presentation)
		{
			for (int i = 0; i < presentation.sizeOf(Dicom.graphicAnnotationSequence, 0); i++)
			{
				DataSet graphicAnnotation = presentation.getDataSetAt(Dicom.graphicAnnotationSequence, i);
				string layer = graphicAnnotation.getStringAt(Dicom.graphicLayer, 0, "");
				if (StringImpl.equals(this.layerId, layer) && graphicAnnotation.sizeOf(Dicom.graphicObjectSequence, 0) != 0)
				{
					DataSet graphicObject = graphicAnnotation.getDataSetAt(Dicom.graphicObjectSequence, 0);
					if (ContourUtils.isContour(graphicAnnotation, graphicObject) && ContourUtils.getContourNumber(graphicObject) == this.lesionNumber)
					{
						return graphicAnnotation;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the location-sorted lesion list into a fresh sortedDataView, grouping contours as
		/// generateImages does. Its synthetic images keep the attributes copied from the MPR image,
		/// get no parent and a null presentation, and nothing is sent to the image generator.
		/// </summary>
		private void getLesionList()
		{
			this.lesionList = new ArrayList();
			this.sortedDataView = new DataViewlet();
			this.sortedDataView.setComparator(new ComparatorLocation());
			DataNode series = DataModelUtil.getSourceSeriesFromImage(this.mprImage);
			DataNode firstImage = (DataNode)series.children().get(0);
			DicomUIDGenerator uidGenerator = (DicomUIDGenerator)ContextBroker.bindToObject("#UIDGenerator");
			for (int i = 0; i < this.mprPresentation.sizeOf(Dicom.graphicAnnotationSequence, 0); i++)
			{
				DataSet graphicAnnotation = this.mprPresentation.getDataSetAt(Dicom.graphicAnnotationSequence, i);
				if (StringImpl.equals(graphicAnnotation.getStringAt(Dicom.graphicLayer, 0, ""), this.layerId) && graphicAnnotation.sizeOf(Dicom.graphicObjectSequence, 0) > 0)
				{
					DataSet graphicObject = graphicAnnotation.getDataSetAt(Dicom.graphicObjectSequence, 0);
					if (ContourUtils.isContour(graphicAnnotation, graphicObject) && ContourUtils.getContourNumber(graphicObject) == this.lesionNumber)
					{
						LesionData lesionData = (LesionData)graphicObject.getAspect(this.lesionManager, 0);
						if (lesionData != null)
						{
							double location = lesionData.getLocation();
							bool isNewLocation = true;
							for (int j = 0; j < this.lesionList.size(); j++)
							{
								Measurement.MPRLesionData mprLesionData = (Measurement.MPRLesionData)this.lesionList.get(j);
								if (java.lang.Math.abs(location - mprLesionData.getLocation()) < EPSILON)
								{
									mprLesionData.addGraphic(graphicAnnotation);
									isNewLocation = false;
								}
							}
							if (isNewLocation)
							{
								DataNode dataNode = null;
								for (int k = 0; k < this.sortedDataView.length(0); k++)
								{
									DataNode candidate = this.sortedDataView.image(new DataPoint(k));
									if (java.lang.Math.abs(ImageUtils.getSliceLocation(candidate) - location) < EPSILON)
									{
										dataNode = candidate;
										break;
									}
								}
								if (dataNode == null)
								{
									dataNode = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Image);
									dataNode.complete(this.mprImage);
									if (!dataNode.contains(Dicom.sliceThickness))
									{
										dataNode.setAt(Dicom.sliceThickness, 0, ImageUtils.getSliceThickness(firstImage));
									}
									dataNode.setAt(Dicom.sopInstanceUid, 0, uidGenerator.getNextUID());
									dataNode.set(Dicom.imagePositionPatient, lesionData.getPosition());
									this.sortedDataView.put(dataNode, null);
								}
								Measurement.MPRLesionData obj = new Measurement.MPRLesionData(this, location, dataNode, graphicAnnotation);
								this.lesionList.add(obj);
							}
						}
					}
				}
			}
			Collections.sort(this.lesionList, new Measurement.LesionLocationComparator(this));
		}

		/// <summary>
		/// PT images qualify only when their pixel values are in BQML and the current pixel scale
		/// value is positive. Every other modality qualifies.
		/// </summary>
		private bool canCalculatePixelMeasurements(DataNode image)
		{
			DataNode sourceSeriesFromImage = DataModelUtil.getSourceSeriesFromImage(image);
			string modality = sourceSeriesFromImage.getStringAt(Dicom.modality, 0, "");
			if (StringImpl.equalsIgnoreCase(modality, "PT"))
			{
				if (!SuvUtils.pixelValuesInBQML(image))
				{
					return false;
				}
				double currentPixelScaleValue = SuvUtils.getCurrentPixelScaleValue(image);
				if (currentPixelScaleValue <= 0.0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Stores this.value under Aspects.measurementTag on each annotation of this layer that has
		/// a graphic object numbered with this lesion. This happens only when the layer's user info
		/// matches userName, ignoring case. Only presentations that include 7340033 are searched.
		/// </summary>
		private void tagGraphicAnnotations(Double volume)
		{
			ContextAspectFactory contextAspectFactory = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
			for (int i = 0; i < this.dataView.length(0); i++)
			{
				DataNode dataNode = this.dataView.image(new DataPoint(i));
				DataNode presentation = this.dataView.presentation(dataNode);
				if (presentation != null && presentation.includes(7340033))
				{
					for (int j = 0; j < presentation.sizeOf(Dicom.graphicAnnotationSequence); j++)
					{
						DataSet graphicAnnotation = presentation.getDataSetAt(Dicom.graphicAnnotationSequence, j);
						string layer = graphicAnnotation.getStringAt(Dicom.graphicLayer, 0, "");
						if (StringImpl.equalsIgnoreCase(LayerUtils.getUserInfo(this.layerId), this.userName))
						{
							if (StringImpl.equalsIgnoreCase(layer, this.layerId))
							{
								for (int k = 0; k < graphicAnnotation.sizeOf(Dicom.graphicObjectSequence, 0); k++)
								{
									DataSet graphicObject = graphicAnnotation.getDataSetAt(Dicom.graphicObjectSequence, k);
									if (graphicObject.contains(Dicom.graphicNumber))
									{
										int contourNumber = graphicObject.getIntAt(Dicom.graphicNumber, 0, -1);
										if (contourNumber == this.lesionNumber)
										{
											graphicAnnotation.setAspect(contextAspectFactory, Aspects.measurementTag, this.value);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Withdraws this measurement from image generation and calculation, all under the queue
		/// lock.
		/// </summary>
		public virtual void stop()
		{
			object queueLock = Measurement.measurementsQueue;
			Monitor.Enter(queueLock);
			try
			{
				if (Measurement.generationInProgress && Measurement.currentMeasurement == this)
				{
					Measurement.currentMeasurement = null;
					Measurement.generationInProgress = false;
					// When this measurement owns the generator, the images it was generating are
					// read back from the output port's wire and removed from sortedDataView before
					// the ports are cleared.
					lornevia.data.DataView dataView = (lornevia.data.DataView)Measurement.imageGenerator.port("#OutputPort").pin(0).wire();
					for (int i = 0; i < dataView.length(0); i++)
					{
						this.sortedDataView.remove(dataView.image(new DataPoint(i)));
					}
					Measurement.imageGenerator.port("#InputPort").clear();
					Measurement.imageGenerator.port("#OutputPort").clear();
				}
				if (Measurement.measurementsQueue.contains(this))
				{
					Measurement.measurementsQueue.remove(this);
				}
				// Once the generator is idle, the next queued measurement starts. Its
				// generateImages re-enters the lock already held here.
				if (Measurement.measurementsQueue.size() > 0 && !Measurement.generationInProgress)
				{
					Measurement measurement = (Measurement)Measurement.measurementsQueue.get(0);
					Measurement.measurementsQueue.remove(0);
					measurement.generateImages();
				}
				if (this.calculator != null)
				{
					this.calculator.stopCalculation();
					this.calculator = null;
				}
			}
			finally
			{
				Monitor.Exit(queueLock);
			}
		}
	}
}
