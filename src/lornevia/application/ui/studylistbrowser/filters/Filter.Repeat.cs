using System;
namespace lornevia.application.ui.studylistbrowser.filters
{
	
	using Logger = lornevia.application.core.interfaces.Logger;
	using Log = lornevia.application.core.utilities.Log;
	
	using CustomFilterDataDescriptor = lornevia.supply.filters.CustomFilterDataDescriptor;
	using DataSourceQueryWithPriorsAsSubSelect = lornevia.supply.ehr.DataSourceQueryWithPriorsAsSubSelect;
	
	using XmlAttribute = System.Xml.XmlAttribute;
	using XmlDataDocument = System.Xml.XmlDataDocument;
	using XmlElement = System.Xml.XmlElement;
	using XmlNode = System.Xml.XmlNode;
	using XmlNodeList = System.Xml.XmlNodeList;
	
	/// <summary>
	/// One saved filter. Its state is kept as attributes and child elements of xFilter, a Filter
	/// element in Filter.xml.
	/// </summary>
	public class Filter
	{
		private string filterName;
		private string filterUIName;
		private XmlNode xFilter;
		private bool isDefaultFilter = false;
		private bool isNewFilter = false;
		private const string strDateTime = "yyyyMMdd";
		private string[] m_PredicateTypes;
		private bool m_ValidDateSelection = false;
		private Logger logger = Log.getLogger(typeof(Filter));
		private FilterDescrHelper filterConfig;
		
		public Filter(string strFilterName, FilterDescrHelper filterConfig)
		{
			this.filterConfig = filterConfig;
			Initialize(strFilterName);
		}
		
		public Filter(string strFilterName)
		{
			this.filterConfig = new FilterDescrHelper();
			Initialize(strFilterName);
		}
		
		/// <summary>
		/// Leaves xFilter, the name and the predicate table unset, so most members throw until they
		/// are initialised.
		/// </summary>
		public Filter()
		{
		}
		
		private void  Initialize(string sName)
		{
			filterName = sName;
			filterUIName = sName;
			
			// A predicate id is an index into this array: 0 StartWith, 1 Contain, 2 Equal.
			m_PredicateTypes = new string[] { "StartWith", "Contain", "Equal" };
		}
		
		public virtual void  setName(string sName)
		{
			this.filterName = sName;
		}
		
		public virtual string getName()
		{
			return filterName;
		}
		
		public virtual void  setUIName(string sName)
		{
			this.filterUIName = sName;
		}
		
		public virtual string getUIName()
		{
			return filterUIName;
		}
		
		public virtual void  setDefault(bool bDefault)
		{
			isDefaultFilter = bDefault;
		}
		
		public virtual bool isDefault()
		{
			return isDefaultFilter;
		}
		
		public virtual void  setIsNew(bool bValue)
		{
			isNewFilter = bValue;
		}
		
		public virtual bool IsNew()
		{
			return isNewFilter;
		}
		
		/// <summary>
		/// Selection is the presence of a SetToDefault attribute. Its value is never read, and
		/// setting it again adds no duplicate.
		/// </summary>
		public virtual void  setSelected(bool bValue)
		{
			if (xFilter != null)
			{
				if (bValue == true)
				{
					XmlNode attr = xFilter.Attributes.GetNamedItem("SetToDefault");
					if (attr == null)
					{
						// The attribute comes from the owner document of xFilter, as Append
						// requires.
						System.Xml.XmlDocument doc = xFilter.OwnerDocument;
						attr = doc.CreateAttribute("SetToDefault");
						attr.Value = "true";
						xFilter.Attributes.Append((XmlAttribute) attr);
					}
				}
				else
				{
					XmlNode attr = xFilter.Attributes.GetNamedItem("SetToDefault");
					if (attr != null)
						xFilter.Attributes.RemoveNamedItem("SetToDefault");
				}
			}
		}
		
		public virtual bool isSelected()
		{
			if (xFilter != null)
			{
				XmlNode attr = xFilter.Attributes.GetNamedItem("SetToDefault");
				if (attr != null)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Toolbar membership follows the same presence rule, using ShowOnToolbar.
		/// </summary>
		public virtual void  setOnToolbar(bool bOnToolbar)
		{
			if (xFilter != null)
			{
				if (bOnToolbar == true)
				{
					XmlNode attr = xFilter.Attributes.GetNamedItem("ShowOnToolbar");
					if (attr == null)
					{
						System.Xml.XmlDocument doc = xFilter.OwnerDocument;
						attr = doc.CreateAttribute("ShowOnToolbar");
						attr.Value = "true";
						xFilter.Attributes.Append((XmlAttribute) attr);
					}
				}
				else
				{
					XmlNode attr = xFilter.Attributes.GetNamedItem("ShowOnToolbar");
					if (attr != null)
						xFilter.Attributes.RemoveNamedItem("ShowOnToolbar");
				}
			}
		}
		
		public virtual bool isOnToolbar()
		{
			if (xFilter != null)
			{
				XmlNode attr = xFilter.Attributes.GetNamedItem("ShowOnToolbar");
				if (attr != null)
				{
					return true;
				}
			}
			return false;
		}
		
		public virtual void  setXmlNode(XmlNode xFilter)
		{
			this.xFilter = xFilter;
		}
		
		public virtual XmlNode getXmlNode()
		{
			return xFilter;
		}
		
		public virtual void  setPredicateValue(string ident, int enumPredicateId)
		{
			// This searches from the document root by name. If the filter is not yet in a
			// document, or the name is not found, the call does nothing.
			string xpath = "//Filter[@Name=\"" + filterName + "\"]";
			XmlNode xNode = xFilter.SelectSingleNode(xpath);
			if (xNode != null)
			{
				XmlNodeList xPattens = xNode.SelectNodes("Tag[@Ident=\"" + ident + "\"]/Hi7Part/Pattern");
				XmlNode xPatten = null;
				if (xPattens.Count == 0)
				{
					XmlElement elmTag = null;
					// This search runs relative to xFilter, not xNode. It finds the Tag only when
					// xFilter is the Filter element that was matched.
					XmlNodeList list = xFilter.SelectNodes("Tag[@Ident=\"" + ident + "\"]");
					if (list.Count == 0)
					{
						System.Xml.XmlDocument doc = xFilter.OwnerDocument;
						elmTag = doc.CreateElement("Tag");
						elmTag.SetAttribute("Ident", ident);
						// This appends a node created by the owner document of xFilter, so both
						// nodes share an owner.
						xFilter.AppendChild(elmTag);
					}
					else
					{
						elmTag = (XmlElement) list.Item(0);
					}
					XmlElement elm1 = elmTag.OwnerDocument.CreateElement("Hi7Part");
					xPatten = elmTag.OwnerDocument.CreateElement("Pattern");
					// An enumPredicateId outside 0..2 throws IndexOutOfRangeException.
					xPatten.InnerText = m_PredicateTypes[enumPredicateId];
					elm1.AppendChild(xPatten);
					elmTag.AppendChild(elm1);
				}
				else
				{
					xPatten = xPattens.Item(0);
					xPatten.InnerText = m_PredicateTypes[enumPredicateId];
				}
			}
		}
		
		/// <summary>
		/// Returns 0, meaning StartWith, when the filter, tag or pattern is missing or holds
		/// unknown text.
		/// </summary>
		public virtual int getPredicateValue(string ident)
		{
			string xpath = "//Filter[@Name=\"" + filterName + "\"]";
			XmlNode xNode = xFilter.SelectSingleNode(xpath);
			if (xNode != null)
			{
				xpath = "Tag[@Ident=\"" + ident + "\"]/Hi7Part/Pattern";
				XmlNode xPatten = xNode.SelectSingleNode(xpath);
                    if ((xPatten != null))
                    {
				        for (int i = 0; i < m_PredicateTypes.Length; i++)
				        {
					        if ((m_PredicateTypes[i].CompareTo(xPatten.InnerText) == 0))
					        {
						        return i;
					        }
				        }
                    }
			}
			return 0;
		}
		
		public virtual void  SetValue(string ident, string value)
		{
			string xpath = "//Filter[@Name=\"" + filterName + "\"]";
			XmlNode xNode = xFilter.SelectSingleNode(xpath);
			if (xNode != null)
			{
				xpath = "Tag[@Ident=\"" + ident + "\"]/Hi7Part/Value";
				XmlNodeList xValues = xNode.SelectNodes(xpath);
				XmlNode xValue;
				// On first set a null value is written as is. Only the update path turns null into
				// "".
				if (xValues.Count == 0)
				{
					XmlNodeList tags = xFilter.SelectNodes("Tag[@Ident=\"" + ident + "\"]");
					XmlElement elmTag;
					if (tags.Count == 0)
					{
						System.Xml.XmlDocument doc = xFilter.OwnerDocument;
						elmTag = (XmlElement) doc.CreateElement("Tag");
						elmTag.SetAttribute("Ident", ident);
						xFilter.AppendChild(elmTag);
					}
					else
					{
						elmTag = (XmlElement) tags.Item(0);
					}
					XmlElement elm1 = elmTag.OwnerDocument.CreateElement("Hi7Part");
					xValue = elmTag.OwnerDocument.CreateElement("Value");
					xValue.InnerText = value;
					elm1.AppendChild(xValue);
					elmTag.AppendChild(elm1);
				}
				else
				{
					if (value == null)
					{
						value = "";
					}
					xValue = xValues.Item(0);
					xValue.InnerText = value;
				}
			}
		}
		
		public virtual string GetValue(string ident)
		{
			string xpath = "//Filter[@Name=\"" + filterName + "\"]";
			XmlNode xNode = xFilter.SelectSingleNode(xpath);
			if (xNode != null)
			{
				xpath = "Tag[@Ident=\"" + ident + "\"]/Hi7Part/Value";
				XmlNode xValue = xNode.SelectSingleNode(xpath);
                if ((xValue != null))
                {
				    return xValue.InnerText;
                }
			}
			// A missing value reads back as "", so "unset" and "empty" look the same.
			return "";
		}
		
		/// <summary>
		/// Only new filters are appended. Edits to loaded filters already live in the shared
		/// document, and clearing the flag prevents a second append.
		/// </summary>
		public virtual void  Serialize(XmlNode xFilters)
		{
			if (isNewFilter == true)
			{
				xFilters.AppendChild(xFilter);
				isNewFilter = false;
			}
		}
		
		public virtual bool IsValidDateSelection()
		{
			return m_ValidDateSelection;
		}
		
		public virtual void  Reset()
		{
		}
		
		public virtual string GetXmlString(string strGroup, bool bAddGroup)
		{
			string empty = string.Empty;
			// The query is built from xFilter and the tags loaded in filterConfig, with
			// QueryMode.UNKNOWN.
			CustomFilterDataDescriptor dataDescriptor = new CustomFilterDataDescriptor(xFilter, 
													filterConfig.getTags(), 
													strGroup, 
													bAddGroup, 
													DataSourceQueryWithPriorsAsSubSelect.QueryMode.UNKNOWN);
			empty = dataDescriptor.getXmlQuery();
			return empty;
		}
	}
}
