/*
 * Shows a fixed tool-window dialog with three buttons, a picture and a label, whose text, images
 * and layout all come from the form's resources. Each button closes the dialog with its own
 * result: OK for m_StartDearchiving, No for m_Wait and Cancel for m_Cancel, and pressing Enter
 * triggers m_StartDearchiving.
 */
namespace lornevia.application.ui.studylistbrowser {
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  using java = global::java;
  using vjco = global::com.ms.vjsharp;

  /// <summary>
  /// Summary description for LongTermStorageForm.
  /// </summary>
  public class LongTermStorageForm : System.Windows.Forms.Form {
    private System.Windows.Forms.Button m_Cancel;
    private System.Windows.Forms.Button m_Wait;
    private System.Windows.Forms.Button m_StartDearchiving;
    private System.Windows.Forms.PictureBox m_PictureBox;
    private System.Windows.Forms.Label m_Label;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components;

    public LongTermStorageForm() {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // Components is null after construction, so Dispose only disposes the base form.
      this.components = null;
    }
		
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    [vjco.cor.JavaFlags(4)]
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
		

  	
    /// <summary>
    /// Layout is suspended and the picture box held in initialization while the resources are
    /// applied, so sizes and positions take effect together at the end.
    /// </summary>
    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LongTermStorageForm));
        this.m_Cancel = new System.Windows.Forms.Button();
        this.m_Wait = new System.Windows.Forms.Button();
        this.m_StartDearchiving = new System.Windows.Forms.Button();
        this.m_PictureBox = new System.Windows.Forms.PictureBox();
        this.m_Label = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).BeginInit();
        this.SuspendLayout();
        // 
        // m_Cancel
        // 
        this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.m_Cancel, "m_Cancel");
        this.m_Cancel.Name = "m_Cancel";
        // 
        // m_Wait
        // 
        this.m_Wait.DialogResult = System.Windows.Forms.DialogResult.No;
        resources.ApplyResources(this.m_Wait, "m_Wait");
        this.m_Wait.Name = "m_Wait";
        // 
        // m_StartDearchiving
        // 
        this.m_StartDearchiving.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.m_StartDearchiving, "m_StartDearchiving");
        this.m_StartDearchiving.Name = "m_StartDearchiving";
        // 
        // m_PictureBox
        // 
        resources.ApplyResources(this.m_PictureBox, "m_PictureBox");
        this.m_PictureBox.Name = "m_PictureBox";
        this.m_PictureBox.TabStop = false;
        // 
        // m_Label
        // 
        resources.ApplyResources(this.m_Label, "m_Label");
        this.m_Label.Name = "m_Label";
        // 
        // $this
        // 
        this.AcceptButton = this.m_StartDearchiving;
        resources.ApplyResources(this, "$this");
        this.Controls.Add(this.m_Cancel);
        this.Controls.Add(this.m_Wait);
        this.Controls.Add(this.m_StartDearchiving);
        this.Controls.Add(this.m_PictureBox);
        this.Controls.Add(this.m_Label);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "LongTermStorageForm";
        this.ShowInTaskbar = false;
        ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).EndInit();
        this.ResumeLayout(false);

    }
    [vjco.cor.JavaFlags(4227077)]
    [vjco.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public virtual Object MemberwiseClone() {
      vjco.lang.ObjectImpl.clone(this);
      return base.MemberwiseClone();
    }
  }
}
