namespace lornevia.application.ui.studylistbrowser
{
	using lornevia.application.ui.studylistbrowser.filters;
	using lornevia.data;
	using lornevia.toolkit;
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Xml;
	
	public partial class CStudyListForm : System.Windows.Forms.UserControl
	{
		public class UserPreferences
		{
			public const string SplitterLocationY = "SplitterLocationY";
			public const string DataListViewHeight = "DataListViewHeight";
			public const string SeriesListCtrlHeight = "SeriesListCtrlHeight";
		}

		private void SearchMenu_Click(Object sender, System.EventArgs e)
		{
			SuspendLayout();
			if (!m_QuickSearchCtrl.Visible)
			{
				m_QuickSearchCtrl.Location = new Point(0, m_MainTb.Bottom);
				m_QuickSearchCtrl.Show();
				((System.Windows.Forms.MenuItem)sender).Checked = true;
			}
			else
			{
				m_QuickSearchCtrl.Hide();
				((System.Windows.Forms.MenuItem)sender).Checked = false;
			}
			ResumeLayout(true);
		}
		
		private void StatusBarMenu_Click(Object sender, System.EventArgs e)
		{
			bool toggle = true;
			m_StatusBar.Visible = m_StatusBarMenuItem.Checked ^ toggle;
			m_StatusBarMenuItem.Checked = m_StatusBarMenuItem.Checked ^ toggle;

			int i;
			Size s = m_Panel.Size;
			i = s.Height;
			if (m_StatusBar.Visible)
			{
				i -= m_StatusBar.Size.Height;
			}
			else
			{
				i += m_StatusBar.Size.Height;
			}
			m_Panel.Size = new Size(m_Panel.Size.Width, i);
		}

		private void SeriesList_Click(Object sender, System.EventArgs e)
		{
			bool toggle = true;
			m_SeriesListMenuItem.Checked = m_bSeriesListDisplayed ^ toggle;
			m_bSeriesListDisplayed ^= toggle;
			EnableSeriesPanel();
		}
		
		private void ExpandAllMenu_Click(Object sender, System.EventArgs e)
		{
			for (int i = 0; i < m_DataListView.get_Items().Count; i ++)
			{
				CListViewItem item = (CListViewItem) m_DataListView.get_Items()[i];
				if (item.HasPriors() && !item.getHasExpandedPriors())
				{
				}
			}
		}
		
		private void ExpandSelectedMenu_Click(Object sender, System.EventArgs e)
		{
            for (int i = 0; i < m_DataListView.get_SelectedItems().Count; i++)
			{
                System.Windows.Forms.ListViewItem item = m_DataListView.get_SelectedItems()[i];
				if (!((CListViewItem) item).getHasExpandedPriors())
				{
				}
			}
		}
		
		private void CollapseSelectedMenu_Click(Object sender, System.EventArgs e)
		{
			m_DataListView.BeginUpdate();
            for (int i = 0; i < m_DataListView.get_SelectedItems().Count; i++)
			{
                System.Windows.Forms.ListViewItem item = m_DataListView.get_SelectedItems()[i];
				if (((CListViewItem) item).getHasExpandedPriors()) {
				}
			}
			m_DataListView.EndUpdate();
		}
		
		private void CollapseAllMenu_Click(Object sender, System.EventArgs e)
		{
			m_DataListView.BeginUpdate();
			for (int i = 0; i < m_DataListView.get_Items().Count; i ++)
			{
				System.Windows.Forms.ListViewItem item = m_DataListView.get_Items()[i];
				if (((CListViewItem) item).getHasExpandedPriors())
				{
				}
			}
			m_DataListView.EndUpdate();
		}

		private void ToolsMenu_popup(Object sender, System.EventArgs e)
		{
			m_PriorsMenuItem.Visible = (Enable_ListViewItem_GetPriors()).booleanValue();
			m_PriorsMenuItem.Enabled = (m_DataListView.get_SelectedItems().Count > 0)?true:false;
			m_CustomizeFontMenuItem.Enabled = false;
			m_UserSettingsMenuItem.Enabled = false;
			m_CustomizeFontMenuItem.Visible = false;
			m_UserSettingsMenuItem.Visible = false;
		}

		private void FilterMenu_Popup(Object sender, System.EventArgs e)
		{
			if (m_FilterMenuItem.MenuItems.Count > 1)
			{
				while (!m_FilterMenuItem.MenuItems[0].Text.Equals("-"))
				{
					m_FilterMenuItem.MenuItems.RemoveAt(0);
				}
			}
			else
			{
				m_FilterMenuItem.MenuItems.Add(0, new System.Windows.Forms.MenuItem("-"));
			}
			int position = 0;
			IEnumerator i = m_FilterCollection.GetEnumerator();
			while (i.MoveNext())
			{
				Filter f = (Filter) i.Current;
				System.Windows.Forms.MenuItem filterMenuItem = new System.Windows.Forms.MenuItem(f.getUIName());
				filterMenuItem.Click += new System.EventHandler(FilterMainMenuItem_Click);
				m_FilterMenuItem.MenuItems.Add(position, filterMenuItem);
				position ++;
				if (appliedFilter == f)
				{
					filterMenuItem.Checked = true;
				}
			}
		}
		
		private void FilterMainMenuItem_Click(Object sender, System.EventArgs e)
		{		
			System.Windows.Forms.MenuItem m = (System.Windows.Forms.MenuItem) sender;
			FilterToolbarButton btn = m_FilterToolbarBtnCollection.GetButton(m.Text);
			m_FilterToolbarBtnCollection.Pushed(btn);
			if (btn != null)
			{
				UpdateFilterListText("");
			}
			else
			{
				UpdateFilterListText(m.Text);
			}
			m_FilterCollection.MarkAsSelected(m.Text);
			ApplySelectedFilter();
		}
		
		private void ManageFiltersMenuItem_Click(Object sender, System.EventArgs e)
		{		
			if (m_ManageFiltersForm == null)
			{
				m_ManageFiltersForm = new ManageFiltersForm(this, m_FilterCollection);
				m_ManageFiltersForm.Show();
			}
		}
		
		private void PriorsMenu_Click(Object sender, System.EventArgs e)
		{
			GetAllPriors();
		}

		private void GetAllPriors()
		{
		}

		private void CustomizeFontMenu_Click(Object sender, System.EventArgs e)
		{
		}
		
		private void UserSettingsMenu_Click(Object sender, System.EventArgs e)
		{
		}

		private void Help_Clicked(Object sender, System.EventArgs e)
		{
			String helpfile = lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "HelpFile", "data/config/lornevia.application.chm");
			helpfile = lornevia.application.core.utilities.Locator.getAbsolutePath(helpfile);
			java.io.File f = new java.io.File(helpfile);
			if (f.exists())
			{
				System.Windows.Forms.Help.ShowHelp(this, f.getAbsolutePath());
			}
			else
			{
				String s = getStringResource("HelpErrorMessage");
				String s1 = getStringResource("HelpErrorCaption");
				System.Windows.Forms.MessageBox.Show(null, s, s1, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}

		private void About_Clicked(Object sender, System.EventArgs e)
		{
			System.Windows.Forms.MenuItem m = (System.Windows.Forms.MenuItem) sender;
			System.Reflection.MethodInfo methodInfo = m_oController.GetType().GetMethod("MenuHit");
			if (methodInfo != null)
			{
				methodInfo.Invoke(m_oController, new Object[] {m.Text});
			}
		}

		private void ReturnToReviewPageMenuItem_Click(Object sender, System.EventArgs e)
		{
			System.Reflection.MethodInfo method = m_oController.GetType().GetMethod("returnToReviewPage");
			if (method != null)
			{
				method.Invoke(m_oController, null);
			}
		}
		
		private Color CalculateColor(Color front, Color back, int alpha)
		{
			Color frontColor = Color.FromArgb(255, front);
			Color backColor = Color.FromArgb(255, back);
			
			float fr = frontColor.R;
			float fg = frontColor.G;
			float fb = frontColor.B;
			
			float br = backColor.R;
			float bg = backColor.G;
			float bb = backColor.B;
		
			float nr = (fr * alpha / 255f) + (br * ((255 - alpha) / 255f));
			int ir = com.ms.vjsharp.util.Utilities.floatToInt(nr);
			float ng = (fg * alpha / 255f) + (bg * ((255 - alpha) / 255f));
			int ig = com.ms.vjsharp.util.Utilities.floatToInt(ng);
			float nb = (fb * alpha / 255f) + (bb * ((255 - alpha) / 255f));
			int ib = com.ms.vjsharp.util.Utilities.floatToInt(nb);
		
			return Color.FromArgb(255, ir, ig, ib);
		}

		public virtual void setMenuService(lornevia.c4.services.MainMenuService mainMenuService)
		{
			if ((mainMenuService) != this.mainMenuService)
			{
				bool mainMenuWasShown = nv;
				if ((this.mainMenuService) != null)
				{
					this.mainMenuService.removeListener(mainMenuServiceListener);
				}
				showMainMenu(false);
				this.mainMenuService = mainMenuService;
				if ((this.mainMenuService) != null)
				{
					this.mainMenuService.addListener(mainMenuServiceListener);
				}
				if (mainMenuWasShown)
				{
					showMainMenu(true);
				}
			}
		}
		
		public virtual lornevia.c4.services.MainMenuService getMenuService()
		{
			return mainMenuService;
		}
		
		public virtual bool isMainMenuShown()
		{
			return nv;
		}
		
		public virtual void showMainMenu(bool show)
		{
			if (nv != show)
			{
				nv = show;
				if ((mainMenuService) == null)
				{
					lornevia.application.ui.mainmenu.MainMenu mainMenu = null;
					if (lornevia.core.ContextBroker.isBound("@Application.MainMenu"))
					{
						mainMenu = (lornevia.application.ui.mainmenu.MainMenu) lornevia.core.ContextBroker.bindToObject("@Application.MainMenu");
					}
                    System.Windows.Forms.Form frame = (System.Windows.Forms.Form)TopLevelControl;
					if (frame != null)
					{
						if (show && frame.Menu != m_MainMenu)
						{
							m_MainMenuOld = frame.Menu;
							lornevia.application.interop.Win32.SetMenu(frame, m_MainMenu);
							if (mainMenu != null && (mainMenu.getModel()) != null)
							{
                                mainMenu.getModel().setAt(lornevia.application.ui.mainmenu.MainMenu.Model.visible, 0, 0);
							}
						}
						else if (!show && frame.Menu == m_MainMenu)
						{
							lornevia.application.interop.Win32.SetMenu(frame, m_MainMenuOld);
							m_MainMenuOld = null;
							if (mainMenu != null && (mainMenu.getModel()) != null)
							{
                                mainMenu.getModel().setAt(lornevia.application.ui.mainmenu.MainMenu.Model.visible, 0, 1);
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < mainMenuItems.Length; i += 2)
					{
						if (nv)
						{
							mainMenuService.addItem(mainMenuItems[i + 0]);
							mainMenuService.setItemProperty(mainMenuItems[i + 0], "text", mainMenuItems[i + 1]);
						}
						else
						{
							mainMenuService.removeItem(mainMenuItems[mainMenuItems.Length - 2 - i]);
						}
					}
				}
				updateLoadEnabled();
				updateDicomEnabled();
				updateDeleteEnabled();
				updateEditPatientEnabled();
				updateClearSelectionEnabled();
				updateSelectAllEnabled();
				updateSelectSamePatientEnabled();
			}
		}

		private void mainMenuServiceItemSelected(String item)
		{
			if (item.Equals("File.Load"))
			{
				loadMIClick("Load");
			}
			else if (item.Equals("File.DicomNodes"))
			{
				editDicomNodes();
			}
			else if (item.Equals("File.DicomMedia.ExportStudies"))
			{
				ExportStudiesMenu_Click(null, null);
			}
			else if (item.Equals("File.DicomMedia.ImportStudies"))
			{
				ImportStudiesMenu_Click(null, null);
			}
			else if (item.Equals("Edit.DeleteStudies"))
			{
				DeleteStudies(m_DataListView.get_SelectedItems());
			}
			else if (item.Equals("Edit.EditPatient"))
			{
				EditPatient(m_DataListView.get_SelectedItems()[0]);
			}
			else if (item.Equals("Edit.ClearSelection"))
			{
				m_DataListView.ClearSelection();
				m_DataListView.Update();
			}
			else if (item.Equals("Edit.SelectAll"))
			{
				m_DataListView.SelectAllItems();
			}
			else if (item.Equals("Edit.SelectSamePatient"))
			{
				m_DataListView.SelectSamePatient((XmlNode) m_DataListView.get_SelectedItems()[0].Tag);
			}
		}
		
		private void updateLoadEnabled()
		{
			if (mainMenuService != null)
			{
				mainMenuService.setItemProperty("File.Load", "useable", m_DataListView == null || m_DataListView.get_SelectedItems().Count <= 0?"false":"true");
			}
		}
		
		private void updateDicomEnabled()
		{
			if (mainMenuService != null)
			{
				mainMenuService.setItemProperty("File.DicomNodes", "useable", !(dsNavigator != null && dsNavigator is lornevia.data.dbs.DbsNavigator)?"false":"true");
				mainMenuService.setItemProperty("File.DicomMedia", "useable", !(dsNavigator != null && dsNavigator is lornevia.data.dbs.DbsNavigator)?"false":"true");
			}
		}
		
		private void updateDeleteEnabled()
		{
			if (mainMenuService != null)
			{
				mainMenuService.setItemProperty("Edit.DeleteStudies", "visible", !((Enable_ListViewItem_DeleteStudy())).booleanValue()?"false":"true");
				mainMenuService.setItemProperty("Edit.DeleteStudies", "useable", !(dsNavigator != null && dsNavigator is lornevia.data.dbs.DbsNavigator) || m_DataListView == null || m_DataListView.get_SelectedItems().Count <= 0?"false":"true");
			}
		}
		
		private void updateEditPatientEnabled()
		{
			if (mainMenuService != null)
			{
				mainMenuService.setItemProperty("Edit.EditPatient", "visible", !((Enable_ListViewItem_EditPatient())).booleanValue()?"false":"true");
				mainMenuService.setItemProperty("Edit.EditPatient", "useable", !(dsNavigator != null && dsNavigator is lornevia.data.dbs.DbsNavigator) || m_DataListView == null || m_DataListView.get_SelectedItems().Count != 1?"false":"true");
			}
		}
		
		private void updateClearSelectionEnabled()
		{
			if (mainMenuService != null)
			{
				mainMenuService.setItemProperty("Edit.ClearSelection", "useable", m_DataListView == null || m_DataListView.get_SelectedItems().Count <= 0?"false":"true");
			}
		}
		
		private void updateSelectAllEnabled()
		{
			if (mainMenuService != null)
			{
				mainMenuService.setItemProperty("Edit.SelectAll", "visible", !lornevia.util.Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "multiselect", true)?"false":"true");
			}
		}

		private void updateSelectSamePatientEnabled()
		{
			if (mainMenuService != null)
			{
				mainMenuService.setItemProperty("Edit.SelectSamePatient", "useable", m_DataListView == null || m_DataListView.get_SelectedItems().Count <= 0?"false":"true");
			}
		}

		private class AeExportHandler : lornevia.application.ui.dicomcontrols.DbsAeExporter.DcmResultHandler
		{
			private static lornevia.application.core.interfaces.Logger logger;

			private bool allsucceeded;

			private static lornevia.application.core.interfaces.Logger getLogger()
			{
				return lornevia.application.core.utilities.Log.getLogger(java.lang.Class.FromType(typeof(AeExportHandler)));
			}

			public virtual void waitResult(lornevia.util.AsyncResult res)
			{
				lornevia.util.Postable postmaster = (lornevia.util.Postable) lornevia.core.ContextBroker.bindToObject("#Postmaster");
				postmaster.wait(res, -1, false);
			}

			public virtual bool getAllSucceeded()
			{
				return allsucceeded;
			}

			public virtual bool validateOperation(lornevia.util.AsyncResult op)
			{
				bool valid = validate(op);
				allsucceeded = allsucceeded && valid;
				return valid;
			}

			private bool validate(lornevia.util.AsyncResult op)
			{
				// Check if operation has timed out
				if (!op.isCompleted())
				{
					getLogger().error("Operation has timed out");
					return false;
				}
				// Work out which operation failed (if one did)
				lornevia.data.dicom.DcmAsyncResult failedOp = null;
				if (op is lornevia.data.dicom.DcmOperationResult)
				{
					failedOp = ((lornevia.data.dicom.DcmOperationResult) op).getFailedResult();
				}
				else if (op is lornevia.data.dicom.DcmAsyncResult && !((lornevia.data.dicom.DcmAsyncResult) op).succeded())
				{
					failedOp = (lornevia.data.dicom.DcmAsyncResult) op;
				}
				// Log failure comments (if any)
				if (failedOp != null)
				{
					if (failedOp.state() is java.lang.Exception)
					{
						java.lang.Exception ex = (java.lang.Exception) failedOp.state();
						getLogger().error("Exception in " + failedOp + " - " + ex.getMessage());
					}
					else
					{
						getLogger().error("" + failedOp + " - " + failedOp.getErrorComment());
					}
					return false;
				}
				return true;
			}

			public virtual String getTransferError()
			{
				return "";
			}

			public AeExportHandler()
			{
				allsucceeded = true;
			}
		}

		private class AeExportProgressLogger : lornevia.application.ui.dicomcontrols.DbsAeExporter.ProgressLogger
		{
			private lornevia.data.DataSourceNavigator nav;

			private lornevia.data.model.DataSet resultDs;

			private String dest;

			private static lornevia.application.core.interfaces.Logger logger;

			private bool logError;

			private bool archiveError;

			private static lornevia.application.core.interfaces.Logger getLogger()
			{
				return lornevia.application.core.utilities.Log.getLogger(java.lang.Class.FromType(typeof(AeExportProgressLogger)));
			}

			public AeExportProgressLogger(lornevia.data.DataSourceNavigator dcmNav, String dest, bool logError)
			{
				nav = null;
				resultDs = null;
				this.dest = "";
				this.logError = true;
				archiveError = false;
				nav = dcmNav;
				this.dest = dest;
				this.logError = logError;
			}

			public virtual void completed(lornevia.util.AsyncResult result)
			{
				lornevia.data.dicom.DcmAsyncResult dcmResult = (lornevia.data.dicom.DcmAsyncResult) result;
				if (!dcmResult.succeded())
				{
					if (!archiveError)
					{
						if (logError)
						{
							String message = getStringResource("ArchiveFailMessage");
							message = String.Format(message, dest);
							System.Windows.Forms.MessageBox.Show(message);
							getLogger().error("Archive to " + dest + " failed: " + dcmResult.getErrorComment());
						}
						archiveError = true;
					}
				}
				else if (dcmResult is lornevia.data.dicom.DcmMoveCmd)
				{
					// Log HIPAA info
					lornevia.application.ui.utilities.HipaaUtilities.logHipaaExport(nav, dest);
				}
			}
		}

		public class QueryImageInfoRunnable : java.lang.Runnable
		{
			private CStudyListForm form;

			public virtual void run()
			{
				form.queryImageInfo();
			}

			public QueryImageInfoRunnable(CStudyListForm form)
			{
				this.form = form;
			}
		}

		public class ProcessResultsRunnable : java.lang.Runnable
		{
			private CStudyListForm form;

			public virtual void run()
			{
				form.processResults();
			}

			public ProcessResultsRunnable(CStudyListForm form)
			{
				this.form = form;
			}
		}

		public class DbUsageListener : DbUsageMonitor.Listener
		{
			private CStudyListForm form;

			public DbUsageListener(CStudyListForm form)
			{
				this.form = form;
			}

			/// <summary>Shows the new usage of the local database in the data source panel.</summary>
			public virtual void occurred(DbUsageMonitor.DbUsageEvent e)
			{
				String text = String.Format(getStringResource("DataSourceSize"), new Object[] { "LOCAL", e.getPercentUsage() });
				form.BeginInvoke(new SetDataSourcePanelText(form.doSetDataSourcePanelText), new Object[] { text });
			}
		}

		public class RetrieveResultListener : lornevia.util.AsyncResult.Listener
		{
			private CStudyListForm form;

			public virtual void completed(lornevia.util.AsyncResult r)
			{
				if (r is lornevia.toolkit.database.RetrieveCommand.Result)
				{
					lornevia.toolkit.database.RetrieveCommand.Result result = (lornevia.toolkit.database.RetrieveCommand.Result) r;
					form.queuedResults.add(result);
					if (!form.firstResultProcessed)
					{
						form.firstResultProcessed = true;
						form.processResults();
					}
				}
			}

			public RetrieveResultListener(CStudyListForm form)
			{
				this.form = form;
			}
		}

		public class MenuServiceListener : lornevia.c4.services.MainMenuService.Listener
		{
			private CStudyListForm form;

			public virtual lornevia.c4.AsyncResult itemSelected(lornevia.c4.services.MainMenuService service, String item)
			{
				form.mainMenuServiceItemSelected(item);
				return form.voidResult;
			}

			public MenuServiceListener(CStudyListForm form)
			{
				this.form = form;
			}
		}

		public class DbsResolver : lornevia.data.dbs.DbsNavigator.Resolver
		{
			private CStudyListForm form;

			public virtual void resolve(lornevia.data.DataCluster cluster, lornevia.data.model.DataNode node)
			{
				lornevia.application.data.CdmContext.getInstance().getResolver().resolve(cluster, node);
			}

			public DbsResolver(CStudyListForm form)
			{
				this.form = form;
			}
		}
	}
}
