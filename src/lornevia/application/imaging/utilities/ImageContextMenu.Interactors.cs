/*
 * createInteractorUI clears the menu and its two lookup tables, then addInteractorItems walks the
 * tool tree recursively. Each leaf item it creates is recorded in interactorMenuItems and mapped
 * to its interaction name. A click looks that name up by sender, makes it the scheme's current
 * interaction and calls reconfigureActiveMenuItem.
 */
using System;
using System.Windows.Forms;
using java.util;
using lornevia.application.imaging.interactors;

namespace lornevia.application.imaging.utilities
{
	/// <summary>
	/// The menu built from the interaction scheme's tool tree.
	/// </summary>
	public partial class ImageContextMenu
	{
		/// <summary>
		/// Rebuilds the menu: the scheme's interactions (subgroups as submenus, in index order),
		/// then the window/level presets, auto window/level, delete all and the configured
		/// extension items.
		/// </summary>
		private void createInteractorUI(InteractionScheme.Group group)
		{
			contextMenu.MenuItems.Clear();
			interactorMenuItems.clear();
			interactorMenuItemToInteraction.clear();
			// current is reset because the items it could refer to were just cleared.
			current = null;
			if (group != null)
			{
				addInteractorItems(contextMenu.MenuItems, group);
				contextMenu.MenuItems.Add("-");
			}
			createWLPresetsMenuItem(contextMenu);
			MenuItem autoWLMenuItem = new MenuItem(getStringResource("AutoWLContextMenu"));
			autoWLMenuItem.Click += new EventHandler(autoWLMenuItem_Click);
			contextMenu.MenuItems.Add(autoWLMenuItem);
			MenuItem deleteAllMenuItem = new MenuItem(getStringResource("DeleteAllContextMenu"));
			deleteAllMenuItem.Click += new EventHandler(deleteAllMenuItem_Click);
			contextMenu.MenuItems.Add(deleteAllMenuItem);
			if (core.getInteractionScheme() != null)
			{
				createMenuExtensionItems(contextMenu, core.getInteractionScheme());
			}
			if (group != null)
			{
				setEnableStates(group);
			}
		}

		private void addInteractorItems(Menu.MenuItemCollection menuItems, InteractionScheme.Group group)
		{
			ArrayList entries = new ArrayList();
			// Items and subgroups go into one list, so sorting interleaves them by index.
			entries.addAll(group.getItems());
			entries.addAll(group.getSubGroups());
			Collections.sort(entries, new IndexOrder());
			for (int i = 0; i < entries.size(); i++)
			{
				if (entries.get(i) is InteractionScheme.GroupItem)
				{
					InteractionScheme.GroupItem item = (InteractionScheme.GroupItem) entries.get(i);
					String label = item.getInteractionLabel();
					// The label falls back to the interaction name when it is null or empty.
					MenuItem menuItem = new MenuItem(label != null && label.Length > 0 ? label : item.getInteractionName());
					menuItem.Click += new EventHandler(interactorMenuItem_Click);
					menuItems.Add(menuItem);
					interactorMenuItems.add(menuItem);
					// The key is the MenuItem itself, which lets the click handler find the name
					// from its sender.
					interactorMenuItemToInteraction.put(menuItem, item.getInteractionName());
				}
				else
				{
					InteractionScheme.Group subGroup = (InteractionScheme.Group) entries.get(i);
					String label = subGroup.getGroupLabel();
					MenuItem subMenu = new MenuItem(label != null && label.Length > 0 ? label : subGroup.getGroupName());
					// Submenus get no click handler; only leaf items choose an interaction.
					menuItems.Add(subMenu);
					addInteractorItems(subMenu.MenuItems, subGroup);
				}
			}
		}

		/// <summary>
		/// Orders tool tree items and subgroups by their index.
		/// </summary>
		private class IndexOrder : Comparator
		{
			private static int index(Object o)
			{
				return o is InteractionScheme.GroupItem ? ((InteractionScheme.GroupItem) o).getIndex() : ((InteractionScheme.Group) o).getGroupIndex();
			}

			public virtual int compare(Object o1, Object o2)
			{
				// Subtracting orders by index ascending: indices 2 and 5 give -3, so 2 comes
				// first.
				return index(o1) - index(o2);
			}
		}

		private void interactorMenuItem_Click(Object sender, EventArgs e)
		{
			String interaction = (String) interactorMenuItemToInteraction.get(sender);
			// Nothing happens if the sender is not mapped or there is no scheme.
			if (interaction != null && core.getInteractionScheme() != null)
			{
				core.getInteractionScheme().setCurrentInteraction(interaction);
				reconfigureActiveMenuItem();
			}
		}

		/// <summary>
		/// Lists the presets of the current modality under the presets item.
		/// </summary>
		private void reconfigureWLPresetsMenu()
		{
			if (wlPresetsMenuItem == null)
			{
				return;
			}
			wlPresetsMenuItem.MenuItems.Clear();
			String[] presets = getWLPresets();
			for (int i = 0; presets != null && i < presets.Length; i++)
			{
				wlPresetsMenuItem.MenuItems.Add(new MenuItem(presets[i], new EventHandler(wlMenuItem_Click)));
			}
			// With no presets the item stays empty and is disabled.
			wlPresetsMenuItem.Enabled = presets != null && presets.Length > 0;
		}
	}
}
