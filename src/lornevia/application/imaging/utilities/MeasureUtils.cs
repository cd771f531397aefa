/*
 * Marks graphic annotations as measurements (type 1), gives each a result text line, measures it
 * against its image, and keeps a header line of column titles at the front of the first
 * measurement's text list. addMeasurement and modifyMeasurement pass through getMeasurementText,
 * which finds or creates the line, then rebuilds the header and re-stacks all lines before modify
 * and measure fill it through a cached Measure. setUnits writes the static unit, SUV scale and SUV
 * availability that measure and measurementToString read, so it must run first for each image.
 * Other members check measurability, compute modality values, and cache or restore measurements.
 */
using com.ms.vjsharp.lang;
using java.lang;
using java.text;
using java.util;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.imaging.utilities
{
	public partial class MeasureUtils
	{
		/// <summary>
		/// Holder and lock object for the lazily bound resource manager; getLrmInstance fills slot
		/// 0 on first use and every later lookup reads it from there.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

		public MeasureUtils()
		{
		}

		/// <summary>
		/// Mode names for a graphic's measurement mode aspect; measurementTypes compares against
		/// the same text, where "full" gives AREA, MEAN, MIN and MAX for area shapes and any other
		/// value gives AREA and MIN only.
		/// </summary>
		public class MeasureModes
		{
			public const string basic = "basic";

			public const string full = "full";

			private MeasureUtils owner;

			public MeasureModes(MeasureUtils measureUtils)
			{
				owner = measureUtils;
			}
		}

		/// <summary>
		/// Static initializers run in textual order, so klass and fileBase must stay above every
		/// field whose initializer calls getStringResource; moved lower, they would still be null
		/// when those resources load.
		/// </summary>
		private static Class klass = Class.FromType(typeof(MeasureUtils));

		private static string fileBase = "lornevia.application.imaging.utilities.ImagingUtilitiesResource";

		/// <summary>
		/// Aspect key under which each graphic keeps its measurement mode string, read by
		/// getDisplayedMeasColumns and getAllMeasurementTypes.
		/// </summary>
		public const int measureMode = 9000;

		/// <summary>
		/// Cap on type-1 annotations per presentation state; isMeasurementsAvailable returns false
		/// once the count reaches it, default 10.
		/// </summary>
		public static int maxMeasurements = Preference.getInt(klass, "MaxMeasurements", 10);

		/// <summary>
		/// Returned by validateMeasurement when a value cannot be shown for the image.
		/// </summary>
		public const string measurementNotAvailablePlaceholder = "---";

		public static string notSupportedPhilipsScannerText = getStringResource("NotSupportedPhilipsScannerText");

		public static string notInBqMlText = getStringResource("NotInBqMlText");

		public static string roiNotValidText = getStringResource("RoiNotValidText");

		/// <summary>
		/// Shared Measurer handed to every measurement by the public modifyMeasurement.
		/// </summary>
		private static Measurer measurer = new Measurer();

		/// <summary>
		/// Anchor layout used by alignMeasurements and the header: the last result line sits at
		/// defaultY and each earlier one defaultSpacing lower in value, so three lines get 0.77,
		/// 0.81 and 0.85, and the header gets 0.85 − 3 × 0.04 = 0.73.
		/// </summary>
		public const float defaultX = 0f;

		public const float defaultY = 0.85f;

		public const float defaultSpacing = 0.04f;

		/// <summary>
		/// Font descriptor tail that getFont appends after "-" and a size.
		/// </summary>
		public static readonly string defaultFontNoSize = "-0-0-0-400-0-0-0-1-0-0-0-0-0-Arial-";

		/// <summary>
		/// The code treats texts whose 536940699 value is 0 as the header, texts without that value
		/// as result lines, and other numbered texts as neither.
		/// </summary>
		public const int headerGraphicNumber = 0;

		private static DataSet applicationState;

		/// <summary>
		/// Largest allowed difference between the two pixel spacing values before
		/// isMeasurementsAllowedOnImage refuses the image, default 0.01.
		/// </summary>
		private static double pixelSquarenessTolerance = Preference.getDouble(klass, "PixelSquarenessTolerance", 0.01);

		/// <summary>
		/// Returned by validateMeasurement when the value may be shown.
		/// </summary>
		public static string OK = "OK";

		/// <summary>
		/// Aspect factory through which graphics, annotations and texts keep their links, such as
		/// annotation under 800, image under 806 and presentation state under 807, as read
		/// throughout this class.
		/// </summary>
		private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

		private static lornevia.application.core.interfaces.Logger bpLogger = lornevia.application.core.utilities.Log.getLogger(typeof(MeasureUtils));

		private static string lineLabel = getStringResource("LineLabel");

		private static string ROILabel = getStringResource("ROILabel");

		private static string angleLabel = getStringResource("AngleLabel");

		private static string areaLabel = getStringResource("AreaLabel");

		private static string lengthUnit = getStringResource("LengthUnit");

		private static string laaLabel = getStringResource("LaaLabel");

		private static string areaUnit = getStringResource("AreaUnit");

		private static string maxLabel = getStringResource("MaxLabel");

		private static string minLabel = getStringResource("MinLabel");

		private static string numberLabel = getStringResource("NumberLabel");

		private static string unitLabel = getStringResource("UnitLabel");

		/// <summary>
		/// Unit text for the image last passed to setUnits; modify hands it to measure right after
		/// setting it.
		/// </summary>
		public static string unit;

		private static string meanLabel = getStringResource("MeanLabel");

		private static string angleUnit = getStringResource("AngleUnit");

		private static string suvLabel = getStringResource("SuvLabel");

		private static string suvTypeBodyWeight = getStringResource("SuvTypeBodyWeight");

		private static string suvTypeLeanBodyMass = getStringResource("SuvTypeLeanBodyMass");

		private static string suvTypeBodySurfaceArea = getStringResource("SuvTypeBodySurfaceArea");

		/// <summary>
		/// Column widths: index 0 is the first measurement column, where the header puts a space
		/// and laaLabel, and indexes 1 to 3 are MEAN, MIN and MAX; the same array goes to
		/// Measure.update so header titles and values line up.
		/// </summary>
		private static int[] measColumns = new int[] { 10, 9, 9, 9 };

		/// <summary>
		/// Width of the blank unit column in the header, also passed to Measure.update.
		/// </summary>
		private static int unitColumnWidth = 6;

		private static string invalidRescaleSlopeWarning = getStringResource("InvalidRescaleSlopeWarning");

		private static string invalidImageTypeWarning = getStringResource("InvalidImageTypeWarning");

		private static string invalidRescaleInterceptWarning = getStringResource("InvalidRescaleInterceptWarning");

		private static string okText = getStringResource("OkText");

		private static string notAvailableText = getStringResource("NotAvailableText");

		/// <summary>
		/// SUV state written by setUnits: suvMode names the current SUV type, scaleValueSUV is the
		/// pixel scale passed to Measure.update (1.0 outside PT), and enoughSuvInfo turns false
		/// when the PT scale came back negative, which makes measurementToString print
		/// notAvailableText.
		/// </summary>
		private static string suvMode;

		public static double scaleValueSUV;

		private static bool enoughSuvInfo;

		/// <summary>
		/// Preferences gating measurements on volume images, allowed by default, and on secondary
		/// capture images, refused by default.
		/// </summary>
		private static bool measurementsOn3DAllowed = Preference.getBoolean(klass, "MeasurementsOn3DAllowed", true);

		private static bool measurementsOnSCAllowed = Preference.getBoolean(klass, "MeasurementsOnSCAllowed", false);

		/// <summary>
		/// Binds the resource manager once with double-checked locking: the unlocked test skips the
		/// lock after the first bind, and the second test inside the lock stops two threads that
		/// both saw null from binding twice.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				object obj = lrm;
				System.Threading.Monitor.Enter(obj);
				try
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
			return lrm[0];
		}

		/// <summary>
		/// Every resource lookup goes through here, so the field initializers above trigger the
		/// first bind while the class is initialized.
		/// </summary>
		private static string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary>
		/// Same as the four-argument form with no graphic, so only the presentation state's
		/// transform or rescale values count.
		/// </summary>
		public static double modalityValue(double val, DataSet presentationState, DataSet image)
		{
			return modalityValue(val, presentationState, image, null);
		}

		/// <summary>
		/// Picks the first available transform: a 536940648 item in the presentation state wins;
		/// else, for a graphic whose annotation has aspect 817, the lookup repeats on that view's
		/// presentation of the image with no graphic, so it recurses at most once; else a linear
		/// rescale read from the presentation state, slope 1 and intercept 0 when absent. Example:
		/// slope 1, intercept −1024, value 1000 gives −24.
		/// </summary>
		public static double modalityValue(double val, DataSet presentationState, DataSet image, DataSet graphic)
		{
			if (presentationState == null || image == null)
			{
				throw new AppIllegalArgumentException("MeasureUtil.modalityValue: presentation state or image was null.");
			}
			if (presentationState.contains(536940648))
			{
				return ModalityTransform.toModalityValue(presentationState.getDataSetAt(536940648, 0), val);
			}
			if (graphic != null)
			{
				DataSet annotation = (DataSet)graphic.aspects(contextAspect).@get(800);
				// Aspect 817 marks an annotation tied to a DataView whose own presentation of the
				// image supplies the transform.
				if (annotation.aspects(annotation).contains(817))
				{
					DataView dataView = (DataView)annotation.aspects(annotation).@get(816);
					return modalityValue(val, dataView.presentation((DataNode)image), image, null);
				}
			}
			bpLogger.debug((object)"MeasureUtil.modalityValue: no modalityGlTrafoSequence in presentation state.");
			double rescaleSlope = presentationState.getDoubleAt(2625619, 0, 1.0);
			double rescaleIntercept = presentationState.getDoubleAt(2625618, 0, 0.0);
			return rescaleSlope * val + rescaleIntercept;
		}

		/// <summary>
		/// A null presentation state gives false and an empty or missing annotation list gives
		/// true; otherwise the count of top-level type-1 annotations must stay below
		/// maxMeasurements, so with the default 10, nine existing measurements allow one more and
		/// ten do not.
		/// </summary>
		public static bool isMeasurementsAvailable(DataSet presentationState)
		{
			if (presentationState == null)
			{
				return false;
			}
			if (!presentationState.contains(7340033) || presentationState.sizeOf(7340033) == 0)
			{
				return true;
			}
			return getNumberOfMeasurements(presentationState) < maxMeasurements;
		}

		/// <summary>
		/// Chooses a font size from the width of the viewer's first cell: below 270 gives 12, below
		/// 310 gives 13, below 350 gives 15, wider gives 17, and 12 when the annotation has no
		/// viewer. A 300-wide cell yields "-13" followed by defaultFontNoSize.
		/// </summary>
		private static string getFont(DataSet graphicAnnotation)
		{
			double width = 0.0;
			int fontSize = 17;
			Viewer viewer = (Viewer)graphicAnnotation.aspects(graphicAnnotation).@get(809);
			if (viewer != null)
			{
				java.awt.Rectangle rectangle = viewer.cell(0).getBounds();
				width = rectangle.getWidth();
				if (width < 270.0)
				{
					fontSize = 12;
				}
				else if (width < 310.0)
				{
					fontSize = 13;
				}
				else if (width < 350.0)
				{
					fontSize = 15;
				}
			}
			else
			{
				fontSize = 12;
			}
			string sizeText = StringImpl.valueOf(fontSize);
			return StringImpl.createString(new StringBuffer().append("-").append(sizeText).append(defaultFontNoSize).ToString());
		}

		/// <summary>
		/// Restacks every result line from getMeasurements so the last sits at defaultY and each
		/// earlier one a defaultSpacing below it in value; with three lines, index 0 gets 0.77,
		/// index 1 0.81 and index 2 0.85. Lines with no font then get the font sized from the first
		/// annotation's viewer, and fonts already set stay as they are.
		/// </summary>
		private static void alignMeasurements(DataSet presState)
		{
			DataSet[] measurements = getMeasurements(presState);
			if (measurements == null || measurements.Length <= 0)
			{
				return;
			}
			for (int i = 0; i < measurements.Length; i++)
			{
				float[] anchor = new float[2];
				anchor[0] = 0f;
				anchor[1] = defaultY - (measurements.Length - i - 1) * defaultSpacing;
				measurements[i].@set(7340052, (object)anchor);
			}
			// The font is sized from the first entry of the annotation list, whatever its type.
			if (presState.contains(7340033) && presState.sizeOf(7340033) != 0)
			{
				DataSet[] annotations = (DataSet[])presState.@get(7340033).toArray();
				if (annotations != null && annotations.Length > 0)
				{
					string font = getFont(annotations[0]);
					for (int j = 0; j < measurements.Length; j++)
					{
						if (!measurements[j].contains(536940653))
						{
							measurements[j].@set(536940653, (object)font);
						}
					}
				}
			}
		}

		/// <summary>
		/// Re-measures every graphic of every type-1 annotation, both in the top-level list and in
		/// each viewer presentation's list; an annotation that itself contains a 7340033 item is
		/// replaced by that first item before its 7340041 graphics are read, the same unwrapping
		/// used throughout this class.
		/// </summary>
		public static void recalculateMeasurements(DataSet presentationState)
		{
			if (presentationState == null)
			{
				return;
			}
			if (presentationState.contains(7340033) && presentationState.sizeOf(7340033) > 0)
			{
				foreach (DataSet annotation in (DataSet[])presentationState.@get(7340033).toArray())
				{
					if (annotation.contains(PrivateAttributes.graphicAnnotationType))
					{
						int annotationType = annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
						if (annotationType == 1)
						{
							DataSet graphicAnnotation = annotation;
							if (graphicAnnotation.contains(7340033))
							{
								graphicAnnotation = graphicAnnotation.getDataSetAt(7340033, 0);
							}
							if (graphicAnnotation.contains(7340041) && graphicAnnotation.sizeOf(7340041) > 0)
							{
								foreach (DataSet graphic in (DataSet[])graphicAnnotation.@get(7340041).toArray())
								{
									modifyMeasurement(graphic);
								}
							}
						}
					}
				}
			}
			// Viewer presentations hold their own annotation lists, which the top-level pass does
			// not reach.
			if (presentationState.contains(DataDictionary.Attributes.viewerPresentationSequence) && presentationState.sizeOf(DataDictionary.Attributes.viewerPresentationSequence) > 0)
			{
				foreach (DataSet viewerPresentation in (DataSet[])presentationState.@get(DataDictionary.Attributes.viewerPresentationSequence).toArray())
				{
					if (viewerPresentation.contains(7340033) && viewerPresentation.sizeOf(7340033) > 0)
					{
						foreach (DataSet annotation in (DataSet[])viewerPresentation.@get(7340033).toArray())
						{
							if (annotation.contains(PrivateAttributes.graphicAnnotationType))
							{
								int annotationType = annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
								if (annotationType == 1)
								{
									DataSet graphicAnnotation = annotation;
									if (graphicAnnotation.contains(7340033))
									{
										graphicAnnotation = graphicAnnotation.getDataSetAt(7340033, 0);
									}
									if (graphicAnnotation.contains(7340041) && graphicAnnotation.sizeOf(7340041) > 0)
									{
										foreach (DataSet graphic in (DataSet[])graphicAnnotation.@get(7340041).toArray())
										{
											modifyMeasurement(graphic);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public static void addMeasurement(DataSet graphic)
		{
			addMeasurement(graphic, null, false);
		}

		/// <summary>
		/// Makes the annotation of the graphic a measurement (type 1) with an annotation id, and
		/// gives it its result line; modifyMeasurement fills in the values.
		/// </summary>
		public static void addMeasurement(DataSet graphic, DataSet label, bool sharePolicy)
		{
			// Annotation and presentation state come from the graphic's aspects; a graphic not yet
			// linked to either is left unchanged.
			DataSet annotation = (DataSet)graphic.aspects(contextAspect).@get(800);
			DataSet presState = (DataSet)graphic.aspects(contextAspect).@get(807);
			if (annotation == null || presState == null)
			{
				return;
			}
			// An id is only generated when missing, so adding again keeps the number shown in the
			// line label.
			if (!annotation.contains(536940616))
			{
				annotation.setAt(536940616, 0, GraphicUtils.generateGraphicAnnotationID(presState));
			}
			// The type goes both into the stored attribute, which the list scans in this class
			// read, and into the context aspect.
			annotation.setAt(PrivateAttributes.graphicAnnotationType, 0, GraphicUtils.GraphicTypes.measurement);
			annotation.aspects((Context)contextAspect).@set(GraphicUtils.graphicsType, (object)new Integer(GraphicUtils.GraphicTypes.measurement));
			// Called for its side effects of creating the result line, rebuilding the header and
			// realigning all lines; the returned line is not needed here.
			getMeasurementText(graphic, false, label, sharePolicy);
		}

		/// <summary>
		/// Turns the graphic's measurement back into a plain graphic annotation: its result lines go
		/// and its annotation type is reset, the reverse of addMeasurement.
		/// </summary>
		public static void removeMeasurement(DataSet graphic, DataSet presState)
		{
			DataSet annotation = (DataSet)graphic.aspects(contextAspect).@get(800);
			if (annotation == null || presState == null)
			{
				return;
			}
			// Removes the header as well as the result lines, but keeps texts with a non-zero
			// graphic number.
			removeMeasurementsTextFromAnnotation(annotation);
			annotation.setAt(PrivateAttributes.graphicAnnotationType, 0, GraphicUtils.GraphicTypes.graphicAnnotation);
			annotation.aspects((Context)contextAspect).@set(GraphicUtils.graphicsType, (object)new Integer(GraphicUtils.GraphicTypes.graphicAnnotation));
		}

		/// <summary>
		/// Measures the graphic on its image (and on the second image of a fused viewport) into
		/// its result line.
		/// </summary>
		private static void modifyMeasurement(DataSet graphic, DataSet image, DataSet presState, DataSet imageSecond, DataSet presStateSecond, Measurer measurer, DataSet label, bool sharePolicy)
		{
			DataSet annotation = (DataSet)graphic.aspects(contextAspect).@get(800);
			// Only type-1 annotations are measured; any other returns before a result line could
			// be created.
			if (annotation == null || annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0) != GraphicUtils.GraphicTypes.measurement)
			{
				return;
			}
			DataSet measurementText = getMeasurementText(graphic, false, label, sharePolicy);
			modify(graphic, image, presState, imageSecond, presStateSecond, measurer, measurementText);
		}

		/// <summary>
		/// The result lines of all measurements of the presentation state, in annotation order.
		/// </summary>
		private static DataSet[] getMeasurements(DataSet presState)
		{
			// Collects texts without a 536940699 value, that is result lines, skipping the header
			// and other numbered texts; the order of this array is the order alignMeasurements
			// stacks.
			ArrayList lines = new ArrayList();
			if (presState != null && presState.contains(7340033))
			{
				foreach (DataSet annotation in (DataSet[])presState.@get(7340033).toArray())
				{
					if (annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0) != GraphicUtils.GraphicTypes.measurement)
					{
						continue;
					}
					DataSet graphicAnnotation = annotation.contains(7340033) ? annotation.getDataSetAt(7340033, 0) : annotation;
					if (graphicAnnotation.contains(7340040))
					{
						foreach (DataSet text in (DataSet[])graphicAnnotation.@get(7340040).toArray())
						{
							if (!text.contains(536940699))
							{
								lines.add((object)text);
							}
						}
					}
				}
			}
			return (DataSet[])lines.toArray(new DataSet[0]);
		}

		/// <summary>
		/// Builds the line label from the annotation id, "id:" padded with spaces to
		/// getLabelColumnWidth, so id 7 with width 3 gives "7: ". When both images are present, the
		/// second graphic is measured into a second line labelled with blanks of the same width so
		/// the columns stay aligned.
		/// </summary>
		private static void modify(DataSet graphic, DataSet image, DataSet presState, DataSet imageSecond, DataSet presStateSecond, Measurer measurer, DataSet measurementText)
		{
			DataSet annotation = (DataSet)graphic.aspects(contextAspect).@get(800);
			// Without an id there is no label, so nothing is measured.
			if (!annotation.contains(536940616))
			{
				bpLogger.debug((object)"Measurement object doesn't have a graphicAnnotationId.");
				return;
			}
			short annotationId = (short)annotation.getIntAt(536940616, 0);
			int labelColumnWidth = getLabelColumnWidth(presState);
			string labelText = new StringBuffer().append(StringImpl.valueOf((int)annotationId)).append(":").ToString();
			string str = " ";
			while (StringImpl.length(labelText) < labelColumnWidth)
			{
				labelText = StringImpl.concat(labelText, str);
			}
			if (image != null && imageSecond != null)
			{
				DataSet secondGraphic = (DataSet)graphic.aspects(contextAspect).@get(815);
				if (graphic == null || secondGraphic == null)
				{
					return;
				}
				DataSet secondPresState = null;
				// A temporary annotation holding only the second graphic goes into the second
				// presentation state for the duration of its measure call and is removed
				// afterwards, so that state's own list comes back as it was.
				DataSet tempAnnotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
				tempAnnotation.setAt(537350145, 0, (object)"N");
				DataSet[] secondGraphics = new DataSet[] { secondGraphic };
				tempAnnotation.@add(7340041, (object)secondGraphics);
				presStateSecond.@add(7340033, (object)tempAnnotation);
				secondPresState = presStateSecond;
				// setUnits must precede each measure, since it sets unit and the SUV scale for
				// that image and the second image may be of another modality.
				setUnits(image);
				measurementText.aspects((Context)contextAspect).@set(824, (object)labelText);
				measure(image, presState, graphic, measurementText, unitColumnWidth, unit, measColumns);
				labelText = "";
				while (StringImpl.length(labelText) < labelColumnWidth)
				{
					labelText = StringImpl.concat(labelText, str);
				}
				// The second line is found or created through its 814 aspect, apart from the first
				// line.
				measurementText = getMeasurementText(graphic, true);
				setUnits(imageSecond);
				measurementText.aspects((Context)contextAspect).@set(824, (object)labelText);
				measure(imageSecond, presStateSecond, secondGraphic, measurementText, unitColumnWidth, unit, measColumns);
				if (secondPresState != null)
				{
					secondPresState.@remove(7340033, (object)tempAnnotation);
				}
			}
			else
			{
				setUnits(image);
				measurementText.aspects((Context)contextAspect).@set(824, (object)labelText);
				// When the image carries a source image in aspect 1695093296, the values are taken
				// from that source, through the DataView presentation when the annotation is bound
				// to one (aspect 817).
				if (image.aspects(image).@get(1695093296) != null)
				{
					DataSet sourceImage = (DataSet)image.aspects(image).@get(1695093296);
					if (annotation.aspects(annotation).contains(817))
					{
						DataView dataView = (DataView)annotation.aspects(annotation).@get(816);
						DataSet presentation = dataView.presentation((DataNode)image);
						measure(sourceImage, presentation, graphic, measurementText, unitColumnWidth, unit, measColumns);
					}
					else
					{
						measure(sourceImage, presState, graphic, measurementText, unitColumnWidth, unit, measColumns);
					}
				}
				else
				{
					measure(image, presState, graphic, measurementText, unitColumnWidth, unit, measColumns);
				}
			}
		}

		public static void modifyMeasurement(DataSet graphic)
		{
			modifyMeasurement(graphic, null, false);
		}

		/// <summary>
		/// Reads image, presentation state and the optional second image and state from the
		/// graphic's aspects; without a first image and state nothing happens, and when imageSecond
		/// is null the single-image path in modify is taken.
		/// </summary>
		public static void modifyMeasurement(DataSet graphic, DataSet label, bool sharePolicy)
		{
			DataSet image = (DataSet)graphic.aspects(contextAspect).@get(806);
			DataSet presState = (DataSet)graphic.aspects(contextAspect).@get(807);
			DataSet imageSecond = (DataSet)graphic.aspects(contextAspect).@get(810);
			DataSet presStateSecond = (DataSet)graphic.aspects(contextAspect).@get(811);
			if (image != null && presState != null)
			{
				modifyMeasurement(graphic, image, presState, imageSecond, presStateSecond, measurer, label, sharePolicy);
			}
		}

		/// <summary>
		/// Removes the header (graphic number 0) and all result lines (no graphic number) from the
		/// annotation, or from its first nested 7340033 item, keeping other numbered texts. Matches
		/// are collected first and then removed one at a time by index lookup, since each removal
		/// shifts the positions.
		/// </summary>
		private static void removeMeasurementsTextFromAnnotation(DataSet graphicAnnotation)
		{
			ArrayList arrayList = new ArrayList();
			DataSet dataSet = graphicAnnotation;
			if (dataSet.contains(7340033))
			{
				dataSet = dataSet.getDataSetAt(7340033, 0);
			}
			if (dataSet.contains(7340040) && dataSet.sizeOf(7340040) > 0)
			{
				DataSet[] texts = (DataSet[])dataSet.@get(7340040).toArray();
				for (int i = 0; i < texts.Length; i++)
				{
					if (texts[i].contains(536940699))
					{
						int graphicNumber = texts[i].getIntAt(536940699, 0);
						if (graphicNumber == 0)
						{
							arrayList.add((object)texts[i]);
						}
					}
					else
					{
						arrayList.add((object)texts[i]);
					}
				}
			}
			for (int j = 0; j < arrayList.size(); j++)
			{
				DataSet ds = (DataSet)arrayList.@get(j);
				dataSet.@remove(7340040, dataSet.indexOf(7340040, (object)ds));
			}
		}

		/// <summary>
		/// Takes every type-1 annotation out of the presentation state and out of each viewer
		/// presentation, optionally stripping its texts first and, when a cache is given, adding it
		/// to the cache's 7340033 list so restoreCachedMeasurements can put it back. Loops run over
		/// array snapshots, so removing during the loop skips no entries.
		/// </summary>
		public static void removeAllMeasurements(DataSet presentationState, DataSet measurementsCache, bool removeResults)
		{
			if (presentationState == null)
			{
				return;
			}
			if (presentationState.contains(7340033) && presentationState.sizeOf(7340033) > 0)
			{
				foreach (DataSet annotation in (DataSet[])presentationState.@get(7340033).toArray())
				{
					if (annotation.contains(PrivateAttributes.graphicAnnotationType))
					{
						int annotationType = annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
						if (annotationType == 1)
						{
							if (removeResults)
							{
								removeMeasurementsTextFromAnnotation(annotation);
							}
							if (measurementsCache != null)
							{
								measurementsCache.@add(7340033, (object)annotation);
							}
							presentationState.@remove(7340033, (object)annotation);
						}
					}
				}
			}
			if (presentationState.contains(DataDictionary.Attributes.viewerPresentationSequence) && presentationState.sizeOf(DataDictionary.Attributes.viewerPresentationSequence) > 0)
			{
				foreach (DataSet viewerPresentation in (DataSet[])presentationState.@get(DataDictionary.Attributes.viewerPresentationSequence).toArray())
				{
					if (viewerPresentation.contains(7340033) && viewerPresentation.sizeOf(7340033) > 0)
					{
						foreach (DataSet annotation in (DataSet[])viewerPresentation.@get(7340033).toArray())
						{
							if (annotation.contains(PrivateAttributes.graphicAnnotationType))
							{
								int annotationType = annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
								if (annotationType == 1)
								{
									if (removeResults)
									{
										removeMeasurementsTextFromAnnotation(annotation);
									}
									if (measurementsCache != null)
									{
										measurementsCache.@add(7340033, (object)annotation);
									}
									// Viewer-level measurements are also unbound from their inset
									// before removal; restoreCachedMeasurements binds them again.
									ImageAnnotator.bindInsetAnnotation(annotation, false);
									viewerPresentation.@remove(7340033, (object)annotation);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reverses removeAllMeasurements: annotations bound to a view (aspect 817) go back into
		/// their viewer's existing viewer presentation and are rebound, others into the top-level
		/// list. Each one leaves the cache even when no viewer presentation is found, in which case
		/// it is only rebound.
		/// </summary>
		public static void restoreCachedMeasurements(DataSet presentationState, DataSet measurementsCache)
		{
			if (presentationState == null || measurementsCache == null)
			{
				return;
			}
			if (!measurementsCache.contains(7340033) || measurementsCache.sizeOf(7340033) == 0)
			{
				return;
			}
			foreach (DataSet annotation in (DataSet[])measurementsCache.@get(7340033).toArray())
			{
				if (annotation.aspects(annotation).contains(817))
				{
					Viewer viewer = (Viewer)annotation.aspects(annotation).@get(809);
					DataSet viewerPresentation = ImageAnnotator.getExistingViewerPresentation(viewer, (DataNode)presentationState);
					if (viewerPresentation != null)
					{
						viewerPresentation.@add(7340033, (object)annotation);
					}
					ImageAnnotator.bindInsetAnnotation(annotation, true);
				}
				else
				{
					presentationState.@add(7340033, (object)annotation);
				}
				measurementsCache.@remove(7340033, (object)annotation);
			}
		}

		/// <summary>
		/// Removes type-3 annotations, at most one from the top-level list and at most one from
		/// each viewer presentation, since each loop stops at its first match; the snapshot index
		/// still matches the list because nothing was removed from it before.
		/// </summary>
		public static void cleanupPixelValueOutput(DataSet presentationState)
		{
			if (presentationState == null)
			{
				return;
			}
			if (presentationState.contains(7340033) && presentationState.sizeOf(7340033) > 0)
			{
				DataSet[] array = (DataSet[])presentationState.@get(7340033).toArray();
				for (int i = 0; i < array.Length; i++)
				{
					DataSet dataSet = array[i];
					if (dataSet.contains(PrivateAttributes.graphicAnnotationType))
					{
						int intAt = dataSet.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
						if (intAt == 3)
						{
							presentationState.@remove(7340033, i);
							break;
						}
					}
				}
			}
			if (presentationState.contains(DataDictionary.Attributes.viewerPresentationSequence) && presentationState.sizeOf(DataDictionary.Attributes.viewerPresentationSequence) > 0)
			{
				foreach (DataSet viewerPresentation in (DataSet[])presentationState.@get(DataDictionary.Attributes.viewerPresentationSequence).toArray())
				{
					if (viewerPresentation.contains(7340033) && viewerPresentation.sizeOf(7340033) > 0)
					{
						DataSet[] array2 = (DataSet[])viewerPresentation.@get(7340033).toArray();
						for (int j = 0; j < array2.Length; j++)
						{
							DataSet dataSet3 = array2[j];
							if (dataSet3.contains(PrivateAttributes.graphicAnnotationType))
							{
								int intAt2 = dataSet3.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
								if (intAt2 == 3)
								{
									ImageAnnotator.bindInsetAnnotation(dataSet3, false);
									viewerPresentation.@remove(7340033, j);
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// An image is valid unless a type value contains NON-PLANAR, but any value containing
		/// LOCALIZER makes it valid wherever it stands: {"DERIVED","NON-PLANAR"} is invalid,
		/// {"NON-PLANAR","LOCALIZER"} valid. A null image or a missing or empty 524296 counts as
		/// valid.
		/// </summary>
		public static bool validateImageType(DataSet image)
		{
			bool result = true;
			if (image != null && image.contains(524296) && image.sizeOf(524296) > 0)
			{
				string[] imageTypes = (string[])image.@get(524296).toArray();
				for (int i = 0; i < imageTypes.Length; i++)
				{
					if (StringImpl.indexOf(imageTypes[i], "NON-PLANAR") >= 0)
					{
						result = false;
					}
					if (StringImpl.indexOf(imageTypes[i], "LOCALIZER") >= 0)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// True when no rescale warning applies; otherwise, when asked, sets aspect 1342177294 to 1
		/// on the image unless it is already there. Only the boolean comes back, not the warning
		/// text.
		/// </summary>
		public static bool validateImageRescaleAttrs(DataSet image, bool displayErrorMessage)
		{
			bool result = false;
			string text = "";
			text = validateImageRescaleAttrs(image);
			if (text == "")
			{
				result = true;
			}
			else if (displayErrorMessage && !image.aspects(contextAspect).contains(1342177294))
			{
				image.aspects((Context)contextAspect).@set(1342177294, (object)new Integer(1));
			}
			return result;
		}

		/// <summary>
		/// Only CT images are checked: a missing slope or one not strictly between 0.001 and 1000
		/// gives the slope warning, and only when the slope passes is a missing intercept reported.
		/// Slope 0.001 fails, 0.5 passes; other modalities return the empty string.
		/// </summary>
		private static string validateImageRescaleAttrs(DataSet image)
		{
			string text = "";
			if (StringImpl.equals(getModality(image), (object)"CT"))
			{
				if (!image.contains(2625619))
				{
					text = invalidRescaleSlopeWarning;
				}
				else
				{
					double doubleAt = image.getDoubleAt(2625619, 0, 0.0001);
					if (doubleAt <= 0.001 || doubleAt >= 1000.0)
					{
						text = invalidRescaleSlopeWarning;
					}
				}
				if (text == "" && !image.contains(2625618))
				{
					text = invalidRescaleInterceptWarning;
				}
			}
			return text;
		}

		/// <summary>
		/// True only when the 2621444 string, uppercased, contains MONOCHROME; a null image or a
		/// missing value, read as "UNKNOWN", gives false.
		/// </summary>
		public static bool validateAutoWindowLevel(DataSet image)
		{
			string str = (image == null) ? "" : StringImpl.toUpperCase(image.getStringAt(2621444, 0, "UNKNOWN"));
			return (StringImpl.indexOf(str, "MONOCHROME") >= 0) ? true : false;
		}

		/// <summary>
		/// Missing attributes are passed on as empty strings, which getMeasurementMoniker maps to
		/// an empty label.
		/// </summary>
		private static string getMonikerForGraphic(DataSet graphic)
		{
			string graphicConstraint = "";
			string graphicType = "";
			if (graphic.contains(536940657))
			{
				graphicConstraint = graphic.getStringAt(536940657, 0);
			}
			if (graphic.contains(7340067))
			{
				graphicType = graphic.getStringAt(7340067, 0);
			}
			return getMeasurementMoniker(graphicConstraint, graphicType);
		}

		/// <summary>
		/// Only POLYSEGMENT, compared ignoring case, is refused; a missing type is logged before
		/// the check.
		/// </summary>
		public static bool canMeasureGraphic(DataSet graphic)
		{
			if (!graphic.contains(7340067))
			{
				bpLogger.debug((object)"Unspecified graphicType for graphic element.");
			}
			string graphicType = graphic.getStringAt(7340067, 0);
			return (!StringImpl.equalsIgnoreCase(graphicType, "POLYSEGMENT")) ? true : false;
		}

		/// <summary>
		/// POLYLINE maps to the line label, POLYGON, ELLIPSE and CIRCLE to the ROI label, ANGLE to
		/// the angle label, and anything else to an empty string.
		/// </summary>
		private static string getMeasurementMoniker(string graphicConstraint, string graphicType)
		{
			string text = "";
			if (StringImpl.equalsIgnoreCase(graphicType, "POLYLINE"))
			{
				text = lineLabel;
			}
			else if (StringImpl.equalsIgnoreCase(graphicType, "POLYGON"))
			{
				text = ROILabel;
			}
			else if (StringImpl.equalsIgnoreCase(graphicType, "ELLIPSE") || StringImpl.equalsIgnoreCase(graphicType, "CIRCLE"))
			{
				text = ROILabel;
			}
			else if (StringImpl.equalsIgnoreCase(graphicType, "ANGLE"))
			{
				text = angleLabel;
			}
			return text;
		}

		/// <summary>
		/// Only AREA, MIN, MAX and MEAN are checked; any other type is OK at once. Both checks run
		/// and set the 1342177294 flag on any failure, but the result depends on the type: AREA is
		/// refused only for a bad image type, MIN, MAX and MEAN only for bad CT rescale values. A
		/// CT NON-PLANAR image with valid rescale gives the placeholder for AREA and OK for MEAN.
		/// </summary>
		public static string validateMeasurement(DataSet selectedImage, string measurementType)
		{
			if (measurementType != "AREA" && measurementType != "MIN" && measurementType != "MAX" && measurementType != "MEAN")
			{
				return OK;
			}
			string text = "";
			bool imageTypeValid = true;
			bool rescaleValid = true;
			if (!validateImageType(selectedImage))
			{
				imageTypeValid = false;
				text = invalidImageTypeWarning;
			}
			string str = validateImageRescaleAttrs(selectedImage);
			if (StringImpl.length(str) > 0)
			{
				rescaleValid = false;
				// With both failures the text is the image type warning followed by the rescale
				// warning.
				text = ((StringImpl.length(text) == 0) ? str : new StringBuffer().append(invalidImageTypeWarning).append(str).ToString());
			}
			if (StringImpl.length(text) > 0)
			{
				if (!selectedImage.aspects(contextAspect).contains(1342177294))
				{
					selectedImage.aspects((Context)contextAspect).@set(1342177294, (object)new Integer(1));
				}
				if (measurementType == "AREA")
				{
					if (!imageTypeValid)
					{
						return measurementNotAvailablePlaceholder;
					}
				}
				else if (!rescaleValid)
				{
					return measurementNotAvailablePlaceholder;
				}
			}
			return OK;
		}

		/// <summary>
		/// Recognized when the 524310 value ends with the listed UID or contains it followed by a
		/// dot; a missing value gives false.
		/// </summary>
		public static bool isSecondaryCaptureImage(DataSet selectedImage)
		{
			if (!selectedImage.contains(524310))
			{
				return false;
			}
			string sopClassUid = selectedImage.getStringAt(524310, 0, (string)null);
			if (sopClassUid == null)
			{
				return false;
			}
			return StringImpl.endsWith(sopClassUid, "1.2.840.10008.5.1.4.1.1.7") || StringImpl.indexOf(sopClassUid, "1.2.840.10008.5.1.4.1.1.7.") >= 0;
		}

		/// <summary>
		/// True when the first item of 537350401 has 537350473 equal to VOLUME, ignoring case.
		/// </summary>
		public static bool is3DImage(DataSet image)
		{
			if (image.contains(537350401) && image.sizeOf(537350401) > 0)
			{
				DataSet dataSet = image.getDataSetAt(537350401, 0);
				string stringAt = dataSet.getStringAt(537350473, 0, "");
				if (StringImpl.equalsIgnoreCase(stringAt, "VOLUME"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Refuses secondary capture and volume images when their preferences say so, images
		/// without pixel spacing, and images whose two spacing values differ by more than
		/// pixelSquarenessTolerance; spacings 0.70 and 0.72 differ by 0.02 and are refused under
		/// the default 0.01.
		/// </summary>
		public static bool isMeasurementsAllowedOnImage(DataSet selectedImage)
		{
			if ((isSecondaryCaptureImage(selectedImage) && !measurementsOnSCAllowed) || (is3DImage(selectedImage) && !measurementsOn3DAllowed))
			{
				return false;
			}
			double[] pixelSpacing = ImagingUtility.getPixelSpacing(selectedImage, (double[])null);
			if (pixelSpacing == null)
			{
				return false;
			}
			if (Math.abs(pixelSpacing[0] - pixelSpacing[1]) > pixelSquarenessTolerance)
			{
				return false;
			}
			return true;
		}

		public static bool allowMeasurementsOn3D()
		{
			return measurementsOn3DAllowed;
		}

		public static bool allowMeasurementsOnSC()
		{
			return measurementsOnSCAllowed;
		}

		/// <summary>
		/// Modality comes from the image's source series, not the image; a null image, a missing
		/// series or a missing value gives an empty string, which matches neither the PT nor the CT
		/// branches elsewhere.
		/// </summary>
		public static string getModality(DataSet image)
		{
			if (image == null)
			{
				return "";
			}
			DataNode series = DataModelUtil.getSourceSeriesFromImage((DataNode)image);
			if (series == null)
			{
				return "";
			}
			string modality = (string)((DataSet)series).getAt(524384, 0, (object)"");
			return modality;
		}

		/// <summary>
		/// Shapes with an area (ELLIPSE, POLYGON, CIRCLE, POINT) get four types in full mode and
		/// AREA plus MIN otherwise, ANGLE gets ANGLE, and every other shape gets LENGTH. The array
		/// length decides how many columns the header shows.
		/// </summary>
		public static string[] measurementTypes(string shape, string measMode)
		{
			if (StringImpl.equalsIgnoreCase(shape, "ELLIPSE") || StringImpl.equalsIgnoreCase(shape, "POLYGON") || StringImpl.equalsIgnoreCase(shape, "CIRCLE") || StringImpl.equalsIgnoreCase(shape, "POINT"))
			{
				if (measMode == "full")
				{
					return new string[] { "AREA", "MEAN", "MIN", "MAX" };
				}
				return new string[] { "AREA", "MIN" };
			}
			if (StringImpl.equalsIgnoreCase(shape, "ANGLE"))
			{
				return new string[] { "ANGLE" };
			}
			return new string[] { "LENGTH" };
		}

		/// <summary>
		/// PT reads SUV type and scale from SuvUtils and uses the SUV mode label as unit; any other
		/// modality resets the SUV state to available with scale 1.0 and uses the HU unit for CT or
		/// the generic unit label otherwise. The values stay in static fields until the next call.
		/// </summary>
		public static void setUnits(DataSet image)
		{
			string modality = getModality(image);
			if (StringImpl.equals(modality, (object)"PT"))
			{
				getSUVRelatedInformation(image);
				unit = StringImpl.createString(suvMode);
			}
			else
			{
				enoughSuvInfo = true;
				scaleValueSUV = 1.0;
				unit = ((!StringImpl.equalsIgnoreCase(modality, "CT")) ? StringImpl.createString(unitLabel) : StringImpl.createString(getStringResource("HUUnits")));
			}
		}

		private static DataSet getMeasurementText(DataSet graphic, bool secondLine)
		{
			return getMeasurementText(graphic, secondLine, null, false);
		}

		/// <summary>
		/// Finds the result line (no 536940699) whose 814 aspect matches secondLine: present for
		/// the second line of a fused measurement, absent for the first. A missing one is created
		/// with default font and colour, as a text sharing the label when sharePolicy is set, or as
		/// a copy of the label, then placed TOPRIGHT in WINDOW units with empty text and linked
		/// back by aspect 800.
		/// </summary>
		private static DataSet getMeasurementText(DataSet graphic, bool secondLine, DataSet label, bool sharePolicy)
		{
			DataSet annotation = (DataSet)graphic.aspects(contextAspect).@get(800);
			Viewer viewer = (Viewer)annotation.aspects(annotation).@get(809);
			DataSet graphicAnnotation = annotation;
			if (graphicAnnotation.contains(7340033))
			{
				graphicAnnotation = graphicAnnotation.getDataSetAt(7340033, 0);
			}
			DataSet textObject = null;
			if (graphicAnnotation.contains(7340040) && graphicAnnotation.sizeOf(7340040) > 0)
			{
				DataSet[] texts = (DataSet[])graphicAnnotation.@get(7340040).toArray();
				for (int i = 0; i < texts.Length; i++)
				{
					if (!texts[i].contains(536940699))
					{
						if ((secondLine && texts[i].aspects(contextAspect).contains(814)) || (!secondLine && !texts[i].aspects(contextAspect).contains(814)))
						{
							textObject = texts[i];
							break;
						}
					}
				}
			}
			if (textObject == null)
			{
				if (label == null)
				{
					textObject = ContextBroker.infospace().createDataSet(Dicom.Text);
					textObject.@set(536940653, (object)getFont(annotation));
					int color = ImagingUtility.dicomRGB(218, 165, 20);
					textObject.setAt(536940707, 0, color);
				}
				else if (sharePolicy)
				{
					textObject = ContextBroker.infospace().createDataSet(Dicom.Text);
					textObject.share(label);
				}
				else
				{
					textObject = (DataSet)label.copy();
				}
				textObject.setAt(7340038, 0, (object)"");
				textObject.setAt(536940672, 0, (object)"TOPRIGHT");
				textObject.setAt(7340036, 0, (object)"WINDOW");
				if (secondLine)
				{
					textObject.aspects((Context)contextAspect).@set(814, (object)"Y");
				}
				textObject.aspects((Context)contextAspect).@set(800, (object)annotation);
				graphicAnnotation.@add(7340040, (object)textObject);
			}
			// The header lives on the first type-1 annotation of the presentation state, which may
			// be another measurement than this one; the viewer is copied onto it so getFont can
			// size the header. Every call rebuilds the header and re-stacks all lines.
			DataSet presState = (DataSet)graphic.aspects(contextAspect).@get(807);
			int labelColumnWidth = getLabelColumnWidth(presState);
			DataSet firstMeasurement = getFirstMeasurement(presState);
			if (viewer != null)
			{
				firstMeasurement.aspects((Context)firstMeasurement).@set(809, (object)viewer);
			}
			updateMeasurementsHeader(presState, firstMeasurement, labelColumnWidth, label, sharePolicy);
			alignMeasurements(presState);
			return textObject;
		}

		/// <summary>
		/// Counts type-1 annotations in the top-level list only; viewer presentation lists are not
		/// counted.
		/// </summary>
		private static int getNumberOfMeasurements(DataSet presentationState)
		{
			if (presentationState.sizeOf(7340033) == 0)
			{
				return 0;
			}
			DataSet[] annotations = (DataSet[])presentationState.@get(7340033).toArray();
			int count = 0;
			for (int i = 0; i < annotations.Length; i++)
			{
				if (annotations[i].contains(PrivateAttributes.graphicAnnotationType))
				{
					int annotationType = annotations[i].getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
					if (annotationType == 1)
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// First type-1 annotation in the top-level list, or null when there is none; this is where
		/// the header is kept.
		/// </summary>
		private static DataSet getFirstMeasurement(DataSet presentationState)
		{
			if (presentationState.sizeOf(7340033) == 0)
			{
				return null;
			}
			DataSet[] annotations = (DataSet[])presentationState.@get(7340033).toArray();
			for (int i = 0; i < annotations.Length; i++)
			{
				if (annotations[i].contains(PrivateAttributes.graphicAnnotationType))
				{
					int annotationType = annotations[i].getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
					if (annotationType == 1)
					{
						return annotations[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the header text: numberLabel padded to the label column width, a space and
		/// laaLabel padded to measColumns[0], six blanks for the unit column, then MEAN, MIN and
		/// MAX titles padded to 9 each when some graphic shows more than one type and that type
		/// occurs. Labels longer than their width are not cut. An existing header with the same
		/// text is reused; otherwise a new one is built with graphic number 0.
		/// </summary>
		private static void updateMeasurementsHeader(DataSet presState, DataSet graphicAnnotation, int labelColumnLength, DataSet label, bool sharePolicy)
		{
			string str = " ";
			int displayedMeasColumns = getDisplayedMeasColumns(presState, labelColumnLength);
			int color = ImagingUtility.dicomRGB(218, 165, 20);
			ArrayList otherTexts = new ArrayList();
			DataSet existingHeader = null;
			string existingHeaderText = null;
			DataSet annotation = graphicAnnotation;
			if (annotation.contains(7340033))
			{
				annotation = annotation.getDataSetAt(7340033, 0);
			}
			// Texts are split into the header (graphic number 0) and all others; if several carry
			// 0, the last one is kept and the earlier ones are dropped by the rebuild below.
			if (annotation.contains(7340040) && annotation.sizeOf(7340040) > 0)
			{
				DataSet[] texts = (DataSet[])annotation.@get(7340040).toArray();
				int textCount = annotation.sizeOf(7340040);
				for (int i = 0; i < textCount; i++)
				{
					if (texts[i].contains(536940699))
					{
						int graphicNumber = texts[i].getIntAt(536940699, 0);
						if (graphicNumber == 0)
						{
							existingHeaderText = texts[i].getStringAt(7340038, 0);
							existingHeader = texts[i];
						}
						else
						{
							otherTexts.add((object)texts[i]);
						}
					}
					else
					{
						otherTexts.add((object)texts[i]);
					}
				}
			}
			string text2 = numberLabel;
			for (int i = 0; i < labelColumnLength - StringImpl.length(numberLabel); i++)
			{
				text2 = StringImpl.concat(text2, str);
			}
			string str2 = new StringBuffer().append(str).append(laaLabel).ToString();
			for (int j = 0; j < measColumns[0] - StringImpl.length(laaLabel) - 1; j++)
			{
				str2 = new StringBuffer().append(str2).append(str).ToString();
			}
			text2 = new StringBuffer().append(text2).append(str2).ToString();
			str2 = "";
			for (int k = 0; k < unitColumnWidth; k++)
			{
				str2 = new StringBuffer().append(str).append(str2).ToString();
			}
			text2 = new StringBuffer().append(text2).append(str2).ToString();
			if (displayedMeasColumns > 1)
			{
				List measurementTypeList = getAllMeasurementTypes(presState);
				if (measurementTypeList.contains((object)"MEAN"))
				{
					str2 = meanLabel;
					for (int l = 0; l < measColumns[1] - StringImpl.length(meanLabel); l++)
					{
						str2 = new StringBuffer().append(str2).append(str).ToString();
					}
					text2 = new StringBuffer().append(text2).append(str2).ToString();
				}
				if (measurementTypeList.contains((object)"MIN"))
				{
					str2 = minLabel;
					for (int m = 0; m < measColumns[2] - StringImpl.length(minLabel); m++)
					{
						str2 = new StringBuffer().append(str2).append(str).ToString();
					}
					text2 = new StringBuffer().append(text2).append(str2).ToString();
				}
				if (measurementTypeList.contains((object)"MAX"))
				{
					str2 = maxLabel;
					for (int n = 0; n < measColumns[3] - StringImpl.length(maxLabel); n++)
					{
						str2 = new StringBuffer().append(str2).append(str).ToString();
					}
					text2 = new StringBuffer().append(text2).append(str2).ToString();
				}
			}
			DataSet header = null;
			if (existingHeaderText != null && StringImpl.equals(existingHeaderText, (object)text2))
			{
				header = existingHeader;
			}
			else
			{
				if (label == null)
				{
					header = ContextBroker.infospace().createDataSet(Dicom.Text);
					header.@set(536940653, (object)getFont(graphicAnnotation));
					header.setAt(536940707, 0, color);
				}
				else if (sharePolicy)
				{
					header = ContextBroker.infospace().createDataSet(Dicom.Text);
					header.share(label);
				}
				else
				{
					header = (DataSet)label.copy();
				}
				header.setAt(536940672, 0, (object)"TOPRIGHT");
				header.setAt(7340036, 0, (object)"WINDOW");
				header.setAt(7340038, 0, (object)text2);
				header.setAt(536940699, 0, 0);
				header.aspects((Context)contextAspect).@set(800, (object)graphicAnnotation);
			}
			// The header's own anchor: one line above the first result line, as alignMeasurements stacks them.
			header.@set(7340052, (object)new float[] { defaultX, defaultY - getMeasurements(presState).Length * defaultSpacing });
			// The whole text list is replaced inside one update so the header ends up at index 0,
			// followed by the other texts in their old order; an old header whose text changed is
			// dropped here.
			annotation.beginUpdate();
			int count = annotation.sizeOf(7340040);
			annotation.@remove(7340040, 0, count);
			annotation.@add(7340040, (object)header);
			if (otherTexts.size() != 0)
			{
				DataSet[] dataSets = new DataSet[otherTexts.size()];
				for (int i = 0; i < otherTexts.size(); i++)
				{
					dataSets[i] = (DataSet)otherTexts.@get(i);
				}
				annotation.@add(7340040, (object)dataSets);
			}
			annotation.endUpdate();
		}

		/// <summary>
		/// One more than the widest type-1 annotation id in digits, at least one digit: ids 3 and
		/// 12 give 3, an empty list gives 2. A type-1 annotation without an id makes it return −1,
		/// which leaves labels and the header number column unpadded.
		/// </summary>
		private static int getLabelColumnWidth(DataSet presState)
		{
			int width = 1;
			if (presState.sizeOf(7340033) == 0)
			{
				return width + 1;
			}
			DataSet[] annotations = (DataSet[])presState.@get(7340033).toArray();
			for (int i = 0; i < annotations.Length; i++)
			{
				if (annotations[i].contains(PrivateAttributes.graphicAnnotationType))
				{
					int annotationType = annotations[i].getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
					if (annotationType == 1)
					{
						if (!annotations[i].contains(536940616) || annotations[i].sizeOf(536940616) < 1)
						{
							bpLogger.debug((object)"Measurement object doesn't have a graphicAnnotationId.");
							return -1;
						}
						short annotationId = (short)annotations[i].getIntAt(536940616, 0);
						width = Math.max(width, StringImpl.length(StringImpl.valueOf((int)annotationId)));
					}
				}
			}
			return width + 1;
		}

		/// <summary>
		/// Largest number of measurement types over all graphics of type-1 annotations; ANGLE and
		/// LENGTH count 1, area shapes 2 or 4, and updateMeasurementsHeader adds MEAN, MIN and MAX
		/// titles only when this exceeds 1.
		/// </summary>
		private static int getDisplayedMeasColumns(DataSet presState, int labelColumnWidth)
		{
			int columns = 0;
			if (presState.contains(7340033) && presState.sizeOf(7340033) > 0)
			{
				foreach (DataSet annotation in (DataSet[])presState.@get(7340033).toArray())
				{
					if (annotation.contains(PrivateAttributes.graphicAnnotationType))
					{
						int annotationType = annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
						if (annotationType == 1)
						{
							DataSet graphicAnnotation = annotation;
							if (graphicAnnotation.contains(7340033))
							{
								graphicAnnotation = graphicAnnotation.getDataSetAt(7340033, 0);
							}
							if (graphicAnnotation.contains(7340041) && graphicAnnotation.sizeOf(7340041) > 0)
							{
								DataSet[] graphics = (DataSet[])graphicAnnotation.@get(7340041).toArray();
								for (int i = 0; i < graphics.Length; i++)
								{
									string stringAt = graphics[i].getStringAt(7340067, 0);
									string text = (string)graphics[i].aspects(contextAspect).@get(measureMode);
									string[] types = measurementTypes(stringAt, text);
									if (types.Length > columns)
									{
										columns = types.Length;
									}
								}
							}
						}
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// Distinct measurement types over the same graphics in first-seen order; the header checks
		/// it for MEAN, MIN and MAX.
		/// </summary>
		private static List getAllMeasurementTypes(DataSet presState)
		{
			ArrayList arrayList = new ArrayList();
			if (presState.contains(7340033) && presState.sizeOf(7340033) > 0)
			{
				foreach (DataSet annotation in (DataSet[])presState.@get(7340033).toArray())
				{
					if (annotation.contains(PrivateAttributes.graphicAnnotationType))
					{
						int annotationType = annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
						if (annotationType == 1)
						{
							DataSet graphicAnnotation = annotation;
							if (graphicAnnotation.contains(7340033))
							{
								graphicAnnotation = graphicAnnotation.getDataSetAt(7340033, 0);
							}
							if (graphicAnnotation.contains(7340041) && graphicAnnotation.sizeOf(7340041) > 0)
							{
								DataSet[] graphics = (DataSet[])graphicAnnotation.@get(7340041).toArray();
								for (int i = 0; i < graphics.Length; i++)
								{
									string stringAt = graphics[i].getStringAt(7340067, 0);
									string text = (string)graphics[i].aspects(contextAspect).@get(measureMode);
									string[] types = measurementTypes(stringAt, text);
									for (int j = 0; types != null && j < types.Length; j++)
									{
										if (!arrayList.contains((object)types[j]))
										{
											arrayList.add((object)types[j]);
										}
									}
								}
							}
						}
					}
				}
			}
			return arrayList;
		}

		/// <summary>
		/// Deletes the graphic-number-0 texts from the first measurement, leaving its result lines
		/// in place.
		/// </summary>
		private static void removeMeasurementsHeader(DataSet presState)
		{
			DataSet firstMeasurement = getFirstMeasurement(presState);
			if (firstMeasurement == null)
			{
				return;
			}
			ArrayList arrayList = new ArrayList();
			DataSet dataSet = firstMeasurement;
			if (dataSet.contains(7340033))
			{
				dataSet = dataSet.getDataSetAt(7340033, 0);
			}
			if (dataSet.contains(7340040) && dataSet.sizeOf(7340040) > 0)
			{
				DataSet[] texts = (DataSet[])dataSet.@get(7340040).toArray();
				for (int i = 0; i < texts.Length; i++)
				{
					if (texts[i].contains(536940699))
					{
						int graphicNumber = texts[i].getIntAt(536940699, 0);
						if (graphicNumber == 0)
						{
							arrayList.add((object)texts[i]);
						}
					}
				}
			}
			for (int j = 0; j < arrayList.size(); j++)
			{
				DataSet ds = (DataSet)arrayList.@get(j);
				dataSet.@remove(7340040, dataSet.indexOf(7340040, (object)ds));
			}
		}

		/// <summary>
		/// A negative scale value from SuvUtils means the SUV cannot be computed; enoughSuvInfo
		/// records that for measurementToString.
		/// </summary>
		private static void getSUVRelatedInformation(DataSet petImage)
		{
			suvMode = SuvUtils.suvModeShortLabel(SuvUtils.getCurrentSuvType());
			scaleValueSUV = SuvUtils.getCurrentPixelScaleValue(petImage);
			enoughSuvInfo = (scaleValueSUV >= 0.0);
		}

		/// <summary>
		/// SUV label plus the suffix for the current mode: body surface area, lean body mass, or
		/// body weight for any other mode.
		/// </summary>
		private static string getSUVHeader()
		{
			string text = StringImpl.createString(suvLabel);
			if (StringImpl.equals(suvMode, (object)SuvUtils.SUV_BSA_MODE))
			{
				return new StringBuffer().append(text).append(suvTypeBodySurfaceArea).ToString();
			}
			if (StringImpl.equals(suvMode, (object)SuvUtils.SUV_LBM_MODE))
			{
				return new StringBuffer().append(text).append(suvTypeLeanBodyMass).ToString();
			}
			return new StringBuffer().append(text).append(suvTypeBodyWeight).ToString();
		}

		/// <summary>
		/// For PT images, MAX, MIN, MEAN and PIXELVALUE are formatted as SUV, or as
		/// notAvailableText when the last setUnits found no SUV scale; everything else is rounded
		/// to a whole number by the DecimalFormat pattern, half to even, so 12.6 prints 13 and 12.5
		/// prints 12. AREA, LENGTH and ANGLE then get their unit suffix.
		/// </summary>
		public static string measurementToString(DataSet image, string measurementType, double value)
		{
			string text = null;
			string modality = getModality(image);
			if (StringImpl.equals(modality, (object)"PT") && (StringImpl.equalsIgnoreCase(measurementType, "MAX") || StringImpl.equalsIgnoreCase(measurementType, "MIN") || StringImpl.equalsIgnoreCase(measurementType, "PIXELVALUE") || StringImpl.equalsIgnoreCase(measurementType, "MEAN")))
			{
				text = ((!enoughSuvInfo) ? notAvailableText : SuvUtils.suvToString(value));
			}
			else
			{
				DecimalFormat decimalFormat = new DecimalFormat("###########0");
				text = decimalFormat.format(value);
			}
			if (StringImpl.equalsIgnoreCase(measurementType, "AREA"))
			{
				text = new StringBuffer().append(text).append(areaUnit).ToString();
			}
			else if (StringImpl.equalsIgnoreCase(measurementType, "LENGTH"))
			{
				text = new StringBuffer().append(text).append(lengthUnit).ToString();
			}
			else if (StringImpl.equalsIgnoreCase(measurementType, "ANGLE"))
			{
				text = new StringBuffer().append(text).append(angleUnit).ToString();
			}
			return text;
		}

		/// <summary>
		/// Reuses the Measure stored on the output text in aspect 822, or creates and stores one,
		/// so later updates of the same line go to the same object. The SUV scale passed on is
		/// whatever setUnits last stored.
		/// </summary>
		private static void measure(DataSet image, DataSet presentation, DataSet graphic, DataSet outputText, int unitColWidth, string units, int[] measColumns)
		{
			Measure measure = null;
			if (outputText.aspects(outputText).contains(822))
			{
				measure = (Measure)outputText.aspects(outputText).@get(822);
			}
			else
			{
				measure = new Measure();
			}
			outputText.aspects((Context)outputText).@set(822, (object)measure);
			measure.update(image, presentation, graphic, outputText, null, null, unitColWidth, units, scaleValueSUV, measColumns);
		}
	}
}
