/*
 * Multi-value filter pane keyed to "T00652093" whose choices come from two configuration files
 * instead of one. GetConfiguredValues gathers the Item nodes under that key from
 * MultipleValueAttributesList.xml and ExtendedReviewStatus.xml, sorts them with getComparer, and
 * returns null if either file is missing. Chosen display values are converted to filter values by
 * FormatUtil.GetReviewStatusDICOMValue, and UpdateList always returns false.
 */
namespace lornevia.application.ui.studylistbrowser.filters
{
	public class ReviewStatusPane:GenericMultiValuesPane
	{
		private string m_strFieldName;
		private lornevia.application.core.interfaces.Logger logger;		
		
		public ReviewStatusPane(object controller, Filter filter):base(controller, filter)
		{
			m_strFieldName = this.getStringResource("ReviewStatusPane");					

			logger = lornevia.application.core.utilities.Log.getLogger(this);			

			m_GroupBox.Text = this.getStringResource("SelectReviewStatusFilter");			
			m_Any.Text = this.getStringResource("AnyReviewStatus");
			m_JustThese.Text = this.getStringResource("SpecificReviewStatuses");
			Name = "ReviewStatusPane";
		}
		
		public override System.Collections.ArrayList GetConfiguredValues()
		{	
			// For example "//T00652093/Item", which matches Item children of an element with that
			// name anywhere in the document.
			string xPath = "//" + getFieldIdent() + "/Item";

			string pathMultiAttList= ConfigUtil.GetFile("MultipleValueAttributesList.xml");
		
			if (!new java.io.File(pathMultiAttList).exists()) 
			{   		
				logger.error("Could not find MultipleValueAttributesList.xml");
				return null;				
			}

			System.Xml.XmlDocument doc1 = new System.Xml.XmlDocument();
			// With a null resolver, external resources referenced by the file are not fetched
			// while loading.
			doc1.XmlResolver = null;
			doc1.Load(pathMultiAttList);
			
			string extendedRSFileName = ConfigUtil.GetFile("ExtendedReviewStatus.xml");

			if (!new java.io.File(extendedRSFileName).exists())
			{
				logger.error("Could not find ExtendedReviewStatus.xml");
				return null;
			}

			System.Xml.XmlDocument doc2 = new System.Xml.XmlDocument();
			doc2.XmlResolver = null;
			doc2.Load(extendedRSFileName);

			System.Xml.XmlNodeList itemList = doc1.SelectNodes (xPath);
			System.Xml.XmlNodeList itemList2 = doc2.SelectNodes(xPath);			

			// Capacity is the combined item count of both files; duplicates across the files are
			// kept.
			System.Collections.ArrayList valuesToReturn = new System.Collections.ArrayList(itemList.Count + itemList2.Count);
			for(int i = 0; i < itemList.Count; i++)
			{
				System.Xml.XmlNode node = itemList.Item(i);
				string valueStr;
				if(null != node.Attributes.GetNamedItem("Alias"))
				{
					valueStr = node.Attributes.GetNamedItem("Alias").Value;
				}
				else
				{
					valueStr = node.InnerText;
				}
				valuesToReturn.Add(valueStr);
			}
			for(int i = 0; i < itemList2.Count; i++)
			{
				System.Xml.XmlNode node = itemList2.Item(i);				
				// Items from the second file always use their inner text; an Alias attribute there
				// is not consulted.
				valuesToReturn.Add(node.InnerText);
			}
			// The first file's entries and the second file's entries are merged into one order by
			// the base pane's comparer.
			valuesToReturn.Sort(this.getComparer());
			return valuesToReturn;
		}
		
		public override string getFieldName()
		{
			return m_strFieldName;
		}
		
		public override string getFieldIdent()
		{
			return "T00652093";
		}

		public override string GetDICOMValue(string strValue)
		{
            			
			return FormatUtil.GetReviewStatusDICOMValue(strValue);
		}

		public override bool UpdateList()
		{
			return false;
		}
	}
}
