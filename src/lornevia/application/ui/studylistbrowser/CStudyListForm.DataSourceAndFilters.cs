/*
 * Builds the study list's XML notifications for the controller, loads the column setup for the
 * local data source, keeps the filter menu and toolbar in step with the filter collection, and
 * rebuilds the displayed list for a filter. LoadDataSource reads StudyListConfig.xml, prepares the
 * quick search and list view, then shows the state of appliedFilter on the toolbar and the filter
 * list text. ApplyFilter and ApplySelectedFilter set appliedFilter and call filterStudyList.
 * filterStudyList redraws the list from studyNodeList through OnDataAvailable and
 * ChangeSeriesImageCount, and keeps the user's selection. appliedFilter, m_FilterCollection and
 * m_FilterToolbarBtnCollection are shared by all the filter methods.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using java.lang;
using java.util;
using System.Xml;
using com.ms.vjsharp.lang;
using lornevia.application.ui.studylistbrowser.filters;
using lornevia.core;
using lornevia.data.dbs;
using lornevia.data.dicom;
using lornevia.toolkit;
using lornevia.toolkit.database;
using static lornevia.toolkit.database.Schema;
using Console = System.Console;
namespace lornevia.application.ui.studylistbrowser {
    public partial class CStudyListForm : UserControl {

        /// <summary>
        /// Fills the CONTEXT format with five values, wraps the result in a NOTIFY element with the
        /// new-images message, and passes that string to the controller's public newDataArrived
        /// method, found by reflection.
        /// </summary>
        private void newImagesArrived(String patientName, String patientID, String studyUID, String studyDescription, String seriesUID) {
            // Only the free-text fields go through formatXmlString; the two UIDs are inserted as
            // they are.
            String data = String.Format(this.CONTEXT, new Object[] { formatXmlString(patientName), formatXmlString(patientID), studyUID, formatXmlString(studyDescription), seriesUID });
            String result = String.Format("<NOTIFY><MESSAGE>WM_NEW_IMAGES_RECEIVED</MESSAGE>{0}</NOTIFY>", new Object[] { data });
            System.Type @class = this.m_oController.GetType();
            System.Reflection.MethodInfo method = @class.GetMethod("newDataArrived");
            // When the controller type has no public newDataArrived method, the notification is
            // dropped without any error.
            if (method != null) {
                System.Reflection.MethodInfo getFamilyCode = method;
                Object stringLocalBasicFacilitiesMapping = this.m_oController;
                Object[] args = new Object[] { result };
                getFamilyCode.Invoke(stringLocalBasicFacilitiesMapping, args);
            }
        }

        private void newStudyArrived(String patientName, String patientID, String studyUID, String studyDescription) {
            // A new study has no series yet, so the fifth CONTEXT placeholder gets an empty
            // string.
            String data = String.Format(this.CONTEXT, new Object[] { formatXmlString(patientName), formatXmlString(patientID), studyUID, formatXmlString(studyDescription), "" });
            String result = String.Format("<NOTIFY><MESSAGE>WM_NEW_STUDY_RECEIVED</MESSAGE>{0}</NOTIFY>", new Object[] { data });
            System.Reflection.MethodInfo method = this.m_oController.GetType().GetMethod("newDataArrived");
            if (method != null) {
                method.Invoke(this.m_oController, new Object[] { result });
            }
        }

        public virtual void LoadDataSource(String strDataSourceName, bool bSaveCurrent) {
            // String.Compare is case-sensitive, so "local" or any other name returns here and
            // changes nothing.
            if (String.Compare(strDataSourceName, "LOCAL") != 0)
                return;

            String statusBarMessage = getStringResource("DataSourceSize");
            // The resource string is a format string that takes the upper-cased source name and
            // the current database usage.
            Object[] arrayOfDataSource = { strDataSourceName.ToUpper(), Integer.toString(dbUsageMonitor.getDbUsage()) };
            String dataSourceSize = String.Format(statusBarMessage, arrayOfDataSource);
            m_SBDataSourcePanel.Text = dataSourceSize;

            String filepath = ConfigUtil.GetFile("StudyListConfig.xml");
            var file = new java.io.File(filepath);
            // The status bar has already been updated at this point, but the quick search, list
            // view and filter display stay as they were.
            if (!file.exists()) {
                logger.error("Could not find StudyListConfig.xml");
                return;
            }
            // Column settings come from the DataSource entry whose Type is "Talvetro DbS" in
            // StudyListConfig.xml.
            String xPath = "StudyList/DataSource[@Type=\"Talvetro DbS\"]";

            XmlDocument tableConfig = new XmlDocument();
            tableConfig.Load(filepath);

            XmlNode table = tableConfig.SelectSingleNode(xPath);
            // This path is relative to the selected DataSource node and picks only the columns
            // flagged ExtraFieldToSearchOn="Y".
            xPath = "Columns/Column[@ExtraFieldToSearchOn=\"Y\"]";


            XmlNodeList columns = table.SelectNodes(xPath);
            m_QuickSearchCtrl.AddExtraFieldsForSearch(columns);
            m_QuickSearchCtrl.Clear();

            // The list view gets the whole DataSource node, so its column definitions come from
            // the same config entry as the quick search fields.
            m_DataListView.Init(table, this);
            // Shows appliedFilter again after the reload. A toolbar filter gets its button pushed
            // and an empty filter list text. A menu filter shows its name, and all toolbar buttons
            // are released. With no filter, both are cleared.
            if (appliedFilter != null) {
                m_FilterCollection.MarkAsSelected(appliedFilter);
                if (appliedFilter.isOnToolbar() && m_FilterToolbarBtnCollection != null) {
                    FilterToolbarButton btn = m_FilterToolbarBtnCollection.GetButton(appliedFilter.getUIName());
                    m_FilterToolbarBtnCollection.Pushed(btn);
                    this.UpdateFilterListText("");
                }
                else {
                    this.UpdateFilterListText(appliedFilter.getUIName());
                    m_FilterToolbarBtnCollection.Pushed(null);
                }
            }
            else {
                this.UpdateFilterListText("");
                m_FilterToolbarBtnCollection.Pushed(null);
            }
        }

        /// <summary> Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Managed components are released only on an explicit dispose; the base class is
            // called in both cases.
            if (disposing) {
                if (components != null) {
                        components.Dispose();
                    }
            }
            base.Dispose(disposing);
        }

        protected override void OnNotifyMessage(System.Windows.Forms.Message msg) {
            // When selection items finish, the series list is shown before the base handler runs.
            if (msg.Msg == WM_SELECTION_ITEMS_FINISHED) DisplaySeriesList();

            base.OnNotifyMessage(msg);
        }

        private void StartQueryTimer_Tick(Object sender, System.EventArgs e) {
            // Stopping the timer on its first tick makes it one-shot, so each start gives exactly
            // one RequestData call.
            m_StartQueryTimer.Stop();
            RequestData();
        }

        private void scheduleQuery() {
            // A positive delay posts the runnable with that delay; zero or a negative delay posts
            // it with no delay.
            if (delay > 0) {
                postmaster.post(runnable, delay);
            } else {
                postmaster.post(runnable);
            }
        }

        private Table getDataTable(String modality) {
            // Any navigator other than DbsNavigator has no schema here, so the caller gets null.
            if (!(dsNavigator is DbsNavigator)) {
                return null;
            }
            String tableToFind = "Image";
            // Case-sensitive match: SR, KO and RTSTRUCT map to StructReport and PR maps to Gspss.
            // Anything else, such as "CT" or lower-case "sr", maps to Image.
            if (StringImpl.equals(modality, "SR") || StringImpl.equals(modality, "KO") || StringImpl.equals(modality, "RTSTRUCT")) {
                tableToFind = "StructReport";
            } else if (StringImpl.equals(modality, "PR")) {
                tableToFind = "Gspss";
            }
            return ((DbsNavigator)dsNavigator).getConnection().schema.table(tableToFind);
        }

        /// <summary> Fires when a study node has been processed and return a CListViewItem
        /// for that study node. The study node will then be added to the data list
        /// </summary>
        private void OnDataAvailable(XmlElement studyNode) {
            CListViewItem item = m_DataListView.AddNodeToListView(studyNode, true);
            // A null item means the node was not added, so sorting and counters are skipped.
            if (item == null) return;
            m_DataListView.PerformSort();
            UpdateDisplayedStudiesNumber();
            // The STAT counter changes only for high-priority items; the displayed count changes
            // for every added study.
            if (item.getHighPriority()) UpdateSTATStudiesNumber();
            ProgressIndicatorUpdate();
        }

        public virtual void OnUpdateSeriesImageCount(XmlNode studyNode, XmlNode seriesNode, bool bNewImage) {
            ChangeSeriesImageCount(studyNode, seriesNode, bNewImage);
        }

        /// <summary>
        /// Works out the study's "series/images" cell from its Series children. For example, CT
        /// with 120, CT with 30, a PR and an SR give "2/150".
        /// </summary>
        public virtual void ChangeSeriesImageCount(XmlNode studyNode, XmlNode seriesNode, bool bNewImage) {
            if (studyNode == null)
                return;

            // The study UID attribute must be present, because its Value is read without a null
            // check.
            String studyUID = studyNode.Attributes.GetNamedItem("T0020000D").Value;

            XmlNodeList series = studyNode.SelectNodes("Series");
            int originalSeriesCount = series.Count;
            int seriesCount = originalSeriesCount, imagesCount = 0;

            for (int seriesIndex = 0; seriesIndex < originalSeriesCount; seriesIndex++) {
                XmlNode curSeries = series.Item(seriesIndex);
                String modality = SeriesListCtrl.getModality(curSeries);

                // Case-insensitive. PR, SR and KO series are left out of the series count and add
                // no images. Other series always count, even when their instance count is missing
                // or empty.
                if (StringImpl.equalsIgnoreCase(modality, "PR") || StringImpl.equalsIgnoreCase(modality, "SR") || StringImpl.equalsIgnoreCase(modality, "KO"))
                    seriesCount--;
                else if (curSeries.Attributes.GetNamedItem("T00653010") != null && StringImpl.length(curSeries.Attributes.GetNamedItem("T00653010").Value) != 0)
                    imagesCount += System.Convert.ToInt32(curSeries.Attributes.GetNamedItem("T00653010").Value); //NUMBER_OF_SERIES_RELATED_INSTANCES
            }

            String strImageSeriesCount = new StringBuffer().append(seriesCount).append("/").append(imagesCount).ToString();
            m_DataListView.UpdateTagValue(studyUID, "NbSeriesImages", strImageSeriesCount);

            // A reference comparison: the series panel is redrawn only when it holds this exact
            // node object.
            if (m_SeriesListCtrlVisible && (Object)studyNode == (Object)m_SeriesListCtrl.getStudyNode()) {
                m_SeriesListCtrl.DisplaySeries(studyNode, true);
            }
            // Only for a new image: a series whose flag is "1" has it set back to "0" on the node
            // itself.
            if (bNewImage && seriesNode != null && seriesNode.Attributes.GetNamedItem("T00653090") != null && StringImpl.equals(seriesNode.Attributes.GetNamedItem("T00653090").Value, "1"))
                seriesNode.Attributes.GetNamedItem("T00653090").Value = "0"; //CACHED
        }

        public virtual void OnFilterModified() {
            // The tooltips and the context menu are rebuilt from scratch, so renamed or deleted
            // filters leave no old entries behind.
            m_ToolTipTable.clear();
            m_FilterContextMenu.MenuItems.Clear();
            System.Collections.IEnumerator filterEnum = m_FilterCollection.GetEnumerator();
            while (filterEnum.MoveNext()) {
                Filter filter = (Filter)filterEnum.Current;
                // populate the toolbar and the context menu to the button
                if (!filter.isOnToolbar()) {
                    MenuItem mi = new MenuItem(filter.getUIName());
                    mi.Click += new System.EventHandler(FilterContextMenuItem_Click);
                    m_FilterContextMenu.MenuItems.Add(mi);
                    m_ToolTipTable.put(filter.getUIName(), filter.getDescription());
                    // The filter list text is refreshed in case the applied menu filter was
                    // renamed.
                    if (appliedFilter == filter) this.UpdateFilterListText(appliedFilter.getUIName());
                }
            }
            // Update the toolbar buttons too
            for (int indexButton = 0; indexButton < m_FilterToolbarBtnCollection.getItems().Count; indexButton++) {
                FilterToolbarButton button = (FilterToolbarButton)m_FilterToolbarBtnCollection.getItems()[indexButton];
                button.Text = button.getFilter().getUIName();
                button.Tag = button.getFilter().getDescription();
            }
        }

        public virtual void OnFilterAvailabilityChanged() {
            // Layout is suspended on both the control and the toolbar so that the button changes
            // relayout once, at the end.
            this.SuspendLayout();
            m_MainTb.SuspendLayout();

            m_ToolTipTable.clear();
            m_FilterContextMenu.MenuItems.Clear();
            System.Collections.ArrayList previousToolbarFilters = m_FilterCollection.FiltersOnToolbar();
            int indexFilterButton = m_MainTb.Buttons.IndexOf(m_FilterList);
            // The code treats toolbar positions from 7 up to just before m_FilterList as filter
            // buttons and casts them that way.
            if (indexFilterButton > 7) {  //if there are filters on the tool bar
                // Going backwards keeps RemoveAt from shifting the buttons still to be visited.
                for (int i = indexFilterButton - 1; i >= 7; i = i - 1) {
                    FilterToolbarButton ftBtn = (FilterToolbarButton)m_MainTb.Buttons[i];
                    if (!previousToolbarFilters.Contains(ftBtn.getFilter())) {
                        m_FilterToolbarBtnCollection.Remove(ftBtn);
                        m_MainTb.Buttons.RemoveAt(i);
                        // If the removed button's filter was applied and still exists as a menu
                        // filter, its name moves to the filter list text; if it was deleted,
                        // appliedFilter is cleared.
                        if (ftBtn.getFilter() == appliedFilter) {
                            if (m_FilterCollection.Contains(ftBtn.getFilter())) this.UpdateFilterListText(ftBtn.getFilter().getUIName());
                            else appliedFilter = null;
                        }
                    }

                }
            }
            System.Collections.IEnumerator filterEnum = m_FilterCollection.GetEnumerator();
            while (filterEnum.MoveNext()) {
                Filter filter = (Filter)filterEnum.Current;
                // populate the toolbar and the context menu to the button
                if (!filter.isOnToolbar()) {
                    MenuItem mi = new MenuItem(filter.getUIName());
                    mi.Click += new System.EventHandler(FilterContextMenuItem_Click);
                    m_FilterContextMenu.MenuItems.Add(mi);
                    m_ToolTipTable.put(filter.getUIName(), filter.getDescription());
                }
                else if (!m_FilterToolbarBtnCollection.Contains(filter)) {
                    FilterToolbarButton btn = new FilterToolbarButton(filter);
                    // m_FilterList's index is read again for each insert, so new buttons stack in
                    // collection order just before it.
                    m_MainTb.Buttons.Insert(m_MainTb.Buttons.IndexOf(m_FilterList), btn);
                    m_FilterToolbarBtnCollection.Add(btn);
                    // A newly placed button for the applied filter is pushed, and the filter list
                    // text is cleared, as for any toolbar filter.
                    if (appliedFilter == filter) {
                        this.UpdateFilterListText("");
                        m_FilterToolbarBtnCollection.Pushed(btn);
                    }
                }
            }
            // Layout resumes in the reverse order of the suspends.
            m_MainTb.ResumeLayout(true);
            this.ResumeLayout(true);
        }

        public virtual Filter DefaultFilter() {
            return m_FilterCollection.GetDefault();
        }

        public virtual Filter SelectedFilter() {
            return m_FilterCollection.SelectedFilter();
        }

        public virtual java.lang.Boolean IsFilterCurrentlyApplied(Filter filter) {
            // Identity comparison: an equal but different Filter object counts as not applied.
            if (appliedFilter == filter) return java.lang.Boolean.TRUE;
            else return java.lang.Boolean.FALSE;
        }

        public virtual void OnFilterFormClosed() {
            // Drops the manage-filters form reference and brings this control to the front.
            m_ManageFiltersForm = null;
            this.BringToFront();
        }

        public virtual java.lang.Boolean CheckFilterNameForValidity(Filter filter) {
            System.Collections.IEnumerator filterEnum = m_FilterCollection.GetEnumerator();
            while (filterEnum.MoveNext()) {
                Filter currFilter = (Filter)filterEnum.Current;
                // A name is rejected if another filter object has the same getName. The filter
                // being checked is skipped, so it may keep its own name.
                if (currFilter != filter && (StringImpl.equals(currFilter.getName(), filter.getName()))) return (java.lang.Boolean.FALSE);
            }
            return (java.lang.Boolean.TRUE);
        }

        public virtual void ApplyFilter(Filter filter, java.lang.Boolean bQuickSearch) {
            // A regular filter clears the quick search. Only a change of filter updates the
            // toolbar, the list text, the selection mark and appliedFilter. Applying the same
            // filter again just refilters the list.
            if (!bQuickSearch.booleanValue()) {
                // Clear the quick search filter controls
                m_QuickSearchCtrl.Clear();
                if (filter != appliedFilter) {
                    if (m_FilterToolbarBtnCollection.Contains(filter)) {
                        FilterToolbarButton btn = m_FilterToolbarBtnCollection.GetButton(filter.getUIName());
                        m_FilterToolbarBtnCollection.Pushed(btn);
                        this.UpdateFilterListText("");
                    }
                    else {
                        this.UpdateFilterListText(filter.getUIName());
                        m_FilterToolbarBtnCollection.Pushed(null);
                    }
                    m_FilterCollection.MarkAsSelected(filter);
                    appliedFilter = filter;
                }
            }
            else {
                // A quick search has no named filter, so appliedFilter is cleared and all toolbar
                // buttons are released.
                appliedFilter = null;
                m_FilterToolbarBtnCollection.Pushed(null);
                this.UpdateFilterListText("");
            }

            // Both paths rebuild the list with the given filter.
            this.filterStudyList(filter);
        }

        public virtual void ApplySelectedFilter() {
            // Unlike ApplyFilter, this does not touch the toolbar buttons or the filter list text.
            m_QuickSearchCtrl.Clear();  //clear the search info before applying filters
            Filter filter = m_FilterCollection.SelectedFilter();
            // appliedFilter is set here, as it is by ApplyFilter with a regular filter.
            appliedFilter = filter;
            this.filterStudyList(filter);
        }

        /// <summary>
        /// Finds the item whose Tag is the same object, then selects and optionally focuses it
        /// without deselecting others. Returns its index, or -1 if the study is no longer shown.
        /// </summary>
        private int selectListItem(Object itemTag, bool focused) {

            for (int index = 0; index < m_DataListView.get_Items().Count; index++) {
                CListViewItem item = (CListViewItem)m_DataListView.get_Items()[index];
                if (item.Tag == itemTag) {
                    item.Selected = true;
                    item.Focused = focused;
                    return index;
                }
            }
            return -1;
        }

        private void filterStudyList(Filter filter) {
            // BeginUpdate holds repainting until EndUpdate at the end, so the clear and rebuild
            // are drawn once.
            m_DataListView.BeginUpdate();
            ArrayList arrayOfSelectedItems = new ArrayList();
            // focusedIndex is a position within the selection, not within the list. It lines up
            // with arrayOfSelectedItems because both are filled in the same order.
            int focusedIndex = -1;
            for (int index = 0; index < m_DataListView.get_SelectedItems().Count; index++) {
                System.Windows.Forms.ListViewItem item = m_DataListView.get_SelectedItems()[index];
                if (item.Focused) {
                    focusedIndex = index;
                }
                XmlNode selNodeData = (XmlNode)item.Tag;
                arrayOfSelectedItems.add(selNodeData);
            }

            // The selected study nodes are kept as XmlNode references, so they outlive the clear
            // and can be matched again later.
            m_DataListView.Clear();
            ArrayList filteredStudyList = new ArrayList();
            // Matching studies are collected first and added afterwards in a second pass.
            for (Iterator it = studyNodeList.iterator(); it.hasNext();) {
                XmlElement studyNode = (XmlElement)it.next();
                if (isDataAvailable(filter, studyNode)) {
                    filteredStudyList.add(studyNode);
                }
            }
            for (Iterator it = filteredStudyList.iterator(); it.hasNext();) {
                XmlElement studyNode = (XmlElement)it.next();
                this.OnDataAvailable(studyNode);
                XmlNodeList series = studyNode.SelectNodes("Series");
                for (int i = 0; i < series.Count; i++) {
                    XmlNode seriesNode = series.Item(i);
                    this.QueryInProcess(false);
                    // bNewImage is false here, so cached flags stay as they are. The study cell is
                    // recomputed once per series: three series mean three identical
                    // recalculations.
                    OnUpdateSeriesImageCount(studyNode, seriesNode, false);
                }
            }
            UpdateDisplayedStudiesNumber();

            for (int i = 0; i < arrayOfSelectedItems.size(); i++) {
                // If A and B were selected and B, the focused one, is now filtered out, A stays
                // selected and nothing is focused or scrolled.
                int idx = this.selectListItem(arrayOfSelectedItems.get(i), i == focusedIndex);
                if (idx >= 0 && i == focusedIndex) {  //make sure the focused list item is visible
                    m_DataListView.EnsureVisible(idx);
                }
            }

            // The selected count is refreshed after the selection is restored. The list is then
            // sorted, repainted once and given focus.
            UpdateSelectedStudiesNumber(new java.lang.Boolean(true));
            m_DataListView.PerformSort();
            m_DataListView.EndUpdate();
            m_DataListView.Focus();
        }
    }
}
