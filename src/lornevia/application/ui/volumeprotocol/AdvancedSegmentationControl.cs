using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using lornevia.core;
using lornevia.util;
using lornevia.imaging;
using com.ms.vjsharp.lang;
using lornevia.application.ui.volumeprotocol;

namespace lornevia.application.ui.volumeprotocol
{
	/// <summary>
	/// Segmentation control that offers advanced segmentation options in a separate dialog.
	/// </summary>
	public class AdvancedSegmentationControl : BinarySegmentationControl
	{
		public virtual string getStringResource(string key)
		{
			// Strings come from the shared locale manager, keyed by this runtime class and the
			// VolumeProtocolResource base name.
			return getLrmInstance().getStringResource(this.klass, this.fileBase, key);
		}
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Button advancedButton;
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		
		private java.lang.Class klass;
		private String fileBase;
		
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Form fuzzyForm;
		/// <summary>
		/// UserControl for selecting advanced segmentation types
		/// </summary>
		public AdvancedSegmentationControl()
		{
			klass = ObjectImpl.getClass(this);
			fileBase = "lornevia.application.ui.volumeprotocol.VolumeProtocolResource";
			components = null;
			
			InitializeComponent();
			
			// The controller is created after InitializeComponent, so the button exists before the
			// controller sees this control.
			controller = initController();
		}
		
		private static LocaleResourceManager getLrmInstance()
		{			
			// Double-checked lookup so the locale manager is bound from the context broker once
			// and then shared by every instance.
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		
		/// <summary>
		/// Get the resource manager for the AdvancedSegmentationControl
		/// </summary>
		override public ComponentResourceManager getResources()
		{
			return new ComponentResourceManager(typeof(AdvancedSegmentationControl));
		}
		
		private SegmentationController initController()
		{
			return new AdvancedSegmentationController(this);
		}
		
		/// <summary>
		/// Cleans up before closing
		/// </summary>
		/// @param disposing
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
			ComponentResourceManager resources = getResources();
			this.advancedButton = new System.Windows.Forms.Button();
			panel.SuspendLayout();
			this.SuspendLayout();
			
			this.panel.Controls.Add(this.advancedButton);
			
			resources.ApplyResources(this.advancedButton, "advancedButton");
			this.advancedButton.Name = "advancedButton";
			this.advancedButton.Click += new System.EventHandler(this.advancedSelected);
			
			this.Name = "AdvancedSegmentationControl";
			
			panel.ResumeLayout(false);
			panel.PerformLayout();
			base.ResumeLayout(false);
		}
		#endregion
		
		///<summary>
		///  Called when advancedSelected is clicked.
		///</summary>
		private void  advancedSelected(System.Object sender, System.EventArgs e)
		{
		    showFuzzyControl();
		}
		
		/// <summary>
		/// Show the control used for quick fuzzy segmentation
		/// </summary>
		private void  showFuzzyControl()
		{
			// Only one dialog at a time; a form that was closed and disposed elsewhere is rebuilt
			// rather than reused.
			if (fuzzyForm == null || fuzzyForm.IsDisposed)
			{
				//border arround the controls
				int border = 10;
				
				//create the form that holds it all
				fuzzyForm = new System.Windows.Forms.Form();
				fuzzyForm.Text = getStringResource("AdvancedSegmentationOptions");
				
				SegmentationControl control = new FuzzySegmentationControl();
				((AdvancedSegmentationController) this.controller).setupFuzzy(control);
				
				//ensure control stretches with form
				control.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
				
				//resize the form so it has a nice border (onscreen at least)
				System.Drawing.Size formSize = control.Size;
				// A 10-pixel border on each side, e.g. a 300x200 control gives a 320x220 client
				// area, with the control placed at (10,10).
				formSize.Width += 2 * border;
				formSize.Height += 2 * border;
				fuzzyForm.ClientSize = formSize;
				
				//dock the control
				control.Location = new System.Drawing.Point(border, border);
				
				// Escape fires the dialog control's own cancel button, since the title bar close box is
				// turned off below.
				fuzzyForm.CancelButton = control.cancelButton;
				
				//disable close from titlebar
				fuzzyForm.ControlBox = false;
				
				//prevent the form being shrunk
				fuzzyForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				
				//add the control to the form
				fuzzyForm.Controls.Add(control);
				
				//show the form
				fuzzyForm.ShowDialog();
			}
		}
		
		/// <summary>
		/// Hides the fuzzySegmentationControl
		/// </summary>
		protected internal virtual void  hideFuzzyControl()
		{
			// Assumes the dialog is open; with fuzzyForm null this throws. Nulling it lets
			// showFuzzyControl build a fresh form next time.
			fuzzyForm.Close();
			fuzzyForm.Dispose();
			fuzzyForm = null; //dereference it so that GC can collect it
		}

		private class FuzzySegmentationControl : lornevia.application.ui.volumeprotocol.FuzzySegmentationControl
		{
			public override void initGUI()
			{
				base.initGUI();
				// The navigation buttons are moved onto one bottom row: distance and previous at
				// the left, cancel, next and finish at the right.
				this.distanceButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
				Size clientSize = this.ClientSize;
				Point point = new Point(0, clientSize.Height - this.distanceButton.Height);
				this.distanceButton.Location = point;
				this.nextButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
				point.X = this.panel.Width - this.nextButton.Width;
				this.nextButton.Location = point;
				this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
				// Cancel sits 10 pixels left of next; finish takes next's place and is meant to
				// show in its stead.
				point.X = this.nextButton.Left - this.cancelButton.Width - 10;
				this.cancelButton.Location = point;
				this.prevButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
				point.X = 0;
				this.prevButton.Location = point;
				this.finishButton.Text = "OK";
				this.finishButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
				this.finishButton.Location = this.nextButton.Location;
				
			}
			public override void showSegmentGUI(Boolean show)
			{
				base.showSegmentGUI(show);
				// The seed reset and add-another buttons are hidden every time their sections
				// show, since base.showXxx may show them again.
				this.resetSeedsButton.Visible = false;
			}
			public override void showSegmentSelectionGUI(Boolean show)
			{
				base.showSegmentSelectionGUI(show);
				this.addAnotherButton.Visible = false;
			}
			public FuzzySegmentationControl()
			{
			}
		}
	}
}
