/*
 * A Windows Forms control that lets the user pick one of the named data sets held by a
 * SpyControlsCore and shows the bookmark and dump groups only when the core permits them. The
 * constructor builds the designer controls, creates the core with this control, and registers a
 * sink; whenever the sink sees a SpyControlsChangedEvent, reconfigure rebuilds the selection area
 * from the core's data sets. Primary data sets become radio buttons stacked above rbOther, and the
 * rest are listed in lbOthers. The user's choice flows back to the core through setSelectedName.
 * Ports, listeners and the model are delegated to the core.
 */
namespace lornevia.application.ui.spy
{
	#region Using Directives
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.application.ui.spy.events;
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.util;
	using lornevia.application.data.utilities;

	#endregion
	
	
	/// <summary>
	/// Summary description for SpyControlsCLR.
	/// </summary>
	public partial class SpyControlsCLR : UserControl, SpyControls
	{
		#region Nested Type Declarations
		/// <summary>
		/// Listen for interesting events from the SpyControlsCore.
		/// </summary>
		private class SpyControlsEventSink : SpyControlsListener
		{
			/// <summary>
			/// Only a SpyControlsChangedEvent causes a rebuild; every other event type is ignored
			/// here.
			/// </summary>
			public virtual  void  occurred(SpyControlsEvent e)
			{
				if (e is SpyControlsChangedEvent)
				{
					outerInstance.reconfigure();
				}
			}
			public SpyControlsEventSink(SpyControlsCLR enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private SpyControlsCLR outerInstance;

			/// <summary>
			/// Returns a shallow copy of the current <see cref="SpyControlsEventSink"/>.
			/// </summary>
			/// <returns> A new object that is a copy of the current instance.
			/// </returns>
			virtual public System.Object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this); return base.MemberwiseClone();}
			
			/// <summary>
			/// Returns a <see cref="System.String"/> that represents the current <see cref="Object"/>.
			/// </summary>
			/// <inheritdoc />
			/// <returns>
			/// A <see cref="System.String"/> that represents the current
			/// <see cref="Object"/>.
			/// </returns>
			override public System.String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
			private void  InitBlock(SpyControlsCLR enclosingInstance)
			{
				this.outerInstance = enclosingInstance;
			}
		}
		#endregion
		
		#region Instance Variables

		/// <summary>
		/// Designer container, disposed in Dispose when disposing is true.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Vertical offset in pixels of the first row inside groupSelection; row i sits at MARGIN +
		/// i * rbOther height.
		/// </summary>
		private const int MARGIN = 15;
		
		private readonly SpyControlsListener spyControlsSink;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private readonly SpyControlsCore core;
		
		/// <summary>
		/// The radio buttons made for primary data sets, kept so that reconfigure can remove them
		/// from groupSelection before rebuilding.
		/// </summary>
		private java.util.List selectionRadioButtons;
		private System.Windows.Forms.GroupBox groupSelection;
		private System.Windows.Forms.ListBox lbOthers;
		private System.Windows.Forms.RadioButton rbOther;
		private System.Windows.Forms.GroupBox groupBookmark;
		private System.Windows.Forms.TextBox txtBookmark;
		private System.Windows.Forms.Button btnBookmarkAdd;
		private System.Windows.Forms.ListBox lbBookmarks;
		private System.Windows.Forms.GroupBox groupDump;
		private System.Windows.Forms.TextBox txtDumpFile;
		private System.Windows.Forms.Button btnDumpToFile;

		#endregion

		#region Constructors and Destructors

		/// <summary>Construct new SpyControlsCLR instance.</summary>
		public SpyControlsCLR()
		{
			spyControlsSink = new SpyControlsEventSink(this);
			// The runtime class is kept for getStringResource, which passes it with fileBase to
			// look up localized strings.
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			
			// The controls must exist before reconfigure runs below, because it reads and moves
			// them.
			InitializeComponent();
			
			this.logger = Log.getLogger(this);
			logger.info("SpyControlsCLR instantiation started.");
			
			this.core = new SpyControlsCore(this);
			this.core.addListener(spyControlsSink);
			
			// The list must be created before reconfigure, which iterates it at once.
			selectionRadioButtons = new java.util.ArrayList();

			reconfigure();
			
			logger.info("SpyControlsCLR instantiation completed.");
		}

		#endregion
		
		#region Static Methods

		/// <summary>
		/// A one-element array serves as both the lazily filled holder and the lock object shared
		/// by all instances.
		/// </summary>
		private static LocaleResourceManager[] lrm = { null };
		private java.lang.Class klass;
		private System.String fileBase = "lornevia.application.ui.spy.SpyControlsResource";
		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked: the unlocked test skips locking once bound, and the locked test
			// stops two threads from both binding.
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			
			return lrm[0];
		}
		#endregion

		#region Instance Methods

		/// <summary>
		/// The lookup goes through the shared manager, using this control's class and fileBase to
		/// pick the resource set.
		/// </summary>
		private System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(this.klass, fileBase, key);
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void reconfigure()
		{
			logger.debug("Reconfiguring...");
			
			this.SuspendLayout();
			
			// remove old controls
			java.util.Iterator buttonsIt = selectionRadioButtons.iterator();
			// Detaching the old buttons first keeps a rebuild from stacking duplicate rows in the
			// group.
			while (buttonsIt.hasNext())
			{
				RadioButton button = (RadioButton)buttonsIt.next();
				groupSelection.Controls.Remove(button);
			}
			selectionRadioButtons.clear();
			lbOthers.Items.Clear();
			// Checking rbOther enables lbOthers. Because the list was just cleared, its handler
			// finds no selection and sends nothing to the core.
			rbOther.Checked = true;
			
			// add new controls
			java.util.Iterator dataSetsIt = this.core.getDataSets().entrySet().iterator();
			// Each map entry pairs a data set name with a Boolean primary flag, and the map's
			// iteration order becomes the order of the buttons.
			while (dataSetsIt.hasNext())
			{
				java.util.Map.Entry entry = (java.util.Map.Entry)dataSetsIt.next();
				System.String name = (System.String)entry.getKey();
				java.lang.Boolean primary = (java.lang.Boolean)entry.getValue();
				addDataSet(name, primary.booleanValue());
			}
			
			// update locations
			rbOther.Location = new System.Drawing.Point(rbOther.Location.X, MARGIN + (selectionRadioButtons.size() * rbOther.Size.Height));
			lbOthers.Location = new System.Drawing.Point(lbOthers.Location.X, rbOther.Location.Y + rbOther.Size.Height);
				
			// This runs after the rebuild so that the core's current choice is shown among the new
			// controls.
			updateSelectedDataSet();

			this.groupBookmark.Visible = this.core.areBookmarksPermitted();
			this.groupDump.Visible = this.core.isDumpPermitted();
			
			this.ResumeLayout();
			
			logger.debug("Reconfigure complete.");
		}

		/// <summary>
		/// Using size() before the add gives each new button the next free row: the first goes to
		/// MARGIN, the second to MARGIN plus one height.
		/// </summary>
		private void addDataSet(System.String name, bool primary)
		{
			if (primary)
			{
				RadioButton button = new RadioButton();
				groupSelection.Controls.Add(button);
				button.Text = name;
				button.Size = rbOther.Size;
				button.Location = new System.Drawing.Point(rbOther.Location.X, MARGIN + (selectionRadioButtons.size() * rbOther.Size.Height));
				// All of these buttons share one handler, which reads the sender's Text as the
				// data set name.
				button.CheckedChanged += new System.EventHandler(this.selectionRadioButton_CheckedChanged);
				button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;

				selectionRadioButtons.add(button);
			}
			else
			{
				lbOthers.Items.Add(name);
			}
		}

		private void updateSelectedDataSet()
		{
			System.String selectedName = this.core.getSelectedName();
			java.util.Iterator it = this.selectionRadioButtons.iterator();
			while (it.hasNext())
			{
				RadioButton rButton = (RadioButton)it.next();
				// A null selectedName matches no button, so the code falls through to the "other"
				// branch.
				if (rButton.Text.Equals(selectedName))
				{
					// Checking the button raises CheckedChanged, which sends the same name back to
					// the core.
					rButton.Checked = true;
					return;
				}
			}
			rbOther.Checked = true;
			
			// Setting SelectedItem raises SelectedIndexChanged and reports the name again. When
			// the name is not in the list, the selection is cleared instead.
			if (selectedName != null && lbOthers.Items.Contains(selectedName))
			{
				lbOthers.SelectedItem = selectedName;
			}
			else
			{
				lbOthers.ClearSelected();
			}
		}
		#region SpyControls Interface methods

		/// <inheritdoc />
		public virtual  void  addListener(SpyControlsListener listener)
		{
			// The core owns every listener list; this control's own sink was added in the same
			// way.
			core.addListener(listener);
		}

		/// <inheritdoc />
		public virtual  void  removeListener(SpyControlsListener listener)
		{
			core.removeListener(listener);
		}

		/// <inheritdoc />
		public virtual  java.util.Iterator ports()
		{
			return core.ports();
		}

		/// <inheritdoc />
		public virtual  Port port(System.String name)
		{
			return core.port(name);
		}

		/// <inheritdoc />
		public virtual  void  addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}

		/// <inheritdoc />
		public virtual  bool containsPort(System.String role)
		{
			return core.containsPort(role);
		}

		/// <inheritdoc />
		public virtual  void  clear()
		{
			core.clear();
		}

		/// <inheritdoc />
		public virtual  void  addListener(Portal.Listener listener)
		{
            core.addListener(listener);
		}

		/// <inheritdoc />
		public virtual  void  removeListener(Portal.Listener listener)
		{
            core.removeListener(listener);
		}
		
		/// <inheritdoc />
		public virtual  DataSet getModel()
		{
			return core.getModel();
		}

		/// <inheritdoc />
		public virtual  void  setModel(DataSet model)
		{
			// The model is stored only in the core, so this control redraws only when the core
			// raises a SpyControlsChangedEvent.
			core.setModel(model);
		}
		#endregion
		

		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpyControlsCLR));
			this.txtDumpFile = new System.Windows.Forms.TextBox();
			this.btnDumpToFile = new System.Windows.Forms.Button();
			this.lbOthers = new System.Windows.Forms.ListBox();
			this.groupSelection = new System.Windows.Forms.GroupBox();
			this.rbOther = new System.Windows.Forms.RadioButton();
			this.groupBookmark = new System.Windows.Forms.GroupBox();
			this.lbBookmarks = new System.Windows.Forms.ListBox();
			this.btnBookmarkAdd = new System.Windows.Forms.Button();
			this.txtBookmark = new System.Windows.Forms.TextBox();
			this.groupDump = new System.Windows.Forms.GroupBox();
			this.groupSelection.SuspendLayout();
			this.groupBookmark.SuspendLayout();
			this.groupDump.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtDumpFile
			// 
			resources.ApplyResources(this.txtDumpFile, "txtDumpFile");
			this.txtDumpFile.Name = "txtDumpFile";
			// 
			// btnDumpToFile
			// 
			resources.ApplyResources(this.btnDumpToFile, "btnDumpToFile");
			this.btnDumpToFile.Name = "btnDumpToFile";
			this.btnDumpToFile.Click += new System.EventHandler(this.btnDumpToFile_Click);
			// 
			// lbOthers
			// 
			resources.ApplyResources(this.lbOthers, "lbOthers");
			this.lbOthers.Name = "lbOthers";
			this.lbOthers.SelectedIndexChanged += new System.EventHandler(this.lbOthers_SelectedIndexChanged);
			// 
			// groupSelection
			// 
			resources.ApplyResources(this.groupSelection, "groupSelection");
			this.groupSelection.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.rbOther,
																						 this.lbOthers});
			this.groupSelection.Name = "groupSelection";
			this.groupSelection.TabStop = false;
			// 
			// rbOther
			// 
			resources.ApplyResources(this.rbOther, "rbOther");
			this.rbOther.Name = "rbOther";
			this.rbOther.CheckedChanged += new System.EventHandler(this.rbOther_CheckedChanged);
			// 
			// groupBookmark
			// 
			resources.ApplyResources(this.groupBookmark, "groupBookmark");
			this.groupBookmark.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.lbBookmarks,
																						this.btnBookmarkAdd,
																						this.txtBookmark});
			this.groupBookmark.Name = "groupBookmark";
			this.groupBookmark.TabStop = false;
			// 
			// lbBookmarks
			// 
			resources.ApplyResources(this.lbBookmarks, "lbBookmarks");
			this.lbBookmarks.Name = "lbBookmarks";
			// 
			// btnBookmarkAdd
			// 
			resources.ApplyResources(this.btnBookmarkAdd, "btnBookmarkAdd");
			this.btnBookmarkAdd.Name = "btnBookmarkAdd";
			// 
			// txtBookmark
			// 
			resources.ApplyResources(this.txtBookmark, "txtBookmark");
			this.txtBookmark.Name = "txtBookmark";
			// 
			// groupDump
			// 
			resources.ApplyResources(this.groupDump, "groupDump");
			this.groupDump.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.btnDumpToFile,
																					this.txtDumpFile});
			this.groupDump.Name = "groupDump";
			this.groupDump.TabStop = false;
			// 
			// SpyControlsCLR
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupDump,
																		  this.groupBookmark,
																		  this.groupSelection});
			this.Name = "SpyControlsCLR";
			resources.ApplyResources(this, "$this");
			this.groupSelection.ResumeLayout(false);
			this.groupBookmark.ResumeLayout(false);
			this.groupBookmark.PerformLayout();
			this.groupDump.ResumeLayout(false);
			this.groupDump.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Control Event Handlers

		private void lbOthers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The selection is null after Items.Clear or ClearSelected, and those changes are not
			// reported.
			if (lbOthers.SelectedItem != null)
			{
				this.core.setSelectedName(lbOthers.SelectedItem.ToString());
			}
		}
		private void selectionRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			RadioButton button = (RadioButton)sender;
			// CheckedChanged fires both for the button that is cleared and for the one that is
			// set, so only the newly checked button is reported.
			if (button.Checked)
			{
				this.core.setSelectedName(button.Text);
			}
		}
		#endregion

		private void rbOther_CheckedChanged(object sender, System.EventArgs e)
		{
			// The list accepts input only while "other" is chosen.
			this.lbOthers.Enabled = this.rbOther.Checked;
			// Switching back to "other" with an item still selected makes that item the core's
			// selection again.
			if (this.rbOther.Checked && this.lbOthers.SelectedItems.Count > 0)
			{
				this.core.setSelectedName((System.String)(this.lbOthers.SelectedItem));
			}
		}
		/// <summary>
		/// Returns a shallow copy of the current <see cref="SpyControlsCLR"/>.
		/// </summary>
		/// <returns> A new object that is a copy of the current instance.
		/// </returns>
		virtual public System.Object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this); return base.MemberwiseClone();}
		#endregion
	}
}
