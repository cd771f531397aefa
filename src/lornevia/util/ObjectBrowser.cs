/*
 * A WinForms user control that shows a DataEntity as a tree on the left and, in a grid on the
 * right, the data nodes of the selected tree node. Each WinForms TreeNode is paired with an
 * ObjectNodeCLR that stores itself in the node's Tag, which is how the event handlers get from a
 * clicked or hovered node back to the model node. Setting a source resets the top node, refills
 * the grid and rebuilds the context menu for moving to the parent, the root or back to the origin.
 * Children are built on the first expansion of a node, and a shared ChangeHandler refills the grid
 * when a selected node reports a data change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lornevia.data.model;

namespace lornevia.util
{
	public class ObjectBrowser : UserControl
	{
		private ObjectBrowser.ObjectNodeCLR topNode;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.ImageList treeViewImageList;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.DataGrid dataGrid;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle;
		private System.Windows.Forms.DataGridTextBoxColumn headerName;
		private System.Windows.Forms.DataGridTextBoxColumn headerTag;
		private System.Windows.Forms.DataGridTextBoxColumn headerRepresentation;
		private System.Windows.Forms.DataGridTextBoxColumn headerSize;
		private System.Windows.Forms.DataGridTextBoxColumn headerSizeRange;
		private System.Windows.Forms.DataGridTextBoxColumn headerValue;
		private System.Windows.Forms.DataGridTextBoxColumn headerType;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
		private System.Windows.Forms.ContextMenu treeViewContextMenu;
		private System.Windows.Forms.MenuItem parentMenuItem;
		private System.Windows.Forms.MenuItem rootMenuItem;
		private System.Windows.Forms.MenuItem originMenuItem;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Entity last passed to setSource with setOrigin true; the parent and root menu items pass
		/// false, so moving around keeps this value for the origin item to return to.
		/// </summary>
		private DataEntity origin;
		private Decorator decorator;
		private ObjectNode.DataChangedListener changeHandler;

		public ObjectBrowser()
		{
			// One listener object serves every node; it is added to each node when that node is
			// selected.
			changeHandler = new ChangeHandler(this);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The top node is created only at run time, so in the designer the tree stays empty.
			if (!DesignMode)
			{
				topNode = new ObjectNodeCLR(this, null);
				treeView.Nodes.Add(topNode.TreeNode);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				topNode.Dispose();
			}
			base.Dispose(disposing);
		}
		public virtual int SplitPosition
		{
			get
			{
				return splitter.SplitPosition;
			}
			set
			{
				splitter.SplitPosition = value;
			}
		}

		public virtual void  setSource(DataEntity source)
		{
			setSource(source, true);
		}

		/// <summary>
		/// A null source, or one equal to the current top source, leaves tree, grid and menu
		/// unchanged, although origin is still replaced when setOrigin is true.
		/// </summary>
		public virtual void setSource(DataEntity source, bool setOrigin)
		{
			if (setOrigin)
				origin = source;
			if (source != null && !source.Equals(topNode.getSource()))
			{
				topNode.setSource(source);
				setDataSource(topNode);
				bool rootable = topNode.isBrowsable();
				treeViewContextMenu.MenuItems.Clear();
				// Parent and root items are offered only when the top node reports it can be
				// browsed.
				if (rootable)
				{
					treeViewContextMenu.MenuItems.Add(parentMenuItem);
					treeViewContextMenu.MenuItems.Add(rootMenuItem);
				}
				// Compared by reference, not Equals, so the origin item shows only after moving
				// away from the exact origin object.
				if ((object) source != (object) origin)
					treeViewContextMenu.MenuItems.Add(originMenuItem);
			}
		}
        public virtual DataEntity getSource()
		{
			return topNode.getSource();
		}

		public virtual void  setDecorator(Decorator decorator)
		{
			this.decorator = decorator;
		}
		public virtual Decorator getDecorator()
		{
			return decorator;
		}

		// called when treeview selection changes, triggers the data grid to be updated accordingly
		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ObjectNodeCLR node = (ObjectNodeCLR) e.Node.Tag;
			node.addListener(changeHandler);
			setDataSource(node);
		}
		private void treeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			ObjectNode node = (ObjectNode) e.Node.Tag;
			// Children are built once; later expansions reuse the existing child nodes.
			if (!node.isBuilt())
			{
				treeView.BeginUpdate();
				node.buildChildren();
				treeView.EndUpdate();
			}
		}
		/// <summary>
		/// Static, so it is shared by all browser instances; it holds the last hovered node so the
		/// tooltip is reset only when the pointer moves onto a different node.
		/// </summary>
		public static ObjectNode tipNode= null;
		private void treeView_MouseMove(object sender, MouseEventArgs e)
		{
			ObjectNode hoverNode = null;
			TreeNode treeNode = treeView.GetNodeAt(e.X, e.Y);
			if (treeNode != null)
				hoverNode = (ObjectNode) (treeNode.Tag);
			if (hoverNode != tipNode)
			{
				if (hoverNode != null && hoverNode.isAttribute())
				{
					toolTip.Active = true;
					// Built from the tag, then "=" and the value string only when that string is
					// not empty, then the ordinal appended with no separator.
					System.String tip = hoverNode.getDICOMTag() + (!hoverNode.getValueString().Equals("")?("="+hoverNode.getValueString()):"")+hoverNode.getOrdinal();
					toolTip.SetToolTip(treeView, tip);
				}
				else
				{
					toolTip.Active = false;
				}
				tipNode = hoverNode;
			}
		}
		private void parentMenuItem_Click(object sender, System.EventArgs e)
		{
			setSource(topNode.getParentOfNode(), false);
		}
		private void rootMenuItem_Click(object sender, System.EventArgs e)
		{
			setSource(topNode.getRootFromNode(), false);
		}
		private void originMenuItem_Click(object sender, System.EventArgs e)
		{
			// Passes true, so origin is reassigned to itself and the origin item is left out of
			// the rebuilt menu.
			setSource(origin);
		}

		private void setDataSource(ObjectNode node)
		{
			// DataGrid binds to an IList, so the elements of the Java-style list are copied one by
			// one into a .NET ArrayList, one grid row per element.
			java.util.ArrayList dataNodes = node.getDataNodes();
			IList list = new ArrayList(dataNodes.size());
			for (int i = 0; i < dataNodes.size(); i++)
			{
				list.Add(dataNodes.get(i));
			}
			dataGrid.DataSource = list;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectBrowser));
			this.panel = new System.Windows.Forms.Panel();
			this.treeView = new System.Windows.Forms.TreeView();
			this.treeViewContextMenu = new System.Windows.Forms.ContextMenu();
			this.treeViewImageList = new System.Windows.Forms.ImageList(this.components);
			this.parentMenuItem = new System.Windows.Forms.MenuItem();
			this.rootMenuItem = new System.Windows.Forms.MenuItem();
			this.originMenuItem = new System.Windows.Forms.MenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.splitter = new System.Windows.Forms.Splitter();
			this.dataGrid = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle = new System.Windows.Forms.DataGridTableStyle();
			this.headerName = new System.Windows.Forms.DataGridTextBoxColumn();
			this.headerTag = new System.Windows.Forms.DataGridTextBoxColumn();
			this.headerRepresentation = new System.Windows.Forms.DataGridTextBoxColumn();
			this.headerSize = new System.Windows.Forms.DataGridTextBoxColumn();
			this.headerSizeRange = new System.Windows.Forms.DataGridTextBoxColumn();
			this.headerType = new System.Windows.Forms.DataGridTextBoxColumn();
			this.headerValue = new System.Windows.Forms.DataGridTextBoxColumn();
			this.panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Controls.Add(this.treeView);
			resources.ApplyResources(this.panel, "panel");
			this.panel.Name = "panel";
			// 
			// treeView
			// 
			this.treeView.ContextMenu = this.treeViewContextMenu;
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.HideSelection = false;
			this.treeView.ImageList = this.treeViewImageList;
			this.treeView.Name = "treeView";
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseMove);
			// 
			// treeViewImageList
			// 
			this.treeViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeViewImageList.ImageStream")));
			this.treeViewImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.treeViewImageList.Images.SetKeyName(0, "");
			this.treeViewImageList.Images.SetKeyName(1, "");
			this.treeViewImageList.Images.SetKeyName(2, "");
			// 
			// parentMenuItem
			// 
			this.parentMenuItem.Index = -1;
			resources.ApplyResources(this.parentMenuItem, "parentMenuItem");
			this.parentMenuItem.Click += new System.EventHandler(this.parentMenuItem_Click);
			// 
			// rootMenuItem
			// 
			this.rootMenuItem.Index = -1;
			resources.ApplyResources(this.rootMenuItem, "rootMenuItem");
			this.rootMenuItem.Click += new System.EventHandler(this.rootMenuItem_Click);
			// 
			// originMenuItem
			// 
			this.originMenuItem.Index = -1;
			resources.ApplyResources(this.originMenuItem, "originMenuItem");
			this.originMenuItem.Click += new System.EventHandler(this.originMenuItem_Click);
			toolTip.AutomaticDelay = 1000;
			toolTip.AutoPopDelay = 5000;
			toolTip.InitialDelay = 1000;
			toolTip.ReshowDelay = 1000;
			toolTip.ShowAlways = true;
			// 
			// splitter
			// 
			resources.ApplyResources(this.splitter, "splitter");
			this.splitter.Name = "splitter";
			this.splitter.TabStop = false;
			// 
			// dataGrid
			// 
			this.dataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGrid.CaptionVisible = false;
			this.dataGrid.DataMember = "";
			resources.ApplyResources(this.dataGrid, "dataGrid");
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
       this.dataGridTableStyle});
			// 
			// dataGridTableStyle
			// 
			this.dataGridTableStyle.DataGrid = this.dataGrid;
			this.dataGridTableStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
       this.headerName,
       this.headerTag,
       this.headerRepresentation,
       this.headerSize,
       this.headerSizeRange,
       this.headerType,
       this.headerValue});
			resources.ApplyResources(this.dataGridTableStyle, "dataGridTableStyle");
			// 
			// headerName
			// 
			resources.ApplyResources(this.headerName, "headerName");
			this.headerName.FormatInfo = null;
			// 
			// headerTag
			// 
			resources.ApplyResources(this.headerTag, "headerTag");
			this.headerTag.FormatInfo = null;
			// 
			// headerRepresentation
			// 
			resources.ApplyResources(this.headerRepresentation, "headerRepresentation");
			this.headerRepresentation.FormatInfo = null;
			// 
			// headerSize
			// 
			resources.ApplyResources(this.headerSize, "headerSize");
			this.headerSize.FormatInfo = null;
			// 
			// headerSizeRange
			// 
			resources.ApplyResources(this.headerSizeRange, "headerSizeRange");
			this.headerSizeRange.FormatInfo = null;
			// 
			// headerType
			// 
			resources.ApplyResources(this.headerType, "headerType");
			this.headerType.FormatInfo = null;
			// 
			// headerValue
			// 
			resources.ApplyResources(this.headerValue, "headerValue");
			this.headerValue.FormatInfo = null;
			// 
			// ObjectBrowser
			// 
			this.Controls.Add(this.panel);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.dataGrid);
			this.Name = "ObjectBrowser";
			resources.ApplyResources(this, "$this");
			this.panel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region Nested Types
		/// <summary>
		/// ObjectNode backed by a TreeNode: the tree structure lives in the TreeNode collection,
		/// and the DataGrid properties expose node fields as strings for the grid.
		/// </summary>
		private class ObjectNodeCLR : ObjectNode
		{
			public ObjectNodeCLR(ObjectBrowser enclosingInstance, DataEntity obj) : base(DECORATOR)
			{
				if (enclosingInstance == null)
					throw new System.NullReferenceException();
				this.owner = enclosingInstance;
				{
					// Tag points back to this object; getNodes, getParent and the browser handlers
					// rely on it. setSource runs last because this class's getters and setters
					// read and write treeNode, which must exist first.
					treeNode = new TreeNode();
					treeNode.Tag = this;
					treeNode.ImageIndex = getImageIndex();
					treeNode.SelectedImageIndex = getSelectedImageIndex();
					treeNode.Text = getText();
					treeNode.ForeColor = Color.Navy;
					setSource(obj);
				}
			}

			public override void  addChildNode(DataEntity obj)
			{
				treeNode.Nodes.Add(new ObjectNodeCLR(owner, obj).treeNode);
			}
			public override void  removeChildNode(ObjectNode node)
			{
				treeNode.Nodes.Remove(((ObjectNodeCLR)node).treeNode);
			}
			/// <summary>
			/// Each child is disposed before the TreeNodes are removed, so children are not dropped
			/// without cleanup.
			/// </summary>
			public override void  clearNodes()
			{
				ObjectNode[] nodes = getNodes();
				for (int i = 0; i < nodes.Length; i++)
				{
					nodes[i].Dispose();
				}
				treeNode.Nodes.Clear();
			}
			public override ObjectNode getParent()
			{
				return (ObjectNode) treeNode.Parent.Tag;
			}
			public override ObjectNode[] getNodes()
			{
				TreeNodeCollection nodes = treeNode.Nodes;
				ObjectNode[] result = new ObjectNode[nodes.Count];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = (ObjectNode) nodes[i].Tag;
				}
				return result;
			}
			public override void  setImageIndex(int index)
			{
				treeNode.ImageIndex = index;
			}
			public override int getImageIndex()
			{
				return treeNode.ImageIndex;
			}
			public override void  setSelectedImageIndex(int index)
			{
				treeNode.SelectedImageIndex = index;
			}
			public override int getSelectedImageIndex()
			{
				return treeNode.SelectedImageIndex;
			}
			public override void  setText(System.String text)
			{
				treeNode.Text = text;
			}
			public override System.String getText()
			{
				return treeNode.Text;
			}
			public override bool isExpanded()
			{
				return treeNode.IsExpanded;
			}
			public virtual TreeNode TreeNode
			{
				get
				{
					return treeNode;
				}
			}
			public virtual System.String DataGridName
			{
				get
				{
					return getName();
				}
			}
			public virtual System.String DataGridDICOMTag
			{
				get
				{
					return getDICOMTag();
				}
			}
			public virtual System.String DataGridRepresentation
			{
				get
				{
					return getRepresentation();
				}
			}
			/// <summary>
			/// Empty when there is no source; otherwise the value count as text, for example 3
			/// gives "3".
			/// </summary>
			public virtual System.String DataGridSize
			{
				get
				{
					System.String result;
					if (getSource() == null)
						result = "";
					else
						result = System.Convert.ToString(getValueCount());
					return result;
				}
			}
			public virtual System.String DataGridSizeRange
			{
				get
				{
					return getRange();
				}
			}
			public virtual System.String DataGridType
			{
				get
				{
					return getType();
				}
			}
			/// <summary>
			/// Empty for a node with no values, so getValueString is only called when there is at
			/// least one value.
			/// </summary>
			public virtual System.String DataGridValueString
			{
				get
				{
					System.String result;
					if (getValueCount() == 0)
						result = "";
					else
						result = getValueString();
					return result;
				}
			}
			private TreeNode treeNode;
			private ObjectBrowser owner;
		}
		// end class ObjectNodeCLR

		public class ChangeHandler : ObjectNode.DataChangedListener
		{
			/// <summary>
			/// The sender must be an ObjectNodeCLR; the grid is refilled from that node whether or
			/// not it is still the selected one.
			/// </summary>
			public virtual void dataChanged(System.Object sender)
			{
				ObjectNodeCLR node = (ObjectNodeCLR) sender;
				enclosingInstance.setDataSource(node);
			}
			public ChangeHandler(ObjectBrowser enclosingInstance)
			{
				if (enclosingInstance == null)
					throw new System.NullReferenceException();
				this.InitBlock(enclosingInstance);
			}
			private void  InitBlock(ObjectBrowser enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private ObjectBrowser enclosingInstance;
		}

		/// <summary>
		/// Callback that turns a DataEntity into a string; this control only stores it and returns
		/// it through setDecorator and getDecorator.
		/// </summary>
		public interface Decorator
		{
			System.String decorate(DataEntity obj);
		}
		#endregion
	}
	
}
