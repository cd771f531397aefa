/*
 * Wraps a single CNetListView in a user control and forwards most list operations to it, handling
 * the XML-driven work itself. That work covers removing a row together with the prior rows
 * expanded beneath it, selecting every row whose key matches a set of XML nodes, widening a
 * selection to all studies and priors sharing a patient's name and ID, and writing selection state
 * onto an XML node. The constructor creates and configures the inner list once, and every method
 * shares it. Column width changes on the inner list flow back through On_Resize into the
 * controller's column model.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using lornevia.data.model;
using lornevia.application.core;

namespace lornevia.application.ui.studylistbrowser

{
	/// <summary>
	/// Summary description for CDataListView.
	/// </summary>
	public class CDataListView : System.Windows.Forms.UserControl
	{
		public CDataListView()
		{
                m_ListView = null;
                components = null;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// InitializeComponent sets up this control first, and createUserControls then builds
			// the inner list, so m_ListView stays null until construction finishes.
			createUserControls();
		}

        public virtual void Init(XmlNode xmlPageNode, Object oController)
        {
            m_ListView.Init(xmlPageNode, oController);
        }

        public virtual void SetImageList(ImageList imageList)
        {
            m_ListView.SetImageList(imageList);
        }

        /// <summary>
        /// A null node returns null without reaching the inner list; otherwise the node and flag
        /// pass straight through and the inner list's item is returned.
        /// </summary>
        public  virtual CListViewItem AddNodeToListView(XmlNode node, bool bUpdateItem)
        {
  
            
            if(node == null)
            {
                return null;
            }

            return m_ListView.AddNodeToListView(node, bUpdateItem);
        }

        public virtual ListViewItem AddPriorNodeToListViewAt(XmlNode node, int parentIndex)
        {
            return m_ListView.AddPriorNodeToListViewAt(node, parentIndex);
            
        }

        public virtual void UpdateTagValue(String strStudyUID, String strTag, String strNewValue)
        {
            m_ListView.UpdateTagValue(strStudyUID, strTag, strNewValue);
        }

        public virtual  void UpdateItemsFromStudyNode(XmlNode origStudyNode, XmlNode updatedStudyNode)
        {
            m_ListView.UpdateItemsFromStudyNode(origStudyNode, updatedStudyNode);
        }

        /// <summary>
        /// The item must be a CListViewItem whose Tag is its XmlNode, since both are cast without
        /// checks.
        /// </summary>
        public virtual void RemoveItem(ListViewItem item)
        {
            if (item == null)
                return;
            XmlNode node = (XmlNode)item.Tag;

            if (((CListViewItem)item).getHasExpandedPriors())
            {
                XmlNode priorsNode = node.SelectSingleNode("Priors");
                if (priorsNode != null && priorsNode.ChildNodes.Count > 0)
                {
                    // The rows right after the item are taken to be its expanded priors, one per
                    // child of Priors, and their indices are listed highest first: an item at
                    // index 5 with 3 priors yields 8, 7, 6.
                    int count = priorsNode.ChildNodes.Count;

                    ArrayList range = new ArrayList(count);
                    for (int i = count; i >= 1; i--)
                    {
                        range.Add(new java.lang.Integer(item.Index + i));
                    }
                    RemoveInnerRange(range);
                }
            }
            // The item itself goes only after its prior rows, whose indices were computed from its
            // current position.
            m_ListView.RemoveItem(item);
        }

        public virtual void RemoveInnerRange(ArrayList range)
        {
            m_ListView.RemoveInnerRange(range);
        }

        /// <summary>
        /// Rows already selected are skipped, and the last clicked item is cleared, so
        /// get_LastClickedItem returns null after a select-all.
        /// </summary>
        public virtual void SelectAllItems()
        {
            for (int i = m_ListView.Items.Count - 1; i >= 0; i--)
            {
                if(m_ListView.Items[i] != null && !m_ListView.Items[i].Selected)
                {
                    m_ListView.Items[i].Selected = true;
                }
            }
            m_ListView.m_LastClickedItem = null;
        }

        public virtual void SelectNodes(XmlNodeList nodes)
        {
            // Every selection change below sits between the inner list's begin and end
            // save-selection-order calls, which must stay paired.
            m_ListView.BeginSaveSelectionOrder();

            for(int i = 0; i < nodes.Count; i ++)
            {
                XmlNode node = nodes[i];

                // Each node must carry the T0020000D attribute, because GetNamedItem returns null
                // when it is missing and reading Value then throws. Every row stored under that
                // key is selected, so one node can select several rows.
                String strStudyUID = node.Attributes.GetNamedItem("T0020000D").Value;

                ArrayList itemList = m_ListView.GetListViewItemsForKey(strStudyUID);
                for(int j = 0; j < itemList.Count; j ++)
                {
                    ListViewItem item = (ListViewItem)itemList[j];
                    item.Selected = true;
                }
            }

            m_ListView.EndSaveSelectionOrder();
        }

        public virtual Hashtable GetSelectedXmlNodes()
        {
            return m_ListView.GetSelectedXmlNodes();
        }

        public virtual void AddSelectionToNode(XmlNode node)
        {
            if (node == null)
                return;

            XmlNode clientNode = node.SelectSingleNode("ClientNode");
            if (clientNode == null)
            {
                // CreateElement needs the node to belong to a document; OwnerDocument is null when
                // the node is an XmlDocument itself.
                clientNode = node.OwnerDocument.CreateElement("ClientNode");
                node.AppendChild(clientNode);
            }

            // Appending an attribute whose name already exists replaces the old one, so repeated
            // calls leave one SELECTED and one ORDER on the ClientNode.
            XmlAttribute att = clientNode.OwnerDocument.CreateAttribute("SELECTED");
            att.Value = "Y";
            clientNode.Attributes.Append(att);

            
            att = clientNode.OwnerDocument.CreateAttribute("ORDER");
            // ORDER takes the inner list's current selection count, so with three rows selected it
            // is written as "3".
            att.Value = System.Convert.ToString(m_ListView.SelectedItems.Count);
            clientNode.Attributes.Append(att);

        }

        public virtual void SelectSamePatient(XmlNode rootNode)
        {
            if (rootNode == null)
                return;
            // The inner list's select-same-patient flag stays set for the whole loop and is
            // cleared after it.
            m_ListView.setSelectSamePatient(true);
            // The selected count is re-read on each pass, and SelectNodes adds to the selection,
            // so rows selected by an earlier pass are visited too; their matches are already
            // selected.
            for(int i = 0; i < get_SelectedItems().Count; i ++)
            {
                ListViewItem selectedItem = get_SelectedItems()[i];
                XmlNode selectedNode = (XmlNode) selectedItem.Tag;
                
                // Both attributes must be present on every selected row's node, or reading Value
                // throws.
                String strPatName = selectedNode.Attributes.GetNamedItem("T00100010").Value;
                String strPatID = selectedNode.Attributes.GetNamedItem("T00100020").Value;

                // Matches on both patient name and patient ID. Values are written as XPath
                // literals, so quote characters in them are kept as data.
                String xpath = new java.lang.StringBuffer().append("//Patient/Study[@T00100010 = ").append(filters.Filter.ToXPathLiteral(strPatName)).append(" and @T00100020 = ").append(filters.Filter.ToXPathLiteral(strPatID)).append("]").ToString();

                XmlNodeList nodes = rootNode.SelectNodes(xpath);
                SelectNodes(nodes);

                xpath = new java.lang.StringBuffer().append("//Patient/Priors/Study[@T00100010 = ").append(filters.Filter.ToXPathLiteral(strPatName)).append(" and @T00100020 = ").append(filters.Filter.ToXPathLiteral(strPatID)).append("]").ToString();
                XmlNodeList priorNodes = rootNode.SelectNodes(xpath);
                SelectNodes(priorNodes);
            }
            m_ListView.setSelectSamePatient(false);
        }

        public virtual void ClearSelection()
        {
            m_ListView.ClearSelection();
        }

        public virtual void Clear()
        {
            // Selection is cleared before rows are emptied, and rows are emptied between
            // BeginUpdate and EndUpdate. Any exception is caught and dropped, and the steps after
            // the failing one do not run.
            try
            {
                ClearSelection();
                m_ListView.BeginUpdate();
                m_ListView.Items.Clear();
                m_ListView.EndUpdate();
                m_ListView.ClearHelper();
                m_ListView.ResetSortingColumns();
            }
            catch (Exception e)
            {
               
            }
        }

        public virtual void StartQuerying()
        {
            m_ListView.StartQuerying();
        }

        public virtual void EndQuerying(bool bSort)
        {
            m_ListView.EndQuerying(bSort);
            // The first selected row is scrolled into view only when a sort was requested, since
            // sorting can move it; with no selection nothing scrolls.
            if (bSort && m_ListView.SelectedItems.Count > 0)
            {
                m_ListView.EnsureVisible(m_ListView.SelectedItems[0].Index);
            }
        }

        public virtual void PerformSort()
        {
            m_ListView.performSort();
        }

        public virtual void UpdateConfig()
        {
            m_ListView.UpdateConfig();
        }

        public virtual void BeginUpdate()
        {
            m_ListView.BeginUpdate();
        }

        public virtual void EndUpdate()
        {
            m_ListView.EndUpdate();
        }

        public virtual void EnsureVisible(int index)
        {
            m_ListView.EnsureVisible(index);
        }

        public virtual ArrayList GetListViewItemsForKey(String strKey)
        {
            return m_ListView.GetListViewItemsForKey(strKey);
        }

        public virtual bool StudyAlreadyInStudyList(String strKey)
        {
            return m_ListView.StudyAlreadyInStudyList(strKey);
        }

        public virtual void SetFocusOn()
        {
        }

        public virtual void FontChangedOnDemand()
        {
                m_ListView.FontChangedOnDemand();
        }

        public virtual void ColorChangedOnDemand()
        {
                // The background is reset to white whatever the current colour settings are.
                m_ListView.BackColor = Color.White;
        }

        public virtual ListView.ListViewItemCollection get_Items()
        {
            return m_ListView.Items;
        }

        public virtual ListView.SelectedListViewItemCollection get_SelectedItems()
        {
           
            return m_ListView.SelectedItems;
        }

        public virtual ListViewItem get_LastClickedItem()
        {
        
            return m_ListView.m_LastClickedItem;
        }

        public virtual int getHighPriorityItemsCount()
        {
            // Every row is scanned and must be a CListViewItem, or the cast throws; an empty list
            // yields 0.
            int count = 0;
            for(int i = 0; i < m_ListView.Items.Count; i  ++)
            {
                ListViewItem item = m_ListView.Items[i];
                if(((CListViewItem)item).getHighPriority())
                {
                    count ++;
                }
            }
            return count;
        }

        public virtual void disableListView()
        {
            m_ListView.Enabled = false;
        }

        public virtual void enableListView()
        {
            m_ListView.Enabled = true;
        }

		protected override void  Dispose(bool disposing)
		{
				// Only the designer container is disposed here; the inner list is a child control,
				// so base.Dispose disposes it through the Controls collection.
				if( disposing )
				{
					if( components != null )
						components.Dispose();
				}
				base.Dispose( disposing );
		}
    
        /// <summary>
        /// Handles the inner list's ColumnWidthChanged event. The controller must be a
        /// CStudyListForm and the column a CColumnHeader, since both are cast without checks.
        /// </summary>
        public virtual void On_Resize(System.Object o, ColumnWidthChangedEventArgs args)
        {
            bool m = true;

            int idx = args.ColumnIndex;
            System.Windows.Forms.ListView.ColumnHeaderCollection tmp = m_ListView.Columns;
            System.Windows.Forms.ColumnHeader col = tmp[idx];
            
            int iNewWidth = col.Width;
            
            SequenceAttribute list = (SequenceAttribute) ((CStudyListForm)m_ListView.getController()).getModel().get(StudyListBrowser.Model.studyListColumns);
            
            // The ListColumn entry is found by XPath on the column's identity; only the first
            // match is used, and no match leaves the model unchanged.
            DataEntity[] lookupResult = list.select(new java.lang.StringBuffer().append(".//studylistbrowser:ListColumn[studylistbrowser:studyListColumn.identity = '").append(((CColumnHeader)col).getIdent()).append("']").ToString());   
            if(lookupResult.Length > 0)
            {

                DataSet tmpItem =  (DataSet)lookupResult[0];
                if (null != tmpItem)
                {
                    bool bIsVisible = tmpItem.getBooleanAt(StudyListBrowser.Model.ListColumn.visibility,0, false);
                    // The width is written only for a visible column (visibility reads as false
                    // when unset) and only when it differs. An unset stored width reads as -1, so
                    // a visible column dragged to 120 with no stored width gets 120.
                    if (iNewWidth != tmpItem.getIntAt(StudyListBrowser.Model.ListColumn.columnWidth,0, -1) && bIsVisible == m)
                    {                        
                        tmpItem.setAt(StudyListBrowser.Model.ListColumn.columnWidth,0, iNewWidth);                         
                    }
                }
            }
            
        }

        private void createUserControls()
        {


            m_ListView = new CNetListView();
            ColumnWidthChangedEventHandler _onResize = new ColumnWidthChangedEventHandler(On_Resize);
            // The width handler is attached as soon as the list exists, so later column changes
            // are reported.
            m_ListView.ColumnWidthChanged += _onResize;

            this.SuspendLayout();
            // 
            // m_ListView
            // 
            m_ListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            m_ListView.Alignment = System.Windows.Forms.ListViewAlignment.Top;
            m_ListView.AllowColumnReorder = true;
            m_ListView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            m_ListView.AutoArrange = false;
            m_ListView.BackColor = System.Drawing.Color.White;
            m_ListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            m_ListView.CausesValidation = false;
            m_ListView.Cursor = System.Windows.Forms.Cursors.Arrow;
            // Docking to Fill makes the list follow this control's size, so the Location and Size
            // set below are only its starting values.
            m_ListView.Dock = System.Windows.Forms.DockStyle.Fill;
            m_ListView.Enabled = true;
            // 
            // m_ListView
            // 
            m_ListView.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_ListView.FullRowSelect = true;
            m_ListView.GridLines = true;
            m_ListView.HideSelection = false;
            m_ListView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            m_ListView.LabelWrap = true;
            m_ListView.Location = new System.Drawing.Point(0, 0);
            m_ListView.Name = "m_ListView";
            m_ListView.RightToLeft = System.Windows.Forms.RightToLeft.No;
            m_ListView.Size = new System.Drawing.Size(464, 320);
            m_ListView.View = System.Windows.Forms.View.Details;
            m_ListView.Visible = true;
            m_ListView.SetExStyles();
            this.Controls.Add(m_ListView);
            this.ResumeLayout(false);
        }

		private void  InitializeComponent()
		{

			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDataListView));
			this.SuspendLayout();
			// 
			// _this
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.CausesValidation = false;
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.Name = "CDataListView";
            resources.ApplyResources(this, "$this");

            this.ResumeLayout(false);
		}

        /// <summary>
        /// The inner list that every forwarding method uses.
        /// </summary>
        private CNetListView m_ListView;
        private Container components;

        /// <summary>
        /// The copy is shallow: the clone shares this instance's inner list and component
        /// container.
        /// </summary>
        public new virtual System.Object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
	}
}
