/*
 * Shows a hierarchy of data entities as a tree inside a WinForms user control, and connects it to
 * other components through named ports. setDataSource builds or refreshes the tree from a source
 * entity. buildChildren walks each entity's children through a navigator and filters them by the
 * name lists nodes, sequences and invisibleNodes. Tree events flow back out: a selection calls the
 * subclass's setSelectedNode, a right-click notifies registered Listener objects, and a label edit
 * writes the new label into the entity. setSelection tracks the current image, volume and tissue
 * and pushes each change to the wires on the currency port, while the model port drives setModel.
 */
namespace lornevia.imaging.volume {
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.imaging;
using lornevia.imaging.volume;
using lornevia.core;

public abstract partial class BaseBrowser: UserControl, Actor, Portal, CurrencySelection {

	/// <summary>
	/// The constructor registers these four port names, and every port(name) lookup must use these
	/// exact strings.
	/// </summary>
	public const String CURRENCY = "#CurrencyPort";
	public const String MODEL = "#ModelPort";
	public const String DATA = "#DataPort";
	public const String PROTOCOL = "#ProtocolPort";

	private TreeView tree;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.ImageList treeImageList;

	private const String DEFAULT_TISSUE_NAME = "new tissue";
	private const int ATTRIB_LABEL = 1074221056;
	private const int ATTRIB_ELEMENT = 537350757;
	private const int ATTRIB_MODALITY = 524384;
	private const int TYPE_INTEGER_ARRAY = 1074221075;
	/// <summary>
	/// The root tree node, which stays null until buildTree runs with a non-null source;
	/// isTreeBuilt tests this field and nothing else.
	/// </summary>
	public TreeNode topNode;
	public DataEntity topNodeSource;
	/// <summary>
	/// buildChildren only visits children whose local name is in nodes or sequences. A name in
	/// nodes and not in invisibleNodes gets its own tree node. Any other visited child is
	/// flattened, so its children attach to the parent's tree node.
	/// </summary>
	public java.util.ArrayList nodes = new java.util.ArrayList();
	public java.util.ArrayList invisibleNodes = new java.util.ArrayList();
	public java.util.ArrayList sequences = new java.util.ArrayList();
	public String strModality = null;
	/// <summary>
	/// These hold the sets last published by setSelection and are compared by reference, so
	/// re-selecting the same set raises nothing. CurrencyPortListener sends all three, even when
	/// null, to each newly connected wire.
	/// </summary>
	public DataSet currentImage = null, currentVolume = null, currentTissue = null;
	public DataDomainSentry model = null;
	/// <summary>
	/// Holds the copy made by copyToClipBoard; pasteClassification copies it again, so repeated
	/// pastes add independent sets.
	/// </summary>
	public DataEntity clipBoardObject = null;

	public const String ORIGIN = "#origin";
	public const String SIZE = "#size";

	public PortalImpl portal;
	private Portal.Listener modelPortSink, currencyPortSink;
	private EventMulticaster multicaster;
	
	
	/// <summary>
	/// Subclass hook that setModel applies to every non-null input before storing it.
	/// </summary>
	public abstract DataSet complete(DataSet ds);
	public abstract void setSelectedNode(DataSet image, DataSet tissue);
	
	static public Logger logger() {
		return Logger.getLogger("lornevia.imaging.Protocol3D");
	}
	
	/// <summary>
	/// The port methods below all delegate to portal, which the constructor creates before anything
	/// else touches ports.
	/// </summary>
	public virtual java.util.Iterator ports() {
		return portal.ports();
	}
	public virtual lornevia.core.Port port(System.String name) {
		return portal.port(name);
	}
	public virtual void addPort(Port.Definition defn) {
		portal.addPort(defn);
	}
	public virtual bool containsPort(System.String role) {
		return portal.containsPort(role);
	}
	public virtual void clear() {
		portal.clear();
	}
	public virtual void addListener(Portal.Listener listener) {
		portal.addListener(listener);
	}
	public virtual void removeListener(Portal.Listener listener) {
		portal.removeListener(listener);
	}

	public BaseBrowser()
	{
		// The currency port takes any number of VolumeCurrencyAttachable wires, the model and
		// protocol ports one wire each, and the data port any number of DataView wires.
		portal = new PortalImpl(this,new Port.Definition[]{new Port.Definition(CURRENCY,true,int.MaxValue,new java.lang.Class[]{java.lang.Class.FromType(typeof(VolumeCurrencyAttachable))}),new Port.Definition(MODEL,true,1,new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))}),new Port.Definition(DATA,false,int.MaxValue,new java.lang.Class[]{java.lang.Class.FromType(typeof(DataView))}),new Port.Definition(PROTOCOL,true,1,new java.lang.Class[]{java.lang.Class.FromType(typeof(ProtocolContext))})});
		modelPortSink = new ModelPortListener(this);
		currencyPortSink = new CurrencyPortListener(this);
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();

		// These handlers are hooked after InitializeComponent, because tree is created there.
		tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.onMouseDown);
		tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.onAfterSelect);
		tree.LabelEdit = true;
		tree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.onLabelEdit);

		// Listeners are attached last, so later connections run setModel or send the
		// current-selection snapshot.
		this.port(MODEL).addListener(modelPortSink);
		this.port(CURRENCY).addListener(currencyPortSink);
	}

	public virtual DataSet getModel(){
		return (model == null) ? null : model.getDataSet();
	}

	/// <summary>
	/// Returns early when given the same reference. Otherwise it clears the held set and then
	/// stores complete(inputModel). For example, with A held and B passed, the held set goes to
	/// null and then to complete(B); passing null only clears.
	/// </summary>
	public virtual void setModel(DataSet inputModel){
    
		DataSet model = getModel();
		if (model == inputModel){
			return;
		}
		if (model != null){
			this.model.setDataSet(null);
		} 
		if (inputModel != null){
			this.model.setDataSet(complete(inputModel));
		}
	}

    private void onAfterSelect(object sender, TreeViewEventArgs e)
	{
		TreeNode node = e.Node;
	
		// Selecting a node also expands it.
		if (node.IsExpanded != true) {
			node.Expand();
		}

		DataEntity obj = (DataEntity) node.Tag;

		// The DataNode test comes first, and only a dicom:Image node selects, with no tissue. In
		// the DataSet branch, Render3D, Volume and Classification are matched case-insensitively.
		// A classification selects itself together with its parent image, while the other two
		// clear the selection with (null, null). Any other name leaves the selection unchanged.
		if (obj is DataNode) {
			DataNode entity = (DataNode) obj;

			if ((entity != null) && entity.name().Equals("dicom:Image")) {
				setSelectedNode(entity,null);
			}
		} else if (obj is DataSet) {
			DataSet entity = (DataSet) obj;

			if (entity != null) {
				if (entity.localName().Equals("Render3D", StringComparison.OrdinalIgnoreCase) || entity.localName().Equals("Volume", StringComparison.OrdinalIgnoreCase) || entity.localName().Equals("Classification", StringComparison.OrdinalIgnoreCase)) {
					if ((entity != null) && entity.name().Equals("volume:Classification")) {
						DataSet image = this.getParentImage(entity);
						setSelectedNode(image,entity);
					}
					else {
						setSelectedNode(null,null);
					}
				}
			}
		}
	}

	/// <summary>
	/// The node under the cursor is selected before listeners hear of it, so any menu they show
	/// acts on that node; a right-click on empty space notifies no one.
	/// </summary>
	private void onMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
		if (e.Button.Equals(System.Windows.Forms.MouseButtons.Right)) {
			TreeNode node = this.tree.GetNodeAt(e.X,e.Y);
			if (node != null) {
				this.tree.SelectedNode = node;
				SelectionArgs args = new SelectionArgs(this, node, e.X,e.Y);
				fireShowContextMenu(args);
			}
		}
	}
 

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	override protected void Dispose(bool disposing) {
		if (disposing) {
			if (components != null) {
				components.Dispose();
			}
		
		}
		base.Dispose(disposing);
	
	}



	/// <summary>
	/// A full rebuild runs when no tree exists yet or when the source reference changed. The same
	/// source is refreshed in place through rebuildTree, starting from the root.
	/// </summary>
	public virtual void setDataSource(DataEntity source) {
		if ((!isTreeBuilt()) || this.topNodeSource != source) {
			this.topNodeSource = source;
			buildTree();
		} else {
			this.topNodeSource = source;
			rebuildTree(this.topNode,this.topNodeSource);
		}
		// expand the root
		if (this.topNode != null) {
			this.topNode.Expand();
		}
	}


	public virtual DataEntity getDataSource(){
		return this.topNodeSource;
	}

	/// <summary>
	/// Both tree setters do nothing while tree is null.
	/// </summary>
	public virtual void setTreeLocation(int x,int y) {
		if (tree != null) {
			tree.Location = new System.Drawing.Point(x,y);
		}
	}
	

	public virtual void setTreeSize(int x,int y) {
		if (tree != null) {
			tree.Size = new System.Drawing.Size(x,y);
		}
	}
	
	/// <summary>
	/// SelectionArgs picks one of these six values, 0 to 5, from an entity's name.
	/// </summary>
	public class ItemType : IntEnum {
		public static readonly ItemType None = new ItemType("None", 0);
		public static readonly ItemType Series = new ItemType("Series", 1);
		public static readonly ItemType Image = new ItemType("Image", 2);
		public static readonly ItemType Render3D = new ItemType("Render3D", 3);
		public static readonly ItemType Volume = new ItemType("Volume", 4);
		public static readonly ItemType Tissue = new ItemType("Tissue", 5);

		private ItemType(String name, int value) : base(name, value) {
		}
	}
	
	/// <summary>
	/// fireShowContextMenu calls every listener whatever earlier listeners return.
	/// </summary>
	public interface Listener : java.util.EventListener {
		bool showContextMenu(BaseBrowser source, SelectionArgs details);
	}
	
	public class SelectionArgs {
		public ItemType type = ItemType.None;
		public TreeNode treeItem = null;
		public DataSet set = null;
		public java.awt.Point pt = null;
		
		/// <summary>
		/// treeItem comes from a depth-first search below topNode and is null when the set is not
		/// shown.
		/// </summary>
		public SelectionArgs(BaseBrowser _this, ItemType type, DataSet set,int x,int y) {
			this.type = type;
			this.treeItem = _this.getTreeItem(_this.topNode,set);
			this.set = set;
			this.pt = new java.awt.Point(x,y);
		}

		/// <summary>
		/// The entity name decides the type; for example, "volume:Volume" gives Volume. An
		/// unmatched name or a null item leaves None, and pt and treeItem are set in every case.
		/// </summary>
		public SelectionArgs(BaseBrowser _this, TreeNode item,int x,int y) {
			type = ItemType.None;
			treeItem = null;
			set = null;
			pt = null;
			if (item != null) {
				DataSet data = (DataSet)item.Tag;
				set = data;
				if (data != null) {
					String ident = data.name();
					if (ident.Equals(Config.Element)) {
						this.type = ItemType.Series;
					}
					else if (ident.Equals(Dicom.Image)) {
						this.type = ItemType.Image;
					}
					else if (ident.Equals("volume:Render3D")) {
						this.type = ItemType.Render3D;
					}
					else if (ident.Equals("volume:Volume")) {
						this.type = ItemType.Volume;
					}
					else if (ident.Equals("volume:Classification")) {
						this.type = ItemType.Tissue;
					}
				}
			}
			pt = new java.awt.Point(x,y);
			treeItem = item;
		}
	}
	
	
	

	
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseBrowser));
		this.tree = new System.Windows.Forms.TreeView();
		this.treeImageList = new System.Windows.Forms.ImageList(this.components);
		this.SuspendLayout();

		// 
		// tree
		// 
		this.tree.BackColor = Color.Black;

		resources.ApplyResources(this.tree, "tree");
		
		this.tree.ForeColor = Color.Green;
		this.tree.Name = "tree";

		//
		// treeImageList
		//

        this.treeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImageList.ImageStream")));
        this.treeImageList.TransparentColor = System.Drawing.Color.Transparent;
        this.treeImageList.Images.SetKeyName(0, "");
        this.treeImageList.Images.SetKeyName(1, "");
        this.treeImageList.Images.SetKeyName(2, "");
        this.treeImageList.Images.SetKeyName(3, "");
        

		// 
		// BaseBrowser
		// 
		this.Controls.Add(this.tree);
		this.Name = "BaseBrowser";

		resources.ApplyResources(this, "$this");
  
		this.ResumeLayout(false);
		
	}

	public virtual void setVisible(bool value) {
		this.Visible = value;
	}	

	public virtual System.Object getControl(){
		return this;
	}

	/// <summary>
	/// True only when topNode is non-null.
	/// </summary>
	private bool isTreeBuilt() {
		int c;
		if (topNode == null){ 
			c = 0; 
		} else { 
			c = 1; 
		}
		return c != 0;
	}

	/// <summary>
	/// The old root is removed first, so the tree keeps a single root; with a null source nothing
	/// changes, including visibility.
	/// </summary>
	private void buildTree() {
		if (this.topNodeSource != null) {
			if (this.topNode != null) {
				this.tree.Nodes.Remove(this.topNode);
			}
			this.topNode = new TreeNode();
			this.topNode.Text = treeNodeText(this.topNodeSource);
			this.topNode.Tag = this.topNodeSource;
			this.topNode.SelectedImageIndex = image(this.topNodeSource);
			this.tree.Nodes.Add(this.topNode);
			buildChildren(this.topNode,this.topNodeSource);

			this.Visible = true;
		}
	}

	/// <summary>
	/// Searches depth-first for the tree node whose Tag is the same reference as node, scanning
	/// children from last to first. On a match it refreshes the text, rebuilds the children and
	/// returns true; it returns false when no subtree matches. For example, with root children
	/// tagged A and B, a call for A searches B's subtree first and then rebuilds A.
	/// </summary>
	public virtual bool rebuildTree(TreeNode treeNode, DataEntity node) {
		bool ret;
		if (node == treeNode.Tag) {
			treeNode.Text = treeNodeText(node);
			treeNode.Nodes.Clear();
			buildChildren(treeNode,node);
			ret =  true;
		} else {
			int count = treeNode.Nodes.Count;
			if (count == 0) {
				ret =  false;
			} else {
				while (count > 0) {
					TreeNode t = treeNode.Nodes[count - 1];
					if (!this.rebuildTree(t,node)) {
						count--;
					} else {
						return true;
					}
				}
				ret =  false;
			}
		}
		return ret;
	}

	/// <summary>
	/// gotVolume is local to each call, so at most one Volume child per entity is shown. Flattened
	/// children get their own call and so their own allowance.
	/// </summary>
	private void buildChildren(TreeNode parent, DataEntity source) {
		Boolean gotVolume = false;
		DataNavigator navigator = source.navigator();
		if (navigator.hasChildren()) {
			navigator.moveToFirstChild();
			do {
				// A child listed in neither list is skipped together with all its descendants.
				if (nodes.contains(navigator.localName()) || sequences.contains(navigator.localName())) {
					DataEntity node = navigator.dataEntity();
					if (node.localName().Equals("Image", StringComparison.OrdinalIgnoreCase)) {
						if (this.strModality != null) {
							DataNode entity = (DataNode) node;
							String modality = entity.getStringAt(ATTRIB_MODALITY,0,null);
							// In a do-while, continue jumps to the moveToNext test, so filtering
							// moves on to the next sibling. Images show only when strModality is
							// set and equals the image's modality string; with strModality null
							// every image is hidden.
							if (modality == null || !modality.Equals(this.strModality)) {
								// do not display
								continue;
							}
						}
						else {
							continue;
						}
					}
					else if (node.localName().Equals("Volume")) {
						if (gotVolume == false) {
							gotVolume = true;
						}
						else {
							continue;
						}
					}
					if (nodes.contains(navigator.localName()) && !invisibleNodes.contains(navigator.localName())) {
						TreeNode newNode = new TreeNode();
						newNode.Text = treeNodeText(node);
						newNode.Tag = node;
						newNode.SelectedImageIndex = image(node);

						parent.Nodes.Add(newNode);
						if (navigator.hasChildren()) {
							buildChildren(newNode, node);
						}
					}
					else {
						// A child without its own tree node passes its children up to parent.
						buildChildren(parent,node);
					}
				}
			} while (navigator.moveToNext());
		}
	}

	/// <summary>
	/// An Element shows the modality, or "" when none is set. Classification and Image nodes show
	/// their label attribute, falling back to "Tissue" and "Tissue List". Anything else shows its
	/// local name.
	/// </summary>
	private String treeNodeText(DataEntity node) {
		String text = ""; 
		if ((node.name().Equals("config:Element"))) {
			text = (this.strModality != null) ? this.strModality : ""; 
		} else if (node.name().Equals("volume:Classification")) {
			text = ((DataSet) node).getStringAt(ATTRIB_LABEL ,0,"Tissue"); 
		}
		else if (node.name().Equals("dicom:Image")) {
			text = ((DataSet) node).getStringAt(ATTRIB_LABEL ,0,"Tissue List"); 
		} else {
			text = node.localName();			
		}
		java.lang.StringBuffer buf = new java.lang.StringBuffer(text);
		return buf.ToString();
	}

	/// <summary>
	/// Picks an index into treeImageList's four images: Element 0, Image 1, Classification 3,
	/// anything else 2. Callers set only SelectedImageIndex with it.
	/// </summary>
	private int image(DataEntity node) {
		int nodeImage; 
		if ((node.name().Equals("config:Element"))) { 
			nodeImage = 0; 
		} else if (node.name().Equals("volume:Classification")) {
			nodeImage = 3; 
		} else if (node.name().Equals("dicom:Image")) { 
			nodeImage = 1; 
		} else { 
			nodeImage = 2; 
		}
		return nodeImage;
	}

	/// <summary>
	/// A preorder search by Equals that returns the first match or null; both arguments must be
	/// non-null.
	/// </summary>
	public virtual TreeNode getTreeItem(TreeNode item,DataSet set) {
		TreeNode found = null;
		DataEntity obj = (DataEntity) item.Tag;
		if (obj is DataSet && set.Equals((DataSet) obj)) {
			found = item;
		}
		if (found == null) {
			TreeNodeCollection nodes = item.Nodes;
			int count = nodes.Count;
			for (int i = 0;i < count;i++) {
				found = getTreeItem(nodes[i],set);
				if (found != null) break;
			}
		}
		return found;
	}

	/// <summary>
	/// Returns the first currency wire that is a ClassificationEditor, or null when there is none.
	/// </summary>
	public virtual ClassificationEditor getEditor(){
		ClassificationEditor editor = null;
		for (int i = 0; i < port(CURRENCY).pins().size(); i++) {
			Pin p = port(CURRENCY).pin(i);
			if (p.wire() is ClassificationEditor) {
				editor = (ClassificationEditor) p.wire();
				break;
			}
		}
		return editor;
	}

	/// <summary>
	/// Returns null when no editor is connected.
	/// </summary>
	public virtual int[] getEditorScale(){
		int[] scale = null;
		ClassificationEditor editor = getEditor();
		if (editor != null) {
			scale = (int[]) editor.getConfigProperty("#Zoom",TYPE_INTEGER_ARRAY);
		}
		return scale;
	}

	/// <summary>
	/// Notifies from an array copy of the pins rather than the live list, and skips wires that are
	/// not VolumeCurrencyAttachable.
	/// </summary>
	private  void raise(VolumeCurrencyChangeEvent e) {
		
		
		java.util.List pins = port(CURRENCY).pins();
		if (pins.size() == 0) return;
		Object[] array = (Object[]) pins.toArray().Clone();
		if (array.Length == 0) return;
		for (int i = 0; i < array.Length;i++) {
			Pin pin = (Pin) array[i];
			Object ep = pin.wire();
			if (ep is VolumeCurrencyAttachable) {
				((VolumeCurrencyAttachable) ep).occurred(this,e);
			}
		}
	}
	
	/// <summary>
	/// If the set is shown, its tree node is selected first. An image, volume or classification
	/// that differs by reference from the current one raises a single-change event, and the field
	/// is updated only after raising. Other names, and null, raise nothing.
	/// </summary>
	public virtual void setSelection(DataSet set) {
		VolumeCurrencyChangeEvent e = null; VolumeCurrencyChange change = null;
		if (set != null) {
			TreeNode found = this.getTreeItem(this.topNode,set);
			if (found != null) {
				tree.SelectedNode = found;
			}
			if (set.name().Equals("dicom:Image")) {
				if (set != currentImage) {
					change = new VolumeCurrencyChange(CurrencyChange.Image,set);
					e = new VolumeCurrencyChangeEvent(this,new VolumeCurrencyChange[]{change});
					this.raise(e);
					currentImage = set;
				}
			} else if (set.name().Equals("volume:Volume")) {
				if (set != currentVolume) {
					change = new VolumeCurrencyChange(CurrencyChange.Volume,set);
					e = new VolumeCurrencyChangeEvent(this,new VolumeCurrencyChange[]{change});
					this.raise(e);
					currentVolume = set;
				}
			} else if (set.name().Equals("volume:Classification")) {
				if (set != currentTissue) {
					change = new VolumeCurrencyChange(CurrencyChange.Tissue,set);
					e = new VolumeCurrencyChangeEvent(this,new VolumeCurrencyChange[]{change});
					this.raise(e);
					currentTissue = set;
				}
			}
		}

	}
	/// <summary>
	/// Walks up the ancestors to the nearest entity whose local name is "image" (case-insensitive).
	/// The classification is then removed from the ATTRIB_ELEMENT attribute of that image's first
	/// volume:Volume descendant. The tree nodes themselves are left as they are.
	/// </summary>
	public virtual void removeClassification(TreeNode item) {
		if (item != null) {
			DataEntity set = (DataEntity)item.Tag;
			if (set is DataSet && ((DataSet) set).localName().Equals("classification", StringComparison.OrdinalIgnoreCase)) {
				DataEntity image = null;
				TreeNode temp = item;
				do {
					temp = temp.Parent;
					if (temp != null) {
						DataEntity checkEntity = (DataEntity) temp.Tag;
						if (checkEntity != null && checkEntity.localName().Equals("image", StringComparison.OrdinalIgnoreCase)) {
							image = checkEntity;
							break;
						}
					}
				} while (temp != null);
				if (image != null) {
					DataSet volume = (DataSet) image.select(".//volume:Volume[1]")[0];
					if (volume != null) {
						volume.remove(ATTRIB_ELEMENT,set);
					}
				}
			}
		}
	}

	/// <summary>
	/// The copy is taken now, so later edits to data do not reach a paste.
	/// </summary>
	public virtual void copyToClipBoard(DataSet data) {
		this.clipBoardObject = data.copy();
	}

	/// <summary>
	/// Only clipboard content whose local name is Classification is pasted; anything else is
	/// ignored.
	/// </summary>
	public virtual void pasteClassification(DataSet image) {
		if (this.clipBoardObject != null && this.clipBoardObject is DataSet) {
			DataSet classification = (DataSet) this.clipBoardObject;
			if (classification.localName().Equals("Classification", StringComparison.OrdinalIgnoreCase)) {
				addClassification(image,(DataSet)classification.copy(), 0);
			}
		}
	}

	/// <summary>
	/// The multicaster is created lazily, and null listeners are ignored.
	/// </summary>
	public virtual void addListener(Listener listener) {
		if (listener == null) {
			return;
		}
		if (multicaster == null) {
			multicaster = new EventMulticaster();
		}
		multicaster.add(listener);
	}
	

	/// <summary>
	/// It is dropped once empty, so fireShowContextMenu returns at once.
	/// </summary>
	public virtual void removeListener(Listener listener) {
		if (listener == null || multicaster == null) {
			return;
		}
		multicaster.remove(listener);
		if (multicaster.isEmpty()) {
			multicaster = null;
		}
	}

	private void fireShowContextMenu(SelectionArgs details) {
		if (multicaster == null) {         
			return;
		}
		Object[] array = multicaster.invocations();
		for (int i = 0; i < array.Length;i++) {
			Listener listener = (Listener) array[i];
			listener.showContextMenu(this,details);
		}
	}

	// helpers

	private void changeDataName(DataSet set,String name)
	{
		set.set(ATTRIB_LABEL ,name);
	}
	
	/// <summary>
	/// Nothing is written when the edit is cancelled or the label is null. Only Classification and
	/// Image entities receive the new label.
	/// </summary>
	private void onLabelEdit(object  sender, NodeLabelEditEventArgs e) {
		
		if (!e.CancelEdit) {
			TreeNode node = e.Node;
			DataEntity obj = (DataEntity) node.Tag;
			if (obj is DataSet || obj is DataNode) {
				DataSet item = (DataSet) obj;
				if (item.localName().Equals("Classification", StringComparison.OrdinalIgnoreCase) || item.localName().Equals("Image", StringComparison.OrdinalIgnoreCase)) {
					if (e.Label != null) {
						this.changeDataName(item,e.Label);
					}
				}
			}
		}
	}

	/// <summary>
	/// Connecting a non-null wire loads it as the model, and any disconnect clears the model.
	/// </summary>
	public class ModelPortListener: Portal.Listener {
		private BaseBrowser browser;

		public virtual void connected(Pin pin) {
			DataSet target = (DataSet) pin.wire();
			if (target == null) return;
			browser.setModel(target);
		}
		public virtual void disconnected(Pin pin) {
			browser.setModel(null);
		}

		public ModelPortListener(BaseBrowser _browser) {
			browser = _browser;
		}
	}

	/// <summary>
	/// A newly connected attachable receives one event with three changes: the current image,
	/// volume and tissue. A disconnect does nothing.
	/// </summary>
	public class CurrencyPortListener: Portal.Listener {
		private BaseBrowser browser;

		public virtual void connected(Pin pin) {
			System.Object target = pin.wire();
			if (target is VolumeCurrencyAttachable) {
				VolumeCurrencyAttachable attachable = (VolumeCurrencyAttachable)target;
				attachable.occurred((System.Object)this,new VolumeCurrencyChangeEvent((System.Object)this,new VolumeCurrencyChange[]{new VolumeCurrencyChange(CurrencyChange.Image,browser.currentImage),new VolumeCurrencyChange(CurrencyChange.Volume,browser.currentVolume),new VolumeCurrencyChange(CurrencyChange.Tissue,browser.currentTissue)}));
			}
		}
		public virtual void disconnected(Pin pin) {
		}

		public CurrencyPortListener(BaseBrowser _browser) {
			browser = _browser;
		}
	}
}
}
