using java.util;
namespace lornevia.imaging.hardcopy
{
	using DataSet = lornevia.data.model.DataSet;
	using ContextBroker = lornevia.core.ContextBroker;
	using ConfigHelper = lornevia.util.ConfigHelper;
	using LocaleResourceManager = lornevia.util.LocaleResourceManager;
	using Logger = lornevia.util.Logger;

	/// <summary>
	/// The model holds constants for File  print job.
	/// </summary>
	public sealed class FilePrintJobModel : PrintJobModel
	{
		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(FilePrintJobModel)).getName());
		static private readonly string defaultPrefix = "c:/print_";
		static private readonly string defaultSuffix = "";
		static private readonly LocaleResourceManager[] lrm = new LocaleResourceManager[] {null};
		static private readonly string resourceFileBaseName = "lornevia.imaging.hardcopy.resources.HardCopyResource";
		static private readonly DataSet _template = newTemplate();

		/// <summary>
		/// The model holds constants for File  print job.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Property
		{
			/// <summary>
			/// Points to the path list.
			/// </summary>
			public const string FILE = "#File";
			public const string FILE_PATH_PREFIX = "#FilePathPrefix";
			public const string FILE_PATH_SUFFIX = "#FilePathSuffix";
			public const string FILE_NAME_PREFIX = "#FileNamePrefix";
			/// <summary>
			/// Inidicates the format in which files are stored.
			/// </summary>
			public const string FILE_FORMAT = "#FileFormat";
			public const string RESOLUTION = "#Resolution";
			public const string SHEET_COMMENT = "#SheetComment";
			public const string PAGE_NUM = "#PageNum";

			/// <summary>
			/// Specifies values for the File Format Property key.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(41)]
			public class FileFormats
			{
				/// <summary>
				///  Specifies bmp format for File Format Property key.
				/// </summary>
				public const string BMP = "bmp";
				/// <summary>
				/// Specifies jpg format for File Format Property key.
				/// </summary>
				public const string JPG = "jpg";
			}

			/// <summary>
			///  Specifies values for File Resolution Property key.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(41)]
			public class Resolution
			{
				/// <summary>
				/// Specifies low resolution for File Resolution Property key.
				/// </summary>
				public static readonly string LOW_QUALITY = "low quality";
				/// <summary>
				///  Specifies normal resolution for File Resolution Property key. 
				/// </summary>
				public static readonly string NORMAL_QUALITY = "normal quality";
				/// <summary>
				/// Specifies high resolution for File Resolution Property key.
				/// </summary>
				public static readonly string HIGH_QUALITY = "high quality";
			}
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public FilePrintJobModel() :  this(_template.getDataSetAt(Job.Model.jobOptions, 0, null), _template.getDataSetAt(Job.Model.sheetOptions, 0, null))
		{
			
		}

		/// <summary>
		/// Instantiates a job's model.
		/// </summary>
		/// <param name="jobOptions">The job options.</param>
		/// <param name="sheetOptions">The sheet options.</param>
		public FilePrintJobModel(DataSet jobOptions, DataSet sheetOptions) :  base(jobOptions, sheetOptions)
		{
			
		}

		/// <summary>
		/// Returns the File path.
		/// </summary>
		/// <returns>the File path.</returns>
		public string getFilePathPrefix()
		{
			return ConfigHelper.getString(this.jobOptions, 1074221089, Property.FILE_PATH_PREFIX, defaultPrefix);
		}

		/// <summary>
		/// Sets the File path.
		/// </summary>
		/// <param name="prefix">The path to   be set.</param>
		public void setFilePathPrefix(string prefix)
		{
			ConfigHelper.setProperty(this.jobOptions, 1074221089, Property.FILE_PATH_PREFIX, prefix);
		}

		/// <summary>
		/// Gets the file suffix.
		/// </summary>
		/// <returns>the file suffix.</returns>
		public string getFilePathSuffix()
		{
			return ConfigHelper.getString(this.jobOptions, 1074221089, Property.FILE_PATH_SUFFIX, defaultSuffix);
		}

		/// <summary>
		/// set file suffix.
		/// </summary>
		/// <param name="suffix">the file suffix to be set.</param>
		public void setFilePathSuffix(string suffix)
		{
			ConfigHelper.setProperty(this.jobOptions, 1074221089, Property.FILE_PATH_SUFFIX, suffix);
		}
		
		/// <summary>
		/// Returns the file name prefix.
		/// </summary>
		/// <returns>the file name prefix.</returns>
		public string getFileNamePrefix()
		{
			// The name prefix falls back to the same default as the path prefix, so when neither
			// is set, the GeneratorTask concatenation repeats "c:/print_".
			return ConfigHelper.getString(this.jobOptions, 1074221089, Property.FILE_NAME_PREFIX, defaultPrefix);
		}

		/// <summary>
		/// Sets the file name prefix.
		/// </summary>
		/// <param name="prefix">The prefix to be set.</param>
		public void setFileNamePrefix(string prefix)
		{
			ConfigHelper.setProperty(this.jobOptions, 1074221089, Property.FILE_NAME_PREFIX, prefix);
		}
		
		/// <summary>
		/// Returns the File path.
		/// </summary>
		/// <returns>the File path.</returns>
		public string getFile()
		{
			// Sheet-level counterpart of the path prefix; an unset value reads as empty rather
			// than the default prefix.
			return ConfigHelper.getString(this.sheetOptions, 1074221089, Property.FILE_PATH_PREFIX, "");
		}

		/// <summary>
		/// Sets the File path.
		/// </summary>
		/// <param name="path">The path to   be set.</param>
		public void setFile(string path)
		{
			ConfigHelper.setProperty(this.sheetOptions, 1074221089, Property.FILE_PATH_PREFIX, path);
		}

		/// <summary>
		/// Gets the format of the file.
		/// </summary>
		/// <returns>The format of the file.</returns>
		public string getFileFormat()
		{
			// Format falls back to bmp when the sheet options do not set it; no check is made
			// against the FileFormats values.
			return ConfigHelper.getString(this.sheetOptions, 1074221089, Property.FILE_FORMAT, Property.FileFormats.BMP);
		}

		/// <summary>
		/// Sets the format of the file.
		/// </summary>
		/// <param name="format">The format to be set.</param>
		public void setFileFormat(string format)
		{
			ConfigHelper.setProperty(this.sheetOptions, 1074221089, Property.FILE_FORMAT, format);
		}

		/// <summary>
		/// Gets the File resolution.
		/// </summary>
		/// <returns>the File resolution.</returns>
		public string getResolution()
		{
			return ConfigHelper.getString(this.sheetOptions, 1074221089, Property.RESOLUTION, Property.Resolution.NORMAL_QUALITY);
		}
		
		/// <summary>
		/// Sets the File resolution.
		/// </summary>
		/// <param name="res">The resolution to be set.</param>
		public void setResolution(string res)
		{
			ConfigHelper.setProperty(this.sheetOptions, 1074221089, Property.RESOLUTION, res);
		}

		/// <summary>
		/// The [width, height] of the files written: the resolution as "width x height", or
		/// 800x600, 1600x1200 and 3200x2400 for low, normal and high quality.
		/// </summary>
		public int[] calculateResolution()
		{
			string resolution = getResolution();
			if (resolution == Property.Resolution.LOW_QUALITY) {
				return new int[] { 800, 600 };
			}
			if (resolution == Property.Resolution.HIGH_QUALITY) {
				return new int[] { 3200, 2400 };
			}
			string[] size = resolution.Split(new char[] { 'x', 'X', '*', ',' });
			int width, height;
			if (size.Length == 2 && int.TryParse(size[0].Trim(), out width) && int.TryParse(size[1].Trim(), out height)) {
				return new int[] { width, height };
			}
			return new int[] { 1600, 1200 };
		}

		/// <summary>
		/// Text added to the name of the sheet's file; empty by default.
		/// </summary>
		public string getSheetComment()
		{
			return ConfigHelper.getString(this.sheetOptions, 1074221089, Property.SHEET_COMMENT, "");
		}

		/// <summary>
		/// The number of the sheet's page in its job, from 1.
		/// </summary>
		public int getPageNumValue()
		{
			return ConfigHelper.getInt(this.sheetOptions, 1074221074, Property.PAGE_NUM, 1);
		}

		public void setPageNumValue(int page)
		{
			ConfigHelper.setProperty(this.sheetOptions, 1074221074, Property.PAGE_NUM, new int[] { page });
		}

		/// <summary>
		/// A setting of file printing from the preferences, null when not set.
		/// </summary>
		public static string getPropertyValue(string name)
		{
			return lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(FilePrintJobModel)), name, null);
		}

		/// <summary>
		/// Gets the dimentions ratio.
		/// </summary>
		/// <returns>The dimensions ratio.</returns>
		public double getDimensionRatio() {
			int[] resolution = this.calculateResolution();
			double ratio;
			// A zero first dimension would divide by zero, so the ratio falls back to 1.0.
			// Example: {800, 600} gives 0.75.
			if (resolution[0] != 0) {
				ratio = (double) resolution[1] / (double) resolution[0];
			}
			else {
				ratio = 1.0;
			}
			return ratio;
		}

		/// <summary>
		///  Gets a copy of the templates.
		/// </summary>
		/// <returns>a copy of the templates.</returns>
		[com.ms.vjsharp.cor.JavaFlags(25)]
		static public DataSet template()
		{
			// Returns a copy so callers cannot change the shared template.
			return (DataSet) _template.copy();
		}

		static private LocaleResourceManager getLrmInstance()
		{
			object tempObject;
			// Double-checked lazy lookup on the one-element array. lrm[0] stays null while the
			// broker lacks the key, so the lookup is retried on every call and callers can receive
			// null.
			if (lrm[0] == null) 
            {
				tempObject = lrm;
				lock(tempObject)
				{
					if (lrm[0] == null) 
                    {
                        if (ContextBroker.isBound("#LocaleResourceManager"))
                        {
                            lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                        }
					}
				}
			}
			return lrm[0];
		}
	}
}
