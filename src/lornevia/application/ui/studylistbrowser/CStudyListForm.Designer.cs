using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Resources;


using lornevia.application.core;
using lornevia.application.interop;
using lornevia.application.services;

using lornevia.core;

namespace lornevia.application.ui.studylistbrowser
{
    /// <summary>
    /// This class defines the layout and behavior of the study list form.
    /// </summary>
    public partial class CStudyListForm : System.Windows.Forms.UserControl
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor directly!!!!
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CStudyListForm));
            this.m_MarkAsMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.m_Sep3 = new System.Windows.Forms.ToolBarButton();
            this.m_FilterContextMenu = new System.Windows.Forms.ContextMenu();
            this.m_ManageFilters = new System.Windows.Forms.ToolBarButton();
            this.m_DeleteMenuItem = new System.Windows.Forms.MenuItem();
            this.m_Separator = new System.Windows.Forms.MenuItem();
            this.m_ClearSelectionMenuItem = new System.Windows.Forms.MenuItem();
            this.m_MergePatientsMenuItem = new System.Windows.Forms.MenuItem();
            this.m_CollapseAll = new System.Windows.Forms.ToolBarButton();
            this.m_EditPatientMenuItem = new System.Windows.Forms.MenuItem();
            this.m_FilterList = new System.Windows.Forms.ToolBarButton();
            this.m_Load2DCMI = new System.Windows.Forms.MenuItem();
            this.m_Compare2DCMI = new System.Windows.Forms.MenuItem();
            this.m_SBQueryInProcessPanel = new System.Windows.Forms.StatusBarPanel();
            this.m_SBSelectedItemsPanel = new System.Windows.Forms.StatusBarPanel();
            this.m_SBInfoPanel = new System.Windows.Forms.StatusBarPanel();
            this.m_Interrupt = new System.Windows.Forms.ToolBarButton();
            this.m_ClearAll = new System.Windows.Forms.ToolBarButton();
            this.m_Sep4 = new System.Windows.Forms.ToolBarButton();
            this.m_SelectAll = new System.Windows.Forms.ToolBarButton();
            this.m_Sep1 = new System.Windows.Forms.ToolBarButton();
            this.m_Panel = new System.Windows.Forms.Panel();
            this.m_FakeImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_FilterMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ManageFiltersMenuItem = new System.Windows.Forms.MenuItem();
            this.m_HideCM = new System.Windows.Forms.MenuItem();
            this.m_CollapseAllMenuItem = new System.Windows.Forms.MenuItem();
            this.m_Separator3 = new System.Windows.Forms.MenuItem();
            this.m_HelpMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ContentsMenuItem = new System.Windows.Forms.MenuItem();
            this.m_SBDataSourcePanel = new System.Windows.Forms.StatusBarPanel();
            this.m_SBDisplayedItemsPanel = new System.Windows.Forms.StatusBarPanel();
            this.m_SBSTATItemsPanel = new System.Windows.Forms.StatusBarPanel();
            this.m_MainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.m_FileMenuItem = new System.Windows.Forms.MenuItem();
            this.m_LoadMenuItem = new System.Windows.Forms.MenuItem();
            this.m_LoadAllMenuItem = new System.Windows.Forms.MenuItem();
            this.m_LoadTaggedMenuItem = new System.Windows.Forms.MenuItem();
            this.m_OpenP10FilesMenuItem = new System.Windows.Forms.MenuItem();
            this.m_AddStudiesToWorkListMenuItem = new System.Windows.Forms.MenuItem();
            this.m_DataSourceMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.m_ArchiveMenuItem = new System.Windows.Forms.MenuItem();
            this.m_DicomNodesMenuItem = new System.Windows.Forms.MenuItem();
            this.m_AutoDeletionMenuItem = new System.Windows.Forms.MenuItem();
            this.m_TransferStudiesMenuItem = new System.Windows.Forms.MenuItem();
            this.m_DICOMMediaSubMenu = new System.Windows.Forms.MenuItem();
            this.m_ExportStudiesMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ImportStudiesMenuItem = new System.Windows.Forms.MenuItem();
            this.m_DeleteStudiesMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.m_ReturnToReviewPageMenuItem = new System.Windows.Forms.MenuItem();
            this.m_CloseMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ExitMenuItem = new System.Windows.Forms.MenuItem();
            this.m_EditMenuItem = new System.Windows.Forms.MenuItem();
            this.m_SelectAllMenuItem = new System.Windows.Forms.MenuItem();
            this.m_SelectSameMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ViewMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ToolbarMenuItem = new System.Windows.Forms.MenuItem();
            this.m_SearchMenuItem = new System.Windows.Forms.MenuItem();
            this.m_StatusBarMenuItem = new System.Windows.Forms.MenuItem();
            this.m_SeriesListMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ViewControlsSeparator = new System.Windows.Forms.MenuItem();
            this.m_ExpandAllMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ExpandSelectedMenuItem = new System.Windows.Forms.MenuItem();
            this.m_CollapseSelectedMenuItem = new System.Windows.Forms.MenuItem();
            this.m_ToolsMenuItem = new System.Windows.Forms.MenuItem();
            this.m_PriorsMenuItem = new System.Windows.Forms.MenuItem();
            this.m_CustomizeFontMenuItem = new System.Windows.Forms.MenuItem();
            this.m_UserSettingsMenuItem = new System.Windows.Forms.MenuItem();
            this.m_CollapseAllCM = new System.Windows.Forms.MenuItem();
            this.m_Separator2 = new System.Windows.Forms.MenuItem();
            this.m_GetAllPriorsCM = new System.Windows.Forms.MenuItem();
            this.m_StartQueryTimer = new System.Windows.Forms.Timer(this.components);
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_MainTb = new System.Windows.Forms.ToolBar();
            this.m_LoadBtn = new System.Windows.Forms.ToolBarButton();
            this.m_ArchiveBtn = new System.Windows.Forms.ToolBarButton();
            this.m_LoadContextMenu = new System.Windows.Forms.ContextMenu();
            this.m_GetAllPriors = new System.Windows.Forms.ToolBarButton();
            this.m_ExpandAll = new System.Windows.Forms.ToolBarButton();
            this.m_Sep5 = new System.Windows.Forms.ToolBarButton();
            this.m_ToolbarContextMenu = new System.Windows.Forms.ContextMenu();
            this.m_SelectAllCM = new System.Windows.Forms.MenuItem();
            this.m_ClearAllCM = new System.Windows.Forms.MenuItem();
            this.m_CustomFilterCM = new System.Windows.Forms.MenuItem();
            this.m_ManageFiltersCM = new System.Windows.Forms.MenuItem();
            this.m_Separator1 = new System.Windows.Forms.MenuItem();
            this.m_ExpandAllCM = new System.Windows.Forms.MenuItem();
            this.m_ListViewImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_P10FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            ((System.ComponentModel.ISupportInitialize)(this.m_SBQueryInProcessPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBSelectedItemsPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBInfoPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBDataSourcePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBDisplayedItemsPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBSTATItemsPanel)).BeginInit();

            this.SuspendLayout();
            // 
            // m_MarkAsMenuItem
            // 
            resources.ApplyResources(this.m_MarkAsMenuItem, "m_MarkAsMenuItem");
            this.m_MarkAsMenuItem.Index = 0;
            this.m_MarkAsMenuItem.Popup += new System.EventHandler(this.MarkAs_Popup);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // m_Sep3
            // 
            this.m_Sep3.Name = "m_Sep3";
            this.m_Sep3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // m_ManageFilters
            // 
            this.m_ManageFilters.Name = "m_ManageFilters";
            resources.ApplyResources(this.m_ManageFilters, "m_ManageFilters");
            // 
            // m_DeleteMenuItem
            // 
            resources.ApplyResources(this.m_DeleteMenuItem, "m_DeleteMenuItem");
            this.m_DeleteMenuItem.Index = 2;
            this.m_DeleteMenuItem.Click += new System.EventHandler(this.DeleteMenu_Click);
            // 
            // m_Separator
            // 
            this.m_Separator.Index = 5;
            resources.ApplyResources(this.m_Separator, "m_Separator");
            // 
            // m_ClearSelectionMenuItem
            // 
            resources.ApplyResources(this.m_ClearSelectionMenuItem, "m_ClearSelectionMenuItem");
            this.m_ClearSelectionMenuItem.Index = 6;
            this.m_ClearSelectionMenuItem.Click += new System.EventHandler(this.ClearSelectionMenu_Click);
            // 
            // m_MergePatientsMenuItem
            // 
            this.m_MergePatientsMenuItem.Index = 4;
            resources.ApplyResources(this.m_MergePatientsMenuItem, "m_MergePatientsMenuItem");
            this.m_MergePatientsMenuItem.Click += new System.EventHandler(this.MergePatientsMenu_Click);
            // 
            // m_CollapseAll
            // 
            this.m_CollapseAll.Name = "m_CollapseAll";
            resources.ApplyResources(this.m_CollapseAll, "m_CollapseAll");
            // 
            // m_EditPatientMenuItem
            // 
            resources.ApplyResources(this.m_EditPatientMenuItem, "m_EditPatientMenuItem");
            this.m_EditPatientMenuItem.Index = 3;
            this.m_EditPatientMenuItem.Click += new System.EventHandler(this.EditPatientMenu_Click);
            // 
            // m_FilterList
            // 
            this.m_FilterList.DropDownMenu = this.m_FilterContextMenu;
            this.m_FilterList.Name = "m_FilterList";
            this.m_FilterList.Pushed = true;
            this.m_FilterList.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // 
            // m_Load2DCMI
            // 
            this.m_Load2DCMI.Checked = true;
            this.m_Load2DCMI.Index = -1;
            resources.ApplyResources(this.m_Load2DCMI, "m_Load2DCMI");
            // 
            // m_Compare2DCMI
            // 
            this.m_Compare2DCMI.Index = -1;
            resources.ApplyResources(this.m_Compare2DCMI, "m_Compare2DCMI");
            // 
            // m_SBQueryInProcessPanel
            // 
            resources.ApplyResources(this.m_SBQueryInProcessPanel, "m_SBQueryInProcessPanel");
            this.m_SBQueryInProcessPanel.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            // 
            // m_SBSelectedItemsPanel
            // 
            resources.ApplyResources(this.m_SBSelectedItemsPanel, "m_SBSelectedItemsPanel");
            this.m_SBSelectedItemsPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.m_SBSelectedItemsPanel.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            // 
            // m_SBInfoPanel
            // 
            resources.ApplyResources(this.m_SBInfoPanel, "m_SBInfoPanel");
            this.m_SBInfoPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.m_SBInfoPanel.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            // 
            // m_Interrupt
            // 
            resources.ApplyResources(this.m_Interrupt, "m_Interrupt");
            this.m_Interrupt.Name = "m_Interrupt";
            // 
            // m_ClearAll
            // 
            resources.ApplyResources(this.m_ClearAll, "m_ClearAll");
            this.m_ClearAll.Name = "m_ClearAll";
            // 
            // m_Sep4
            // 
            this.m_Sep4.Name = "m_Sep4";
            this.m_Sep4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // m_SelectAll
            // 
            this.m_SelectAll.Name = "m_SelectAll";
            resources.ApplyResources(this.m_SelectAll, "m_SelectAll");
            // 
            // m_Sep1
            // 
            this.m_Sep1.Name = "m_Sep1";
            this.m_Sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // m_Panel
            // 
            this.m_Panel.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_Panel, "m_Panel");
            this.m_Panel.Name = "m_Panel";
            // 
            // m_FakeImageList
            // 
            this.m_FakeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.m_FakeImageList, "m_FakeImageList");
            this.m_FakeImageList.TransparentColor = System.Drawing.SystemColors.Control;
            // 
            // m_FilterMenuItem
            // 
            this.m_FilterMenuItem.Index = 0;
            resources.ApplyResources(this.m_FilterMenuItem, "m_FilterMenuItem");
            this.m_FilterMenuItem.Popup += new System.EventHandler(this.FilterMenu_Popup);
            // 
            // m_ManageFiltersMenuItem
            // 
            this.m_ManageFiltersMenuItem.Index = 0;
            resources.ApplyResources(this.m_ManageFiltersMenuItem, "m_ManageFiltersMenuItem");
            this.m_ManageFiltersMenuItem.Click += new System.EventHandler(this.ManageFiltersMenuItem_Click);
            // 
            // m_AutoDeletionMenuItem 
            // 
            this.m_AutoDeletionMenuItem.Index = 0;
            resources.ApplyResources(this.m_AutoDeletionMenuItem, "m_AutoDeletionMenuItem");
            this.m_AutoDeletionMenuItem.Click += new System.EventHandler(this.m_AutoDeletionMenuItem_Click);
            // 
            // m_HideCM
            // 
            this.m_HideCM.Index = 10;
            resources.ApplyResources(this.m_HideCM, "m_HideCM");
            // 
            // m_CollapseAllMenuItem
            // 
            this.m_CollapseAllMenuItem.Index = 7;
            resources.ApplyResources(this.m_CollapseAllMenuItem, "m_CollapseAllMenuItem");
            this.m_CollapseAllMenuItem.Click += new System.EventHandler(this.CollapseAllMenu_Click);
            // 
            // m_Separator3
            // 
            this.m_Separator3.Index = 9;
            resources.ApplyResources(this.m_Separator3, "m_Separator3");
            // 
            // m_HelpMenuItem
            // 
            this.m_HelpMenuItem.Index = 4;
            resources.ApplyResources(this.m_HelpMenuItem, "m_HelpMenuItem");
            // 
            // m_ContentsMenuItem
            // 
            this.m_ContentsMenuItem.Index = 0;
            resources.ApplyResources(this.m_ContentsMenuItem, "m_ContentsMenuItem");
            this.m_ContentsMenuItem.Click += new System.EventHandler(this.Help_Clicked);
            // 
            // m_SBDataSourcePanel
            // 
            this.m_SBDataSourcePanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            resources.ApplyResources(this.m_SBDataSourcePanel, "m_SBDataSourcePanel");
            this.m_SBDataSourcePanel.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            // 
            // m_SBDisplayedItemsPanel
            // 
            resources.ApplyResources(this.m_SBDisplayedItemsPanel, "m_SBDisplayedItemsPanel");
            this.m_SBDisplayedItemsPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.m_SBDisplayedItemsPanel.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            // 
            // m_SBSTATItemsPanel
            // 
            resources.ApplyResources(this.m_SBSTATItemsPanel, "m_SBSTATItemsPanel");
            this.m_SBSTATItemsPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.m_SBSTATItemsPanel.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            // 
            // m_FileMenuItem
            // 
            this.m_FileMenuItem.Index = 0;
            resources.ApplyResources(this.m_FileMenuItem, "m_FileMenuItem");
            this.m_FileMenuItem.Popup += new System.EventHandler(this.FileMenu_Popup);
            // 
            // m_LoadMenuItem
            // 
            resources.ApplyResources(this.m_LoadMenuItem, "m_LoadMenuItem");
            this.m_LoadMenuItem.Index = 0;
            // 
            // m_LoadAllMenuItem
            // 
            this.m_LoadAllMenuItem.Index = 1;
            resources.ApplyResources(this.m_LoadAllMenuItem, "m_LoadAllMenuItem");
            this.m_LoadAllMenuItem.Click += new System.EventHandler(this.m_LoadAllMenuItem_Click);
            // 
            // m_LoadTaggedMenuItem
            // 
            this.m_LoadTaggedMenuItem.Index = 2;
            resources.ApplyResources(this.m_LoadTaggedMenuItem, "m_LoadTaggedMenuItem");
            // 
            // m_OpenP10FilesMenuItem
            // 
            this.m_OpenP10FilesMenuItem.Index = 3;
            resources.ApplyResources(this.m_OpenP10FilesMenuItem, "m_OpenP10FilesMenuItem");
            this.m_OpenP10FilesMenuItem.Click += new System.EventHandler(this.m_OpenP10FilesMenuItem_Click);
            // 
            // m_AddStudiesToWorkListMenuItem
            // 
            resources.ApplyResources(this.m_AddStudiesToWorkListMenuItem, "m_AddStudiesToWorkListMenuItem");
            this.m_AddStudiesToWorkListMenuItem.Index = 4;
            // 
            // m_DataSourceMenuItem
            // 
            this.m_DataSourceMenuItem.Index = 5;
            resources.ApplyResources(this.m_DataSourceMenuItem, "m_DataSourceMenuItem");
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 6;
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // m_ArchiveMenuItem
            // 
            this.m_ArchiveMenuItem.Index = 7;
            resources.ApplyResources(this.m_ArchiveMenuItem, "m_ArchiveMenuItem");
            this.m_ArchiveMenuItem.Click += new System.EventHandler(this.ArchiveToMenu_Click);
            // 
            // m_DicomNodesMenuItem
            // 
            this.m_DicomNodesMenuItem.Index = 8;
            resources.ApplyResources(this.m_DicomNodesMenuItem, "m_DicomNodesMenuItem");
            this.m_DicomNodesMenuItem.Click += new System.EventHandler(this.m_DicomNodesMenuItem_Click);
            // 
            // m_TransferStudiesMenuItem
            // 
            this.m_TransferStudiesMenuItem.Index = 9;
            resources.ApplyResources(this.m_TransferStudiesMenuItem, "m_TransferStudiesMenuItem");
            this.m_TransferStudiesMenuItem.Click += new System.EventHandler(this.TransferStudiesMenu_Click);
            // 
            // m_DICOMMediaSubMenu
            // 
            this.m_DICOMMediaSubMenu.Index = 10;
            resources.ApplyResources(this.m_DICOMMediaSubMenu, "m_DICOMMediaSubMenu");
            this.m_DICOMMediaSubMenu.Popup += new System.EventHandler(this.DICOMMediaSubMenu_Popup);
            // 
            // m_ExportStudiesMenuItem
            // 
            resources.ApplyResources(this.m_ExportStudiesMenuItem, "m_ExportStudiesMenuItem");
            this.m_ExportStudiesMenuItem.Index = 0;
            this.m_ExportStudiesMenuItem.Click += new System.EventHandler(this.ExportStudiesMenu_Click);
            // 
            // m_ImportStudiesMenuItem
            // 
            this.m_ImportStudiesMenuItem.Index = 1;
            resources.ApplyResources(this.m_ImportStudiesMenuItem, "m_ImportStudiesMenuItem");
            this.m_ImportStudiesMenuItem.Click += new System.EventHandler(this.ImportStudiesMenu_Click);
            // 
            // m_DeleteStudiesMenuItem
            // 
            this.m_DeleteStudiesMenuItem.Index = 2;
            resources.ApplyResources(this.m_DeleteStudiesMenuItem, "m_DeleteStudiesMenuItem");
            this.m_DeleteStudiesMenuItem.Click += new System.EventHandler(this.DeleteStudiesMenu_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 11;
            resources.ApplyResources(this.menuItem6, "menuItem6");
            // 
            // m_ReturnToReviewPageMenuItem
            // 
            resources.ApplyResources(this.m_ReturnToReviewPageMenuItem, "m_ReturnToReviewPageMenuItem");
            this.m_ReturnToReviewPageMenuItem.Index = 12;
            this.m_ReturnToReviewPageMenuItem.Click += new System.EventHandler(this.ReturnToReviewPageMenuItem_Click);
            // 
            // m_CloseMenuItem
            // 
            this.m_CloseMenuItem.Index = 13;
            resources.ApplyResources(this.m_CloseMenuItem, "m_CloseMenuItem");
            this.m_CloseMenuItem.Click += new System.EventHandler(this.CloseMenuItem_Click);
            // 
            // m_ExitMenuItem
            // 
            this.m_ExitMenuItem.Index = 14;
            resources.ApplyResources(this.m_ExitMenuItem, "m_ExitMenuItem");
            this.m_ExitMenuItem.Click += new System.EventHandler(this.CloseMenuItem_Click);
            // 
            // m_EditMenuItem
            // 
            this.m_EditMenuItem.Index = 1;
            resources.ApplyResources(this.m_EditMenuItem, "m_EditMenuItem");
            this.m_EditMenuItem.Popup += new System.EventHandler(this.EditMenu_Popup);
            // 
            // m_SelectAllMenuItem
            // 
            this.m_SelectAllMenuItem.Index = 7;
            resources.ApplyResources(this.m_SelectAllMenuItem, "m_SelectAllMenuItem");
            this.m_SelectAllMenuItem.Click += new System.EventHandler(this.SelectAllMenu_Click);
            // 
            // m_SelectSameMenuItem
            // 
            resources.ApplyResources(this.m_SelectSameMenuItem, "m_SelectSameMenuItem");
            this.m_SelectSameMenuItem.Index = 8;
            this.m_SelectSameMenuItem.Click += new System.EventHandler(this.SelectSamePatientMenu_Click);
            // 
            // m_ViewMenuItem
            // 
            this.m_ViewMenuItem.Index = 2;
            resources.ApplyResources(this.m_ViewMenuItem, "m_ViewMenuItem");
            this.m_ViewMenuItem.Popup += new System.EventHandler(this.ViewMenu_Popup);
            // 
            // m_ToolbarMenuItem
            // 
            this.m_ToolbarMenuItem.Checked = true;
            this.m_ToolbarMenuItem.Index = 0;
            resources.ApplyResources(this.m_ToolbarMenuItem, "m_ToolbarMenuItem");
            this.m_ToolbarMenuItem.Click += new System.EventHandler(this.ToolbarMenu_Click);
            // 
            // m_SearchMenuItem
            // 
            this.m_SearchMenuItem.Index = 1;
            resources.ApplyResources(this.m_SearchMenuItem, "m_SearchMenuItem");
            this.m_SearchMenuItem.Click += new System.EventHandler(this.SearchMenu_Click);
            // 
            // m_StatusBarMenuItem
            // 
            this.m_StatusBarMenuItem.Checked = true;
            this.m_StatusBarMenuItem.Index = 2;
            resources.ApplyResources(this.m_StatusBarMenuItem, "m_StatusBarMenuItem");
            this.m_StatusBarMenuItem.Click += new System.EventHandler(this.StatusBarMenu_Click);
            // 
            // m_SeriesListMenuItem
            // 
            this.m_SeriesListMenuItem.Index = 3;
            resources.ApplyResources(this.m_SeriesListMenuItem, "m_SeriesListMenuItem");
            this.m_SeriesListMenuItem.Click += new System.EventHandler(this.SeriesList_Click);
            // 
            // m_ViewControlsSeparator
            // 
            this.m_ViewControlsSeparator.Index = 4;
            resources.ApplyResources(this.m_ViewControlsSeparator, "m_ViewControlsSeparator");
            // 
            // m_ExpandAllMenuItem
            // 
            this.m_ExpandAllMenuItem.Index = 5;
            resources.ApplyResources(this.m_ExpandAllMenuItem, "m_ExpandAllMenuItem");
            this.m_ExpandAllMenuItem.Click += new System.EventHandler(this.ExpandAllMenu_Click);
            // 
            // m_ExpandSelectedMenuItem
            // 
            resources.ApplyResources(this.m_ExpandSelectedMenuItem, "m_ExpandSelectedMenuItem");
            this.m_ExpandSelectedMenuItem.Index = 6;
            this.m_ExpandSelectedMenuItem.Click += new System.EventHandler(this.ExpandSelectedMenu_Click);
            // 
            // m_CollapseSelectedMenuItem
            // 
            resources.ApplyResources(this.m_CollapseSelectedMenuItem, "m_CollapseSelectedMenuItem");
            this.m_CollapseSelectedMenuItem.Index = 8;
            this.m_CollapseSelectedMenuItem.Click += new System.EventHandler(this.CollapseSelectedMenu_Click);
            // 
            // m_ToolsMenuItem
            // 
            this.m_ToolsMenuItem.Index = 3;
            resources.ApplyResources(this.m_ToolsMenuItem, "m_ToolsMenuItem");
            this.m_ToolsMenuItem.Popup += new System.EventHandler(this.ToolsMenu_popup);
            // 
            // m_PriorsMenuItem
            // 
            resources.ApplyResources(this.m_PriorsMenuItem, "m_PriorsMenuItem");
            this.m_PriorsMenuItem.Index = 1;
            this.m_PriorsMenuItem.Click += new System.EventHandler(this.PriorsMenu_Click);
            // 
            // m_CustomizeFontMenuItem
            // 
            this.m_CustomizeFontMenuItem.Index = 2;
            resources.ApplyResources(this.m_CustomizeFontMenuItem, "m_CustomizeFontMenuItem");
            this.m_CustomizeFontMenuItem.Click += new System.EventHandler(this.CustomizeFontMenu_Click);
            // 
            // m_UserSettingsMenuItem
            // 
            this.m_UserSettingsMenuItem.Index = 3;
            resources.ApplyResources(this.m_UserSettingsMenuItem, "m_UserSettingsMenuItem");
            this.m_UserSettingsMenuItem.Click += new System.EventHandler(this.UserSettingsMenu_Click);
            // 
            // m_CollapseAllCM
            // 
            this.m_CollapseAllCM.Index = 8;
            resources.ApplyResources(this.m_CollapseAllCM, "m_CollapseAllCM");
            // 
            // m_Separator2
            // 
            this.m_Separator2.Index = 2;
            resources.ApplyResources(this.m_Separator2, "m_Separator2");
            // 
            // m_GetAllPriorsCM
            // 
            this.m_GetAllPriorsCM.Index = 6;
            resources.ApplyResources(this.m_GetAllPriorsCM, "m_GetAllPriorsCM");
            // 
            // m_StartQueryTimer
            // 
            this.m_StartQueryTimer.Interval = 200;
            this.m_StartQueryTimer.Tick += new System.EventHandler(this.StartQueryTimer_Tick);
            // 
            // m_MainTb
            // 
            resources.ApplyResources(this.m_MainTb, "m_MainTb");
            this.m_MainTb.ImageList = this.m_FakeImageList;
            this.m_MainTb.Name = "m_MainTb";
            this.m_MainTb.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.MainTb_ButtonClick);
            // 
            // m_LoadBtn
            // 
            this.m_LoadBtn.DropDownMenu = this.m_LoadContextMenu;
            resources.ApplyResources(this.m_LoadBtn, "m_LoadBtn");
            // 
            // m_ArchiveBtn
            // 
            this.m_ArchiveBtn.Name = "m_ArchiveBtn";
            resources.ApplyResources(this.m_ArchiveBtn, "m_ArchiveBtn");
            // 
            // m_GetAllPriors
            // 
            resources.ApplyResources(this.m_GetAllPriors, "m_GetAllPriors");
            // 
            // m_ExpandAll
            // 
            resources.ApplyResources(this.m_ExpandAll, "m_ExpandAll");
            // 
            // m_Sep5
            // 
            resources.ApplyResources(this.m_Sep5, "m_Sep5");
            // 
            // m_SelectAllCM
            // 
            this.m_SelectAllCM.Index = 0;
            resources.ApplyResources(this.m_SelectAllCM, "m_SelectAllCM");
            // 
            // m_ClearAllCM
            // 
            this.m_ClearAllCM.Index = 1;
            resources.ApplyResources(this.m_ClearAllCM, "m_ClearAllCM");
            // 
            // m_CustomFilterCM
            // 
            this.m_CustomFilterCM.Index = 3;
            resources.ApplyResources(this.m_CustomFilterCM, "m_CustomFilterCM");
            // 
            // m_ManageFiltersCM
            // 
            this.m_ManageFiltersCM.Index = 4;
            resources.ApplyResources(this.m_ManageFiltersCM, "m_ManageFiltersCM");
            // 
            // m_Separator1
            // 
            this.m_Separator1.Index = 5;
            resources.ApplyResources(this.m_Separator1, "m_Separator1");
            // 
            // m_ExpandAllCM
            // 
            this.m_ExpandAllCM.Index = 7;
            resources.ApplyResources(this.m_ExpandAllCM, "m_ExpandAllCM");
            // 
            // m_ListViewImageList
            // 
            this.m_ListViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_ListViewImageList.ImageStream")));
            this.m_ListViewImageList.TransparentColor = System.Drawing.SystemColors.Highlight;
            this.m_ListViewImageList.Images.SetKeyName(0, "");
            this.m_ListViewImageList.Images.SetKeyName(1, "");
            this.m_ListViewImageList.Images.SetKeyName(2, "");
            this.m_ListViewImageList.Images.SetKeyName(3, "");
            this.m_ListViewImageList.Images.SetKeyName(4, "");
            this.m_ListViewImageList.Images.SetKeyName(5, "");
            this.m_ListViewImageList.Images.SetKeyName(6, "");
            // 
            // CStudyListForm
            // 
            this.Controls.Add(this.m_Panel);
            this.Controls.Add(this.m_MainTb);
            resources.ApplyResources(this, "$this");
            this.Name = "CStudyListForm";

            ((System.ComponentModel.ISupportInitialize)(this.m_SBQueryInProcessPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBSelectedItemsPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBInfoPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBDataSourcePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBDisplayedItemsPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SBSTATItemsPanel)).EndInit();

            this.ResumeLayout(false);
            this.PerformLayout();
        }


        #endregion  Windows Form Designer generated code

        #region Initializing Menu and ToolBar
        private void initializeMenuAndToolbar()
        {
            // insert toolbar buttons
            ToolBarButton[] arr = initializeToolBarButtons();
            m_MainTb.Buttons.AddRange(arr);

            //Create the Menu structure for the main window
            MenuItem[] menuItems = this.initializeMenuItems();
            m_MainMenu.MenuItems.AddRange(menuItems);

            menuItems = initializeToolbarContextMenuItems();
            m_ToolbarContextMenu.MenuItems.AddRange(menuItems);
        }

        private ToolBarButton[] initializeToolBarButtons()
        {
            m_LoadBtn.Text = getStringResource("Load");
            m_LoadBtn.Tag = getStringResource("LoadTag");

            m_ArchiveBtn.Text = getStringResource("Archive");
            m_ArchiveBtn.Tag = getStringResource("ArchiveTag");

            m_Interrupt.Text = getStringResource("Interrupt");
            m_Interrupt.Tag = getStringResource("InterruptTag");

            m_SelectAll.Text = getStringResource("SelectAll");
            m_SelectAll.Tag = getStringResource("SelectAllTag");

            m_ClearAll.Text = getStringResource("ClearSelection");
            m_ClearAll.Tag = getStringResource("ClearSelectionTag");

            m_FilterList.Text = getStringResource("FilterList");
            m_FilterList.Tag = getStringResource("FilterListTag");

            m_ManageFilters.Text = getStringResource("ManageFilters");
            m_ManageFilters.Tag = getStringResource("ManageFiltersTag");

            m_GetAllPriors.Text = getStringResource("GetAllPriors");
            m_GetAllPriors.Tag = getStringResource("GetAllPriorsTag");

            m_ExpandAll.Text = getStringResource("ExpandAll");
            m_ExpandAll.Tag = getStringResource("ExpandAllTag");

            m_CollapseAll.Text = getStringResource("CollapseAll");
            m_CollapseAll.Tag = getStringResource("CollapseAllTag");


            ToolBarButton[] buttons = new ToolBarButton[]
            {
                m_LoadBtn, m_ArchiveBtn, m_Interrupt, m_Sep1, m_SelectAll, m_ClearAll, m_Sep4, 
                m_FilterList, m_ManageFilters, m_Sep3, m_GetAllPriors, m_ExpandAll, m_CollapseAll, 
                m_Sep5
            };

            return buttons;
        }
        /// <summary>
        /// Sets the menu items texts and accesskeys onstartup
        /// </summary>
        private MenuItem[] initializeMenuItems()
        {
            m_FileMenuItem.Text = getStringResource("FileMenuItemText");
            MenuItem[] menuItemsArr = initializeFileMenuItems();
            m_FileMenuItem.MenuItems.AddRange(menuItemsArr);

            m_EditMenuItem.Text = getStringResource("EditMenuItemText");
            menuItemsArr = initializeEditMenuItems();
            m_EditMenuItem.MenuItems.AddRange(menuItemsArr);

            m_ViewMenuItem.Text = getStringResource("ViewMenuItemText");
            menuItemsArr = initializeViewMenuItems();
            m_ViewMenuItem.MenuItems.AddRange(menuItemsArr);

            m_ToolsMenuItem.Text = getStringResource("ToolsMenuItemText");
            menuItemsArr = initializeToolsMenuItems();
            m_ToolsMenuItem.MenuItems.AddRange(menuItemsArr);

            m_HelpMenuItem.Text = getStringResource("HelpMenuItemText");
            menuItemsArr = initializeHelpMenuItems();
            m_HelpMenuItem.MenuItems.AddRange(menuItemsArr);

            MenuItem[] menuItems = new MenuItem[]
            {
                this.m_FileMenuItem, this.m_EditMenuItem, this.m_ViewMenuItem, this.m_ToolsMenuItem, 
                this.m_HelpMenuItem,
            };   
            return menuItems;
        }
        #endregion

    }
}
