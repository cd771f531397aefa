// Stand-in for Aga.Controls.Tree.TreeColumn and TreeColumnEventArgs (Aga.Controls): a column of a TreeViewAdv, with
// its header text, width and the sort arrow it shows.
using System;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    public class TreeColumn
    {
        private string header = "";
        private SortOrder sortOrder = SortOrder.None;
        private int width = 50;

        internal TreeViewAdv Owner;

        public string Header
        {
            get { return header; }
            set { header = value; Changed(); }
        }

        public SortOrder SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; Changed(); }
        }

        public int Width
        {
            get { return width; }
            set { width = value; Changed(); }
        }

        public string TooltipText { get; set; }

        private void Changed()
        {
            if (Owner != null)
                Owner.Invalidate(true);
        }
    }

    public class TreeColumnEventArgs : EventArgs
    {
        private readonly TreeColumn column;

        public TreeColumnEventArgs(TreeColumn column)
        {
            this.column = column;
        }

        public TreeColumn Column
        {
            get { return column; }
        }
    }
}
