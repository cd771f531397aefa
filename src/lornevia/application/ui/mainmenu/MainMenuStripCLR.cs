/*
 * Renders the application main menu as a Windows Forms MenuStrip inside a user control and keeps
 * it in step with a DataSet model held by a MainMenuCore object, to which the public MainMenu
 * methods delegate. The core reports changes through MainMenuSink. A reconfigure event fires a
 * one-shot that rebuilds the strip from the normalized model and then applies visibility, a
 * visibility event only toggles the strip, and an item event finds the matching control through
 * its Tag and restyles it. Each built item keeps its model DataSet in Tag, so a click goes back to
 * the core as that model item. Mouse and drop-down handlers share two lists that decide each
 * top-level item's text colour.
 */
namespace lornevia.application.ui.mainmenu
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using com.ms.vjsharp.cor;

    using lornevia.core;
    using lornevia.data.model;
    using lornevia.util;
    using lornevia.application.ui.utilities;
    using lornevia.application.ui.mainmenu.events;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;

    using lornevia.toolkit;

    /**
     * The MainMenuStripCLR provides a .NET GUI appearance using Windows Forms for the application main menu.
     */
    [JavaInterfaces("1;lornevia/application/ui/mainmenu/MainMenu;")]
    public class MainMenuStripCLR : UserControl, MainMenu
    {
        /**
		 *  the visibility watcher listener <BR>
		 */
        private VisibilityWatcher.Listener visibilityWatcherListener;

        /// <summary>
        /// Orders model item DataSets by their integer index attribute, read with a default of 0,
        /// and returns -1, 0 or 1. Example: indexes 2 and 5 give -1, 5 and 2 give 1, and an item
        /// with no index ties with one whose index is 0.
        /// </summary>
        [JavaInterfaces("1;System/Collections/IComparer;"), JavaFlags(34), InnerAttribute()]
        private class MenuItemComparer : IComparer
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private MainMenuStripCLR owner;

            public virtual int Compare(Object o1, Object o2)
            {
                int index1 = ((DataSet) o1).getIntAt(MainMenu.Model.Item.index, 0, 0);
                int index2 = ((DataSet) o2).getIntAt(MainMenu.Model.Item.index, 0, 0);
                int order;

                if (index1 < index2)
                    order = -1;
                else
                {
                    checked
                    {
                        // This branch is reached only when index1 >= index2, so equal indexes give
                        // 0 and a larger first index gives 1.
                        order = (sbyte) (index1 <= index2 ? 0 : 1);
                    }
                }
                return order;
            }

            [JavaFlags(2)]
            public MenuItemComparer(MainMenuStripCLR a)
            {
                this.owner = a;
                if (a == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass(a);
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        /// <summary>
        /// Forwards visibility-watcher notifications to updateVisibility; the boolean argument is
        /// ignored because the strip's state is recomputed from the model.
        /// </summary>
        [JavaInterfaces("1;lornevia/application/ui/utilities/VisibilityWatcher+Listener;"), JavaFlags(32), InnerAttribute()]
        public class VisibilityWatcherSink : VisibilityWatcher.Listener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private MainMenuStripCLR owner;

            public virtual void visible(bool visible)
            {
                this.owner.updateVisibility();
            }

            public VisibilityWatcherSink(MainMenuStripCLR a)
            {
                this.owner = a;
                if (a == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass(a);
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        [JavaInterfaces("1;lornevia/application/ui/mainmenu/events/MainMenuListener;"), JavaFlags(32), InnerAttribute()]
        public class MainMenuSink : MainMenuListener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private MainMenuStripCLR owner;

            /// <summary>
            /// Dispatches core events by runtime type, and any other MainMenuEvent subclass is
            /// ignored. An item event carries the model DataSet whose control is restyled in place
            /// without a rebuild.
            /// </summary>
            public virtual void occurred(MainMenuEvent e)
            {
                if (e is MainMenuReconfigureEvent)
                    this.owner.reconfigure();
                else if (e is MainMenuVisibilityEvent)
                    this.owner.updateVisibility();
                else if (e is MainMenuItemEvent)
                    this.owner.updateMenuItem(((MainMenuItemEvent) e).getMenuItem());
            }

            public MainMenuSink(MainMenuStripCLR a)
            {
                this.owner = a;
                if (a == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass(a);
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        /// <summary>
        /// Work handed to WorkProcedure by reconfigure; run calls updateMainMenu and then
        /// updateVisibility and does not use its data argument.
        /// </summary>
        [JavaInterfaces("1;lornevia/application/core/utilities/WorkProcedure+OneShotListener;"), InnerAttribute(), JavaFlags(32)]
        public class ReconfigureOneShot : WorkProcedure.OneShotListener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private MainMenuStripCLR owner;

            public virtual void run(object data)
            {
                this.owner.updateMainMenu();
                this.owner.updateVisibility();
            }

            public ReconfigureOneShot(MainMenuStripCLR a)
            {
                this.owner = a;
                if (a == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass(a);
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        /**
		 *  the service log <BR>
		 */
        private readonly lornevia.application.core.interfaces.Logger logger;

        /**
		 *  the core <BR>
		 */
        private readonly MainMenuCore core;

        /**
		 *  the main menu event sink <BR>
		 */
        private readonly MainMenuListener mainMenuSink;

        /**
		 *  the visibility watcher <BR>
		 */
        private VisibilityWatcher visibilityWatcher;

        /**
		 *  the reconfigure one shot <BR>
		 */
        private WorkProcedure.OneShotListener reconfigureOneShot;

        /// <summary>
        /// Top-level items the pointer is over, kept free of duplicates by the enter and leave
        /// handlers and read by updateMenuItemForeColor.
        /// </summary>
        private ArrayList mouseIn;

        /// <summary>
        /// Top-level items whose drop-down is open, kept the same way as mouseIn.
        /// </summary>
        private ArrayList dropDownOpen;

        /**
		 *  the top level parent <BR>
		 */
        private System.Windows.Forms.Form topLevel;

        /**
		 *  the framework main menu <BR>
		 */
        private System.Windows.Forms.MenuStrip mainMenu;

        /**
		 *  the menu item handlers <BR>
		 */
        private readonly EventHandler menuItemClickHandler, menuItemMouseEnterHandler, menuItemMouseLeaveHandler;

        /// <summary>
        /// Each handler delegate is created once in the constructor, and the same instances are
        /// used for every += and -=, so the unsubscribing in clearMenu and updateMainMenu matches
        /// the original subscription.
        /// </summary>
        private readonly EventHandler menuItemDropDownOpenedHandler, menuItemDropDownClosedHandler;

        private readonly Postmaster postmaster;

        /**
         * Required field.
         */
        private System.ComponentModel.Container components = null;

		/**
		 * Constructor for the framework main menu <BR>
		 */
		public MainMenuStripCLR()
		{
            // Sinks and handler delegates are created before InitializeComponent and the core, so
            // every listener exists by the time it is registered below.
            visibilityWatcherListener = new VisibilityWatcherSink(this);
            mainMenu = new MenuStripClickThrough();
            menuItemClickHandler = menuItem_Click;
            menuItemMouseEnterHandler = menuItem_MouseEnter;
            menuItemMouseLeaveHandler = menuItem_MouseLeave;
            menuItemDropDownOpenedHandler = menuItem_DropDownOpened;
            menuItemDropDownClosedHandler = menuItem_DropDownClosed;

            mainMenuSink = new MainMenuSink(this); 
            reconfigureOneShot = new ReconfigureOneShot(this);

			InitializeComponent();

			logger = Log.getLogger(this);
			logger.info("MainMenuStripCLR instantiation started.");

            // The postmaster is fetched from the context object bound to the imaging context name;
            // the cast to ContextAspectFactory assumes that object also implements it.
            ContextAspect contextAspect = (ContextAspect) ContextBroker.bindToObject("#ImagingContext");

			postmaster = (Postmaster) ((ContextAspectFactory) contextAspect).get("#Postmaster");
            
			// The core is given this control and is created before any listener is added to it.
			this.core = new MainMenuCore(this);

			visibilityWatcher = new VisibilityWatcher(this);

		    mouseIn = new ArrayList();
		    dropDownOpen = new ArrayList();

			// Registering the sink routes the core's reconfigure, visibility and item events into
			// this control.
			this.core.addListener(this.mainMenuSink);
			visibilityWatcher.addListener(this.visibilityWatcherListener);
        
			Controls.Add(mainMenu);
			mainMenu.BackColor = Color.Black;			// Necessary for docking to an edge - if not set the MainMenu disappears and the FrameworkControl looks wrong
			mainMenu.ForeColor = Color.Gainsboro;

			logger.info("MainMenuStripCLR instantiation completed.");
		}

		/**
		 * Clean up any resources being used.
		 *
		 * @param disposing Was this function invoked by the Dispose() function?
		 */
		[JavaFlags(4)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// The listener, port and model methods below all pass straight through to the core, which
        /// owns the model and the listener lists.
        /// </summary>
        public virtual void addListener(MainMenuListener listener)
        {
            this.core.addListener(listener);
        }

        public virtual void removeListener(MainMenuListener listener)
        {
            this.core.removeListener(listener);
        }

        public virtual java.util.Iterator ports()
        {
            return this.core.ports();
        }

        public virtual Port port(string name)
        {
            Port port;
            port = this.core.port(name);
            return port;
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
            core.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            core.removeListener(listener);
        }

        public virtual lornevia.data.model.DataSet getModel()
        {
            return this.core.getModel();
        }

        public virtual void setModel(lornevia.data.model.DataSet model)
        {
            this.core.setModel(model);
        }

        /**
         * Reconfigure the main menu from the Model. The main menu is first disabled
         * and deconfigured. Then the Model is examined and items added from it to
         * the main menu. The process is then complete and the menu is re-enabled.
         *
         */
        private void reconfigure()
        {
            // This does not rebuild directly: fireOneShot is given the ReconfigureOneShot, whose
            // run performs updateMainMenu and updateVisibility.
            WorkProcedure.fireOneShot(this.reconfigureOneShot);
        }

        /**
		 * Update the index properties of the visible Controls to reflect the current
		 * configuration of the main menu.
		 */
		private void updateMainMenu()
		{
			if (mainMenu == null)
			{
				return;
			}

			int topLevelItemCount = 0;
			// The normalized model is read here, not getModel(). With no normalized model or no
			// item sequence, topLevelItemCount stays 0 and the whole strip is cleared at the end.
			if (core.getNormalizedModel() != null)
			{
				SequenceAttribute items = (SequenceAttribute) core.getNormalizedModel().get(MainMenu.Model.item);
				
				if (items != null)
				{
					topLevelItemCount = items.size();

					// Exclude separators from the concrete ToolStripItemCollection so they don't get sorted as items to place in the list
					int separators = 0;
					// The first pass counts separators (style exactly "separator", default
					// "normal") so the non-separator list can be sized and matched against the
					// strip.
					for (int i = 0; i < topLevelItemCount; i++)
					{
						if (items.get(i).getStringAt(MainMenu.Model.Item.style, 0, "normal").Equals("separator"))
						{
							separators++;
						}
					}

					ArrayList menuItems = new ArrayList(topLevelItemCount - separators);
					for (int i = 0; i < topLevelItemCount; i++)
					{
						if (items.get(i).getStringAt(MainMenu.Model.Item.style, 0, "normal").Equals("separator"))
						{
							continue;
						}
						menuItems.Add(items.get(i));
					}
					// menuItems now holds only real entries, sorted by index; position i in it is
					// bound to position i in the strip below.
					menuItems.Sort(new MenuItemComparer(this));

					// Remove separators from the concrete ToolStripItemCollection as this will be rebuilt below
					for (int j = mainMenu.Items.Count - 1; j >= 0; j--)
					{
						// Walking backwards means removing a separator does not shift the entries
						// still to be visited, so the strip ends up holding only menu items.
						object item = mainMenu.Items[j];
						if (item is ToolStripSeparator)
						{
							mainMenu.Items.Remove((ToolStripItem) item);
						}
					}

					// Negative when the strip holds fewer items than the model's non-separator
					// entries, positive when it holds more. Separators were already removed from
					// the strip above, so only menu items are counted. Example: 3 strip items, 5
					// model entries and 1 separator gives 3 - (5 - 1) = -1, so one new item is
					// added.
					int excessCount = mainMenu.Items.Count - (topLevelItemCount - separators);
					if (excessCount < 0)
					{
						// Add more ToolStripMenuItems if we don't have enough
						for (int i = 0; i < -excessCount; i++)
						{
							// New top-level items get all five handlers, unlike the sub-items
							// built in fillMenu, which get only Click.
							ToolStripMenuItem toolStripMenuItem = getMenuItem();
							if (toolStripMenuItem == null)
								continue;
							
							toolStripMenuItem.Click += menuItemClickHandler;
							toolStripMenuItem.MouseEnter += menuItemMouseEnterHandler;
							toolStripMenuItem.MouseLeave += menuItemMouseLeaveHandler;
							toolStripMenuItem.DropDownOpened += menuItemDropDownOpenedHandler;
							toolStripMenuItem.DropDownClosed += menuItemDropDownClosedHandler;
							mainMenu.Items.Add(toolStripMenuItem);
						}
					}
					else if (excessCount > 0)
					{
						// Remove excess ToolStripMenuItems if we have too many
						for (int i = 0; i < excessCount; i++)
						{
							// Surplus items are taken from the front of the strip, and each is
							// detached, unhooked, emptied of its sub-items and disposed. The items
							// that remain are reused and restyled below, whatever model entry they
							// showed before.
							ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem) mainMenu.Items[0];
							if (toolStripMenuItem == null)
								continue;

							mainMenu.Items.Remove(toolStripMenuItem);

							toolStripMenuItem.Click -= menuItemClickHandler;
							toolStripMenuItem.MouseEnter -= menuItemMouseEnterHandler;
							toolStripMenuItem.MouseLeave -= menuItemMouseLeaveHandler;
							toolStripMenuItem.DropDownOpened -= menuItemDropDownOpenedHandler;
							toolStripMenuItem.DropDownClosed -= menuItemDropDownClosedHandler;
							clearMenu(toolStripMenuItem);
							toolStripMenuItem.Dispose();
						}
					}
					
					// The strip and the sorted list now have equal counts, so item i is bound to
					// entry i and restyled, and its drop-down is rebuilt from scratch by clearMenu
					// and then fillMenu.
					for (int i = 0; i < menuItems.Count; i++)
					{
						DataSet modelItem = (DataSet) menuItems[i];

						// The separator test reads the same sorted entry that the item refers to.
						if (modelItem.getStringAt(MainMenu.Model.Item.style, 0, "normal").Equals("separator"))
						{
							continue;
						}

						ToolStripMenuItem menuItem = (ToolStripMenuItem) mainMenu.Items[i];
						modifyMenuItem(menuItem, modelItem);

						/// if present then fill menu item with its sub items
						SequenceAttribute subItems = (SequenceAttribute) modelItem.get(MainMenu.Model.item);
						clearMenu(menuItem);
						fillMenu(menuItem, subItems);
					}
					
					// Insert any separators previously excluded from handling the accurate insertion of the whole list
					ArrayList allItems = new ArrayList(topLevelItemCount);
					// Separators are re-inserted at their position in the full list, sorted the
					// same way. Inserting in ascending order puts each one at its final index.
					// Example: sorted entries A, separator, B leave the strip as A, B, and
					// inserting at 1 gives A, separator, B.
					for (int i = 0; i < topLevelItemCount; i++)
					{
						allItems.Add(items.get(i));
					}
					allItems.Sort(new MenuItemComparer(this));
					for (int i = 0; i < topLevelItemCount; i++)
					{
						DataSet modelItem = (DataSet) allItems[i];
						if (modelItem.getStringAt(MainMenu.Model.Item.style, 0, "normal").Equals("separator"))
						{
							ToolStripSeparator toolStripSeparator = new ToolStripSeparator();
							mainMenu.Items.Insert(i, toolStripSeparator);
						}
					}
				}
			}
			// This is reached with 0 when the model has no items, or has no normalized model or
			// item sequence; every item is then unhooked and disposed.
			if (topLevelItemCount == 0)
			{
				clearMenu(mainMenu);
			}
        }

        /// <summary>
        /// Unhooks all five handlers from each top-level item, empties and disposes it, then clears
        /// the strip. The items are first copied to an array, so the loop does not enumerate the
        /// live collection while items are disposed.
        /// </summary>
        private void clearMenu(MenuStrip menu)
        {
            ToolStripItemCollection items = menu.Items;
            ToolStripItem[] itemArray = new ToolStripItem[items.Count];
            items.CopyTo(itemArray, 0);
            IEnumerator itemEnumerator = itemArray.GetEnumerator();

            while (itemEnumerator.MoveNext())
            {
                object item = itemEnumerator.Current;
                if (item is ToolStripMenuItem)
                {
                    ((ToolStripMenuItem)item).Click -= menuItemClickHandler;
                    ((ToolStripMenuItem)item).MouseEnter -= menuItemMouseEnterHandler;
                    ((ToolStripMenuItem)item).MouseLeave -= menuItemMouseLeaveHandler;
                    ((ToolStripMenuItem)item).DropDownOpened -= menuItemDropDownOpenedHandler;
                    ((ToolStripMenuItem)item).DropDownClosed -= menuItemDropDownClosedHandler;

                    clearMenu((ToolStripMenuItem) item);
                    ((ToolStripMenuItem)item).Dispose();
                }
            }

            menu.Items.Clear();
        }

        /// <summary>
        /// Recursively removes the Click handler from nested menu items and clears each drop-down
        /// list, deepest first. Separators are dropped only by the Clear call, and no item here is
        /// disposed.
        /// </summary>
        private void clearMenu(ToolStripMenuItem mItem)
        {
            ToolStripItemCollection items = mItem.DropDownItems;

            IEnumerator itemEnumerator = items.GetEnumerator();

            while (itemEnumerator.MoveNext())
            {
                object item = itemEnumerator.Current;
                if (item is ToolStripMenuItem)
                {
                    ((ToolStripMenuItem) item).Click -= this.menuItemClickHandler;
                    this.clearMenu((ToolStripMenuItem) item);
                }
            }

            mItem.DropDownItems.Clear();
        }

        /// <summary>
        /// Builds a drop-down from a model sequence. Entries are sorted by index; separators become
        /// ToolStripSeparator, and the rest become menu items that are styled by modifyMenuItem,
        /// filled recursively and hooked for Click only. A null sequence leaves the drop-down
        /// empty.
        /// </summary>
        private void fillMenu(ToolStripMenuItem mItem, SequenceAttribute items)
        {
            if (items != null)
            {
                ArrayList list = new ArrayList(items.size());
                for (int i = 0; i < items.size(); i++)
                {
                    list.Add(items.get(i));
                }

                list.Sort(new MenuItemComparer(this));
                
                for (int i = 0; i < list.Count; i++)
                {
                    DataSet wItem = (DataSet) list[i];

                    ToolStripItem wChildItem = null;

                    if (wItem.getStringAt(MainMenu.Model.Item.style, 0, "normal").Equals("separator"))
                    {
                        wChildItem = new ToolStripSeparator();
                    }
                    else
                    {
                        wChildItem = getMenuItem();
                        modifyMenuItem((ToolStripMenuItem) wChildItem, wItem);

                        /// if present then fill menu item with its sub items
                        SequenceAttribute subItems = (SequenceAttribute) wItem.get(MainMenu.Model.item);
                        fillMenu((ToolStripMenuItem) wChildItem, subItems);

                        wChildItem.Click += menuItemClickHandler;
                    }

                    mItem.DropDownItems.Add(wChildItem);
                }
            }
        }

		/**
		 * Update a MenuItem (object in the framework configured menu) from a DataSet (model/schema object)
		 * 
		 * @param menuItem
		 * @param item
		 */
		private void modifyMenuItem(ToolStripMenuItem menuItem, DataSet item)
		{
			// Visible defaults to 1 when the key is absent, and checked and disabled default to 0,
			// so a bare entry is shown, unchecked and enabled. setEnabled also applies the enabled
			// state to every nested menu item.
			menuItem.Visible = item.getIntAt(MainMenu.Model.visible, 0, 1) == 1;

			menuItem.Checked = item.getIntAt(MainMenu.Model.Item.@checked, 0, 0) != 0;

			setEnabled(menuItem, item.getIntAt(MainMenu.Model.Item.disabled, 0, 0) == 0);

			// An empty image name means text only. Otherwise the image is loaded, and a failed
			// load still leaves ImageAndText with no image.
			string image = item.getStringAt(MainMenu.Model.Item.image, 0, "");
			if (image.Equals(""))
			{
				menuItem.DisplayStyle = ToolStripItemDisplayStyle.Text;
			}
			else
			{
				menuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
				setImage(menuItem, image);
			}

			menuItem.MergeIndex = item.getIntAt(MainMenu.Model.Item.index, 0, 0);

			// Tag holds the model DataSet, and click handling and getMenuItemByTag depend on it.
			menuItem.Tag = item;

            // The shortcut must be a name defined in the Shortcut enum: Enum.IsDefined is checked
            // first, and the parsed value is cast to Keys. Any other string clears the shortcut
            // and logs an error, while an absent shortcut key clears it without logging.
            if (item.contains(MainMenu.Model.Item.shortcut))
            {
                string shortcutKey = item.getStringAt(MainMenu.Model.Item.shortcut, 0, "");
                if (Enum.IsDefined(typeof(Shortcut), shortcutKey))
                {
                    System.Windows.Forms.Keys shortcutKeys = (System.Windows.Forms.Keys)Enum.Parse(typeof(Shortcut), shortcutKey, true);
                    menuItem.ShortcutKeys = shortcutKeys;
                    menuItem.ShowShortcutKeys = true;
                }
                else
                {
                    menuItem.ShortcutKeys = Keys.None;
                    menuItem.ShowShortcutKeys = false;
                    logger.error("Shortcut Key: " + shortcutKey + " is not windows compatible. (No space/+/-)");
                }
            }
            else
            {
                menuItem.ShortcutKeys = Keys.None;
                menuItem.ShowShortcutKeys = false;
            }

            // This style comparison ignores case. The text falls back to the UnknownMenuItem
            // string resource.
            if (string.Equals(item.getStringAt(MainMenu.Model.Item.style, 0, "normal"), "separator", StringComparison.OrdinalIgnoreCase))
            {
                menuItem.Text = "-";
            }
            else
            {
                menuItem.Text = item.getStringAt(MainMenu.Model.Item.text, 0, MainMenuCore.getStringResource("UnknownMenuItem"));
            }
		}

		/**
         * Set the enabled property of the specified menu item and all its sub menu items.
         * 
         * @param menuItem
         * @param enabled
         */
        public virtual void setEnabled(ToolStripMenuItem menuItem, bool enabled)
        {
            // Recursion walks the drop-down items depth first and skips separators; a null item is
            // ignored.
            if (menuItem == null)
            {
                return;
            }
            menuItem.Enabled = enabled;

            IEnumerator wItemEnumerator = menuItem.DropDownItems.GetEnumerator();

            while (wItemEnumerator.MoveNext())
            {
                object item = wItemEnumerator.Current;
                if (!(item is ToolStripMenuItem))
                    continue;
                
                setEnabled((ToolStripMenuItem) item, enabled);
            }
        }

		/**
		 * Sets the winform image for the MenuItem using an image given as a Resource Name
		 * <BR>
		 * @param menuItem menu item to set the image for
		 * @param image resource name of image to load
		 */
		public virtual void setImage(ToolStripMenuItem menuItem, string image)
		{
			Image wImage = null;

			try
			{
			    // The resource named by image is read into a stream. Any exception leaves wImage
			    // null, so an existing image on the item is replaced by none. The console message
			    // is written only for a non-null name.
			    InputMemoryStream stream = new InputMemoryStream(null, ResourceHandler.asResource(image));
                wImage = Image.FromStream(stream);
			}
			catch (Exception e)
			{
                if (image != null)
                {
                    System.Console.WriteLine("Could not find MenuStrip image [" + image + "].");
                }
			}

            menuItem.Image = wImage;
		}

		/**
		 * Update the visibility of the widget
		 */
		private void updateVisibility()
		{
            // The strip is shown only when a model exists and its visible value, default 1, is
            // non-zero.
            bool visibility = (getModel() != null) &&
                (getModel().getIntAt(MainMenu.Model.visible, 0, 1) != 0);

            mainMenu.Visible = visibility;
		}

		/**
		 * Update a MenuItem. This takes a model object and finds its corresponding control
		 * in the framework main menu and calls modifyMenuItem to update it.
		 */
		private void updateMenuItem(DataSet item)
        {
			// Only the first control whose Tag is the same object as item is restyled; if none
			// matches, nothing changes.
			if (mainMenu != null)
			{
				ToolStripMenuItem toolStripMenuItem = getMenuItemByTag(mainMenu.Items, item);
				if (toolStripMenuItem != null)
				{
					modifyMenuItem(toolStripMenuItem, item);
				}
			}
		}

		/**
		 * Find a MenuItem in the framework main menu that matches the given 'tag', that in turn matches
		 * the given model object
		 *
		 * @returns the MenuItem that was found
		 */
		private ToolStripMenuItem getMenuItemByTag(ToolStripItemCollection items, DataSet item)
		{
			// Depth-first search: each menu item is tested before its drop-down is searched, and
			// separators are skipped. Matching is by reference, so an equal but different DataSet
			// is not found.
			IEnumerator itemsEnum = items.GetEnumerator();
			while (itemsEnum.MoveNext())
			{
				object o = itemsEnum.Current;
				
				if (!(o is ToolStripMenuItem))
				{
					continue;
				}

				ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem) o;

				if (ReferenceEquals(toolStripMenuItem.Tag, item))
				{
					return toolStripMenuItem;
				}

				if (toolStripMenuItem.HasDropDownItems)
				{
					toolStripMenuItem = getMenuItemByTag(toolStripMenuItem.DropDownItems, item);
					if (toolStripMenuItem != null)
					{
						return toolStripMenuItem;
					}
				}
			}
			return null;
		}

        private ToolStripMenuItem getMenuItem()
        {
            return new ToolStripMenuItem();
        }

		/**
		 * Respond to events on the framework Main Menu and let the Core handle them
		 * <BR>
		 * @param sender
		 * @param e
         */
        private void menuItem_Click(object sender, System.EventArgs e)
        {
            // Sender and Tag are cast without checks. After three trace lines, the model DataSet
            // stored by modifyMenuItem is handed to the core's itemSelected.
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            DataSet item = (DataSet)menuItem.Tag;
            System.Diagnostics.Trace.WriteLine("menuItem_Click: " + menuItem.ToString() + " Enabled: " + menuItem.Enabled);
            System.Diagnostics.Trace.WriteLine("menuItem_Click: " + menuItem.ToString() + " Visible: " + menuItem.Visible);
            System.Diagnostics.Trace.WriteLine("menuItem_Click: " + menuItem.ToString() + " Disposed: " + menuItem.IsDisposed);
            core.itemSelected(item);
        }

        private void menuItem_MouseEnter(object sender, System.EventArgs e)
        {
            // The lists act as sets, and these checks keep each item in them at most once.
            if (!mouseIn.Contains(sender))
            {
                mouseIn.Add(sender);
            }
            updateMenuItemForeColor((ToolStripMenuItem)sender);
        }

        private void menuItem_MouseLeave(object sender, System.EventArgs e)
        {
            if (mouseIn.Contains(sender))
            {
                mouseIn.Remove(sender);
            }
            updateMenuItemForeColor((ToolStripMenuItem)sender);
        }

        private void menuItem_DropDownOpened(object sender, System.EventArgs e)
        {
            if (!dropDownOpen.Contains(sender))
            {
                dropDownOpen.Add(sender);
            }
            updateMenuItemForeColor((ToolStripMenuItem)sender);
        }

        private void menuItem_DropDownClosed(object sender, System.EventArgs e)
        {
            if (dropDownOpen.Contains(sender))
            {
                dropDownOpen.Remove(sender);
            }
            updateMenuItemForeColor((ToolStripMenuItem)sender);
        }

        private void updateMenuItemForeColor(ToolStripMenuItem menuItem)
        {
            // An item is drawn black while hovered or while its drop-down is open, and Gainsboro
            // otherwise, which matches the strip's foreground.
            if (mouseIn.Contains(menuItem) || dropDownOpen.Contains(menuItem))
            {
                menuItem.ForeColor = Color.Black;
            }
            else
            {
                menuItem.ForeColor = Color.Gainsboro;
            }
        }

		/**
		 * Method InitializeComponent
		 *  method InitializeComponent.
		 */
		private void InitializeComponent()
		{
			Name = "MainMenuStripCLR";
			Size = new System.Drawing.Size(1, 1);
		}
	}
}
