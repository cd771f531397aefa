/*
 * Hosts a tabbed film-composition dialog over a FilmComposerController that can print sheets to a
 * printer, print them to a file or save them as secondary captures. The constructor builds the
 * callback handlers and hooks the converter port listener, then runs InitializeComponent and
 * postInitGUI. postInitGUI creates the shared ProtocolPreview, the controller and both capturers,
 * and fills every control from configuration and controller state. Controller and capture
 * callbacks flow back through the nested handler classes, which update controls and relay events
 * to registered listeners. The shared updatingUI flag separates programmatic refreshes from user
 * edits, and Dispose detaches the handlers before the controller is torn down.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using com.ms.vjsharp.lang;
using java.lang;
using java.text;
using java.util;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using lornevia.imaging.viewer;
using lornevia.imaging.protocol;

namespace lornevia.imaging.hardcopy
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal;")]
	public partial class FilmComposerUserControl : System.Windows.Forms.UserControl, lornevia.core.Portal
	{
		private static readonly Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(FilmComposerUserControl)));
		/// <summary>
		/// Shared by every instance; the slot stays null until getLrmInstance binds it, and the
		/// array itself is the lock that method takes.
		/// </summary>
		private static readonly LocaleResourceManager[] lrm = new LocaleResourceManager[1];

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtDebugExistingSheet;
		private System.Windows.Forms.Button cmdDebugPrintExisting;
		private System.Windows.Forms.Button cmdDebugBrowseExisting;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.CheckBox chkDebugCleanupCachedData;

		/// <summary>
		/// Base name passed to getStringResource for the tab font family and for the error and
		/// information box titles.
		/// </summary>
		private const string resourceFileBaseName = "lornevia.imaging.hardcopy.resources.HardCopyResource";
		/// <summary>
		/// Created in postInitGUI together with editor, preview and both capturers, so none of
		/// these is usable until the constructor has finished.
		/// </summary>
		private FilmComposerController controller;
		private PrintJobEditor editor;
		private PrintPreview preview;
		private CellCapturer cellCapturer;
		private ProtocolCapturer protocolCapturer;

		/// <summary>
		/// Written only by setMode; 1 selects secondary-capture saving, 0 selects printing, and
		/// getDialogTitle reads it.
		/// </summary>
		private int mode;
		/// <summary>
		/// Static, so the count runs across all instances and is never reset; addUserTab reads it
		/// for the page name and tab index, then increments it.
		/// </summary>
		private static int userTabNumber;
		/// <summary>
		/// Both fields start null and are set only together through setSourceProtocol.
		/// </summary>
		private PresentationEngine sourceProtocol;
		private String sourceComposite;

		/// <summary>
		/// Backs every Portal member of this control; it defines the single "#CONVERTER" port whose
		/// connections ConverterPortHandler forwards.
		/// </summary>
		private PortalImpl portal;

		/// <summary>
		/// True while code fills controls from the controller, in updateGUIState and
		/// ParamChangedHandler.paramChanged.
		/// </summary>
		private bool updatingUI;

		/// <summary>
		/// Watches the preview options data set once postInitGUI binds it; PreviewQualifier accepts
		/// every data set, and previewListener receives the changes.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public DataSentry previewSentry;

		private System.Windows.Forms.Button cmdPrint;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tpCompose;
		private System.Windows.Forms.TabPage tpPrinter;
		private System.Windows.Forms.TabPage tpOptions;
		private System.Windows.Forms.TabPage tpStatus;
		private System.Windows.Forms.Button cmdGoFirst;
		private System.Windows.Forms.Button cmdGoPrev;
		private System.Windows.Forms.Button cmdGoLast;
		private System.Windows.Forms.Button cmdGoNext;
		private System.Windows.Forms.ComboBox cmbLayout;
		private System.Windows.Forms.Label lblLayout;
		private System.Windows.Forms.ComboBox cmbCapture;
		private System.Windows.Forms.Button cmdCapture;
		private System.Windows.Forms.ComboBox cmbDelete;
		private System.Windows.Forms.Label lblSheet;
		private System.Windows.Forms.Label lblPrinter;
		private System.Windows.Forms.Label lblSource;
		private System.Windows.Forms.Label lblFilmSize;
		private System.Windows.Forms.ComboBox cmbPrinter;
		private System.Windows.Forms.Button cmdResume;
		private System.Windows.Forms.TextBox txtPrintingState;
		private System.Windows.Forms.ComboBox cmbSource;
		private System.Windows.Forms.ComboBox cmbFilmSize;
		private System.Windows.Forms.Label lblCopies;
		private System.Windows.Forms.CheckBox chkTrueSize;
		private System.Windows.Forms.CheckBox chkPrintToFile;
		private System.Windows.Forms.Label lblOrientation;
		private System.Windows.Forms.RadioButton rbOrientPortrait;
		private System.Windows.Forms.RadioButton rbOrientLandscape;
		private System.Windows.Forms.CheckBox chkGammaCorrection;
		private System.Windows.Forms.ColumnHeader colJobName;
		private System.Windows.Forms.ColumnHeader colStatus;
		private System.Windows.Forms.ColumnHeader colPages;
		private System.Windows.Forms.ColumnHeader colPrinter;
		private System.Windows.Forms.ListView lvStatus;
		private System.Windows.Forms.Button cmdDelete;
		private System.Windows.Forms.TextBox txtCopies;
		private System.Windows.Forms.TextBox txtScreenSize;
		private System.Windows.Forms.Label lblScreenSize;
		private System.Windows.Forms.ComboBox cmbFileFormat;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.TextBox txtCrossover;
		private System.Windows.Forms.TextBox txtGamma;
		private System.Windows.Forms.Label lblCrossover;
		private System.Windows.Forms.Label lblGamma;
		private System.Windows.Forms.Label lblFileFormat;
		private System.Windows.Forms.Timer tmrStatus;
		private System.Windows.Forms.TabPage tpDebug;
		private System.Windows.Forms.Button cmdDebugCapture;
		private System.Windows.Forms.Label lblDebugFilename;
		private System.Windows.Forms.TextBox txtDebugFilename;
		private System.Windows.Forms.ComboBox cmbBitDepth;
		private System.Windows.Forms.Label lblBitDepth;
		private System.Windows.Forms.Label lblDebugCaptureMainViewer;
		private System.Windows.Forms.ComboBox cmbQuality;
		private System.Windows.Forms.Label lblQuality;
		private ProtocolPreview protocolPreview;
		private System.Windows.Forms.Button cmdAddPage;
		private System.Windows.Forms.CheckBox chkPrintHeader;
		private System.Windows.Forms.CheckBox chkPrintFooter;
		private System.Windows.Forms.CheckBox chkFontScaleToCell;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button cmdCancelJobs;
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Panel panel6;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Built once in the constructor and readonly; its handler refreshes the sheet label on
		/// every attribute change it hears.
		/// </summary>
		private readonly DataAttribute.ChangeListener composerAttributeChangeListener;
		private System.Windows.Forms.TabPage tpSecCapture;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.TextBox txtSeriesDesc;
		private System.Windows.Forms.Label lblSeriesDesc;
		private System.Windows.Forms.TextBox txtCapturePath;
		private System.Windows.Forms.Label lblCapturePath;

		/// <summary>
		/// Decides whether updateGUIState hides Cancel and moves Print into its place; the
		/// constructor argument sets it.
		/// </summary>
		private bool showCancelControl;
		/// <summary>
		/// Both lists are notified in registration order, and a listener object is kept at most
		/// once per list.
		/// </summary>
		private java.util.List listeners;
		private java.util.List cellCaptureListeners;

		/// <summary>
		/// Set by Dispose and read through isDisposed; once true, a further Dispose(true) skips
		/// detaching the handlers and disposing the controller.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public bool disposed;

		/// <summary>
		/// Stays null until guiModel first needs a label.
		/// </summary>
		private FilmComposerUserControl.GUIInfoModel guiInfoModel;

		private const int jobNamePos = 0;

		/// <summary>
		/// Each handler is held in a field so that Dispose can remove the same instance it
		/// registered.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public FilmComposerController.ControllerUISync uiSync;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public FilmComposerController.ParamChangedNotification paramChanged;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public CellCapturer.StatusListener captureSync;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public StateChangeListener previewListener;
		/// <summary>
		/// Listener on this control's own "#CONVERTER" port; the constructor adds it.
		/// </summary>
		private Portal.Listener converterPortSink;
		
		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked lazy binding: the unlocked test skips the monitor once the manager is
			// bound, and the second test under the lock keeps two threads from both binding it.
			// The one-element array serves both as the holder and as the lock object.
			if (lrm[0] == null)
			{
				Object localObject = lrm;
				System.Threading.Monitor.Enter(localObject);
				try
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(localObject);
				}
			}
			return lrm[0];
		}

		/// <summary>
		/// The parameterless form keeps the cancel button visible.
		/// </summary>
		public FilmComposerUserControl() : this(true)
		{
		}

		public FilmComposerUserControl(bool showCancelControl)
			: base()
		{
			// The field is set to true here and overwritten with the constructor argument further
			// down; only the later assignment decides whether the cancel button shows.
			this.showCancelControl = true;
			// The lists exist before anything else runs, so a registration that arrives early
			// still has somewhere to go.
			this.listeners = new ArrayList();
			this.cellCaptureListeners = new ArrayList();
			this.disposed = false;
			this.guiInfoModel = null;

			// Starts false; cmdPrint_Click reads it and sends captureComplete before printing when
			// it is still true.
			this.capturing = false;

			this.editor = null;
			this.preview = null;
			this.cellCapturer = null;
			this.protocolCapturer = null;

			this.mode = 0;
			this.sourceProtocol = null;
			this.sourceComposite = null;
			// The portal defines exactly one port, "#CONVERTER", whose class list names Converter;
			// ConverterPortHandler forwards connections on this port to both capturers.
			this.portal = new PortalImpl
				(
					this,
					new Port.Definition[] {
							new Port.Definition(
										"#CONVERTER",
										true,
										1,
										new Class[] {
												Class.FromType(typeof(Converter))
										}
									)
						}
				);
			
			this.updatingUI = false;

			// The sentry is created here but has no data set yet; postInitGUI binds it to the
			// preview options and makes it recursive.
			this.previewSentry = new DataDomainSentry(new PreviewQualifier(this));

			this.composerAttributeChangeListener = new ComposerAttributeChangeHandler(this);

			// Each handler keeps this control as its owner and reaches its private controls and
			// methods through it.
			this.uiSync = new ControllerUISyncHandler(this); 
			this.paramChanged = new ParamChangedHandler(this);
			this.captureSync = new CaptureStatusHandler(this);
			this.previewListener = new PreviewStateHandler(this);
			this.converterPortSink = new ConverterPortHandler(this);

			// Set after the handlers are built and before postInitGUI, because updateGUIState
			// reads this flag to hide the cancel button and move Print into its place.
			this.showCancelControl = showCancelControl;
			
		    // The listener goes onto the port before InitializeComponent and postInitGUI run, but
		    // the handler uses cellCapturer and protocolCapturer, which only postInitGUI creates;
		    // a connection raised in this window would reach null capturers.
		    this.portal.port("#CONVERTER").addListener(converterPortSink);

			// Designer controls must exist before postInitGUI, which adds the preview to panel1
			// and fills the combo boxes.
			InitializeComponent();

			this.postInitGUI();
		}

		[com.ms.vjsharp.cor.JavaFlags(40)]
		public partial class GUIInfoModel
		{
			/// <summary>
			/// One shared instance serves every model, which works because PropertySeeker holds no
			/// state of its own.
			/// </summary>
			private static readonly DataEntity.TraverseHandler propseeker = new PropertySeeker();

			/// <summary>
			/// Set to null, then filled by loadModel from the constructor; getProperty traverses it
			/// for every label lookup.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public DataSet guiLabelsModel;

			[com.ms.vjsharp.cor.JavaFlags(32)]
			[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
			[com.ms.vjsharp.cor.InnerAttribute]
			public class PropertySeeker : DataEntity.TraverseHandler
			{
				/// <summary>
				/// Non-Property nodes and Property nodes with another name both return null;
				/// getProperty casts whatever traverse finally gives back to DataSet.
				/// </summary>
				public virtual Object handle(DataEntity candidate, Object relay, List path)
				{
					if (candidate.name().Equals(lornevia.data.Config.Property))
					{
						// Matches a Property node by comparing its name string with relay, the
						// name passed to getProperty.
						String str = ((DataSet) candidate).getStringAt(1074221056, 0, "");
						if (str.Equals(relay))
						{
							return candidate;
						}
					}
					return null;
				}

				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public virtual Object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override String ToString()
				{
					return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
				}
			}


			/// <summary>
			/// The label model loads eagerly, so the first guiModel() call carries the loading cost
			/// and later calls reuse the result.
			/// </summary>
			public GUIInfoModel()
				: base()
			{
				this.guiLabelsModel = null;
				this.loadModel();
			}

			public virtual Object getProperty(string name)
			{
				// Returns null when no property carries the name, so callers that cast the result
				// must cope with null labels.
				DataSet dataSet = (DataSet) this.guiLabelsModel.traverse(FilmComposerUserControl.GUIInfoModel.propseeker, (Object) name);
				Object localObject;
				if (dataSet == null)
				{
					localObject = null;
				}
				else
				{
					// The value comes from a different attribute on the matched node than the one
					// compared against the name in PropertySeeker.
					localObject = dataSet.getAt(1074221089, 0);
				}
				return localObject;
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			}

			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class GUILabels
			{
				/// <summary>
				/// Keys starting with "#" are looked up in the label model; the six format names at
				/// the end carry no "#" and serve both as lookup keys and as LocalizableText tags
				/// in getBitDepthCollection.
				/// </summary>
				public const string PRINTDIALOGTITLE = "#PrintDialogTitle";
				public const string CAPTUREDIALOGTITLE = "#CaptureDialogTitle";
				public const string SHEET = "#Sheet_1_of_n";
				public const string PRINT = "#Print";
				public const string SAVE = "#Save";
				public const string DELETEALL = "#Delete_All";
				public const string DELETEPAGE = "#Delete_Page";
				public const string DELETECELL = "#Delete_Cell";
				public const string CANCEL = "#Cancel";
				public const string OK = "#OK";
				public const string PRINTTOFILE = "#Print_to_File";
				public const string SOURCE = "#Source";
				public const string DICOMPRINTER = "#DICOM_Printer";
				public const string FILMSIZE = "#Film_Size";
				public const string SCREENSIZE = "#Screen_Size";
				public const string FILEFORMAT = "#File_Format";
				public const string COPIES = "#Copies";
				public const string COLLATE = "#Collate";
				public const string LAYOUT = "#Layout";
				public const string FOOTER = "#Footer";
				public const string HEADER = "#Header";
				public const string FONT_SCALE_TO_CELL = "#FontScaleToCell";
				public const string CROSSOVER = "#Crossover";
				public const string GAMMA = "#Gamma";
				public const string GAMMACORRECTION = "#Gamma_Correction";
				public const string ORIENTATION = "#Orientation";
				public const string LANDSCAPE = "#Landscape";
				public const string PORTRAIT = "#Portrait";
				public const string RESUMEJOB = "#Resume_Job";
				public const string SUSPENDJOB = "#Suspend_Job";
				public const string CANCELJOBS = "#Cancel_Jobs";
				public const string COMPOSE = "#Compose";
				public const string GOFIRST = "#Go_First";
				public const string GOLAST = "#Go_Last";
				public const string ADDPAGE = "#Add_Page";
				public const string GONEXT = "#Go_Next";
				public const string GOPREV = "#Go_Prev";
				public const string AUTOSELECT = "#Auto_Select";
				public const string PRINTER = "#Printer";
				public const string RESUME = "#Resume";
				public const string BITDEPTH = "#BitDepth";
				public const string OPTIONS = "#Options";
				public const string FILENAME = "#File_Name";
				public const string JOBNAME = "#Job_Name";
				public const string STATUS = "#Status";
				public const string SECONDARYCAPTURE = "#Secondary_Capture";
				public const string PAGES = "#Pages";
				public const string HEADERTEXT = "#Header_Text";
				public const string FOOTERTEXT = "#Footer_Text";
				public const string FONT_SCALE_TO_CELL_TEXT = "#FontScaleToCell_Text";
				public const string COPIESTEXT = "#Copies_Text";
				public const string FILMSIZETEXT = "#Film_Size_Text";
				public const string FILENAMETEXT = "#File_Name_Text";
				public const string FILEFORMATTEXT = "#File_Format_Text";
				public const string SCREENSIZETEXT = "#Screen_Size_Text";
				public const string CAPTUREPATH = "#Capture_Path";
				public const string SERIESDESC = "#Series_Desc";
				public const string DEBUG = "#Debug";
				public const string QUALITY = "#Quality";
				public const string CAPTURE_ERROR = "#CaptureError";
				public const string CAPTURINGCELLS = "#Capturing_Cells";
				public const string GENERATINGJOBS = "#Generating_Jobs";
				public const string PRINTERROR = "#Print_Error";
				public const string SUSPENDED = "#Suspended";
				public const string ALIVE = "#Alive";
				public const string TRUESIZE = "#True_Size";
				public const string TRUECOLOR32 = "TrueColor32";
				public const string TRUECOLOR24 = "TrueColor24";
				public const string TRUECOLOR16 = "TrueColor16";
				public const string TRUECOLOR15 = "TrueColor15";
				public const string GRAYSCALE16 = "Grayscale16";
				public const string PSEUDOCOLOR8 = "PseudoColor8";

				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public Object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override String ToString()
				{
					return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
				}
			}
		}

		/// <summary>
		/// Pairs a fixed tag with display text; combo boxes show ToString, so users see the text
		/// while code can still read the tag of the chosen entry.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private class LocalizableText
		{
			private String tag;
			private String text;

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private FilmComposerUserControl owner;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public LocalizableText(FilmComposerUserControl owner, string tag, string text)
				: base()
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) owner);
				}
				this.tag = tag;
				this.text = text;
			}

			/// <summary>
			/// Returns the display text, which is what a ComboBox shows for this item.
			/// </summary>
			public override String ToString()
			{
				return text;
			}

			public virtual String getTag()
			{
				return tag;
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}
		}

		/// <summary>
		/// Fed by CaptureStatusHandler, which relays the capturer's begin, progress and complete
		/// events; cmdPrint_Click also sends captureComplete when a capture is still marked as
		/// running.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		[com.ms.vjsharp.cor.JavaInterface]
		public interface CellCaptureStatusListener
		{
			void captureBegun(FilmComposerUserControl source);

			void captureInProgress(FilmComposerUserControl source, int percent);

			void captureComplete(FilmComposerUserControl source);
		}

		/// <summary>
		/// printed is sent only after printAsync reports success in cmdPrint_Click; cancelled is
		/// sent through fireCancelled.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface FilmComposerUserControlListener
		{
			void cancelled(FilmComposerUserControl source);

			void printed(FilmComposerUserControl source);
		}

		/// <summary>
		/// Duplicate registrations are ignored, so each listener hears each event only once.
		/// </summary>
		public virtual void addListener(FilmComposerUserControl.FilmComposerUserControlListener listener)
		{
			if (!this.listeners.contains(listener))
			{
				this.listeners.add(listener);
			}
		}

		/// <summary>
		/// Removing a listener that was never added does nothing.
		/// </summary>
		public virtual void removeListener(FilmComposerUserControl.FilmComposerUserControlListener listener)
		{
			if (this.listeners.contains(listener))
			{
				this.listeners.remove(listener);
			}
		}

		/// <summary>
		/// The live list is iterated directly, so a callback must not add or remove listeners on
		/// this control while the loop runs.
		/// </summary>
		private void fireCancelled()
		{
			Iterator enumer = this.listeners.iterator();
			while (enumer.hasNext())
			{
				FilmComposerUserControl.FilmComposerUserControlListener listener =
						(FilmComposerUserControl.FilmComposerUserControlListener) enumer.next();
				listener.cancelled(this);
			}
		}

		private void firePrinted()
		{
			Iterator enumer = this.listeners.iterator();
			while (enumer.hasNext())
			{
				FilmComposerUserControl.FilmComposerUserControlListener listener =
						(FilmComposerUserControl.FilmComposerUserControlListener) enumer.next();
				listener.printed(this);
			}
		}

		public virtual void addListener(FilmComposerUserControl.CellCaptureStatusListener listener)
		{
			if (!this.cellCaptureListeners.contains(listener))
			{
				this.cellCaptureListeners.add(listener);
			}
		}

		public virtual void removeListener(FilmComposerUserControl.CellCaptureStatusListener listener)
		{
			if (this.cellCaptureListeners.contains(listener))
			{
				this.cellCaptureListeners.remove(listener);
			}
		}

		private void fireCaptureBegun()
		{
			Iterator enumer = this.cellCaptureListeners.iterator();
			while (enumer.hasNext())
			{
				FilmComposerUserControl.CellCaptureStatusListener listener =
						(FilmComposerUserControl.CellCaptureStatusListener) enumer.next();
				listener.captureBegun(this);
			}
		}

		/// <summary>
		/// The percent is passed on exactly as CaptureStatusHandler received it.
		/// </summary>
		private void fireCaptureInProgress(int percent)
		{
			Iterator enumer = this.cellCaptureListeners.iterator();
			while (enumer.hasNext())
			{
				FilmComposerUserControl.CellCaptureStatusListener listener =
						(FilmComposerUserControl.CellCaptureStatusListener) enumer.next();
				listener.captureInProgress(this, percent);
			}
		}

		private void fireCaptureComplete()
		{
			Iterator enumer = this.cellCaptureListeners.iterator();
			while (enumer.hasNext())
			{
				FilmComposerUserControl.CellCaptureStatusListener listener =
						(FilmComposerUserControl.CellCaptureStatusListener) enumer.next();
				listener.captureComplete(this);
			}
		}

		/// <summary>
		/// Delegates to the cell capturer, which exists only after postInitGUI, so this is valid
		/// once the constructor has returned.
		/// </summary>
		public virtual Interactor getInteractor()
		{
			return this.cellCapturer.getInteractor();
		}

		public virtual FilmComposerController getController()
		{
			return this.controller;
		}

		public virtual bool isDisposed()
		{
			return this.disposed;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!this.disposed)
				{
					// Listeners are taken off before the controller is disposed so that no late
					// callback reaches controls this method is about to tear down. The disposed
					// flag keeps the detach and controller disposal to a single run.
					this.controller.removeUIListener(this.uiSync);
					this.controller.removeParamChangedListener(this.paramChanged);
					this.cellCapturer.removeListener(this.captureSync);
					this.controller.dispose();
				}
				// components owns the status timer created in InitializeComponent, so disposing it
				// also stops the 1000 ms status ticks.
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
			// The flag is set even when disposing is false, so a later Dispose(true) skips the
			// controller cleanup.
			this.disposed = true;
		}

		/// <summary>
		/// Prints asynchronously while the tab control and Print button are disabled under a wait
		/// cursor. Listeners hear printed() only when printAsync reports success; otherwise the
		/// error is shown through uiSync.
		/// </summary>
		private void cmdPrint_Click(Object sender, EventArgs e)
		{
			bool printFlag = false;
			// Fallback message, taken before anything can throw, so a failure that carries no
			// message of its own still shows the localized print error text.
			string exceptionMessage = guiModel().getProperty(GUIInfoModel.GUILabels.PRINTERROR) as string;
			
			// Any capture still marked as running is closed first, so capture listeners receive
			// captureComplete before printing starts.
			if (this.capturing)
			{
				this.capturing = false;
				this.fireCaptureComplete();
			}
			try
			{
				setCurrentState(false);
				setCurrentCursor(true);

				// Success depends only on printAsync's return value; if it throws, printFlag stays
				// false and the error path runs in finally.
				printFlag = controller.printAsync();
			}
			catch (System.Exception ex)
			{
				Throwable throwable = ThrowableWrapper.wrapThrowable(ex);
				// The thrown message takes precedence; the localized default stays only when the
				// exception carries none.
				exceptionMessage = (throwable.getMessage() != null) ? throwable.getMessage() : exceptionMessage;
			}
			finally
			{
				// Runs in finally so the UI is re-enabled and the cursor reset even when
				// printAsync throws.
				setCurrentState(true);
				setCurrentCursor(false);

				if (printFlag)
					this.firePrinted();
				else if (uiSync != null)
					uiSync.error(exceptionMessage);
			}
		}

		/// <summary>
		/// Also runs when code changes the selection, for example when updateSelectedPrinter sets
		/// Text, because it does not check updatingUI.
		/// </summary>
		private void cmbPrinter_SelectedIndexChanged(System.Object sender, EventArgs e)
		{
			setPrinter(cmbPrinter.Text);
		}

		/// <summary>
		/// Reads an integer setting from the controller's model; defVal is used when the property
		/// is missing.
		/// </summary>
		private int getConfigInt(string prop, int defVal)
		{
			return ConfigHelper.getInt(this.controller.getModel(), 1074221074, prop, defVal);
		}

		private string getConfigString(string prop)
		{
			// The property name itself is passed as the default, so a missing label shows its
			// "#..." key instead of an empty string.
			return ConfigHelper.getString(this.controller.getModel(), 1074221089, prop, prop);
		}

		/// <summary>
		/// Builds the preview and the objects around it. The order matters: the controller needs
		/// preview and editor, the sentry needs the preview options, and the GUI passes read the
		/// controller.
		/// </summary>
		private void postInitGUI()
		{
			// The preview is built here rather than in InitializeComponent, with a fixed 280 by
			// 302 pixel size at (4, 4) inside panel1.
			this.protocolPreview = new ProtocolPreview();
			this.panel1.Controls.Add(this.protocolPreview);
			this.protocolPreview.BackColor = System.Drawing.Color.Silver;
			this.protocolPreview.Location = new System.Drawing.Point(4, 4);
			this.protocolPreview.Name = "protocolPreview";
			this.protocolPreview.Size = new System.Drawing.Size(280, 302);
			this.protocolPreview.TabIndex = 14;
			// A single ProtocolPreview instance acts as both the print job editor and the print
			// preview.
			this.editor = this.protocolPreview;
			this.preview = this.protocolPreview;
			this.editor.setEditorOptions(ProtocolPreviewController.PrintJobEditorModel.template());
			this.preview.setPreviewOptions(ProtocolPreviewController.PrintPreviewModel.template());
			this.txtPrintingState.ReadOnly = true;
			// The controller receives the same preview and editor object through its constructor
			// and again through the two setters.
			this.controller = new FilmComposerController(this.preview, this.editor);
			this.controller.setPreview(this.preview);
			this.controller.setPrintJobEditor(this.editor);
			// Recursive watching reports changes anywhere inside the preview options, not only at
			// their top level.
			this.previewSentry.setRecursive(true);
			this.previewSentry.setDataSet(this.preview.getPreviewOptions());
			this.previewSentry.addListener(this.previewListener);
			this.protocolCapturer = new ProtocolCapturer();
			this.cellCapturer = new CellCapturer();
			// The cell capturer works on the same editor object the controller edits, so both see
			// the same sheets.
			this.cellCapturer.setPrintJobEditor(this.editor);
			this.cellCapturer.addListener(this.captureSync);
			this.controller.addParamChangedListener(this.paramChanged);
			// Labels come before state because updateGUILabels replaces the bit depth items with
			// LocalizableText entries, and updateGUIState then selects index 0 among those
			// entries.
			this.updateGUILabels();
			this.setupDebugState();
			this.updateGUIState();
			this.tabControl1.SelectedIndex = 0;
			// Each "#Show..." setting defaults to 1 when absent; only an explicit 0 hides the
			// control.
			if (this.getConfigInt("#ShowTrueSize", 1) == 0)
			{
				this.chkTrueSize.Visible = false;
			}
			if (this.getConfigInt("#ShowResume", 1) == 0)
			{
				this.cmdResume.Visible = false;
			}
			if (this.getConfigInt("#ShowPrintingState", 1) == 0)
			{
				this.txtPrintingState.Visible = false;
			}
			// Error and progress callbacks from the controller reach this control only when this
			// setting is non-zero.
			if (this.getConfigInt("#ShowErrorMessages", 1) != 0)
			{
				this.controller.addUIListener(this.uiSync);
			}
			// Timer is started last, once the controller and all controls exist; it ticks every
			// 1000 ms.
			this.tmrStatus.Enabled = true;
		}

		/// <summary>
		/// Builds the label model lazily on first use and reuses it afterwards.
		/// </summary>
		private FilmComposerUserControl.GUIInfoModel guiModel()
		{
			if (this.guiInfoModel == null)
			{
				this.guiInfoModel = new FilmComposerUserControl.GUIInfoModel();
			}
			return this.guiInfoModel;
		}

		/// <summary>
		/// Rebuilds labels and control state, then applies the mode. setMode removes tab pages, and
		/// removed pages are not added back here.
		/// </summary>
		public virtual void reconfigure(int mode)
		{
			this.updateGUILabels();
			this.setupDebugState();
			this.updateGUIState();
			this.tabControl1.SelectedIndex = 0;
			this.setMode(mode);
		}

		/// <summary>
		/// Rebuilds the capture and delete choices according to the configuration. "Capture cell"
		/// and "Delete all" are always offered, and cmdDelete takes the first delete choice that is
		/// enabled; each choice box shows the choice its button takes.
		/// </summary>
		private void updateGUILabels()
		{
			// The list is rebuilt from scratch on each call, so reconfigure can change which
			// capture choices appear.
			this.cmbCapture.Items.Clear();
			var temp = this.getConfigString("#Capture_Cell");
			this.cmbCapture.Items.Add(temp);

			if (this.getConfigInt("#ShowCapturePage", 1) != 0)
			{
				temp = this.getConfigString("#Capture_Page");
				this.cmbCapture.Items.Add(temp);
			}

			if (this.getConfigInt("#ShowCaptureAll", 1) != 0)
			{
				temp = this.getConfigString("#Capture_All");
				this.cmbCapture.Items.Add(temp);
			}

			if (this.getConfigInt("#ShowCaptureQuick", 1) != 0)
			{
				temp = this.getConfigString("#Capture_Quick");
				this.cmbCapture.Items.Add(temp);
			}

			if (this.getConfigInt("#ShowCaptureProtocol", 1) != 0)
			{
				temp = this.getConfigString("#Capture_Protocol");
				this.cmbCapture.Items.Add(temp);
			}

			// The button text is set to "Capture cell", the entry at index 0, so the button agrees
			// with the selection made on the next line.
			this.cmdCapture.Text = this.getConfigString("#Capture_Cell");
			this.cmbCapture.SelectedIndex = 0;

			this.cmbDelete.Items.Clear();
			// Holds the first delete choice that is enabled. For example, with "#ShowDeleteCell" 0
			// and "#ShowDeletePage" 1 the list is page then all, and the button reads the page
			// label, matching index 0.
			string defaultString = null;
			if (this.getConfigInt("#ShowDeleteCell", 1) != 0)
			{
				temp = (string)(this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels
					.DELETECELL));
				this.cmbDelete.Items.Add(temp);
				if (defaultString == null)
				{
					defaultString = temp;
				}
			}

			if (this.getConfigInt("#ShowDeletePage", 1) != 0)
			{
				temp = (string)(this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels
					.DELETEPAGE));
				this.cmbDelete.Items.Add(temp);
				if (defaultString == null)
				{
					defaultString = temp;
				}
			}

			temp = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.DELETEALL));
			this.cmbDelete.Items.Add(temp);
			if (defaultString == null)
			{
				defaultString = temp;
			}
			this.cmdDelete.Text = defaultString;
			this.cmbDelete.SelectedIndex = 0;

			this.tpCompose.Text = (string)(this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.COMPOSE));
			this.lblLayout.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.LAYOUT));
			this.cmdGoLast.Text = (string) (this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.GOLAST));
			this.cmdGoNext.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.GONEXT));
			this.cmdGoPrev.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.GOPREV));
			this.cmdGoFirst.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.GOFIRST));

			// When the setting is 0 the button is hidden; nothing in this method makes it visible
			// again when the setting later changes back.
			if (this.getConfigInt("#ShowAddPage", 1) != 0)
			{
				this.cmdAddPage.Text = (string)(this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.ADDPAGE));
			}
			else
			{
				this.cmdAddPage.Visible = false;
			}

			this.tpPrinter.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.PRINTER));
			this.lblScreenSize.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.SCREENSIZE));
			this.lblFileFormat.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.FILEFORMAT));
			this.lblCopies.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.COPIES));
			this.chkPrintToFile.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.PRINTTOFILE));
			this.lblFileName.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.FILENAME));
			this.lblFilmSize.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.FILMSIZE));
			this.lblSource.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.SOURCE));
			this.lblQuality.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.QUALITY));
			this.lblPrinter.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.PRINTER));
			this.cmdResume.Text = (string)(this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.RESUME));
			this.lblBitDepth.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.BITDEPTH));
			this.chkTrueSize.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUESIZE));

			this.tpOptions.Text = (string) (this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.OPTIONS));
			this.lblCrossover.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.CROSSOVER));
			this.lblGamma.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.GAMMA));
			this.chkGammaCorrection.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.GAMMACORRECTION));
			this.rbOrientLandscape.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.LANDSCAPE));
			this.rbOrientPortrait.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.PORTRAIT));
			this.lblOrientation.Text  = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.ORIENTATION));
			this.chkPrintFooter.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.FOOTER));
			this.chkPrintHeader.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.HEADER));
			this.chkFontScaleToCell.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.FONT_SCALE_TO_CELL));
			
			this.tpStatus.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.STATUS));
			this.cmdCancelJobs.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.CANCELJOBS));
			this.cmdCancel.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.CANCEL));
			this.cmdPrint.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.PRINT));
			// Column indices follow the order InitializeComponent adds them: job name, status,
			// pages, printer. Column 0 is the one refreshStatusTable and cmdCancelJobs use to
			// identify jobs.
			this.lvStatus.Columns[0].Text = (string) (this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.JOBNAME));
			this.lvStatus.Columns[1].Text = (string) (this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.STATUS));
			this.lvStatus.Columns[2].Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.PAGES));
			this.lvStatus.Columns[3].Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.PRINTER));

			this.tpDebug.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.DEBUG));

			// Bit depth entries are replaced by LocalizableText items, so the designer strings are
			// dropped and each entry keeps its tag alongside its display text.
			Object[] bitDepthArray =
				getBitDepthCollection(); 
			this.cmbBitDepth.Items.Clear();
			this.cmbBitDepth.Items.AddRange(bitDepthArray);

			this.tpSecCapture.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.SECONDARYCAPTURE));
			this.lblCapturePath.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.CAPTUREPATH));
			this.lblSeriesDesc.Text = (string)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.SERIESDESC));

			// Clears any progress text left over from an earlier capture or job generation.
			this.lblProgress.Text = "";
		
			// Runs last so that the sheet template lookup uses the label model already loaded
			// above.
			this.updateSheetLabel();
		}

		/// <summary>
		/// updatingUI is raised while controls are filled from the controller, so change handlers
		/// can tell programmatic updates from user edits.
		/// </summary>
		private void updateGUIState()
		{
			this.updatingUI = true;
			try
			{
				// Hiding Cancel and moving Print to its location gives the same result every time
				// this method runs.
				if (!this.showCancelControl)
				{
					Point cancelLocation = this.cmdCancel.Location;
					this.cmdCancel.Visible = false;
					this.cmdPrint.Location = cancelLocation;
				}
				// The printer list is refilled here, but the selected printer is set in the
				// finally block through updateSelectedPrinter.
				this.cmbPrinter.Items.Clear();
				this.cmbPrinter.Items.AddRange(this.controller.getPrinters());
				// The file name is set again further down after updatePrintOptions; the final
				// value is the prefix the controller reports at that point.
				this.txtFileName.Text = this.controller.getPrintToFilePrefix();
				this.cmbFileFormat.Items.Clear();
				this.cmbFileFormat.Items.AddRange(this.controller.getFileFormats());
				this.cmbFileFormat.Text = this.controller.getFileFormat();
				this.cmbLayout.Items.Clear();
				this.cmbLayout.Items.AddRange(this.controller.getLayoutNames());
				this.cmbQuality.Items.Clear();
				this.cmbQuality.Items.AddRange(this.controller.getHardcopyQualities());
				this.chkPrintHeader.Checked = this.controller.getApplyHeader();
				this.chkPrintFooter.Checked = this.controller.getApplyFooter();
				this.chkFontScaleToCell.Checked = this.controller.getApplyFontScaleToCell();
				this.chkTrueSize.Checked = this.controller.getTrueSize();
				this.txtCopies.Text = StringImpl.valueOf(this.controller.getCopies());
				this.txtGamma.Text = this.controller.getGamma();
				this.txtCrossover.Text = this.controller.getCrossOver();
				// Both radio buttons come from the same orientation string, compared
				// case-insensitively; a value that is neither word leaves both unchecked.
				this.rbOrientPortrait.Checked = StringImpl.equalsIgnoreCase(this.controller.getMediumOrientation(), "PORTRAIT");
				this.rbOrientLandscape.Checked = StringImpl.equalsIgnoreCase(this.controller.getMediumOrientation(), "LANDSCAPE");
				this.txtCapturePath.Text = this.controller.getCapturePath();
				this.txtSeriesDesc.Text = this.controller.getSeriesDesc();
				this.chkPrintToFile.Checked = this.controller.getPrintToFile();
				// Resets the bit depth to the first entry, TrueColor32, every time the state is
				// refreshed.
				this.cmbBitDepth.SelectedIndex = 0;
				// updatePrintOptions resets chkPrintToFile from the controller and, for file
				// output, clears the gamma checkbox; the next two lines set the checkbox and the
				// gamma fields again from the controller's own gamma value.
				this.updatePrintOptions();
				this.chkGammaCorrection.Checked = this.controller.getUseGammaCorrection();
				this.updateGammaCorrection(this.controller.getUseGammaCorrection());
				this.txtFileName.Text = this.controller.getPrintToFilePrefix();
				// One setting shows or hides all five gamma and crossover controls together.
				bool showGamma = this.getConfigInt("#ShowGammaControls", 1) != 0;
				this.chkGammaCorrection.Visible = showGamma;
				this.txtGamma.Visible = showGamma;
				this.lblGamma.Visible = showGamma;
				this.txtCrossover.Visible = showGamma;
				this.lblCrossover.Visible = showGamma;
			}
			finally
			{
				// The finally block runs even when a getter above throws, so printer, quality,
				// screen size and layout are still applied and updatingUI is lowered.
				this.updateSelectedPrinter();
				this.cmbQuality.Text = this.controller.getHardcopyQuality();
				this.txtScreenSize.Text = this.controller.getSoftcopyQuality();
				this.cmbLayout.Text = this.controller.getLayoutName();
				this.updatingUI = false;
			}
		}

		private void setupDebugState()
		{
			// The debug page is only removed, never added back; when reconfigure calls this again,
			// removing a page that is already gone has no effect.
			if (this.getConfigInt("#ShowDebugTab", 1) == 0)
			{
				this.tabControl1.Controls.Remove(this.tpDebug);
			}
		}

		/// <summary>
		/// Keeps the controller's printer and the combo box in agreement. A printer the controller
		/// names that is no longer listed is replaced by the first one listed, or by "" when none
		/// are listed.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void updateSelectedPrinter()
		{
			// The match uses exact, case-sensitive Equals. For example, if the controller names
			// "B" but only "A" is listed, the controller and combo box both switch to "A".
			string printer = controller.getPrinter();
			string[] printers = controller.getPrinters();
			for (int i = 0; i < printers.Length; i++)
			{
				if (printers[i].Equals(printer))
				{
					cmbPrinter.Text = printer;
					return;
				}
			}
			if (printers.Length == 0)
			{
				controller.setPrinter("");
				cmbPrinter.Text = "";
			}
			else
			{
				controller.setPrinter(printers[0]);
				cmbPrinter.Text = printers[0];
			}
		}

		/// <summary>
		/// Mode 1 is secondary-capture save: printer, options and status tabs are removed, and
		/// print-to-file is forced off. Mode 0 is printing: only the secondary-capture tab is
		/// removed. Other values change nothing but the stored mode.
		/// </summary>
		public virtual void setMode(int mode)
		{
			this.mode = mode;
			if (mode == 1)
			{
				this.cmdPrint.Text = (string)(this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.SAVE));
				this.tabControl1.Controls.Remove((System.Windows.Forms.Control)
					this.tpPrinter);
				this.tabControl1.Controls.Remove((System.Windows.Forms.Control) 
					this.tpOptions);
				this.tabControl1.Controls.Remove((System.Windows.Forms.Control) 
					this.tpStatus);			
				this.controller.setSecondaryCapture(true);
				this.controller.setPrintToFile(false);
			}
			else if (mode == 0)
			{
				this.cmdPrint.Text = (string)(this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.PRINT));
				this.tabControl1.Controls.Remove((System.Windows.Forms.Control)
					this.tpSecCapture);
				// Print-to-file is read from the checkbox before setSecondaryCapture, so the
				// user's choice survives switching back to print mode.
				bool printToFile = chkPrintToFile.Checked;
				this.controller.setSecondaryCapture(false);
				this.controller.setPrintToFile(printToFile);
				this.updatePrintOptions();
			}
		}

		/// <summary>
		/// The title follows the stored mode; any mode other than 0 or 1 gives an empty title.
		/// </summary>
		public virtual string getDialogTitle()
		{
			String title;
			
			if (this.mode == 1)
			{
				title = (string) (this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.CAPTUREDIALOGTITLE));
			}
			else if (this.mode == 0)
			{
				title = (string)(this.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.PRINTDIALOGTITLE));
			}
			else
			{
				title = "";
			}
			return title;
		}

		/// <summary>
		/// Takes a UserControl passed as object; any other type fails at the cast. The static
		/// counter gives each added page a unique name and tab index across all instances; for
		/// example, the third page added overall is "tpUser2" with TabIndex 8.
		/// </summary>
		public virtual void addUserTab(System.Object control, System.String title)
		{
			TabPage page = new TabPage();

			page.Controls.Add((System.Windows.Forms.UserControl) control);
			// The font family comes from the "DefaultControlFont" resource under
			// resourceFileBaseName, looked up against the FilmComposer class.
			String fontName = getLrmInstance().getStringResource(
				Class.FromType(typeof(FilmComposer)),
				resourceFileBaseName,
				"DefaultControlFont");
			// Fixed 8.25 pt size; only the font family comes from the localized resource.
			Single size = 8.25f;
			System.Drawing.Font font = new System.Drawing.Font(
				fontName, size);

			page.Font = font;
			page.Location = new System.Drawing.Point(5, 20);
			page.Name = "tpUser" + FilmComposerUserControl.userTabNumber;
			page.Size = new System.Drawing.Size(456, 382);
			page.TabIndex = 6 + FilmComposerUserControl.userTabNumber;
			if (title != null)
			{
				page.Text = title;
			}
			this.tabControl1.Controls.Add(page);
			FilmComposerUserControl.userTabNumber++;
		}

		/// <summary>
		/// Creates every designer control, applies sizes and texts from the component resources,
		/// and wires the event handlers. The six tab pages are added in the order Compose, Printer,
		/// Options, Status, Debug, Secondary Capture; setMode and setupDebugState later remove some
		/// of them. The bit depth items added here are replaced by updateGUILabels. The status
		/// timer gets a 1000 ms interval and is registered in components, so it is disposed with
		/// them. It is enabled only in postInitGUI.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilmComposerUserControl));
			this.cmdPrint = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpCompose = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.cmdAddPage = new System.Windows.Forms.Button();
			this.cmdDelete = new System.Windows.Forms.Button();
			this.cmbDelete = new System.Windows.Forms.ComboBox();
			this.cmdCapture = new System.Windows.Forms.Button();
			this.cmbCapture = new System.Windows.Forms.ComboBox();
			this.lblLayout = new System.Windows.Forms.Label();
			this.cmbLayout = new System.Windows.Forms.ComboBox();
			this.cmdGoLast = new System.Windows.Forms.Button();
			this.cmdGoNext = new System.Windows.Forms.Button();
			this.cmdGoPrev = new System.Windows.Forms.Button();
			this.cmdGoFirst = new System.Windows.Forms.Button();
			this.lblSheet = new System.Windows.Forms.Label();
			this.tpPrinter = new System.Windows.Forms.TabPage();
			this.panel2 = new System.Windows.Forms.Panel();
			this.cmbFileFormat = new System.Windows.Forms.ComboBox();
			this.chkTrueSize = new System.Windows.Forms.CheckBox();
			this.lblFileFormat = new System.Windows.Forms.Label();
			this.cmdResume = new System.Windows.Forms.Button();
			this.lblScreenSize = new System.Windows.Forms.Label();
			this.txtCopies = new System.Windows.Forms.TextBox();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.lblFileName = new System.Windows.Forms.Label();
			this.lblCopies = new System.Windows.Forms.Label();
			this.chkPrintToFile = new System.Windows.Forms.CheckBox();
			this.txtScreenSize = new System.Windows.Forms.TextBox();
			this.cmbFilmSize = new System.Windows.Forms.ComboBox();
			this.lblFilmSize = new System.Windows.Forms.Label();
			this.cmbQuality = new System.Windows.Forms.ComboBox();
			this.txtPrintingState = new System.Windows.Forms.TextBox();
			this.lblQuality = new System.Windows.Forms.Label();
			this.cmbPrinter = new System.Windows.Forms.ComboBox();
			this.lblPrinter = new System.Windows.Forms.Label();
			this.lblSource = new System.Windows.Forms.Label();
			this.cmbSource = new System.Windows.Forms.ComboBox();
			this.tpOptions = new System.Windows.Forms.TabPage();
			this.panel3 = new System.Windows.Forms.Panel();
			this.lblGamma = new System.Windows.Forms.Label();
			this.chkGammaCorrection = new System.Windows.Forms.CheckBox();
			this.rbOrientLandscape = new System.Windows.Forms.RadioButton();
			this.rbOrientPortrait = new System.Windows.Forms.RadioButton();
			this.lblOrientation = new System.Windows.Forms.Label();
			this.chkPrintFooter = new System.Windows.Forms.CheckBox();
			this.chkPrintHeader = new System.Windows.Forms.CheckBox();
			this.chkFontScaleToCell = new System.Windows.Forms.CheckBox();
			this.txtCrossover = new System.Windows.Forms.TextBox();
			this.txtGamma = new System.Windows.Forms.TextBox();
			this.lblCrossover = new System.Windows.Forms.Label();
			this.tpStatus = new System.Windows.Forms.TabPage();
			this.lvStatus = new System.Windows.Forms.ListView();
			this.colJobName = new System.Windows.Forms.ColumnHeader();
			this.colStatus = new System.Windows.Forms.ColumnHeader();
			this.colPages = new System.Windows.Forms.ColumnHeader();
			this.colPrinter = new System.Windows.Forms.ColumnHeader();
			this.panel4 = new System.Windows.Forms.Panel();
			this.cmdCancelJobs = new System.Windows.Forms.Button();
			this.tpDebug = new System.Windows.Forms.TabPage();
			this.panel5 = new System.Windows.Forms.Panel();
			this.cmdDebugBrowseExisting = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.txtDebugExistingSheet = new System.Windows.Forms.TextBox();
			this.cmdDebugPrintExisting = new System.Windows.Forms.Button();
			this.txtDebugFilename = new System.Windows.Forms.TextBox();
			this.lblDebugFilename = new System.Windows.Forms.Label();
			this.cmdDebugCapture = new System.Windows.Forms.Button();
			this.lblDebugCaptureMainViewer = new System.Windows.Forms.Label();
			this.cmbBitDepth = new System.Windows.Forms.ComboBox();
			this.lblBitDepth = new System.Windows.Forms.Label();
			this.tpSecCapture = new System.Windows.Forms.TabPage();
			this.panel7 = new System.Windows.Forms.Panel();
			this.txtSeriesDesc = new System.Windows.Forms.TextBox();
			this.lblSeriesDesc = new System.Windows.Forms.Label();
			this.txtCapturePath = new System.Windows.Forms.TextBox();
			this.lblCapturePath = new System.Windows.Forms.Label();
			this.lblProgress = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.tmrStatus = new System.Windows.Forms.Timer(this.components);
			this.panel6 = new System.Windows.Forms.Panel();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.chkDebugCleanupCachedData = new System.Windows.Forms.CheckBox();
			this.tabControl1.SuspendLayout();
			this.tpCompose.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tpPrinter.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tpOptions.SuspendLayout();
			this.panel3.SuspendLayout();
			this.tpStatus.SuspendLayout();
			this.panel4.SuspendLayout();
			this.tpDebug.SuspendLayout();
			this.panel5.SuspendLayout();
			this.tpSecCapture.SuspendLayout();
			this.panel7.SuspendLayout();
			this.panel6.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdPrint
			// 
			resources.ApplyResources(this.cmdPrint, "cmdPrint");
			this.cmdPrint.Name = "cmdPrint";
			this.cmdPrint.Click += new System.EventHandler(this.cmdPrint_Click);
			// 
			// cmdCancel
			// 
			resources.ApplyResources(this.cmdCancel, "cmdCancel");
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tpCompose);
			this.tabControl1.Controls.Add(this.tpPrinter);
			this.tabControl1.Controls.Add(this.tpOptions);
			this.tabControl1.Controls.Add(this.tpStatus);
			this.tabControl1.Controls.Add(this.tpDebug);
			this.tabControl1.Controls.Add(this.tpSecCapture);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tpCompose
			// 
			this.tpCompose.Controls.Add(this.panel1);
			resources.ApplyResources(this.tpCompose, "tpCompose");
			this.tpCompose.Name = "tpCompose";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.cmdAddPage);
			this.panel1.Controls.Add(this.cmdDelete);
			this.panel1.Controls.Add(this.cmbDelete);
			this.panel1.Controls.Add(this.cmdCapture);
			this.panel1.Controls.Add(this.cmbCapture);
			this.panel1.Controls.Add(this.lblLayout);
			this.panel1.Controls.Add(this.cmbLayout);
			this.panel1.Controls.Add(this.cmdGoLast);
			this.panel1.Controls.Add(this.cmdGoNext);
			this.panel1.Controls.Add(this.cmdGoPrev);
			this.panel1.Controls.Add(this.cmdGoFirst);
			this.panel1.Controls.Add(this.lblSheet);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// cmdAddPage
			// 
			resources.ApplyResources(this.cmdAddPage, "cmdAddPage");
			this.cmdAddPage.Name = "cmdAddPage";
			this.cmdAddPage.Click += new System.EventHandler(this.cmdAddPage_Click);
			// 
			// cmdDelete
			// 
			resources.ApplyResources(this.cmdDelete, "cmdDelete");
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// cmbDelete
			// 
			this.cmbDelete.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDelete.DropDownWidth = 133;
			resources.ApplyResources(this.cmbDelete, "cmbDelete");
			this.cmbDelete.Name = "cmbDelete";
			this.cmbDelete.SelectedIndexChanged += new System.EventHandler(this.cmbDelete_SelectedIndexChanged);
			// 
			// cmdCapture
			// 
			resources.ApplyResources(this.cmdCapture, "cmdCapture");
			this.cmdCapture.Name = "cmdCapture";
			this.cmdCapture.Click += new System.EventHandler(this.cmdCapture_Click);
			// 
			// cmbCapture
			// 
			this.cmbCapture.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCapture.DropDownWidth = 133;
			resources.ApplyResources(this.cmbCapture, "cmbCapture");
			this.cmbCapture.Name = "cmbCapture";
			this.cmbCapture.SelectedIndexChanged += new System.EventHandler(this.cmbCapture_SelectedIndexChanged);
			// 
			// lblLayout
			// 
			resources.ApplyResources(this.lblLayout, "lblLayout");
			this.lblLayout.Name = "lblLayout";
			// 
			// cmbLayout
			// 
			this.cmbLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbLayout, "cmbLayout");
			this.cmbLayout.Name = "cmbLayout";
			this.cmbLayout.SelectedIndexChanged += new System.EventHandler(this.cmbLayout_SelectedIndexChanged);
			// 
			// cmdGoLast
			// 
			resources.ApplyResources(this.cmdGoLast, "cmdGoLast");
			this.cmdGoLast.Name = "cmdGoLast";
			this.cmdGoLast.Click += new System.EventHandler(this.cmdGoLast_Click);
			// 
			// cmdGoNext
			// 
			resources.ApplyResources(this.cmdGoNext, "cmdGoNext");
			this.cmdGoNext.Name = "cmdGoNext";
			this.cmdGoNext.Click += new System.EventHandler(this.cmdGoNext_Click);
			// 
			// cmdGoPrev
			// 
			resources.ApplyResources(this.cmdGoPrev, "cmdGoPrev");
			this.cmdGoPrev.Name = "cmdGoPrev";
			this.cmdGoPrev.Click += new System.EventHandler(this.cmdGoPrev_Click);
			// 
			// cmdGoFirst
			// 
			resources.ApplyResources(this.cmdGoFirst, "cmdGoFirst");
			this.cmdGoFirst.Name = "cmdGoFirst";
			this.cmdGoFirst.Click += new System.EventHandler(this.cmdGoFirst_Click);
			// 
			// lblSheet
			// 
			resources.ApplyResources(this.lblSheet, "lblSheet");
			this.lblSheet.Name = "lblSheet";
			// 
			// tpPrinter
			// 
			this.tpPrinter.Controls.Add(this.panel2);
			resources.ApplyResources(this.tpPrinter, "tpPrinter");
			this.tpPrinter.Name = "tpPrinter";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.cmbFileFormat);
			this.panel2.Controls.Add(this.chkTrueSize);
			this.panel2.Controls.Add(this.lblFileFormat);
			this.panel2.Controls.Add(this.cmdResume);
			this.panel2.Controls.Add(this.lblScreenSize);
			this.panel2.Controls.Add(this.txtCopies);
			this.panel2.Controls.Add(this.txtFileName);
			this.panel2.Controls.Add(this.lblFileName);
			this.panel2.Controls.Add(this.lblCopies);
			this.panel2.Controls.Add(this.chkPrintToFile);
			this.panel2.Controls.Add(this.txtScreenSize);
			this.panel2.Controls.Add(this.cmbFilmSize);
			this.panel2.Controls.Add(this.lblFilmSize);
			this.panel2.Controls.Add(this.cmbQuality);
			this.panel2.Controls.Add(this.txtPrintingState);
			this.panel2.Controls.Add(this.lblQuality);
			this.panel2.Controls.Add(this.cmbPrinter);
			this.panel2.Controls.Add(this.lblPrinter);
			this.panel2.Controls.Add(this.lblSource);
			this.panel2.Controls.Add(this.cmbSource);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// cmbFileFormat
			// 
			this.cmbFileFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbFileFormat, "cmbFileFormat");
			this.cmbFileFormat.Name = "cmbFileFormat";
			this.cmbFileFormat.SelectedIndexChanged += new System.EventHandler(this.cmbFileFormat_SelectedIndexChanged);
			// 
			// chkTrueSize
			// 
			resources.ApplyResources(this.chkTrueSize, "chkTrueSize");
			this.chkTrueSize.Name = "chkTrueSize";
			this.chkTrueSize.CheckedChanged += new System.EventHandler(this.chkTrueSize_CheckedChanged);
			// 
			// lblFileFormat
			// 
			resources.ApplyResources(this.lblFileFormat, "lblFileFormat");
			this.lblFileFormat.Name = "lblFileFormat";
			// 
			// cmdResume
			// 
			resources.ApplyResources(this.cmdResume, "cmdResume");
			this.cmdResume.Name = "cmdResume";
			this.cmdResume.UseVisualStyleBackColor = true;
			this.cmdResume.Click += new System.EventHandler(this.cmdResume_Click);
			// 
			// lblScreenSize
			// 
			resources.ApplyResources(this.lblScreenSize, "lblScreenSize");
			this.lblScreenSize.Name = "lblScreenSize";
			// 
			// txtCopies
			// 
			resources.ApplyResources(this.txtCopies, "txtCopies");
			this.txtCopies.Name = "txtCopies";
			this.txtCopies.TextChanged += new System.EventHandler(this.txtCopies_TextChanged);
			// 
			// txtFileName
			// 
			resources.ApplyResources(this.txtFileName, "txtFileName");
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.TextChanged += new System.EventHandler(this.txtFileName_TextChanged);
			// 
			// lblFileName
			// 
			resources.ApplyResources(this.lblFileName, "lblFileName");
			this.lblFileName.Name = "lblFileName";
			// 
			// lblCopies
			// 
			resources.ApplyResources(this.lblCopies, "lblCopies");
			this.lblCopies.Name = "lblCopies";
			// 
			// chkPrintToFile
			// 
			resources.ApplyResources(this.chkPrintToFile, "chkPrintToFile");
			this.chkPrintToFile.Name = "chkPrintToFile";
			this.chkPrintToFile.CheckedChanged += new System.EventHandler(this.chkPrintToFile_CheckedChanged);
			// 
			// txtScreenSize
			// 
			resources.ApplyResources(this.txtScreenSize, "txtScreenSize");
			this.txtScreenSize.Name = "txtScreenSize";
			this.txtScreenSize.TextChanged += new System.EventHandler(this.txtScreenSize_TextChanged);
			// 
			// cmbFilmSize
			// 
			this.cmbFilmSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbFilmSize, "cmbFilmSize");
			this.cmbFilmSize.Name = "cmbFilmSize";
			this.cmbFilmSize.SelectedIndexChanged += new System.EventHandler(this.cmbFilmSize_SelectedIndexChanged);
			// 
			// lblFilmSize
			// 
			resources.ApplyResources(this.lblFilmSize, "lblFilmSize");
			this.lblFilmSize.Name = "lblFilmSize";
			// 
			// cmbQuality
			// 
			resources.ApplyResources(this.cmbQuality, "cmbQuality");
			this.cmbQuality.Name = "cmbQuality";
			this.cmbQuality.SelectedIndexChanged += new System.EventHandler(this.cmbQuality_SelectedIndexChanged);
			this.cmbQuality.TextChanged += new System.EventHandler(this.cmbQuality_TextChanged);
			// 
			// txtPrintingState
			// 
			resources.ApplyResources(this.txtPrintingState, "txtPrintingState");
			this.txtPrintingState.Name = "txtPrintingState";
			// 
			// lblQuality
			// 
			resources.ApplyResources(this.lblQuality, "lblQuality");
			this.lblQuality.Name = "lblQuality";
			// 
			// cmbPrinter
			// 
			this.cmbPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbPrinter, "cmbPrinter");
			this.cmbPrinter.Name = "cmbPrinter";
			this.cmbPrinter.SelectedIndexChanged += new System.EventHandler(this.cmbPrinter_SelectedIndexChanged);
			// 
			// lblPrinter
			// 
			resources.ApplyResources(this.lblPrinter, "lblPrinter");
			this.lblPrinter.Name = "lblPrinter";
			// 
			// lblSource
			// 
			resources.ApplyResources(this.lblSource, "lblSource");
			this.lblSource.Name = "lblSource";
			// 
			// cmbSource
			// 
			this.cmbSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbSource, "cmbSource");
			this.cmbSource.Name = "cmbSource";
			this.cmbSource.SelectedIndexChanged += new System.EventHandler(this.cmbSource_SelectedIndexChanged);
			// 
			// tpOptions
			// 
			this.tpOptions.Controls.Add(this.panel3);
			resources.ApplyResources(this.tpOptions, "tpOptions");
			this.tpOptions.Name = "tpOptions";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.lblGamma);
			this.panel3.Controls.Add(this.chkGammaCorrection);
			this.panel3.Controls.Add(this.rbOrientLandscape);
			this.panel3.Controls.Add(this.rbOrientPortrait);
			this.panel3.Controls.Add(this.lblOrientation);
			this.panel3.Controls.Add(this.chkPrintFooter);
			this.panel3.Controls.Add(this.chkPrintHeader);
			this.panel3.Controls.Add(this.chkFontScaleToCell);
			this.panel3.Controls.Add(this.txtCrossover);
			this.panel3.Controls.Add(this.txtGamma);
			this.panel3.Controls.Add(this.lblCrossover);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// lblGamma
			// 
			resources.ApplyResources(this.lblGamma, "lblGamma");
			this.lblGamma.Name = "lblGamma";
			// 
			// chkGammaCorrection
			// 
			resources.ApplyResources(this.chkGammaCorrection, "chkGammaCorrection");
			this.chkGammaCorrection.Name = "chkGammaCorrection";
			this.chkGammaCorrection.CheckedChanged += new System.EventHandler(this.chkGammaCorrection_CheckedChanged);
			// 
			// rbOrientLandscape
			// 
			resources.ApplyResources(this.rbOrientLandscape, "rbOrientLandscape");
			this.rbOrientLandscape.Name = "rbOrientLandscape";
			this.rbOrientLandscape.CheckedChanged += new System.EventHandler(this.rbOrientLandscape_CheckedChanged);
			// 
			// rbOrientPortrait
			// 
			this.rbOrientPortrait.Checked = true;
			resources.ApplyResources(this.rbOrientPortrait, "rbOrientPortrait");
			this.rbOrientPortrait.Name = "rbOrientPortrait";
			this.rbOrientPortrait.TabStop = true;
			this.rbOrientPortrait.CheckedChanged += new System.EventHandler(this.rbOrientPortrait_CheckedChanged);
			// 
			// lblOrientation
			// 
			resources.ApplyResources(this.lblOrientation, "lblOrientation");
			this.lblOrientation.Name = "lblOrientation";
			// 
			// chkPrintFooter
			// 
			resources.ApplyResources(this.chkPrintFooter, "chkPrintFooter");
			this.chkPrintFooter.Name = "chkPrintFooter";
			this.chkPrintFooter.CheckedChanged += new System.EventHandler(this.chkPrintFooter_CheckedChanged);
			// 
			// chkPrintHeader
			// 
			resources.ApplyResources(this.chkPrintHeader, "chkPrintHeader");
			this.chkPrintHeader.Name = "chkPrintHeader";
			this.chkPrintHeader.CheckedChanged += new System.EventHandler(this.chkPrintHeader_CheckedChanged);
			// 
			// chkFontScaleToCell
			// 
			resources.ApplyResources(this.chkFontScaleToCell, "chkFontScaleToCell");
			this.chkFontScaleToCell.Name = "chkFontScaleToCell";
			this.chkFontScaleToCell.CheckedChanged += new System.EventHandler(this.chkFontScaleToCell_CheckedChanged);
			// 
			// txtCrossover
			// 
			resources.ApplyResources(this.txtCrossover, "txtCrossover");
			this.txtCrossover.Name = "txtCrossover";
			this.txtCrossover.TextChanged += new System.EventHandler(this.txtCrossover_TextChanged);
			// 
			// txtGamma
			// 
			resources.ApplyResources(this.txtGamma, "txtGamma");
			this.txtGamma.Name = "txtGamma";
			this.txtGamma.TextChanged += new System.EventHandler(this.txtGamma_TextChanged);
			// 
			// lblCrossover
			// 
			resources.ApplyResources(this.lblCrossover, "lblCrossover");
			this.lblCrossover.Name = "lblCrossover";
			// 
			// tpStatus
			// 
			this.tpStatus.Controls.Add(this.lvStatus);
			this.tpStatus.Controls.Add(this.panel4);
			resources.ApplyResources(this.tpStatus, "tpStatus");
			this.tpStatus.Name = "tpStatus";
			// 
			// lvStatus
			// 
			resources.ApplyResources(this.lvStatus, "lvStatus");
			this.lvStatus.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colJobName,
				this.colStatus,
				this.colPages,
				this.colPrinter});
			this.lvStatus.FullRowSelect = true;
			this.lvStatus.Name = "lvStatus";
			this.lvStatus.UseCompatibleStateImageBehavior = false;
			this.lvStatus.View = System.Windows.Forms.View.Details;
			this.lvStatus.Enter += new System.EventHandler(this.lvStatus_Enter);
			this.lvStatus.Layout += new System.Windows.Forms.LayoutEventHandler(this.lvStatus_Layout);
			// 
			// colJobName
			// 
			resources.ApplyResources(this.colJobName, "colJobName");
			// 
			// colStatus
			// 
			resources.ApplyResources(this.colStatus, "colStatus");
			// 
			// colPages
			// 
			resources.ApplyResources(this.colPages, "colPages");
			// 
			// colPrinter
			// 
			resources.ApplyResources(this.colPrinter, "colPrinter");
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.cmdCancelJobs);
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Name = "panel4";
			// 
			// cmdCancelJobs
			// 
			resources.ApplyResources(this.cmdCancelJobs, "cmdCancelJobs");
			this.cmdCancelJobs.Name = "cmdCancelJobs";
			this.cmdCancelJobs.Click += new System.EventHandler(this.cmdCancelJobs_Click);
			// 
			// tpDebug
			// 
			this.tpDebug.Controls.Add(this.panel5);
			resources.ApplyResources(this.tpDebug, "tpDebug");
			this.tpDebug.Name = "tpDebug";
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.chkDebugCleanupCachedData);
			this.panel5.Controls.Add(this.cmdDebugBrowseExisting);
			this.panel5.Controls.Add(this.label1);
			this.panel5.Controls.Add(this.txtDebugExistingSheet);
			this.panel5.Controls.Add(this.cmdDebugPrintExisting);
			this.panel5.Controls.Add(this.txtDebugFilename);
			this.panel5.Controls.Add(this.lblDebugFilename);
			this.panel5.Controls.Add(this.cmdDebugCapture);
			this.panel5.Controls.Add(this.lblDebugCaptureMainViewer);
			this.panel5.Controls.Add(this.cmbBitDepth);
			this.panel5.Controls.Add(this.lblBitDepth);
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Name = "panel5";
			// 
			// chkDebugCleanupCachedData
			// 
			resources.ApplyResources(this.chkDebugCleanupCachedData, "chkDebugCleanupCachedData");
			this.chkDebugCleanupCachedData.Name = "chkDebugCleanupCachedData";
			this.chkDebugCleanupCachedData.UseVisualStyleBackColor = true;
			// 
			// cmdDebugBrowseExisting
			// 
			resources.ApplyResources(this.cmdDebugBrowseExisting, "cmdDebugBrowseExisting");
			this.cmdDebugBrowseExisting.Name = "cmdDebugBrowseExisting";
			this.cmdDebugBrowseExisting.UseVisualStyleBackColor = true;
			this.cmdDebugBrowseExisting.Click += new System.EventHandler(this.cmdDebugBrowseExisting_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// txtDebugExistingSheet
			// 
			resources.ApplyResources(this.txtDebugExistingSheet, "txtDebugExistingSheet");
			this.txtDebugExistingSheet.Name = "txtDebugExistingSheet";
			// 
			// cmdDebugPrintExisting
			// 
			resources.ApplyResources(this.cmdDebugPrintExisting, "cmdDebugPrintExisting");
			this.cmdDebugPrintExisting.Name = "cmdDebugPrintExisting";
			this.cmdDebugPrintExisting.UseVisualStyleBackColor = true;
			this.cmdDebugPrintExisting.Click += new System.EventHandler(this.cmdDebugPrintExisting_Click);
			// 
			// txtDebugFilename
			// 
			resources.ApplyResources(this.txtDebugFilename, "txtDebugFilename");
			this.txtDebugFilename.Name = "txtDebugFilename";
			// 
			// lblDebugFilename
			// 
			resources.ApplyResources(this.lblDebugFilename, "lblDebugFilename");
			this.lblDebugFilename.Name = "lblDebugFilename";
			// 
			// cmdDebugCapture
			// 
			resources.ApplyResources(this.cmdDebugCapture, "cmdDebugCapture");
			this.cmdDebugCapture.Name = "cmdDebugCapture";
			this.cmdDebugCapture.Click += new System.EventHandler(this.cmdDebugCapture_Click);
			// 
			// lblDebugCaptureMainViewer
			// 
			resources.ApplyResources(this.lblDebugCaptureMainViewer, "lblDebugCaptureMainViewer");
			this.lblDebugCaptureMainViewer.Name = "lblDebugCaptureMainViewer";
			// 
			// cmbBitDepth
			// 
			this.cmbBitDepth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbBitDepth.Items.AddRange(new object[] {
				resources.GetString("cmbBitDepth.Items"),
				resources.GetString("cmbBitDepth.Items1"),
				resources.GetString("cmbBitDepth.Items2"),
				resources.GetString("cmbBitDepth.Items3"),
				resources.GetString("cmbBitDepth.Items4"),
				resources.GetString("cmbBitDepth.Items5")});
			resources.ApplyResources(this.cmbBitDepth, "cmbBitDepth");
			this.cmbBitDepth.Name = "cmbBitDepth";
			// 
			// lblBitDepth
			// 
			resources.ApplyResources(this.lblBitDepth, "lblBitDepth");
			this.lblBitDepth.Name = "lblBitDepth";
			// 
			// tpSecCapture
			// 
			this.tpSecCapture.Controls.Add(this.panel7);
			resources.ApplyResources(this.tpSecCapture, "tpSecCapture");
			this.tpSecCapture.Name = "tpSecCapture";
			// 
			// panel7
			// 
			this.panel7.Controls.Add(this.txtSeriesDesc);
			this.panel7.Controls.Add(this.lblSeriesDesc);
			this.panel7.Controls.Add(this.txtCapturePath);
			this.panel7.Controls.Add(this.lblCapturePath);
			resources.ApplyResources(this.panel7, "panel7");
			this.panel7.Name = "panel7";
			// 
			// txtSeriesDesc
			// 
			resources.ApplyResources(this.txtSeriesDesc, "txtSeriesDesc");
			this.txtSeriesDesc.Name = "txtSeriesDesc";
			this.txtSeriesDesc.TextChanged += new System.EventHandler(this.txtSeriesDesc_TextChanged);
			// 
			// lblSeriesDesc
			// 
			resources.ApplyResources(this.lblSeriesDesc, "lblSeriesDesc");
			this.lblSeriesDesc.Name = "lblSeriesDesc";
			// 
			// txtCapturePath
			// 
			resources.ApplyResources(this.txtCapturePath, "txtCapturePath");
			this.txtCapturePath.Name = "txtCapturePath";
			this.txtCapturePath.TextChanged += new System.EventHandler(this.txtCapturePath_TextChanged);
			// 
			// lblCapturePath
			// 
			resources.ApplyResources(this.lblCapturePath, "lblCapturePath");
			this.lblCapturePath.Name = "lblCapturePath";
			// 
			// lblProgress
			// 
			resources.ApplyResources(this.lblProgress, "lblProgress");
			this.lblProgress.Name = "lblProgress";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			// 
			// tmrStatus
			// 
			this.tmrStatus.Interval = 1000;
			this.tmrStatus.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.progressBar);
			this.panel6.Controls.Add(this.cmdPrint);
			this.panel6.Controls.Add(this.cmdCancel);
			this.panel6.Controls.Add(this.lblProgress);
			resources.ApplyResources(this.panel6, "panel6");
			this.panel6.Name = "panel6";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// FilmComposerUserControl
			// 
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.panel6);
			this.Name = "FilmComposerUserControl";
			resources.ApplyResources(this, "$this");
			this.VisibleChanged += new System.EventHandler(this.FilmComposerUserControl_VisibleChanged);
			this.tabControl1.ResumeLayout(false);
			this.tpCompose.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.tpPrinter.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.tpOptions.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.tpStatus.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.tpDebug.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel5.PerformLayout();
			this.tpSecCapture.ResumeLayout(false);
			this.panel7.ResumeLayout(false);
			this.panel7.PerformLayout();
			this.panel6.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Shows "current of total" with a 1-based current sheet; for example, stored values 2 and
		/// 5 display as sheet 3 of 5.
		/// </summary>
		private void updateSheetLabel()
		{
			if (this.preview.getPreviewOptions() == null)
			{
				// With no preview options, the text is set but the method does not return, and the
				// lookups below then run against null options.
				this.lblSheet.Text = "0 of 0";
			}
			int[]
			currentValue = (int[])ConfigHelper.getProperty(this.preview.getPreviewOptions(), 1074221074, "#CurrentSheet"),
			totalSheets = (int[])ConfigHelper.getProperty(this.preview.getPreviewOptions(), 1074221074, "#SheetCount");
			// Both properties must be single-element arrays; otherwise the label keeps its
			// previous text.
			if (currentValue != null && currentValue.Length == 1 && totalSheets != null && totalSheets.Length == 1)
			{
				// The label model's "#Sheet_1_of_n" template receives the 1-based current sheet as
				// argument 0 and the sheet count as argument 1.
				String template1 = (string) (this.guiModel().getProperty("#Sheet_1_of_n")),
					template2 = java.text.MessageFormat.format(
						template1, new String[] 
						{ StringImpl.valueOf(currentValue[0]+1), StringImpl.valueOf(totalSheets[0]) }
						);
				this.lblSheet.Text = template2;
			}
		}
		
		/// <summary>
		/// Print-to-file and printer output exclude each other: file name, format and screen size
		/// are enabled only for file output, and printer, film, source, copies, quality and true
		/// size only for printer output.
		/// </summary>
		private void updatePrintOptions()
		{
			// printFlag means file output here. For example, when the controller reports
			// print-to-file, every printer field below is disabled and the file name, format and
			// screen size fields are enabled.
			bool printFlag = this.controller.getPrintToFile();
			bool printerFlag = !printFlag;
			this.chkPrintToFile.Checked = printFlag;
			this.lblFileName.Enabled = printFlag;
			this.txtFileName.Enabled = printFlag;
			this.lblFileFormat.Enabled = printFlag;
			this.cmbFileFormat.Enabled = printFlag;
			this.lblScreenSize.Enabled = printFlag;
			this.txtScreenSize.Enabled = printFlag;
			this.lblPrinter.Enabled = printerFlag;
			this.cmbPrinter.Enabled = printerFlag;
			this.txtPrintingState.Enabled = printerFlag;
			// Resume is offered only for printer output while the controller reports printing as
			// not alive.
			this.cmdResume.Enabled = (printerFlag && !this.controller.getPrintingState());
			
			// Film size and source also need items, which ParamChangedHandler fills from the
			// controller's medium lists; an empty list keeps them disabled even for printer
			// output.
			this.lblFilmSize.Enabled = printerFlag && this.cmbFilmSize.Items != null && this.cmbFilmSize.Items.Count > 0;
			this.cmbFilmSize.Enabled = printerFlag && this.cmbFilmSize.Items != null && this.cmbFilmSize.Items.Count > 0;
			this.lblSource.Enabled = printerFlag && this.cmbSource.Items != null && this.cmbSource.Items.Count > 0;
			this.cmbSource.Enabled = printerFlag && this.cmbSource.Items != null && this.cmbSource.Items.Count > 0;
			// Copies also depend on the controller reporting them as valid, and true size on the
			// controller reporting support for it.
			this.lblCopies.Enabled = printerFlag && this.controller.getCopiesValid();
			this.txtCopies.Enabled = printerFlag && this.controller.getCopiesValid();
			this.cmbQuality.Enabled = printerFlag;
			this.lblQuality.Enabled = printerFlag;
			this.chkTrueSize.Enabled = printerFlag && this.controller.isTrueSizeSupported();
			// File output always clears gamma correction, and the gamma fields follow that
			// checkbox.
			if (!printerFlag)
			{
				this.chkGammaCorrection.Checked = false;
			}
			this.chkGammaCorrection.Enabled = printerFlag;
			this.lblGamma.Enabled = printerFlag && this.chkGammaCorrection.Checked;
			this.lblCrossover.Enabled = printerFlag && this.chkGammaCorrection.Checked;
			this.txtGamma.Enabled = printerFlag && this.chkGammaCorrection.Checked;
			this.txtCrossover.Enabled = printerFlag && this.chkGammaCorrection.Checked;
		}

		/// <summary>
		/// Enables the four gamma and crossover fields from the flag alone, without checking the
		/// output type the way updatePrintOptions does.
		/// </summary>
		private void updateGammaCorrection(bool gammaCorrection)
		{
			this.lblGamma.Enabled = gammaCorrection;
			this.txtGamma.Enabled = gammaCorrection;
			this.lblCrossover.Enabled = gammaCorrection;
			this.txtCrossover.Enabled = gammaCorrection;
		}

		/// <summary>
		/// cmdPrint_Click clears this flag and sends captureComplete when it is still set.
		/// </summary>
		private bool capturing;

		/// <summary>
		/// Disabling the tab control and Print button stops edits while a print request is being
		/// submitted.
		/// </summary>
		private void setCurrentState(bool state)
		{
			this.tabControl1.Enabled = state;
			this.cmdPrint.Enabled = state;
		}

		private void setCurrentCursor(bool wait)
		{
			// The wait cursor goes on the parent control; with no parent, only the cancel button's
			// cursor is set.
			System.Windows.Forms.Control form = this.Parent;
			if (form != null)
			{
				if (wait)
				{
					form.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				}
				else
				{
					form.Cursor = System.Windows.Forms.Cursors.Default;
				}
			}
			// Cancel keeps the normal cursor so it still looks usable while the parent shows the
			// wait cursor.
			this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// False shows the suspended text and enables Resume; true shows the alive text and
		/// disables Resume.
		/// </summary>
		private void setPrintingState(bool state)
		{
			if (!state)
			{
				this.txtPrintingState.Text = (String) this.guiModel().getProperty("#Suspended");
			}
			else
			{
				this.txtPrintingState.Text = (String) this.guiModel().getProperty("#Alive");
			}
			this.cmdResume.Enabled = !state;
		}

		/// <summary>
		/// Both values are stored as given, including null, and are not checked here.
		/// </summary>
		public virtual void setSourceProtocol(PresentationEngine protocol, System.String composite)
		{
			this.sourceProtocol = protocol;
			this.sourceComposite = composite;
		}

		/// <summary>
		/// Maps each picture format to the matching GDI+ pixel format. Any other format throws, so
		/// a new format needs a branch here.
		/// </summary>
		private static PixelFormat translate(Picture.Format format)
		{
			PixelFormat pixelFormat;
			if (format.Equals((object)Picture.Format.TrueColor32))
			{
				pixelFormat = PixelFormat.Format32bppRgb;
			}
			else if (format.Equals((object)Picture.Format.TrueColor24))
			{
				pixelFormat = PixelFormat.Format24bppRgb;
			}
			else if (format.Equals((object)Picture.Format.TrueColor15))
			{
				pixelFormat = PixelFormat.Format16bppRgb555;
			}
			else if (format.Equals((object)Picture.Format.TrueColor16))
			{
				pixelFormat = PixelFormat.Format16bppRgb565;
			}
			else if (format.Equals((object)Picture.Format.PseudoColor8))
			{
				pixelFormat = PixelFormat.Format8bppIndexed;
			}
			else if (format.Equals((object)Picture.Format.Grayscale16))
			{
				pixelFormat = PixelFormat.Format16bppGrayScale;
			}
			else
			{
				throw new IncompatibleClassChangeError(format.ToString());
			}
			return pixelFormat;
		}

		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual byte byteToUByte(sbyte b)
		{
			// Reinterprets a signed byte as unsigned; for example, -1 becomes 255 and -128 becomes
			// 128.
			byte byte1 = (byte)b;
			if (b < 0)
			{
				byte1 = (byte) (256 + b);
			}
			return byte1;
		}

		/// <summary>
		/// Bits per pixel for a format. TrueColor15 counts as 16 because it is stored in 16 bits,
		/// and every other format, including Grayscale16, falls through to 8.
		/// </summary>
		private int getDepth(Picture.Format format)
		{
			// Unlike translate, formats are compared by intValue. For example, PseudoColor8 and
			// Grayscale16 both reach the final branch and report 8.
			int i;
			if (format.intValue() == Picture.Format.TrueColor24.intValue())
			{
				i = 24;
			}
			else if (format.intValue() == Picture.Format.TrueColor32.intValue())
			{
				i = 32;
			}
			else if (format.intValue() == Picture.Format.TrueColor16.intValue())
			{
				i = 16;
			}
			else if (format.intValue() == Picture.Format.TrueColor15.intValue())
			{
				i = 16;
			}
			else
			{
				i = 8;
			}
			return i;
		}		

		/// <summary>
		/// Rebuilds the job list and keeps the selection by matching the job-name column, since the
		/// items are recreated on every refresh.
		/// </summary>
		private void refreshStatusTable()
		{
			ListView.SelectedListViewItemCollection items = this.lvStatus.SelectedItems;
			ArrayList arrayList = new ArrayList();
			int i;
			for (i = 0; i < items.Count; i++)
			{
				arrayList.add((System.Object) items[i].SubItems[0].Text);
			}
			this.lvStatus.Items.Clear();
			Object[] statusTableItems = this.controller.getStatusTableItems();
			// A null result from the controller leaves the list empty after the Clear above.
			if (statusTableItems == null)
			{
			}
			else
			{
				for (i = 0; i < statusTableItems.Length; i++)
				{
					// Each table entry is a string array; its first element becomes column 0,
					// which is the name the saved selection is matched against.
					ListViewItem item = new ListViewItem((string[]) statusTableItems[i]);
					this.lvStatus.Items.Add(item);
					// For example, if "job1" was selected before the refresh and a new item has
					// "job1" in column 0, that item is selected again.
					for (int j = 0; j < arrayList.size(); j++)
					{
						if (((String) arrayList.get(j)).Equals(item.SubItems[0].Text))
						{
							item.Selected = true;
							break;
						}
					}
				}
				arrayList.clear();
			}
		}

		

		private void cmdDebugCapture_Click(Object sender, EventArgs e)
		{
			this.debugCaptureMainViewer();
		}

		private void FilmComposer_Load(Object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Cancels the selected jobs, identified by the text of their first column. With nothing
		/// selected, an empty array is passed to the controller.
		/// </summary>
		private void cmdCancelJobs_Click(Object sender, System.EventArgs e)
		{
			ListView.SelectedListViewItemCollection items = this.lvStatus.SelectedItems;
			String[] uuids = new String[items.Count];
			int i;
			for (i = 0; i < items.Count; i++)
			{
				uuids[i] = items[i].SubItems[0].Text;
			}
			this.controller.cancelJobs(uuids);
		}
		
		#region Boilerplate Code

		/// <summary>
		/// Runs on both show and hide and reads Parent each time, so the control must have a parent
		/// whenever its visibility changes.
		/// </summary>
		private void FilmComposerUserControl_VisibleChanged(object sender, EventArgs e)
		{
			// Fills the parent and centres panels 1, 4 and 6 horizontally; for example, a 500-wide
			// parent and a 300-wide panel give x = 100.
			this.Size = this.Parent.Size;
			this.panel1.Location = new Point((panel1.Parent.Size.Width - panel1.Size.Width) / 2, panel1.Location.Y);
			this.panel4.Location = new Point((panel4.Parent.Size.Width - panel4.Size.Width) / 2, panel4.Location.Y);
			this.panel6.Location = new Point((panel6.Parent.Size.Width - panel6.Size.Width) / 2, panel6.Location.Y);
		}

		/// <summary>
		/// These Portal members forward to the PortalImpl built in the constructor. Listeners added
		/// through addListener(Portal.Listener) go to the portal, not to the "#CONVERTER" port
		/// listener that the constructor registers.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			Iterator it = portal.ports();
			return it;
		}

		public virtual Port port(string name)
		{
			return portal.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}

		public virtual bool containsPort(string role)
		{
			return portal.containsPort(role);
		}

		public virtual void clear()
		{
			portal.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}

		private void cmdResume_Click(Object sender, System.EventArgs e)
		{
			// Re-applying the current printer after resume brings the controller's printer state
			// back in line with the combo box.
			this.controller.resume();
			this.setPrinter(this.cmbPrinter.Text);
		}

		/// <summary>
		/// If the dialog is closed without OK, the sheet path text stays unchanged.
		/// </summary>
		private void cmdDebugBrowseExisting_Click(Object sender, System.EventArgs e)
		{
			DialogResult retVal = this.openFileDialog1.ShowDialog();
			if (!retVal.Equals(DialogResult.OK))
			{
				return;
			}
			txtDebugExistingSheet.Text = this.openFileDialog1.FileName;
		}

		/// <summary>
		/// Replays a saved sheet file. The job and sheet options are taken out of the sheet before
		/// it is passed to print, and the job type is picked by the sheet's name.
		/// </summary>
		private void cmdDebugPrintExisting_Click(Object sender, System.EventArgs e)
		{
			// A path that does not exist returns without any message.
			if (!System.IO.File.Exists(txtDebugExistingSheet.Text))
			{
				return;
			}
			DataSet dataSet = this.readSheet(txtDebugExistingSheet.Text);
			// Both option sets are read before they are removed, so the sheet later passed to
			// print no longer contains them.
			DataSet options = dataSet.getDataSetAt(Job.Model.jobOptions, 0, null);
			DataSet sheetOptions = dataSet.getDataSetAt(Job.Model.sheetOptions, 0, null);
			dataSet.remove(Job.Model.jobOptions);
			dataSet.remove(Job.Model.sheetOptions);
			PrintJobCore job = null;
			// The sheet name must match one of the two values exactly, case included.
			if (StringImpl.equals("sheet:fileSystemSheet", dataSet.name()))
			{
				job = new FilePrintJob();
			}
			else if (StringImpl.equals("sheet:hardcopySheet", dataSet.name()))
			{
				job = new HardcopyPrintJob();
			}
			// Leaving cleanup unchecked marks the cache directory and empties the shared-file
			// list, so the replayed job's cached data is kept.
			if (!chkDebugCleanupCachedData.Checked)
			{
				DataSet ds1 = ConfigHelper.getPropertyDataSet(dataSet, "cahceDir");
				ds1.set(1074221060, new String[]{"___nodelete__"});
				DataSet ds2 = ConfigHelper.getPropertyDataSet(options, "sharedFiles");
				ds2.set(1074221060, new String[] {});
			}
			// A sheet name other than the two handled leaves job null, and this cast and call then
			// fail.
			String handle = ((AsyncPrintJob) job).openJob(options);
			((AsyncPrintJob) job).print(handle, dataSet, sheetOptions);
			// closeJob runs only when openJob returned a handle; print is called with the handle
			// either way.
			if (handle != null)
			{
				((AsyncPrintJob) job).closeJob(handle);
			}
		}

		/// <summary>
		/// Order must match Picture.Format: index 0 is TrueColor32 and index 5 is PseudoColor8, and
		/// updateGUIState selects index 0 as the default.
		/// </summary>
		private Object[] getBitDepthCollection()
		{
			// Each entry's tag is the format name, and its display text is the label model's value
			// for that same key.
			Object[] array = new Object[6];
			array[0] = (Object) new FilmComposerUserControl.LocalizableText(
				this,  
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUECOLOR32,
				(String)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUECOLOR32))
				);
			array[1] = (Object) new FilmComposerUserControl.LocalizableText(
				this, 
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUECOLOR24,
				(String)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUECOLOR24))
				);
			array[2] = (Object) new FilmComposerUserControl.LocalizableText(
				this, 
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUECOLOR16,
				(String)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUECOLOR16))
				);
			array[3] = (Object) new FilmComposerUserControl.LocalizableText(
				this, 
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUECOLOR15,
				(String)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.TRUECOLOR15))
				);
			array[4] = (Object) new FilmComposerUserControl.LocalizableText(
				this, 
				FilmComposerUserControl.GUIInfoModel.GUILabels.GRAYSCALE16,
				(String)(this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.GRAYSCALE16))
				);
			array[5] = (Object) new FilmComposerUserControl.LocalizableText(
				this,
				FilmComposerUserControl.GUIInfoModel.GUILabels.PSEUDOCOLOR8,
				(String) (this.guiModel().getProperty(
				FilmComposerUserControl.GUIInfoModel.GUILabels.PSEUDOCOLOR8))
				);
			return array;
		}
		#endregion

		#region class PreviewQualifier
		/// <summary>
		/// Given to the DataDomainSentry in the constructor; it keeps its owner, but belongs does
		/// not consult it.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		public class PreviewQualifier : DataDomainSentry.Qualifier
		{
			[System.ComponentModel.EditorBrowsable(
				System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private FilmComposerUserControl owner;

			/// <summary>
			/// Accepts every data set, so the sentry watches the whole preview-options tree.
			/// </summary>
			public virtual bool belongs(DataSet dataset, DataSet parent)
			{
				return true;
			}

			public PreviewQualifier(FilmComposerUserControl owner)
				: base()
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) owner);
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			}
		}

		#endregion

		#region class ComposerAttributeChangeHandler
		/// <summary>
		/// Any attribute change it hears triggers a full sheet label refresh through
		/// updateSheetLabel.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataAttribute+ChangeListener;")]
		public class ComposerAttributeChangeHandler : DataAttribute.ChangeListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private FilmComposerUserControl owner;

			public virtual void occurred(DataAttribute e)
			{
				this.owner.updateSheetLabel();
			}

			public ComposerAttributeChangeHandler(FilmComposerUserControl owner)
				: base()
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) owner);
				}
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			}
		}

		#endregion

		#region class ControllerUISyncHandler
		/// <summary>
		/// Turns controller callbacks into message boxes and progress display; postInitGUI
		/// registers it only when "#ShowErrorMessages" is non-zero, though cmdPrint_Click calls its
		/// error method directly.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/hardcopy/FilmComposerController+ControllerUISync;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ControllerUISyncHandler : FilmComposerController.ControllerUISync
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private FilmComposerUserControl owner;

			/// <summary>
			/// Shows the message in a modal box. It is called from the print failure path as well
			/// as by the controller.
			/// </summary>
			public virtual void error(String message)
			{
				// The box title comes from the "FilmComposerErrorTitle" resource; info uses
				// "FilmComposerInformationTitle" the same way.
				String str = FilmComposerUserControl.getLrmInstance().getStringResource(
					Class.FromType(typeof(FilmComposer)),
					resourceFileBaseName,
					"FilmComposerErrorTitle");
				MessageBox.Show(message, str);
			}

			public virtual void info(String message)
			{
				String str = FilmComposerUserControl.getLrmInstance().getStringResource(
					Class.FromType(typeof(FilmComposer)),
					resourceFileBaseName,
					"FilmComposerInformationTitle");
				MessageBox.Show(message, str);
			}

			/// <summary>
			/// Resets the progress bar to the range 0 to 100, starting at 0, and shows the job
			/// generation label.
			/// </summary>
			public virtual void jobGenerationBegun()
			{
				String label = (string) (this.owner.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.GENERATINGJOBS));
				this.owner.lblProgress.Text = label;
				this.owner.progressBar.Text = label;
				this.owner.progressBar.Minimum = 0;
				this.owner.progressBar.Maximum = 100;
				this.owner.progressBar.Value = 0;
				this.owner.progressBar.Show();
			}

			/// <summary>
			/// The value goes straight into the progress bar, so it must lie between 0 and 100, the
			/// range jobGenerationBegun sets.
			/// </summary>
			public virtual void jobGenerationProgress(int progressPercent)
			{
				this.owner.progressBar.Value = progressPercent;
			}

			public virtual void jobGenerationComplete()
			{
				this.owner.lblProgress.Text = "";
				this.owner.progressBar.Hide();
			}

			public ControllerUISyncHandler(FilmComposerUserControl owner)
				: base()
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) owner);
				}
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			}
		}
		#endregion

		#region class ParamChangedHandler 
		/// <summary>
		/// Dispatches on the parameter id, compared case-insensitively; an id that matches no
		/// branch only raises and lowers updatingUI.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/hardcopy/FilmComposerController+ParamChangedNotification;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ParamChangedHandler : FilmComposerController.ParamChangedNotification
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private FilmComposerUserControl owner;

			/// <summary>
			/// updatingUI is raised while controls are refreshed from the controller; it is not
			/// reset if one of the getters throws.
			/// </summary>
			public virtual void paramChanged(String paramID)
			{
				this.owner.updatingUI = true;
				if (StringImpl.equalsIgnoreCase(paramID, FilmComposerController.ParamIdentity.MEDIUM_TYPE_LIST))
				{
					this.owner.cmbSource.Items.Clear();
					String[] srcs = this.owner.controller.getMediumTypes();
					// An empty or null list leaves the source combo box cleared and disabled.
					if (srcs != null && srcs.Length > 0)
					{
						this.owner.cmbSource.Items.AddRange(srcs);
						this.owner.cmbSource.Enabled = true;
					}
					else
					{
						this.owner.cmbSource.Enabled = false;
					}
				}
				else if (StringImpl.equalsIgnoreCase(paramID, FilmComposerController.ParamIdentity.MEDIUM_TYPE))
				{
					// Setting Text on the drop-down list selects the matching entry that the
					// MEDIUM_TYPE_LIST branch loaded.
					this.owner.cmbSource.Text = this.owner.controller.getMediumType();
				}
				else if (StringImpl.equalsIgnoreCase(paramID, FilmComposerController.ParamIdentity.MEDIUM_SIZE_LIST))
				{
					this.owner.cmbFilmSize.Items.Clear();
					String[] sizes = this.owner.controller.getMediumSizes();
					// An empty or null list leaves the film size combo box cleared and disabled.
					if (sizes != null && sizes.Length > 0)
					{
						this.owner.cmbFilmSize.Items.AddRange(sizes);
						this.owner.cmbFilmSize.Enabled = true;
					}
					else
					{
						this.owner.cmbFilmSize.Enabled = false;
					}
				}
				else if (StringImpl.equalsIgnoreCase(paramID, FilmComposerController.ParamIdentity.MEDIUM_SIZE))
				{
					this.owner.cmbFilmSize.Text = this.owner.controller.getMediumSize();
				}
				else if (StringImpl.equalsIgnoreCase(paramID, FilmComposerController.ParamIdentity.TRUE_SIZE))
				{
					this.owner.chkTrueSize.Checked = this.owner.controller.getTrueSize();
				}
				else if (StringImpl.equalsIgnoreCase(paramID, FilmComposerController.ParamIdentity.PRINTING_STATE))
				{
					// Routed through setPrintingState, so the state text and the Resume button
					// change together.
					this.owner.setPrintingState(this.owner.controller.getPrintingState());
				}
				this.owner.updatingUI = false;
			}

			public ParamChangedHandler(FilmComposerUserControl owner)
				: base()
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) owner);
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			}
		}
		#endregion

		#region class CaptureStatusHandler
		/// <summary>
		/// Registered on the cell capturer in postInitGUI and removed in Dispose; each event
		/// updates the progress display first and is then relayed to this control's
		/// CellCaptureStatusListener list.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/hardcopy/CellCapturer+StatusListener;")]
		public class CaptureStatusHandler : CellCapturer.StatusListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private FilmComposerUserControl owner;

			/// <summary>
			/// Resets the progress bar to 0..100, shows it, and then relays the start to this
			/// control's own capture listeners.
			/// </summary>
			public virtual void captureBegun()
			{
				String label = (String)(this.owner.guiModel().getProperty(
					FilmComposerUserControl.GUIInfoModel.GUILabels.CAPTURINGCELLS));
				this.owner.lblProgress.Text = label;
				this.owner.progressBar.Text = label;
				this.owner.progressBar.Minimum = 0;
				this.owner.progressBar.Maximum = 100;
				this.owner.progressBar.Value = 0;
				this.owner.progressBar.Show();
				this.owner.fireCaptureBegun();
			}

			/// <summary>
			/// The percent must lie between 0 and 100, the range captureBegun sets on the progress
			/// bar, because it is assigned to the bar directly.
			/// </summary>
			public virtual void captureInProgress(int capturePercent)
			{
				this.owner.progressBar.Value = capturePercent;
				this.owner.fireCaptureInProgress(capturePercent);
			}

			/// <summary>
			/// Hides the progress display, then passes completion on to capture listeners.
			/// </summary>
			public virtual void captureComplete()
			{
				this.owner.lblProgress.Text = "";
				this.owner.progressBar.Hide();
				this.owner.fireCaptureComplete();
			}

			public CaptureStatusHandler(FilmComposerUserControl owner)
				: base()
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) owner);
				}
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			}
		}
		#endregion

		#region class PreviewStateHandler
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public partial class PreviewStateHandler : StateChangeListener
		{
			/// <summary>
			/// Holds the owning control; postInitGUI registers this handler on previewSentry.
			/// </summary>
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private FilmComposerUserControl owner;

			public PreviewStateHandler(FilmComposerUserControl owner)
				: base()
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) owner);
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			}
		}
		#endregion

		#region class ConverterPortHandler

		/// <summary>
		/// Listener on this control's own "#CONVERTER" port, added in the constructor; it reaches
		/// both capturers through its owner.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		public class ConverterPortHandler : Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private FilmComposerUserControl owner;

			public virtual void connected(Pin pin)
			{
				// Both capturers are wired to the same converter connection that reached this
				// control's own "#CONVERTER" port, so cell capture and protocol capture always
				// convert through the same converter.
				this.owner.cellCapturer.port("#CONVERTER").connect((Object) pin.wire());
				this.owner.protocolCapturer.port("#CONVERTER").connect((Object) pin.wire());
			}

			public virtual void disconnected(Pin pin)
			{
				// Disconnection mirrors connected(): both capturers drop the same wire, so they
				// never end up bound to different converters.
				this.owner.cellCapturer.port("#CONVERTER").disconnect((Object) pin.wire());
				this.owner.protocolCapturer.port("#CONVERTER").disconnect((Object) pin.wire());
			}

			public ConverterPortHandler(FilmComposerUserControl owner)
				: base()
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) owner);
				}
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
			}
		}
	

		#endregion
	}
}
