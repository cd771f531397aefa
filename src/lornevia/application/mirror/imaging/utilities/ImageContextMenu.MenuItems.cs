namespace lornevia.application.mirror.imaging.utilities {

using System;
using System.Windows.Forms;
using lornevia.application.imaging.interactors;

public partial class ImageContextMenu {
	/// <summary>
	/// Builds the menu from the viewer's interaction group: one item per interaction (a sub-menu
	/// per sub-group), then auto W/L, the W/L presets and delete all; enable states follow the
	/// group and the user's rights.
	/// </summary>
	public virtual void createInteractorUI(InteractionScheme.Group group) {
		contextMenu.MenuItems.Clear();
		interactorMenuItems.clear();
		interactorMenuItemToInteraction.clear();
		groupMenuItemToInteractionGroup.clear();
		current = null;
		addInteractorItems(contextMenu.MenuItems, group);
		contextMenu.MenuItems.Add("-");
		createAutoWLMenuItem(contextMenu);
		createWLPresetsMenuItem(contextMenu);
		createDeleteAllMenuItem(contextMenu);
		setEnableStates(group);
	}

	private void addInteractorItems(Menu.MenuItemCollection items, InteractionScheme.Group group) {
		for (int i = 0; i < group.getItems().size(); i++) {
			InteractionScheme.GroupItem item = (InteractionScheme.GroupItem) group.getItems().get(i);
			MenuItem menuItem = new MenuItem(item.getInteractionLabel(), new System.EventHandler(this.menuItem_Click));
			items.Add(menuItem);
			interactorMenuItems.add(menuItem);
			interactorMenuItemToInteraction.put(menuItem, item.getInteractionName());
		}
		for (int i = 0; i < group.getSubGroups().size(); i++) {
			InteractionScheme.Group subGroup = (InteractionScheme.Group) group.getSubGroups().get(i);
			MenuItem groupMenuItem = new MenuItem(subGroup.getGroupLabel());
			items.Add(groupMenuItem);
			groupMenuItemToInteractionGroup.put(groupMenuItem, subGroup.getGroupName());
			addInteractorItems(groupMenuItem.MenuItems, subGroup);
		}
	}

	/// <summary>
	/// The clicked item's interaction becomes the current one of the viewer's scheme.
	/// </summary>
	private void interactionMenuItem_Click(System.Object sender, System.EventArgs e) {
		String interaction = (String) interactorMenuItemToInteraction.get(sender);
		if (interaction != null) {
			core.getInteractionScheme().setCurrentInteraction(interaction);
			reconfigureActiveMenuItem();
		}
	}

	/// <summary>
	/// Refills the W/L presets sub-menu with the presets of the viewer's modality.
	/// </summary>
	private void reconfigureWLPresetsMenu() {
		wlPresetsMenuItem.MenuItems.Clear();
		String[] presets = getWLPresets();
		for (int i = 0; presets != null && i < presets.Length; i++)
			wlPresetsMenuItem.MenuItems.Add(new MenuItem(presets[i], new System.EventHandler(this.wlMenuItem_Click)));
		wlPresetsMenuItem.Enabled = wlPresetsMenuItem.MenuItems.Count > 0;
	}
}
}
