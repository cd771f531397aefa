using System;
using System.ComponentModel;
using System.Windows.Forms;
using lornevia.util;
using lornevia.core;

namespace lornevia.application.ui.studylistbrowser.filters
{
	/// <summary>
	/// Edits the "TaggedStatus" filter field: empty for all studies, "1" for tagged only, "0" for
	/// untagged only.
	/// </summary>
	public class TaggingPane : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.RadioButton m_OnlyTagged;
		private System.Windows.Forms.RadioButton m_All;
		private System.Windows.Forms.GroupBox m_GroupBox;
		private System.Windows.Forms.RadioButton m_OnlyUntagged;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private string m_strFieldName;
		public Filter m_Filter;
		private object m_oController = null;

		// LOCALE RESOURCE MANAGER DATA
		//
		// The class's locale resource manager
		private static LocaleResourceManager [] lrm = new LocaleResourceManager [1];
		// The file in which this class's string resources reside.
		private java.lang.Class klass;
		private string fileBase = "lornevia.application.ui.studylistbrowser.filters.FiltersResource";
		// LOCALE RESOURCE MANAGER DATA END

		public TaggingPane(object controller, Filter filter)
		{
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			// 
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_strFieldName = getStringResource("TaggedStatusPane");
			m_oController = controller;
			this.SetFilter(filter);
		}

		/// <summary>
		/// returns a read-only property string for a given key. It is a
		/// convenience method.
		/// </summary>
		/// <param name="key">key to the string resource (e.g., "MyString")
		/// </param>
		/// <returns>string resource for the given key</returns>
		/// <exception cref="MissingResourceException">
		/// this exception is thrown when a string resouce cannot be found for
		/// the given key
		/// </exception>
		public virtual System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary>
		/// Returns an instance of this class's locale resource manager. If an
		/// instance does not already exist, it will create one. This method is
		/// thread safe.
		/// </summary>
		/// <returns>a locale resource manager</returns>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				lock(lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		public virtual System.String GetShortType()
		{
			System.Type myType = this.GetType();
			String typeStr = myType.ToString();
			typeStr = typeStr.Substring(typeStr.LastIndexOf(".")+1);

			return typeStr;
		}

		/// <summary>
		/// Handlers are detached while loading, so setting the radio buttons from the filter does
		/// not write the filter back or notify the controller.
		/// </summary>
		public virtual void SetFilter(Filter filter)
		{
			// make sure no action happens when updating the control
			m_All.CheckedChanged -= new System.EventHandler(this.All_Checked);
			m_OnlyTagged.CheckedChanged -= new System.EventHandler(this.OnlyTagged_Checked);
			m_OnlyUntagged.CheckedChanged -= new System.EventHandler(this.OnlyUntagged_Checked);

			m_Filter = filter;
			this.UpdateData();

			m_All.CheckedChanged += new System.EventHandler(this.All_Checked);
			m_OnlyTagged.CheckedChanged += new System.EventHandler(this.OnlyTagged_Checked);
			m_OnlyUntagged.CheckedChanged += new System.EventHandler(this.OnlyUntagged_Checked);
		}
		
		public virtual System.String getFieldName()
		{
			return m_strFieldName;
		}

		public virtual System.String getFieldIdent()
		{
			return "TaggedStatus";
		}

		/// <summary>
		/// Any value other than empty, "1" or "0" leaves the radio buttons as they were.
		/// </summary>
		public virtual void UpdateData()
		{
			string data = m_Filter.GetSingleValue(this.getFieldIdent());
			if (data == null || data.Length == 0)
			{
				m_All.Checked = true;	
				m_OnlyTagged.Checked = false;	
				m_OnlyUntagged.Checked = false;	
			}
			else if (data.Equals("1"))
			{
				m_All.Checked = false;	
				m_OnlyTagged.Checked = true;	
				m_OnlyUntagged.Checked = false;	
			}
			else if (data.Equals("0"))
			{
				m_All.Checked = false;	
				m_OnlyTagged.Checked = false;	
				m_OnlyUntagged.Checked = true;	
			}
		}
		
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaggingPane));
			this.m_OnlyTagged = new System.Windows.Forms.RadioButton();
			this.m_All = new System.Windows.Forms.RadioButton();
			this.m_GroupBox = new System.Windows.Forms.GroupBox();
			this.m_OnlyUntagged = new System.Windows.Forms.RadioButton();
			this.m_GroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_OnlyTagged
			// 
			resources.ApplyResources(this.m_OnlyTagged, "m_OnlyTagged");
			this.m_OnlyTagged.Name = "m_OnlyTagged";
			// 
			// m_All
			// 
			resources.ApplyResources(this.m_All, "m_All");
			this.m_All.Name = "m_All";
			// 
			// m_GroupBox
			// 
			resources.ApplyResources(this.m_GroupBox, "m_GroupBox");
			this.m_GroupBox.Controls.Add(this.m_OnlyUntagged);
			this.m_GroupBox.Controls.Add(this.m_OnlyTagged);
			this.m_GroupBox.Controls.Add(this.m_All);
			this.m_GroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_GroupBox.Name = "m_GroupBox";
			this.m_GroupBox.TabStop = false;
			// 
			// m_OnlyUntagged
			// 
			resources.ApplyResources(this.m_OnlyUntagged, "m_OnlyUntagged");
			this.m_OnlyUntagged.Name = "m_OnlyUntagged";
			// 
			// TaggingPane
			// 
			this.Controls.Add(this.m_GroupBox);
			this.Name = "TaggingPane";
			resources.ApplyResources(this, "$this");
			this.m_GroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Each radio change fires for both the unchecked and the checked button; only the checked
		/// one acts, so the filter is written once.
		/// </summary>
		private void All_Checked(object sender, System.EventArgs e)
		{
			if (m_All.Checked == true)
			{
				// Clearing with code 2 and writing nothing stores all studies as an empty value,
				// which UpdateData reads back as All.
				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);

				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}
		}

		private void OnlyTagged_Checked(object sender, System.EventArgs e)
		{
			if (m_OnlyTagged.Checked == true)
			{
				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
				// The field is cleared first so the new value replaces the old one.
				m_Filter.UpdateField(this.getFieldIdent(), 0, "1", true);

				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}
		}

		private void OnlyUntagged_Checked(object sender, System.EventArgs e)
		{
			if (m_OnlyUntagged.Checked == true)
			{
				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
				m_Filter.UpdateField(this.getFieldIdent(), 0, "0", true);

				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}
		}
	}
}
