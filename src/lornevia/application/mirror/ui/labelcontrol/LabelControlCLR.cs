/*
 * Windows Forms label whose colours and text come from a data model. A single label fills the
 * control. Model and portal calls go to a LabelControlCore that is given this control. Reset reads
 * the model's background colour, foreground colour and text and applies them to the label.
 */
using java.util;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.mirror.ui.labelcontrol
{
    public
    class LabelControlCLR
            : System.Windows.Forms.UserControl, LabelControl, LabelControlUI
    {

        private System.Windows.Forms.Label label;
        private LabelControlCore core;
        private System.ComponentModel.IContainer components;

        /**
         * Creates a new LabelControlCLR.
         */
        public
        LabelControlCLR()
        {
            // Required for Windows Forms Designer support
            InitializeComponent();

            // Created after InitializeComponent so the label already exists when the core is given
            // this control.
            core = new LabelControlCore( this );
        }

        /**
         * Dispose the Windows Forms Designer.
         */
        protected override
        void
        Dispose( bool disposing )
        {
            if ( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /**
         * This method sets the Windows Forms Designer state.
         */
        private
        void
        InitializeComponent()
        {
            label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label.Location = new System.Drawing.Point(0, 0);
            this.label.Margin = new System.Windows.Forms.Padding(0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(198, 40);
            this.label.TabIndex = 0;
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LabelControlCLR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.label);
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "LabelControlCLR";
            this.Size = new System.Drawing.Size(198, 40);
            this.ResumeLayout(false);
        }


        /* overridden to delegate to the core object
         */
        /**
         * @see  LabelControlCore#getModel()
         */
        public virtual DataSet
        getModel()
        {
            // Model and portal members pass straight through to the core.
            return core.getModel();
        }

        /**
         * @see  LabelControlCore#setModel( DataSet )
         */
        public virtual void
        setModel( DataSet model )
        {
            core.setModel( model );
        }

        /*
         * Portal methods
         */
        public virtual Iterator
        ports()
        {
            return core.ports();
        }

        /**
         * @see  LabelControlCore#port( String name )
         */
        public virtual Port
        port( string name )
        {
            return core.port( name );
        }

        /**
         * @see  LabelControlCore#addPort( Port.Definition )
         */
        public virtual void
        addPort( Port.Definition defn )
        {
            core.addPort( defn );
        }

        /**
         * @see  LabelControlCore#containsPort( String )
         */
        public virtual bool
        containsPort( string role )
        {
            return core.containsPort( role );
        }

        /**
         * @see  LabelControlCore#clear()
         */
        public virtual void
        clear()
        {
            core.clear();
        }

        /**
         * @see  LabelControlCore#addListener( Portal.Listener )
         */
        public virtual void
        addListener( Portal.Listener listener )
        {
            core.addListener( listener );
        }

        /**
         * @see  LabelControlCore#removeListener( Portal.Listener)
         */
        public virtual void
        removeListener( Portal.Listener listener )
        {
            core.removeListener( listener );
        }

        /**
         * Updates the label's colours and text from the model.
         */
        public virtual
        void
        Reset()
        {
            // Expects a connected model, since the result is used without a null check.
            DataSet model = getModel();

            // An empty default marks a missing attribute. The matching colour then stays as it
            // was, keeping the white-on-black look set in InitializeComponent.
            string bg = model.getStringAt( LabelControl.Model.backgroundColor, 0, "" );
            string fg = model.getStringAt( LabelControl.Model.foregroundColor, 0, "" );

            if ( !bg.Equals( "" ) ) {
                java.awt.Color javaBackgroundColor = lornevia.imaging.ImagingUtility.toColor( bg );
                // Only red, green and blue are copied. The three-argument FromArgb makes the
                // result fully opaque whatever alpha the Java colour had.
                System.Drawing.Color cliBackgroundColor = System.Drawing.Color.FromArgb( javaBackgroundColor.getRed(),
                                                                                         javaBackgroundColor.getGreen(),
                                                                                         javaBackgroundColor.getBlue() );
                // The label docks to fill the control, so its colour covers the whole control.
                this.label.BackColor = cliBackgroundColor;
            }
            if ( !fg.Equals( "" ) ) {
                java.awt.Color javaForegroundColor = lornevia.imaging.ImagingUtility.toColor( fg );
                System.Drawing.Color cliForegroundColor = System.Drawing.Color.FromArgb( javaForegroundColor.getRed(),
                                                                                         javaForegroundColor.getGreen(),
                                                                                         javaForegroundColor.getBlue() );
                this.label.ForeColor = cliForegroundColor;
            }

            // Text is always replaced, and becomes empty when the model has none.
            this.label.Text = model.getStringAt( LabelControl.Model.text, 0, "" );
        }
    }
}
