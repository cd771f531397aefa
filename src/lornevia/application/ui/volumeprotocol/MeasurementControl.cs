/*
 * Shows a classification name and measurement name/value pairs in two list views, one for
 * uninterpolated and one for interpolated values. The second is shown only in split mode, and the
 * available height is divided between them. Colours come from user preferences. Model, pin and
 * volume-currency events are forwarded to a MeasurementController created at the end of the
 * constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using lornevia.core;

namespace lornevia.application.ui.volumeprotocol
{
public class MeasurementControl : System.Windows.Forms.UserControl, 
    lornevia.imaging.volume.VolumeCurrencyAttachable, lornevia.core.Actor
{
        private System.Windows.Forms.Label tissueHeader;
        private System.Windows.Forms.Label tissueLabel;
        private System.Windows.Forms.ListView measTableUnint;
        private System.Windows.Forms.ColumnHeader typeColumnUnint;
        private System.Windows.Forms.ColumnHeader valueColumnUnint;
        private System.Windows.Forms.ListView measTableInt;
        private System.Windows.Forms.ColumnHeader typeColumnInt;
        private System.Windows.Forms.ColumnHeader valueColumnInt;

    private System.ComponentModel.Container components;

    MeasurementController controller;

    /// <summary>
    /// InitializeComponent runs first so the tables exist when the preference colours are applied;
    /// the controller is created only after the control is set up.
    /// </summary>
    public MeasurementControl() {
	components = null;

	InitializeComponent();

        // Preference lookups keyed by this control's class, with black and gainsboro as fallbacks.
        string backColor = lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "BackColor", "black");
        string foreColor = lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "ForeColor", "gainsboro");

	// Set colouring of background and font with default 'black', 'gainsboro'
        setControlsBackColor(backColor);
        setControlsForeColor(foreColor);

        // controller
         controller = new MeasurementController(this);

    }
     /// <summary>
        /// Set the color of the background color of the controls.
        /// </summary>
        /// <param name="backColor">Background color</param>
    public virtual void setControlsBackColor(string backColor)
    {
        // Names are resolved by Color.FromName, so the preference must hold a known colour name to
        // take effect.
        BackColor = Color.FromName(backColor);
        if (measTableUnint != null)
        {// may not be initialized yet, based on when this method is called

            measTableUnint.BackColor = Color.FromName(backColor);
        }

        if(measTableInt!=null){
          measTableInt.BackColor = Color.FromName(backColor);
        }
    }

    /// <summary>
    /// Set the color of the fore color of the controls
    /// </summary>
    /// <param name="foreColor">fore color</param>
    public virtual void setControlsForeColor( string foreColor)
    {
         ForeColor = Color.FromName(foreColor);
        if (measTableUnint != null)
        {// may not be initialized yet, based on when this method is called

            measTableUnint.ForeColor = Color.FromName(foreColor);
        }

        if (measTableInt != null)
        {
            measTableInt.ForeColor = Color.FromName(foreColor);
        }
    }
    
    /// <summary>
        /// Set the name of the current classification, and display it
        /// </summary>
    public virtual void setClassificationName(String name)
    {
        tissueLabel.Text = name;
    }

    /// <summary>
    /// Only the interpolated table's visibility changes; resize reads that visibility to lay out
    /// both tables.
    /// </summary>
    private void updateTables(bool split)
    {
        if (split)
        {
            measTableInt.Visible = true;
        }
        else
        {
            measTableInt.Visible = false;
        }

        resize();
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        resize();
    }

    /// <summary>
    /// In split mode the height below the header is halved: the uninterpolated table takes the
    /// floor and the interpolated table the remainder, anchored at the bottom. For height 301 and
    /// header 20, unint gets 140 and int gets 141 at y = 160. Otherwise the uninterpolated table
    /// fills all the height below the header. Widths and the uninterpolated table's position keep
    /// their designed values.
    /// </summary>
    private void resize()
    {
        Size mySize = Size;

        if (measTableInt.Visible)
        {
            // Divide up the available height into two
            int unintH = (mySize.Height - tissueHeader.Height) / 2;
            int intH = mySize.Height - tissueHeader.Height - unintH;

            measTableUnint.Size = new Size(measTableUnint.Size.Width, unintH);

            measTableInt.Size = new Size(measTableInt.Size.Width, intH);
            measTableInt.Location = new Point(measTableInt.Location.X, mySize.Height - intH);
        }
        else
        {
            // Just the unint values ...
            measTableUnint.Size = new Size(measTableUnint.Size.Width,
              mySize.Height - tissueHeader.Height);
        }
    }


    /// <summary>
    /// stats is a flat array of alternating names and values, two entries per row; an odd length
    /// throws on the last pair. Interpolated values require split mode, and this is checked before
    /// anything changes. Rows use system window colours, not the preference colours.
    /// </summary>
    public virtual void showStatisticsMeasurements(String[] stats, bool split, bool interpolated)
    {
        if (!split)
        {
            if (interpolated)
            {
                throw new System.InvalidOperationException("Invalid measurements");
            }
        }
        System.Windows.Forms.ListView measTable = 
                      (interpolated) ? measTableInt : measTableUnint;
        updateTables(split);
        // BeginUpdate and EndUpdate bracket the clear and refill so the list redraws once.
        measTable.BeginUpdate();
        measTable.Items.Clear();

        Font Arial_8_25_Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F,
                        System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                           0);
        for (int i = 0; i < stats.Length; i += 2)
        {
            ListViewItem tableItem = new System.Windows.Forms.ListViewItem(new string[]{stats[i],
                             stats[i+1]}, -1, SystemColors.WindowText,
                                SystemColors.Window, Arial_8_25_Font);
            measTable.Items.Add(tableItem);
        }
        measTable.EndUpdate();
    }

    public virtual void setModel( lornevia.data.model.DataSet model)
    {
	controller.setModel(model);
    }

    public virtual lornevia.data.model.DataSet getModel()
    {
        return controller.getModel();
    }

    /// <summary>
    /// Pin attachment, detachment and currency events are handled entirely by the controller.
    /// </summary>
    public virtual void attached(Pin pin)
    {
	controller.attached(pin);
    } 

    public virtual void detached(Pin pin)
    {
	controller.detached(pin);
    }

    public virtual void occurred(System.Object sender, lornevia.imaging.volume.VolumeCurrencyChangeEvent e) 
    {
	controller.occurred(sender, e);
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }


    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurementControl));
        this.tissueHeader = new System.Windows.Forms.Label();
            this.tissueLabel = new System.Windows.Forms.Label();
            this.typeColumnUnint = new System.Windows.Forms.ColumnHeader();
            this.valueColumnUnint = new System.Windows.Forms.ColumnHeader();
            this.measTableUnint = new System.Windows.Forms.ListView();
            this.typeColumnInt = new System.Windows.Forms.ColumnHeader();
            this.valueColumnInt = new System.Windows.Forms.ColumnHeader();
            this.measTableInt = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // tissueHeader
            // 
            resources.ApplyResources(this.tissueHeader, "tissueHeader");
            this.tissueHeader.Name = "tissueHeader";
            // 
            // tissueLabel
            // 
            resources.ApplyResources(this.tissueLabel, "tissueLabel");
            this.tissueLabel.Name = "tissueLabel";
            // 
            // typeColumnUnint
            // 
            resources.ApplyResources(this.typeColumnUnint, "typeColumnUnint");
            // 
            // valueColumnUnint
            // 
            resources.ApplyResources(this.valueColumnUnint, "valueColumnUnint");
            // 
            // measTableUnint
            // 
            resources.ApplyResources(this.measTableUnint, "measTableUnint");
            this.measTableUnint.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.typeColumnUnint,
            this.valueColumnUnint});
            this.measTableUnint.GridLines = true;
            this.measTableUnint.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.measTableUnint.MultiSelect = false;
            this.measTableUnint.Name = "measTableUnint";
            this.measTableUnint.Scrollable = false;
            this.measTableUnint.UseCompatibleStateImageBehavior = false;
            this.measTableUnint.View = System.Windows.Forms.View.Details;
            // 
            // typeColumnInt
            // 
            resources.ApplyResources(this.typeColumnInt, "typeColumnInt");
            // 
            // valueColumnInt
            // 
            resources.ApplyResources(this.valueColumnInt, "valueColumnInt");
            // 
            // measTableInt
            // 
            resources.ApplyResources(this.measTableInt, "measTableInt");
            this.measTableInt.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.typeColumnInt,
            this.valueColumnInt});
            this.measTableInt.GridLines = true;
            this.measTableInt.MultiSelect = false;
            this.measTableInt.Name = "measTableInt";
            this.measTableInt.Scrollable = false;
            this.measTableInt.UseCompatibleStateImageBehavior = false;
            this.measTableInt.View = System.Windows.Forms.View.Details;
            // 
            // MeasurementControl
            // 
            this.Controls.Add(this.tissueHeader);
            this.Controls.Add(this.tissueLabel);
            this.Controls.Add(this.measTableUnint);
            this.Controls.Add(this.measTableInt);
            this.Name = "MeasurementControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
}
}
