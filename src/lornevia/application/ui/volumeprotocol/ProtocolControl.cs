using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.volume;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.ui.volumeprotocol
{
	/**
	* Control for browsing image sets (protocols) and segmenting volumetric data.
	*/
	public partial class ProtocolControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.UserControl dummy;
		private ProtocolControlCore core;

		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private static readonly java.lang.Class  klass  = java.lang.Class.FromType(typeof(ProtocolControl));
		private static readonly string  fileBase  =  "protocolStrings";

		private ProtocolControlCore.Listener updateDisplayListener;

		#region Contructor

		public ProtocolControl()
		{
			updateDisplayListener = new Listener(this);
			core = new ProtocolControlCore();
			core.addListener( updateDisplayListener );

			initGUI();
		}

		#endregion

		#region GUI initialization
		/**
		* Gets the Locale Resource Manager instance
		*/
		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked lock: the outer test avoids taking the lock on every call, the inner
			// test stops two threads that both saw null from binding twice. The one-element array
			// serves both as the holder and as the lock object.
			if(lrm[0] == null )
			{
				lock( lrm )
				{
					if(lrm[0] == null )
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
				}
			}
			return lrm[0];
		}

		/**
		* Gets the given resource string for this class
		* @param key the resource key
		* @return the matching string for the given key
		*/
		private static string getStringResource(string key) 
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/**
		* initialize UI controls.
		*/
		private void initGUI()
		{
			//---creates volume browser (protocol browser)---
			core.browser = new lornevia.imaging.volume.ProtocolBrowser();
			core.browser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Point pos = new Point(0, 0);
			core.browser.Location = pos;
			int width = this.ClientSize.Width;
			//---protocol browser's default size---
			Size size = new Size(width, this.ClientSize.Height / 3);
			core.browser.Size = size;

			this.Controls.Add(core.browser);

			//---create context menu for the protocol browser---
			new ProtocolBrowserContextMenu (this, core.browser);

			//---create image browser---
			core.imgBrowser = new lornevia.imaging.volume.ImageBrowser();
			core.imgBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// The image browser shares the protocol browser's position and size because only one
			// of them is visible at a time; it starts hidden.
			core.imgBrowser.Location = pos;
			core.imgBrowser.Size = size;
			this.Controls.Add(core.imgBrowser);

			//---create context menu for the image browser---
			new ImageBrowserContextMenu (this, core.imgBrowser);

			core.imgBrowser.setVisible(false);

			//---create tissue map editor group---
			core.editor = new lornevia.imaging.volume.ClassificationEditor();
			core.editor.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			// The editor sits directly under the browser; the tissue editor shares that spot and
			// starts hidden, since only one context is shown at a time.
			pos.Y = core.browser.Height;
			core.editor.Location = pos;
			this.Controls.Add(core.editor);

			core.tissueEditor = new lornevia.imaging.volume.ClassificationEditor();
			core.tissueEditor.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			core.tissueEditor.Location = pos;
			this.Controls.Add(core.tissueEditor);

			core.tissueEditor.setVisible(false);

			//---create segmentation group---
			core.segmentationGroup = new GroupBox(this);
			core.segmentationGroup.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			pos.Y = core.browser.Height + core.editor.Height;
			core.segmentationGroup.Location = pos;
			core.segmentationGroup.Width = this.ClientSize.Width;
			this.Controls.Add(core.segmentationGroup);

			core.segmentationGroup.TabStop = false;

			// The gap between the client and display rectangles is the group box's frame and
			// caption, used below as margins for the child controls.
			Rectangle inner = core.segmentationGroup.ClientRectangle;
			Rectangle outer = core.segmentationGroup.DisplayRectangle;

			int left = outer.Left - inner.Left;
			int right = inner.Right - outer.Right;
			int top = outer.Top - inner.Top;
			int bottom = inner.Bottom - outer.Bottom;

			//---create a combo box for choosing the segmentation algorithm---
			core.segmentationCombo = new ComboBox (this);
			core.segmentationCombo.setItems(
				new Object[2] {
								  core.getStringResource("FuzzySegmentation"),
								  core.getStringResource("BinarySegmentation")
							  });
			// The selection index must match the item order above: 0 is fuzzy, 1 is binary.
			core.segmentationCombo.setSelectionIndex( core.isFuzzySelected() ? 0 : 1 );
			core.segmentationCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			pos = new Point(left, top);
			core.segmentationCombo.Location = pos;
			core.segmentationCombo.Width = core.segmentationGroup.Width - left - right;
			// The handler is attached after the initial selection, so setting the starting index
			// does not trigger segmentationSelected.
			core.segmentationCombo.SelectedIndexChanged += new EventHandler(this.segmentationSelected);
			core.segmentationGroup.Controls.Add(core.segmentationCombo);

			//---add fuzzy connectedness segmentation control---
			core.chainedFuzzySegmentationControl = new FuzzyChainedSegmentationControl(this);
			// The cast assumes the nested control created by FuzzyChainedSegmentationControl is a
			// FuzzySegmentationControl; initNestedSegmentation below returns one.
			core.fuzzySegmentationControl = (FuzzySegmentationControl)core.chainedFuzzySegmentationControl.nestedSegmentation;

			core.segmentationGroup.Controls.Add(core.chainedFuzzySegmentationControl);
			core.chainedFuzzySegmentationControl.Anchor =  AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// The segmentation controls sit 10 pixels below the combo box; the same 10 is
			// subtracted from their height so they end at the bottom margin.
			pos.Y += core.segmentationCombo.Height + 10;
			core.chainedFuzzySegmentationControl.Location = pos;
			int w = core.segmentationGroup.ClientSize.Width  - left - right;
			size = new Size(w, core.segmentationGroup.ClientSize.Height - top - core.segmentationCombo.Height - bottom -10);
			core.chainedFuzzySegmentationControl.Size = size;

			//---add binary segmentation control---
			core.chainedBinarySegmentationControl = new AdvancedChainedSegmentationControl(this);
			// The cast assumes AdvancedSegmentationControl, created by initNestedSegmentation, is
			// a BinarySegmentationControl.
			core.binarySegmentationControl = (BinarySegmentationControl)core.chainedBinarySegmentationControl.nestedSegmentation;

			core.segmentationGroup.Controls.Add(core.chainedBinarySegmentationControl);
			core.chainedBinarySegmentationControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// Both segmentation controls share the same place and size; segmentationUpdateVisible
			// decides which one shows.
			core.chainedBinarySegmentationControl.Location = pos;
			core.chainedBinarySegmentationControl.Size = size;

			core.segmentationUpdateVisible();

			//---add measurement groupbox---
			core.measurementGroup = new GroupBox(this);
			core.measurementGroup.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			// Measurements go below the segmentation group; the final positions come from the
			// resize triggered by updateDisplay.
			pos.Y = core.segmentationGroup.Top + core.segmentationGroup.Height;
			core.measurementGroup.Location = pos;
			core.measurementGroup.Width = this.ClientSize.Width;
			this.Controls.Add(core.measurementGroup);
			core.measurementGroup.TabStop = false;

			core.measurementControl = new MeasurementControl();
			core.measurementControl.Dock = DockStyle.Fill;
			core.measurementControl.Size = core.measurementGroup.Size;
			core.measurementGroup.Controls.Add(core.measurementControl);

			//---update layout---
			core.updateDisplay();
		}
		#endregion

		#region Public functions		
		public virtual void updateBrowserModality(string modality)
		{
			core.updateBrowserModality(modality);
		}

		/**
		* resets segmentation seeds
		*/
		public virtual void resetSegmentationSeeds() 
		{
			core.resetSegmentationSeeds();
		}

		/**
		* Shows or hides the protocol browser.
		* 
		* @param show  <code>true</code> to show the protocol browser;
		*              <code>false</code> to hide it.
		*/
		public virtual void showProtocolBrowser(bool show) 
		{
			core.showProtocolBrowser(show);
		}

		/**
		* Shows or hides the data map widget in the protocol browser's context area.
		* 
		* @param show  <code>true</code> to show the data map widget in the protocol
		*              browser's context area; <code>false</code> to hide it.
		*/
		public virtual void showProtocolMaps(bool show) 
		{
			core.showProtocolMaps(show);
		}

		/**
		* Shows or hides the image browser.
		* 
		* @param show  <code>true</code> to show the image browser;
		*              <code>false</code> to hide it.
		*/
		public virtual void showImageBrowser(bool show) 
		{
			core.showImageBrowser(show);
		}

		/**
		* Shows or hides the data map widget in the image browser's context area.
		* 
		* @param show  <code>true</code> to show the data map widget in the image
		*              browser's context area; <code>false</code> to hide it.
		*/
		public virtual void showImageMaps(bool show) 
		{
			core.showImageMaps(show);
		}
	
		/**
		* Shows or hides the segmentation control.
		* 
		* @param show  <code>true</code> to show the segmentation control;
		*              <code>false</code> to hide it.
		*/
		public virtual void showSegmentationControl(bool show) 
		{
			core.showSegmentationControl(show);
		}

		/**
		* Shows or hides the measurement control.
		* 
		* @param show  <code>true</code> to show the measurement control;
		*              <code>false</code> to hide it.
		*/
		public virtual void showMeasurements(bool show)
		{
			core.showMeasurements(show);
		}

		/**
		* Shows or hides the overlay.
		* 
		* @param show  <code>true</code> to show the overlay;
		*              <code>false</code> to hide it.
		*/
		public virtual void showOverlay(bool show) 
		{
			core.showOverlay(show);
		}
		#endregion

		#region VolumeProtocolControl Interface
		/**
		* Informs VolumeProtocolControl that Renderer has finished initialization.
		* 
		* @param viewer  the viewer that VolumeProtocolControl shares.
		* @param renderView  the render view that VolumeProtocolControl shares.
		* @param volumeInteractor  the volume renderer's interactor
		* that VolumeProtocolControl shares.
		*/
		public virtual void setup(Viewer viewer, lornevia.data.DataView renderView, Interactor volumeInteractor) 
		{
			core.setup( viewer, renderView, volumeInteractor );
		}

		/**
		* Handles a change of the selected segmentation algorithm.
		* 
		* @param sender  not used.
		* @param e  not used.
		*/
		private void segmentationSelected(System.Object sender, EventArgs e) 
		{
			core.segmentationSelected();
		}

		/**
		* Resize window after layout's change
		* @param showImageMaps  toggle the visiblity of the image browser.
		* @param showProtocolMaps  toggle the visiblity of the protocol browser.
		*/
		public virtual void reconfigure(bool showImageMaps, bool showProtocolMaps) 
		{
			core.reconfigure( showImageMaps, showProtocolMaps );
		}
		#endregion
	
		#region resizing the GUI
		/// <summary>
		/// Resizing reuses the layout last held by the core, so visibility flags survive a window
		/// resize.
		/// </summary>
		protected override void OnResize (EventArgs e) 
		{
			resize(core.layout); 
		}
		
		/**
		* void resize(ProtocolControlCore.LayoutArgs layout) 
		* resizes GUI of ProtocolControl
		* 
		* @param layout the layout details related to resizing
		*/
		private void resize(ProtocolControlCore.LayoutArgs layout) 
		{
			ArrayList guiToResize = new ArrayList();

			// Only one context is laid out at a time: protocol browser and editor, or image
			// browser, tissue editor, segmentation and measurements. Controls of the other context
			// keep their current visibility.
			if( core.inProtocolContext ) 
			{
				// A section is added to the resize list only when shown, so hidden sections take
				// no share of the height; visibility is still set either way so a section switched
				// off is hidden.
				if (layout.showProtocolBrowser) 
					guiToResize.Add(core.browser);
				core.browser.setVisible(layout.showProtocolBrowser);

				if (layout.showProtocolMaps) 
					guiToResize.Add(core.editor);
				core.editor.setVisible(layout.showProtocolMaps);
			} 
			else 
			{
				if (layout.showImageBrowser) 
					guiToResize.Add(core.imgBrowser);
				core.imgBrowser.setVisible(layout.showImageBrowser);

				if (layout.showImageMaps) 
					guiToResize.Add(core.tissueEditor);
				core.tissueEditor.setVisible(layout.showImageMaps);

				if (layout.showSegmentation) 
					guiToResize.Add(core.segmentationGroup);
				core.segmentationGroup.setVisible(layout.showSegmentation);

				if (layout.showMeasurements) 
					guiToResize.Add(core.measurementGroup);
				core.measurementGroup.setVisible(layout.showMeasurements);
			}
		
			int guiCount = guiToResize.Count;

			//---nothing to resize---
			if (guiCount == 0) 
				return;

			//---resize located GUI---
			int height = this.Height;
			int width = this.Width;

			int box_height = 0;
			// Layout is suspended while several children move so the panel lays out once at
			// ResumeLayout rather than after each change; ResumeLayout(false) does not force an
			// immediate layout pass.
			this.SuspendLayout();
			for (int i=0; i<guiCount; i++) 
			{
				// The last box takes the remainder so the sections fill the full height. Example:
				// height 100 with 3 sections gives 33, 33 and 100-66=34, placed at y 0, 33 and 66.
				if (i == guiCount-1) 
					box_height = height-height/guiCount*i;
				else	//---calculates the height of the smallest box
					box_height = height/guiCount;

				Control control = (Control)guiToResize[i];
				// Every box starts at a multiple of the integer share, so only the last one
				// absorbs the rounding leftover and no gap or overlap appears.
				control.Location = new Point(0, i*(height/guiCount));
				control.Height = box_height;
				control.Width = width;
			}
			this.ResumeLayout(false);
		}
		#endregion

		#region Context Menus
		/**
		* EditorContextMenu 
		* Context menu of classification editor.
		* 
		*/
		public class EditorContextMenu
		{

			public ClassificationEditor editor;
			public ContextMenu popupMenu;
			public Color color;
			public int[] customColors;
			public ClassificationEditorController.SelectionArgs eventDetails;

			//Private fields ...............................
			private ClassificationEditor.Listener editorListener;
		
			public EditorContextMenu(ClassificationEditor editor)
			{
				// Fields are reset before the editor is assigned and the listener registered, so
				// the menu is fully built before the editor can call back.
				this.editor = null;
				popupMenu = null;
				color = System.Drawing.Color.Red;
				customColors = new int[0];
				eventDetails = null;
				editorListener = new Listener(this);
				this.editor = editor;
				editor.addListener(editorListener);

				// Creates classification editor's context menu
				popupMenu = new ContextMenu();

				MenuItem	tagItem = new MenuItem();
				tagItem.Text = getStringResource("ChangeColorMenuItem");
				tagItem.Click += new EventHandler(changeColor);

				popupMenu.MenuItems.Add(0, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = "-";

				popupMenu.MenuItems.Add(1, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = getStringResource("DeleteTissueMenuItem");
				  
				tagItem.Click += new EventHandler(deleteTissue);

				popupMenu.MenuItems.Add(2, tagItem);
			}

			/**
			* Changes the color for the selected tissue.
			* 
			* @param sender  not used.
			* @param e  not used.
			*/
			private void changeColor(System.Object sender, EventArgs e) 
			{
				// eventDetails is set only when the menu is shown for a segment, so this runs with
				// the classification last right-clicked.
				editor.changeClassificationColor(eventDetails.cl);
			}

			/**
			* Removes the selected tissue.
			* 
			* @param sender  not used.
			* @param e  not used.
			*/
			private void deleteTissue(System.Object sender, EventArgs e) 
			{
				editor.removeClassification(eventDetails.cl); 
			}

			#region Listener class
			/**
			*Standard listener class.
			*/
			public class Listener : ClassificationEditor.Listener
			{
				private EditorContextMenu target;

				public Listener(EditorContextMenu parent)
				{
					target = parent;
				}

				public virtual bool showContextMenu (ClassificationEditor source, ClassificationEditorController.SelectionArgs details) 
				{
					if (source == target.editor) 
					{
				
						// The menu opens only for segment items; any other click returns false so
						// the editor can handle it.
						if (details.type.Equals(ClassificationEditorController.ItemType.Segment)) 
						{
							target.eventDetails = details;
							target.popupMenu.Show(target.editor, new Point(details.ptPixels.x, details.ptPixels.y));
							return true;
						}
					}
					return false;
				}
			}
			#endregion
		}

		/**
		* BrowserContextMenuBase
		* Created this abstract class to inherit common methods for creating
		* context menus in volume and image browsers.
		*/
		public abstract class BrowserContextMenuBase
		{
			#region Private field

			//---tissue's name constant---
			private readonly string STEPUP_TISSUE, 
				STEPDOWN_TISSUE, 
				RAMPUP_TISSUE, 
				RAMPDOWN_TISSUE, 
				TRAP_TISSUE, 
				FROM_ROI;

			private ProtocolControl owner;

			#endregion

			#region GUI element

			// A reference for volume/image browser
			public BaseBrowser browser;

			// Pop-up context menu for image browser
			public ContextMenu imagePopupMenu;

			// Pop-up context menu for tissue browser.
			public ContextMenu tissuePopupMenu;

			// Standard listener object for volume and image browsers
			public BaseBrowser.Listener browserListener;

			public BaseBrowser.SelectionArgs eventDetails;
			#endregion


			#region Constructor
			public BrowserContextMenuBase(ProtocolControl parent, BaseBrowser browser)
			{
				// Owner and tissue names must be set before createImageMenu and createTissueMenu,
				// because the add-tissue menu labels and the owner are read there. A subclass
				// constructor body runs only after these calls.
				owner = parent;
				STEPUP_TISSUE = getStringResource("StepUpTissue");
				STEPDOWN_TISSUE = getStringResource("StepDownTissue");
				RAMPUP_TISSUE = getStringResource("RampUpTissue");
				RAMPDOWN_TISSUE = getStringResource("RampDownTissue");
				TRAP_TISSUE = getStringResource("TrapezoidTissue");
				FROM_ROI = getStringResource("FromROITissue");
				this.browser = null;
				imagePopupMenu = null;
				tissuePopupMenu = null;
				browserListener = null;
				eventDetails = null;
				this.browser = browser;

				createImageMenu();
				createTissueMenu();
			}
			#endregion

			#region Abstract function			
			public abstract void createImageMenu();
			#endregion

			#region Private function		
			/// <summary>
			/// Every submenu item shares one handler; the clicked item's text is matched against
			/// the same localized names in createTissue, so label and type stay linked.
			/// </summary>
			public virtual void createAddTissueMenu(MenuItem addNewTissue)
			{
				// Add new tissue item
				MenuItem	tagItem = new MenuItem();
				tagItem.Text = STEPUP_TISSUE;
				tagItem.Click += new EventHandler(this.addNewTissue);
				addNewTissue.MenuItems.Add(0, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = STEPDOWN_TISSUE;
				tagItem.Click += new EventHandler(this.addNewTissue);
				addNewTissue.MenuItems.Add(1, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = RAMPUP_TISSUE;
				tagItem.Click += new EventHandler(this.addNewTissue);
				addNewTissue.MenuItems.Add(2, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = RAMPDOWN_TISSUE;
				tagItem.Click += new EventHandler(this.addNewTissue);
				addNewTissue.MenuItems.Add(3, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = TRAP_TISSUE;
				tagItem.Click += new EventHandler(this.addNewTissue);
				addNewTissue.MenuItems.Add(4, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = FROM_ROI;
				tagItem.Click += new EventHandler(this.addNewTissue);
				addNewTissue.MenuItems.Add(5, tagItem);
			}

			public virtual void createTissueMenu() 
			{
				tissuePopupMenu = new ContextMenu();
	  
				MenuItem tagItem = new MenuItem();
				tagItem.Text = getStringResource("CopyTissueMenuItem");
				tagItem.Click += new EventHandler(copyTissue);
				tissuePopupMenu.MenuItems.Add(0, tagItem);
	  
				tagItem = new MenuItem();
				tagItem.Text = "-";
				tissuePopupMenu.MenuItems.Add(1, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = getStringResource("ChangeColorMenuItem");
				tagItem.Click += new EventHandler(changeColor);
				tissuePopupMenu.MenuItems.Add(2, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = "-";
				tissuePopupMenu.MenuItems.Add(3, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = getStringResource("DeleteTissueMenuItem");
				tagItem.Click += new EventHandler(removeTissue);
				tissuePopupMenu.MenuItems.Add(4, tagItem);
			}

			/**
			* Adds the new tissue to the data set that has been clicked before
			* the mouse right button clicked.
			*
			* @param sender  the new type of tissue
			* @param e  not used.
			*/
			public virtual void addNewTissue(System.Object sender, EventArgs e) 
			{
				if (sender is MenuItem) 
				{
					MenuItem selected = (MenuItem)sender;
					this.createTissue(selected.Text);  
				}
			}

			/**
			* Adds the new tissue to the data set that has been clicked before
			* the mouse right button clicked.
			*
			* @param type  the new tissue type
			*/
			private void createTissue(string type) 
			{
				// Tissue can be added only to a right-clicked image with a data set; anything else
				// is ignored.
				if (eventDetails == null || 
					eventDetails.type != BaseBrowser.ItemType.Image || 
					eventDetails.set == null) 
					return;

				// The region-of-interest tool is turned off first, so only the "from ROI" choice
				// leaves it on.
				owner.core.enableAddTissueInteractor(false);
				if ( type.Equals(STEPUP_TISSUE) ) 
				{
					// The last argument picks the tissue shape in menu order: 0 step up, 1 step
					// down, 2 ramp up, 3 ramp down, 4 trapezoid.
					browser.addClassification(eventDetails.set, null, 0);
				} 
				else if ( type.Equals(STEPDOWN_TISSUE) ) 
				{
					browser.addClassification(eventDetails.set, null, 1);
				} 
				else if ( type.Equals(RAMPUP_TISSUE) ) 
				{
					browser.addClassification(eventDetails.set, null, 2);
				} 
				else if ( type.Equals(RAMPDOWN_TISSUE) ) 
				{
					browser.addClassification(eventDetails.set, null, 3);
				} 
				else if (type.Equals(TRAP_TISSUE)) 
				{
					browser.addClassification(eventDetails.set, null, 4);
				} 
				else if ( type.Equals(FROM_ROI) ) 
				{
					owner.core.enableAddTissueInteractor(true);
				}
			}

			/**
			* Pastes the tissue on the clipboard to the image.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			public virtual void pasteTissue(System.Object sender, EventArgs e) 
			{
				if (eventDetails == null || 
					eventDetails.type != BaseBrowser.ItemType.Image || 
					eventDetails.set == null) 
					return;

				browser.pasteClassification(eventDetails.set);
			}

			/**
			* Copies the tissue to the clipboard.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void copyTissue(System.Object sender, EventArgs e) 
			{

				// Copy works only on a tissue item; pasting goes onto an image item.
				if (eventDetails == null || 
					eventDetails.type != BaseBrowser.ItemType.Tissue || 
					eventDetails.set == null) 
					return;

				browser.copyToClipBoard(eventDetails.set);
			}

			/**
			* Changes the color for the selected tissue.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void changeColor(System.Object sender, EventArgs e) 
			{
				// Unlike the other handlers this one has no check on eventDetails.
				owner.core.editor.changeClassificationColor(eventDetails.set);
			}

			/**
			* Removes the selected tissue.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void removeTissue(System.Object sender, EventArgs e) 
			{
				if (eventDetails == null || 
					eventDetails.type != BaseBrowser.ItemType.Tissue || 
					eventDetails.treeItem == null) 
					return;

				// eventDetails is cleared after removal so a later command cannot act on the
				// deleted item.
				browser.removeClassification(eventDetails.treeItem);
				eventDetails = null;
			}
			#endregion
		}

		/** 
		* ProtocolBrowserContextMenu
		* Context menu for protocol browser
		*/
		public partial class ProtocolBrowserContextMenu : BrowserContextMenuBase
		{

			/**
			* ProtocolBrowserContextMenu (Constructor)
			*/
			public ProtocolBrowserContextMenu (ProtocolControl parent, lornevia.imaging.volume.ProtocolBrowser browser) : base (parent, browser)
			{
				// This subclass has its own owner field; the base field is private and is already
				// set by the base constructor.
				owner = parent;
				// Runs after the base constructor, which already called createImageMenu and
				// createTissueMenu; the series menu is built here.
				seriesPopupMenu = null;
				browserListener = new Listener (this);
				browser.addListener(browserListener);
				createSeriesMenu();
			}

			#region Private field

			// Pop-up context menu for series/folder
			public ContextMenu seriesPopupMenu;

			private ProtocolControl owner;

			#endregion

			/**
			* Creates the popup menu for series/folder in the volume browser.
			*/
			private void createSeriesMenu() 
			{
				seriesPopupMenu = new ContextMenu();
		
				MenuItem  tagItem = new MenuItem();
				tagItem.Text = getStringResource("SaveProtocolsMenuItem");
				tagItem.Click += new EventHandler(this.saveProtocols);
				seriesPopupMenu.MenuItems.Add(0, tagItem);
		
				// Separation
				tagItem = new MenuItem();
				tagItem.Text = "-";
				seriesPopupMenu.MenuItems.Add(1, tagItem);

				// Automatic protocol authoring
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("ProtocolAuthoringMenuItem");
				tagItem.Click += new EventHandler(this.protocolAuthoring);
				seriesPopupMenu.MenuItems.Add(2, tagItem);
		
				// Separation
				tagItem = new MenuItem();
				tagItem.Text = "-";
				seriesPopupMenu.MenuItems.Add(3, tagItem);

				// Add new protocol item
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("AddNewProtocolMenuItem");
				tagItem.Click += new EventHandler(this.addNewProtocol);
				seriesPopupMenu.MenuItems.Add(4, tagItem);

				// Separation
				tagItem = new MenuItem();
				tagItem.Text = "-";
				seriesPopupMenu.MenuItems.Add(5, tagItem);

				// Add capture current image item
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("CaptureCurrentImageMenuItem");
				tagItem.Click += new EventHandler(this.captureImage);
				seriesPopupMenu.MenuItems.Add(6, tagItem);

				// Separation
				tagItem = new MenuItem();
				tagItem.Text = "-";
				seriesPopupMenu.MenuItems.Add(7, tagItem);

				// Add reset protocol/volume item
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("ResetCurrentVolumeMenuItem");
				tagItem.Click += new EventHandler(this.resetVolume);
				seriesPopupMenu.MenuItems.Add(8, tagItem);
			}	 

			/**	 
			* Saves all changed protocols.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void saveProtocols(System.Object sender, EventArgs e) 
			{
				((lornevia.imaging.volume.ProtocolBrowser)browser).saveProtocol();
			}	 

			/**	 
			* Enables or disables the protocol authoring.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void protocolAuthoring(System.Object sender, EventArgs e) 
			{
				// The checked state of the menu item holds the authoring mode; each click flips
				// it.
				MenuItem  menuItem = (MenuItem)sender;
				bool authorMode = !menuItem.Checked;
				menuItem.Checked = authorMode;
				((lornevia.imaging.volume.ProtocolBrowser)browser).setAuthorMode(authorMode);
			}

			/**
			* Adds a new protocol to the selected series/volume.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void addNewProtocol(System.Object sender, EventArgs e) 
			{
				((lornevia.imaging.volume.ProtocolBrowser)browser).addImage();
			}	 

			/** 
			* Captures the current image contents as a new protocol in the
			* selected series/volume.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void captureImage(System.Object sender, EventArgs e) 
			{
				((lornevia.imaging.volume.ProtocolBrowser)browser).captureImage();
			}

			/** 
			* Creates the popup menu for image in the volume browser.
			*/		  
			public override void createImageMenu() 
			{
				imagePopupMenu = new ContextMenu();
	  
				MenuItem  tagItem = new MenuItem();
				tagItem.Text = getStringResource("ApplyProtocolMenuItem");
				tagItem.Click += new EventHandler(this.applyProtocol);
				imagePopupMenu.MenuItems.Add(0, tagItem);
	  
				// Separation
				tagItem = new MenuItem();
				tagItem.Text = "-";
				imagePopupMenu.MenuItems.Add(1, tagItem);

				// Add new tissue item
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("AddNewTissueMenuItem");
				imagePopupMenu.MenuItems.Add(2, tagItem);

				createAddTissueMenu (tagItem);

				tagItem = new MenuItem();
				tagItem.Text = "-";
				imagePopupMenu.MenuItems.Add(3, tagItem);

				// Paste tissue item
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("PasteTissueMenuItem");
				tagItem.Click += new EventHandler(pasteTissue);
				imagePopupMenu.MenuItems.Add(4, tagItem);

				// Separation
				tagItem = new MenuItem();
				tagItem.Text = "-";
				imagePopupMenu.MenuItems.Add(5, tagItem);

				// Remove item
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("RemoveProtocolMenuItem");
				tagItem.Click += new EventHandler(this.removeProtocol);
				imagePopupMenu.MenuItems.Add(6, tagItem);
	  
			}
	 
			/**
			* Applies the selected protocol.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void applyProtocol(System.Object sender, EventArgs e) 
			{
				((lornevia.imaging.volume.ProtocolBrowser)browser).apply();
				// After applying a protocol the panel switches to the image context.
				owner.core.showProtocolContext(false);
			}

			/**
			* Removes the selected protocol.
			* 
			* @param sender  not used.
			* @param e  not used.
			*/
			private void removeProtocol(System.Object sender, EventArgs e) 
			{
				if (eventDetails == null || 
					eventDetails.type != BaseBrowser.ItemType.Image || 
					eventDetails.treeItem == null) 
					return;

				((lornevia.imaging.volume.ProtocolBrowser)browser).removeImage(eventDetails.treeItem);
			
				eventDetails = null;
			}
			
			#region Listener class
			public class Listener : BaseBrowser.Listener
			{
				private ProtocolBrowserContextMenu target;

				public Listener(ProtocolBrowserContextMenu parent)
				{
					target = parent;
				}

				public virtual bool showContextMenu (BaseBrowser source, BaseBrowser.SelectionArgs details) 
				{
					if (source == target.browser) 
					{
						ContextMenu menu = null;
						if (details.type.Equals(BaseBrowser.ItemType.Series)) 
							menu = target.seriesPopupMenu;
						else if (details.type.Equals(BaseBrowser.ItemType.Image)) 
							menu = target.imagePopupMenu;
						// Not chained with else, but the types are exclusive, so at most one menu
						// is picked; items of other types show no menu.
						if (details.type.Equals(BaseBrowser.ItemType.Tissue)) 
							menu = target.tissuePopupMenu;

						if (menu != null) 
						{
							System.Drawing.Point pt = new System.Drawing.Point(details.pt.x, details.pt.y);
					
							// The clicked item is stored before the menu opens, because the menu
							// handlers read it afterwards.
							target.eventDetails = details;
							menu.Show(source, pt);
					
							return true;
						}
					}

					return false;
				}
			}
			#endregion
		}

		/**
		* Context menu for image browser
		*/
		public class ImageBrowserContextMenu : BrowserContextMenuBase
		{
			private ProtocolControl owner;

			#region Constructor

			public ImageBrowserContextMenu (ProtocolControl parent, lornevia.imaging.volume.ImageBrowser browser) : base (parent, browser)
			{
				owner = parent;
				browserListener = new Listener(this);
				browser.addListener(browserListener);
			}
			#endregion

			#region Create Menu
			/** 
			* Creates the popup menu for image in the volume browser.
			*/		  
			public override void createImageMenu() 
			{
				imagePopupMenu = new ContextMenu();
	  
				MenuItem  tagItem = new MenuItem();
				tagItem.Text = getStringResource("SaveMenuItem");
				tagItem.Click += new EventHandler(this.save);
				imagePopupMenu.MenuItems.Add(0, tagItem);
	  
				// Separation
				tagItem = new MenuItem();
				tagItem.Text = "-";
				imagePopupMenu.MenuItems.Add(1, tagItem);

				// Browse protocols item
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("BrowseProtocolsMenuItem");
				tagItem.Click += new EventHandler(this.browseProtocols);
				imagePopupMenu.MenuItems.Add(2, tagItem);

				// Separation
				tagItem = new MenuItem();
				tagItem.Text = "-";
				imagePopupMenu.MenuItems.Add(3, tagItem);

				tagItem = new MenuItem();
				tagItem.Text = getStringResource("AddNewTissueMenuItem");
				imagePopupMenu.MenuItems.Add(4, tagItem);

				createAddTissueMenu (tagItem);

				tagItem = new MenuItem();
				tagItem.Text = "-";
				imagePopupMenu.MenuItems.Add(5, tagItem);

				// Paste item
				tagItem = new MenuItem();
				tagItem.Text = getStringResource("PasteTissueMenuItem");
				tagItem.Click += new EventHandler(pasteTissue);
				imagePopupMenu.MenuItems.Add(6, tagItem);
			}

			/**
			* Saves the changes of the selected image to the data file.
			* 
			* @param sender  not used.
			* @param e  not used.
			*/
			private void save(System.Object sender, EventArgs e) 
			{
				// With no saver nothing is saved and the context stays as it is, but the
				// region-of-interest tool is turned off either way.
				if(owner.core.saver!=null)
				{
					owner.core.saver.save();
					owner.core.showProtocolContext(true);
				}
				owner.core.enableAddTissueInteractor(false);
			}

			/**
			* Switches to the context of the selected protocol in the volume 
			* browser.
			* 
			* @param sender  not used.
			* @param e  not used.
			*/
			private void browseProtocols(System.Object sender, EventArgs e) 
			{
				// Switching to the protocol context also turns off the region-of-interest tool.
				owner.core.showProtocolContext(true);
				owner.core.enableAddTissueInteractor(false);
			}
			#endregion

			#region Listener class
			public class Listener : BaseBrowser.Listener
			{
				private ImageBrowserContextMenu target;

				public Listener(ImageBrowserContextMenu parent)
				{
					target= parent;
				}

				public virtual bool showContextMenu (BaseBrowser source, BaseBrowser.SelectionArgs details) 
				{
					if (source == target.browser) 
					{
						ContextMenu menu = null;
						// The image browser has no series menu; only image and tissue items open a
						// menu.
						if (details.type.Equals(BaseBrowser.ItemType.Image)) 
							menu = target.imagePopupMenu;
						else if (details.type.Equals(BaseBrowser.ItemType.Tissue)) 
							menu = target.tissuePopupMenu;

						if (menu != null) 
						{
							System.Drawing.Point pt = new System.Drawing.Point(details.pt.x, details.pt.y);
					
							target.eventDetails = details;
							menu.Show(source, pt);
					
							return true;
						}
					}
					return false;
				}
			}
			#endregion
		}
		#endregion

		#region UI Class
		/**
		*	Overrides combobox class.
		*/
		public class ComboBox: System.Windows.Forms.ComboBox
		{
			private ProtocolControl owner;

			public ComboBox(ProtocolControl parent)
			{
				owner = parent;
			}

			public virtual int getSelectionIndex() 
			{
				return this.SelectedIndex;
			}

			public virtual void setSelectionIndex(int index) 
			{
				this.SelectedIndex = index;
			}

			public virtual void setItems(System.Object[] items) 
			{
				// The items are replaced, not appended, so repeated calls do not duplicate
				// entries.
				this.Items.Clear();
				this.Items.AddRange(items);
			}

			public virtual string getItem(int index) 
			{
				return this.Items[index].ToString();
			}
		}

		/**
		*	Overrides groupbox class
		*/
		public class GroupBox: System.Windows.Forms.GroupBox
		{
			private ProtocolControl owner;

			public GroupBox(ProtocolControl parent)
			{
				owner = parent;
			}

			public virtual void setVisible(bool show) 
			{
				this.Visible = show;
			}
		}

		/**
		*	Standard Listener class.
		*/
		public class Listener : ProtocolControlCore.Listener
		{
			private ProtocolControl target;

			public Listener(ProtocolControl parent)
			{
				target = parent;
			}

			/// <summary>
			/// Called by the core when the layout changes; it reuses the same resize path as a
			/// window resize.
			/// </summary>
			public virtual void updateDisplay(ProtocolControlCore source, ProtocolControlCore.LayoutArgs layout) 
			{
				target.resize(layout);
			}
		}
		#endregion

		#region Protocol control core classes
		/**
		* Chains the fuzzy connectedness segmentation control.
		*/
		public class FuzzyChainedSegmentationControl: ChainedSegmentationControl
		{
			private ProtocolControl owner;

			public FuzzyChainedSegmentationControl(ProtocolControl parent)
			{
				owner = parent;
			}

			/**
			* Initializes the nested segmentation control.
			* 
			* @return a nested segmentation controler
			*/
			public override SegmentationControl initNestedSegmentation() 
			{
				return new FuzzySegmentationControl();
			}
		}	

		/**
		* Chains the advanced segmentation control.
		*/
		public class AdvancedChainedSegmentationControl: ChainedSegmentationControl
		{
			private ProtocolControl owner;

			public AdvancedChainedSegmentationControl(ProtocolControl parent)
			{
				owner = parent;
			}

			/**
			* Initializes the nested segmentation control.
			* 
			* @return a nested segmentation controler
			*/
			public override SegmentationControl initNestedSegmentation() 
			{
				return new AdvancedSegmentationControl();
			}
		}	
		#endregion
	}
}
