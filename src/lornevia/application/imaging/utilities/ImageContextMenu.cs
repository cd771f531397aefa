/*
 * Builds and shows a right-click menu for an imaging viewer, handing viewer wiring, image lookup
 * and the overlay and WL actions to an ImageContextMenuCore created in the constructor. If a
 * viewer is given and its interaction scheme is already available, the interactor items are built
 * at once. Otherwise an ArbitratorPortSink waits on the viewer's arbitrator port and builds them
 * once an InteractionScheme is wired. Interactor menu items are tracked in
 * interactorMenuItemToInteraction, which reconfigureActiveMenuItem uses to check the current
 * interaction and setEnableStates uses to enable items from the group scheme. show reconnects when
 * a different viewer is passed, refreshes state, and opens the menu at the mouse position inside
 * the clicked cell.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using com.ms.vjsharp.cor;
using java.util;
using lornevia.core;
using lornevia.imaging.viewer;

using lornevia.imaging.viewer.events;
using lornevia.application.imaging.interactors;
using lornevia.data.model;
using lornevia.application.data;

namespace lornevia.application.imaging.utilities
{

	[JavaInterfaces("1;lornevia/application/imaging/utilities/ImageContextMenuUI;")]
	public partial class ImageContextMenu : UserControl, ImageContextMenuUI
	{
		/// <summary>
		/// Holds the viewer and interaction-scheme state; it is created once in the constructor
		/// with this control as its UI, so scheme changes can call reconfigure back here.
		/// </summary>
		private readonly ImageContextMenuCore core;
		
		private ContextMenu contextMenu;

		private MenuItem wlPresetsMenuItem = null;

		/// <summary>
		/// Created on the first call to getWLPresets and reused after that; wlMenuItem_Click sends
		/// preset clicks to this instance, so getWLPresets must run before any preset item is
		/// clicked.
		/// </summary>
		private ManagePresetsDialogCLR wlPresetManager;

		//**********************************************************************************************************************
		public ImageContextMenu(Object viewer)
		{
			// klass and fileBase together choose the resource bundle that getStringResource reads
			// labels from, so klass must be set before any menu text is looked up.
			klass = java.lang.Class.FromType(GetType());
			// The sink is created before any connect attempt because the constructor may register
			// it as an arbitrator listener when no scheme is ready yet.
			arbitratorPortSink = new ArbitratorPortSink(this);
			InitializeComponent();
			core = new ImageContextMenuCore(this);
			reconfiguring = false;

			this.viewer = (Viewer)viewer;
			// A null viewer leaves the menu unconnected; the first show call then connects,
			// because its viewer differs from the stored null.
			if (viewer != null)
			{
				core.connectViewer((Viewer)viewer);
				// The scheme is null when the viewer's arbitrator is not an InteractionScheme; in
				// that case the items are built later by ArbitratorPortSink.connected.
				if (core.getInteractionScheme() != null)
				{
					createInteractorUI(core.getGroupScheme());
					reconfigureActiveMenuItem();
				}else{
					core.addArbitratorListener(arbitratorPortSink);
				}
			}
            
			// With no interaction scheme, reconfigure only logs a message, so construction still
			// completes.
			reconfigure();
		}

		/** <summary>Arbitrator set port Sink</summary> 
		 */
		private Portal.Listener arbitratorPortSink;
		//==================================
		public class ArbitratorPortSink 
			: Portal.Listener
		{
			
			//==================================
			private ImageContextMenu menu;


			/// <summary>
			/// Called when a pin on the arbitrator port is connected; only a wire that is an
			/// InteractionScheme leads to building the interactor items and checking the active
			/// one.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				if (pin.wire() != null
                    && pin.wire() is InteractionScheme)
				{
					menu.createInteractorUI(menu.core.getGroupScheme());
					menu.reconfigureActiveMenuItem();
				}			
			}

			public virtual void disconnected(Pin pin)
			{

			}
			/// <summary>
			/// Keeps the owning menu; a null owner is rejected with NullReferenceException after
			/// the field is assigned.
			/// </summary>
			public ArbitratorPortSink(ImageContextMenu enclosingInst)
				
			{
				menu = enclosingInst;
				if (enclosingInst == null)
				{
					throw new System.NullReferenceException();
				}
			}
		}

		/// <summary>
		/// A one-slot array shared by all instances, used both as the lock object and as the holder
		/// for the lazily bound locale resource manager.
		/// </summary>
		private static lornevia.util.LocaleResourceManager [] lrm = new lornevia.util.LocaleResourceManager[1] {null};

        private java.lang.Class klass;
		private string fileBase = "lornevia.application.imaging.utilities.ImagingUtilitiesResource";
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// Binding happens under the lock, so concurrent first calls bind the manager only
			// once; later calls return the cached slot.
			lock (lrm)
			{

				if (lrm[0] == null)
				{
                    lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
				}			
			}
			return lrm[0];
		}

		private string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}



        //=================================================
        public virtual lornevia.data.model.DataNode getCurrentImage()
        {
            return core.getCurrentImage();
        }



        public virtual lornevia.data.model.DataNode getCurrentPresentationState()
        {
            return core.getCurrentPresentationState();
        }


        public virtual Viewer getViewer()
        {
            return viewer;
        }


		//==================================================
		private System.ComponentModel.Container components = null;
        private Viewer viewer = null;
		/// <summary>
		/// Guards reconfigure against re-entry: it is true only while reconfigure is running
		/// reconfigureActiveMenuItem.
		/// </summary>
		private bool reconfiguring;
		/// <summary>
		/// Name of the interaction whose item was last checked; it is compared without regard to
		/// case against the scheme's current interaction, so an unchanged state skips the work.
		/// </summary>
		private string current = null;
		//Store the items created for the user configurable menu items.
		private ArrayList interactorMenuItems = new ArrayList();
		/// <summary>
		/// Maps each interactor MenuItem to its interaction name; its keys drive checking and
		/// enabling, while interactorMenuItems drives unchecking.
		/// </summary>
		private HashMap interactorMenuItemToInteraction = new HashMap();
		
		//---------------------------------------------------------------------------------------------
		private void createWLPresetsMenuItem(ContextMenu menu)
		{
            
			// Appends an enabled, localized WL presets entry at the end of the given menu and
			// keeps it in wlPresetsMenuItem.
			wlPresetsMenuItem = new MenuItem();
			menu.MenuItems.Add(wlPresetsMenuItem);
			wlPresetsMenuItem.Text = getStringResource("WidthLevelPresetsContextMenu");
			wlPresetsMenuItem.Enabled = true;
		}

        /// <summary>
        /// Base for click handlers named in configuration: createMenuExtensionItems constructs
        /// subclasses by type name with this menu as the only argument, so each subclass needs a
        /// constructor that takes an ImageContextMenu.
        /// </summary>
        public abstract class ClickEventHandler
        {
            public abstract void handle(System.Object sender, System.EventArgs e);

            public readonly ImageContextMenu contextMenu;

            public ClickEventHandler(ImageContextMenu contextMenu)
            {
                this.contextMenu = contextMenu;
            }
        }

        public class AutoWLClickEventHandler : ClickEventHandler
        { 
            public AutoWLClickEventHandler(ImageContextMenu contextMenu) 
                : base (contextMenu)
            {
            }

            #region ClickEventHandler Members

            /// <summary>
            /// Reaches the private click handler, which a nested class is allowed to call on its
            /// enclosing class.
            /// </summary>
            public override void handle(System.Object sender, System.EventArgs e)
            {
                this.contextMenu.autoWLMenuItem_Click(sender, e);
            }   

            #endregion
        }

        public class DeleteAllClickEventHandler : ClickEventHandler
        {
            public DeleteAllClickEventHandler(ImageContextMenu contextMenu)
                : base(contextMenu)
            {
            }

            #region ClickEventHandler Members

            /// <summary>
            /// Same steps as deleteAllMenuItem_Click: it removes overlays first, then resets the
            /// scheme to its initial interaction.
            /// </summary>
            public override void handle(System.Object sender, System.EventArgs e)
            {
                this.contextMenu.core.deleteOverlays();
                this.contextMenu.core.getInteractionScheme().setInitialInteraction();
            }

            #endregion
        }

		/// <summary>
		/// Discover the global menu items added via ContextMenuExtension resources
		/// </summary>
		/// <param name="menu"></param>
		/// <param name="interactionScheme"></param>
        private void createMenuExtensionItems(ContextMenu menu, InteractionScheme interactionScheme)
        {
            
            //Discover any configured menu items and create the Menu Item
            DataSet[] extensions = (DataSet[])lornevia.util.ConfigHelper.getProperty(interactionScheme.getModel(), ContextMenuExtensions.EXTENSIONS, ContextMenuExtensions.PATH);
            // When no extensions are configured, no extra items are added.
            if (extensions != null)
            {
                for (int i = 0; i < extensions.Length; i++)
                {
                    DataSet extension = extensions[i];
                    
                    MenuItem extensionMenuItem = new MenuItem();
                    menu.MenuItems.Add(extensionMenuItem);
                    // Uses the localized CustomAction label when the extension has no label.
                    extensionMenuItem.Text = extension.getStringAt(ContextMenuExtension.LABELID, 0, getStringResource("CustomAction"));
                    extensionMenuItem.Enabled = true;

                    //Discover any event handers and wire them up
                    String[] eventHandlers = (String[])lornevia.util.ConfigHelper.getProperty(extension, ContextMenuExtension.CLICKEVENTHANDLERS, ContextMenuExtension.CLICKEVENTHANDLER);
                    if (eventHandlers != null)
                    {
                        for (int eventHandlerIndex = 0; eventHandlerIndex < eventHandlers.Length; eventHandlerIndex++)
                        {
                            String eventHandler = eventHandlers[eventHandlerIndex];
                            // Each configured type name is constructed with this menu as argument,
                            // and a null result is skipped; a menu item can get several handlers,
                            // which run in the order they are added.
                            ClickEventHandler intlClickEventHandler = (ClickEventHandler)ContextBroker.construct(eventHandler, new Object[] { this });
                            if (intlClickEventHandler != null)
                            {
                                extensionMenuItem.Click += new EventHandler(intlClickEventHandler.handle);
                            }
                        }
                    }

                    // Extension items go only into interactorMenuItems, so uncheckAllMenuItems
                    // clears them, but they are never checked or enabled by interaction name.
                    interactorMenuItems.add(extensionMenuItem);
                }

            }
        }

		//---------------------------------------------------------------------------------------------
		public virtual String[] getWLPresets()
		{
			String[] wl_presets = null;
			// The manager is created even when no viewer is set, so later preset clicks have an
			// instance to use.
			if (wlPresetManager == null)
			{
				wlPresetManager = new ManagePresetsDialogCLR();
			}
            // Without a viewer no presets can be worked out, so the caller gets null.
            if (this.viewer == null)
            {
                return null;
            }

			// Viewer and modality are set before updatePresets so the preset list matches the
			// current viewer's modality.
			wlPresetManager.setViewer(viewer);
			wlPresetManager.setModality(ViewerInfo.getModality(viewer));
			wlPresetManager.updatePresets();
			wl_presets = wlPresetManager.getWLPresets();
			return wl_presets;
		}        


        private void deleteAllMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            core.deleteOverlays();
            core.getInteractionScheme().setInitialInteraction();
        }

		private void autoWLMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			core.setAutoWL();
		}


		private void wlMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			// The clicked item's text is used as the preset name, so items must carry exactly the
			// names returned by getWLPresets.
			MenuItem wlMenuItem = (MenuItem)sender;
			wlPresetManager.setWLPreset(wlMenuItem.Text);
			
		}



		//--------------------------------------------------------------------------------------
		//public
		public virtual void reconfigure()
		{
			if (core.getInteractionScheme() != null)
			{				
				// A call made while one is already running returns without doing anything.
				if (reconfiguring == false)
				{
					reconfiguring = true;
					reconfigureActiveMenuItem();																	
					reconfiguring = false;
				}
			}
			else {java.lang.System.@out.println("ImageContextMenu failed.  No interaction scheme.");}		
		}



		//----------------------------------------------------
		private void setEnableStates(InteractionScheme.Group interactionGroup)
		{
			// Puts the group's direct items and its subgroups into one list, so each menu item is
			// matched against items and the search recurses into subgroups.
			ArrayList items = new ArrayList();
			items.addAll(interactionGroup.getItems());
			items.addAll(interactionGroup.getSubGroups());
			java.util.Iterator it = interactorMenuItemToInteraction.keySet().iterator();
			while (it.hasNext())
			{
				MenuItem menuItem = (MenuItem) it.next();
				String menInteraction = (String)interactorMenuItemToInteraction.get(menuItem);				
				for (int i =0; i < items.size(); i++)
				{
					if (items.get(i) is InteractionScheme.GroupItem)
					{
						InteractionScheme.GroupItem groupItem = (InteractionScheme.GroupItem)items.get(i);		
						// The item is enabled only when the group item's enable value is exactly
						// 1; the first match at this level decides and stops the scan.
						if (groupItem.getInteractionName().Equals(menInteraction)) 
						{
							menuItem.Enabled = (groupItem.getEnable() == 1);
							break;
						}
					}
					if(items.get(i) is InteractionScheme.Group)
					{
						InteractionScheme.Group group = (InteractionScheme.Group)items.get(i);
						setEnableStates(group);
					}
				}
			}
		}

		//-------------------------------------
		//public
		public virtual void reconfigureActiveMenuItem()
		{
			
			// Acts only when the scheme's current interaction differs from current, ignoring case:
			// current "Zoom" against scheme "zoom" leaves the menu as it is. While current is
			// null, the comparison is against null and is never equal, so the first call goes
			// ahead.
			if ((core != null) && ((core.getInteractionScheme().getCurrentInteraction() != null) && !core.getInteractionScheme().getCurrentInteraction().ToLower().Equals((current) != null?(current).ToLower():(current))))
			{
                // All items are unchecked before the search, so if no item maps to the
                // interaction, nothing ends up checked and current keeps its old value.
                uncheckAllMenuItems();
                string interactor = core.getInteractionScheme().getCurrentInteraction();

			    if (interactor != null)
                {
                    MenuItem menuItem = null;
                    bool foundInteractor = false;
                    java.util.Iterator it = interactorMenuItemToInteraction.keySet().iterator();

                    while (it.hasNext() && !foundInteractor)
                    {
                        menuItem = (MenuItem)it.next();
                        // This match is exact and case-sensitive, unlike the test above.
                        if (((string)interactorMenuItemToInteraction.get(menuItem)).Equals(interactor))
                        {
                            foundInteractor = true;
                        }
                    }

                    // menuItem still holds the last key visited, and that key is the match because
                    // the loop stops as soon as foundInteractor is set.
                    if (foundInteractor)
                    {
                        current = interactor;
                        menuItem.Checked = true;
                    }
                }

            }
		}


		/// <param name="viewer"></param>
		/// <param name="e"></param>
		//======================================================================================
		//public
		public virtual void show(System.Object viewer, MouseEvent e)
		{
			// A reference comparison: a different viewer object reconnects the core and rebuilds
			// the interactor items, while the same viewer only refreshes enable states from its
			// group scheme.
			if ((Viewer)viewer != this.viewer)
			{
				this.viewer = (Viewer)viewer;
                core.connectViewer((Viewer)viewer);
				if (core.getInteractionScheme() != null)
				{
					createInteractorUI(core.getGroupScheme());
					reconfigureActiveMenuItem();
				}else{
					core.addArbitratorListener(arbitratorPortSink);
				}
			}else{
				// Otherwise just update the interactor states
				setEnableStates(core.getGroupScheme());
			}

			// Presets are refreshed on every show, whether or not the viewer changed.
			reconfigureWLPresetsMenu();

            Viewer.Cell cell = e.cell();
            // Mouse coordinates are relative to the cell, so the cell's location is added to get
            // viewer coordinates; a cell at (200, 0) and a click at (15, 40) give (215, 40).
            Point pos = new Point(e.getCellX() + cell.getLocation().x, e.getCellY() + cell.getLocation().y);
			contextMenu.Show((Control)viewer, pos);
			
		}

		//---------------------------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		//---------------------------------------------------------------------------------------------
		private void InitializeComponent()
		{
			//	
			// contextMenu
			//	
			this.contextMenu = new System.Windows.Forms.ContextMenu();
		}



		//-------------------------------------
		private void uncheckAllMenuItems()
		{
			for(int i=0; i < interactorMenuItems.size(); i++)
			{
				MenuItem menuItem = (MenuItem)interactorMenuItems.get(i);
				menuItem.Checked = false;
			}
		}
	}
}
