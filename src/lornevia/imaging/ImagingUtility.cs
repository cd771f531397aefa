/*
 * Static helpers for a DICOM image viewer. They compute a displayed image's zoom, read pixel
 * spacing and pixel aspect ratio, convert colors between DICOM values and hex strings, and fetch
 * localized labels and resources. calculateZoomFactor builds on the spacing and aspect-ratio
 * readers, which prefer values from the presentation state's first item at 0x0070005A and
 * otherwise fall back to the image's own attributes. The color converters are overloaded by
 * argument type, and a string's length picks 8-bit or 16-bit channels.
 */
namespace lornevia.imaging
{
	using System;
	using java.awt;
	using lornevia.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.toolkit.utility;
	using Logger = lornevia.util.Logger;
	using ResourceProvider = lornevia.util.ResourceProvider;
	using Vector = lornevia.toolkit.utility.Vector;
	
	
	public partial class ImagingUtility
	{
		/// <summary>
		/// Returned by getString whenever no label can be resolved, so callers get an empty string
		/// rather than null.
		/// </summary>
		public const System.String EmptyString = "";
		
		/// <summary>
		/// Locale number format with at least two fraction digits, used only to format the
		/// diagnostic log lines in calculateZoomFactor; the static constructor sets it up before
		/// any member runs.
		/// </summary>
		private static readonly java.text.NumberFormat dblFormat;
		
		/// <summary>
		/// Private so the class is never instantiated.
		/// </summary>
		private ImagingUtility()
		{
		}
		
		public static double calculateZoomFactor(lornevia.imaging.viewer.Viewer.Activation activation)
		{
			// Compute the image size in units that take aspect ratio and currently
			// active display zoom factor in account.
			
			if (activation == null || activation.pin() == null || activation.cell() == null)
				return System.Double.NaN;
			
			// The pin's wire is cast to DataView, so a wire of another type makes the explicit
			// cast throw.
			DataView dataView = (DataView) activation.pin().wire();
			if (dataView == null)
				return System.Double.NaN;
			
			DataSet image = dataView.image(activation.point());
			DataSet state = dataView.presentation(activation.point());
			if (image == null || state == null)
				return System.Double.NaN;
			var imageSizePixels = new int[]
			{
				image.getIntAt(0x00280011, 0), // Columns
				image.getIntAt(0x00280010, 0) // Rows
			};
			
			// A null default makes missing spacing end in NaN, while a missing aspect ratio below
			// only falls back to square pixels.
			var pixelSpacing = getPixelSpacing(image, state, null);
			if (pixelSpacing == null)
				return System.Double.NaN;
			
			var pixelAspectRatioInt = getPixelAspectRatio(image, state, null);
			if (pixelAspectRatioInt == null || pixelAspectRatioInt.Length != 2)
				pixelAspectRatioInt = new int[]{1, 1};
			
			// The maximum is a double, so the divisions below are floating point: a ratio of {2,1}
			// gives {1/2, 2/2} = {0.5, 1.0}, scaling columns by 0.5 and rows by 1.
			double pixelAspectRatioMax = System.Math.Max(pixelAspectRatioInt[1], pixelAspectRatioInt[0]);
			var pixelAspectRatio = new double[]{pixelAspectRatioInt[1] / pixelAspectRatioMax, pixelAspectRatioInt[0] / pixelAspectRatioMax};
			// Spacing index 1 scales the column count and index 0 the row count. For 512x512
			// pixels, spacing {0.5, 0.5} and a 1:1 ratio, this gives 256 x 256 mm.
			var imageSizeInMM = new double[]
			{
				imageSizePixels[0] * pixelAspectRatio[0] * pixelSpacing[1], 
				imageSizePixels[1] * pixelAspectRatio[1] * pixelSpacing[0]
			};
			var imageSizeInMMVector = new Vector(imageSizeInMM[0], imageSizeInMM[1]);
			
			// Work out image size in screen pixels and therefore the zoom factor.
			var topLeftCorner = activation.cell().imageToCell(new java.awt.geom.Point2D.Double(0, 0), activation.pin());
			var bottomRightCorner = activation.cell().imageToCell(new java.awt.geom.Point2D.Double(imageSizePixels[0], imageSizePixels[1]), activation.pin());
			var cellPixelSpacing = activation.cell().getDevicePixelSpacing();
			if (cellPixelSpacing == null)
				return System.Double.NaN;
			
			// Cell-pixel extents times device pixel spacing give the displayed size in mm. If 512
			// pixels span 1024 cell pixels at 0.25 mm each, that is 256 mm, so zoom is 1.0 in the
			// example above.
			var imageSizeOnScreen = new double[]{(bottomRightCorner.x - topLeftCorner.x) * cellPixelSpacing.getX(), (bottomRightCorner.y - topLeftCorner.y) * cellPixelSpacing.getY()};
			Vector screenVector = new Vector(imageSizeOnScreen[0], imageSizeOnScreen[1]);
			// The zoom is the ratio of the two vectors' magnitudes, one number for both axes;
			// per-axis zoom is only logged below.
			var zoom = screenVector.magnitude() / imageSizeInMMVector.magnitude();
			
			Logger.getLogger("ImagingUtility:calculateZoomFactor()").info(" Image size (pixels): width = " + dblFormat.format((System.Int64) imageSizePixels[0]) + " height = " + dblFormat.format((System.Int64) imageSizePixels[1]));
			Logger.getLogger("ImagingUtility:calculateZoomFactor()").info(" Image size (mm): width = " + dblFormat.format(imageSizeInMM[0]) + " height = " + dblFormat.format(imageSizeInMM[1]));
			Logger.getLogger("ImagingUtility:calculateZoomFactor()").info(" Image size (screen pixels): width = " + dblFormat.format((System.Int64) (bottomRightCorner.x - topLeftCorner.x)) + " height = " + dblFormat.format((System.Int64) (bottomRightCorner.y - topLeftCorner.y)));
			Logger.getLogger("ImagingUtility:calculateZoomFactor()").info(" Image size (screen mm): width = " + dblFormat.format(imageSizeOnScreen[0]) + " height = " + dblFormat.format(imageSizeOnScreen[1]));
			Logger.getLogger("ImagingUtility:calculateZoomFactor()").info(" Zoom x = " + dblFormat.format(screenVector.x() / imageSizeInMMVector.x()) + " Zoom y = " + dblFormat.format(screenVector.y() / imageSizeInMMVector.y()) + " Zoom magnitude = " + dblFormat.format(zoom));
			return zoom;
		}
		
		/// <summary>Gets the acting pixel aspect ratio of the image as int[].
		/// Or returns default if not present.
		/// </summary>
		public static int[] getPixelAspectRatio(DataSet image, DataSet state, int[] def)
		{
			var attr = getActingPixelAspectRatioAttribute(image, state);
			// The attribute's array is cast to int[]; without an attribute the caller's default,
			// possibly null, is returned.
			return attr != null?(int[]) attr.toArray():def;
		}
		
		public static DataAttribute getActingPixelAspectRatioAttribute(DataSet image, DataSet state)
		{
			if (state != null)
			{
				// The override from the presentation state is used only when its first item at
				// 0x0070005A holds exactly two values at 0x00700102; any other count falls back to
				// the image attribute.
				DataSet softcopy = state.getDataSetAt(0x0070005A, 0, null);
				if (softcopy != null && softcopy.sizeOf(0x00700102, 0) == 2)
					return softcopy.get(0x00700102);
			}
			// Here image is dereferenced, so it must not be null even when a state is given.
			return image.get(0x00280034);
		}
		
		public static double[] getPixelSpacing(DataSet image, DataSet state, double[] def)
		{
			// The acting attribute is cast to DoubleAttribute, and every value is copied into a
			// new array, so the array length follows the attribute's size.
			var attr = (DoubleAttribute) getActingPixelSpacingAttribute(image, state);
			if (attr == null)
				return def;
			
			var size = attr.size();
			double[] pixelSpacing = new double[size];
			for (var i = 0; i < pixelSpacing.Length; ++i)
				pixelSpacing[i] = attr.get(i);
			return pixelSpacing;
		}
		
		public static double[] getPixelSpacing(DataSet image, double[] def)
		{
			// Same copy as above, but only the image's own spacing is consulted, with no
			// presentation-state override.
			var attr = (DoubleAttribute) getActingPixelSpacingAttribute(image);
			if (attr == null)
				return def;
			
			var size = attr.size();
			double[] pixelSpacing = new double[size];
			for (var i = 0; i < pixelSpacing.Length; ++i)
				pixelSpacing[i] = attr.get(i);
			return pixelSpacing;
		}
		
		public static DataAttribute getActingPixelSpacingAttribute(DataSet image, DataSet state)
		{
			if (state != null)
			{
				var softcopy = state.getDataSetAt(0x0070005A, 0, null);
				
				// As with the aspect ratio, only a two-valued 0x00700101 in the first 0x0070005A
				// item overrides the image.
				if (softcopy != null && softcopy.sizeOf(0x00700101, 0) == 2)
					return softcopy.get(0x00700101);
			}
			return getActingPixelSpacingAttribute(image);
		}
		
		private static bool isFrame(DataSet node)
		{
			return node != null && node.definition().isDerivedFrom(node.infospace().getDataSetDefinition(Dicom.Frame));
		}
		
		public static DataAttribute getActingPixelSpacingAttribute(DataSet image)
		{
			var attr = lornevia.data.dicom.SoftcopyPresentation.getActingPixelSpacingAttribute(image);
			return attr;
		}
		
		public static java.awt.Color toColor(System.String name)
		{
			// An unknown name throws instead of returning null, so callers never receive a null
			// Color.
			java.awt.Color color = lornevia.toolkit.utility.Color.fromName(name);
			
			if (color == null)
				throw new java.lang.IllegalArgumentException("invalid color name " + name);
			
			return color;
		}
		
		/// <summary>Constructs a DICOM color value ($FFFFFFFF) from RGB characters (#FFFFFF or #FFFFFFFFFFFF).
		/// </summary>
		public static long dicomRGB(System.String color)
		{
			// Only "#RRGGBB" (7 chars, 2 hex digits per channel) or "#RRRRGGGGBBBB" (13 chars, 4
			// digits) pass; non-hex digits then make parseLong throw.
			if (color == null || (color.Length != 7 && color.Length != 13) || color.IndexOf('#') != 0)
				throw new java.lang.IllegalArgumentException("ImagingUtility.dicomRGB: invalid argument <" + color + ">");
			
			// For "#FF8000" the channels are "FF", "80", "00", parsed to 255, 128, 0 before being
			// combined.
			var valr = color.Length != 7?color.Substring(1, 4):color.Substring(1, 2);
			var valg = color.Length != 7?color.Substring(5, 4):color.Substring(3, 2);
			var valb = color.Length != 7?color.Substring(9, 4):color.Substring(5, 2);
			var retVal = dicomRGB(java.lang.Long.parseLong(valr, 16), java.lang.Long.parseLong(valg, 16), java.lang.Long.parseLong(valb, 16));
			return retVal;
		}
		
		/// <summary>Constructs a hex RGB value ($FFFFFF) from an RGB int color. Ignores alpha channel.
		/// </summary>
		public static System.String dicomRGB(System.Int32 color)
		{
			System.String retVal = "#";
			System.String tmp = "";
			
			tmp = System.Convert.ToString(dicomRed(color), 16);
			// "00".Substring(tmp.Length) pads to two digits: a red of 10 gives "a", padded to
			// "0a".
			retVal = retVal + "00".Substring(tmp.Length) + tmp;
			
			tmp = System.Convert.ToString(dicomGreen(color), 16);
			retVal = retVal + "00".Substring(tmp.Length) + tmp;
			
			tmp = System.Convert.ToString(dicomBlue(color), 16);
			retVal = retVal + "00".Substring(tmp.Length) + tmp;
			
			return retVal;
		}
		
		/// <summary>Constructs a hex RGB value ($FFFFFFFFFFFF) from an RGB long color. Ignores alpha channel.
		/// </summary>
		public static System.String dicomRGB(System.Int64 color)
		{
			System.String retVal = "#";
			System.String tmp = "";
			
			tmp = System.Convert.ToString(dicomRed(color), 16);
			// Padding here is to four digits per channel, matching the 16-bit masks: a blue of
			// 0x9ABC stays "9abc" and 0x5 becomes "0005".
			retVal = retVal + "0000".Substring(tmp.Length) + tmp;
			
			tmp = System.Convert.ToString((System.Int32) dicomGreen(color), 16);
			retVal = retVal + "0000".Substring(tmp.Length) + tmp;
			
			tmp = System.Convert.ToString((System.Int32) dicomBlue(color), 16);
			retVal = retVal + "0000".Substring(tmp.Length) + tmp;
			
			return retVal;
		}
		
		/// <summary>Extracts the unsigned blue byte ($000000FF) from a RGB Java color.
		/// </summary>
		public static System.Int32 dicomBlue(System.Int32 val)
		{
			System.Int32 retVal = (System.Int32) val;
			// Only the low byte survives: 0x00FF8005 & 255 = 5.
			System.Int32 retVal2 = (System.Int32) (retVal & (System.Int32) 255);
			
			return retVal2;
		}
		
		/// <summary>Extracts the unsigned blue component ($00000000FFFF) from a RGB color.
		/// </summary>
		public static System.Int64 dicomBlue(System.Int64 val)
		{
			System.Int64 retVal = (System.Int64) val;
			// Only the low 16 bits survive: 0x123456789ABC & 0xFFFF = 0x9ABC.
			System.Int64 retVal2 = (System.Int64) (retVal & (System.Int64) 65535);
			
			return retVal2;
		}
		
		/// <summary>Extracts the red component from a RGB characters (#FFFFFFFFFFFF) color strings.
		/// </summary>
		public static System.String dicomRed(System.String color)
		{
			if (color == null || (color.Length != 7 && color.Length != 13) || color.IndexOf('#') != 0)
				throw new java.lang.IllegalArgumentException("ImagingUtility.dicomRGB: invalid argument <" + color + ">");
			
			// Returns the raw hex substring without parsing it, e.g. "FF" from "#FF8000".
			var valr = color.Length != 7?color.Substring(1, 4):color.Substring(1, 2);
			return valr;
		}
		
		/// <summary>Extracts the green component from a RGB characters (#FFFFFFFFFFFF) color strings.
		/// </summary>
		public static System.String dicomGreen(System.String color)
		{
			if (color == null || (color.Length != 7 && color.Length != 13) || color.IndexOf('#') != 0)
				throw new java.lang.IllegalArgumentException("ImagingUtility.dicomRGB: invalid argument <" + color + ">");
			
			// Green starts at index 5 in the 13-char form and index 3 in the 7-char form.
			var valg = color.Length != 7?color.Substring(5, 4):color.Substring(3, 2);
			return valg;
		}
		
		/// <summary>Extracts the blue component from a RGB characters (#FFFFFFFFFFFF) color strings.
		/// </summary>
		public static System.String dicomBlue(System.String color)
		{
			if (color == null || (color.Length != 7 && color.Length != 13) || color.IndexOf('#') != 0)
				throw new java.lang.IllegalArgumentException("ImagingUtility.dicomRGB: invalid argument <" + color + ">");
			
			// Blue starts at index 9 in the 13-char form and index 5 in the 7-char form.
			var valb = color.Length != 7?color.Substring(9, 4):color.Substring(5, 2);
			return valb;
		}
		
		public static System.String getString(ResourceProvider rm, DataSet data, System.Int32 tag)
		{
			System.String label = EmptyString;
			// A missing tag or unknown value representation returns the empty label without
			// consulting the resource provider.
			if (!data.contains(tag))
				return label;
			ValueRepresentation vr = data.get(tag).valueRepresentation();
			if (vr == null)
				return label;
			// UL values are treated as colors and rendered as "#rrggbb". Text from CS or LO is
			// used as is, and any other representation leaves the label empty.
			if (vr == ValueRepresentation.UL)
				label = dicomRGB(data.getIntAt(tag, 0, 0));
			else if (vr == ValueRepresentation.CS || vr == ValueRepresentation.LO)
				label = (System.String) data.getAt(tag, 0, "");
			// The label is then used as a resource key; a translation replaces it only when
			// non-null and non-empty, otherwise the raw label is kept.
			if (rm != null)
			{
				System.String defVal = "";
				System.String res = rm.getString(label);
				if (!defVal.Equals(res) && res != null)
					label = res;
			}
			return label;
		}
		
		public static System.Object getObject(ResourceProvider rm, System.String resource)
		{
			// A null provider yields null rather than throwing.
			return (rm == null)?null:rm.getObject(resource);
		}
		
		public static java.io.InputStream getStream(ResourceProvider rm, System.String resource)
		{
			return (rm == null)?null:rm.getStream(resource);
		}
		
		static ImagingUtility()
		{
			{
				dblFormat = java.text.NumberFormat.getNumberInstance();
				// Two fraction digits make the logged pixel counts print as, for example,
				// "512.00".
				dblFormat.setMinimumFractionDigits(2);
			}
		}
	}
}
