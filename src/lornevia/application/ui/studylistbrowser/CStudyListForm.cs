/*
 * Hosts the study list browser: a list view of studies backed by an XML tree under m_XmlRootNode,
 * an optional series list shown beside it behind a splitter, and the menus, toolbar and status bar
 * around them. PopulateStudyList stores a shallow copy of the data source navigator and starts a
 * timer. The Enable_ListViewItem_* methods decide which list-item commands are offered, mostly
 * refusing edits when the navigator is not a DbsNavigator, and the OnClick_ListViewItem_* handlers
 * act on the current selection. processResults takes queued retrieve results one per call and
 * reposts itself through the postmaster until the expected count runs out, then advances to the
 * next series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.IO;
using System.Threading;
using System.Drawing;
using java.util;
using java.io;
using java.lang;
using lornevia.imaging;
using lornevia.data;
using lornevia.c4;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.toolkit;
using lornevia.data.model;
using lornevia.data.dbs;
using lornevia.toolkit.database;
using AsyncResult = lornevia.util.AsyncResult;
using LocaleResourceManager = lornevia.util.LocaleResourceManager;
using Preference = lornevia.util.Preference;
using lornevia.application.ui.studylistbrowser.filters;
using lornevia.application.core.interfaces;
using lornevia.application.core;
using Boolean = java.lang.Boolean;
using String = System.String;
namespace lornevia.application.ui.studylistbrowser
{
	public partial class CStudyListForm : UserControl
	{
		private MenuItem m_MarkAsMenuItem;
		private MenuItem menuItem5;
		private ToolBarButton m_Sep3;
		private ContextMenu m_FilterContextMenu;
		private ToolBarButton m_ManageFilters;
		private MenuItem m_DeleteMenuItem;
		private MenuItem m_Separator;
		private MenuItem m_ClearSelectionMenuItem;
		private MenuItem m_MergePatientsMenuItem;
		private ToolBarButton m_CollapseAll;
		private MenuItem m_EditPatientMenuItem;
		private ToolBarButton m_FilterList;
		private MenuItem m_Load2DCMI;
		private MenuItem m_Compare2DCMI;
		private StatusBarPanel m_SBQueryInProcessPanel;
		private StatusBarPanel m_SBSelectedItemsPanel;
		private StatusBarPanel m_SBInfoPanel;
		private ToolBarButton m_Interrupt;
		private ToolBarButton m_ClearAll;
		private ToolBarButton m_Sep4;
		private ToolBarButton m_SelectAll;
		private ToolBarButton m_Sep1;
		private Panel m_Panel;
		private ImageList m_FakeImageList;
		private MenuItem m_FilterMenuItem;
		private MenuItem m_ManageFiltersMenuItem;
		private MenuItem m_HideCM;
		private MenuItem m_CollapseAllMenuItem;
		private MenuItem m_Separator3;
		private MenuItem m_HelpMenuItem;
		private MenuItem m_ContentsMenuItem;
		private MainMenu m_MainMenu;
		private MenuItem m_FileMenuItem;
		private MenuItem m_LoadMenuItem;
		private MenuItem m_LoadAllMenuItem;
		private MenuItem m_LoadTaggedMenuItem;
		private MenuItem m_AddStudiesToWorkListMenuItem;
		private MenuItem m_DataSourceMenuItem;
		private MenuItem menuItem4;
		private MenuItem m_ArchiveMenuItem;
		private MenuItem m_DicomNodesMenuItem;
		private MenuItem m_AutoDeletionMenuItem;
		private MenuItem m_TransferStudiesMenuItem;
		private MenuItem m_DICOMMediaSubMenu;
		private MenuItem m_ExportStudiesMenuItem;
		private MenuItem m_ImportStudiesMenuItem;
		private MenuItem m_DeleteStudiesMenuItem;
		private MenuItem menuItem6;
		private MenuItem m_ReturnToReviewPageMenuItem;
		private MenuItem m_CloseMenuItem;
		private MenuItem m_ExitMenuItem;
		private MenuItem m_EditMenuItem;
		private MenuItem m_SelectAllMenuItem;
		private MenuItem m_SelectSameMenuItem;
		private MenuItem m_ViewMenuItem;
		private MenuItem m_ToolbarMenuItem;
		private MenuItem m_SearchMenuItem;
		private MenuItem m_StatusBarMenuItem;
		private MenuItem m_SeriesListMenuItem;
		private MenuItem m_ViewControlsSeparator;
		private MenuItem m_ExpandAllMenuItem;
		private MenuItem m_ExpandSelectedMenuItem;
		private MenuItem m_CollapseSelectedMenuItem;
		private MenuItem m_ToolsMenuItem;
		private MenuItem m_PriorsMenuItem;
		private MenuItem m_CustomizeFontMenuItem;
		private MenuItem m_UserSettingsMenuItem;
		private MenuItem m_CollapseAllCM;
		private MenuItem m_Separator2;
		private MenuItem m_GetAllPriorsCM;
		private System.Windows.Forms.Timer m_StartQueryTimer;
		private StatusBarPanel m_SBSTATItemsPanel;
		private StatusBarPanel m_SBDataSourcePanel;
		private StatusBarPanel m_SBDisplayedItemsPanel;
		private ToolTip m_ToolTip;
		private ToolBar m_MainTb;
		private ToolBarButton m_LoadBtn;
		private ToolBarButton m_ArchiveBtn;
		private ContextMenu m_LoadContextMenu;
		private ToolBarButton m_GetAllPriors;
		private ToolBarButton m_ExpandAll;
		private ToolBarButton m_Sep5;
		private ContextMenu m_ToolbarContextMenu;
		private MenuItem m_SelectAllCM;
		private MenuItem m_ClearAllCM;
		private MenuItem m_CustomFilterCM;
		private MenuItem m_ManageFiltersCM;
		private MenuItem m_Separator1;
		private MenuItem m_ExpandAllCM;
		private ImageList m_ListViewImageList;
		private MainMenu m_MainMenuOld;
		
		// additional widget stuff:
		private NetStatusBar m_StatusBar;
		private Splitter m_Splitter;
		private QuickSearchCtrl m_QuickSearchCtrl;
		private SeriesListCtrl m_SeriesListCtrl;
		private CDataListView m_DataListView;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;	

		private ManageFiltersForm m_ManageFiltersForm;
		private FolderBrowserDialog m_P10FolderBrowserDialog;
		private MenuItem m_OpenP10FilesMenuItem;
		private int INDICATORS = 7;
		private ExportStudiesFormCLR m_frmExportForm;
		private ImportStudiesFormCLR m_frmImportForm;

		private FilterCollection m_FilterCollection;
		private FilterToolbarButtonColl m_FilterToolbarBtnCollection;
        private lornevia.application.ui.studylistbrowser.filters.Filter appliedFilter;

		#region member variables
		private const int START_POSITION_FILTER_BUTTONS = 7;
		private HashMap m_ToolTipTable = new HashMap();
		private String m_strLengthyOpNotif;										// a message notifying the user of a lengthy operation

		/// <summary>
		/// Resolved once per instance from the "#ImagingContext" aspect factory; processResults
		/// posts processResultsRunnable to it to handle the next queued result.
		/// </summary>
		private readonly Postmaster postmaster = (Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
		private readonly lornevia.c4.utilities.SimpleResult voidResult = new lornevia.c4.utilities.SimpleResult();
		private readonly int delay = 100;	// milliseconds
		private DataSourceNavigator dsNavigator ;
		private readonly Logger logger = lornevia.application.core.utilities.Log.getLogger();

		private object m_oController;
		/// <summary>
		/// Java class object for this type, passed with fileBase to every string resource lookup.
		/// </summary>
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(CStudyListForm));
		/// <summary>
		/// Both tags are compared in processResults; the first value of each found in a result is
		/// combined into the file path stored on the image element.
		/// </summary>
		private const int FILE_ID_TAG = 0x00651340;
		private const int VOL_ID_TAG = 0x00041130;

		private java.util.ArrayList studyNodeList = new java.util.ArrayList();
		private HashMap seriesDbsNavMap = new HashMap();
		private HashMap series2StudyNodeMap = new HashMap();
		
		private XmlElement m_XmlRootNode;
		private bool m_bSeriesListDisplayed = false;
		private bool m_SeriesListCtrlVisible = false;

		private List waitingSeries = new java.util.ArrayList();
		private DicomContext dicomContext = null;
		private String localhost = "127.0.0.1";
		private String currentVolID;
		private String volumePath;
		/// <summary>
		/// Maps each RetrieveCommand.Result to the XML element its image element is appended under;
		/// an entry is removed once its result is processed.
		/// </summary>
		private HashMap results = new HashMap();
		private java.util.ArrayList seriesToLoad = new java.util.ArrayList();
		/// <summary>
		/// FIFO queue of results waiting for processResults, which always takes index 0.
		/// </summary>
		private List queuedResults = new java.util.ArrayList();
		private Runnable runnable;
		private Runnable processResultsRunnable;
		private DbUsageMonitor.Listener listener = null;
		private bool firstResultProcessed = false;
		private Iterator resultIterator;
		private XmlElement seriesElement;
		/// <summary>
		/// Results still expected for the current series; processResults decrements it once per
		/// handled result and moves on when it reaches zero.
		/// </summary>
		private int numOfResults = 0;
		private bool nu = false;
		private DbUsageMonitor dbUsageMonitor = null;

		/// <summary>
		/// One-element array used both as the holder of the shared LocaleResourceManager and as the
		/// lock object for its lazy creation.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private bool loadingInProgress = false;

		private static String fileBase = "CStudyList";
		private AsyncResult.Listener retriever;

        private System.Windows.Forms.ToolBarButton m_Sep2;
        private System.Windows.Forms.ToolBarButton m_Sep1_1;
        private System.Windows.Forms.ToolBarButton m_customColorFAToolbar;
		private String CONTEXT;

		private const int WM_SELECTION_ITEMS_FINISHED = 32000;
		private List lockedStudies;
		// The items this form puts on a c4 main menu service, as pairs of path and text, parents first.
		private static readonly string[] mainMenuItems = {
			"File", "&File", "File.Load", "&Load", "File.DicomNodes", "DICOM &Nodes...", "File.DicomMedia", "DICOM &Media",
			"File.DicomMedia.ExportStudies", "&Export Studies...", "File.DicomMedia.ImportStudies", "&Import Studies...",
			"Edit", "&Edit", "Edit.SelectAll", "Select &All", "Edit.SelectSamePatient", "Select &Same Patient",
			"Edit.ClearSelection", "&Clear Selection", "Edit.DeleteStudies", "&Delete Studies", "Edit.EditPatient", "Edit &Patient..." };
		private lornevia.c4.services.MainMenuService mainMenuService;
		private lornevia.c4.services.MainMenuService.Listener mainMenuServiceListener;
		private bool nv;
		
		private void doSetDataSourcePanelText( String text ) 
		{
			m_SBDataSourcePanel.Text = text;
		}

		#endregion

		#region implementation

		/// <summary>
		/// Handles at most one queued result per call: finds or creates the child element for the
		/// result's handle, copies every attribute onto it, adds the file path, appends it, then
		/// either reposts itself or advances to the next series.
		/// </summary>
		private void processResults() 
		{
			RetrieveCommand.Result result = null;
			// An empty queue or a null entry returns without changing numOfResults or reposting.
			if (queuedResults.size() > 0)
			{
				result = (RetrieveCommand.Result)queuedResults.remove(0);
			}
			if (result == null)
			{
				return;
			}
			XmlElement node = null;
			if (results.containsKey(result))
			{
				node = (XmlElement)results.get(result);
			}
			
			// A result with no mapped element is dropped here, also without decrementing
			// numOfResults or reposting.
			if (node == null)
			{
				return;
			}
			
			string modality = node.GetAttribute(FormatUtil.IntToHexString(0x0008_0060));
			
			int handle = result.record.handle;
			// The child element name follows the modality, compared case-insensitively: PR gives
			// PRESENTATION, SR or KO give DOCUMENT, anything else Image. For example, handle 42
			// with modality "sr" searches DOCUMENT[@handle="42"].
			string ssExpression = "Image[@handle=\"" + handle + "\"]";
			if (string.Equals(modality, "PR", StringComparison.OrdinalIgnoreCase))
			{
				ssExpression = "PRESENTATION[@handle=\"" + handle + "\"]";
			}
			else if (string.Equals(modality, "SR", StringComparison.OrdinalIgnoreCase) || string.Equals(modality, "KO", StringComparison.OrdinalIgnoreCase))
			{
				ssExpression = "DOCUMENT[@handle=\"" + handle + "\"]";
			}
			
			XmlElement imgNode = (XmlElement) node.SelectSingleNode(ssExpression);
			if (imgNode == null)
			{
				string nodeName = "Image";
				if (string.Equals(modality, "SR", StringComparison.OrdinalIgnoreCase) || string.Equals(modality, "KO", StringComparison.OrdinalIgnoreCase))
				{
					nodeName = "DOCUMENT";
				}
				else if (string.Equals(modality, "PR", StringComparison.OrdinalIgnoreCase))
				{
					nodeName = "PRESENTATION";
				}
				
				// Created from m_XmlRootNode's owner document so it can be appended to node, which
				// belongs to that document.
				imgNode = m_XmlRootNode.OwnerDocument.CreateElement(nodeName);
				imgNode.SetAttribute("handle", System.Convert.ToString(handle));
			}
			
			string volId = null;
			string fileId = null;
			bool refImageVolumePathSet = false;
			// Each attribute is stored under its hex tag string; while scanning, only the first
			// volume id and first file id seen are kept.
			java.util.Iterator it = result.values().keySet().iterator();
			while (it.hasNext())
			{
				AttributeDefinition definition = (AttributeDefinition)it.next();
				DataAttribute attr = (DataAttribute) result.values().get(definition);
				imgNode.SetAttribute(FormatUtil.IntToHexString(definition.getTag()), attr.toDcmString());
				if ((definition.getTag() == VOL_ID_TAG) && (volId == null))
				{
					volId = attr.toDcmString();
				}
				if (definition.getTag() == FILE_ID_TAG && fileId == null)
				{
					fileId = attr.toDcmString();
				}

				// Once both ids are known, the path is the volume path, a separator and the file
				// id, written once into T00041500.
				if (volId != null && fileId != null && !refImageVolumePathSet)
				{
					// we now have the file and volume id
					string p10VolumePath = getP10VolumePath(volId);
					string filename = p10VolumePath + java.io.File.separator + fileId;

					imgNode.SetAttribute("T00041500", filename);// file to load from
					refImageVolumePathSet = true;
				}
			}


			// A missing path is only logged; the element is still appended.
			if (!imgNode.HasAttribute("T00041500"))
			{
				logger.error("Reference file id not set");
			}

			// For an existing child, AppendChild moves it to the end of node's children rather
			// than duplicating it.
			node.AppendChild(imgNode);
			if (results.containsKey(result))
			{
				results.remove(result);
			}

			// For example, with 3 expected, this call leaves 2 and reposts; the call that brings
			// it to 0 falls through to advance.
			numOfResults--;
			if (numOfResults > 0)
			{
				// The flag is cleared when nothing is queued even though more results are still
				// expected.
				if (queuedResults.size() <= 0)
				{
					firstResultProcessed = false;
				}
				postmaster.post(processResultsRunnable);
				return;// results are not finished so return here, otherwise move to the next series
			}
	
			firstResultProcessed = false;
			// The modality of this last result selects the table whose name is passed to
			// advanceResults; advanceSeries runs only when that returns true.
			Schema.Table tbl = getDataTable(modality);
			if (advanceResults(tbl.name) == true)
			{
				advanceSeries();
			}
		}

		public virtual object getControllerObject() 
		{
			return this.m_oController;
		}
		/// <summary>
		/// Looks the key up under this type's class and the "CStudyList" resource base through the
		/// shared manager.
		/// </summary>
		public static String getStringResource(String key)
		{
			return CStudyListForm.getLrmInstance().getStringResource(klass, fileBase, key);
		}
		/// <summary>
		/// Double-checked locking: the inner null test stops a second thread that waited on the
		/// lock from binding the manager again.
		/// </summary>
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			if (CStudyListForm.lrm[0] == null)
			{
				lock (CStudyListForm.lrm)
				{
					if (CStudyListForm.lrm[0] == null)
					{
						CStudyListForm.lrm[0] = (LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return CStudyListForm.lrm[0];
		}
		/// <summary>
		/// Returns null whenever the controller is not a StudyListBrowserCLR.
		/// </summary>
		public virtual DataSet getModel() 
		{
			return this.m_oController is StudyListBrowserCLR ? ((StudyListBrowserCLR)m_oController).getModel() : null;
		}
		/// <summary>
		/// With a navigator, DICOM media and node menus are disabled for anything but a
		/// DbsNavigator, a copy is kept and the query timer starts; nothing is queried directly
		/// here.
		/// </summary>
		public virtual void PopulateStudyList(DataSourceNavigator dsNav) 
		{
			if (dsNav != null)
			{
				if (!(dsNav is DbsNavigator)) 
				{
					m_DICOMMediaSubMenu.Enabled = false;
					m_DicomNodesMenuItem.Enabled = false;
				}
				// MemberwiseClone is protected, so it is invoked through reflection; the copy is
				// shallow, its fields referring to the same objects as dsNav.
				this.dsNavigator = (DataSourceNavigator)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dsNav, null);
				m_StartQueryTimer.Start();
			}
			else
			{
				logger.error("dataSource navigator is null");
			}
			
			// Runs for a null navigator as well.
			updateDicomEnabled();
		}
		/// <summary>
		/// Get priors and add to work list are never offered; list series is offered only while the
		/// series list is hidden.
		/// </summary>
		public virtual Boolean Enable_ListViewItem_GetPriors() 
		{
			return new Boolean(false);
		}
		public virtual Boolean Enable_ListViewItem_ListSeries() 
		{
			return new Boolean(!this.m_SeriesListCtrlVisible);
		}
		public virtual Boolean Enable_ListViewItem_AddToWorkList() 
		{
			return new Boolean(false);
		}
		/// <summary>
		/// Requires exactly one selected item and, when a navigator is set, a DbsNavigator. The
		/// loop ends with b true only if every selected node has T00652093 equal to READ in any
		/// case, so the item is offered unless that study is already READ: "read" gives false,
		/// "UNREAD" or a missing attribute gives true.
		/// </summary>
		public virtual Boolean Enable_ListViewItem_MarkAs() {
			if (m_DataListView.get_SelectedItems().Count != 1)
			{
				return new Boolean(false);
			}
			
			if (this.dsNavigator != null)
			{
				if (!(this.dsNavigator is DbsNavigator))
				{
					return new Boolean(false);
				}
				
			}
			
			bool b = true;
			System.Collections.IList list = m_DataListView.get_SelectedItems();
			for (int i = 0; i < list.Count; i++) 
			{
				ListViewItem item = (ListViewItem) list[i];
				XmlNode node = (XmlNode)item.Tag;
				
				if (node.Attributes.GetNamedItem("T00652093") == null
					|| !string.Equals(node.Attributes.GetNamedItem("T00652093").Value, "READ", StringComparison.OrdinalIgnoreCase))
				{
					b = false;
					break;
				}
			}

			return new Boolean(!b);
		}
		/// <summary>
		/// A null navigator still allows deletion; only a navigator of another type blocks it.
		/// </summary>
		public virtual Boolean Enable_ListViewItem_DeleteStudy() 
		{
			if (this.dsNavigator != null)
			{
				if (!(this.dsNavigator is DbsNavigator))
				{
					return new Boolean(false);
				}
			}
			return new Boolean(true);
		}
		/// <summary>
		/// Needs exactly one selected item, then the same navigator rule as study deletion.
		/// </summary>
		public virtual Boolean Enable_ListViewItem_DeleteSeries() 
		{
			if (m_DataListView.get_SelectedItems().Count != 1)
			{
				return new Boolean(false);
			}
			
			if (this.dsNavigator != null)
			{
				if (!(this.dsNavigator is DbsNavigator))
				{
					return new Boolean(false);
				}
			}
			
			return new Boolean(true);
		}
		/// <summary>
		/// Zero or one selected item passes; more than one, or a non-DbsNavigator, disables
		/// editing.
		/// </summary>
		public virtual Boolean Enable_ListViewItem_EditPatient() 
		{
			if (m_DataListView.get_SelectedItems().Count > 1)
			{
				return new Boolean(false);
			}
			
			if (this.dsNavigator != null)
			{
				if (!(this.dsNavigator is DbsNavigator))
				{
					return new Boolean(false);
				}
			}
			return new Boolean(true);
		}
		public virtual Boolean Enable_ListViewItem_SelectAllSeries() 
		{
			return new Boolean(true);
		}
		/// <summary>
		/// Offered only for a DbsNavigator or no navigator, and only with at least one selected
		/// item.
		/// </summary>
		public virtual Boolean Enable_ListViewItem_DeSelectAllSeries() 
		{
			if (this.dsNavigator != null)
			{
				if (!(this.dsNavigator is DbsNavigator))
				{
					return new Boolean(false);
				}
			}
			if (m_DataListView.get_SelectedItems().Count > 0)
			{
				return new Boolean(true);
			}
			return new Boolean(false);
		}
		public virtual Boolean Enable_ListViewItem_MergePatient() 
		{
			if (this.dsNavigator != null)
			{
				if (!(this.dsNavigator is DbsNavigator))
				{
					return new Boolean(false);
				}
			}
			if (m_DataListView.get_SelectedItems().Count > 0)
			{
				return new Boolean(true);
			}
			return new Boolean(false);
		}
		
		
		/// <summary>
		/// Flips every series ClientNode with SELECTED="N" to "Y" under the item's node, then
		/// redisplays that node in the series list; with no series nothing changes but the list is
		/// still redisplayed.
		/// </summary>
		public virtual void OnClick_ListViewItem_SelectAllSeries(ListViewItem item, String strMenu) 
		{
			int count = 0;
			XmlNode root = null;
			
			root = (XmlNode)item.Tag;
			if (root == null)
			{
				return;
			}
			XmlNodeList seriesNodes = root.SelectNodes("Series");
			count = seriesNodes.Count;
			for (int i=0; i<count; i++)
			{
				XmlNode seriesNode = seriesNodes.Item(i);
				XmlNode clientNode = seriesNode.SelectSingleNode("ClientNode[@SELECTED=\"N\"]");
				if (clientNode != null)
				{
					clientNode.Attributes.GetNamedItem("SELECTED").Value = "Y";
					item.Checked = true;
				}
				else
				{
					item.Checked = false;
				}
			}
			m_SeriesListCtrl.DisplaySeries(root, true);
		}
		/// <summary>
		/// Mirror of select-all: flips SELECTED="Y" to "N" and redisplays with the extra false
		/// argument.
		/// </summary>
		public virtual void OnClick_ListViewItem_DeSelectAllSeries(ListViewItem item, String strMenu) 
		{
			int count = 0;
			XmlNode root = null;
			
			root = (XmlNode)item.Tag;
			if (root == null)
			{
				return;
			}
			XmlNodeList seriesNodes = root.SelectNodes("Series");
			count = seriesNodes.Count;
			for (int i=0; i<count; i++)
			{
				XmlNode seriesNode = seriesNodes.Item(i);
				XmlNode clientNode = seriesNode.SelectSingleNode("ClientNode[@SELECTED=\"Y\"]");
				if (clientNode != null)
				{
					clientNode.Attributes.GetNamedItem("SELECTED").Value = "N";
					item.Checked = false;
				}
				else
				{
					item.Checked = true;
				}
			}
			m_SeriesListCtrl.DisplaySeries(root, true, false);
		}
		public virtual void OnClick_ListViewItem_MarkAs(ListViewItem item, System.String strMenu) 
		{
			MarkStudies(m_DataListView.get_SelectedItems(), strMenu);
		}
		public virtual void OnClick_ListViewItem_DeleteStudy(ListViewItem item, String strMenu) 
		{
			DeleteStudies(m_DataListView.get_SelectedItems());
		}
		public virtual void OnClick_ListViewItem_EditPatient(ListViewItem item, String strMenu) 
		{
			EditPatient(item);
		}
		public virtual void OnClick_ListViewItem_MergePatient(ListViewItem item, String strMenu) 
		{
			MergePatients(m_DataListView.get_SelectedItems());
		}
		/// <summary>
		/// Toggles rather than sets the flag; OnSeriesListClose toggles the same flag.
		/// </summary>
		public virtual void OnClick_ListViewItem_Series(ListViewItem clickedItem, String strMenu) 
		{
			this.m_bSeriesListDisplayed = !this.m_bSeriesListDisplayed;
			EnableSeriesPanel();
		}
		public virtual void OnClick_ListViewItem_SelectSamePatient(ListViewItem clickedItem, System.String strMenu) 
		{
			m_DataListView.SelectSamePatient((XmlNode)clickedItem.Tag);
		}
		public virtual void OnClick_ListViewItem_Load(ListViewItem clickedItem, System.String strMenu) 
		{
			this.LoadAllSelectedPatients();
		}

		public virtual void OnSeriesListClose() 
		{
			this.m_bSeriesListDisplayed = !this.m_bSeriesListDisplayed;
			EnableSeriesPanel();
		}
		/// <summary>
		/// Showing docks the panel None, anchors it on all sides, makes the splitter and series
		/// list visible, then docks Fill again and lays out, all inside SuspendLayout/ResumeLayout.
		/// Hiding only hides the two controls.
		/// </summary>
		private void EnableSeriesPanel() 
		{
			if (this.m_bSeriesListDisplayed)
			{
				m_Panel.SuspendLayout();
				m_Panel.Dock = DockStyle.None;
				m_Panel.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) 
					| AnchorStyles.Left) 
					| AnchorStyles.Right);
				
				m_Splitter.Visible = true;
				m_SeriesListCtrl.Visible = true;

				this.m_SeriesListCtrlVisible = true;
				m_Panel.Dock = DockStyle.Fill;
				m_Panel.PerformLayout();
				m_Panel.ResumeLayout(true);
			}
			else
			{
				m_SeriesListCtrl.Hide();
				this.m_SeriesListCtrlVisible = false;
				m_Splitter.Hide();
			}
			// Called on both paths, but it returns at once when the list is hidden.
			DisplaySeriesList();
		}
		/// <summary>
		/// Shows the series of the last clicked item if it is still selected, otherwise of the last
		/// item in the selection; with nothing selected a null node is passed.
		/// </summary>
		private void DisplaySeriesList() 
		{
			if (!this.m_bSeriesListDisplayed)
			{
				return;
			}
			XmlNode node = null;
			if (m_DataListView.get_SelectedItems().Count > 0)
			{
				ListViewItem last_Item = m_DataListView.get_LastClickedItem();
				if (last_Item == null || (m_DataListView.get_SelectedItems().Contains(last_Item) == false))
				{
					last_Item = m_DataListView.get_SelectedItems()[m_DataListView.get_SelectedItems().Count - 1];
				}

				node = (XmlNode)last_Item.Tag;
			}
			m_SeriesListCtrl.DisplaySeries(node, true);
		}
		/// <summary>
		/// Deletes each selected study after confirmation: removes its rows from the list view,
		/// drops it from studyNodeList, calls the controller's DeleteStudy and removes its Study
		/// element from the XML tree.
		/// </summary>
		private void DeleteStudies(System.Collections.IList list) 
		{
			if (this.dsNavigator == null)
			{
				return;
			}
			bool b = true;
			// The selection is copied first because removing list view items can change the live
			// selection list while looping.
			ListViewItem[] set = new ListViewItem[list.Count];
			
			for (int i=0; i<list.Count; i++)
			{
				set[i] = (ListViewItem)list[i];
			}
			for (int i = 0; i < set.Length; i++) 
			{
				ListViewItem item = set[i];
				String str = null;
				XmlNode node = (XmlNode)item.Tag;

				// With the ClearData preference on and the study Locked, a Yes/No prompt
				// defaulting to No appears; No skips the study, Yes leaves str set so the patient
				// confirmation below is skipped.
				if (Preference.getBoolean(java.lang.Class.FromType(typeof(CStudyListForm)), "ClearData", false) &&
					node.Attributes.GetNamedItem("T00651020") != null && 
					string.Equals(node.Attributes.GetNamedItem("T00651020").Value, "Locked", StringComparison.OrdinalIgnoreCase))
				{
					str = CStudyListForm.getStringResource("StudyIsCurrentlyLoaded") + 
						"\n" + CStudyListForm.getStringResource("DeleteConfirmationMessage");
					String nextTitle = CStudyListForm.getStringResource("DeleteConfirmationCaption");
					if (MessageBox.Show(null, str, nextTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2).Equals(DialogResult.No))
					{
						continue;
					}
				}

				// b starts true, so each study is confirmed until the user answers OK; after that
				// the remaining studies are deleted without asking. Cancel stops the loop, No
				// skips this study, and any other answer deletes it and asks again for the next.
				if (b && str == null)
				{
					String p1 = retrieveStringValue(node, "T00100010");
					String p2 = !((XmlElement)node).HasAttribute(FormatUtil.IntToHexString(0x0008_0005)) ? "" : node.Attributes.GetNamedItem(FormatUtil.IntToHexString(0x0008_0005)).Value;
					// The patient name is formatted with the 0x0008_0005 attribute value, or ""
					// when absent, and wrapped in quotes.
					p1 = "\"" + FormatUtil.TagSpecificFormat("T00100010", p1, p2, true, true) + "\"";
					String p3 = "";
					if (((XmlElement)node).HasAttribute("T00200010"))
						p3 = "\"" + node.Attributes.GetNamedItem("T00200010").Value + "\"";
					String nextTitle = CStudyListForm.getStringResource("DeleteStudyForPatientConfirmation");
					// The resource format receives the quoted T00200010 value at {0} and the
					// patient name at {1}.
					str = String.Format(nextTitle, new object[] { p3, p1 });
					DialogResult result = CustomizedMessageBox.Show(str);
					if (result.Equals(DialogResult.OK))
					{
						b = false;
					}
					else
						if (result.Equals(DialogResult.Cancel))
						{
							break;
						}
						else
							if (result.Equals(DialogResult.No))
							{
								continue;
							}
				}
				
				String studyUid = node.Attributes.GetNamedItem("T0020000D").Value;
				if (studyUid != null)
				{
					System.Type type = this.m_oController.GetType();
					// Looked up by name on the controller's runtime type; when no public
					// DeleteStudy exists, nothing is removed anywhere.
					System.Reflection.MethodInfo methodInfo = type.GetMethod("DeleteStudy");

					object obj = null;
					if (methodInfo != null)
					{
						// Every row keyed by this study UID is removed and the displayed count
						// refreshed before the controller is called.
						System.Collections.ArrayList foundItemList = m_DataListView.GetListViewItemsForKey(studyUid);
						for (int k=0; k<foundItemList.Count; k++)
						{
							ListViewItem foundItem = (ListViewItem)foundItemList[k];
							m_DataListView.RemoveItem(foundItem);
						}

						UpdateDisplayedStudiesNumber();

						studyNodeList.remove(node);
						obj = methodInfo.Invoke(this.m_oController, new object[]{studyUid});

						// Only Study elements directly under a Patient child of the root are
						// searched.
						XmlElement studyNode = (XmlElement)m_XmlRootNode.SelectSingleNode("Patient/Study[@T0020000D=\"" + studyUid + "\"]");
						if (studyNode != null)
						{
							studyNode.ParentNode.RemoveChild(studyNode);
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds an escaped copy character by character: &amp;, &lt; and &gt; become entity
		/// references, quotes and apostrophes pass through unchanged, and null is treated as "".
		/// For example, "a&lt;b" becomes "a&amp;lt;b".
		/// </summary>
		private String formatXmlString( String aString ) 
		{
			if (aString == null) 
			{
				aString = "";
			}
			
			String escaped = String.Empty;
			for (int i = 0; i < aString.Length; i++) 
			{
				char c = aString[i];
				switch (c) 
				{
					case '&':
						escaped += "&amp;";
						continue;
					case '<':
							escaped += "&lt;";
						continue;
					case '>':
						escaped += "&gt;";
						continue;
				}
				
				int code = c;
				// Control characters 0–31 and every character from 128 up become hexadecimal
				// character references. For example, 'é' (233) becomes "&#xe9;" and a tab (9)
				// becomes "&#x9;".
				if ((0 <= code) && (31 >= code) || (128 <= code))
				{
					escaped += "&#x";
					escaped += System.Convert.ToString(code, 16);
					escaped += ';';
					continue;
				}

				escaped += c;
			}
			
			return escaped;
		}
		#endregion
	}
}
