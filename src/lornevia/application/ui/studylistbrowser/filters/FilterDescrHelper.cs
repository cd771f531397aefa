/*
 * Loads the tag definitions that describe which filter fields exist and how they are summarized
 * and exported. Filter and FilterCollection read them through getTags. The definitions come from
 * FilterTags.xml in the configuration folder, or from an embedded resource when that file is
 * absent. By default only tags marked InCustomFilter="Y" are kept. With bAllTags, extra search
 * columns from StudyListConfig.xml are added as tags, and every Tag under Tags is kept.
 */
using System;
namespace lornevia.application.ui.studylistbrowser.filters
{
	
	using Logger = lornevia.application.core.interfaces.Logger;
	using Log = lornevia.application.core.utilities.Log;
	
	using File = java.io.File;
	
	using Stream = System.IO.Stream;
	using Assembly = System.Reflection.Assembly;
	using XmlAttribute = System.Xml.XmlAttribute;
	using XmlDocument = System.Xml.XmlDocument;
	using XmlElement = System.Xml.XmlElement;
	using XmlNode = System.Xml.XmlNode;
	using XmlNodeList = System.Xml.XmlNodeList;
	using XmlTextReader = System.Xml.XmlTextReader;
	
	public class FilterDescrHelper
	{
		private XmlNodeList m_Tags = null;
		private Logger logger;
		
		public FilterDescrHelper(bool bAllTags)
		{
			logger = Log.getLogger(this);
			Initialize(bAllTags);
		}
		
		public FilterDescrHelper()
		{
			logger = Log.getLogger(this);
			Initialize(false);
		}
		
		public virtual XmlNodeList getTags()
		{
			return m_Tags;
		}
		
		/// <summary>
		/// m_Tags stays null when neither the file nor the embedded resource is found, and when
		/// bAllTags is set but StudyListConfig.xml is missing.
		/// </summary>
		private void  Initialize(bool bAllTags)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			
			string filterTagsFile = ConfigUtil.GetFile("FilterTags.xml");
			File fileFTags = new File(filterTagsFile);
			if (fileFTags.exists())
			{
				document.Load(filterTagsFile);
			}
			else
			{
				System.IO.Stream stream = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream("lornevia.application.ui.lornevia.application.ui.studylistbrowser.filters.FilterTags.xml");
				string innerXml = null;
				if (stream != null)
				{
					XmlTextReader reader = new XmlTextReader(stream);
					reader.XmlResolver = null;
					reader.MoveToContent();
					innerXml = reader.ReadOuterXml();
				}
				else
				{
					return ;
				}
				document.LoadXml(innerXml);
			}
			
			if (bAllTags == true)
			{
				XmlNode node = document.SelectSingleNode("Tags");
				
				string studyListFile = ConfigUtil.GetFile("StudyListConfig.xml");
				File fileSL = new File(studyListFile);
				if (!fileSL.exists())
				{
					logger.error("Cannot find StudyListConfig.xml");
				}
				else
				{
					string paramNode = "StudyList/DataSource[@Type=\"Talvetro DbS\"]";
					XmlDocument docParam = new XmlDocument();
					docParam.XmlResolver = null;
					docParam.Load(studyListFile);
					XmlNode resultParam = docParam.SelectSingleNode(paramNode);
					
					// Only columns flagged ExtraFieldToSearchOn="Y" under the data source chosen
					// by the fixed XPath become candidate tags.
					XmlNodeList columns = resultParam.SelectNodes("Columns/Column[@ExtraFieldToSearchOn=\"Y\"]");
					
					for (int indx = 0; indx < columns.Count; indx++)
					{
						XmlNode item = columns.Item(indx);
						
						{
							// A column whose Ident already has a Tag is skipped, so existing
							// definitions win over the generated defaults.
							string xPathChk = "Tags/Tag[@Ident=\"" + item.Attributes.GetNamedItem("Ident").Value + "\"]";
							XmlNode resultChk = document.SelectSingleNode(xPathChk);
							if (resultChk != null)
								continue;
						}
						
						// Generated tags hold one value each, stay out of the custom-filter list,
						// match with StartWith, and belong to the MainFilter group.
						XmlElement newElem = document.CreateElement("Tag");
						XmlAttribute createAttribute;
						createAttribute = document.CreateAttribute("Ident");
						createAttribute.Value = item.Attributes.GetNamedItem("Ident").Value;
						newElem.Attributes.Append(createAttribute);
						createAttribute = document.CreateAttribute("Name");
						createAttribute.Value = StudyListXmlUtil.resolveItem(item, "Name");
						newElem.Attributes.Append(createAttribute);
						createAttribute = document.CreateAttribute("MultiValues");
						createAttribute.Value = "N";
						newElem.Attributes.Append(createAttribute);
						createAttribute = document.CreateAttribute("InCustomFilter");
						createAttribute.Value = "N";
						newElem.Attributes.Append(createAttribute);
						createAttribute = document.CreateAttribute("Predicate");
						createAttribute.Value = "StartWith";
						newElem.Attributes.Append(createAttribute);
						createAttribute = document.CreateAttribute("Group");
						createAttribute.Value = "MainFilter";
						newElem.Attributes.Append(createAttribute);
						
						node.AppendChild(newElem);
					}
					
					m_Tags = node.SelectNodes("Tag");
				}
			}
			else
			{
				// The XPath "//" searches the whole document, so qualifying Tag elements at any
				// depth are included.
				m_Tags = document.SelectNodes("//Tag[@InCustomFilter=\"Y\"]");
				for (int i = 0; i < m_Tags.Count; i++)
				{
					XmlNode item = m_Tags.Item(i);
					string strTagName = StudyListXmlUtil.resolveItem(item, "Name");
				}
			}
		}
	}
}
