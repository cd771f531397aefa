/*
 * A paging toolbar for reviewing hot spots. The UserControl passes all model, port and listener
 * work to a HotSpotReviewCore and only renders that core's state. Button clicks move the core's
 * offset by one item or by one page. Events the core delivers to ReviewListener call
 * updateControls, which recomputes the enabled states and the range, current and SUV labels. The
 * constructor must build the controls before creating the core, because updateControls reads both.
 */
using java.lang;
using java.security;
using lornevia.application.ui.hotspot.events;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using lornevia.application.core.interfaces;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;

namespace lornevia.application.ui.hotspot
{
	public class HotSpotReviewCLR : System.Windows.Forms.UserControl, HotSpotReview
	{
	#region Visual Components Declaration
		
		private System.Windows.Forms.Panel controlPanel;
		private System.Windows.Forms.Label hotspotLabel;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button previousPageButton;
		private System.Windows.Forms.Button previousButton;
		private System.Windows.Forms.Button nextPageButton;
		private System.Windows.Forms.Label currentLabel;
		private System.Windows.Forms.Label rangeLabel;
		private System.Windows.Forms.Label suvLabel;
		#endregion

        #region Event Handling common class
		/// <summary>
		/// Registered with the core; every review event, whatever its kind, triggers a full refresh
		/// of the owner's controls.
		/// </summary>
		public class ReviewListener : HotSpotReviewListener
		{
			private HotSpotReviewCLR owner;
			public
			virtual void occurred(HotSpotReviewEvent e)
			{
				owner.updateControls();
			}
			public ReviewListener(HotSpotReviewCLR owner)
			{
				this.owner = owner;
			}
		}
		#endregion

		private Container components = null;
		
		private readonly HotSpotReviewListener hotSpotReviewSink;
		
		private readonly HotSpotReviewCore core;
		
		public HotSpotReviewCLR()
		{
			// Create the sink before the core so it is ready when registered below.
			this.hotSpotReviewSink = new HotSpotReviewCLR.ReviewListener(this);
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Create the core after InitializeComponent, because updateControls touches the labels
			// and buttons.
			this.core = new HotSpotReviewCore(this);
			this.core.addListener(this.hotSpotReviewSink);
			// No event has fired yet, so this call paints the initial state.
			updateControls();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void updateControls()
		{
			hotspotLabel.Enabled = core.isReady();
			// Going back is possible only when the page does not start at the first item, that is,
			// when the offset is above 0.
			bool canGoBack = core.isReady() && core.getOffset() > 0;
			previousButton.Enabled = canGoBack;
			previousPageButton.Enabled = canGoBack;
			// Forward is possible while items lie past the visible page. With offset 5, page size
			// 10 and count 20, 15 < 20, so it is enabled.
			bool canGoForward = core.isReady() && core.getOffset() + core.getPageSize() < core.getCount();
			nextButton.Enabled = canGoForward;
			nextPageButton.Enabled = canGoForward;
			// Page buttons are hidden for a page size of 1, where they would step the same as the
			// single buttons.
			previousPageButton.Visible = (core.getPageSize() > 1);
			nextPageButton.Visible = (core.getPageSize() > 1);
			if (core.isReady() && core.getCount() > 0)
			{
				// The range is shown 1-based with its end clamped to count. With offset 10, page
				// size 10 and count 15, it reads "11 - 15 of 15".
				int first = core.getOffset() + 1;
				int last = core.getOffset() + core.getPageSize();
				rangeLabel.Text = new StringBuffer().append(StringImpl.valueOf(first)).append(" - ").append(StringImpl.valueOf((last <= core.getCount()) ? last : core.getCount())).append(" of ").append(StringImpl.valueOf(core.getCount())).ToString();
				int current;
				// An index outside [0, count) counts as no selection.
				if ((current = core.getCurrent()) >= 0 && current < core.getCount())
				{
					currentLabel.Text = new StringBuffer().append(HotSpotReviewCore.getStringResource("CurrentHotSpot")).append(" ").append(core.getName(current)).ToString();
					// The SUV of the selected hot spot is written only when the core enables it;
					// otherwise suvLabel keeps its current text.
					if (core.showSUVonReviewBar())
					{
						suvLabel.Text = core.getSUV(current);
						return;
					}
				}
				else
				{
					currentLabel.Text = HotSpotReviewCore.getStringResource("CurrentHotSpotNotSelected");
					suvLabel.Text = "";
				}
			}
			else
			{
				// With no ready core, or with a count of 0, all three text labels are cleared.
				rangeLabel.Text = "";
				currentLabel.Text = "";
				suvLabel.Text = "";
			}
		}
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HotSpotReviewCLR));
			this.controlPanel = new System.Windows.Forms.Panel();
			this.suvLabel = new System.Windows.Forms.Label();
			this.currentLabel = new System.Windows.Forms.Label();
			this.rangeLabel = new System.Windows.Forms.Label();
			this.nextPageButton = new System.Windows.Forms.Button();
			this.previousButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.previousPageButton = new System.Windows.Forms.Button();
			this.hotspotLabel = new System.Windows.Forms.Label();
			this.controlPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// controlPanel
			// 
			this.controlPanel.Controls.Add(this.suvLabel);
			this.controlPanel.Controls.Add(this.currentLabel);
			this.controlPanel.Controls.Add(this.rangeLabel);
			this.controlPanel.Controls.Add(this.nextPageButton);
			this.controlPanel.Controls.Add(this.previousButton);
			this.controlPanel.Controls.Add(this.nextButton);
			this.controlPanel.Controls.Add(this.previousPageButton);
			this.controlPanel.Controls.Add(this.hotspotLabel);
			resources.ApplyResources(this.controlPanel, "controlPanel");
			this.controlPanel.Name = "controlPanel";
			// 
			// suvLabel
			// 
			resources.ApplyResources(this.suvLabel, "suvLabel");
			this.suvLabel.Name = "suvLabel";
			// 
			// currentLabel
			// 
			resources.ApplyResources(this.currentLabel, "currentLabel");
			this.currentLabel.Name = "currentLabel";
			// 
			// rangeLabel
			// 
			resources.ApplyResources(this.rangeLabel, "rangeLabel");
			this.rangeLabel.Name = "rangeLabel";
			// 
			// nextPageButton
			// 
			resources.ApplyResources(this.nextPageButton, "nextPageButton");
			this.nextPageButton.Name = "nextPageButton";
			this.nextPageButton.Click += new System.EventHandler(this.nextPageButton_Click);
			// 
			// previousButton
			// 
			resources.ApplyResources(this.previousButton, "previousButton");
			this.previousButton.Name = "previousButton";
			this.previousButton.Click += new System.EventHandler(this.previousButton_Click);
			// 
			// nextButton
			// 
			resources.ApplyResources(this.nextButton, "nextButton");
			this.nextButton.Name = "nextButton";
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// previousPageButton
			// 
			resources.ApplyResources(this.previousPageButton, "previousPageButton");
			this.previousPageButton.Name = "previousPageButton";
			this.previousPageButton.Click += new System.EventHandler(this.previousPageButton_Click);
			// 
			// hotspotLabel
			// 
			resources.ApplyResources(this.hotspotLabel, "hotspotLabel");
			this.hotspotLabel.Name = "hotspotLabel";
			// 
			// HotSpotReviewCLR
			// 
			this.Controls.Add(this.controlPanel);
			this.Name = "HotSpotReviewCLR";
			resources.ApplyResources(this, "$this");
			this.controlPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		private void previousButton_Click(Object sender, System.EventArgs e)
		{
			// Not clamped, because the button is enabled only when the offset is above 0, so the
			// result is at least 0.
			core.setOffset(core.getOffset() - 1);
		}
		
		private void previousPageButton_Click(Object sender, System.EventArgs e)
		{
			int num = core.getOffset() - core.getPageSize();
			// Clamp at 0, so with offset 3 and page size 10 the view goes to the first item.
			core.setOffset((num >= 0) ? num : 0);
		}
		
		private void nextButton_Click(Object sender, System.EventArgs e)
		{
			// Enabled only while offset + page size < count, so one step never moves the page's
			// end past the last item.
			core.setOffset(core.getOffset() + 1);
		}
		
		private void nextPageButton_Click(Object sender, System.EventArgs e)
		{
			// Not clamped to count. With offset 10, page size 10 and count 15, this passes 20 to
			// setOffset as it is.
			core.setOffset(core.getOffset() + core.getPageSize());
		}

		/// <summary>
		/// These Port and Portal members forward to the core, which holds the ports, listeners and
		/// model for this control.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			return core.ports();
		}

		public virtual Port port(String name)
		{
			return core.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			return core.containsPort(role);
		}

		public virtual void clear()
		{
			core.clear();
		}

		/// <summary>
		/// The cast throws InvalidCastException unless the core derives from PortalImpl.
		/// </summary>
		public virtual void addListener(Portal.Listener listener)
		{
            core.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
            core.removeListener(listener);
		}

		public virtual DataSet getModel()
		{
			return core.getModel();
		}

		public virtual void setModel(DataSet model)
		{
			// This control calls updateControls only from its constructor and from ReviewListener,
			// so the display follows a new model only if the core raises a review event.
			core.setModel(model);
		}

		public virtual void selected(bool selected)
		{
			core.selected(selected);
		}
	}
}
