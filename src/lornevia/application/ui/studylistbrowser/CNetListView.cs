using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.Reflection;

using lornevia.application.interop;
using System.Drawing.Drawing2D;

namespace lornevia.application.ui.studylistbrowser
{

    public partial class CNetListView : WndProcListView
    {
    	/// <summary>
    	/// GetSelectedXmlNodes compares these values with ListViewItem.ImageIndex, so each constant
    	/// doubles as an index into the small image list set through SetImageList; only 1 and 5
    	/// make a selected study pull its Priors into the selection result.
    	/// </summary>
    	[Serializable()]
    	public class ItemType
    	{
    		public const Int32 ITEM_NO_PRIORS = 0;
    		public const Int32 ITEM_HAS_PRIORS = 1;
    		public const Int32 ITEM_HAS_PRIORS_EXPANDED = 2;
    		public const Int32 ITEM_PRIOR = 3;
    		public const Int32 ITEM_STAT_NO_PRIORS = 4;
    		public const Int32 ITEM_STAT_HAS_PRIORS = 5;
    		public const Int32 ITEM_STAT_HAS_PRIORS_EXPANDED = 6;
    	}
    
    	/// <summary>
    	/// AdviceForSort takes 1 for a primary sort and treats every other value as secondary,
    	/// matching Primary and Secondary here.
    	/// </summary>
    	public class eSortType
    	{
    		public const Int32 None = 0;
    		public const Int32 Primary = 1;
    		public const Int32 Secondary = 2;
    	}
    
    	private const Int32 ICON_WIDTH = 34;
    
    	/// <summary>
    	/// Controller whose public methods are looked up by name with reflection
    	/// (UpdateSelectedStudiesNumber, LoadAllSelectedPatients, menu and column handlers); the
    	/// column, model and custom-menu code also casts it to CStudyListForm, so it must be that
    	/// type there.
    	/// </summary>
    	private System.Object m_oController = null;
    	/// <summary>
    	/// Set only by the XML overload of Init. While it is null, UpdateConfig, GetContextMenu,
    	/// column removal and column insertion return without doing anything, and the header menu
    	/// leaves out Remove Column and Insert Column.
    	/// </summary>
    	private System.Xml.XmlNode m_XmlConfigNode = null;
    	/// <summary>
    	/// Selected items in the order the user picked them, kept by
    	/// NetListView_SelectedIndexChanged; when it holds anything, GetSelectedXmlNodes numbers
    	/// studies from it instead of from SelectedItems, whose order follows the list rather than
    	/// the clicks.
    	/// </summary>
    	private System.Collections.ArrayList m_SavedSelectedItems = new System.Collections.ArrayList();
    	/// <summary>
    	/// Raised between BeginSaveSelectionOrder and EndSaveSelectionOrder so the selection
    	/// handler keeps updating m_SavedSelectedItems even for a multi-item selection made without
    	/// Ctrl, which otherwise clears it.
    	/// </summary>
    	private System.Boolean m_bForceSaveSelectionOrder = false;
    	/// <summary>
    	/// Static, so one instance's StartQuerying holds back the sorting in AdviceForSort and
    	/// performSort in every instance until EndQuerying.
    	/// </summary>
    	private static bool m_bIsLoading = false;
    
    	/// <summary>
    	/// Primary comparer: a column index into Columns plus an order. While it is null, Sort only
    	/// resets the sort indices and sorts nothing.
    	/// </summary>
    	CListViewItemComparer m_PrimaryItemComparer = null;
    	/// <summary>
    	/// Optional comparer applied before the primary one in Sort; null means a single-key sort.
    	/// </summary>
    	CListViewItemComparer m_SecondaryItemComparer = null;
    	System.ComponentModel.Container components = null;
    
    	/// <summary>
    	/// Indices last passed to setPrimarySortColumn and setSecondarySortColumn, -1 for none;
    	/// UpdateConfig uses the primary one, not the comparer's column, to decide which XML node
    	/// gets SortType Primary.
    	/// </summary>
    	private Int32 m_nPrimarySortColumn = -1;	// last primarysort column
    	private Int32 m_nSecondarySortColumn = -1;	// last secondarysort column
    	/// <summary>
    	/// Column and order that performSort restores; set from the XML column marked SortType
    	/// Primary and replaced on each header click on a column other than 0.
    	/// </summary>
    	private Int32 m_PreferPrimarySortColumn = -1;
    	private SortOrder m_PreferPrimarySortOrder = System.Windows.Forms.SortOrder.None;
    
    	/// <summary>
    	/// Item hit by the last left or right mouse-down; passed as the item argument to the menu
    	/// handlers and column event handlers.
    	/// </summary>
    	public CListViewItem m_LastClickedItem = null;
    	/// <summary>
    	/// Header index under the last header right-click, used by the header menu handlers; column
    	/// insertion raises it by one and column removal clamps it to the column count.
    	/// </summary>
    	private Int32 m_LastClickedCol = -1;
    
    	/// <summary>
    	/// Maps the T0020000D value of an item's Tag node to an ArrayList of CListViewItem; one key
    	/// can hold several items. Entries are not touched when Items is emptied, which lets the
    	/// show-all handler refill the list from here.
    	/// </summary>
    	private System.Collections.Hashtable m_ListViewHelper = new System.Collections.Hashtable();
    
    	/// <summary>
    	/// Bold and italic variants built from m_RegularFont in the constructor and rebuilt at 8.25
    	/// points by FontChangedOnDemand.
    	/// </summary>
    	Font m_FontForHighPriorityItems = null;
    	Font m_FontForInnerItems = null;
    	Font m_WebdingsFont;
    	Font m_WingdingsFont;
    	Font m_RegularFont;
        /// <summary>
        /// Read once from the multiselect preference, default true; when false,
        /// SelectedIndexChanged runs its own same-patient selection logic.
        /// </summary>
        bool multiselect;
        /// <summary>
        /// Set while SelectedIndexChanged re-selects items itself, so the events raised by those
        /// changes skip the selection rebuilding and don't recurse.
        /// </summary>
        bool processingMultiStudySelect = false;
    	bool isActiveSelectSamePatient = false;
        /// <summary>
        /// Distinct from the inherited SelectedItems, differing only in case: the items gathered by
        /// the single-select same-patient logic, in click order, where the first one sets the
        /// patient values all later ones must match.
        /// </summary>
        private System.Collections.ArrayList selectedItems = new System.Collections.ArrayList();
        /// <summary>
        /// One-slot array used both as the lazily filled cache for the resource manager and as its
        /// lock object; static, so all instances share one manager.
        /// </summary>
        private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];

        // For RegistyResource Strings
            private java.lang.Class klass;
            /// <summary>
            /// Resource base name passed with klass to the resource manager; the constructor sets
            /// both before the first getStringResource call.
            /// </summary>
            private String fileBase;
            /// <summary>
            /// Double-checked locking: the unlocked test skips the lock once the slot is filled,
            /// and the second test inside the lock stops two threads from both binding. Returns
            /// whatever the broker bound, cast to the manager type.
            /// </summary>
            private static lornevia.util.LocaleResourceManager getLrmInstance() {
                if (lrm[0] == null) {
                    lock (lrm) {
                        if (lrm[0] == null) {
                            lrm[0] = (lornevia.util.LocaleResourceManager)
                                    lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                        }
                    }
                }
                return lrm[0];
            }

            /// <summary>
            /// Looks up key in the fileBase resources for this control's class; font families and
            /// menu captions all come through here, so klass and fileBase must already be set.
            /// </summary>
            private String getStringResource(String key) {
                return getLrmInstance().getStringResource(klass, fileBase, key);
            }

    	/// <summary>
    	/// Order matters: InitializeComponent wires the event handlers, then klass and fileBase are
    	/// set because every getStringResource call below needs them.
    	/// </summary>
    	public CNetListView()
    	{
    		InitializeComponent();
    
            klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
            fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";

    		m_WebdingsFont = new Font(getStringResource("WebdingsFontFamily"), 12f);
    		m_WingdingsFont = new Font(getStringResource("WebdingsFontFamily"), 12f);
    		// The bold and italic fonts below derive from this one, keeping its family and
    		// 9.75-point size.
    		m_RegularFont = new Font(getStringResource("MicrosoftSansSerifFontFamily"), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
    		m_FontForHighPriorityItems = new Font(m_RegularFont, FontStyle.Bold);
    		m_FontForInnerItems = new Font(m_RegularFont, FontStyle.Italic);
    		multiselect = lornevia.util.Preference.getBoolean(klass, "multiselect", true);

    	}

    	public virtual void SetExStyles()
    	{
    	}
    
        /// <summary>
        /// Rebuilds the columns from xmlConfig: clears the list and helper table, resets the sort
        /// indices, then creates one CColumnHeader per column node whose Width isn't 0, in
        /// ascending Ordinal order, with width and visibility from the model and sort settings from
        /// the node attributes.
        /// </summary>
        public virtual void Init(System.Xml.XmlNode xmlConfig, object oController)
        {

            Clear();
            m_nPrimarySortColumn = -1;
            m_nSecondarySortColumn = -1;
            this.ClearHelper();

            View = View.Details;

            m_XmlConfigNode = xmlConfig;
            m_oController = oController;

            
            // Counts the columns that will be shown; the loop below stops once that many headers
            // are filled.
            XmlNodeList xmlNodeList = xmlConfig.SelectNodes("Columns/Column[@Width!=\"0\"]");
            int nTotalDisplayedColumns = xmlNodeList.Count;
            CColumnHeader[] cH = new CColumnHeader[nTotalDisplayedColumns];
            int nIndex = 0;
            int j = 0;
            // j walks Ordinal values 0, 1, 2 and so on, skipping values no node carries. Example:
            // shown columns with Ordinal 0, 2 and 5 give a count of 3; j takes 0 to 5 and the loop
            // ends with nIndex at 3.
            while (nIndex < nTotalDisplayedColumns)
            {
                string strxPath = "Columns/Column[@Ordinal=\"" + j + "\"]";
                xmlNodeList = xmlConfig.SelectNodes(strxPath);
                j++;
                if (xmlNodeList.Count == 0)
                    continue;

                for (int i = 0; i < xmlNodeList.Count; i++)
                {
                    XmlNode node = xmlNodeList.Item(i);
                    // Same filter as the count above, so only counted nodes take a slot in cH.
                    if (Convert.ToInt32(node.Attributes.GetNamedItem("Width").Value) == 0)
                    {
                        continue;
                    }

                    //--- table driven ---
                    lornevia.data.model.SequenceAttribute studyListColumns = (lornevia.data.model.SequenceAttribute)
                        ((CStudyListForm)m_oController).getModel().get(StudyListBrowser.Model.studyListColumns);
                    // The model entry whose identity equals this node's Ident supplies width and
                    // visibility; element [0] is taken without a check, so such an entry is
                    // expected to exist. A width is applied only when the entry is visible,
                    // otherwise the header keeps the width CColumnHeader took from the node.
                    String nodeIdent = node.Attributes.GetNamedItem("Ident").Value;
                    lornevia.data.model.DataSet listColumn = (lornevia.data.model.DataSet) studyListColumns.select(
                            ".//studylistbrowser:ListColumn[studylistbrowser:studyListColumn.identity = '" + nodeIdent + "']")[0];
                    int	iWidth = listColumn.getIntAt(StudyListBrowser.Model.ListColumn.columnWidth, 0);
                    bool bVisible = listColumn.getBooleanAt(StudyListBrowser.Model.ListColumn.visibility, 0, false);
                    //--- table driven ---

                    StudyListXmlUtil.resolveItem(node, "Name");

                    cH[nIndex] = new CColumnHeader(node);
                    if (bVisible)
                        cH[nIndex].Width = iWidth;

                    // A column needs a Sortable attribute, whatever its value, to get a comparer
                    // type or a sort. Comparer type codes: Date gives 1, Integer gives 2, a
                    // missing or other ComparerType gives 0.
                    if (node.Attributes.GetNamedItem("Sortable") != null)
                    {
                        int nComparerType = 0;
                        if (node.Attributes.GetNamedItem("ComparerType") != null)
                        {
                            string strComparerType = node.Attributes.GetNamedItem("ComparerType").Value;
                            if (strComparerType.Equals("Date"))
                                nComparerType = 1;
                            else if (strComparerType.Equals("Integer"))
                                nComparerType = 2;
                        }
                        cH[nIndex].setComparerType(nComparerType);
                        if (node.Attributes.GetNamedItem("Sort") != null)
                        {
                            // SortType Primary makes this the primary comparer and the preferred
                            // primary column; a Sort attribute with any other or no SortType makes
                            // it secondary. Any Sort value but Ascending means Descending. The
                            // comparer column is nIndex, the header's position in cH, and when
                            // several nodes qualify the last one wins.
                            if (node.Attributes.GetNamedItem("SortType") != null && node.Attributes.GetNamedItem("SortType").Value.Equals("Primary"))
                            {
                                m_PrimaryItemComparer = new CListViewItemComparer(nIndex, nComparerType, SortOrder.None);
                                if (node.Attributes.GetNamedItem("Sort").Value.Equals("Ascending"))
                                    m_PrimaryItemComparer.setSortingOrder(SortOrder.Ascending);
                                else
                                    m_PrimaryItemComparer.setSortingOrder(SortOrder.Descending);
                                m_PreferPrimarySortColumn = nIndex;
                                m_PreferPrimarySortOrder = m_PrimaryItemComparer.getSortingOrder();
                                cH[nIndex].setSortingOrder(m_PrimaryItemComparer.getSortingOrder());
                            }
                            else
                            {
                                m_SecondaryItemComparer = new CListViewItemComparer(nIndex, nComparerType, SortOrder.None);
                                if (node.Attributes.GetNamedItem("Sort").Value.Equals("Ascending"))
                                    m_SecondaryItemComparer.setSortingOrder(SortOrder.Ascending);
                                else
                                    m_SecondaryItemComparer.setSortingOrder(SortOrder.Descending);
                                cH[nIndex].setSortingOrder(m_SecondaryItemComparer.getSortingOrder());
                            }
                        }
                    }
                    nIndex++;
                }
            }
            // Headers are added in one call after all are built, so column indices match the
            // nIndex values the comparers hold.
            Columns.AddRange(cH);
    	}
    
    
        /// <summary>
        /// Builds the columns from a data-model definition instead of XML with the same reset
        /// steps, but m_XmlConfigNode is left as it was and m_PreferPrimarySortColumn is not set,
        /// so performSort gets no column from this path.
        /// </summary>
        public virtual void Init(lornevia.data.model.DataSet columnDefinition, object oController)
    	{
    		Clear();
    		m_nPrimarySortColumn = -1;
    		m_nSecondarySortColumn = -1;
    		this.ClearHelper();
    
    		View = View.Details;
    
    		m_oController = oController;
    
            // it seems the definition is always in sorted order. we don't really have to sort them
            // we are sorting them again just to make sure ... can't see how it harms the performance much.
            lornevia.data.model.DataEntity[]remainingColumnDefinition = columnDefinition.select(
            			"studylistbrowser:seriesListColumns/studylistbrowser:ListColumn");
    		//sort the param by column index(can't suppose the param is sorted by column index in SeriesListCtrl.xml)
            ArrayList tmp = new ArrayList(remainingColumnDefinition.Length);
            // Copies the entries into an ArrayList so ListColumnComparer can order them before the
            // headers are built.
            for (int i = 0; i < remainingColumnDefinition.Length; i++)
                tmp.Add(remainingColumnDefinition[i]);
            tmp.Sort(new SeriesListCtrl.ListColumnComparer(new SeriesListCtrl()));

            int maxCount = remainingColumnDefinition.Length;
            CColumnHeader[] cH = new CColumnHeader[maxCount];
            //add the columns with defined order  			
            int level = 0;
            for (int j = 0; j < tmp.Count; j++)
            {

                //construct a column like below:
                //<Column Name="CustomizableField01" Width="0" Clearable="Yes" ComparerType="Integer" />
                lornevia.data.model.DataSet rawcolumn = (lornevia.data.model.DataSet) tmp[j];

                // A missing width reads as -1, so columns with no width, width 0 or a negative
                // width are left out and take no slot.
                if (rawcolumn.getIntAt(StudyListBrowser.Model.ListColumn.columnWidth, 0, -1) <= 0)
                    continue;
                cH[level] = new CColumnHeader(rawcolumn);

                // Only the presence of sortable matters, not its value.
                if (rawcolumn.contains(StudyListBrowser.Model.ListColumn.sortable)            //the column is sortable
                    // sorttype not required
                    // sortdirection not required
                    )
                {
                    // Same codes as the XML overload: Date gives 1, Integer gives 2, anything else
                    // 0.
                    int nComparerType = 0;
                    if (rawcolumn.contains(StudyListBrowser.Model.ListColumn.comparerType))
                    {
                        // comparertype not required
                        String compareType = rawcolumn.getStringAt(StudyListBrowser.Model.ListColumn.comparerType, 0, "");
                        if ( "Date".Equals(compareType))
                            nComparerType = 1;
                        else if ("Integer".Equals( compareType))
                            nComparerType = 2;
                    }
                    cH[level].setComparerType(nComparerType);
                    if (rawcolumn.contains(StudyListBrowser.Model.ListColumn.sortType))
                    {
                        // Unlike the XML path, sort type and direction compare ignoring case; any
                        // sortType other than Primary, including an empty one, gives the secondary
                        // comparer.
                        if ("Primary".Equals(rawcolumn.getStringAt(StudyListBrowser.Model.ListColumn.sortType, 0, ""), StringComparison.CurrentCultureIgnoreCase))
                        {
                            m_PrimaryItemComparer = new CListViewItemComparer(level, nComparerType, SortOrder.None);
                            if ("Ascending".Equals(rawcolumn.getStringAt(StudyListBrowser.Model.ListColumn.sortDirection, 0, ""), StringComparison.CurrentCultureIgnoreCase))
                                m_PrimaryItemComparer.setSortingOrder(SortOrder.Ascending);
                            else
                                m_PrimaryItemComparer.setSortingOrder(SortOrder.Descending);
                            cH[level].setSortingOrder(m_PrimaryItemComparer.getSortingOrder());
                        }
                        else
                        {
                            m_SecondaryItemComparer = new CListViewItemComparer(level, nComparerType, SortOrder.None);
                            if ("Ascending".Equals(rawcolumn.getStringAt(StudyListBrowser.Model.ListColumn.sortDirection, 0, ""), StringComparison.CurrentCultureIgnoreCase))
                                m_SecondaryItemComparer.setSortingOrder(SortOrder.Ascending);
                            else
                                m_SecondaryItemComparer.setSortingOrder(SortOrder.Descending);
                            cH[level].setSortingOrder(m_SecondaryItemComparer.getSortingOrder());
                        }
                    }
                }
                level++;
            }
            // level counts the headers actually built. Example: five definitions with two of width
            // 0 give level 3, so cH is cut to three entries and AddRange gets no nulls.
            if (level < maxCount)
                Array.Resize(ref cH, level);
    		this.Columns.AddRange(cH);
            // Width -2 sizes a column to its header text; on the last column WinForms stretches it
            // to fill the remaining width of the control.
            this.Columns[this.Columns.Count - 1].Width = -2;
                      
    	}
    
    
    	public virtual void SetImageList(System.Windows.Forms.ImageList imageList)
    	{
    		this.SmallImageList = imageList;
    	}
    
    	// updates the tag value of the item whose key equals to <code>strKey</code>
    	// in the helper table
    	public virtual void UpdateTagValue(System.String strKey, System.String strTag, System.String strNewValue)
    	{
    		// Any null argument or unknown key makes this a no-op. For every item under the key,
    		// the attribute is written into the item's Tag XML node, created if missing, and then
    		// UpdateSubItem is called with the attribute name.
    		if (strKey != null && strTag != null && strNewValue != null && m_ListViewHelper.ContainsKey(strKey))
    		{
    			System.Collections.ArrayList items = (System.Collections.ArrayList)m_ListViewHelper[strKey];
    			for (int i = 0; i < items.Count; i++)
    			{
                    CListViewItem item = (CListViewItem)items[i];					
    				System.Xml.XmlNode xmlNode = (System.Xml.XmlNode)item.Tag;
    				System.Xml.XmlAttribute attr = (System.Xml.XmlAttribute)xmlNode.Attributes.GetNamedItem(strTag);
    				if (attr == null)
    				{
    					attr = xmlNode.OwnerDocument.CreateAttribute(strTag);
    					xmlNode.Attributes.Append(attr);
    				}
    				attr.Value = strNewValue;
    				item.UpdateSubItem(strTag);
    			}
    		}
    	}
        //update data connected with this node
        public virtual void UpdateItemsFromStudyNode(XmlNode origStudyNode, XmlNode updatedStudyNode)
        {
            // Items are found under the original node's T0020000D; if the updated node carries a
            // different value, the same item list moves to the new key. Hashtable.Add throws if
            // the new key already has an entry.
            if (origStudyNode != null && updatedStudyNode != null)
            {
                //get the orginal key
                String orgKey    = origStudyNode.Attributes.GetNamedItem("T0020000D").Value;
                if (m_ListViewHelper.ContainsKey( orgKey ))
                {
                    ArrayList items = (ArrayList)m_ListViewHelper[orgKey];
                    //change the hashtable key if it already changed
                    if (updatedStudyNode.Attributes.GetNamedItem("T0020000D").Value != orgKey)
                    {
                        m_ListViewHelper.Remove(orgKey);
                        m_ListViewHelper.Add(updatedStudyNode.Attributes.GetNamedItem("T0020000D").Value, items);
                    }                 
                    //update the modified fields
                    for (int i = 0; i < items.Count; i++)
                    {
                        CListViewItem item = (CListViewItem)items[i];
                        //assign the new node only if it's different than the old node
                        if (item.Tag != updatedStudyNode)
                            item.Tag = updatedStudyNode;                        
                        item.UpdateAllSubItems();
                    }
                }
            }

        }

    	// given a key, returns an array list containing all the listview items with that key
    	public virtual System.Collections.ArrayList GetListViewItemsForKey(System.String strKey)
    	{
    		// Returns a fresh list, so the caller can change it without touching the helper table;
    		// empty for a null or unknown key.
    		System.Collections.ArrayList lstItems = new System.Collections.ArrayList();
    		if (strKey != null && m_ListViewHelper.ContainsKey(strKey))
    		{
    			System.Collections.ArrayList lstHelperReferences = (System.Collections.ArrayList)m_ListViewHelper[strKey];
    			for (int i = 0; i < lstHelperReferences.Count; i++)
    			{
    				CListViewItem item = (CListViewItem)lstHelperReferences[i];
    				lstItems.Add(item);
    			}
    		}
    		return lstItems;
    	}
    
    	// returns true if the helper table contains this study key, false otherwise
    	public virtual bool StudyAlreadyInStudyList(System.String strKey)
    	{
    		// True only for a non-null key already in the helper table; it says nothing about
    		// whether the item is currently in Items.
    		if ( strKey != null && m_ListViewHelper.ContainsKey(strKey))
    			return true;
    
    		return false;
    	}
    
    	public virtual System.Collections.Hashtable GetSelectedXmlNodes()
    	{
    		// Result maps T0020000D to the study node. A Hashtable keeps no order, so the
    		// selection order goes into each node instead: a ClientNode child gets SELECTED=Y and
    		// ORDER, counted from 1 across priors and selected studies together.
    		System.Collections.Hashtable tbResult = new System.Collections.Hashtable(SelectedItems.Count);
    		System.Collections.IList lstSelectedItems;
    		// Click order wins when it was tracked; otherwise the list order of SelectedItems is
    		// used.
    		if (m_SavedSelectedItems.Count > 0)
    			lstSelectedItems = m_SavedSelectedItems;
    		else
    			lstSelectedItems = SelectedItems;
    		int nOrder = 0;
    		for (int i = 0; i < lstSelectedItems.Count; i++)
    		{
    			System.Windows.Forms.ListViewItem item = (System.Windows.Forms.ListViewItem)lstSelectedItems[i];
    
    			System.Xml.XmlNode stydyNode = (System.Xml.XmlNode)item.Tag;
    			//---for client node---
    			if (item.ImageIndex == ItemType.ITEM_HAS_PRIORS || item.ImageIndex == ItemType.ITEM_STAT_HAS_PRIORS)
    			{
    				System.Xml.XmlNode priors = stydyNode.SelectSingleNode("Priors");
    				if (priors != null && priors.ChildNodes.Count > 0)
    				{
    					System.Xml.XmlNodeList priorNodes = priors.SelectNodes("Prior");
    					for (int j = 0; j < priorNodes.Count; j++)
    					{
    						System.Xml.XmlNode priorNode = priorNodes.Item(j);
    						String strPath = "Priors/Study[@T0020000D=\"" + priorNode.Attributes.GetNamedItem("T0020000D").Value + "\"]";
    						// Each Prior entry names a Study by T0020000D, looked up under Priors
    						// of the selected study's parent node; the referenced study is
    						// expected to exist there.
    						System.Xml.XmlNode priorStudynode = stydyNode.ParentNode.SelectSingleNode(strPath);
    						System.Xml.XmlNode priorClientNode = priorStudynode.SelectSingleNode("ClientNode");
    						if (priorClientNode == null)
    						{
    							priorClientNode = priorStudynode.OwnerDocument.CreateElement("ClientNode");
    							priorStudynode.AppendChild(priorClientNode);
    						}
    						
    						// XmlAttributeCollection.Append replaces an existing attribute of the
    						// same name, so repeated calls rewrite SELECTED and ORDER instead of
    						// adding copies.
    						System.Xml.XmlAttribute selectedAttr = priorClientNode.OwnerDocument.CreateAttribute("SELECTED");    						
    						selectedAttr.Value = Convert.ToString("Y");
    						priorClientNode.Attributes.Append(selectedAttr);
    
    						System.Xml.XmlAttribute orderAttr = priorClientNode.OwnerDocument.CreateAttribute("ORDER");    						
    						orderAttr.Value = System.Convert.ToString(++nOrder);
    						priorClientNode.Attributes.Append(orderAttr);
    
    						String strPriorItemKey = priorStudynode.Attributes.GetNamedItem("T0020000D").Value;
    						// A prior already in the result, for instance one shared by two
    						// selected studies, is added only once, though its ORDER is rewritten
    						// with the later number.
    						if (!tbResult.ContainsKey(strPriorItemKey))
    							tbResult.Add(strPriorItemKey, priorStudynode);
    					}
    				}
    			}
    			
    			System.Xml.XmlNode clientNode = stydyNode.SelectSingleNode("ClientNode");
    			if (clientNode == null)
    			{
    				clientNode = stydyNode.OwnerDocument.CreateElement("ClientNode");
    				stydyNode.AppendChild(clientNode);
    			}
    			
    			System.Xml.XmlAttribute selectedAttribute = clientNode.OwnerDocument.CreateAttribute("SELECTED");
    			selectedAttribute.Value = Convert.ToString("Y");
    			clientNode.Attributes.Append(selectedAttribute);
    			
    			System.Xml.XmlAttribute orderAttribute = clientNode.OwnerDocument.CreateAttribute("ORDER");
    			orderAttribute.Value = System.Convert.ToString(++nOrder);
    			clientNode.Attributes.Append(orderAttribute);
    		
    			String strItemKey = stydyNode.Attributes.GetNamedItem("T0020000D").Value;
    			if (!tbResult.ContainsKey(strItemKey))
    				tbResult.Add(strItemKey, item.Tag);					
    		}
    		return tbResult;
    	}
    
    	public virtual void RemoveItem(System.Windows.Forms.ListViewItem item)
    	{
    		// Null is ignored. The item's Tag must be an XML node with T0020000D; only this exact
    		// item leaves the key's list, the key is dropped once its list is empty, and the item
    		// then leaves Items.
    		if (item == null)
    			return;
    
    		String strKey = ((System.Xml.XmlNode)item.Tag).Attributes.GetNamedItem("T0020000D").Value;
    		if (m_ListViewHelper.ContainsKey(strKey))
    		{
    			System.Collections.ArrayList helperReferences = (System.Collections.ArrayList)m_ListViewHelper[strKey];
    			for (int i = 0; i < helperReferences.Count; i++)
    			{
    				CListViewItem tempItem = (CListViewItem)helperReferences[i];
    				if (tempItem == item)
    				{
    					helperReferences.Remove(tempItem);
    					break;
    				}
    			}
    			if (helperReferences.Count == 0)
    				m_ListViewHelper.Remove(strKey);
    		}
    		Items.Remove(item);
    	}
    
    	// removes items from <code>range</code> collection from the list control
    	// only works when display mode is "AllInOne"
    	public virtual void RemoveInnerRange(System.Collections.ArrayList range)
    	{
    	}	
    
    	public virtual void ClearHelper()
    	{
    		m_ListViewHelper.Clear();
    	}
    
    	public virtual void ResetSortingColumns()
    	{ 
    		// Clears only the indices; the comparers stay, so the next Sort sets both indices
    		// again from them.
    		m_nPrimarySortColumn = -1;
    		m_nSecondarySortColumn = -1;		
    	}
    
    public virtual void ClearSelection()
    {
        // Clears both the tracked click order and the control's selection, then asks the
        // controller, if it has a public UpdateSelectedStudiesNumber, to refresh with true.
        m_SavedSelectedItems.Clear();
        if (this.SelectedItems != null)
        {
            this.SelectedItems.Clear();
        }
        if (m_oController != null)
        {
            System.Type cType = m_oController.GetType();
            MethodInfo mi = cType.GetMethod("UpdateSelectedStudiesNumber");
            if (mi != null)
                mi.Invoke(m_oController, new object[] { new java.lang.Boolean(true) });
        }
    }
    
    public virtual void BeginSaveSelectionOrder()
    {
        m_bForceSaveSelectionOrder = true;
    }
    
    public virtual void EndSaveSelectionOrder()
    {
        m_bForceSaveSelectionOrder = false;
    }
    
    	public virtual void StartQuerying()
    	{
    		// Turns off built-in sorting so added items stay in insertion order, and sets the
    		// shared loading flag so header clicks and performSort only update comparers without
    		// sorting.
    		m_bIsLoading = true;
    		Sorting = SortOrder.None;
    		ListViewItemSorter = null;
    	}
    
    	public virtual void EndQuerying(bool bSort)
    	{
    		// Clears the flag for all instances; with bSort the secondary and primary comparers
    		// are applied once.
    		m_bIsLoading = false;
    
    		if (bSort)
                Sort(true);
    	}
    
    	public virtual void UpdateConfig()
    	{
    		// Writes the current layout back to the XML config: every NotLicensed flag is dropped,
    		// and for each display slot i the matching node gets Ordinal i, the current width, and
    		// Sort and SortType for the primary and secondary columns, with both removed from
    		// every other column.
    		if (m_XmlConfigNode == null)
    			return;
    
    		// Remove the "NotLicensed" flag of all nodes
    		XmlNodeList columnNodes = m_XmlConfigNode.SelectNodes("Columns/Column[@NotLicensed=\"Y\"]");
    		for (int i = 0; i < columnNodes.Count; i++)
    		{
    			XmlNode node = columnNodes.Item(i);
    			XmlAttribute attr = (XmlAttribute)node.Attributes.GetNamedItem("NotLicensed");
    			if (attr != null)
    				node.Attributes.Remove(attr);
    		}

    		//Find the xml attributes accordingly
    		//Somehow the column order in listview.columns differs from its sequence in xml, so we need to 
    		//convert the sequence order number to the index number refered
    		for (int i = 0; i < Columns.Count; i++)
    		{
                // nSequenceOrder is the Columns index OrderToIndex returns for slot i; the node is
                // found by that header's Ident, so each shown header needs a node. Writing Ordinal
                // i lets the XML Init rebuild columns in their displayed order. Example: the
                // primary column at Columns index 3 shown in slot 1 gets Ordinal 1, Sort and
                // SortType Primary.
                int nSequenceOrder = OrderToIndex(i);
                CColumnHeader c = (CColumnHeader)Columns[nSequenceOrder];
    			String strxPath = "Columns/Column[@Ident=\"" + c.getIdent() + "\"]";
    			XmlNode node = m_XmlConfigNode.SelectSingleNode(strxPath);
                //in preferences, the ordinals are index, don't need to sort again 
    			node.Attributes.GetNamedItem("Ordinal").Value = Convert.ToString(i);
    			node.Attributes.GetNamedItem("Width").Value = Convert.ToString(c.Width);
    			if (getPrimarySortColumn() != nSequenceOrder)
    			{
                    if ((m_SecondaryItemComparer == null) ||
                        (m_SecondaryItemComparer.getColumn() != nSequenceOrder))
                    {
                        XmlAttribute attr = (XmlAttribute)node.Attributes.GetNamedItem("Sort");
                    if (attr != null)
                        node.Attributes.Remove(attr);
                    attr = (XmlAttribute)node.Attributes.GetNamedItem("SortType");
                    if (attr != null)
                        node.Attributes.Remove(attr);
                }
                }
    
                // The primary test uses m_nPrimarySortColumn, set by the last Sort; a Sort value
                // of None is only a placeholder overwritten right below, and a null primary
                // comparer writes Descending.
                if (getPrimarySortColumn() == nSequenceOrder)
                {
                    //
                    // Remove the old copy and make a new one if not exist
                    //
                    if (node.Attributes.GetNamedItem("Sort") == null)
                    {
                        XmlAttribute attr = node.OwnerDocument.CreateAttribute("Sort");
                        attr.Value = "None";
                        node.Attributes.Append(attr);
                    }
                    if (m_PrimaryItemComparer != null && m_PrimaryItemComparer.getSortingOrder().Equals(SortOrder.Ascending))
                        node.Attributes.GetNamedItem("Sort").Value = "Ascending";
                    else
    					node.Attributes.GetNamedItem("Sort").Value = "Descending";

					if (node.Attributes.GetNamedItem("SortType") == null)
                    {
                        XmlAttribute attr = node.OwnerDocument.CreateAttribute("SortType");
                        node.Attributes.Append(attr);
                    }
                    node.Attributes.GetNamedItem("SortType").Value = "Primary";

    			}
                // A secondary comparer on the same column as the primary is not written, so that
                // node keeps SortType Primary.
                if ((m_SecondaryItemComparer != null) &&
                    (m_SecondaryItemComparer.getColumn() == nSequenceOrder) &&
                    (m_SecondaryItemComparer.getColumn() != getPrimarySortColumn() ))
                {
                    //
                    // Remove the old copy and make a new one if not exist
                    //
                    if (node.Attributes.GetNamedItem("Sort") == null)
                    {
                        XmlAttribute attr = node.OwnerDocument.CreateAttribute("Sort");
                        attr.Value = "None";
                        node.Attributes.Append(attr);
                    }
                    if (m_SecondaryItemComparer != null && m_SecondaryItemComparer.getSortingOrder().Equals(SortOrder.Ascending))
                        node.Attributes.GetNamedItem("Sort").Value = "Ascending";
                    else
                        node.Attributes.GetNamedItem("Sort").Value = "Descending";

                    if (node.Attributes.GetNamedItem("SortType") == null)
                    {
                        XmlAttribute attr = node.OwnerDocument.CreateAttribute("SortType");
                        node.Attributes.Append(attr);
                    }
                    node.Attributes.GetNamedItem("SortType").Value = "Secondary"; 
                }
    		}

    	}
 
    	public virtual void FontChangedOnDemand()
    	{
    
    		// Resets the control font and rebuilds the bold and italic fonts at 8.25 points,
    		// disposing each old font before replacing it. m_RegularFont becomes a clone of the
    		// new control font, so disposing it later leaves this.Font intact.
    		this.Font = new Font(getStringResource("MicrosoftSansSerifFontFamily"), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
    		m_FontForHighPriorityItems.Dispose();
    		m_FontForHighPriorityItems = new Font(getStringResource("MicrosoftSansSerifFontFamily"), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
    		m_FontForInnerItems.Dispose();
    		m_FontForInnerItems = new Font(getStringResource("MicrosoftSansSerifFontFamily"), 8.25f, FontStyle.Italic, GraphicsUnit.Point, 0);
    		m_RegularFont.Dispose();
    		m_RegularFont = (Font)this.Font.Clone();
    
    	}
    
    	public virtual Int32 getPrimarySortColumn()
    	{
            return m_nPrimarySortColumn;
    	}
    	public virtual void setPrimarySortColumn(Int32 value)
    	{
            // DrawSortGlyph clears the old column only when the index changes, then is called for
            // the new one. Values of 0 or less skip that call, so column 0 never gets a glyph, in
            // line with the header click handler that ignores column 0.
            if (value != m_nPrimarySortColumn)
            {
                DrawSortGlyph(true, m_nPrimarySortColumn, System.Windows.Forms.SortOrder.None);
                m_nPrimarySortColumn = value;
            }
            if (m_nPrimarySortColumn > 0)
                DrawSortGlyph(true, m_nPrimarySortColumn, m_PrimaryItemComparer == null?System.Windows.Forms.SortOrder.None:m_PrimaryItemComparer.getSortingOrder());
    	}
    
    	public virtual Int32 getSecondarySortColumn()
    	{
            return m_nSecondarySortColumn;
    	}
    	public virtual void setSecondarySortColumn(Int32 value)
    	{ 
            if (value != m_nSecondarySortColumn)
            {
                DrawSortGlyph(false, m_nSecondarySortColumn, System.Windows.Forms.SortOrder.None);
                m_nSecondarySortColumn = value;
            }
            if (m_nSecondarySortColumn > 0)
                DrawSortGlyph(false, m_nSecondarySortColumn, m_SecondaryItemComparer == null ? System.Windows.Forms.SortOrder.None : m_SecondaryItemComparer.getSortingOrder());
    	}
    
    	public virtual void setSelectSamePatient(bool val)
    	{
    		isActiveSelectSamePatient = val;
    	}

    	public virtual void performSort()
    	{
    		// Runs only when the PerformPrimarySort preference is true (default false), a
    		// preferred column exists and that header is sortable.
    		if (!lornevia.util.Preference.getBoolean(klass, "PerformPrimarySort", false))
    			return;

    		if (m_PreferPrimarySortColumn == -1)
    			return;

    		CColumnHeader c = (CColumnHeader)Columns[m_PreferPrimarySortColumn];
    		if (!c.getSortable())
    			return;

    		// The header takes the preferred order, the primary comparer is rebuilt if it points
    		// at another column or otherwise given that order, then the header is reversed, as
    		// AdviceForSort leaves it. No sort happens while loading.
    		c.setSortingOrder(m_PreferPrimarySortOrder);
    		if (m_PrimaryItemComparer == null || m_PrimaryItemComparer.getColumn() != m_PreferPrimarySortColumn)
    			m_PrimaryItemComparer = new CListViewItemComparer(m_PreferPrimarySortColumn, c.getComparerType(), c.getSortingOrder());
    		else
    			m_PrimaryItemComparer.setSortingOrder(c.getSortingOrder());
    		c.ReverseSortingOrder();

    		if (!m_bIsLoading)
    			Sort(true);
    	}
    
    	private System.Windows.Forms.ContextMenu GetContextMenu(String strMenuIdent)
    	{
    		// Builds a context menu from the PopupMenu node with the given Ident; returns null for
    		// an empty ident, no XML config, no such node, or no last clicked item.
    		if (strMenuIdent == null || strMenuIdent.Length == 0)
    			return null;
    
    		String strPath = "PopupMenu[@Ident=\"" + strMenuIdent + "\"]";
    		if (m_XmlConfigNode == null)
    			return null;
    
    		System.Xml.XmlNode menuNode = m_XmlConfigNode.SelectSingleNode(strPath);
    		if (menuNode == null)
    			return null;
    		
    		System.Xml.XmlNodeList childMenuNodeList = menuNode.SelectNodes("MenuItem");
    		if (childMenuNodeList == null || m_LastClickedItem == null)
    			return null;
    
    		System.Windows.Forms.ContextMenu ctxMenu = new System.Windows.Forms.ContextMenu();
    		int nMenuIndex = 0;
    		for (int i = 0; i < childMenuNodeList.Count; i++)
    		{
    			System.Xml.XmlNode childMenuNode = childMenuNodeList.Item(i);
    			// An item with EnableHandler appears only when the named public controller method
    			// exists and returns a java.lang.Boolean that is true; a missing method hides it
    			// too.
    			if (childMenuNode.Attributes.GetNamedItem("EnableHandler") != null)
    			{
    				System.Type dialogType = m_oController.GetType();
    				MethodInfo method = dialogType.GetMethod(childMenuNode.Attributes.GetNamedItem("EnableHandler").Value);
    				if (method != null)
                    {
                        if (!((java.lang.Boolean)method.Invoke(m_oController, null)).booleanValue())
                            continue;
                    }
                    else
                        continue;
   				}
        
   				StudyListXmlUtil.resolveItem(childMenuNode, "Name");
   				// nMenuIndex counts only items actually added, so Add places each one after the
   				// previous. Leaf items, and the direct sub-items of items that have them, are
   				// wired to ContextMenuItem_Click.
   				CMenuItem childMenu = new CMenuItem(childMenuNode);
   				ctxMenu.MenuItems.Add(nMenuIndex, childMenu);
   				if (!childMenu.getHasSubItems())
   					childMenu.Click += new System.EventHandler(this.ContextMenuItem_Click);
   				else
   				{
   					for (int j = 0; j < childMenu.MenuItems.Count; j++)
   					{
   						MenuItem subItem = childMenu.MenuItems[j];
   						subItem.Click += new System.EventHandler(this.ContextMenuItem_Click);
   					}
   				}
   				nMenuIndex++;
       		}
       		//get custom menu item from the controller
       		Object[] customMenuItems = getCustomMenuItems();
       		// Custom items from the controller follow a separator, which is added only if there is
       		// at least one; each keeps its object in Tag and uses its ToString text as caption.
       		if (customMenuItems != null)
       		{
       			if (customMenuItems.Length > 0)
       			{
       				MenuItem menuSeparator = new MenuItem("-");
       				ctxMenu.MenuItems.Add(menuSeparator);
       			}
       		
	       		for (int k = 0; k < customMenuItems.Length; k++)
	       		{
	       			MenuItem aMenuItem = new MenuItem(customMenuItems[k].ToString());
	       			aMenuItem.Tag = customMenuItems[k];
	       			aMenuItem.Click += new System.EventHandler(this.CustomMenuItem_Click);
	       			ctxMenu.MenuItems.Add(aMenuItem);
   				}
   			} 
    		return ctxMenu;
    	}
    	
    	private void CustomMenuItem_Click(object sender, System.EventArgs e)
    	{
	        // Every registered listener receives the clicked item's Tag, the object
	        // getCustomMenuItems supplied.
	        java.util.List listeners = ((StudyListBrowserCLR)((CStudyListForm)m_oController).getControllerObject()).getListeners();
			java.util.Iterator enumer = listeners.iterator();
			while ( enumer.hasNext() )
			{
                StudyListBrowser.Listener listener = (StudyListBrowser.Listener)enumer.next();
				listener.customMenuItemSelected((sender as MenuItem).Tag);
			}
    	}

		public virtual Object[] getCustomMenuItems()
    	{
			// Reaches the items through the controller's own controller object, so m_oController
			// must be a CStudyListForm here.
			return ((StudyListBrowserCLR)((CStudyListForm)m_oController).getControllerObject()).getCustomMenuItems();
    	}
    
    	public override bool wndProc(Int32 message, Object nmhdr)
    	{
    		// Always returns false; the only case handled is a right-click notification, passed to
    		// Header_RightClick with the cursor position of the current message.
    		bool bResult = false;
    		  
    		switch (message)
    		{
    			case Win32.WM_NOTIFY:
    			{
    				if (nmhdr != null)
    				{
    					NMHDR header = (NMHDR)nmhdr;
    					switch (header.code)
    					{
    						case NM.NM_RCLICK:
    						{
    							int nPos = Win32.GetMessagePos();
    							// GetMessagePos packs screen coordinates into one int; Point(int)
    							// takes x from the low 16 bits and y from the high 16 bits.
    							Point ptMouse = new Point(nPos);
    							Header_RightClick(ptMouse);
    							break;
	    					}
    					}
    				}
    				break;
    			}
    		}
    		return bResult;
    	}
    
        public virtual void NotifyListCustomDraw(Message m)
        {
           
        }
      
    	private System.Windows.Forms.ContextMenu GetHeaderContextMenu()
    	{	
    		// Menu for header m_LastClickedCol. Column 0 gets an empty menu; every other column
    		// gets Best Fit, then Remove Column and Insert Column only when an XML config is
    		// present.
    		System.Windows.Forms.ContextMenu ctxMenu = new System.Windows.Forms.ContextMenu();
    		
       		if ( ((CColumnHeader)Columns[this.m_LastClickedCol]).getSortable() )
    		{
    		}

       		if ( ((CColumnHeader)Columns[this.m_LastClickedCol]).getQuickFilter() )
    		{
    			//populate the distinct value list first
    			ArrayList columnValueList = GetDistinctValueList(this.m_LastClickedCol);
    			columnValueList.Sort();
    			if(columnValueList.Count > 0)
    			{
    			}
    			
    		}
    		
    		if (this.m_LastClickedCol != 0 )
    		{
		    		// Add a "Best Fit" item
		    String strBestFit = getStringResource("BestFit");
		    MenuItem c11 = ctxMenu.MenuItems.Add(strBestFit);
		    c11.Click += new System.EventHandler(this.HeaderBestFitContextMenu_Click);
		

		    		// Add a "Remove Column" item
		    if (m_XmlConfigNode != null)
		    {
		    	String strRemoveColMenuCaption = getStringResource("RemoveColumn");
		    	MenuItem pMenuItemRC = ctxMenu.MenuItems.Add(strRemoveColMenuCaption);
		    	pMenuItemRC.Click += new System.EventHandler(this.HeaderRemoveColContextMenu_Click);
		    }
		
		
		    	// Add a "Insert Column" main item
		    XmlNodeList unusedNodeList = m_XmlConfigNode != null?m_XmlConfigNode.SelectNodes("Columns/Column[@Width=\"0\"]"):null;
		    // Columns with Width 0 in the config are the hidden ones that can be inserted;
		    // NotLicensed ones and the T00652093 column are skipped, and the submenu is dropped if
		    // nothing is left in it.
		    if (unusedNodeList != null && unusedNodeList.Count > 0)
		    {
		    	String strInserColMenuCaption = getStringResource("InsertColumn");
		    	MenuItem c8 = ctxMenu.MenuItems.Add(strInserColMenuCaption);
		    	for (int i = 0; i < unusedNodeList.Count; i++)
		    	{
		    		XmlNode node = unusedNodeList.Item(i);
		    			if (node.Attributes.GetNamedItem("NotLicensed") != null )
		    					continue;
			  			if (node.Attributes.GetNamedItem("Ident").Value.Equals("T00652093"))
			  					continue;
			    
			  			// The caption returned here is also the lookup key:
			  			// NewColumnMenuItem_Click finds the node again by matching its Name
			  			// attribute to this text.
			  			String strCaption = StudyListXmlUtil.resolveItem(node, "Name");
			    		
			  		    		MenuItem c9 = c8.MenuItems.Add(strCaption);
			  		    		c9.Click += new System.EventHandler(this.NewColumnMenuItem_Click);
		    	}
		    	if (c8.MenuItems.Count == 0)
		    		ctxMenu.MenuItems.Remove(c8);
		    }
		}
    		return ctxMenu;
    	}

        private ArrayList GetDistinctValueList(int nCol)
        {
            // Collects the text of column nCol from every item in the helper table, not just
            // Items, keeping each value once; Hashtable enumeration order is unspecified, and the
            // list Contains check makes this quadratic in the number of items.
            ArrayList out_listDistinctValue = new ArrayList();

            IDictionaryEnumerator enumerator = m_ListViewHelper.GetEnumerator();
            while (enumerator.MoveNext())
            {
                ArrayList tempItems = (ArrayList)enumerator.Value;
                for (int i = 0; i < tempItems.Count; i++)
                {
                    System.Windows.Forms.ListViewItem item = (System.Windows.Forms.ListViewItem)tempItems[i];
                    if (!out_listDistinctValue.Contains(item.SubItems[nCol].Text))
                        out_listDistinctValue.Add(item.SubItems[nCol].Text);
                }
            }

            return out_listDistinctValue;
        }

        private void AdviceForSort(int nCol, int sortType)
    	{
    		// Non-sortable columns are ignored. sortType 1 drives the primary comparer, any other
    		// value the secondary.
    		if (!((CColumnHeader)Columns[nCol]).getSortable())
    			return;
    
    		if (sortType == 1)
    		{
    			// A column that is new to the comparer gets the reversed header order in a fresh
    			// comparer; a click on the same column just reverses the comparer. The header is
    			// then set to the comparer's order and, for primary only, reversed once more.
    			if (m_PrimaryItemComparer == null || m_PrimaryItemComparer.getColumn() != nCol)
    			{
    				((CColumnHeader)Columns[nCol]).ReverseSortingOrder();
    				m_PrimaryItemComparer = new CListViewItemComparer(nCol, ((CColumnHeader)Columns[nCol]).getComparerType(), ((CColumnHeader)Columns[nCol]).getSortingOrder());
    			}
    			else
    			{
    				m_PrimaryItemComparer.ReverseSortingOrder();
    			}
    		
    			((CColumnHeader)Columns[nCol]).setSortingOrder(m_PrimaryItemComparer.getSortingOrder());
    			((CColumnHeader)Columns[nCol]).ReverseSortingOrder();
    		}
    		else
    		{
    			if (m_SecondaryItemComparer == null || m_SecondaryItemComparer.getColumn() != nCol)
    			{
    				((CColumnHeader)Columns[nCol]).ReverseSortingOrder();
    				m_SecondaryItemComparer = new CListViewItemComparer(nCol, ((CColumnHeader)Columns[nCol]).getComparerType(), ((CColumnHeader)Columns[nCol]).getSortingOrder());
    			}
    			else
    			{
    				m_SecondaryItemComparer.ReverseSortingOrder();
    			}
    			((CColumnHeader)Columns[nCol]).setSortingOrder(m_SecondaryItemComparer.getSortingOrder());
    		}
    		// Sorting waits while loading; EndQuerying(true) applies the comparers afterwards.
    		if (!m_bIsLoading)		
    			Sort(true);
    	}
    
    	private void DrawSortGlyph(bool bPrimarySort, int nColumn, System.Windows.Forms.SortOrder sortOrder)
    	{
    	}
    
    	private void Sort(bool bAddShades)
    	{
    		// Without a primary comparer nothing is sorted, even if a secondary exists; both
    		// indices reset to -1.
    		if (m_PrimaryItemComparer == null )
    		{
    			setPrimarySortColumn(-1);
    			setSecondarySortColumn(-1);
    			return;
    		}
    		
    		// The secondary pass runs first: where the primary sort keeps equal items in their
    		// existing order, ties end up ordered by the secondary column.
    		if (m_SecondaryItemComparer != null)
    		{
    			ListViewItemSorter = m_SecondaryItemComparer;
    			setSecondarySortColumn(m_SecondaryItemComparer.getColumn());
    			Sort();
    		}
    		else
    			setSecondarySortColumn(-1);

    		ListViewItemSorter = m_PrimaryItemComparer;

    		Sort();
    		setPrimarySortColumn(m_PrimaryItemComparer.getColumn());
    	}
    
    	public virtual Rectangle GetSubItemRect(int row, int col)
    	{
    		return new Rectangle(0, 0, col, row);
    	}
    
    	private void AddColumnItems(Int32 nIndex)
    	{
    		// Keeps each item's sub-items lined up with Columns after an insert; only items in
    		// Items are changed, not helper-table items outside the list.
    		for (int i = 0; i < Items.Count; i++)
    		{
    			CListViewItem item = (CListViewItem)Items[i];
    			item.AddSubItem(nIndex);
    		}
    	}
    
    	private void RemoveColumnItems(Int32 nIndex)
    	{
    		for (int i = 0; i < Items.Count; i++)
    		{
    			CListViewItem item = (CListViewItem)Items[i];
    			item.RemoveSubItem(nIndex);
    		}
    	}
    
    	private void ContextMenuItem_Click(System.Object sender, System.EventArgs e)
    	{
    		// For a sub-item the owning CMenuItem supplies the handler names. An external Click
    		// handler is looked up on the controller, otherwise an internal one on this control;
    		// either must be public and take the last clicked item and the clicked caption.
    		CMenuItem menuItem = null;
    		if (sender is CMenuItem)
    			menuItem = (CMenuItem)sender;
    		else if (((System.Windows.Forms.MenuItem)sender).Parent is CMenuItem)
    			menuItem = (CMenuItem)((System.Windows.Forms.MenuItem)sender).Parent;
    
    		if (menuItem == null)
    			return;
    
    		String strExternalHandlerName = menuItem.GetExternalEventHandlerName("Click");
    		if (strExternalHandlerName != null)
    		{
    			System.Type cType = m_oController.GetType();
    			System.Reflection.MethodInfo method = cType.GetMethod(strExternalHandlerName);
    			if (method != null)
    				method.Invoke(m_oController, new System.Object[]{m_LastClickedItem, ((MenuItem)sender).Text});
    		}
    		else
    		{
    			String strInternalHandlerName = menuItem.GetEventHandlerName("Click");
    			System.Type cType = GetType();
    			System.Reflection.MethodInfo method = cType.GetMethod(strInternalHandlerName);
    			if (method != null)
    				method.Invoke(this, new System.Object[]{m_LastClickedItem, ((MenuItem)sender).Text});
    		}
    	}
    	
    	public virtual bool Header_RightClick(Point ptScreen)
    	{
    		bool bResult = false;
    		// Returns true when the click landed on the header control (window class SysHeader32,
    		// the common-controls header), even when no column was hit; in that case ContextMenu
    		// is cleared so no menu shows.
    		Point ptLocalControl = ptScreen;
    
    		//First, verify if right-click event occured on this ListView control.
    		Win32.ScreenToClient(this.Handle, ref ptLocalControl);
    		// ChildWindowFromPoint needs coordinates relative to this control, while the hit test
    		// needs them relative to the header window, hence the two conversions.
    		IntPtr hWndChildControl = Win32.ChildWindowFromPoint(this.Handle, ptLocalControl);
    		if (!hWndChildControl.Equals(IntPtr.Zero))
    			if (!hWndChildControl.Equals(this.Handle))
    			{
    				System.Text.StringBuilder strClassName = new System.Text.StringBuilder(256);
    				if (Win32.GetClassName(hWndChildControl, strClassName, 256) != 0)
    					if ((strClassName.ToString().Equals("SysHeader32")))
    					{
    						bResult = true;
    						Point ptLocalHeader = ptScreen;
    						Win32.ScreenToClient(hWndChildControl, ref ptLocalHeader);
    						HDHITTESTINFO hdTestInfo = new HDHITTESTINFO();
    						hdTestInfo.pt = ptLocalHeader;
    						Win32.SendMessage(hWndChildControl, Win32.HDM_HITTEST, 0, ref hdTestInfo);
    						int nValidRange = hdTestInfo.iItem;
    						// iItem is negative off any header item; only an index inside Columns
    						// records the column and builds its menu.
    						if ((nValidRange >= 0) && (nValidRange <= (Columns.Count - 1)))
    						{
    							m_LastClickedCol = nValidRange;
    							this.ContextMenu = GetHeaderContextMenu();
    						}
    						else
    							this.ContextMenu = null;
    					}
    			}
    		return bResult;
    	}
    
    	private void NetListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
    	{
    		// Column 0 never sorts. A click makes the column the preferred primary column, so
    		// performSort restores it later, and, if sortable, sorts by it or flips its order.
    		if (e.Column == 0)
    				return;
    
    		m_PreferPrimarySortColumn = e.Column;	//Advice for Primary sort!
    		AdviceForSort(e.Column, 1);
    	}
    
        private void NetListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The controller is told to refresh with false on every selection change, before any
            // tracking.
            System.Type cType = m_oController.GetType();
            MethodInfo mi = cType.GetMethod("UpdateSelectedStudiesNumber");
            if (mi != null)
                mi.Invoke(m_oController, new object[] { new java.lang.Boolean(false) });
    
            // Tracking goes on when forced, or unless multiselect is on, more than one item is
            // selected and Ctrl is up, as with a Shift range; that case clears the saved order
            // instead.
            if (m_bForceSaveSelectionOrder == true || !(this.multiselect == true && this.SelectedItems.Count > 1 && (Control.ModifierKeys & System.Windows.Forms.Keys.Control) != System.Windows.Forms.Keys.Control))
            {
                // An empty list copies the current selection; fewer saved than selected appends
                // the new ones, last in the list first; more saved drops those no longer selected;
                // equal counts leave it as is. Example: saved [A], selection A,B gives [A,B];
                // deselecting A then gives [B].
                if (m_SavedSelectedItems.Count == 0)
                {
                    for (int i = 0; i < this.SelectedItems.Count; i++)
                    {
                        ListViewItem temp1 = this.SelectedItems[i];
                        if (!m_SavedSelectedItems.Contains(temp1))
                            m_SavedSelectedItems.Add(temp1);
                    }
                }
                else if (m_SavedSelectedItems.Count < this.SelectedItems.Count)
                {
                    for (int i = this.SelectedItems.Count - 1; i >= 0; i--)
                    {
                        ListViewItem temp1 = this.SelectedItems[i];
                        if (!m_SavedSelectedItems.Contains(temp1))
                        {
                            m_SavedSelectedItems.Add(temp1);
                        }
                    }
                }
                else if (m_SavedSelectedItems.Count > this.SelectedItems.Count)
                {
                    for (int i = m_SavedSelectedItems.Count - 1; i >= 0; i--)
                    {
                        ListViewItem temp1 = (ListViewItem)m_SavedSelectedItems[i];
                        if (!this.SelectedItems.Contains(temp1))
                        {
                            m_SavedSelectedItems.Remove(temp1);
                        }
                    }
                }
                // This block runs only with multiselect off and same-patient mode off, and not
                // while the handler is re-selecting items itself.
                if (!processingMultiStudySelect && !(isActiveSelectSamePatient && !multiselect))
                {
                    if (!multiselect)
                    {
                        if (this.SelectedItems.Count > 0)
                        {
                            // The item under the cursor at the time of the message is used; a
                            // selection change with no item under the cursor, such as one from the
                            // keyboard, returns below.
                            Point ptMouse = new Point(Win32.GetMessagePos());
                            Point ptClient = this.PointToClient(ptMouse);
                            LVHITTESTINFO hitTest = new LVHITTESTINFO();
                            hitTest.pt = ptClient;
                            Win32.SendMessage(this.Handle, Win32.LVM_SUBITEMHITTEST, 0, ref hitTest);
                            if (hitTest.iItem < 0)
                                return;
                            CListViewItem itemPt = (CListViewItem) this.GetItemAt(ptClient.X, ptClient.Y);
                            if (itemPt == null)
                                return;
                            // Without Ctrl or Shift the gathered list starts over with the clicked
                            // item.
                            if ((Control.ModifierKeys & System.Windows.Forms.Keys.Control) != System.Windows.Forms.Keys.Control && (Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != System.Windows.Forms.Keys.Shift)
                            {
                                this.selectedItems.Clear();
                            }
                            if (selectedItems.Count == 0)
                            {
                                selectedItems.Add(itemPt);
                            }
                            else
                            {
                                // Later items join only if T00100020 and T00100010 both equal
                                // those of the first gathered item, a missing attribute counting
                                // as empty; a matching item already gathered is removed again.
                                // Example: Ctrl-clicking an item whose values match the first adds
                                // it; one with a different T00100020 changes nothing and the old
                                // set is re-selected.
                                XmlNode t1 = (XmlNode)itemPt.Tag;
                                String t2 = (((XmlElement)(t1)).HasAttribute("T00100020")) ? t1.Attributes.GetNamedItem("T00100020").Value : "";
                                String t3 = (((XmlElement)(t1)).HasAttribute("T00100010")) ? t1.Attributes.GetNamedItem("T00100010").Value : "";
                                XmlNode t4 = (XmlNode)((CListViewItem)selectedItems[0]).Tag;
                                String t5 = (((XmlElement)(t4)).HasAttribute("T00100020")) ? t4.Attributes.GetNamedItem("T00100020").Value : "";
                                String t6 = (((XmlElement)(t4)).HasAttribute("T00100010")) ? t4.Attributes.GetNamedItem("T00100010").Value : "";
                                if(String.Equals(t5,t2) && String.Equals(t6,t3))
                                {
                                    if(!selectedItems.Contains(itemPt))
                                    {
                                        selectedItems.Add(itemPt);
                                    }
                                    else
                                    {
                                        selectedItems.Remove(itemPt);
                                    }
                                }
                            }
                            // The guard flag keeps the SelectedIndexChanged events raised by Clear
                            // and Selected from re-entering this block.
                            processingMultiStudySelect = true;
                            this.SelectedItems.Clear();
                            foreach(ListViewItem tempListViewItem in selectedItems)
                            {
                                tempListViewItem.Selected = true;
                            }
                            processingMultiStudySelect = false;
                        } 
                        else
                            selectedItems.Clear();
                    }
                }
            }
            else
                m_SavedSelectedItems.Clear();
        }
    
    	private void NetListView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    	{
            // Hidden controls ignore clicks. A left single click runs ProcessLMouseDown; a left
            // multi-click returns so NetListView_DoubleClick handles it; a right single click
            // prepares the item menu.
            if (this.Visible == false)
                return;

            if (e.Button.Equals(MouseButtons.Left))
            {
                if (e.Clicks == 1)
                {
                    Point ptMouse = new Point(Win32.GetMessagePos());
                    ProcessLMouseDown(ptMouse);
                }
                else if ((e.Clicks > 1) && (m_oController != null))
                {
                    return;
                }
            }
            else if (e.Button.Equals(MouseButtons.Right) && e.Clicks == 1)
            {
                Point ptMouse = new Point(Win32.GetMessagePos());
                ProcessRMouseDown(ptMouse);
            }
        }
    
    	private void NetListView_DoubleClick(object sender, System.EventArgs e)
    	{
            if (this.Visible == false)
                return;

    		// Asks the controller, through its public LoadAllSelectedPatients if present, to load
    		// the selection.
    		if (m_oController != null)
    		{
    			System.Type cType = m_oController.GetType();
    			MethodInfo mi = cType.GetMethod("LoadAllSelectedPatients");
    			if (mi != null)
    				mi.Invoke(m_oController, new object[]{});
    		}
    	}
    
        private bool ProcessLMouseDown(Point mousePT)
        {
            // Returns true for a point outside the client area or for a column with an event
            // handler name, false when no item is hit or the column has none. The hit test's
            // iSubItem picks the column, whose handler on the controller receives the item.
            Point ptLocal = this.PointToClient(mousePT);
            Rectangle rcClient = this.ClientRectangle;
            if (!rcClient.Contains(ptLocal))
                return true;

            LVHITTESTINFO hitTest = new LVHITTESTINFO();
            hitTest.pt = ptLocal;
            Win32.SendMessage(this.Handle, Win32.LVM_SUBITEMHITTEST, 0, ref hitTest);
            if (hitTest.iItem < 0)
                return false;

            CListViewItem itemPt = (CListViewItem) this.GetItemAt(ptLocal.X, ptLocal.Y);
            // Set before the handler lookup, so menus see the item even when the column has no
            // handler.
            this.m_LastClickedItem = itemPt;
            String strEventHandlerName = ((CColumnHeader)this.Columns[hitTest.iSubItem]).getEventHandler();
            if (strEventHandlerName != null)
            {
                System.Type cType = m_oController.GetType();
                System.Reflection.MethodInfo method = cType.GetMethod(strEventHandlerName);
                if (method != null)
                    method.Invoke(m_oController, new System.Object[] { itemPt });

                return true;
            }
            return false;
        }
    
    	private void ProcessRMouseDown(Point mousePT)
    	{
            // A right-click on an unselected item makes it the only selection; one on an already
            // selected item keeps a multi-selection, so the menu acts on all of it. Off any item,
            // ContextMenu is cleared.
            Point ptLocal = this.PointToClient(mousePT);

            LVHITTESTINFO hitTest = new LVHITTESTINFO();
            hitTest.pt = ptLocal;
            Win32.SendMessage (this.Handle, Win32.LVM_SUBITEMHITTEST, 0, ref hitTest);
            if (hitTest.iItem >= 0 && hitTest.iSubItem >= 0)
            {
                CListViewItem itemPt = (CListViewItem) this.GetItemAt(ptLocal.X, ptLocal.Y);
                this.m_LastClickedItem = itemPt;
                if (!m_LastClickedItem.Selected)
                {
                    this.SelectedItems.Clear();
                    m_LastClickedItem.Selected = true;
                }

                this.ContextMenu = GetContextMenu("ListViewItem");
            }
            else
                this.ContextMenu = null;
    	}
    


        // ---------- Column popup menu handler region ----------

        // Primary sort menu handler
        private void HeaderPrimarySortContextMenu_Click(object sender, System.EventArgs e)
        {
            AdviceForSort(m_LastClickedCol, 1);
        }

        // Secondary sort menu handler
        private void HeaderSecondarySortContextMenu_Click(object sender, System.EventArgs e)
        {
            AdviceForSort(m_LastClickedCol, 2);
        }

        // Set ascending
        private void HeaderAscendingContextMenu_Click(object sender, System.EventArgs e)
        {
            // Nothing happens when the header already holds Ascending; otherwise AdviceForSort
            // flips the primary comparer when this column is the primary one, else the secondary.
            // m_PrimaryItemComparer must not be null here.
            if (((CColumnHeader)Columns[m_LastClickedCol]).getSortingOrder().Equals(SortOrder.Ascending))
                return;

            if (m_PrimaryItemComparer.getColumn() == m_LastClickedCol)
                AdviceForSort(m_LastClickedCol, 1);
            else
                AdviceForSort(m_LastClickedCol, 2);
        }

        // Set descending
        private void HeaderDescendingContextMenu_Click(object sender, System.EventArgs e)
        {
            if (((CColumnHeader)Columns[m_LastClickedCol]).getSortingOrder().Equals(SortOrder.Descending))
                return;

            if (m_PrimaryItemComparer.getColumn() == m_LastClickedCol)
                AdviceForSort(m_LastClickedCol, 1);
            else
                AdviceForSort(m_LastClickedCol, 2);
        }

        // Show all - open filter
        private void HeaderShowContextSubMenu_Click(object sender, System.EventArgs e)
        {
            // Undoes a quick filter: the selection is cleared, Items is emptied inside BeginUpdate
            // and EndUpdate so it doesn't redraw per removal, and every helper-table item is added
            // back and sorted. The controller then refreshes its counts, and UpdateQuickFilterInfo
            // gets the clicked menu text.
            ClearSelection();
            this.BeginUpdate();
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                Items.RemoveAt(i);
            }
            this.EndUpdate();
    
    		String strFilteredItemText = ((MenuItem)sender).Text;
    		IDictionaryEnumerator enumerator = m_ListViewHelper.GetEnumerator();
    		while (enumerator.MoveNext())
    		{
    			ArrayList tempItems = (ArrayList)enumerator.Value;
    			for (int i = 0; i < tempItems.Count; i++)
    			{
    				CListViewItem item = (CListViewItem)tempItems[i];
    		        this.Items.Add(item);
    			}
    		}

            this.Sort(true);

            System.Type cType = m_oController.GetType();
            MethodInfo mi = cType.GetMethod("UpdateSelectedStudiesNumber");
            if (mi != null)
                mi.Invoke(m_oController, new object[] { new java.lang.Boolean(true) });

            mi = cType.GetMethod("UpdateDisplayedStudiesNumber");
            if (mi != null)
                mi.Invoke(m_oController, new object[] {});

            mi = cType.GetMethod("UpdateSTATStudiesNumber");
            if (mi != null)
                mi.Invoke(m_oController, new object[]{});

            mi = cType.GetMethod("UpdateQuickFilterInfo");
    		if (mi != null)
    			mi.Invoke(m_oController, new object[]{strFilteredItemText});
        }

        // Remove This Column
        private void HeaderRemoveColContextMenu_Click(object sender, System.EventArgs e)
        {
            // Don't remove the column if there is only one column displayed
            if (this.Columns.Count <= 2)
                return;

            // Adjust m_LastClickedCol to fit the new column number
            //
            if (m_LastClickedCol >= this.Columns.Count)
                m_LastClickedCol = this.Columns.Count - 1;

            // Removal needs at least three columns and hides the column in both stores: Width 0 in
            // the XML, so it appears under Insert Column, and visibility FALSE in the model.
            CColumnHeader temp = (CColumnHeader)this.Columns[m_LastClickedCol];
            String strxPath = "Columns/Column[@Ident=\"" + temp.getIdent() + "\"]";
            if (m_XmlConfigNode == null)
                return;

            XmlNode node = m_XmlConfigNode.SelectSingleNode(strxPath);
            node.Attributes.GetNamedItem("Width").Value = "0";
            //--- table driven ---
            lornevia.data.model.SequenceAttribute studyListColumns = (lornevia.data.model.SequenceAttribute)
                 ((CStudyListForm)m_oController).getModel().get(StudyListBrowser.Model.studyListColumns);
            lornevia.data.model.DataSet listColumn = (lornevia.data.model.DataSet) studyListColumns.select(
                ".//studylistbrowser:ListColumn[studylistbrowser:studyListColumn.identity = '" + temp.getIdent() + "']")[0];
            listColumn.setAt(StudyListBrowser.Model.ListColumn.visibility, 0, "FALSE");
            //--- table driven ---

            // Change Primary & Secondary sorting
            // ... remember the old primary and secondary sorting columns
            String strOldPrimarySortName = null;
            // Sort columns are remembered by Ident because indices shift after RemoveAt. Example:
            // primary at index 4, removing index 2 moves it to 3, so the comparer and
            // m_nPrimarySortColumn become 3; if the removed column was a sort column, its comparer
            // is dropped and its index set to -1.
            if (m_PrimaryItemComparer != null && m_PrimaryItemComparer.getColumn()<this.Columns.Count)
                strOldPrimarySortName = ((CColumnHeader)Columns[m_PrimaryItemComparer.getColumn()]).getIdent();
    
            String strOldSecondarySortName = null;
            if (m_SecondaryItemComparer!= null && m_SecondaryItemComparer.getColumn()<this.Columns.Count)
                strOldSecondarySortName = ((CColumnHeader)Columns[m_SecondaryItemComparer.getColumn()]).getIdent();

            this.Columns.RemoveAt(m_LastClickedCol);
            // Sub-items go at the same index so item cells stay aligned with the remaining
            // headers.
            this.RemoveColumnItems(m_LastClickedCol);

            //
            // Change sorting column
            //
            if (m_PrimaryItemComparer != null)
            {
                bool bFound = false;
                for (int i = 0; i < Columns.Count; i++)
                {
                    CColumnHeader c = (CColumnHeader)Columns[i];
                    if (c.getIdent() == strOldPrimarySortName)
                    {
                        bFound = true;
                        m_PrimaryItemComparer.setColumn(c.Index);
                        m_nPrimarySortColumn = c.Index;
                        break;
                    }
                }
                if (!bFound)
                {
                    m_PrimaryItemComparer = null;
                    this.setPrimarySortColumn(-1);
                }
            }
            if (m_SecondaryItemComparer != null)
            {
                bool bFound = false;
                for (int i = 0; i < Columns.Count; i++)
                {
                    CColumnHeader c = (CColumnHeader)Columns[i];
                    if (c.getIdent() == strOldSecondarySortName)
                    {
                        bFound = true;
                        m_SecondaryItemComparer.setColumn(c.Index);
                        m_nSecondarySortColumn = c.Index;
                        break;
                    }
                }
                if (!bFound)
                {
                    m_SecondaryItemComparer = null;
                    this.setSecondarySortColumn(-1);
                }
            }
        
        }

        public virtual object getController()
        {
            return m_oController;
        }
    
        // Customize column
        private void HeaderCustomizeContextMenu_Click(object sender, System.EventArgs e)
        {
            // Use this to avoid package crircular reference
            System.Type cType = m_oController.GetType();
            // Forwards the clicked column to the controller's public PrimarySort, if present, as a
            // java.lang.Integer.
            MethodInfo mi = cType.GetMethod("PrimarySort");
    		if (mi != null)
    			mi.Invoke(m_oController, new object[]{new java.lang.Integer(m_LastClickedCol)});
        }
    
        // Insert given column
        private void NewColumnMenuItem_Click(object sender, System.EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            // The column node is found by a Name equal to the menu caption, as built in
            // GetHeaderContextMenu.
            String strxPath = "Columns/Column[@Name=\"" + item.Text + "\"]";
            if (m_XmlConfigNode == null)
                return;
            XmlNode node = m_XmlConfigNode.SelectSingleNode(strxPath);
            CColumnHeader c = new CColumnHeader(node);
    
            bool m_bInserted = false;
            int nIndex = 0;
            // Finds the display slot whose Columns index is the clicked column and inserts there;
            // slot 0 becomes 1 so the new column never goes first, and when no slot matches,
            // nIndex ends at Columns.Count and the column goes last.
            while (!m_bInserted && nIndex < this.Columns.Count)
            {
                if (m_LastClickedCol == OrderToIndex(nIndex))
                {
                    m_bInserted = true;
                    //However, the target column may be the first column
                    if (nIndex == 0)
                    {
                        nIndex = 1;
                    }
                }
                else
                    nIndex++;
            }
    
            // Sort columns are remembered by Ident, as in column removal, and re-found after the
            // insert shifts indices.
            String strOldPrimarySortName = null;
            if (m_PrimaryItemComparer != null)
                strOldPrimarySortName = ((CColumnHeader)Columns[m_PrimaryItemComparer.getColumn()]).getIdent();
    
            String strOldSecondarySortName = null;
            if (m_SecondaryItemComparer != null)
                strOldSecondarySortName = ((CColumnHeader)Columns[m_SecondaryItemComparer.getColumn()]).getIdent();

            // Insert CColumnHeader
            this.Columns.Insert(nIndex, c);
            //Don't forget to extend the value, because one more column counts
            m_LastClickedCol++;
            this.AddColumnItems(nIndex);
    
            // Width -2 sizes to the header first; the XML gets 100, and the model's width, 100
            // when missing, replaces it unless it is 0. The model entry is also marked visible.
            c.Width = -2;   //If not set, the width is too small to see.
            node.Attributes.GetNamedItem("Width").Value = "100";

            //--- data driven ---
            lornevia.data.model.SequenceAttribute studyListColumns = (lornevia.data.model.SequenceAttribute)
                ((CStudyListForm)m_oController).getModel().get(StudyListBrowser.Model.studyListColumns);
            lornevia.data.model.DataSet listColumn = (lornevia.data.model.DataSet) studyListColumns.select(
                ".//studylistbrowser:ListColumn[studylistbrowser:studyListColumn.identity = '" + c.getIdent() + "']")[0];
            int width = listColumn.getIntAt(StudyListBrowser.Model.ListColumn.columnWidth, 0, 100); 
            listColumn.setAt(StudyListBrowser.Model.ListColumn.visibility, 0, "TRUE");
            //--- data driven ---
            if (width != 0)
                c.Width  = width;

            // Change Primary & Secondary sorting
            if (m_PrimaryItemComparer != null)
            {
                bool bFound = false;
                for (int i = 0; i < Columns.Count; i++)
                {
                    CColumnHeader header = (CColumnHeader)Columns[i];
                    if (header.getIdent() == strOldPrimarySortName)
                    {
                        bFound = true;
                        m_PrimaryItemComparer.setColumn(header.Index);
                        m_nPrimarySortColumn = header.Index;
                        break;
                    }
                }
                if (!bFound)
                {
                    m_PrimaryItemComparer = null;
                    this.setPrimarySortColumn(-1);
                }
            }
            if (m_SecondaryItemComparer != null)
            {
                bool bFound = false;
                for (int i = 0; i < Columns.Count; i++)
                {
                    CColumnHeader header = (CColumnHeader)Columns[i];
                    if (header.getIdent() == strOldSecondarySortName)
                    {
                        bFound = true;
                        m_SecondaryItemComparer.setColumn(header.Index);
                        m_nSecondarySortColumn = header.Index;
                        break;
                    }
                }
                if (!bFound)
                {
                    m_SecondaryItemComparer = null;
                    this.setSecondarySortColumn(-1);
                }
            }

            // Invalidate(true) marks the control and its children for repaint, and Update paints
            // them at once.
            Invalidate(true);
            Update();
        }
    
        // Best fit to the window
        private void HeaderBestFitContextMenu_Click(object sender, System.EventArgs e)
        {
            // -2 sizes the column to its header text, or fills the remaining width when it is the
            // last column.
            this.Columns[m_LastClickedCol].Width = -2;           
        }

        // ---------- ListView popup menu handler region ----------
    	private void InitializeComponent()
    	{
    		this.components = new System.ComponentModel.Container();
    		this.SuspendLayout();
    		// 
    		// NetListView
    		// 
    		this.Activation = System.Windows.Forms.ItemActivation.TwoClick;
    		this.AllowColumnReorder = true;
    		this.AutoArrange = false;
    		this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
    		this.Cursor = System.Windows.Forms.Cursors.Arrow;
    		this.FullRowSelect = true;
    		this.GridLines = true;
    		this.HideSelection = false;
    		this.Location = new System.Drawing.Point(0, 0);
    		this.Name = "CListView";
    		this.Size = new System.Drawing.Size(879, 695);
    		this.TabIndex = 0;
    		this.View = System.Windows.Forms.View.Details;
    		this.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.NetListView_ColumnClick);
    		this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.NetListView_MouseDown);
    		this.DoubleClick += new System.EventHandler(this.NetListView_DoubleClick);
    		this.SelectedIndexChanged += new System.EventHandler(this.NetListView_SelectedIndexChanged);
    		this.Size = new System.Drawing.Size(879, 695);
    		this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
    		this.ResumeLayout(false);
    
    	}

        protected override void OnPaint(PaintEventArgs pe)
        {
            //// Calling the base class OnPaint
            base.OnPaint(pe);
        }
    
    }
}
