/*
 * Prints one sheet of a print job through a staged, asynchronous pipeline. submit stores the pump
 * and engine factory name, then posts InstantiatorTask. That task builds the presentation engine,
 * binds the hardcopy connection and printer, and applies the true-size and canvas settings. It
 * then posts GeneratorTask, which builds a Submitter and asks the window manager to export the
 * picture to BulkReader. BulkReader submits the picture and keeps the result, and
 * SheetPrinterListener compares that result's job id to finished jobs to finish the pump, or fails
 * it on suspension; any stage's exception also fails the pump, and dispose stops pending stages
 * through isDisposed.
 */
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.protocol;
using lornevia.imaging.viewer;
using lornevia.toolkit;
using lornevia.toolkit.hardcopy;
using lornevia.util;
using System;
using com.ms.vjsharp.cor;
using java.awt.geom;
using ArrayList = java.util.ArrayList;
using Runnable = java.lang.Runnable;
using Integer = java.lang.Integer;

namespace lornevia.imaging.hardcopy
{
	/// <summary> hardcopy print provider</summary>
[JavaInterfaces("1;lornevia/imaging/hardcopy/Job+Sheet;")]
	public sealed class HardcopySheet:ImagingAspect, Job.Sheet
	{
/// <summary> logger instance</summary>
		private static readonly Logger logger = Logger.getLogger(typeof(HardcopySheet));
/// <summary> trace level for debugging</summary>
		private static int trace = Logger.Level.DEBUG.intValue();
/// <summary> delay</summary>
		private const int POST_DELAY = 50;
/// <summary> the targeted printer</summary>
		private PrinterManager.Device printer = null;
/// <summary> protocol engine</summary>
		private PresentationEngine engine = null;
/// <summary> queue pump instance</summary>
		private QueuePump pump = null;
/// <summary> the image product instance</summary>
		private Picture picture = null;
/// <summary> the submitter
		/// </summary>
		private Submitter hcSubmitter = null;
/// <summary> the saved print job model</summary>
		private HardcopyPrintJobModel hpjModel = null;
/// <summary> the hardcopy connection
		/// </summary>
		private HardcopyConnection hardcopy = null;
/// <summary> the submit result</summary>
		private Submitter.SubmitResult result = null;
/// <summary> is this instance disposed?</summary>
		private bool isDisposed = false;
/// <summary> the softcopy factory name</summary>
		private System.String softcopy = null;
/// <summary> true size string</summary>
		private const System.String sTrueSize = "TRUE SIZE";
		
		/// <summary> is debug tracing enabled?</summary>
		private static bool isDebug()
		{
			// trace is set to the DEBUG value where it is declared, and nothing in this class
			// changes it.
			return trace == Logger.Level.DEBUG.intValue();
		}
		
		/// <summary> initiator process</summary>
		private Runnable instantator;
		
		/// <summary>
		/// First posted stage; its order matters because bindPrinter and getFrameInfo need the
		/// hardcopy connection that bindHardcopy sets, and the font and line-width adjustments
		/// reach the canvas through manager, which walks the engine's model.
		/// </summary>
		[JavaInterfaces("1;java/lang/Runnable;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class InstantiatorTask:Runnable
		{
			virtual public void run()
			{
                try
                {
                    if (isDebug())
                        logger.debug("running instantiator");
                    // Clearing the field first means dispose finds nothing to release for this
                    // stage; the isDisposed check then drops the work if dispose already ran.
                    Enclosing_Instance.instantator = null;
                    if (Enclosing_Instance.isDisposed)
                        return ;
                    // instantiate protocol
                    Enclosing_Instance.engine = new PresentationEngine(Enclosing_Instance.softcopy);
                    // The engine's model is this sheet's host data set, which ManagerSeeker later
                    // searches for the window manager.
                    Enclosing_Instance.engine.setModel(Enclosing_Instance.host());
                    Enclosing_Instance.bindHardcopy();
                    Enclosing_Instance.bindPrinter();
                    // A failed true-size check throws IllegalArgumentException here, which the
                    // catch below turns into pump.fail with the message.
                    Enclosing_Instance.updateTrueSize(Enclosing_Instance.engine);
                    Enclosing_Instance.adjustFixedFontFamily();
                    Enclosing_Instance.adjustFixedLineWidthFamily();
                    if (isDebug())
                        logger.debug("posting generator");
                    Postmaster postmaster = (Postmaster)Enclosing_Instance.factory().get("#Postmaster");
                    // The generator runs only if every step above succeeded, posted with the same
                    // 50 delay as this task.
                    postmaster.post(Enclosing_Instance.generator, HardcopySheet.POST_DELAY);
                }
                catch (System.Exception t)
                {
					// The exception is wrapped as a Java Throwable so the logger can take it and
					// the pump gets its text as the failure reason.
					java.lang.Throwable t2 = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(t);
					logger.error(t2);
					Enclosing_Instance.pump.fail(Enclosing_Instance, t2.ToString());
				}
			}
			public InstantiatorTask(HardcopySheet enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(HardcopySheet enclosingInstance)
			{
				this.enclosing_Instance = enclosingInstance;
			}
			private HardcopySheet Enclosing_Instance
			{
				get
				{
					return enclosing_Instance;
				}
				
			}
			private HardcopySheet enclosing_Instance;
		}
		
		/// <summary> generator process</summary>
		private Runnable generator;
		
		/// <summary>
		/// Second stage: builds the submitter and starts the export whose result arrives at
		/// BulkReader.
		/// </summary>
		[JavaInterfaces("1;java/lang/Runnable;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class GeneratorTask:Runnable
		{
			virtual public void  run()
			{
				try
				{
					int tdelay = HardcopySheet.POST_DELAY;
					int delay = 500;
					// With tdelay 50 and delay 500 the loop makes ten calls, at sum 0, 50, ...
					// 450, each waiting on the connection with 50.
					for (int sum = 0; sum < delay; sum += tdelay)
						Enclosing_Instance.connection().wait(tdelay, false);
					Enclosing_Instance.generator = null;
					if (isDebug())
						logger.debug("running generator");
					if (Enclosing_Instance.isDisposed)
						return ;
					// A null name makes ManagerSeeker accept the first composite holding this
					// engine.
					VirtualManager mgr = Enclosing_Instance.manager(null);
					DataSet smodel = Enclosing_Instance.generateSubmitterModel();
					// The canvas's colour byte order is copied into the submitter model before the
					// Submitter gets the model.
					ConfigHelper.setProperty(smodel, Config._ints, "#colorByteOrder", mgr.canvas().getColorByteOrder());
					Enclosing_Instance.hcSubmitter = new Submitter(Enclosing_Instance.hardcopy);
					Enclosing_Instance.hcSubmitter.setModel(smodel);
					if (isDebug())
						logger.debug("exporting bulk");
					// The reader is handed to the export, and its completed method later receives
					// the rendered Picture.
					mgr.export().notify(Enclosing_Instance.reader);
				}
				catch (System.Exception t)
				{
					java.lang.Throwable t2 = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(t);
					logger.error(t2);
					Enclosing_Instance.pump.fail(Enclosing_Instance, t2.ToString());
				}
			}
			public GeneratorTask(HardcopySheet enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(HardcopySheet enclosingInstance)
			{
				this.enclosing_Instance = enclosingInstance;
			}
			private HardcopySheet Enclosing_Instance
			{
				get
				{
					return enclosing_Instance;
				}
				
			}
			private HardcopySheet enclosing_Instance;
		}
		
		/// <summary> bulk listener</summary>
		private readonly AsyncResult.Listener reader;
		
		/// <summary>
		/// Receives the exported picture and submits it; this is the only place result and picture
		/// are set.
		/// </summary>
		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		public class BulkReader:AsyncResult.Listener
		{
			virtual public void  completed(AsyncResult ar)
			{
				if (isDebug())
					logger.debug("bulk available");
				// The picture travels as the async result's state; it is cast before the disposed
				// check so it can still be released.
				Picture pic = (Picture) ar.state();
				if (Enclosing_Instance.isDisposed)
				{
					// After dispose nobody else owns the picture, so it is disposed here instead
					// of being stored.
					if (pic != null)
						pic.dispose();
					return ;
				}
				Enclosing_Instance.picture = pic;
				try
				{
					// The stored result gives jobFinish the job id it matches against.
					Enclosing_Instance.result = Enclosing_Instance.hcSubmitter.submit(Enclosing_Instance.picture);
				}
				catch (System.Exception t)
				{
					java.lang.Throwable t2 = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(t);
					logger.error(t2);
					Enclosing_Instance.pump.fail(Enclosing_Instance, t2.ToString());
				}
			}
			public BulkReader(HardcopySheet enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(HardcopySheet enclosingInstance)
			{
				this.enclosing_Instance = enclosingInstance;
			}
			private HardcopySheet Enclosing_Instance
			{
				get
				{
					return enclosing_Instance;
				}
				
			}
			private HardcopySheet enclosing_Instance;
		}
		
		/// <summary> mananger seek strategy</summary>
		private readonly DataEntity.TraverseHandler mgrseeker;
		
		/// <summary>
		/// Traversal handler that finds the window manager aspect of a composite bound to this
		/// engine.
		/// </summary>
		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
		public class ManagerSeeker:DataEntity.TraverseHandler
		{
			virtual public System.Object handle(DataEntity candidate, System.Object relay, java.util.List path)
			{
				int composite = PresentationEngine.Model.Context.windowManagerInstance;
				if (candidate.name().Equals(PresentationEngine.Model.Composite.Name))
				{
					DataSet model = (DataSet) candidate;
					if (model.contains(Enclosing_Instance.engine))
					{
						// relay is the name passed to traverse; null matches any name, otherwise
						// it must equal the composite's name, read with an empty default.
						if (relay == null || relay.Equals(model.getStringAt(PresentationEngine.Model.Composite.name, 0, "")))
							return model.aspects(Enclosing_Instance.engine).get(composite);
					}
				}
				return null;
			}
			public ManagerSeeker(HardcopySheet enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(HardcopySheet enclosingInstance)
			{
				this.enclosing_Instance = enclosingInstance;
			}
			private HardcopySheet Enclosing_Instance
			{
				get
				{
					return enclosing_Instance;
				}
				
			}
			private HardcopySheet enclosing_Instance;
		}
		
		/// <summary> printer listener</summary>
		private PrinterManager.Listener printerListener;
		
		/// <summary>
		/// Reacts only to events for the bound printer, compared by name; the other callbacks do
		/// nothing.
		/// </summary>
		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/imaging/hardcopy/PrinterManager+Listener;")]
		public class SheetPrinterListener:PrinterManager.Listener
		{
			virtual public void printerSuspended(Printer source, System.String details)
			{
				if (source.name.Equals(Enclosing_Instance.printer.printer().name))
				{
					logger.info("printer suspended: " + source.name);
					// Suspension fails the whole sheet with the printer's details and stops
					// listening, so later events from this manager are ignored.
					Enclosing_Instance.pump.fail(Enclosing_Instance, details);
					Enclosing_Instance.printer.printerManager().removeListener(Enclosing_Instance.printerListener);
				}
			}
			virtual public void printerOperatorInfo(Printer source, System.String details)
			{
			}
			virtual public void printerStatusChange(Printer source)
			{
			}
			virtual public void jobFinish(Printer source, int jobId)
			{
				if (source.name.Equals(Enclosing_Instance.printer.printer().name))
				{
					// A job finish counts only when a submit result exists and its job id equals
					// the reported id, so other jobs on the same printer are ignored.
					if (Enclosing_Instance.result != null && Enclosing_Instance.result.getJobId() == jobId)
					{
						if (isDebug())
							logger.debug("job finished on printer: " + source.name);
						// The listener is removed before the pump is finished.
						Enclosing_Instance.printer.printerManager().removeListener(Enclosing_Instance.printerListener);
						Enclosing_Instance.pump.finish(Enclosing_Instance);
					}
				}
			}
			virtual public void preRebind()
			{
			}
			virtual public void postRebind()
			{
			}
			public SheetPrinterListener(HardcopySheet enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(HardcopySheet enclosingInstance)
			{
				this.enclosing_Instance = enclosingInstance;
			}
			private HardcopySheet Enclosing_Instance
			{
				get
				{
					return enclosing_Instance;
				}
				
			}
			private HardcopySheet enclosing_Instance;
		}
		
/// <summary> constructor for hardcopy render</summary>
/// <param name="host">the desired print job options
		/// </param>
/// <param name="factory">the factory that instantiated this actor
		/// </param>
		public HardcopySheet(DataSet host, ImagingContext factory):base(host, factory)
		{
			// Each helper is bound to this instance; hpjModel reads the first job options and
			// sheet options data sets of the host, with null defaults when absent.
			instantator = new InstantiatorTask(this);
			generator = new GeneratorTask(this);
			reader = new BulkReader(this);
			mgrseeker = new ManagerSeeker(this);
			printerListener = new SheetPrinterListener(this);
			hpjModel = new HardcopyPrintJobModel(this.host().getDataSetAt(Job.Model.jobOptions, 0, null), this.host().getDataSetAt(Job.Model.sheetOptions, 0, null));
		}
		
		/// <summary> release the resources held by this sheet</summary>
		public void  dispose()
		{
			// Repeated calls return at once; setting isDisposed first makes the pending tasks and
			// BulkReader stop or release their work.
			if (isDisposed)
				return ;
			isDisposed = true;
			if (isDebug())
				logger.debug("disposing sheet");
			instantator = null;
			generator = null;
			if (hcSubmitter != null)
			{
				hcSubmitter.dispose();
				hcSubmitter = null;
			}
			if (printer != null)
			{
				// Only a bound printer has this listener registered, because bindPrinter adds it
				// when it binds.
				printer.printerManager().removeListener(printerListener);
				printer = null;
			}
			if (picture != null)
			{
				picture.dispose();
				picture = null;
			}
			// The engine-instantiated parts are cleaned up using the job options from the engine's
			// model, only when an engine and model exist.
			if (engine != null && engine.getModel() != null)
			{
				DataSet jobOptions = (DataSet) engine.getModel().getAt(Job.Model.jobOptions, 0, null);
				PrintJobCore.cleanupInstantiatedSheet(engine, jobOptions);
			}
			result = null;
			hardcopy = null;
			hpjModel = null;
			engine = null;
			pump = null;
		}
		
/// <summary> set the softcopy factory name</summary>
/// <param name="pump">the pump to manage this sheet
		/// </param>
/// <param name="softcopy">the engine factory name
		/// </param>
		public void  submit(QueuePump pump, System.String softcopy)
		{
			// A sheet takes one submission: disposed sheets, a null factory name and a second call
			// all throw before any state changes.
			if (isDisposed)
				throw new java.lang.IllegalStateException("disposed");
			if (softcopy == null)
				throw new java.lang.NullPointerException("softcopy factory must be supplied");
			if (this.pump != null)
				throw new java.lang.IllegalStateException("sheet has already been submitted");
			this.pump = pump;
			this.softcopy = softcopy;
			// post the instatiator
			if (isDebug())
				logger.debug("posting instantator");
			Postmaster postmaster = (Postmaster) factory().get("#Postmaster");
			// Work continues on the Postmaster, so this method returns before the engine exists.
			postmaster.post(instantator, POST_DELAY);
		}
		
		/// <summary>
		/// How the printer lays out a frame the size of this sheet's surface on the sheet's medium
		/// (in its first format); null when the printer reports no formats or the sheet has no
		/// surface size.
		/// </summary>
		private Printer.FrameReply.FrameInfo getFrameInfo()
		{
			// Uses hardcopy and engine, so it is valid only after bindHardcopy and the engine have
			// been set.
			PrinterSync printer = new PrinterSync(hardcopy, hpjModel.getPrinter());
			Printer.FormatReply.Format[] formats = printer.getMediumFormats();
			DataSet surface = new ProtocolWrapper(engine, null).getActiveComposite().getDataSetAt(PresentationEngine.Model.Composite.surface, 0, null);
			if (formats == null || surface == null || !surface.contains(PresentationEngine.Model.Composite.Surface.size))
				return null;
			// The two values of the surface size are passed as an int pair, e.g. {1024, 768}.
			int[] size = new int[] { surface.getIntAt(PresentationEngine.Model.Composite.Surface.size, 0), surface.getIntAt(PresentationEngine.Model.Composite.Surface.size, 1) };
			// The frame info is requested for the configured medium type and size, using the id of
			// the first listed format.
			return printer.getFrameInfo(hpjModel.getMediumType(), hpjModel.getMediumSize(), formats[0].id, size);
		}

/// <summary> update the override image pixel spacing in protocol engine</summary>
/// <param name="engine">the protocol engine
		/// </param>
		private void  updateTrueSize(PresentationEngine engine)
		{
			// Each visible component is checked; only viewers with a DataView on the first pin of
			// their #DataPort and both an image and a presentation at point 0 are considered.
			HardcopySheet pthis = this;
			Printer.FrameReply.FrameInfo info = getFrameInfo();
			ProtocolWrapper pw = new ProtocolWrapper(engine, null);
			ArrayList visibles = pw.getVisibleComponents();
			java.util.Iterator iter = visibles.iterator();
			while (iter.hasNext())
			{
				System.String key = (System.String) iter.next();
				System.Object inst = pw.getInstance(key);
				if (inst is Viewer)
				{
					Viewer viewer = (Viewer) inst;
				Port port = viewer.port("#DataPort");
					if (port == null || port.count() == 0 || (!(port.pin(0).wire() is DataView)))
					continue;
					DataView inputDV = (DataView) port.pin(0).wire();
					DataNode imageDN = inputDV.image(new DataPoint(0));
					DataNode presDN = inputDV.presentation(new DataPoint(0));
					if (imageDN == null || presDN == null)
					continue;
					if (presDN.contains(7340122))
					{// Contains PR graphic layer sequence
						DataSet graphicLayerSeq = presDN.getDataSetAt(7340122, 0, null); // Should only have one sequence item
						if (graphicLayerSeq.contains(7340288))
						{
							// Only a presentation whose type here equals "TRUE SIZE" gets the
							// override; other sheets keep their viewers untouched.
							System.String type = (System.String) graphicLayerSeq.getAt(7340288, 0);
							if (type != null && type.Equals(sTrueSize))
							{
								if (!(pthis.checkImageAttributes(graphicLayerSeq, imageDN)))
							{
									throw new java.lang.IllegalArgumentException("The images cannot be printed as true size.");
								}
								// The printer's millimetres per pixel must be positive on both
								// axes; e.g. mmpixel {0.1, 0.1} becomes a 0.1 by 0.1 spacing
								// override with update on.
								if (info != null && info.mmpixel[0] > 0 && info.mmpixel[1] > 0)
							{
									Point2D pixelSpacing = new Point2D.Double(info.mmpixel[0], info.mmpixel[1]);
									pthis.setViewerPixelSpacing(viewer, pixelSpacing, true);
								}
								else
								{
									throw new java.lang.IllegalArgumentException("The selected printer either does not support true-size " +
											"printing or is not configured for true-size printing.");
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns true only when the pixel spacing has exactly two positive values, taking it
		/// first from the presentation set and otherwise from the image.
		/// </summary>
		private bool checkImageAttributes(DataSet da, DataNode image)
		{
			double[] imagePixelSpacing;
			if (da == null || image == null)
				return false;
			
			if (da.includes(7340289))
			{
				// A spacing already stored in the presentation set wins over the image's own
				// spacing.
				imagePixelSpacing = (double[]) da.get(7340289).toArray();
			}
			else
			{
				imagePixelSpacing = ImagingUtility.getPixelSpacing(image, null);
				if (imagePixelSpacing != null)
				{
					// A spacing found on the image is written back into the presentation set at
					// indexes 0 and 1, so later checks find it there.
					da.setAt(7340289, 0, imagePixelSpacing[0]);
					da.setAt(7340289, 1, imagePixelSpacing[1]);
				}
			}
			// For example {0.2, 0.2} passes, while {0.2, 0}, a single value or null fail.
			return imagePixelSpacing != null && imagePixelSpacing.Length == 2 && imagePixelSpacing[0] > 0 && imagePixelSpacing[1] > 0;
		}
		
/// <summary> Sets the viewer's pixel spacing override and whether it is to be applied.</summary>
/// <param name="viewer">the viewer needing set
		/// </param>
/// <param name="pixelSpacing">- the pixel spacing
		/// </param>
/// <param name="update">- whether the pixelSpacing should be used or not.
		/// </param>
		private void  setViewerPixelSpacing(Viewer viewer, Point2D pixelSpacing, bool update)
		{
			// The point is flattened to {x, y} to match the double-array property.
			double[] pixelSpacingArray = new double[]{pixelSpacing.getX(), pixelSpacing.getY()};
			DataSet viewerModel = viewer.getModel();
			DataSet cfgDSet = ConfigHelper.getPropertyDataSet(viewerModel, "#pixelSpacing");
			
			// Remove any old pixel spacing config first
			if (cfgDSet != null)
				viewerModel.remove(1074221063, cfgDSet);
			
			// Set the values in the ViewerModel
			cfgDSet = ConfigHelper.create("#pixelSpacing");
			DataAttribute da = ContextBroker.infospace().createDataAttribute(1074221063);
			cfgDSet.set(da);
			ConfigHelper.setProperty(cfgDSet, Config._doubles, "#pixelSpacingValue", pixelSpacingArray);
			// update is stored as an int, 1 when the override applies and 0 when not.
			ConfigHelper.setProperty(cfgDSet, Config._int, "#pixelSpacingUpdate", new Integer((update?1:0)));
			viewerModel.add(1074221063, cfgDSet);
		}
		
		/// <summary> bind to the targeted printer</summary>
		private void  bindPrinter()
		{
			// Binding happens only once; the listener is added only on a successful bind, after
			// the printer name and lookup checks pass.
			if (printer == null)
			{
				System.String name = hpjModel.getPrinter();
				if (name == null)
					throw new java.lang.IllegalArgumentException("options do not specify printer");
				// The printer manager is obtained for the hardcopy connection, so bindHardcopy
				// must run first.
				PrinterManager manager = PrinterManager.getInstance(hardcopy);
				printer = manager.getPrinter(name);
				if (printer == null)
					throw new java.lang.IllegalArgumentException("printer not found: " + name);
				manager.addListener(printerListener);
			}
		}
		
		/// <summary> bind to the targeted hardcopy connection</summary>
		private void  bindHardcopy()
		{
			if (hardcopy != null)
				return ; // already bound
			System.String hcmoniker = hpjModel.getHardcopyMoniker();
			if (hcmoniker == null)
				throw new java.lang.IllegalArgumentException("#HardcopyMoniker not found in job options");
			// The moniker from the job options is resolved through the factory; an unknown one
			// yields null and throws.
			hardcopy = (HardcopyConnection) factory().get(hcmoniker);
			if (hardcopy == null)
				throw new java.lang.IllegalArgumentException("Invalid hardcopy moniker specified: " + hcmoniker);
		}
		
		/// <summary> adjust the fixed font setting</summary>
		private void  adjustFixedFontFamily()
		{
			HardcopySheet pthis = this;
			Configurator configurator = Configurator.getInstance(connection());
			// The family comes from the configurator item and is passed to the canvas unchanged.
			System.String family = configurator.getItem("VwPr.FixedFontFamily");
			pthis.manager(null).canvas().setFixedFontFamily(family);
		}
		
/// <summary> adjust the fixed line width coefficient setting</summary>
		private void  adjustFixedLineWidthFamily()
		{
			HardcopySheet pthis = this;
			// The whole coefficient list is passed to the canvas as one comma-separated string.
			System.String coefficient = "1,1.0,999,1.0, 1000,2.0,1499,2.0, 1500,2.5,1999,2.5, 2000,3.0,2499,3.0, 2500,3.5,2999,3.5, 3000,4.0,3499,4.0, 3500,4.5,3999,4.5, 4000,5.0,4499,5.0, 4500,5.5";
			pthis.manager(null).canvas().setFixedLineWidthFamily(coefficient);
		}
		
		/// <summary> extract the named virtual manager</summary>
/// <param name="name">the manager name</param>
/// <returns>the manager
		/// </returns>
		private VirtualManager manager(System.String name)
		{
			// Traverses the engine's model with ManagerSeeker, so it needs a bound engine; name
			// selects the composite, null meaning any.
			return (VirtualManager) engine.getModel().traverse(mgrseeker, name);
		}
		
		/// <summary> extract the shared files specified</summary>
/// <param name="jobOptions">the job options
		/// </param>
/// <returns>the array of shared files
		/// </returns>
		[JavaFlags(12)]
		public static System.String[] getSharedFiles(DataSet jobOptions)
		{
			// Every missing step, whether null options, no sharedFiles property or no file
			// attribute, yields an empty array rather than null.
			if (jobOptions == null)
				return new System.String[0];
			DataSet proto = ConfigHelper.getPropertyDataSet(jobOptions, "sharedFiles");
			if (proto == null)
				return new System.String[0];
			DataAttribute files = proto.get(1074221060);
			if (files == null)
				return new System.String[0];
			return (System.String[]) files.toArray();
		}
		
		/// <summary> generate the submitter model</summary>
/// <returns>the generated model
		/// </returns>
		private DataSet generateSubmitterModel()
		{
			DataSet smodel = lornevia.core.ContextBroker.infospace().createDataSet(Config.Element);
			// The printer name is trimmed and always written; bindPrinter has already failed if it
			// was null.
			ConfigHelper.setProperty(smodel, Config.textValue, "printer", hpjModel.getPrinter().Trim());
			System.String str = hpjModel.getFile();
			// Optional fields are written only when non-blank and always trimmed, so "  " is left
			// out and " A4 " becomes "A4".
			if (str != null && str.Trim().Length > 0)
				ConfigHelper.setProperty(smodel, Config.textValue, "file", str.Trim());
			str = hpjModel.getMediumType();
			if (str != null && str.Trim().Length > 0)
				ConfigHelper.setProperty(smodel, Config.textValue, "mediatype", str.Trim());
			str = hpjModel.getMediumSize();
			if (str != null && str.Trim().Length > 0)
				ConfigHelper.setProperty(smodel, Config.textValue, "mediasize", str.Trim());
			str = hpjModel.getMediumOrientation();
			if (str != null && str.Trim().Length > 0)
				ConfigHelper.setProperty(smodel, Config.textValue, "orientation", str.Trim());
			// Copies are at least one: 0 or -2 become 1, while 3 stays 3, and the count is stored
			// as text.
			int copies = (int) System.Math.Max(hpjModel.getCopies(), 1);
			ConfigHelper.setProperty(smodel, Config.textValue, "copies", System.Convert.ToString(copies));
			// Gamma is written only when enabled and both parts are non-blank; gamma "2.2" with
			// crossover "128" gives "#2.2:128".
			if (hpjModel.getUseGammaCorrection() && hpjModel.getGamma().Trim().Length > 0 && hpjModel.getCrossOver().Trim().Length > 0)
				ConfigHelper.setProperty(smodel, Config.textValue, "gamma", "#" + hpjModel.getGamma().Trim() + ':' + hpjModel.getCrossOver().Trim());
			return smodel;
		}
	}
}
