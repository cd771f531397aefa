/*
 * A user control holding a panel of four buttons (finish, add another, reset seeds and cancel),
 * each forwarding its click to the SegmentationController stored in controller. The control is
 * also a Portal whose single seed interactor port accepts KernelInteractor wires, and every port
 * call is delegated to a PortalImpl built in the constructor. Pin attach and detach notices and
 * volume currency events go straight to the controller. The controller's constructor registers on
 * this control's seed port and calls resetSeeds and showSegmentGUI, so the control must exist
 * first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.volume;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.ui.volumeprotocol
{
   /// <summary>
   /// Summary description for SegmentationControl.
   /// </summary>
   public class SegmentationControl : System.Windows.Forms.UserControl, VolumeCurrencyAttachable, Actor, Portal
	{
        public System.Windows.Forms.Button finishButton;
        public System.Windows.Forms.Button cancelButton;
        public System.Windows.Forms.Button resetSeedsButton;
        public System.Windows.Forms.Button addAnotherButton;
        /// <summary>
        /// Set from outside after construction; the click handlers and the forwarded calls
        /// dereference it without a check, so it must be assigned before they run.
        /// </summary>
        public SegmentationController controller;
		private System.ComponentModel.Container components;
		public System.Windows.Forms.Panel panel;
		public SegmentationControl()
		{
            this.components = null;
            // The portal is created before InitializeComponent, so the seed port already exists
            // when a controller built from this control adds its port listener.
            this.portal = new PortalImpl(this, new Port.Definition[] { new Port.Definition(SEED_INTERACTOR, true, Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(KernelInteractor)) }) });
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
        /// InitializeComponent calls this while the constructor runs, so an override executes
        /// before any subclass constructor body.
        /// </summary>
        public virtual ComponentResourceManager getResources()
        {
            return new ComponentResourceManager(typeof(SegmentationControl));
        }

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = getResources();
            this.panel = new System.Windows.Forms.Panel();
            this.finishButton = new System.Windows.Forms.Button();
            this.addAnotherButton = new System.Windows.Forms.Button();
            this.resetSeedsButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            //
            // panel
            //
            this.panel.Controls.Add(this.finishButton);
            this.panel.Controls.Add(this.addAnotherButton);
            this.panel.Controls.Add(this.resetSeedsButton);
            this.panel.Controls.Add(this.cancelButton);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            //
            // finishButton
            //
            resources.ApplyResources(this.finishButton, "finishButton");
            this.finishButton.Name = "finishButton";
            this.finishButton.Click += new System.EventHandler(this.finishSelected);
            //
            // addAnotherButton
            //
            resources.ApplyResources(this.addAnotherButton, "addAnotherButton");
            this.addAnotherButton.Name = "addAnotherButton";
            this.addAnotherButton.Click += new System.EventHandler(this.addAnotherSelected);
            //
            // resetSeedsButton
            //
            resources.ApplyResources(this.resetSeedsButton, "resetSeedsButton");
            this.resetSeedsButton.Name = "resetSeedsButton";
            this.resetSeedsButton.Click += new System.EventHandler(this.resetSelected);
            //
            // cancelButton
            //
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.cancelSelected);
            //
            // SegmentationControl
            //
            this.Controls.Add(this.panel);
            this.Name = "SegmentationControl";
            resources.ApplyResources(this, "$this");
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

		}		
		#endregion
		
        /// <summary>
        /// Only the buttons are toggled and the panel stays visible; the controller passes false
        /// from standby and true from start.
        /// </summary>
        public virtual void showSegmentGUI(bool show)
        {
            cancelButton.Visible = show;
            resetSeedsButton.Visible = show;
            finishButton.Visible = show;
            addAnotherButton.Visible = show;
        }

        private void finishSelected(System.Object sender, System.EventArgs e)
        {
            controller.finish();
        }

        private void resetSelected(object sender, System.EventArgs e)
        {
            resetSeeds();
        }
		
        /// <summary>
        /// Clears the seed points of every seed manager, and does nothing while controller is null.
        /// </summary>
        public virtual void resetSeeds()
        {
            if (controller != null)
            {
                IEnumerator iter = controller.seedManagers().GetEnumerator();
                while (iter.MoveNext())
                {
                    ((SegmentationController.SeedManager)iter.Current).clearSeedPoints();
                }
            }
        }

        public virtual void cancelSelected(object sender, EventArgs e)
        {
            controller.cancel();
        }
		
        private void addAnotherSelected(System.Object sender, System.EventArgs e)
        {
            // The controller finishes the current segmentation, then starts a new one with
            // start(true).
            controller.finishAndAddAnother();
        }

        /// <summary>
        /// The controller completes a non-null model against its modelTemplate before storing it.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            controller.setModel(model);
        }

        public virtual DataSet getModel()
        {
            return controller.getModel();
        }

        public virtual SegmentationController getController()
        {
            return controller;
        }

        /// <summary>
        /// The port and listener methods below only forward to portal.
        /// </summary>
        public virtual java.util.Iterator ports()
        {
            return this.portal.ports();
        }

        public virtual Port port(string name)
        {
            return this.portal.port(name);
        }

        public virtual void addPort(Port.Definition defn)
        {
            this.portal.addPort(defn);
        }

        public virtual bool containsPort(string role)
        {
            return this.portal.containsPort(role);
        }

        public virtual void clear()
        {
            this.portal.clear();
        }

        public virtual void addListener(Portal.Listener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            this.portal.removeListener(listener);
        }

        public virtual void attached(Pin pin)
        {
            this.controller.attached(pin);
        }

        /// <summary>
        /// The controller clears its volume and classification only when the pin's actor is a
        /// BaseBrowser.
        /// </summary>
        public virtual void detached(Pin pin)
        {
            this.controller.detached(pin);
        }

        /// <summary>
        /// The controller routes Volume changes to setVolume and Tissue changes to
        /// setClassification, and ignores other kinds.
        /// </summary>
        public virtual void occurred(System.Object sender, VolumeCurrencyChangeEvent e)
        {
            this.controller.occurred(sender, e);
        }

        public virtual void setVisible(bool visible)
        {
            this.Visible = visible;
        }

        /// <summary>
        /// Seed interactor port.
        /// </summary>
        public const string SEED_INTERACTOR = "#SeedInteractorPort";

        private readonly PortalImpl portal;
	}
}
