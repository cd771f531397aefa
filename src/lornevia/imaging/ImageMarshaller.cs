namespace lornevia.imaging
{
	using Connection = lornevia.toolkit.Connection;
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using Raster = lornevia.toolkit.imaging.Raster;
	using RasterOptions = lornevia.toolkit.imaging.RasterOptions;
	using Atoms = lornevia.toolkit.utility.Atoms;

	/// <summary>
	/// Describes the pixels of an image to the raster that imports them: the decoding operation of
	/// the transfer syntax, the pixel layout taken from the image pixel module, and the size. A
	/// hook may change the description before it is used.
	/// </summary>
	public class ImageMarshaller
	{
		/// <summary>
		/// Lets the frame, or the bulk that holds its pixels, change the options the marshaller
		/// made for a transfer syntax.
		/// </summary>
		public interface Hook
		{
			lornevia.toolkit.imaging.RasterOptions modify(ImageMarshaller outer, string syntax, lornevia.toolkit.imaging.RasterOptions opts);
		}

		/// <summary>Image pixel module tags; the raster options carry the bit layout under them.</summary>
		public const int TAG_SAMPLES_PER_PIXEL = 0x00280002;
		public const int TAG_PHOTOMETRIC = 0x00280004;
		public const int TAG_PLANAR_CONFIG = 0x00280006;
		public const int TAG_ROWS = 0x00280010;
		public const int TAG_COLUMNS = 0x00280011;
		public const int TAG_BITS_ALLOCATED = 0x00280100;
		public const int TAG_BITS_STORED = 0x00280101;
		public const int TAG_HIGH_BIT = 0x00280102;
		public const int TAG_PIXEL_REP = 0x00280103;
		private const int TAG_FRAME_NUMBER = 0x2001107C;

		/// <summary>Pixels that are already decoded, in the native layout of the image.</summary>
		public const string NATIVE = "0.0.0.0.0.0.0";

		public const string RAW = "RAW";

		/// <summary>
		/// Transfer syntax UID to {operation name, codec library}. Syntaxes not listed here cannot
		/// be imported.
		/// </summary>
		private static readonly java.util.HashMap operations = new java.util.HashMap();

		private Raster sink;
		private DataSet host;
		private Hook hook;
		private DataSet @params;

		static ImageMarshaller()
		{
			setOperation(RAW, NATIVE, null);
			setOperation(RAW, "1.2.840.10008.1.2", null);
			setOperation(RAW, "1.2.840.10008.1.2.1", null);
			setOperation(RAW, "1.2.840.10008.1.2.2", null);
			setOperation("RLE", "1.2.840.10008.1.2.5", null);
			setOperation("JPEG", "1.2.840.10008.1.2.4.50", "j2kodec");
			setOperation("JPEG", "1.2.840.10008.1.2.4.51", "j2kodec");
			setOperation("JPEG", "1.2.840.10008.1.2.4.57", "j2kodec");
			setOperation("JPEG", "1.2.840.10008.1.2.4.70", "j2kodec");
			setOperation("J2K", "1.2.840.10008.1.2.4.90", "j2kodec");
			setOperation("J2K", "1.2.840.10008.1.2.4.91", "j2kodec");
		}

		public ImageMarshaller(Raster sink, DataSet host) : this(sink, host, null, null)
		{
		}

		public ImageMarshaller(Raster sink, DataSet host, Hook hook, DataSet @params)
		{
			this.sink = sink;
			this.host = host;
			this.hook = hook;
			this.@params = @params;
		}

		/// <summary>
		/// Registers the operation (and the codec library it needs) that decodes a transfer
		/// syntax; a later registration of the same syntax replaces the earlier one.
		/// </summary>
		public static void setOperation(string name, string syntax, string library)
		{
			lock (operations)
			{
				operations.put(syntax, new string[] { name, library });
			}
		}

		/// <summary>The operation that decodes the syntax, or null when none is registered.</summary>
		public static string getOperation(string syntax)
		{
			lock (operations)
			{
				string[] op = syntax == null ? null : (string[]) operations.get(syntax);
				return op == null ? null : op[0];
			}
		}

		/// <summary>
		/// The name of the operation the options ask for, as the connection knows its atom; null
		/// when the options name none or an unknown one.
		/// </summary>
		public static string getOperationName(Connection connection, RasterOptions opts)
		{
			if (opts == null || !opts.hasOperation())
				return null;
			int op = opts.getOperation();
			lock (operations)
			{
				for (java.util.Iterator i = operations.values().iterator(); i.hasNext(); )
				{
					string name = ((string[]) i.next())[0];
					if (connection != null && connection.hasAtom(name) && connection.getAtom(name) == op)
						return name;
				}
			}
			return null;
		}

		/// <summary>
		/// A bulk in a syntax the raster can decode may be freed and imported again later.
		/// </summary>
		public static bool isReloadable(DataSet host, string syntax)
		{
			return host != null && getOperation(syntax) != null;
		}

		/// <summary>The image whose pixel module describes the pixels: the parent of a frame.</summary>
		public virtual DataSet image()
		{
			if (host is DataNode && host.contains(TAG_FRAME_NUMBER) && ((DataNode) host).getParent() != null)
				return ((DataNode) host).getParent();
			return host;
		}

		public virtual Raster raster()
		{
			return sink;
		}

		public virtual RasterOptions options(string syntax)
		{
			return options(syntax, -1);
		}

		/// <summary>
		/// The options for pixels in the given transfer syntax; a positive total is the byte count
		/// of the pixels.
		/// </summary>
		public virtual RasterOptions options(string syntax, int total)
		{
			DataSet image = this.image();
			RasterOptions opts = new RasterOptions();
			string operation = getOperation(syntax);
			if (operation != null && sink != null)
				opts.setOperation(new Atoms(sink.connection).get(operation));
			if ("1.2.840.10008.1.2.2".Equals(syntax))
				opts.setBigEndian();
			else
				opts.setLittleEndian();
			string photometric = image.getStringAt(TAG_PHOTOMETRIC, 0, "MONOCHROME2");
			if (image.getIntAt(TAG_SAMPLES_PER_PIXEL, 0, 1) > 1 || photometric.StartsWith("RGB") || photometric.StartsWith("YBR"))
				opts.setTrueColor();
			else if (image.getIntAt(TAG_PIXEL_REP, 0, 0) != 0)
				opts.setGreySigned();
			else
				opts.setGrayscale();
			opts.setColumns(image.getIntAt(TAG_COLUMNS, 0, 0));
			opts.setRows(image.getIntAt(TAG_ROWS, 0, 0));
			setBitsOperation(opts);
			if (total > 0)
				opts.setTotalBytes(total);
			if (hook != null)
				opts = hook.modify(this, syntax, opts);
			return opts;
		}

		/// <summary>
		/// Puts the bit layout of the image into the options: bits per pixel and the bits skipped
		/// before the stored ones, and the pixel module values under their own tags.
		/// </summary>
		public virtual void setBitsOperation(RasterOptions opts)
		{
			DataSet image = this.image();
			int samples = image.getIntAt(TAG_SAMPLES_PER_PIXEL, 0, 1);
			int allocated = image.getIntAt(TAG_BITS_ALLOCATED, 0, 16);
			int stored = image.getIntAt(TAG_BITS_STORED, 0, allocated);
			int high = image.getIntAt(TAG_HIGH_BIT, 0, stored - 1);
			int planar = image.getIntAt(TAG_PLANAR_CONFIG, 0, 0);
			opts.replaceBitsPerPixel(samples > 1 && planar == 0 ? allocated * samples : allocated);
			opts.replaceSkip(high + 1 - stored);
			opts.replace(TAG_BITS_ALLOCATED, samples > 1 && planar == 0 ? allocated * samples : allocated);
			opts.replace(TAG_BITS_STORED, stored);
			opts.replace(TAG_HIGH_BIT, high);
			opts.replace(TAG_PIXEL_REP, image.getIntAt(TAG_PIXEL_REP, 0, 0));
			opts.replace(TAG_PLANAR_CONFIG, planar);
		}

		public virtual void dispose()
		{
			sink = null;
			host = null;
			hook = null;
			@params = null;
		}
	}
}
