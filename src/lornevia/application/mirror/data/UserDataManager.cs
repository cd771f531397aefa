using System;
using lornevia.application.c4.services.output;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.c4;
using lornevia.c4.services;
using lornevia.c4.utilities;
using lornevia.toolkit;
using Postmaster = lornevia.toolkit.Postmaster;
namespace lornevia.application.mirror.data
{


  /// <summary>
  /// Provides odb file import export functionality for depersonalized data
  /// for a particular user.
  /// The current data model provides for users existing in isolation sharing
  /// a single database and stored data.
  /// A second level of isolation is introduced by permitting users to store stored data
  /// in subdirectories of their own name.
  /// a) The current user can see only his data names.
  /// b) Data exported in the current user's name is not visible by any other user.
  /// c) An administrator can see the data names of all users.
  /// d) An administrator working on behalf a user can access the user's names and exported to the user's name.
  /// IMPORTANT: The object binding this class to the Mirror citizen in the Mirror construct
  /// must be "#UserDataManager" with scope "desktop".
  /// </summary>
  public partial class UserDataManager
  {

    private lornevia.application.core.interfaces.Logger logger;
    private readonly CompletedResult voidResult;
    // the Data In service
    private DataInService input;
    // the Data Out service
    private DataOutService output;
    // System-wide communications postmaster (registry)
    private Postmaster postmaster;

    // the outstanding input requests
    private java.util.List pendingInputs;

    // the outstanding output requests
    private java.util.List pendingOutputs;

    /// <summary> Initializes the UserDataManager manager.</summary>
    /// <param name="input">
    /// </param>
    /// <param name="output">
    /// </param>
    public UserDataManager(DataInService input, DataOutService output)
    {
      pendingInputs = new java.util.ArrayList();
      pendingOutputs = new java.util.ArrayList();

      this.input = input;
      this.output = output;
      
      // The instance is created first so the nested listeners can return this one result on every
      // callback.
      logger = Log.getLogger(this);
      postmaster = (Postmaster)ContextBroker.bindToObject("#Postmaster");

      // single instance AsyncResult that always completes
      voidResult = new CompletedResult(this, null);
    }

    /// <summary>
    /// Returns the identifier path to use when storing/loading information from volatile storage
    /// </summary>
    /// <param name="user">User the information is associated with.  If null, then information will be stored in
    /// the workstation rather than a user directory.</param>
    /// <param name="key">Name for the stored information.</param>
    /// <returns></returns>
    private string[] getIdentifier(string user, String key)
    {
        string[] identifier;
        // An empty or blank user name is treated like null and uses the workstation path, not a
        // user directory.
        if (user == null || user.Trim().Length == 0)
        {
            identifier = new string[] { "i-response", key };
        }
        else
        {
            identifier = new string[] { "users", user, key };
        }

        return identifier;
    }

    /// <summary>
    /// Calculates the fully qualified paths to files in the specified directory.
    /// </summary>
    /// <param name="directory"></param>
    /// <returns></returns>
    private string[] getDirectoryFiles(string directory)
    {
        java.io.File defaultDir = new java.io.File(directory);
        // listFiles returns null for a path that is missing or is not a directory, so the Length
        // read below would throw.
        java.io.File[] dirFiles = defaultDir.listFiles();

        string[] retVal = new string[dirFiles.Length];

        //Store the absolute paths to the files
        for (int i = 0; i < dirFiles.Length; i++)
        {
            retVal[i] = dirFiles[i].getAbsolutePath();
        }

        return retVal;
    }

    /// <summary>
    /// Implementation of storage of a single stored data to a candidate data store.
    /// </summary>
    private class OutputRequest : AsyncResultBase
    {
        public AsyncResult result;

        public readonly string user;
        public readonly string key;
        public string[] files = null;
        public string directory = null;

        private ExportStatus.Status status = ExportStatus.Status.unknown;

        /// <summary>Status listener for the export service.  We need to track this so that we
        /// know when the export has actually finished.
        /// </summary>
        private OutputService.OutputStatus.Listener listener;

        public OutputRequest(UserDataManager enclosingInstance, string user, string key, string[] files)
        {
            InitBlock(enclosingInstance);
            this.user = user;
            this.key = key;
            this.files = files;
        }

        public OutputRequest(UserDataManager enclosingInstance, string user, string key, string directory)
        {
            InitBlock(enclosingInstance);
            this.user = user;
            this.key = key;
            this.directory = directory;
      
            // The file list is a snapshot taken when the request is made; files added later are
            // not sent.
            files = enclosingInstance.getDirectoryFiles(directory);
        }

        /// <summary>
        /// Equality uses only user and key, so two requests for one name count as duplicates
        /// whatever their files are.
        /// </summary>
        override public bool Equals(System.Object o)
        {
            if (!(o is OutputRequest))
            {
                return false;
            }
            OutputRequest that = (OutputRequest)o;
            if (!user.Equals(that.user))
            {
                return false;
            }
            if (!key.Equals(that.key))
            {
                return false;
            }
            return true;
        }

        override public int GetHashCode()
        {
            int result = 17;
            // 17/37 hash over the same fields Equals compares, keeping equal requests hashed
            // alike; a null user or key throws.
            result = 37 * result + user.GetHashCode();
            result = 37 * result + key.GetHashCode();
            return result;
        }

        override public bool isComplete()
        {
            // Throws if result is still unset when this is called.
            return result.isComplete();
        }

        override public System.Object getIdentity()
        {
            // Identity is the owning manager, so all requests from one manager share it.
            return enclosingInstance;
        }

        override public System.Object getState()
        {
            return status;
        }

        public class Listener : OutputService.OutputStatus.Listener
        {
            public Listener(OutputRequest enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }

            public virtual lornevia.c4.AsyncResult progress(OutputService.OutputStatus outputStatus, int[] progress)
            {
                return enclosingInstance.enclosingInstance.voidResult;
            }

            public virtual lornevia.c4.AsyncResult status(OutputService.OutputStatus outputStatus, System.String status)
            {
                if (ExportStatus.Status.succeeded.ToString().Equals(status))
                {
                    enclosingInstance.enclosingInstance.logger.info("store succeeded for user=" + enclosingInstance.user + ", key=" + enclosingInstance.key);
                    // This removes the request from the pending list.
                    enclosingInstance.enclosingInstance.pendingOutputs.remove(enclosingInstance);
                    enclosingInstance.status = ExportStatus.Status.succeeded;
                }
                else if (ExportStatus.Status.failed.ToString().Equals(status))
                {
                    enclosingInstance.enclosingInstance.logger.error("store failed for user=" + enclosingInstance.user + ", key=" + enclosingInstance.key);
                    enclosingInstance.enclosingInstance.pendingOutputs.remove(enclosingInstance);
                    enclosingInstance.status = ExportStatus.Status.failed;
                }
                else if (ExportStatus.Status.cancelled.ToString().Equals(status))
                {
                    enclosingInstance.enclosingInstance.logger.info("store cancelled for user=" + enclosingInstance.user + ", key=" + enclosingInstance.key);
                    enclosingInstance.enclosingInstance.pendingOutputs.remove(enclosingInstance);
                    enclosingInstance.status = ExportStatus.Status.cancelled;
                }
                else if (ExportStatus.Status.inprocess.ToString().Equals(status))
                {
                    // Do nothing for in process or unknown.
                }
                else if (ExportStatus.Status.unknown.ToString().Equals(status))
                {
                    // Do nothing for in process or unknown.
                }

                // Every callback returns the shared, already completed result, so the service
                // never waits on this listener.
                return enclosingInstance.enclosingInstance.voidResult;
            }
            private void InitBlock(OutputRequest enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private OutputRequest enclosingInstance;
            public OutputRequest Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }

            }
        }
        private void InitBlock(UserDataManager enclosingInstance)
        {
            this.enclosingInstance = enclosingInstance;
            // The listener is built here, after the enclosing instance is set, so it can reach the
            // manager through it.
            listener = new Listener(this);
        }
        private UserDataManager enclosingInstance;
        public UserDataManager Enclosing_Instance
        {
            get
            {
                return enclosingInstance;
            }

        }
    }

    /// <summary>
    /// Implementation of search for a single stored data and retrieval from a candidate data store.
    /// </summary>
    private partial class InputRequest : AsyncResultBase
    {
        public AsyncResult result;

        public readonly string user;
        public readonly string key;
        public string directory;

        private bool failed = false;
        private bool resolved = false;

        private java.util.List importedFiles = null;
        private ImportStatus.Status status = ImportStatus.Status.unknown;

        /// <summary>Status listener for the import service.  We need to track this so that we
        /// know when the import has actually finished.
        /// </summary>
        private InputService.InputStatus.Listener listener;

        public partial class Listener : InputService.InputStatus.Listener
        {
            public Listener(InputRequest enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }

            public virtual lornevia.c4.AsyncResult progress(InputService.InputStatus inputStatus, int[] progress)
            {
                return enclosingInstance.enclosingInstance.voidResult;
            }
            private void InitBlock(InputRequest enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private InputRequest enclosingInstance;
            public InputRequest Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }

            }
        }

        /// <summary>
        /// Job to resolve this asynchronous file/status pair.  Used because we don't have
        /// a true asynchronous file transfer implementation, and we would block if conducted synchronously here.
        /// </summary>
        private java.lang.Runnable resolver;

        public InputRequest(UserDataManager enclosingInstance, string user, string key, string directory)
        {
            InitBlock(enclosingInstance);
            this.user = user;
            this.key = key;
            this.directory = directory;
        }

        /// <summary>
        /// Same key rule as OutputRequest: user and key only, so a second load of one name matches
        /// the first.
        /// </summary>
        override public bool Equals(System.Object o)
        {
            if (!(o is InputRequest))
            {
                return false;
            }
            InputRequest that = (InputRequest)o;
            if (!user.Equals(that.user))
            {
                return false;
            }
            if (!key.Equals(that.key))
            {
                return false;
            }
            return true;
        }

        override public int GetHashCode()
        {
            int result = 17;
            result = 37 * result + user.GetHashCode();
            result = 37 * result + key.GetHashCode();
            return result;
        }

        override public System.Object getIdentity()
        {
            return enclosingInstance;
        }

        override public System.Object getState()
        {
            return status;
        }

        private void done()
        {
            // Clears the file list and drops from pending before complete, so anything woken by
            // completion sees no pending entry.
            importedFiles = null;
            enclosingInstance.pendingInputs.remove(this);
            complete();
        }
        private void InitBlock(UserDataManager enclosingInstance)
        {
            this.enclosingInstance = enclosingInstance;
            listener = new Listener(this);
            // The resolver wraps resolve() as a Runnable so it can run on another thread, not
            // block the caller.
            resolver = new ResolveRunnable(this);
        }
        private UserDataManager enclosingInstance;

		public class ResolveRunnable : java.lang.Runnable
        {
            public virtual void  run()
            {
                request.resolve();
            }

            public ResolveRunnable(InputRequest request)
            {
                InitBlock(request);
            }
            private void InitBlock(InputRequest enclosingInstance)
            {
                this.request = enclosingInstance;
            }
            private InputRequest request;
            public InputRequest Enclosing_Instance
            {
                get
                {
                    return request;
                }

            }
        }
    }
  }
}
