namespace lornevia.application.ui.viewingcontrols
{
	using System;
	using System.Windows.Forms;
	using lornevia.application.imaging.interactors;

	public partial class ViewingControlsCLR
	{
		/// <summary>
		/// Fills the interactor group from the tool tree of the viewer's scheme, in index order:
		/// an interaction gets a radio button (its tag names the interaction); a sub-group gets a
		/// radio button with a combo of the group's interactions (the combo's tag maps each shown
		/// text to its interaction). The old buttons go first.
		/// </summary>
		private void createInteractorUI(InteractionScheme.Group group)
		{
			interactorGroup.SuspendLayout();
			for (java.util.Iterator i = interactorRadioButtons.iterator(); i.hasNext(); )
			{
				RadioButton old = (RadioButton) i.next();
				interactorGroup.Controls.Remove(old);
				if (interactorRadioToCombo.containsKey(old))
					interactorGroup.Controls.Remove((ComboBox) interactorRadioToCombo.get(old));
			}
			interactorRadioButtons.clear();
			interactorRadioToCombo.clear();
			interactorComboToRadio.clear();
			if (group != null)
			{
				java.util.ArrayList entries = new java.util.ArrayList(group.getItems());
				entries.addAll(group.getSubGroups());
				java.util.Collections.sort(entries, new ItemComparator(this));
				int y = 16;
				for (java.util.Iterator i = entries.iterator(); i.hasNext(); )
				{
					Object entry = i.next();
					RadioButton rb = new RadioButton();
					rb.Location = new System.Drawing.Point(8, y);
					rb.Width = interactorGroup.Width / 2 - 8;
					if (entry is InteractionScheme.GroupItem)
					{
						InteractionScheme.GroupItem item = (InteractionScheme.GroupItem) entry;
						rb.Text = textOf(item);
						rb.Tag = item.getInteractionName();
						rb.Enabled = item.getEnable() != 0;
					}
					else
					{
						InteractionScheme.Group sub = (InteractionScheme.Group) entry;
						rb.Text = sub.getGroupLabel() != null ? sub.getGroupLabel() : sub.getGroupName();
						ComboBox cb = new ComboBox();
						cb.DropDownStyle = ComboBoxStyle.DropDownList;
						cb.Location = new System.Drawing.Point(rb.Right + 4, y);
						cb.Width = interactorGroup.Width - cb.Left - 8;
						java.util.HashMap map = new java.util.HashMap();
						java.util.ArrayList items = new java.util.ArrayList(sub.getItems());
						java.util.Collections.sort(items, new ItemComparator(this));
						for (java.util.Iterator j = items.iterator(); j.hasNext(); )
						{
							InteractionScheme.GroupItem item = (InteractionScheme.GroupItem) j.next();
							map.put(textOf(item), item.getInteractionName());
							cb.Items.Add(textOf(item));
						}
						cb.Tag = map;
						if (cb.Items.Count > 0)
							cb.SelectedIndex = 0;
						cb.SelectedIndexChanged += new EventHandler(interactorCombo_SelectedIndexChanged);
						interactorRadioToCombo.put(rb, cb);
						interactorComboToRadio.put(cb, rb);
						interactorGroup.Controls.Add(cb);
					}
					rb.CheckedChanged += new EventHandler(interactorRadio_CheckedChanged);
					interactorGroup.Controls.Add(rb);
					interactorRadioButtons.add(rb);
					y += rb.Height + 2;
				}
				interactorGroup.Height = y + 4;
			}
			interactorGroup.ResumeLayout(false);
		}

		private static String textOf(InteractionScheme.GroupItem item)
		{
			if (item.getInteractionLabel() != null)
				return item.getInteractionLabel();
			if (item.getInteractionDescription() != null)
				return item.getInteractionDescription();
			return item.getInteractionName();
		}

		/// <summary>The interaction a radio button stands for (for a group, the one its combo shows).</summary>
		private String interactionOf(RadioButton rb)
		{
			if (interactorRadioToCombo.containsKey(rb))
			{
				ComboBox cb = (ComboBox) interactorRadioToCombo.get(rb);
				return cb.SelectedItem == null ? null : (String) ((java.util.HashMap) cb.Tag).get(cb.SelectedItem);
			}
			return rb.Tag == null ? null : rb.Tag.ToString();
		}

		/// <summary>The checked radio button makes its interaction the scheme's current one.</summary>
		private void interactorRadio_CheckedChanged(Object sender, EventArgs e)
		{
			RadioButton rb = (RadioButton) sender;
			if (rb.Checked)
				setCurrentInteraction(interactionOf(rb));
		}

		/// <summary>Choosing in a group's combo picks its radio button, or the interaction when already picked.</summary>
		private void interactorCombo_SelectedIndexChanged(Object sender, EventArgs e)
		{
			RadioButton rb = (RadioButton) interactorComboToRadio.get(sender);
			if (rb.Checked)
				setCurrentInteraction(interactionOf(rb));
			else
				rb.Checked = true;
		}

		private void setCurrentInteraction(String name)
		{
			InteractionScheme scheme = core.getInteractionScheme();
			if (scheme != null && name != null && !name.Equals(scheme.getCurrentInteraction()))
				scheme.setCurrentInteraction(name);
		}

		/// <summary>Checks the radio button (and combo entry) of the scheme's current interaction.</summary>
		private void updateCurrentInteractor()
		{
			InteractionScheme scheme = core.getInteractionScheme();
			if (scheme == null)
				return;
			current = scheme.getCurrentInteraction();
			RadioButton rb = findInteractorRadio(current);
			if (rb == null)
				return;
			if (interactorRadioToCombo.containsKey(rb))
			{
				ComboBox cb = (ComboBox) interactorRadioToCombo.get(rb);
				java.util.HashMap map = (java.util.HashMap) cb.Tag;
				for (int i = 0; i < cb.Items.Count; i++)
				{
					if (com.ms.vjsharp.lang.ObjectImpl.equals(map.get(cb.Items[i]), current) && cb.SelectedIndex != i)
						cb.SelectedIndex = i;
				}
			}
			if (!rb.Checked)
				rb.Checked = true;
		}

		/// <summary>Enables the radio button of an interaction as the scheme's tool tree now allows it.</summary>
		private void updateInteractorAvailability(String name)
		{
			InteractionScheme.GroupItem item = findItem(core.getGroupScheme(), name);
			if (item == null)
				return;
			for (java.util.Iterator i = interactorRadioButtons.iterator(); i.hasNext(); )
			{
				RadioButton rb = (RadioButton) i.next();
				if (rb.Tag != null && com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(rb.Tag.ToString(), name))
					updateEnabled(rb, item.getEnable() != 0);
			}
		}

		private static InteractionScheme.GroupItem findItem(InteractionScheme.Group group, String name)
		{
			if (group == null)
				return null;
			for (java.util.Iterator i = group.getItems().iterator(); i.hasNext(); )
			{
				InteractionScheme.GroupItem item = (InteractionScheme.GroupItem) i.next();
				if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(item.getInteractionName(), name))
					return item;
			}
			for (java.util.Iterator i = group.getSubGroups().iterator(); i.hasNext(); )
			{
				InteractionScheme.GroupItem item = findItem((InteractionScheme.Group) i.next(), name);
				if (item != null)
					return item;
			}
			return null;
		}
	}
}
