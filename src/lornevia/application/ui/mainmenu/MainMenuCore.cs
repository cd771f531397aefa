/*
 * Keeps a merged copy of a menu tree that arrives on a model port and keeps both sides in step.
 * When a data set is connected, the port listener fills in template defaults, hands it to a domain
 * sentry whose qualifier admits only data sets named mainmenu:Item, and rebuilds the merged tree.
 * In that tree, configured items with the same name path share one merged item, and each level's
 * index values are renumbered from 0. The state listener rebuilds on structural changes, copies
 * visible, disabled, checked and text into the merged item and back out to every configured item
 * mapped to it, and raises reconfigure, visibility or item events to registered listeners.
 * itemSelected is the input side: it toggles check and radio items and records the chosen name.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace lornevia.application.ui.mainmenu
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/ui/mainmenu/MainMenu;")]
	public class MainMenuCore : lornevia.core.PortalImpl, MainMenu
	{
		/// <summary>
		/// Listener added to the model port in the constructor; its connected callback starts each
		/// rebuild, and both callbacks raise a reconfigure event.
		/// </summary>
		private lornevia.core.Portal.Listener modelPortSink;
		/// <summary>
		/// Sentry over the connected data set; its qualifier admits only item data sets, and
		/// modelSink listens on it for state changes.
		/// </summary>
		private readonly lornevia.data.model.DataSentry model;
		private readonly lornevia.data.model.StateChangeListener modelSink;
		private readonly lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Null whenever no listener is registered, so raiseEvent does nothing; it is created on
		/// the first addListener and dropped when the last listener is removed.
		/// </summary>
		private lornevia.util.EventMulticaster multicaster;
		/// <summary>
		/// Maps each configured item to its merged item in normalizedModel. Several configured
		/// items with the same name path map to the same merged item, so the map is many to one.
		/// </summary>
		private java.util.Map itemMap;
		/// <summary>
		/// Merged tree, started from the template and cleared and refilled in place by normalize.
		/// getNormalizedModel hands out this same instance, so callers see later rebuilds without
		/// fetching it again.
		/// </summary>
		private lornevia.data.model.DataSet normalizedModel;
		/// <summary>
		/// One-slot array, so the static manager can be filled lazily and the array itself can
		/// serve as the lock object in getLrmInstance.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(MainMenuCore));
		private static string fileBase = "lornevia.application.ui.mainmenu.MainMenuResource";
		/// <summary>
		/// Shared comparator that updateIndices uses to order sibling items by their stored index.
		/// </summary>
		private static java.util.Comparator itemComparator = new ItemIndexComparator();
		public static string getStringResource(string key)
		{
			// Looks the key up through the lazily bound locale manager, using this class and the
			// MainMenuResource base name.
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
		/// <summary>
		/// Double-checked lock on the array; the second null test stops two threads from both
		/// binding the manager.
		/// </summary>
		/// <summary>
		/// A menu core on a model port; the connected model's items are kept in menu order and
		/// every change of them is raised to the listeners.
		/// </summary>
		public MainMenuCore(lornevia.core.Portal owner)
			: base(owner, new lornevia.core.Port.Definition[] {
				new lornevia.core.Port.Definition(MainMenu.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) }) })
		{
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			itemMap = new java.util.HashMap();
			normalizedModel = MainMenu.Model.template();
			modelPortSink = new ModelPortListener(this);
			// The sentry is built with a qualifier over this core; belongs decides which data sets
			// the sentry treats as menu items.
			model = new lornevia.data.model.DataDomainSentry(new ItemQualifier(this));
			modelSink = new ModelStateListener(this);
			// The port listener is added only after itemMap, normalizedModel and the sentry are
			// set, because its connected callback uses all three.
			port(MainMenu.MODEL).addListener(modelPortSink);
			model.addListener(modelSink);
			MainMenu.Infoset.init();
		}

		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				Array obj = lrm;
				lock (obj)
				{
					if (lrm[0] == null)
					{
						// Bound by name from the context broker on first use. Later calls take the
						// outer test and return the same instance without locking.
						lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		public virtual lornevia.data.model.DataSet getNormalizedModel()
		{
			return normalizedModel;
		}
		/// <summary>
		/// Check items flip between 0 and 1 and are copied to their configured items at once. Radio
		/// items are only set to 1 and copied likewise; the state listener clears their siblings. Any other style only
		/// records the choice. The item name is written to chosen last, whatever the style.
		/// </summary>
		public virtual void itemSelected(lornevia.data.model.DataSet item)
		{
			// A null item is rejected before any attribute is touched.
			if (item == null)
			{
				throw new lornevia.application.core.exceptions.AppIllegalArgumentException("itemSelected() called with null item.");
			}
			// A missing style reads as normal, and for that style only the chosen name below is
			// written.
			string str = item.getStringAt(MainMenu.Model.Item.style, 0, "normal");
			if (str.Equals("check"))
			{
				// Example: a check item with checked 0 becomes 1, and selecting it again returns
				// it to 0.
				if (item.getIntAt(MainMenu.Model.Item.@checked, 0, 0) == 0)
				{
					item.setAt(MainMenu.Model.Item.@checked, 0, 1);
				}
				else
				{
					item.setAt(MainMenu.Model.Item.@checked, 0, 0);
				}
				// updateOriginal compares item against the merged items in itemMap, so this write
				// reaches configured items only when item is a merged item.
				this.updateOriginal(item);
			}
			else if (str.Equals("radio"))
			{
				item.setAt(MainMenu.Model.Item.@checked, 0, 1);
				this.updateOriginal(item);
			}
			// An unnamed item writes an empty string to chosen. The state listener skips changes
			// to chosen, so this write causes no rebuild or item event.
			string chosen = item.getStringAt(MainMenu.Model.Item.name, 0, "");
			getModel().setAt(MainMenu.Model.chosen, 0, chosen);
		}
		private IList getSiblings(lornevia.data.model.DataSet item)
		{
			IList list = new ArrayList();
			string itemName = item.getStringAt(MainMenu.Model.Item.name, 0, "");
			// The query picks the item sequence whose entries include an Item with this config
			// name. Exactly one match is required, so two items with the same name in different
			// sequences end in the exception below.
			lornevia.data.model.DataEntity[] results = getModel().select("//mainmenu:item[mainmenu:Item[config:name='" + itemName + "']]");
			if (results.Length != 1)
			{
				throw new lornevia.application.core.exceptions.AppIllegalStateException("Could not query for siblings of menu item " + itemName + ".");
			}
			lornevia.data.model.SequenceAttribute parentItems = (lornevia.data.model.SequenceAttribute)(object)results[0];
			if (parentItems == null)
			{
				throw new lornevia.application.core.exceptions.AppIllegalArgumentException("Could not find siblings of menu item " + itemName + ".");
			}
			else
			{
				// Siblings are all entries of that sequence except item itself, compared by
				// reference. Example: for radio items A, B and C, selecting B gives [A, C].
				for (int i = 0; i < parentItems.size(); i++)
				{
					lornevia.data.model.DataSet child = parentItems.get(i);
					if (child != item)
					{
						list.Add(child);
					}
				}
				return list;
			}
		}
		private void normalize()
		{
			// Clearing first makes traverse recreate every merged item from the configured tree,
			// and updateIndices runs last so that it sees each merged level complete.
			normalizedModel.clear();
			this.traverse(getModel(), "");
			this.updateIndices(normalizedModel);
		}
		private void updateIndices(lornevia.data.model.DataSet item)
		{
			// Leaves without an item sequence are left unchanged, which ends the recursion.
			if (item.contains(MainMenu.Model.item))
			{
				lornevia.data.model.SequenceAttribute items = (lornevia.data.model.SequenceAttribute)item.get(MainMenu.Model.item);
				java.util.ArrayList orderedItems = new java.util.ArrayList();
				for (int i = 0; i < items.size(); i++)
				{
					lornevia.data.model.DataSet child = items.get(i);
					// Children are renumbered depth first, before this level is sorted. Sorting
					// only reorders orderedItems; the sequence itself keeps its order.
					this.updateIndices(child);
					orderedItems.add(child);
				}
				// Collections.sort is stable, so equal or missing indices keep their sequence
				// order. Example: A, B and C with indices 5, 2 and 2 sort to B, C, A and get 0, 1
				// and 2 in that order.
				java.util.Collections.sort(orderedItems, itemComparator);
				int newIndex = 0;
				java.util.Iterator items_enum = orderedItems.iterator();
				while (items_enum.hasNext())
				{
					lornevia.data.model.DataSet orderedItem = (lornevia.data.model.DataSet)items_enum.next();
					orderedItem.setAt(MainMenu.Model.Item.index, 0, newIndex);
					newIndex++;
				}
			}
		}
		/// <summary>
		/// Walks the configured tree depth first and records each configured item against its
		/// merged item in itemMap. A child whose name is blank is skipped together with its whole
		/// subtree.
		/// </summary>
		private void traverse(lornevia.data.model.DataSet item, string path)
		{
			if (item.contains(MainMenu.Model.item))
			{
				lornevia.data.model.SequenceAttribute children = (lornevia.data.model.SequenceAttribute)item.get(MainMenu.Model.item);
				java.util.Iterator children_enum = children.iterator();
				while (children_enum.hasNext())
				{
					lornevia.data.model.DataSet child = (lornevia.data.model.DataSet)children_enum.next();
					// The root path is empty, so an item Open under File gets the path \File\Open.
					// The untrimmed name is used here.
					string childPath = path + "\\" + child.getStringAt(MainMenu.Model.Item.name, 0, "");
					if (!child.getStringAt(MainMenu.Model.Item.name, 0, "").Trim().Equals(""))
					{
						lornevia.data.model.DataSet normalItem = this.getOrCreateNormalItem(childPath, child);
						// Every visited configured item is recorded, so items with equal paths
						// share the merged item returned by getOrCreateNormalItem.
						itemMap.put(child, normalItem);
						this.traverse(child, childPath);
					}
				}
			}
		}
		private lornevia.data.model.DataSet getOrCreateNormalItem(string path, lornevia.data.model.DataSet template)
		{
			// Walks the merged tree one path segment at a time and matches children by exact name;
			// at each level the first match wins.
			lornevia.data.model.DataSet currentParent = normalizedModel;
			lornevia.data.model.DataSet normalItem = null;
			string[] segments = lornevia.application.core.utilities.StringUtil.split(path, "\\");
			for (int i = 0; i < segments.Length; i++)
			{
				if (!currentParent.contains(MainMenu.Model.item))
				{
					// A parent without an item sequence is allowed only at the last segment, where
					// the new item becomes its first child. At earlier segments the ancestor
					// should already exist, because traverse adds a parent before it descends into
					// it.
					if (i == segments.Length - 1)
					{
						break;
					}
					throw new lornevia.application.core.exceptions.AppIllegalStateException("Missing child.");
				}
				bool foundChild = false;
				lornevia.data.model.SequenceAttribute children = (lornevia.data.model.SequenceAttribute)currentParent.get(MainMenu.Model.item);
				java.util.Iterator children_enum = children.iterator();
				while (children_enum.hasNext() && !foundChild)
				{
					lornevia.data.model.DataSet child = (lornevia.data.model.DataSet)children_enum.next();
					if (child.getStringAt(MainMenu.Model.Item.name, 0, "").Equals(segments[i]))
					{
						if (i == segments.Length - 1)
						{
							normalItem = child;
						}
						else
						{
							currentParent = child;
						}
						foundChild = true;
					}
				}
				// A missing match is tolerated only at the last segment; normalItem then stays
				// null, so a new item is made below.
				if (!foundChild && i != segments.Length - 1)
				{
					throw new lornevia.application.core.exceptions.AppIllegalStateException("Child not found.");
				}
			}
			if (normalItem == null)
			{
				// The template's copy is added under the last parent reached, so the first
				// configured item with a given path shapes the merged item.
				normalItem = (lornevia.data.model.DataSet)template.copy();
				currentParent.add(MainMenu.Model.item, normalItem);
			}
			return normalItem;
		}
		private void updateNormal(lornevia.data.model.DataSet item)
		{
			// Items with no entry in itemMap, such as those with a blank name, are ignored.
			if (itemMap.containsKey(item))
			{
				lornevia.data.model.DataSet normalItem = (lornevia.data.model.DataSet)itemMap.get(item);
				// Defaults are visible 1, disabled 0, checked 0 and empty text. Each value is
				// written only when it differs from the merged item's value.
				int visible = item.getIntAt(MainMenu.Model.visible, 0, 1);
				if (normalItem.getIntAt(MainMenu.Model.visible, 0, 1) != visible)
				{
					normalItem.setAt(MainMenu.Model.visible, 0, visible);
				}
				int disabled = item.getIntAt(MainMenu.Model.Item.disabled, 0, 0);
				if (normalItem.getIntAt(MainMenu.Model.Item.disabled, 0, 0) != disabled)
				{
					normalItem.setAt(MainMenu.Model.Item.disabled, 0, disabled);
				}
				int @checked = item.getIntAt(MainMenu.Model.Item.@checked, 0, 0);
				if (normalItem.getIntAt(MainMenu.Model.Item.@checked, 0, 0) != @checked)
				{
					normalItem.setAt(MainMenu.Model.Item.@checked, 0, @checked);
				}
				string text = item.getStringAt(MainMenu.Model.Item.text, 0, "");
				if (!normalItem.getStringAt(MainMenu.Model.Item.text, 0, "").Equals(text))
				{
					normalItem.setAt(MainMenu.Model.Item.text, 0, text);
				}
				// Pushing the merged values back out keeps every configured item that shares this
				// merged item in step, not only the one that changed.
				this.updateOriginal(normalItem);
			}
		}
		private void updateOriginal(lornevia.data.model.DataSet item)
		{
			// Linear scan over all entries that compares merged items by reference. Each
			// configured item mapped to item receives any differing visible, disabled, checked or
			// text value.
			java.util.Iterator itemMap_enum = itemMap.entrySet().iterator();
			while (itemMap_enum.hasNext())
			{
				java.util.Map.Entry entry = (java.util.Map.Entry)itemMap_enum.next();
				lornevia.data.model.DataSet original = (lornevia.data.model.DataSet)entry.getKey();
				lornevia.data.model.DataSet normalItem = (lornevia.data.model.DataSet)entry.getValue();
				if (item == normalItem)
				{
					int visible = item.getIntAt(MainMenu.Model.visible, 0, 1);
					if (original.getIntAt(MainMenu.Model.visible, 0, 1) != visible)
					{
						original.setAt(MainMenu.Model.visible, 0, visible);
					}
					int disabled = item.getIntAt(MainMenu.Model.Item.disabled, 0, 0);
					if (original.getIntAt(MainMenu.Model.Item.disabled, 0, 0) != disabled)
					{
						original.setAt(MainMenu.Model.Item.disabled, 0, disabled);
					}
					int @checked = item.getIntAt(MainMenu.Model.Item.@checked, 0, 0);
					if (original.getIntAt(MainMenu.Model.Item.@checked, 0, 0) != @checked)
					{
						original.setAt(MainMenu.Model.Item.@checked, 0, @checked);
					}
					string text = item.getStringAt(MainMenu.Model.Item.text, 0, "");
					if (!original.getStringAt(MainMenu.Model.Item.text, 0, "").Equals(text))
					{
						original.setAt(MainMenu.Model.Item.text, 0, text);
					}
				}
			}
		}
		private void raiseEvent(lornevia.application.ui.mainmenu.events.MainMenuEvent e)
		{
			// Listeners are called synchronously on the calling thread. Each must be a
			// MainMenuListener, or the cast fails.
			if (multicaster != null)
			{
				foreach (java.util.EventListener invocation in multicaster.invocations())
				{
					lornevia.application.ui.mainmenu.events.MainMenuListener listener = (lornevia.application.ui.mainmenu.events.MainMenuListener)invocation;
					listener.occurred(e);
				}
			}
		}
		public virtual void addListener(lornevia.application.ui.mainmenu.events.MainMenuListener listener)
		{
			if (listener != null)
			{
				if (multicaster == null)
				{
					multicaster = new lornevia.util.EventMulticaster();
				}
				multicaster.add(listener);
			}
		}
		public virtual void removeListener(lornevia.application.ui.mainmenu.events.MainMenuListener listener)
		{
			if (listener != null && multicaster != null)
			{
				multicaster.remove(listener);
				if (multicaster.isEmpty())
				{
					multicaster = null;
				}
			}
		}
		public virtual lornevia.data.model.DataSet getModel()
		{
			// Returns null while nothing is connected; otherwise it returns the data set wired to
			// the port's first pin.
			lornevia.core.Port modelPort = port("#ModelPort");
			return modelPort.count() <= 0 ? null : (lornevia.data.model.DataSet)modelPort.pin(0).wire();
		}
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			// Setting the connected instance again does nothing. Otherwise the old set is
			// disconnected before the new one is connected, and passing null only disconnects.
			lornevia.data.model.DataSet dataSet = getModel();
			if (dataSet == model)
			{
				return;
			}
			if (dataSet != null)
			{
				port("#ModelPort").disconnect(dataSet);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
			return;
		}
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ItemIndexComparator : java.util.Comparator
		{
			public virtual int compare(object o1, object o2)
			{
				// A missing index counts as 0, and the result is always -1, 0 or 1.
				int index1 = ((lornevia.data.model.DataSet)o1).getIntAt(MainMenu.Model.Item.index, 0, 0);
				int index2 = ((lornevia.data.model.DataSet)o2).getIntAt(MainMenu.Model.Item.index, 0, 0);
				sbyte order;
				if (index1 < index2)
				{
					order = -1;
				}
				else
				{
					order = (sbyte)(index1 <= index2 ? 0 : 1);
				}
				return order;
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		public class ModelPortListener : lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private MainMenuCore outer;
			public virtual void connected(lornevia.core.Pin pin)
			{
				// Template defaults are completed into the set before the sentry, normalize and
				// the listeners see it.
				lornevia.data.model.DataSet dataSet = (lornevia.data.model.DataSet)pin.wire();
				if (dataSet != null)
				{
					dataSet.complete(MainMenu.Model.template());
					outer.model.setDataSet(dataSet);
					outer.normalize();
					outer.raiseEvent(new lornevia.application.ui.mainmenu.events.MainMenuReconfigureEvent(outer));
				}
			}
			public virtual void disconnected(lornevia.core.Pin pin)
			{
				outer.model.setDataSet(null);
				outer.raiseEvent(new lornevia.application.ui.mainmenu.events.MainMenuReconfigureEvent(outer));
			}
			public ModelPortListener(MainMenuCore core)
			{
				outer = core;
				if (core == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(core);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		public class ItemQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private MainMenuCore outer;
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				// Only data sets named mainmenu:Item qualify; the parent argument is not
				// consulted.
				return "mainmenu:Item".Equals(candidate.name());
			}
			public ItemQualifier(MainMenuCore core)
			{
				outer = core;
				if (core == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(core);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ModelStateListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private MainMenuCore outer;
			public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				// All changes in the event are scanned first, and the work is done after the loop.
				// Several changes therefore lead to at most one rebuild, and each item is queued
				// only once.
				bool itemsChanged = false;
				bool visibilityChanged = false;
				IList itemsToUpdate = new ArrayList();
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange change = (lornevia.data.model.AttributeStateChange)e.get(i);
						// chosen is written by itemSelected and holds no menu state, so changes to
						// it are skipped.
						if (change.tag() == MainMenu.Model.chosen)
						{
							continue;
						}
						else if (change.tag() == MainMenu.Model.visible && e.getSource() == outer.getModel())
						{
							visibilityChanged = true;
						}
						else if (change.tag() == MainMenu.Model.item)
						{
							itemsChanged = true;
						}
						else if (change.tag() == MainMenu.Model.Item.name || change.tag() == MainMenu.Model.Item.index || change.tag() == MainMenu.Model.Item.style || change.tag() == MainMenu.Model.Item.shortcut)
						{
							outer.logger.warning("Cannot change name, index or style of menu item.");
							continue;
						}
						else
						{
							// Every remaining change is treated as an item change on the event's
							// source, which is cast to a data set.
							lornevia.data.model.DataSet item = (lornevia.data.model.DataSet)e.getSource();
							string style = item.getStringAt(MainMenu.Model.Item.style, 0, "");
							int @checked = item.getIntAt(MainMenu.Model.Item.@checked, 0, 0);
							// Setting checked to 1 on a radio item clears checked on each sibling
							// in the same sequence and queues the siblings too; the Contains
							// checks keep every item queued once.
							if (change.tag() == MainMenu.Model.Item.@checked && @checked == 1 && style.Equals("radio"))
							{
								IList siblings = outer.getSiblings(item);
								IEnumerator siblings_enum = siblings.GetEnumerator();
								while (siblings_enum.MoveNext())
								{
									lornevia.data.model.DataSet sibling = (lornevia.data.model.DataSet)siblings_enum.Current;
									sibling.setAt(MainMenu.Model.Item.@checked, 0, 0);
									if (!itemsToUpdate.Contains(sibling))
									{
										itemsToUpdate.Add(sibling);
									}
								}
							}
							if (!itemsToUpdate.Contains(item))
							{
								itemsToUpdate.Add(item);
							}
						}
					}
				}
				if (itemsChanged)
				{
					// The rebuild runs before the per-item updates below, so those updates use the
					// itemMap entries it has just recorded.
					outer.normalize();
					outer.raiseEvent(new lornevia.application.ui.mainmenu.events.MainMenuReconfigureEvent(outer));
				}
				if (visibilityChanged)
				{
					outer.raiseEvent(new lornevia.application.ui.mainmenu.events.MainMenuVisibilityEvent(outer));
				}
				IEnumerator itemsToUpdate_enum = itemsToUpdate.GetEnumerator();
				while (itemsToUpdate_enum.MoveNext())
				{
					lornevia.data.model.DataSet item = (lornevia.data.model.DataSet)itemsToUpdate_enum.Current;
					outer.updateNormal(item);
					// The event carries the merged item, or null when item has no entry in
					// itemMap.
					outer.raiseEvent(new lornevia.application.ui.mainmenu.events.MainMenuItemEvent(outer, (lornevia.data.model.DataSet)outer.itemMap.get(item)));
				}
			}
			public ModelStateListener(MainMenuCore core)
			{
				outer = core;
				if (core == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(core);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
