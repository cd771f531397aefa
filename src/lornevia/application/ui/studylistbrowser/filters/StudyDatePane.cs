/*
 * Edits one filter field, the study date-time condition, through four radio choices: any date, the
 * last N hours, the last N days, or a from/to date range. SetFilter detaches every change handler,
 * lets UpdateData read the field's XML value from the Filter and set the controls, then reattaches
 * the handlers so that loading never writes back. Each handler rewrites the field with
 * UpdateField, first with 2 and an empty string and then, for the choices other than any, with 3
 * and an XML element such as <LastNHours>24</LastNHours>. It then calls the controller's public
 * OnFilterModified method by reflection if the controller has one. The localized strings come from
 * a locale resource manager shared by every instance and created on first use.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using lornevia.util;
using lornevia.core;

namespace lornevia.application.ui.studylistbrowser.filters
{
	/// <summary>
	/// Construct it with a controller and a non-null Filter; the constructor calls SetFilter, so
	/// the controls show the filter's state as soon as the pane exists.
	/// </summary>
	public class StudyDatePane : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label m_LabelHours;
		/// <summary>
		/// Holds at most three characters once LastNHours_TextChanged has trimmed it, and only
		/// decimal digits from it reach the filter.
		/// </summary>
		private System.Windows.Forms.TextBox m_LastNHoursEdit;
		private System.Windows.Forms.RadioButton m_From;
		private System.Windows.Forms.RadioButton m_JustLastNHours;
		private System.Windows.Forms.RadioButton m_Any;
		/// <summary>
		/// Both pickers are enabled only while the range choice is selected, so the user can change
		/// them only in that mode.
		/// </summary>
		private System.Windows.Forms.DateTimePicker m_ToDatePicker;
		private System.Windows.Forms.Label m_ToLabel;
		private System.Windows.Forms.GroupBox m_GroupBox;
		private System.Windows.Forms.DateTimePicker m_FromDatePicker;
		private System.Windows.Forms.TextBox m_LastNDaysEdit;
		private System.Windows.Forms.RadioButton m_JustLastNDays;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Localized display name, read in the constructor and returned by getFieldName; the filter
		/// itself is keyed by getFieldIdent instead.
		/// </summary>
		private string m_strFieldName;
		public Filter m_Filter;
		/// <summary>
		/// Any object; it is reached only by reflection, so it needs no particular type, but it
		/// must be non-null once a handler runs, because each handler calls GetType on it.
		/// </summary>
		private object m_oController = null;

		// LOCALE RESOURCE MANAGER DATA
		//
		// The class's locale resource manager
		private static LocaleResourceManager [] lrm = new LocaleResourceManager [1];
		// The file in which this class's string resources reside.
		private java.lang.Class klass;
		/// <summary>
		/// Resource base name passed with klass to the resource manager on each lookup.
		/// </summary>
		private string fileBase = "lornevia.application.ui.studylistbrowser.filters.FiltersResource";
		// LOCALE RESOURCE MANAGER DATA END

		public StudyDatePane(object controller, Filter filter)
		{
			// klass must be set before getStringResource is called later in this constructor,
			// since every lookup passes it to the resource manager.
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			// 
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_strFieldName = getStringResource("StudyDateTimePane");
			m_oController = controller;
			// SetFilter is also where the change handlers are first attached; InitializeComponent
			// wires none of them.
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
			// Double-checked creation: the unlocked test skips the lock once the manager exists,
			// and the second test inside the lock stops two threads that both saw null from
			// binding it twice. The one-slot static array is both the shared holder and the lock
			// object.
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
			// Keeps the text after the last dot, so
			// lornevia.application.ui.studylistbrowser.filters.StudyDatePane gives StudyDatePane.
			// A name with no dot gives -1 + 1 = 0, and so the whole string.
			typeStr = typeStr.Substring(typeStr.LastIndexOf(".")+1);

			return typeStr;
		}

		public virtual void SetFilter(Filter filter)
		{
			// make sure no action happens when updating the control
			m_FromDatePicker.ValueChanged -= new EventHandler(this.FromDatePicker_ValueChanged);
			m_ToDatePicker.ValueChanged -= new EventHandler(this.ToDatePicker_ValueChanged);
			// Both pickers are set to today while detached, so a filter whose value is not a range
			// leaves them showing today's date.
			m_ToDatePicker.Value = DateTime.Today;
			m_FromDatePicker.Value = DateTime.Today;

			// Removing a delegate that is not attached has no effect, so this works on the first
			// call. Removing before adding keeps exactly one subscription per handler across
			// repeated SetFilter calls.
			m_Any.CheckedChanged -= new System.EventHandler(this.Any_CheckedChanged);
			m_JustLastNHours.CheckedChanged -= new System.EventHandler(this.JustLastNHours_CheckedChanged);
			m_JustLastNDays.CheckedChanged -= new System.EventHandler(this.JustLastNDays_CheckedChanged);
			m_From.CheckedChanged -= new System.EventHandler(this.From_CheckedChanged);
			m_LastNHoursEdit.TextChanged -= new System.EventHandler(this.LastNHours_TextChanged);
			m_LastNDaysEdit.TextChanged -= new System.EventHandler(this.LastNDays_TextChanged);

			m_Filter = filter;
			// Runs with all handlers detached, so setting Checked or Text here neither writes to
			// the filter nor calls the controller.
			this.UpdateData();

			m_Any.CheckedChanged += new System.EventHandler(this.Any_CheckedChanged);
			m_JustLastNHours.CheckedChanged += new System.EventHandler(this.JustLastNHours_CheckedChanged);
			m_JustLastNDays.CheckedChanged += new System.EventHandler(this.JustLastNDays_CheckedChanged);
			m_From.CheckedChanged += new System.EventHandler(this.From_CheckedChanged);
			m_FromDatePicker.ValueChanged += new EventHandler(this.FromDatePicker_ValueChanged);
			m_ToDatePicker.ValueChanged += new EventHandler(this.ToDatePicker_ValueChanged);
			m_LastNHoursEdit.TextChanged += new System.EventHandler(this.LastNHours_TextChanged);
			m_LastNDaysEdit.TextChanged += new System.EventHandler(this.LastNDays_TextChanged);
		}

		public virtual void UpdateData()
		{
			// A null or empty value means no date condition, so the any choice is selected and
			// every input is disabled.
			string data = m_Filter.GetSingleValue(this.getFieldIdent());
			if (data == null || data.Length == 0)
			{
				m_Any.Checked = true;	
				m_LastNHoursEdit.Enabled = false;
				m_LastNDaysEdit.Enabled = false;
				m_FromDatePicker.Enabled = false;
				m_ToDatePicker.Enabled = false;	
				return;
			}
			
			XmlDocument xmldoc = new XmlDocument();
			// With no resolver, LoadXml does not fetch external resources the value might name;
			// malformed XML still makes LoadXml throw.
			xmldoc.XmlResolver = null;
			xmldoc.LoadXml(data);
			// SelectSingleNode on the document matches only a root element with this name. The
			// three names are tried in order and the first match wins, so a value with some other
			// root element changes no control.
			XmlNode node = xmldoc.SelectSingleNode("LastNHours");
			if (node != null)
			{
				m_JustLastNHours.Checked = true;
				m_LastNHoursEdit.Enabled = true;
				m_LastNHoursEdit.Text = node.InnerXml;
				m_LastNDaysEdit.Enabled = false;
				m_FromDatePicker.Enabled = false;
				m_ToDatePicker.Enabled = false;
				
				return;
			}
		
			node = xmldoc.SelectSingleNode("LastNDays");
			if (node != null)
			{
				m_JustLastNDays.Checked = true;
				m_LastNDaysEdit.Enabled = true;
				m_LastNDaysEdit.Text = node.InnerXml;
				m_LastNHoursEdit.Enabled = false;
				m_FromDatePicker.Enabled = false;
				m_ToDatePicker.Enabled = false;
				
				return;
			}

			node = xmldoc.SelectSingleNode("DateRange");
			if (node != null)
			{
				m_From.Checked = true;
				m_LastNHoursEdit.Enabled = false;
				m_LastNDaysEdit.Enabled = false;
				m_FromDatePicker.Enabled = true;
				m_ToDatePicker.Enabled = true;
				
				String fromDateString = node.InnerXml;
				// The inner text holds two dates split at the first comma, so A,B gives A as start
				// and B as end, matching the text the range handlers write.
				string fromDate = fromDateString.Substring(0, fromDateString.IndexOf(","));
				string toDate = fromDateString.Substring(fromDateString.IndexOf(",") + 1);
				
				CultureInfo ci = CultureInfo.CurrentUICulture;
				// Convert.ToDateTime needs a specific culture for date formatting, so a neutral
				// culture such as fr is widened to its specific form such as fr-FR.
				if (ci.IsNeutralCulture) 
				{
					ci = CultureInfo.CreateSpecificCulture(ci.Name);
				}
				m_FromDatePicker.Value = System.Convert.ToDateTime(fromDate, ci);
				m_ToDatePicker.Value = System.Convert.ToDateTime(toDate, ci);
  	
				return;
			}
			
		}

		public virtual System.String getFieldName()
		{
			return m_strFieldName;
		}

		
		public virtual System.String getFieldIdent()
		{
			return "StudyDateTimeRange";
		}

		/// <summary>
		/// Returns true for an empty string. char.IsDigit accepts any Unicode decimal digit, not
		/// just 0 through 9, and callers test the length first.
		/// </summary>
		private static bool IsDigitsOnly(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (!char.IsDigit(text, i))
				{
					return false;
				}
			}
			return true;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StudyDatePane));
			this.label1 = new System.Windows.Forms.Label();
			this.m_LabelHours = new System.Windows.Forms.Label();
			this.m_LastNHoursEdit = new System.Windows.Forms.TextBox();
			this.m_From = new System.Windows.Forms.RadioButton();
			this.m_JustLastNHours = new System.Windows.Forms.RadioButton();
			this.m_Any = new System.Windows.Forms.RadioButton();
			this.m_ToDatePicker = new System.Windows.Forms.DateTimePicker();
			this.m_ToLabel = new System.Windows.Forms.Label();
			this.m_GroupBox = new System.Windows.Forms.GroupBox();
			this.m_FromDatePicker = new System.Windows.Forms.DateTimePicker();
			this.m_LastNDaysEdit = new System.Windows.Forms.TextBox();
			this.m_JustLastNDays = new System.Windows.Forms.RadioButton();
			this.m_GroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// m_LabelHours
			// 
			this.m_LabelHours.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.m_LabelHours, "m_LabelHours");
			this.m_LabelHours.Name = "m_LabelHours";
			// 
			// m_LastNHoursEdit
			// 
			resources.ApplyResources(this.m_LastNHoursEdit, "m_LastNHoursEdit");
			this.m_LastNHoursEdit.Name = "m_LastNHoursEdit";
			// 
			// m_From
			// 
			resources.ApplyResources(this.m_From, "m_From");
			this.m_From.Name = "m_From";
			// 
			// m_JustLastNHours
			// 
			resources.ApplyResources(this.m_JustLastNHours, "m_JustLastNHours");
			this.m_JustLastNHours.Name = "m_JustLastNHours";
			// 
			// m_Any
			// 
			resources.ApplyResources(this.m_Any, "m_Any");
			this.m_Any.Name = "m_Any";
			// 
			// m_ToDatePicker
			// 
			resources.ApplyResources(this.m_ToDatePicker, "m_ToDatePicker");
			this.m_ToDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.m_ToDatePicker.Name = "m_ToDatePicker";
			this.m_ToDatePicker.Value = new System.DateTime(2003, 11, 28, 0, 0, 0, 0);
			// 
			// m_ToLabel
			// 
			this.m_ToLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.m_ToLabel, "m_ToLabel");
			this.m_ToLabel.Name = "m_ToLabel";
			// 
			// m_GroupBox
			// 
			resources.ApplyResources(this.m_GroupBox, "m_GroupBox");
			this.m_GroupBox.BackColor = System.Drawing.SystemColors.Control;
			this.m_GroupBox.Controls.Add(this.m_ToDatePicker);
			this.m_GroupBox.Controls.Add(this.m_ToLabel);
			this.m_GroupBox.Controls.Add(this.m_FromDatePicker);
			this.m_GroupBox.Controls.Add(this.label1);
			this.m_GroupBox.Controls.Add(this.m_LastNDaysEdit);
			this.m_GroupBox.Controls.Add(this.m_LabelHours);
			this.m_GroupBox.Controls.Add(this.m_LastNHoursEdit);
			this.m_GroupBox.Controls.Add(this.m_From);
			this.m_GroupBox.Controls.Add(this.m_JustLastNDays);
			this.m_GroupBox.Controls.Add(this.m_JustLastNHours);
			this.m_GroupBox.Controls.Add(this.m_Any);
			this.m_GroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_GroupBox.Name = "m_GroupBox";
			this.m_GroupBox.TabStop = false;
			// 
			// m_FromDatePicker
			// 
			resources.ApplyResources(this.m_FromDatePicker, "m_FromDatePicker");
			this.m_FromDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.m_FromDatePicker.Name = "m_FromDatePicker";
			this.m_FromDatePicker.Value = new System.DateTime(2003, 11, 28, 0, 0, 0, 0);
			// 
			// m_LastNDaysEdit
			// 
			resources.ApplyResources(this.m_LastNDaysEdit, "m_LastNDaysEdit");
			this.m_LastNDaysEdit.Name = "m_LastNDaysEdit";
			// 
			// m_JustLastNDays
			// 
			resources.ApplyResources(this.m_JustLastNDays, "m_JustLastNDays");
			this.m_JustLastNDays.Name = "m_JustLastNDays";
			// 
			// StudyDatePane
			// 
			this.Controls.Add(this.m_GroupBox);
			this.Name = "StudyDatePane";
			resources.ApplyResources(this, "$this");
			this.m_GroupBox.ResumeLayout(false);
			this.m_GroupBox.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Radio buttons in a group raise CheckedChanged both when checked and when cleared, so the
		/// work runs only for the button that became checked. For any, only the call with 2 and an
		/// empty string is made and no element follows.
		/// </summary>
		private void Any_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_Any.Checked == true)
			{
				m_LastNHoursEdit.Enabled = false;
				m_LastNDaysEdit.Enabled = false;
				m_FromDatePicker.Enabled = false;
				m_ToDatePicker.Enabled = false;
				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);

				// GetMethod finds a public method by name, and a controller without one is skipped
				// silently; Invoke with an empty argument array expects that method to take no
				// parameters.
				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}
		}

		/// <summary>
		/// Runs on both check and clear: the edit box's Enabled follows the radio, and the filter
		/// is written only when the radio becomes checked. The box text is added only if it is
		/// non-empty and all digits, so an empty box leaves only the call with 2 in effect.
		/// </summary>
		private void JustLastNHours_CheckedChanged(object sender, System.EventArgs e)
		{
			m_LastNHoursEdit.Enabled = m_JustLastNHours.Checked;
			if (m_LastNHoursEdit.Enabled == true)
			{
				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
				if (m_LastNHoursEdit.Text != null && m_LastNHoursEdit.Text.Length > 0 && IsDigitsOnly(m_LastNHoursEdit.Text))
				{
					m_Filter.UpdateField(this.getFieldIdent(), 3, "<LastNHours>" + m_LastNHoursEdit.Text + "</LastNHours>", true);
				}

				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}			
		}

		private void JustLastNDays_CheckedChanged(object sender, System.EventArgs e)
		{
			m_LastNDaysEdit.Enabled = m_JustLastNDays.Checked;
			if (m_LastNDaysEdit.Enabled == true)
			{
				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
				if (m_LastNDaysEdit.Text != null && m_LastNDaysEdit.Text.Length > 0 && IsDigitsOnly(m_LastNDaysEdit.Text))
				{
					m_Filter.UpdateField(this.getFieldIdent(), 3, "<LastNDays>" + m_LastNDaysEdit.Text + "</LastNDays>", true);
				}

				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}			
		}

		private void LastNHours_TextChanged(object sender, System.EventArgs e)
		{
			String text = m_LastNHoursEdit.Text;

			// Empty text does nothing, so the filter keeps whatever it held before the box was
			// emptied.
			if (text != null && text.Length > 0)
			{
				// Input is cut to three characters, so typing 1234 leaves 123. The handler is
				// detached around the assignment so setting Text does not re-enter it, and the
				// caret is put back at the end.
				if (text.Length > 3)
				{
					text = text.Substring(0, 3);

					// make sure no action happens when updating the control
					m_LastNHoursEdit.TextChanged -= new System.EventHandler(this.LastNHours_TextChanged);
					m_LastNHoursEdit.Text = text;
					m_LastNHoursEdit.SelectionStart = 3;
					m_LastNHoursEdit.TextChanged += new System.EventHandler(this.LastNHours_TextChanged);
				}

				for (int i = 0; i < text.Length; i++)
				{
					// On the first non-digit a warning is shown and focus returns to the box
					// without touching the filter, so the last value that passed stays stored.
					if (!char.IsDigit(text, i))
					{
						string message = getStringResource("OnlyDecimalDigitsWarning");
						string title = getStringResource("Warning");
						MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						m_LastNHoursEdit.Focus();
						return;
					}
				}

				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
				m_Filter.UpdateField(this.getFieldIdent(), 3, "<LastNHours>" + text + "</LastNHours>", true);

				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}
		}

		/// <summary>
		/// Same steps as LastNHours_TextChanged, writing a LastNDays element instead.
		/// </summary>
		private void LastNDays_TextChanged(object sender, System.EventArgs e)
		{
			String text = m_LastNDaysEdit.Text;

			if (m_LastNDaysEdit.Text != null && m_LastNDaysEdit.Text.Length > 0)
			{
				if (text.Length > 3)
				{

					// make sure no action happens when updating the control
					m_LastNDaysEdit.TextChanged -= new System.EventHandler(this.LastNDays_TextChanged);

					text = text.Substring(0, 3);
					m_LastNDaysEdit.Text = text;
					m_LastNDaysEdit.SelectionStart = 3;

					m_LastNDaysEdit.TextChanged += new System.EventHandler(this.LastNDays_TextChanged);
				}
				
				for (int i = 0; i < text.Length; i++)
				{
					if (!char.IsDigit(text, i))
					{
						string message = getStringResource("OnlyDecimalDigitsWarning");
						string title = getStringResource("Warning");
						MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						m_LastNDaysEdit.Focus();
						return;
					}
				}

				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
				m_Filter.UpdateField(this.getFieldIdent(), 3, "<LastNDays>" + m_LastNDaysEdit.Text + "</LastNDays>", true);

				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}
		}

		/// <summary>
		/// Selecting the range choice writes the range from whatever the pickers show at that
		/// moment, which after SetFilter is either the loaded range or today for both ends.
		/// </summary>
		private void From_CheckedChanged(object sender, System.EventArgs e)
		{
			m_FromDatePicker.Enabled = m_From.Checked;
			m_ToDatePicker.Enabled = m_From.Checked;

			if (m_From.Checked == true)
			{
				// In a .NET custom format the slash stands for the current culture's date
				// separator, so the stored text depends on the culture in use.
				String fromDate = m_FromDatePicker.Value.ToString("yyyy/MM/dd");
				String toDate = m_ToDatePicker.Value.ToString("yyyy/MM/dd");
				
				m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
				m_Filter.UpdateField(this.getFieldIdent(), 3, 
					"<DateRange>" + fromDate + "," + toDate + "</DateRange>", true);

				System.Type controllerType = m_oController.GetType();
				System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
				if (callback != null)
				{
					callback.Invoke(m_oController, new object[0]);
				}
			}
		}

		/// <summary>
		/// Rewrites the whole range from both pickers whenever either end changes; no order between
		/// start and end is checked here.
		/// </summary>
		private void FromDatePicker_ValueChanged(object sender, System.EventArgs e)
		{
			String fromDate = m_FromDatePicker.Value.ToString("yyyy/MM/dd");
			String toDate = m_ToDatePicker.Value.ToString("yyyy/MM/dd");
				
			m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
			m_Filter.UpdateField(this.getFieldIdent(), 3, 
				"<DateRange>" + fromDate + "," + toDate + "</DateRange>", true);

			System.Type controllerType = m_oController.GetType();
			System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
			if (callback != null)
			{
				callback.Invoke(m_oController, new object[0]);
			}
		}

		/// <summary>
		/// Mirrors FromDatePicker_ValueChanged, so a change to either end produces the same stored
		/// text.
		/// </summary>
		private void ToDatePicker_ValueChanged(object sender, System.EventArgs e)
		{
			String fromDate = m_FromDatePicker.Value.ToString("yyyy/MM/dd");
			String toDate = m_ToDatePicker.Value.ToString("yyyy/MM/dd");
				
			m_Filter.UpdateField(this.getFieldIdent(), 2, "", true);
			m_Filter.UpdateField(this.getFieldIdent(), 3, 
				"<DateRange>" + fromDate + "," + toDate + "</DateRange>", true);

			// As in every handler, the controller is notified only after the filter holds the new
			// value, so OnFilterModified sees the updated field.
			System.Type controllerType = m_oController.GetType();
			System.Reflection.MethodInfo callback = controllerType.GetMethod("OnFilterModified");
			if (callback != null)
			{
				callback.Invoke(m_oController, new object[0]);
			}
		}
	}
}
