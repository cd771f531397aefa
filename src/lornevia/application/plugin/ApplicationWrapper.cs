#region

using System;
using System.ComponentModel;

using java.io;
using java.lang;
using java.util;

using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

using Process = lornevia.c4.utilities.Process;
using StringUtil = lornevia.util.StringUtil;
using Platform = lornevia.util.Platform;

#endregion

/*
 * Process Notes
 * 
 * 1) *su:2*
 * 
 * Some products may display the "splash screen" or perform some type of initialization before displaying a dialog box.
 * Due to the fact Windows does not expose the dialog box possibly until the startup of the product, we use the argument 
 * passed to 'kill' the process of looking for the dialog. We have found products that still initialize when this delay 
 * is passed so be cautious when using and in addition this is also removed from the command line parameters so it
 * is not passed to the product.
 * 
 * 2) Retrieving valid Process Window Handles
 * 
 * Windows does not expose a window handle until the program has finished initializing, or many times past the initializing stage. 
 * We need to wait until the that happens or we will not be able to embed the window hooks. These are achieved by threads that monitor 
 * the Process until the MainWindowHandle is valid.
 * 
 * As a result of this, as soon as the program ends after this it will be too late to hook the window and send any close commands so 
 * we wait until we have obtained this and then close.
 * 
 */
namespace lornevia.application.plugin
{
    /// <summary>
    /// This class handles external application interface communication
    /// </summary>
    public abstract class ApplicationWrapper : ProductWrapperBase 
    {
        #region Process Handling
        /// <summary>
        /// Receives the end-of-process callback and routes it to applicationExited.
        /// </summary>
        private Process.Listener processEnded;

        [JavaFlags(4)]
        public Process process;
        #endregion
        
        #region arguments

        /// <summary>
        /// After we start the process we obtain it, but sometimes it needs time to pop the application window to the front
        /// </summary>
        [JavaFlags(4)]
        public int startupDelay;

        [JavaFlags(4)]
        public String cliPrefix;
        #endregion
        
        #region process termination defaults

        /// <summary>
        /// Zero means no main window handle is known yet. closeWrappedProduct treats zero as "defer
        /// the stop".
        /// </summary>
        [JavaFlags(4)]
        public Integer handle;

        // immediately close the application if requested before obtaining the handle
        [JavaFlags(4)]
        public bool stopPending;
        #endregion

        #region constructor
        public ApplicationWrapper() : this(null)
        {
        }
        public ApplicationWrapper(Object parent) : base(parent) 
        {
            processEnded  = new ProcessEndedListener(this);
            dataCriteria = new DataCriteriaBasic(); 
            process = null;
            startupDelay = 0;
            cliPrefix = "";
            handle = new Integer(0);
            stopPending = false;

            // Runs during construction, so startupDelay and cliPrefix are set before any subclass
            // code uses them.
            parseCLIArguments();
        }
        #endregion

        #region ProductCLIParsing
        /// <summary>
        /// Splits the product arguments on spaces. Tokens written as *name:value* are options for
        /// this wrapper and are left out of the product's command line; every other token is
        /// appended to cliPrefix. For example, "-a *su:2* b" gives startupDelay 2 and cliPrefix "-a
        /// b".
        /// </summary>
        [JavaFlags(4)]
        public virtual void parseCLIArguments() 
        {
            String cli = StringImpl.trim((String)this.getProductArguments().getState());
            if(!StringImpl.equals(cli, "")) 
            {
                String[] args = StringUtil.split(cli, " ");
                for(int f=0; f<args.Length; ++f) 
                {
                    String arg = StringImpl.trim(args[f]);

                    // The star test is made on the whole token, so a token containing several
                    // colons, such as "*a:b:c*", is silently dropped rather than passed on.
                    if(StringImpl.startsWith(arg, "*") && StringImpl.endsWith(arg, "*"))
                    {
                        String[] parts = StringUtil.split(arg, ":");
                        if(parts.Length == 2)
                        {
                            // Strips the leading star from the name and the trailing star from the
                            // value: "*su:2*" gives "su" and "2".
                            parts[0] = StringImpl.substring(parts[0], 1, StringImpl.length(parts[0]));
                            parts[1] = StringImpl.substring(parts[1], 0, StringImpl.length(parts[1])-1);

                            if(StringImpl.equalsIgnoreCase(parts[0], "su"))
                            {
                                // parseInt throws on a value that is not a number, and that
                                // exception propagates out of the constructor.
                                this.startupDelay = java.lang.Integer.parseInt(parts[1]);
                            }
                            else
                            {
                                logger.warning("Unknown C4 argument ["+parts[0]+"].");
                            }
                        }
                    }
                    else
                    {
                        cliPrefix += arg + " ";
                    }
                }

                cliPrefix = StringImpl.trim(cliPrefix);
            }
        }
        #endregion

        #region Threads & CLI

        /// <summary>
        /// A zero handle means the window is not ready yet; this run only logs a warning and does
        /// not retry.
        /// </summary>
        [JavaFlags(4)]
        public virtual void retrieveHandle()
        {
            this.handle = process.getMainWindowHandle();
            if(this.handle.longValue() != 0)
            {
                logger.debug(Result.resolveAsString(this.getProductIdentifier())+": obtained window handle.");

                // A close requested earlier is carried out now that a handle exists, instead of
                // attaching to the window.
                if(stopPending == true)
                {
                    logger.debug(Result.resolveAsString(this.getProductIdentifier())+": stop was pending so stopping again.");

                    this.stopPending = false;
                    closeWrappedProduct();
                }
                else
                {
                    setWrappedProductWindowHandle(this.handle.longValue());
                }
            }
            else
            {
                logger.warning(Result.resolveAsString(this.getProductIdentifier())+": could not obtain window handle.");
            }
        }

        #endregion

        /// <summary>
        /// Discover what the directory is that the application should be launched in
        /// </summary>
        [JavaFlags(4)]
        public virtual String getDirectory()
        {
            String directory = "";
            directory = StringImpl.trim((String)this.getProductContainer().getState());
            
            if(!StringImpl.endsWith(StringImpl.toLowerCase(directory), Process.getExecutableExtension()))
                directory = directory + Process.getExecutableExtension();

            File file = new File(directory);
            String parent = Platform.getParent(file);

            if(file != null && parent == null)
            {
                directory = null;
            }
            else
            {
                directory = parent;
            }
            

            if(directory == null || StringImpl.equals(directory, ""))
                directory = StringImpl.trim((String)this.getProductLocation().getState());

            return directory;
        }

        /// <summary>
        /// The file name of the application: the product container's name, with the executable
        /// extension added when it lacks it.
        /// </summary>
        [JavaFlags(4)]
        public virtual String getExecutable()
        {
            String executable = StringImpl.trim((String)this.getProductContainer().getState());

            if(!StringImpl.endsWith(StringImpl.toLowerCase(executable), Process.getExecutableExtension()))
                executable = executable + Process.getExecutableExtension();

            return new File(executable).getName();
        }

        /// <summary>
        /// Quotes each name and separates them with spaces, for example "a.dcm" "b.dcm". An empty
        /// list gives "".
        /// </summary>
        [JavaFlags(4)]
        public virtual String getP10List()
        {
            String file_names = "";
            String[] names = getP10s();
            for(int f=0; f<names.Length; f++)
            {
                file_names += "\"";
                file_names += names[f];
                file_names += "\" ";
            }

            return StringImpl.trim(file_names);
        }

        /// <summary>
        /// Collects the backing file name of each data set's pixel bulk, trying a second tag when
        /// the first is absent. Only bulks that are file-backed (mapped or deferred) and have a
        /// non-blank name are included.
        /// </summary>
        [JavaFlags(4)]
        public virtual String[] getP10s()
        {
            List resultList = new ArrayList(activeData.content().size());

            Iterator iter = activeData.content().iterator();
            while(iter.hasNext())
            {
                DataSet file_image = (DataSet)iter.next(); 
                Bulk pixel_file = (Bulk)file_image.getBulkAt(lornevia.data.dicom.Dicom.pixelData, 0, null);
                if(pixel_file == null) pixel_file = (Bulk)file_image.getBulkAt(lornevia.data.dicom.Dicom.framePixelData, 0, null);
                if(pixel_file != null)
                {
                    String fileName = null;
                    
                    if(Class.FromType(typeof(BulkMapping)).isInstance(pixel_file))
                    {
                        fileName = ((BulkMapping)pixel_file).getFileName();
                    }
                    else 
                        if(Class.FromType(typeof(DeferredBulk)).isInstance(pixel_file))
                    {
                        fileName = ((DeferredBulk)pixel_file).getFileName();
                    }

                    if(fileName != null && !StringImpl.equals(StringImpl.trim(fileName), ""))
                        resultList.add(fileName);                    
                }
            }

            return (String[])resultList.toArray(ProductBasePlatform.EMPTY_STRING_LIST);
        }

        /// <summary>
        /// Resets the state to "no process, no handle", so a later close does nothing until a new
        /// process is set.
        /// </summary>
        [JavaFlags(4)]
        public virtual void cleanup()
        {            
            this.handle = new Integer(0);
            this.process = null;
            setWrappedProductWindowHandle(0);
        }

        /// <summary>
        /// Called when the application exits, normally or otherwise
        /// </summary>
        /// <param name="process"></param>
        [JavaFlags(4)]
        public virtual void applicationExited(Process process)
        {
            // Only clears the field when the ended process is the current one, so an older process
            // ending does not detach a newer one.
            if(process == this.process)
                this.process = null;


            process.stop();
        }

        [JavaFlags(4)]
        public override bool isWrappedProductInstalled()
        {
            File file = new File(getDirectory(), getExecutable());
            return file.exists();
        }

        /// <summary>
        /// Does nothing when there is no process. Before the handle is known, the stop is deferred
        /// through stopPending, because once the program exits the window can no longer be reached.
        /// </summary>
        [JavaFlags(4)]
        public override void closeWrappedProduct()
        {
            if(this.process != null)
            {
                if(handle.longValue() != 0)
                {
                    logger.debug(Result.resolveAsString(this.getProductIdentifier())+": stopping process.");
                    process.stop();
                    cleanup();
                }
                else
                {
                    logger.debug(Result.resolveAsString(this.getProductIdentifier())+": close called before handle obtained, deferring.");
                    stopPending = true;
                }
            }
        }
    
        [JavaInterfaces("1;lornevia/c4/utilities/Process+Listener;")]
        [InnerAttribute()]
        [JavaFlags(32)]
        public class ProcessEndedListener : Process.Listener 
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(0x8002)]
            private ApplicationWrapper owner;

            public virtual void processEnded(Process process)
            {
                this.owner.applicationExited(process);
            }

            public ProcessEndedListener(ApplicationWrapper wrapper)
            {
                owner = wrapper;
                // Calling getClass on null throws at once, so a null wrapper fails at construction
                // rather than later when the callback runs.
                if (wrapper == null)
                {
                    ObjectImpl.getClass(wrapper);
                }
            }
        }

        [InnerAttribute()]
        [JavaInterfaces("1;java/lang/Runnable;")]
        [JavaFlags(32)]
        public class WindowHandleRetriever : Runnable 
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(0x8002)]
            private ApplicationWrapper owner;

            /// <summary>
            /// Runs retrieveHandle once on the thread that executes it; it does no waiting or
            /// retrying of its own.
            /// </summary>
            public virtual void run()
            {
                this.owner.retrieveHandle();
            }

            public WindowHandleRetriever(ApplicationWrapper wrapper)
            {
                owner = wrapper;
                if (wrapper == null)
                {
                    ObjectImpl.getClass(wrapper);
                }
            }
        }
    }
}
