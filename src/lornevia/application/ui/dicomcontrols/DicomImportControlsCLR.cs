/*
 * Provides a WinForms panel for finding DICOM studies and importing them, either from a PACS query
 * or from a local folder that may hold a DICOMDIR. The combo box picks the source, and each source
 * fills the study list in its own way. PACS responses and scanned files arrive as data nodes;
 * these are queued and then turned into one list row per study on the postmaster. A three-second
 * timer and the core's results map keep the imported counts and the progress bar current.
 * Selecting a row shows its series below, and the Import and Stop buttons drive the shared
 * DicomImportControlsCore.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;


using java.lang;
using java.util;
using lornevia.application.core;
using lornevia.application.core.interfaces;
using lornevia.application.imaging;
using lornevia.application.interop;
using lornevia.application.ui.studylistbrowser;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.toolkit;
using lornevia.xml.xpath;

namespace lornevia.application.ui.dicomcontrols {
        public partial class DicomImportControlsCLR: UserControl, DicomControls, DicomControlsUI {
		/// <summary>
		/// Binds the locale resource manager on first use and caches it in the one-slot static
		/// array, so every instance of the control shares it. The second null check inside the lock
		/// stops two threads that both saw an empty slot from binding it twice.
		/// </summary>
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			if (lrm [0] == null) {
				lock(lrm) {
					if (lrm [0] == null)
						lrm [0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject
								("#LocaleResourceManager");
				}
			}
			return lrm [0];
		}

		/// <summary>
		/// Looks up a localized string, keyed by this control's class and its "&lt;class
		/// name&gt;Resource" file base, which the constructor sets.
		/// </summary>
		private string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		//UI components defined in designer
		private ImageList imageList1;
		/// <summary>
		/// Folder picker shown when the BROWSE source entry is chosen; its result becomes a
		/// LOCAL_DISC or LOCAL_FILES combo entry.
		/// </summary>
		private FolderBrowserDialog m_folderBrowserDlg;
		private Panel panel2;
                private Button stopQueryBtn;
		private Button clearBtn;
		private Button queryBtn;
		private Button stopImportBtn;
		private Button importBtn;
		private Panel panel1;
		/// <summary>
		/// Status text and host of the progress bar that createProgressBar adds.
		/// </summary>
		private StatusBar m_statusBar;
		/// <summary>
		/// Study list with one row per study; its columns follow the ColumnId indices.
		/// </summary>
		private ListView m_StudyListView;
		private CheckBox m_toCheck;
		private DateTimePicker toDatePicker;
		private DateTimePicker fromDatePicker;
		private CheckBox m_fromCheck;
		private TextBox m_accNo;
		private TextBox m_studyID;
		private TextBox m_patientID;
		private TextBox m_firstName;
		private TextBox m_lastName;
		private Label label6;
		private Label label5;
		private Label label4;
		private Label label3;
		private Label label2;
		private IContainer components;
		private TextBox m_modality;
		private Label label7;

        private Panel panel3;
		private ComboBox m_sourceComboBox;
		private Label label1;
		/// <summary>
		/// Series pane docked under the study list, created in code by createUserControls rather
		/// than in the designer.
		/// </summary>
		private lornevia.application.ui.studylistbrowser.SeriesListCtrl seriesListCtrl;
		private Splitter splitter;
		private ProgressBar progressBar;
		/// <summary>
		/// Width of the progress bar in pixels, read from preferences with a default of 200.
		/// </summary>
		private int precentPanelWidth;

		/// <summary>
		/// Pixel margin used to place the progress bar inside the status bar.
		/// </summary>
		public const int gap = 10;
		//DICOM file properties
		private bool deepFindFiles;

		/// <summary>
		/// Single slot that holds the shared LocaleResourceManager; the array itself also serves as
		/// the lock object in getLrmInstance.
		/// </summary>
		private static LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		private Class klass;
		private string fileBase;

		/// <summary>
		/// Last accepted values of the date pickers, used by dateValueChanged to roll back an
		/// invalid choice.
		/// </summary>
		private DateTime fromDate;
		private DateTime toDate;
		/// <summary>
		/// Set while dateValueChanged writes a picker value back, so the ValueChanged event this
		/// raises is ignored rather than checked again.
		/// </summary>
		private bool reenter;
		private readonly DicomImportControlsCore core;
		/// <summary>
		/// Cluster that receives nodes from queries and file scans; the ImportValidator decides
		/// which nodes it accepts.
		/// </summary>
		private DicomImportControlsCore.DataClusterExt cluster;
		/// <summary>
		/// Navigator of the last node handled by updateListView; stopping a PACS import cancels it,
		/// and releaseSource releases it.
		/// </summary>
		private DataNavigator navigator = null;
		private System.Windows.Forms.Timer updateCountsTimer;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private readonly Postmaster postmaster;
		/// <summary>
		/// Set to 0 in the constructor, so scheduleQuery always posts without a delay.
		/// </summary>
		private readonly int delay;
		/// <summary>
		/// Limit passed to PACS queries, from the "maxQueryItems" preference; the default -1 is
		/// handed to the core unchanged.
		/// </summary>
		private int maxQueryItems = -1;
		private Absorber absorber;
		/// <summary>
		/// FIFO of nodes waiting for updateListView, which takes one node per run.
		/// </summary>
		private System.Collections.ArrayList dataNodesAdded = new System.Collections.ArrayList();
		/// <summary>
		/// Maps a study UID to the imported count its row showed before the current series updates,
		/// stored as a decimal string.
		/// </summary>
		private HashMap studyToImgCountMap = new HashMap();
		/// <summary>
		/// Maps a series UID to the last completed-suboperation count seen for it, stored as a
		/// decimal string, so an unchanged count is not applied twice.
		/// </summary>
		private HashMap seriesToImgCountMap = new HashMap();

		private bool importingPACS = false;
		private static readonly ContextAspectFactory contextAspect
				= (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

		private DicomImportControlsCore.P10Importer importer = null;
		private Runnable updateListViewRunnable = null;
		private readonly StateChangeListener seriesChangeListener;
		private FileListWorker fileListWorker = null;
		/// <summary>
		/// Last state applied by updateControls; it only touches the controls when the requested
		/// state differs.
		/// </summary>
		private bool lastImportingState = false;

		/// <summary>
		/// The helper objects are created before InitializeComponent, and createUserControls runs
		/// after it because it adds controls to the designer-made panel1. The preferences are read
		/// under StudyListBrowserCLR's class, not this one. The core must exist before the cluster
		/// and the importer are attached to it. The list view, key handlers and progress bar need
		/// the designer controls, so they come next. The date pickers get their starting values
		/// before their ValueChanged handlers are attached, so that first assignment is not
		/// validated. reconfigure runs last to fill the source combo.
		/// </summary>
		public DicomImportControlsCLR()
			{
			this.klass = Class.FromType(GetType());
			fileBase = this.klass.getName() + "Resource";
			updateListViewRunnable = new ListViewUpdater(this);
			seriesChangeListener = new SeriesInstancesListener(this);
			fileListWorker = new FileListWorker(this);
			absorber = new Absorber(this);
			InitializeComponent();
			createUserControls();
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			logger.info("DicomImportControlsCLR instantiation started.");
			postmaster = (Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
			delay = 0;
			core = new DicomImportControlsCore(this);
			cluster = new DicomImportControlsCore.DataClusterExt(core, this);

			// This local shadows the field, so every later Preference call in the constructor,
			// including precentPanelWidth, uses the StudyListBrowserCLR key.
			Class klass = Class.FromType(typeof(StudyListBrowserCLR));
			maxQueryItems =  Preference.getInt(klass, "maxQueryItems", -1);
			bool skipEmptyPatient = Preference.getBoolean(klass, "skipEmptyPatientOnImport", true);
			cluster.setValidator(new ImportValidator(this, skipEmptyPatient));
			// Preference "useDcSImporter" picks the importer: DcsP10importer when true, or
			// DbsP10importer connected to the database path and port from the IAPMgr preferences.
			bool useDcSImporter = Preference.getBoolean(klass, "useDcSImporter", false);
			if(useDcSImporter)
				{
				importer = new DcsP10importer();
				}
			else
				{
				importer = new DbsP10importer();
				String dbPort = Preference.getString(Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbPort", "3225");
				String dbRoot = Preference.getString(Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbRoot", 
														"data/dbase/p10dbase");
									
				// Turns a relative database root such as the default "data/dbase/p10dbase" into an
				// absolute path before connecting.
				dbRoot = lornevia.application.core.utilities.Locator.getAbsolutePath(dbRoot);
				bool addCaretsToName = Preference.getBoolean(klass, "addCaretsToName", true);
				((DbsP10importer)importer).connectDataSource(dbRoot, dbPort, addCaretsToName);
				}
			// The core sends every import through this importer, so it must be set before any
			// import can start.
			core.setImporter(importer);
			deepFindFiles = Preference.getBoolean(klass, "searchSubfolders", false);

			initializeListView();
			// installing list view event handlers
			m_StudyListView.ColumnClick += new ColumnClickEventHandler(this.studyListView_ColumnClick);
			m_StudyListView.Click += new System.EventHandler(this.m_StudyListView_Click);
			m_StudyListView.KeyUp += new System.Windows.Forms.KeyEventHandler(m_StudyListView_KeyUp);
			m_lastName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.queryFields_KeyUp);
            m_firstName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.queryFields_KeyUp);
            m_patientID.KeyUp += new System.Windows.Forms.KeyEventHandler(this.queryFields_KeyUp);
            m_studyID.KeyUp += new System.Windows.Forms.KeyEventHandler(this.queryFields_KeyUp);
            m_modality.KeyUp += new System.Windows.Forms.KeyEventHandler(this.queryFields_KeyUp);
            m_accNo.KeyUp += new System.Windows.Forms.KeyEventHandler(this.queryFields_KeyUp);

			// progress bar composition
			precentPanelWidth = Preference.getInt(klass, "precentPanelWidth", 200);
			createProgressBar();

			// Both ends of the range start at today, which dateValueChanged relies on as the first
			// valid pair.
			fromDate = toDate = System.DateTime.Today;
			fromDatePicker.Value = fromDate;
			toDatePicker.Value = toDate;
			fromDatePicker.ValueChanged += new EventHandler(dateValueChanged);
			toDatePicker.ValueChanged += new EventHandler(dateValueChanged);
			reconfigure();
			logger.info("DicomImportControlsCLR instantiation completed.");
		}

        /// <summary>
        /// Passes the controller to the series pane; this class does not keep it.
        /// </summary>
        public virtual void setController(Object controller)
        {
            seriesListCtrl.SetController(controller);
        }

        /// <summary>
        /// Each port and portal member from here to setModel forwards to the core, which owns the
        /// ports, listeners and data model.
        /// </summary>
        public virtual Iterator ports()
        {
            return core.ports();
        }

        public virtual lornevia.core.Port port(String name)
        {
            return core.port(name);
        }

        public virtual void addPort(lornevia.core.Port.Definition defn)
        {
            core.addPort(defn);
        }

        public virtual bool containsPort(String role)
        {
            return core.containsPort(role);
        }

        public virtual void clear()
        {
            core.clear();
        }

        public virtual void addListener(lornevia.core.Portal.Listener listener)
        {
            core.addListener(listener);
        }

        public virtual void removeListener(lornevia.core.Portal.Listener listener)
        {
            core.removeListener(listener);
        }

        public virtual lornevia.data.model.DataSet getModel()
        {
            return core.getModel();
        }

        public virtual void setModel(lornevia.data.model.DataSet model)
        {
            core.setModel(model);
        }

        /// <summary>
        /// While the core is still collecting results, only the imported counts are refreshed.
        /// Otherwise the whole source combo is rebuilt, which also empties the study list.
        /// </summary>
        public virtual void reconfigure()
            {
            if(core.updatingResults())
                {
                reconfigureListViewItems();
                }
            else
                {
                reconfigureSourceComboBox();
                }
            }

        /// <summary>
        /// Each added node is queued and handled later on the postmaster by updateListView.
        /// </summary>
        public virtual void nodeAdded(DataNode node)
        {
            dataClusterChanged(node);
        }

		/// <summary>
		/// A DcmMsgNavigator releases its source before the core aborts any running work; Dispose
		/// calls this.
		/// </summary>
		private void releaseSource()
			{
			if(navigator != null && navigator is DcmMsgNavigator)
				{
				((DcmMsgNavigator) navigator).releaseSource();
				}
			core.abort();
			}

		/// <summary>
		/// Returns the control to its starting state. It empties the list, both count maps and the
		/// series pane, disables all four buttons, and cancels a query when Stop Query is enabled.
		/// It then lists every known AE except the local AE title, followed by the Browse entry as
		/// the last item.
		/// </summary>
		private void reconfigureSourceComboBox()
			{
			m_sourceComboBox.Items.Clear();
			m_StudyListView.Items.Clear();
			studyToImgCountMap.clear();
			seriesToImgCountMap.clear();
			seriesListCtrl.DisplaySeries((lornevia.data.model.DataNavigator)null, false);
			if(importBtn.Enabled == true)
				importBtn.Enabled = false;
			if(stopImportBtn.Enabled == true)
				stopImportBtn.Enabled = false;
			if(queryBtn.Enabled == true)
				queryBtn.Enabled = false;
			if(stopQueryBtn.Enabled == true)
				{
				core.cancelDcmQuery();
				stopQueryBtn.Enabled = false;
				}
			m_statusBar.Text = "";

			DicomContext context = core.getDicomContext();
			if(context != null) // Try listing PACS's
				{
                Iterator aeIter = context.getAEs().iterator();
				while(aeIter.hasNext())
					{
					DicomContext.AEInfo aeInfo = (DicomContext.AEInfo) aeIter.next();
					if(!aeInfo.aeTitle.Equals(core.getLocalAETitle()))
						{
				    	m_sourceComboBox.Items.Add(new SourceItem(this, SourceType.DICOM_PACS, aeInfo.aeTitle));
						}
					}
				}
			string fileStr = getStringResource("BrowseLocal");
			m_sourceComboBox.Items.Add(new SourceItem(this, SourceType.BROWSE, fileStr));
			}

		/// <summary>
		/// Applies the core's per-series retrieve responses to the Imported column. Responses
		/// without both suboperation counts are skipped, and a finished series (0 remaining) is
		/// cleared from the core map. The series navigator is copied and walked up to its
		/// dicom:Study ancestor to find the row. The study's earlier count is added to the series
		/// count. Example: a row shows 5, and a series reports 3 completed, so the row shows 8. A
		/// later report of 7 gives 12. When remaining reaches 0, 12 is stored as the base for the
		/// next series.
		/// </summary>
		private void doReconfigureListViewItems()
			{
			HashMap results = core.getResultsMap();
 			// An empty map means nothing is in progress, so the controls are switched back to the
 			// not-importing state.
 			if(results.isEmpty())
				{
				updateControls(false);
				return;
				}

			Iterator iter = results.keySet().iterator();

			while(iter.hasNext())
				{
				DataNavigator nav = (DataNavigator) iter.next();
				DataSet response = (DataSet) results.get(nav);

				int remainingSuboperations = response.getIntAt(Dicom.NumberOfRemainingSuboperations, 0, -1);
				int completedSuboperations = response.getIntAt(Dicom.NumberOfCompletedSuboperations, 0, -1);
				if(remainingSuboperations == -1 || completedSuboperations == -1)
					continue;

				if(remainingSuboperations == 0)
					{
					core.updateResultsMap(nav, null);
					}

				DataSet series = (DataSet) nav.dataEntity();
				String uid = series.getStringAt(Dicom.SeriesInstanceUID, 0, "");
				DataSet study = null;
				// The walk runs on a copy so the navigator held as the map key is not moved.
				DataNavigator navCopy = (DataNavigator) nav.MemberwiseClone();
				while(!string.Equals(navCopy.name(), "dicom:Study", StringComparison.OrdinalIgnoreCase))
					{
					navCopy.moveToParent();
					// An empty name means the walk reached the root without a study, so studyUid
					// stays null and no row will match.
					if(navCopy.name().Equals(""))
						{
						//reached root of the tree. (no study info found)
						break;
						}
					}

				String studyUid = null;
				if(string.Equals(navCopy.name(), "dicom:Study", StringComparison.OrdinalIgnoreCase))
					{
					study = (DataSet) navCopy.dataEntity();
					studyUid = study.getStringAt(Dicom.StudyInstanceUID, 0, "");
					}

				//this prevents a study from getting its imaging info updated more than once.
				//i.e. if completedSuboperations has not increased say because User disconnected and the query returned
				//partial results, eventually another query might be done on this study set, however since the count has not
				//increased for the series, we stop the checking here.
				if(seriesToImgCountMap.containsKey(uid))
					{
					String countStr = (String) seriesToImgCountMap.get(uid);
					if(completedSuboperations == Integer.parseInt(countStr))
						{
						continue;
						}
					seriesToImgCountMap.remove(uid);
					}
				// The raw series count is stored before the study base is added to it below.
				seriesToImgCountMap.put(uid, Integer.toString(completedSuboperations));

				IEnumerator iter2 = m_StudyListView.Items.GetEnumerator();
				while(iter2.MoveNext() == true)
					{
					ListViewItem listItem = (ListViewItem) iter2.Current;
					DataNavigator studyNav = getStudyNavigator(listItem);
					DataSet currStudy = (DataSet) studyNav.dataEntity();
					String currStudyUid = currStudy.getStringAt(Dicom.StudyInstanceUID, 0, "");
					// Only a row with a known matching UID and at least one completed image is
					// updated; the break stops at the first such row.
					if(studyUid != null && currStudyUid != null && currStudyUid.Equals(studyUid)
						&& completedSuboperations > 0)
						{
						String oldCountStr = listItem.SubItems[ColumnId.NUM_IMPORTED].Text;
						// Rows whose Imported cell is empty get no base added, so they show the
						// series count alone.
						if(oldCountStr != null && !oldCountStr.Equals(""))
							{
							int oldCount = Integer.parseInt(oldCountStr);

							if(!studyToImgCountMap.containsKey(studyUid))
								{
								studyToImgCountMap.put(studyUid, oldCountStr);
								completedSuboperations += oldCount;
								}
							else
								{
								String tempOldCount = (String) studyToImgCountMap.get(studyUid);
								completedSuboperations += Integer.parseInt(tempOldCount);
								}

							if(remainingSuboperations == 0) //series import finished, remove from map
								{
								studyToImgCountMap.remove(studyUid);
								studyToImgCountMap.put(studyUid, Integer.toString(completedSuboperations));
								}
							}
						listItem.SubItems[ColumnId.NUM_IMPORTED].Text = Integer.toString(completedSuboperations);
						break;
						}
					}
				}
			}

		private void reconfigureListViewItems()
			{
			if(InvokeRequired)
				{
				Invoke(new ReconfigureListViewItems(this.doReconfigureListViewItems));
				}
			else
				{
				doReconfigureListViewItems();
				}
			}

		/// <summary>
		/// Handles one queued node per call, matching the one post that dataClusterChanged makes
		/// per node. It walks up from the node to its dicom:Patient ancestor, which must exist, and
		/// then adds or refreshes a row for every study of that patient. The row's total is the sum
		/// of NumberOfSeriesRelatedInstances over the study's series, or "-" when no series has the
		/// attribute. Example: series reporting 10 and 5 give 15.
		/// </summary>
		private void updateListView()
			{
			if(dataNodesAdded.Count == 0)
				return;

			m_statusBar.Text = getStringResource("UpdatingList");
			DataNode item = (DataNode) dataNodesAdded[0];
			DataNode pat = item;
			// Remembered so that stopping a PACS import can cancel the operation on this
			// navigator.
			navigator = pat.navigator();

			dataNodesAdded.Remove(item);

			while(!pat.name().Equals("dicom:Patient"))
				{
				pat = pat.getParent();
				}
			String patNm = pat.getStringAt(Dicom.PatientName, 0, "");
			String patId = pat.getStringAt(Dicom.PatientID, 0, "");

			Iterator iter = pat.children().iterator();
			while(iter.hasNext())
				{
				DataNode study = (DataNode) iter.next();
				String studyDate = study.getStringAt(Dicom.StudyDate, 0, "");
				String studyTime = study.getStringAt(Dicom.StudyTime, 0, "");
				String studyId = study.getStringAt(Dicom.StudyID, 0, "");
				String accMsg = study.getStringAt(Dicom.AccessionNumber, 0, "");

				Iterator srsIter = study.children().iterator();
				DataNode series = null;
				string modality = "";
				int numInstances = -1;
				while(srsIter.hasNext())
					{
					series = (DataNode) srsIter.next();
					// The row shows the first non-empty modality among the study's series.
					if(modality.Equals(""))
					    modality = series.getStringAt(Dicom.Modality, 0, "");

					if(series.contains(Dicom.NumberOfSeriesRelatedInstances))
						{
						int tempNumInst = series.getIntAt(Dicom.NumberOfSeriesRelatedInstances, 0, -1);
						// A negative count is logged. Once the running total is non-negative, the
						// negative value is counted as zero.
						if(tempNumInst < 0)
							{
							logger.error("Incorrect numberOfSeriesRelatedInstances = " + tempNumInst);
							if(numInstances >= 0)
								{
								tempNumInst = 0;
								}
							}
						else
							{
							// The first valid count turns the unknown marker -1 into 0, so the sum
							// starts cleanly.
							if(numInstances < 0)
								{
								numInstances = 0;
								}
							}
						numInstances += tempNumInst;
						}
					else
                        series.addListener(seriesChangeListener);
					}

				DataNavigator newNavigator = study.navigator();
				String studyNm = study.getStringAt(Dicom.StudyInstanceUID, 0, "");
				ListViewItem studyItem = findStudyItem(studyNm);
				String strInstances = (numInstances >= 0)? Integer.toString(numInstances) : "-";

				// New studies get a row with all nine cells and an Imported count of 0. An
				// existing row only has its total refreshed, and only when the text changed.
				if(studyItem == null)
					{
					studyItem = new ListViewItem();
					// The navigator is cloned so the row keeps its own position in the tree.
					studyItem.Tag = new SourceStudyListData(this, (DataNavigator) newNavigator.MemberwiseClone());
					studyItem.SubItems.Insert(0, new ListViewItem.ListViewSubItem(studyItem,
					        FormatUtil.PNameFormat(patNm)));
					studyItem.SubItems.Insert(1, new ListViewItem.ListViewSubItem(studyItem, patId));
					studyItem.SubItems.Insert(2, new ListViewItem.ListViewSubItem(studyItem, modality));
					studyItem.SubItems.Insert(3, new ListViewItem.ListViewSubItem(studyItem,
					        FormatUtil.DateFormat(studyDate)));
					studyItem.SubItems.Insert(4, new ListViewItem.ListViewSubItem(studyItem,
					        FormatUtil.TimeFormat(studyTime)));
					studyItem.SubItems.Insert(5, new ListViewItem.ListViewSubItem(studyItem, studyId));
					studyItem.SubItems.Insert(6, new ListViewItem.ListViewSubItem(studyItem, accMsg));
					studyItem.SubItems.Insert(7, new ListViewItem.ListViewSubItem(studyItem, strInstances));
					studyItem.SubItems.Insert(8, new ListViewItem.ListViewSubItem(studyItem, Integer.toString(0)));
					m_StudyListView.Items.Add(studyItem);
					}
				else
					{
					ListViewItem.ListViewSubItem subItem = studyItem.SubItems[ColumnId.TOTAL_ITEMS];
					if(String.CompareOrdinal(subItem.Text, strInstances) != 0)
						{
						subItem.Text = strInstances;
						}
					}

				// Import stays disabled until some row is selected, and once enabled it is left as
				// is here.
				if(importBtn.Enabled == false)
					importBtn.Enabled = (m_StudyListView.SelectedItems.Count > 0)? true : false;
				}
			m_statusBar.Text = "";
			}

		private String getStudyUid(DataNavigator studyNav)
			{
			DataSet study = (DataSet) studyNav.dataEntity();
			return study.getStringAt(Dicom.StudyInstanceUID, 0, "");
			}

		/// <summary>
		/// Searches the rows for an exact ordinal match on study instance UID and returns null when
		/// none matches.
		/// </summary>
		private ListViewItem findStudyItem(String studyUID)
			{
			ListViewItem retVal = null;

			IEnumerator iter2 = m_StudyListView.Items.GetEnumerator();
			while(iter2.MoveNext() == true)
				{
				ListViewItem listItem = (ListViewItem) iter2.Current;
				DataNavigator studyNav = getStudyNavigator(listItem);
				String studyNm = getStudyUid(studyNav);
				if(String.CompareOrdinal(studyNm, studyUID) == 0)
					{
					retVal = listItem;
					break;
					}
				}

			return retVal;
			}

		/// <summary>
		/// Runs when a series receives its instance count after its row was built. The count is
		/// added to every row whose study UID matches without regard to case and whose modality is
		/// visible. A total cell that holds "-" or the localized "Unknown" counts as 0. Example:
		/// "-" and a series of 12 give 12. The listener is then removed so the same series is not
		/// counted a second time.
		/// </summary>
		private void updateListItem(DataSet series)
			{
			int numInstances = series.getIntAt(Dicom.NumberOfSeriesRelatedInstances, 0, -1);
			// A fresh navigator from the series is moved up one level to reach its study.
			DataNavigator navigator = series.navigator();
			navigator.moveToParent();
			String studyNm = ((DataSet) navigator.dataEntity()).getStringAt(Dicom.StudyInstanceUID, 0, null);

			IEnumerator iter2 = m_StudyListView.Items.GetEnumerator();
			while(iter2.MoveNext() == true)
				{
				ListViewItem listItem = (ListViewItem) iter2.Current;
				DataNavigator studyNav = getStudyNavigator(listItem);
				DataSet currStudy = (DataSet) studyNav.dataEntity();
				String currStudyNm = currStudy.getStringAt(Dicom.StudyInstanceUID, 0, null);
				if(studyNm != null && currStudyNm != null && string.Equals(studyNm, currStudyNm, StringComparison.OrdinalIgnoreCase))
					{
					String modality = series.getStringAt(Dicom.Modality, 0, "");
					if(StudyListBrowserCore.isModalityVisible(modality) == false)
						continue;

					String strInstances = listItem.SubItems[ColumnId.TOTAL_ITEMS].Text;
					int currInstances = 0;
					String unknown = seriesListCtrl.getStringResource("Unknown");
					if(!string.Equals(strInstances, unknown, StringComparison.OrdinalIgnoreCase) && !string.Equals(strInstances, "-", StringComparison.OrdinalIgnoreCase))
						{
						currInstances = Integer.parseInt(strInstances);
						}
					currInstances += numInstances;
					listItem.SubItems[ColumnId.TOTAL_ITEMS].Text = Integer.toString(currInstances);
					}
				}

			series.removeListener(seriesChangeListener);
			}

		/// <summary>
		/// PACS rows come from the query button, so a PACS source needs nothing here. Because the
		/// selection handler returns before this for BROWSE, the last branch serves LOCAL_FILES
		/// entries.
		/// </summary>
		private void reconfigureListView(SourceItem source)
			{
			seriesListCtrl.DisplaySeries((lornevia.data.model.DataNavigator)null, false);
			if(source.getSourceType() == SourceType.DICOM_PACS) //PACS
				{
				}
			else  if(source.getSourceType() == SourceType.LOCAL_DISC)
				{
				if(readLocalDicomDir(source.ToString()) == true)
					{
					}
				}
			else
				{
				if(readLocalDicomFiles(source.ToString()) == true)
					{
					}
				}
			}

		/// <summary>
		/// Posts the runnable to the imaging postmaster, which runs the list update outside this
		/// call.
		/// </summary>
		private void scheduleQuery(Runnable runnable)
			{
			if(delay > 0)
				{
				postmaster.post(runnable, delay);
				}
			else
				{
				postmaster.post(runnable);
				}
			}

		/// <summary>
		/// Builds nine columns at equal width in ColumnId order. For example, a 900-pixel list
		/// gives each column 100 pixels. The count maps are cleared because the rows they describe
		/// are being rebuilt.
		/// </summary>
		private void initializeListView()
			{
			m_StudyListView.Columns.Clear();
			studyToImgCountMap.clear();
			seriesToImgCountMap.clear();

			int columnWidth = m_StudyListView.Width / 9;

			String columnName = getStringResource("PatientName");
			m_StudyListView.Columns.Insert(ColumnId.PATIENT_NAME, columnName, columnWidth,
			        HorizontalAlignment.Left);

			columnName = getStringResource("PatientID");
			m_StudyListView.Columns.Insert(ColumnId.PATIENT_ID, columnName, columnWidth, HorizontalAlignment.Left);

			columnName = getStringResource("Modality");
			m_StudyListView.Columns.Insert(ColumnId.MODALITY, columnName, columnWidth, HorizontalAlignment.Left);

			columnName = getStringResource("StudyDate");
			m_StudyListView.Columns.Insert(ColumnId.STUDY_DATE, columnName, columnWidth ,
			        HorizontalAlignment.Left);

			columnName = getStringResource("StudyTime");
			m_StudyListView.Columns.Insert(ColumnId.STUDY_TIME, columnName, columnWidth, HorizontalAlignment.Left);

			columnName = getStringResource("StudyID");
			m_StudyListView.Columns.Insert(ColumnId.STUDY_ID, columnName, columnWidth, HorizontalAlignment.Left);

			columnName = getStringResource("AccessionNumber");
			m_StudyListView.Columns.Insert(ColumnId.ACCESSION_NUM, columnName, columnWidth, HorizontalAlignment.Left);

			columnName = getStringResource("TotalItems");
			m_StudyListView.Columns.Insert(ColumnId.TOTAL_ITEMS, columnName, columnWidth, HorizontalAlignment.Left);

			columnName = getStringResource("NoImported");
			m_StudyListView.Columns.Insert(ColumnId.NUM_IMPORTED, columnName, columnWidth, HorizontalAlignment.Left);
			}

		/// <summary>
		/// The source is released and the core aborted before the designer components are disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
			if(disposing)
				{
				releaseSource();
				if(components != null)
					{
					components.Dispose();
					}
				}
			base.Dispose(disposing);
			}

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
			{
                    this.components = new System.ComponentModel.Container();
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DicomImportControlsCLR));
                    this.imageList1 = new System.Windows.Forms.ImageList(this.components);
                    this.m_folderBrowserDlg = new System.Windows.Forms.FolderBrowserDialog();
                    this.panel2 = new System.Windows.Forms.Panel();
                    this.stopQueryBtn = new System.Windows.Forms.Button();
                    this.clearBtn = new System.Windows.Forms.Button();
                    this.queryBtn = new System.Windows.Forms.Button();
                    this.stopImportBtn = new System.Windows.Forms.Button();
                    this.importBtn = new System.Windows.Forms.Button();
                    this.panel1 = new System.Windows.Forms.Panel();
                    this.m_statusBar = new System.Windows.Forms.StatusBar();
                    this.m_StudyListView = new System.Windows.Forms.ListView();
                    this.m_toCheck = new System.Windows.Forms.CheckBox();
                    this.toDatePicker = new System.Windows.Forms.DateTimePicker();
                    this.fromDatePicker = new System.Windows.Forms.DateTimePicker();
                    this.m_fromCheck = new System.Windows.Forms.CheckBox();
                    this.m_accNo = new System.Windows.Forms.TextBox();
                    this.m_studyID = new System.Windows.Forms.TextBox();
                    this.m_patientID = new System.Windows.Forms.TextBox();
                    this.m_firstName = new System.Windows.Forms.TextBox();
                    this.m_lastName = new System.Windows.Forms.TextBox();
                    this.label6 = new System.Windows.Forms.Label();
                    this.label5 = new System.Windows.Forms.Label();
                    this.label4 = new System.Windows.Forms.Label();
                    this.label3 = new System.Windows.Forms.Label();
                    this.label2 = new System.Windows.Forms.Label();
                    this.updateCountsTimer = new System.Windows.Forms.Timer(this.components);
                    this.panel3 = new System.Windows.Forms.Panel();
                    this.m_modality = new System.Windows.Forms.TextBox();
                    this.label7 = new System.Windows.Forms.Label();
                    this.m_sourceComboBox = new System.Windows.Forms.ComboBox();
                    this.label1 = new System.Windows.Forms.Label();
                    this.panel2.SuspendLayout();
                    this.panel1.SuspendLayout();
                    this.panel3.SuspendLayout();
                    this.SuspendLayout();
                    // 
                    // imageList1
                    // 
                    this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
                    resources.ApplyResources(this.imageList1, "imageList1");
                    this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
                    // 
                    // m_folderBrowserDlg
                    // 
                    resources.ApplyResources(this.m_folderBrowserDlg, "m_folderBrowserDlg");
                    this.m_folderBrowserDlg.ShowNewFolderButton = false;
                    // 
                    // panel2
                    // 
                    this.panel2.Controls.Add(this.stopQueryBtn);
                    this.panel2.Controls.Add(this.clearBtn);
                    this.panel2.Controls.Add(this.queryBtn);
                    this.panel2.Controls.Add(this.stopImportBtn);
                    this.panel2.Controls.Add(this.importBtn);
                    resources.ApplyResources(this.panel2, "panel2");
                    this.panel2.Name = "panel2";
                    // 
                    // stopQueryBtn
                    // 
                    resources.ApplyResources(this.stopQueryBtn, "stopQueryBtn");
                    this.stopQueryBtn.Name = "stopQueryBtn";
                    this.stopQueryBtn.Click += new System.EventHandler(this.stopQueryBtn_Click);
                    // 
                    // clearBtn
                    // 
                    resources.ApplyResources(this.clearBtn, "clearBtn");
                    this.clearBtn.Name = "clearBtn";
                    this.clearBtn.Click += new System.EventHandler(this.clearBtn_Click);
                    // 
                    // queryBtn
                    // 
                    resources.ApplyResources(this.queryBtn, "queryBtn");
                    this.queryBtn.Name = "queryBtn";
                    this.queryBtn.Click += new System.EventHandler(this.queryBtn_Click);
                    // 
                    // stopImportBtn
                    // 
                    resources.ApplyResources(this.stopImportBtn, "stopImportBtn");
                    this.stopImportBtn.Name = "stopImportBtn";
                    this.stopImportBtn.Click += new System.EventHandler(this.stopImportBtn_Click);
                    // 
                    // importBtn
                    // 
                    resources.ApplyResources(this.importBtn, "importBtn");
                    this.importBtn.Name = "importBtn";
                    this.importBtn.Click += new System.EventHandler(this.importBtn_Click);
                    // 
                    // panel1
                    // 
                    resources.ApplyResources(this.panel1, "panel1");
                    this.panel1.Controls.Add(this.m_statusBar);
                    this.panel1.Controls.Add(this.m_StudyListView);
                    this.panel1.Name = "panel1";
                    // 
                    // m_statusBar
                    // 
                    resources.ApplyResources(this.m_statusBar, "m_statusBar");
                    this.m_statusBar.Name = "m_statusBar";
                    // 
                    // m_StudyListView
                    // 
                    this.m_StudyListView.BackColor = System.Drawing.SystemColors.Info;
                    this.m_StudyListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                    resources.ApplyResources(this.m_StudyListView, "m_StudyListView");
                    this.m_StudyListView.FullRowSelect = true;
                    this.m_StudyListView.GridLines = true;
                    this.m_StudyListView.HideSelection = false;
                    this.m_StudyListView.Name = "m_StudyListView";
                    this.m_StudyListView.UseCompatibleStateImageBehavior = false;
                    this.m_StudyListView.View = System.Windows.Forms.View.Details;
                    this.m_StudyListView.SelectedIndexChanged += new System.EventHandler(this.m_StudyListView_SelectedIndexChanged);
                    // 
                    // m_toCheck
                    // 
                    resources.ApplyResources(this.m_toCheck, "m_toCheck");
                    this.m_toCheck.Name = "m_toCheck";
                    this.m_toCheck.CheckedChanged += new System.EventHandler(this.m_toCheck_CheckedChanged);
                    // 
                    // toDatePicker
                    // 
                    resources.ApplyResources(this.toDatePicker, "toDatePicker");
                    this.toDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
                    this.toDatePicker.Name = "toDatePicker";
                    // 
                    // fromDatePicker
                    // 
                    resources.ApplyResources(this.fromDatePicker, "fromDatePicker");
                    this.fromDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
                    this.fromDatePicker.Name = "fromDatePicker";
                    // 
                    // m_fromCheck
                    // 
                    resources.ApplyResources(this.m_fromCheck, "m_fromCheck");
                    this.m_fromCheck.Name = "m_fromCheck";
                    this.m_fromCheck.CheckedChanged += new System.EventHandler(this.m_fromCheck_CheckedChanged);
                    // 
                    // m_accNo
                    // 
                    resources.ApplyResources(this.m_accNo, "m_accNo");
                    this.m_accNo.Name = "m_accNo";
                    // 
                    // m_studyID
                    // 
                    resources.ApplyResources(this.m_studyID, "m_studyID");
                    this.m_studyID.Name = "m_studyID";
                    // 
                    // m_patientID
                    // 
                    resources.ApplyResources(this.m_patientID, "m_patientID");
                    this.m_patientID.Name = "m_patientID";
                    // 
                    // m_firstName
                    // 
                    resources.ApplyResources(this.m_firstName, "m_firstName");
                    this.m_firstName.Name = "m_firstName";
                    // 
                    // m_lastName
                    // 
                    resources.ApplyResources(this.m_lastName, "m_lastName");
                    this.m_lastName.Name = "m_lastName";
                    // 
                    // label6
                    // 
                    resources.ApplyResources(this.label6, "label6");
                    this.label6.Name = "label6";
                    // 
                    // label5
                    // 
                    resources.ApplyResources(this.label5, "label5");
                    this.label5.Name = "label5";
                    // 
                    // label4
                    // 
                    resources.ApplyResources(this.label4, "label4");
                    this.label4.Name = "label4";
                    // 
                    // label3
                    // 
                    resources.ApplyResources(this.label3, "label3");
                    this.label3.Name = "label3";
                    // 
                    // label2
                    // 
                    resources.ApplyResources(this.label2, "label2");
                    this.label2.Name = "label2";
                    // 
                    // updateCountsTimer
                    // 
                    this.updateCountsTimer.Enabled = true;
                    this.updateCountsTimer.Interval = 3000;
                    this.updateCountsTimer.Tick += new System.EventHandler(this.updateCountsTimer_Tick);
                    // 
                    // panel3
                    // 
                    this.panel3.Controls.Add(this.m_modality);
                    this.panel3.Controls.Add(this.label7);
                    this.panel3.Controls.Add(this.label6);
                    this.panel3.Controls.Add(this.toDatePicker);
                    this.panel3.Controls.Add(this.label4);
                    this.panel3.Controls.Add(this.fromDatePicker);
                    this.panel3.Controls.Add(this.m_fromCheck);
                    this.panel3.Controls.Add(this.m_accNo);
                    this.panel3.Controls.Add(this.label2);
                    this.panel3.Controls.Add(this.m_studyID);
                    this.panel3.Controls.Add(this.m_patientID);
                    this.panel3.Controls.Add(this.label5);
                    this.panel3.Controls.Add(this.m_firstName);
                    this.panel3.Controls.Add(this.label3);
                    this.panel3.Controls.Add(this.m_lastName);
                    this.panel3.Controls.Add(this.m_toCheck);
                    resources.ApplyResources(this.panel3, "panel3");
                    this.panel3.Name = "panel3";
                    // 
                    // m_modality
                    // 
                    resources.ApplyResources(this.m_modality, "m_modality");
                    this.m_modality.Name = "m_modality";
                    // 
                    // label7
                    // 
                    resources.ApplyResources(this.label7, "label7");
                    this.label7.Name = "label7";
                    // 
                    // m_sourceComboBox
                    // 
                    this.m_sourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                    resources.ApplyResources(this.m_sourceComboBox, "m_sourceComboBox");
                    this.m_sourceComboBox.Name = "m_sourceComboBox";
                    this.m_sourceComboBox.SelectedIndexChanged += new System.EventHandler(this.m_sourceComboBox_SelectedIndexChanged);
                    // 
                    // label1
                    // 
                    resources.ApplyResources(this.label1, "label1");
                    this.label1.Name = "label1";
                    // 
                    // DicomImportControlsCLR
                    // 
                    this.Controls.Add(this.m_sourceComboBox);
                    this.Controls.Add(this.label1);
                    this.Controls.Add(this.panel3);
                    this.Controls.Add(this.panel2);
                    this.Controls.Add(this.panel1);
                    this.Name = "DicomImportControlsCLR";
                    resources.ApplyResources(this, "$this");
                    this.panel2.ResumeLayout(false);
                    this.panel1.ResumeLayout(false);
                    this.panel3.ResumeLayout(false);
                    this.panel3.PerformLayout();
                    this.ResumeLayout(false);

			}

		#endregion

		/// <summary>
		/// Returns the index of the entry whose display text matches the path without regard to
		/// case, or -1 when there is none. This keeps one folder from being added twice.
		/// </summary>
		private int findSourceItem(string itemName)
			{
                    ComboBox.ObjectCollection collection = m_sourceComboBox.Items;
                    for(int i = 0; i < collection.Count; i++)
                        {
                        string listItem = collection[i].ToString();
                        if (string.Equals(listItem, itemName, StringComparison.OrdinalIgnoreCase))
                                {
                                return i;
                                }
                         }
			return -1;
			}

		/// <summary>
		/// With no SourceItem selected, the source is treated as LOCAL_DISC.
		/// </summary>
		private SourceType getCurrentSourceType()
		    {
		    Object obj = m_sourceComboBox.SelectedItem;
                    SourceType sourceType;
                    if(obj != null && obj is SourceItem)
                        {
                        SourceItem pascomm = (SourceItem) obj;
                        sourceType = pascomm.getSourceType();
                        }
                    else
                        sourceType = SourceType.LOCAL_DISC;
                    return sourceType;
                    }

		/// <summary>
		/// Any change of source first resets the list, the maps, the series pane, all buttons, the
		/// query fields and the file worker, and cancels a running query. A PACS source only
		/// enables the query panel. The BROWSE entry opens the folder picker. A new path is added
		/// as LOCAL_DISC when the core finds a DICOMDIR there, and as LOCAL_FILES otherwise.
		/// Setting SelectedIndex raises this handler again for that entry, which then loads it
		/// through reconfigureListView.
		/// </summary>
		private void m_sourceComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
			{
			m_StudyListView.Items.Clear();
			studyToImgCountMap.clear();
			seriesToImgCountMap.clear();
			seriesListCtrl.DisplaySeries((lornevia.data.model.DataNavigator)null, false);
			importBtn.Enabled = false;
			stopImportBtn.Enabled = false;
			queryBtn.Enabled = false;
			panel3.Enabled = false;
			clearBtn.Enabled = false;
			if(stopQueryBtn.Enabled == true)
			    {
				core.cancelDcmQuery();
				stopQueryBtn.Enabled = false;
				}
			clearBtn_Click(this, null);
			fileListWorker.abortUpdating();
			m_statusBar.Text = "";

			object obj = m_sourceComboBox.SelectedItem;
			if(obj != null && obj is SourceItem)
				{
				SourceItem pascomm = (SourceItem) obj;
				if(pascomm.getSourceType() == SourceType.DICOM_PACS)
					{
					panel3.Enabled = true;
					clearBtn.Enabled = true;
					queryBtn.Enabled = true;
					}
				else if(pascomm.getSourceType() == SourceType.BROWSE)
					{
					if(m_folderBrowserDlg.ShowDialog().Equals(DialogResult.OK))
						{
						string path = m_folderBrowserDlg.SelectedPath;
						int pos = findSourceItem(path);
						if(pos == -1) // item not found, insert it
							{
							if(core.isDicomDirThere(path) == true)
								{
								pos = m_sourceComboBox.Items.Add(new SourceItem(this, SourceType.LOCAL_DISC, path));
								}
							else
								{
								pos = m_sourceComboBox.Items.Add(new SourceItem(this, SourceType.LOCAL_FILES, path));
								}
							}
						m_sourceComboBox.SelectedIndex = pos;
						}
					// The return keeps the BROWSE entry itself from being loaded. If the dialog is
					// cancelled, BROWSE stays selected and the list stays empty.
					return;
					}
				reconfigureListView((SourceItem) m_sourceComboBox.SelectedItem);
				}
			}

		/// <summary>
		/// Import is possible only while rows are selected and no PACS import is running.
		/// </summary>
		private void m_StudyListView_SelectedIndexChanged(object sender, System.EventArgs e)
			{
			importBtn.Enabled = (m_StudyListView.SelectedItems.Count > 0 && !importingPACS) ? true : false;
			}

		/// <summary>
		/// Adds one row per study under every patient matched by patExpr and studyExpr, with both
		/// count cells left empty. Each study must have a dicom:Series child, because next() is
		/// called without a hasNext check; its first series supplies the modality. A study UID seen
		/// twice colours both rows LightSalmon, and one warning is shown after all rows are added.
		/// </summary>
		private void fillListFromNavigator(DataNavigator nav, ListView list, String patExpr, String studyExpr)
				//throws Exception
			{
			HashMap histogram = new HashMap();
			bool found = false;

			Iterator iter = nav.select(patExpr).iterator();
			while(iter.hasNext())
				{
				DataNavigator navCopy = (DataNavigator) iter.next();
				DataSet pat = (DataSet) navCopy.dataEntity();
				String patNm = pat.getStringAt(Dicom.PatientName, 0, "");
				String patId = pat.getStringAt(Dicom.PatientID, 0, "");

				Iterator iter2 = navCopy.select(studyExpr).iterator();
				while(iter2.hasNext())
					{
					DataNavigator studyNav = (DataNavigator) iter2.next();
					DataNavigator serNav = (DataNavigator)studyNav.select(
					        "dicom:Series").iterator().next();

					DataSet study = (DataSet) studyNav.dataEntity();
					String studyDate = study.getStringAt(Dicom.StudyDate, 0, "");
					String studyTime = study.getStringAt(Dicom.StudyTime, 0, "");
					String studyId = study.getStringAt(Dicom.StudyID, 0, "");
					String studyUid = study.getStringAt(Dicom.StudyInstanceUID, 0, "");
					String accMsg = study.getStringAt(Dicom.AccessionNumber, 0, "");

					DataSet ser = (DataSet) serNav.dataEntity();
					String modality = ser.getStringAt(Dicom.Modality, 0, "");

					ListViewItem item = new ListViewItem();
					item.SubItems.Insert(0, new ListViewItem.ListViewSubItem(item,
					        FormatUtil.PNameFormat(patNm)));
					item.SubItems.Insert(1, new ListViewItem.ListViewSubItem(item, patId));
					item.SubItems.Insert(2, new ListViewItem.ListViewSubItem(item, modality));
					item.SubItems.Insert(3, new ListViewItem.ListViewSubItem(item,
					        FormatUtil.DateFormat(studyDate)));
					item.SubItems.Insert(4, new ListViewItem.ListViewSubItem(item,
					        FormatUtil.TimeFormat(studyTime)));
					item.SubItems.Insert(5, new ListViewItem.ListViewSubItem(item, studyId));
					item.SubItems.Insert(6, new ListViewItem.ListViewSubItem(item, accMsg));
					item.SubItems.Insert(7, new ListViewItem.ListViewSubItem(item, ""));
					item.SubItems.Insert(8, new ListViewItem.ListViewSubItem(item, ""));

					item.Tag = new SourceStudyListData(this, (DataNavigator) studyNav.MemberwiseClone());
					// The histogram holds the first row seen for each UID, so the first duplicate
					// marks that row as well.
					if(histogram.containsKey(studyUid))
						{
						item.BackColor = Color.LightSalmon;
						ListViewItem foundItem = (ListViewItem) histogram.get(studyUid);
						foundItem.BackColor = Color.LightSalmon;
						found = true;
						}
					else
						histogram.put(studyUid, item);
					list.Items.Add(item);
					}
				}

			if(found)
				{
				string err = getStringResource("InvalidHighlitedItems");
				string title = getStringResource("Warning");
				MessageBox.Show(this, err, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

		/// <summary>
		/// Starts the background scan and reports success at once. The rows appear later, as the
		/// cluster reports nodes.
		/// </summary>
		private bool readLocalDicomFiles(String path)
			{
			m_statusBar.Text = getStringResource("ReadingFiles");
			fileListWorker.start(path);
			return true;
			}

		/// <summary>
		/// Acts only when the state changes. Example: importing=true disables Import and the source
		/// combo, enables Stop Import and shows "Importing". Calling it again with true does
		/// nothing.
		/// </summary>
		private void updateControls(bool importing /*render the contorlswhile import */)
			{
			if(lastImportingState != importing)
				{
				lastImportingState = importing;
				importBtn.Enabled = (importing || m_StudyListView.SelectedItems.Count <= 0)? false : true;
				stopImportBtn.Enabled = importing;
				m_sourceComboBox.Enabled = !importing;
				string impStr = importing ? getStringResource("Importing") : getStringResource("Ready");
				m_statusBar.Text = impStr;
				}
			}

		/// <summary>
		/// Runs every 3000 ms. A progress value of 100 resets the bar to 0, and on an idle PACS
		/// source it re-enables querying. For local sources, each row with pending files gets
		/// imported = files - still queued - core error count. Example: 20 files, 5 queued and 1
		/// error give 14. A row is marked done and its file list dropped when nothing is queued for
		/// it. Once the core queue is empty, the controls leave the importing state.
		/// </summary>
		private void updateCountsTimer_Tick(object sender, System.EventArgs e)
			{
			if(progressBar != null)
				{
				int progressBarRes = core.get_progressPercent();
				if (progressBarRes == 100)
					{
					if(!importingPACS && getCurrentSourceType() == SourceType.DICOM_PACS)
						{
						if(stopQueryBtn.Enabled == false)
						    {
							stopQueryBtn.Enabled = true;
							}
						if(queryBtn.Enabled == false)
						    {
							queryBtn.Enabled = true;
							}
					    }
					progressBar.Value = 0;
					}
				else
				    {
					progressBar.Value = progressBarRes;
					}
				}

			if(getCurrentSourceType() == SourceType.LOCAL_DISC
			        || getCurrentSourceType() == SourceType.LOCAL_FILES)
				{
				//Check the state of the import and update the result set
				IEnumerator enumer = m_StudyListView.Items.GetEnumerator();
				while(enumer.MoveNext() == true)
					{
					ListViewItem listItem = (ListViewItem) enumer.Current;
					Object tag = listItem.Tag;
					if(tag is SourceStudyListData)
						{
						SourceStudyListData listData = (SourceStudyListData) tag;
						// Rows without a file list, or already marked done, are not counted again.
						if(listData.importDone == false && listData.fileList != null)
							{
							// A row with a study UID is counted through the queue by UID;
							// otherwise through its own file list.
							String uid = listData.getStudyUid();
							if(uid != null)
								{
								int filesInQ = core.countFilesInQueue(uid);
								listData.importedCount = listData.fileList.size() - filesInQ - core.getImportErrorCount();
								if(filesInQ == 0)
									{
									//import complete for this study
									listData.fileList = null;
									listData.importDone = true;
									}
								// Removing the cell and inserting a new one at the same index
								// replaces the Imported text.
								listItem.SubItems.RemoveAt(ColumnId.NUM_IMPORTED);
								listItem.SubItems.Insert(ColumnId.NUM_IMPORTED, new ListViewItem.ListViewSubItem(listItem,
							        Integer.toString(listData.importedCount)));
								}
							else
								{
								int filesInQ = core.countFilesInQueue(listData.fileList);
								listData.importedCount = listData.fileList.size() - filesInQ - core.getImportErrorCount();
								if(filesInQ == 0)
									{
									listData.fileList = null;
									listData.importDone = true;
									}
								listItem.SubItems.RemoveAt(ColumnId.NUM_IMPORTED);
								listItem.SubItems.Insert(ColumnId.NUM_IMPORTED, new ListViewItem.ListViewSubItem(listItem,
							        Integer.toString(listData.importedCount)));
								}
							}
						}
					}

				//Check to see if all the queued items have been imported
				if(core.getNumQueueItems() == 0)
					{
					updateControls(false);
					if(core.getImportErrorCount() > 0)
						{
						m_statusBar.Text = getStringResource("ImportErrors") + " " + core.getImportErrorCount()
								+ " " + getStringResource("FilesNotImported");
						}
					else
						{
						m_statusBar.Text = getStringResource("Ready");
						}
					}
				else
					{
					m_statusBar.Text = getStringResource("Importing");
					}
				}
			}

		private void m_fromCheck_CheckedChanged(object sender, System.EventArgs e)
			{
			fromDatePicker.Enabled = ((CheckBox) sender).Checked;
			}

		private void m_toCheck_CheckedChanged(object sender, System.EventArgs e)
			{
			toDatePicker.Enabled = ((CheckBox) sender).Checked;
			}

		/// <summary>
		/// Uses the cursor position of the current message and an LVM_SUBITEMHITTEST hit test, so
		/// only a click that lands on an item shows that study's series.
		/// </summary>
		private void m_StudyListView_Click(System.Object sender, System.EventArgs e)
			{
			Point p = new Point(Win32.GetMessagePos());
			Point p2 = m_StudyListView.PointToClient(p);
			if(m_StudyListView.ClientRectangle.Contains(p2))
				{
				LVHITTESTINFO hi = new LVHITTESTINFO();
				hi.pt = p2;
				Win32.SendMessage (m_StudyListView.Handle, Win32.LVM_SUBITEMHITTEST, 0, ref hi);
				if (hi.iItem >= 0)
					{
					ListViewItem item = m_StudyListView.GetItemAt(p2.X, p2.Y);
					if(item == null || !m_StudyListView.SelectedItems.Contains(item))
						{
						// WinForms bug: Item not found, get most recently select item.
						if (m_StudyListView.SelectedItems.Count > 0)
							item = m_StudyListView.SelectedItems[
								m_StudyListView.SelectedItems.Count-1];
						}
					if(item != null)
						{
						DataNavigator nav = getStudyNavigator(item);
						seriesListCtrl.DisplaySeries(nav, false);
						}
					}
				}
			}

		/// <summary>
		/// A row's Tag holds either a SourceStudyListData or a bare DataNavigator; both give the
		/// study navigator.
		/// </summary>
		private DataNavigator getStudyNavigator(ListViewItem listViewItem)
		    {
		    DataNavigator retVal = null;

			Object retObj = listViewItem.Tag;
			if(retObj is SourceStudyListData)
			    {
				retVal = ((SourceStudyListData) retObj).getStudyNav();
				}
			else {
				retVal = (DataNavigator) listViewItem.Tag;
				}

			return retVal;
			}

		/// <summary>
		/// Only navigation keys refresh the series pane, using the last selected row.
		/// </summary>
		private void m_StudyListView_KeyUp(System.Object sender, System.Windows.Forms.KeyEventArgs e)
			{
			if(e.KeyCode.Equals(Keys.Up) || e.KeyCode.Equals(Keys.Down) || e.KeyCode.Equals(Keys.Left)
					|| e.KeyCode.Equals(Keys.Right) || e.KeyCode.Equals(Keys.End) || e.KeyCode.Equals(Keys.Home)
					|| e.KeyCode.Equals(Keys.Next) || e.KeyCode.Equals(Keys.Prior))
				{
				if (m_StudyListView.SelectedItems.Count > 0)
					{
					//Note: select item in the image window to display that series
					//		Refrain from doing it here because the user was navigating through list items

					ListViewItem item = m_StudyListView.SelectedItems[
							m_StudyListView.SelectedItems.Count-1];

					if(item != null)
						{
						DataNavigator nav = getStudyNavigator(item);
						seriesListCtrl.DisplaySeries(nav, false);
						}
					}
				}
			}

		//event handler to sort the Study list on the basis of the columns
		private void studyListView_ColumnClick(object sender, ColumnClickEventArgs e)
			{
			// Columns whose lowercase header has "date" or "time" after its first character get
			// comparer type 1, and all others get 0.
			ColumnHeader ch = m_StudyListView.Columns[e.Column];
			int columnType;
			if(ch.Text.ToLower().IndexOf("date", StringComparison.Ordinal) > 0 ||
					ch.Text.ToLower().IndexOf("time", StringComparison.Ordinal) > 0)
			    {
				columnType = 1;
				} else {
				columnType = 0;
				}

			// The first sort passes SortOrder.None; later clicks toggle between Ascending and
			// Descending, and None moves to Ascending. The cast expects that only
			// CListViewItemComparer is ever set as the sorter.
			CListViewItemComparer oldComparer = (CListViewItemComparer)m_StudyListView.ListViewItemSorter;
			SortOrder sortingOrder = SortOrder.None;
			if(oldComparer != null)
				{
				sortingOrder = oldComparer.getSortingOrder();
				if(sortingOrder.Equals(SortOrder.Ascending))
					sortingOrder = SortOrder.Descending;
				else
					sortingOrder = SortOrder.Ascending;
				}
			CListViewItemComparer newComparer
					= new CListViewItemComparer(e.Column, columnType, sortingOrder);
			m_StudyListView.ListViewItemSorter = newComparer;
			m_StudyListView.Sort();
			}

		//event handler for stop import
		private void stopImportBtn_Click(System.Object sender, System.EventArgs e)
			{
			//It is okay to press stop query while imports are going on
			if(getCurrentSourceType() == SourceType.LOCAL_DISC
			        || getCurrentSourceType() == SourceType.LOCAL_FILES)
				{
				//Empty out cluster data
				IEnumerator enumer = m_StudyListView.Items.GetEnumerator();
				// Dropping each file list stops the timer from counting those rows before the core
				// aborts the queue.
				while(enumer.MoveNext() == true)
					{
					ListViewItem listItem = (ListViewItem) enumer.Current;
					Object tag = listItem.Tag;
					if(tag is SourceStudyListData)
						{
						SourceStudyListData listData = (SourceStudyListData) tag;
						if(listData.fileList != null)
							{
							listData.fileList = null;
							}
						}
					}

				core.abort();
				}
			else
			    {
				// For PACS, querying is enabled again and the core cancels the operation on the
				// navigator last set by updateListView.
				importingPACS = false;
				stopQueryBtn.Enabled = true;
				queryBtn.Enabled = true;
				core.cancelOperation(navigator);
				}
			updateControls(false);
			progressBar.Value = 0;
			m_statusBar.Text = getStringResource("AbortedByUser");
			}

		//event handler for query button
		private void queryBtn_Click(Object sender, EventArgs e)
			{
			// Clears the old results, then builds DICOM match keys. Blank name parts become "*".
			// The name is sent as "Last^First^*^*^*", or as empty when both name boxes are blank.
			// The date range is "from-to" in yyyyMMdd, with a side left empty when its box is
			// unchecked, and empty when both are unchecked. The cluster is cleared so the
			// responses fill it from scratch, and the status bar shows whether the request
			// succeeded.
			if(m_sourceComboBox.SelectedItem == null)
				return;
			m_StudyListView.Items.Clear();
			studyToImgCountMap.clear();
			seriesToImgCountMap.clear();
			seriesListCtrl.DisplaySeries((lornevia.data.model.DataNavigator)null, false);

			String fNm = !this.m_firstName.Text.Equals("") ? this.m_firstName.Text : "*";
			String lNm = !this.m_lastName.Text.Equals("") ? this.m_lastName.Text : "*";
			String patID = FormatUtil.convert(this.m_patientID.Text);
			String studyID = FormatUtil.convert(this.m_studyID.Text);
			String modality = FormatUtil.convert(this.m_modality.Text);
			String AccMsg = FormatUtil.convert(this.m_accNo.Text);
			String fromDate = null;

			String formatStr = "yyyyMMdd";
			if(m_fromCheck.Checked)
				{
				fromDate = fromDatePicker.Value.ToString(formatStr);
				}
			else
				{
				fromDate = "";
				}

			String toDate = null;
			if (m_toCheck.Checked)
				{
				toDate = toDatePicker.Value.ToString(formatStr);
				}
			else
				{
				toDate = "";
				}

			String dateItem = fromDate + "-" + toDate;
			if(fromDate.Equals("") && toDate.Equals(""))
				dateItem = "";
			String patNm = FormatUtil.convert(lNm) + "^" + FormatUtil.convert(fNm)
			        + "^*^*^*";
			if(m_lastName.Text.Equals("") && m_firstName.Text.Equals(""))
				{
				patNm = "";
				}


			// Existing cluster nodes are removed before the request so the new responses do not
			// mix with the old ones.
			cluster.clear();

			/*****Initiate DICOM Query*****/
			DicomImportControlsCore.QueryCriteria criteria
			        = new DicomImportControlsCore.QueryCriteria(core, patNm, patID,
			                studyID, modality, AccMsg, dateItem);
			m_statusBar.Text = getStringResource("Querying");
			stopQueryBtn.Enabled = true;
			bool qStatus = core.dcmQueryRequest(cluster, m_sourceComboBox.SelectedItem.ToString(), criteria, maxQueryItems);
			if(qStatus)
				{
				m_statusBar.Text = getStringResource("QueryCompleted");
				}
			else
				{
				m_statusBar.Text = getStringResource("QueryFailed");
				}
			}

		//event handler for clear button
		private void clearBtn_Click(object sender, System.EventArgs e)
			{
			this.m_firstName.Clear();
			this.m_lastName.Clear();
			this.m_patientID.Clear();
			this.m_studyID.Clear();
			this.m_modality.Clear();
			this.m_accNo.Clear();
			m_fromCheck.Checked = false;
			m_toCheck.Checked = false;
			toDatePicker.Value = DateTime.Today;
			fromDatePicker.Value = DateTime.Today;
			seriesListCtrl.DisplaySeries((lornevia.data.model.DataNavigator)null, false);
			}

		/// <summary>
		/// The splitter and the series pane are docked at the bottom of panel1, under the study
		/// list.
		/// </summary>
		private void createUserControls()
			{
			splitter = new Splitter();
			splitter.BorderStyle = BorderStyle.None;
			splitter.Dock = DockStyle.Bottom;
			splitter.Location = new Point(0, 650);
			splitter.Name = "splitter";
			splitter.Size = new Size(928, 5);
			splitter.TabIndex = 2;
			splitter.TabStop = false;

			seriesListCtrl = new lornevia.application.ui.studylistbrowser.SeriesListCtrl();
			seriesListCtrl.Dock = DockStyle.Bottom;
			seriesListCtrl.DockPadding.Bottom = 1;
			seriesListCtrl.DockPadding.Top = 1;
			seriesListCtrl.Location = new Point(0, 655);
			seriesListCtrl.Name = "seriesListCtrl";
			seriesListCtrl.Size = new Size(928, 120);
			seriesListCtrl.TabIndex = 3;
			seriesListCtrl.set_Visible_CloseBtn(false);

			panel1.Controls.AddRange(new Control[]{splitter, seriesListCtrl});
                    }

		/// <summary>
		/// Each node gets its own post, and updateListView consumes one queued node per run.
		/// </summary>
		private void dataClusterChanged(DataNode node)
			{
			dataNodesAdded.Add(node);
			scheduleQuery(updateListViewRunnable);
			}

		//Listener for forcing query to stop
		private void stopQueryBtn_Click(System.Object sender, System.EventArgs e)
			{
			if(core.cancelDcmQuery())
				{
				m_statusBar.Text = getStringResource("QueryCancelled");
				}
			stopQueryBtn.Enabled = false;
			}

		//enable query on enter
		private void queryFields_KeyUp(System.Object sender, System.Windows.Forms.KeyEventArgs e)
			{
			// Enter in any query field runs the same path as the Query button.
			if (e.KeyCode.Equals (Keys.Return))
				{
				queryBtn_Click(this, null);
				}
			}

		/// <summary>
		/// The bar sits at the right edge of the status bar, covers 0 to 100, and shows the value
		/// set by the timer and the file worker.
		/// </summary>
		private void createProgressBar()
			{
			progressBar = new ProgressBar();
			m_statusBar.Controls.Add(progressBar);
			progressBar.Location = new Point(m_statusBar.Width - precentPanelWidth - gap , gap);
			progressBar.Height = m_statusBar.Height - gap;
			progressBar.Width = precentPanelWidth;
			progressBar.Dock = DockStyle.Right;
			progressBar.Visible = true;
			progressBar.Maximum = 100;
			progressBar.Minimum = 0;
			}

		//Listener for date changed, guards the from/to dates
		private void dateValueChanged(object sender, EventArgs e)
			{
			if(reenter == true)
			    return;

			DateTimePicker datePicker = (DateTimePicker) sender;
			DateTime currVal = datePicker.Value.Date;
			if(datePicker == fromDatePicker)
			    {
				if(DateTime.Compare(currVal, toDate) > 0)
				    {
					// invalid state
					String msg = getStringResource("InvalidFromDate");
					String title = getStringResource("Warning");
					absorber.post(title, msg);
					reenter = true;
					fromDatePicker.Value = fromDate;
					reenter = false;
					}
				}
			else
			    {
				if(DateTime.Compare(currVal, DateTime.Today) > 0
						|| DateTime.Compare(currVal, fromDate) < 0)
				    {
					// invalid state
					if(DateTime.Compare(currVal, fromDate) < 0)
					    {
						String msg = getStringResource("InvalidToDate");
						String title = getStringResource("Warning");
						absorber.post(title, msg);
						}
					else
					    {
						String msg = getStringResource("InvalidDate");
						String title = getStringResource("Warning");
						absorber.post(title, msg);
						}
					reenter = true;
					toDatePicker.Value = toDate;
					reenter = false;
					}
				}
			fromDate = fromDatePicker.Value;
			toDate = toDatePicker.Value;
			}

		/// <summary>
		/// True while the core has queued items or a PACS import is flagged.
		/// </summary>
		public virtual bool IsImporting()
			{
		    return (core.getNumQueueItems() > 0 || importingPACS)? true : false;
		    }

		public virtual bool IsDeleting()
			{
		    return false;
			}

		#region Inner classes

		/// <summary>
		/// Plain field holder for a study's display values; nothing in this class reads or writes
		/// it.
		/// </summary>
		private class ListItemData
			{
			public string patientName;
			public string firstName	;
			public string lastName;
			public string patId;
			public string studyId;
			public string modality;
			public string accNo;
			public string studyDate;
			public DateTime studyDt;
		}

		/// <summary>
		/// Combo box entry; its text is what the combo shows, what findSourceItem compares, and the
		/// AE title or folder path that each source uses.
		/// </summary>
		private class SourceItem
		{
			private DicomImportControlsCLR.SourceType sourcetype;
			private DicomImportControlsCLR owner;
			private string text;

			public virtual DicomImportControlsCLR.SourceType getSourceType()
			{
				return sourcetype;
			}

			public override string ToString()
			{
				return text;
			}

			public SourceItem(DicomImportControlsCLR owner, DicomImportControlsCLR.SourceType sourcetype, string text)
			{
				this.owner = owner;
				this.sourcetype = sourcetype;
				this.text = text;
			}
		}


		/// <summary>
		/// A fixed set of four instances compared by reference, like an enum; ToString gives the
		/// constant's name.
		/// </summary>
		public class SourceType
            {
			public static readonly DicomImportControlsCLR.SourceType DICOM_PACS = new SourceType("DICOM_PACS");
			public static readonly DicomImportControlsCLR.SourceType LOCAL_DISC = new SourceType("LOCAL_DISC");
			public static readonly DicomImportControlsCLR.SourceType LOCAL_FILES = new SourceType("LOCAL_FILES");
			public static readonly DicomImportControlsCLR.SourceType BROWSE = new SourceType("BROWSE");
			private readonly string myName;

			private SourceType(string name)
			{
				myName = name;
			}

			public override string ToString()
			{
				return myName;
			}
		}


		/// <summary>
		/// Logs a navigator error and returns true to the navigator.
		/// </summary>
		private class NavigatorErrorHandler : DataSourceNavigator.ErrorHandler
		{
			private DicomImportControlsCLR owner;

			public virtual bool handle(java.lang.Exception e)
			{
				owner.logger.error("DcmMsgNavigator error: " + e.getMessage());
				return true;
			}

			internal NavigatorErrorHandler(DicomImportControlsCLR owner)
			{
				this.owner = owner;
			}
		}


		/// <summary>
		/// Column and subitem indices; initializeListView and every row builder must insert in this
		/// order.
		/// </summary>
		private class ColumnId
		{
			public const int PATIENT_NAME = 0;//Name coloumn position
			public const int PATIENT_ID = 1;
			public const int MODALITY = 2;
			public const int STUDY_DATE = 3;
			public const int STUDY_TIME = 4;
			public const int STUDY_ID = 5;
			public const int ACCESSION_NUM = 6;
			public const int TOTAL_ITEMS = 7;
			public const int NUM_IMPORTED = 8;

			private ColumnId()
			{
			}
		}


		/// <summary>
		/// Row tag for one study. fileList holds the files still to be counted; null means nothing
		/// is pending. importDone stops the timer once the queue no longer holds any of them.
		/// </summary>
		private class SourceStudyListData
		{
			private DataNavigator studyNav;
			private DicomImportControlsCLR owner;
			public java.util.ArrayList fileList;
			public int importedCount;
			public bool importDone;

			public SourceStudyListData(DicomImportControlsCLR owner, DataNavigator studyNav)
			{
				this.owner = owner;
				importedCount = 0;
				importDone = false;
				this.studyNav = studyNav;
			}

			public virtual DataNavigator getStudyNav()
			{
				return studyNav;
			}

			/// <summary>
			/// Returns null when there is no navigator or no study UID, which sends the timer to
			/// counting by file list.
			/// </summary>
			public virtual String getStudyUid()
			{
				String output;
				if (studyNav != null) {
					DataSet study = (DataSet)studyNav.dataEntity();
					string str = study.getStringAt(Dicom.StudyInstanceUID, 0, null);
					output = str;
				} else {
					output = null;
				}
				return output;
			}
		}


		private partial class FileListWorker : Runnable
			{
			private string path;
			private Postable postmaster;
			private Iterator iterator;
			private bool clusterUpdating;
			private DcmReader reader;
			private List fileList;
			private int totalCount;
			private int current;
			private DicomImportControlsCLR owner;

			/// <summary>
			/// The reader is limited to the tags given below; the postmaster comes from the context
			/// broker, not from the owner.
			/// </summary>
			public FileListWorker(DicomImportControlsCLR owner)
			{
				this.owner = owner;
				clusterUpdating = false;
				reader = new DcmReader();
				totalCount = 0;
				current = 0;
				postmaster = (Postable)ContextBroker.bindToObject("#Postmaster");
				int[] tags = new int[] { 0, 0x65092002 };
				reader.setTags(tags);
			}

			/// <summary>
			/// Synchronized so a restart cannot interleave with abortUpdating. Any cluster update
			/// in progress is aborted first. Clearing fileList and iterator makes the next run
			/// begin with the folder walk.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			public virtual void start(string path)
			{
				this.path = path;
				if (clusterUpdating == true)
				{
					abortUpdating();
				}
				fileList = null;
				iterator = null;
				postmaster.post(this);
			}

			/// <summary>
			/// Shows (total - remaining) * 100 / total. Example: 200 files with 50 left gives 75.
			/// When nothing is left, the total resets and the bar shows 100; with no total at all
			/// it shows 0.
			/// </summary>
			private void updateProgressBar()
			{
				int percentDone = 100;
				if (totalCount != 0)
				{
					if (current == 0)
					{
						totalCount = 0;
						owner.progressBar.Value = 100;
					}
					else
						percentDone = (totalCount - current) * 100 / totalCount;
					owner.progressBar.Value = percentDone;
				} 
				else
				{
					owner.progressBar.Value = 0;
				}
			}

			/// <summary>
			/// Empties the cluster and turns the counts timer back on, which startUpdating had
			/// turned off.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			public virtual void abortUpdating()
			{
				owner.cluster.clear();
				clusterUpdating = false;
				iterator = null;
				owner.updateCountsTimer.Enabled = true;
			}

			/// <summary>
			/// The counts timer is turned off while the cluster is filled, so the tick does not
			/// read rows that are still being added.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			private void startUpdating()
			{
			    owner.cluster.clear();
				owner.cluster.beginUpdate();
				clusterUpdating = true;
				owner.updateCountsTimer.Enabled = false;
				}

			/// <summary>
			/// Ends the batch, refreshes the list from the queued nodes, and turns the counts timer
			/// back on.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			private void endUpdating()
			{
				owner.cluster.endUpdate();
				owner.updateListView();
				clusterUpdating = false;
				owner.updateCountsTimer.Enabled = true;
				}

			/// <summary>
			/// Each posted run does one stage: with no file list yet it walks the folders, and
			/// otherwise it loads the cluster from the list.
			/// </summary>
			public virtual void run()
			{
				if (fileList == null)
				{
				    traverseFolders();
                    }
				else
				{
				    loadCluster();
				    }
			}
		}


		/// <summary>
		/// Shows one warning at a time through the postmaster. Posts made while a warning is
		/// pending are dropped.
		/// </summary>
		private class Absorber : Runnable
		{
			private bool busy;
			private string caption = null;
			private string message = null;
			private DicomImportControlsCLR owner;

			/// <summary>
			/// busy is cleared before the modal box opens, so a new warning can be posted while
			/// this one is on screen.
			/// </summary>
			public virtual void run()
			{
				busy = false;
				MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			public virtual void post(string caption, string message)
			{
				if (busy == false)
				{
					busy = true;
					this.caption = caption;
					this.message = message;
					ContextAspectFactory factory = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
					Postmaster postmaster = (Postmaster) factory.get("#Postmaster");
					postmaster.post(this);
				}
			}

			public Absorber(DicomImportControlsCLR owner)
			{
				this.owner = owner;
			}
		}

		private delegate void ReconfigureListViewItems();

		/// <summary>
		/// Accepts a node only when its instance, series and study UIDs are all non-empty and its
		/// patient has a name or an ID. A frame node is checked through its parent instance. With
		/// skipEmptyPatient, which defaults to true, both name and ID are required. Example: empty
		/// name with ID "123" passes only when skipEmptyPatient is false.
		/// </summary>
		public class ImportValidator : DataCluster.Validator
		{
			private DicomImportControlsCLR owner;
			public bool skipEmptyPatient;

			public ImportValidator(DicomImportControlsCLR owner, bool skipEmptyPatient)
			{
				this.owner = owner;
				this.skipEmptyPatient = skipEmptyPatient;
			}

			public virtual bool validate(DataNode data)
			{
				// Frames sit one level below their instance, so the walk up starts from the parent
				// instance.
				if (data.definition().isDerivedFrom(data.infospace().getDataSetDefinition(Dicom.Frame)))
				{
					data = data.getParent();
				}
				string sopInstUid = data.getStringAt(Dicom.sopInstanceUid, 0, "");
				if (sopInstUid.Length == 0)
				{
					owner.logger.warning("DicomImportControlsCLR: sopInstanceUID is missing or empty. Ignoring data.");
					return false;
				}
				DataNode series = data.getParent();
				string serInstUid = series.getStringAt(Dicom.seriesInstanceUid, 0, "");
				if (serInstUid.Length == 0)
				{
					owner.logger.warning("DicomImportControlsCLR: seriesInstanceUID is missing or empty. Ignoring data.");
					return false;
				}
				DataNode study = series.getParent();
				string studyInstUid = study.getStringAt(Dicom.studyInstanceUid, 0, "");
				if (studyInstUid.Length == 0)
				{
					owner.logger.warning("DicomImportControlsCLR: studyInstanceUID is missing or empty. Ignoring data.");
					return false;
				}
				DataNode patient = study.getParent();
				string patientNm = patient.getStringAt(Dicom.patientName, 0, "").Trim();
				string patId = patient.getStringAt(Dicom.patientId, 0, "").Trim();
				if (patientNm.Length == 0 && patId.Length == 0)
				{
					owner.logger.warning("DicomImportControlsCLR: patientName and patientId are missing or empty. Ignoring data.");
					return false;
				}
				if (skipEmptyPatient)
				{
					if (patientNm.Length == 0 || patId.Length == 0)
					{
						owner.logger.warning("DicomImportControlsCLR: patientName or patientId are missing or empty. Ignoring data.");
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Posted runnable that lets updateListView run on the postmaster.
		/// </summary>
		public class ListViewUpdater : Runnable
			{
			private DicomImportControlsCLR owner;

			public virtual void run()
			{
				owner.updateListView();
			}

			public ListViewUpdater(DicomImportControlsCLR owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Reacts to changes of NumberOfSeriesRelatedInstances on a DataSet by adding the new count
		/// to the matching study rows.
		/// </summary>
		public class SeriesInstancesListener : StateChangeListener
		{
			private DicomImportControlsCLR owner;

			public virtual void occurred(Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange asc = (AttributeStateChange)e.get(i);
						if (asc.tag() == Dicom.NumberOfSeriesRelatedInstances && source is DataSet)
						{
							owner.updateListItem((DataSet)source);
						}
					}
				}
			}

			public SeriesInstancesListener(DicomImportControlsCLR owner)
			{
				this.owner = owner;
			}
		}

		#endregion
	}
}
