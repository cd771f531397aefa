/*
 * Drives the study list's DICOM media, transfer and load actions. It limits auto-deletion settings
 * to administrators when a preference says so, and it starts or raises an external transfer tool.
 * It keeps the import and export windows from being open together by closing one before opening
 * the other. Toolbar clicks are routed to loading, archiving, filtering and selection. Loading
 * uses the loadingInProgress flag to refuse overlapping requests and picks a loader from
 * preferences and the navigator type. It then turns the selected study XML nodes into navigators
 * through seriesDbsNavMap, or into file paths by querying the database Image table. The
 * currentVolID and volumePath fields cache the last volume path across calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using lornevia.data.dicom;
using Microsoft.Win32;
using lornevia.application.ui.studylistbrowser.filters;
using java.util;
using lornevia.util;
using lornevia.core;
using lornevia.application.core.interfaces;
using lornevia.application.ui.studylistbrowser;
using lornevia.toolkit.database;
using System.IO;
using Class = java.lang.Class;

namespace lornevia.application.ui.studylistbrowser
{
	public partial class CStudyListForm : System.Windows.Forms.UserControl
	{
		public virtual void  autoDeletionConfig()
		{
			// Read under the StudyListBrowser class key with a default of false, so the dialog is
			// open to every user unless the preference is set.
			bool adminOnlyEditDicomNodes = Preference.getBoolean(Class.FromType(typeof(StudyListBrowser)), "AdminOnlyEditDicomNodes", false);
			if (adminOnlyEditDicomNodes && !this.isAdministrator())
			{
				// When the preference is on, non-administrators stop here and no dialog is
				// created.
				MessageBox.Show(getStringResource("AdminPermissionsMessage"), getStringResource("AutoDeletionTitle"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			else
			{
				//DICOM DatabaseThresholdUsage form
				AutoDeletionFormCLR frmthresholdsettings = new AutoDeletionFormCLR();
				// The form's usage monitor is handed over before the dialog opens, so the dialog
				// works on the monitor this form already uses.
				frmthresholdsettings.setDbUsageMonitor(dbUsageMonitor);
				frmthresholdsettings.ShowDialog(this);
			}
		}

		public virtual void  transferStudies()
		{
			string CurrentDirectory = System.Environment.CurrentDirectory;
			// Built from the process's current working directory, not the executable's folder, so
			// the launch depends on the working directory at click time.
			string Filename = CurrentDirectory + "\\toolkit\\Dcui.exe";

			// GetProcessesByName takes the name without ".exe"; a running instance is reused
			// rather than a second one started.
			System.Diagnostics.Process[] processesByName = System.Diagnostics.Process.GetProcessesByName("Dcui");
			if (processesByName.Length == 0)
			{
				System.Diagnostics.Process.Start(Filename);
			}
			else
			{
				// If several instances are running, only the first one returned is raised.
				lornevia.application.interop.Win32.SetForegroundWindow(processesByName[0].MainWindowHandle);
			}
		}

		public virtual void  DICOMMediaSubMenu_Popup(System.Object sender, System.EventArgs e)
		{
			// The delete item is hidden on every popup, so the Enabled values set below only
			// matter if something else shows it again.
			m_DeleteStudiesMenuItem.Visible = false;
			// The checks run in order: a running import wins over an export, and a delete carried
			// out by the import form comes last. Whichever operation is running keeps only its own
			// item enabled.
			if (m_frmImportForm != null && m_frmImportForm.IsImporting())
			{
				m_ImportStudiesMenuItem.Enabled = true;
				m_ExportStudiesMenuItem.Enabled = false;
				m_DeleteStudiesMenuItem.Enabled = false;
			}
			else if (m_frmExportForm != null && m_frmExportForm.IsExporting())
			{
				m_ImportStudiesMenuItem.Enabled = false;
				m_ExportStudiesMenuItem.Enabled = true;
				m_DeleteStudiesMenuItem.Enabled = false;
			}
			else if (m_frmImportForm != null && m_frmImportForm.IsDeleting())
			{
				m_ImportStudiesMenuItem.Enabled = false;
				m_ExportStudiesMenuItem.Enabled = false;
				m_DeleteStudiesMenuItem.Enabled = true;
			}
			else
			{
				// Nothing is running, so all three items are enabled.
				m_ImportStudiesMenuItem.Enabled = true;
				m_ExportStudiesMenuItem.Enabled = true;
				m_DeleteStudiesMenuItem.Enabled = true;
			}
		}
		
		private void  ExportStudiesMenu_Click(System.Object sender, System.EventArgs e)
		{
			// The import window is closed first so it is never open beside the export window;
			// ImportStudiesMenu_Click does the reverse.
			if (m_frmImportForm != null && !m_frmImportForm.Disposing)
			{
				m_frmImportForm.Close();
			}
			// This check comes after the close above, so a blocked export still closes an open
			// import window.
			if (this.isDicomNodeEditorBlocking())
			{
				MessageBox.Show(getStringResource("DicomNodeEditorBlocking"), getStringResource("DicomNodeEditorBlockingCaption"), MessageBoxButtons.OK);
			}
			else if (m_frmExportForm != null && !m_frmExportForm.Disposing && m_frmExportForm.IsExporting())
			{
				// An export that is still running is shown again rather than replaced, so its
				// progress is kept.
				m_frmExportForm.Show();
				m_frmExportForm.BringToFront();
				if (m_frmExportForm.WindowState.Equals(System.Windows.Forms.FormWindowState.Minimized))
				{
					m_frmExportForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
				}
			}
			else
			{
				// The form comes from Instance(this) and gets the DICOM context and local AE title
				// before it is shown.
				m_frmExportForm = ExportStudiesFormCLR.Instance(this);
				m_frmExportForm.setDicomContext(dicomContext);
				m_frmExportForm.setLocalAETitle(localhost);
				m_frmExportForm.Show();
				if (m_frmExportForm.WindowState.Equals(System.Windows.Forms.FormWindowState.Minimized))
				{
					m_frmExportForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
				}
				m_frmExportForm.BringToFront();
			}
		}
		
		private void  ImportStudiesMenu_Click(System.Object sender, System.EventArgs e)
		{
			// Mirrors the export handler: an open export window is closed before import starts.
			if (m_frmExportForm != null && !m_frmExportForm.Disposing)
			{
				m_frmExportForm.Close();
			}
			if (this.isDicomNodeEditorBlocking())
			{
				MessageBox.Show(getStringResource("DicomNodeEditorBlocking"), getStringResource("DicomNodeEditorBlockingCaption"), MessageBoxButtons.OK);
			}
			else
			{
				// Setup runs only when isInitialized is false, so a form returned again by
				// Instance keeps its earlier context. Here Show comes before the setters, the
				// reverse of the export path.
				m_frmImportForm = ImportStudiesFormCLR.Instance(this);
				if (!m_frmImportForm.isInitialized())
				{
					m_frmImportForm.Show();
					m_frmImportForm.setDicomContext(dicomContext);
					m_frmImportForm.setLocalAETitle(localhost);
				}
				if (m_frmImportForm.WindowState.Equals(System.Windows.Forms.FormWindowState.Minimized))
				{
					m_frmImportForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
				}
				// Activate, unlike the BringToFront used for export, also gives the form input
				// focus.
				m_frmImportForm.Activate();
			}
		}
		
		private bool isDicomNodeEditorBlocking()
		{
			bool isBlocking = false;
			String cmdLineClassName;
			
			// If no shutdown manager is bound, nothing is treated as blocking and false is
			// returned.
			if (ContextBroker.isBound("@Application.ShutdownManager"))
			{
				cmdLineClassName = Class.FromType(typeof(lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCore)).getName();
				ShutdownManager shutdownManager = ((ShutdownManager) ContextBroker.bindToObject("@Application.ShutdownManager"));
				ShutdownManager.Blocker[] blockers = shutdownManager.getBlockers();
				// A null blocker array is treated the same as an empty one.
				if (blockers != null)
				{
					for (int i = 0; i < blockers.Length; i++)
					{
						if (Class.FromType(blockers[i].GetType()).getName().StartsWith(cmdLineClassName, StringComparison.Ordinal))
						{
							isBlocking = true;
							break;
						}
					}
				}
			}
			return isBlocking;
		}
		
		private void  DeleteStudiesMenu_Click(System.Object sender, System.EventArgs e)
		{
			// the old form closes itself when this closes
			this.ImportStudiesMenu_Click(sender, e);
		}
		
		/*************************************************************************************/
		
		public virtual void  OnExportFormRequest(int eReqType, System.Object objInfo)
		{
		}
		
		// ===============================================================================
		// sender	: Toolbar		Event sender
		// e		: ToolBarButtonClickEventArgs	Event parameters
		// Called when a button in the toolbar is clicked.

		private void  MainTb_ButtonClick(System.Object sender, ToolBarButtonClickEventArgs e)
		{
			// Buttons are matched by reference, except filter buttons, which are matched by type,
			// so every FilterToolbarButton reaches that branch whatever its text.
			if (e.Button == m_LoadBtn)
			{
				//disable load button til Load is complete
				this.m_LoadBtn.Enabled = false;

				// Load selected patients
				lornevia.data.model.DataSet dataset = ((lornevia.core.Actor) m_oController).getModel();
				if (dataset != null)
				{
					// Update loadButtonSelected
					String buttonDefault = dataset.getStringAt(StudyListBrowser.Model.loadButtonDefault, 0, "");
					// Copies the default load choice into the selected slot at row 0; a missing
					// default becomes "".
					dataset.setAt(StudyListBrowser.Model.loadButtonSelected, 0, buttonDefault);
					LoadAllSelectedPatients();
				}
				else
					logger.error("Failed to load:  StudyListBrowser model undefined");
			}
			else if (e.Button == m_ArchiveBtn)
			{
				//Archive selected studies
				if (m_DataListView.GetSelectedXmlNodes().Count == 0)
					return ;
				// Reached only with at least one selected study, because the return above skips an
				// empty selection.
				this.ArchiveAllSelectedStudies();
			}
			else if (e.Button == m_Interrupt)
			{
			}
			else if (e.Button is FilterToolbarButton)
			{
				// The list text is cleared and the clicked button is pushed, so the toolbar button
				// becomes the active filter. FilterContextMenuItem_Click does the opposite.
				this.UpdateFilterListText("");
				m_FilterToolbarBtnCollection.Pushed((FilterToolbarButton) e.Button);
				m_FilterCollection.MarkAsSelected(e.Button.Text);
				ApplySelectedFilter();
			}
			else if (e.Button == m_SelectAll)
			{
				// Select-all is skipped while the list view is disabled, as it is while the load
				// preparation methods copy the selection.
				if (m_DataListView.Enabled)
				{
					// Select all studies for processing.
					m_DataListView.SelectAllItems();
					m_DataListView.Focus();
				}
			}
			else if (e.Button == m_ExpandAll)
			{
				for (int i = 0; i < m_DataListView.get_Items().Count; i ++)
				{
					CListViewItem it = (CListViewItem)m_DataListView.get_Items()[i];
					if (it.HasPriors())
					{
						if (!it.getHasExpandedPriors())
						{
						}
					}
				}
                
				// Change the button status.
				m_CollapseAll.Enabled = true;
			}
			else if (e.Button == m_CollapseAll)
			{
				// BeginUpdate and EndUpdate are paired around the pass so the list is not redrawn
				// for each item.
				m_DataListView.BeginUpdate();
                
				for (int i = 0; i < m_DataListView.get_Items().Count; i ++)
				{
					CListViewItem it = (CListViewItem)m_DataListView.get_Items()[i];
					if (it.getHasExpandedPriors())
					{
					}
				}
                
				m_DataListView.EndUpdate();
			}
			else if (e.Button == m_ClearAll)
			{
				// Unselect all studies
				m_DataListView.ClearSelection();
				// Update repaints the cleared selection at once instead of waiting for the next
				// paint message.
				m_DataListView.Update();
			}
			else if (e.Button == m_GetAllPriors)
			{
			}
			else if (e.Button == m_ManageFilters)
			{
				// Only one manage-filters window is created; while the field is not null, further
				// clicks do nothing.
				if (m_ManageFiltersForm == null)
				{
					m_ManageFiltersForm = new ManageFiltersForm(this, m_FilterCollection);
					m_ManageFiltersForm.Show();
					m_ManageFiltersForm.BringToFront();
				}
			}
		}

		// Get archive AE nick name option
		private string getArchiveAE()
		{
			// Read under the klass key; an unset preference gives "".
			return Preference.getString(klass, "archive", "");
		}
		
		private string getLocalAETitle()
		{
			// Stays null when there is no context or no AE address contains "localhost". The first
			// match wins, so an address such as "localhost:104" would be picked.
			string LocalAETitle = null;
			if (dicomContext != null)
			{
				java.util.Iterator iterator = dicomContext.getAEs().iterator();
				while (iterator.hasNext())
				{
					DicomContext.AEInfo aeInfo = (DicomContext.AEInfo) iterator.next();
					if (aeInfo.presAddress.IndexOf("localhost") >= 0)
					{
						LocalAETitle = aeInfo.aeTitle;
						break;
					}
				}
			}
			return LocalAETitle;
		}
		
		private void FilterContextMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			// Layout is suspended while the filter state changes, and ApplySelectedFilter runs
			// only after layout resumes.
			this.SuspendLayout();
			m_MainTb.SuspendLayout();
			
			MenuItem it = (MenuItem) sender;
			
			// Pushed gets null instead of a button, and the menu item's text becomes both the list
			// text and the selected filter name.
			m_FilterToolbarBtnCollection.Pushed(null);
			this.UpdateFilterListText(it.Text);
			m_FilterCollection.MarkAsSelected(it.Text);
			
			m_MainTb.ResumeLayout(true);
			this.ResumeLayout(true);
			ApplySelectedFilter();
		}

		/// <summary>
		/// Guards against overlapping loads with loadingInProgress, then chooses a loader and calls
		/// it on the controller by reflection with the prepared selection.
		/// </summary>
		public virtual void  LoadAllSelectedPatients()
		{
			// Prevent multiple clicks on Load from launching testview multiple times.
			if (loadingInProgress)
			{
				logger.debug("Currently processing load request. Ignoring new load request.");
				return ;
			}
			
			try
			{
				logger.debug("Load all selected patients started.");
				loadingInProgress = true;
				m_LoadBtn.Enabled = false;
				
				// The CDM loader is used only when UseCDMLoader is true and dsNavigator is a
				// DbsNavigator.
				bool loadWithCDM = Preference.getBoolean(Class.FromType(this.GetType()), "UseCDMLoader", false);
				if (! (this.dsNavigator is lornevia.data.dbs.DbsNavigator))
					loadWithCDM = false;
				if (loadWithCDM)
				{
					
					PrepareForLoadingAllPatientsWithCDM();
					return ;
				}
				else
				{
					//Assuming DICOM Imaging loader
					String loadMethod = "LoadImagesWithP10s";
					
					// With a DbsNavigator and UseNavLoader false, LoadImagesWithP10s is used.
					// UseNavLoader true, or any other navigator type, selects
					// LoadImagesWithDbsNav.
					bool usenavloader = Preference.getBoolean(Class.FromType(this.GetType()), "UseNavLoader", false);
					if (! (this.dsNavigator is lornevia.data.dbs.DbsNavigator))
						usenavloader = true;
					if (usenavloader)
						loadMethod = "LoadImagesWithDbsNav";
					
					// Get the type and the method for loading
					System.Type cls = m_oController.GetType();
					// GetMethod(string) finds only public methods. If the controller has none with
					// this name, method is null and the calls below are skipped.
					System.Reflection.MethodInfo method = cls.GetMethod(loadMethod);
					
					// Invoke the load method, passing the list as the argument
					Object res = false;
					
					if (usenavloader)
					{
						java.util.List NavigatorList = PrepareForLoadingAllPatientsWithDbsNavigator();
						// With an empty selection or no method, nothing is called and the
						// return-to-review item keeps its state.
						if (NavigatorList != null && NavigatorList.size() > 0 && method != null)
						{
							res = method.Invoke(m_oController, new Object[]{NavigatorList});
							//enable the actions menu button
							m_ReturnToReviewPageMenuItem.Enabled = true;
						}
					}
					else
					{
						String[] P10s = PrepareForLoadingAllPatientsWithP10s();
						if (P10s != null && P10s.Length > 0 && method != null)
						{
							res = method.Invoke(m_oController, new Object[]{P10s});
							//enable the actions menu button
							m_ReturnToReviewPageMenuItem.Enabled = true;
						}
					}
					// Reset after either loader returns, so the next Load click is accepted.
					loadingInProgress = false;
					m_LoadBtn.Enabled = true;
					
					logger.debug("Load all selected patients completed.");
				}
			}
			catch (System.Exception e)
			{
				// An exception thrown inside the invoked loader arrives wrapped in a
				// TargetInvocationException. Only the outer message is logged, but the flag and
				// button are still reset.
				loadingInProgress = false;
				m_LoadBtn.Enabled = true;
				logger.error("LoadAllSelectedPatients( ) exception: " + e.Message);
				return ;
			}
			
		}
		
		private java.util.List PrepareForLoadingAllPatientsWithDbsNavigator()
		{
			logger.debug("Prepare for loading with dbs navigators started.");
			
			// The list view is disabled while the selection is copied and the studies are locked,
			// and it is re-enabled before the navigators are resolved.
			m_DataListView.disableListView();
			
			//Studies to be loaded
            java.util.ArrayList navigatorList = new java.util.ArrayList();

            // Only the Values of the selected-node collection are used, and their order follows
            // that collection's enumeration.
            System.Collections.IEnumerator enumS = m_DataListView.GetSelectedXmlNodes().Values.GetEnumerator();
            while (enumS.MoveNext())
			{
                navigatorList.add(enumS.Current);
			}

            // lockStudies runs even when nothing is selected.
            this.lockStudies();
			
			m_DataListView.enableListView();
			
			// An empty selection returns null, which LoadAllSelectedPatients treats as nothing to
			// load.
			if (navigatorList == null || navigatorList.size() == 0)
				return null;

            java.util.List finalNavigatorList = this.GetDbsNavigatorList(navigatorList);

			logger.debug("Prepare for loading with dbs navigators completed.");
			
			return finalNavigatorList;
		}
		
		private System.String[] PrepareForLoadingAllPatientsWithP10s()
		{
			logger.debug("Prepare for loading with p10 files started.");
			
			m_DataListView.disableListView();
			
			//Studies to be loaded
            java.util.ArrayList studyNodes = new java.util.ArrayList(m_DataListView.GetSelectedXmlNodes().Count);

            System.Collections.IEnumerator enumS = m_DataListView.GetSelectedXmlNodes().Values.GetEnumerator();
            while (enumS.MoveNext())
			{
                studyNodes.add(enumS.Current);
			}

            this.lockStudies();
			
			m_DataListView.enableListView();
			
			if (studyNodes == null || studyNodes.size() == 0)
				return null;
            
            System.String[] P10s = this.GetP10s(studyNodes);

			logger.debug("Prepare for loading with p10 files completed.");
			return P10s;
		}
		
        /// <summary>
        /// Builds an XPath union of the series element names to include. For example, with only
        /// DisplaySRSeries on, the query is "Series | SR_Series". Each matching series is then
        /// looked up in seriesDbsNavMap, keyed by the XmlNode object itself.
        /// </summary>
        private java.util.List GetDbsNavigatorList(java.util.ArrayList studyNodes)
		{
			java.util.List P10List;
			
			if (studyNodes.size() == 0)
				return null;
			
			P10List = new java.util.ArrayList();

			//Retrieve the navigators for the series of interest.
			for (int i = 0; i < studyNodes.size(); i ++)
			{
                System.Xml.XmlNode study = (System.Xml.XmlNode)studyNodes.get(i);

				//Determine series based on series filters
                String queryStr = "Series";

                // Both presentation-state preferences add PR_Series, and the preferences are read
                // again for every study.
                if (Preference.getBoolean(Class.FromType(typeof(CStudyListForm)), "DisplayPresentationSeries", false) || Preference.getBoolean(Class.FromType(typeof(CStudyListForm)), "AutoLoadPresentationStates", false))
                    queryStr = queryStr + " | PR_Series";

                if (Preference.getBoolean(Class.FromType(typeof(CStudyListForm)), "DisplaySRSeries", false))
                    queryStr = queryStr + " | SR_Series";

                if (Preference.getBoolean(Class.FromType(typeof(CStudyListForm)), "DisplayKOSeries", false))
                    queryStr = queryStr + " | KO_Series";

                // A union query returns the matching children in document order.
                System.Xml.XmlNodeList seriesXMLNodes = study.SelectNodes(queryStr);
				for (int j = 0; j < seriesXMLNodes.Count; j ++)
				{
					System.Xml.XmlNode xmlNode = seriesXMLNodes.Item(j);

                    // Only load selected series
                    System.Xml.XmlNode clientAttribute = xmlNode.SelectSingleNode("ClientNode");
                    if (clientAttribute != null)
					{
						// Equals is ordinal, so only an exact "Y" selects the series; a series
						// with a ClientNode but no SELECTED attribute is skipped.
						if ((clientAttribute.Attributes.GetNamedItem("SELECTED") != null) && (clientAttribute.Attributes.GetNamedItem("SELECTED").Value.Equals("Y")))
						{
                            // A series missing from seriesDbsNavMap adds a null entry to the list.
                            lornevia.data.DataSourceNavigator dbsNavigator = (lornevia.data.DataSourceNavigator)seriesDbsNavMap.get(xmlNode);
							P10List.add(dbsNavigator);
						}
					}
					else
					{
                        //request was to load all series, not just the selected ones
                        lornevia.data.DataSourceNavigator dbsNavigator = (lornevia.data.DataSourceNavigator)seriesDbsNavMap.get(xmlNode);
						P10List.add(dbsNavigator);
					}
				}
			}
			return P10List;
		}

		//DICOM - note that the objects returned are DICOM specific files
		private System.String[] GetP10s(java.util.ArrayList studyNodes)
		{
			//P10s is an arraylist of P10 files retrieved from database
			java.util.ArrayList P10s;
			
			// An empty study list returns null rather than an empty array.
			if (studyNodes.size() == 0)
				return null;
			
			P10s = new java.util.ArrayList();

			//Retrieve the vol file names for the series of interest from the query result.
			for (int i = 0; i < studyNodes.size(); i++)
			{
                System.Xml.XmlNode study = (System.Xml.XmlNode)studyNodes.get(i);

				//Determine series based on series filters
                String queryStr = "Series";

                if (Preference.getBoolean(Class.FromType(typeof(CStudyListForm)), "DisplayPresentationSeries", false) || Preference.getBoolean(Class.FromType(typeof(CStudyListForm)), "AutoLoadPresentationStates", false))
                    queryStr = queryStr + " | PR_Series";

                if (Preference.getBoolean(Class.FromType(typeof(CStudyListForm)), "DisplaySRSeries", false))
                    queryStr = queryStr + " | SR_Series";

                if (Preference.getBoolean(Class.FromType(typeof(CStudyListForm)), "DisplayKOSeries", false))
                    queryStr = queryStr + " | KO_Series";

                System.Xml.XmlNodeList seriesXMLNodes = study.SelectNodes(queryStr);
				for (int j = 0; j < seriesXMLNodes.Count; j ++)
				{
                    System.Xml.XmlNode xmlNode = seriesXMLNodes.Item(j);

                    // Only load selected series
                    System.Xml.XmlNode clientAttribute = xmlNode.SelectSingleNode("ClientNode");
                    // The series UID is read before the selection check, so it is read for skipped
                    // series too.
                    String seriesUid = xmlNode.Attributes.GetNamedItem("T0020000E").Value;

                    // A series without a ClientNode (the series list shows it ticked) is loaded, as by the navigator loader.
                    if (clientAttribute == null || clientAttribute.Attributes.GetNamedItem("SELECTED") != null && clientAttribute.Attributes.GetNamedItem("SELECTED").Value.Equals("Y"))
                    {
                            // The volume ID comes only from the first Image child, and the path it
                            // gives is used for every file found for the series.
                            System.Xml.XmlNodeList images = xmlNode.SelectNodes("Image");
                            System.Xml.XmlNode imageAttribute = images.Item(0);
                            String volID = imageAttribute.Attributes.GetNamedItem("T00041130").Value;

                            // Goes through the cache, so consecutive series on the same volume do
                            // not query the schema again.
                            String volumePath = this.getP10VolumePath(volID);

                            // A series with an empty UID skips the query and adds no files.
                            if (seriesUid != null && seriesUid.Length > 0)
                            {
                                //SeriesInstanceUID
                                lornevia.data.model.StringAttribute stringAtttrDef_SeriesInstanceUID = new lornevia.data.model.StringAttribute(lornevia.core.ContextBroker.infospace().getAttributeDefinition(0x20000E));
                                stringAtttrDef_SeriesInstanceUID.set(0, seriesUid);

                                // The DbsNavigator casts hold on this path because a different
                                // navigator type always forces the navigator loader.
                                Schema.Table imageTable = ((lornevia.data.dbs.DbsNavigator)this.dsNavigator).getConnection().schema.table("Image");
                                //Query Image table with Series_Instance_UID
                                SelectCommand.Result comm = new SelectCommand(imageTable).select(stringAtttrDef_SeriesInstanceUID);
                            ((lornevia.data.dbs.DbsNavigator)this.dsNavigator).getConnection().wait(comm, 20000, false); // arg3 true=interuptable, timeout in millisecs
                                // Zero results are only logged; the loop below then has nothing to
                                // visit.
                                if (comm.size() == 0)
                                {
                                    this.logger.error("No images found with this seriesUid = " + seriesUid);
                                }

                                //Iterate through and grab file_id
                                for (java.util.Iterator iterator = (java.util.Iterator)comm.state(); iterator.hasNext(); )
                                {
                                    //Get the image files:
                                    lornevia.toolkit.database.Record imageTableResult;
                                    // Each image record gets a separate retrieve of its file ID,
                                    // waiting up to 20000 ms.
                                    imageTableResult = (lornevia.toolkit.database.Record)iterator.next();

                                    RetrieveCommand comm1 = new RetrieveCommand(imageTable);					
                                    comm1.add(FILE_ID_TAG);
                                    RetrieveCommand.Result futRes = comm1.retrieve(imageTableResult);

                                imageTableResult.connection.wait(futRes, 20000, false); // arg3 true=interuptable, timeout in millisecs
                                    // An image with no file ID is logged as a warning and left
                                    // out; the other images still load.
                                    if (futRes.values().size() == 0)
                                    {
                                        this.logger.warning("File id not found for an image with series uid = " + seriesUid);
                                    }
                                    else
                                    {
                                        //File id is the missing link between image model and series model. this is how we pull the file to add to a volume for a series.
                                        lornevia.data.model.StringAttribute attrDef_FileId_tag = (lornevia.data.model.StringAttribute)futRes.values().get(ContextBroker.infospace().getAttributeDefinition(FILE_ID_TAG));

                                        // A volume path V and file ID F give "V\F" on Windows. If
                                        // the volume path is unknown, it is "" and the result
                                        // starts with the separator.
                                        String fileId = volumePath + Path.DirectorySeparatorChar.ToString() + attrDef_FileId_tag.toDcmString();

                                        P10s.add(fileId);
                                    }
                                }
                            }
                    }
				}
			}

			// When studies were selected but no files were found, the method returns an empty
			// array rather than null, and LoadAllSelectedPatients' Length check treats that as
			// nothing to load.
			int totalSize = P10s.size();
		    System.String[] result;
		    result = new System.String[totalSize];

            result = (System.String[])P10s.toArray(result);

			return result;
		}
		
		private string getP10VolumePath(String volID)
        {
			// The cache holds only the last volume: the volume IDs A, A, B cause two schema
			// lookups.
			if (currentVolID == null || !(volID.Equals(currentVolID)))
			{
                DatabaseConnection con = ((lornevia.data.dbs.DbsNavigator)dsNavigator).getConnection();
				String tempPath = con.schema.getVolumePath(volID);
				// A null path from the schema is stored as "", so the cache never holds null for a
				// volume it has already looked up.
				volumePath = (tempPath == null) ? "" : tempPath;
				currentVolID = volID;
			}

            return volumePath;
		}
	}
	
}
