namespace lornevia.imaging.hardcopy
{
	using System;
	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.cor;
	using java.awt;
	using java.lang;
	using java.util;
	using lornevia.core;
	using lornevia.toolkit.utility;
	using lornevia.toolkit;
	using lornevia.toolkit.hardcopy;
	using lornevia.util;

	/// <summary>
	/// PrinterSync isolates the caller from Toolkit PrintJob/Printer interface's asynchronous nature.
	/// This may not be the most elegant way to isolate Toolkit from Imaging as far as <seealso href="Printer" />s are concerned.
	/// To restore a reasonably balanced situation, <seealso href="Printer" /> should probably be sent over to the Imaging side as an
	/// integral part of the *Info interface. The *Info interface, not Printer interface, is what gets handled in the central
	/// Print APIs getMediumList() and printSharedTemplate(). The alternative, as before, would be for Imaging to keep its own
	/// Toolkit session and Printer connections during "Print", which is, in that way, also troublesome.
	/// </summary>
	[JavaInterfaces("1;lornevia/imaging/hardcopy/PrinterInfo;")]
	public sealed class PrinterSync : PrinterInfo
	{
		private static readonly lornevia.util.Logger logger = lornevia.util.Logger.getLogger("lornevia.imaging.hardcopy.PrinterSync");

		private const string dicomMaxWidth = "max_width";

		private const string dicomMinWidth = "min_width";

		private const string dicomMaxHeight = "max_height";

		private const string dicomMinHeight = "min_height";

		private const string diskHeight = "height";

		private const string diskWidth = "width";

		private const string dimRatio = "dim_ratio";

		private const string mediaSizes = "mediasizes";

		private const string gdiMaxHeight = "max_h";

		private const string gdiMaxWidth = "max_w";

		private const string gdiMinHeight = "min_h";

		private const string gdiMinWidth = "min_w";

		private HardcopyConnection hardcopyConnection;

		private Printer printer;

		private string[] mediumSizes;

		private static string[] names;

		private const bool BLOCKING = false;

		private const int FAILSAFE = 30000;

		private string[] mediumTypes;

		[JavaFlags(0x08)]
		public static int nextFrameNum;

		#region Constructors
		/// <exception cref="java.lang.IllegalArgumentException"></exception>
		[JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public PrinterSync(HardcopyConnection hardcopyConnection, string printerName)
		{
			this.hardcopyConnection = null;
			this.printer = null;
			this.mediumSizes = null;
			this.mediumTypes = null;

			this.hardcopyConnection = hardcopyConnection;
			this.printer = this.queryPrinter(printerName);
			if (this.printer == null)
			{
				throw new IllegalArgumentException("bad printer name");
			}
		}
		#endregion constructors

		#region Methods
		/// <summary>
		/// Builds the list once per process and caches it in a static field, so printers added or
		/// removed later are not seen, and every connection gets the first connection's list.
		/// </summary>
		public static string[] getPrinterNames(HardcopyConnection hardcopyConnection)
		{
			// in normal Toolkit applications, such functionality would be reached via
			// a parent of "Server.Status.static". But, here, that is not available, hence
			// this function, which is really an implementation artifact.
			if (names == null)
			{
				Printer[] printers = hardcopyConnection.getPrinters();
				names = new string[printers.Length];
				for (int i = 0; i < printers.Length; i++)
				{
					names[i] = printers[i].name;
				}
			}
			return names;
		}

		private Printer queryPrinter(string name)
		{
			// printers could also be a static list built into the C#
			// code generation. This would remove ambiguities between
			// our notion of printer.name and toolkit's.
			return this.hardcopyConnection.getPrinter(name);
		}

		#region Helper subroutines
		/// <summary>
		/// Fills only entries still negative, so a value found in a narrower scope is never
		/// overwritten by a wider one. Index order is [minHeight, minWidth, maxHeight, maxWidth].
		/// </summary>
		private void getPrinterResolutionBoundsForScope(string scope, int[] bounds)
		{
			string nextScope = null;
			if (bounds[0] < 0)
			{
				nextScope = this.searchConfiguratorTree((new StringBuffer().append(scope).append(dicomMinHeight)).ToString());
			}
			if (nextScope != null)
			{
				bounds[0] = Integer.parseInt(nextScope);
			}
			nextScope = null;
			if (bounds[1] < 0)
			{
				nextScope = this.searchConfiguratorTree((new StringBuffer().append(scope).append(dicomMinWidth)).ToString());
			}
			if (nextScope != null)
			{
				bounds[1] = Integer.parseInt(nextScope);
			}
			nextScope = null;
			if (bounds[2] < 0)
			{
				nextScope = this.searchConfiguratorTree((new StringBuffer().append(scope).append(dicomMaxHeight)).ToString());
			}
			if (nextScope != null)
			{
				bounds[2] = Integer.parseInt(nextScope);
			}
			nextScope = null;
			if (bounds[3] < 0)
			{
				nextScope = this.searchConfiguratorTree((new StringBuffer().append(scope).append(dicomMaxWidth)).ToString());
			}
			if (nextScope != null)
			{
				bounds[3] = Integer.parseInt(nextScope);
			}
		}

		/// <summary>
		/// Disk printers have one fixed size, so each found value sets both min and max: "height"
		/// fills indexes 0 and 2, "width" fills 1 and 3.
		/// </summary>
		private void getDiskResolutionBoundsForScope(string scope, int[] bounds)
		{
			string nextScope = null;
			if (bounds[0] < 0)
			{
				nextScope = this.searchConfiguratorTree((new StringBuffer().append(scope).append(diskHeight)).ToString());
			}
			if (nextScope != null)
			{
				bounds[0] = Integer.parseInt(nextScope);
				bounds[2] = bounds[0];
			}
			nextScope = null;
			if (bounds[1] < 0)
			{
				nextScope = this.searchConfiguratorTree((new StringBuffer().append(scope).append(diskWidth)).ToString());
			}
			if (nextScope != null)
			{
				bounds[1] = Integer.parseInt(nextScope);
				bounds[3] = bounds[1];
			}
		}

		/// <summary>
		/// Reads a comma-separated list from "PrnGDI.&lt;format&gt;.mediasizes"; an entry
		/// "A4,Letter" gives two sizes.
		/// </summary>
		private string[] findGDIMediumSizes(string format)
		{
			// format is 1x1, 1x3, 1x5, 1x7, etc.
			string allPaperSizes = null;
			allPaperSizes = Configurator.getInstance(this.hardcopyConnection).getItem((new StringBuffer().append("PrnGDI.").append(format).append(".").append(mediaSizes)).ToString());
			Tokenizer tok = new Tokenizer(allPaperSizes, ",");

			string[] paperSizes = new string[tok.countTokens()];

			for (int i = 0; tok.hasMoreTokens(); i++)
			{
				paperSizes[i] = tok.nextToken();
			}
			return paperSizes;
		}

		/// <summary>
		/// Tries the exact key first, then replaces trailing dot segments with a wildcard. For
		/// "P.1.min_height" it tries "P.1.min_height", then "P.1*min_height", then "P*min_height".
		/// Returns null when nothing matches.
		/// </summary>
		private string searchConfiguratorTree(string property)
		{
			string foundIt = Configurator.getInstance(this.hardcopyConnection).getItem(property);
			if (foundIt != null)
			{
				return foundIt;
			}
			// With no dot at all, the split falls back to the last "*". If neither is present, end
			// is -1, so the prefix substring throws.
			int end = StringImpl.lastIndexOf(property, ".");
			if (end == -1)
			{
				end = StringImpl.lastIndexOf(property, "*");
			}
			string key = StringImpl.substring(property, end + 1, StringImpl.length(property));
			string prefix = StringImpl.substring(property, 0, end);
			while (true)
			{
				foundIt = Configurator.getInstance(this.hardcopyConnection).getItem((new StringBuffer().append(prefix).append("*").append(key)).ToString());
				if (foundIt != null)
				{
					return foundIt;
				}
				end = StringImpl.lastIndexOf(prefix, ".");
				if (end == -1)
				{
					break;
				}
				// Cuts from property, not prefix; because the new end comes from the shorter
				// prefix, the result is the same leading text.
				prefix = StringImpl.substring(property, 0, end);
			}
			return null;
		}
		#endregion 

		#region Printer Methods
		public string getName()
		{
			return this.printer.name;
		}

		public Printer.PrinterType getType()
		{
			return Printer.PrinterType.lookup(this.printer.type);
		}

		/// <summary>
		/// Queries the printer again on every call so the status is current; the stored printer is
		/// replaced by the fresh reply.
		/// </summary>
		public Printer.Status getStatus()
		{
			Printer p = this.queryPrinter(this.printer.name);
			if (p == null)
			{
				throw new IllegalStateException("printer query failed");
			}
			this.printer = p;
			return this.printer.status;
		}

		/// <summary>
		/// DICOM sizes are cached after the first successful reply, whatever argument later calls pass;
		/// GDI sizes are read for the given format on each call. A
		/// timed-out DICOM query or a non-DICOM, non-GDI printer leaves the cache null and returns
		/// null.
		/// </summary>
		public string[] getMediumSizes(string dicomTypeOrGDIFormat)
		{
			if (this.mediumSizes == null || this.printer.type == Printer.PrinterType.GDI.value)
			{
				if (this.printer.type == Printer.PrinterType.DICOM.value)
				{
					// dicomTypeOrGDIFormat is "BLUE FILM" quite often
					// since DICOM printers can support multiple medium types, all
					// of the sizes will be reported not just film for this medium type.
					// Client app must discriminate as necessary.
					AsyncResult ar = this.printer.queryMediaSizes(null, dicomTypeOrGDIFormat);
					// Waits up to FAILSAFE (30 s) for the reply; after the wait, check completion
					// before reading the state.
					this.hardcopyConnection.wait(ar, FAILSAFE, false);
					if (ar.isCompleted())
					{
						Proxy.Message rep = (Proxy.Message)ar.state();
						this.mediumSizes = ((Printer.MediaSizesReply)rep).sizes;
					}
				}
				else
				{

					if (this.printer.type == Printer.PrinterType.GDI.value)
					{
						this.mediumSizes = this.findGDIMediumSizes(dicomTypeOrGDIFormat);
					}
				}
			}
			return this.mediumSizes;
		}

		public Printer.FormatReply.Format[] getMediumFormats()
		{
			Printer.FormatReply.Format[] mediaFormats;
			AsyncResult ar = this.printer.queryFormatList(null);
			this.hardcopyConnection.wait(ar, FAILSAFE, false);
			if (ar.isCompleted())
			{
				Proxy.Message rep = (Proxy.Message)ar.state();
				mediaFormats = ((Printer.FormatReply)rep).formats;
			}
			else
			{
				PrinterSync.logger.error("medium format query failed");
				mediaFormats = null;
			}
			return mediaFormats;
		}

		/// <summary>
		/// Returns [minHeight, minWidth, maxHeight, maxWidth]. Any entry no scope sets stays -1,
		/// and callers must handle that.
		/// </summary>
		public int[] getResolutionBounds(string mediumSize, int formatID)
		{
			// negative one (-1) left in a bound instance means the search
			// failed to determine the printer's optimum. So searching should
			// move to a more global scope and try to find the value there.

			int[] bounds = new int[4];
			bounds[0] = -1;
			bounds[1] = -1;
			bounds[2] = -1;
			bounds[3] = -1;

			// order of searching, this printer's item taking precedence over
			// those that apply to more general cases.

			if (this.printer.type == Printer.PrinterType.Disk.value)
			{
				// Disk search order: "<name>.<format>.", then "<name>.", then "<type>.<format>.".
				// Each scope fills only the gaps the earlier ones left.
				string scope = (new StringBuffer().append(this.printer.name).append(".").append(StringImpl.valueOf(formatID)).append(".")).ToString();
				this.getDiskResolutionBoundsForScope(scope, bounds);
				if (bounds[0] != -1 && bounds[1] != -1 && bounds[2] != -1 && bounds[3] != -1)
				{
					return bounds;
				}
			
				scope = (new StringBuffer().append(this.printer.name).append(".").ToString());
				this.getDiskResolutionBoundsForScope(scope, bounds);
				if (bounds[0] != -1 && bounds[1] != -1 && bounds[2] != -1 && bounds[3] != -1)
				{
					return bounds;
				}

				string typeName = Printer.PrinterType.lookup(this.printer.type).ToString();
				scope = (new StringBuffer().append(typeName).append(".").append(StringImpl.valueOf(formatID)).append(".")).ToString();
				this.getDiskResolutionBoundsForScope(scope, bounds);
				if (bounds[0] != -1 && bounds[1] != -1 && bounds[2] != -1 && bounds[3] != -1)
				{
					return bounds;
				}
			
			}
			else if (this.printer.type == Printer.PrinterType.DICOM.value)
			{
				string scope = (new StringBuffer().append(this.printer.name).append(".").append(StringImpl.valueOf(formatID)).append(".")).ToString();
				this.getPrinterResolutionBoundsForScope(scope, bounds);
				if (bounds[0] != -1 && bounds[1] != -1 && bounds[2] != -1 && bounds[3] != -1)
				{
					return bounds;
				}

				string typeName = Printer.PrinterType.lookup(this.printer.type).ToString();
				scope = (new StringBuffer().append(typeName).append(".").append(StringImpl.valueOf(formatID)).append(".")).ToString();
				this.getPrinterResolutionBoundsForScope(scope, bounds);
				if (bounds[0] != -1 && bounds[1] != -1 && bounds[2] != -1 && bounds[3] != -1)
				{
					return bounds;
				}
			}
			else if (this.printer.type == Printer.PrinterType.GDI.value)
			{
				// Example Properties
				// "PrnGDI.2.A4.1.min_w"
				// "PrnGDI.2.A4.1.max_w"
				// "PrnGDI.2.A4.1.min_h"
				// "PrnGDI.2.A4.1.max_h"
				string p = null;
				// The GDI prefix is fixed as "PrnGDI.<format>.<size>.1."; any broader fallback
				// comes from the wildcard search in searchConfiguratorTree.
				string prefix = (new StringBuffer().append("PrnGDI.").append(StringImpl.valueOf(formatID)).append(".").append(mediumSize).append(".").append("1.")).ToString();
				if (bounds[0] < 0)
				{
					p = this.searchConfiguratorTree((new StringBuffer().append(prefix).append(gdiMinHeight)).ToString());
				}
				// p is not reset between lookups, so a failed lookup here is skipped only because
				// the earlier bound was still negative; a leftover p is reused otherwise.
				if (p != null)
				{
					bounds[0] = Integer.parseInt(p);
				}
				if (bounds[1] < 0)
				{
					p = this.searchConfiguratorTree((new StringBuffer().append(prefix).append(gdiMinWidth)).ToString());
				}
				if (p != null)
				{
					bounds[1] = Integer.parseInt(p);
				}
				if (bounds[2] < 0)
				{
					p = this.searchConfiguratorTree((new StringBuffer().append(prefix).append(gdiMaxHeight)).ToString());
				}
				if (p != null)
				{
					bounds[2] = Integer.parseInt(p);
				}
				if (bounds[3] < 0)
				{
					p = this.searchConfiguratorTree((new StringBuffer().append(prefix).append(gdiMaxWidth)).ToString());
				}
				if (p != null)
				{
					bounds[3] = Integer.parseInt(p);
				} 
			}
			return bounds;
		}

		/// <summary>
		/// Cached after the first completed reply; a timeout returns null and the next call queries
		/// again.
		/// </summary>
		public string[] getMediumTypes()
		{
			if (this.mediumTypes == null)
			{
				AsyncResult ar = this.printer.queryMediaTypes(null);
				this.hardcopyConnection.wait(ar, FAILSAFE, false);
				if (ar.isCompleted())
				{
					Proxy.Message rep = (Proxy.Message)ar.state();
					this.mediumTypes = ((Printer.MediaTypesReply)rep).media;
				}
			}
			return this.mediumTypes;
		}

		public double getDimensionRatio(string dicomMediumType, string dicomOrGDIMediumSize, string dicomOrGDIFormat)
		{
			// The format string must parse as an integer. A timed-out medium info query returns
			// null, which gives the ratio of a square sheet, 1.0.
			Printer.MediumInfoReply.MediumInfo mediumInfo = this.getMediumInfo(dicomMediumType, dicomOrGDIMediumSize, Integer.parseInt(dicomOrGDIFormat));
			return mediumInfo != null ? mediumInfo.dimRatio : 1.0;
		}

		public Printer.MediumInfoReply.MediumInfo getMediumInfo(string mediumType, string mediumSize, int formatID)
		{
			Printer.MediumInfoReply.MediumInfo info = null;
			AsyncResult ar = this.printer.queryMediumInfo(null, mediumType, mediumSize, formatID);
			this.hardcopyConnection.wait(ar, FAILSAFE, false);
			if (ar.isCompleted())
			{
				info = ((Printer.MediumInfoReply)ar.state()).mediumInfo;
			}
			return info;
		}
		#endregion 

		#region Frame
		/// <summary>
		/// Creates a throwaway job with one frame of the given [width, height] just to ask the
		/// printer how it would lay out that frame.
		/// </summary>
		public Printer.FrameReply.FrameInfo getFrameInfo(string mediumType, string mediumSize, int format, int[] frameSize)
		{
			lornevia.toolkit.hardcopy.Job.Options options = new lornevia.toolkit.hardcopy.Job.Options();
			options.add("printer", printer.name);
			// An empty medium type leaves "mediatype" out, so the printer applies its own choice.
			if (StringImpl.length(mediumType) > 0)
			{
				options.add("mediatype", mediumType);
			}
			options.add("mediasize", mediumSize);
			options.add("format", "" + format);

			lornevia.toolkit.hardcopy.Job job = this.printer.createJob(options);

			// The static counter gives each probe frame a distinct name; it is not synchronized.
			lornevia.toolkit.hardcopy.Frame frame1 = job.createFrame("PrinterSync." + PrinterSync.nextFrameNum++);
			frame1.setSize(new Dimension(frameSize[0], frameSize[1]));
			job.append(frame1);

			Printer.FrameReply.FrameInfo info = null;
			AsyncResult ar = this.printer.queryFrame(null, job, frame1);
			this.hardcopyConnection.wait(ar, FAILSAFE, false);
			if (ar.isCompleted())
			{
				info = ((Printer.FrameReply)ar.state()).frameInfo;
			}
			return info;
		}
		#endregion

		#region Configuration
		/// <summary>
		/// Writes the item and flushes it straight away, so the setting persists past this call.
		/// </summary>
		public void setProperty(string property, string value)
		{
			Configurator c = Configurator.getInstance(hardcopyConnection);
			c.putItem(property, value);
			c.flush();
		}
		#endregion
		#endregion

		#region java.lang.Object Methods
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
		#endregion
	}

}
