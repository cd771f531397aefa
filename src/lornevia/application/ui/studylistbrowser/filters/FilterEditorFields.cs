/*
 * Splits the control into a left list of filter field names and a right panel that hosts one
 * editing pane at a time. The constructor fills the list and a name-to-Ident map from the tags of
 * a FilterDescrHelper. Choosing a name looks up its Ident and passes it to a public UpdatePane
 * method on the parent control, found by reflection. In FilterEditorForm, UpdatePane picks the
 * matching pane and calls MakePaneVisible. Panes are placed and hidden by AddPane first, and
 * m_Pane tracks the visible one so that resizing the panel can keep its width in step.
 */
namespace lornevia.application.ui.studylistbrowser.filters {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Summary description for FilterEditorFields.
    /// </summary>
    public class FilterEditorFields :  System.Windows.Forms.UserControl
    { 
        private Panel m_Panel1;
        private ListBox m_ListBox;
        private Label label1;
        private Panel m_Panel2;
        private Label label2;
        private Splitter m_Splitter;

        private UserControl m_Pane = null;
        /// <summary>
        /// Maps each tag's Name attribute, which is the list text, to its Ident attribute;
        /// Hashtable.Add throws if two tags share a Name.
        /// </summary>
        private Hashtable m_Fields = null;
    
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public FilterEditorFields()
        {
            // Required designer variable.	
            components = null;
            InitializeComponent();

            FilterDescrHelper descrHelper = new FilterDescrHelper();

            m_Fields = new Hashtable(descrHelper.getTags().Count);

            for (int i = 0; i < descrHelper.getTags().Count; i++)
            {
                XmlNode node = descrHelper.getTags().Item(i);
                String id = node.Attributes.GetNamedItem("Name").Value;
                m_Fields.Add(id, node.Attributes.GetNamedItem("Ident").Value);
                
                // List order follows tag order, so item i is the Name of tag i.
                m_ListBox.Items.Add(id);
            }

            // Throws if there are no tags; the selection change fires the handler wired in
            // InitializeComponent, but Parent is still null here, so no pane lookup happens.
            m_ListBox.SelectedItem = m_ListBox.Items[0];
            m_ListBox.SelectedIndexChanged += new EventHandler(m_ListBox_SelectedIndexChanged);
			
            // Hidden at construction; the owning form's VisibleChanged handler shows it once the
            // form becomes visible.
            this.Visible = false;
        }

        public virtual void AddPane(System.Windows.Forms.UserControl Pane)
        {
            // Places the pane just under the header label and sizes it to fill the rest of the
            // right panel; it stays hidden until MakePaneVisible picks it.
            Pane.Top = label2.Bottom;
            Pane.Left = 0;

            Pane.Width = m_Panel2.Width;
            Pane.Height = m_Panel2.Height - label2.Height;

            m_Panel2.Controls.Add(Pane);
            Pane.Visible = false;
        }

        public virtual void MakePaneVisible(System.Windows.Forms.UserControl Pane)
        {
            // On the first call m_Pane is still null, which the Contains test rejects, so only a
            // previously shown pane is hidden.
            if (m_Panel2.Controls.Contains(m_Pane))
                m_Pane.Visible = false;
            m_Pane = Pane;

            // Only the width is refitted; the height set in AddPane is kept.
            m_Pane.Size = new System.Drawing.Size(m_Panel2.Width, m_Pane.Height);

            m_Pane.Show();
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterEditorFields));
            this.m_Panel1 = new System.Windows.Forms.Panel();
            this.m_ListBox = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_Panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.m_Splitter = new System.Windows.Forms.Splitter();
            this.m_Panel1.SuspendLayout();
            this.m_Panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Panel1
            // 
            this.m_Panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_Panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.m_ListBox,
                                                                                    this.label1});
            resources.ApplyResources(this.m_Panel1, "m_Panel1");
            this.m_Panel1.Name = "m_Panel1";
            // 
            // m_ListBox
            // 
            resources.ApplyResources(this.m_ListBox, "m_ListBox");
            this.m_ListBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_ListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_ListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_ListBox.Name = "m_ListBox";
            this.m_ListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
            this.m_ListBox.SelectedIndexChanged += new System.EventHandler(this.m_ListBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_Panel2
            // 
            this.m_Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.m_Panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_Panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.label2});
            resources.ApplyResources(this.m_Panel2, "m_Panel2");
            this.m_Panel2.Name = "m_Panel2";
            this.m_Panel2.SizeChanged += new System.EventHandler(this.Panel2_SizeChanged);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_Splitter
            // 
            this.m_Splitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.m_Splitter, "m_Splitter");
            this.m_Splitter.Name = "m_Splitter";
            this.m_Splitter.TabStop = false;
            // 
            // FilterEditorFields
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_Panel2,
                                                                          this.m_Splitter,
                                                                          this.m_Panel1});
            this.Name = "FilterEditorFields";
            resources.ApplyResources(this, "$this");
            this.m_Panel1.ResumeLayout(false);
            this.m_Panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void ListBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            e.DrawBackground();

            Brush brush = Brushes.Black;
            // Selected rows get white text on the highlight background drawn above, others black.
            if ((e.State & DrawItemState.Selected).Equals(DrawItemState.Selected))
                brush = Brushes.White;

            // Insets the text 2 pixels from the top-left corner of the item bounds.
            RectangleF rect = new RectangleF(e.Bounds.Left + 2, e.Bounds.Top + 2,
                                              e.Bounds.Width - 2, e.Bounds.Height - 2);
            e.Graphics.DrawString(m_ListBox.Items[e.Index].ToString(), e.Font, brush, rect, 
                                          System.Drawing.StringFormat.GenericDefault);

            e.DrawFocusRectangle();
        }


        private void m_ListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.Parent == null)
                return;

            Type type = this.Parent.GetType();

            // If the parent has no public UpdatePane method, changing the selection does nothing.
            System.Reflection.MethodInfo mi = type.GetMethod("UpdatePane");
            if (mi != null)
                mi.Invoke(this.Parent, new object[] {(String) m_Fields[m_ListBox.SelectedItem.ToString()]});
        }

        /// <summary>
        /// Keeps the visible pane's width matched to the panel as the splitter or form resizes it.
        /// </summary>
        private void Panel2_SizeChanged(object sender, System.EventArgs e)
        {
            if (m_Pane != null)
                m_Pane.Width = m_Panel2.Width;
        }
    }
}
