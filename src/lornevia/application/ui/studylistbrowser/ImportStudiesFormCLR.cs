/*
 * Hosts one DicomImportControlsCLR that fills a tool window, and keeps a single shared form
 * through Instance. Instance recreates the form once the previous one has been disposed, and
 * repoints it when a different controller is passed. The constructor builds the control and gives
 * it a data set whose local AE title is localhost; setDicomContext later connects the DICOM
 * context port and marks the form initialized. Closing while an import runs asks for confirmation
 * and cancels the close on No.
 */
namespace lornevia.application.ui.studylistbrowser {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Data;
  using System.Windows.Forms;

  using lornevia.core;
  using lornevia.data;
  using lornevia.data.model;
  using lornevia.util;
  using lornevia.data.dicom;
  using lornevia.application.ui.dicomcontrols;
  using static lornevia.application.ui.dicomcontrols.DicomControls;

  using java = global::java;
  using vjco = global::com.ms.vjsharp;

  /// <summary>
  /// Summary description for ImportStudiesForm.
  /// </summary>
  public class ImportStudiesFormCLR : System.Windows.Forms.Form {
    private System.ComponentModel.IContainer components;
		
    //
    // Controls
    //
    private DicomImportControlsCLR importStudiesControl;
    
    /// <summary>
    /// Compared by reference in Instance to decide whether the controller must be reassigned.
    /// </summary>
    private object m_oController = null;
		  
    private DicomContext dicomContext = null;
    private bool initialized = false;
    /// <summary>
    /// A one-slot static array, so the lock in getLrmInstance always has the same object to hold.
    /// </summary>
    private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
    private java.lang.Class klass;
    private String fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";
    
    /// <summary>
    /// Set the parent controller to this form
    /// </summary>
	  private void SetParentController(Object controller)
    {
      m_oController = controller;
      importStudiesControl.setController(controller);
    }

    /// <summary>
    /// Singleton preservation
    /// </summary>
    private static ImportStudiesFormCLR m_importStudiesForm = null;
    /// <summary>
    /// Disposing is true only while disposal runs. Once disposal has finished, Dispose has already
    /// cleared the static field, so a new form is built.
    /// </summary>
    public static ImportStudiesFormCLR Instance(Object controller)
    {
      if (m_importStudiesForm != null && m_importStudiesForm.Disposing == false)
      {
        if (m_importStudiesForm.m_oController != controller)
          m_importStudiesForm.SetParentController(controller);
      }
      else
      {
        m_importStudiesForm = new ImportStudiesFormCLR();
        m_importStudiesForm.SetParentController(controller);
      }
      return m_importStudiesForm;
    }
    
    public ImportStudiesFormCLR()
    {
      // Kept for the resource lookups in getStringResource.
      this.klass = vjco.lang.ObjectImpl.getClass(this);
	    InitializeComponent();

	    // The control must exist before initializeDicomExportModel gives it a model, and before
	    // Instance calls SetParentController.
	    createUserControls();
      dicomContext = null;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.formClosing);
      initializeDicomExportModel();
    }
    private String getStringResource(String key) {
      return getLrmInstance().getStringResource(this.klass, this.fileBase, key);
    }
    private static LocaleResourceManager getLrmInstance() {
      // Checked twice so the broker lookup happens once; the inner check covers a thread that
      // bound the manager while this one waited for the lock.
      if (ImportStudiesFormCLR.lrm[0] == null) 
        lock(ImportStudiesFormCLR.lrm) {
          if (ImportStudiesFormCLR.lrm[0] == null) 
            ImportStudiesFormCLR.lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
        }

	    return ImportStudiesFormCLR.lrm[0];
    }

	  public virtual bool IsImporting()
    {
      return importStudiesControl.IsImporting();
    }
	
	  public virtual bool IsDeleting()
    {
      return importStudiesControl.IsDeleting();
    }

  	
	  /// <summary>
	  /// Does nothing without a model; the constructor sets one, so this replaces the initial
	  /// localhost title.
	  /// </summary>
	  public virtual void  setLocalAETitle(String localAETitle)
    {
      if (importStudiesControl.getModel() != null)
        importStudiesControl.getModel().setAt(lornevia.application.ui.dicomcontrols.DicomControls.Model.localAETitle, 0, localAETitle);
	  }
	
	  public virtual void  setDicomContext(DicomContext dicomContext)
    {
      this.dicomContext = dicomContext;
      importStudiesControl.port("#DicomContextPort").clear();
      importStudiesControl.port("#DicomContextPort").connect(this.dicomContext);
      // Becomes true only here, so isInitialized reports whether a context has been supplied.
      initialized = true;
	  }

    private void initializeDicomExportModel()
    {
      lornevia.data.model.DataSet exportModel = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
      exportModel.setAt(lornevia.application.ui.dicomcontrols.DicomControls.Model.localAETitle, 0, "localhost");

      this.importStudiesControl.setModel(exportModel);
    }
    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    [vjco.cor.JavaFlags(4)]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }

        // Clearing the shared reference makes the next Instance call build a fresh form.
        m_importStudiesForm = null;
      }
      base.Dispose(disposing);
    }

    private void createUserControls()
    {
      this.importStudiesControl = new lornevia.application.ui.dicomcontrols.DicomImportControlsCLR();
      this.SuspendLayout();
	//
	// exportStudiesControl
	//
      this.importStudiesControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.importStudiesControl.Location = new System.Drawing.Point(0, 0);
      this.importStudiesControl.Name = "exportStudiesControl";
      // The size is copied from the form, but the fill docking resizes the control along with the
      // form afterwards.
      this.importStudiesControl.Size = this.Size;
      this.Controls.Add(this.importStudiesControl);
      this.ResumeLayout(false);
    }

	  public virtual bool isInitialized()
    {
      return initialized;
    }

	  private void  formClosing(System.Object sender, System.Windows.Forms.FormClosingEventArgs args)
    {
      if (IsImporting())
      {
        String bodyText = getStringResource("ImportInProgressWarning");
        String titleText = getStringResource("ImportInProgress");
        // The default button is No, so pressing Enter keeps the form open during an import.
        if (DialogResult.No.Equals(MessageBox.Show(this, bodyText, titleText, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)))
        {
          args.Cancel = true;
        }
      }
    }
		
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportStudiesFormCLR));
        this.SuspendLayout();
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        this.Name = "ImportStudiesFormCLR";
        this.ResumeLayout(false);

    }
    [vjco.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [vjco.cor.JavaFlags(4227077)]
    public virtual Object MemberwiseClone() {
      vjco.lang.ObjectImpl.clone(this);
      return base.MemberwiseClone();
    }
  }
}
