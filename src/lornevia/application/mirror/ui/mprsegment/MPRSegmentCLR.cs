/*
 * Windows Forms control that shows the MPR segmentation actor as a group box with a start button.
 * Each port, listener and model member of the actor and portal interfaces is forwarded to an
 * MPRSegmentCore, which is built with this control. A click on the button asks the core to start
 * segmentation. Reset sets the button's enabled state from the core, and the Render3DReset members
 * decide which reset requests this control claims.
 */
using java.util;
using lornevia.application.core.interfaces;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;
using lornevia.util;
using Lornevia.Segmentation.Framework;
using Lornevia.Segmentation.LesionContouring;

namespace lornevia.application.mirror.ui.mprsegment
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class MPRSegmentCLR
        : UserControl, MPRSegment, MPRSegmentUI, Render3DReset
    {
        /// <summary>
        /// All port, model and segmentation logic is delegated to this core object; the control
        /// only provides the UI.
        /// </summary>
        private readonly MPRSegmentCore core;

        public MPRSegmentCLR()
        {
            // The child controls are created before the core receives this control, so they
            // already exist if the core uses them during its construction.
            InitializeComponent();
            core = new MPRSegmentCore(this);
        }

        /// <summary>
        /// When disposing explicitly, the designer container is disposed first, and then the base
        /// class releases the child controls and the window handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the group box and button are set up, and their text, size and
        /// position come from the resource file through ApplyResources. The Click handler is
        /// attached here, so the button only works once this method has run.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MPRSegmentCLR));
            this.mprSegmentGroupBox = new System.Windows.Forms.GroupBox();
            this.startButton = new System.Windows.Forms.Button();
            this.mprSegmentGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // mprSegmentGroupBox
            // 
            this.mprSegmentGroupBox.Controls.Add(this.startButton);
            this.mprSegmentGroupBox.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.mprSegmentGroupBox, "mprSegmentGroupBox");
            this.mprSegmentGroupBox.Name = "mprSegmentGroupBox";
            this.mprSegmentGroupBox.TabStop = false;
            // 
            // startButton
            // 
            this.startButton.BackColor = System.Drawing.Color.Transparent;
            this.startButton.BackgroundImage = global::Properties.Resources.blackButton;
            resources.ApplyResources(this.startButton, "startButton");
            this.startButton.ForeColor = System.Drawing.Color.White;
            this.startButton.Name = "startButton";
            this.startButton.UseVisualStyleBackColor = false;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // MPRSegmentCLR
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.mprSegmentGroupBox);
            this.Name = "MPRSegmentCLR";
            this.mprSegmentGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The port and listener members add no logic of their own: each one returns or forwards
        /// the core's result, so all port state lives in the core.
        /// </summary>
        public virtual java.util.Iterator ports()
        {
            return this.core.ports();
        }

        public virtual Port port(string name)
        {
            return this.core.port(name);
        }

        public virtual void addPort(Port.Definition defn)
        {
            this.core.addPort(defn);
        }

        public virtual bool containsPort(string role)
        {
            return this.core.containsPort(role);
        }

        public virtual void clear()
        {
            this.core.clear();
        }

        public virtual void addListener(Portal.Listener listener)
        {
            this.core.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            this.core.removeListener(listener);
        }

        /// <summary>
        /// The model is also stored by the core, so a getModel call returns whatever the last
        /// setModel call passed to the core.
        /// </summary>
        public virtual DataSet getModel()
        {
            return this.core.getModel();
        }

        public virtual void setModel(DataSet model)
        {
            this.core.setModel(model);
        }

        /// <summary>
        /// The start button is enabled only when the core reports that segmentation can run, and
        /// this is re-evaluated on every reset.
        /// </summary>
        public virtual void Reset()
        {
            this.startButton.Enabled = this.core.canPerformSegmentation();
        }

        /// <summary>
        /// The click only asks the core to start. The button's Enabled flag, which Reset sets, is
        /// the only gate on this control.
        /// </summary>
        private void startButton_Click(Object sender, EventArgs e)
        {
            this.core.startSegmentation();
        }

        /// <summary>
        /// A size reset is forwarded to the core and always reported as handled. Orientation resets
        /// are also claimed as handled, while the other reset kinds return false so that they fall
        /// through to other handlers.
        /// </summary>
        public virtual bool resetSize(DataView dv, DataPoint pt)
        {
            this.core.resetSize(dv, pt);
            return true;
        }

        public virtual bool resetCenter(DataView dv, DataPoint pt)
        {
            return false;
        }

        public virtual bool resetDisplayedArea(DataView dv, DataPoint pt)
        {
            return false;
        }

        public virtual bool resetOrientation(DataView dv, DataPoint pt)
        {
            return true;
        }

        public virtual bool resetThickness(DataView dv, DataPoint pt)
        {
            return false;
        }

        public virtual bool resetPixelRange(DataView dv, DataPoint pt)
        {
            return false;
        }

        public virtual bool resetColorRange(DataView dv, DataPoint pt)
        {
            return false;
        }

        public virtual bool resetGLTrafos(DataView dv, DataPoint pt)
        {
            return false;
        }

        public virtual bool resetBackground(DataView dv, DataPoint pt)
        {
            return false;
        }

        System.Windows.Forms.GroupBox mprSegmentGroupBox;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Reset sets this button's Enabled flag, and clicks are handled by startButton_Click.
        /// </summary>
        private System.Windows.Forms.Button startButton;
    }
}
