/*
 * Shows a ListBoxControl as a labelled drop-down list. Model changes refill the items and set the
 * label and name, and a change of the bound tag moves the drop-down to the core's selected index.
 * A user's pick is passed back to the core as an index.
 */
using System;

namespace lornevia.application.ui.parametercontrols
{
	
	public class ListBoxControlCLR:ParameterControlCLR
	{
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.ComboBox comboBox;
		private readonly ListBoxControl control = new ListBoxControl();
		/// <summary>
		/// This is a separate field from the base class's private field of the same name; the
		/// constructor leaves it null, so Dispose skips it unless something else assigns it.
		/// </summary>
		public System.ComponentModel.Container components;
		
		public ListBoxControlCLR()
		{
			components = null;
		}
		
		public override ParameterControl core()
		{
			return control;
		}
		
		protected override void  Dispose(bool disposing)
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
		
		public override void  InitializeComponent()
		{
			base.InitializeComponent();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListBoxControlCLR));
			this.label = new System.Windows.Forms.Label();
			this.comboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			// 
			// comboBox
			// 
			resources.ApplyResources(this.comboBox, "comboBox");
			this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox.Name = "comboBox";
			// 
			// ListBoxControlCLR
			// 
			this.Controls.Add(this.comboBox);
			this.Controls.Add(this.label);
			this.Name = "ListBoxControlCLR";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		
		public override void  Init()
		{
			// The handler is attached here because Init runs only after InitializeComponent has
			// created comboBox.
			this.comboBox.SelectedIndexChanged += new System.EventHandler(this.selectedIndexChangedEventHandler);
		}
		
		private void  selectedIndexChangedEventHandler(System.Object sender, System.EventArgs e)
		{
			// The pick is turned back into its index; when updateValue has set that same index,
			// setSelectedIndex sees no change and writes nothing.
			control.setSelectedIndex(this.comboBox.FindStringExact((System.String) this.comboBox.SelectedItem));
		}
		
		public override void  updateTag(lornevia.data.model.DataSet model, int tag)
		{
			base.updateTag(model, tag);
			// Name changes that arrive through the base listener set Name there and never get
			// here, so this branch serves direct calls.
			if (tag == ParameterControl.NameTag)
			{
				this.Name = model.getStringAt(ParameterControl.NameTag, 0, "");
			}
			else if (tag == ParameterControl.LabelTag)
			{
				this.label.Text = model.getStringAt(ParameterControl.LabelTag, 0, "");
			}
			else if (tag == ListBoxControl.Model.listItems)
			{
				// Items are replaced, so each change of the list attribute shows only the
				// current list.
				this.comboBox.Items.Clear();
				this.comboBox.Items.AddRange((System.Object[]) model.get(ListBoxControl.Model.listItems).toArray());
			}
		}
		
		public virtual System.String[] getList()
		{
			return control.getList();
		}
		
		public virtual System.String getListItem(int index)
		{
			return control.getListItem(index);
		}
		
		public virtual void  setSelectedIndex(int index)
		{
			control.setSelectedIndex(index);
		}
		
		public virtual int getSelectedIndex()
		{
			return control.getSelectedIndex();
		}
		
		public override void  updateValue()
		{
			// Setting SelectedIndex raises SelectedIndexChanged, which reaches the core with the
			// index it already holds.
			this.comboBox.SelectedIndex = getSelectedIndex();
		}
	}
}
