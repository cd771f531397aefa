/*
 * Turns the pixel under a pointer event into display text, worded by the image's modality: a
 * Hounsfield reading for CT, a SUV reading for PT when a data backbone is bound, and the raw
 * stored value otherwise. solicit decides whether an event is taken, by checking in turn for an
 * image, a point that maps into it, valid rescale attributes and measurement permission. sync must
 * run before any text is formatted, because it fills the label attributes that pixelValueForImage
 * reads. identifyViewportContent chooses a first and an optional second image from the viewer's
 * data pins. Localized strings come from one LocaleResourceManager that all instances share.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.imaging.utilities;
using java.awt.geom;
using java.text;
using lornevia.util;
using Class = java.lang.Class;
using StringBuffer = java.lang.StringBuffer;

namespace lornevia.application.imaging.interactors
{
	public partial class PixelValue : KernelInteractorExt
	{
		[JavaFlags(0)]
		public DataSet template;

		/// <summary>
		/// Set to null by cleanup, together with graphic and graphicAnnotation.
		/// </summary>
		[JavaFlags(0)]
		public DataSet text;

		[JavaFlags(0)]
		public DataSet graphic;

		/// <summary>
		/// A one-element array so that it can serve both as the lock object and as the lazily
		/// filled slot that every instance shares.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

		private static Class klass = Class.FromType(typeof(PixelValue));

		/// <summary>
		/// Passed with klass to the resource manager to find the resource bundle.
		/// </summary>
		private static String fileBase = "lornevia.application.imaging.interactors.InteractorsResource";

		private StringAttribute HULabel;

		private StringAttribute pixelValueLabel;

		private StringAttribute insufficientData;

		private StringAttribute notBQML;

		/// <summary>
		/// Read once in the constructor and appended after the SUV mode label when the
		/// scanner-model check fails.
		/// </summary>
		private String philipsNotSupported;

		/// <summary>
		/// Filled by sync from the integer value of the #tolerance property.
		/// </summary>
		private IntAttribute tolerance;

		private lornevia.application.core.interfaces.Logger bpLogger;

		private DataNode presentationState;

		private DataSet image;

		private DataSet imageFirst;

		private DataSet imageSecond;

		private DataSet psFirst;

		private DataSet psSecond;

		/// <summary>
		/// Pin indices chosen by identifyViewportContent; -1 means that no pin has been chosen.
		/// </summary>
		private int pinFirst;

		private int pinSecond;

		private DataSet graphicAnnotation;

		private const float defaultX = 0f;

		private const float defaultY = 0.9f;

		public static readonly String defaultFont = GraphicUtils.getAnnotationFont();

		private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

		private Measurer measurer;

		private bool reporting;

		private int colsFirstImage;

		private int rowsFirstImage;

		private int colsSecondImage;

		private int rowsSecondImage;

		/// <summary>
		/// Chooses whether graphicAnnotationPresent inspects the viewer's presentation or
		/// presentationState itself.
		/// </summary>
		private bool useViewerPresentation;

		/// <summary>
		/// Loaded once for the type when the class is initialized, not once per instance.
		/// </summary>
		private static readonly DataSet graft = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(PixelValue)), "PixelValue.model", "PixelValue.graft", "pixelvalue.xml");

		/// <summary>
		/// Double-checked locking: the binding happens on the first call only, and later calls
		/// return the cached manager without taking the lock.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		private static String getStringResource(String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary>
		/// Sets the same reset values that identifyViewportContent uses. The label attributes stay
		/// unset until sync is called.
		/// </summary>
		public PixelValue()
		{
			philipsNotSupported = getStringResource("NotSupportedPhilipsScanner");
			presentationState = null;
			image = null;
			imageFirst = null;
			imageSecond = null;
			psFirst = null;
			psSecond = null;
			pinFirst = -1;
			pinSecond = -1;
			reporting = false;
			useViewerPresentation = false;
			bpLogger = Log.getLogger(this);
		}

		/// <summary>
		/// Each lookup keeps the first node the path matches. Labels are stored as attributes, so
		/// pixelValueForImage reads their current value at index 0 each time.
		/// </summary>
		private DataSet sync(DataSet model)
		{
			pixelValueLabel = (StringAttribute)model.select(".//config:Property[config:name='#pixelValueLabel']/config:value")[0];
			HULabel = (StringAttribute)model.select(".//config:Property[config:name='#HULabel']/config:value")[0];
			insufficientData = (StringAttribute)model.select(".//config:Property[config:name='#insufficientData']/config:value")[0];
			notBQML = (StringAttribute)model.select(".//config:Property[config:name='#notBQML']/config:value")[0];
			tolerance = (IntAttribute)model.select(".//config:Property[config:name='#tolerance']/config:integer")[0];
			return model;
		}

		/// <summary>
		/// Returns the first candidate to accept the event, or null to decline it. The checks run
		/// from cheapest to most specific, and the first failing one stops the rest.
		/// </summary>
		[JavaFlags(4)]
		public override String solicit(String[] candidates)
		{
			if (candidates.Length <= 0)
			{
				return null;
			}
			// Overwrites the image field, so later code in this instance sees the resolved image.
			image = DataModelUtil.getImageFromImage(this.image());
			if (image == null)
			{
				return null;
			}
			String candidate = candidates[0];
			Event current = getEvent();
			if (current != null)
			{
				Viewer.Cell cell = current.cell();
				if (cell != null && current is MouseEvent)
				{
					// Maps the mouse position from cell coordinates to image coordinates. A null
					// result declines the event.
					Point2D imagePoint = cell.cellToImage(new java.awt.Point(((MouseEvent)current).getCellX(), ((MouseEvent)current).getCellY()));
					if (imagePoint == null)
					{
						return null;
					}
				}
			}
			if (!MeasureUtils.validateImageRescaleAttrs(image, false))
			{
				return null;
			}
			if (!checkImage())
			{
				// When the image may not be measured, focus goes back to the event's cell before
				// the event is declined.
				if (current != null && current.cell() != null && !current.cell().hasFocus())
				{
					current.cell().focus();
				}
				return null;
			}
			return candidate;
		}

		/// <summary>
		/// Does nothing unless presentationState is set. Otherwise it removes the pixel-value
		/// output and drops the references, so the next measurement starts from nothing.
		/// </summary>
		private void cleanup()
		{
			bool flag = presentationState == null;
			if (!flag)
			{
				MeasureUtils.cleanupPixelValueOutput(presentationState);
				text = null;
				graphic = null;
				graphicAnnotation = null;
				presentationState = null;
				image = null;
			}
		}

		/// <summary>
		/// Resets the first/second selection and then fills it from the renderer's list of pin
		/// names. The second image is only picked when that list has at least two names and the
		/// attribute read with the default "" is not empty.
		/// </summary>
		[JavaFlags(0)]
		public virtual void identifyViewportContent(Viewer.Cell cell)
		{
			imageFirst = null;
			imageSecond = null;
			psFirst = null;
			psSecond = null;
			pinFirst = -1;
			pinSecond = -1;
			bool flag = this.image() == null;
			if (!flag)
			{
				DataSet candidate = null;
				Viewer viewer = getViewer();
				if (viewer != null)
				{
					bool flag2 = viewer.getModel() != null;
					if (flag2)
					{
						candidate = (DataSet)getViewer().getModel().select(".//viewer:Renderer")[0];
					}
				}
				bool flag3 = candidate != null;
				if (flag3)
				{
					int firstIndex = -1;
					int secondIndex = -1;
					Pin pin = null;
					DataAttribute dataAttribute = candidate.get(1074221570);
					bool flag4 = dataAttribute != null;
					if (flag4)
					{
						DataAttribute dataAttribute2 = dataAttribute;
						String[] array = (String[])dataAttribute2.toArray(new String[0]);
						bool flag5 = array.Length > 1 && !candidate.getStringAt(1074221569, 0, "").Equals("");
						if (flag5)
						{
							// Capped at 3 to fit the fixed arrays below. A viewer with 5 pins has
							// only pins 0 to 2 inspected.
							int num3 = viewer.port("#DataPort").pins().size();
							bool flag6 = num3 > 3;
							if (flag6)
							{
								num3 = 3;
							}
							DataNode[] images = new DataNode[3];
							DataNode[] presentations = new DataNode[3];
							// If one name matches several pins, the last matching index wins.
							for (int i = 0; i < num3; i++)
							{
								DataView dataView = (DataView)viewer.port("#DataPort").pin(i).wire();
								images[i] = dataView.image(cell.getDataPoint(viewer.port("#DataPort").pin(i)));
								presentations[i] = dataView.presentation(cell.getDataPoint(viewer.port("#DataPort").pin(i)));
								pin = viewer.port("#DataPort").pin(i);
								bool flag7 = pin.name().Equals(array[0]);
								if (flag7)
								{
									firstIndex = i;
								}
								bool flag8 = pin.name().Equals(array[1]);
								if (flag8)
								{
									secondIndex = i;
								}
							}
							// A pin with no image is never chosen. If both names match the same
							// pin, the else branch means that pin becomes only the first.
							for (int j = 0; j < num3; j++)
							{
								bool flag9 = j == firstIndex && images[j] != null;
								if (flag9)
								{
									pinFirst = j;
									imageFirst = images[j];
									psFirst = presentations[j];
								}
								else
								{
									bool flag10 = j == secondIndex && images[j] != null;
									if (flag10)
									{
										pinSecond = j;
										imageSecond = images[j];
										psSecond = presentations[j];
									}
								}
							}
						}
					}
				}
				// When no second image was found, the interactor's own image and presentation
				// become the first on pin 0, replacing any first image chosen above.
				bool flag11 = pinSecond < 0;
				if (flag11)
				{
					imageFirst = this.image();
					psFirst = presentation();
					pinFirst = 0;
				}
			}
		}

		/// <summary>
		/// Returns the candidate itself if it holds the tag, and its parent node otherwise.
		/// </summary>
		private static DataSet getImage(DataSet candidate)
		{
			return (!candidate.contains(2621457)) ? ((DataNode)candidate).getParent() : candidate;
		}

		/// <summary>
		/// Returns "" for a null image. CT values are rescaled through the presentation and rounded
		/// with DecimalFormat's default half-even rounding, so a modality value of -12.6 shows as
		/// "-13".
		/// </summary>
		private String pixelValueForImage(DataSet image, DataSet ps, double pixelValue)
		{
			String result;
			if (image == null)
			{
				result = "";
			}
			else
			{
				String curResult = "";
				String modality = MeasureUtils.getModality(image);
				bool flag = modality.Equals("CT");
				if (flag)
				{
					double value = MeasureUtils.modalityValue(pixelValue, ps, image);
					DecimalFormat decimalFormat = new DecimalFormat("####0");
					String formatted = decimalFormat.format(value);
					curResult = new StringBuffer().append(HULabel.get(0)).append(" ").append(formatted).ToString();
				}
				else
				{
					// Without a bound data backbone, PT falls through to the raw-value branch.
					bool flag2 = modality.Equals("PT") && ContextBroker.isBound("@Application.DataBackbone");
					if (flag2)
					{
						String currentSuvType = SuvUtils.getCurrentSuvType();
						double currentPixelScaleValue = SuvUtils.getCurrentPixelScaleValue(image);
						// Computed before the mode checks but only consulted after all of them
						// pass.
						bool flag3 = currentPixelScaleValue > 0.0;
						bool flag4 = currentSuvType == null || currentSuvType.Equals(SuvUtils.SUV_UNKNOWN_MODE);
						if (flag4)
						{
							curResult = getStringResource("SUVNotSupported");
						}
						else
						{
							// The checks run in order: unknown SUV mode, unsupported scanner
							// model, pixels not in BQML, then scale. Example: a modality value of
							// 5000 with scale 0.0002 gives an SUV of 1.0. A scale of 0 or less
							// reports insufficient data.
							bool flag5 = SuvUtils.philipsData((DataNode)image) && !SuvUtils.supportedPhilipsModels((DataNode)image);
							String text = SuvUtils.suvModeShortLabel(currentSuvType);
							if (flag5)
							{
								curResult = new StringBuffer().append(text).append(philipsNotSupported).ToString();
							}
							else
							{
								bool flag6 = !SuvUtils.pixelValuesInBQML((DataNode)image);
								if (flag6)
								{
									curResult = new StringBuffer().append(text).append(notBQML.get(0)).ToString();
								}
								else
								{
									bool flag7 = flag3;
									if (flag7)
									{
										double value2 = MeasureUtils.modalityValue(pixelValue, ps, image);
										double value3 = value2 * currentPixelScaleValue;
										curResult = new StringBuffer().append(text).append(" ").append(SuvUtils.suvToString(value3)).ToString();
									}
									else
									{
										curResult = new StringBuffer().append(text).append(insufficientData.get(0)).ToString();
									}
								}
							}
						}
					}
					else
					{
						// The raw stored value is not rescaled, and the label is followed by two
						// spaces.
						DecimalFormat rawFormat = new DecimalFormat("#####0");
						String formattedRaw = rawFormat.format(pixelValue);
						curResult = new StringBuffer().append(pixelValueLabel.get(0)).append("  ").append(formattedRaw).ToString();
					}
				}
				result = curResult;
			}
			return result;
		}

		/// <summary>
		/// True on the first annotation whose graphicAnnotationType is 3. An annotation without
		/// that attribute reads as 0.
		/// </summary>
		private bool graphicAnnotationPresent()
		{
			bool result = false;
			DataSet current = null;
			bool flag = useViewerPresentation;
			if (flag)
			{
				current = ImageAnnotator.getViewerPresentation(getViewer(), presentationState);
			}
			else
			{
				current = presentationState;
			}
			bool flag2 = current.contains(7340033) && current.sizeOf(7340033) > 0;
			if (flag2)
			{
				DataSet[] array = (DataSet[])current.get(7340033).toArray();
				DataSet[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					DataSet dataSet = array2[i];
					int intAt = dataSet.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
					bool flag3 = intAt == 3;
					if (flag3)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		private void onModelChanged(DataSet sender, StateChangeEvent e)
		{
			for (int num = 0; num < e.size(); num++)
			{
				e.get(num);
			}
		}

		/// <summary>
		/// False when there is no image, or when the image is secondary capture or 3D and the
		/// settings disallow measurements on that kind.
		/// </summary>
		private bool checkImage()
		{
			DataSet dataSet = this.image();
			bool result;
			if (dataSet == null)
			{
				result = false;
			}
			else
			{
				bool flag = (MeasureUtils.isSecondaryCaptureImage(dataSet) && !MeasureUtils.allowMeasurementsOnSC()) || (MeasureUtils.is3DImage(dataSet) && !MeasureUtils.allowMeasurementsOn3D());
				if (flag)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[JavaFlags(32)]
		[InnerAttribute]
		public class AcceptAllQualifier : DataDomainSentry.Qualifier
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private PixelValue owner;

			/// <summary>
			/// Accepts every dataset, whatever its parent.
			/// </summary>
			public virtual bool belongs(DataSet dataset, DataSet parent)
			{
				return true;
			}

			public AcceptAllQualifier(PixelValue owner)
			{
				this.owner = owner;
			}
		}

		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class ModelChangeListener : StateChangeListener
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private PixelValue owner;

			/// <summary>
			/// Only events whose source is a DataDomainSentry are forwarded, with the sentry's
			/// origin as the sender. Events from any other source are ignored.
			/// </summary>
			public virtual void occurred(Object source, StateChangeEvent @event)
			{
				bool flag = !(source is DataDomainSentry);
				if (!flag)
				{
					owner.onModelChanged(((DataDomainSentry)source).origin(), @event);
				}
			}

			public ModelChangeListener(PixelValue owner)
			{
				this.owner = owner;
			}
		}
	}
}
