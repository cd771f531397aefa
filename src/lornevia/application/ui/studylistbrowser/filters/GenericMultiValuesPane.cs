/*
 * Shows the values configured for one field in MultipleValueAttributesList.xml as a checked list,
 * and keeps the shared Filter's value set for that field in step with the checks. The constructor
 * builds the controls, loads the configured values in sorted order and then calls SetFilter, which
 * checks the values the filter already holds. Check changes, the Any option and removals push an
 * add, remove or any update into m_Filter. They then call a public parameterless OnFilterModified
 * on the controller through reflection when the controller has one. Adding and removing entries
 * rewrite the XML file on disk, and removal also reads Filter.xml so it can refuse values that
 * other filters still use.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using java.io;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;
using System.Xml;

namespace lornevia.application.ui.studylistbrowser.filters
{

	/// <summary>
	/// Subclasses override getFieldIdent, which names the XML element used by every lookup, and may
	/// override getFieldName, UpdateList and GetDICOMValue.
	/// </summary>
	public abstract class GenericMultiValuesPane : UserControl
	{
		private System.Windows.Forms.Splitter splitter1;
		public System.Windows.Forms.GroupBox m_GroupBox;
		private System.Windows.Forms.Button m_SelectAll;
		private System.Windows.Forms.Button m_Remove;
		private System.Windows.Forms.Button m_Add;
		public System.Windows.Forms.Button m_ClearAll;
		public System.Windows.Forms.CheckedListBox m_List;
		public System.Windows.Forms.RadioButton m_JustThese;
		public System.Windows.Forms.RadioButton m_Any;
		private IContainer components = null;
		/// <summary>
		/// The filter being edited; SetFilter replaces it and every handler reads it.
		/// </summary>
		public Filter m_Filter;


		/// <summary>
		/// Order matters: klass and fileBase must be set before any getStringResource call, and
		/// InitializeComponent must create the controls before anything touches them. UpdateList,
		/// GetConfiguredValues and getFieldIdent are virtual and run here, so a subclass override
		/// runs before the subclass constructor body and cannot rely on its own fields yet.
		/// </summary>
		public GenericMultiValuesPane(object controller, Filter filter)
		{			
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			fileBase = "lornevia.application.ui.studylistbrowser.filters.FiltersResource";
			InitializeComponent();

			logger = Log.getLogger(this);

			m_oController = controller;
			// When UpdateList returns false, the Add and Remove buttons are hidden; the base
			// version returns true.
			if (!UpdateList())
			{
				m_Add.Visible = false;
				m_Remove.Visible = false;
			}

			m_Any.CheckedChanged += new EventHandler(this.Any_CheckedChanged);
			m_JustThese.CheckedChanged += new EventHandler(this.JustThese_CheckedChanged);
			// The list is filled before SetFilter so that SelectData can match the filter's values
			// against existing items.
			ArrayList data=GetConfiguredValues();
			m_List.Items.AddRange(data.ToArray());
			SetFilter(filter);
		}

		/// <summary>
		/// Kept as a plain object; it is used only to look up and invoke OnFilterModified by
		/// reflection.
		/// </summary>
		private object m_oController = null;

		private lornevia.application.core.interfaces.Logger logger;

		/// <summary>
		/// klass and fileBase tell the resource manager where this pane's strings are found.
		/// </summary>
		private java.lang.Class klass;
		private string fileBase;
		
		public virtual string getStringResource(System.String key)
		{
            return getLrmInstance().getStringResource(klass, fileBase, key);
		}
		/// <summary>
		/// A one-element array shared by all panes; the array object itself also serves as the
		/// lock.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
        private static lornevia.util.LocaleResourceManager getLrmInstance()
        {
            // Double check: the outer test skips the lock once the manager is bound, and the inner
            // test makes sure only one thread binds it.
            if (lrm[0] == null)
            {
                lock (lrm)
                {
                    if (lrm[0] == null)
                    {
                        lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");

                    }
                }
            }
            return lrm[0];
        }

        /// <summary>
        /// Both handlers are detached while UpdateData re-checks items, so that restoring the
        /// checks neither writes back into the filter nor notifies the controller. The -= and +=
        /// pair leaves exactly one subscription each.
        /// </summary>
        public virtual void SetFilter(Filter filter)
		{
			this.m_Any.CheckedChanged-=new EventHandler(this.Any_CheckedChanged);
			this.m_List.ItemCheck-=new ItemCheckEventHandler(this.List_ItemCheck);

			m_Filter = filter;
			UpdateData();

			this.m_Any.CheckedChanged+=new EventHandler(this.Any_CheckedChanged);
			this.m_List.ItemCheck+=new ItemCheckEventHandler(this.List_ItemCheck);
		}

        public virtual void UpdateData()
		{
			SelectData(m_Filter.GetMultipleValues(getFieldIdent()));
		}

		/// <summary>
		/// Keeps the text after the last dot of the full type name. If there is no dot, LastIndexOf
		/// gives -1 and Substring(0) returns the whole name.
		/// </summary>
		public virtual string GetShortType()
		{
			string sType = this.GetType().ToString();
			sType = sType.Substring(sType.LastIndexOf(".") + 1);
			return sType;
		}

		/// <summary>
		/// Returns -1 if the file is missing or an Item with this exact text already exists.
		/// Otherwise it appends a new Item, saves the file and returns the new list index. The item
		/// goes to the end of the list, not to its sorted place.
		/// </summary>
		public virtual int AddEntryToList(String strValue)
		{
			XmlDocument configFile = new XmlDocument();
			String filePath = ConfigUtil.GetFile("MultipleValueAttributesList.xml");
			if (!(new java.io.File(filePath).exists()))
			{
				logger.error("Cannot find MultipleValueAttributesList.xml");
				return -1;
			}
			configFile.Load(filePath);
			String strSearchExpression = 
				String.Format("//{0}/Item[text()=\"{1}\"]",
				getFieldIdent(),
				strValue);

			XmlNode CurNode = configFile.SelectSingleNode(strSearchExpression);
			if (CurNode != null)
				return -1;
			XmlNode newValue =	configFile.CreateNode(XmlNodeType.Element,"Item","");
			newValue.InnerText = strValue;                   
			// The file must already contain an element named by getFieldIdent() to hold the new
			// Item.
			XmlNode modalitiesNode = configFile.SelectSingleNode("//"+getFieldIdent());
			modalitiesNode.AppendChild(newValue);
			configFile.Save(filePath);
			return m_List.Items.Add(strValue);
		}

		/// <summary>
		/// Items are matched by text or by Alias, because the list shows aliases, and the Item's
		/// text is what Filter.xml holds. An item may be removed only if no filter uses it, or if
		/// the single filter using it is the current one and m_Filter's values lack the item.
		/// Example: a value used by filters X and Y is kept, and sbOffFilters becomes "'X', 'Y'".
		/// </summary>
		public virtual void RemoveEntriesFromList(System.Collections.ArrayList strItemsToRemove)
		{
			StringBuilder sbOffFilters = new StringBuilder(256);
			ArrayList itemsForbiddenToRemove = new ArrayList();

			//
			// Read the MultipleValueAttributesList.xml
			//
			String listFile = ConfigUtil.GetFile("MultipleValueAttributesList.xml");
			if (!(new java.io.File(listFile).exists()))
			{
				logger.error("Could not find MultipleValueAttributesList.xml");
				return;
			}
			XmlDocument configFile = new XmlDocument();
			configFile.Load(listFile);

			//
			// Read the Filter.xml
			//
			String filterFile = ConfigUtil.GetFile("Filter.xml");
			if (!(new java.io.File(filterFile).exists()))
			{
				logger.error("Could not find Filter.xml");
				return;
			}
			XmlDocument filterDoc = new XmlDocument();
			filterDoc.Load(filterFile);

			for(int i = 0; i < strItemsToRemove.Count; i++)
			{
				String item = strItemsToRemove[i].ToString();

				StringBuilder sb = new StringBuilder(100);
				sb.AppendFormat("//{0}/Item[text()=\"{1}\" or @Alias=\"{2}\"]",getFieldIdent(),item,item);
				XmlNode itemNode = configFile.SelectSingleNode(sb.ToString());
				String itemValue = itemNode.InnerText;

				// The builder is reused: it is cleared and then rebuilt as the Filter.xml query.
				sb.Remove(0,sb.Length);
				sb.AppendFormat("//Filters/Filter/{0}[text()=\"{1}\"]", getFieldIdent(),itemValue);
				//
				// Then check the Filter.xml if it is not used to filter any attribute except current pane
				//
				XmlNodeList filterList = filterDoc.SelectNodes(sb.ToString());
				if (!(filterList.Count == 0 ||(filterList.Count==1&&filterList.Item(0).ParentNode.Attributes.GetNamedItem("Name").Value.Equals(m_Filter.getName())&&!m_Filter.GetMultipleValues(getFieldIdent()).Contains(item))))
				{
					for (int j = 0; j < filterList.Count; j++)
					{
						XmlNode item1 = filterList.Item(j);
						XmlNode filter = item1.ParentNode;
						String filterName = StudyListXmlUtil.getItem(filter, "Name");
						if (null != filterName)
						{
							if(sbOffFilters.Length!=0)
							{
								sbOffFilters.Append(", ");
							}
							sbOffFilters.Append("'");
							sbOffFilters.Append(filterName);
							sbOffFilters.Append("'");
						}
					}
					itemsForbiddenToRemove.Add(item);
					continue;
				}

				//
				// Remove item from MultipleValueAttributesList.xml
				//
				XmlNode modalitiesNode = configFile.SelectSingleNode("//"+getFieldIdent());
				modalitiesNode.RemoveChild(itemNode);
                // The file is saved after each removal, so earlier removals persist even if a
                // later item fails.
                configFile.Save(listFile);
                //
                // Remove item from the pane
                //
                int itemIndex = m_List.Items.IndexOf(item);
                // When a checked item is removed, the filter update and controller notification
                // are made here explicitly, before the item leaves the list.
                if (itemIndex >= 0 && m_List.CheckedIndices.Contains(itemIndex))
                {
                    m_Filter.UpdateField(getFieldIdent(),Filter.FilterUpdateType.FUT_Remove,GetDICOMValue(item),true);

                    //notify that one item has been unchecked
                    System.Type type = m_oController.GetType();
                    System.Reflection.MethodInfo onModified= type.GetMethod("OnFilterModified");
                    if(null!=onModified)
                    {
                        onModified.Invoke(m_oController,new object[]{});
                    }  
                }
                m_List.Items.Remove(item);
			}

			// Blocked items are taken out of the caller's list, so afterwards that list holds only
			// what was really removed. The message receives them as {0} and the names of the
			// filters using them as {1}.
			if (itemsForbiddenToRemove.Count > 0)
			{
				StringBuilder sb1 = new StringBuilder(256);

				for (int i = 0; i < itemsForbiddenToRemove.Count; i++)
				{
					String item = itemsForbiddenToRemove[i].ToString();
					strItemsToRemove.Remove(item);
					if (sb1.Length != 0)
					{
						sb1.Append(", ");
					}
					sb1.Append(item);
				}

				String resMessage = getStringResource("ForbiddenItemToRemove");
				resMessage = String.Format(resMessage, sb1.ToString(), sbOffFilters.ToString());
				String resTitle = getStringResource("Information");
				MessageBox.Show(this, resMessage, resTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Returns null if the file is missing. Each Item contributes its Alias when it has one and
		/// its text otherwise, and the result is sorted with getComparer().
		/// </summary>
		public virtual ArrayList GetConfiguredValues()
		{
			String filePath = ConfigUtil.GetFile("MultipleValueAttributesList.xml");
			if (!(new java.io.File(filePath).exists()))
			{
				logger.error("Could not find MultipleValueAttributesList.xml");
				return null;
			}
			
			String strSearchExpression = String.Format("//{0}/Item", getFieldIdent());
			XmlDocument configFile = new XmlDocument();
			configFile.Load(filePath);
			XmlNodeList listNodes = configFile.SelectNodes(strSearchExpression);
			ArrayList list = new ArrayList(listNodes.Count);
			for (int i = 0; i < listNodes.Count; i++)
			{
				XmlNode itemNode = listNodes.Item(i);
				String itemValue;
				if( itemNode.Attributes.GetNamedItem("Alias")!=null)
				{
					itemValue= itemNode.Attributes.GetNamedItem("Alias").Value;
				}
				else
					itemValue =itemNode.InnerText;
				list.Add(itemValue);
			}
			list.Sort(getComparer());
			return list;
		}

		public virtual IComparer  getComparer()
		{
			StringComparer stringComparer = new StringComparer(this);
			return stringComparer;
		}
		/// <summary>
		/// Orders items by String.Compare on their ToString text.
		/// </summary>
		private class StringComparer : IComparer
		{
			private GenericMultiValuesPane enclosingInstance;


			public virtual int Compare(object obj1, object obj2)
			{
				return System.String.Compare(obj1.ToString(), obj2.ToString());
			}

			internal StringComparer(GenericMultiValuesPane enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}

		public virtual string getFieldName()
		{
			return System.String.Empty;
		}

		/// <summary>
		/// The base version returns an empty identifier; subclasses supply the element name.
		/// </summary>
		public virtual string getFieldIdent()
		{
			return System.String.Empty;
		}

		public virtual bool UpdateList()
		{
			return true;
		}
		/// <summary>
		/// Example: with valueList ["CT","XX"] and a list holding only "CT", CT is checked by
		/// exact, case-sensitive match. XX goes through AddEntryToList and is checked if that
		/// returns an index. An empty valueList selects Any and disables the list.
		/// </summary>
		public virtual void SelectData(System.Collections.ArrayList valueList)
		{

			// Unchecking shrinks CheckedIndices, so the loop runs from its end and every item
			// checked before is unchecked.
			for (int i = m_List.CheckedIndices.Count - 1; i >= 0; i--)
			{
				int Index = m_List.CheckedIndices[i];
				m_List.SetItemChecked(Index, false);
			}

			if (valueList.Count==0)
			{
				m_Any.Checked = true;
				m_List.Enabled = false;
			}
			else
			{
				m_List.Enabled = true;
				m_JustThese.Checked = true;
				//check for null value or mispelled items
				for(int i=0;i<valueList.Count;i++)
				{
					String str=valueList[i].ToString();
					bool exist=false;
					// The inner scan stops at the first matching item.
					for(int j=0;j<m_List.Items.Count&&!exist;j++)
					{
						if(m_List.Items[j].ToString().Equals(str))
						{
							m_List.SetItemChecked(j, true);
							exist=true;
						}
					}
					if(!exist)
					{
						int index=AddEntryToList(valueList[i].ToString());
						if(index>=0)
							m_List.SetItemChecked(index, true);
					}
				}
			}
		}		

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericMultiValuesPane));
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.m_GroupBox = new System.Windows.Forms.GroupBox();
			this.m_SelectAll = new System.Windows.Forms.Button();
			this.m_Remove = new System.Windows.Forms.Button();
			this.m_Add = new System.Windows.Forms.Button();
			this.m_ClearAll = new System.Windows.Forms.Button();
			this.m_List = new System.Windows.Forms.CheckedListBox();
			this.m_JustThese = new System.Windows.Forms.RadioButton();
			this.m_Any = new System.Windows.Forms.RadioButton();
			this.m_GroupBox.SuspendLayout();
			this.SuspendLayout();

			resources.ApplyResources(this.splitter1, "splitter1");
			this.splitter1.Name = "splitter1";
			this.splitter1.TabStop = false;

			resources.ApplyResources(this.m_GroupBox, "m_GroupBox");
			this.m_GroupBox.Controls.Add(this.m_SelectAll);
			this.m_GroupBox.Controls.Add(this.m_Remove);
			this.m_GroupBox.Controls.Add(this.m_Add);
			this.m_GroupBox.Controls.Add(this.m_ClearAll);
			this.m_GroupBox.Controls.Add(this.m_List);
			this.m_GroupBox.Controls.Add(this.m_JustThese);
			this.m_GroupBox.Controls.Add(this.m_Any);
			this.m_GroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_GroupBox.Name = "m_GroupBox";
			this.m_GroupBox.TabStop = false;

			resources.ApplyResources(this.m_SelectAll, "m_SelectAll");
			this.m_SelectAll.Name = "m_SelectAll";
			this.m_SelectAll.Click += new System.EventHandler(this.m_SelectAll_Click);

			resources.ApplyResources(this.m_Remove, "m_Remove");
			this.m_Remove.Name = "m_Remove";
			this.m_Remove.Click += new System.EventHandler(this.m_Remove_Click);

			resources.ApplyResources(this.m_Add, "m_Add");
			this.m_Add.Name = "m_Add";
			this.m_Add.Click += new System.EventHandler(this.m_Add_Click);

			resources.ApplyResources(this.m_ClearAll, "m_ClearAll");
			this.m_ClearAll.Name = "m_ClearAll";
			this.m_ClearAll.Click += new System.EventHandler(this.m_ClearAll_Click);

			resources.ApplyResources(this.m_List, "m_List");
			this.m_List.BackColor = System.Drawing.SystemColors.Window;
			this.m_List.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_List.CheckOnClick = true;
			this.m_List.Name = "m_List";
			this.m_List.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.m_List.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.List_ItemCheck);

			resources.ApplyResources(this.m_JustThese, "m_JustThese");
			this.m_JustThese.Name = "m_JustThese";

			resources.ApplyResources(this.m_Any, "m_Any");
			this.m_Any.Name = "m_Any";

			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.m_GroupBox);
			this.Name = "GenericMultiValuesPane";
			resources.ApplyResources(this, "$this");
			this.m_GroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each uncheck raises ItemCheck, which sends one removal per item. Setting m_Any then
		/// triggers Any_CheckedChanged only if it was not already checked.
		/// </summary>
		private void m_ClearAll_Click(object sender, System.EventArgs e)
		{
			int i;
			for (i = 0; i < m_List.Items.Count; i++)
			{
				m_List.SetItemChecked(i, false);
			}
			m_Any.Checked = true;
		}

		/// <summary>
		/// Acts only when Any becomes checked. With the ItemCheck handler attached, unchecking
		/// sends a removal for each checked item, and FUT_Any is then sent with an empty value.
		/// </summary>
		private void Any_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_Any.Checked) 
			{
				int i;
				for ( i = 0; i < m_List.Items.Count; i++)
				{
					m_List.SetItemChecked(i, false);
				}
				m_List.Enabled = false;
				m_Filter.UpdateField(getFieldIdent(),Filter.FilterUpdateType.FUT_Any,"",true);

                //notify that one item has been unchecked
                System.Type type = m_oController.GetType();
                System.Reflection.MethodInfo onModified= type.GetMethod("OnFilterModified");
                if(null!=onModified)
                {
                    onModified.Invoke(m_oController,new object[]{});
                }
            }
		}

		/// <summary>
		/// Only enables the list; the filter changes when items are checked.
		/// </summary>
		private void JustThese_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_JustThese.Checked) 
			{
				m_List.Enabled = true;
			}
		}

		/// <summary>
		/// The dialog opens in screen coordinates just below the list's bottom-left corner.
		/// </summary>
		public virtual void m_Add_Click(System.Object sender, System.EventArgs e)
		{
            try
            {
                String addButtonStr=getStringResource("Add");
                String title =addButtonStr+ " " + getFieldName();
                AddForm form=new AddForm(this,title);
                form.Location= this.PointToScreen(new Point(m_List.Left,m_List.Bottom));
                form.ShowDialog(this);
                form.Dispose();
            }
            catch (System.Exception ex)
            {
            }
			
		}
        
		/// <summary>
		/// The form receives every Item node configured for this field, not only the visible texts.
		/// </summary>
		private void m_Remove_Click(object sender, System.EventArgs e)
		{
			try 
			{
				//
				//retrieving the complet data from config file
				//
				String filePath = ConfigUtil.GetFile("MultipleValueAttributesList.xml");
				if (!(new java.io.File(filePath).exists()))
				{
					logger.error("Could not find MultipleValueAttributesList.xml");
					return;
				}

				XmlDocument configFile = new XmlDocument();
				configFile.Load(filePath);

				String strSearchExpression = String.Format("//{0}/Item", getFieldIdent());
                string removeBtnStr = getStringResource("Remove");

				RemoveForm removeForm = new RemoveForm(this,removeBtnStr+ " " +getFieldName(),configFile.SelectNodes(strSearchExpression));
				removeForm.ShowDialog();
                removeForm.Dispose();
			}
			catch(System.Exception ex)
			{
				
			}
		}

		/// <summary>
		/// JustThese is set first so the list is enabled. Each newly checked item raises ItemCheck
		/// and adds its value to the filter.
		/// </summary>
		private void m_SelectAll_Click(object sender, System.EventArgs e)
		{
			m_JustThese.Checked = true;

			for (int i = 0; i < m_List.Items.Count; i++)
			{
				if(!m_List.CheckedItems.Contains(m_List.Items[i]))
				{
					m_List.SetItemChecked(i, true);
				}
			}
		}

		
		/// <summary>
		/// ItemCheck fires before the state changes, so e.NewValue, not the list's current state,
		/// decides between add and remove. The value passes through GetDICOMValue first.
		/// </summary>
		private void List_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			string item = m_List.Items[e.Index].ToString();
			if(e.NewValue.Equals(CheckState.Unchecked))
			{
				m_Filter.UpdateField(getFieldIdent(), Filter.FilterUpdateType.FUT_Remove, GetDICOMValue(item),true);
			}
			else
			{
				m_Filter.UpdateField(getFieldIdent(), Filter.FilterUpdateType.FUT_Add, GetDICOMValue(item),true);
			}

            //notify that one item has been unchecked
            System.Type type = m_oController.GetType();
            System.Reflection.MethodInfo onModified= type.GetMethod("OnFilterModified");
            if(null!=onModified)
            {
                onModified.Invoke(m_oController,new object[]{});
            }
        }

		/// <summary>
		/// The base version returns the displayed text unchanged.
		/// </summary>
		public virtual String GetDICOMValue(String strValue)
		{
			return strValue;
		}
	}

	/// <summary>
	/// The Institution pane displays sites.
	/// and belongs to the multivalueattribute pane group.
	/// </summary>
	public class InstitutionPane:GenericMultiValuesPane
	{
		/// <summary>
		/// Set only after the base constructor has finished, so getFieldName returns null while
		/// that constructor runs.
		/// </summary>
		private string m_strFieldName;

		/// <summary>
		/// Captions are replaced here from resources, after the base constructor has built the
		/// controls.
		/// </summary>
		public InstitutionPane(object controller, Filter filter):base(controller, filter)
		{
			m_strFieldName= getStringResource("InstitutionPane");
			m_GroupBox.Text=getStringResource("SelectInstitutionFilter");
			m_Any.Text=getStringResource("AnyInstitution");
			m_JustThese.Text=getStringResource("SpecificInstitution");
			Name="InstitutionPane";
		}		
		public override string getFieldName()
		{
			return m_strFieldName;
		}

		public override string getFieldIdent()
		{
			return "T00080080";
		}
	}
}
