/*
 * Turns a graphic annotation and its graphic into a flat Measure record. getMeasurement classifies
 * the graphic through the ContourUtils checks in a fixed order, and the first match decides the
 * type code, the number and the values. It then fills a Measure with the series UID, the instance
 * number, a label and the values. Lengths come from getLength, which reads two points from the
 * graphic data and scales them by pixel spacing; contour values come from an area aspect. Measure
 * rounds each value to the configured number of decimals as it stores it.
 */
using System;
using com.ms.vjsharp.lang;
using lornevia.data;
using java.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit.utility;
using lornevia.application.data.utilities;
using lornevia.imaging;
using lornevia.data.dicom;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.telleren.net;
namespace lornevia.application.telleren.net
{
	public class NetMarkupUtils
	{
		[com.ms.vjsharp.cor.JavaFlags(33)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class Measure
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private NetMarkupUtils owner;
			/// <summary>
			/// Fields left unset keep their constructor defaults: an empty string for text and -1
			/// for numbers, so "not set" is never read as 0.
			/// </summary>
			private string uid;
			private int instanceNumber;
			private int type;
			private string label;
			private int lesionNumber;
			private string layerId;
			private int setIdentifier;
			private float[] value;
			public Measure(NetMarkupUtils utils)
			{
				this.owner = utils;
				if (utils == null)
				{
					ObjectImpl.getClass(utils);
				}
				this.uid = this.label = this.layerId = "";
				this.instanceNumber = this.type = this.lesionNumber = this.setIdentifier = -1;
				this.value = (float[]) null;
			}

			public virtual void setSeriesUid(string uid)
			{
				this.uid = uid;
			}

			public virtual string getSeriesUid()
			{
				return this.uid;
			}

			public virtual void setInstanceNumber(int instanceNumber)
			{
				this.instanceNumber = instanceNumber;
			}

			public virtual int getInstanceNumber()
			{
				return this.instanceNumber;
			}

			public virtual void setType(int type)
			{
				this.type = type;
			}

			public virtual int getType()
			{
				return this.type;
			}

			public virtual void setLabel(string label)
			{
				this.label = label;
			}

			public virtual string getLabel()
			{
				return this.label;
			}

			public virtual void setLesionNumber(int lesionNumber)
			{
				this.lesionNumber = lesionNumber;
			}

			public virtual int getLesionNumber()
			{
				return this.lesionNumber;
			}

			public virtual void setLayerId(string layerId)
			{
				this.layerId = layerId;
			}

			public virtual string getLayerId()
			{
				return this.layerId;
			}

			public virtual void setId(int setId)
			{
				this.setIdentifier = setId;
			}

			public virtual int getSetId()
			{
				return this.setIdentifier;
			}

			/// <summary>
			/// A null array clears the stored values. Otherwise each element is rounded and then
			/// narrowed to float, so the getter returns values at float precision. For example,
			/// with 2 decimals, 3.14159 is stored as 3.14f.
			/// </summary>
			public virtual void setValue(double[] value)
			{
				if (value == null)
				{
					this.value = (float[]) null;
				}
				else
				{
					this.value = new float[value.Length];
					for (int i = 0; i < value.Length; i++)
					{
						this.value[i] = new java.lang.Double(this.roundMeasurementValue(value[i])).floatValue();
					}
				}
			}

			public virtual float[] getValue()
			{
				return this.value;
			}

			/// <summary>
			/// Scales by 10^decimals, rounds to a whole number with java.lang.Math.round, then
			/// scales back. With 1 decimal, 1.25 becomes 12.5, rounds to 13 and gives 1.3.
			/// Math.round rounds halves upward, so -1.25 becomes -12.5, rounds to -12 and gives
			/// -1.2.
			/// </summary>
			private double roundMeasurementValue(double measurementValue)
			{
				int measurementsDecimals = ImageUtils.getMeasurementsDecimals();
				double scale = java.lang.Math.pow(10.0, (double) measurementsDecimals);
				return (double) java.lang.Math.round(measurementValue * scale) / scale;
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

		}

		public NetMarkupUtils()
		{
		}

		public static NetMarkupUtils.Measure measureInstance()
		{
			return new NetMarkupUtils.Measure(new NetMarkupUtils());
		}

		/// <summary>
		/// The checks run in the order lesion, crosshair, non-target, contour, and only the first
		/// match counts. If none matches, type and number stay 0 and values stay null. The label is
		/// the layer name, a space and the number: layer "Target@x" with number 3 gives "Target 3".
		/// </summary>
		public static NetMarkupUtils.Measure getMeasurement(lornevia.data.DataView dataView, DataNode image, DataNode presentation, DataSet graphicAnnotation, DataSet graphic)
		{
			string layerId = graphicAnnotation.getStringAt(Dicom.graphicLayer, 0, "");
			int type = 0;
			int number = 0;
			double[] values = null;
			string layerName = NetMarkupUtils.getLayerName(layerId);
			if (ContourUtils.isLesion(graphicAnnotation, graphic))
			{
				type = 0;
				number = graphic.getIntAt(Dicom.graphicNumber, 0);
				// A lesion has one segment, made of the first four graphic-data values.
				double lesionLength = NetMarkupUtils.getLength(image, presentation, graphic, 0);
				values = new double[]
				{
					lesionLength
				};
			}
			else
			{
				if (ContourUtils.isCrosshair(graphicAnnotation, graphic))
				{
					type = 1;
					number = graphic.getIntAt(Dicom.graphicNumber, 0);
					// A crosshair has two segments: values 0–3 and values 4–7. Lengths 10 and 4
					// give values [40, 10, 4], with the product first.
					double length = NetMarkupUtils.getLength(image, presentation, graphic, 0);
					double length2 = NetMarkupUtils.getLength(image, presentation, graphic, 4);
					double product = length * length2;
					values = new double[3];
					values[0] = product;
					values[1] = length;
					values[2] = length2;
				}
				else
				{
					if (ContourUtils.isNonTarget(graphicAnnotation, graphic))
					{
						type = 3;
						// Non-target marks get a number but no values, so setValue receives null.
						number = graphic.getIntAt(Dicom.graphicNumber, 0);
					}
					else
					{
						if (ContourUtils.isContour(graphicAnnotation, graphic))
						{
							type = 2;
							number = ContourUtils.getContourNumber(graphic);
							lornevia.core.ContextAspectFactory imagingContext = (lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext");
							// The area is read as the 6509 aspect under the imaging context. When
							// no area is available, the value is stored as 0.0 rather than null.
							java.lang.Double area = (java.lang.Double) graphicAnnotation.getAspect((Context) imagingContext, 6509);
							if (area == null)
							{
								values = new double[]
								{
									0.0
								};
							}
							else
							{
								values = new double[1];
								values[0] = area.doubleValue();
							}
						}
					}
				}
			}
			string label = new StringBuffer().append(layerName).append(" ").append(Integer.toString(number)).ToString();
			NetMarkupUtils.Measure measure = NetMarkupUtils.measureInstance();
			// The series UID comes from the image's parent data set. The instance number falls
			// back to -1 when the attribute is absent.
			measure.setSeriesUid(((DataSet) image.getParent()).getStringAt(Dicom.seriesInstanceUid, 0, ""));
			measure.setInstanceNumber(((DataSet) image).getIntAt(Dicom.instanceNumber, 0, -1));
			measure.setLabel(label);
			measure.setLayerId(layerId);
			measure.setLesionNumber(number);
			measure.setType(type);
			measure.setValue(values);
			return measure;
		}

		/// <summary>
		/// Returns 0 when either image is null. Otherwise it returns the straight-line distance
		/// between the first patient-position vectors of the two images.
		/// </summary>
		private static double getDistance(DataSet image1, DataSet image2)
		{
			double result;
			if (image1 == null || image2 == null)
			{
				result = 0.0;
			}
			else
			{
				ImageCalculator imageCalculator = new ImageCalculator(image1);
				Vector vector = imageCalculator.patientposition()[0];
				ImageCalculator imageCalculator2 = new ImageCalculator(image2);
				Vector vector2 = imageCalculator2.patientposition()[0];
				result = Vector.subtract(vector, vector2).magnitude();
			}
			return result;
		}

		/// <summary>
		/// Reads graphic data at index to index+3 as x1, y1, x2, y2. It scales dx by
		/// pixelSpacing[0] and dy by pixelSpacing[1], with 1.0 × 1.0 passed as the fallback
		/// spacing. Points (0,0) and (3,4) at spacing 0.5 give 2.5.
		/// </summary>
		public static double getLength(DataNode image, DataNode presentation, DataSet graphic, int index)
		{
			image = DataModelUtil.getImageFromImage(image);
			double[] defaultSpacing = new double[]
			{
				1.0,
				1.0
			};
			double[] pixelSpacing = ImagingUtility.getPixelSpacing((DataSet) image, (DataSet) presentation, defaultSpacing);
			double dx = (graphic.getDoubleAt(Dicom.graphicData, index) - graphic.getDoubleAt(Dicom.graphicData, index + 2)) * pixelSpacing[0];
			double dy = (graphic.getDoubleAt(Dicom.graphicData, index + 1) - graphic.getDoubleAt(Dicom.graphicData, index + 3)) * pixelSpacing[1];
			double length = java.lang.Math.sqrt(dx * dx + dy * dy);
			return length;
		}

		/// <summary>
		/// Returns the text before the first '@', so "Target@1" gives "Target". The result is ""
		/// when there is no '@' or when the string starts with '@'.
		/// </summary>
		public static string getLayerName(string layerId)
		{
			int at = StringImpl.indexOf(layerId, "@");
			return (at > 0) ? StringImpl.substring(layerId, 0, at) : "";
		}

		/// <summary>
		/// Uses the same order as getMeasurement but has no non-target test. Any graphic that is
		/// not a lesion, crosshair or contour gets 3 here, including one that matches none of the
		/// checks.
		/// </summary>
		public static int getMeasurementType(DataSet graphicAnnotation, DataSet graphic)
		{
			int type = 3;
			if (ContourUtils.isLesion(graphicAnnotation, graphic))
			{
				type = 0;
			}
			else
			{
				if (ContourUtils.isCrosshair(graphicAnnotation, graphic))
				{
					type = 1;
				}
				else
				{
					if (ContourUtils.isContour(graphicAnnotation, graphic))
					{
						type = 2;
					}
				}
			}
			return type;
		}

		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

	}
}
