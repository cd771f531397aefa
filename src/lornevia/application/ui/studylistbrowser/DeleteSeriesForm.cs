/*
 * Shows a dialog that lists a study's series so the user can choose which to delete. The
 * constructor titles the window from the study node's name and id attributes. It then picks a
 * column configuration for the study's modality from the series description and fills one row per
 * matching child node. Delete_Click either marks each chosen series node with DELETE="Y" on its
 * ClientNode child, or, when every row is selected, only sets a flag that the caller reads through
 * getDeleteAll. Localized strings come from one LocaleResourceManager that all instances share and
 * that is bound on first use.
 */
using System;
using System.Collections;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for DeleteSeriesForm.
	/// </summary>
	public class DeleteSeriesForm : System.Windows.Forms.Form
	{
	    private CNetListView m_ListView;

	    private System.Windows.Forms.Button m_Cancel;
	    private System.Windows.Forms.Button m_Delete;

		/// <summary>
		/// Set only when the user confirms deleting every listed series; the caller reads it
		/// through getDeleteAll.
		/// </summary>
		private bool m_bDeleteAll;
		/// <summary>
		/// Study node whose attributes feed the title and the protection check; assigned after the
		/// controls are built.
		/// </summary>
		private XmlNode m_StudyNode;

		// The following changes are necessary to use the resource properly
		private static LocaleResourceManager[] lrm = {null};
		/// <summary>
		/// Runtime type of the instance, passed with fileBase on every string lookup.
		/// </summary>
		private System.Type klass;
		private string fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";
		private System.ComponentModel.Container components = null;
		
		public virtual string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary>
		/// Double-checked lazy binding: the unlocked test skips the lock once the manager is bound,
		/// and the test inside the lock stops two threads from both binding it. The one-element
		/// static array supplies the lock's SyncRoot and shares the result across all instances.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				lock(lrm.SyncRoot)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		// End of changes used to localize message


		public DeleteSeriesForm(XmlNode studyNode, SequenceAttribute seriesDesc)
		{
			m_bDeleteAll = false; 
			m_StudyNode = null;
			klass = GetType();
			// The buttons are built first and the list view second; the list view must exist
			// before Init and the row filling below.
			InitializeComponent();
			createUserControls();

			m_StudyNode = studyNode;


			// Each attribute falls back to an empty string when missing; the character-set value
			// only steers how name and patient id are formatted.
			string specificCharSet = ((XmlElement)studyNode).HasAttribute(FormatUtil.IntToHexString(0x00080005)) ? studyNode.Attributes.GetNamedItem(FormatUtil.IntToHexString(0x00080005)).Value : "";
			string name = ((XmlElement)studyNode).HasAttribute("T00100010") ? studyNode.Attributes.GetNamedItem("T00100010").Value : "";
			string pid = ((XmlElement)studyNode).HasAttribute("T00100020") ? studyNode.Attributes.GetNamedItem("T00100020").Value : "";
			name = FormatUtil.TagSpecificFormat("T00100010", name, specificCharSet, true, true);
			pid = FormatUtil.TagSpecificFormat("T00100020", pid, specificCharSet, true, true);
			string titleFormat = getStringResource("DeleteSeriesTitle");
			// The localized title format receives the formatted name as {0} and the id as {1}.
			string info = string.Format(titleFormat, new object[] {name, pid});

			Text = info;

			// Only the first Series child decides the modality, so the chosen configuration
			// applies to every row.
			XmlNode seriesNode = studyNode.SelectSingleNode("Series"); 
			//modality is specified by attribute or subnode Image or series
			string modality = SeriesListCtrl.getModality(seriesNode); 

			// choose the configuration for the specified modality if avalaible
            if (seriesDesc != null) {
				bool found = false;
				DataSet cfg = null;
				DataSet defaultCfg = null; 

				java.util.Iterator it = seriesDesc.iterator();
				 						  
				// iterate through the configurations to find one that matching
				// the modality tag
				while (it.hasNext() && !found) {
					cfg = (DataSet)it.next();

					// find the list of modality avalaible from this configuration
					if (cfg.contains(StudyListBrowser.Model.modalities)) {
						for (int j = 0; j < cfg.sizeOf(StudyListBrowser.Model.modalities); j++) {
							string s = cfg.getStringAt(StudyListBrowser.Model.modalities, j, "");
							// if we already have a configuration for this modality, use it
							if (string.Equals(s, modality, StringComparison.OrdinalIgnoreCase)) { 
								found = true;
								break;
							} else if(string.Equals(s, "Default", StringComparison.OrdinalIgnoreCase))
							{
								// if we have not yet found a configuration but
								// found a default, store it
								defaultCfg = cfg;
							}
						}
					}
				}
				// With no match and no default, cfg stays the last configuration iterated, or null
				// if the description held none.
				if (!found && defaultCfg != null) {
					// no modality found, use the default configuration
					cfg = defaultCfg;
				}
				// create the listview 
                m_ListView.Init(cfg, this);

				// Is this Item visible ?
				if( m_ListView.Columns.Count == 0 )
				{
					m_Delete.Enabled=false;
					return ;
				}

				// Get the used settings for views
				String uidModification = "Series";
				// Each preference defaults to false, so without settings only Series nodes are
				// listed.
				bool displayPresentationSeries = Preference.getBoolean( Type.GetType("lornevia.application.ui.studylistbrowser.DeleteSeriesForm"), "DisplayPresentationSeries", false );
				bool displaySRSeries = Preference.getBoolean( Type.GetType("lornevia.application.ui.studylistbrowser.DeleteSeriesForm"), "DisplaySRSeries", false );
				bool displayKOSeries = Preference.getBoolean( Type.GetType("lornevia.application.ui.studylistbrowser.DeleteSeriesForm"), "DisplayKOSeries", false );

				// The node names are joined into an XPath union; with only SR enabled the query is
				// "Series | SR_Series".
				if( displayPresentationSeries )
					uidModification += " | PR_Series";
				if( displaySRSeries )
					uidModification += " | SR_Series";
				if( displayKOSeries )
					uidModification += " | KO_Series";

				// Rows are filled only when the list view has columns; with none the constructor
				// disables Delete, returns early and leaves the font below as designed.
				XmlNodeList list = studyNode.SelectNodes(uidModification);
				m_ListView.StartQuerying();

				for(int idx = 0; idx < list.Count; idx++)
				{
					XmlNode xmlNode = list[idx];

					// The first column's identifier names the attribute shown as item text; a node
					// without it gets an empty label, and AddSubItemsFromSeriesNode fills the
					// remaining cells.
					string id = ((CColumnHeader)m_ListView.Columns[0]).getIdent();
					string s = ((XmlElement)xmlNode).HasAttribute(id) ? xmlNode.Attributes.GetNamedItem(id).Value : "";

					CListViewItem lvwItem = new CListViewItem(s);
					lvwItem.AddSubItemsFromSeriesNode(m_ListView, xmlNode);
					m_ListView.Items.Add(lvwItem);
				}
				m_ListView.EndQuerying(true);
			}

			// Delete stays disabled until a row is selected; with no series description the list
			// remains empty.
			m_Delete.Enabled=false;
			Font=new Font(getStringResource("MicrosoftSansSerifFontFamily"),8.25f,FontStyle.Regular,GraphicsUnit.Point, 0);
			m_ListView.Font=new Font(getStringResource("MicrosoftSansSerifFontFamily"),8.25f,FontStyle.Regular,GraphicsUnit.Point, 0);
		}

		/// <summary>
		/// False unless the delete-all confirmation was accepted.
		/// </summary>
		public virtual bool getDeleteAll()
		{
			return m_bDeleteAll;
		}

		/// <summary>
		/// Keeps Delete enabled exactly while at least one row is selected.
		/// </summary>
		private void ListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_ListView.SelectedItems.Count > 0)
			{
				m_Delete.Enabled=true;
			}
			else
			{
				m_Delete.Enabled=false;
			}
		}

		private void Form_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void Delete_Click(object sender, System.EventArgs e)
		{
			// Selecting every row counts as deleting the whole study; Delete needs a selection, so
			// the list is not empty here.
			if( m_ListView.SelectedItems.Count == m_ListView.Items.Count )
			{
				String caption = getStringResource("DeleteAllSeriesConfirmation") +"\n"+ getStringResource("DeleteWholeStudy");
				// When the T00652091 attribute equals "1", the protected-study text is appended to
				// the question.
				if( (m_StudyNode.Attributes.GetNamedItem("T00652091") != null) &&(m_StudyNode.Attributes.GetNamedItem("T00652091").Value == "1" ))
					caption +=  getStringResource("StudyIsMarkedAsProtected");
				// Button2 makes No the default answer.
				if (MessageBox.Show( caption, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2).Equals (DialogResult.Yes))
				{
					IEnumerator el = m_ListView.SelectedItems.GetEnumerator();
					while (el.MoveNext() ) 
					{
						ListViewItem item = (ListViewItem)el.Current;
						m_ListView.RemoveItem(item);
					}
					m_Delete.Enabled=false;
					// In this branch the rows are only removed from the list and no series node is
					// marked; the flag tells the caller to handle the whole study.
					m_bDeleteAll=true;
				}
			}
			else
			{
				string confirmString = "";
				// Here a protected study replaces the usual confirmation text instead of adding to
				// it.
				if ((m_StudyNode.Attributes.GetNamedItem("T00652091") != null) &&
					(m_StudyNode.Attributes.GetNamedItem("T00652091").Value.Equals("1") ))
					confirmString = getStringResource("StudyIsProtected");
				else
					confirmString = getStringResource("DeleteSeriesConfirmation");


				if (MessageBox.Show( confirmString, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2).Equals (DialogResult.Yes))
				{
					IEnumerator el = m_ListView.SelectedItems.GetEnumerator();
					while (el.MoveNext() ) 
					{
						ListViewItem item = (ListViewItem)el.Current;
						// Each row's Tag is cast to the series XmlNode it stands for.
						XmlNode seriesNode = (XmlNode) item.Tag;

						// use its client node
                        XmlNode clientNode = seriesNode.SelectSingleNode("ClientNode");
						if (clientNode == null) 
						{
							// A series without a ClientNode child gets one created, so the mark
							// has a place.
							clientNode = seriesNode.OwnerDocument.CreateElement("ClientNode");
							seriesNode.AppendChild(clientNode);
						}
						XmlAttribute deleteAttr = clientNode.OwnerDocument.CreateAttribute("DELETE");
						deleteAttr.Value = "Y";
						// XmlAttributeCollection.Append replaces an existing DELETE attribute, so
						// marking a series twice leaves a single mark.
						clientNode.Attributes.Append(deleteAttr);
						m_ListView.RemoveItem(item);
					}
				}
			}
		}

		private void Form_Activated(object sender, System.EventArgs e)
		{
			// Gives the list keyboard focus each time the form is activated.
			m_ListView.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Runs after InitializeComponent; the list view is docked to the top and sorts rows
		/// ascending by item text.
		/// </summary>
		private void createUserControls()
		{
			// -- m_ListView ---
			m_ListView = new CNetListView();
			SuspendLayout();

			m_ListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
			m_ListView.Alignment = System.Windows.Forms.ListViewAlignment.Top;
			m_ListView.AllowColumnReorder = true;
			m_ListView.Anchor = System.Windows.Forms.AnchorStyles.None;
			m_ListView.AutoArrange = false;
			m_ListView.BackColor = System.Drawing.SystemColors.Window;
			m_ListView.Cursor = System.Windows.Forms.Cursors.Arrow;
			m_ListView.Dock = System.Windows.Forms.DockStyle.Top;
			m_ListView.Enabled = true;
			m_ListView.FullRowSelect = true;
			m_ListView.GridLines = true;
			m_ListView.HideSelection = false;
			m_ListView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			m_ListView.LabelWrap = true;
			m_ListView.Location = new System.Drawing.Point(0, 0);
			m_ListView.Name = "m_ListView";
			m_ListView.RightToLeft = System.Windows.Forms.RightToLeft.No;
			m_ListView.Size = new System.Drawing.Size(552, 224);
			m_ListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			m_ListView.View = System.Windows.Forms.View.Details;
			m_ListView.Visible = true;
			m_ListView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);

			Controls.Add(m_ListView);
			ResumeLayout(false);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteSeriesForm));
			this.m_Cancel = new System.Windows.Forms.Button();
			this.m_Delete = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_Cancel
			// 
			resources.ApplyResources(this.m_Cancel, "m_Cancel");
			this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_Cancel.Name = "m_Cancel";
			// 
			// m_Delete
			// 
			resources.ApplyResources(this.m_Delete, "m_Delete");
			this.m_Delete.Name = "m_Delete";
			this.m_Delete.Click += new System.EventHandler(this.Delete_Click);
			// 
			// DeleteSeriesForm
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_Cancel;
			this.Controls.Add(this.m_Cancel);
			this.Controls.Add(this.m_Delete);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "DeleteSeriesForm";
			this.ShowInTaskbar = false;
			this.Activated += new System.EventHandler(this.Form_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
