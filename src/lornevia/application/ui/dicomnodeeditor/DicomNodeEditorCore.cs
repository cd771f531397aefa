using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.services.iap;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using System.Diagnostics;
using Class = java.lang.Class;

namespace lornevia.application.ui.dicomnodeeditor
{
	
	/// <summary> Actor implementation of <code>DicomNodeEditor</code>, for use in core Actor configurations.
	/// 
	/// </summary>
	public partial class DicomNodeEditorCore : PortalImpl, Actor
		{
		/// <summary> Constant that specifies a port to which a <code>DataSet</code> may be wired.
		/// 
		/// </summary>
		public const System.String MODEL = "#ModelPort";
		
		/// <summary> Descriptors for the ports defined by this Actor.
		/// 
		/// </summary>
		private static readonly Port.Definition[] PORTS = new Port.Definition[]{new Port.Definition(MODEL, true, 1, new Class[]{Class.FromType(typeof(DataSet))})};
		
		/// <summary> Listener for the model port.
		/// 
		/// </summary>
		private Portal.Listener modelPortSink;
		
		/// <summary> The DataSet that this Actor operates on.
		/// 
		/// </summary>
		private readonly DataSentry sentry;
		
		/// <summary>key value to set in configuration file for finding storage services</summary>
		private const System.String STORAGESERVICES_PREFERENCE = "StoreSCUFile";
		
		/// <summary>key to set storage services file value
		/// </summary>
		public const System.String DCMSERVICES_PREFERENCE = "DcmServicesFile";
		
		/// <summary>default DICOM services file
		/// </summary>
		public const System.String DCMSERVICES_DEFAULT = "urn:lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCore/resources/lornevia." + "application.dcmservices.xml";
		
		/// <summary>the dicom node editor ui that uses this core </summary>
		new private DicomNodeEditorUI ui;
		
		/// <summary>The archive client </summary>
		private System.String archive;
		
		/// <summary>the local AE title
		/// </summary>
		private System.String localAETitle;
		
		/// <summary>the local file system location of DcConfig directory
		/// (typically toolkit-y\data\config)
		/// </summary>
		private System.String configPath;
		
		/// <summary>For modifying the title of a node </summary>
		private java.util.List titles;
		
		/// <summary>For modifying the alias of a node </summary>
		private java.util.Map aliases;
		
		/// <summary>For modifying the description of a node </summary>
		private java.util.Map descriptions;
		
		/// <summary>For modifying the port of a node </summary>
		private java.util.Map ports;
		
		/// <summary>For modifying the host of a node </summary>
		private java.util.Map hosts;
		
		/// <summary>For modifying the level of a node </summary>
		private java.util.Map levels;
		
		/// <summary>Has anything been modified? </summary>
		private bool modified;
		
		/// <summary>To block shutdown manager </summary>
		private ShutdownManager.Blocker shutdownBlocker = null;
		
		// common logger object
		private readonly lornevia.application.core.interfaces.Logger logger;
		
		// localized messages
		new private static LocaleResourceManager[] lrm = new LocaleResourceManager[]{null};
		new private static Class klass = Class.FromType(typeof(lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCore));
		new private static System.String fileBase = "LocaleResources";
		
		/// <summary>Character sequence that splits lines</summary>
		private const System.String NEWLINE = "\r\n";
		
		/// <summary>Character sequence that splits tokens</summary>
		private const System.String SPACE = " ";
		
		/// <summary>Character sequence that indicates a comment</summary>
		private const System.String COMMENTLINE = "!        A configuration for ";
		
		/// <summary>Character sequence that indicates a comment</summary>
		private const System.String COMMENTCHAR = "!";
		
		// ENTRIES IN DICOM FILES ...
		private const System.String TITLES = "Titles:";
		private const System.String AETITLE = "AETitle:";
		
		private const System.String CONFIGFILE = "DCconfig";
		private const System.String CONFIGBASEFILE = "DCconfig_base";
		private const System.String CONFIGFILETEMP = "DCconfigTemp";
		private const System.String SENDALLFILE = "SendAll";
		
		private const System.String ALIAS = ".Alias:";
		private const System.String DESCRIPTION = ".Description:";
		private const System.String PORT = ".Port:";
		private const System.String HOST = ".Host:";
		private const System.String LEVEL = ".Level:";
		
		// handler invoked when dc server has restarted
		private System.Object completedHandler = null;
		
		/// <summary>Constructor. </summary>
		public DicomNodeEditorCore(DicomNodeEditorUI ui):base(ui, PORTS)
			{
			// The sink is created before the port listener is added at the end of the constructor,
			// so every connect event finds the sentry already built.
			modelPortSink = new ModelPortSink(this);
			// The qualifier accepts every DataSet, so the sentry follows whatever model is wired
			// to the port.
			sentry = new DataDomainSentry(new ModelQualifier(this));
			// Fields are reset to defaults first and then assigned from the constructor arguments
			// and preferences below.
			this.ui = null;
			archive = null;
			localAETitle = null;
			
			// create collections
			configPath = null;
			titles = new java.util.ArrayList();
			aliases = new java.util.HashMap();
			descriptions = new java.util.HashMap();
			ports = new java.util.HashMap();
			hosts = new java.util.HashMap();
			levels = new java.util.HashMap();
			modified = false;
			
			shutdownBlocker = null;
			completedHandler = null;
			logger = Log.getLogger(this);
			
			this.ui = ui;
			// Archive starts as the empty string, not null.
			archive = "";
			// The blocker is built once here so that addShutdownBlocker and removeShutdownBlocker
			// pass the same instance to the shutdown manager.
			shutdownBlocker = new ShutdownBlocker(this);
			configPath = Preference.getString(Class.FromType(typeof(IAPMgr)), "DcConfigPath", "data/config");
			configPath = Locator.getAbsolutePath(configPath);
			
			// A path still in "urn:" form points into packaged resources rather than a writable
			// folder, so this only warns and construction goes on.
			if (configPath.StartsWith("urn:"))
				{
				logger.warning("Cannot save changes to DICOM nodes, [" + configPath + "] is not writable.");
				}
			
			port(MODEL).addListener(modelPortSink);
			}

		private static LocaleResourceManager getLrmInstance()
			{
			// Double-checked lazy lookup: the outer test skips the lock once the manager is bound,
			// and the inner test stops two threads from both binding it.
			if (lrm[0] == null)
				{
				lock (lrm.SyncRoot)
					{
					if (lrm[0] == null)
						{
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
						}
					}
				}
			return lrm[0];
			}

		private static System.String getStringResource(System.String key)
			{
			return getLrmInstance().getStringResource(klass, fileBase, key);
			}
		
		/// <summary> Returns node titles found in the dicom.ini. </summary>
		public virtual java.util.List getTitles()
			{
			// The live collection is returned, not a copy, so edits made by the caller change the
			// in-memory node set directly.
			return titles;
			}
		
		/// <summary> Returns node aliases found in the dicom.ini. </summary>
		public virtual java.util.Map getAliases()
			{
			return aliases;
			}
		
		/// <summary> Returns node ports found in the dicom.ini. </summary>
		public virtual java.util.Map getPorts()
			{
			return ports;
			}
		
		/// <summary> Returns node hosts found in the dicom.ini. </summary>
		public virtual java.util.Map getHosts()
			{
			return hosts;
			}
		
		/// <summary> Returns node levels found in the dicom.ini. </summary>
		public virtual java.util.Map getLevels()
			{
			return levels;
			}
		
		/// <summary> Returns node descriptions found in the dicom.ini. </summary>
		public virtual java.util.Map getDescriptions()
			{
			return descriptions;
			}
		
		/// <summary> Removes a node from memory next time the dicom.ini file is saved.  This
		/// method will have no effect on the file until the nodes are saved at
		/// which time the node will not exist in the saved file.
		/// </summary>
		/// <param name="title">The nodes title </param>
		public virtual void removeNode(System.String title)
			{
			// Clearing the archive title when its node is removed keeps the archive from pointing
			// at a node that no longer exists.
			if (archive != null && archive.Equals(title))
				archive = "";
			
			
			// Every per-node map is keyed by title, so the node must be removed from all six
			// collections to leave no stray fields at save time.
			titles.remove(title);
			hosts.remove(title);
			ports.remove(title);
			aliases.remove(title);
			descriptions.remove(title);
			levels.remove(title);
			}
		
		private ShutdownManager getShutdownManager()
			{
			ShutdownManager sm = null;
			if (ContextBroker.isBound("@Application.ShutdownManager"))
				{
				sm = (ShutdownManager) ContextBroker.bindToObject("@Application.ShutdownManager");
				}
			return sm;
			}
		
		private void  addShutdownBlocker()
			{
			// The shutdown manager may not be bound in every context; when it is missing, saving
			// goes ahead without blocking shutdown.
			if (this.getShutdownManager() != null)
				this.getShutdownManager().addBlocker(shutdownBlocker);
			}
		
		private void  removeShutdownBlocker()
			{
			if (this.getShutdownManager() != null)
				this.getShutdownManager().removeBlocker(shutdownBlocker);
			}
		
		/// <summary> Saves the node information in memory to the dicom.ini file as well as
		/// updates all the files in the DcConfiguration directory
		/// (typically toolkit/data/config) where nodes are configured.
		/// </summary>
		public virtual void  saveNodes(System.String AETitle, System.Object completedHandler)
			{
			// Shutdown is blocked before the server is stopped and stays blocked until dcStopped
			// has rewritten the files, or until starting the stop script fails.
			this.addShutdownBlocker();
			
			localAETitle = AETitle;
			this.completedHandler = completedHandler;
			
			// The archive info is saved before the stop, while the handler and AE title just
			// stored are already in place for the asynchronous completion.
			this.saveArchiveInfo();
			// This returns as soon as the stop script starts; the configuration files are written
			// later in dcStopped, on the process Exited event.
			this.stopDcServer();
			}
		
		/// <summary>Stop the dcserver </summary>
		private void  stopDcServer()
			{
			Process dcStopProcess = new Process();
			
			System.String toolkitPath = System.IO.Path.GetFullPath(Platform.getToolkitPath(Class.FromType(GetType())));
			
			System.String port = Preference.getString(Class.FromType(typeof(IAPMgr)), "DcPort", "3456");
			int portNumber;
			// NumberStyles.None allows digits only, so a preference with a sign, spaces or other
			// text falls back to port 3456 instead of going onto the command line.
			if (!System.Int32.TryParse(port, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out portNumber))
				port = "3456";
			
			// The toolkit path is quoted so that a path with spaces reaches dcstop.bat as one
			// argument, for example "C:\Tool kit" 3456.
			System.String args = "\"" + toolkitPath + "\" " + port;
			
			try
				{
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				
				System.String dcStopPath = "dcstop.bat";
				processStartInfo.FileName = System.IO.Path.Combine(toolkitPath, dcStopPath);
				processStartInfo.WorkingDirectory = toolkitPath;
				processStartInfo.CreateNoWindow = true;
				// UseShellExecute must be false for a batch file to run with CreateNoWindow and
				// with the given working directory.
				processStartInfo.UseShellExecute = false;
				processStartInfo.Arguments = args;
				
				dcStopProcess.StartInfo = processStartInfo;
				// Without EnableRaisingEvents the Exited event never fires, and dcStopped would
				// never save the files.
				dcStopProcess.EnableRaisingEvents = true;
				dcStopProcess.Exited += new System.EventHandler(dcStopped);
				
				dcStopProcess.Start();
				}
			catch (System.Exception e)
				{
				// If the stop script cannot start, dcStopped will never run, so the blocker is
				// released here to keep shutdown from staying blocked.
				this.removeShutdownBlocker();
				logger.error(e.Message);
				}
			}
		
		/// <summary>Called when the dcs process exits, saves file </summary>
		private void  dcStopped(System.Object sender, System.EventArgs arg)
			{
			Process dcStopProcess = (Process) sender;
			// The Process object is released before the files are rewritten; only its exit
			// mattered.
			dcStopProcess.Close();
			
			// The files are modified only after the server has exited, so that it does not hold or
			// re-read them mid-write.
			this.modifyDcConfigBase();
			this.modifyDcConfig();
			this.modifySendAllScript();
			this.modifyDcmServices();
			this.modifyC4DicomOutModel();
			
			// An installed service is reconfigured through the setup batch, which receives the
			// completion handler; otherwise the server is restarted directly, without that
			// handler.
			if (IAPMgr.hasService(IAPMgr.getDcServiceName()))
				IAPMgr.executeSetupBatch("-configDcs", true, completedHandler);
			else
				IAPMgr.startDcS(true);
			
			// The blocker is released only after the restart has been requested, so shutdown
			// cannot interrupt between the file writes and the restart.
			this.removeShutdownBlocker();
			}
		
		private System.String combine(System.String[] tokens)
			{
			int len = tokens.Length;
			
			// The tokens are joined with single spaces, for example {"a","b","c"} gives "a b c";
			// an empty array gives "".
			System.String comb = "";
			for (int count = 0; count < len; count++)
				{
				if (count > 0)
					comb = comb + " ";
				comb = comb + tokens[count];
				}
			
			return comb;
			}
		
		/// <summary> Sets the title of the node to which the archive shall connect.  A null
		/// value (default value) will cause the archive transfer button to be
		/// disabled.
		/// </summary>
		public virtual void setArchive(System.String title)
			{
			this.archive = title;
			}
		
		/// <summary> Gets the title of the node to which the archive connects.
		/// A null value will be returned if no archive node is defined.
		/// </summary>
		public virtual System.String getArchive()
			{
			return archive;
			}
		
		/// <summary> Sets the title of the local AE title.</summary>
		public virtual void  setLocalAETitle(System.String title)
			{
			this.localAETitle = title;
			this.ui.setLocalAETitle(title);
			}
		
		/// <summary> Gets the title of local AE title.</summary>
		public virtual System.String getLocalAETitle()
			{
			return localAETitle;
			}
		
		/// <summary> Has the node setup been modified in anyway?</summary>
		public virtual bool get_Modified()
			{
			return modified;
			}
		
		/// <summary> Set the modified flag.</summary>
		public virtual void set_Modified(bool value)
			{
			modified = value;
			}
		
		/// <summary> Executes a verification (C-echo) on the node provided. The remote node
		/// is defined in the dicom.ini file, but not the local node so 2 parameters
		/// are required.
		/// </summary>
		/// <param name="localAE">the local AE title (AE)
		/// </param>
		/// <param name="remoteAE">the remote AE title (AE)
		/// </param>
		/// <param name="remoteAddress">the remote AE address (host:port)
		/// </param>
		/// <returns> returns a <code>java.lang.String</code> which is null if echo was a
		/// success or a <code>java.lang.String</code> describing the error with
		/// echo performed
		/// </returns>
		public static System.String doEcho(System.String localAE, System.String remoteAE, System.String remoteAddress)
			{
			// A layer to make the imaging Core runtime transparent
			DicomContext ctx = DicomContext.getContext("DicomDefault").clone("NodeEditor_Verification");
			lornevia.application.core.interfaces.Logger logger = Log.getLogger("NodeEditor_Verification");
			System.String result = null;
			
			// The local AE is only needed so the context has a calling title; the "localhost:5555"
			// address is a fixed value.
			ctx.addAE(new DicomContext.AEInfo(localAE, "localhost:5555"));
			
			// register the remote node to be verified
			ctx.addAE(new DicomContext.AEInfo(remoteAE, remoteAddress));
			
			// make sure that must have parameters are set (AETitle) is valid parameter only for storescu
			DicomContext.ServiceInfo sinfo = ctx.getMessagingService("StoreSCU");
			sinfo.addParam("AETitle", localAE);
			
			// create the object that performs the C-ECHO
			DcmStoreSCU scu = new DcmStoreSCU(ctx);
			scu.setRemoteAE(remoteAE);
			DcmOperationResult ares = scu.echo();
			scu.release();
			
			Postable postmaster = (Postable) ContextBroker.bindToObject("#Postmaster");
			// Waits up to 10000 ms, that is 10 seconds, for the echo; an echo still running after
			// that is aborted and reported as a timeout.
			postmaster.wait(ares, 10000, false);
			
			if (!ares.isCompleted())
				{
				ares.abort();
				result = getStringResource("ConnectionTimedOut");
				logger.error(result);
				return result;
				}
			
			// A completed echo with no failed result counts as success, and the method returns
			// null.
			DcmAsyncResult state = ares.getFailedResult();
			if (state != null)
				{
				result = getStringResource("ConnectionFailed") + ": ";
				// An exception state gives its message in the error text; otherwise the DICOM
				// error comment is used.
				if (state.state() is java.lang.Exception)
					{
					java.lang.Exception e = (java.lang.Exception) state.state();
					e.printStackTrace();
					result = result + e.Message;
					logger.error(result);
					}
				else
					{
					result = result + state.getErrorComment();
					logger.error(result);
					}
				
				return result;
				}
			
			return null;
			}
		
		/// <summary> Returns the model <code>DataSet</code> on which this Actor operates.
		/// 
		/// </summary>
		/// <returns> the actor's model <code>DataSet</code>, or <code>null</code> if it
		/// has none
		/// </returns>
		public virtual DataSet getModel()
			{
			Port modelPort = port(MODEL);
			// Only the first pin is read; with no connection the model is null.
			return (modelPort.count() <= 0)?null:(DataSet) modelPort.pin(0).wire();
			}
		
		/// <summary> Sets the model <code>DataSet</code> on which this Actor operates.
		/// 
		/// </summary>
		/// <param name="model">the actor's new model <code>DataSet</code>
		/// </param>
		public virtual void  setModel(DataSet model)
			{
			DataSet old = getModel();
			
			// Setting the same model again is a no-op, so the listener does not get a disconnect
			// and reconnect for it.
			if (old == model)
				return ;
			
			if (old != null)
				port(MODEL).disconnect(old);
			if (model != null)
				port(MODEL).connect(model);
			}
		
		/// <summary> Blocks application shutdown while the DICOM nodes are being saved.</summary>
		private class ShutdownBlocker : ShutdownManager.Blocker
			{
			private System.String[] reasons;
			
			private DicomNodeEditorCore core;
			
			public ShutdownBlocker(DicomNodeEditorCore core)
				{
				this.core = core;
				// The reason text is looked up once, when the blocker is built, so it does not
				// change while the blocker is in use.
				reasons = new System.String[]{DicomNodeEditorCore.getStringResource("CannotShutdown")};
				}
			
			public virtual System.String getName()
				{
				return "DicomNodeEditor";
				}
			
			public virtual System.String[] getReasons()
				{
				return reasons;
				}
			}
		
		/// <summary> Listener for the model port, keeps the sentry's DataSet up to date.</summary>
		public class ModelPortSink : Portal.Listener
			{
			private DicomNodeEditorCore core;
			
			public ModelPortSink(DicomNodeEditorCore core)
				{
				this.core = core;
				}
			
			public virtual void connected(Pin pin)
				{
				DataSet model = (DataSet) pin.wire();
				core.sentry.setDataSet(model);
				}
			
			public virtual void disconnected(Pin pin)
				{
				// On disconnect the sentry is cleared rather than left on the old DataSet.
				core.sentry.setDataSet(null);
				}
			}
		
		/// <summary> Qualifier that accepts every DataSet.</summary>
		public class ModelQualifier : DataDomainSentry.Qualifier
			{
			private DicomNodeEditorCore core;
			
			public ModelQualifier(DicomNodeEditorCore core)
				{
				this.core = core;
				}
			
			public virtual bool belongs(DataSet candidate, DataSet parent)
				{
				// Every candidate belongs, whatever its parent.
				return true;
				}
			}
		}
}
