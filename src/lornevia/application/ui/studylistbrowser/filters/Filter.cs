/*
 * Holds one saved study-list filter as XML in two copies: the node stored in the filters document,
 * and a deep working clone that every edit changes. The edit methods (UpdateField, setName,
 * setDefault, setIsNew, setOnToolbar) clear the serialized flag when they change state. Serialize
 * then writes the working copy back under the given root, and Reset throws the working copy away.
 * The tag definitions from FilterDescrHelper drive both the readable description rebuilt by
 * UpdateDescription and the query XML built by GetXmlString. setXmlNode must run before any method
 * that reads the working node.
 */
using System;
using System.Xml;
using System.Collections;

using lornevia;
using lornevia.core;
using lornevia.util;
using lornevia.application.core;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;


namespace lornevia.application.ui.studylistbrowser.filters
{

	public class Filter
	{
		/// <summary>
		/// Culture used when OnToolbar values are compared with "Y" ignoring case.
		/// </summary>
		private static System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;

		// LorneVia resource management
		private static  LocaleResourceManager[] lrm = {null};
		/// <summary>
		/// Together with fileBase, names the resource set that getStringResource reads localized
		/// words from, such as "Or", "And", "From" and "To".
		/// </summary>
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(Filter));
		private static String fileBase = "lornevia.application.ui.studylistbrowser.filters.FiltersResource";

		private static String getStringResource(String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		} //-------------------------------------------------------------------------


		/// <summary>
		/// Binds the LocaleResourceManager through ContextBroker on first use and caches it in the
		/// one-element array. The array is also the lock object, so callers that race on the first
		/// call bind it only once.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			/* synchronized */
			lock (lrm)
			{
				if (lrm[0] == null)
				{
					lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
				}
			}
			return lrm[0];
		} //-------------------------------------------------------------------------


		/// <summary>
		/// Localized joiners padded with a space on each side, built once in the constructor.
		/// UpdateDescription puts OR_SEPARATOR between a tag's values and AND_SEPARATOR between
		/// sub-tag parts.
		/// </summary>
		private String OR_SEPARATOR;

		private String AND_SEPARATOR;

		private String m_strName;
		private String m_strDescription;

		/// <summary>
		/// Node as last loaded or written to the filters document; getXmlNode returns it, and
		/// Serialize swaps it for a fresh clone of the working node.
		/// </summary>
		private XmlNode m_SerializableNode;
		/// <summary>
		/// Deep clone of the serializable node that all reads and edits use, so changes stay out of
		/// the document until Serialize.
		/// </summary>
		private XmlNode m_WorkingNode;

		/// <summary>
		/// True while the working copy matches what was last written; Serialize does nothing while
		/// it is set.
		/// </summary>
		private bool m_bSerialized;

		private FilterDescrHelper m_DescrHelper;

		//Work variables
		private bool m_bInit;
		private bool m_bNameChanged;
		private bool m_bDefault;
		private bool m_bIsNew;
		/// <summary>
		/// Starts true and is recomputed by each UpdateDescription call, which isComplete reports
		/// inverted.
		/// </summary>
		private bool m_bIncomplete;

		private bool m_bSelected;

		private lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Builds the separators first, because they need the resource manager. The XML nodes stay
		/// null until setXmlNode, so node-reading methods must not be called before it.
		/// </summary>
		public Filter(String strFilterName, FilterDescrHelper descHelper)
		{
			OR_SEPARATOR = new System.Text.StringBuilder().Append(" ").Append(getStringResource("Or")).Append(" ").ToString();
			AND_SEPARATOR = new System.Text.StringBuilder().Append(" ").Append(getStringResource("And")).Append(" ").ToString();
			m_strName = null;
			m_strDescription = null;

			m_SerializableNode = null;
			m_WorkingNode = null;

			m_bSerialized = true;

			m_DescrHelper = null;

			m_bInit = false;
			m_bNameChanged = false;
			m_bDefault = false;
			m_bIsNew = false;
			m_bIncomplete = true;

			m_bSelected = false;

			logger = Log.getLogger(this);

			m_strName = strFilterName;
			m_DescrHelper = descHelper;
		}

		public virtual String getName()
		{
			return m_strName;
		}

		/// <summary>
		/// String inequality compares by value, so assigning an equal name leaves the filter marked
		/// serialized. A real change sets m_bNameChanged, which makes Serialize write the Name
		/// attribute.
		/// </summary>
		public virtual void setName(String name)
		{
			if (m_strName != name)
			{
				m_bNameChanged = true;
				m_bSerialized = false;
				m_strName = name;
			}
		}

		public virtual String getUIName()
		{
			// Doubles every '&' so a label that treats '&' as a mnemonic prefix shows it
			// literally, then adds " (*)" for the default filter. For example, "A&B" as default
			// becomes "A&&B (*)".
			String name = m_strName.Replace("&", "&&");
			if (isDefault())
			{
				name = new System.Text.StringBuilder().Append(name).Append(" (*)").ToString();
			}

			return name;
		}

		public virtual bool IsNew()
		{
			return m_bIsNew;
		}
		public virtual void setIsNew(bool value)
		{
			// Only setting true marks the filter unsaved; setting false leaves the serialized flag
			// unchanged.
			if ((m_bIsNew = value) == true)
			{
				m_bSerialized = false;
			}
		}

		public virtual bool isDefault()
		{
			return m_bDefault;
		}
		public virtual void setDefault(bool value)
		{
			if (value != m_bDefault)
			{
				m_bDefault = value;
				m_bSerialized = false;
			}
		}

		public virtual bool isSelected()
		{
			return m_bSelected;
		}
		public virtual void setSelected(bool value)
		{
			m_bSelected = value;
		}

		public virtual bool isOnToolbar()
		{
			bool onToolbar;

			// A missing attribute reads as false; "Y" and "y" both read as true.
			if (m_WorkingNode.Attributes.GetNamedItem("OnToolbar") != null && String.Compare(m_WorkingNode.Attributes.GetNamedItem("OnToolbar").Value, "Y", true, culture) == 0)
			{
				onToolbar = true;
			}
			else
			{
				onToolbar = false;
			}
			return onToolbar;
		}

		public virtual void setOnToolbar(bool value)
		{
			// true creates the attribute when it is missing and marks the filter unsaved only if
			// the value actually changes. false removes the attribute entirely instead of storing
			// "N".
			XmlAttribute attribute = (XmlAttribute) m_WorkingNode.Attributes.GetNamedItem("OnToolbar");
			if (value == true)
			{
				if (attribute == null)
				{
					attribute = m_WorkingNode.OwnerDocument.CreateAttribute("OnToolbar");
					m_WorkingNode.Attributes.Append(attribute);
				}
				if (String.Compare(attribute.Value, "Y", true, culture) != 0)
				{
					attribute.Value = "Y";
					m_bSerialized = false;
				}
			}
			else if (attribute != null)
			{
				m_WorkingNode.Attributes.Remove(attribute);
				m_bSerialized = false;
			}
		}

		public virtual XmlNodeList getTags()
		{
			return m_DescrHelper.getTags();
		}

		public virtual String getDescription()
		{
			return m_strDescription;
		}


		public virtual XmlNode getXmlNode()
		{
			return m_SerializableNode;
		}
		public virtual void setXmlNode(XmlNode value)
		{

			// Keeps the given node as the saved copy and works on a deep clone, then rebuilds the
			// description from it.
			if (!m_bInit)
			{
				m_SerializableNode = value;
				m_WorkingNode = m_SerializableNode.CloneNode(true);

				UpdateDescription();
			}
		}

		/// <summary>
		/// Builds query XML for one group by wrapping an element named strGroup around one child
		/// per matching value in the working node. With bAddGroup the wrapper is kept; without it,
		/// only the children are returned.
		/// </summary>
		public virtual String GetXmlString(String strGroup, bool bAddGroup)
		{

			XmlNode xmlresult;
			XmlElement exportNode;

			String DefaultNode = new System.Text.StringBuilder().Append("<").Append(strGroup).Append("></").Append(strGroup).Append(">").ToString();
			XmlDocument doResult = new XmlDocument();
			doResult.LoadXml(DefaultNode);

			System.Text.StringBuilder strResult = new System.Text.StringBuilder();

			xmlresult = doResult.SelectSingleNode(strGroup);
			bool bResltStatExist = false;

			for (int i = 0; i < m_DescrHelper.getTags().Count; i++)
			{
				XmlNode tag = m_DescrHelper.getTags().Item(i);
				// A tag without a Group attribute goes into every group; a tag with one goes only
				// into the group it names.
				if (tag.Attributes.GetNamedItem("Group") != null && !StringSupport.equals(tag.Attributes.GetNamedItem("Group").Value, strGroup))
				{
					continue;
				}

				// The tag's Ident is an XPath relative to the working node, and also the element
				// name used in the output.
				XmlNodeList nodes = m_WorkingNode.SelectNodes(tag.Attributes.GetNamedItem("Ident").Value);
				if (nodes.Count == 0)
				{
					continue;
				}

				if (StringSupport.equals(tag.Attributes.GetNamedItem("Ident").Value, "StudyDateTimeRange"))
				{
					// The first child's element name picks the range kind. Each kind turns into
					// explicit Start and End values in "yyyy/MM/dd HH:mm:ss" form.
					XmlNode exportedNode = nodes.Item(0).FirstChild;
					exportNode = doResult.CreateElement("StudyDateTimeRange");
					XmlElement timeStartNode = doResult.CreateElement("Start");
					XmlElement timeEndNode = doResult.CreateElement("End");
					if (StringSupport.equals(exportedNode.Name, "LastNHours"))
					{
						// The value is parsed with the invariant culture, so "1.5" gives a start
						// 90 minutes before now and an end of now.
						TimeSpan timeSpan = TimeSpan.FromHours(double.Parse(exportedNode.InnerText, System.Globalization.CultureInfo.InvariantCulture));
						DateTime currentTime = DateTime.Now;
						DateTime timeStart = currentTime.Subtract(timeSpan);
						timeStartNode.InnerXml = timeStart.ToString("yyyy/MM/dd HH:mm:ss");
						timeEndNode.InnerXml = currentTime.ToString("yyyy/MM/dd HH:mm:ss");
					}
					else if (StringSupport.equals(exportedNode.Name, "LastNDays"))
					{
						// Counts from today's midnight, and both ends are set to 23:59:59. For a
						// value of 3, Start is three days before today at 23:59:59 and End is
						// today at 23:59:59.
						TimeSpan timeSpan = TimeSpan.FromDays(double.Parse(exportedNode.InnerText, System.Globalization.CultureInfo.InvariantCulture));
						DateTime currentTime = DateTime.Today;
						DateTime timeStart = currentTime.Subtract(timeSpan);
						String stimeStart = timeStart.ToString("yyyy/MM/dd");
						stimeStart = new System.Text.StringBuilder().Append(stimeStart).Append(" 23:59:59").ToString();
						timeStartNode.InnerXml = stimeStart;
						String stimeEnd = currentTime.ToString("yyyy/MM/dd");
						stimeEnd = new System.Text.StringBuilder().Append(stimeEnd).Append(" 23:59:59").ToString();
						timeEndNode.InnerXml = stimeEnd;
					}
					else if (StringSupport.equals(exportedNode.Name, "DateRange"))
					{
						// The stored text is "start,end" with both dates in yyyy/MM/dd. The start
						// gets " 00:00:00" appended as is, while the end is parsed with that exact
						// format and re-emitted with " 23:59:59".
						String strDate = exportedNode.InnerText;
						int comma_index = StringSupport.indexOf(strDate, ",");
						String startDatetime = StringSupport.substring(strDate, 0, comma_index);
						startDatetime = new System.Text.StringBuilder().Append(startDatetime).Append(" 00:00:00").ToString();
						timeStartNode.InnerXml = startDatetime;

						String[] formats = new String[1];
						formats[0] = "yyyy/MM/dd";
						DateTime endDatetime = DateTime.ParseExact(StringSupport.substring(strDate, comma_index + 1, StringSupport.length(strDate)), formats, null, System.Globalization.DateTimeStyles.None);

						String endDatetime_Str = endDatetime.ToString("yyyy/MM/dd");
						endDatetime_Str = new System.Text.StringBuilder().Append(endDatetime_Str).Append(" 23:59:59").ToString();
						timeEndNode.InnerXml = endDatetime_Str;
					}

					exportNode.AppendChild(timeStartNode);
					exportNode.AppendChild(timeEndNode);
					xmlresult.AppendChild(exportNode);
				}
				else if (StringSupport.equals(tag.Attributes.GetNamedItem("Ident").Value, "TaggedStatus"))
				{
					XmlNode resultNode = nodes.Item(0).FirstChild;
					// Only a stored value of "1" is exported, as a T00080060 element holding "KO";
					// any other value adds nothing.
					if (StringSupport.equals(resultNode.Value, "1"))
					{
						exportNode = doResult.CreateElement("T00080060");
						exportNode.InnerXml = "KO";
						xmlresult.AppendChild(exportNode);
					}
				}
				else
				{
					for (int j = 0; j < nodes.Count; j++)
					{
						XmlNode currNode = nodes.Item(j);
						// Records that at least one T00652093 value was exported, so a single
						// extra "STAT" element is appended after all tags.
						if (!bResltStatExist && StringSupport.equals(tag.Attributes.GetNamedItem("Ident").Value, "T00652093"))
						{
							bResltStatExist = true;
						}

						exportNode = doResult.CreateElement(tag.Attributes.GetNamedItem("Ident").Value);
						String exportValue = null;
						if (tag.Attributes.GetNamedItem("Predicate") != null)
						{
							exportNode.SetAttribute("Predicate", tag.Attributes.GetNamedItem("Predicate").Value);
						}

						if (tag.Attributes.GetNamedItem("Case") != null)
						{
							exportNode.SetAttribute("Case", tag.Attributes.GetNamedItem("Case").Value);
						}

						if (exportValue == null)
						{
							exportValue = currNode.InnerXml;
						}

						exportNode.InnerXml = exportValue;
						xmlresult.AppendChild(exportNode);
					}
				}
			}

			if (bResltStatExist)
			{
				XmlElement resltStatElement = doResult.CreateElement("T00652093");
				resltStatElement.InnerXml = "STAT";
				xmlresult.AppendChild(resltStatElement);
			}

			if (bAddGroup)
			{
				strResult.Append(xmlresult.OuterXml);
			}
			else
			{
				strResult.Append(xmlresult.InnerXml);
			}

			return strResult.ToString();
		}

		/// <summary>
		/// Returns the text of each matching node, except for T00652093, whose stored values are
		/// mapped to display aliases.
		/// </summary>
		public virtual ArrayList GetMultipleValues(String strTagIdent)
		{
			ArrayList result;

			if (StringSupport.equals(strTagIdent, "T00652093"))
			{
				result = GetMultipleValuesForReviewStatus();
			}
			else
			{
				XmlNodeList nodes = m_WorkingNode.SelectNodes(strTagIdent);
				ArrayList arrValues = new ArrayList(nodes.Count);

				for (int i = 0; i < nodes.Count; i++)
				{
					XmlNode node = nodes.Item(i);
					arrValues.Add(node.InnerText);
				}

				result = arrValues;
			}

			return result;
		}

		/// <summary>
		/// Loads both lookup files on each call and returns null if either is missing. Each stored
		/// value is looked up in MultipleValueAttributesList.xml first, then in
		/// ExtendedReviewStatus.xml, and the item's Alias is used if present, otherwise the item's
		/// text.
		/// </summary>
		public virtual ArrayList GetMultipleValuesForReviewStatus()
		{
			XmlNodeList nodes = m_WorkingNode.SelectNodes("T00652093");
			ArrayList values = new ArrayList(nodes.Count);

			String basicFile = ConfigUtil.GetFile("MultipleValueAttributesList.xml");
			if (!new System.IO.FileInfo(basicFile).Exists)
			{
				logger.error("Cannot find MultipleValueAttributesList.xml");
				return null;
			}

			XmlDocument dormMultipleValues = new XmlDocument();
			dormMultipleValues.XmlResolver = null;
			dormMultipleValues.Load(basicFile);

			String extendedFile = ConfigUtil.GetFile("ExtendedReviewStatus.xml");
			if (!new System.IO.FileInfo(extendedFile).Exists)
			{
				logger.error("Cannot find ExtendedReviewStatus.xml");
				return null;
			}

			XmlDocument dormExtendedStatus = new XmlDocument();
			dormExtendedStatus.XmlResolver = null;
			dormExtendedStatus.Load(extendedFile);

			for (int i = 0; i < nodes.Count; i++)
			{
				XmlNode node = nodes.Item(i);
				// The stored value is placed inside double quotes in the XPath, for example value
				// X gives Lists/T00652093/Item[text()="X"].
				String xPath = new System.Text.StringBuilder().Append("Lists/T00652093/Item[text()=\"").Append(node.InnerText).Append("\"]").ToString();

				XmlNode nodeItem = dormMultipleValues.SelectSingleNode(xPath);
				if (nodeItem == null)
				{
					nodeItem = dormExtendedStatus.SelectSingleNode(xPath);
				}

				String alias;
				if (nodeItem.Attributes.GetNamedItem("Alias") != null)
				{
					alias = nodeItem.Attributes.GetNamedItem("Alias").Value;
				}
				else
				{
					alias = nodeItem.InnerText;
				}

				values.Add(alias);
			}

			return values;
		}

		/// <summary>
		/// Returns inner XML, not text, of the first match, or null when nothing matches.
		/// </summary>
		public virtual String GetSingleValue(String strTagIdent)
		{
			XmlNode node = m_WorkingNode.SelectSingleNode(strTagIdent);
			return node == null?null:node.InnerXml;
		}

		public virtual String GetSingleInnerValue(String strTagIdent, String strInnerIdent)
		{
			XmlNode node = m_WorkingNode.SelectSingleNode(strTagIdent);
			XmlNode inner = node.SelectSingleNode(strInnerIdent);
			return inner == null?null:inner.InnerXml;
		}

		/// <summary>
		/// type takes the eEditType values. Every call marks the filter unsaved before editing, and
		/// the description is rebuilt only when bUpdateDescr is true. Any exception is caught here
		/// and not passed to the caller.
		/// </summary>
		public virtual void UpdateField(String strFieldIdent, int type, String strValue, bool bUpdateDescr)
		{
			try
			{
				m_bSerialized = false;

				switch (type)
				{

					case 0:                         //add value
					{						
						XmlElement newNode = m_WorkingNode.OwnerDocument.CreateElement(strFieldIdent);
						newNode.InnerText = strValue;
						m_WorkingNode.AppendChild(newNode);
						break;
					}                                                    
					case 1:                         //remove value
					{
						XmlNodeList nodesToDel = m_WorkingNode.SelectNodes(strFieldIdent);
						for (int i = 0; i < nodesToDel.Count; i++)
						{
							XmlNode node = nodesToDel.Item(i);
							if (StringSupport.equals(node.InnerText, strValue))
							{

								m_WorkingNode.RemoveChild(node);
								break; // There can be only one since each node is added once
							}
						}
						break;
					}

					case 2:                     //remove all
					{
						XmlNodeList nodesToDel = m_WorkingNode.SelectNodes(strFieldIdent);
						for (int i = 0; i < nodesToDel.Count; i++)
						{
							XmlNode node = nodesToDel.Item(i);
							m_WorkingNode.RemoveChild(node);
						}
						break;
					}

					case 3:                     //add inner value
					{
						// Creates the field when it is missing. Otherwise it appends strValue to
						// the existing inner XML on a clone and swaps the clone in for the old
						// node.
						XmlNode existed = m_WorkingNode.SelectSingleNode(strFieldIdent);
						if (existed == null)
						{
							existed = m_WorkingNode.OwnerDocument.CreateElement(strFieldIdent);
							existed.InnerXml = strValue;
							m_WorkingNode.AppendChild(existed);
						}
						else
						{
							XmlNode newNode = existed.CloneNode(true);
							newNode.InnerXml = new System.Text.StringBuilder().Append(existed.InnerXml).Append(strValue).ToString();
							m_WorkingNode.ReplaceChild(newNode, existed);
						}
						break;
					}

					case 4:                     //remove inner value
					{
						// strValue is an XPath. The matching children are removed from a clone of
						// each field node, and the clone replaces the original only if something
						// was removed.
						XmlNodeList nodesToDel = m_WorkingNode.SelectNodes(strFieldIdent);
						for (int i = 0; i < nodesToDel.Count; i++)
						{
							XmlNode nd = nodesToDel.Item(i);
							XmlNode newNode = nd.CloneNode(true);
							bool removed = false;
							XmlNodeList nddots = newNode.SelectNodes(strValue);
							for (int j = 0; j < nddots.Count; j++)
							{
								XmlNode ndel = nddots.Item(j);
								newNode.RemoveChild(ndel);
								removed = true;
							}
							if (removed)
							{
								m_WorkingNode.ReplaceChild(newNode, nd);
							}
						}
						break;
					}

				}
				if (bUpdateDescr)
				{
					UpdateDescription();
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Drops every unsaved edit by recloning the saved node. Name, default and new flags are
		/// left as they are.
		/// </summary>
		public virtual void Reset()
		{


			m_WorkingNode = m_SerializableNode.CloneNode(true);
			m_bSerialized = true;
			UpdateDescription();
		}

		/// <summary>
		/// Applies the pending name and Default attribute to the working node, then appends a clone
		/// of it under root. An existing filter's old element is found by the saved node's Name,
		/// which still holds the previous name, and removed first. A new filter is simply appended.
		/// </summary>
		public virtual void Serialize(XmlNode root)
		{
			if (!m_bSerialized)
			{
				if (m_bNameChanged)
				{
					m_WorkingNode.Attributes.GetNamedItem("Name").Value = m_strName;
				}
				XmlAttribute defAttribute = (XmlAttribute) m_WorkingNode.Attributes.GetNamedItem("Default");
				if (isDefault() && defAttribute == null)
				{

					XmlAttribute newAttr = m_WorkingNode.OwnerDocument.CreateAttribute("Default");
					newAttr.Value = "Y";
					m_WorkingNode.Attributes.Append(newAttr);
				}
				if (!isDefault() && defAttribute != null)
				{
					m_WorkingNode.Attributes.Remove(defAttribute);
				}
				if (m_bIsNew)
				{
					m_SerializableNode = m_WorkingNode.CloneNode(true);
					root.AppendChild(m_SerializableNode);
				}
				else
				{

					String xpath = new System.Text.StringBuilder().Append("Filter[@Name=").Append(ToXPathLiteral(m_SerializableNode.Attributes.GetNamedItem("Name").Value)).Append("]").ToString();
					XmlNode elementToDel = root.SelectSingleNode(xpath);

					root.RemoveChild(elementToDel);
					m_SerializableNode = m_WorkingNode.CloneNode(true);
					root.AppendChild(m_SerializableNode);
				}
				m_bSerialized = true;
				m_bIsNew = false;
			}
		}

		/// <summary>
		/// Quotes a value as an XPath string literal. With no double quote it uses "…"; with a
		/// double quote but no single quote it uses '…'. With both, it splits on double quotes, so
		/// a"b'c becomes concat("a",'"',"b'c").
		/// </summary>
		internal static String ToXPathLiteral(String value)
		{
			if (value.IndexOf('"') < 0)
			{
				return "\"" + value + "\"";
			}
			if (value.IndexOf('\'') < 0)
			{
				return "'" + value + "'";
			}
			return "concat(\"" + value.Replace("\"", "\",'\"',\"") + "\")";
		}

		public override String ToString()
		{
			return m_strName;
		}

		public virtual bool isComplete()
		{
			return !m_bIncomplete;
		}

		/// <summary>
		/// Same lookup as GetMultipleValues, used only by UpdateDescription.
		/// </summary>
		private ArrayList GetValues(String strIdent)
		{
			ArrayList result;

			if (StringSupport.equals(strIdent, "T00652093"))
			{
				result = GetMultipleValuesForReviewStatus();
			}
			else
			{
				XmlNodeList nodes = m_WorkingNode.SelectNodes(strIdent);
				ArrayList arrValues = new ArrayList(nodes.Count);

				for (int i = 0; i < nodes.Count; i++)
				{
					XmlNode node = nodes.Item(i);
					arrValues.Add(node.InnerText);
				}

				result = arrValues;
			}

			return result;
		}


		/// <summary>
		/// Rebuilds the description with one line per tag that has values, separated by '\r'. Each
		/// line is the tag's Summary (or LongSummary when the tag is multi-valued and has several
		/// values) formatted with {0} replaced by the joined values.
		/// </summary>
		private void UpdateDescription()
		{

			bool bHaveMainCriterion = false;
			m_strDescription = String.Empty;
			String strSummary = null;
			String strDescr = null;
			bool multivalue = true;
			bool innervalues = false;
			for (int i = 0; i < m_DescrHelper.getTags().Count; i++)
			{
				XmlNode tag = m_DescrHelper.getTags().Item(i);
				strSummary = "";
				strDescr = "";

				XmlNodeList nodes = m_WorkingNode.SelectNodes(tag.Attributes.GetNamedItem("Ident").Value);

				ArrayList values = GetValues(tag.Attributes.GetNamedItem("Ident").Value);
				if (values.Count > 0)
				{
					if (tag.Attributes.GetNamedItem("MainCriterion") != null && StringSupport.equals(tag.Attributes.GetNamedItem("MainCriterion").Value, "Y"))
					{
						bHaveMainCriterion = true;
					}

					if (m_strDescription != null && StringSupport.length(m_strDescription) > 0)
					{
						m_strDescription = new System.Text.StringBuilder().Append(m_strDescription).Append('\r').ToString();
					}

					// The MultiValues attribute is read without a null check, so every tag
					// definition needs it.
					multivalue = StringSupport.equals(tag.Attributes.GetNamedItem("MultiValues").Value, "Y");

					if (multivalue && values.Count > 1)
					{
						strSummary = StudyListXmlUtil.resolveItem(tag, "LongSummary");
					}
					else
					{
						strSummary = StudyListXmlUtil.resolveItem(tag, "Summary");
					}

					innervalues = !(tag.Attributes.GetNamedItem("HasInnerValues") == null || !StringSupport.equals(tag.Attributes.GetNamedItem("HasInnerValues").Value, "Y"));

					if (!innervalues)
					{
						for (int q = 0; q < values.Count; q++)
						{
							if (q > 0)
							{
								strDescr = new System.Text.StringBuilder().Append(strDescr).Append(OR_SEPARATOR).ToString();
							}

							// Tagged status values are shown as words: "1" becomes "tagged", and
							// anything else becomes "untagged".
							if (StringSupport.equals(tag.Attributes.GetNamedItem("Ident").Value, "TaggedStatus"))
							{

								if (StringSupport.equals(StringSupport.genCastToString(values[q]), "1"))
								{
									values[q] = "tagged";
								}
								else
								{
									values[q] = "untagged";
								}
							}

							strDescr = new System.Text.StringBuilder().Append(strDescr).Append(values[q]).ToString();
						}
					}
					else
					{
						for (int q = 0; q < values.Count; q++)
						{
							// For tags with inner values, each sub-tag found inside the q-th field
							// node adds its own summary to the line. Summaries after the first are
							// joined with AND_SEPARATOR, and the sub-tag's values are joined the
							// same way.
							XmlNodeList subTags = tag.SelectNodes("SubTag");
							int counter = 0;
							for (int t = 0; t < subTags.Count; t++)
							{
								XmlNode subTag = subTags.Item(t);
								XmlNodeList innerValues = nodes.Item(q).SelectNodes(subTag.Attributes.GetNamedItem("Ident").Value);
								if (innerValues.Count > 0)
								{
									String summ;
									if (multivalue && innerValues.Count > 1)
									{
										summ = StudyListXmlUtil.resolveItem(subTag, "LongSummary");
										strSummary = new System.Text.StringBuilder().Append(strSummary).Append(" ").Append(summ).ToString();
									}
									else
									{
										summ = StudyListXmlUtil.resolveItem(subTag, "Summary");
										int tmpCNT;
										tmpCNT = counter;
										counter++;
										if (tmpCNT > 0)
										{
											strSummary = new System.Text.StringBuilder().Append(strSummary).Append(AND_SEPARATOR).ToString();
										}
										strSummary = new System.Text.StringBuilder().Append(strSummary).Append(" ").Append(summ).ToString();
									}
									for (int valueIndex = 0; valueIndex < innerValues.Count; valueIndex++)
									{
										if (valueIndex > 0)
										{
											strDescr = new System.Text.StringBuilder().Append(strDescr).Append(AND_SEPARATOR).ToString();
										}

										// A TimeFormat sub-tag stores "start,end". Both ends are
										// parsed in the UI culture, made specific when neutral,
										// and shown as "From dd MMM yyyy To dd MMM yyyy" with the
										// localized words.
										if (subTag.Attributes.GetNamedItem("TimeFormat") != null && StringSupport.equals(subTag.Attributes.GetNamedItem("TimeFormat").Value, "Y"))
										{
											String inVal = innerValues.Item(valueIndex).InnerXml;
											String startTime_Str = StringSupport.substring(inVal, 0, StringSupport.indexOf(inVal, ","));
											String endTime_Str = StringSupport.substring(inVal, StringSupport.indexOf(inVal, ",") + 1);

											System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
											DateTime time;
											if (ci.IsNeutralCulture)
											{
												ci = System.Globalization.CultureInfo.CreateSpecificCulture(ci.Name);
											}

											time = Convert.ToDateTime(startTime_Str,ci);
											strDescr = new System.Text.StringBuilder().Append(strDescr).Append(" ").Append(getStringResource("From")).Append(" ").ToString();
											strDescr = new System.Text.StringBuilder().Append(strDescr).Append(time.ToString("dd MMM yyyy")).ToString();

											strDescr = new System.Text.StringBuilder().Append(strDescr).Append(" ").Append(getStringResource("To")).Append(" ").ToString();
											time = Convert.ToDateTime(endTime_Str, ci);
											strDescr = new System.Text.StringBuilder().Append(strDescr).Append(time.ToString("dd MMM yyyy")).ToString();
										}
										else
										{
											strDescr = new System.Text.StringBuilder().Append(strDescr).Append(innerValues.Item(valueIndex).InnerXml).ToString();
										}
									}
								}
							}
						}
					}
					m_strDescription = new System.Text.StringBuilder().Append(m_strDescription).Append(String.Format(strSummary, strDescr)).ToString();
				}
			}


			// A filter is incomplete only when it has some description but no tag marked
			// MainCriterion="Y" among those with values. An empty filter counts as complete.
			m_bIncomplete = (!bHaveMainCriterion && m_strDescription != null && StringSupport.length(m_strDescription) > 0);
		}
		/// <summary>
		/// Edit kinds for UpdateField's type argument; the numbers must match the switch cases
		/// there.
		/// </summary>
		public class eEditType
		{
			public const int AddValue = 0;
			public const int RemoveValue = 1;
			public const int RemoveAll = 2;
			public const int AddInnerValue = 3;
			public const int RemoveInnerValue = 4;
		}
		/// <summary>
		/// The value edits of the multi-value panes: a value checked, unchecked, or "any" (all
		/// values of the field removed).
		/// </summary>
		public class FilterUpdateType
		{
			public const int FUT_Add = eEditType.AddValue;
			public const int FUT_Remove = eEditType.RemoveValue;
			public const int FUT_Any = eEditType.RemoveAll;
		}
	} // class Filter

}
