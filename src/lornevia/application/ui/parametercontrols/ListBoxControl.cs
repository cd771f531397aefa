/*
 * Keeps a selected position in a string list stored in the control's data set, and copies the
 * selected string into whichever attribute the control is bound to. Picking an index writes that
 * item to the bound attribute. A change to the binding or to the bound value is matched back
 * against the list to move the selection. The index is held here, while the list and the bound
 * value are read fresh from the data set on each call.
 */
using System;

namespace lornevia.application.ui.parametercontrols
{
	
	public class ListBoxControl:ParameterControl
	{
		private int selectedIndex;
		
		private static readonly int[] supportTags;
		
		public ListBoxControl():base(supportTags)
		{
			// -1 means nothing is selected yet, so a first selection of index 0 still counts as a
			// change and gets written.
			selectedIndex = - 1;
		}
		
		public virtual System.String[] getList()
		{
			return (System.String[])modelSentry.getDataSet().get(Model.listItems).toArray();
		}
		
		public virtual System.String getListItem(int index)
		{
			System.String[] list = getList();
			
			// An out-of-range index throws before setSelectedIndex changes any state, so a bad
			// index leaves the selection as it was.
			if (index < 0 || index >= list.Length)
			{
				throw new java.lang.IllegalArgumentException();
			}
			
			return list[index];
		}
		
		public virtual void  setSelectedIndex(int index)
		{
			// Repeating the current index writes nothing, so a view that re-applies the selection
			// does not send a change back into the model.
			if (index != this.selectedIndex)
			{
				System.String item = getListItem(index);
				this.selectedIndex = index;
				setActiveTagValue(item);
			}
		}
		
		public override void  updateActiveTag()
		{
			System.String[] list = getList();
			
			System.String currentValue = getActiveTagValue();
			
			for (int i = 0; i < list.Length; i++)
			{
				// This match is exact and case-sensitive; if no item matches, the selection stays
				// where it was.
				if (list[i].Equals(currentValue))
				{
					setSelectedIndex(i);
					break;
				}
			}
		}
		
		private void  setActiveTagValue(System.String newValue)
		{
			// With no bound attribute (tag 0), the selection changes only in this object.
			if (activeTag == 0)
			{
				return ;
			}

			modelSentry.getDataSet().setAt(activeTag, 0, newValue);
		}
		
		private System.String getActiveTagValue()
		{
			System.String value;
			
			if (activeTag == 0)
			{
				value = "";
			}
			else
			{
				value = modelSentry.getDataSet().getStringAt(activeTag, 0, "");
			}
			
			return value;
		}
		
		public virtual int getSelectedIndex()
		{
			return selectedIndex;
		}
		
		public override void  updateTag(int tag)
		{
			if (tag == ParameterControl.Model.activeTag)
			{
				updateActiveTag();
			}
			else if (tag == activeTag)
			{
				System.String[] list = getList();
				
				System.String currentValue = getActiveTagValue();
				
				for (int i = 0; i < list.Length; i++)
				{
					// Unlike updateActiveTag, this match ignores case, so a stored "Red" still
					// selects the list item "red".
					if (list[i].Equals(currentValue, System.StringComparison.OrdinalIgnoreCase))
					{
						setSelectedIndex(i);
						break;
					}
				}
			}
		}
		
		public override lornevia.data.model.DataSet getModelTemplate()
		{
			return Model.template;
		}
		
		
		public sealed class Model
		{
			public static readonly int listItems;
			
			public static readonly lornevia.data.model.DataSet template;
		}
		
		
		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance;
			
			public static System.String prefix()
			{
				return "listboxcontrol";
			}
			
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(Infoset));
			}
			
			public static void  init()
			{
				
			}
		}
	}
}
