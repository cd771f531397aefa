/*
 * Shows a DataSet as a three-column tree of name, tag and value inside a user control. The
 * TagBrowser port and model operations are passed on to an inner TreeModel. The TreeViewAdv
 * displays that model through a SortedTreeModel wrapper, and sortByColumn swaps the wrapper's
 * comparer when a column header is clicked. Column headers and the default font family come from
 * localized string resources, fetched through a LocaleResourceManager that all instances share.
 * reconfigure reads font, grouping and sorting settings from the model, rebuilds the bold and
 * regular fonts used to draw names, then asks the TreeModel to reconfigure itself.
 */
namespace lornevia.application.mirror.ui.tagbrowser{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Windows.Forms;
    using com.ms.vjsharp.cor;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.util;
    using Aga.Controls.Tree;
    using Aga.Controls.Tree.NodeControls;
    [JavaInterfaces("2;lornevia/application/mirror/ui/tagbrowser/TagBrowser;lornevia/application/mirror/ui/tagbrowser/TagBrowserUI;")]
    public class TreeTagBrowserCLR:UserControl,TagBrowser,TagBrowserUI{
        /// <summary>
        /// These defaults are restored at the start of every reconfigure call and stay in force for
        /// any setting the model does not hold.
        /// </summary>
        public const bool DEFAULT_GROUPING=true;
        public const string DEFAULT_SORTING="NAME";
        public const int DEFAULT_FONT_SIZE=10;
        /// <summary>
        /// Set from the TahomaFontFamily resource outside design mode; it stays null in design
        /// mode.
        /// </summary>
        public string defaultFontFamily;
        public string nameLabel;
        public string tagLabel;
        public string valueLabel;
        /// <summary>
        /// Reset to the defaults and then overwritten from the model on each reconfigure call.
        /// </summary>
        public bool grouping;
        public string sorting;
        /// <summary>
        /// There is one comparer per column; sortByColumn flips the chosen one's direction and
        /// installs it on sortedTreeModel.
        /// </summary>
        public NameComparer nameComparer;
        public TagComparer tagComparer;
        public ValueComparer valueComparer;
        public TreeViewAdv tree;
        private NodeTextBox ctlName;
        private NodeTextBox ctlTag;
        private NodeTextBox ctlValue;
        private TreeColumn colName;
        private TreeColumn colTag;
        private TreeColumn colValue;
        /// <summary>
        /// treeModel holds the data and ports that the public TagBrowser methods forward to.
        /// sortedTreeModel wraps it and is what the tree displays, so row order comes from the
        /// wrapper's current comparer.
        /// </summary>
        public TreeModel treeModel;
        public SortedTreeModel sortedTreeModel;
        /// <summary>
        /// nodeFont is the bold font for DataSetNode rows; attributeFont is the regular font for
        /// all other rows and for the tree itself. Both are null until reconfigure runs.
        /// </summary>
        public Font nodeFont;
        public Font attributeFont;
        private java.lang.Class klass;
        private string fileBase;
        /// <summary>
        /// A one-element array, so the static slot can also serve as the lock object in
        /// getLrmInstance. It is shared by every instance of the control.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        private System.ComponentModel.IContainer components;
        public TreeTagBrowserCLR(){
            this.defaultFontFamily=null;
            this.nameLabel=null;
            this.tagLabel=null;
            this.valueLabel=null;
            this.grouping=DEFAULT_GROUPING;
            this.sorting=DEFAULT_SORTING;
            this.nameComparer=new NameComparer();
            this.tagComparer=new TagComparer();
            this.valueComparer=new ValueComparer();
            this.treeModel=new TreeModel(this);
            this.sortedTreeModel=new SortedTreeModel(this.treeModel);
            this.nodeFont=null;
            this.attributeFont=null;
            // The class and the file base are passed to every string lookup, so resources resolve
            // against TagBrowserResource.
            this.klass=com.ms.vjsharp.lang.ObjectImpl.getClass(this);
            this.fileBase="lornevia.application.mirror.ui.tagbrowser.TagBrowserResource";
            this.InitializeComponent();
            // In design mode no resources are looked up. The headers keep the literal texts from
            // InitializeComponent, the tree has no model and the fonts stay null.
            if(this.DesignMode)
                ;
            else{
                this.defaultFontFamily=this.getStringResource("TahomaFontFamily");
                this.nameLabel=this.getStringResource("Name");
                this.tagLabel=this.getStringResource("Tag");
                this.valueLabel=this.getStringResource("Value");
                this.colName.Header=this.nameLabel;
                this.colTag.Header=this.tagLabel;
                this.colValue.Header=this.valueLabel;
                // The tree is bound to the sorted wrapper rather than to treeModel, so column
                // sorting applies to what is shown.
                this.tree.Model=this.sortedTreeModel;
                this.ctlName.DrawText+=new EventHandler<DrawEventArgs>(this.ctlName_DrawText);
                // colName starts with SortOrder None, so this first call sets it to Ascending and
                // installs nameComparer. The initial order is therefore by name, ascending.
                this.sortByColumn(this.colName);
                // Builds the fonts that ctlName_DrawText assigns; they are null until this runs.
                this.reconfigure();
            }
        }
        /// <summary>
        /// Disposes components only on an explicit dispose, not from a finalizer, then lets the
        /// base control release its children such as the tree.
        /// </summary>
        protected override void Dispose(bool disposing){
            if(disposing&&(this.components!=null))
                this.components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent(){
            this.tree=new TreeViewAdv();
            this.colName=new TreeColumn();
            this.colTag=new TreeColumn();
            this.colValue=new TreeColumn();
            this.ctlName=new NodeTextBox();
            this.ctlTag=new NodeTextBox();
            this.ctlValue=new NodeTextBox();
            this.SuspendLayout();
            this.tree.BackColor=SystemColors.Window;
            this.tree.Columns.Add(this.colName);
            this.tree.Columns.Add(this.colTag);
            this.tree.Columns.Add(this.colValue);
            this.tree.DefaultToolTipProvider=null;
            this.tree.Dock=System.Windows.Forms.DockStyle.Fill;
            this.tree.DragDropMarkColor=Color.Black;
            this.tree.FullRowSelect=true;
            this.tree.LineColor=SystemColors.ControlDark;
            this.tree.Location=new Point(0,0);
            this.tree.Model=null;
            this.tree.Name="tree";
            this.tree.NodeControls.Add(this.ctlName);
            this.tree.NodeControls.Add(this.ctlTag);
            this.tree.NodeControls.Add(this.ctlValue);
            this.tree.SelectedNode=null;
            this.tree.Size=new System.Drawing.Size(533,313);
            this.tree.TabIndex=0;
            this.tree.Text="tree";
            this.tree.UseColumns=true;
            this.tree.ColumnClicked+=new EventHandler<TreeColumnEventArgs>(this.tree_ColumnClicked);
            this.colName.Header="Name";
            this.colName.SortOrder=SortOrder.None;
            this.colName.TooltipText=null;
            this.colName.Width=250;
            this.colTag.Header="Tag";
            this.colTag.SortOrder=SortOrder.None;
            this.colTag.TooltipText=null;
            this.colTag.Width=100;
            this.colValue.Header="Value";
            this.colValue.SortOrder=SortOrder.None;
            this.colValue.TooltipText=null;
            this.colValue.Width=250;
            this.ctlName.DataPropertyName="name";
            this.ctlName.EditEnabled=false;
            this.ctlName.IncrementalSearchEnabled=true;
            this.ctlName.LeftMargin=3;
            this.ctlName.ParentColumn=this.colName;
            this.ctlTag.DataPropertyName="tag";
            this.ctlTag.EditEnabled=false;
            this.ctlTag.IncrementalSearchEnabled=true;
            this.ctlTag.LeftMargin=3;
            this.ctlTag.ParentColumn=this.colTag;
            this.ctlValue.DataPropertyName="value";
            this.ctlValue.EditEnabled=false;
            this.ctlValue.IncrementalSearchEnabled=true;
            this.ctlValue.LeftMargin=3;
            this.ctlValue.ParentColumn=this.colValue;
            this.AutoScaleDimensions=new SizeF(6f,13f);
            this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tree);
            this.Name="TreeTagBrowserCLR";
            this.Size=new System.Drawing.Size(533,313);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Port, listener, model and clear operations all go unchanged to treeModel; this control
        /// keeps no state of its own for them.
        /// </summary>
        public virtual java.util.Iterator ports(){
            return this.treeModel.ports();
        }
        public virtual Port port(String name){
            return this.treeModel.port(name);
        }
        public virtual void addPort(Port.Definition defn){
            this.treeModel.addPort(defn);
        }
        public virtual bool containsPort(String role){
            return this.treeModel.containsPort(role);
        }
        public virtual void clear(){
            this.treeModel.clear();
        }
        public virtual void addListener(Portal.Listener listener){
            this.treeModel.addListener(listener);
        }
        public virtual void removeListener(Portal.Listener listener){
            this.treeModel.removeListener(listener);
        }
        public virtual DataSet getModel(){
            return this.treeModel.getModel();
        }
        public virtual void setModel(DataSet model){
            this.treeModel.setModel(model);
        }
        /// <summary>
        /// Double-checked lazy lookup. The unlocked check avoids taking the lock once the manager
        /// is bound, and the second check inside the lock stops two threads from both binding it.
        /// </summary>
        private static LocaleResourceManager getLrmInstance(){
            if(TreeTagBrowserCLR.lrm[0]==null){
                lock(TreeTagBrowserCLR.lrm){
                    if(TreeTagBrowserCLR.lrm[0]==null)
                        TreeTagBrowserCLR.lrm[0]=(LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
            return TreeTagBrowserCLR.lrm[0];
        }
        private String getStringResource(String key){
            return getLrmInstance().getStringResource(this.klass,this.fileBase,key);
        }
        /// <summary>
        /// Toggles the clicked column between Ascending and Descending, resets the other two to
        /// None and installs the matching comparer with that direction. Any column that is neither
        /// colName nor colTag is handled as the value column. Example: Name starts at None, so one
        /// click gives Ascending and a second gives Descending. Clicking Tag then sets Name to None
        /// and Tag to Ascending, so returning to Name starts again at Ascending.
        /// </summary>
        public virtual void sortByColumn(TreeColumn column){
            if(column==this.colName){
                this.colTag.SortOrder=SortOrder.None;
                this.colValue.SortOrder=SortOrder.None;
                if(this.colName.SortOrder.Equals(SortOrder.Ascending))
                    this.colName.SortOrder=SortOrder.Descending;
                else
                    this.colName.SortOrder=SortOrder.Ascending;
                // The direction is set on the comparer before it is assigned, so sortedTreeModel
                // receives a comparer that already carries the new direction.
                this.nameComparer.setAscending(this.colName.SortOrder.Equals(SortOrder.Ascending));
                this.sortedTreeModel.Comparer=this.nameComparer;
            }
            else{
                if(column==this.colTag){
                    this.colName.SortOrder=SortOrder.None;
                    this.colValue.SortOrder=SortOrder.None;
                    if(this.colTag.SortOrder.Equals(SortOrder.Ascending))
                        this.colTag.SortOrder=SortOrder.Descending;
                    else
                        this.colTag.SortOrder=SortOrder.Ascending;
                    this.tagComparer.setAscending(this.colTag.SortOrder.Equals(SortOrder.Ascending));
                    this.sortedTreeModel.Comparer=this.tagComparer;
                }
                else{
                    this.colName.SortOrder=SortOrder.None;
                    this.colTag.SortOrder=SortOrder.None;
                    if(this.colValue.SortOrder.Equals(SortOrder.Ascending))
                        this.colValue.SortOrder=SortOrder.Descending;
                    else
                        this.colValue.SortOrder=SortOrder.Ascending;
                    this.valueComparer.setAscending(this.colValue.SortOrder.Equals(SortOrder.Ascending));
                    this.sortedTreeModel.Comparer=this.valueComparer;
                }
            }
        }
        /// <summary>
        /// Header clicks go straight to sortByColumn, using the column from the event arguments.
        /// </summary>
        public virtual void tree_ColumnClicked(System.Object sender,TreeColumnEventArgs e){
            TreeColumn column=e.Column;
            this.sortByColumn(column);
        }
        /// <summary>
        /// Only the name column gets per-row fonts. DataSetNode rows are drawn bold; every other
        /// node, including one with no Tag, uses the regular attribute font.
        /// </summary>
        public virtual void ctlName_DrawText(System.Object sender,DrawEventArgs e){
            if(e.Node.Tag is TreeModel.DataSetNode)
                e.Font=this.nodeFont;
            else
                e.Font=this.attributeFont;
        }
        /// <summary>
        /// Each call starts from the defaults and overrides only the settings the model holds at
        /// index 0, so removing a setting from the model reverts it. grouping is stored as an
        /// integer: when absent the default 1 gives true, 0 gives false and any other value gives
        /// true. With a null model, the resource font family at size 10 is used.
        /// </summary>
        public virtual void reconfigure(){
            string fontFamily=this.defaultFontFamily;
            int fontSize=DEFAULT_FONT_SIZE;
            this.grouping=DEFAULT_GROUPING;
            this.sorting=DEFAULT_SORTING;
            DataSet model=this.getModel();
            if(model!=null){
                fontFamily=model.getStringAt(TagBrowser.Model.fontFamily,0,fontFamily);
                fontSize=model.getIntAt(TagBrowser.Model.fontSize,0,fontSize);
                this.grouping=model.getIntAt(TagBrowser.Model.grouping,0,(this.grouping ? 1 : 0)) != 0;
                this.sorting=model.getStringAt(TagBrowser.Model.sorting,0,this.sorting);
            }
            // New bold and regular fonts are built on every call from the chosen family and size;
            // the tree's own font is the regular one.
            this.nodeFont=new System.Drawing.Font(fontFamily,(float)fontSize,FontStyle.Bold);
            this.attributeFont=new System.Drawing.Font(fontFamily,(float)fontSize,FontStyle.Regular);
            this.tree.Font=this.attributeFont;
            this.refresh();
        }
        /// <summary>
        /// Leaves fonts and settings untouched and only asks treeModel to reconfigure.
        /// </summary>
        public virtual void refresh(){
            this.treeModel.reconfigure();
        }
        /// <summary>
        /// Returns whatever treeModel reports for writing its content to the stream.
        /// </summary>
        public virtual bool saveToStream(java.io.OutputStream os){
            return this.treeModel.saveToStream(os);
        }
        public virtual void ExpandAll(){
            this.tree.ExpandAll();
        }
        public new virtual Object MemberwiseClone(){
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        /// <summary>
        /// Orders TreeModel.NodeBase items by their name property through NodeBase.compareTo.
        /// Descending order swaps the arguments rather than negating the result. Any item that is
        /// not a NodeBase raises an InvalidCastException. The comparer starts ascending.
        /// </summary>
        [JavaInterfaces("1;System/Collections/IComparer;")]
        public sealed class NameComparer:IComparer{
            public bool ascending;
            public void setAscending(bool asc){
                this.ascending=asc;
            }
            public int Compare(Object o1,Object o2){
                TreeModel.NodeBase node1=(TreeModel.NodeBase)o1;
                TreeModel.NodeBase node2=(TreeModel.NodeBase)o2;
                if(this.ascending)
                    return node1.compareTo("name",node2);
                else
                    return node2.compareTo("name",node1);
            }
            public NameComparer(){
                this.ascending=true;
            }
            public new Object MemberwiseClone(){
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override String ToString(){
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        /// <summary>
        /// Follows the same scheme as NameComparer, comparing the tag property instead.
        /// </summary>
        [JavaInterfaces("1;System/Collections/IComparer;")]
        public sealed class TagComparer:IComparer{
            public bool ascending;
            public void setAscending(bool asc){
                this.ascending=asc;
            }
            public int Compare(Object o1,Object o2){
                TreeModel.NodeBase node1=(TreeModel.NodeBase)o1;
                TreeModel.NodeBase node2=(TreeModel.NodeBase)o2;
                if(this.ascending)
                    return node1.compareTo("tag",node2);
                else
                    return node2.compareTo("tag",node1);
            }
            public TagComparer(){
                this.ascending=true;
            }
            public new Object MemberwiseClone(){
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override String ToString(){
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        /// <summary>
        /// Follows the same scheme as NameComparer, comparing the value property instead.
        /// </summary>
        [JavaInterfaces("1;System/Collections/IComparer;")]
        public sealed class ValueComparer:IComparer{
            public bool ascending;
            public void setAscending(bool asc){
                this.ascending=asc;
            }
            public int Compare(Object o1,Object o2){
                TreeModel.NodeBase node1=(TreeModel.NodeBase)o1;
                TreeModel.NodeBase node2=(TreeModel.NodeBase)o2;
                if(this.ascending)
                    return node1.compareTo("value",node2);
                else
                    return node2.compareTo("value",node1);
            }
            public ValueComparer(){
                this.ascending=true;
            }
            public new Object MemberwiseClone(){
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override String ToString(){
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
