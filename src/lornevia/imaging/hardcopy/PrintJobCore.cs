/*
 * Provides the shared base for print jobs: subclasses implement print over sheet and option data
 * sets, and this base supplies the imaging context, status reporting and common helpers. The
 * constructors resolve an ImagingContext through ContextBroker, and getImagingContext and
 * determineMemoryLimitedResolution read from it afterwards. Static cleanup helpers release sheet
 * data and temporary files, and each reads the job's "sharedFiles" list through getSharedFiles.
 * The nested DemographicLineParser rewrites person names for convertDemographic. JobCustodian
 * deletes a job's shared files as soon as it is constructed.
 */
namespace lornevia.imaging.hardcopy
{
	using System;
	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.util;
	using java.lang;
	using System = global::System;
	using java.util;
	using lornevia.core;
	using lornevia.imaging.protocol;
	using lornevia.imaging.viewer;
	using lornevia.toolkit.imaging;
	using lornevia.toolkit;
	using lornevia.toolkit.utility;
	using lornevia.toolkit.hardcopy;
	using lornevia.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.util;

	/// <summary>
	/// The print job core of imaging
	/// </summary>
	[JavaInterfaces("1;lornevia/imaging/hardcopy/PrintJob;")]
	public abstract class PrintJobCore : PrintJob
	{
		private static readonly lornevia.util.Logger logger = lornevia.util.Logger.getLogger("lornevia.imaging.hardcopy.PrintJobCore");

		#region Data
		/// <summary>
		/// Holds the qualified name of the nested JobCustodian class, using the '$' separator for
		/// nested classes.
		/// </summary>
		[JavaFlags(0x1C)]
		public const string jobCustodianClass = "lornevia.imaging.hardcopy.PrintJobCore$JobCustodian";

		/// <summary>
		/// Stays null until a client installs one through setStatusSync; subclasses must allow for
		/// it being absent.
		/// </summary>
		[JavaFlags(0x04)]
		public PrintJobCore.StatusSync statusSync;

		[JavaFlags(0x04)]
		public ImagingContext imaging;
		#endregion

		#region Constructors
		public PrintJobCore()
		{
			statusSync = null;
			this.imaging = null;
			// With no name given, the context is bound under the default "#ImagingContext".
			this.imaging = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
		}

		public PrintJobCore(string imagingContext)
		{
			statusSync = null;
			this.imaging = null;
			// A null name falls back to the same default binding as the parameterless constructor.
			if (imagingContext == null)
			{
				this.imaging = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
			}
			else
			{
				this.imaging = (ImagingContext)ContextBroker.bindToObject(imagingContext);
			}
		}
		#endregion constructors

		#region Methods
		public abstract string print(DataSet[] sheets, DataSet[] sheetOptions, DataSet jobOptions);

		public virtual ImagingContext getImagingContext()
		{
			return this.imaging;
		}

		public virtual void setStatusSync(PrintJobCore.StatusSync sync)
		{
			statusSync = sync;
		}

		// note that returns ints are [width, height] not [height, width] as one might expect
		// and as the caller may expect.
		public virtual int[] determineMemoryLimitedResolution(double heightDivWidth, VirtualWindow.Format format)
		{
			// Requires the imaging context to have been bound; the connection stored under
			// "#Toolkit" selects the Configurator that holds Mem.Pool.
			ImagingConnection toolkit = (ImagingConnection)imaging.get("#Toolkit");

			string prop = Configurator.getInstance(toolkit).getItem("Mem.Pool");
			if (prop == null)
			{
				throw new IllegalStateException("Mem.Pool setting not found.");
			}

			// presumably we want exactly e.g. 256 MB, not 260 or something.
			prop = StringImpl.toUpperCase(prop);
			int look = StringImpl.indexOf(prop, "M");
			// The "M" must be present and must not be the first character, so "M256" or "256K"
			// throws here.
			if (look <= 0)
			{
				throw new IllegalStateException("Invalid Mem.Pool setting.");
			}
			// Only the text before the first "M" is parsed as megabytes, so "256MB" gives 256.
			// Non-numeric text makes parseInt throw.
			int poolScale = Integer.parseInt(StringImpl.substring(prop, 0, look));

			long total = (long) poolScale * 1024 * 1024;
			// conservativeness is added however, leaving 2048 bytes out of the pool
			total = total - 2048; // to account for FileInputStream read storage.

			// Solves width * (width * heightDivWidth) * bytesPerPixel = total for width. For
			// "256M", a ratio of 1.0 and 2 bytes per pixel: total = 268435456 - 2048 = 268433408,
			// halved is 134216704, and the square root is about 11585 for both sides.
			int effWidth = Utilities.doubleToInt(java.lang.Math.sqrt(total / (heightDivWidth * format.bytesPerPixel)));
			return new int[] { effWidth, Utilities.doubleToInt(effWidth * heightDivWidth) };
		}

		[JavaFlags(0x04)]
		public virtual DataNode generateDataImage(DataNode source)
		{
			// Returns null for a null source, and the blank image is discarded in that case.
			DataNode blank = DataUtilities.generateBlankImage();
			if (source != null)
			{
				DataSetDefinition definition = source.infospace().getDataSetDefinition(Dicom.Frame);

				// A frame is replaced by its parent, so the icon header is built from the
				// enclosing image rather than the single frame.
				if (source.definition().isDerivedFrom(definition))
				{
					source = source.getParent();
				}

				DataSet dest = source.infospace().createDataSet(Dicom.IconImage);
				blank.add(Dicom.IconImageSequence, dest);

				for (int i = 0; i < source.size(); i++)
				{
					DataAttribute attr = source.getAt(i);
					// Copies only DICOM-namespace attributes and leaves out the pixel data, so the
					// icon carries the header but not the source pixels.
					if (StringImpl.equals(attr.definition().getInfoset().getNamespace(), "urn:lornevia.data.dicom.Dicom/Dicom.xml") && !StringImpl.equals(attr.name(), "dicom:pixelData"))
					{
						dest.set((DataAttribute)attr.copy());
					}
				}
				// Runs after the icon sequence has been filled, so the returned blank image holds
				// both the copied attributes and the source's hierarchy.
				DataUtilities.copyHierarchy(source, blank);
				return blank;
			}
			return null;
		}

		[JavaFlags(12)]
		public static DataSet generateHeaderFooterViewerModel()
		{
			DataSet viewerModel = Viewer.Model.template();

			// The display entry is guarded by a contains check and a null check before its width,
			// height and data port are set.
			if (viewerModel.contains(Viewer.Model.displays))
			{
				DataSet display = (DataSet)viewerModel.getAt(Viewer.Model.displays, 0);
				if (display != null)
				{
					display.set(Viewer.Model.displayWidth, new int[] { -1 });
					display.set(Viewer.Model.displayHeight, new int[] { -1 });
					display.set(Viewer.Model.dataPort, new string[] { "#DataPort" });
				}
			}
			DataSet arrangement = (DataSet)viewerModel.getAt(Viewer.Model.arrangements, 0);
			arrangement.set(Viewer.Model.matrix, new string[] { "1x1/0" });

			DataSet header = (DataSet)viewerModel.getAt(Viewer.Model.headers, 0);
			header.set(Viewer.Model.name, new string[] { "" });
			header.set(Viewer.Model.protocol, new string[] { "HeaderFooter.Pin" });

			return viewerModel;
		}
			
		/** 
		 * This function converts the DICOM Person's Name into Single Byte Character
		 * representation, so that they can be printed on screen and on media.*/
		[JavaFlags(0x04)]
		public virtual void convertDemographic(DataSet ds, PrintJobCore.DemographicLineParser parser)
		{
			DataAttribute demographics = ds.get(Dicom.PatientsName);

			#region for loop
			// Each PatientsName value is a data set whose PersonNameComponentGroupSequence is
			// walked line by line.
			for (Iterator it1 = demographics.iterator(); it1.hasNext();)
			{
				DataSet dataSet = (DataSet)it1.next();
				DataAttribute lines = dataSet.get(Dicom.PersonNameComponentGroupSequence);

				#region for loop_1
				for (Iterator it2 = lines.iterator(); it2.hasNext();)
				{
					DataSet lineSet = (DataSet)it2.next();
					// A missing PersonName is read as an empty string, so the parser always
					// receives a non-null line.
					string threeBytePerson = lineSet.getStringAt(Dicom.PersonName, 0, "");
					lineSet.setAt(Dicom.PersonName, 0, (object)parser.parse(threeBytePerson));
				}
				#endregion
			}
			#endregion
		}

		public static void cleanupInstantiatedSheet(PresentationEngine engine, DataSet jobOptions)
		{
			try
			{
				// The engine's data is released before the temporary files of its model are
				// cleaned up.
				DataUtilities.releaseData(engine);
				DataUtilities.cleanupTemporaryFiles(engine.getModel(), PrintJobCore.getSharedFiles(jobOptions));
			}
			catch (System.Exception exc)
			{
				Throwable t;
				t = ThrowableWrapper.wrapThrowable(exc);
				logger.error(t);
			}
		}

		public static void cleanupSheet(DataSet protocol, DataSet jobOptions)
		{
			try
			{
				DataUtilities.cleanupTemporaryFiles(protocol, PrintJobCore.getSharedFiles(jobOptions));
			}
			catch (System.Exception exc)
			{
				Throwable t;
				t = ThrowableWrapper.wrapThrowable(exc);
				logger.error(t);
			}
		}

		[JavaFlags(12)]
		public static string[] getSharedFiles(DataSet jobOptions)
		{
			string[] test;
			string[] result;

			if (jobOptions == null)
			{
				test = null;
			}
			else
			{
				test = (string[]) ConfigHelper.getProperty(jobOptions, Config.value, "sharedFiles");
			}

			// Never returns null: missing options or a missing "sharedFiles" property both give an
			// empty array, so callers can loop over the result directly.
			if (test == null)
			{
				result = new string[0];
			}
			else
			{
				result = test;
			}
			return result;
		}

		[JavaFlags(12)]
		public static void cleanupJob(DataSet jobOptions)
		{
			try
			{
				Custodian custodian = (Custodian)ContextBroker.bindToObject("#File.Custodian");
				string[] share = PrintJobCore.getSharedFiles(jobOptions);
				// The loop sits inside the try, so an exception on one file skips deletion of
				// every later file in the list.
				for (int i = 0; i < share.Length; i++)
				{
					custodian.delete(share[i]);
				}
			}
			catch (System.Exception exc)
			{
				Throwable t;
				t = ThrowableWrapper.wrapThrowable(exc);
				logger.error(t);
			}
		}
		#endregion

		#region java.lang.Object Methods
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual object MemberwiseClone()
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

		#region Inner classes
		/// <summary>
		/// This the synchronization object which be used by implementations which are supply percent status feedback
		/// during the printing process. The client must supply an instance of this object and the class that
		/// does the printing will install it using the setStatusSync() method.
		/// </summary>
		[JavaInterface]
		[JavaFlags(1545)]
		public interface StatusSync
		{
			void statusUpdate(int percent);
		}

		[JavaFlags(41)]
		public class DemographicLineParser
		{
			/// <summary>
			/// Maps search text to its replacement. Adding the same tag twice keeps only the later
			/// value.
			/// </summary>
			private Map tagMap;

			public virtual void addTag(string tag, string value)
			{
				this.tagMap.put(tag, value);
			}

			public DemographicLineParser()
			{
				this.tagMap = new HashMap();
			}

			/// <summary>
			/// The single-byte form of a person name: its alphabetic component group (the part
			/// before the first '='), with each added tag replaced by its value.
			/// </summary>
			public virtual string parse(string line)
			{
				int group = line.IndexOf('=');
				string result = group < 0 ? line : line.Substring(0, group);
				// Replacements run in HashMap iteration order, which is unspecified. When one
				// tag's output contains another tag, the result can depend on that order. Example:
				// "DOE^JOHN=..." with the tag "^" mapped to " " gives "DOE JOHN".
				for (Iterator it = tagMap.entrySet().iterator(); it.hasNext();)
				{
					Map.Entry entry = (Map.Entry)it.next();
					result = result.Replace((string)entry.getKey(), (string)entry.getValue());
				}
				return result;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(41)]
		public class JobCustodian
		{
			public JobCustodian(DataSet jobOptions)
			{
				// All cleanup happens in the constructor; creating the object deletes the job's
				// shared files at once.
				PrintJobCore.cleanupJob(jobOptions);
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion
	}

}
