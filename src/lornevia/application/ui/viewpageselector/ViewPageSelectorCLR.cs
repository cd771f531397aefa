/*
 * Shows a view page's protocol and composite choices in a combo box and writes the user's choice
 * back to the model. SelectorCore is the ViewPageSelector that tracks the model, and its two
 * callbacks either rebuild the items or re-select the current one. Each item pairs a protocol
 * display name with one composite name, and choosing it sets the protocol by name, then the
 * composite. A writingSelection flag stops a selection change caused by that write from being
 * written again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using lornevia.data.model;
using lornevia.core;
using lornevia.application.imaging.viewpage;

namespace lornevia.application.ui.viewpageselector
{
	/// <summary>
	/// UserControl for selecting between composites and protocols.
	/// </summary>
	public class ViewPageSelectorCLR : UserControl, Attachable, Viewable
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.GroupBox protocolGroup;
		private System.Windows.Forms.Panel pnlControls;
		private System.Windows.Forms.ComboBox protocolCombo;
		private System.Windows.Forms.Label protocolLabel;

		private readonly ViewPageSelector core;
		/// <summary>
		/// Set while the change handler writes to the model; the callbacks that write causes can
		/// move the combo's selection, and this flag keeps that move from being written back.
		/// </summary>
		private bool writingSelection;

        /// <summary>
        /// UserControl for selecting between composites and protocols.
        /// </summary>
        public ViewPageSelectorCLR()
		{
            components = null;

			InitializeComponent();
			this.core = new SelectorCore(this);
			// With no page attached yet, this leaves the combo empty and disabled.
			this.updateProtocolList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof ( ViewPageSelectorCLR ));
            this.pnlControls = new System.Windows.Forms.Panel();
            this.protocolGroup = new System.Windows.Forms.GroupBox();
            this.protocolLabel = new System.Windows.Forms.Label();
            this.protocolCombo = new System.Windows.Forms.ComboBox();
            this.pnlControls.SuspendLayout();
            this.protocolGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.protocolGroup);
            resources.ApplyResources(this.pnlControls, "pnlControls");
            this.pnlControls.Name = "pnlControls";
            // 
            // protocolGroup
            // 
            resources.ApplyResources(this.protocolGroup, "protocolGroup");
            this.protocolGroup.Controls.Add(this.protocolLabel);
            this.protocolGroup.Controls.Add(this.protocolCombo);
            this.protocolGroup.Name = "protocolGroup";
            this.protocolGroup.TabStop = false;
            // 
            // protocolLabel
            // 
            resources.ApplyResources(this.protocolLabel, "protocolLabel");
            this.protocolLabel.Name = "protocolLabel";
            // 
            // protocolCombo
            // 
            resources.ApplyResources(this.protocolCombo, "protocolCombo");
            this.protocolCombo.Name = "protocolCombo";
            this.protocolCombo.SelectedIndexChanged += new System.EventHandler(this.protocolCombo_SelectedIndexChanged);
            // 
            // ViewPageSelectorCLR
            // 
            this.Controls.Add(this.pnlControls);
            this.Name = "ViewPageSelectorCLR";
            resources.ApplyResources(this, "$this");
            this.pnlControls.ResumeLayout(false);
            this.protocolGroup.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public virtual void attached(Pin pin)
		{
			core.attached(pin);
		}

		public virtual void detached(Pin pin)
		{
			core.detached(pin);		
		}
	
		/// <summary>
		/// Selects the item whose protocol display name and composite name match the model. If none
		/// match, the first item is selected, and if that changes the selection, the handler writes
		/// that item to the model unless writingSelection is set.
		/// </summary>
		private void updateCurrentProtocol()
		{
			string protocolName = core.getProtocolName(core.getProtocol());
			string compositeName = core.getCompositeName();

			IEnumerator i = protocolCombo.Items.GetEnumerator();
			while (i.MoveNext()) 
			{
				ProtocolItem container = (ProtocolItem)i.Current;
				if (container.getProtocol().Equals(protocolName) && container.getComposite().Equals(compositeName))
				{
					protocolCombo.SelectedItem = container;
					return;
				}
			}
			if (protocolCombo.Items.Count > 0)
				protocolCombo.SelectedIndex = 0;
		}
	
		/// <summary>
		/// Rebuilds the items, one per composite of each protocol, showing the composite only when
		/// its protocol has more than one. For example, P1 with composites A and B and P2 with C
		/// give items P1: A, P1: B and P2. A protocol with no composites adds no item.
		/// </summary>
		private void updateProtocolList()
		{
			ProtocolItem currentContainer = null;
			
			protocolCombo.Items.Clear();
			
			string[] protocols = core.getProtocols();
			
			for ( int i = 0; i < protocols.Length; i++ )
			{
				string[] composites = core.getCompositeNames(protocols[i]);
				
				for ( int j = 0; j < composites.Length; j++ )
				{
					ProtocolItem container = new ProtocolItem(this, core.getProtocolName(protocols[i]), composites[j], composites.Length > 1);

					protocolCombo.Items.Add(container);

					if (core.getProtocolName(core.getProtocol()).Equals(container.getProtocol()) && core.getCompositeName().Equals(container.getComposite()))
					{
						currentContainer = container;
					}
				}
			}
			
			// Follows the protocol count rather than the item count, so protocols that have no
			// composites leave the combo empty but enabled.
			protocolCombo.Enabled = ( protocols.Length > 0 );
			
			if ( currentContainer != null )
				protocolCombo.SelectedItem = currentContainer;
			else if (protocolCombo.Items.Count > 0)
				protocolCombo.SelectedIndex = 0;
		}
	
		/// <summary>
		/// Writes the protocol before the composite; each write may fire model callbacks, and the
		/// flag keeps them from looping back into this handler.
		/// </summary>
		private void protocolCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ProtocolItem selected = (ProtocolItem)this.protocolCombo.SelectedItem;
			if (selected == null || writingSelection)
				return;

			writingSelection = true;
			try
			{
				core.setProtocolByName(selected.getProtocol());
				core.setCompositeByName(selected.getComposite());
			}
			finally
			{
				writingSelection = false;
			}
		}

		/// <summary>
		/// Routes the abstract model callbacks to this control's refresh methods.
		/// </summary>
		public class SelectorCore : ViewPageSelector
		{
			public SelectorCore(ViewPageSelectorCLR owner)
				: base()
			{
				this.owner = owner;
			}

			public override void currentProtocolChanged()
			{
				this.owner.updateCurrentProtocol();
			}

			public override void protocolListChanged()
			{
				this.owner.updateProtocolList();
			}

			private readonly ViewPageSelectorCLR owner;
		}

		private class ProtocolItem
		{
			private string protocol;
			private string composite;
			private Boolean showComposite;
			private ViewPageSelectorCLR owner;

			public ProtocolItem(ViewPageSelectorCLR owner, String protocol, String composite, Boolean showComposite)
				: base()
			{
				this.owner = owner;
				this.protocol = protocol;
				this.composite = composite;
				this.showComposite = showComposite;
			}


			public virtual String getProtocol()
			{
				return this.protocol;
			}


			public virtual String getComposite()
			{
				return this.composite;
			}


			/// <summary>
			/// Combo text: the protocol name, followed by the composite after a colon when
			/// showComposite is set and the composite is not empty.
			/// </summary>
			public override String ToString()
			{
				String protocol = this.protocol;
				if (this.showComposite && this.composite != null && !this.composite.Equals(""))
				{
					protocol = protocol + ": " + this.composite;
				}
				return protocol;
			}
		}
	}
}
