/*
 * Loads Filter.xml into one document and wraps each Filter element found there in a Filter object,
 * kept in a list sorted by name. The list stays null until LoadFilters runs, so every other method
 * depends on that call first. Default and selection state are kept across the list by clearing
 * every other entry, and Serialize writes all changed filters back under /Filters and saves the
 * file. When the list would otherwise be empty, a filter named "All" is added.
 */
using System;
namespace lornevia.application.ui.studylistbrowser.filters
{
	using Log = lornevia.application.core.utilities.Log;
	
	using XmlDocument = System.Xml.XmlDocument;
	using XmlElement = System.Xml.XmlElement;
	using XmlNode = System.Xml.XmlNode;
	using XmlNodeList = System.Xml.XmlNodeList;
	
	public class FilterCollection : System.Collections.IEnumerable
	{
		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return m_Filters.GetEnumerator();
		}
		
		private System.Collections.ArrayList m_Filters = null;
		private XmlDocument filterXmlDoc;
		
		public FilterCollection()
		{
			m_Filters = null;
			
			// With XmlResolver set to null, loading does not fetch external DTDs or entities.
			filterXmlDoc = new XmlDocument();
			filterXmlDoc.XmlResolver = null;
			string filterFile = ConfigUtil.GetFile("Filter.xml");
			
			// When Filter.xml does not exist the document stays empty. Serialize then adds the
			// /Filters root.
			if ((new java.io.File(filterFile).exists()))
			{
				filterXmlDoc.Load(filterFile);
			}
		}
		
		public virtual int getCount()
		{
			return m_Filters.Count;
		}
		
		/// <summary>
		/// All loaded filters share one FilterDescrHelper. Calling setDefault here marks each
		/// default filter unsaved, so the next Serialize rewrites it.
		/// </summary>
		public virtual void  LoadFilters()
		{
			FilterDescrHelper filterConfig = new FilterDescrHelper();
			XmlNodeList filters = filterXmlDoc.SelectNodes("//Filter");
			m_Filters = new System.Collections.ArrayList(filters.Count);
			for (int i = 0; i < filters.Count; i++)
			{
				XmlNode xFilter = filters.Item(i);
				string strFilterName = StudyListXmlUtil.getItem(xFilter, "Name");
				Filter filter = new Filter(strFilterName, filterConfig);
				filter.setXmlNode(xFilter);
				if (xFilter.Attributes.GetNamedItem("Default") != null)
				{
					filter.setDefault(true);
				}
				m_Filters.Add(filter);
			}
			if (m_Filters.Count == 0)
			{
				AddNewFilter("All", null);
			}
			System.Collections.IComparer comp = new FilterComparer(this);
			m_Filters.Sort(comp);
		}
		
		public virtual System.Collections.ArrayList FiltersOnToolbar()
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			for (int i = 0; i < m_Filters.Count; i++)
			{
				Filter filter = (Filter) m_Filters[i];
				if (filter.isOnToolbar() == true)
				{
					list.Add(filter);
				}
			}
			return list;
		}
		
		/// <summary>
		/// The name match ignores case; every filter that matches becomes default, and all the
		/// others are cleared.
		/// </summary>
		public virtual void  MarkAsDefault(string strFilterName)
		{
			for (int i = 0; i < m_Filters.Count; i++)
			{
				Filter filter = (Filter) m_Filters[i];
				if (filter.getName().Equals(strFilterName, StringComparison.OrdinalIgnoreCase))
				{
					filter.setDefault(true);
				}
				else
				{
					filter.setDefault(false);
				}
			}
		}
		
		/// <summary>
		/// Compares against getUIName, so the caller must pass the display form, with "&amp;&amp;"
		/// and " (*)" included.
		/// </summary>
		public virtual void  MarkAsSelected(string strFilterUIName)
		{
			for (int i = 0; i < m_Filters.Count; i++)
			{
				Filter filter = (Filter) m_Filters[i];
				if (filter.getUIName().Equals(strFilterUIName, StringComparison.OrdinalIgnoreCase))
				{
					filter.setSelected(true);
				}
				else
				{
					filter.setSelected(false);
				}
			}
		}
		
		public virtual void  MarkAsSelected(Filter selFilter)
		{
			for (int i = 0; i < m_Filters.Count; i++)
			{
				Filter filter = (Filter) m_Filters[i];
				
				// Compares by reference, not by name.
				if (filter == selFilter)
				{
					filter.setSelected(true);
				}
				else
				{
					filter.setSelected(false);
				}
			}
		}
		
		/// <summary>
		/// When no filter is marked, the first filter in sorted order is made the default and
		/// returned.
		/// </summary>
		public virtual Filter GetDefault()
		{
			for (int i = 0; i < m_Filters.Count; i++)
			{
				Filter filter = (Filter) m_Filters[i];
				if (filter.isDefault() == true)
				{
					return filter;
				}
			}
			((Filter) m_Filters[0]).setDefault(true);
			return (Filter) m_Filters[0];
		}
		
		public virtual Filter SelectedFilter()
		{
			for (int i = 0; i < m_Filters.Count; i++)
			{
				Filter filter = (Filter) m_Filters[i];
				if (filter.isSelected() == true)
				{
					return filter;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Creates the /Filters root if the document has none, then lets each filter write itself.
		/// The file is saved even when nothing changed.
		/// </summary>
		public virtual void  Serialize()
		{
			XmlNode xRoot = filterXmlDoc.SelectSingleNode("/Filters");
			if (xRoot == null)
			{
				xRoot = filterXmlDoc.AppendChild(filterXmlDoc.CreateElement("Filters"));
			}
			for (int i = 0; i < m_Filters.Count; i++)
			{
				Filter filter = (Filter) m_Filters[i];
				
				filter.Serialize(xRoot);
			}
			
			filterXmlDoc.Save(ConfigUtil.GetFile("Filter.xml"));
		}
		
		public virtual void  Reset()
		{
			for (int i = 0; i < m_Filters.Count; i++)
			{
				Filter filter = (Filter) m_Filters[i];
				filter.Reset();
			}
		}
		
		/// <summary>
		/// A clone gets the new name on its Name attribute. Otherwise the new element has only a
		/// Name and an empty Priors child. The element belongs to this document but is not attached
		/// under /Filters until Serialize.
		/// </summary>
		public virtual Filter AddNewFilter(string strFilterName, Filter filterClone)
		{
			FilterDescrHelper descrHelper = new FilterDescrHelper();
			Filter filter = new Filter(strFilterName, descrHelper);
			XmlNode xFilter = null;
			if (filterClone != null)
			{
				xFilter = filterClone.getXmlNode().CloneNode(true);
				xFilter.Attributes.GetNamedItem("Name").Value = strFilterName;
			}
			else
			{
				XmlElement elem = filterXmlDoc.CreateElement("Filter");
				
				elem.SetAttribute("Name", strFilterName);
				
				XmlElement priors = filterXmlDoc.CreateElement("Priors");
				elem.AppendChild(priors);
				
				xFilter = elem;
			}
			
			if (xFilter != null)
			{
				filter.setXmlNode(xFilter);
			}
			
			filter.setIsNew(true);
			m_Filters.Add(filter);
			System.Collections.IComparer comp = new FilterComparer(this);
			m_Filters.Sort(comp);
			return filter;
		}
		
		public virtual Filter DeleteFilter(Filter filter)
		{
			// Only a filter already saved has an element in the document, so only then is it
			// removed and the file saved at once.
			if (filter.IsNew() == false)
			{
				XmlNode xFilters = filterXmlDoc.SelectSingleNode("//Filters");
				xFilters.RemoveChild(filter.getXmlNode());
				filterXmlDoc.Save(ConfigUtil.GetFile("Filter.xml"));
			}
			m_Filters.Remove(filter);
			// When the last filter has just been deleted, a new "All" filter takes its place.
			if (m_Filters.Count == 0)
			{
				AddNewFilter("All", null);
			}
			// Returns the first filter in sorted order, which is the replacement "All" filter if
			// the list had become empty.
			return (Filter) m_Filters[0];
		}
		
		public virtual int GetPosition(Filter filter)
		{
			int position = - 1;
			for (int i = 0; i < m_Filters.Count && position < 0; i++)
			{
				if (m_Filters[i] == (object) filter)
				{
					position = i;
				}
			}
			return position;
		}
		
		public virtual bool Contains(Filter filter)
		{
			return filter != null && m_Filters.Contains(filter);
		}
		
		/// <summary>
		/// Matches on ToString, which is the filter name, ignoring case. Returns the first match or
		/// null.
		/// </summary>
		public virtual Filter GetFilter(string strFilterName)
		{
			bool bFound = false;
			Filter filter = null;
			for (int i = 0; i < m_Filters.Count && bFound == false; i++)
			{
				if (m_Filters[i].ToString().Equals(strFilterName, StringComparison.OrdinalIgnoreCase))
				{
					filter = (Filter) m_Filters[i];
					bFound = true;
				}
			}
			return filter;
		}
		
		/// <summary>
		/// Returns null when no filter has that name, while the Filter overload returns an empty
		/// string for a null filter.
		/// </summary>
		public virtual string GetXmlStringForFilter(string strFilterName, string strGroup, bool bAddGroup)
		{
			string xmlString = null;
			bool bFound = false;
			Filter filter = null;
			for (int i = 0; i < m_Filters.Count && bFound == false; i++)
			{
				if (m_Filters[i].ToString().Equals(strFilterName, StringComparison.OrdinalIgnoreCase))
				{
					filter = (Filter) m_Filters[i];
					bFound = true;
				}
			}
			
			if (filter != null)
				xmlString = filter.GetXmlString(strGroup, bAddGroup);
			
			return xmlString;
		}
		
		public virtual string GetXmlStringForFilter(Filter filter, string strGroup, bool bAddGroup)
		{
			string xmlString;
			if (filter == null)
				xmlString = string.Empty;
			else
				xmlString = filter.GetXmlString(strGroup, bAddGroup);
			
			return xmlString;
		}
		
		public class FilterComparer : System.Collections.IComparer
		{
			private FilterCollection collection;
			
			public virtual int Compare(object obj1, object obj2)
			{
				Filter filter1 = (Filter) obj1;
				Filter filter2 = (Filter) obj2;
				
				// Sorts by String.CompareTo, a culture-sensitive comparison that respects case.
				return filter1.getName().CompareTo(filter2.getName());
			}
			
			public FilterComparer(FilterCollection collection)
			{
				this.collection = collection;
			}
		}
	}
}
