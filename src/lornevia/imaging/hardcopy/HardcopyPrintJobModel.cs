using System;
using java.lang;

using lornevia.util;
using lornevia.data.model;
using lornevia.toolkit.hardcopy;
using lornevia.imaging;
using lornevia.core;
using lornevia.data;
using com.ms.vjsharp.cor;



namespace lornevia.imaging.hardcopy
{
    /// <summary>
    /// This class models an LorneVia hardcopy print job.The job data is described in lornevia.data.model.DataSet objects. 
    /// One DataSet defines settings for the job as a whole, referred to as "job options". 
    /// Another DataSet is defined for each "sheet" (i.e., image) to be printed. 
    /// The base class, lornevia.imaging.PrintJobModel, defines constants and methods appropriate to all printers, 
    /// print jobs and sheets in print jobs, 
    /// while this class adds constants and methods appropriate for the LorneVia hardcopy print driver. 
    /// </summary>
    public class HardcopyPrintJobModel : PrintJobModel
    {
        /// <summary>
        /// Constants for property labels.
        /// </summary>
        public class Property
        {
            /// <summary>
            /// This obsolete property represents either portrait or landscape orientation
            /// </summary>
            [Obsolete("The root 'MEDIUM_ORIENTATION' has been deprecated in the data model as of LorneVia 5")]
            public const string MEDIUM_ORIENTATION = "#" + ("MediumOrientation");

            /// <summary>
            /// @deprecated property representing portrait orientation as medium orientation
            /// </summary>
            [Obsolete("The 'PORTRAIT_ROOT' has been deprecated in the grammar as of LorneVia 5")]
            public const string PORTRAIT_ROOT = "#" + ("Portrait");
            /// <summary>
            /// @deprecated property representing landscape orientation as medium orientation 
            /// </summary>
            [Obsolete("The 'LANDSCAPE_ROOT' has been deprecated in the grammar as of LorneVia 5")]
            public const string LANDSCAPE_ROOT = "#" + ("Landscape");

            /// <summary>
            /// refers to the print resolution of a sheet
            /// </summary>
            public const string RESOLUTION = "#" + ("Resolution");
            /// <summary>
            /// refers to if the job should be collated
            /// </summary>
            public const string COLLATE = "#" + ("Collate"); // job-independent
            /** refers to the number of copies requested. */
            public const string COPIES = "#" + ("Copies"); // job-independent
            /** refers to the type of medium to be used in printing a sheet */
            public const string MEDIUM_TYPE = "#" + ("MediumType");
            /** refers to the size of medium to be used in printing a sheet */
            public const string MEDIUM_SIZE = "#" + ("MediumSize");
            /** refers to the gamma correction value */
            public const string GAMMA = "#" + ("Gamma");
            /** refers to the gamma crossover value */
            public const string CROSSOVER = "#" + ("CrossOver");
            /** refers to the use of gamma correction */
            public const string USE_GAMMA_CORRECTION = "#" + ("UseGammaCorrection");
            /** refers to the file name where the file is saved */
            public const string FILE = "#" + ("File");
            /** refers to the file path prefix */
            public const string FILE_PATH_PREFIX = "#" + ("FilePathPrefix");
            /** Binding used to retrieve the HardCopy object used in the process
             * this is defined because if there are multiple hardcopy printers hooked up to this computer,
             * and we'd want to use a particular one, then we'd refer specifically to one, instead of the hardcopy object.
             *@since 3.0
             *
             * */
            public const string HARDCOPY_MONIKER =  "#" + ( "HardcopyMoniker" ) ;

            /// <summary>
            ///common Resolution properties used in HardcopyPrinterUI and PrintUtilities
            /// </summary>
            public class Resolution
            {
                /// <summary>
                /// string for low quality
                /// </summary>
                public static readonly string LOW_QUALITY = "0";

                /// <summary>
                /// string for normal quality
                /// </summary>
                public static readonly string NORMAL_QUALITY = "1";

                /// <summary>
                /// string for high quality
                /// </summary>
                public static readonly string HIGH_QUALITY = "2";
            }

            /// <summary>
            /// Deprecated medium orientation values.
            /// </summary>
            [Obsolete("The grammar 'MediumOrientation' is deprecated as of LorneVia 5")] 
            public class MediumOrientation
            {
                [Obsolete("The grammar 'MediumOrientation.PORTRAIT' is deprecated as of LorneVia 5")]
                public const string PORTRAIT = "PORTRAIT";
                [Obsolete("The grammar 'MediumOrientation.LANDSCAPE' is deprecated as of LorneVia 5")]
                public const string LANDSCAPE = "LANDSCAPE";
            }
        }

        /// <summary>
        /// Data type code for string properties.
        /// </summary>
        private const int STRING_SYMBOL = 1074221089;

        /// <summary>
        /// Data type code for integer properties.
        /// </summary>
        private const int INTEGER_SYMBOL = 1074221074;

        /// <summary>
        /// Logger for debugging
        /// </summary>
        private static readonly Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(HardcopyPrintJobModel)));

        /// <summary>
        /// A reference to a .ImagingContext object.
        /// </summary>
        public readonly ImagingContext imaging = null;

        /// <summary>
        /// A reference to a Hardcopy connection.
        /// </summary>
        public readonly HardcopyConnection hardcopy = null;

        /// <summary>
        /// A static array of LocaleResourceManager, using this ensures that we only have one LRM in the VM
        /// </summary>
        private static readonly LocaleResourceManager[] lrm = new LocaleResourceManager[1];

        /// <summary>
        /// Base name of the resource file for this package.
        /// </summary>
        private const string resourceFileBaseName = "lornevia.imaging.hardcopy.resources.HardCopyResource";

        /// <summary>
        /// The Hardcopy template DataSet.
        /// </summary>
        private static readonly DataSet _template = newTemplate();

        /// <summary>
        /// internal method used to retrieve the LocaleResourceManager instance.
        /// </summary>
        private static LocaleResourceManager getLrmInstance()
        {
            // Double-checked lazy init. The unlocked test avoids locking once the instance exists,
            // and the test repeated inside the lock stops two threads from each binding a manager.
            if (lrm[0] == null)//we have no instance
            {
                // The array itself is the lock object, so the lock is held on a shared static that
                // does not change.
                lock (lrm)//only one thread can access this instance, ensuring that we have only one static instances
                {
                    if (lrm[0] == null)//check that no other thread set it
                    {
                        lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }
            }
            return lrm[0];
        }
        #region Constructors

        /// <summary>
        /// Uses the first job and sheet options from the shared template. getDataSetAt is expected
        /// to give a DataSet usable on its own.
        /// </summary>
        public HardcopyPrintJobModel() :
            this(null, null, _template.getDataSetAt(Job.Model.jobOptions, 0, null),
                _template.getDataSetAt(Job.Model.sheetOptions, 0, null))
        {
        }

        public HardcopyPrintJobModel(DataSet jobOptions, DataSet sheetOptions) : 
            this (null,null, jobOptions, sheetOptions)
        {
        }

        public HardcopyPrintJobModel(ImagingContext imaging, HardcopyConnection hardcopy) :
            this(imaging, hardcopy, _template.getDataSetAt(Job.Model.jobOptions, 0, null),
                _template.getDataSetAt(Job.Model.sheetOptions, 0, null))
        {
        }

        /// <summary>
        /// A null context or connection falls back to broker lookups, so every constructor chain
        /// ends with both fields set.
        /// </summary>
        public HardcopyPrintJobModel(ImagingContext imaging, HardcopyConnection hardcopy, DataSet jobOptions, DataSet sheetOptions)
            : base(jobOptions, sheetOptions)
        {
            if (imaging == null)
            {
                // This lookup must happen first, because the connection fallback below reads from
                // the imaging context.
                imaging = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
            }
            if (hardcopy == null)
            {
                // This is the same default moniker HardcopyPrintJob uses when it is given no
                // connection.
                hardcopy = (HardcopyConnection)imaging.get("#Toolkit.Hardcopy");
            }

            this.imaging = imaging;
            this.hardcopy = hardcopy;
        }


        #endregion Constructors

        //---------------------------------------------------------------------
        //####Gets and sets######
        // <p>description: Get and set methods for each property
        //---------------------------------------------------------------------
        public virtual string getGamma()
        {
            // Gamma is a per-sheet string. An empty string means it is not set.
            return ConfigHelper.getString(sheetOptions, STRING_SYMBOL, "#" + ("Gamma"), "");
        }

        //--------------------------------------------------------------------
        //! Sets the value of the gamma property.
        // @param gamma Brightness correction value
        //--------------------------------------------------------------------
        public virtual void setGamma(string gamma)
        {
            // Unlike medium type and size, null is passed through here and is not replaced by an
            // empty string.
            ConfigHelper.setProperty(sheetOptions, STRING_SYMBOL, "#" + ("Gamma"), gamma);
        }

        public virtual string getCrossOver()
        {
            return ConfigHelper.getString(sheetOptions, STRING_SYMBOL, "#" + ("CrossOver"), "");
        }

        //--------------------------------------------------------------------
        //! Sets the value of the gamma crossover property.
        // @param crossover the gamma crossover value
        //--------------------------------------------------------------------
        public virtual void setCrossOver(string crossover)
        {
            ConfigHelper.setProperty(sheetOptions, STRING_SYMBOL, "#" + ("CrossOver"), crossover);
        }

        //--------------------------------------------------------------------
        //! Returns whether or not to use gamma correction.
        // @return true if gamma correction should be used, false otherwise
        //--------------------------------------------------------------------
        public virtual bool getUseGammaCorrection()
        {
            // Stored as an integer: any non-zero value means on, and a missing value reads as off
            // (0).
            return ConfigHelper.getInt(sheetOptions, INTEGER_SYMBOL, "#" + ("UseGammaCorrection"), 0) != 0;
        }

        //--------------------------------------------------------------------
        //! Sets whether or not to use gamma correction.
        // @param use use gamma correction when true, don't when false
        //--------------------------------------------------------------------
        public virtual void setUseGammaCorrection(bool use)
        {
            DataSet ds = sheetOptions;
            int t = INTEGER_SYMBOL;
            string n = "#" + ("UseGammaCorrection");
            // ConfigHelper takes integer values as an array; a one-element array stores a single
            // value, 1 for true and 0 for false.
            int[] i = new int[1];
            { i[0] = use ? 1 : 0; }
            ConfigHelper.setProperty(ds, t, n, i);
        }

        //--------------------------------------------------------------------
        //! Returns the prefix used to access all files in this job
        // @return the path prefix
        //--------------------------------------------------------------------
        public virtual string getFilePrefix()
        {
            // The prefix is a job-level setting shared by all sheets, unlike the per-sheet file
            // name.
            return ConfigHelper.getString(jobOptions, STRING_SYMBOL, "#" + ("FilePathPrefix"), "");
        }

        //--------------------------------------------------------------------
        //! Sets the prefix to be used to help access all files in this job.
        // @param prefix a directory name where files for this job are stored
        //--------------------------------------------------------------------
        public virtual void setFilePrefix(string prefix)
        {
            ConfigHelper.setProperty(jobOptions, STRING_SYMBOL, "#" + ("FilePathPrefix"), prefix);
        }

        //--------------------------------------------------------------------
        //! Returns the medium type requested for the medium used with this job.
        // @return the medium type for the job, the empty string if not set.
        //--------------------------------------------------------------------
        public virtual string getMediumType()
        {
            return ConfigHelper.getString(jobOptions, STRING_SYMBOL, "#" + ("MediumType"), "");
        }

        //--------------------------------------------------------------------
        //! Sets the name of the medium type to be requested for this job.
        // @param type the medium type to use
        //--------------------------------------------------------------------
        public virtual void setMediumType(string type)
        {
            // Null is stored as an empty string, so getMediumType never has to tell a missing
            // value from an empty one.
            ConfigHelper.setProperty(jobOptions, STRING_SYMBOL, "#" + ("MediumType"), type != null ? type : "");
        }

        //--------------------------------------------------------------------
        //! Returns the medium size requested for the medium used with this job.
        // @return the medium size for the job, the empty string if not set.
        //--------------------------------------------------------------------
        public virtual string getMediumSize()
        {
            return ConfigHelper.getString(jobOptions, STRING_SYMBOL, "#" + ("MediumSize"), "");
        }

        //--------------------------------------------------------------------
        //! Sets the medium size to be requested for this job.
        // @param size one of the supported medium sizes for this device
        //--------------------------------------------------------------------
        public virtual void setMediumSize(string size)
        {
            // Null is stored as an empty string, the same as for the medium type.
            ConfigHelper.setProperty(jobOptions, STRING_SYMBOL, "#" + ("MediumSize"), size != null ? size : "");
        }

        //--------------------------------------------------------------------
        //! Returns the number of copies of each printed sheet requested for this job.
        // @return the number of copies for each sheet in the job, 1 by default.
        //--------------------------------------------------------------------
        public virtual int getCopies()
        {
            // A missing value reads as 1 copy.
            return ConfigHelper.getInt(jobOptions, INTEGER_SYMBOL, "#" + ("Copies"), 1);
        }

        //--------------------------------------------------------------------
        //! Sets the number of copies of each printed page for this job.
        // @param copies the number of copies to use
        //--------------------------------------------------------------------
        public virtual void setCopies(int copies)
        {
            DataSet ds = jobOptions;
            int t = INTEGER_SYMBOL;
            string n = "#" + ("Copies");
            // A single copy count is wrapped in a one-element array, the form integer properties
            // take here.
            int[] i = new int[1];
            { i[0] = copies; }
            ConfigHelper.setProperty(ds, t, n, i);
        }

        //--------------------------------------------------------------------
        //! Returns the name of the destination file if printing to a file.
        // @return a file name, or the empty string if not printing to a file
        //--------------------------------------------------------------------
        public virtual string getFile()
        {
            // Per-sheet; an empty string means the sheet is not printed to a file.
            return ConfigHelper.getString(sheetOptions, STRING_SYMBOL, "#" + ("File"), "");
        }

        //--------------------------------------------------------------------
        //! Sets the name of the destination file for the job.
        // @param file null for source, or the path to the file; may start with <filePath>
        //--------------------------------------------------------------------
        public virtual void setFile(string file)
        {
            ConfigHelper.setProperty(sheetOptions, STRING_SYMBOL, "#" + ("File"), file);
        }

        //--------------------------------------------------------------------
        //! Returns the toolkit moniker of the Hardcopy connection for the job.
        // @return a three-part moniker
        //--------------------------------------------------------------------
        public virtual string getHardcopyMoniker()
        {
            return ConfigHelper.getString(jobOptions, STRING_SYMBOL, "#" + ("HardcopyMoniker"), "");
        }

        //--------------------------------------------------------------------
        //! Sets the HardcopyConnection (three-part moniker) to use printing the job.
        // @param moniker a toolkit moniker of a HardcopyConnection object
        //--------------------------------------------------------------------
        public virtual void setHardcopyMoniker(string moniker)
        {
            // Read back by getHardcopyMoniker; openJob sets it from the print job's moniker.
            ConfigHelper.setProperty(jobOptions, STRING_SYMBOL, "#" + ("HardcopyMoniker"), moniker);
        }

        //--------------------------------------------------------------------
        //! Returns the print resolution of a sheet in the job.
        //@return the resolution, normal quality if unspecified
        //--------------------------------------------------------------------
        public virtual string getResolution()
        {
            // A missing value reads as "1", normal quality.
            string val = ConfigHelper.getString(sheetOptions, STRING_SYMBOL, "#" + ("Resolution"),
                HardcopyPrintJobModel.Property.Resolution.NORMAL_QUALITY);
            return val;
        }

        public virtual void setResolution(string res)
        {
            ConfigHelper.setProperty(sheetOptions, STRING_SYMBOL, "#" + ("Resolution"), res);
        }

        //--------------------------------------------------------------------
        //! Computes and returns the dimension ratio for a sheet in this job.
        // @return the ratio of x to y dimensions (width to height)
        //--------------------------------------------------------------------
        public virtual double getDimensionRatio()
        {
            // The printer's reported formats are looked up on each call; nothing is cached.
            PrinterSync printer = new PrinterSync(hardcopy, getPrinter());
            Printer.FormatReply.Format[] f = printer.getMediumFormats();
            double val;
            // With no format list the ratio falls back to 1.0, a square sheet.
            if (f == null)
            {
                val = 1.0;
            }
            else
            {
                // Only the first reported format's id is used, converted to a string.
                val = printer.getDimensionRatio(getMediumType(), getMediumSize(),
                        com.ms.vjsharp.lang.StringImpl.valueOf(f[0].id));
            }
            return val;
        }
        /** Returns the Hardcopy Connection associated with this print job. */
        public virtual HardcopyConnection getHardcopyConnection()
        {
            return this.hardcopy;
        }

        /** Returns the Hardcopy template DataSet. */
        [JavaFlags(25)]
        public static DataSet template()
        {
            // Callers get a copy, so changes to it never reach the shared template that the
            // constructors read from.
            return (DataSet)_template.copy();
        }
        //@} Gets and sets
    }

}
