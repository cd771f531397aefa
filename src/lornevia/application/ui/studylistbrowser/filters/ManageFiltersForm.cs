/*
 * Shows a dialog for managing a filter collection: it lists each filter with a checkbox for
 * whether the filter sits on the toolbar, shows the selected filter's description, and lets the
 * user create, edit, delete and save filters. The constructor fills the list from the collection.
 * Button handlers change the collection, write it back with Serialize and then notify the
 * controller. The controller is an untyped object, so each notification looks up a public method
 * by name through reflection, and nothing is called when that method is absent. Closing through OK
 * or Cancel disposes the form, and disposal tells the controller the form closed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace lornevia.application.ui.studylistbrowser.filters
{
	public class ManageFiltersForm : System.Windows.Forms.Form 
	{		
		///////////////////
		// member variables
		///////////////////
		[System.ComponentModel.Description("This control display the title of the dialog.")]
		private System.Windows.Forms.Label m_Label;
		[System.ComponentModel.Description("Click this button to apply the filter change and leave the dialog.")]
		private System.Windows.Forms.Button m_OK;
		[System.ComponentModel.Description("Click this button to save the filter change.")]
		private System.Windows.Forms.Button m_SaveBtn;
		[System.ComponentModel.Description("Click this button to leave the dialog without saving the changes.")]
		private System.Windows.Forms.Button m_CancelBtn;
		[System.ComponentModel.Description("Click this button to delete the selected filter.")]
		private System.Windows.Forms.Button m_DeleteBtn;
		[System.ComponentModel.Description("This control displays the name of the filters.")]
		private System.Windows.Forms.ColumnHeader FilterName; 
		[System.ComponentModel.Description("This control contains filters list.")]
		private System.Windows.Forms.Panel m_UpPanel;
		[System.ComponentModel.Description("Click this button to edit criterias for a filter.")]
		private System.Windows.Forms.Button m_EditBtn;
		[System.ComponentModel.Description("Click this button to create a new filter.")]
		private System.Windows.Forms.Button m_NewBtn;
		[System.ComponentModel.Description("This control contains filters list.")]
		private System.Windows.Forms.ListView m_FiltersListView;

		/// <summary>
		/// The caller's collection; every add, delete, default change and toolbar change is made on
		/// it directly, not on a copy.
		/// </summary>
		private FilterCollection m_FilterCollection = null;
		/// <summary>
		/// Only ever reached through reflection by method name, so any object works as long as it
		/// exposes the public methods the handlers look up.
		/// </summary>
		private Object m_oController = null;
		/// <summary>
		/// Follows the list selection; it keeps the last filter picked when the selection is
		/// cleared.
		/// </summary>
		private Filter m_SelectedFilter = null;
		private FilterDescriptionControl m_FilterDescription;
		/// <summary>
		/// A one-element array holding a resource manager shared by all instances; getLrmInstance
		/// fills it lazily and also locks on it.
		/// </summary>
		static private lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		/// <summary>
		/// Used together with fileBase as the lookup context for every localized string in
		/// getStringResource.
		/// </summary>
		private java.lang.Class klass;

		private String fileBase;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		///////////////
		// constructor
		///////////////
		public ManageFiltersForm(Object controller, FilterCollection filterCollection)
		{
			// Sets klass and fileBase first, so that getStringResource can work as soon as the
			// constructor's later steps or any handler needs a string.
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			fileBase = "lornevia.application.ui.studylistbrowser.filters.FiltersResource";
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			createUserControls();
			m_oController = controller;
			m_FilterCollection = filterCollection;

			// Taken before the list is filled so the matching item can be preselected and its
			// description shown.
			m_SelectedFilter = filterCollection.SelectedFilter();

			// InitializeComponent already subscribed Filters_ItemCheck; detaching it while items
			// get their initial Checked state stops the load itself from enabling the Save button.
			// It is attached again once filling is done.
			this.m_FiltersListView.ItemCheck -= new ItemCheckEventHandler(this.Filters_ItemCheck);

			IEnumerator iterator = m_FilterCollection.GetEnumerator();
			while (iterator.MoveNext())
			{
				Filter filter = (Filter)iterator.Current;
				ListViewItem listItem = m_FiltersListView.Items.Add(this.GetFilterNameToBeDisplayed(filter));
				// The Tag links each row back to its Filter; every handler reads the filter from
				// the Tag, never from the row text.
				listItem.Tag = filter;
				if (filter == m_SelectedFilter)
				{
					listItem.Selected = true;
				}
				if (filter.isOnToolbar())
				{
					listItem.Checked = true;
				}
			}

			m_FilterDescription.UpdateDescription(m_SelectedFilter);
			m_FiltersListView.Focus();
			this.m_FiltersListView.ItemCheck += new ItemCheckEventHandler(this.Filters_ItemCheck);

			// Scrolling the preselected row into view waits for Load, after the list has been laid
			// out.
			this.Load += new EventHandler(ManageFiltersForm_Load);
		}

		private String getStringResource(String key) 
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary>
		/// Double-checked locking: the first caller binds the shared resource manager from the
		/// context broker under the lock, and later callers return it without locking.
		/// </summary>
		static private lornevia.util.LocaleResourceManager getLrmInstance() 
		{
			if (lrm[0] == null) 
			{
				lock(lrm) 
				{
					if (lrm[0] == null) 
					{
						lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject (
							"#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		/// <summary>
		/// Turns on auto-scaling and forces the form and the list to repaint at once, so a new font
		/// shows without waiting for the next paint.
		/// </summary>
		public virtual void FontChangedOnDemand()
		{
			this.AutoScale = true;
			this.Invalidate(true);
			m_FiltersListView.Invalidate(true);
			m_FiltersListView.Update();
			this.Update();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
		    // The controller hook runs only on explicit disposal, which both OK and Cancel
		    // trigger, so the controller learns the dialog has gone.
		    if( disposing )
		    {
				MethodInfo controllerMethodInfo;
			    Type controllerType = m_oController.GetType();
				controllerMethodInfo = controllerType.GetMethod("OnFilterFormClosed");
				if (controllerMethodInfo != null)
				{
					controllerMethodInfo.Invoke(m_oController, new Object[]{});
				}

			    if (components != null) 
			    {
				    components.Dispose();				
			    }
			}
		    base.Dispose( disposing);
		}

		/// <summary>
		/// Builds the description panel outside the designer code and adds it at a fixed spot under
		/// the list. Anchoring on all four sides makes it stretch with the form.
		/// </summary>
		private void createUserControls()
		{
			m_FilterDescription = new FilterDescriptionControl();
			this.SuspendLayout();
			// 
			// FilterDescription
			// 
			this.m_FilterDescription.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right;
            this.m_FilterDescription.AutoScroll = false;
			this.m_FilterDescription.Dock = System.Windows.Forms.DockStyle.None;
			this.m_FilterDescription.Enabled = true;
			this.m_FilterDescription.ImeMode = System.Windows.Forms.ImeMode.Inherit;
			this.m_FilterDescription.Location = new System.Drawing.Point(16, 248);
			this.m_FilterDescription.Name = "m_FilterDescription";
			this.m_FilterDescription.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
			this.m_FilterDescription.Size = new System.Drawing.Size(490, 96);
			this.m_FilterDescription.Visible = true;
			this.Controls.Add(this.m_FilterDescription);
			this.ResumeLayout(false);

		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageFiltersForm));
			this.m_Label = new System.Windows.Forms.Label();
			this.m_OK = new System.Windows.Forms.Button();
			this.m_SaveBtn = new System.Windows.Forms.Button();
			this.m_CancelBtn = new System.Windows.Forms.Button();
			this.m_DeleteBtn = new System.Windows.Forms.Button();
			this.FilterName = new System.Windows.Forms.ColumnHeader();
			this.m_UpPanel = new System.Windows.Forms.Panel();
			this.m_EditBtn = new System.Windows.Forms.Button();
			this.m_NewBtn = new System.Windows.Forms.Button();
			this.m_FiltersListView = new System.Windows.Forms.ListView();
			this.m_UpPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_Label
			// 
			resources.ApplyResources(this.m_Label, "m_Label");
			this.m_Label.Name = "m_Label";
			// 
			// m_OK
			// 
			resources.ApplyResources(this.m_OK, "m_OK");
			this.m_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OK.Name = "m_OK";
			this.m_OK.Click += new System.EventHandler(this.m_OK_Click);
			// 
			// m_SaveBtn
			// 
			resources.ApplyResources(this.m_SaveBtn, "m_SaveBtn");
			this.m_SaveBtn.Name = "m_SaveBtn";
			this.m_SaveBtn.Click += new System.EventHandler(this.m_SaveBtn_Click);
			// 
			// m_CancelBtn
			// 
			resources.ApplyResources(this.m_CancelBtn, "m_CancelBtn");
			this.m_CancelBtn.CausesValidation = false;
			this.m_CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelBtn.Name = "m_CancelBtn";
			this.m_CancelBtn.Click += new System.EventHandler(this.m_CancelBtn_Click);
			// 
			// m_DeleteBtn
			// 
			resources.ApplyResources(this.m_DeleteBtn, "m_DeleteBtn");
			this.m_DeleteBtn.Name = "m_DeleteBtn";
			this.m_DeleteBtn.Click += new System.EventHandler(this.m_DeleteBtn_Click);
			// 
			// FilterName
			// 
			resources.ApplyResources(this.FilterName, "FilterName");
			// 
			// m_UpPanel
			// 
			this.m_UpPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.m_EditBtn,
																					this.m_Label,
																					this.m_DeleteBtn,
																					this.m_NewBtn,
																					this.m_FiltersListView});
			resources.ApplyResources(this.m_UpPanel, "m_UpPanel");
			this.m_UpPanel.Name = "m_UpPanel";
			// 
			// m_EditBtn
			// 
			resources.ApplyResources(this.m_EditBtn, "m_EditBtn");
			this.m_EditBtn.Name = "m_EditBtn";
			this.m_EditBtn.Click += new System.EventHandler(this.m_EditBtn_Click);
			// 
			// m_NewBtn
			// 
			resources.ApplyResources(this.m_NewBtn, "m_NewBtn");
			this.m_NewBtn.Name = "m_NewBtn";
			this.m_NewBtn.Click += new System.EventHandler(this.m_NewBtn_Click);
			// 
			// m_FiltersListView
			// 
			resources.ApplyResources(this.m_FiltersListView, "m_FiltersListView");
			this.m_FiltersListView.AutoArrange = false;
			this.m_FiltersListView.CheckBoxes = true;
			this.m_FiltersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.FilterName});
			this.m_FiltersListView.FullRowSelect = true;
			this.m_FiltersListView.GridLines = true;
			this.m_FiltersListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_FiltersListView.HideSelection = false;
			this.m_FiltersListView.MultiSelect = false;
			this.m_FiltersListView.Name = "m_FiltersListView";
			this.m_FiltersListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.m_FiltersListView.UseCompatibleStateImageBehavior = false;
			this.m_FiltersListView.View = System.Windows.Forms.View.Details;
			this.m_FiltersListView.SelectedIndexChanged += new System.EventHandler(this.m_FiltersListView_SelectedIndexChanged);
			this.m_FiltersListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.Filters_ItemCheck);
			// 
			// ManageFiltersForm
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_CancelBtn;
			this.Controls.Add(this.m_OK);
			this.Controls.Add(this.m_SaveBtn);
			this.Controls.Add(this.m_CancelBtn);
			this.Controls.Add(this.m_UpPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "ManageFiltersForm";
			this.m_UpPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		///////////////////////////////////////
		// private methods
		///////////////////////////////////////
		/// <summary>
		/// close the form and release its resources
		/// </summary>
		private void m_CancelBtn_Click(object sender, EventArgs e) 
		{
			this.Dispose(true);
			return;
		}
		
		/// <summary>
		/// event handler for when a new item in a list has been selected
		/// </summary>
		private void m_FiltersListView_SelectedIndexChanged(object sender, System.EventArgs e) 
		{
			// Only a non-empty selection replaces m_SelectedFilter and the description. Edit and
			// Delete are enabled only for exactly one selected row, so both turn off when the
			// selection clears.
			if (m_FiltersListView.SelectedItems.Count > 0)
			{
				m_SelectedFilter = (Filter)m_FiltersListView.SelectedItems[0].Tag;
				// update description label
				m_FilterDescription.UpdateDescription(m_SelectedFilter);
			}
			this.m_EditBtn.Enabled = (m_FiltersListView.SelectedItems.Count == 1); 
			this.m_DeleteBtn.Enabled = (m_FiltersListView.SelectedItems.Count == 1); 
		}

		/// <summary>
		/// Picks the first free default name by appending 1, 2, ... to the localized prefix. If
		/// prefix1 exists and prefix2 does not, the loop stops at prefix2. The filter goes into the
		/// collection before its editor opens, so a cancelled edit has to delete it again.
		/// </summary>
		private void m_NewBtn_Click(object sender, System.EventArgs e) 
		{
			int proposal = 1;
			string proposed_new_name = getStringResource("NewFilterName");

			string newFilterName = proposed_new_name + Convert.ToString(proposal);
			while (!ValidateProposedFilterName(newFilterName))
			{
				proposal++;
				newFilterName = proposed_new_name + Convert.ToString(proposal);
			}

			MethodInfo controllerMethodInfo;
			Type controllerType = m_oController.GetType();

			Filter initialFilter = m_FilterCollection.SelectedFilter();

			Filter newFilter = m_FilterCollection.AddNewFilter(newFilterName, null);
			FilterEditorForm filterEditor = new FilterEditorForm(m_oController, newFilter, true);

			// The editor may already have applied the new filter while it was open; in that case
			// the filter that was selected before is applied again, with false passed as the
			// second argument.
			if (filterEditor.ShowDialog(this).Equals(DialogResult.Cancel))
			{
				m_FilterCollection.DeleteFilter(newFilter);
				this.Update();
				if (initialFilter != null && filterEditor.getAnyChangesApplied())
				{
					controllerMethodInfo = controllerType.GetMethod("ApplyFilter");
					if (controllerMethodInfo != null)
					{
						controllerMethodInfo.Invoke(m_oController, new Object[]{initialFilter, new java.lang.Boolean(false)});
					}
				}
			}
			else
			{
				// Default status set in the editor is copied to the collection, which is then
				// saved before the row is added.
				if (newFilter.isDefault())
				{
					this.m_FilterCollection.MarkAsDefault(newFilter.getName());
				}
				m_FilterCollection.Serialize();

				ListViewItem item;
				item = this.m_FiltersListView.Items.Add(this.GetFilterNameToBeDisplayed(newFilter));

				// Sorting can move the new row, so Index is read only afterwards, when
				// EnsureVisible scrolls to where it ended up.
				this.m_FiltersListView.Sort();
				item.Tag = newFilter;
				item.Selected = true;
				this.m_FiltersListView.EnsureVisible(item.Index);
				
				controllerMethodInfo = controllerType.GetMethod("OnFilterModified");
				if (controllerMethodInfo != null)
				{
					controllerMethodInfo.Invoke(m_oController, null);
				}
			}
		}
		
		/// <summary>
		/// Deletion is refused for the default filter and for the filter the controller reports as
		/// applied; each refusal shows a warning. Otherwise the user must confirm, and the
		/// localized text gets the filter name in place of its {0} slot.
		/// </summary>
		private void m_DeleteBtn_Click(object sender, System.EventArgs e) 
		{
			Filter filter = null;
			if (m_FiltersListView.SelectedItems.Count > 0)
			{
				filter = (Filter)m_FiltersListView.SelectedItems[0].Tag;
			}

			if (filter == null)
			{
				return;
			}

			if (filter.isDefault())
			{
				String warningStr = this.getStringResource("DefaultFilterWarning");
				String title2 = this.getStringResource("Warning");
				MessageBox.Show(this, warningStr,
					title2,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			MethodInfo controllerMethodInfo;

			Type controllerType = m_oController.GetType();

			controllerMethodInfo = controllerType.GetMethod("IsFilterCurrentlyApplied");
			// The controller returns a java.lang.Boolean, which is unboxed through booleanValue; a
			// missing method counts as not applied.
			if (controllerMethodInfo != null
				&& ((java.lang.Boolean)controllerMethodInfo.Invoke(m_oController, new Object[]{filter})).booleanValue())
			{
				String warningStr = this.getStringResource("CurrentFilterWarning");
				String title2 = this.getStringResource("Warning");
				MessageBox.Show(this, warningStr,
					title2,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			}
			else
			{
				String confirmationStr = this.getStringResource("DeleteConfirmation");
				String fullConfirmStr = String.Format(confirmationStr, filter.getName());
				String title = this.getStringResource("ConfirmFilterDelete");
				DialogResult result = MessageBox.Show(this, fullConfirmStr,
					title,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				if (result.Equals(DialogResult.Yes))
				{
					m_FilterCollection.DeleteFilter(filter);
					m_FiltersListView.Items.Remove(m_FiltersListView.SelectedItems[0]);
					// Clears the description because the row that was shown no longer exists.
					m_FilterDescription.UpdateDescription(null);

					controllerMethodInfo = controllerType.GetMethod("OnFilterAvailabilityChanged");
					if (controllerMethodInfo != null)
					{
						controllerMethodInfo.Invoke(m_oController, null);
					}
				}
			}
		}

		/// <summary>
		/// Compares the pending check state with the filter's stored toolbar flag. Only a real
		/// change enables Save, so checking a filter already on the toolbar does nothing.
		/// </summary>
		private void Filters_ItemCheck(Object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			bool onToolbar = ((Filter)m_FiltersListView.Items[e.Index].Tag).isOnToolbar();
			if ((onToolbar && !e.NewValue.Equals(CheckState.Checked)) 
				|| (!onToolbar && !e.NewValue.Equals(CheckState.Unchecked)))
			{
				this.m_SaveBtn.Enabled = true;
			}
		}

		/// <summary>
		/// Copies every row's checkbox into its filter's toolbar flag, saves the collection and
		/// notifies the controller. Save is disabled again until Filters_ItemCheck sees another
		/// change.
		/// </summary>
		private void m_SaveBtn_Click(object sender, System.EventArgs e) 
		{
			// save the toolbar selections
			for (int index = 0; index < m_FiltersListView.Items.Count; index++)
			{
				ListViewItem item = m_FiltersListView.Items[index];
				Filter filter = (Filter)item.Tag;

				filter.setOnToolbar(item.Checked);
			}
			m_FilterCollection.Serialize();

			MethodInfo controllerMethodInfo;
			Type controllerType = m_oController.GetType();
			controllerMethodInfo = controllerType.GetMethod("OnFilterAvailabilityChanged");
			if (controllerMethodInfo != null)
			{
				controllerMethodInfo.Invoke(m_oController, null);
			}
			
			m_SaveBtn.Enabled = false;
		}

		private void m_EditBtn_Click(object sender, System.EventArgs e) 
		{
			if (m_FiltersListView.SelectedItems.Count == 0)
			{
				return;
			}

			// to make things easier: remembering the current default filter, 
			// in case we need to use intermediate default filter for edit dialog
			Filter initialDefault = m_FilterCollection.GetDefault();

			ListViewItem listItem = this.m_FiltersListView.SelectedItems[0];
			Filter filter = (Filter)listItem.Tag;

			MethodInfo controllerMethodInfo;
			Type controllerType = m_oController.GetType();

			FilterEditorForm filterEditor = new FilterEditorForm(m_oController, filter, false);
			if (filterEditor.ShowDialog(this).Equals(DialogResult.Cancel))
			{
				// On Cancel, a default flag newly set in the editor is cleared, and Reset drops
				// the other edits.
				if (filter.isDefault() && filter != initialDefault)
				{
					// restore the default setting
					filter.setDefault(false);
				}
				// discard any changes from the edit dialog
				filter.Reset();
				// Re-applying is needed only when the edited filter is the one in use and the
				// editor had applied changes while it was open.
				if (filter == m_FilterCollection.SelectedFilter() && filterEditor.getAnyChangesApplied())
				{
					// need to re-apply the filter, to undo the changes
					this.Update();
					controllerMethodInfo = controllerType.GetMethod("ApplyFilter");
					if (controllerMethodInfo != null)
					{
						controllerMethodInfo.Invoke(m_oController, new Object[]{filter, new java.lang.Boolean(false)});
					}
				}
			}
			else
			{
				if (filter.isDefault() && filter != initialDefault)
				{
					// MarkAsDefault moves default status in the collection; the old default's row
					// text is rebuilt so its " (*)" marker goes away.
					m_FilterCollection.MarkAsDefault(filter.getName());
					// need to update the previous default filter
					for (int index = 0; index < this.m_FiltersListView.Items.Count; index++)
					{
						ListViewItem item = this.m_FiltersListView.Items[index];
						if ((Filter)item.Tag == initialDefault)
						{
							item.Text = this.GetFilterNameToBeDisplayed(initialDefault);
						}
					}
				}
				m_FilterCollection.Serialize();
				listItem.Text = this.GetFilterNameToBeDisplayed(filter);
				this.m_FiltersListView.Sort();
				// update the filter description
				m_FilterDescription.UpdateDescription(filter);
			
				controllerMethodInfo = controllerType.GetMethod("OnFilterModified");
				if (controllerMethodInfo != null)
				{
					controllerMethodInfo.Invoke(m_oController, null);
				}
				this.Update();
				// Skips a second apply when the editor reports that the current version is already
				// applied.
				if (!filterEditor.getUpToDateFilterIsApplied())
				{
					controllerMethodInfo = controllerType.GetMethod("ApplyFilter");
					if (controllerMethodInfo != null)
					{
						controllerMethodInfo.Invoke(m_oController, new Object[]{filter, new java.lang.Boolean(false)});
					}
				}
			}
		}

		/// <summary>
		///  just get the name for display, we have to deal with default names here
		/// </summary>
		private String GetFilterNameToBeDisplayed(Filter filter)
		{
			// Default filters get a " (*)" suffix, so "Recent" shows as "Recent (*)". A null
			// filter gives an empty string.
			if (filter == null)
			{
				return String.Empty;
			}
			String displayedStr = filter.getName();
			if (filter.isDefault()) 
			{
				displayedStr = displayedStr + " (*)";
			}
			return displayedStr;
		}

		private bool ValidateProposedFilterName(String strNewFilterName) 
		{
			// Rejects null or blank names. Other names are trimmed and compared without case
			// against each filter's ToString text, so " abc" clashes with a filter whose ToString
			// is "ABC".
			if (strNewFilterName == null || strNewFilterName.Trim().Length == 0)
			{
				return false;
			}

			// check if duplicate with existing names (case insensitive)
			bool bNameError = false;
			IEnumerator iterator = m_FilterCollection.GetEnumerator();
			while (iterator.MoveNext())
			{
				Filter f = (Filter)iterator.Current;
				if (f.ToString().ToUpper().Equals(strNewFilterName.Trim().ToUpper()))
				{
					bNameError = true;
					break;
				}
			}
			if (bNameError)
			{
				return false;
			}
            
			return true;

		}

		private void ManageFiltersForm_Load(object sender, System.EventArgs e)
		{
			if (this.m_FiltersListView.SelectedItems.Count > 0)
			{
				this.m_FiltersListView.EnsureVisible(this.m_FiltersListView.SelectedItems[0].Index);
			}
		}

		/// <summary>
		/// Does the same saving and notifying as the Save button, then disposes the form, which
		/// also fires OnFilterFormClosed.
		/// </summary>
		private void m_OK_Click(object sender, System.EventArgs e) 
		{
			// save the toolbar selections
			for (int index = 0; index < m_FiltersListView.Items.Count; index++)
			{
				ListViewItem item = m_FiltersListView.Items[index];
				Filter filter = (Filter)item.Tag;

				filter.setOnToolbar(item.Checked);
			}
			m_FilterCollection.Serialize();

			MethodInfo controllerMethodInfo;
			Type controllerType = m_oController.GetType();
			controllerMethodInfo = controllerType.GetMethod("OnFilterAvailabilityChanged");
			if (controllerMethodInfo != null)
			{
				controllerMethodInfo.Invoke(m_oController, null);
			}
			
			this.Dispose(true);
			return;
		}
	}
}
