/*
 * Sets up the shared multi-value filter pane for the modality field: the constructor puts
 * localized text on the pane's title and options, the accessors return the field name and
 * identifier, and getComparer supplies the ordering for the values. UpdateList reports false.
 */
using System;
using System.Collections;

namespace lornevia.application.ui.studylistbrowser.filters
{
	public class ModalityPane : GenericMultiValuesPane 
	{
		private String m_strFieldName;
		//////////////////////////////////////
		// constructors
		//////////////////////////////////////
		public ModalityPane(Object controller, Filter filter) : base(controller, filter) 
		{
			m_strFieldName = getStringResource("ModalityPane");
			m_GroupBox.Text = getStringResource("SelectModalityFilter");
			m_Any.Text = getStringResource("AnyModality");
			m_JustThese.Text = getStringResource("SpecificModality");
			
			this.Name = "ModalityPane";
		}
		
		#region Comparer
		/// <summary>
		/// Orders values by their ToString text using culture-sensitive, case-sensitive
		/// String.Compare; a null argument throws.
		/// </summary>
		private class ModalityComparer : IComparer
		{
			String SC;
			String SC_OTHER;

			internal ModalityComparer(ModalityPane outerinst) : base() 
			{
				SC = "SC";
				SC_OTHER = "SC-Other";
			}

			public virtual int Compare(System.Object obj1, System.Object obj2)
			{
				return String.Compare(obj1.ToString(), obj2.ToString());
			}

		}

		public override IComparer getComparer()
		{
            // A new comparer is built on every call; it holds no state that Compare reads.
            ModalityComparer comparer = new ModalityComparer(this);
			return comparer;
		}
		
		#endregion Comparer

		public override String getFieldName()
		{
			return m_strFieldName;
		}

		public override String getFieldIdent()
		{
			return "T00080060";
		}

		public override bool UpdateList()
		{
			return false;
		}
	}
}
