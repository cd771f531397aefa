/*
 * Turns the study XML nodes selected in the study list into a single PATIENTS document, and keeps
 * the control's status bar, menus and buttons in step with the list view selection. GetXmlString
 * groups studies under one PATIENT element per distinct encoded name and id, using the XPath
 * predicate built by PatientXPath. It base64-encodes a fixed set of text attributes through
 * GetEncodedString. The status-bar updaters and menu Popup handlers recompute text, visibility and
 * enabled state from m_DataListView each time they run. Some menu clicks resolve their handler by
 * name through reflection on this form or on m_oController.
 */
#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using Microsoft.Win32;

using lornevia.util;

#endregion

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for StudyListBrowser.
	/// </summary>
	public partial class CStudyListForm : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Builds PATIENTS &gt; PATIENT &gt; STUDY &gt; SERIES from the given study nodes and
		/// returns only the root's outer XML; input nodes are read, and only the Presentation, SR
		/// and KO documents are deep-imported into the new document.
		/// </summary>
		private string GetXmlString(java.util.ArrayList studyNodes)
		{
			XmlDocument xmldocument = new XmlDocument();
			XmlNode patientsNode = xmldocument.AppendChild(xmldocument.CreateElement("PATIENTS"));

			// Set when any study has a KO_Series and a ClientNode with Tagged="Only"; it then adds
			// ONLY_TAGGED_IMAGES="Y" on the root after the loop.
			bool bDataSourceIsDcmDir = false;

			for (int i = 0; i < studyNodes.size(); i++)
			{
				// Add the Patient node and identifying attributes
				XmlNode studyNode = (XmlNode)studyNodes.get(i);
				XmlAttributeCollection studyAttrList = studyNode.Attributes;
				// True only when this iteration creates the PATIENT element; it decides whether
				// the element is appended to PATIENTS at the end of the iteration.
				bool bValidStudy = false;
				string strTemp = "";

				string strPatientName = ((XmlElement)studyNode).HasAttribute("T00100010")?studyAttrList.GetNamedItem("T00100010").Value:"";

				string strPatientId = ((XmlElement)studyNode).HasAttribute("T00100020")?studyAttrList.GetNamedItem("T00100020").Value:"";
				// The lookup compares encoded values because the PATIENT attributes are stored
				// encoded below; base64 output has no double quotes, so the quote branch of
				// PatientXPath is not taken here.
				strTemp = "PATIENT[" + PatientXPath(GetEncodedString("T00100010",strPatientName),
					GetEncodedString("T00100020",strPatientId)) + "]";

				// A later study with the same encoded name and id finds the element appended in an
				// earlier iteration and is added under it.
				XmlElement patientNode =(XmlElement) patientsNode.SelectSingleNode(strTemp);

				// Add new child if not already present
				if(patientNode==null)
				{
					bValidStudy = true;
					patientNode =xmldocument.CreateElement("PATIENT");
					patientNode.SetAttribute("EncodedBase64","Y");
					patientNode.SetAttribute("T00100010", GetEncodedString("T00100010",strPatientName));
					patientNode.SetAttribute("T00100020", GetEncodedString("T00100020",strPatientId));

					// Add special source metadata from parent node
					XmlNode parentStudyNode = studyNode.ParentNode;
					// Birth-related and extra attributes are copied unencoded from the study's
					// parent node, and only when that node carries them.
					if( parentStudyNode!=null){
						if(parentStudyNode.Attributes.GetNamedItem("T00100030")!=null){
							patientNode.SetAttribute("T00100030",parentStudyNode.Attributes.GetNamedItem("T00100030").Value);
						}
						if(parentStudyNode.Attributes.GetNamedItem("T00100040")!=null){
							patientNode.SetAttribute("T00100040",parentStudyNode.Attributes.GetNamedItem("T00100040").Value);
						}
						if(parentStudyNode.Attributes.GetNamedItem(FormatUtil.IntToHexString(0x65091703))!=null){
							patientNode.SetAttribute(FormatUtil.IntToHexString(0x65091703),parentStudyNode.Attributes.GetNamedItem(FormatUtil.IntToHexString(0x65091703)).Value);
						}
					}
				}

				// Add the Study node and identifying attributes
				XmlElement studyNode2 = xmldocument.CreateElement("STUDY");
				studyNode2.SetAttribute("EncodedBase64","Y");
				// Every STUDY ends up with T00652093; when the source lacks it the value
				// "NOT_READ" is added after all attributes are copied.
				bool hasReadFlag = false;
				for (int ii = 0; ii < studyAttrList.Count; ii++) {
					if (!hasReadFlag && studyAttrList.Item(ii).Name.Equals("T00652093")) {
						hasReadFlag = true;
					} 
					// Each study attribute is copied with GetEncodedString, so only the listed
					// tags become base64 and the rest stay as they are.
					studyNode2.SetAttribute(studyAttrList.Item(ii).Name, GetEncodedString(studyAttrList.Item(ii).Name,studyAttrList.Item(ii).Value));
				}
				if (!hasReadFlag) {
					studyNode2.SetAttribute("T00652093", "NOT_READ");
				}
					
				if(studyNode.SelectSingleNode("KO_Series")!=null)
				{
					studyNode2.SetAttribute("HAS_TAGGED_IMAGES","Y");
					if(studyNode.SelectSingleNode("ClientNode[@Tagged=\"Only\"]")!=null)
					{
						bDataSourceIsDcmDir = true;
					}
				}
				// Add the Series elements of this study
				XmlNodeList seriesNodeList = studyNode.SelectNodes("Series");
				for (int j = 0; j < seriesNodeList.Count; j++)
				{
					XmlNode originalSeriesNode = seriesNodeList.Item(j);
					XmlAttributeCollection seriesAttrList = originalSeriesNode.Attributes;

					//check for flag to add p-file to jpwb8 xml
					XmlNode pflagSeriesNode = originalSeriesNode.SelectSingleNode("ClientNode");
					// A series whose ClientNode has SELECTED="N" is left out entirely, together
					// with its images.
					if(pflagSeriesNode != null && pflagSeriesNode.Attributes.GetNamedItem("SELECTED")!=null && pflagSeriesNode.Attributes.GetNamedItem("SELECTED").Value.Equals("N"))
					{
						continue;
					}

					XmlElement seriesNode = xmldocument.CreateElement("SERIES");
					seriesNode.SetAttribute("EncodedBase64","Y");
					for (int k = 0; k < seriesAttrList.Count; k++)
					{
						seriesNode.SetAttribute(seriesAttrList.Item(k).Name, GetEncodedString(seriesAttrList.Item(k).Name, seriesAttrList.Item(k).Value));
					}

					XmlNode  seriesXmlNode = originalSeriesNode.SelectSingleNode("SeriesXml");
					// A non-empty SeriesXml FilePath replaces the per-image children with a single
					// seriesxml reference attribute.
					if(seriesXmlNode!=null && seriesXmlNode.Attributes.GetNamedItem("FilePath")!=null && seriesXmlNode.Attributes.GetNamedItem("FilePath").Value.Length>0)
					{
						// Add reference to Series XML file
						seriesNode.SetAttribute("seriesxml", seriesXmlNode.Attributes.GetNamedItem("FilePath").Value);
					}
					else
					{
						// Add reference to each Image in this series
						XmlNodeList imageNodeList = originalSeriesNode.SelectNodes("Image");
						for (int l = 0; l < imageNodeList.Count; l++)
						{
							XmlNode originalImageNode = imageNodeList.Item(l);
							// A missing T00041500 is only logged; the IMAGE element is still
							// created with whatever attributes exist.
							if(originalImageNode.Attributes.GetNamedItem("T00041500")==null)
							{
								logger.error("P10file path is not in image node attributes.");
							}
							XmlAttributeCollection imageAttrList = originalImageNode.Attributes;

							XmlElement imageNode = xmldocument.CreateElement("IMAGE");
							for(int m = 0; m < imageAttrList.Count; m++)
							{
								// Image attributes are copied unencoded, unlike series and study
								// attributes.
								imageNode.SetAttribute(imageAttrList.Item(m).Name, imageAttrList.Item(m).Value);  
							}
							seriesNode.AppendChild(imageNode);
						}
					}
					studyNode2.AppendChild(seriesNode);
				}

				// Presentation documents are included only when the DisplayPresentationSeries
				// preference is true (default false).
				if (Preference.getBoolean(java.lang.Class.FromType(typeof(CStudyListForm)), "DisplayPresentationSeries", false))
				{
					XmlNodeList presentationStateContainerList = studyNode.SelectNodes("PR_Series/PRESENTATION");
					for (int l = 0; l < presentationStateContainerList.Count; l++)
					{
						XmlNode originalImageNode = presentationStateContainerList.Item(l);

						//check for flag to add p-file to jpwb8 xml
						XmlNode displaySeriesNode = originalImageNode.ParentNode.SelectSingleNode("ClientNode");
						// The SELECTED="N" check is made on the parent PR_Series, so all documents
						// of an unselected series are skipped.
						if(displaySeriesNode != null && displaySeriesNode.Attributes.GetNamedItem("SELECTED")!=null && displaySeriesNode.Attributes.GetNamedItem("SELECTED").Value.Equals("N"))
						{
							continue;
						}
						// One SERIES is made per PRESENTATION, so a PR_Series holding two
						// documents yields two SERIES elements with the same copied attributes.
						XmlElement seriesNode = xmldocument.CreateElement("SERIES");

						// copy all series attributes
						for(int m = 0; m < originalImageNode.ParentNode.Attributes.Count; m++){
							XmlAttribute newAttribute = (XmlAttribute)originalImageNode.ParentNode.Attributes.Item(m);
							// Parent attributes are copied raw via InnerXml without EncodedBase64,
							// unlike image series.
							seriesNode.SetAttribute(newAttribute.Name, newAttribute.InnerXml);
						}

						// copy att DICOM data
						XmlNode attrNode = xmldocument.ImportNode(originalImageNode, true);

						seriesNode.AppendChild(attrNode);

						// add new series child to the study
						studyNode2.AppendChild(seriesNode);
					}
				} // end if display presentation state in select images 

				// SR documents follow the same per-document SERIES pattern, gated by the
				// DisplaySRSeries preference (default false).
				if (Preference.getBoolean(java.lang.Class.FromType(typeof(CStudyListForm)),"DisplaySRSeries",false))
				{
					// check for SR items and process them
					XmlNodeList structreportContainerList = studyNode.SelectNodes("SR_Series/DOCUMENT");
					for (int l = 0; l < structreportContainerList.Count; l++)
					{
						XmlNode originalImageNode = structreportContainerList.Item(l);

						//check for flag to add p-file to jpwb8 xml
						XmlNode displaySeriesNode = originalImageNode.ParentNode.SelectSingleNode("ClientNode");
						if(displaySeriesNode != null && displaySeriesNode.Attributes.GetNamedItem("SELECTED")!=null && displaySeriesNode.Attributes.GetNamedItem("SELECTED").Value.Equals("N"))
						{
							continue;
						}
						XmlElement seriesNode = xmldocument.CreateElement("SERIES");

						// copy all series attributes
						for(int m = 0; m < originalImageNode.ParentNode.Attributes.Count; m++)
						{
							XmlAttribute newAttribute = (XmlAttribute)originalImageNode.ParentNode.Attributes.Item(m);
							seriesNode.SetAttribute(newAttribute.Name, newAttribute.InnerXml);
						}

						// copy att DICOM data
						XmlNode attrNode = xmldocument.ImportNode(originalImageNode, true);

						seriesNode.AppendChild(attrNode);

						// add new series child to the study
						studyNode2.AppendChild(seriesNode);
					}
				} // end if display sr series in selected study 

				// check for KO items and process them
				XmlNodeList kinodeContainerList = studyNode.SelectNodes("KO_Series/DOCUMENT");
				for (int l = 0; l < kinodeContainerList.Count; l++)
				{
					XmlNode originalImageNode = kinodeContainerList.Item(l);

					//check for flag to add p-file to jpwb8 xml
					XmlNode displaySeriesNode = originalImageNode.ParentNode.SelectSingleNode("ClientNode");
					if(displaySeriesNode != null && displaySeriesNode.Attributes.GetNamedItem("SELECTED")!=null && displaySeriesNode.Attributes.GetNamedItem("SELECTED").Value.Equals("N"))
					{
						continue;
					}
					XmlElement seriesNode = xmldocument.CreateElement("SERIES");

					// copy all series attributes
					for(int m = 0; m < originalImageNode.ParentNode.Attributes.Count; m++)
					{
						XmlAttribute newAttribute = (XmlAttribute)originalImageNode.ParentNode.Attributes.Item(m);
						seriesNode.SetAttribute(newAttribute.Name, newAttribute.InnerXml);
					}

					// copy att DICOM data
					XmlNode attrNode = xmldocument.ImportNode(originalImageNode, true);

					seriesNode.AppendChild(attrNode);

					// add new series child to the study
					studyNode2.AppendChild(seriesNode);
				}

				// Add the Study node to the Patient node
				patientNode.AppendChild(studyNode2);

				// Add Patient node if just created
				if(bValidStudy==true)
				{
					patientsNode.AppendChild(patientNode);
				}
			}

			if(bDataSourceIsDcmDir)
			{
				XmlAttribute tagged = xmldocument.CreateAttribute("ONLY_TAGGED_IMAGES");
				tagged.InnerText="Y";
				patientsNode.Attributes.Append(tagged);
			}

			return patientsNode.OuterXml;
		}//end GetXmlString()

		/// <summary>
		/// Returns base64 of the input's bytes in the system default ANSI code page for the listed
		/// tags, and the input unchanged for any other tag; e.g. tag T00100010 with "AB" gives
		/// bytes 41 42 and the result "QUI=".
		/// </summary>
		private string GetEncodedString(string tag,string input){
			string encodedString;

			if(tag.Equals("T00100010") ||
			   tag.Equals("T00080090") ||
			   tag.Equals("T00081060") ||
			   tag.Equals("T00080050") ||
			   tag.Equals("T00080070") ||
			   tag.Equals("T00080080") ||
			   tag.Equals("T00080081") ||
			   tag.Equals("T00080092") ||
			   tag.Equals("T00081010") ||
			   tag.Equals("T00081030") ||
			   tag.Equals("T0008103E") ||
			   tag.Equals("T00081048") ||
			   tag.Equals("T00081050") ||
			   tag.Equals("T00081070") ||
			   tag.Equals("T00081090") ||
			   tag.Equals("T00100020") ||
			   tag.Equals("T00200010") ||
			   tag.Equals("T00181030") ||
			   tag.Equals("T00081040") ||
			   tag.Equals("T00081080") ||
			   tag.Equals("T00324000")
			   )
			{
				System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(0);   // ANSI

				encodedString = Convert.ToBase64String(encoding.GetBytes(input));
			}
			else
			{
				encodedString = input;
			}

			return encodedString;
		}

		/// <summary>
		/// Clears T00651020 on every previously locked study that still has it, then marks each
		/// currently selected study "LOCKED" and records it. Unlocking comes first so that a study
		/// still selected ends up locked again.
		/// </summary>
		private void lockStudies(){
			java.util.Iterator iter = lockedStudies.iterator();
			XmlElement study;
			while(iter.hasNext()){
				study = (XmlElement)iter.next();
				if(study.HasAttribute("T00651020")){
					study.SetAttribute("T00651020", "");
				}
			}
			lockedStudies.clear();
			IEnumerator i = m_DataListView.GetSelectedXmlNodes().Values.GetEnumerator();
			while (i.MoveNext())
			{
				XmlElement element = (XmlElement) i.Current;
				element.SetAttribute("T00651020", "LOCKED");
				lockedStudies.add(element);
			}
		}

		public static string PatientXPath(string strPatientName,string strPatientId)
		{
			// Resolve quotes in patient name

			string strPatientXPath = String.Empty;

			if(strPatientName != null && strPatientName.Length > 0)
			{
				String strEncPatName = "";
				// An XPath literal delimited by double quotes cannot hold one, so both sides swap
				// it for '?'. For example, O"Neil becomes translate(@T00100010,'"','?') =
				// "O?Neil"; a stored '?' in that position matches too.
				if(strPatientName.IndexOf("\"") >= 0)
				{
					strEncPatName = strPatientName.Replace('"', '?');
					strPatientXPath = "translate(@T00100010,'\"','?') = \"" + strEncPatName + "\"";
				}
				else
				{
					strPatientXPath = "@T00100010 = \"" + strPatientName + "\"";
				}	
			}

			if(strPatientId != null && strPatientId.Length > 0)
			{
				if(strPatientXPath.Length > 0)
				{
					strPatientXPath = strPatientXPath + " and ";
				}

				String strEncPatId = "";
				if(strPatientId.IndexOf("\"") >= 0)
				{
					strEncPatId = strPatientId.Replace('"', '?');
					strPatientXPath = strPatientXPath + "translate(@T00100020,'\"','?') = \"" + strEncPatId + "\"";
				}
				else
				{
					strPatientXPath = strPatientXPath + "@T00100020 = \"" + strPatientId + "\"";
				}	
			}

			return strPatientXPath;
		}

		public virtual void  UpdateDisplayedStudiesNumber()
		{
			System.String strDisplayed = "";

			// Update displayed entries
			int iDisplayed = m_DataListView.get_Items().Count;
			// With zero items the panel is set to empty text rather than a zero count.
			if (iDisplayed > 0)
			{
				strDisplayed = getStringResource("Displayed") + " " + iDisplayed;
			}
			m_SBDisplayedItemsPanel.Text = strDisplayed;
		}

		/**
		 * Action taken when the STAT flag changes in the StudyListBrowser
		 */public virtual void  UpdateSTATStudiesNumber()
		{
			System.String strSTAT = "";
			// Update stat entries
			int iSTAT = m_DataListView.getHighPriorityItemsCount();
			if (iSTAT > 0)
			{
				strSTAT = getStringResource("Stat") + " " + iSTAT;
			}
			m_SBSTATItemsPanel.Text = strSTAT;
			// Update forces the status bar to repaint immediately instead of waiting for the next
			// paint cycle.
			m_SBSTATItemsPanel.Parent.Update();
		}

		/**
		 *This method will update the count of selected studies
		 */
		public virtual void  UpdateSelectedStudiesNumber(java.lang.Boolean bUpdateSeriesList)
		{
			// Refreshes the series list and the individual enable rules before the count-based
			// button changes below.
			DisplaySeriesList();

			updateLoadEnabled();
			updateDeleteEnabled();
			updateEditPatientEnabled();
			updateClearSelectionEnabled();
			updateSelectSamePatientEnabled();

			string strSelected = "";
			// Update selected entries
			int iSelected = m_DataListView.get_SelectedItems().Count;
			if (iSelected > 0)
			{
				strSelected = getStringResource("Selected") + " " + iSelected;
				if (!m_Interrupt.Enabled)
				{
					m_Interrupt.Enabled = true;
				}
				// The panel's previous text serves as the previous selection state. Empty means
				// nothing was selected before, so the load, archive, clear and priors buttons are
				// enabled only on the change from none to some.
				if (m_SBSelectedItemsPanel.Text.Length == 0)
				{
					m_LoadBtn.Enabled = true;
					m_ArchiveBtn.Enabled = true;

					m_ClearAll.Enabled = true;

					m_GetAllPriors.Enabled = true;
				}
			}

			// The reverse change, from some to none, disables them plus interrupt and export; the
			// panel text must therefore be written only after both checks.
			if (m_SBSelectedItemsPanel.Text.Length > 0 && strSelected.Length == 0)
			{
				m_LoadBtn.Enabled = false;
				m_ArchiveBtn.Enabled = false;
				m_ClearAll.Enabled = false;

				m_GetAllPriors.Enabled = false;

				m_Interrupt.Enabled = false;
				m_ExportStudiesMenuItem.Enabled = false;

			}
			if (!m_SBSelectedItemsPanel.Text.Equals(strSelected))
			{
				m_SBSelectedItemsPanel.Text = strSelected;
			}
		}

		/**
		 * Display current quick filter settings
		 */
		public virtual void  UpdateQuickFilterInfo(System.String strQuickFilterInfo)
		{
			// The suffix is appended only to non-empty filter text, so an empty filter clears the
			// panel.
			if (strQuickFilterInfo.Length != 0)
			{
				strQuickFilterInfo = strQuickFilterInfo + " " + getStringResource("QuickFilterInfoSuffix");
			}
			m_SBInfoPanel.Text = strQuickFilterInfo;
			m_SBInfoPanel.Parent.Update();
		}

		private void  QueryInProcess(bool bStatus)
		{
			m_bQueryInProcess = bStatus;
			// Resets the spinner position that ProgressIndicatorUpdate advances, and clears the
			// lengthy-operation notice when a query ends.
			m_SBQueryInProcessPanel.Text = "0";
			if (!bStatus)
			{
				m_strLengthyOpNotif = "";
			}
		}


		public virtual bool IsQueryInProcess()
		{
			return m_bQueryInProcess;
		}

		private void ProgressIndicatorUpdate()
		{
			// Parses the panel text, so it must always hold an integer. The value cycles
			// 1..INDICATORS: starting from "0" it shows 1, and at INDICATORS it wraps back to 1.
			int iIndicator = (Convert.ToInt32(m_SBQueryInProcessPanel.Text) + 1);
			if (iIndicator > INDICATORS)
			{
				iIndicator = iIndicator - INDICATORS;
			}
			m_SBQueryInProcessPanel.Text = java.lang.Integer.toString(iIndicator);
		}

		/// <summary>
		/// Joins the values with a trailing space after each, using current-culture number
		/// formatting; e.g. {1.5, 2} gives "1.5 2 ".
		/// </summary>
		private string ArrayToString(double[] array){

			string res="";
			for(int i=0; i<array.Length; i++){
				res+=Convert.ToString(array[i])+" ";
			}
			return res;
		}

		/**
		 * Action performed when the study list is clicked
		 *
		 */
		private void  DataListView_Click(System.Object sender, System.EventArgs e)
		{
			DisplaySeriesList();
		}

		/**
		 * Action performed when one of the menu items in the context menu is selected
		 * The method will retrieve the selected menu item name and query this form
		 * with the name of the method to be called. If the method exists the handling method will 
		 * be called
		 *
		 */
		private void  ContextMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			CMenuItem menuItem = null;
			// The sender is either the CMenuItem itself or a submenu entry whose parent is one;
			// the handler name always comes from the CMenuItem.
			if (sender is CMenuItem)
			{
				menuItem = (CMenuItem) sender;
			}
			else if (((System.Windows.Forms.MenuItem) sender).Parent is CMenuItem)
			{
				menuItem = (CMenuItem) ((System.Windows.Forms.MenuItem) sender).Parent;
			}

			if (menuItem == null)
			{
				return ; // nothing else to do
			}

			String eventName = menuItem.GetExternalEventHandlerName("Click");
			if (eventName != null)
			{
				System.Reflection.MethodInfo methInfo;
				Type typeInfo= this.GetType();
				// GetMethod finds only public methods of the runtime type. The handler is called
				// only when something is selected, with the first selected item and the clicked
				// entry's text as arguments.
				methInfo = typeInfo.GetMethod(eventName);
				if ((methInfo != null) && m_DataListView.get_SelectedItems().Count>0)
				{
					// This form is aware of a event method handler name such as LoadStudy
					methInfo.Invoke(this, new System.Object[]{m_DataListView.get_SelectedItems()[0], ((System.Windows.Forms.MenuItem) sender).Text});
				}
			} 
		}

		private void  FileMenu_Popup(System.Object sender, System.EventArgs e){

			// Load needs a selection, whereas Load All needs only a non-empty list.
			bool bEnabled = m_DataListView.get_SelectedItems().Count>0;
			m_LoadMenuItem.Enabled = bEnabled;

			bEnabled = m_DataListView.get_Items().Count>0;
			m_LoadAllMenuItem.Enabled = bEnabled;

			string directory="";

			m_ArchiveMenuItem.Text=getStringResource("ArchiveTo") + " ";

			// The archive entry shows the directory appended to its label; with no directory it is
			// hidden and disabled.
			if(directory.Length==0){
				m_ArchiveMenuItem.Enabled = false;
				m_ArchiveMenuItem.Visible = false;
			}else{
				m_ArchiveMenuItem.Text=m_ArchiveMenuItem.Text+directory;
				m_ArchiveMenuItem.Enabled = bEnabled;
			}
			m_AddStudiesToWorkListMenuItem.Enabled = false;
			m_AddStudiesToWorkListMenuItem.Visible = false;

			// The DICOM media submenu appears only with a navigator, and its P10 files entry is
			// hidden unless that navigator is a DcmNavigator.
			if(dsNavigator != null){
				m_DICOMMediaSubMenu.Visible = true;
				if(!(dsNavigator is lornevia.data.dicom.DcmNavigator)){
					m_OpenP10FilesMenuItem.Visible = false;
				}
			}else{
				m_DICOMMediaSubMenu.Visible = false;
			}

			m_TransferStudiesMenuItem.Visible = false;

			m_LoadTaggedMenuItem.Visible = false;
			m_DataSourceMenuItem.Visible = false;

		}

		private void loadMIClick(object sender, System.EventArgs e){
			lornevia.data.model.DataSet model = ((lornevia.core.Actor)m_oController).getModel();
			// The model is checked here because the string overload dereferences it without a
			// check.
			if(model != null){
				loadMIClick(((System.Windows.Forms.MenuItem)sender).Text);
			}else{
				logger.error("Failed to load:  StudyListBrowser model undefined");
			}

		}

		/// <summary>
		/// Marks the chosen entry in both load menus and stores the name as the selected and
		/// default load target in model row 0. It relabels the button as the Load resource followed
		/// by the name in parentheses, then loads all selected patients.
		/// </summary>
		private void loadMIClick(string name){
			lornevia.data.model.DataSet model = ((lornevia.core.Actor)m_oController).getModel();

			updateSelectedLoadMenuItem(name);

			model.setAt(StudyListBrowser.Model.loadButtonSelected, 0, name);
			model.setAt(StudyListBrowser.Model.loadButtonDefault, 0, name);
			m_LoadBtn.Text = getStringResource("Load") + " (" + name + ")";
			LoadAllSelectedPatients();
		}

		/// <summary>
		/// Matching is by exact text, so every entry in either menu with that text gets checked and
		/// all others are unchecked.
		/// </summary>
		private void updateSelectedLoadMenuItem(string selectedLoadMenuItemName){
			IEnumerator iter = m_LoadMenuItem.MenuItems.GetEnumerator();
			while(iter.MoveNext()){
				System.Windows.Forms.MenuItem loadMenuItem = (System.Windows.Forms.MenuItem)iter.Current;
				loadMenuItem.Checked=false;
				if(selectedLoadMenuItemName.Equals(loadMenuItem.Text)){
					loadMenuItem.Checked=true;
				}
			}
			IEnumerator iter2 =  m_LoadContextMenu.MenuItems.GetEnumerator();
			while(iter2.MoveNext()){
				System.Windows.Forms.MenuItem loadMenuItem = (System.Windows.Forms.MenuItem)iter2.Current;
				loadMenuItem.Checked=false;
				if(selectedLoadMenuItemName.Equals(loadMenuItem.Text)){
					loadMenuItem.Checked=true;
				}
			}
		}

		private void  CloseMenuItem_Click(System.Object sender, System.EventArgs e){
			bool allow;
			// The shutdown manager decides only when the model flag is set and the manager is
			// bound; otherwise the user answers a Yes/No confirmation.
			if( getModel().getBooleanAt(StudyListBrowser.Model.notifyShutdownManagerOnExit, 0, false) && lornevia.core.ContextBroker.isBound("@Application.ShutdownManager") ){
				lornevia.application.core.interfaces.ShutdownManager mdm = (lornevia.application.core.interfaces.ShutdownManager)lornevia.core.ContextBroker.bindToObject("@Application.ShutdownManager");
				allow = mdm.canShutdown(true);
			}else{
				System.String message = getStringResource("QuitConfirmationMessage");
				System.String caption = getStringResource("QuitCaption");
				allow = (System.Windows.Forms.MessageBox.Show(this, message, caption , System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question).Equals(System.Windows.Forms.DialogResult.Yes));
			}


			if(allow==true)
			{
				// Check if the controller knows about the event handler name
				System.Reflection.MethodInfo methInfo;
				Type typeInfo = m_oController.GetType();
				// If the controller has no public StudyListFormCloseInvoke, an allowed close does
				// nothing further.
				methInfo = typeInfo.GetMethod("StudyListFormCloseInvoke");
				if (methInfo != null)
				{
					// The current controller is aware of a event method handler name such as LoadStudy
					methInfo.Invoke(m_oController, null);
				}		
			}

		}

		private void  EditMenu_Popup(System.Object sender, System.EventArgs e)
		{
			// Without a navigator the menu keeps whatever state it had from earlier.
			if (dsNavigator == null)
			{
				return ;
			}

			// With bEnable false, Mark As and its separator are hidden and the menu is not
			// populated.
			bool bEnable = false;
			// don't support mark as ... feature right now
			m_MarkAsMenuItem.Visible = bEnable;
			menuItem5.Visible = bEnable; // separator between mark as, and delete
			if (bEnable)
			{
				PopulateMarkAsMenu();
			}

			m_DeleteMenuItem.Visible = Enable_ListViewItem_DeleteStudy().booleanValue();

			bool bSelectedStudies = (m_DataListView.get_SelectedItems().Count > 0);

			// Write operations (mark as, delete, merge, edit patient) are enabled only for a
			// DbsNavigator with a selection.
			bool bEnableWriteOps = false;
			if (dsNavigator is lornevia.data.dbs.DbsNavigator)
				bEnableWriteOps = bSelectedStudies;

			m_SelectSameMenuItem.Enabled = bSelectedStudies;
			m_MarkAsMenuItem.Enabled = bEnableWriteOps;
			m_DeleteMenuItem.Enabled = bEnableWriteOps;
			m_ClearSelectionMenuItem.Enabled = bSelectedStudies;

			// Visibility is reset to true first so that the following checks reduce it to the
			// Enable_ results each time the menu opens.
			m_MergePatientsMenuItem.Visible = true; 
			m_EditPatientMenuItem.Visible = true;
			m_Separator.Visible = true;

			// the EditPatientMenuItem, MergePatientsMenuItem and Separator should only be visible if 
			// the EditPatient and MergePatients are not permanently disabled
			if (m_EditPatientMenuItem.Visible == true)
				m_EditPatientMenuItem.Visible = (Enable_ListViewItem_EditPatient().booleanValue());

			if (m_MergePatientsMenuItem.Visible == true)
				m_MergePatientsMenuItem.Visible = (Enable_ListViewItem_MergePatient().booleanValue());

			// The separator shows only when both the items it separates are visible.
			m_Separator.Visible = (m_EditPatientMenuItem.Visible && m_MergePatientsMenuItem.Visible);

			m_MergePatientsMenuItem.Enabled =  bEnableWriteOps;

			if (bEnableWriteOps == true)
			{
				// only enable EditPatientMenu when a items are selected
				m_EditPatientMenuItem.Enabled = (m_DataListView.get_SelectedItems().Count==1);
			}
			else
			{
				// disable EditPatientMenu since no items are selected
				m_EditPatientMenuItem.Enabled = false;
			}
		}

		private void  MarkAs_Popup(System.Object sender, System.EventArgs e)
		{
			// Populate value from config file
			PopulateMarkAsMenu();
		}

		private void  PopulateMarkAsMenu()
		{
			// Clear existing entries
			m_MarkAsMenuItem.MenuItems.Clear();

			string strFilename;
			strFilename = ConfigUtil.GetFile("MultipleValueAttributesList.xml");
			if (!new java.io.File(strFilename).exists())
			{
				logger.error("Could not find MultipleValueAttributesList.xml");
			}
			else
			{
				XmlDocument xmldocument = new XmlDocument();
				// A null XmlResolver stops Load from fetching external DTDs or entities referenced
				// by the file.
				xmldocument.XmlResolver = null;
				xmldocument.Load(strFilename);

				string strXPath;
				strXPath = "Lists/T00652093/Item";

				XmlNodeList itemNodeList = xmldocument.SelectNodes(strXPath);
				for (int i=0; i<itemNodeList.Count; i++)
				{
					XmlNode itemNode = itemNodeList.Item(i);

					string strAlias;
					// The Alias attribute takes precedence over the item's text as the menu label.
					if (itemNode.Attributes.GetNamedItem("Alias") != null)
					{
						strAlias = itemNode.Attributes.GetNamedItem("Alias").Value;
					}
					else
					{
						strAlias = itemNode.InnerText;
					}
					m_MarkAsMenuItem.MenuItems.Add(strAlias);
				}

				// Add custom tags from the extended config file
				string strConfigFile = ConfigUtil.GetFile("ExtendedReviewStatus.xml");

				// The extended file is read only when the base file exists. Load replaces the
				// document contents, and these items use their inner text with no alias lookup.
				if (!new java.io.File(strConfigFile).exists())
				{
					logger.error("Could not find ExtendedReviewStatus.xml");
				}
				else
				{
					xmldocument.Load(strConfigFile);

					XmlNodeList itemList = xmldocument.SelectNodes(strXPath);
					for(int i=0; i<itemList.Count; i++)
					{
						XmlNode nodeItem = itemList.Item(i);
						m_MarkAsMenuItem.MenuItems.Add(nodeItem.InnerText);
					}

				}
			}
		}
		private void  DeleteMenu_Click(System.Object sender, System.EventArgs e)
		{
			DeleteStudies(m_DataListView.get_SelectedItems());
		}
		private void  EditPatientMenu_Click(System.Object sender, System.EventArgs e)
		{
			// Uses only the first selected item; the edit menu is enabled only when exactly one is
			// selected.
			EditPatient(m_DataListView.get_SelectedItems()[0]);
		}

		/**
		* This method will find if the patient is already open based upon 
		* the patient's name and id
		* @param patientID The patient Id
		* @param patientName The patient name
		* @return found true if yes, false if not
		*/
		public virtual java.lang.Boolean FindPatient(String patientID, String patientName){

			// Queries "Patient" elements under m_XmlRootNode with unencoded values, unlike the
			// encoded PATIENT lookup in GetXmlString.
			String patientXPath = "Patient[" + PatientXPath(patientName, patientID)+ "]";			
			XmlElement patientNode =(XmlElement)m_XmlRootNode.SelectSingleNode(patientXPath);

			java.lang.Boolean res;
			if(patientNode!=null){
				res = new java.lang.Boolean(true);
				return res;
			}else{
				res = new java.lang.Boolean(false);
				return res;	
			}
		}

		private void  MergePatientsMenu_Click(System.Object sender, System.EventArgs e)
		{
			MergePatients(m_DataListView.get_SelectedItems());
		}

		/// <summary>
		/// Each list item's Tag is a study node whose parent holds the patient attributes. It
		/// returns true at the first item whose name and id both equal patInfo's values by exact,
		/// case-sensitive comparison.
		/// </summary>
		private bool isPatientInList(System.Collections.IList list, MergePatientForm.MergePatientInfo patInfo){

			for(int i=0; i<list.Count; i++){
				System.Windows.Forms.ListViewItem patItem = (System.Windows.Forms.ListViewItem)list[i];
				XmlNode xmlStudyNode = (XmlNode)patItem.Tag;
				XmlNode xmlPatientNode = xmlStudyNode.ParentNode;
				String patientName = retrieveStringValue(xmlPatientNode, "T00100010");
				String patientId = retrieveStringValue(xmlPatientNode, "T00100020");

				if(patientName.Equals(patInfo.getPatientName()) && 
					patientId.Equals(patInfo.getPatientID()) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns "" both when the node has no attribute map and when the attribute is missing, so
		/// callers can compare results without null checks.
		/// </summary>
		private static String retrieveStringValue(XmlNode dataNode, String strTagName){

			XmlNode xmlNode= null;			
			XmlNamedNodeMap attrMap = dataNode.Attributes;
			if (attrMap != null)
				xmlNode = attrMap.GetNamedItem(strTagName);

			return (xmlNode == null ? "":xmlNode.Value);
		}

		private void  ClearSelectionMenu_Click(System.Object sender, System.EventArgs e)
		{
			m_DataListView.ClearSelection();
			m_DataListView.Update();
		}

		private void  SelectAllMenu_Click(System.Object sender, System.EventArgs e)
		{
			m_DataListView.SelectAllItems();
		}
		private void  SelectSamePatientMenu_Click(System.Object sender, System.EventArgs e)
		{	
			// The first selected study node is the reference for matching other studies of the
			// same patient.
			m_DataListView.SelectSamePatient((XmlNode)m_DataListView.get_SelectedItems()[0].Tag);
		}	

		private void  ViewMenu_Popup(System.Object sender, System.EventArgs e)
		{
			// The expand, collapse and separator items are shown only when fetching priors is
			// enabled.
			m_ExpandAllMenuItem.Visible = Enable_ListViewItem_GetPriors().booleanValue();
			m_ExpandSelectedMenuItem.Visible = Enable_ListViewItem_GetPriors().booleanValue();
			m_CollapseAllMenuItem.Visible = Enable_ListViewItem_GetPriors().booleanValue();
			m_CollapseSelectedMenuItem.Visible = Enable_ListViewItem_GetPriors().booleanValue();
			m_ViewControlsSeparator.Visible = Enable_ListViewItem_GetPriors().booleanValue();

			m_SeriesListMenuItem.Checked = m_bSeriesListDisplayed;

			// The Selected variants additionally need at least one selected item; the check marks
			// mirror the series list and quick search visibility.
			bool bEnabled = (m_DataListView.get_SelectedItems().Count > 0);
			m_ExpandSelectedMenuItem.Enabled = bEnabled;
			m_CollapseSelectedMenuItem.Enabled = bEnabled;
			m_SearchMenuItem.Checked = m_QuickSearchCtrl.Visible;
		}

		private void  ToolbarMenu_Click(System.Object sender, System.EventArgs e)
		{

			// Hiding moves the panel up to the toolbar's top and grows it by the toolbar height;
			// showing reverses this. For example, with a 28-pixel toolbar a 400-pixel panel
			// becomes 428 and then 400 again. The sender's check mark tracks the toolbar state.
			if(m_MainTb.Visible){
				// Resize the panel with the data grid to match the rest of the form
				this.m_Panel.Location = new System.Drawing.Point(m_MainTb.Left, m_MainTb.Top);
				this.m_Panel.Size = new System.Drawing.Size(m_Panel.Size.Width, m_Panel.Size.Height+m_MainTb.Size.Height);

				m_MainTb.Hide();
				((System.Windows.Forms.MenuItem) sender).Checked=false;
			}else{
				// Resize the panel with the data grid so it does not overlap with the toolbar
				this.m_Panel.Location = new System.Drawing.Point(m_MainTb.Left, m_MainTb.Bottom);
				this.m_Panel.Size = new System.Drawing.Size(m_Panel.Size.Width, m_Panel.Size.Height-m_MainTb.Size.Height);

				m_MainTb.Show();
				((System.Windows.Forms.MenuItem) sender).Checked=true;
			}

		}

	}
}
