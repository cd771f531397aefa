/*
 * Dialog that lists a GenericMultiValuesPane's entries so the user can pick several to remove. The
 * constructor fills a sorted multi-select list from XML nodes. The Remove button hands the
 * selected strings to the pane's RemoveEntriesFromList and then takes them out of the list. Enter
 * and Escape both activate Cancel, whose result is Cancel.
 */
namespace lornevia.application.ui.studylistbrowser.filters
{
	/// <summary> 
	/// Remove form allows users to select which entries (from the
	/// available list) are not to be valid filters.  An "entry" corresponds to a
	/// specific procedure, modality, institution, etc...
	/// Used by GenericMultiValuesPane.
	/// </summary>
	public class RemoveForm:System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_Cancel;
		private System.Windows.Forms.Button m_Remove;
		private System.Windows.Forms.ListBox m_ListBox;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private GenericMultiValuesPane m_oController;
		
		public RemoveForm(GenericMultiValuesPane controller, string strTitle, System.Xml.XmlNodeList itemList)
		{
			
			//This call is required by the Win Form Designer.
			InitializeComponent();
			
			m_oController = controller;
			
			Visible = false;
			Text = strTitle;
			
			for (int x = 0; x < itemList.Count; x++)
			{
				System.Xml.XmlNode node = itemList.Item(x);
				string strEntry;
				// An Alias attribute, when present, is shown in place of the node's inner text.
				if (node.Attributes.GetNamedItem("Alias") != null)
				{
					strEntry = node.Attributes.GetNamedItem("Alias").Value;
				}
				else
				{
					strEntry = node.InnerText;
				}
				// The list box is Sorted, so entries may appear in a different order from
				// itemList.
				m_ListBox.Items.Add(strEntry);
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
			}
			base.Dispose(disposing);
		}
		
		private void  InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveForm));
			this.m_Cancel = new System.Windows.Forms.Button();
			this.m_Remove = new System.Windows.Forms.Button();
			this.m_ListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// m_Cancel
			// 
			this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.m_Cancel, "m_Cancel");
			this.m_Cancel.Name = "m_Cancel";
			// 
			// m_Remove
			// 

			resources.ApplyResources(this.m_Remove, "m_Remove");
			this.m_Remove.Name = "m_Remove";
			this.m_Remove.Click += new System.EventHandler(this.m_Remove_Click);
			// 
			// m_ListBox
			// 
			resources.ApplyResources(this.m_ListBox, "m_ListBox");
			this.m_ListBox.Name = "m_ListBox";
			this.m_ListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.m_ListBox.Sorted = true;
			// 
			// RemoveForm
			// 
			this.AcceptButton = this.m_Cancel;
			this.CancelButton = this.m_Cancel;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_Cancel);
			this.Controls.Add(this.m_Remove);
			this.Controls.Add(this.m_ListBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "RemoveForm";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		private void  m_Remove_Click(object sender, System.EventArgs e)
		{
			// With nothing selected the click does nothing.
			if (m_ListBox.SelectedItems.Count > 0)
			{
				//copy the selection to an array
				System.Collections.ArrayList selArray = new System.Collections.ArrayList(m_ListBox.SelectedItems.Count);
				try
				{
					// The selection is copied out first, because removing items from the list
					// would change SelectedItems while it is being enumerated.
					System.Collections.IEnumerator tempEnumerator = m_ListBox.SelectedItems.GetEnumerator();
					while (tempEnumerator.MoveNext())
					{
						selArray.Add(tempEnumerator.Current.ToString());
					}
					
					// The pane is called before the list is changed; if it throws, the catch
					// returns and the list stays as it was.
					m_oController.RemoveEntriesFromList(selArray);

					for (int x = 0; x < selArray.Count; x++)
					{
						string value = (selArray[x] == null) ? null : selArray[x].ToString();
						// Items are removed by string value.
						m_ListBox.Items.Remove(value);
					}
				}
				catch (System.Exception)
				{
					return ;
				}
			}
		}
	}
}
