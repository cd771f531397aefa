// -[ NAMESPACE ]-
using System;
using System.Windows.Forms;
using System.ComponentModel;

using System.Collections;

using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.ui.utilities;
using lornevia.application.ui.mainmenu.events;
using lornevia.data.model;
using lornevia.toolkit;



namespace lornevia.application.ui.mainmenu {

/// <summary>
/// Windows Forms control that implements MainMenu by forwarding the port, model and listener calls
/// to MainMenuCore. It mirrors the core's normalized model into a System.Windows.Forms.MainMenu
/// attached to the top-level form. Core events arrive through MainMenuSink, and a full rebuild is
/// deferred through a one-shot work procedure.
/// </summary>
public class MainMenuCLR 
   : System.Windows.Forms.UserControl
   , MainMenu
   //    published  notation: "Port interface for accessing application controls." derivesFrom "Actor, Portal, Viewable"
{

private VisibilityWatcher.Listener visibilityWatcherListener;

/// <summary>
/// Menu item that carries the model DataSet it was built from; menuItem_Click and getMenuItemByTag
/// both depend on this tag. The constructor argument is used only for a GetType call.
/// </summary>
private class TagMenuItem  :  MenuItem {
   // set and get a object for this item.
   public virtual void set_Tag( Object tag_ ) { this.tag = tag_; }
   public virtual Object get_Tag() { return this.tag; }
   private Object tag;
   public TagMenuItem( MainMenuCLR a ) {
      a.GetType(); // make sure we have a pointer for inner class
      tag = null;
   }
}




/// <summary>
/// The core owns the listener list and fires the events.
/// </summary>
public virtual void addListener( MainMenuListener listener ) {
   core.addListener( listener );
}

public virtual void removeListener( MainMenuListener listener ) {
   core.removeListener( listener );
}

#region Implementation of the mainmenu.MainMenu interface and its ancestor interfaces
//--------------------
// Implementation
//--------------------
   public virtual java.util.Iterator ports() {
      return core.ports();
   }
   
   public virtual lornevia.core.Port port( String name ) {
      return core.port( name );
   }
   
   public virtual void  addPort( lornevia.core.Port.Definition defn ) {
      core.addPort( defn );
   }
   
   public virtual bool  containsPort( String role ) {
      return core.containsPort( role );
   }
   
   public virtual void  clear() {
      core.clear();
   }
   
   public virtual void  addListener( lornevia.core.Portal.Listener listener ) {
            core.addListener( listener );
   }
   
   public virtual void  removeListener( lornevia.core.Portal.Listener listener ) {
            core.removeListener( listener );
   }
   
   public virtual lornevia.data.model.DataSet  getModel() {
      return core.getModel();
   }
   
   public virtual void  setModel( lornevia.data.model.DataSet model ) {
      core.setModel( model );
   }
   
#endregion


/// <summary>
/// Hands the work to WorkProcedure.fireOneShot instead of rebuilding here; the rebuild itself runs
/// in ReconfigureOneShot.run.
/// </summary>
private void reconfigure() {
   lornevia.application.core.utilities.WorkProcedure.fireOneShot(
      this.reconfigureOneShot
      );
}

/// <summary>
/// Top-level items are reused in place. The collection is grown or shrunk at its end to match the
/// model's item count, and then each item is updated and its submenu is rebuilt from scratch.
/// </summary>
private void updateMainMenu() {
   if ( mainMenu == null ) {
      
      return;
   }
   
   // add/remove items
   int newLen = 0;
   if ( core.getNormalizedModel() != null ) {
      SequenceAttribute items = (SequenceAttribute)core.getNormalizedModel().get(
               MainMenu.Model.item
            );
      if ( items != null ) {
         newLen = items.size();
         ArrayList newItems = new ArrayList( newLen );
         for ( int i = 0; i < newLen; i++ ) {
            newItems.Add( items.get( i ) );
         }
         // Sorting by index makes position i in the menu match the i-th item in index order.
         newItems.Sort( new MenuItemComparer( this ) );
         
         int deltaLen = mainMenu.MenuItems.Count - newLen;
         if ( deltaLen < 0 ) {        // need more
            for ( int i = 0; i < -deltaLen; i++ ) {
               System.Windows.Forms.MenuItem mi = getMenuItem();
               mi.Click += new System.EventHandler( menuItem_Click );
               mainMenu.MenuItems.Add( mi );
            }
         } else if ( deltaLen > 0 ) { // too many
            for ( int i = 0; i < deltaLen; i++ ) {
               // Always reads position newLen because each Remove shifts later items down. For
               // example, with 5 current items and 3 wanted, the item at index 3 is removed twice.
               System.Windows.Forms.MenuItem mi = mainMenu.MenuItems[ newLen ];
               mi.Click -= new System.EventHandler( menuItem_Click );
               clearMenu(  mi  );
               discardMenuItem( mi );
               mainMenu.MenuItems.Remove( mi );
            }
         }
         
         // update items
         for ( int i = 0; i < newLen; i++ ) {
            DataSet templateItem = (DataSet)newItems[ i ];
            // The cast holds because this class adds only items obtained from getMenuItem.
            TagMenuItem mi = (TagMenuItem)mainMenu.MenuItems[ i ];
            modifyMenuItem(  mi, templateItem  );
            
            // get menu items
            SequenceAttribute subItems =
               (SequenceAttribute)templateItem.get(
               MainMenu.Model.item
               );
            clearMenu(  mi  );
            fillMenu(  mi, subItems  );
         }
      }
   }

   // newLen stays 0 when the normalized model or its item sequence is null, or when the sequence
   // is empty; in every one of these cases all items are removed.
   if ( newLen == 0 ) {
      clearMenu( mainMenu );
   }
}

/// <summary>
/// Works depth first. It unhooks the click handler, clears each child's own submenu, returns the
/// child to the shared pool and then empties the collection. The menu passed in is not pooled here;
/// the caller handles that.
/// </summary>
private void  clearMenu(
      System.Windows.Forms.Menu menu
      ) {
   System.Windows.Forms.Menu.MenuItemCollection items = menu.MenuItems;
   foreach ( MenuItem item in items ) {
      item.Click -= new System.EventHandler(this.menuItem_Click);
      clearMenu( item );
      discardMenuItem( item );
   }
   menu.MenuItems.Clear();
}

/// <summary>
/// Creates new items in index order and fills each one's nested "item" sequence before hooking its
/// click handler and adding it. A null sequence leaves the menu empty.
/// </summary>
private void  fillMenu(
      System.Windows.Forms.Menu menu,
      SequenceAttribute items
      ) {
   if ( items == null ) {
      
      return;
   }

   // sort list
   ArrayList newItems = new ArrayList( items.size() );
   for ( int i = 0; i < items.size(); i++ ) {
      newItems.Add( items.get( i ) );
   }
   newItems.Sort( new MenuItemComparer( this ) );
   
   // insert in dynamic menu
   for ( int i = 0; i < newItems.Count; i++ ) {
      DataSet templateItem = (DataSet)newItems[ i ];
      TagMenuItem mi = getMenuItem();
      modifyMenuItem(  mi, templateItem  );
      
      // get menu items
      SequenceAttribute subitems =
         (SequenceAttribute)templateItem.get(
         MainMenu.Model.item
         );
      fillMenu(  mi, subitems  );
      
      mi.Click +=
         new System.EventHandler(this.menuItem_Click);
      menu.MenuItems.Add( mi );
   }
}

/// <summary>
/// visible defaults to 1, so an item is shown unless told otherwise. disabled and checked default
/// to 0. The tag points back at the DataSet so that later clicks and lookups can find it.
/// </summary>
private void  modifyMenuItem(
      TagMenuItem menuItem,
      DataSet item
      ) {
   menuItem.Visible =
      item.getIntAt(
      MainMenu.Model.visible, 0, 1
      ) == 1;
   menuItem.Enabled =
      !(
      item.getIntAt(
      MainMenu.Model.Item.disabled, 0, 0
      ) != 0
      );
   menuItem.Checked =
      item.getIntAt(
      MainMenu.Model.Item.@checked, 0, 0
      ) != 0;
   // The model order value is kept as the merge order; the position comes from sorting the items by
   // that value before this call.
   menuItem.MergeOrder = item.getIntAt(
      MainMenu.Model.Item.index, 0, 0
      );
   menuItem.set_Tag(item);
   if ( item.contains(
           MainMenu.Model.Item.shortcut
           )
        ) {
      string keyText = item.getStringAt(
            MainMenu.Model.Item.shortcut, 0, ""
            );
      // IsDefined matches the enum name exactly, even though Parse ignores case. For example,
      // "CtrlS" is accepted, while "ctrls" or "Ctrl+S" is logged and the shortcut is cleared.
      if (
         Enum.IsDefined(
            typeof(System.Windows.Forms.Shortcut),
            keyText
            ) 
         ) {
         System.Windows.Forms.Shortcut key =
            (System.Windows.Forms.Shortcut)Enum.Parse(
            typeof(System.Windows.Forms.Shortcut),
            keyText,
            true
            );
         menuItem.Shortcut = key;
         menuItem.ShowShortcut = true;
      }
      else {
         menuItem.Shortcut = Shortcut.None;
         menuItem.ShowShortcut = false;
         logger.error(
            "Shortcut Key: " + keyText + " is not windows compatible. (No space/+/-)"
         );
      }
   }
   else {
      menuItem.Shortcut = Shortcut.None;
      menuItem.ShowShortcut = false;
   }
   // A "separator" style in any letter case sets the text to "-", which Windows Forms draws as a
   // separator line. Otherwise an item with no text shows the UnknownMenuItem resource string.
   if (
      item.getStringAt(
      MainMenu.Model.Item.style, 0, "normal"
      ).Equals(
      "separator", StringComparison.OrdinalIgnoreCase
      )
      ) {
      menuItem.Text = "-";

   } else {
      menuItem.Text =
         item.getStringAt(
         MainMenu.Model.Item.text, 0,
         MainMenuCore.getStringResource(
         "UnknownMenuItem"
         )
         );
   }
}

/// <summary>
/// Keeps the top-level form's menu pointing at mainMenu while the menu is shown, and at the shared
/// emptyMainMenu while it is not. When the control moves to another form, the old form gives up the
/// menu first.
/// </summary>
private void updateVisibility() {
   System.Windows.Forms.Form topLevel = (System.Windows.Forms.Form)this.TopLevelControl;
   // A null model counts as hidden; a model without a visible value counts as shown.
   bool userVisible = ( ( getModel() != null ) && ( getModel().getIntAt( MainMenu.Model.visible, 0, 1 ) != 0 ) );
   
   // remove main menu from old top level form
   if ( this.topLevel != topLevel ) {
      if ( this.topLevel != null ) {
         if ( ( this.topLevel.Menu == mainMenu ) || ( this.topLevel.Menu  == emptyMainMenu ) ) {
            this.topLevel.Menu = null; // can only have one parent
         }
      }
      this.topLevel = topLevel;
   }
   
   // attach main menu to new top level form
   System.Windows.Forms.MainMenu desiredMenu = mainMenu;
   // Any one of these is enough to hide the menu: no parent control, the watcher reporting the
   // control invisible, or the model asking for it to be hidden.
   if ( ( this.Parent == null ) || ( visibilityWatcher.isVisible() == false ) || ( userVisible == false ) ) {
      desiredMenu = emptyMainMenu;
   }
   if ( topLevel != null ) {
      System.Windows.Forms.MainMenu currentMenu = topLevel.Menu;
      if ( currentMenu != desiredMenu ) {
         // The form's menu is replaced only when it is empty or is one of the two menus this class
         // uses, so a menu that another owner set is left in place.
         if ( ( currentMenu == null ) || ( currentMenu == mainMenu ) || ( currentMenu == emptyMainMenu ) ) {
            lornevia.application.interop.Win32.SetMenu(topLevel, desiredMenu);
         }
      }
   }
}

/// <summary>
/// Reapplies the attributes of a single item without rebuilding anything. An item that has no
/// matching menu entry is ignored, and its submenu is not refreshed.
/// </summary>
private void  updateMenuItem(
      DataSet item
      ) {
   if ( mainMenu == null ) {
      
      return;
   }
      
   TagMenuItem menuItem = getMenuItemByTag( mainMenu, item );
   if ( menuItem != null ) {
      modifyMenuItem( menuItem, item );
   }
}

/// <summary>
/// Depth-first search that returns the first entry whose tag is the very same DataSet object,
/// compared by reference.
/// </summary>
private TagMenuItem getMenuItemByTag(
      System.Windows.Forms.Menu menu,
      DataSet item
      ) {
   if ((menu is TagMenuItem) && 
      (((TagMenuItem)menu).get_Tag() == item)) {
      return (TagMenuItem)menu;
   }
   System.Windows.Forms.Menu.MenuItemCollection items = menu.MenuItems;
   foreach ( MenuItem menuItem in items ) {
      TagMenuItem search = getMenuItemByTag( menuItem, item );
      if ( search != null ) {
         
         return search;
      }
   }
   return null;
}

/// <summary>
/// Static, so one empty menu and one pool of spare items are shared by every instance of this
/// control.
/// </summary>
private static readonly
System.Windows.Forms.MainMenu emptyMainMenu =
   new System.Windows.Forms.MainMenu();
private static readonly
ArrayList reusableItems = new ArrayList();

/// <summary>
/// Takes the first pooled item if one exists and otherwise creates a new one; pooled items keep the
/// state their last use left on them until modifyMenuItem runs.
/// </summary>
private TagMenuItem getMenuItem() {
   TagMenuItem item = null;
   if ( reusableItems.Count > 0 ) {
      item = (TagMenuItem)reusableItems[0];
      reusableItems.Remove( item );
   } else {
      item = new TagMenuItem( this );
   }
   return item;
}

private void  discardMenuItem(
      MenuItem item
      ) {
   reusableItems.Add( item );
 }


/// <summary>
/// Orders item DataSets by their index value, with a missing index counting as 0. ArrayList.Sort is
/// not stable, so items with equal index values can come out in any order.
/// </summary>
private class MenuItemComparer
 : System.Collections.IComparer {
   public virtual int Compare( Object o1, Object o2 ) {
      int tag1 = ((DataSet)o1).getIntAt(
            MainMenu.Model.Item.index, 0, 0
            );
      int tag2 = ((DataSet)o2).getIntAt(
            MainMenu.Model.Item.index, 0, 0
            );
      return ( tag1 < tag2 ) ? -1 : ( ( tag1 <= tag2 ) ? 0 : 1 );
   }
   public MenuItemComparer( MainMenuCLR a ) {
      a.GetType();
   }
}

private readonly lornevia.application.core.interfaces.Logger logger;

private MainMenuCore core;
private VisibilityWatcher visibilityWatcher;
private Form topLevel;
private System.Windows.Forms.MainMenu mainMenu =
   new System.Windows.Forms.MainMenu();

/// <summary>
/// The sinks are created before the core and the watcher so that they can be registered right after
/// those objects are built.
/// </summary>
public MainMenuCLR() {

   visibilityWatcherListener = new VisibilityWatcherSink( this );
   mainMenuSink = new MainMenuSink( this );
   reconfigureOneShot = new ReconfigureOneShot( this );

   InitializeComponent();

   logger = lornevia.application.core.utilities.Log.getLogger( this );

   logger.info( "MainMenuCLR instantiation started." );

   postmaster = (Postmaster)((lornevia.core.ContextAspectFactory)lornevia.core.ContextBroker.bindToObject(
         "#ImagingContext"
         )).get(
         "#Postmaster"
         );
   
   this.core = new MainMenuCore( this );
   this.visibilityWatcher = new VisibilityWatcher( this );
   this.core.addListener( mainMenuSink );
   visibilityWatcher.addListener( visibilityWatcherListener );

   logger.info( "MainMenuCLR instantiation completed." );
}

protected override void  Dispose(
      bool disposing
      ) {
   if ( disposing ) {
      if ( components != null ) {
         components.Dispose();
      }
   }
   base.Dispose( disposing );
}

/// <summary>
/// The sender is always a TagMenuItem, because this handler is hooked only onto items from
/// getMenuItem. Its DataSet is passed to the core as the selection.
/// </summary>
private void  menuItem_Click( object sender, System.EventArgs e ) {
   TagMenuItem menuItem = (TagMenuItem)sender;
   DataSet item = (DataSet)menuItem.get_Tag();
   core.itemSelected( item );
}  

private Postmaster postmaster = null;
private System.ComponentModel.Container components = null;
private readonly MainMenuListener mainMenuSink;
private WorkProcedure.OneShotListener reconfigureOneShot;

private void  InitializeComponent() {
   this.Name = "MainMenuCLR";
   this.Size = new System.Drawing.Size( 1, 1 );
}

    public class VisibilityWatcherSink : VisibilityWatcher.Listener {
        private MainMenuCLR owner;

        /// <summary>
        /// Ignores the flag it is given and recomputes visibility from the current state.
        /// </summary>
        public virtual void visible(bool visible) {
            owner.updateVisibility();
        }

        public VisibilityWatcherSink(MainMenuCLR owner) {
            this.owner = owner;
        }
    }

    public class MainMenuSink : MainMenuListener {
        private MainMenuCLR owner;

        /// <summary>
        /// A reconfigure request is deferred, a visibility change is applied at once, and an item
        /// event refreshes only that one item.
        /// </summary>
        public virtual void occurred(MainMenuEvent e) {
            if (e is MainMenuReconfigureEvent) {
                owner.reconfigure();
            } else if (e is MainMenuVisibilityEvent) {
                owner.updateVisibility();
            } else if (e is MainMenuItemEvent) {
                owner.updateMenuItem(((MainMenuItemEvent)e).getMenuItem());
            }
        }

        public MainMenuSink(MainMenuCLR owner) {
            this.owner = owner;
        }
    }

    public class ReconfigureOneShot : WorkProcedure.OneShotListener {
        private MainMenuCLR owner;

        /// <summary>
        /// The items are rebuilt before visibility is updated, so the menu attached to the form
        /// already holds the current items.
        /// </summary>
        public virtual void run(object data) {
            owner.updateMainMenu();
            owner.updateVisibility();
        }

        public ReconfigureOneShot(MainMenuCLR owner) {
            this.owner = owner;
        }
    }
} // EndPublicClass
}
