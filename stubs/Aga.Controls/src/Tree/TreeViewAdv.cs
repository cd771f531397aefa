// Stand-in for Aga.Controls.Tree.TreeViewAdv (Aga.Controls): a tree with columns, showing an ITreeModel. It is a
// WinForms TreeView (owner-drawn, so that each node control draws its text in its column) under a header that shows
// the columns and their sort arrows and tells of a click on a column. The tree is filled again from the model
// whenever the model tells of a change.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    public class TreeViewAdv : Control
    {
        private readonly TreeView view;
        private readonly Panel header;
        private readonly TreeColumnCollection columns;
        private readonly Collection<NodeTextBox> nodeControls;
        private ITreeModel model;
        private bool useColumns;

        public TreeViewAdv()
        {
            columns = new TreeColumnCollection(this);
            nodeControls = new Collection<NodeTextBox>();
            view = new TreeView();
            view.Dock = DockStyle.Fill;
            view.HideSelection = false;
            view.DrawMode = TreeViewDrawMode.OwnerDrawText;
            view.DrawNode += new DrawTreeNodeEventHandler(DrawNode);
            header = new Panel();
            header.Dock = DockStyle.Top;
            header.Visible = false;
            header.Height = Font.Height + 6;
            header.Paint += new PaintEventHandler(PaintHeader);
            header.MouseClick += new MouseEventHandler(ClickHeader);
            Controls.Add(view);
            Controls.Add(header);
        }

        public Collection<TreeColumn> Columns
        {
            get { return columns; }
        }

        public Collection<NodeTextBox> NodeControls
        {
            get { return nodeControls; }
        }

        public bool UseColumns
        {
            get { return useColumns; }
            set
            {
                useColumns = value;
                header.Visible = value;
                view.Invalidate();
            }
        }

        public ITreeModel Model
        {
            get { return model; }
            set
            {
                if (model != null)
                {
                    model.NodesChanged -= new EventHandler<TreeModelEventArgs>(ModelChanged);
                    model.NodesInserted -= new EventHandler<TreeModelEventArgs>(ModelChanged);
                    model.NodesRemoved -= new EventHandler<TreeModelEventArgs>(ModelChanged);
                    model.StructureChanged -= new EventHandler<TreePathEventArgs>(ModelChanged);
                }
                model = value;
                if (model != null)
                {
                    model.NodesChanged += new EventHandler<TreeModelEventArgs>(ModelChanged);
                    model.NodesInserted += new EventHandler<TreeModelEventArgs>(ModelChanged);
                    model.NodesRemoved += new EventHandler<TreeModelEventArgs>(ModelChanged);
                    model.StructureChanged += new EventHandler<TreePathEventArgs>(ModelChanged);
                }
                Reload();
            }
        }

        /// <summary>
        /// This stub gives a WinForms TreeNode, whose Tag holds the model object, unlike
        /// Aga.Controls, which gives a TreeNodeAdv.
        /// </summary>
        public TreeNode SelectedNode
        {
            get { return view.SelectedNode; }
            set { view.SelectedNode = value; }
        }

        public bool FullRowSelect
        {
            get { return view.FullRowSelect; }
            set { view.FullRowSelect = value; }
        }

        public Color LineColor
        {
            get { return view.LineColor; }
            set { view.LineColor = value; }
        }

        /// <summary>
        /// In this stub the value is only stored and nothing draws with it, unlike Aga.Controls,
        /// which paints the drag-drop mark in this color.
        /// </summary>
        public Color DragDropMarkColor { get; set; }

        /// <summary>
        /// In this stub the value is only stored and no tooltips are shown from it, unlike
        /// Aga.Controls, which takes an IToolTipProvider.
        /// </summary>
        public object DefaultToolTipProvider { get; set; }

        public event EventHandler<TreeColumnEventArgs> ColumnClicked;

        public void ExpandAll()
        {
            view.ExpandAll();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            header.Height = Font.Height + 6;
        }

        /// <summary>
        /// In this stub any model event, even for a single node, clears and rebuilds the whole
        /// tree, so expansion and selection are lost. Aga.Controls updates only the nodes the event
        /// names.
        /// </summary>
        private void ModelChanged(object sender, EventArgs e)
        {
            Reload();
        }

        private void Reload()
        {
            view.BeginUpdate();
            view.Nodes.Clear();
            if (model != null)
                AddChildren(view.Nodes, new ArrayList());
            view.EndUpdate();
        }

        private void AddChildren(TreeNodeCollection nodes, ArrayList path)
        {
            foreach (object child in model.GetChildren(path.Count == 0 ? TreePath.Empty : new TreePath(path.ToArray())))
            {
                TreeNode node = new TreeNode(nodeControls.Count > 0 ? nodeControls[0].GetLabel(child) : child.ToString());
                node.Tag = child;
                nodes.Add(node);
                path.Add(child);
                if (!model.IsLeaf(new TreePath(path.ToArray())))
                    AddChildren(node.Nodes, path);
                path.RemoveAt(path.Count - 1);
            }
        }

        /// <summary>
        /// Each node control draws its text in its column (after the node's indent in the first); without columns
        /// the texts follow one another.
        /// </summary>
        private void DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            bool selected = (e.State & TreeNodeStates.Selected) != 0;
            Color color = selected ? SystemColors.HighlightText : view.ForeColor;
            int x = e.Bounds.X;
            int right = view.ClientSize.Width;
            if (selected)
                e.Graphics.FillRectangle(SystemBrushes.Highlight, new Rectangle(x, e.Bounds.Y, right - x, e.Bounds.Height));
            foreach (NodeTextBox control in nodeControls)
            {
                string text = control.GetLabel(e.Node.Tag);
                Font font = control.OnDrawText(e.Node, e.Node.NodeFont ?? view.Font);
                int left = x, end;
                if (useColumns && control.ParentColumn != null && columns.Contains(control.ParentColumn))
                {
                    left = ColumnLeft(control.ParentColumn);
                    end = left + control.ParentColumn.Width;
                    left = Math.Max(left, e.Bounds.X);
                }
                else
                    end = left + TextRenderer.MeasureText(text, font).Width + control.LeftMargin;
                Rectangle r = new Rectangle(left + control.LeftMargin, e.Bounds.Y, Math.Max(0, end - left - control.LeftMargin), e.Bounds.Height);
                TextRenderer.DrawText(e.Graphics, text, font, r, color, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
                x = end;
            }
        }

        private int ColumnLeft(TreeColumn column)
        {
            int left = 0;
            foreach (TreeColumn c in columns)
            {
                if (c == column)
                    break;
                left += c.Width;
            }
            return left;
        }

        private void PaintHeader(object sender, PaintEventArgs e)
        {
            int left = 0;
            foreach (TreeColumn column in columns)
            {
                Rectangle r = new Rectangle(left, 0, column.Width, header.Height);
                ControlPaint.DrawButton(e.Graphics, r, ButtonState.Normal);
                TextRenderer.DrawText(e.Graphics, column.Header, Font, new Rectangle(r.X + 4, 0, r.Width - 18, r.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                if (column.SortOrder != SortOrder.None)
                {
                    int cx = r.Right - 10, cy = r.Height / 2;
                    Point[] arrow = column.SortOrder == SortOrder.Ascending
                        ? new Point[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }
                        : new Point[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) };
                    e.Graphics.FillPolygon(SystemBrushes.ControlDark, arrow);
                }
                left += column.Width;
            }
        }

        private void ClickHeader(object sender, MouseEventArgs e)
        {
            int left = 0;
            foreach (TreeColumn column in columns)
            {
                if (e.X >= left && e.X < left + column.Width)
                {
                    if (ColumnClicked != null)
                        ColumnClicked(this, new TreeColumnEventArgs(column));
                    return;
                }
                left += column.Width;
            }
        }

        private sealed class TreeColumnCollection : Collection<TreeColumn>
        {
            private readonly TreeViewAdv owner;

            public TreeColumnCollection(TreeViewAdv owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, TreeColumn item)
            {
                base.InsertItem(index, item);
                item.Owner = owner;
                owner.Invalidate(true);
            }
        }
    }
}
