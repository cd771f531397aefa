/*
 * Turns the sheets of a print job editor into printed, filed or secondary-captured output, and
 * keeps the dialog settings that control it: printer, medium, layout, true size, file output and
 * capture options. Both constructors run InitBlock and then setup. Together they build the
 * hardcopy and file job models, install a dialog model template and register a printer listener,
 * which dispose removes again. print and printAsync collect protocols from the editor, prepare
 * header and footer sources for each sheet, and pass the sheets to the file job or the hardcopy
 * job according to the print-to-file flag. capture builds a cluster of secondary capture images;
 * when that job completes, clusterComplete writes each image to a DICOM file and notifies saved
 * listeners. Protocol collection and job printing report progress separately, and the two values
 * are averaged into one percentage for UI listeners.
 */
using com.ms.vjsharp.util;
using com.ms.vjsharp.lang;
namespace lornevia.imaging.hardcopy
{
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using java.lang;
	using System = global::System;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.imaging.viewer;
	using lornevia.toolkit.hardcopy;
	using lornevia.util;
	using java.awt.geom;
	using java.text;
	using java.util;
	
	/// <summary> FilmComposerController connects the print preview, the print job editor and the
	/// hardcopy, file and secondary capture jobs.  It holds the dialog model with the printer, medium,
	/// layout and true size settings and produces the printed or captured output.</summary>
	/// <seealso cref="Actor">
	/// </seealso>
	public partial class FilmComposerController:lornevia.core.Actor
	{
		private static readonly lornevia.util.Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(FilmComposerController)));
		
		/// <summary>
		/// Used to look up printers, to register the printer listener and to build the hardcopy job
		/// model. One constructor takes it as an argument; the other reads it from the imaging
		/// context.
		/// </summary>
		public lornevia.toolkit.hardcopy.HardcopyConnection hardcopy = null;
		
		public ImagingContext imaging = null;
		
		/// <summary>
		/// Holds the dialog settings that the ConfigHelper calls read and write: the layouts, the
		/// print-to-file and secondary capture flags, the capture path and the file name prefix.
		/// setModel replaces this reference, while replaceModel keeps it and replaces its contents.
		/// </summary>
		public lornevia.data.model.DataSet dialogModel = null;
		
		/// <summary>
		/// The current source of images and metadata. It is one of sourceViewers or null;
		/// setSourceViewer refuses viewers that are not in the array.
		/// </summary>
		public lornevia.imaging.viewer.Viewer sourceViewer = null;
		
		public lornevia.imaging.viewer.Viewer[] sourceViewers;
		
		/// <summary>
		/// Holds one listener per source viewer, at the same index as its viewer. setSourceViewers
		/// disposes the old listeners and rebuilds the array.
		/// </summary>
		public FilmComposerController.CurrencyListener[] currencyListeners;
		/// <summary>
		/// Receives SecCaptureSavedEvents. Adding and removing entries is synchronized on the
		/// controller.
		/// </summary>
		private java.util.ArrayList savedListeners;
		
		public PrintPreview preview = null;
		
		public PrintJobEditor editor = null;
		
		public FilePrintJob filePrintJob;
		
		public HardcopyPrintJob hardcopyPrintJob;
		
		public SecondaryCaptureJob scJob;
		
		/// <summary>
		/// The hardcopy model is what the shared getters read (header, footer, font scale). The
		/// matching setters write both this model and fpjModel so the two stay equal.
		/// </summary>
		public HardcopyPrintJobModel hpjModel = null;
		
		public FilePrintJobModel fpjModel = null;
		
		/// <summary>
		/// Options for secondary capture, taken from the SecondaryCaptureJob template in setup. The
		/// series description and new study accessors read and write this model.
		/// </summary>
		public lornevia.data.model.DataSet scjModel = null;
		
		/// <summary>
		/// Becomes true only through setTrueSize, and only when isTrueSizeSupported reports
		/// support.
		/// </summary>
		private bool trueSize = false;
		
		public lornevia.data.dicom.DicomContext ctx = null;
		
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(FilmComposerController));
		/// <summary>
		/// A one-element array that serves both as a lazily filled holder for the resource manager
		/// and as the lock object in getLrmInstance.
		/// </summary>
		private static readonly lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		private const System.String resourceFileBaseName = "lornevia.imaging.hardcopy.resources.FileComposerControllerResource";
		
		/// <summary>
		/// The system temporary directory, as returned by Path.GetTempPath.
		/// </summary>
		private static readonly System.String DEFAULT_CAPTURE_PATH = System.IO.Path.GetTempPath();
		public static readonly System.String DEFAULT_SERIES_DESC = "Secondary Capture";
		public const int DEFAULT_NEW_STUDY = 0;
		private const System.String SAVE_EXTENSION = ".dcm";
		private static readonly System.String TRUE_SIZE_PRINTER_ERROR_MSG = "The printer and medium do not support printing in true size.";
		private static readonly System.String TRUE_SIZE_IMAGE_ERROR_MSG = "An image has no pixel spacing, so it cannot be printed in true size.";
		private static readonly System.String SUSPENDED_ERROR_MSG = "Printing is suspended.";
		private static readonly System.String PRINTER_UNAVAILABLE_ERROR_MSG = "The printer is not available.";
		private static readonly System.String NO_SHEETS_ERROR_MSG = "There are no sheets to print.";
		private const System.String sMagnify = "MAGNIFY";
		private const System.String sScaleToFit = "SCALE TO FIT";
		private const System.String sTrueSize = "TRUE SIZE";
		
		private System.String[] mediumTypeList;
		private System.String[] mediumSizeList;
		
		private java.util.WeakHashMap psMap;
		
		public java.util.List uiSyncs;
		
		public PrinterManager.Listener printerListener;
		private java.util.List paramChangedListeners;
		
		public ProtocolPreviewController.StatusSync getProtocols_StatusSync;
		public PrintJobCore.StatusSync jobPrint_StatusSync;
		/// <summary>
		/// Each of these two values holds half of the combined job generation progress. print and
		/// printAsync reset both to 0 before they start.
		/// </summary>
		public int getProtocolsProgress = 0;
		public int jobPrintProgress = 0;
		
		/// <summary>
		/// Static, so all controllers and all of their CurrencyListeners share it. While it is
		/// true, CurrencyListener.occurred ignores currency changes.
		/// </summary>
		public static bool updatingCurrency = false;
		
		public java.util.ArrayList filmcomposerOutputListeners;
		
		private void  InitBlock()
		{
			// Runs first in both constructors. It makes sure the arrays and lists are non-null and
			// that the inner listeners are bound to this controller before setup registers
			// printerListener.
			sourceViewers = new lornevia.imaging.viewer.Viewer[0];
			currencyListeners = new CurrencyListener[0];
			savedListeners = new java.util.ArrayList();
			filePrintJob = new FilePrintJob();
			hardcopyPrintJob = new HardcopyPrintJob();
			scJob = new SecondaryCaptureJob();
			mediumTypeList = new System.String[0];
			mediumSizeList = new System.String[0];
			psMap = new java.util.WeakHashMap();
			uiSyncs = new java.util.ArrayList();
			printerListener = new FilmComposerController.PrinterSuspendListener(this);
			paramChangedListeners = new java.util.ArrayList();
			getProtocols_StatusSync = new FilmComposerController.ProtocolsStatusSync(this);
			jobPrint_StatusSync = new FilmComposerController.JobPrintStatusSync(this);
			filmcomposerOutputListeners = new java.util.ArrayList();
		}
		
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// Double-checked initialisation. The outer check skips the lock once the manager is
			// bound, and the inner check stops two threads that both saw null from binding it
			// twice.
			System.Object mon = lrm;
			if (lrm[0] == null)
				lock(mon) 
				{
					if (lrm[0] == null)
					{
						lrm[0] = (lornevia.util.LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			return lrm[0];
		}
		
		private static System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(klass, resourceFileBaseName, key);
		}
		
		/// <summary>Creates a controller with the given preview and editor; the imaging context and hardcopy
		/// connection are obtained from the context broker.</summary>
		/// <param name="preview">The print preview that this controller should preview the given editor in.</param>
		/// <param name="editor">The editor for printing/secondary capturing.</param>
		public FilmComposerController(PrintPreview preview, PrintJobEditor editor)
		{
			// InitBlock has to come before setup, because setup registers the printerListener and
			// the job models that InitBlock prepares.
			InitBlock();
			this.preview = preview;
			this.editor = editor;
			this.imaging = (ImagingContext) ContextBroker.bindToObject("#ImagingContext");
			// The hardcopy connection comes from the imaging context bound through the
			// ContextBroker. The cast fails if that entry is not a HardcopyConnection.
			this.hardcopy = (lornevia.toolkit.hardcopy.HardcopyConnection) imaging.@get("#Toolkit.Hardcopy");
			setup();
		}
		
		/// <summary>Creates a controller with a given imaging context, hardcopy connection, preview pane, and print job editor.</summary>
		/// <param name="backgroundContext">Provides access to ImagingContext operations.</param>
		/// <param name="hardcopy">Connection to the toolkit.</param>
		/// <param name="preview">The preview pane.</param>
		/// <param name="editor">Job editor for printing/secondary capturing.</param>
		public FilmComposerController(ImagingContext backgroundContext, lornevia.toolkit.hardcopy.HardcopyConnection hardcopy, PrintPreview preview, PrintJobEditor editor)
		{
			InitBlock();
			this.preview = preview;
			this.editor = editor;
			this.imaging = backgroundContext;
			this.hardcopy = hardcopy;
			setup();
		}
		
		/// <summary>Creates the job models, instantiates the dialog model and registers the printer listener
		/// which reports printer suspension to the controller.</summary>
		public virtual void  setup()
		{
			// createModelWrappers has to run before setModel. setModel calls
			// validateSelectedPrinter, which reads the printer from hpjModel.
			createModelWrappers();
			scjModel = SecondaryCaptureJob.Model.template();
			setModel(FilmComposerController.Model.template());
			PrinterManager.getInstance(this.hardcopy).addListener(printerListener);
			// Each setter writes the value it reads from hpjModel back into both job models. As a
			// result the file model starts with the same header and footer flags as the hardcopy
			// model.
			setApplyHeader(getApplyHeader());
			setApplyFooter(getApplyFooter());
		}
		
		private void  createModelWrappers()
		{
			hpjModel = new HardcopyPrintJobModel(this.imaging, this.hardcopy);
			fpjModel = new FilePrintJobModel();
		}
		
		/// <summary> Removes the printer listener, the source viewers and all UI and parameter listeners.</summary>
		public virtual void  dispose()
		{
			// Removes the listener from the same PrinterManager instance that setup registered it
			// with. setSourceViewers(null) then disposes every currency listener.
			PrinterManager.getInstance(this.hardcopy).removeListener(printerListener);
			setSourceViewers(null);
			// Each pass removes the first entry through the public remove method, so the loop ends
			// when the list is empty.
			while (uiSyncs.size() > 0)
				removeUIListener((FilmComposerController.ControllerUISync) uiSyncs.@get(0));
			while (paramChangedListeners.size() > 0)
				removeParamChangedListener((FilmComposerController.ParamChangedNotification) paramChangedListeners.@get(0));
		}
		
		public virtual ImagingContext getImagingContext()
		{
			return this.imaging;
		}
		
		public virtual FilePrintJob getFilePrintJob()
		{
			return filePrintJob;
		}
		
		public virtual HardcopyPrintJob getHardcopyPrintJob()
		{
			return hardcopyPrintJob;
		}
		
		public virtual SecondaryCaptureJob getSecondaryCaptureJob()
		{
			return scJob;
		}
		
		public virtual lornevia.data.model.DataSet getModel()
		{
			return dialogModel;
		}
		
		public virtual void  setModel(lornevia.data.model.DataSet model)
		{
			// The reference is replaced before the checks below, so they act on the new model. A
			// printer the connection does not know is replaced, and the layout name is applied
			// again so the editor's layout definition follows the new model.
			this.dialogModel = model;
			validateSelectedPrinter();
			setLayoutName(getLayoutName());
		}
		
		public virtual void  replaceModel(lornevia.data.model.DataSet model)
		{
			// Unlike setModel, this keeps the same dialog model object and does not call
			// validateSelectedPrinter. It only applies the layout name again.
			dialogModel.replace(model);
			setLayoutName(getLayoutName());
		}
		
		public virtual void  setPreview(PrintPreview preview)
		{
			this.preview = preview;
		}
		
		public virtual PrintPreview getPreview()
		{
			return preview;
		}
		
		public virtual void  setPrintJobEditor(PrintJobEditor editor)
		{
			this.editor = editor;
		}
		
		public virtual PrintJobEditor getPrintJobEditor()
		{
			return editor;
		}
		
		/// <summary>Assign multiple viewers as sources of images and metadata.</summary>
		public virtual void  setSourceViewers(lornevia.imaging.viewer.Viewer[] sourceViewers)
		{
			int i;
			// The old currency listeners are detached from their currency datasets before the
			// arrays are replaced. Without this, stale listeners would keep changing sourceViewer.
			for (i = 0; i < currencyListeners.Length; i++)
			{
				if (currencyListeners[i] != null)
					currencyListeners[i].dispose();
			}
			this.sourceViewers = null;
			this.sourceViewer = null;
			this.currencyListeners = new FilmComposerController.CurrencyListener[0];
			// A null or empty argument leaves sourceViewers null rather than empty, and leaves
			// sourceViewer null.
			if (sourceViewers == null || sourceViewers.Length == 0)
				return ;
			// The array is cloned, so later changes to the caller's array do not change the
			// controller's list.
			this.sourceViewers = (lornevia.imaging.viewer.Viewer[]) sourceViewers.Clone();
			sourceViewer = findSelectedViewer();
			// Creates one listener per viewer, with its index. This happens after
			// findSelectedViewer, so the first selection comes from the currency state as it is
			// now.
			this.currencyListeners = new FilmComposerController.CurrencyListener[sourceViewers.Length];
			for (i = 0; i < currencyListeners.Length; i++)
				currencyListeners[i] = new FilmComposerController.CurrencyListener(this, sourceViewers[i], i);
		}
		
		private lornevia.imaging.viewer.Viewer findSelectedViewer()
		{
			// The first pass picks the first viewer whose currency dataset has the string at
			// 1074221316 equal to "Y", ignoring case. For example, with viewers A (no currency), B
			// (int 0) and C ("y"), C wins, because this pass runs before the integer pass.
			for (int i = 0; i < sourceViewers.Length; i++)
			{
				lornevia.data.model.DataSet currency = (lornevia.data.model.DataSet) sourceViewers[i].getModel().getAt(1074221314, 0);
				if (currency == null)
					continue;
				if (StringImpl.equalsIgnoreCase(currency.getStringAt(1074221316, 0, ""), "Y"))
					return sourceViewers[i];
			}
			// The second pass picks the first viewer with a value of 0 or more at 1074221068; a
			// missing value counts as -1. CurrencyListener.select writes 0 there and unselect
			// writes -1, so a viewer selected through select is found here.
			for (int i = 0; i < sourceViewers.Length; i++)
			{
				lornevia.data.model.DataSet currency = (lornevia.data.model.DataSet) sourceViewers[i].getModel().getAt(1074221314, 0);
				if (currency == null)
					continue;
				if (currency.getIntAt(1074221068, 0, - 1) >= 0)
					return sourceViewers[i];
			}
			// If neither pass matches, the first viewer is used.
			return sourceViewers.Length != 0?sourceViewers[0]:null;
		}
		
		/// <summary>Get all the viewers currently available (source of images and metadata).</summary>
		public virtual lornevia.imaging.viewer.Viewer[] getSourceViewers()
		{
			return sourceViewers;
		}
		
		/// <summary>Returns the source of images and displayed metadata.</summary>
		public virtual lornevia.imaging.viewer.Viewer getSourceViewer()
		{
			return sourceViewer;
		}
		
		/// <summary>Selects one of the source viewers as the source of images and metadata.</summary>
		public virtual void  setSourceViewer(lornevia.imaging.viewer.Viewer viewer)
		{
			if (sourceViewers == null)
				return ;
			// Viewers are compared by reference. A viewer that is not in the array leaves the
			// previous selection unchanged.
			for (int i = 0; i < sourceViewers.Length; i++)
			{
				if (sourceViewers[i] == viewer)
				{
					sourceViewer = viewer;
					break;
				}
			}
		}
		
		/// <summary>Assign a UI listener for error, information and job generation notifications.</summary>
		public virtual void  addUIListener(FilmComposerController.ControllerUISync listener)
		{
			// The contains check stops a listener from being added twice, so it is never notified
			// twice.
			if (!uiSyncs.contains(listener))
				uiSyncs.add(listener);
		}
		
		/// <summary>Remove a UI listener.</summary>
		public virtual void  removeUIListener(FilmComposerController.ControllerUISync listener)
		{
			uiSyncs.remove(listener);
		}
		
		/// <summary>Assign a ParamChangedListener to the dialog.</summary>
		/// <param name="listener">Listener for ParamChanged notifications.</param>
		public virtual void  addParamChangedListener(FilmComposerController.ParamChangedNotification listener)
		{
			if (!paramChangedListeners.contains(listener))
				paramChangedListeners.add(listener);
		}
		
		/// <summary>Remove a ParamChangedListener from the dialog.</summary>
		/// <param name="listener">Listener for ParamChanged notifications.</param>
		public virtual void  removeParamChangedListener(FilmComposerController.ParamChangedNotification listener)
		{
			paramChangedListeners.remove(listener);
		}
		
		/// <returns> Whether the secondary capture job was submitted.</returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Throwable;")]
		public virtual bool capture()
		{
			// A job with no sheets fails before any listener is notified.
			if (editor.getSheetCount() == 0)
				throw new java.lang.IllegalStateException(NO_SHEETS_ERROR_MSG);
			DataSet[] sources;
			try
			{
				// If protocol collection throws, UI listeners still get jobGenerationComplete
				// before the error is logged and rethrown. In that case output listeners never
				// receive a begin event.
				fireJobGenerationBegun();
				sources = editor.getProtocols(getProtocols_StatusSync);
			}
			catch (System.Exception e)
			{
				java.lang.Throwable t = ThrowableWrapper.wrapThrowable(e);
				fireJobGenerationComplete();
				logger.error(t);
				throw t;
			}
			// Output listeners are told about generation only after the protocols exist, and the
			// finally block below ends what this begins.
			beginOutputGeneration(OutputType.SECONDARYCAPTURE, editor.getSheetCount());
			java.util.List protocols = new java.util.ArrayList();
			// Stays CANCELLED unless the job is submitted. The finally block reads it to decide
			// which protocol list to report.
			int status = OutputStatus.CANCELLED;
			DataCluster resultCluster = new lornevia.data.DataCluster(lornevia.core.ContextBroker.infospace());
			try
			{
				// The sheet options are copied, so setting the character set below does not change
				// scjModel.
				lornevia.data.model.DataSet secCaptureConfig = (lornevia.data.model.DataSet) scjModel.getDataSetAt(Job.Model.sheetOptions, 0).copy();
				lornevia.data.model.DataSet jobOptions = scjModel.getDataSetAt(Job.Model.jobOptions, 0);
				java.util.List secondaryCaptureImages = new java.util.ArrayList();
				// Collects the images from the secondary capture aspect of each source. Nulls and
				// duplicates are skipped and the first-seen order is kept. For example, sources
				// giving [a, b] and [b, null, c] produce [a, b, c].
				for (int i = 0; i < sources.Length; i++)
				{
					java.util.List secCaptureImgs = (java.util.List) sources[i].getAspect(FilmComposer.secondaryCaptureContext, 0);
					for (int j = 0; j < secCaptureImgs.size(); j++)
					{
						System.Object img = secCaptureImgs.@get(j);
						if (img != null && !secondaryCaptureImages.contains(img))
							secondaryCaptureImages.add(img);
					}
					protocols.add(sources[i]);
				}
				resultCluster = SecondaryCaptureJob.populateCluster(resultCluster, secondaryCaptureImages, jobOptions);
				//The following check assumes there is a nested hierarchy of datasets within the cluster.
				DataNode root = resultCluster.getRoot();
				// Each early false return leaves status CANCELLED, so output listeners receive an
				// empty protocol list.
				if (root.children().size() == 0)
					return false;
				DataNode pat = (DataNode) root.children().@get(0);
				if (pat.children().size() == 0)
					return false;
				DataNode stud = (DataNode) pat.children().@get(0);
				if (stud.children().size() == 0)
					return false;
				DataNode ser = (DataNode) stud.children().@get(0);
				// The first collected image supplies the character set for the whole capture.
				DataNode tmpImg = (DataNode) secondaryCaptureImages.@get(0);
				if (tmpImg.contains(524293))
				{
					StringAttribute specificCharSet = new StringAttribute((StringAttribute) tmpImg.@get(524293));
					// The character set is copied only if it has several values or a non-empty
					// first value. A single empty string is skipped.
					if (specificCharSet.size() > 1 || specificCharSet.@get(0).Length != 0)
						secCaptureConfig.@set(specificCharSet);
				}
				// A non-null result means the job was submitted, not that it has finished.
				// CaptureCompleteListener calls clusterComplete when the job completes.
				lornevia.util.AsyncResult result = scJob.print(ser, resultCluster, sources, secCaptureConfig);
				if (result != null)
				{
					result.notify(new CaptureCompleteListener(this));
					// Set before the return, so the finally block reports the real protocols as
					// completed.
					status = OutputStatus.COMPLETED;
					return true;
				}
				logger.warn("Save job failed to submit");
				return false;
			}
			catch (System.Exception e)
			{
				java.lang.Throwable t = ThrowableWrapper.wrapThrowable(e);
				logger.error(t);
				throw t;
			}
			finally
			{
				java.util.List protocls;
				// Runs on success, on an early false return and on exceptions thrown after the
				// output was begun. Only a submitted job passes its protocols to
				// endOutputGeneration; otherwise an empty list is passed.
				fireJobGenerationComplete();
				if (status == OutputStatus.COMPLETED)
					protocls = protocols;
				else
					protocls = new java.util.ArrayList();
				endOutputGeneration(OutputType.SECONDARYCAPTURE, editor.getSheetCount(), status, protocls, resultCluster);
			}
		}
		
		/// <summary> Prepare printing by resetting the pixel spacing of the viewers.</summary>
		public virtual bool prePrint()
		{
			// A false result from resetViewerPixelSpacing makes print and printAsync stop and
			// return false.
			return resetViewerPixelSpacing();
		}
		
		/// <summary>Prints the job to the printer or to file, or captures it if secondary capture is selected.</summary>
		/// <returns> Whether print was successful.</returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Throwable;")]
		public virtual bool print()
		{
			// When secondary capture is selected, the work goes to capture, so the sheet and
			// suspension checks below are skipped.
			if (getSecondaryCapture())
				return capture();
			
			if (editor.getSheetCount() == 0)
				throw new java.lang.IllegalStateException(NO_SHEETS_ERROR_MSG);
			// The suspension check applies only to hardcopy output. Printing to file goes ahead
			// whatever the printer state is.
			if (!getPrintToFile() && !getPrintingState())
				throw new java.lang.Exception(SUSPENDED_ERROR_MSG);
			getProtocolsProgress = 0;
			jobPrintProgress = 0;
			// The editor must also be a ProtocolPreview; otherwise this cast throws before any
			// listener is notified.
			ProtocolPreview prt = (ProtocolPreview) editor;
			DataSet[] sources = null;
			try
			{
				fireJobGenerationBegun();
				// When prePrint refuses, UI listeners still get jobGenerationComplete, and print
				// returns false without collecting protocols.
				if (!prePrint())
				{
					fireJobGenerationComplete();
					return false;
				}
				sources = editor.getProtocols(getProtocols_StatusSync);
			}
			catch (System.Exception e)
			{
				java.lang.Throwable t = ThrowableWrapper.wrapThrowable(e);
				fireJobGenerationComplete();
				logger.error(t);
				throw t;
			}
			finally
			{
				// Runs after a success, after an early return and after an exception, so the
				// preview is refreshed in every case.
				updatePreview();
			}
			
			DataSet sheetOptions = null;
			PrintJobModel model = null;
			PrintJobCore aj = null;
			// Holds one independent copy of the model's sheet options per source.
			DataSet[] sheetOptionsArray = new DataSet[editor.getSheetCount()];
			// The print-to-file flag decides which job and model are used. File output uses the
			// file job and model; hardcopy output uses the hardcopy job and model.
			if (getPrintToFile())
			{
				aj = filePrintJob;
				model = fpjModel;
			}
			else
			{
				aj = hardcopyPrintJob;
				model = hpjModel;
			}
			for (int i = 0; i < sources.Length; i++)
			{
				sheetOptionsArray[i] = (DataSet) model.getSheetOptions().copy();
			}
			// Keeps the model's own sheet options, so they can be restored after the loop has
			// replaced them with each sheet's copy.
			sheetOptions = model.getSheetOptions();
			aj.setStatusSync(jobPrint_StatusSync);
			// Makes each sheet's copy current before that sheet's header and footer sources are
			// set. The source is the first image found in one of the sheet's cells.
			for (int i = 0; i < editor.getSheetCount(); ++i)
			{
				model.setSheetOptions(sheetOptionsArray[i]);
				try
				{
					DataNode image = getHeaderFooterData(prt, i);
					if (image != null)
					{
						model.setHeaderSource(image);
						model.setFooterSource(image);
					}
				}
				catch (System.Exception e)
				{
					// The status sync is detached and UI listeners are told generation ended
					// before the error leaves print. Otherwise the job would keep reporting
					// progress to this controller.
					java.lang.Throwable t = ThrowableWrapper.wrapThrowable(e);
					aj.setStatusSync(null);
					fireJobGenerationComplete();
					logger.error(t);
					throw t;
				}
				DataUtilities.AsyncResults res = (DataUtilities.AsyncResults) sources[i].getAspect(prt, 0);
				
				// This forces all renderers to finish their drawing.
				res.complete();
			}
			
			model.setSheetOptions(sheetOptions);
			try
			{
				// A non-null string from the job means success. The finally block detaches the
				// status sync and notifies UI listeners whether or not print throws.
				System.String result = aj.print(sources, sheetOptionsArray, model.getJobOptions());
				return (result != null);
			}
			finally
			{
				aj.setStatusSync(null);
				fireJobGenerationComplete();
			}
		}
		
		/// <summary>Prints the job sheet by sheet to the printer or to file, or captures it if secondary capture is selected.</summary>
		/// <returns> Whether a print job was opened.</returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Throwable;")]
		public virtual bool printAsync()
		{
			// Unlike print, this opens one job, sends the sheets to it one at a time and reports
			// progress after each sheet.
			if (getSecondaryCapture())
				return capture();
			
			if (editor.getSheetCount() == 0)
				throw new java.lang.IllegalStateException(NO_SHEETS_ERROR_MSG);
			if (!getPrintToFile() && !getPrintingState())
				throw new java.lang.Exception(SUSPENDED_ERROR_MSG);
			getProtocolsProgress = 0;
			jobPrintProgress = 0;
			ProtocolPreview prt = (ProtocolPreview) editor;
			PrintJobCore aj = null;
			PrintJobModel model = null;
			if (getPrintToFile())
			{
				aj = filePrintJob;
				model = fpjModel;
			}
			else
			{
				aj = hardcopyPrintJob;
				model = hpjModel;
			}
			System.String jobID = null;
			
			// The model's sheet options are kept so the finally block can restore them.
			DataSet sheetOptions = model.getSheetOptions();
			int status = OutputStatus.CANCELLED;
			java.util.List filmSheets = new java.util.ArrayList();
			try
			{
				fireJobGenerationBegun();
				// Begins inside the try block, so the finally block's endOutputGeneration always
				// pairs with it. That includes the case where prePrint refuses; the status is then
				// still CANCELLED.
				beginOutputGeneration(OutputType.PRINT, editor.getSheetCount());
				if (!prePrint())
					return false;

				// Tells the model how many sheets the open job will hold. The finally block sets
				// it back to 0.
				model.setNumSheets(editor.getSheetCount());
				// For file output, the name suffix comes from the patient of the first image on
				// sheet 0.
				if (getPrintToFile())
				{
					DataNode image = getHeaderFooterData(prt, 0);
					
					deriveSuffix(image);
				}
				
				// Both jobs must be AsyncPrintJobs for this cast. The id returned here is used for
				// every sheet and for closeJob.
				jobID = ((AsyncPrintJob) aj).openJob(model.getJobOptions());
				// A single copy of the sheet options is shared by all sheets, unlike print, which
				// copies the options for each sheet.
				DataSet copy = (DataSet) sheetOptions.copy();
				for (int i = 0; i < editor.getSheetCount(); i++)
				{
					DataSet film = prt.getProtocol(i);
					filmSheets.add(film);
					
					model.setSheetOptions(copy);
					
					try
					{
						DataNode image = getHeaderFooterData(prt, i);
						if (image != null)
						{
							model.setHeaderSource(image);
							model.setFooterSource(image);
						}
					}
					catch (System.Exception e)
					{
						java.lang.Throwable t = ThrowableWrapper.wrapThrowable(e);
						// Clearing the job id keeps the finally block from calling closeJob.
						jobID = null;
						fireJobGenerationComplete();
						logger.error(t);
						throw t;
					}

					DataUtilities.AsyncResults res = (DataUtilities.AsyncResults) film.getAspect(prt, 0);
					
					// This forces all renderers to finish their drawing.
					res.complete();
					
					((AsyncPrintJob) aj).print(jobID, film, copy);
					// Progress counts finished sheets. For example, with 3 sheets the percentages
					// are 33, 66 and 100, because the cast truncates.
					fireJobGenerationProgress((int) (100.0 * (i + 1) / editor.getSheetCount()));
				}
				// Set before the return, so the finally block reports the collected film sheets as
				// completed.
				status = OutputStatus.COMPLETED;
				return jobID != null;
			}
			catch (System.Exception e)
			{
				java.lang.Throwable t = ThrowableWrapper.wrapThrowable(e);
				logger.error(t);
				throw t;
			}
			finally
			{
				// The job is closed and the model restored whether printAsync succeeds, refuses or
				// throws. Output listeners always receive the end event with the film sheets
				// collected so far.
				if (jobID != null)
					((AsyncPrintJob) aj).closeJob(jobID);
				model.setNumSheets(0);
				model.setSheetOptions(sheetOptions);
				updatePreview();
				fireJobGenerationComplete();
				endOutputGeneration(OutputType.PRINT, editor.getSheetCount(), status, filmSheets, null);
			}
		}
		
		/// <summary> Derive a suffix for an output file from the patient name, replacing characters
		/// which are not allowed in file names with '#'.</summary>
		private void  deriveSuffix(DataNode image)
		{
			// Without an image the suffix is cleared, so a suffix from an earlier job is not
			// reused.
			if (image == null)
			{
				fpjModel.setFilePathSuffix("");
				return ;
			}
			// Walks up from the image to its series, study and patient nodes, and takes the name
			// from the patient node.
			DataNode series = image.getParent();
			DataNode study = series.getParent();
			DataNode pat = study.getParent();
			
			System.String patientName = pat.getStringAt(1048592, 0, null);
			
			// A null name gives an empty builder, because the StringBuilder constructor treats a
			// null string as empty.
			System.Text.StringBuilder suff = new System.Text.StringBuilder(patientName);
			// Each character in the set ? * \ / : < > becomes '#'. For example, "A/B:C" becomes
			// "A#B#C".
			for (int c = 0; c < suff.Length; c++)
			{
				char crs = suff[c];
				switch (crs)
				{
					
					case '?': 
					case '*': 
					case '\\': 
					case '/': 
					case ':': 
					case '<': 
					case '>': 
						suff[c] = '#';
						break;
					
				}
			}
			fpjModel.setFilePathSuffix(suff.ToString());
		}
		
		/// <summary>Printing is suspended if the printer is unknown or its state is ErrorSuspend or UserSuspend.</summary>
		/// <returns> Whether printing is possible in the current configuration.</returns>
		public virtual bool getPrintingState()
		{
			// An unknown printer returns false. A known printer returns false only when its status
			// is ErrorSuspend or UserSuspend.
			PrinterInfo info = hardcopyPrintJob.getPrinterInfo(getPrinter());
			return info != null && !info.getStatus().Equals(lornevia.toolkit.hardcopy.Printer.Status.ErrorSuspend) && !info.getStatus().Equals(lornevia.toolkit.hardcopy.Printer.Status.UserSuspend);
		}
		
		/// <summary> Returns the first image shown in the cells of the given sheet, used as the source
		/// of header and footer information.</summary>
		public virtual DataNode getHeaderFooterData(ProtocolPreview pp, int sheet)
		{
			// The cells of the sheet are searched in order. A cell is skipped if it has no viewer,
			// if its "#DataPort" is missing or has no pins, or if its first pin's wire is not a
			// DataView.
			for (int x = 0; x < pp.getCellCount(sheet); ++x)
			{
				lornevia.imaging.viewer.Viewer v = pp.getViewer(sheet, x);
				if (v == null)
					continue;
				lornevia.core.Port dataport = v.port("#DataPort");
				if (dataport == null || dataport.count() == 0 || !(dataport.pin(0).wire() is lornevia.data.DataView))
					continue;
				lornevia.data.DataView dv = (lornevia.data.DataView) dataport.pin(0).wire();
				// Returns the image at data point 0 of the first cell that has one. If no cell has
				// an image, the method returns null.
				DataNode image = dv.image(new lornevia.data.DataPoint(0));
				if (image == null)
					continue;
				return image;
			}
			return null;
		}
		
		/// <summary> Whether the header is written to the frame.</summary>
		public virtual bool getApplyHeader()
		{
			// Reads only the hardcopy model. setApplyHeader writes both models, so the two
			// normally agree.
			return hpjModel.getApplyHeader();
		}
		
		public virtual void  setApplyHeader(bool val)
		{
			hpjModel.setApplyHeader(val);
			fpjModel.setApplyHeader(val);
		}
		
		/// <summary> Whether the footer is written to the frame.</summary>
		public virtual bool getApplyFooter()
		{
			return hpjModel.getApplyFooter();
		}
		
		public virtual void  setApplyFontScaleToCell(bool val)
		{
			hpjModel.setApplyFontScaleToCell(val);
			fpjModel.setApplyFontScaleToCell(val);
		}
		
		public virtual bool getApplyFontScaleToCell()
		{
			return hpjModel.getApplyFontScaleToCell();
		}
		
		public virtual void  setApplyFooter(bool val)
		{
			hpjModel.setApplyFooter(val);
			fpjModel.setApplyFooter(val);
		}
		
		/// <summary> The name of the printer.</summary>
		public virtual System.String getPrinter()
		{
			return hpjModel.getPrinter();
		}
		
		public virtual System.String[] getPrinters()
		{
			return PrinterSync.getPrinterNames(this.hardcopy);
		}
		
		/// <summary>Number of identical outputs to be produced from the same protocol.</summary>
		public virtual void  setCopies(int copies)
		{
			// Copies are stored only in the hardcopy model.
			hpjModel.setCopies(copies);
		}
		
		public virtual int getCopies()
		{
			return hpjModel.getCopies();
		}
		
		/// <summary>The hardcopy quality for hardcopy output.</summary>
		public virtual System.String getHardcopyQuality()
		{
			return hpjModel.getResolution();
		}
		
		public virtual void  setHardcopyQuality(System.String quality)
		{
			hpjModel.setResolution(quality);
			// Changing the quality can change the sheet proportions, so the dimension ratio is
			// recomputed right away.
			updateSheetDimensionRatio();
		}
		
		public virtual System.String getSoftcopyQuality()
		{
			return fpjModel.getResolution();
		}
		
		public virtual void  setSoftcopyQuality(System.String quality)
		{
			fpjModel.setResolution(quality);
			updateSheetDimensionRatio();
		}
		
		/// <summary>The possible values that getHardcopyQuality can return.</summary>
		public virtual System.String[] getHardcopyQualities()
		{
			return new System.String[]{HardcopyPrintJobModel.Property.Resolution.LOW_QUALITY, HardcopyPrintJobModel.Property.Resolution.NORMAL_QUALITY, HardcopyPrintJobModel.Property.Resolution.HIGH_QUALITY};
		}
		
		public virtual void  setPrintToFileFormat(System.String format)
		{
			fpjModel.setFileFormat(format);
		}
		
		public virtual System.String getPrintToFileFormat()
		{
			// The format comes from the "#FileFormat" property of the dialog model, and "BMP" is
			// returned when none is configured. setPrintToFileFormat and getFileFormat use the
			// file job model instead.
			System.String[] models = (System.String[]) ConfigHelper.getProperty(getModel(), 1074221089, "#FileFormat");
			if (models != null && models.Length > 0)
				return models[0];
			return "BMP";
		}
		
		/// <returns> Whether the selected printer is known and is not a disk printer.</returns>
		public virtual bool getCopiesValid()
		{
			// Returns false for an unknown printer and for a disk printer.
			PrinterInfo selInfo = hardcopyPrintJob.getPrinterInfo(getPrinter());
			return selInfo != null && selInfo.getType() != lornevia.toolkit.hardcopy.Printer.PrinterType.Disk;
		}
		
		public virtual void  setGamma(System.String gamma)
		{
			hpjModel.setGamma(gamma);
		}
		
		public virtual System.String getGamma()
		{
			return hpjModel.getGamma();
		}
		
		/// <summary> Cross-over point for gamma correction curves.</summary>
		public virtual void  setCrossOver(System.String crossover)
		{
			hpjModel.setCrossOver(crossover);
		}
		
		public virtual System.String getCrossOver()
		{
			return hpjModel.getCrossOver();
		}
		
		public virtual void  setUseGammaCorrection(bool gammaCorrection)
		{
			hpjModel.setUseGammaCorrection(gammaCorrection);
		}
		
		/// <returns> Whether gamma correction is enabled for hardcopy printers.</returns>
		public virtual bool getUseGammaCorrection()
		{
			return hpjModel.getUseGammaCorrection();
		}
		
		public virtual void  setMediumSize(System.String mediumSize)
		{
			hpjModel.setMediumSize(mediumSize);
			updateSheetDimensionRatio();
		}
		
		public virtual System.String getMediumSize()
		{
			return hpjModel.getMediumSize();
		}
		
		public virtual void  setMediumType(System.String mediumType)
		{
			// A new medium type can change the list of valid sizes. The list is rebuilt first, and
			// then its first entry (or "" if the list is empty) is selected, which fires a
			// MEDIUM_SIZE change.
			hpjModel.setMediumType(mediumType);
			updateMediumSizeList();
			updateMediumSize(mediumSizeList != null && mediumSizeList.Length > 0?mediumSizeList[0]:"");
		}
		
		/// <summary>The logical medium type.</summary>
		public virtual System.String getMediumType()
		{
			return hpjModel.getMediumType();
		}
		
		public virtual System.String[] getMediumSizes()
		{
			return mediumSizeList;
		}
		
		public virtual System.String[] getMediumTypes()
		{
			return mediumTypeList;
		}
		
		public virtual void  setMediumOrientation(System.String orient)
		{
			hpjModel.setMediumOrientation(orient);
			updateSheetDimensionRatio();
		}
		
		public virtual System.String getMediumOrientation()
		{
			return hpjModel.getMediumOrientation();
		}
		
		/// <returns> Displayable layout names.</returns>
		public virtual System.String[] getLayoutNames()
		{
			// Each entry of the "#Layouts" list adds its display name at 1074221056. An entry
			// without a name adds "", so the array always has as many entries as the list.
			lornevia.data.model.DataSet layouts = lornevia.util.ConfigHelper.getPropertyDataSet(dialogModel, "#Layouts");
			if (layouts == null)
				return new System.String[0];
			lornevia.data.model.DataAttribute layoutList = layouts.@get(1074221063);
			if (layoutList == null)
				return new System.String[0];
			System.String[] values = new System.String[layoutList.size()];
			int i = 0;
			java.util.Iterator itr = layoutList.iterator();
			while (itr.hasNext())
			{
				lornevia.data.model.DataSet property = (lornevia.data.model.DataSet) itr.next();
				values[i] = property.getStringAt(1074221056, 0, "");
				i++;
			}
			return values;
		}
		
		/// <summary> Selects the layout with the given displayable name in the editor.</summary>
		public virtual void  setLayoutName(System.String layout)
		{
			// Searches for the first layout whose display name matches exactly, including case,
			// and copies that layout's definition into the editor's "#Layout" option. If no name
			// matches, the editor is left unchanged.
			DataSet layouts = ConfigHelper.getPropertyDataSet(dialogModel, "#Layouts");
			if (layouts == null)
				return ;
			DataAttribute layoutList = layouts.@get(1074221063);
			if (layoutList == null)
				return ;
			java.util.Iterator itr = layoutList.iterator();
			while (itr.hasNext())
			{
				lornevia.data.model.DataSet property = (lornevia.data.model.DataSet) itr.next();
				if (property.getStringAt(1074221056, 0, "").Equals(layout))
				{
					System.String layoutDefinition = property.getStringAt(1074221089, 0, "");
					ConfigHelper.setProperty(editor.getEditorOptions(), 1074221089, "#Layout", (System.Object) layoutDefinition);
					break;
				}
			}
		}
		
		/// <summary> Selects the first available printer if the current one is not available.</summary>
		public virtual void  validateSelectedPrinter()
		{
			// setModel calls this method, so each new dialog model begins with a printer that the
			// connection knows.
			System.String printer = getPrinter();
			System.String[] printers = getPrinters();
			// A null list is not iterated here. An unmatched
			// printer falls back to the first one available, or null if the list is empty.
			for (int i = 0; printers != null && i < printers.Length; i++)
			{
				if (printers[i].Equals(printer))
					return ;
			}
			if (printers == null || printers.Length == 0)
				setPrinter(null);
			else
				setPrinter(printers[0]);
		}
		
		/// <returns> The layout name stored in the dialog model, defaulting to the first layout.</returns>
		public virtual System.String getLayoutName()
		{
			// When the dialog model has no "#Layout" value, the first layout's display name is
			// written back. Later calls then return it directly, and setModel can apply it to the
			// editor.
			System.String[] models = (System.String[]) ConfigHelper.getProperty(dialogModel, Config.textValue, "#Layout");
			if (models == null || models.Length == 0)
			{
				lornevia.data.model.DataSet layouts = lornevia.util.ConfigHelper.getPropertyDataSet(dialogModel, "#Layouts");
				if (layouts == null)
					return "";
				lornevia.data.model.DataAttribute layoutList = layouts.@get(1074221063);
				if (layoutList == null || layoutList.size() == 0)
					return "";
				// For example, with layouts named "1x1" and "2x2" and no stored choice, "1x1" is
				// stored and returned.
				lornevia.data.model.DataSet firstLayout = (lornevia.data.model.DataSet) layoutList.getAt(0);
				lornevia.data.model.DataAttribute wts = firstLayout.@get(1074221056);
				if (wts == null || wts.size() == 0)
					return "";
				lornevia.util.ConfigHelper.setProperty(dialogModel, Config.textValue, "#Layout", (System.Object) (System.String) wts.getAt(0));
				return (System.String) wts.getAt(0);
			}
			return models[0];
		}
		
		/// <returns> The displayable name of the layout currently selected in the editor.</returns>
		public virtual System.String getLayout()
		{
			// Looks up in the opposite direction from setLayoutName: it finds the display name of
			// the layout whose definition matches the editor's "#Layout" option. If there is no
			// match, it returns "".
			DataSet layouts = ConfigHelper.getPropertyDataSet(dialogModel, "#Layouts");
			if (layouts == null)
				return "";
			DataAttribute layoutList = layouts.@get(1074221063);
			if (layoutList == null)
				return "";
			System.String[] models = (System.String[]) ConfigHelper.getProperty(editor.getEditorOptions(), 1074221089, "#Layout");
			System.String layoutId = models != null && models.Length > 0?models[0]:"";
			java.util.Iterator itr = layoutList.iterator();
			while (itr.hasNext())
			{
				lornevia.data.model.DataSet property = (lornevia.data.model.DataSet) itr.next();
				if (property.getStringAt(1074221089, 0, "").Equals(layoutId))
					return property.getStringAt(1074221056, 0, "");
			}
			return "";
		}
		
		public virtual int getNumCellsInLayout()
		{
			// Counts the cell names of the editor's layout definition; an empty definition is
			// passed when none is set.
			System.String[] models = (System.String[]) ConfigHelper.getProperty(editor.getEditorOptions(), 1074221089, "#Layout");
			System.String layout = models != null && models.Length > 0?models[0]:"";
			return LayoutEngine.Outline.getCellNames(layout).Length;
		}
		
		/// <summary> Formats the viewed sheet number and the sheet count with the given pattern.</summary>
		public virtual System.String getSheetStatus(System.String sheetString)
		{
			// In the pattern, {0} is the 1-based number of the viewed sheet and {1} is the sheet
			// count. For example, "Sheet {0} of {1}" with viewed sheet index 2 of 5 gives "Sheet 3
			// of 5". An empty preview gives "0" and "0".
			java.text.MessageFormat format = new java.text.MessageFormat(sheetString);
			if (preview.getSheetCount() == 0)
				return format.format(new System.String[]{"0", "0"});
			return format.format(new System.String[]{System.Convert.ToString(preview.getViewedSheet() + 1), System.Convert.ToString(preview.getSheetCount())});
		}
		
		/// <summary> Get the number of pages which the output will be printed on.</summary>
		public virtual int getPageCount()
		{
			if (preview.getPreviewOptions() == null)
				return 0;
			// Returns 0 unless the property holds exactly one value.
			int[] models = (int[]) ConfigHelper.getProperty(preview.getPreviewOptions(), 1074221074, "#SheetCount");
			if (models != null && models.Length == 1)
				return models[0];
			return 0;
		}
		
		/// <summary> Get the number of the page which is currently being viewed.</summary>
		public virtual int getCurPage()
		{
			if (preview.getPreviewOptions() == null)
				return 0;
			int[] models = (int[]) ConfigHelper.getProperty(preview.getPreviewOptions(), 1074221074, "#CurrentSheet");
			if (models != null && models.Length == 1)
				return models[0];
			return 0;
		}
		
		/// <summary> Set the number of the page which is currently being viewed.</summary>
		public virtual void  setCurPage(int page)
		{
			if (preview.getPreviewOptions() == null)
				return ;
			// Nothing is stored when the preview has no options.
			ConfigHelper.setProperty(preview.getPreviewOptions(), 1074221074, "#CurrentSheet", (System.Object) new java.lang.Integer(page));
		}
		
		public virtual void  setDicomContext(lornevia.data.dicom.DicomContext dcmCtx)
		{
			ctx = dcmCtx;
		}
		
		public virtual lornevia.data.dicom.DicomContext getDicomContext()
		{
			return ctx;
		}
		
		/// <returns> One row per queued job: job id, status, sheets and printer.</returns>
		public virtual object[] getStatusTableItems()
		{
			// Returns an empty array when the queue is not a JobQueue, and null when the JobQueue
			// holds no jobs.
			if (!(hardcopyPrintJob.queue() is JobQueue))
				return new System.Object[0];
			JobQueue jq = (JobQueue) hardcopyPrintJob.queue();
			System.String[] jobSet = jq.getJobSet();
			if (jobSet == null || jobSet.Length == 0)
				return null;
			System.Object[] items = new System.Object[jobSet.Length];
			for (int i = 0; i < jobSet.Length; i++)
			{
				JobQueue.JobDetails job = jq.getJobDetails(jobSet[i]);
				// A completed job shows its sheet total. Any other job shows the number of
				// "#Completed" entries over the total, for example "2/5".
				if (job.getStatus() == Queue.Status.COMPLETED)
				{
					items[i] = new System.String[]{jobSet[i], job.getStatus().ToString(), System.Convert.ToString(job.getNumSheets()), job.getPrinter()};
				}
				else
				{
					items[i] = new System.String[]{jobSet[i], job.getStatus().ToString(), ConfigHelper.getPropertyDataSet(job.jobRoot, "#Completed").@get(1074221060).size() + "/" + System.Convert.ToString(job.getNumSheets()), job.getPrinter()};
				}
			}
			return items;
		}
		
		public virtual void  setPrintToFile(bool printToFile)
		{
			// The flag is stored as the integer 1 or 0. True size is then switched off, because
			// checkTrueSize never allows it for file output.
			ConfigHelper.setProperty(dialogModel, Config._int, "#IsPrintToFile", (System.Object) new java.lang.Integer(printToFile?1:0));
			updateTrueSize(false);
			// The ratio is recomputed because getDimensionRatio returns 0 whenever file output is
			// selected.
			updateSheetDimensionRatio();
		}
		
		public virtual void  setPrintToFilePrefix(System.String prefix)
		{
			fpjModel.setFilePathPrefix(prefix);
			ConfigHelper.setProperty(dialogModel, Config.textValue, "#PrintToFileName", (System.Object) prefix);
		}
		
		public virtual System.String getPrintToFilePrefix()
		{
			// A non-blank name in the dialog model is also pushed into the file job model, as a
			// side effect of this getter. Otherwise the file model's own prefix is returned.
			System.String printToFileName = lornevia.util.ConfigHelper.getString(dialogModel, Config.textValue, "#PrintToFileName", "");
			if (!StringImpl.trim(printToFileName).Equals(""))
			{
				setPrintToFilePrefix(printToFileName);
				return printToFileName;
			}
			return fpjModel.getFilePathPrefix();
		}
		
		public virtual void  setSecondaryCapture(bool capture)
		{
			// As with file output, selecting capture switches true size off.
			ConfigHelper.setProperty(dialogModel, Config._int, "#IsSecondaryCapture", (System.Object) new java.lang.Integer(capture?1:0));
			updateTrueSize(false);
		}
		
		public virtual void  setCapturePath(System.String path)
		{
			ConfigHelper.setProperty(dialogModel, Config.textValue, "#SecondaryCapturePath", (System.Object) path);
		}
		
		public virtual void  setSeriesDesc(System.String desc)
		{
			// If the job options already hold a dataset with a series description, its first value
			// is replaced. Otherwise the description is added to the job options dataset.
			DataEntity[] entities = scjModel.select("job:jobOptions/job:JobOptions//*[dicom:seriesDescription]");
			if (entities.Length == 0)
			{
				lornevia.data.model.DataSet job = scjModel.getDataSetAt(Job.Model.jobOptions, 0);
				job.@set(528446, (System.Object) desc);
			}
			else
			{
				DataSet job = (DataSet) entities[0];
				job.setAt(528446, 0, (System.Object) desc);
			}
		}
		
		public virtual System.String getSeriesDesc()
		{
			// Returns DEFAULT_SERIES_DESC when no dataset holds a description, or when the matched
			// one has no value.
			DataEntity[] entities = scjModel.select("job:jobOptions/job:JobOptions//*[dicom:seriesDescription]");
			if (entities.Length == 0)
				return DEFAULT_SERIES_DESC;
			DataSet job = (DataSet) entities[0];
			return job.getStringAt(528446, 0, DEFAULT_SERIES_DESC);
		}
		
		public virtual void  setNewStudy(int value)
		{
			// Writes into the "NewStudy" configuration entry if one exists; otherwise writes into
			// the job options dataset.
			DataEntity[] entities = scjModel.select("job:jobOptions/job:JobOptions//*[config:name='NewStudy']");
			if (entities.Length == 0)
			{
				lornevia.data.model.DataSet job = scjModel.getDataSetAt(Job.Model.jobOptions, 0);
				job.setAt(1074221074, 0, value);
			}
			else
			{
				DataSet job = (DataSet) entities[0];
				job.setAt(1074221074, 0, value);
			}
		}
		
		public virtual int getNewStudy()
		{
			DataEntity[] entities = scjModel.select("job:jobOptions/job:JobOptions//*[config:name='NewStudy']");
			// Returns 0 when no "NewStudy" entry exists.
			if (entities.Length == 0)
				return 0;
			DataSet job = (DataSet) entities[0];
			return job.getIntAt(1074221074, 0, 0);
		}
		
		public virtual System.String[] getFileFormats()
		{
			return new System.String[]{"bmp", "jpg"};
		}
		
		public virtual System.String getFileFormat()
		{
			return fpjModel.getFileFormat();
		}
		
		public virtual void  setFileFormat(System.String format)
		{
			fpjModel.setFileFormat(format);
		}
		
		private double getDimensionRatio()
		{
			// File output and capture have no medium, so the ratio is reported as 0. It is also 0
			// when the printer gives no medium info.
			if (getPrintToFile() || getSecondaryCapture())
				return 0.0;
			lornevia.toolkit.hardcopy.Printer.MediumInfoReply.MediumInfo info = getMediumInfo();
			return info != null?info.dimRatio:0.0;
		}
		
		private double getFrameWidthInMM()
		{
			if (getPrintToFile() || getSecondaryCapture())
				return 0.0;
			lornevia.toolkit.hardcopy.Printer.MediumInfoReply.MediumInfo info = getMediumInfo();
			// Uses the first width value, and returns 0 when the medium info or its width list is
			// missing.
			return info != null && info.widthInMM.Length > 0?info.widthInMM[0]:0.0;
		}
		
		/// <returns> Whether the selected printer supports true size printing.</returns>
		public virtual bool isTrueSizeSupported()
		{
			// Support requires a positive medium ratio and a positive millimetre-per-pixel value
			// on both frame axes. File output and capture therefore never report support.
			if (getDimensionRatio() <= 0.0)
				return false;
			lornevia.toolkit.hardcopy.Printer.FrameReply.FrameInfo frame = getFrameInfo();
			if (frame == null || frame.mmpixel[0] <= 0.0 || frame.mmpixel[1] <= 0.0)
				return false;
			return true;
		}
		
		/// <summary> Update the preview following a capture.</summary>
		public virtual void  postCapture()
		{
			updatePreview();
		}
		
		/// <returns> Whether the pixel spacing of an image provides enough information for true size printing.</returns>
		private bool checkImageAttributes(lornevia.data.model.DataSet da, DataNode image)
		{
			// Uses the spacing already stored in da when present. Otherwise it computes the
			// spacing from the image and stores both values in da, so later calls reuse them.
			if (da == null || image == null)
				return false;
			double[] pixSpcVals = null;
			if (da.includes(7340289))
				pixSpcVals = (double[]) da.@get(7340289).toArray();
			else
			{
				pixSpcVals = ImagingUtility.getPixelSpacing(image, null);
				if (pixSpcVals != null)
				{
					da.setAt(7340289, 0, pixSpcVals[0]);
					da.setAt(7340289, 1, pixSpcVals[1]);
				}
			}
			// Only exactly two positive values pass. For example, [0.5, 0.5] passes, while [0,
			// 0.5] or a single value fails.
			if (pixSpcVals != null && pixSpcVals.Length == 2 && pixSpcVals[0] > 0.0 && pixSpcVals[1] > 0.0)
				return true;
			return false;
		}
		
		/// <summary> Stores the given pixel spacing as a configuration option in the model of the viewer.</summary>
		private void  setViewerPixelSpacing(lornevia.imaging.viewer.Viewer viewer, Point2D pixelSpacing, bool update)
		{
			double[] vals = new double[]{pixelSpacing.getX(), pixelSpacing.getY()};
			DataSet partialModel = viewer.getModel();
			// Removes any earlier "#pixelSpacing" entry, so the viewer model holds only one.
			DataSet prev = ConfigHelper.getPropertyDataSet(partialModel, "#pixelSpacing");
			if (prev != null)
				partialModel.@remove(1074221063, prev);
			DataSet setup = ConfigHelper.create("#pixelSpacing");
			DataAttribute spAttrib = lornevia.core.ContextBroker.infospace().createDataAttribute(1074221063);
			setup.@set(spAttrib);
			ConfigHelper.setProperty(setup, Config._doubles, "#pixelSpacingValue", (System.Object) vals);
			// The update flag is stored as the integer 1 or 0, next to the two spacing values
			// taken from the point.
			ConfigHelper.setProperty(setup, Config._int, "#pixelSpacingUpdate", (System.Object) new java.lang.Integer(update?1:0));
			partialModel.add(1074221063, (System.Object) setup);
		}
		
		/// <summary> Get true-size printing state.</summary>
		public virtual bool getTrueSize()
		{
			return trueSize;
		}
		
		/// <summary> Set true-size printing state; reports an error if the printer does not support it.</summary>
		public virtual void  setTrueSize(bool trueSize)
		{
			// A request for true size that the printer and medium cannot meet leaves the value
			// false, reports the error and fires TRUE_SIZE so listeners can read the state again.
			if (trueSize)
			{
				if (isTrueSizeSupported())
					this.trueSize = trueSize;
				else
				{
					this.trueSize = false;
					fireError(TRUE_SIZE_PRINTER_ERROR_MSG);
					fireParamChanged(ParamIdentity.TRUE_SIZE);
				}
			}
			else
			{
				this.trueSize = trueSize;
			}
			// The preview is refreshed whether the value changed or not.
			updatePreview();
		}
		
		private void  clusterComplete(lornevia.data.DataCluster cluster)
		{
			// Walks down to the first series of the first study of the first patient. It returns
			// without writing anything if any level is empty.
			DataNode root = cluster.getRoot();
			if (root.children().size() == 0)
				return ;
			DataNode pat = (DataNode) root.children().@get(0);
			if (pat.children().size() == 0)
				return ;
			DataNode stud = (DataNode) pat.children().@get(0);
			if (stud.children().size() == 0)
				return ;
			DataNode ser = (DataNode) stud.children().@get(0);
			if (ser.children().size() == 0)
				return ;
			// The patient name is changed the same way as in deriveSuffix: each character in the
			// set < > \ * ? / : becomes '#'.
			System.String patName = pat.getStringAt(1048592, 0, null);
			System.Text.StringBuilder patNameBuff = new System.Text.StringBuilder(patName);
			int idx = 0;
			while (idx < patNameBuff.Length)
			{
				char ch = patNameBuff[idx];
				switch (ch)
				{
					
					case '<': 
					case '>': 
					case '\\': 
					case '*': 
					case '?': 
					case '/': 
					case ':': 
						
						patNameBuff[idx] = '#';
						break;
					
					default: 
						break;
					
				}
				++idx;
			}
			java.util.Date date = new java.util.Date();
			//surrogate for windows doesn't like ':' in filenames
			System.String dateStr = date.ToString().Replace(':', '.');
			// Every completed capture goes into a new directory under the capture path, named
			// "temp_" followed by the current date with ':' replaced by '.'.
			System.String savePath = getCapturePath() + "temp_" + dateStr;
			// If the directory cannot be created, an error is logged and nothing is written.
			if (!initializeSaveDirectory(savePath))
			{
				logger.error("Could not create save directory.");
				return ;
			}
			for (int i = 0; i < ser.children().size(); i++)
			{
				DataNode image = (DataNode) ser.children().@get(i);
				// Each image is completed with its patient, study and series before it is written.
				SCCompositeIOD.complete(pat, stud, ser, image);
				System.String SOPInstanceUID = image.getStringAt(524312, 0, null);
				// Each file is named after the SOP instance UID of its image, with the ".dcm"
				// extension.
				System.String fileLocation = savePath + "/" + SOPInstanceUID + SAVE_EXTENSION;
				lornevia.data.dicom.DcmWriter outDCM = new lornevia.data.dicom.DcmWriter(fileLocation);
				if (ctx != null)
					outDCM.setDicomContext(ctx);
				outDCM.beginUpdate();
				outDCM.beginDataset(image.getStringAt(524310, 0));
				writeDataSet(outDCM, image);
				DataSetDefinition patientDef = ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Patient);
				DataNode node = image.getParent();
				// The image's own attributes are written first, then those of each ancestor. The
				// walk stops after the first node whose definition derives from the Patient
				// definition, so patient data is the last to be written.
				while (true)
				{
					writeDataSet(outDCM, node);
					if (node.definition().isDerivedFrom(patientDef))
						break;
					node = node.getParent();
				}
				outDCM.endDataset();
				outDCM.endUpdate();
			}
			// Listeners receive the directory and the changed patient name, not the individual
			// file paths.
			SecCaptureSavedEvent ev = new SecCaptureSavedEvent(this, this, savePath, patNameBuff.ToString());
			fireSecCaptureSaved(ev);
		}
		
		private void  writeDataSet(lornevia.data.DataTransformer wrt, DataSet set)
		{
			// Handles three cases for each attribute. A sequence writes each of its items
			// recursively. An attribute with no values that is not a database null is written
			// once, as an empty array. Any other attribute is written once per value, with the
			// same tag.
			java.util.Iterator itr = set.iterator();
			while (itr.hasNext())
			{
				lornevia.data.model.DataAttribute next = (lornevia.data.model.DataAttribute) itr.next();
				if (next is lornevia.data.model.SequenceAttribute)
				{
					// Each item is taken before its sequence is begun. If beginSequence returns
					// false, that item is skipped and the loop moves on.
					java.util.Iterator iter = next.iterator();
					while (iter.hasNext())
					{
						lornevia.data.model.DataSet item = (lornevia.data.model.DataSet) iter.next();
						if (wrt.beginSequence(next.tag()))
						{
							if (item != null)
								writeDataSet(wrt, item);
							wrt.endSequence();
						}
					}
				}
				else if (next.size() == 0 && !next.isDBNull())
					wrt.addAttribute(next.tag(), (System.Object) next.toArray());
				else
				{
					for (int i = 0; i < next.size(); i++)
						wrt.addAttribute(next.tag(), next.getAt(i));
				}
			}
		}
		
		/// <summary> Check if we allow true size printing.</summary>
		/// <returns> Returns true if true size is set and neither secondary capture nor print to file is selected.</returns>
		private bool checkTrueSize()
		{
			bool ts;
			// True size applies only to hardcopy output; selecting secondary capture or file
			// output turns it off here.
			if (trueSize == true && getSecondaryCapture() == false && getPrintToFile() == false)
				ts = true;
			else
				ts = false;
			return ts;
		}
		
		/// <summary> Compares given boolean value with current truesize.  If different, attempts to
		/// set truesize and notifies listeners if it succeeded.</summary>
		private void  updateTrueSize(bool value)
		{
			// When the value already matches, nothing changes and no event is fired.
			if (trueSize != value)
			{
				setTrueSize(value);
				// TRUE_SIZE is fired only when setTrueSize reached the requested value. When
				// setTrueSize refuses a request for true size, it has already fired the event
				// itself. For example, changing from true to false fires one event.
				if (trueSize == value)
					fireParamChanged(ParamIdentity.TRUE_SIZE);
			}
		}
		/// <summary> Updates the model with the passed value and fires an event indicating the change in medium types.</summary>
		private void  updateMediumType(System.String value)
		{
			setMediumType(value);
			fireParamChanged(ParamIdentity.MEDIUM_TYPE);
		}
		/// <summary> Updates the model with the passed value and fires an event indicating the change in medium sizes.</summary>
		private void  updateMediumSize(System.String value)
		{
			setMediumSize(value);
			fireParamChanged(ParamIdentity.MEDIUM_SIZE);
		}
		
		/// <summary> Resumes printing on the selected printer, in the event it's suspended.</summary>
		public virtual void  resume()
		{
			System.String printer = getPrinter();
			// Does nothing when the printer name is null or blank, or when the connection does not
			// know the printer.
			if (printer != null && StringImpl.trim(printer).Length > 0)
			{
				lornevia.toolkit.hardcopy.Printer j = this.hardcopy.getPrinter(printer);
				if (j != null)
					j.resume();
			}
		}
		
		/// <summary> Add a listener for SecCaptureSavedEvents.</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void  addSecCaptureSavedListener(FilmComposerController.SecCaptureSavedListener l)
		{
			// Synchronized on the controller instance, like removeSecCaptureSavedListener. No
			// duplicate check is made, so adding the same listener twice keeps two entries.
			savedListeners.add(l);
		}
		/// <summary> Remove a listener for SecCaptureSavedEvents.</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void  removeSecCaptureSavedListener(FilmComposerController.SecCaptureSavedListener l)
		{
			savedListeners.remove((System.Object) l);
		}
		
		/// <summary> Add a listener for OutputEvents.</summary>
		public virtual void  addOutputListener(FilmComposerController.OutputListener listener)
		{
			if (!filmcomposerOutputListeners.contains(listener))
				filmcomposerOutputListeners.add(listener);
		}
		/// <summary> Remove a listener for OutputEvents.</summary>
		public virtual void  removeOutputListener(FilmComposerController.OutputListener listener)
		{
			// The contains check means that removing a listener that was never added does nothing.
			if (filmcomposerOutputListeners.contains(listener))
				filmcomposerOutputListeners.remove((System.Object) listener);
		}
		
		/// <summary>Event as sent to SecCaptureSavedListeners.</summary>
		[com.ms.vjsharp.cor.InnerAttribute()]
		public class SecCaptureSavedEvent:java.util.EventObject
		{
			/// <summary>
			/// The directory that clusterComplete created for the capture.
			/// </summary>
			private System.String path;
			/// <summary>
			/// The patient name as clusterComplete changed it, with characters such as ':' and '/'
			/// replaced by '#'.
			/// </summary>
			private System.String patientName;
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private FilmComposerController controller;
			public SecCaptureSavedEvent(FilmComposerController b, System.Object source, System.String path, System.String patient):base(source)
			{
				controller = b;
				// Calling GetType on a null controller throws, so the event cannot be built
				// without a controller.
				if (b == null)
					b.GetType();
				this.path = path;
				this.patientName = patient;
			}
			/// <summary>Get the path (without file name) to where the image was saved.</summary>
			public virtual System.String getPath()
			{
				return path;
			}
			/// <summary>Get the name of the patient that the image was captured for.</summary>
			public virtual System.String getPatientName()
			{
				return patientName;
			}
		}
		
		/// <summary>
		/// Follows the currency dataset of one source viewer. It updates the controller's
		/// sourceViewer when that viewer is marked "Y", and its select and unselect methods write
		/// the value that findSelectedViewer's second pass reads.
		/// </summary>
		[com.ms.vjsharp.cor.InnerAttribute()]
		public class CurrencyListener:lornevia.data.model.StateChangeListener
		{
			public readonly lornevia.imaging.viewer.Viewer viewer;
			public readonly int index;
			public readonly lornevia.data.model.DataSet currency;
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private FilmComposerController controller;
			/// <summary>
			/// The listener attaches only if the viewer's model has a currency dataset.
			/// </summary>
			public CurrencyListener(FilmComposerController b, lornevia.imaging.viewer.Viewer viewer, int index)
			{
				controller = b;
				if (b == null)
					b.GetType();
				this.viewer = viewer;
				this.index = index;
				this.currency = (lornevia.data.model.DataSet) viewer.getModel().getAt(1074221314, 0);
				if (currency != null)
					currency.addListener(this);
			}
			public virtual void  unselect()
			{
				// The shared flag stays set during the write, so occurred returns early for any
				// change event raised meanwhile. The flag is then cleared.
				FilmComposerController.updatingCurrency = true;
				// -1 is the value findSelectedViewer's second pass treats as not selected. The
				// controller's source viewer is then cleared.
				currency.setAt(1074221068, 0, - 1);
				controller.sourceViewer = null;
				FilmComposerController.updatingCurrency = false;
			}
			public virtual void  select()
			{
				FilmComposerController.updatingCurrency = true;
				// 0 makes findSelectedViewer's second pass pick this viewer, and the controller's
				// source is set to the viewer directly.
				currency.setAt(1074221068, 0, 0);
				controller.sourceViewer = this.viewer;
				FilmComposerController.updatingCurrency = false;
			}
			public virtual void  dispose()
			{
				if (currency != null)
					currency.removeListener(this);
			}
			public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent event_Renamed)
			{
				// Changes made by select and unselect are ignored.
				if (FilmComposerController.updatingCurrency)
					return ;
				// Only a "Y" value, compared without case, selects this viewer. Any other change
				// leaves the current selection alone.
				if (StringImpl.equalsIgnoreCase(currency.getStringAt(1074221316, 0, ""), "Y"))
					controller.sourceViewer = this.viewer;
			}
		}
		
		public sealed partial class Model
		{
			/// <summary>
			/// Property names for the dialog model. Several of them, such as "#Layouts",
			/// "#IsPrintToFile" and "#PrintToFileName", appear as literals in the controller's
			/// ConfigHelper calls.
			/// </summary>
			public class Property
			{
				public const System.String SHOW_DEBUG_TAB = "#ShowDebugTab";
				public const System.String SHOW_ERROR_MESSAGES = "#ShowErrorMessages";
				public const System.String LAYOUTS = "#Layouts";
				public const System.String IS_PRINT_TO_FILE = "#IsPrintToFile";
				public const System.String IS_SECONDARY_CAPTURE = "#IsSecondaryCapture";
				public const System.String SECONDARY_CAPTURE_PATH = "#SecondaryCapturePath";
				public const System.String SERIES_DESCRIPTION = "#SeriesDescription";
				public const System.String LAYOUT_NAME = "#Layout";
				public const System.String FONT_SIZE = "#FontSize";
				public const System.String SHOW_CAPTURE_QUICK = "#ShowCaptureQuick";
				public const System.String SHOW_CAPTURE_PROTOCOL = "#ShowCaptureProtocol";
				public const System.String SHOW_CAPTURE_PAGE = "#ShowCapturePage";
				public const System.String SHOW_CAPTURE_ALL = "#ShowCaptureAll";
				public const System.String SHOW_DELETE_CELL = "#ShowDeleteCell";
				public const System.String SHOW_DELETE_PAGE = "#ShowDeletePage";
				public const System.String SHOW_ADD_PAGE = "#ShowAddPage";
				public const System.String SHOW_GAMMA_CONTROLS = "#ShowGammaControls";
				public const System.String CAPTURE_CELL = "#Capture_Cell";
				public const System.String CAPTURE_PAGE = "#Capture_Page";
				public const System.String CAPTURE_ALL = "#Capture_All";
				public const System.String CAPTURE_QUICK = "#Capture_Quick";
				public const System.String CAPTURE_PROTOCOL = "#Capture_Protocol";
				public const System.String SHOW_TRUE_SIZE = "#ShowTrueSize";
				public const System.String SHOW_PRINTING_STATE = "#ShowPrintingState";
				public const System.String SHOW_RESUME = "#ShowResume";
				public const System.String PRINT_TO_FILE_PATH = "#PrintToFileName";
			}
			public static DataSet model;
		}
		
		/// <summary>
		/// Identifiers passed to fireParamChanged, so listeners can tell which dialog value to read
		/// again.
		/// </summary>
		public sealed class ParamIdentity
		{
			public static System.String PRINTER_LIST = "PrinterList";
			public static System.String MEDIUM_TYPE_LIST = "MediumTypeList";
			public static System.String MEDIUM_SIZE_LIST = "MediumSizeList";
			public static System.String PRINTER = "Printer";
			public static System.String MEDIUM_TYPE = "MediumType";
			public static System.String MEDIUM_SIZE = "MediumSize";
			public static System.String TRUE_SIZE = "TrueSize";
			public static System.String PRINTING_STATE = "PrintingState";
		}
		
		public sealed class OutputType
		{
			public const int PRINT = 0;
			public const int SECONDARYCAPTURE = 1;
		}
		
		/// <summary>
		/// capture and printAsync begin with CANCELLED and switch to COMPLETED only after the job
		/// is submitted or every sheet has been sent.
		/// </summary>
		public sealed class OutputStatus
		{
			public const int STARTED = 0;
			public const int COMPLETED = 1;
			public const int CANCELLED = 2;
		}
		
		///<summary> Encapsulates event data for OutputListeners.</summary>
		[com.ms.vjsharp.cor.InnerAttribute()]
		public class OutputEvent:java.util.EventObject
		{
			private int outputType;
			private int outputStatus;
			private int numOutputsExpected;
			/// <summary>
			/// Holds one list per output.
			/// </summary>
			private java.util.List[] imageNodesList;
			private lornevia.data.DataCluster secondaryCaptureCluster;
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private FilmComposerController controller;
			/// <summary>
			/// objs holds the Integer status, the Integer expected count, the List array of outputs
			/// and, for secondary capture, the DataCluster. The -1 defaults below are overwritten
			/// from objs.
			/// </summary>
			public OutputEvent(FilmComposerController b, System.Object source, System.Object[] objs, int type):base(source)
			{
				controller = b;
				if (b == null)
					b.GetType();
				this.outputType = - 1;
				this.outputStatus = - 1;
				this.numOutputsExpected = - 1;
				this.imageNodesList = null;
				this.secondaryCaptureCluster = null;
				this.outputType = type;
				this.outputStatus = ((java.lang.Integer) objs[0]).intValue();
				this.numOutputsExpected = ((java.lang.Integer) objs[1]).intValue();
				this.imageNodesList = (java.util.List[]) objs[2];
				// A null list array becomes an empty one, so getNumOutputs returns 0 instead of
				// throwing.
				if (imageNodesList == null)
					this.imageNodesList = new java.util.List[0];
				// The cluster is read only for secondary capture events that have at least one
				// output list, so objs may be shorter in the other cases.
				if (outputType == FilmComposerController.OutputType.SECONDARYCAPTURE && imageNodesList.Length > 0)
					this.secondaryCaptureCluster = (lornevia.data.DataCluster) objs[3];
			}
			/// <returns> Number of results returned.</returns>
			public virtual int getNumOutputs()
			{
				return imageNodesList.Length;
			}
			/// <returns> Number of outputs expected.</returns>
			public virtual int getNumOutputsExpected()
			{
				return numOutputsExpected;
			}
			/// <returns> The status of the output process.</returns>
			public virtual int getStatus()
			{
				return outputStatus;
			}
			/// <returns> Output type: print or secondary capture.</returns>
			public virtual int getType()
			{
				return outputType;
			}
			/// <param name='page'> The zero based index for a sheet (or page).</param>
			/// <exception cref="java.lang.IndexOutOfBoundsException"> If the sheet is not less than getNumOutputs().</exception>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/IndexOutOfBoundsException;")]
			public virtual java.util.List getImageListAt(int page)
			{
				// Index checking at the upper end throws with the requested index and the list
				// size in the message.
				if (page >= imageNodesList.Length)
					throw new java.lang.IndexOutOfBoundsException("Index " + page + " was requested but image list has " + imageNodesList.Length + " items.");
				return imageNodesList[page];
			}
			/// <summary>Returns a cluster which can be used to determine details about generated secondary captures or null if this event does not pertain to secondary captures.</summary>
			public virtual lornevia.data.DataCluster getSecondaryCaptureDataCluster()
			{
				// Returns null for print events and for capture events without outputs, even if
				// objs held a cluster.
				if (this.outputType == FilmComposerController.OutputType.SECONDARYCAPTURE && imageNodesList.Length > 0)
					return secondaryCaptureCluster;
				return null;
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute()]
		public class PrinterSuspendListener:PrinterManager.Listener
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private FilmComposerController controller;
			/// <summary>
			/// The error reports the printer name and the details. PRINTING_STATE is then fired, so
			/// listeners can read getPrintingState again.
			/// </summary>
			public virtual void  printerSuspended(lornevia.toolkit.hardcopy.Printer source, System.String details)
			{
				controller.fireError(source.name + ":" + details);
				controller.fireParamChanged(FilmComposerController.ParamIdentity.PRINTING_STATE);
			}
			public virtual void  printerOperatorInfo(lornevia.toolkit.hardcopy.Printer source, System.String details)
			{
				controller.fireInfo(source.name + ":" + details);
			}
			/// <summary>
			/// Status changes, finished jobs and rebinds are accepted and ignored.
			/// </summary>
			public virtual void  printerStatusChange(lornevia.toolkit.hardcopy.Printer source)
			{
			}
			public virtual void  jobFinish(lornevia.toolkit.hardcopy.Printer printer, int jobId)
			{
			}
			public virtual void  preRebind()
			{
			}
			public virtual void  postRebind()
			{
			}
			public PrinterSuspendListener(FilmComposerController b)
			{
				controller = b;
				// As in the other inner classes, calling GetType throws when the controller is
				// null.
				if (b == null)
					b.GetType();
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute()]
		public class ProtocolsStatusSync:ProtocolPreviewController.StatusSync
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private FilmComposerController controller;
			/// <summary>
			/// The combined progress is the integer mean of both halves. For example, a protocol
			/// value of 81 and a job value of 40 give (81 + 40) / 2 = 60.
			/// </summary>
			public virtual void  statusUpdate(int percent)
			{
				controller.getProtocolsProgress = percent;
				controller.fireJobGenerationProgress((controller.getProtocolsProgress + controller.jobPrintProgress) / 2);
			}
			public ProtocolsStatusSync(FilmComposerController b)
			{
				controller = b;
				if (b == null)
					b.GetType();
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute()]
		public class JobPrintStatusSync:PrintJobCore.StatusSync
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private FilmComposerController controller;
			public virtual void  statusUpdate(int percent)
			{
				// Uses the same averaging as ProtocolsStatusSync, so the combined value only
				// reaches 100 when both halves are at 100.
				controller.jobPrintProgress = percent;
				controller.fireJobGenerationProgress((controller.getProtocolsProgress + controller.jobPrintProgress) / 2);
			}
			public JobPrintStatusSync(FilmComposerController b)
			{
				controller = b;
				if (b == null)
					b.GetType();
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute()]
		public class CaptureCompleteListener:lornevia.util.AsyncResult.Listener
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private FilmComposerController controller;
			public virtual void  completed(lornevia.util.AsyncResult result)
			{
				// The result's identity is expected to be the DataCluster that was passed to the
				// capture job. clusterComplete then writes its images to disk.
				lornevia.data.DataCluster cluster = (lornevia.data.DataCluster) result.identity();
				controller.clusterComplete(cluster);
			}
			public CaptureCompleteListener(FilmComposerController b)
			{
				controller = b;
				if (b == null)
					b.GetType();
			}
		}
		
		/// <summary>
		/// Listeners receive jobGenerationBegun, progress updates and then jobGenerationComplete,
		/// plus error and info messages. The message text comes from printer callbacks and from the
		/// true size check.
		/// </summary>
		public interface ControllerUISync:java.util.EventListener
		{
			void  error(System.String message);
			void  info(System.String message);
			void  jobGenerationBegun();
			void  jobGenerationProgress(int progressPercent);
			void  jobGenerationComplete();
		}
		/// <summary>
		/// beginOutputCreation and endOutputCreation each receive an OutputEvent, which carries the
		/// output type, the status, the expected count and the produced outputs.
		/// </summary>
		public interface OutputListener
		{
			void  beginOutputCreation(FilmComposerController.OutputEvent e);
			void  endOutputCreation(FilmComposerController.OutputEvent e);
		}
		/// <summary>
		/// paramID is one of the ParamIdentity strings.
		/// </summary>
		public interface ParamChangedNotification:java.util.EventListener
		{
			void  paramChanged(System.String paramID);
		}
		/// <summary>
		/// Called once for each completed capture cluster, after all of its files have been
		/// written.
		/// </summary>
		public interface SecCaptureSavedListener
		{
			void  saved(FilmComposerController.SecCaptureSavedEvent e);
		}
	}
}
