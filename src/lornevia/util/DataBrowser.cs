using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using java.util;

using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;

#pragma warning disable 1591

namespace lornevia.util {

/// <summary>
/// Tree-and-grid browser over a DataNavigator. Every tree item is tied to a navigator position
/// through its ID attribute, and the one shared navigator is moved back to that ID before it is
/// read.
/// </summary>
public class DataBrowser : UserControl
{

////////////////////////////////////////////////////////////////////////////////
//***                         STATIC ATTRIBUTES                              ***//
////////////////////////////////////////////////////////////////////////////////
//***                       Localization Support                             ***//

/// <summary>
/// Locale support. Lazy initialized.
/// </summary>
/// <javaStatic />
/// <javaAttribute flags="Java.lang.reflect.Modifier.PRIVATE|Java.lang.reflect.Modifier.STATIC" />
private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

////////////////////////////////////////////////////////////////////////////////
/// Obtains a localized string resource.
/// <param name="key">the key of the string resource</param>
/// <returns>the localized string</returns>
/// <javaFlags>Java.lang.reflect.Modifier.PROTECTED|Java.lang.reflect.Modifier.STATIC</javaFlags>
public static string getStringResource(string key) {
	LocaleResourceManager lrm = getLrmInstance();
	// The class handed over together with the resource base name selects the resource bundle, so
	// the key is looked up in the DataBrowser resources only.
	return lrm.getStringResource(java.lang.Class.FromType(typeof(DataBrowser)), resourceBaseName, key);
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>Obtains the locale resource manager, creating it on first use.</summary>
/// <returns>the locale resource manager</returns>
/// <javaFlags>Java.lang.reflect.Modifier.PRIVATE|Java.lang.reflect.Modifier.STATIC</javaFlags>
private static LocaleResourceManager getLrmInstance() {
	// Double-checked creation. The array object is the lock, so the first unlocked read can skip
	// the lock once the slot is filled, and the second read under the lock keeps two threads from
	// each creating a manager.
	if (lrm[0] == null) {
		lock (lrm) {
			if (lrm[0] == null) {
				lrm[0] = new LocaleResourceManager();
			}
		}
	}
	return lrm[0];
}
////////////////////////////////////////////////////////////////////////////////
//***                           Member Classes                               ***//

/// <summary>
/// Interface implemented by entities that wish to be messaged about the occurrance
/// of selection events.
/// </summary>
public interface SelectionListener : java.util.EventListener {

	////////////////////////////////////////////////////////////////////////////////
	//***                           Member Functions                             ***//

	/// <summary>Occurrance of a selection event.</summary>
	/// <param name="sender">the component responsible for the event</param>
	/// <param name="node">the navigator node being selected</param>
	void occurred(DataBrowser sender, DataNode node);
}

/// <summary>
/// The pool for node style objects.
/// </summary>
[System.ComponentModel.Browsable(false)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
private class NodeStyle {

	////////////////////////////////////////////////////////////////////////////////
	//***                         STATIC ATTRIBUTES                              ***//
	////////////////////////////////////////////////////////////////////////////////
	//***                       Translation Mechanism                            ***//

	/// <summary>Maps mappings to grid captions.</summary>
	/// <javaStatic />
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PRIVATE|Java.lang.reflect.Modifier.STATIC|Java.lang.reflect.Modifier.FINAL" />
	private static readonly HashMap captions = new HashMap();

	/// <summary>Maps node names onto node styles.</summary>
	/// <javaStatic />
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PRIVATE|Java.lang.reflect.Modifier.STATIC" />
	private static HashMap styles = new HashMap();

	////////////////////////////////////////////////////////////////////////////////
	//***                             Attributes                                 ***//

	/// <summary>The name of the node style.</summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC|Java.lang.reflect.Modifier.FINAL" />
	public readonly System.String name;

	/// <summary>
	/// The name of the child that serves as the root item's title. If the name
	/// is null then the childs itslef are to be used.
	/// </summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC|Java.lang.reflect.Modifier.FINAL" />
	public readonly System.String title;

	/// <summary>The leaf property.</summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC|Java.lang.reflect.Modifier.FINAL" />
	public readonly System.Boolean isLeaf;

	/// <summary>The item image.</summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC|Java.lang.reflect.Modifier.FINAL" />
	public readonly System.Int32 image;

	/// <summary>The grid style.</summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC|Java.lang.reflect.Modifier.FINAL" />
	public readonly DataGridTableStyle gridStyle;

	/// <summary>The grid table.</summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PRIVATE" />
	private System.Data.DataTable table;

	////////////////////////////////////////////////////////////////////////////////
	//***                             Constructors                               ***//

	/// <summary>
	/// Constructs a new node style object and attaches it to the style pool.
	/// </summary>
	/// <param name="name">the name of the associated node</param>
	/// <param name="title">see title field</param>
	/// <param name="image">the image index for nodes with this style</param>
	/// <param name="leaf">see isLeaf field</param>
	/// <javaFlags>Java.lang.reflect.Modifier.PUBLIC</javaFlags>
	public NodeStyle(System.String name, System.String title, System.Int32 image, System.Boolean leaf) {
		this.name = name;
		this.title = title;
		this.image = image;
		this.isLeaf = leaf;

		gridStyle = new DataGridTableStyle();
		gridStyle.MappingName = name;
		gridStyle.AlternatingBackColor = System.Drawing.Color.LightGoldenrodYellow;

		// Registering in the static pool overwrites any earlier style of the same name, so the
		// style built last is the one getStyle returns.
		styles.put(name, this);
	}

	////////////////////////////////////////////////////////////////////////////////
	//***                           Member Functions                             ***//

	/// <summary>
	/// Adds a grid column style to the node style. The style must correspond to
	/// some column of the table that will be associated with the grid when child
	/// items are displayed.
	/// </summary>
	/// <param name="mapping">the mapping this style corresponds to</param>
	/// <param name="header">the header to be inserted into the grid</param>
	/// <javaFlags>Java.lang.reflect.Modifier.PUBLIC</javaFlags>
	public void addColumnStyle(System.String mapping, System.String header) {
		// Captions live in one map shared by all styles. A mapping used by two styles, such as
		// referencedFileId, keeps the header of the style that registered it last.
		captions.put(mapping, header);
		DataGridTextBoxColumn c = new DataGridTextBoxColumn();
		c.MappingName = mapping;
		// A null header gives a zero-width column, which hides it in the grid while still mapping
		// it.
		if (header == null) c.Width = 0;
		c.HeaderText = header;
		c.NullText = "";
		gridStyle.GridColumnStyles.Add(c);
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Obtains the caption for a given mapping.
	/// </summary>
	/// <param name="mapping">a mapping string</param>
	/// <returns>a column header string</returns>
	/// <javaStatic />
	/// <javaMethodUID></javaMethodUID>
	/// <javaFlags>Java.lang.reflect.Modifier.PUBLIC|Java.lang.reflect.Modifier.STATIC</javaFlags>
	public static System.String getCaption(System.String mapping) {
		return (System.String)captions.get(mapping);
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Retrieves a node style by its node name.
	/// </summary>
	/// <param name="name">a node name</param>
	/// <returns>the associated node style or null</returns>
	/// <javaStatic />
	/// <javaMethodUID></javaMethodUID>
	/// <javaFlags>Java.lang.reflect.Modifier.STATIC</javaFlags>
	public static DataBrowser.NodeStyle getStyle(System.String name) {
		return (NodeStyle)styles.get(name);
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>(Re)loads all node styles.</summary>
	/// <javaStatic />
	/// <javaMethodUID></javaMethodUID>
	/// <javaFlags>Java.lang.reflect.Modifier.STATIC</javaFlags>
	public static void load() {
		// Only the name-to-style map is emptied. The captions map keeps its entries, so captions
		// from earlier setups remain.
		styles.clear();
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>Obtains the table be associated with the grid.</summary>
	/// <returns>a table</returns>
	/// <javaMethodUID></javaMethodUID>
	/// <javaFlags>Java.lang.reflect.Modifier.PUBLIC</javaFlags>
	public System.Data.DataTable getTable() {
		// The table is created lazily and named after the style, so the grid's table style with
		// the same MappingName can find it.
		if (table == null) table = new System.Data.DataTable(name);
		return table;
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>Resets the table for its first use.</summary>
	/// <javaMethodUID></javaMethodUID>
	/// <javaFlags>Java.lang.reflect.Modifier.PUBLIC</javaFlags>
	public void reset() {
		// Dropping the table makes the next getTable start with a fresh table with no columns.
		table = null;
	}
}

////////////////////////////////////////////////////////////////////////////////
//***                           Member Classes                               ***//

/// <summary>
/// Auxiliary node class associated with every tree item. This container holds
/// both the date and a navigator for the object represented by the tree item.
/// </summary>
[System.ComponentModel.Browsable(false)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
private class BrowserNode : System.Object {

	////////////////////////////////////////////////////////////////////////////////
	//***                             Attributes                                 ***//

	/// <summary>The item corresponding to the node.</summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PRIVATE" />
	private System.Windows.Forms.TreeNode fake = null;

	/// <summary>The item corresponding to the node.</summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC|Java.lang.reflect.Modifier.FINAL" />
	public readonly System.Windows.Forms.TreeNode item;

	/// <summary>An identifier into the associated navigator.</summary>
	/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC|Java.lang.reflect.Modifier.FINAL" />
	public readonly System.String id;

	/// <summary>The browser owning this node.</summary>
	private DataBrowser browser;

	////////////////////////////////////////////////////////////////////////////////
	//***                             Constructors                               ***//

	/// <summary>Constructs a root item.</summary>
	/// <param name="parent">the parent in the component hierarchy</param>
	/// <javaFlags>0</javaFlags>
	public BrowserNode(DataBrowser browser, TreeView parent) {
		// The root item takes the data entity's name, or the source string when browsing a
		// DataSourceNavigator. Image index 0 is used for it.
		this.browser = browser;

		// Create the actual item
		System.String title = browser.navi.dataEntity().name();
		if (browser.navi is DataSourceNavigator) {
			title = ((DataSourceNavigator)browser.navi).source();
		}
		item = new System.Windows.Forms.TreeNode(title, 0, 0);
		item.Tag = this;
		id = browser.navi.getAttribute("ID", "");

		// Create the fake item and attach the item to the tree view
		addFakeItem();
		// The placeholder child is added before the item goes into the tree so that the item shows
		// as expandable and the first expand triggers a load.
		browser.treeView1.Nodes.Add(item);

		// Expand root automatically
		browser.treeView1.SelectedNode = item;
		// Selecting first raises onAfterSelect, which moves the navigator and fills the grid.
		// Expanding then loads the children lazily.
		item.Expand();
	}
	////////////////////////////////////////////////////////////////////////////////
	/// Constructs a new node.
	/// <param name="node">the underlying metadata node</param>
	/// <param name="parent">the parent in the component hierarchy</param>
	/// <param name="style">the style to be attached</param>
	private BrowserNode(DataBrowser browser, TreeNode parent, NodeStyle style) {
		this.browser = browser;

		// Create the item
		item = new System.Windows.Forms.TreeNode("", style.image, style.image);
		// This requires the navigator to be positioned on the child already. loadChildren calls
		// this constructor while it iterates with the shared navigator.
		id = browser.navi.getAttribute("ID", "");

		// Determine the node and its caption text
		System.String text = "";
		System.String nodeText = browser.navi.localName();
		
		DataNode node = (DataNode)browser.navi.dataEntity();
		java.util.Iterator i = node.iterator();
		while (i.hasNext()) {
			DataAttribute a = (DataAttribute)i.next();
			System.String mapping = a.definition().getName();
			// The attribute named by the style's title replaces the local name as the item text.
			// Every other attribute with a registered caption is appended, for example "12345
			// Patient ID=12345".
			if (System.String.CompareOrdinal(mapping, style.title) == 0) {
				nodeText = a.toDcmString();
			}
			else {
				System.String caption = NodeStyle.getCaption(mapping);
				if (caption != null) {
					text = text + "   " + caption + "=" + a.toDcmString();
				}
			}
		}
		item.Text = nodeText + text;
		item.Tag = this;
		
		
		// Determine the style for children and add fake nodes if required
		parent.Nodes.Add(item);
		// Leaf styles get no placeholder, so they never show an expand marker.
		if (!style.isLeaf) addFakeItem();
	}

	////////////////////////////////////////////////////////////////////////////////
	//***                           Member Functions                             ***//

	/// <summary>
	/// Retrieves (again) the navigator position associated with this node object.
	/// </summary>
	/// <returns>true if the node could be repositioned</returns>
	/// <javaFlags>0</javaFlags>
	public System.Boolean positionNavigator() {
		return (System.Boolean)(browser.navi.moveToId(id) ? true : false);
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>Loads node's underlying children.</summary>
	/// <returns>true if the expansion succeeded</returns>
	/// <javaFlags>0</javaFlags>
	public System.Boolean onExpand() {
		System.Boolean rc;
		if (fake != null) {
			// The placeholder is removed only once, so later expands do not load again. If no
			// child loads, the expand is cancelled and the node stays empty.
			item.Nodes.Remove(fake);
			fake = null;
			rc = loadChildren();
		}
		else {
			rc = true;
		}
		return rc;
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>Creates fake tree node and attaches it to tree view.</summary>
	/// <javaMethodUID></javaMethodUID>
	/// <javaFlags>Java.lang.reflect.Modifier.PRIVATE</javaFlags>
	private void addFakeItem() {
		fake = new System.Windows.Forms.TreeNode(getStringResource("Loading"));
		item.Nodes.Add(fake);
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>Loads all child nodes of the associated metadata node.</summary>
	/// <returns>true if one or more child nodes could be loaded</returns>
	/// <javaMethodUID></javaMethodUID>
	/// <javaFlags>Java.lang.reflect.Modifier.PRIVATE</javaFlags>
	private System.Boolean loadChildren() {
		System.Boolean anyChild = false;
		// Other handlers may have moved the shared navigator since this node was built, so it is
		// put back here first.
		browser.navi.moveToId(id);
		if (browser.navi.moveToFirstChild()) {
			do {
				System.String childName = browser.navi.localName();
				NodeStyle childStyle = NodeStyle.getStyle(childName);
				// A child with no registered style is skipped. With the grid disabled no styles
				// exist at all, so no children ever load.
				if (childStyle == null) continue;
				new DataBrowser.BrowserNode(browser, item, childStyle);
				anyChild = true;
			} while (browser.navi.moveToNext());
		}
		return anyChild;
	}
}

////////////////////////////////////////////////////////////////////////////////
//***                              Delegates                                 ***//

/// Invoked when a node item is about to be expanded.
/// <param name="sender">the sender</param>
/// <param name="e">the event parameters</param>
/// <javaFlags>0</javaFlags>
public virtual void onBeforeExpand(System.Object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
	// The expansion is vetoed when loading finds no child with a known style.
	e.Cancel = !((DataBrowser.BrowserNode)e.Node.Tag).onExpand();
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>Invoked when a node item is about to be selected.</summary>
/// <param name="sender">the sender</param>
/// <param name="e">the event parameters</param>
/// <javaFlags>0</javaFlags>
public virtual void onBeforeSelect(System.Object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
	// Before the selection changes, the item that is leaving goes back to the tree's plain font.
	if (treeView1.SelectedNode != null) {
		treeView1.SelectedNode.NodeFont = treeView1.Font;
	}
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>Invoked when a node item has been selected.</summary>
/// <param name="sender">the sender</param>
/// <param name="e">the event parameters</param>
/// <javaFlags>0</javaFlags>
public virtual void onAfterSelect(System.Object sender, System.Windows.Forms.TreeViewEventArgs e) {
	System.Object o = e.Node.Tag;
	if (o == null) return;
	// If the item's ID can no longer be found, the grid and the listeners are not updated.
	if (!((DataBrowser.BrowserNode)o).positionNavigator()) return;
	updateGrid();
	raiseSelectionEvent();
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>Updates the selected node font after font change.</summary>
/// <param name="o">the sender</param>
/// <param name="e">the event parameters</param>
/// <javaFlags>0</javaFlags>
public virtual void onTreeFontChanged(System.Object o, System.EventArgs e) {
	// The underlined font follows the tree font, so it is rebuilt every time the tree font
	// changes.
	selectedNodeFont = new System.Drawing.Font(treeView1.Font, System.Drawing.FontStyle.Underline);
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>Update the grid column widths after resize.</summary>
/// <param name="o">the sender</param>
/// <param name="e">the event parameters</param>
/// <javaFlags>0</javaFlags>
public virtual void onGridResize(System.Object o, System.EventArgs e) {
	adjustGridColumns();
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Prepares data grid for user edit after FORCED currency change during mouse
/// event.
/// </summary>
/// <param name="o">the event sender</param>
/// <param name="e">the event parameters</param>
public virtual void onGridCurrencyChanged(System.Object o, System.EventArgs e) {
    if (dataGridEnabled) {
	    // Selecting the whole current row turns a click on a cell into a row selection. Focus then
	    // goes back to the tree because the grid is read-only.
	    dataGrid1.Select(dataGrid1.CurrentCell.RowNumber);
    }
	treeView1.Focus();
}

////////////////////////////////////////////////////////////////////////////////
//***                            Observer Pattern                            ***//

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Adds a new selection listener. To remove a listener use
/// <code>{@link #removeSelectionaListener removeSelectionListener}</code>.
/// </summary>
/// <param name="listener">the listener to be added</param>
public virtual void addSelectionListener(SelectionListener listener) {
	if (listener != null) {
		selectionMulticaster.add(listener);
	}
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Removes a selection listener. To add a listener use
/// <code>{@link #addSelectionaListener addSelectionListener}</code>.
/// </summary>
/// <param name="listener">the listener to be removed</param>
public virtual void removeSelectionListener(SelectionListener listener) {
	if (listener != null) {
		selectionMulticaster.remove(listener);
	}
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>Notifies all registered selection listeners of a state change.</summary>
public virtual void raiseSelectionEvent() {
	if (selectionMulticaster.isEmpty()) return;
	
	DataEntity node = navi.dataEntity();
	if (!(node is DataNode)) return;
	// Root items are not reported to listeners.
	if (node.localName() == "Root") return;

	java.util.Iterator i = java.util.Arrays.asList(selectionMulticaster.invocations()).iterator();
	while (i.hasNext()) {
		((SelectionListener)i.next()).occurred(this, (DataNode)node);
	}
}


////////////////////////////////////////////////////////////////////////////////
//***                             Constructors                               ***//

/// <summary>Creates this class.</summary>
public DataBrowser()
	: base ()
{
	// The static pool is cleared before this instance builds its styles. Several browsers share
	// the pool, so a new browser replaces the styles of the others.
	NodeStyle.load();
	
	// This call is required by the WFC Form Designer
	InitializeComponent();

	treeView1.BeforeExpand += new TreeViewCancelEventHandler(this.onBeforeExpand);
	treeView1.BeforeSelect += new TreeViewCancelEventHandler(this.onBeforeSelect);
	treeView1.AfterSelect += new TreeViewEventHandler(this.onAfterSelect);
	treeView1.FontChanged += new System.EventHandler(this.onTreeFontChanged);
	// Called once directly so that selectedNodeFont is set before any font change happens.
	onTreeFontChanged(treeView1, EventArgs.Empty);
	treeView1.ImageList = this.imageList1;

	dataGrid1.Resize += new System.EventHandler(this.onGridResize);
	dataGrid1.CurrentCellChanged += new System.EventHandler(this.onGridCurrencyChanged);
	dataGrid1.ReadOnly = true;
	dataGrid1.CaptionVisible = false;

	setupStyles();
}

////////////////////////////////////////////////////////////////////////////////
//***                           Member Functions                             ***//

////////////////////////////////////////////////////////////////////////////////
/// <summary>Initializes node styles.</summary>
/// <javaMethodUID></javaMethodUID>
/// <javaFlags>Java.lang.reflect.Modifier.PRIVATE</javaFlags>
private void setupStyles() {
	// With the grid disabled no styles are registered.
	if (!dataGridEnabled) return;
	NodeStyle rootStyle = new NodeStyle("Root", getStringResource("Root"), 0, false);
	rootStyle.addColumnStyle("patientName", getStringResource("patientName"));
	rootStyle.addColumnStyle("patientId", getStringResource("patientId"));
	dataGrid1.TableStyles.Add(rootStyle.gridStyle);
	
	// The second argument names the attribute whose value becomes the item text, for example the
	// patient's name for a Patient item.
	NodeStyle patientStyle = new NodeStyle("Patient", "patientName", 1, false);
	patientStyle.addColumnStyle("studyDescription", getStringResource("studyDescription"));
	patientStyle.addColumnStyle("studyInstanceUid", getStringResource("studyInstanceUid"));
	patientStyle.addColumnStyle("studyId", getStringResource("studyId"));
	patientStyle.addColumnStyle("studyDate", getStringResource("studyDate"));
	dataGrid1.TableStyles.Add(patientStyle.gridStyle);

	NodeStyle studyStyle = new NodeStyle("Study", "studyId", 2, false);
	studyStyle.addColumnStyle("modality", getStringResource("modality"));
	studyStyle.addColumnStyle("seriesDescription", getStringResource("seriesDescription"));
	studyStyle.addColumnStyle("seriesInstanceUid", getStringResource("seriesInstanceUid"));
	studyStyle.addColumnStyle("seriesNumber", getStringResource("seriesNumber"));
	studyStyle.addColumnStyle("seriesDate", getStringResource("seriesDate"));
	studyStyle.addColumnStyle("seriesTime", getStringResource("seriesTime"));
	studyStyle.addColumnStyle("referencedFileId", getStringResource("referencedFileId"));
	dataGrid1.TableStyles.Add(studyStyle.gridStyle);
	
	// Series is a leaf, so image rows are shown only in the grid and never as tree items.
	NodeStyle seriesStyle = new NodeStyle("Series", "seriesInstanceUid", 3, true);
	seriesStyle.addColumnStyle("sopInstanceUid", getStringResource("sopInstanceUid"));
	seriesStyle.addColumnStyle("instanceNumber", getStringResource("instanceNumber"));
	seriesStyle.addColumnStyle("referencedFileId", getStringResource("referencedFileId"));
	seriesStyle.addColumnStyle("samplesPerPixel", getStringResource("samplesPerPixel"));
	seriesStyle.addColumnStyle("photometricInterpretation", getStringResource("photometricInterpretation"));
	seriesStyle.addColumnStyle("numberOfFrames", getStringResource("numberOfFrames"));
	seriesStyle.addColumnStyle("bitsAllocated", getStringResource("bitsAllocated"));
	seriesStyle.addColumnStyle("bitsStored", getStringResource("bitsStored"));
	seriesStyle.addColumnStyle("rows", getStringResource("rows"));
	seriesStyle.addColumnStyle("columns", getStringResource("columns"));
	dataGrid1.TableStyles.Add(seriesStyle.gridStyle);
	
	// The constructor registers the style in the pool, so the local variable does not need to be
	// used.
	NodeStyle sessionStyle = new NodeStyle("Session", "seriesInstanceUid", 4, true);
}


////////////////////////////////////////////////////////////////////////////////
/// <summary>Gets navigator.</summary>
/// <returns>Returns the navi.</returns>
/// <javaFlags>Java.lang.reflect.Modifier.PUBLIC</javaFlags>
public virtual DataNavigator getNavigator() {
	return navi;
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Sets the navigator to a data set for browsing. This should
/// be set to a navigator located at the root node.
/// </summary>
/// <param name="navi">
/// the navigator, assumed to be navigated to the root, to be browsed
/// </param>
/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC" />
public virtual void setNavigator(DataNavigator navi) {
	// Setting the same navigator again keeps the current tree and grid as they are.
	if (this.navi == navi) return;

	// Either position with no selection or on a specific object
	treeView1.Nodes.Clear();
	if (dataGridEnabled) {
		dataGrid1.SetDataBinding(null, null);
	}

	// Create a new tree view
	this.navi = navi;
	// The root item is built on the first child of the root, not on the root itself. If that child
	// does not exist, the tree stays empty.
	navi.moveToRoot();
	if (navi.moveToFirstChild()) {
		DataBrowser.BrowserNode root = new DataBrowser.BrowserNode(this, treeView1);

		// Make the new browser
		root.positionNavigator();
		updateGrid();
		// Expanding loads the root's children. The BrowserNode constructor has already expanded
		// it, so this call may do nothing.
		root.onExpand();
	}
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Updates the data grid control. This is invoked whenever the selection of
/// the tree view is changed. It consists of the following steps:
/// <ol>
/// <li>Resets the data source binding of the data grid control.</li>
/// <li>Obtains verbatim the associated data node by checking the current
/// selection.</li>
/// <li>Clears the corresponding data table (persistent).</li>
/// <li>Traverses the data node and adds rows one by one.</li>
/// <li>Assigns the data table to the grid control</li>
/// <li>Adjust the column widths.</li>
/// </ol>
/// </summary>
private void updateGrid() {
	if (!dataGridEnabled) return;
	dataGrid1.SetDataBinding(null, null);
	// The style is chosen by the selected node's name, while the rows come from its children,
	// which appear as the columns of that style.
	NodeStyle style = NodeStyle.getStyle(navi.localName());
	if (style == null) return;
	if (!navi.moveToFirstChild()) return;

	System.Data.DataTable table = style.getTable();
	// The table is reused between selections. Clear removes the rows, while columns added earlier
	// stay in place.
	table.Clear();

	do {
		// Skip items with sequences
		if (System.String.CompareOrdinal(navi.getAttribute("vr", ""),
		    ValueRepresentation.SQ.ToString()) == 0) continue;
		
		// Skip items that are no data sets
		DataEntity child = navi.dataEntity();
		if (!(child is DataSet)) continue;
		
		System.Data.DataRow row = null;
		java.util.Iterator i = ((DataSet)child).iterator();
		if (i.hasNext()) {
			row = table.NewRow();
			table.Rows.Add(row);
			// The hidden ID_ column stores each row's navigator ID, which selection() uses to move
			// back to that row's object.
			if (!table.Columns.Contains("ID_")) {
				table.Columns.Add(new System.Data.DataColumn("ID_"));
			}
			// Children with no attributes get no row, so row is null only when the loop below has
			// no work.
			row["ID_"] = navi.getAttribute("ID", null);
		}

		while (i.hasNext()) {
			DataAttribute a = (DataAttribute)i.next();
			System.String mapping = a.definition().getName();
			System.String caption = NodeStyle.getCaption(mapping);
			// Only attributes that have a registered caption become columns.
			if (caption == null) continue;
			if (!table.Columns.Contains(mapping)) {
				System.Data.DataColumn column = new System.Data.DataColumn(mapping);
				column.Caption = caption;
				table.Columns.Add(column);
			}
			row[mapping] = a.toDcmString();
		}
	} while (navi.moveToNext());
	// The navigator goes back to the selected node. An early return above leaves it in place,
	// because moveToFirstChild failed and it never moved down.
	navi.moveToParent();

	dataGrid1.SetDataBinding(table, null);
	adjustGridColumns();
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Adjusts the width of all grid columns according to the given width.
/// </summary>
/// <javaAttribute flags="Java.lang.reflect.Modifier.PUBLIC" />
public virtual void adjustGridColumns() {
	if (!dataGridEnabled) return;
	System.Data.DataTable table = (System.Data.DataTable)dataGrid1.DataSource;
	if (table == null) return;
	// The table style is found by table name, which equals the style name set in getTable.
	GridColumnStylesCollection styles = dataGrid1.TableStyles[table.TableName].GridColumnStyles;
	
	// Forty pixels are kept back, apparently for the row header. With a 440-pixel client area and
	// 4 columns, each column becomes 100 pixels.
	int width = dataGrid1.ClientSize.Width - 40;
	int tableWidth = 0;
	
	// Measure the width of all columns
	java.util.ArrayList columns = new java.util.ArrayList();
	for (int i = 0; i < table.Columns.Count; i++) {
		System.Data.DataColumn c = table.Columns[i];
		if (c.ColumnName.Equals("ID_")) continue;
		DataGridTextBoxColumn s = (DataGridTextBoxColumn)styles[c.ColumnName];
		if (s == null) continue;
		tableWidth += s.Width;
		columns.add(s);
	}
	int columnNum = columns.size();

	// If some columns exceed the width of the client area we update the columns
	if (columnNum == 0 || tableWidth > width) return;
	for (int i = 0; i < columnNum; i++) {
		((DataGridTextBoxColumn)columns.get(i)).Width = width / columnNum;
	}
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Retrieves the current selection of the browser. Depending on the state of
/// the data grid and the tree view different rules apply. If the data grid
/// view is enabled and contains at least one selected entry, then the current
/// selection is retrieved from the grid view.  Otherwise the node currently
/// selected from the tree view is used for the selection list.
/// </summary>
/// <returns>
/// a possibly empty list of DataNavigator objects that may be cast into
/// DataNavigator objects
/// </returns>
/// <javaFlags>Java.lang.reflect.Modifier.PUBLIC</javaFlags>
public virtual java.util.List selection() {
	java.util.ArrayList list = new ArrayList();

	// Try to determine a grid selection first
	System.Data.DataTable table = !dataGridEnabled ? null : (System.Data.DataTable)dataGrid1.DataSource;
	if (table != null) {
		int selectedNum = 0;
		int rowNum = table.Rows.Count;
		// Counting first decides whether the grid or the tree holds the selection.
		for (int i = 0; i < rowNum; i++) if (dataGrid1.IsSelected(i)) selectedNum++;
		
		if (selectedNum > 0) {
			CurrencyManager currency =
				(CurrencyManager)BindingContext[table, null];
			System.Data.DataView view = (System.Data.DataView)currency.List;

			for (int i = 0; i < rowNum; i++) {
				if (!dataGrid1.IsSelected(i)) continue;
				// Each result gets its own copy of the navigator, so moving it does not move the
				// browser's navigator.
				DataNavigator node = (DataNavigator)navi.MemberwiseClone();
				// The view index matches the grid row index, including when the grid is sorted.
				System.Data.DataRowView row = view[i];
				// Rows whose ID can no longer be found are left out, so the list may be shorter
				// than the number of selected rows.
				if (!node.moveToId(row["ID_"].ToString())) continue;

				list.add(node);
			}
			return list;
		}
	}

	// Otherwise we use the selected tree item
	TreeNode n = treeView1.SelectedNode;
	if (n == null) return list;
	DataNavigator selected = (DataNavigator)navi.MemberwiseClone();
	// The tree's selected node always carries a BrowserNode tag, because every item is built
	// through BrowserNode.
	selected.moveToId(((BrowserNode)n.Tag).id);
	list.add(selected);
	return list;
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Gets the column type to be used for the grid view. Please note that MVR
/// attributes are always treated as integer values.
/// </summary>
/// <param name="att">an attribute</param>
/// <returns>a column type</returns>
/// <javaMethodUID></javaMethodUID>
/// <javaFlags>Java.lang.reflect.Modifier.PUBLIC</javaFlags>
public virtual System.Type getColumnType(DataAttribute att) {
	int tc = att.definition().getTypeCode();
	// Any of the bits 2, 4, 8 or 16 in the type code gives an Int32 column, for example 6 gives
	// Int32 and 1 gives String.
	if ((tc & 4) != 0 ||
	    (tc & 2) != 0 ||
	    (tc & 8) != 0 ||
	    (tc & 4) != 0 ||
	    (tc & 16) != 0) {
		return System.Type.GetType("System.Int32");
	}
	else {
		return System.Type.GetType("System.String");
	}
}

#region Designer Code

[System.ComponentModel.Browsable(true)]
    public virtual bool DataGridEnabled {
        get {
            return dataGridEnabled;
        }
        set {
            // Docking is rebuilt only when the value actually changes.
            if (dataGridEnabled == value) {
                return;
            }
            
            dataGridEnabled = value;
            this.SuspendLayout();
            
            if (dataGridEnabled) {
                this.Controls.Remove(this.treeView1);
                treeView1.Dock = System.Windows.Forms.DockStyle.Left;
                // In WinForms docking, controls are docked in reverse order of the collection, so
                // the tree, which comes last, is docked first at the left edge, and the grid fills
                // the rest.
                this.Controls.AddRange(new System.Windows.Forms.Control[] 
                    {
                        dataGrid1, 
                        splitter1, 
                        treeView1
                    });
            }
            else {
                this.Controls.Remove(dataGrid1);
                this.Controls.Remove(splitter1);
                treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            
            this.ResumeLayout(false);
        }
    }
    
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.DataGrid dataGrid1;

    private System.Windows.Forms.TreeView treeView1;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Splitter splitter1;
    
	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	protected override void Dispose(System.Boolean disposing) {
	    if (disposing && (components != null)) {
	        components.Dispose();
	    }
	    base.Dispose(disposing);
	}
	
	/// <summary>
	/// WFC Component Designer generated code. Do not modify the contents of this
	/// method with the code editor.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.Diagnostics.DebuggerStepThrough]
	private void InitializeComponent() {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataBrowser));
		this.components = new System.ComponentModel.Container();
		this.dataGrid1 = new System.Windows.Forms.DataGrid();
		this.treeView1 = new System.Windows.Forms.TreeView();
		this.splitter1 = new System.Windows.Forms.Splitter();
		this.imageList1 = new System.Windows.Forms.ImageList(this.components);
		((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
		this.SuspendLayout();
		// 
		// dataGrid1
		// 
		this.dataGrid1.DataMember = "";
		resources.ApplyResources(this.dataGrid1, "dataGrid1");
		this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
		this.dataGrid1.Name = "dataGrid1";
		this.dataGrid1.ReadOnly = true;
		// 
		// treeView1
		// 
		this.treeView1.BackColor = System.Drawing.Color.LightGoldenrodYellow;
		resources.ApplyResources(this.treeView1, "treeView1");
		this.treeView1.Name = "treeView1";
		// 
		// splitter1
		// 
		resources.ApplyResources(this.splitter1, "splitter1");
		this.splitter1.Name = "splitter1";
		this.splitter1.TabStop = false;
		// 
		// imageList1
		// 
		this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
		this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
		this.imageList1.Images.SetKeyName(0, "");
		this.imageList1.Images.SetKeyName(1, "");
		this.imageList1.Images.SetKeyName(2, "");
		this.imageList1.Images.SetKeyName(3, "");
		this.imageList1.Images.SetKeyName(4, "");
		// 
		// DataBrowser
		// 
		this.Controls.Add(this.dataGrid1);
		this.Controls.Add(this.splitter1);
		this.Controls.Add(this.treeView1);
		this.Name = "DataBrowser";
		resources.ApplyResources(this, "$this");
		((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
		this.ResumeLayout(false);
	}
#endregion
    System.Drawing.Font selectedNodeFont;

    private DataNavigator navi;
    /// <summary>
    /// The browser depends on a style database that translates these node types
    /// onto grid directives.
    /// </summary>
    private NodeStyle[] styles;
    private const System.String resourceBaseName = "lornevia.util.DataBrowserResource";
    
    /// <summary>
    /// The grid is enabled by default. Turning it off before setNavigator means no styles are
    /// registered.
    /// </summary>
    private System.Boolean dataGridEnabled = true;
    private EventMulticaster selectionMulticaster = new EventMulticaster();
}

}//end namespace lornevia.util
