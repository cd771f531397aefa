/*
 * Edits the "Priors" entry of a Filter through three radio buttons (no priors, all, selected),
 * four checkboxes and a month counter. SetFilter loads the filter's current state into the
 * controls through UpdateData while the change handlers are detached, then reattaches them. From
 * then on, each handler writes its change into m_Filter with UpdateField and asks the controller
 * to refresh by calling its public OnFilterModified method through reflection, when the controller
 * has one. Display strings come from one LocaleResourceManager that all instances share and that
 * is bound on first use.
 */
namespace lornevia.application.ui.studylistbrowser.filters
{
	/// <summary>
	/// Summary description for Priors.
	/// </summary>
	public class PriorsPane:System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox m_Physician;
		private System.Windows.Forms.CheckBox m_Procedure;
		private System.Windows.Forms.RadioButton m_Selected;
		private System.Windows.Forms.RadioButton m_All;
		private System.Windows.Forms.RadioButton m_NoPriors;
		private System.Windows.Forms.CheckBox m_Institution;
		private System.Windows.Forms.NumericUpDown m_LastNMonths;
		private System.Windows.Forms.Label m_MonthsLabel;
		
		/// <summary>
		/// One-element array that is both the lazily filled holder of the shared resource manager
		/// and the lock object in getLrmInstance; because it is static, every instance uses the
		/// same manager.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm =
			{
			null};
		/// <summary>
		/// Class and resource base name, set in the constructor and passed with each key to the
		/// resource manager by getStringResource.
		/// </summary>
		private java.lang.Class klass;
		private string fileBase;

		private System.Windows.Forms.GroupBox m_GroupBox;
		private System.Windows.Forms.Label m_UpToLabel;
		private System.Windows.Forms.CheckBox m_Modality;
		private System.ComponentModel.IContainer components;
		
		private string m_strFieldName;
		/// <summary>
		/// Kept untyped; it is only used through reflection to reach OnFilterModified, so any
		/// controller type works.
		/// </summary>
		private object m_oController = null;
		/// <summary>
		/// Filter being edited; every handler dereferences it, so SetFilter must have supplied one
		/// before the user can change a control.
		/// </summary>
		public Filter m_Filter;
		
		public PriorsPane(object controller, Filter filter)
		{
			// Set before the first getStringResource call below, because each lookup passes klass
			// and fileBase.
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			fileBase = "lornevia.application.ui.studylistbrowser.filters.FiltersResource"; //$NON-NLS-1$			

			//
			// Required for Win Form Designer support
			//
			InitializeComponent();
			
			m_strFieldName = this.getStringResource("PriorsPane");

			m_oController = controller;
			// The controller is stored first so it is in place once SetFilter attaches the
			// handlers that notify it.
			SetFilter(filter);
		}
		
		public virtual string getStringResource(string key)
		{
			string value = getLrmInstance().getStringResource(klass, fileBase, key); // No I18N
			return value;
		}

		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// Double-checked locking: the outer test avoids taking the lock after the first bind,
			// and the inner test stops a second thread from binding again after waiting on the
			// lock.
			if (lrm[0] == null)
			{
				System.Threading.Monitor.Enter(lrm);
				try
				{
					if (lrm[0] == null)
					{
						lrm[0] = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager"); // No I18N
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(lrm);
				}
			}
			return lrm[0];
		}
		public virtual string GetShortType()
		{
			string shortIntrfName = this.GetType().ToString();
			// Keeps the text after the last dot, e.g. "a.b.PriorsPane" gives "PriorsPane"; with no
			// dot LastIndexOf gives -1, so the whole name is returned.
			shortIntrfName = shortIntrfName.Substring(shortIntrfName.LastIndexOf(".") + 1);
			return shortIntrfName;
		}
		public virtual void  SetFilter(Filter filter)
		{
			// Handlers are detached so that UpdateData setting Checked and Value does not write
			// back into the filter or notify the controller; on the first call, from the
			// constructor, removing handlers that were never added does nothing.
			this.m_Modality.CheckedChanged -= new System.EventHandler(Modality_Checked);
			this.m_Institution.CheckedChanged -= new System.EventHandler(Institution_Checked);
			this.m_Physician.CheckedChanged -= new System.EventHandler(Physician_Checked);
			this.m_Procedure.CheckedChanged -= new System.EventHandler(Procedure_Checked);
			this.m_Selected.CheckedChanged -= new System.EventHandler(SelectedPriors_Checked);
			this.m_All.CheckedChanged -= new System.EventHandler(AllPriors_Checked);
			this.m_NoPriors.CheckedChanged -= new System.EventHandler(NoPriors_Checked);
			// The month text is watched on the counter's inner child whose type name is
			// "UpDownEdit", found by name among its controls.
			for (int x = 0; x < this.m_LastNMonths.Controls.Count; x++)
			{
				if (this.m_LastNMonths.Controls[x].GetType().Name.Equals("UpDownEdit"))
				{
					this.m_LastNMonths.Controls[x].TextChanged -= new System.EventHandler(this.m_LastNMonths_TextChanged);
				}
			}

			m_Filter = filter;
			UpdateData();

			this.m_Modality.CheckedChanged += new System.EventHandler(Modality_Checked);
			this.m_Institution.CheckedChanged += new System.EventHandler(Institution_Checked);
			this.m_Physician.CheckedChanged += new System.EventHandler(Physician_Checked);
			this.m_Procedure.CheckedChanged += new System.EventHandler(Procedure_Checked);
			this.m_Selected.CheckedChanged += new System.EventHandler(SelectedPriors_Checked);
			this.m_All.CheckedChanged += new System.EventHandler(AllPriors_Checked);
			this.m_NoPriors.CheckedChanged += new System.EventHandler(NoPriors_Checked);
			for (int x = 0; x < this.m_LastNMonths.Controls.Count; x++)
			{
				if (this.m_LastNMonths.Controls[x].GetType().Name.Equals("UpDownEdit"))
				{
					this.m_LastNMonths.Controls[x].TextChanged += new System.EventHandler(this.m_LastNMonths_TextChanged);
				}
			}
		}
		
		public virtual string getFieldName()
		{
			return m_strFieldName;
		}

		public virtual string getFieldIdent()
		{
			string value = "Priors"; // No I18N
			return value;
		}
		
		public virtual void  UpdateData()
		{
			//gather values
			
			//get requested types
			string strPriors = m_Filter.GetSingleValue(this.getFieldIdent());
			// Three states: null means no priors, an empty string means all priors, and any other
			// value means selected priors, whose checkboxes are then set from the inner entries.
			if (strPriors == null)
			{
				m_NoPriors.Checked = true;
				m_Modality.Checked = false;
				m_Modality.Enabled = false;
				m_Institution.Checked = false;
				m_Institution.Enabled = false;
				m_Physician.Checked = false;
				m_Physician.Enabled = false;
				m_Procedure.Checked = false;
				m_Procedure.Enabled = false;
				m_LastNMonths.Value = 0;
				m_LastNMonths.Enabled = false;
				return ;
			}
			
			else if (strPriors.Length == 0)
			{
				// All priors disables and clears the boxes but leaves the month counter's value as
				// it was.
				m_All.Checked = true;
				m_Modality.Checked = false;
				m_Modality.Enabled = false;
				m_Institution.Checked = false;
				m_Institution.Enabled = false;
				m_Physician.Checked = false;
				m_Physician.Enabled = false;
				m_Procedure.Checked = false;
				m_Procedure.Enabled = false;
				m_LastNMonths.Enabled = false;
			}
			
			else
			{
				m_LastNMonths.Enabled = true;
				m_Modality.Enabled = true;
				m_Institution.Enabled = true;
				m_Physician.Enabled = true;
				m_Procedure.Enabled = true;
				m_Selected.Checked = true;
				// Only the presence of each inner key is tested to set the matching box; its value
				// is ignored.
				strPriors = m_Filter.GetSingleInnerValue(this.getFieldIdent(), "T00080080");
				if (strPriors != null)
				{
					m_Institution.Checked = true;
				}
				else
					m_Institution.Checked = false;
				strPriors = m_Filter.GetSingleInnerValue(this.getFieldIdent(), "T00080060");
				if (strPriors != null)
				{
					m_Modality.Checked = true;
				}
				else
					m_Modality.Checked = false;
				strPriors = m_Filter.GetSingleInnerValue(this.getFieldIdent(), "T00080090");
				if (strPriors != null)
				{
					m_Physician.Checked = true;
				}
				else
					m_Physician.Checked = false;
				strPriors = m_Filter.GetSingleInnerValue(this.getFieldIdent(), "T00081030");
				if (strPriors != null)
				{
					m_Procedure.Checked = true;
				}
				else
					m_Procedure.Checked = false;
				strPriors = m_Filter.GetSingleInnerValue(this.getFieldIdent(), "LastNMonths");
				if (strPriors != null)
				{
					// The stored text must parse as a decimal within the counter's Minimum and
					// Maximum, or the conversion or the Value setter throws.
					m_LastNMonths.Value = System.Convert.ToDecimal(strPriors);
				}
				else
					m_LastNMonths.Value = 0;
			}
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Creates the controls, applies their localized layout and text from the resource file,
		/// and places them all in the group box; Maximum is set to 99 (low word 99, all other words
		/// 0).
		/// </summary>
		private void  InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PriorsPane));
			this.m_Physician = new System.Windows.Forms.CheckBox();
			this.m_Procedure = new System.Windows.Forms.CheckBox();
			this.m_Selected = new System.Windows.Forms.RadioButton();
			this.m_All = new System.Windows.Forms.RadioButton();
			this.m_NoPriors = new System.Windows.Forms.RadioButton();
			this.m_Institution = new System.Windows.Forms.CheckBox();
			this.m_LastNMonths = new System.Windows.Forms.NumericUpDown();
			this.m_MonthsLabel = new System.Windows.Forms.Label();
			this.m_GroupBox = new System.Windows.Forms.GroupBox();
			this.m_UpToLabel = new System.Windows.Forms.Label();
			this.m_Modality = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize) this.m_LastNMonths).BeginInit();
			this.m_GroupBox.SuspendLayout();
			this.SuspendLayout();
			// m_Physician
			//
			resources.ApplyResources(this.m_Physician, "m_Physician");
			this.m_Physician.Name = "m_Physician";
			// 
			// m_Procedure
			// 
			resources.ApplyResources(this.m_Procedure, "m_Procedure");
			this.m_Procedure.Name = "m_Procedure";
			// 
			// m_Selected
			// 
			resources.ApplyResources(this.m_Selected, "m_Selected");
			this.m_Selected.Name = "m_Selected";
			// 
			// m_All
			// 
			resources.ApplyResources(this.m_All, "m_All");
			this.m_All.Name = "m_All";
			// 
			// m_NoPriors
			// 
			resources.ApplyResources(this.m_NoPriors, "m_NoPriors");
			this.m_NoPriors.Name = "m_NoPriors";
			// 
			// m_Institution
			// 
			resources.ApplyResources(this.m_Institution, "m_Institution");
			this.m_Institution.Name = "m_Institution";
			// 
			// m_LastNMonths
			// 
			this.m_LastNMonths.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.m_LastNMonths, "m_LastNMonths");
			this.m_LastNMonths.Maximum = new System.Decimal(new int[]{99, 0, 0, 0});
			this.m_LastNMonths.Name = "m_LastNMonths";
			// 
			// m_MonthsLabel
			// 
			resources.ApplyResources(this.m_MonthsLabel, "m_MonthsLabel");
			this.m_MonthsLabel.Name = "m_MonthsLabel";
			// 
			// m_GroupBox
			// 
			resources.ApplyResources(this.m_GroupBox, "m_GroupBox");
			this.m_GroupBox.Controls.Add(this.m_LastNMonths);
			this.m_GroupBox.Controls.Add(this.m_MonthsLabel);
			this.m_GroupBox.Controls.Add(this.m_UpToLabel);
			this.m_GroupBox.Controls.Add(this.m_Modality);
			this.m_GroupBox.Controls.Add(this.m_Institution);
			this.m_GroupBox.Controls.Add(this.m_Physician);
			this.m_GroupBox.Controls.Add(this.m_Procedure);
			this.m_GroupBox.Controls.Add(this.m_Selected);
			this.m_GroupBox.Controls.Add(this.m_All);
			this.m_GroupBox.Controls.Add(this.m_NoPriors);
			this.m_GroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_GroupBox.Name = "m_GroupBox";
			this.m_GroupBox.TabStop = false;
			// 
			// m_UpToLabel
			// 
			resources.ApplyResources(this.m_UpToLabel, "m_UpToLabel");
			this.m_UpToLabel.Name = "m_UpToLabel";
			// 
			// m_Modality
			// 
			resources.ApplyResources(this.m_Modality, "m_Modality");
			this.m_Modality.Name = "m_Modality";
			// 
			// PriorsPane
			// 
			this.Controls.Add(this.m_GroupBox);
			this.Name = "PriorsPane";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize) this.m_LastNMonths).EndInit();
			this.m_GroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		private void  NoPriors_Checked(object sender, System.EventArgs e)
		{
			if (m_NoPriors.Checked)
			{
				m_Modality.Checked = false;
				m_Institution.Checked = false;
				m_Physician.Checked = false;
				m_Procedure.Checked = false;
				m_Modality.Enabled = false;
				m_Institution.Enabled = false;
				m_Physician.Enabled = false;
				m_Procedure.Enabled = false;
				m_LastNMonths.Value = 0;
				m_LastNMonths.Enabled = false;
				
				m_Filter.UpdateField(getFieldIdent(), 2, "", true);
				
				// The controller is untyped, so OnFilterModified is looked up by name and invoked
				// with no arguments; a controller without such a public method is not notified.
				System.Type tempType = m_oController.GetType();
				System.Reflection.MethodInfo method = tempType.GetMethod("OnFilterModified");
				if (method != null)
					method.Invoke(m_oController, new System.Object[] { });
			}
		}
		
		private void  AllPriors_Checked(object sender, System.EventArgs e)
		{
			if (m_All.Checked)
			{
				m_Modality.Checked = false;
				m_Institution.Checked = false;
				m_Physician.Checked = false;
				m_Procedure.Checked = false;
				m_Modality.Enabled = false;
				m_Institution.Enabled = false;
				m_Physician.Enabled = false;
				m_Procedure.Enabled = false;
				m_LastNMonths.Enabled = true;
				// Two updates are written for this key, with mode 2 and then mode 0, both with an
				// empty value.
				m_Filter.UpdateField(getFieldIdent(), 2, "", true);
				m_Filter.UpdateField(getFieldIdent(), 0, "", true);
				m_LastNMonths.Enabled = false;
				
				System.Type tempType = m_oController.GetType();
				System.Reflection.MethodInfo method = tempType.GetMethod("OnFilterModified");
				if (method != null)
					method.Invoke(m_oController, new System.Object[] { });
			}
		}
		
		private void  SelectedPriors_Checked(object sender, System.EventArgs e)
		{
			// Selecting only enables the controls; nothing is written to the filter and the
			// controller is not told until a box is checked or the month count changes.
			if (m_Selected.Checked)
			{
				m_Modality.Enabled = true;
				m_Institution.Enabled = true;
				m_Physician.Enabled = true;
				m_Procedure.Enabled = true;
				m_LastNMonths.Enabled = true;
			}
		}
		
		private void  Procedure_Checked(object sender, System.EventArgs e)
		{
			// Checking passes an empty element named by the box's key with mode 3; clearing passes
			// the bare key with mode 4. The physician, institution and modality handlers below
			// follow the same pattern with their own keys.
			if (m_Procedure.Checked)
				m_Filter.UpdateField(getFieldIdent(), 3, "<T00081030/>", true);
			
			else
				m_Filter.UpdateField(getFieldIdent(), 4, "T00081030", true);
			
			System.Type tempType = m_oController.GetType();
			System.Reflection.MethodInfo method = tempType.GetMethod("OnFilterModified");
			if (method != null)
				method.Invoke(m_oController, new System.Object[] { });
		}
		
		private void  Physician_Checked(object sender, System.EventArgs e)
		{
			if (m_Physician.Checked)
				m_Filter.UpdateField(getFieldIdent(), 3, "<T00080090/>", true);
			
			else
				m_Filter.UpdateField(getFieldIdent(), 4, "T00080090", true);
			
			System.Type tempType = m_oController.GetType();
			System.Reflection.MethodInfo method = tempType.GetMethod("OnFilterModified");
			if (method != null)
				method.Invoke(m_oController, new System.Object[] { });
		}
		
		private void  Institution_Checked(object sender, System.EventArgs e)
		{
			if (m_Institution.Checked)
				m_Filter.UpdateField(getFieldIdent(), 3, "<T00080080/>", true);
			
			else
				m_Filter.UpdateField(getFieldIdent(), 4, "T00080080", true);
			
			System.Type tempType = m_oController.GetType();
			System.Reflection.MethodInfo method = tempType.GetMethod("OnFilterModified");
			if (method != null)
				method.Invoke(m_oController, new System.Object[] { });
		}
		
		private void  Modality_Checked(object sender, System.EventArgs e)
		{
			if (m_Modality.Checked)
				m_Filter.UpdateField(getFieldIdent(), 3, "<T00080060/>", true);
			
			else
				m_Filter.UpdateField(getFieldIdent(), 4, "T00080060", true);
			
			System.Type tempType = m_oController.GetType();
			System.Reflection.MethodInfo method = tempType.GetMethod("OnFilterModified");
			if (method != null)
				method.Invoke(m_oController, new System.Object[] { });
		}
		
		private void  m_LastNMonths_TextChanged(object sender, System.EventArgs e)
		{
			// The LastNMonths entry is first passed with mode 4, so a month value ends up written
			// only if the checks below write it again.
			m_Filter.UpdateField(getFieldIdent(), 4, "LastNMonths", true);
			
			int theVal;
			try
			{
				// Empty text is routed to the catch block, which resets the text to "0".
				if (m_LastNMonths.Text == null || m_LastNMonths.Text.Length == 0)
					throw new System.FormatException();
				
				theVal = System.Convert.ToInt32(m_LastNMonths.Text);
				if (theVal < System.Convert.ToInt32(m_LastNMonths.Minimum))
					m_LastNMonths.Text = m_LastNMonths.Minimum.ToString();
				
				// Only a value above Minimum and at most Maximum is written back. With Maximum 99,
				// "12" writes <LastNMonths>12</LastNMonths>, "150" resets the text to "99" and
				// writes nothing on this pass, and a value equal to Minimum writes nothing.
				if (theVal > System.Convert.ToInt32(m_LastNMonths.Maximum))
					m_LastNMonths.Text = m_LastNMonths.Maximum.ToString();
				
				else if (theVal > System.Convert.ToInt32(m_LastNMonths.Minimum) && theVal <= System.Convert.ToInt32(m_LastNMonths.Maximum))
					m_Filter.UpdateField(getFieldIdent(), 3, "<LastNMonths>" + System.Convert.ToString(theVal) + "</LastNMonths>", true);
			}
			catch (System.Exception)
			{
				// Non-numeric or empty text lands here and resets the counter text to "0".
				m_LastNMonths.Text = "0";
			}
			
			finally
			{
				// Runs on every path, including after a parse failure, so the controller is
				// notified on every text change.
				System.Type tempType = m_oController.GetType();
				System.Reflection.MethodInfo method = tempType.GetMethod("OnFilterModified");
				if (method != null)
					method.Invoke(m_oController, new System.Object[] { });
			}
		}
	}
}
