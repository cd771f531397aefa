using com.ms.vjsharp.cor;
namespace lornevia.imaging
{
	using Coordinate = lornevia.toolkit.utility.Coordinate;
	using CoordinateAlias = lornevia.toolkit.utility.CoordinateAlias;
	using DataSet = lornevia.data.model.DataSet;
	using Text = lornevia.toolkit.imaging.Text;
	using Operation = lornevia.toolkit.imaging.Operation;
	using ResourceProvider = lornevia.util.ResourceProvider;
	using Tokenizer = lornevia.util.Tokenizer;
	
	/// <summary> A simple utility menagerie to process and split typical DOL data.
	/// 
	/// </summary>
	[JavaFlags(0x20)]
	public partial class TextUtility
	{
		
		private static readonly Coordinate[] emptyCoordinates;
		private static readonly float[] emptyFloatArray;
		
		private const System.String SWT_WINDOWS = "|WINDOWS|1|";
		
		private TextUtility()
		{
		}
		
		/// <summary> Sets the anchor point alignment in the image.</summary>
		[JavaFlags(0x8)]
		public static void  setAnchorPointAlignment(DataSet host, Text text, int id, Operation op)
		{
			if (text == null)
			{
				return ;
			}
			Text.Horizontal horzAlign = Text.Horizontal.Left;
			Text.Vertical vertAlign = Text.Vertical.Lower;
			// read the dol parameter from the file
			System.String anchorAlign = (System.String) host.getAt(0x20011080, 0, "BOTTOMRIGHT");
			// Each anchor position maps to the opposite justification, so the text sits away from
			// the anchor point; for example TOPLEFT gives right and upper alignment.
			if (anchorAlign.Equals("TOPLEFT", System.StringComparison.OrdinalIgnoreCase))
			{
				// orient the anchor point (i.e. tip of arrow)
				horzAlign = Text.Horizontal.Right;
				vertAlign = Text.Vertical.Upper;
			}
			else if (anchorAlign.Equals("TOPCENTER", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Center;
				vertAlign = Text.Vertical.Upper;
			}
			else if (anchorAlign.Equals("TOPRIGHT", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Left;
				vertAlign = Text.Vertical.Upper;
			}
			else if (anchorAlign.Equals("BOTTOMLEFT", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Right;
				vertAlign = Text.Vertical.Lower;
			}
			else if (anchorAlign.Equals("BOTTOMCENTER", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Center;
				vertAlign = Text.Vertical.Lower;
			}
			else if (anchorAlign.Equals("BOTTOMRIGHT", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Left;
				vertAlign = Text.Vertical.Lower;
			}
			else if (anchorAlign.Equals("CENTERLEFT", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Right;
				vertAlign = Text.Vertical.Center;
			}
			else if (anchorAlign.Equals("CENTER", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Center;
				vertAlign = Text.Vertical.Center;
			}
			else if (anchorAlign.Equals("CENTERRIGHT", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Left;
				vertAlign = Text.Vertical.Center;
			}
			else if (anchorAlign.Equals("BASELEFT", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Right;
				vertAlign = Text.Vertical.Baseline;
			}
			else if (anchorAlign.Equals("BASECENTER", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Center;
				vertAlign = Text.Vertical.Baseline;
			}
			else if (anchorAlign.Equals("BASERIGHT", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Left;
				vertAlign = Text.Vertical.Baseline;
			}
			else
			{
				// default to bottom + right justification
				horzAlign = Text.Horizontal.Left;
				vertAlign = Text.Vertical.Lower;
			}
			text.putJustification(id, op, horzAlign, vertAlign);
		}
		
		/// <summary> Sets the bounding box alignment in the image.</summary>
		public static void  setBoundingBoxAlignment(DataSet host, Text text, int id, Operation op)
		{
			if (text == null)
			{
				return ;
			}
			Text.Horizontal horzAlign = Text.Horizontal.Left;
			Text.Vertical vertAlign = Text.Vertical.Lower;
			// read the dol parameter from the file
			System.String justification = (System.String) host.getAt(0x700012, 0, "CENTER");
			if (justification.Equals("LEFT", System.StringComparison.OrdinalIgnoreCase))
			{
				// justify the text inside the box; only left/center/right are supported
				horzAlign = Text.Horizontal.Left;
			}
			else if (justification.Equals("CENTER", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Center;
			}
			else if (justification.Equals("RIGHT", System.StringComparison.OrdinalIgnoreCase))
			{
				horzAlign = Text.Horizontal.Right;
			}
			text.putJustification(id, op, horzAlign, vertAlign);
		}
		
		
		public static Coordinate anchorpoint(DataSet host)
		{
			Coordinate result;
			if (!host.contains(0x700014))
			{
				result = null;
			}
			else
			{
				float[] flt = (float[]) host.get(0x700014).toArray(emptyFloatArray);
				// Fewer than two values give no anchor rather than a partial coordinate.
				if (flt.Length < 2)
				{
					result = null;
				}
				else
				{
					result = new Coordinate(alias(host, 0x700004), flt[0], flt[1]);
				}
			}
			return result;
		}
		
		
		private static float[] box(DataSet host)
		{
			float[] ds, rs, result;
			if (!host.contains(0x700010) || !host.contains(0x700011))
			{
				result = emptyFloatArray;
			}
			else
			{
				ds = (float[]) host.get(0x700010).toArray(emptyFloatArray);
				if (ds == null || ds.Length < 2)
				{
					result = emptyFloatArray;
				}
				else
				{
					rs = new float[8];
					// Opposite corners are expanded clockwise from the first: with corners (1,2)
					// and (5,6) the result is 1,2, 5,2, 5,6, 1,6.
					rs[0] = ds[0];
					rs[1] = ds[1];
					
					// The first array is passed as the target type; the result is reassigned, so
					// ds now holds the second corner.
					ds = (float[]) host.get(0x700011).toArray(ds);
					if (ds == null || ds.Length < 2)
					{
						result = emptyFloatArray;
					}
					else
					{
						rs[2] = ds[0];
						rs[3] = rs[1];
						rs[4] = ds[0];
						rs[5] = ds[1];
						rs[6] = rs[0];
						rs[7] = ds[1];
						
						result = rs;
					}
				}
			}
			return result;
		}
		
		/// <summary> Resets DOL DBOX values to type output for setPath operation.
		/// 
		/// </summary>
		/// <param name="host"> DOL data 
		/// </param>
		/// <returns> path of four coordinates defining rectangle 
		/// </returns>
		[JavaFlags(0x8)]
		public static Coordinate[] getBoundingBoxCorners(DataSet host)
		{
			// read the DColV0/DRowV0/DColV1/DRowV1 values from the DOL data
			float[] data = box(host);
			Coordinate[] result;
			// Missing or short corner data gives an empty array, never null.
			if ((data == null) || (data.Length == 0))
			{
				result = emptyCoordinates;
			}
			else
			{
				CoordinateAlias space = alias(host, 0x700003);
				// Each pair of floats becomes one coordinate, so eight values give four corners.
				int nl = data.Length >> 1;
				Coordinate[] path = new Coordinate[nl];
				int p;
				for (p = 0; p < nl; p++)
				{
					path[p] = new Coordinate(space, data[2 * p], data[2 * p + 1]);
				}
				result = path;
			}
			return result;
		}
		
		/// <summary> Reads the font resource from the host.
		/// 
		/// </summary>
		/// <param name="host">     The host dol 
		/// </param>
		/// <param name="provider"> The resource provider 
		/// </param>
		/// <param name="dflt">     The default font, if no content defined 
		/// 
		/// </param>
		/// <returns> The requested font resource, or the default font if none 
		/// defined
		/// </returns>
		public static System.String getFont(DataSet host, ResourceProvider provider, System.String dflt)
		{
			System.String result = "";
			if (host.contains(0x2001106D))
			{
				result = ImagingUtility.getString(provider, host, 0x2001106D);
				result = translateFont(result);
			}
			// the dol might define a font style
			System.String style = host.getStringAt(0x20011093, 0, "").ToUpper().Trim();
			// A style is attached only if it names bold, italic or underline, and it may be
			// attached even when no font name was stored.
			if (style.ToUpper().IndexOf("BOLD", System.StringComparison.Ordinal) >= 0 || style.ToUpper().IndexOf("ITALIC", System.StringComparison.Ordinal) >= 0 || style.ToUpper().IndexOf("UNDERLINE", System.StringComparison.Ordinal) >= 0)
			{
				// and it needs to be attached to the font
				result = Text.setStyle(result, style);
			}
			// An empty result, whether no font or an empty stored value, falls back to the given
			// default.
			result = !result.Equals("", System.StringComparison.OrdinalIgnoreCase)?result:dflt;
			return result;
		}

		/// <summary> Converts a font from one syntax format to another.
		/// 
		/// </summary>
		/// <param name="font"> The original font value 
		/// 
		/// </param>
		/// <returns> The converted font value
		/// </returns>
		private static System.String translateFont(System.String font)
		{
			System.String result;
			if (font.StartsWith("-", System.StringComparison.Ordinal) && font.EndsWith("-", System.StringComparison.Ordinal))
			{
				// font is already in the X11 format
				result = font;
			}
			else
			{
				// checks if the font is in SWT syntax format
				// note that SWT format is different depending on the platform
				// we only support Microsoft Windows platform format for now
				int ind = font.IndexOf(SWT_WINDOWS, System.StringComparison.Ordinal);
				// The marker must come after at least one character; a string that begins with the
				// marker is passed through unchanged.
				if (ind > 0)
				{
					int index_isFixedWidth = 5;
					int index_isPrinter = 12;
					// we found the font syntax is in the SWT format
					// format: <type|size|category|description|isFixedWidth|isFont
					// |isPrinter|width|pitch|charSet|orientation|italic|weight|pointSize
					// |kerningPairAdjustments|underlined|strikeOut>
					System.String resource = font.Substring(ind + SWT_WINDOWS.Length);
					Tokenizer st = new Tokenizer(resource, "|");
					System.Text.StringBuilder buffer = new System.Text.StringBuilder();

					int index = 0;
					while (st.hasMoreTokens())
					{
						System.String current = st.nextToken();
						// The token at this index is split into two parts, weight from the low 4
						// bits and size from bits 4 to 7 unshifted: 0x2C gives 12 and 32.
						if (index == index_isPrinter)
						{
							// the low nibble is the weight, the high nibble the size
							int raw = int.Parse(current, System.Globalization.CultureInfo.InvariantCulture);
							int weight = raw & 0x0F;
							int pointSize = raw & 0xF0;
							buffer.Append("-").Append(weight);
							buffer.Append("-").Append(pointSize);
						}
						else if (index == index_isFixedWidth && "-1".Equals(current))
						{
							// a -1 value is written without an extra separator
							buffer.Append("-1");
						}
						else
						{
							buffer.Append("-");
							buffer.Append(current);
						}
						index++;
					}
					// The trailing dash makes the result begin and end with a dash, as the first
					// branch expects.
					result = buffer.Append("-").ToString();
				}
				else
				{
					// some other format -> use it as it is
					result = font;
				}
			}
			return result;
		}
		
		/// <summary> Examines whether the given two corners form a horizontal rectangle.
		/// 
		/// </summary>
		/// <param name="tl"> The first corner 
		/// </param>
		/// <param name="br"> The opposite corner 
		/// 
		/// </param>
		/// <returns> True if the rectangle is horizontal
		/// </returns>
		public static bool isHorizontal(Coordinate tl, Coordinate br)
		{
			double width = 0;
			double height = 0;
			// For each orientation of the two corners the extents are read so that the result
			// holds for rotated rectangles; equal width and height count as horizontal.
			if (tl.x <= br.x && tl.y <= br.y)
			{
				width = br.x - tl.x;
				height = br.y - tl.y;
			}
			else if (tl.x > br.x && tl.y <= br.y)
			{
				width = br.y - tl.y;
				height = tl.x - br.x;
			}
			else if (tl.x > br.x && tl.y > br.y)
			{
				width = tl.x - br.x;
				height = tl.y - br.y;
			}
			else if (tl.x <= br.x && tl.y > br.y)
			{
				height = br.x - tl.x;
				width = tl.y - br.y;
			}
			return width >= height?true:false;
		}
		
		static TextUtility()
		{
			emptyCoordinates = new Coordinate[0];
			emptyFloatArray = new float[0];
		}
	}
}
