/*
 * Edits an XML service list and models the DICOM nodes shown in an editor control. DcmServicesXML
 * loads its file when constructed and finds the ServiceList element. Its edit methods then add,
 * update or remove application elements matched by their name attribute, and set the text of
 * AETitle params under service elements. DicomNode holds one node's title, alias, description,
 * host, port and level; it reads "Title.Key: value" config lines and writes itself back in that
 * form through ToString. DicomNodeEditorCLR is a WinForms control that lists the nodes held by a
 * DicomNodeEditorCore, opens NewDicomNode dialogs, removes and verifies nodes, and passes its
 * port, listener and model calls to the core.
 */
using static lornevia.xml.xpath.XPath;
using lornevia.xml.xpath;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

namespace lornevia.application.ui.dicomnodeeditor
{
	public partial class DcmServicesXML
	{
		private string dcmservicesFile;
		private lornevia.xml.xpath.XPath.Root dcmservicesDoc;
		/// <summary>
		/// The ServiceList element. It stays null when loadXML returns null or no ServiceList child
		/// exists, and every edit method reads it directly, so it must be set before any edit is
		/// made.
		/// </summary>
		private Element root;
		private readonly Logger logger;

		public DcmServicesXML(string dcmservicesFile)
		{
            logger = Log.getLogger(this);

			this.dcmservicesFile = dcmservicesFile;
			dcmservicesDoc = loadXML(dcmservicesFile);
			if (dcmservicesDoc != null)
			{
				root = getDcmServiceRoot(dcmservicesDoc);
			}
		}

		public virtual void removeTitle(string title)
		{
			// Only the first application element whose name equals title is removed; when none
			// matches, the document is left as it is.
			Element temp = getChildElement(root, "application", "name", title);
			if (temp != null)
			{
				root.remove(temp);
			}
		}

		public virtual void updateTitle(string title, string hostname, string port)
		{
			// The empty timeout makes the four-argument overload skip the DataTimeout param, so
			// any existing value is kept.
			updateTitle(title, hostname, port, "");
		}

		public virtual void updateTitle(string title, string hostname, string port, string dataTimeout)
		{
			// Finds or appends the application element. The name is written only on a new element,
			// but presAddress is always overwritten, so title "PACS", host "pacs1" and port "104"
			// give presAddress "pacs1:104".
			Element application = getChildElement(root, "application", "name", title);
			if (application == null)
			{
				application = createChildElement(root, "application");
			}
			if (application.attribute("name") == null)
			{
				createAttribute(application, "name");
				application.attribute("name").value(title);
			}
			if (application.attribute("presAddress") == null)
			{
				createAttribute(application, "presAddress");
			}
			application.attribute("presAddress").value(hostname + ":" + port);

			if (dataTimeout != null && dataTimeout.Length > 0)
			{
				Element setting = getChildElement(application, "param", "name", "DataTimeout");
				if (setting == null)
				{
					setting = createChildElement(application, "param");
				}
				if (setting.attribute("name") == null)
				{
					createAttribute(setting, "name");
					setting.attribute("name").value("DataTimeout");
				}
				// A null result covers a param with no children, with one non-text child, or with
				// several children; in each of these cases a new Text child is appended and given
				// the timeout.
				Text param = getSettingParamText(setting);
				if (param == null)
				{
					param = new Text("");
					setting.add(param);
				}
				param.value(dataTimeout);
			}
		}

		public virtual void updateServicesAETitle(string aeTitle)
		{
			// Only direct service children of root are searched, and every param named AETitle
			// under any of them gets the new title, so several services can change in one call.
			java.util.Iterator children = root.children();
			while (children.hasNext())
			{
				Node n = (Node) children.next();
			    var element = n as Element;
                if (element != null && element.name().Equals("service"))
				{
                    java.util.Iterator context = element.children();
					while (context.hasNext())
					{
						Node n2 = (Node) context.next();
					    var element1 = n2 as Element;
                        if (element1 != null && element1.name().Equals("param"))
						{
							Attribute setting = element1.attribute("name");
							if (setting.value().Equals("AETitle"))
							{
								Text param = getSettingParamText(element1);
								if (param == null)
								{
									param = new Text("");
									element1.add(param);
								}
								param.value(aeTitle);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Linear scan of the parent's direct children. It returns the first element with the given
		/// tag whose attribute value matches, or null.
		/// </summary>
		private Element getChildElement(Element parent, string nodeName, string attributeTag, string attributeValue)
		{
			Element result = null;
			java.util.Iterator children = parent.children();
			while (children.hasNext())
			{
				Node n = (Node) children.next();
                var element = n as Element;
			    if (element != null && element.name().Equals(nodeName))
				{
					Attribute attr = element.attribute(attributeTag);
					if (attr.value().Equals(attributeValue))
					{
                        result = element;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the Text child only when the element is named param and has exactly one child of
		/// type Text. When there are several children, or a single non-text child, an error is
		/// logged and null is returned.
		/// </summary>
		private Text getSettingParamText(Element element)
		{
			Text param = null;
			if (element.name().Equals("param"))
			{
				if (element.childCount() > 1)
				{
					logger.error("Param element does not have a single child.");
				}
				if (element.childCount() == 1)
				{
					Node child = element.child(0);
					if (child is Text)
					{
						param = (Text) child;
					}
					else
					{
						logger.error("The param element does not have a text child.");
					}
				}
			}
			return param;
		}

		/// <summary>
		/// The new element is appended after the parent's existing children.
		/// </summary>
		private Element createChildElement(Element parent, string tag)
		{
			Element child = new Element(tag);
			parent.add(child);
			return child;
		}

		/// <summary>
		/// The attribute is added with no value; callers set it afterwards through
		/// parent.attribute(name).
		/// </summary>
		private Attribute createAttribute(Element parent, string attributeName)
		{
			Attribute att = new Attribute(attributeName);
			parent.add(att);
			return att;
		}

		/// <summary>
		/// Only top-level nodes of the document are checked. The first Element named ServiceList
		/// wins, and null is returned when there is none.
		/// </summary>
		private Element getDcmServiceRoot(lornevia.xml.xpath.XPath.Root doc)
		{
			Element result = null;
			java.util.Iterator children = doc.children();
			while (children.hasNext())
			{
				Node n = (Node) children.next();
				if (n.name().Equals("ServiceList") && n is Element)
				{
					result = (Element) n;
					break;
				}
			}
			return result;
		}
	}
}

namespace lornevia.application.ui.dicomnodeeditor
{
    using System;

    public class DicomNode
	{
		public virtual string getTitle()
		{
			return this.title;
		}

		public virtual void setTitle(string title)
		{
			this.title = title;
		}

		public virtual string getAlias()
		{
			return this.alias;
		}

		public virtual void setAlias(string alias)
		{
			this.alias = alias;
		}

		public virtual string getDescription()
		{
			return this.description;
		}

		public virtual void setDescription(string description)
		{
			this.description = description;
		}

		public virtual int getPort()
		{
			return this.port;
		}

		public virtual void setPort(int port)
		{
			this.port = port;
		}

		public virtual string getHost()
		{
			return this.host;
		}

		public virtual void setHost(string host)
		{
			this.host = host;
		}

		public virtual int getLevel()
		{
			return this.level;
		}

		public virtual void setLevel(int level)
		{
			this.level = level;
		}

		/// <summary>
		/// DEFAULT_LEVEL is never assigned in this class, so a new node starts at level 0 and port
		/// -1, and isValidNode stays false until a level above 0 and a port of 0 or more are set.
		/// </summary>
		public DicomNode(string title)
		{
			this.title = title;
			level = DEFAULT_LEVEL;
			port = -1;
			description = "";
			alias = "";
		}

		public virtual bool isValidNode()
		{
            // Needs a non-empty title and host, a port of 0 or more, and a level above 0.
            return !string.IsNullOrEmpty(getTitle()) && !string.IsNullOrEmpty(getHost()) && getPort() >= 0 && getLevel() > 0;
		}
		
		/// <summary>
		/// For title "PACS" this writes three "!" header lines followed by lines such as
		/// "PACS.Port: 104". readConfigLine parses lines in that key form.
		/// </summary>
		public override string ToString()
		{
			string result = "";
			result = result + "!" + "\r\n";
			result = result + "!        A configuration for " + getTitle() + "\r\n";
			result = result + "!" + "\r\n";
			result = result + getTitle() + ".Alias:" + " " + getAlias() + "\r\n";
			result = result + getTitle() + ".Description:" + " " + getDescription() + "\r\n";
			result = result + getTitle() + ".Host:" + " " + getHost() + "\r\n";
			result = result + getTitle() + ".Port:" + " " + System.Convert.ToString(getPort()) + "\r\n";
			result = result + getTitle() + ".Level:" + " " + System.Convert.ToString(getLevel()) + "\r\n";
			return result;
		}

		public override bool Equals(object o)
		{
			bool result = false;
			if (o is DicomNode)
			{
				// Two nodes are equal when their titles match, whatever their other fields hold.
				result = getTitle().Equals(((DicomNode) o).getTitle());
			}
			return result;
		}


		public virtual void readConfigLine(string line)
		{
			if (String.IsNullOrEmpty(line))
			{
				return;
			}
			else
			{
                // The title prefix is removed so that "PACS.Port: 104" becomes ".Port: 104". A
                // line equal to the title alone keeps its full text.
                if (line.StartsWith(title) && line.Length > title.Length)
				{
                    line = line.Substring(title.Length);
				}
			    var strings = DicomNodeUtility.parseConfigLine(line);
				// Lines that do not split into exactly two parts are ignored, and so are keys that
				// match none of the five below.
				if (strings != null && strings.Length == 2)
				{
					string @var = strings[0].Trim();
					string val = strings[1].Trim();
					if (".Alias:".Equals(@var))
					{
						setAlias(val);
					}
						
					else if (".Description:".Equals(@var))
					{
						setDescription(val);
					}
						
					else if (".Host:".Equals(@var))
					{
						setHost(val);
					}
						
					else if (".Port:".Equals(@var))
					{
						// Int32.Parse throws FormatException when the port or level text is not a
						// whole number.
						setPort(Int32.Parse(val));
					}
						
					else if (".Level:".Equals(@var))
					{
						setLevel(Int32.Parse(val));
					}
				}
			}
		}
		/// <summary>
		/// Shared node with an empty title; isValidNode is always false for it.
		/// </summary>
		public static readonly DicomNode NullNode = new DicomNode("");
		private string title;
		private string alias;
		private string description;
		private int port;
		private string host;
		private int level;
		private static int DEFAULT_LEVEL;
	}
}

namespace lornevia.application.ui.dicomnodeeditor
{
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.util;
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class DicomNodeEditorCLR : System.Windows.Forms.UserControl, DicomNodeEditorUI
	{
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnTitle;
		private System.Windows.Forms.ColumnHeader columnAlias;
		private System.Windows.Forms.ColumnHeader columnDesc;
		private System.Windows.Forms.ColumnHeader columnHost;
		private System.Windows.Forms.ColumnHeader columnPort;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonModify;
		private System.Windows.Forms.Button buttonVerify;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelHost;
		private System.Windows.Forms.ComboBox comboArchive;

		private readonly DicomNodeEditorCore core;
		/// <summary>
		/// One-element array that serves both as the lazily filled cache slot and as the lock
		/// object.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private java.lang.Class klass;
		private string fileBase;

		/// <summary>
		/// Double-checked lazy lookup: the lock is taken only while the slot is empty, so the
		/// ContextBroker binding runs once even when several threads call this.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
                lock (lrm)
				{
					if (lrm[0] == null)
					{
                        lrm[0] = ((LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager"));
					}
				}
			}
			return lrm[0];
		}

		private string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
	
		public DicomNodeEditorCLR()
		{
			//
			// Required for Windows Form Designer support
			//
			components = null;
			// klass and fileBase select the resource set that getStringResource reads messages
			// from.
			klass = java.lang.Class.FromType(this.GetType());
			fileBase = "lornevia.application.ui.dicomnodeeditor.DicomNodeEditorResource";
			InitializeComponent();

			// The core is created after InitializeComponent, so all controls exist before this
			// control is handed to it and it is asked to update the nodes.
			core = new DicomNodeEditorCore(this);
			core.updateDicomNodes(true);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
				{
                     components.Dispose(); 
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>

        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DicomNodeEditorCLR));
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnTitle = new System.Windows.Forms.ColumnHeader();
			this.columnAlias = new System.Windows.Forms.ColumnHeader();
			this.columnDesc = new System.Windows.Forms.ColumnHeader();
			this.columnHost = new System.Windows.Forms.ColumnHeader();
			this.columnPort = new System.Windows.Forms.ColumnHeader();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonModify = new System.Windows.Forms.Button();
			this.buttonVerify = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.labelHost = new System.Windows.Forms.Label();
			this.comboArchive = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnTitle,
            this.columnAlias,
            this.columnDesc,
            this.columnHost,
            this.columnPort});
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			// 
			// columnTitle
			// 
			resources.ApplyResources(this.columnTitle, "columnTitle");
			// 
			// columnAlias
			// 
			resources.ApplyResources(this.columnAlias, "columnAlias");
			// 
			// columnDesc
			// 
			resources.ApplyResources(this.columnDesc, "columnDesc");
			// 
			// columnHost
			// 
			resources.ApplyResources(this.columnHost, "columnHost");
			// 
			// columnPort
			// 
			resources.ApplyResources(this.columnPort, "columnPort");
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonModify
			// 
			resources.ApplyResources(this.buttonModify, "buttonModify");
			this.buttonModify.Name = "buttonModify";
			this.buttonModify.Click += new System.EventHandler(this.buttonModify_Click);
			// 
			// buttonVerify
			// 
			resources.ApplyResources(this.buttonVerify, "buttonVerify");
			this.buttonVerify.Name = "buttonVerify";
			this.buttonVerify.Click += new System.EventHandler(this.buttonVerify_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.Visible = false;
			// 
			// labelHost
			// 
			resources.ApplyResources(this.labelHost, "labelHost");
			this.labelHost.Name = "labelHost";
			// 
			// comboArchive
			// 
			resources.ApplyResources(this.comboArchive, "comboArchive");
			this.comboArchive.Name = "comboArchive";
			this.comboArchive.SelectedIndexChanged += new System.EventHandler(this.comboArchive_SelectedIndexChanged);
			this.comboArchive.Visible = false;
			// 
			// DicomNodeEditorCLR
			// 
			this.Controls.Add(this.comboArchive);
			this.Controls.Add(this.labelHost);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonVerify);
			this.Controls.Add(this.buttonModify);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.listView1);
			resources.ApplyResources(this, "$this");
			this.Name = "DicomNodeEditorCLR";
			this.ResumeLayout(false);

		}
		#endregion
		
		/** Invoked when the "Add" button is clicked. 
		*/

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// Dialog for creating a new node in the configuration file
			NewDicomNode nodeForm = new NewDicomNode(core, "");
			// Modal dialog; the empty title passed above asks it for a new node.
			nodeForm.ShowDialog();
		}
		
		/** Invoked when the "Remove" button is clicked.
		*/

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0)
			{
				return ;
			}
			string title = listView1.SelectedItems[0].Text;
			// The local AE entry cannot be removed; the user sees a localized message and nothing
			// changes.
			if (title.Equals(core.getLocalAETitle()))
			{
				string message = this.getStringResource("CanNotDeleteLocalAE");
				MessageBox.Show(this, message);
			}
			else
			{
				// Marks the data modified, removes the node from the core, then drops it from the
				// archive combo and from the first list row with that title.
				core.set_Modified(true);
				core.removeNode(title);
				if (comboArchive.Items.Contains(title))
				{
					comboArchive.Items.Remove(title);
				}
				for (int i = 0; i < listView1.Items.Count; i++)
				{
					if (listView1.Items[i].Text.Equals(title))
					{
						listView1.Items[i].SubItems.Clear();
						listView1.Items.Remove(listView1.Items[i]);
						break;
					}
				}
			}
		}
		
		/** Invoked when the "Modify" button is clicked.
		*/

		private void buttonModify_Click(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0)
			{
				return ;
			}
			string title = listView1.SelectedItems[0].Text;
            NewDicomNode editDialog = new NewDicomNode(core, title);
			// The selection is cleared before the modal edit dialog opens.
			listView1.SelectedItems.Clear();
			editDialog.ShowDialog();
		}

		/** Invoked when the "Verify" button is clicked.
		*/

		private void buttonVerify_Click(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0)
			{
				return ;
			}
			string title = listView1.SelectedItems[0].Text;
			string displayMessage = this.getStringResource("DicomNode") + " " + title + " -- ";
			string caption = this.getStringResource("Verify");
			string echoResult = null;
			// A stored host of "SERVERHOST" is echoed as "localhost", so the address becomes
			// something like "localhost:104".
			string host = (((string) core.getHosts().get(title)).Equals("SERVERHOST"))?"localhost" : (string) core.getHosts().get(title);
			// doEcho returns null on success and an error text otherwise. Result boxes are shown
			// only while the control has a parent.
			if ((echoResult = DicomNodeEditorCore.doEcho(core.getLocalAETitle(), title, host + ":" + (string) core.getPorts().get(title))) == null)
			{
				if (Parent != null)
				{
					displayMessage = displayMessage + this.getStringResource("ConnectionVerified");
					MessageBox.Show(this, displayMessage, caption, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			else if (Parent != null)
			{
				displayMessage = displayMessage + echoResult;
				MessageBox.Show(this, displayMessage, caption, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			listView1.SelectedItems.Clear();
		}
		
		
		/** Invoked when the list view is double clicked.
		*/

		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{
			// A double click on an empty area leaves no selected item; it opens nothing.
			if (listView1.SelectedItems.Count == 0)
			{
				return ;
			}
			string title = listView1.SelectedItems[0].Text;
			NewDicomNode editDialog = new NewDicomNode(core, title);
			// Unlike Modify, this opens the edit dialog without blocking, and the selection is
			// kept.
			editDialog.Show();
		}
		
		/** Invoked when the selection of comboArchive is changed.
		*/

		private void comboArchive_SelectedIndexChanged(object sender, System.EventArgs sEvent)
		{
			// Any change of the combo selection makes that title the archive and marks the data
			// modified.
			core.setArchive(comboArchive.Text);
			core.set_Modified(true);
		}
		
		/* (non-Javadoc)
		* @see lornevia.application.ui.dicomnodeeditor.DicomNodeEditorUI#setLocalAETitle(java.lang.String)
		*/

		public virtual void setLocalAETitle(string title)
		{
			// labelHost holds the local AE title; saveNodes passes its text back to the core.
			labelHost.Text = title;
		}
		
		/* (non-Javadoc)
		* @see lornevia.application.ui.dicomnodeeditor.DicomNodeEditorUI#updateNodeList()
		*/

		public virtual void updateNodeList()
		{
			// Rebuilds both controls from the core's maps. Rows follow the order of the title
			// list, and i is the index of the row just added, which receives the alias,
			// description, host and port sub-items in the order of the columns.
			listView1.Items.Clear();
			comboArchive.Items.Clear();
            java.util.List titles = core.getTitles();
			java.util.Map aliases = core.getAliases();
			java.util.Map descriptions = core.getDescriptions();
			java.util.Map ports = core.getPorts();
			java.util.Map hosts = core.getHosts();
			int i = 0;
			
			java.util.Iterator iterator = titles.iterator();
			while (iterator.hasNext())
			{
				string title = (string) iterator.next();
				listView1.Items.Add(title);
				string str = (string) aliases.get(title);
				listView1.Items[i].SubItems.Add(str);
				string str2 = (string) descriptions.get(title);
				listView1.Items[i].SubItems.Add(str2);
				string str3 = (string) hosts.get(title);
				listView1.Items[i].SubItems.Add(str3);
				string str4 = (string) ports.get(title);
				listView1.Items[i].SubItems.Add(str4);
				i++;
				// The local AE is left out of the archive choices.
				if (!title.Equals(core.getLocalAETitle()))
				{
					comboArchive.Items.Add(title);
				}
			}
            // The combo shows the stored archive only when it is one of the listed titles.
            if (comboArchive.Items.Contains(core.getArchive()))
            {
                comboArchive.Text = core.getArchive();
            }
		}
		
		/* (non-Javadoc)
		* @see lornevia.application.ui.dicomnodeeditor.DicomNodeEditorUI#saveNodes()
		*/

		public virtual void saveNodes(EventHandler eventHandler)
		{
			// The label's title is saved as the local AE title; the label and combo are then
			// refreshed from the core.
			core.saveNodes(labelHost.Text, eventHandler);
			labelHost.Text = core.getLocalAETitle();
            if (comboArchive.Items.Contains(core.getArchive()))
            {
                comboArchive.Text = core.getArchive();
            }
		}
		
		/* (non-Javadoc)
		* @see lornevia.application.ui.dicomnodeeditor.DicomNodeEditorUI#isModified()
		*/

		public virtual bool get_Modified()
		{
			return core.get_Modified();
		}
		
		/* (non-Javadoc)
		* @see lornevia.application.ui.dicomnodeeditor.DicomNodeEditorUI#updateArchiveUI(boolean)
		*/

		public virtual void updateArchiveUI(bool enableArchive)
		{
			// label2 and comboArchive start hidden, and only this call shows them.
			label2.Visible = enableArchive;
			comboArchive.Visible = enableArchive;
		}

		/// <summary>
		/// This and the members below pass their calls straight to the core.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			return core.ports();
		}

		public virtual lornevia.core.Port port(System.String name)
		{
			Port port = core.port(name);
			return port;
		}

		public virtual void addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}

		public virtual bool containsPort(System.String role)
		{
			return core.containsPort(role);
		}

		public virtual void clear()
		{
			core.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			core.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			core.removeListener(listener);
		}

		public virtual DataSet getModel()
		{
			return core.getModel();
		}

		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			core.setModel(model);
		}
	}
}
