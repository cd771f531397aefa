/*
 * Edits a Filter object in place and hands it to a caller-supplied controller. The constructor
 * builds the field list, creates one pane per filter part and registers each under the Ident of
 * the first tag whose PaneType matches the pane's short type, so list selections can reach it
 * through UpdatePane. OnFilterModified moves m_FilterStatus forward on edits and Apply marks all
 * edits applied; the two public getters report that state. The controller is reached only by
 * reflection, through CheckFilterNameForValidity on Save and ApplyFilter on Apply, and a missing
 * method is skipped. Save closes with DialogResult OK, while Cancel resets the filter.
 */
namespace lornevia.application.ui.studylistbrowser.filters {
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Reflection;
    using System.Xml;

    using lornevia.util;
    using lornevia.core;

    /// <summary>
    /// Summary description for FilterEditorForm.
    /// </summary>
    public class FilterEditorForm : System.Windows.Forms.Form
    {
        private Button m_ApplyBtn;
        private Button m_CancelBtn;
        private Button m_SaveBtn;
        private Button m_ResetBtn;
        private CheckBox m_DefaultCB;
        private Label m_Label;
        private TextBox m_FilterNameEdit;
        private GroupBox DummyGB;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private FilterEditorFields m_FilterFields;
        private ModalityPane m_ModalityPane;
        private ReviewStatusPane m_ReviewStatusPane;
        private ProcedurePane m_ProcedurePane;
        private InstitutionPane m_InstitutionPane;
        private PhysicianPane m_PhysicianPane;
        private StudyDatePane m_StudyDatePane;
        private TaggingPane m_TaggingPane;
        private PriorsPane m_PriorsPane;
        private Hashtable m_Panes;
        private Filter m_Filter;
        private FilterDescriptionControl m_FilterDescription;

        /// <summary>
        /// Untyped so that any controller exposing the reflected methods can be passed in.
        /// </summary>
        private object m_oController;
        private bool m_bNewFilter;
        /// <summary>
        /// Holds one of the FilterStatus constants.
        /// </summary>
        private int m_FilterStatus;
        /// <summary>
        /// Null while the trimmed text box matches the filter's current name; otherwise the pending
        /// name, which can be empty.
        /// </summary>
        private String m_NewFilterName;

        /// <summary>
        /// A one-element array serves both as the shared slot for the lazily bound resource manager
        /// and as its lock object.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        /// <summary>
        /// Identifies this class to the resource manager when looking up strings.
        /// </summary>
        private java.lang.Class klass;
        private String fileBase = "lornevia.application.ui.studylistbrowser.filters.FiltersResource";


        public FilterEditorForm(Object controller, Filter filter, bool bNew)
        {
            // Required designer variable.	
            components = null;
            m_ModalityPane = null;
            m_ReviewStatusPane = null;
            m_ProcedurePane = null;
            m_InstitutionPane = null;
            m_PhysicianPane = null;
            m_StudyDatePane = null;
            m_TaggingPane = null;
            m_PriorsPane = null;
            m_Panes = null;
            m_Filter = null;
            m_oController = null;

            m_bNewFilter = false;
            m_FilterStatus = FilterStatus.NotChanged;
            m_NewFilterName = null;
            klass = java.lang.Class.FromType(this.GetType());

            // InitializeComponent must run first because createUserControls sizes itself from
            // ClientSize and the code below uses the designer controls.
            InitializeComponent();
            createUserControls();

            m_oController = controller;
            m_Filter = filter;
            // Setting Text raises TextChanged, so m_Filter has to be assigned first; with an
            // unchanged name the handler leaves m_NewFilterName null.
            m_FilterNameEdit.Text = filter.getName();

            m_bNewFilter = bNew;
            if (m_bNewFilter == true)
            {
                m_ResetBtn.Visible = false;
                Text = getStringResource("NewFilter");
            }
            else
            {
                if (filter.isDefault() == true)
                {
                    // Checking the box raises CheckedChanged, which writes true back to the
                    // filter; disabling it stops a default filter from being unmarked here.
                    m_DefaultCB.Checked = true;
                    m_DefaultCB.Enabled = false;
                }
                Text = getStringResource("EditFilter");
            }
			
            m_SaveBtn.Enabled = true;
            m_ApplyBtn.Enabled = true;

            m_FilterFields = new FilterEditorFields();
            // DummyGB only reserves the position and size that the field list takes over.
            m_FilterFields.Location = DummyGB.Location;
            m_FilterFields.Size = DummyGB.Size;
            m_FilterFields.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.Controls.Add(m_FilterFields);
            m_FilterFields.Select();

            // Must come after m_FilterFields and m_Filter are set, since each pane receives the
            // filter and is added to the field list.
            CreatePanes();
            m_FilterFields.MakePaneVisible(m_ModalityPane);

            if (m_bNewFilter == false)
                m_FilterDescription.UpdateDescription(m_Filter);
            // Resumes layout on the form; createUserControls already balanced its own suspend.
            this.ResumeLayout();
        }

        //
        // Helper to obtain string resources
        //			
        private String getStringResource(String key)
        {
            return getLrmInstance().getStringResource(klass, fileBase, key);
        }

        private static LocaleResourceManager getLrmInstance()
        {
            // Double-checked lazy binding: the unlocked test skips the lock once bound, and the
            // locked test stops two threads from binding twice.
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
      
        public virtual void CreatePanes()
        {
                    // Maps tag Ident to pane; UpdatePane uses it to turn a list selection into a
                    // pane.
                    m_Panes = new Hashtable();

					FilterDescrHelper descrHelper = new FilterDescrHelper();
                    
                    m_ModalityPane = new ModalityPane(this, m_Filter);
                    m_FilterFields.AddPane(m_ModalityPane);
                    
                    // Each block below follows the same steps: create the pane over m_Filter, add
                    // it hidden to the field list, then register it under the first tag whose
                    // PaneType equals the pane's short type.
                    String paneTypeAttrName = m_ModalityPane.GetShortType();

                    for (int i = 0; i < descrHelper.getTags().Count; i++)
                    {
                        XmlNode node = descrHelper.getTags().Item(i);
                        // Tags without a PaneType attribute are skipped; a pane with no matching
                        // tag is still added but can never be selected through the list.
                        if (node.Attributes.GetNamedItem("PaneType") != null && 
                            node.Attributes.GetNamedItem("PaneType").Value.Equals(paneTypeAttrName))
                        {
                            // The break registers each pane once; a second pane resolving to the
                            // same Ident would make Hashtable.Add throw.
                            m_Panes.Add(node.Attributes.GetNamedItem("Ident").Value, m_ModalityPane);
                            break;
                        }
                    }
                       
                    m_ReviewStatusPane = new ReviewStatusPane(this, m_Filter);
                    m_FilterFields.AddPane(m_ReviewStatusPane);
                    
                    paneTypeAttrName = m_ReviewStatusPane.GetShortType();

                    for (int i = 0; i < descrHelper.getTags().Count; i++)
                    {
                        XmlNode node = descrHelper.getTags().Item(i);
                        if (node.Attributes.GetNamedItem("PaneType") != null && 
                            node.Attributes.GetNamedItem("PaneType").Value.Equals(paneTypeAttrName)) 
                        {
                            m_Panes.Add(node.Attributes.GetNamedItem("Ident").Value, m_ReviewStatusPane);
                            break;
                        }
                    }

                    m_ProcedurePane = new ProcedurePane(this, m_Filter);
                    m_FilterFields.AddPane(m_ProcedurePane);
                    
                    paneTypeAttrName = m_ProcedurePane.GetShortType();

                    for (int i = 0; i < descrHelper.getTags().Count; i++)
                    {
                        XmlNode node = descrHelper.getTags().Item(i);
                        if (node.Attributes.GetNamedItem("PaneType") != null && 
                            node.Attributes.GetNamedItem("PaneType").Value.Equals(paneTypeAttrName))
                        {
                            m_Panes.Add(node.Attributes.GetNamedItem("Ident").Value, m_ProcedurePane);
                            break;
                        }
                    }

                   m_InstitutionPane = new InstitutionPane(this, m_Filter);
                   m_FilterFields.AddPane(m_InstitutionPane);
                    
                   paneTypeAttrName = m_InstitutionPane.GetShortType();

                   for (int i = 0; i < descrHelper.getTags().Count; i++)
                   {
                        XmlNode node = descrHelper.getTags().Item(i);
                        if (node.Attributes.GetNamedItem("PaneType") != null && 
                            node.Attributes.GetNamedItem("PaneType").Value.Equals(paneTypeAttrName))
                        {
                            m_Panes.Add(node.Attributes.GetNamedItem("Ident").Value, m_InstitutionPane);
                            break;
                        }
                   }    

                    m_PhysicianPane = new PhysicianPane(this, m_Filter);
                    m_FilterFields.AddPane(m_PhysicianPane);
                   
                    paneTypeAttrName = m_PhysicianPane.GetShortType();

                    for (int i = 0; i < descrHelper.getTags().Count; i++)
                    {
                        XmlNode node = descrHelper.getTags().Item(i);
                        if (node.Attributes.GetNamedItem("PaneType") != null && 
                            node.Attributes.GetNamedItem("PaneType").Value.Equals(paneTypeAttrName))
                        {
                            m_Panes.Add(node.Attributes.GetNamedItem("Ident").Value, m_PhysicianPane);
                            break;
                        }
                    }

                    m_StudyDatePane = new StudyDatePane(this, m_Filter);
                    m_FilterFields.AddPane(m_StudyDatePane);
                    
                    paneTypeAttrName = m_StudyDatePane.GetShortType();
                    for (int i = 0; i < descrHelper.getTags().Count; i++)
                    {
                        XmlNode node = descrHelper.getTags().Item(i);
                        if (node.Attributes.GetNamedItem("PaneType") != null && 
                            node.Attributes.GetNamedItem("PaneType").Value.Equals(paneTypeAttrName))
                        {
                            m_Panes.Add(node.Attributes.GetNamedItem("Ident").Value, m_StudyDatePane);
                            break;
                        }
                    }

                    m_TaggingPane = new TaggingPane(this, m_Filter);
                    m_FilterFields.AddPane(m_TaggingPane);
                    
                    paneTypeAttrName = m_TaggingPane.GetShortType();

                    for (int i = 0; i < descrHelper.getTags().Count; i++)
                    {
                        XmlNode node = descrHelper.getTags().Item(i);
                        if (node.Attributes.GetNamedItem("PaneType") != null && 
                            node.Attributes.GetNamedItem("PaneType").Value.Equals(paneTypeAttrName))
                        {
                            m_Panes.Add(node.Attributes.GetNamedItem("Ident").Value, m_TaggingPane);
                            break;
                        }
                    }

                    m_PriorsPane = new PriorsPane(this, m_Filter);
                    m_FilterFields.AddPane(m_PriorsPane);
                    
                    paneTypeAttrName = m_PriorsPane.GetShortType();

                    for (int i = 0; i < descrHelper.getTags().Count; i++)
                    {
                        XmlNode node = descrHelper.getTags().Item(i);
                        if (node.Attributes.GetNamedItem("PaneType") != null && 
                            node.Attributes.GetNamedItem("PaneType").Value.Equals(paneTypeAttrName))
                        {
                            m_Panes.Add(node.Attributes.GetNamedItem("Ident").Value, m_PriorsPane);
                            break;
                        }
                    }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Refreshes the description and moves the status forward: NotChanged becomes
        /// NoChangesApplied and AllChangesApplied becomes SomeChangesApplied, while the two partial
        /// states stay as they are.
        /// </summary>
        public virtual void OnFilterModified()
        {
            m_FilterDescription.UpdateDescription(m_Filter);

            m_SaveBtn.Enabled = true;
            m_ResetBtn.Enabled = true;
            m_ApplyBtn.Enabled = true;

            switch (m_FilterStatus)
            {
                case FilterStatus.NotChanged:
                    m_FilterStatus = FilterStatus.NoChangesApplied;
                    break;
                case FilterStatus.AllChangesApplied:
                    m_FilterStatus = FilterStatus.SomeChangesApplied;
                    break;
            }
        }

        /// <summary>
        /// Reached by reflection from FilterEditorFields with the selected tag's Ident; an Ident
        /// that has no registered pane is ignored.
        /// </summary>
        public virtual void UpdatePane(String selectedTag)
        {
            if (m_Panes.ContainsKey(selectedTag))
                m_FilterFields.MakePaneVisible((UserControl) m_Panes[selectedTag]);
        }

        /// <summary>
        /// True when there are no edits since opening or since the last Apply.
        /// </summary>
        public virtual bool getUpToDateFilterIsApplied()
        {
            return ((m_FilterStatus == FilterStatus.NotChanged) ||
                    (m_FilterStatus == FilterStatus.AllChangesApplied));
        }

        /// <summary>
        /// True once Apply has run after at least one edit, even if later edits are still pending.
        /// </summary>
        public virtual bool getAnyChangesApplied()
        {
            return ((m_FilterStatus == FilterStatus.SomeChangesApplied) ||
                    (m_FilterStatus == FilterStatus.AllChangesApplied));
        }

        private void createUserControls()
        {
            this.m_FilterDescription = new FilterDescriptionControl();
            this.SuspendLayout();

            this.m_FilterDescription.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | 
                System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.m_FilterDescription.AutoScroll = false;
            this.m_FilterDescription.Dock = System.Windows.Forms.DockStyle.None;		
            this.m_FilterDescription.Enabled = true;
            this.m_FilterDescription.ImeMode = System.Windows.Forms.ImeMode.Inherit;
            this.m_FilterDescription.Location = new System.Drawing.Point(16, 344);
            this.m_FilterDescription.Name = "m_FilterDescription";
            this.m_FilterDescription.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
            // Sized from the client width left by InitializeComponent, with 24 pixels taken off
            // for margins.
            this.m_FilterDescription.Size = new System.Drawing.Size(ClientSize.Width - 24, 99);
            this.m_FilterDescription.Visible = true;
            this.Controls.Add(m_FilterDescription);

            this.ResumeLayout(false);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterEditorForm));
            this.m_ApplyBtn = new System.Windows.Forms.Button();
            this.m_CancelBtn = new System.Windows.Forms.Button();
            this.m_SaveBtn = new System.Windows.Forms.Button();
            this.m_ResetBtn = new System.Windows.Forms.Button();
            this.m_DefaultCB = new System.Windows.Forms.CheckBox();
            this.m_Label = new System.Windows.Forms.Label();
            this.m_FilterNameEdit = new System.Windows.Forms.TextBox();
            this.DummyGB = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // m_ApplyBtn
            // 
            resources.ApplyResources(this.m_ApplyBtn, "m_ApplyBtn");
            this.m_ApplyBtn.Name = "m_ApplyBtn";
            this.m_ApplyBtn.Click += new System.EventHandler(this.m_ApplyBtn_Click);
            // 
            // m_CancelBtn
            // 
            resources.ApplyResources(this.m_CancelBtn, "m_CancelBtn");
            this.m_CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CancelBtn.Name = "m_CancelBtn";
            this.m_CancelBtn.Click += new System.EventHandler(this.m_CancelBtn_Click);
            // 
            // m_SaveBtn
            // 
            resources.ApplyResources(this.m_SaveBtn, "m_SaveBtn");
            this.m_SaveBtn.Name = "m_SaveBtn";
            this.m_SaveBtn.Click += new System.EventHandler(this.m_SaveBtn_Click);
            // 
            // m_ResetBtn
            // 
            resources.ApplyResources(this.m_ResetBtn, "m_ResetBtn");
            this.m_ResetBtn.Name = "m_ResetBtn";
            this.m_ResetBtn.Click += new System.EventHandler(this.m_ResetBtn_Click);
            // 
            // m_DefaultCB
            // 
            resources.ApplyResources(this.m_DefaultCB, "m_DefaultCB");
            this.m_DefaultCB.Name = "m_DefaultCB";
            this.m_DefaultCB.CheckedChanged += new System.EventHandler(this.m_DefaultCB_CheckedChanged);
            // 
            // m_Label
            // 
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.Name = "m_Label";
            // 
            // m_FilterNameEdit
            // 
            resources.ApplyResources(this.m_FilterNameEdit, "m_FilterNameEdit");
            this.m_FilterNameEdit.Name = "m_FilterNameEdit";
            this.m_FilterNameEdit.TextChanged += new System.EventHandler(this.m_FilterNameEdit_TextChanged);
            // 
            // DummyGB
            // 
            resources.ApplyResources(this.DummyGB, "DummyGB");
            this.DummyGB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DummyGB.Name = "DummyGB";
            this.DummyGB.TabStop = false;
            // 
            // FilterEditorForm
            // 
            this.AcceptButton = this.m_SaveBtn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_CancelBtn;
            this.Controls.Add(this.m_ApplyBtn);
            this.Controls.Add(this.m_CancelBtn);
            this.Controls.Add(this.m_SaveBtn);
            this.Controls.Add(this.m_ResetBtn);
            this.Controls.Add(this.m_DefaultCB);
            this.Controls.Add(this.m_Label);
            this.Controls.Add(this.m_FilterNameEdit);
            this.Controls.Add(this.DummyGB);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FilterEditorForm";
            this.VisibleChanged += new System.EventHandler(this.Form_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void m_SaveBtn_Click(object sender, System.EventArgs e)
        {
            // Only an edited name that is empty after TrimEnd is rejected; a null value means the
            // name was not touched and passes.
            if ((m_NewFilterName != null) && (m_NewFilterName.Length == 0))
            {
                String message = getStringResource("EmptyFilterNameMessage");
                String caption = getStringResource("EmptyFilterNameCaption");
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error); 
                m_FilterNameEdit.Focus();
                return;
            }

            // A new filter that is incomplete is saved after UpdateField is called on its Priors
            // field, with no second completeness check; an existing incomplete filter shows an
            // error and the dialog stays open.
            if (! m_Filter.isComplete())
            {
                if (m_bNewFilter)
                {
                    m_Filter.UpdateField("Priors", 2, "", true);
                }
                else
                {
                    String message = getStringResource("IncompleteFilterMessage");
                    String caption = getStringResource("IncompleteFilterCaption");
                    MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error); 
                    return;
                }
            }

            // The candidate name is set on the filter before the check so the controller validates
            // it, and it is restored if the check fails.
            String oldFilterName = m_Filter.getName();
            if (m_NewFilterName != null)
                m_Filter.setName(m_NewFilterName);
            //
            // Verify if this name can be allowed
            //
            System.Reflection.MethodInfo mi = m_oController.GetType().GetMethod("CheckFilterNameForValidity");
            Object oResult = null;
            if (mi != null)
                oResult = mi.Invoke(m_oController, new object[] {m_Filter});

            // Only a java.lang.Boolean false blocks the save; a missing method, a null result or
            // any other type lets it through.
            if ((oResult != null) && (oResult is java.lang.Boolean) && 
                (((java.lang.Boolean) oResult).booleanValue() == false))
            {
                String message = getStringResource("FilterExistsMessage");
                String caption = getStringResource("FilterExistsCaption");
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_FilterNameEdit.Focus();
                m_Filter.setName(oldFilterName);
                return;
            }

            // Setting DialogResult on a modal form already ends it; Close also covers the modeless
            // case.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void m_ResetBtn_Click(object sender, System.EventArgs e)
        {
            // Each registered pane is asked through a reflected UpdateData method to refresh its
            // controls from the reset filter; m_FilterStatus is left unchanged.
            m_Filter.Reset();

            IDictionaryEnumerator enumerator = m_Panes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                System.Reflection.MethodInfo mi = enumerator.Value.GetType().GetMethod("UpdateData");
                if (mi != null)
                    mi.Invoke(enumerator.Value, new object[0]);
            }
        }

        private void m_ApplyBtn_Click(object sender, System.EventArgs e)
        {
            ApplyUpToDateFilter();
        }

        private void ApplyUpToDateFilter()
        {
            // New filters may be applied while incomplete; existing ones must be complete.
            if ((m_bNewFilter == false) && (m_Filter.isComplete() == false))
            {
                String message = getStringResource("IncompleteFilterMessage");
                String caption = getStringResource("IncompleteFilterCaption");
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
			
            // NotChanged stays NotChanged, so applying without edits does not report that changes
            // were applied.
            if ((m_FilterStatus == FilterStatus.NoChangesApplied) ||
                (m_FilterStatus == FilterStatus.SomeChangesApplied))
                m_FilterStatus = FilterStatus.AllChangesApplied;

            MethodInfo mi = m_oController.GetType().GetMethod("ApplyFilter");
            if (mi != null)
                mi.Invoke(m_oController, new Object[] {m_Filter, new java.lang.Boolean(false)});

        }

        private void Form_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this.Visible)
            {
                // Shows the field list, which hides itself in its own constructor.
                m_FilterFields.Visible = true;
            }
        }

        private void m_FilterNameEdit_TextChanged(object sender, System.EventArgs e)
        {
            // Example: a 55-character trimmed name shows the warning and cuts the text to 50
            // characters; that assignment re-enters this handler, which records the 50-character
            // name, and the outer call then stores the same value again.
            String newName = m_FilterNameEdit.Text.TrimEnd();
            if (m_Filter.getName().Equals(newName) == false)
            {
                // A trimmed length above 50 means the raw text has at least 51 characters, so
                // Substring(0, 50) is in range.
                if (newName.Length > 50)
                {
                    String message = getStringResource("FilterNameLimitWarning");
                    String caption = getStringResource("Information");
                    MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    m_FilterNameEdit.Text = 
                        m_FilterNameEdit.Text.Substring(0, 50);
                    newName = m_FilterNameEdit.Text.TrimEnd();
                }
				
                m_NewFilterName = newName;
                m_SaveBtn.Enabled = true;
            }
            else
            {
                // Typing the original name back clears any pending rename.
                m_NewFilterName = null;
            }
        }

        private void m_DefaultCB_CheckedChanged(object sender, System.EventArgs e)
        {
            // The flag goes into the filter right away rather than at Save.
            m_Filter.setDefault(m_DefaultCB.Checked);
            m_SaveBtn.Enabled = true;
        }

        private void m_CancelBtn_Click(object sender, System.EventArgs e)
        {
            m_Filter.Reset(); // restore the filter to original state in case user made some modification to the filter
            // The designer sets this button's DialogResult to Cancel, so a modal caller gets
            // Cancel.
            Close();
        }

        /// <summary>
        /// Edit and apply states: edits move NotChanged and AllChangesApplied forward, and Apply
        /// moves NoChangesApplied and SomeChangesApplied to AllChangesApplied.
        /// </summary>
        private class FilterStatus
        {
            public const int NotChanged = 0;
            public const int NoChangesApplied = 1;
            public const int SomeChangesApplied = 2;
            public const int AllChangesApplied = 3;
        }
    }
}
