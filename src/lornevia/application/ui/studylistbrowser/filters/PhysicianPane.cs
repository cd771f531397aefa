/*
 * Sets up the shared multi-value filter pane for the physician field: the constructor puts
 * localized text on the pane's title and options, and the accessors return the field name and
 * identifier. Add_Click opens a modal name-entry dialog owned by this pane.
 */
using System;

namespace lornevia.application.ui.studylistbrowser.filters
{
	public class PhysicianPane : GenericMultiValuesPane 
	{
		private String m_strFieldName;
		//////////////////////////////////////
		// constructors
		//////////////////////////////////////
		public PhysicianPane(Object controller, Filter filter) : base(controller, filter) 
		{
			m_strFieldName = getStringResource("PhysicianPane");
			m_GroupBox.Text = getStringResource("SelectPhysicianFilter");
			m_Any.Text = getStringResource("AnyPhysician");
			m_JustThese.Text = getStringResource("SpecificPhysician");
			
			this.Name = "PhysicianPane";
		}
		
		#region Accessor methods
		public override String getFieldName()
		{
			return m_strFieldName;
		}

		public override String getFieldIdent() 
		{
			return "T00080090";
		}
		#endregion Accessor methods

		#region Methods
		/// <summary>
		/// The dialog's title is "Add " plus the localized field name. Any exception is caught and
		/// ignored, so a failure leaves the pane as it was.
		/// </summary>
		public virtual void Add_Click(System.Object sender, System.EventArgs e)
		{
			try
			{
				String attributeTitle = "Add " + getFieldName();
                AddNameForm input = new AddNameForm(this, attributeTitle);
				input.ShowDialog(this);
				input.Dispose();
			}
			catch (System.Exception)
			{
			}
		}

		#endregion Methods
	}
}
