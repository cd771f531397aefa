/*
 * Holds index constants for patient, study and series display fields, a set of integer tag
 * numbers, review-status strings, and static helpers that turn attributes of a DataNode image into
 * display text. The helpers share no state and can be called in any order; only
 * calculateGantryTilt calls another one, calculateImageNormal. Each helper checks that its
 * attribute is present and not a database null. When it is not, the helper returns an empty
 * string, or 0.0 for the dose.
 */
using System;

namespace lornevia.application.ui.patientinformation
{
	
	public class PatientInfoUtilities
	{
		/// <summary>
		/// Field positions for the patient block, numbered 0 to 6 with no gaps, so they can serve
		/// as row or array indices.
		/// </summary>
		public class PatientInfo
		{
			public const System.Int32 Name = 0;
			public const System.Int32 ID = 1;
			public const System.Int32 Gender = 2;
			public const System.Int32 BirthDate = 3;
			public const System.Int32 Age = 4;
			public const System.Int32 Weight = 5;
			public const System.Int32 Height = 6;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private PatientInfoUtilities enclosingInstance;
			
			public PatientInfo(PatientInfoUtilities enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		/// <summary>
		/// Field positions for the study block, numbered 0 to 8 with no gaps.
		/// </summary>
		public class StudyInfo
		{
			public const System.Int32 Date = 0;
			public const System.Int32 Time = 1;
			public const System.Int32 Number = 2;
			public const System.Int32 AccessionNumber = 3;
			public const System.Int32 Procedure = 4;
			public const System.Int32 Description = 5;
			public const System.Int32 RefferingPhysician = 6;
			public const System.Int32 Radiologist = 7;
			public const System.Int32 Diagnosis = 8;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private PatientInfoUtilities enclosingInstance;
			
			public StudyInfo(PatientInfoUtilities enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		/// <summary>
		/// Field positions for the series block, numbered 0 to 40 with no gaps; adding a field
		/// means taking the next free number or renumbering those after it.
		/// </summary>
		public class SeriesInfo
		{
			public const System.Int32 Date = 0;
			public const System.Int32 Time = 1;
			public const System.Int32 Number = 2;
			public const System.Int32 Description = 3;
			public const System.Int32 Modality = 4;
			public const System.Int32 Institution = 5;
			public const System.Int32 InstitutionAddress = 6;
			public const System.Int32 Department = 7;
			public const System.Int32 Station = 8;
			public const System.Int32 Operator = 9;
			public const System.Int32 Manufacturer = 10;
			public const System.Int32 Scanner = 11;
			public const System.Int32 PatientPosition = 12;
			public const System.Int32 PatientOrientation = 13;
			public const System.Int32 BodyPart = 14;
			public const System.Int32 Protocol = 15;
			public const System.Int32 FrameUID = 16;
			public const System.Int32 ScanMode = 17;
			public const System.Int32 PixelSize = 18;
			public const System.Int32 NumberOfImages = 19;
			public const System.Int32 ImageNumber = 20;
			public const System.Int32 Position = 21;
			public const System.Int32 ImageOrientation = 22;
			public const System.Int32 AnatomicalRef = 23;
			public const System.Int32 Contrast = 24;
			public const System.Int32 Matrix = 25;
			public const System.Int32 Algorithm = 26;
			public const System.Int32 Thickness = 27;
			public const System.Int32 Tilt = 28;
			public const System.Int32 Compression = 29;
			public const System.Int32 CompressionRatio = 30;
			public const System.Int32 ImageComments = 31;
			public const System.Int32 PhotoInterpretation = 32;
			public const System.Int32 SamplesPerPixel = 33;
			public const System.Int32 PixelAspectRatio = 34;
			public const System.Int32 BitsAllocated = 35;
			public const System.Int32 BitsStored = 36;
			public const System.Int32 HighBit = 37;
			public const System.Int32 RescaleSlope = 38;
			public const System.Int32 RescaleIntercept = 39;
			public const System.Int32 Dose = 40;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private PatientInfoUtilities enclosingInstance;
			
			public SeriesInfo(PatientInfoUtilities enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		/// <summary>
		/// Fixed integer tag numbers written in decimal; they are not in numeric order, since
		/// rotationTime falls between pitch and acquisitionType.
		/// </summary>
		public class PrivateAttributeTags
		{
			public const System.Int32 pitch = 9506823;
			public const System.Int32 acquisitionType = 9506825;
			public const System.Int32 rotationTime = 9506824;
			public const System.Int32 pixelBytes = 6624017;
			public const System.Int32 referencedSeriesUidArray = 9506843;
			public const System.Int32 byteOrder = 6635520;
			public const System.Int32 reviewedStatus = 6627475;
			public const System.Int32 studyProtected = 2691106;
			public const System.Int32 seriesProtected = 2691107;
			public const System.Int32 tagged = 2691127;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private PatientInfoUtilities enclosingInstance;
			
			public PrivateAttributeTags(PatientInfoUtilities enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		/// <summary>
		/// Status words compared as exact upper-case strings, with underscores, not spaces, in the
		/// two-word values.
		/// </summary>
		public class ReviewStatus
		{
			public const System.String read = "READ";
			public const System.String notRead = "NOT_READ";
			public const System.String partialRead = "PARTIAL_READ";
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private PatientInfoUtilities enclosingInstance;
			
			public ReviewStatus(PatientInfoUtilities enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		/// <summary>
		/// Every helper below is static, so no instance is needed to call them.
		/// </summary>
		public PatientInfoUtilities()
		{
		}
		/// <summary>A DICOM date (yyyyMMdd) in the short date pattern of the culture; other text as it is.</summary>
		public static System.String setDicomDate(System.String date)
		{
			System.DateTime value;
			// The null check must come before Trim. Trimming is needed because DateTimeStyles.None
			// rejects surrounding spaces, and a null provider parses with the current culture.
			if (date != null && System.DateTime.TryParseExact(date.Trim(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out value))
				return value.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern);
			// Failed parses come back untrimmed and unchanged, and a null input stays null.
			return date;
		}

		/// <summary>A DICOM time (HHmmss, fractions dropped) in the long time pattern of the culture; other text as it is.</summary>
		public static System.String setDicomTime(System.String time)
		{
			System.DateTime value;
			// Colons are removed so both "14:30:05" and "143005" reach the parser as "143005".
			System.String t = time == null ? "" : time.Trim().Replace(":", "");
			// Any fraction is cut at the dot, so "143005.123" becomes "143005" before parsing.
			if (t.IndexOf('.') >= 0)
				t = t.Substring(0, t.IndexOf('.'));
			// Right-padding with zeros completes short values, so "1430" becomes "143000", which
			// is 14:30:00. Text longer than six digits fails to parse and is returned unchanged.
			if (System.DateTime.TryParseExact(t.PadRight(6, '0'), "HHmmss", null, System.Globalization.DateTimeStyles.None, out value))
				return value.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern);
			return time;
		}

		public static System.String calculateMatrix(lornevia.data.model.DataNode image)
		{
			System.String ret = "";
			// Both rows and columns must be present and not null; if either is missing, the result
			// is an empty string and not a half-filled value.
			if (image != null && image.contains(lornevia.data.dicom.Dicom.rows) && !image.isDBNull(lornevia.data.dicom.Dicom.rows) && image.contains(lornevia.data.dicom.Dicom.columns) && !image.isDBNull(lornevia.data.dicom.Dicom.columns))
			{
				System.String rows = image.getAt(lornevia.data.dicom.Dicom.rows, 0).ToString();
				System.String columns = image.getAt(lornevia.data.dicom.Dicom.columns, 0).ToString();
				// Only the first value of each attribute is used, giving text such as "512 x 256",
				// with rows first.
				ret = new java.lang.StringBuffer().append(rows).append(" x ").append(columns).ToString();
			}
			return ret;
		}
		public static System.String getNumImages(lornevia.data.DataView dv, lornevia.data.model.DataNode image)
		{
			System.String numImages = "";
			// The product starts at 1 so the first multiplication gives the first dimension's
			// length.
			System.Int32 count = 1;
			
			// Multiplies the lengths of every dimension of the view, so a 2 x 30 view gives 60.
			// The image argument is not used, and a rank of zero returns an empty string rather
			// than "0".
			for (System.Int32 i = 0; i < dv.rank(); i++)
			{
				count *= dv.length(i);
				numImages = java.lang.Integer.toString(count);
			}

			return numImages;
		}
		public static System.String calculateImagePosition(lornevia.data.model.DataNode image)
		{
			System.String position = "";
			
			if (image != null && image.contains(lornevia.data.dicom.Dicom.imagePositionPatient) && !image.isDBNull(lornevia.data.dicom.Dicom.imagePositionPatient))
			{
				// Expects an array of at least three doubles, read as x, y and z.
				lornevia.toolkit.utility.Vector pos = new lornevia.toolkit.utility.Vector(((System.Double[])image.get(lornevia.data.dicom.Dicom.imagePositionPatient).toArray()));
				// Each coordinate is rounded to a whole number before formatting, so -125.4
				// becomes -125 and the fraction is not shown.
				System.Double x = java.lang.Math.round(pos.x());
				System.Double y = java.lang.Math.round(pos.y());
				System.Double z = java.lang.Math.round(pos.z());
				position = new java.lang.StringBuffer().append(java.lang.Double.toString(x)).append(" ").append(java.lang.Double.toString(y)).append(" ").append(java.lang.Double.toString(z)).ToString();
			}
			
			return position;
		}
		public static double[] calculateImageNormal(double[] imgOrient)
		{
			// Takes six direction cosines, the row direction in 0 to 2 and the column direction in
			// 3 to 5, and returns their cross product; fewer than six values throws. For example,
			// row (1,0,0) and column (0,1,0) give (0,0,1).
			double[] normal = new double[3];
			normal[0] = imgOrient[1] * imgOrient[5] - imgOrient[4] * imgOrient[2];
			normal[1] = imgOrient[3] * imgOrient[2] - imgOrient[0] * imgOrient[5];
			normal[2] = imgOrient[0] * imgOrient[4] - imgOrient[3] * imgOrient[1];
			return normal;
		}
		public static System.String calculateGantryTilt(lornevia.data.model.DataNode image)
		{
			System.String tilt = "";
			
			if (image != null)
			{
				System.Boolean originalPrimary = false;
				if (image.contains(lornevia.data.dicom.Dicom.imageType) && !image.isDBNull(lornevia.data.dicom.Dicom.imageType))
				{
					// Image type values are compared after ToUpper, so case does not matter.
					System.String[] arr = (System.String[])image.get(lornevia.data.dicom.Dicom.imageType).toArray();
					// Tilt is computed only for ORIGINAL then PRIMARY images, and the third-value
					// check below removes localizers. Any other image gets an empty string.
					if (arr.Length >= 2 && arr[0].ToUpper().Equals("ORIGINAL") && arr[1].ToUpper().Equals("PRIMARY"))
					{
						originalPrimary = true;
						if (arr.Length >= 3 && arr[2].ToUpper() == "LOCALIZER")
						{
							originalPrimary = false;
						}
					}
				}
				// Without an orientation attribute, even an original primary image returns an
				// empty string.
				if (originalPrimary && image.contains(lornevia.data.dicom.Dicom.imageOrientationPatient) && !image.isDBNull(lornevia.data.dicom.Dicom.imageOrientationPatient))
				{
					System.Double[] arrimgOrient = (System.Double[])image.get(lornevia.data.dicom.Dicom.imageOrientationPatient).toArray();
					lornevia.toolkit.utility.Vector normal = new lornevia.toolkit.utility.Vector(calculateImageNormal(arrimgOrient));
					lornevia.toolkit.utility.Vector zAxis = new lornevia.toolkit.utility.Vector(0d, 0d, 1d);
					// Dividing by the magnitude makes this the cosine of the angle between the
					// slice normal and the z axis, whatever the normal's length.
					System.Double angle = java.lang.Math.acos(normal.scalarproduct(zAxis) / normal.magnitude());
					// Radians are converted to degrees and rounded. An axial slice, with normal
					// (0,0,1), gives acos(1) = 0, and a normal tipped 20 degrees from z gives 20.
					angle = java.lang.Math.round(angle / java.lang.Math.PI * 180d);
					tilt = java.lang.Double.toString(angle);
				}
			}
			
			return tilt;
		}
		public static System.String calculateOrientation(lornevia.data.model.DataNode image)
		{
			System.String orientation = "";
			
			if (image != null && image.contains(lornevia.data.dicom.Dicom.imageOrientationPatient) && !image.isDBNull(lornevia.data.dicom.Dicom.imageOrientationPatient))
			{
				System.Double[] arrimgOrient = (System.Double[])image.get(lornevia.data.dicom.Dicom.imageOrientationPatient).toArray();
				// Exactly six values are read, so a shorter array throws. Each value is followed
				// by a space, which leaves a trailing space on the result.
				for (System.Int32 i = 0; i < 6; i++)
				{
					orientation = new java.lang.StringBuffer().append(orientation).append(java.lang.Double.toString(arrimgOrient[i])).append(" ").ToString();
				}
			}
			return orientation;
		}
		public static System.Double getDoseFromImage(lornevia.data.model.DataNode image)
		{
			System.Double dose = 0.0d;
			// Looks up the sequence attribute 0x00540016 through DataModelUtil; a null result
			// leaves the dose at 0.0.
			lornevia.data.model.DataAttribute doseSeq = lornevia.application.data.utilities.DataModelUtil.getAttributeFromImageOrP10(image, 0x00540016);
			if (doseSeq != null)
			{
				// Copies the sequence items into an array so they can be scanned in order.
				lornevia.data.model.DataSet[] doseSeqItems = (lornevia.data.model.DataSet[])doseSeq.toArray(new lornevia.data.model.DataSet[0]);
				for (System.Int32 i = 0; i < doseSeqItems.Length; i++)
				{
					lornevia.data.model.DataSet doseItem = doseSeqItems[i];
					// Only the first item that holds 0x00181074 is read, and the loop stops there.
					// Its first value is taken, with 0.0 as the fallback.
					if (doseItem.contains(0x00181074))
					{
						dose = doseItem.getDoubleAt(0x00181074, 0, 0.0d);
						break;
					}
				}
			}
			// A return of 0.0 covers both no dose found and a stored dose of zero; callers cannot
			// tell these apart.
			return dose;
		}
	}
}
