/*
 * Builds a Windows Forms right-click menu for an image viewer whose entries reflect an interaction
 * scheme obtained through a core object. On construction or in show(), the menu connects the core
 * to a viewer. If the core already has an interaction scheme, it builds the interactor menu items
 * at once. Otherwise it waits for the arbitrator listener to see an InteractionScheme wire
 * connect. Before each popup, show() refreshes enable states, window/level presets and the
 * delete-all entry. Check marks follow the scheme's current interaction through two maps that link
 * menu items to interaction and group names.
 */
namespace lornevia.application.mirror.imaging.utilities {

using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using java.util;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.ui;
using lornevia.core;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.util;


public partial class ImageContextMenu : UserControl, lornevia.application.imaging.utilities.ImageContextMenuUI {
	private void InitializeComponent() {

		this.contextMenu = new ContextMenu();
		this.SuspendLayout();

		this.Name = "ImageContextMenu";
		this.ResumeLayout(false);
	}


	public ImageContextMenu(KernelInteractor interactor) {
		// The listener is created first so it exists before any core setup that may need to
		// register it.
		arbitratorPortSink = new ArbitratorPortListener(this);
		InitializeComponent();
		// The core comes from a virtual factory, so a subclass can supply its own core before the
		// viewer is connected.
		this.core = initializeImageContextMenuCore();
		reconfiguring = false;

		this.interactor = interactor;

		this.viewer = interactor.getViewer();

		if (viewer != null) {
			core.connectViewer(viewer);

			if (core.getInteractionScheme() != null) {
				createInteractorUI(core.getGroupScheme());
				this.reconfigureActiveMenuItem();
			}
			else {
				core.addArbitratorListener(arbitratorPortSink);
			}
		}

		// Runs even when the viewer is null, in which case no menu items have been built yet.
		reconfigure();
	}

	public virtual MirrorImageContextMenuCore initializeImageContextMenuCore() {
		return new MirrorImageContextMenuCore(this);
	}

	/// <summary>
	/// Returns true only when no GroupItem in the group or its nested groups has getEnable() equal
	/// to 1. An empty group therefore counts as all disabled. The loop stops at the first enabled
	/// item found at any depth.
	/// </summary>
	private bool areAllSubItemsDisabled(InteractionScheme.Group group) {
		bool ret = true;

		ArrayList items = group.getItems();

		for (int i = 0; i < items.size() && (ret == true); i++) {
			if (items.get(i) is InteractionScheme.GroupItem) {
				InteractionScheme.GroupItem item = (InteractionScheme.GroupItem) items.get(i);
				if (item.getEnable() == 1)
					ret = false;
			}
			else if (items.get(i) is InteractionScheme.Group) {
				InteractionScheme.Group new_group = (InteractionScheme.Group) items.get(i);
				// A nested group's result replaces ret, so a single enabled item inside it ends
				// the outer loop.
				ret = areAllSubItemsDisabled(new_group);
			}
		}
		return ret;
	}

	private void createDeleteAllMenuItem(ContextMenu menu) {
		deleteAllMenu = new MenuItem();
		menu.MenuItems.Add(deleteAllMenu);
		String delete_all = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(),
												  "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "DeleteAll");
		deleteAllMenu.Text = delete_all;
		deleteAllMenu.Enabled = true;
		deleteAllMenu.Click += new System.EventHandler(this.deleteAllMenuItem_Click);
		// Registering the item in interactorMenuItems means uncheckAllMenuItems also clears its
		// check mark.
		interactorMenuItems.add(deleteAllMenu);
	}

	private void createAutoWLMenuItem(ContextMenu menu) {
		MenuItem auto_WLmenu_item = new MenuItem();
		menu.MenuItems.Add(auto_WLmenu_item);
		String auto_WL = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "AutoWL");
		auto_WLmenu_item.Text = auto_WL;
		auto_WLmenu_item.Enabled = true;
		auto_WLmenu_item.Click += new System.EventHandler(this.autoWLMenuItem_Click);
		interactorMenuItems.add(auto_WLmenu_item);
	}

	/// <summary>
	/// This entry gets no click handler and is not added to interactorMenuItems, so unchecking
	/// passes never touch it.
	/// </summary>
	private void createWLPresetsMenuItem(ContextMenu menu) {
		wlPresetsMenuItem = new MenuItem();
		menu.MenuItems.Add(wlPresetsMenuItem);
		String wl_presets = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "WidthLevelPresets");
		wlPresetsMenuItem.Text = wl_presets;
		wlPresetsMenuItem.Enabled = true;
	}

	/// <summary>
	/// Creates the preset manager on first use and keeps it. Each call then re-points it at the
	/// current viewer and that viewer's modality and refreshes the list. It returns null when no
	/// viewer is set.
	/// </summary>
	public virtual String[] getWLPresets() {
		if (wlPresetManager == null)
			wlPresetManager = new ManagePresetsDialogCLR();
		if (viewer == null)
			return null;

		wlPresetManager.setViewer(viewer);
		wlPresetManager.setModality(ViewerInfo.getModality(viewer));
		wlPresetManager.updatePresets();
		return wlPresetManager.getWLPresets();
	}

	private void menuItem_Click(System.Object sender, System.EventArgs e) { interactionMenuItem_Click(sender, e); }

	private void autoWLMenuItem_Click(System.Object sender, System.EventArgs e) {
		core.setAutoWL();
	}

	private void deleteAllMenuItem_Click(System.Object sender, System.EventArgs e) {
		core.deleteOverlays(interactor);
	}

	/// <summary>
	/// The menu item's text is the preset name. wlPresetManager must already have been created by
	/// getWLPresets.
	/// </summary>
	private void wlMenuItem_Click(System.Object sender, System.EventArgs e) {
		MenuItem mi = (MenuItem) sender;
		wlPresetManager.setWLPreset(mi.Text);
	}

	/// <summary>
	/// The reconfiguring flag keeps a nested call made while the active item is being updated from
	/// starting a second pass.
	/// </summary>
	public virtual void reconfigure() {
		if (core.getInteractionScheme() != null) {
			if (reconfiguring)
				return;
			reconfiguring = true;
			reconfigureActiveMenuItem();
			reconfiguring = false;
		}
		else
			java.lang.System.@out.println("ImageContextMenu failed.  No interaction scheme.");
	}

	private void setEnableStates(InteractionScheme.Group interactionGroup) {
		lornevia.application.mirror.data.utilities.UserRoleManager userRoleManager = (lornevia.application.mirror.data.utilities.UserRoleManager)lornevia.core.ContextBroker.bindToObject("#UserRoleManager");
		// Defaults to disabled when the role model holds no value at index 0. show() later
		// replaces this value with canEditCurrentLayer().
		deleteAllMenu.Enabled = userRoleManager.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.editOwnMeasurements, 0, false);

		ArrayList subitems = new ArrayList();
		subitems.addAll(interactionGroup.getItems());
		subitems.addAll(interactionGroup.getSubGroups());

		// Each interaction item takes its enabled state from the first GroupItem with the same
		// interaction name. Items with no matching name keep their current state. Nested groups
		// are walked recursively, once for every menu item.
		Iterator it = interactorMenuItemToInteraction.keySet().iterator();
		while (it.hasNext()) {
			MenuItem mi = (MenuItem) it.next();
			String curInteraction = (String) interactorMenuItemToInteraction.get(mi);
			for (int i = 0; i < subitems.size(); i++) {
				if (subitems.get(i) is InteractionScheme.GroupItem) {
					InteractionScheme.GroupItem item = (InteractionScheme.GroupItem) subitems.get(i);
					if (item.getInteractionName().Equals(curInteraction)) {
						mi.Enabled = item.getEnable() == 1;
						break;
					}
				}

				if (subitems.get(i) is InteractionScheme.Group) {
					InteractionScheme.Group new_group = (InteractionScheme.Group) subitems.get(i);
					setEnableStates(new_group);
				}
			}
		}

		// A group menu item is disabled exactly when areAllSubItemsDisabled finds no enabled entry
		// anywhere beneath the group of the same name.
		Iterator git = groupMenuItemToInteractionGroup.keySet().iterator();
		while (git.hasNext()) {
			MenuItem mi = (MenuItem) git.next();
			String curInteractionGroup = (String) groupMenuItemToInteractionGroup.get(mi);

			for (int i = 0; i < subitems.size(); i++) {
				if (subitems.get(i) is InteractionScheme.Group) {
					InteractionScheme.Group new_group = (InteractionScheme.Group) subitems.get(i);
					if (new_group.getGroupName().Equals(curInteractionGroup)) {
						bool allItemsDisabled = areAllSubItemsDisabled(new_group);
						if (allItemsDisabled)
							mi.Enabled = false;
						else
							mi.Enabled = true;
						break;
					}
				}
			}
		}
	}

	public virtual void reconfigureActiveMenuItem() {
		// getCurrentInteraction() may return null here. The static comparison allows that, and the
		// null check below then stops the lookup.
		if (core != null && !String.Equals(core.getInteractionScheme().getCurrentInteraction(), current, StringComparison.OrdinalIgnoreCase)) {
			// Only reached when the scheme's interaction differs, ignoring case, from the cached
			// name in current, so repeated calls with an unchanged mode do nothing.
			uncheckAllMenuItems();

			String current_mode = core.getInteractionScheme().getCurrentInteraction();
			if (current_mode == null)
				return;

			MenuItem active_mi = null;
			bool found = false;

			Iterator it = interactorMenuItemToInteraction.keySet().iterator();
			while (it.hasNext() && !found) {
				active_mi = (MenuItem) it.next();
				if (((String) interactorMenuItemToInteraction.get(active_mi)).Equals(current_mode, StringComparison.OrdinalIgnoreCase))
					found = true;
			}

			// If no menu item maps to the mode, all items stay unchecked and current keeps its old
			// value. The lookup is then retried on the next call.
			if (found) {

				current = current_mode;
				active_mi.Checked = true;
			}
		}
	}

	public virtual void show(object viewer, MouseEvent e) {
		// Compares viewers by reference. A new viewer rebinds the core and rebuilds the items,
		// while the same viewer only refreshes enable states.
		if ((Viewer)viewer != this.viewer) {
			this.viewer = (Viewer)viewer;
			core.connectViewer((Viewer)viewer);

			if (core.getInteractionScheme() != null) {
				createInteractorUI(core.getGroupScheme());
				this.reconfigureActiveMenuItem();
			}
			else {
				core.addArbitratorListener(arbitratorPortSink);
			}
		}
		else
			setEnableStates(core.getGroupScheme());

		reconfigureWLPresetsMenu();

		deleteAllMenu.Enabled = core.canEditCurrentLayer();

		Viewer.Cell cell = e.cell();
		// Converts the cell-relative click into viewer coordinates. For example, a click at (15,
		// 30) in a cell located at (200, 0) opens the menu at (215, 30) on the viewer control.
		Point pt = new Point(e.getCellX() + cell.getLocation().x, e.getCellY() + cell.getLocation().y);
		contextMenu.Show((Control)viewer, pt);
	}

	public virtual void setLesionManager(LesionManager lesionManager) {
		core.setLesionManager(lesionManager);
	}

	public virtual void setLayerManager(LayerManager layerManager) {
		core.setLayerManager(layerManager);
	}

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Set once in the constructor, so every path in this class uses the same core.
	/// </summary>
	private readonly MirrorImageContextMenuCore core;

	private ContextMenu contextMenu;

	private MenuItem wlPresetsMenuItem;
	private ManagePresetsDialogCLR wlPresetManager;

	private KernelInteractor interactor;
	private MenuItem deleteAllMenu;
	private LocaleResourceManager lrm = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");

	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;
	private Viewer viewer = null;			///for quick comparison

	private bool reconfiguring;

	/// <summary>
	/// The interaction name last checked in the menu. It starts null, so the first reconfigure with
	/// a non-null mode always performs the lookup.
	/// </summary>
	private String current = null;
	private ArrayList interactorMenuItems = new ArrayList();
	/// <summary>
	/// Maps each interactor MenuItem to the interaction name it selects. Both setEnableStates and
	/// reconfigureActiveMenuItem search it.
	/// </summary>
	private HashMap interactorMenuItemToInteraction = new HashMap();
	/// <summary>
	/// Maps each group MenuItem to the name of the interaction group it stands for.
	/// </summary>
	private HashMap groupMenuItemToInteractionGroup = new HashMap();

	/// <summary>
	/// Lets a menu built before its interaction scheme existed finish its setup once the arbitrator
	/// port connects.
	/// </summary>
	public class ArbitratorPortListener : lornevia.core.Portal.Listener {
		private lornevia.application.mirror.imaging.utilities.ImageContextMenu owner;

		public virtual void connected(Pin pin) {
			///attaches arbitrator to interactorScheme
			if (pin.wire() != null && pin.wire() is lornevia.application.imaging.interactors.InteractionScheme) {
				// Builds the items and sets the check mark in the same order that the constructor
				// and show() use when the scheme is already present.
				owner.createInteractorUI(owner.core.getGroupScheme());
				owner.reconfigureActiveMenuItem();
			}
		}

		/// <summary>
		/// A disconnect leaves the existing menu items as they are.
		/// </summary>
		public virtual void disconnected(Pin pin) { }

		public ArbitratorPortListener(lornevia.application.mirror.imaging.utilities.ImageContextMenu owner) {
			this.owner = owner;
		}
	}

	private lornevia.core.Portal.Listener arbitratorPortSink;

	/// <summary>
	/// Clears check marks on every registered item, including the delete-all and auto window/level
	/// entries.
	/// </summary>
	private void uncheckAllMenuItems() {
		for (int i = 0; i < interactorMenuItems.size(); i++) {
			MenuItem mi = (MenuItem) interactorMenuItems.get(i);
			mi.Checked = false;
		}
	}
}
}
