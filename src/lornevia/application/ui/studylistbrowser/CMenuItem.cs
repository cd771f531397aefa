using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using java.io;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Special Menu item that can handle Xml configuration
	/// </summary>
	public class CMenuItem : MenuItem
	{
		#region Constructors

		/// <summary>
		/// Creates a CMenuItem onject
		/// </summary>
		public CMenuItem(XmlNode xmlMenuItemNode)
		{
			m_bHasSubItems = false;

			InitializeComponent();

			m_XmlMenuItemNode = xmlMenuItemNode;

			//create menu item
			XmlNode NameNode = xmlMenuItemNode.SelectSingleNode("@Name");
			// A menu element without a Name attribute makes this line throw, because NameNode is
			// null.
			Text = NameNode.Value;

			
			// Create DICOM TagHistory items
			// Create childs if defined
			XmlNodeList submenuNodeList = xmlMenuItemNode.SelectNodes("Submenu");

			// Any Submenu child marks the item as having sub-items, which also changes where
			// GetExternalEventHandlerName looks for events.
			if( (submenuNodeList != null) && (submenuNodeList.Count > 0) )
			{
				m_bHasSubItems= true;

				for(int i= 0; i< submenuNodeList.Count; i++)
				{
					
					XmlNode submenuNode = submenuNodeList.Item(i);
					// Every Submenu must carry a Source attribute; without it this line throws.
					String strSource = submenuNode.Attributes.GetNamedItem("Source").Value;
					
					// If the values file does not exist, getDICOMValues returns null and this line
					// throws.
					XmlNodeList entryList = getDICOMValues().SelectNodes("Lists/" + strSource + "/Item");
					for (int j = 0; j < entryList.Count; j++) 
					{
						XmlNode entryNode = entryList.Item(j);
						String strEntryValue;
						// An Alias attribute, when present, replaces the item's text as the menu
						// caption.
						if( entryNode.Attributes.GetNamedItem("Alias") != null ) 
						{
							strEntryValue = entryNode.Attributes.GetNamedItem("Alias").Value;
						}
						else
						{
							strEntryValue = entryNode.InnerText;
						}
						MenuItems.Add(strEntryValue);
					}
					
					// Create menu item for extended review Status
					if( strSource.Equals("TagStudyReviewStatus") ) 
					{
						// Get the extended ReviewStatus list
						XmlNodeList reviewStatusList = getExtendedReviewStatus().SelectNodes("Lists/" + strSource + "/Item");
						for (int j = 0; j < reviewStatusList.Count; j++) 
						{
							XmlNode reviewStatusNode = reviewStatusList.Item(j);
							String strEntryValue = reviewStatusNode.InnerText;
							MenuItems.Add(strEntryValue);
						}
					}
				}
			}

		}

		#endregion

		#region Public methods

		/// <summary>
		/// retuns the event handler of event of the specified type if exists is
		/// not exists an empty string
		/// </summary>
		public virtual string GetExternalEventHandlerName(String strEventType)
		{
			string strQuery;
			if( !m_bHasSubItems ) 
			{
				// Without sub-items events are looked up directly under the menu element; with
				// sub-items they are looked up under its Submenu children.
				strQuery = string.Format("Event[@Ident=\"{0}\"]", strEventType);
			}
			else 
			{
				strQuery = string.Format("Submenu/Event[@Ident=\"{0}\"]", strEventType);
			}
			XmlNode eventNode = m_XmlMenuItemNode.SelectSingleNode(strQuery);
			// A missing event or a missing Handler gives an empty string, never null.
			if( eventNode == null )
				return string.Empty;
			
			XmlNode node = eventNode.SelectSingleNode("@Handler");
			if( node == null )
				return string.Empty;
			
			return node.Value;
		}

		/// <summary>
		/// Get the complete name of the callback handler
		/// </summary>
		public virtual string GetEventHandlerName(String strEventType)
		{
			if( strEventType == null )
				return string.Empty;

			// The event type is first tried as an XPath against the menu element; a matching
			// node's value is returned directly.
			XmlNode handlerAttributeNode = m_XmlMenuItemNode.SelectSingleNode(strEventType);
			if( handlerAttributeNode != null )
				return handlerAttributeNode.Value;

			XmlNode parentIdentNode = m_XmlMenuItemNode.ParentNode.SelectSingleNode("@Ident");
			if( parentIdentNode == null )
				return string.Empty;

			XmlNode identNode = m_XmlMenuItemNode.SelectSingleNode("@Ident");
			if( identNode == null )
				return string.Empty;

			// Otherwise the name is built from the event type and the idents. For example, type
			// "Click", parent ident "Study" and item ident "Open" give "OnClick_Study_Open".
			return string.Format("On{0}_{1}_{2}", strEventType, parentIdentNode.Value, identNode.Value);
		}
		
		/// <summary>
		/// Checks if this menu Item has subitems
		/// </summary>
		public virtual bool getHasSubItems() {
			return m_bHasSubItems;
		}

		/// <summary>
		/// retruns the XML document containing the current DICOM store values
		/// </summary>
		private XmlDocument getDICOMValues() 
		{
			// The document is loaded at most once per item and kept; it stays null while the file
			// is missing and is checked again on each call.
			String strSysTagsConfigFileName = ConfigUtil.GetFile(DICOM_VALUES_CONFIG_FILENAME);
			if( m_xmlDocDICOMValues == null && new File(strSysTagsConfigFileName).exists() )
			{
				m_xmlDocDICOMValues = new XmlDocument();
				m_xmlDocDICOMValues.Load(strSysTagsConfigFileName);
			}
			return m_xmlDocDICOMValues;
		}


		/// <summary>
		/// retruns the XML document containing the extended review status infos
		/// </summary>
		public virtual XmlDocument getExtendedReviewStatus()
		{
			// This is loaded and kept the same way, and returns null while the file does not
			// exist.
			String strSysTagsConfigFileName = ConfigUtil.GetFile(EXTENDED_REVIEW_STATUS_CONFIG_FILENAME);
			if( m_xmlDocExtendedReviewStatus == null && new File(strSysTagsConfigFileName).exists() )
			{
				m_xmlDocExtendedReviewStatus = new XmlDocument();
				m_xmlDocExtendedReviewStatus.Load(strSysTagsConfigFileName);
			}
			return m_xmlDocExtendedReviewStatus;
		}
		#endregion	

		#region	Protected Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		#region attributes

		/// <summary>
		/// Xml description of the menu item
		/// </summary>
		private XmlNode m_XmlMenuItemNode;
		/// <summary>
		/// File location of DICOM Tag Values Configuration
		/// </summary>
		private const string DICOM_VALUES_CONFIG_FILENAME = "MultipleValueAttributesList.xml";
		private const string SPECIFIC_LOCATION = "data/config";
		/// <summary>
		/// DICOM Tag Values Configuration
		/// </summary>
		private XmlDocument m_xmlDocDICOMValues = null;

		/// <summary>
		/// File location of ExtendedReviewStatus Configuration
		/// </summary>
		private const string EXTENDED_REVIEW_STATUS_CONFIG_FILENAME = "ExtendedReviewStatus.xml";
		
		/// <summary>
		/// ExtendedReviewStatus Configuration
		/// </summary>
		private XmlDocument m_xmlDocExtendedReviewStatus = null;

		/// <summary>
		/// Determines whether the menu item has subitems
		/// </summary>
		private bool m_bHasSubItems;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

	}
}
