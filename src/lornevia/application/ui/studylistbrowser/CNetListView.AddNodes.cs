using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace lornevia.application.ui.studylistbrowser
{
    public partial class CNetListView
    {
        /// <summary>
        /// Adds a row for a study node, keyed by its study instance UID (T0020000D). A study that
        /// is already listed is not added again: with bUpdateItem its rows take the node and
        /// refresh their texts. Returns the new row, or null when none was added.
        /// </summary>
        public virtual CListViewItem AddNodeToListView(XmlNode node, bool bUpdateItem)
        {
            XmlNode keyAttr = node.Attributes.GetNamedItem("T0020000D");
            if (keyAttr == null)
                return null;
            String strKey = keyAttr.Value;
            if (m_ListViewHelper.ContainsKey(strKey))
            {
                if (bUpdateItem)
                {
                    ArrayList items = (ArrayList)m_ListViewHelper[strKey];
                    for (int i = 0; i < items.Count; i++)
                    {
                        CListViewItem existing = (CListViewItem)items[i];
                        existing.Tag = node;
                        existing.UpdateAllSubItems();
                    }
                }
                return null;
            }

            CListViewItem item = new CListViewItem(ItemType.ITEM_NO_PRIORS);
            item.AddSubItemsFromStudyNode(this, node);
            // A study of priority HIGH (0032,000C) is a STAT study: bold, with its own icons.
            XmlNode priority = node.Attributes.GetNamedItem("T0032000C");
            if (priority != null && String.Equals(priority.Value.Trim(), "HIGH", StringComparison.OrdinalIgnoreCase))
            {
                item.setHighPriority(true);
                item.Font = m_FontForHighPriorityItems;
            }
            item.UpdatePriors();
            Items.Add(item);
            AddToHelper(strKey, item);
            return item;
        }

        /// <summary>
        /// Inserts an inner (italic) row for a prior study right below its parent row.
        /// </summary>
        public virtual ListViewItem AddPriorNodeToListViewAt(XmlNode node, int parentIndex)
        {
            CListViewItem item = new CListViewItem(ItemType.ITEM_PRIOR, true);
            item.AddSubItemsFromStudyNode(this, node);
            item.Font = m_FontForInnerItems;
            Items.Insert(parentIndex + 1, item);
            AddToHelper(node.Attributes.GetNamedItem("T0020000D").Value, item);
            return item;
        }

        private void AddToHelper(String strKey, CListViewItem item)
        {
            ArrayList items = (ArrayList)m_ListViewHelper[strKey];
            if (items == null)
            {
                items = new ArrayList();
                m_ListViewHelper.Add(strKey, items);
            }
            items.Add(item);
        }

        /// <summary>The index of the column shown at a display position.</summary>
        public virtual int OrderToIndex(int nOrder)
        {
            foreach (ColumnHeader column in Columns)
            {
                if (column.DisplayIndex == nOrder)
                    return column.Index;
            }
            return nOrder;
        }
    }
}
