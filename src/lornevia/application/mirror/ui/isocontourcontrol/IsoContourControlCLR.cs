/*
 * Windows Forms front end for the isocontour settings: a 0 to 100 track bar for density percentage
 * and a 3D check box inside one group box. Model and portal calls pass straight to an
 * IsoContourControlCore built over this control. The core calls back into reset when a model is
 * connected. Moving the bar or ticking the box feeds the core, which writes the value into the
 * connected isocontour interactor's properties.
 */
using java.util;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.isocontourcontrol
{
  public class IsoContourControlCLR
    : System.Windows.Forms.UserControl, IsoContourControl, IsoContourControlUI
  {
    private System.Windows.Forms.GroupBox isoContourGroupBox;
    private System.Windows.Forms.TrackBar trackBar1;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.CheckBox threeDCheckBox;
    private System.Windows.Forms.Label trackBarLabel;

    private IsoContourControlCore core;
    /// <summary>
    /// Localized suffix appended to the track bar value in the label, read once in the constructor.
    /// </summary>
    private string percentatgeSign;

    /**
    * Creates a new IsoContourControlCLR.
    */
    public IsoContourControlCLR()
    {
      // Required for Windows Forms Designer support
      InitializeComponent();

      // Built after InitializeComponent because the core registers this control as its UI and
      // portal, and its model-port callback can reach the track bar.
      core = new IsoContourControlCore(this);
      LocaleResourceManager resources;
      resources = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
      this.percentatgeSign = resources.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(),
                                                         "lornevia.application.mirror.ui.isocontourcontrol.resources.UIisocontourcontrolRes",
                                                         "PercentageSign");
    }

    /**
    * Dispose the Windows Forms Designer.
    */
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /**
    * This method sets the Windows Forms Designer state.
    */
    private void
    InitializeComponent()
    {
      isoContourGroupBox =  new System.Windows.Forms.GroupBox();
      threeDCheckBox = new System.Windows.Forms.CheckBox();
      trackBarLabel =  new System.Windows.Forms.Label();
      trackBar1 =  new System.Windows.Forms.TrackBar();
      isoContourGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(trackBar1)).BeginInit();
      this.SuspendLayout();
      //
      // isoContourGroupBox
      //
      this.isoContourGroupBox.Controls.Add(this.threeDCheckBox);
      this.isoContourGroupBox.Controls.Add(this.trackBarLabel);
      this.isoContourGroupBox.Controls.Add(this.trackBar1);
      this.isoContourGroupBox.ForeColor = System.Drawing.Color.White;
      this.isoContourGroupBox.Location =  new System.Drawing.Point(9, 7);
      this.isoContourGroupBox.Name = "isoContourGroupBox";
      this.isoContourGroupBox.Size =  new System.Drawing.Size(137, 101);
      this.isoContourGroupBox.TabIndex = 0;
      this.isoContourGroupBox.TabStop = false;
      this.isoContourGroupBox.Text = "Isocontour";
      //
      // threeDCheckBox
      //
      this.threeDCheckBox.AutoSize = true;
      this.threeDCheckBox.Location =   new System.Drawing.Point(7, 78);
      this.threeDCheckBox.Name = "threeDCheckBox";
      this.threeDCheckBox.Size =   new System.Drawing.Size(40, 17);
      this.threeDCheckBox.TabIndex = 2;
      this.threeDCheckBox.Text = "3D";
      this.threeDCheckBox.UseVisualStyleBackColor = true;
      this.threeDCheckBox.CheckedChanged +=  new System.EventHandler(this.threeDCheckBox_CheckedChanged);
      //
      // trackBarLabel
      //
      this.trackBarLabel.AutoSize = true;
      this.trackBarLabel.Location =  new System.Drawing.Point(59, 62);
      this.trackBarLabel.Name = "trackBarLabel";
      this.trackBarLabel.Size =  new System.Drawing.Size(0, 13);
      this.trackBarLabel.TabIndex = 1;
      this.trackBarLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      //
      // trackBar1
      //
      this.trackBar1.Location =  new System.Drawing.Point(6, 24);
      this.trackBar1.Maximum = 100;
      this.trackBar1.Name = "trackBar1";
      this.trackBar1.Size =  new System.Drawing.Size(125, 42);
      this.trackBar1.TabIndex = 0;
      this.trackBar1.TickFrequency = 10;
      this.trackBar1.ValueChanged +=  new System.EventHandler(this.trackBar1_ValueChanged);
      //
      // IsoContourControlCLR
      //
      this.AutoScaleDimensions =  new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Black;
      this.Controls.Add(this.isoContourGroupBox);
      this.Name = "IsoContourControlCLR";
      this.Size =   new System.Drawing.Size(160, 124);
      this.isoContourGroupBox.ResumeLayout(false);
      this.isoContourGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(trackBar1)).EndInit();
      this.ResumeLayout(false);
    }

    /* overridden to delegate to the core object */

    /**
    * @see  IsoContourControlCore#getModel()
    */
    public virtual DataSet
    getModel() {

      // The core returns the data set wired to the model port's first pin, or null when nothing is
      // connected.
      return core.getModel();
    }

    /**
    * @see  IsoContourControlCore#setModel( DataSet )
    */
    public virtual void
    setModel( DataSet model ) {

      // Connecting a model makes the core call reset, which positions the track bar. The check box
      // is then set from the stored preference, and a changed Checked value pushes the mode to the
      // core.
      core.setModel(model);
      // Default 3D
      threeDCheckBox.Checked = core.getDefault3DMode();

    }


    /*
     *  Portal methods
     */
    public virtual Iterator
    ports() {

      return core.ports();
    }

    /**
    * @see  IsoContourControlCore#port( String name )
    */
    public virtual Port
    port( string name ) {

      return core.port(name);
    }

    /**
    * @see  IsoContourControlCore#addPort( Port.Definition )
    */
    public virtual void
    addPort( Port.Definition defn ) {

      core.addPort(defn);
    }

    /**
    * @see  IsoContourControlCore#containsPort( String )
    */
    public virtual bool
    containsPort( string role ) {

      return core.containsPort(role);
    }

    /**
    * @see  IsoContourControlCore#clear()
    */
    public virtual void
    clear() {

      core.clear();
    }

    /**
    * @see  IsoContourControlCore#addListener( Portal.Listener )
    */
    public virtual void
    addListener( Portal.Listener listener ) {

      core.addListener(listener);
    }


    /**
    * @see  IsoContourControlCore#removeListener( Portal.Listener)
    */
    public virtual void
    removeListener( Portal.Listener listener ) {

      core.removeListener(listener);
    }


    /* IsoContourControlUI interface */

    /**
    * @see  IsoContourControlUI#reset()
    */
    public virtual void
    reset() {

      // Converts the preference fraction to whole percent and clamps it, because TrackBar.Value
      // rejects values outside 0 to 100; 0.8 gives 80, and 1.25 gives 125 and then 100.
      int percentage = (int) java.lang.Math.round(core.getDefaultPercentage() *  100);
      percentage = System.Math.Max(percentage, 0);
      percentage = System.Math.Min(percentage, 100);

      // A new value fires ValueChanged and so core.setPercentage. An unchanged value fires
      // nothing, hence the explicit label update.
      trackBar1.Value = percentage;
      updateTrackBarLabel();
    }

    /**
    * @see  IsoContourControlCore#setPercentage( int )
    */
    private void
    trackBar1_ValueChanged(object sender, System.EventArgs e) {


      // The core turns the whole percent into a fraction, 80 into 0.8, and regenerates the current
      // isocontour hot spot if there is one.
      core.setPercentage(trackBar1.Value);
      updateTrackBarLabel();
    }

    private void
    updateTrackBarLabel() {

      // Label is the value plus the suffix, for example 80 followed by the localized percentage
      // sign.
      trackBarLabel.Text = new java.lang.StringBuffer().append(java.lang.Integer.toString(trackBar1.Value)).append(this.percentatgeSign).ToString();
    }

    private void
    threeDCheckBox_CheckedChanged(object sender, System.EventArgs e) {

      // The core stores the flag and writes it as 1 or 0 only while an isocontour interactor is
      // connected.
      core.set3DMode(threeDCheckBox.Checked);
    }

  }
}
