/*
 * Shows the series of one study as rows in a checkbox list whose columns come from per-modality
 * column descriptions. SetController or updateColumnDefinitions first fills
 * modalityColumnDefinition from the controller's model. Each of the three DisplaySeries overloads
 * then picks the description that matches the first series' modality, falling back to the DEFAULT
 * entry, builds the headers in ordinal order, and adds one row for each series it shows. Two
 * overloads read an XML study node and keep each row's check state in a ClientNode SELECTED
 * attribute; the third reads a DataNavigator and keeps the state as an aspect value under
 * contextAspect. ListView_ItemCheck writes those marks back whenever a box changes and keeps at
 * least one row checked, ensureOneSelectedItem checks a row when none is checked, and a resized
 * column's width is stored in its description.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace lornevia.application.ui.studylistbrowser
{
    /// <summary>
    /// A Windows Forms user control made of a list view and a panel that holds a label and a close
    /// button, laid out by InitializeComponent from the type's resources.
    /// </summary>
    public class SeriesListCtrl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The list runs in details view with checkboxes. DisplaySeries always puts a blank column
        /// first, so each row's main text is empty and its sub items follow the sorted column
        /// descriptions.
        /// </summary>
        private System.Windows.Forms.ListView m_ListView;
        private System.Windows.Forms.Panel m_Panel;
        private System.Windows.Forms.Label m_Label;
        private System.Windows.Forms.Button m_CloseBtn;
        /// <summary>
        /// The XML study node from the last call to an XML DisplaySeries overload; getStudyNode
        /// returns it.
        /// </summary>
        private System.Xml.XmlNode m_StudyNode = null;
        /// <summary>
        /// Held as Object. getColumnsDefinitions uses it only when it is a CStudyListForm, and the
        /// close button looks up OnSeriesListClose on it by reflection.
        /// </summary>
        private Object m_oController = null;
        /// <summary>
        /// Set once the list's window handle is destroyed; after that, ListView_ItemCheck ignores
        /// check changes and writes no selection mark.
        /// </summary>
        private bool iAmDestroyed = false;
        // The context under which the series data sets keep their selected mark.
        private static readonly lornevia.data.model.Context 
                contextAspect
            = new SelectionContext();
        /// <summary>
        /// A private nested type, so only this control can create the context instance that keys
        /// the selection aspect.
        /// </summary>
        private sealed class SelectionContext : lornevia.data.model.Context {}
        /// <summary>
        /// The key of the "Y"/"N" mark inside a series data set's aspects for contextAspect.
        /// ListView_ItemCheck writes it and the navigator overload of DisplaySeries reads it.
        /// </summary>
        public const int selectedAspect = 500;
        /// <summary>
        /// The navigator shown last. DisplaySeries(DataNavigator, bool) compares by reference and
        /// does nothing when handed the same object again.
        /// </summary>
        lornevia.data.model.DataNavigator studyNavigator = null;
        /// <summary>
        /// Maps an upper-cased modality string to its column description data set, plus an optional
        /// "DEFAULT" key used when the first series' modality has no entry; getColumnsDefinitions
        /// rebuilds it.
        /// </summary>
        java.util.HashMap modalityColumnDefinition = new java.util.HashMap();
        /// <summary>
        /// A one-element array shared by all instances: slot 0 holds the lazily bound resource
        /// manager, and the array itself is the lock object in getLrmInstance.
        /// </summary>
        private static lornevia.util.LocaleResourceManager[] lrm 
                = new lornevia.util.LocaleResourceManager[1];
        /// <summary>
        /// Passed together with fileBase to the resource manager when getStringResource looks up a
        /// localized string.
        /// </summary>
        private java.lang.Class klass;
        private String fileBase 
            = "lornevia.application.ui.studylistbrowser.StudyListResource";
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Builds the child controls first, because the font and the column width handler are set
        /// on m_ListView, which exists only after InitializeComponent. No column definitions load
        /// here, so SetController must run before any DisplaySeries call can show columns.
        /// </summary>
        public SeriesListCtrl() : base() {
            this.m_StudyNode = null;
            this.m_oController = null;
            this.iAmDestroyed = false;
            this.studyNavigator = null;
            this.modalityColumnDefinition = new java.util.HashMap();
            // Taken from GetType, so a subclass looks up resources under its own runtime type.
            this.klass = java.lang.Class.FromType(this.GetType());
            this.fileBase 
                = "lornevia.application.ui.studylistbrowser.StudyListResource";
            this.components = null;
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            this.InitializeComponent();
            m_ListView.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, 
                GraphicsUnit.Point, 0);
            // From here on, every column resize is copied into that column's description data set
            // through the header's Tag.
            m_ListView.ColumnWidthChanged += 
                new ColumnWidthChangedEventHandler(m_ListView_ColumnWidthChanged);
        }
        //region Controller
        public virtual void SetController(Object controller) {
            // The controller has to be stored first because getColumnsDefinitions reads the model
            // from it; a controller that is not a CStudyListForm leaves the previous map as it
            // was.
            m_oController = controller;
            getColumnsDefinitions();
        }
        public virtual void updateColumnDefinitions() {
            // Rebuilds the modality map from the current controller's model, for example after its
            // column descriptions change; with no usable controller the map keeps its contents.
            getColumnsDefinitions();
        }
        /// <summary>
        /// Returns the node's T00080060 attribute value, or an empty string when the attribute is
        /// absent, so callers can call ToUpper or compare without a null check.
        /// </summary>
        public static String getModality(System.Xml.XmlNode series) {
            System.Xml.XmlNode modality 
                = series.Attributes.GetNamedItem("T00080060");
            return (modality != null) ? modality.Value : "";
        }
        /// <summary>
        /// Rebuilds columns and rows from an XML study node and keeps only series that
        /// StudyListBrowserCore.isModalityVisible accepts. The select flag decides the final check
        /// states: true keeps each row's stored state, while false runs the checked rows through
        /// the loop at the end before ensureOneSelectedItem. The list is emptied first, so a later
        /// early return leaves it blank, or with only the blank column.
        /// </summary>
        public virtual void DisplaySeries(System.Xml.XmlNode studyXmlNode, bool bImageLevel, bool select) {
            m_ListView.BeginUpdate();
            m_ListView.Items.Clear();
            m_ListView.Columns.Clear();
            m_ListView.EndUpdate();
            // Stored before any early return, so getStudyNode reports this node even when nothing
            // could be shown.
            this.m_StudyNode = studyXmlNode;
            lornevia.data.model.DataSet modalityCD = null;
            String magalityValue = "";
            System.Xml.XmlNode series = null;
            if (m_StudyNode != null) {
                // Only the first series in document order picks the column set. For example, a
                // study whose first series has T00080060 "mr" uses the description stored under
                // "MR" for every row, whatever the later series hold.
                series = m_StudyNode.SelectSingleNode("Series | PR_Series | SR_Series | KO_Series");
                // Reads the modality through getModality, so a first series without T00080060, or
                // a study with no series at all, gives an empty value and falls back to DEFAULT.
                magalityValue = (series != null) ? getModality(series) : "";
                // Keys are upper-cased both when stored and when looked up, so the match ignores
                // case.
                if (modalityColumnDefinition.containsKey
                        (magalityValue.ToUpper())) {
                    modalityCD 
                        = ((lornevia.data.model.DataSet) 
                                modalityColumnDefinition.@get
                                        (magalityValue.ToUpper()));
                }
            } else {
                return;
            }
            // When neither the modality nor DEFAULT has a description, the list stays empty with
            // no columns at all.
            if (modalityCD == null) {
                if (modalityColumnDefinition.containsKey("DEFAULT")) {
                    modalityCD 
                        = ((lornevia.data.model.DataSet) 
                                modalityColumnDefinition.@get("DEFAULT"));
                } else {
                    return;
                }
            }
            // Column zero is a fixed 20-pixel untitled column that carries the checkbox and each
            // row's empty main text. Its Tag stays null, and the described columns start at index
            // one.
            ColumnHeader columnHeader = new ColumnHeader();
            columnHeader.Text = "";
            columnHeader.Width = 20;
            m_ListView.Columns.Add(columnHeader);
            String dd_path 
                = "studylistbrowser:seriesListColumns/studylistbrowser:ListColumn";
            // Takes the ListColumn entries under seriesListColumns in the chosen description; when
            // there are none, only the blank column remains and no rows are added.
            lornevia.data.model.DataEntity[] dDlistColumnList 
                = modalityCD.select(dd_path);
            if (dDlistColumnList.Length == 0) {
                return;
            }
            System.Collections.ArrayList columnDefinition 
                = new System.Collections.ArrayList(dDlistColumnList.Length);
            for (int i = 0; i < dDlistColumnList.Length; i++) {
                columnDefinition.Add(dDlistColumnList[i]);
            }
            // sort columns list
            columnDefinition.Sort(new 
                SeriesListCtrl.ListColumnComparer(this));
            // Headers follow ordinal order. With bImageLevel false, Image-level columns get no
            // header, and the row loop skips them the same way, so sub items stay aligned with
            // headers.
            for (int i = 0; i < columnDefinition.Count; i++) {
                lornevia.data.model.DataSet currentColumn 
                    = (lornevia.data.model.DataSet) columnDefinition[i];
                if (!bImageLevel 
                        && currentColumn.getStringAt
                                (StudyListBrowser.Model.ListColumn.level, 
                                0, "").Equals("Image")) {
                    continue;
                }
                columnHeader = new ColumnHeader();
                columnHeader.Text = currentColumn.getStringAt
                                (StudyListBrowser.Model.ListColumn.columnName, 
                                0, "");
                // A description without a width gets a column zero pixels wide.
                columnHeader.Width = currentColumn.getIntAt
                                (StudyListBrowser.Model.ListColumn.columnWidth, 
                                    0, 0);
                // The Tag links the header back to its description, which
                // m_ListView_ColumnWidthChanged updates when the user resizes the column.
                columnHeader.Tag = currentColumn;
                m_ListView.Columns.Add
                        (columnHeader);
            }

            // Rows come from every element with any of the four series names, in document order,
            // not only the first one used to choose the columns.
            System.Xml.XmlNodeList seriesList
                = m_StudyNode.SelectNodes("Series | PR_Series | SR_Series | KO_Series");
            System.Windows.Forms.ListViewItem lvItem = null;
            System.Xml.XmlNode representativeElement = null;
            for (int i = 0; i < seriesList.Count; i++) {
                System.Xml.XmlNode currentXmlNode = null;
                currentXmlNode = seriesList.Item(i);

                String value = getModality(currentXmlNode);
                // A series whose modality isModalityVisible rejects gets no row.
                if (!StudyListBrowserCore.isModalityVisible(value)) {
                    continue;
                }

                // Image-level cells read only the first Image child; a series without one shows
                // empty Image cells.
                representativeElement = currentXmlNode.SelectSingleNode("Image");
                lvItem = new ListViewItem("");

                for (int j = 0; j < columnDefinition.Count; j++) {
                    String cellLabel = "";
                    lornevia.data.model.DataSet currentColumn
                        = (lornevia.data.model.DataSet) columnDefinition[j];
                    if (currentColumn.getStringAt
                                (StudyListBrowser.Model.ListColumn.level, 0, "").
                                    Equals("Series")) {
                        // The combined identity joins two attributes. Each is used only when
                        // present, non-empty and not "0", with a space between them when both are
                        // used: T00080021 "X" and T00080031 "Y" give "X Y", "0" and "Y" give "Y",
                        // and two missing attributes give an empty cell.
                        if (currentColumn.getStringAt
                                    (StudyListBrowser.Model.ListColumn.identity, 0, "").
                                        Equals("T00080021+T00080031")) {
                            if (currentXmlNode.Attributes.GetNamedItem("T00080021") == null 
                                    || currentXmlNode.Attributes.GetNamedItem("T00080021").Value.Length == 0 
                                    || currentXmlNode.Attributes.GetNamedItem("T00080021").Value.Equals("0")) {
                                cellLabel = "";
                            } else {
                                cellLabel = currentXmlNode.Attributes.GetNamedItem
                                        ("T00080021").Value;
                            }
                            if (currentXmlNode.Attributes.GetNamedItem("T00080031") != null
                                    && currentXmlNode.Attributes.GetNamedItem("T00080031").Value.Length != 0
                                    && !currentXmlNode.Attributes.GetNamedItem("T00080031").Value.Equals("0")) {
                                String targetAreaValue = currentXmlNode.Attributes.GetNamedItem
                                        ("T00080031").Value;
                                if (cellLabel.Length != 0) {
                                    cellLabel = cellLabel + " ";
                                }
                                cellLabel = cellLabel + targetAreaValue;
                            }
                        } else {
                            // Any other Series column shows the trimmed value of the attribute
                            // named by its identity, or an empty cell when that attribute is
                            // absent.
                            if (currentXmlNode.Attributes.GetNamedItem(
                                    currentColumn.getStringAt(
                                    (StudyListBrowser.Model.ListColumn.identity), 0, "")) != null) {
                                cellLabel = currentXmlNode.Attributes.GetNamedItem(
                                        currentColumn.getStringAt
                                        (StudyListBrowser.Model.ListColumn.identity, 0, ""))
                                        .Value.Trim();
                            }
                        }
                        lvItem.SubItems.Add(cellLabel);
                    } else { // logic for image attribute
                        // Matches the header loop: without image level no header was made for this
                        // column, so no cell is added.
                        if (!bImageLevel) {
                            continue;
                        }
                        if (representativeElement != null) {
                            if (representativeElement.Attributes.GetNamedItem(
                                        currentColumn.getStringAt
                                        (StudyListBrowser.Model.ListColumn.identity, 0, "")) != null) {
                                cellLabel = representativeElement.Attributes.GetNamedItem
                                        (currentColumn.getStringAt
                                        (StudyListBrowser.Model.ListColumn.identity, 0, ""))
                                        .Value.Trim();
                            } else {
                                cellLabel = "";
                            }
                        } else {
                            cellLabel = "";
                        }
                        lvItem.SubItems.Add(cellLabel);
                    }
                }
                // A row starts checked unless a ClientNode child has SELECTED="N", so a series
                // never marked, or marked "Y", shows as checked.
                System.Xml.XmlNode selectNode = currentXmlNode.SelectSingleNode("ClientNode[@SELECTED=\"N\"]");
                if (selectNode != null) {
                    lvItem.Checked = false;
                } else {
                    lvItem.Checked = true;
                }
                // Tag keeps the XML series node, so ListView_ItemCheck can write the check state
                // back into it.
                lvItem.Tag = currentXmlNode;
                m_ListView.Items.Add(lvItem);
            }
            System.Windows.Forms.ListView.CheckedListViewItemCollection 
                    checkedItems = m_ListView.CheckedItems;
            // When the list has a handle, each Checked change below raises ItemCheck, whose
            // handler stores the new state in the row's ClientNode.
            for (int i = checkedItems.Count - 1; i >= 0; i--) {
                // The loop walks from the last checked item down: unticking one drops it from
                // CheckedItems without shifting the items still to visit, so with select false
                // every checked row is unticked; with select true nothing changes.
                checkedItems[i].Checked = select;
            }
            // Ensures at least one row is checked after the select pass, whatever the stored marks
            // said.
            ensureOneSelectedItem();
        }
        /// <summary>
        /// Uses the same column and cell rules as the three-argument overload, with two
        /// differences. Instead of isModalityVisible, SR, KO and PR series are hidden unless the
        /// matching DisplaySRSeries, DisplayKOSeries or DisplayPresentationSeries preference is
        /// true. Rows are also collected first and sorted on a column marked sortable. Stored check
        /// states are kept as read.
        /// </summary>
        public virtual void DisplaySeries(System.Xml.XmlNode studyXmlNode, bool bImageLevel) {
            m_ListView.BeginUpdate();
            m_ListView.Items.Clear();
            m_ListView.Columns.Clear();
            m_ListView.EndUpdate();
            this.m_StudyNode = studyXmlNode;
            lornevia.data.model.DataSet modalityCD = null;
            String magalityValue = "";
            System.Xml.XmlNode series = null;
            if (m_StudyNode != null) {
                // As in the other XML overload, the first series in document order chooses the
                // column description, and DEFAULT is the fallback.
                series = m_StudyNode.SelectSingleNode("Series | PR_Series | SR_Series | KO_Series");
                magalityValue = (series != null) ? getModality(series) : "";
                if (modalityColumnDefinition.containsKey
                        (magalityValue.ToUpper())) {
                    modalityCD 
                        = ((lornevia.data.model.DataSet) 
                                modalityColumnDefinition.@get
                                    (magalityValue.ToUpper()));
                }
            } else {
                return;
            }
            if (modalityCD == null) {
                if (modalityColumnDefinition.containsKey("DEFAULT")) {
                    modalityCD 
                        = ((lornevia.data.model.DataSet) 
                                modalityColumnDefinition.@get("DEFAULT"));
                } else {
                    return;
                }
            }
            ColumnHeader columnHeader = new ColumnHeader();
            columnHeader.Text = "";
            columnHeader.Width = 20;
            m_ListView.Columns.Add(columnHeader);
            String dd_path 
                = "studylistbrowser:seriesListColumns/studylistbrowser:ListColumn";
            lornevia.data.model.DataEntity[] dDlistColumnList 
                        = modalityCD.select(dd_path);
            // When there are no ListColumn entries, only the blank column remains and no rows are
            // added.
            if (dDlistColumnList.Length == 0) {
                return;
            }
            System.Collections.ArrayList columnDefinition 
                = new System.Collections.ArrayList(dDlistColumnList.Length);
            for (int i = 0; i < dDlistColumnList.Length; i++) {
                columnDefinition.Add(dDlistColumnList[i]);
            }
            // sort columns list
            columnDefinition.Sort(new 
                    SeriesListCtrl.ListColumnComparer(this));
            // If several columns are marked sortable, the last one in ordinal order is used. If
            // none is, sortableColumn stays null and the rows are added unsorted.
            lornevia.data.model.DataSet sortableColumn = null;
            // While adding headers, the loop also remembers the sortable column. A sortable Image
            // column is skipped before that test when bImageLevel is false, so it can never become
            // the sort column.
            for (int i = 0; i < columnDefinition.Count; i++) {
                lornevia.data.model.DataSet currentColumn 
                        = (lornevia.data.model.DataSet) columnDefinition[i];
                if (!bImageLevel 
                        && currentColumn.getStringAt
                                (StudyListBrowser.Model.ListColumn.level, 0, "").
                                    Equals("Image")) {
                    continue;
                }
                columnHeader = new ColumnHeader();
                columnHeader.Text = currentColumn.getStringAt
                                    (StudyListBrowser.Model.ListColumn.columnName, 0, "");
                columnHeader.Width = currentColumn.getIntAt
                                    (StudyListBrowser.Model.ListColumn.columnWidth, 0, 0);
                columnHeader.Tag = currentColumn;
                m_ListView.Columns.Add(columnHeader);
                if (currentColumn.getBooleanAt
                                (StudyListBrowser.Model.ListColumn.sortable, 0, false)) {
                    sortableColumn = currentColumn;
                }
            }
            // sort list entries
            System.Collections.ArrayList listEntries = new System.Collections.ArrayList();
            System.Xml.XmlNodeList seriesList
                    = m_StudyNode.SelectNodes("Series | PR_Series | SR_Series | KO_Series");
            System.Windows.Forms.ListViewItem lvItem = null;
            System.Xml.XmlNode representativeElement = null;
            for (int i = 0; i < seriesList.Count; i++) {
                System.Xml.XmlNode currentXmlNode = null;
                currentXmlNode = seriesList.Item(i);
                //check the type of series
                String series_type = getModality(currentXmlNode);
                // The preferences are read for each series and default to false, so SR, KO and PR
                // series, compared ignoring case, are left out unless turned on.
                if (!lornevia.util.Preference.getBoolean(
                            java.lang.Class.FromType(typeof(SeriesListCtrl)), 
                            "DisplaySRSeries", false) && series_type != null
                            && String.Equals(series_type, "SR", StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                if (!lornevia.util.Preference.getBoolean(
                            java.lang.Class.FromType(typeof(SeriesListCtrl)), 
                            "DisplayKOSeries", false) && series_type != null
                            && String.Equals(series_type, "KO", StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                if (!lornevia.util.Preference.getBoolean(
                            java.lang.Class.FromType(typeof(SeriesListCtrl)), 
                            "DisplayPresentationSeries", false) && series_type != null
                            && String.Equals(series_type, "PR", StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }

                // The first Image child supplies the Image-level cells, as in the other XML
                // overload.
                representativeElement = currentXmlNode.SelectSingleNode("Image");
                lvItem = new ListViewItem("");

                for (int j = 0; j < columnDefinition.Count; j++) {
                    String cellLabel = "";
                    lornevia.data.model.DataSet currentColumn
                            = (lornevia.data.model.DataSet)columnDefinition[j];
                    if (currentColumn.getStringAt
                                (StudyListBrowser.Model.ListColumn.level, 0, "").
                                    Equals("Series")) {
                        if (currentColumn.getStringAt
                                (StudyListBrowser.Model.ListColumn.identity, 0, "").
                                    Equals("T00080021+T00080031")) {
                            if (currentXmlNode.Attributes.GetNamedItem("T00080021") == null 
                                    || currentXmlNode.Attributes.GetNamedItem("T00080021").Value.Length == 0 
                                    || currentXmlNode.Attributes.GetNamedItem("T00080021").Value.Equals("0")) {
                                cellLabel = "";
                            } else {
                                cellLabel = currentXmlNode.Attributes.GetNamedItem
                                        ("T00080021").Value;
                            }
                            if (currentXmlNode.Attributes.GetNamedItem("T00080031") != null
                                    && currentXmlNode.Attributes.GetNamedItem("T00080031").Value.Length != 0
                                    && !currentXmlNode.Attributes.GetNamedItem("T00080031").Value.Equals("0")) {
                                String targetAreaValue = currentXmlNode.Attributes.GetNamedItem
                                        ("T00080031").Value;
                                if (cellLabel.Length != 0) {
                                    cellLabel = cellLabel + " ";
                                }
                                cellLabel = cellLabel + targetAreaValue;
                            }
                        } else {
                            if (currentXmlNode.Attributes.GetNamedItem(
                                    currentColumn.getStringAt
                                            (StudyListBrowser.Model.ListColumn.identity, 0, "")) != null) {
                                cellLabel = currentXmlNode.Attributes.GetNamedItem(
                                        currentColumn.getStringAt
                                        (StudyListBrowser.Model.ListColumn.identity, 0, ""))
                                        .Value.Trim();
                            }
                        }
                        lvItem.SubItems.Add(cellLabel);
                    } else { // logic for image attribute
                        if (!bImageLevel) {
                            continue;
                        }
                        if (representativeElement != null) {
                            if (representativeElement.Attributes.GetNamedItem(
                                    currentColumn.getStringAt
                                    (StudyListBrowser.Model.ListColumn.identity, 0, "")) != null) {
                                cellLabel = representativeElement.Attributes.GetNamedItem
                                        (currentColumn.getStringAt
                                        (StudyListBrowser.Model.ListColumn.identity, 0, ""))
                                        .Value.Trim();
                            } else {
                                cellLabel = "";
                            }
                        } else {
                            cellLabel = "";
                        }
                        lvItem.SubItems.Add(cellLabel);
                    }
                }
                // Same check rule as before: only ClientNode SELECTED="N" leaves the row
                // unchecked.
                System.Xml.XmlNode selectNode = currentXmlNode.SelectSingleNode
                        ("ClientNode[@SELECTED=\"N\"]");
                if (selectNode != null) {
                    lvItem.Checked = false;
                } else {
                    lvItem.Checked = true;
                }
                lvItem.Tag = currentXmlNode;
                // Rows go into listEntries rather than the list, so they can be sorted before
                // display.
                listEntries.Add(lvItem);
            }
            //sort
            if (sortableColumn != null) {
            // The comparer receives the ordinal plus one, the extra one accounting for the blank
            // leading column; for example, ordinal 2 gives index 3. The offset assumes the column
            // sits at position ordinal among the described columns, as when ordinals run 0, 1, 2
            // without gaps.
            int colIndex 
                = sortableColumn.getIntAt
                        (StudyListBrowser.Model.ListColumn.ordinal, 0, 0);
            System.Windows.Forms.SortOrder sortOrder;
            // The direction defaults to Ascending when unset and is compared ignoring case; any
            // other text, not only "Descending", sorts descending.
            if (String.Equals(sortableColumn.getStringAt
                        (StudyListBrowser.Model.ListColumn.sortDirection, 0, "Ascending"), "Ascending", StringComparison.OrdinalIgnoreCase)) {
                sortOrder = System.Windows.Forms.SortOrder.Ascending;
            } else {
                sortOrder = System.Windows.Forms.SortOrder.Descending;
            }
            // Only the exact strings "Date" and "Integer" select the date or numeric comparer; a
            // missing or different comparerType keeps string comparison.
            int comparerType = 0; // 0:string 1:Date 2:Numeric
            if (sortableColumn.contains
                        (StudyListBrowser.Model.ListColumn.comparerType)) {
                String type 
                    = sortableColumn.getStringAt
                            (StudyListBrowser.Model.ListColumn.comparerType, 0, "");
                if (type.Equals("Date")) {
                    comparerType = 1;
                } else if (type.Equals("Integer")) {
                    comparerType = 2;
                }
            }
            listEntries.Sort(new CListViewItemComparer
                    (colIndex + 1, comparerType, sortOrder));
            }

            // Items are added in sorted order, or in document order when no column is sortable.
            for (int i = 0; i < listEntries.Count; i++) {
                m_ListView.Items.Add((ListViewItem) listEntries[i]);
            }

            ensureOneSelectedItem();
        }

        /// <summary>
        /// Rebuilds the list from a DataNavigator study, unless this is the same navigator object
        /// as last time, in which case the list is left alone. Row check states come from the
        /// selectedAspect mark under contextAspect. The whole build sits in a try whose catch ends
        /// the method without rethrowing, so a failure leaves whatever columns and rows were
        /// already added.
        /// </summary>
        public virtual void DisplaySeries(lornevia.data.model.DataNavigator 
                studyNavigator, bool bImageLevel) {
            // Each entry in the m_ListView is associated with
            // the mode type series
            if (Object.ReferenceEquals(this.studyNavigator, studyNavigator)) {
                return;
            }

            // Recorded before the rebuild, so a later call with this navigator returns early even
            // if this build stopped partway.
            this.studyNavigator = studyNavigator;
            try {
                m_ListView.BeginUpdate();
                m_ListView.Items.Clear();
                m_ListView.Columns.Clear();
                m_ListView.EndUpdate();

                lornevia.data.model.DataSet 
                            modalityCD
                                = null;
                String modalityValue = "";
                java.util.List seriesList = null;
                if (studyNavigator != null) {
                    // Only dicom:Series children are listed. The first one's T00080060 value picks
                    // the column description, and a study with no series falls back to DEFAULT.
                    seriesList = studyNavigator.select("dicom:Series");
                    if (seriesList.size() > 0) {
                        lornevia.data.model.DataNavigator series 
                                = (lornevia.data.model.DataNavigator) seriesList.@get(0);
                        // The default is null rather than empty, so a missing modality skips the
                        // lookup and goes straight to DEFAULT.
                        modalityValue = ((lornevia.data.model.DataSet)
                            series.dataEntity()).getStringAt
                                    (524384/*T00080060*/, 0, null);
                        if (modalityValue != null 
                                && modalityColumnDefinition.containsKey
                                    (modalityValue.ToUpper())) {
                            modalityCD 
                                = ((lornevia.data.model.DataSet) 
                                        modalityColumnDefinition.@get
                                            (modalityValue.ToUpper()));
                        }
                    }
                } else {
                    return;
                }
                if (modalityCD == null) {
                    if (modalityColumnDefinition.containsKey("DEFAULT")) {
                        modalityCD 
                            = ((lornevia.data.model.DataSet) 
                                    modalityColumnDefinition.@get("DEFAULT"));
                    } else {
                        return;
                    }
                }

                ColumnHeader columnHeader = new ColumnHeader();
                columnHeader.Text = "";
                columnHeader.Width = 20;
                m_ListView.Columns.Add(columnHeader);
                String dd_path = "studylistbrowser:seriesListColumns/studylistbrowser:ListColumn";
                lornevia.data.model.DataEntity[] dDlistColumnList 
                            = modalityCD.select(dd_path);
                // When there are no ListColumn entries, only the blank column remains and no rows
                // are added.
                if (dDlistColumnList.Length == 0) {
                    return;
                }
                System.Collections.ArrayList columnDefinition 
                    = new System.Collections.ArrayList(dDlistColumnList.Length);
                for (int i = 0; i < dDlistColumnList.Length; i++) {
                    columnDefinition.Add(dDlistColumnList[i]);
                }
                // sort columns list
                columnDefinition.Sort(new SeriesListCtrl.ListColumnComparer(this));
                for (int i = 0; i < columnDefinition.Count; i++) {
                    lornevia.data.model.DataSet currentColumn
                                = (lornevia.data.model.DataSet)columnDefinition[i];
                    if (!bImageLevel 
                            && currentColumn.getStringAt
                                    (StudyListBrowser.Model.ListColumn.level, 0, "").
                                    Equals("Image")) {
                        continue;
                    }
                    columnHeader = new ColumnHeader();
                    columnHeader.Text = currentColumn.getStringAt
                            (StudyListBrowser.Model.ListColumn.columnName, 0, "");
                    columnHeader.Width = currentColumn.getIntAt
                            (StudyListBrowser.Model.ListColumn.columnWidth, 0, 0);
                    columnHeader.Tag = currentColumn;
                    m_ListView.Columns.Add
                            (columnHeader);
                }
                if (seriesList != null) {
                    System.Windows.Forms.ListViewItem lvItem = null;
                    java.util.Iterator itr = seriesList.iterator();
                    while (itr.hasNext()) {
                        lornevia.data.model.DataNavigator series 
                                = (lornevia.data.model.DataNavigator) itr.next();
                        lornevia.data.model.DataSet seriesDS 
                                = (lornevia.data.model.DataSet) series.dataEntity();
                        String modality = seriesDS.getStringAt
                                (524384/*T00080060*/, 0, null);
                        // Rows are filtered only by isModalityVisible, which receives null for a
                        // series without a modality.
                        if (!StudyListBrowserCore.isModalityVisible(modality)) {
                            continue;
                        }
                        // -1 marks an absent T00201209 value. For a DcmNavigator the count falls
                        // back to the number of child nodes of the series data set; otherwise it
                        // stays -1 and shows as the localized "Unknown" string.
                        int cInstances 
                            = seriesDS.getIntAt
                                    (2101769/*T00201209*/, 0, -1);
                        if (cInstances == -1 
                                && studyNavigator is lornevia.data.dicom.DcmNavigator) {
                            cInstances 
                                = ((lornevia.data.model.DataNode) 
                                        seriesDS).children().size();
                        }

                        lornevia.data.model.DataSet representativeImageElement = null;
                        // Searching for an image moves the navigator, which later becomes the
                        // row's Tag, so the series ID is saved here and restored with moveToId
                        // afterwards. Without that, Tag and ItemCheck would act on a child node.
                        if (bImageLevel) {
                            String seriesId = series.getAttribute
                                    ("ID", "");
                            // The first child is checked, then its following siblings, for a local
                            // name of image ignoring case, and the first match is taken.
                            series.moveToFirstChild(); // select the first child of the series
                            if (String.Equals(series.localName(), "image", StringComparison.OrdinalIgnoreCase)) {
                                representativeImageElement 
                                    = (lornevia.data.model.DataSet) series.dataEntity();
                            } else {
                                while (series.moveToNext()) {
                                    if (String.Equals(series.localName(), "image", StringComparison.OrdinalIgnoreCase)) {
                                        representativeImageElement 
                                            = (lornevia.data.model.DataSet) series.dataEntity();
                                        break;
                                    }
                                }
                            }
                            series.moveToId(seriesId);
                            // When no child is named image, the first dicom:Image result is used
                            // instead; if that is empty as well, the Image cells stay blank.
                            if (representativeImageElement == null) { // consider with a DIR image file
                                java.util.List imageList = series.select("dicom:Image");
                                if (imageList.size() > 0) {
                                    representativeImageElement = 
                                        (lornevia.data.model.DataSet) 
                                        ((lornevia.data.model.DataNavigator)imageList.@get(0)).dataEntity();
                                }
                            }
                        }
                        lvItem = new ListViewItem("");
                        for (int j = 0; j < columnDefinition.Count; j++) {
                            String cellLabel = "";
                            lornevia.data.model.DataSet currentColumn
                                    = (lornevia.data.model.DataSet)columnDefinition[j];
                            if (currentColumn.getStringAt
                                    (StudyListBrowser.Model.ListColumn.level, 0, "").
                                        Equals("Series")) {
                                // Same pairing rule as the XML overloads, except that missing
                                // values read as empty through the default argument.
                                if (currentColumn.getStringAt
                                        (StudyListBrowser.Model.ListColumn.identity, 0, "").
                                            Equals("T00080021+T00080031")) {
                                    // Series Date & Series Time
                                    String value = seriesDS.getStringAt
                                            (524321/*T00080021*/, 0, "");
                                    if (value.Length == 0 || value.Equals("0")) {
                                        cellLabel = "";
                                    } else {
                                        cellLabel = value;
                                    }
                                    String targetAreaValue = seriesDS.getStringAt
                                            (524337/*T00080031*/, 0, "");
                                    if (targetAreaValue.Length != 0 && !targetAreaValue.Equals("0")) {
                                        if (cellLabel.Length != 0) {
                                            cellLabel = cellLabel + " ";
                                        }
                                        cellLabel = cellLabel + targetAreaValue;
                                    }
                                } else if (currentColumn.getStringAt
                                                (StudyListBrowser.Model.ListColumn.identity, 0, "").
                                                    Equals("T00653010")) { // num_file_image
                                    // The count column shows the instance count found above, or
                                    // the localized "Unknown" string when it is -1.
                                    if (cInstances < 0) {
                                        cellLabel = getStringResource("Unknown");
                                    } else {
                                        cellLabel = java.lang.Integer.toString(cInstances);
                                    }
                                } else {
                                    // Other identities become an integer tag by removing leading T
                                    // characters and parsing the rest as hexadecimal; for example,
                                    // "T0010ABCD" becomes 0x0010ABCD, which is 1092557.
                                    char[] cs = { 'T' };
                                    String id 
                                        = currentColumn.getStringAt
                                                    (StudyListBrowser.Model.ListColumn.identity, 
                                                    0, "").TrimStart(cs);
                                    int tid = java.lang.Integer.parseInt(id, 16);
                                    lornevia.data.model.DataAttribute attr 
                                        = seriesDS.@get(tid);
                                    if (attr != null) {
                                        cellLabel = attr.toDcmString();
                                    } else {
                                        cellLabel = "";
                                    }
                                }
                                lvItem.SubItems.Add(cellLabel);
                            } else { // logic for image attribute
                                if (!bImageLevel) {
                                    continue;
                                }
                                // Image-level columns turn their identity into a tag the same way
                                // and read it from the representative image, leaving the cell
                                // empty when there is no image or no attribute.
                                String id = currentColumn.getStringAt
                                        (StudyListBrowser.Model.ListColumn.identity, 0, "");
                                char[] cs = { 'T' };
                                id = id.TrimStart(cs);
                                int tid = java.lang.Integer.parseInt(id, 16);
                                if (representativeImageElement != null) {
                                    lornevia.data.model.DataAttribute attr 
                                        = representativeImageElement.@get(tid);
                                    if (attr != null) {
                                        cellLabel = attr.toDcmString();
                                    } else {
                                        cellLabel = "";
                                    }
                                } else {
                                    cellLabel = "";
                                }
                                lvItem.SubItems.Add(cellLabel);
                            }
                        }
                        Object attribute = null;
                        // The mark is read only when the aspect holds selectedAspect; an absent
                        // mark, or any value other than "N" ignoring case, leaves the row checked.
                        if (seriesDS.aspects(contextAspect).contains(selectedAspect)) {
                            attribute = seriesDS.aspects(contextAspect).@get(selectedAspect);
                        }
                        String selectData 
                            = (String) attribute;
                        if (selectData != null 
                                && String.Equals(selectData, "N", StringComparison.OrdinalIgnoreCase)) {
                            lvItem.Checked = false;
                        } else {
                            lvItem.Checked = true;
                        }
                        // Tag holds the navigator, already moved back to the series node, so
                        // ListView_ItemCheck can set the mark on its data set.
                        lvItem.Tag = series;
                        m_ListView.Items.Add(lvItem);
                    }
                    ensureOneSelectedItem();
                }
            }
            catch (Exception e) {
            }
        }
        /// <summary>
        /// Returns the node from the last XML DisplaySeries call, which may be null or a node that
        /// showed no rows; the navigator overload does not change it.
        /// </summary>
        public virtual System.Xml.XmlNode getStudyNode() {
            return m_StudyNode;
        }
        /// <summary>
        /// Shows or hides the panel's close button, whose click is forwarded to the controller.
        /// </summary>
        public virtual void set_Visible_CloseBtn(bool visible) {
            m_CloseBtn.Visible = visible;
        }
        //endregion
        //region Event handlers
        #region Component Designer generated code
        protected override void Dispose(bool disposing) {
            // Only the designer components are disposed here when disposing is true; the base
            // UserControl disposes the child controls.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        // <summary>
        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        // </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources 
                = new System.ComponentModel.ComponentResourceManager(typeof(SeriesListCtrl));
            this.m_ListView = new System.Windows.Forms.ListView();
            this.m_Panel = new System.Windows.Forms.Panel();
            this.m_Label = new System.Windows.Forms.Label();
            this.m_CloseBtn = new System.Windows.Forms.Button();
            this.m_Panel.SuspendLayout();
            this.SuspendLayout();
            this.m_ListView.AllowColumnReorder = true;
            this.m_ListView.AutoArrange = false;
            this.m_ListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_ListView.CheckBoxes = true;
            resources.ApplyResources(this.m_ListView, "m_ListView");
            this.m_ListView.GridLines = true;
            this.m_ListView.HideSelection = false;
            this.m_ListView.Name = "m_ListView";
            this.m_ListView.UseCompatibleStateImageBehavior = false;
            this.m_ListView.View = System.Windows.Forms.View.Details;
            this.m_ListView.ItemCheck += new 
                            System.Windows.Forms.ItemCheckEventHandler(this.ListView_ItemCheck);
            this.m_ListView.HandleDestroyed 
                += new System.EventHandler(this.m_ListView_HandleDestroyed);
            this.m_Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_Panel.Controls.Add(this.m_Label);
            this.m_Panel.Controls.Add(this.m_CloseBtn);
            resources.ApplyResources(this.m_Panel, "m_Panel");
            this.m_Panel.Name = "m_Panel";
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.Name = "m_Label";
            resources.ApplyResources(this.m_CloseBtn, "m_CloseBtn");
            this.m_CloseBtn.Name = "m_CloseBtn";
            this.m_CloseBtn.Click += new System.EventHandler(this.m_CloseBtn_Click);
            this.Controls.Add(this.m_ListView);
            this.Controls.Add(this.m_Panel);
            this.Name = "SeriesListCtrl";
            resources.ApplyResources(this, "$this");
            this.m_Panel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Calls the controller's public OnSeriesListClose method by reflection with no arguments.
        /// With no controller, or a controller type that lacks that method, the click does nothing.
        /// </summary>
        private void m_CloseBtn_Click(System.Object sender, System.EventArgs e) {
            if (m_oController == null) {
                return;
            }
            System.Reflection.MethodInfo methodInfo;
            Type controllerType = m_oController.GetType();
            methodInfo = controllerType.GetMethod("OnSeriesListClose");
            if (methodInfo != null) {
                methodInfo.Invoke(m_oController, null);
            }
        }
        /// <summary>
        /// Runs before a row's check state changes and stores the new state in the row's series:
        /// ClientNode SELECTED "Y" or "N" for XML rows, or the selectedAspect mark for navigator
        /// rows.
        /// </summary>
        private void ListView_ItemCheck(System.Object sender, 
                System.Windows.Forms.ItemCheckEventArgs e) {
            if (iAmDestroyed) {
                return;
            }
            // When only one row is checked and that row is the one being cleared, NewValue is
            // reset, so the list never goes from one checked row to none. Checking another row, or
            // clearing one of several checked rows, goes through.
            if (m_ListView.CheckedItems.Count == 1 && 
                    e.CurrentValue.Equals(System.Windows.Forms.CheckState.Checked)) {
                e.NewValue = e.CurrentValue;
                return;
            }
            if (m_ListView.Items[e.Index].Tag is System.Xml.XmlNode) {
                System.Xml.XmlNode series = (System.Xml.XmlNode) m_ListView.Items[e.Index].Tag;
                // The ClientNode and its SELECTED attribute are created on the first change, so
                // later reads by DisplaySeries and ensureOneSelectedItem find them.
                System.Xml.XmlNode clientNode = series.SelectSingleNode("ClientNode");
                if (clientNode == null) {
                    clientNode = series.OwnerDocument.CreateElement("ClientNode");
                    series.AppendChild(clientNode);
                }
                if (clientNode.Attributes.GetNamedItem("SELECTED") == null) {
                    System.Xml.XmlAttribute attr 
                        = series.OwnerDocument.CreateAttribute("SELECTED");
                    clientNode.Attributes.Append(attr);
                }

                if (e.NewValue.Equals(System.Windows.Forms.CheckState.Checked)) {
                    clientNode.Attributes.GetNamedItem("SELECTED").Value = "Y";
                } else {
                    clientNode.Attributes.GetNamedItem("SELECTED").Value = "N";
                }
            } else if (m_ListView.Items[e.Index].Tag is lornevia.data.model.DataNavigator) {
                lornevia.data.model.DataNavigator series 
                    = (lornevia.data.model.DataNavigator) m_ListView.Items[e.Index].Tag;
                // The mark is set on the series data set reached through the navigator, keyed by
                // contextAspect and selectedAspect.
                if (e.NewValue.Equals(System.Windows.Forms.CheckState.Checked)) {
                    ((lornevia.data.model.DataSet) series.dataEntity()).
                        aspects(contextAspect).@set(selectedAspect, "Y");
                } else {
                    ((lornevia.data.model.DataSet) series.dataEntity()).
                        aspects(contextAspect).@set(selectedAspect, "N");
                }
            }
        }
        /// <summary>
        /// Raised as the list's window is torn down; the flag stops ItemCheck from writing marks
        /// from then on.
        /// </summary>
        private void m_ListView_HandleDestroyed(System.Object sender, System.EventArgs e) {
            iAmDestroyed = true;
        }
        private void m_ListView_ColumnWidthChanged(System.Object sender, 
                System.Windows.Forms.ColumnWidthChangedEventArgs e) {
            // Index -1 names no column, so there is nothing to store.
            if (e.ColumnIndex == -1) {
                return;
            }
            Object columns = ((ListView)sender).Columns;
            ColumnHeader columnH = ((System.Windows.Forms.ListView.ColumnHeaderCollection)columns)[e.ColumnIndex];
            int width = columnH.Width;
            lornevia.data.model.DataSet currentColumn 
                = (lornevia.data.model.DataSet) columnH.Tag;
            // The -1 default makes a description without a width always differ, so it gets one.
            // For example, resizing to 120 over a stored 100 writes 120, while an unchanged 100 is
            // not rewritten.
            if (currentColumn != null 
                    && width != currentColumn.getIntAt
                            (StudyListBrowser.Model.ListColumn.columnWidth, 0, -1)) {
                currentColumn.setAt
                        (StudyListBrowser.Model.ListColumn.columnWidth, 0, width);
            }
        }
        //endregion
        //region Private methods
        private void getColumnsDefinitions() {
            // Works only with a CStudyListForm controller whose model is non-null; otherwise the
            // map keeps its previous contents.
            if (m_oController != null && m_oController is CStudyListForm) {
                lornevia.data.model.DataSet cd 
                    = ((CStudyListForm) m_oController).getModel();
                if (cd == null) {
                    return;
                }
                // Cleared only once the model is known, then refilled so that each modality listed
                // in a series description maps, upper-cased, to that whole description. A modality
                // listed in two descriptions ends up with the later one: "ct" in the first and
                // "CT" in the second both give the key CT, which keeps the second.
                modalityColumnDefinition.clear();
                lornevia.data.model.SequenceAttribute dDSeriesDescList 
                    = (lornevia.data.model.SequenceAttribute) 
                            cd.@get(StudyListBrowser.Model.seriesDescription);
                java.util.Iterator itr = dDSeriesDescList.iterator();
                while (itr.hasNext()) {
                    lornevia.data.model.DataSet dDSeriesDesc 
                        = (lornevia.data.model.DataSet) itr.next();
                    if (dDSeriesDesc.contains
                            (StudyListBrowser.Model.modalities)) {
                        for (int i = 0; i < dDSeriesDesc.sizeOf
                                    (StudyListBrowser.Model.modalities); i++) {
                            String key = dDSeriesDesc.getStringAt
                                    (StudyListBrowser.Model.modalities, i);
                            modalityColumnDefinition.put
                                (key.ToUpper(), dDSeriesDesc);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Leaves the list as it is when any row is checked. Otherwise it checks rows in order and
        /// casts each Tag to an XML node. bOneSelected stays false in the second loop, so only the
        /// break stops it early, once a row's ClientNode has a SELECTED attribute, which is then
        /// set to "Y".
        /// </summary>
        private void ensureOneSelectedItem() {
            System.Collections.IEnumerator e 
                = m_ListView.Items.GetEnumerator();
            bool bOneSelected = false;
            while (e.MoveNext() && !bOneSelected) {
                bOneSelected 
                    = ((ListViewItem) e.Current).Checked;
            }
            if (!bOneSelected) {
                e = m_ListView.Items.GetEnumerator();
                while (e.MoveNext() && !bOneSelected) {
                    ListViewItem lv_item = (ListViewItem) e.Current;
                    // When the list has a handle, setting Checked raises ItemCheck, whose handler
                    // creates the ClientNode and SELECTED attribute for XML rows before the test
                    // below.
                    lv_item.Checked = true;
                    System.Xml.XmlNode series 
                                = (System.Xml.XmlNode) lv_item.Tag;
                    System.Xml.XmlNode clientNode 
                                = series.SelectSingleNode("ClientNode");
                    if (clientNode != null 
                            && clientNode.Attributes.GetNamedItem("SELECTED") != null) {
                        clientNode.Attributes.GetNamedItem("SELECTED").Value 
                                = "Y";
                        break;
                    }
                }
            }
        }
        //endregion
        //region LocaleResourceManager
        /// <summary>
        /// Retrieves a resource string using a supplied key. The resource string
        /// will be in the language of the user session.
        /// </summary>
        /// <param name="key">
        /// The key for identifying the resource.
        /// </param>
        /// <returns>
        /// The resource string.
        /// </returns>
        public virtual String getStringResource(String key) {
            // Looks up the key in the resource set named by fileBase for this control's runtime
            // type, through the manager shared by all instances.
            String text = getLrmInstance().getStringResource
                    (klass, fileBase, key);
            return text;
        }
        /// <summary>
        /// get LocaleResourceManager instance.
        /// </summary>
        private static lornevia.util.LocaleResourceManager getLrmInstance() {
            // Checked again under the lock, so concurrent first calls bind the manager only once.
            // If binding returns null, the slot stays empty and the next call tries again.
            if (lrm[0] == null) {
                lock(lrm) {
                    if (lrm[0] == null) {
                        lrm[0] 
                            = ((lornevia.util.LocaleResourceManager) 
                                lornevia.core.ContextBroker.bindToObject
                                        ("#LocaleResourceManager"));
                    }
                }
            }
            return lrm[0];
        }
        /// <summary>
        /// Helper class implementing the IComparer interface. This is used when
        /// sorting the ordinal numbers associated with the columns.
        /// </summary>
        public class ListColumnComparer : System.Collections.IComparer {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private SeriesListCtrl outer;
            /// <summary>
            /// Orders column descriptions by ordinal, counting a missing ordinal as 0. Ordinals 1
            /// and 3 give -1, 3 and 1 give 1, and equal ordinals give 0, so columns that share an
            /// ordinal have no fixed order between them.
            /// </summary>
            public virtual int Compare(Object o1, Object o2) {
                int ordinal1 
                    = ((lornevia.data.model.DataSet) o1).getIntAt
                            (StudyListBrowser.Model.ListColumn.ordinal, 0, 0);
                int ordinal2 
                    = ((lornevia.data.model.DataSet) o2).getIntAt
                            (StudyListBrowser.Model.ListColumn.ordinal, 0, 0);
                int result = -1;
                if (ordinal1 < ordinal2) {
                    result = -1;
                } else {
                    result = ordinal1 <= ordinal2 ? 0 : 1;
                }
                return result;
            }
            public ListColumnComparer(SeriesListCtrl owner) {
                outer = owner;
            }
        }
        //endregion
    }
}
