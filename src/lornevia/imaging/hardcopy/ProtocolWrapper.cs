/*
 * Wraps a protocol DataSet whose description attribute holds composite, component and attachment
 * nodes, and provides lookup, add, remove, rename and wiring operations over them. One composite
 * is treated as active, and the layout, content-table and cell methods all act on it; when none
 * has been chosen, the first composite in the description is picked lazily. The active composite's
 * content table is a flat list of alternating cell name and content name, and the add, rename and
 * remove methods keep it in step with the description. When an engine is present, the hang and
 * replace methods also register live control objects with it, under the same names used in the
 * protocol. hangLiveViewer combines these steps for a running viewer and its wired peers.
 */
using System;
using System.Collections.Generic;
using java.lang;
using java.util;
using lornevia.data.model;
using lornevia.xml;

using Exception = java.lang.Exception;
using Object = System.Object;
using String = System.String;
using Math = System.Math;
using System.Drawing;
using lornevia.core;
using lornevia.data;
using lornevia.imaging.activator;
using lornevia.imaging.protocol;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.imaging.hardcopy
{
	public sealed partial class ProtocolWrapper
	{
		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(ProtocolWrapper)));
		
		/// <summary>
		/// Resolved once when the class is initialised. Most nodes this class creates come from it;
		/// one updateBundle overload uses the passed node's own infospace instead.
		/// </summary>
		private static readonly Infospace infospace = ContextBroker.infospace();
		
		/// <summary>
		/// Class name written into composites built by addPrintableComposite.
		/// </summary>
		private const String printableCompositeClass		= "lornevia.imaging.protocol.VirtualManager";
		
		/// <summary>
		/// Class name given to components built by addPrintableViewer.
		/// </summary>
		private const String printableViewerClass			= "lornevia.imaging.viewer.VirtualViewer";
		
		/// <summary>
		/// Class name stored on the component node that addDataBundle creates.
		/// </summary>
		private const String bundleClass					= "lornevia.data.DataBundle";

		/// <summary>
		/// Cached active composite; null means none chosen yet, and getActiveComposite then fills
		/// it from the description on demand.
		/// </summary>
		private DataSet activeComposite						= null;

		/// <summary>
		/// Only the engine constructor sets this; the hang, replace and getInstance methods return
		/// early while it is null.
		/// </summary>
		private PresentationEngine engine					= null;

		private DataSet protocol							= null;

		/// <summary>
		/// Holds the most recent bundle from addDataBundle; each call replaces it.
		/// </summary>
		private DataSet dataBundle							= null;
		public const string defaultDataBundleName = "ProtocolWrapper.DataBundle";

		/// <summary>
		/// Property key under which setContentLayout and getContentLayout store the content layout
		/// on the active composite.
		/// </summary>
		private static String contentLayout = "contentLayout";

		/// <summary>
		/// Initialises the engine infoset first, then creates a fresh protocol from
		/// Config.Protocol; no engine is attached and no composite is active.
		/// </summary>
		public ProtocolWrapper()
		{
			PresentationEngine.Infoset.init();
			protocol = infospace.createDataSet(Config.Protocol);
		}

		/// <summary>
		/// A null compositeName leaves the choice to getActiveComposite, which picks the first
		/// composite. An unknown name leaves the active composite unset as well.
		/// </summary>
		public ProtocolWrapper(DataSet protocol, String compositeName)
		{
			this.protocol = protocol;
			if (compositeName != null)
				setActiveComposite(compositeName);
		}

		public ProtocolWrapper(DataSet protocol)
		{
			this.protocol = protocol;
		}

		/// <summary>
		/// The protocol is the engine's own model, so every edit made here goes straight into it.
		/// </summary>
		public ProtocolWrapper(PresentationEngine engine, String compositeName)
		{
			this.protocol = engine.getModel();
			this.engine = engine;
			setActiveComposite(compositeName);
		}

		/// <summary>
		/// Scans the description in order and caches the first composite found. The field is set
		/// before validateComposite runs, so that method's own call back here returns the cached
		/// node instead of rescanning. Returns null when there is no description or no composite.
		/// </summary>
		public DataSet getActiveComposite()
		{
			if (activeComposite == null)
			{
				DataAttribute desc = protocol.get(PresentationEngine.Model.description);
				if (desc == null)
					return null;
				for (int i = 0; i < desc.size(); i++)
				{
					DataSet node = (DataSet)desc.getAt(i);
					if (node.name().Equals(PresentationEngine.Model.Composite.Name))
					{
						activeComposite = node;
						validateComposite();
						break;
					}
				}
			}
			return activeComposite;
		}

		/// <summary>
		/// Matches composites by their name attribute, reading a missing name as "", so passing ""
		/// selects an unnamed composite. If nothing matches, it returns null and leaves the current
		/// active composite unchanged.
		/// </summary>
		public DataSet setActiveComposite(String name)
		{
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return null;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				if (node.name().Equals(PresentationEngine.Model.Composite.Name) != true)
					continue;
				if (!node.getStringAt(PresentationEngine.Model.Composite.name, 0, "").Equals(name))
					continue;
				setActiveComposite(node);
				return activeComposite;
			}
			return null;
		}
		
		/// <summary>
		/// removeComposite also calls this with null; validateComposite returns at once in that
		/// case.
		/// </summary>
		private void setActiveComposite(DataSet composite)
		{
			activeComposite = composite;
			validateComposite();
		}

		/// <summary>
		/// The new composite becomes active only when getActiveComposite finds none, and that call
		/// may itself pick an existing composite first. Activation happens before the node is
		/// appended to the description, which works because the private setter assigns the field
		/// directly.
		/// </summary>
		public DataSet addPrintableComposite(String compositeName)
		{
			DataSet composite = infospace.createDataSet(PresentationEngine.Model.Composite.Name);
			composite.add(PresentationEngine.Model.Composite.name, compositeName);
			composite.add(PresentationEngine.Model.Composite.klass, printableCompositeClass);
			if (getActiveComposite() == null)
				setActiveComposite(composite);
			else
				validateComposite();
			protocol.add(PresentationEngine.Model.description, composite);
			return composite;
		}
		
		
		/// <summary>
		/// Replaces the active composite's surface with one anchored at the origin. For example,
		/// (1024, 768) stores location [0,0] and size [1024,768].
		/// </summary>
		public void setResolution(int width, int height)
		{
			DataSet surface = infospace.createDataSet(PresentationEngine.Model.Composite.Surface.Name);
			surface.set(PresentationEngine.Model.Composite.Surface.location, new int[]{0,0});
			surface.set(PresentationEngine.Model.Composite.Surface.size, new int[]{width,height});
			getActiveComposite().set(PresentationEngine.Model.Composite.surface, surface);
		}
		
		
		/// <summary>
		/// The bundle is stored as an ordinary component node carrying the DataBundle class name,
		/// and it is also kept in the dataBundle field.
		/// </summary>
		public DataSet addDataBundle(String name)
		{
			dataBundle = infospace.createDataSet(PresentationEngine.Model.Component.Name);
			dataBundle.add(PresentationEngine.Model.Component.name, name);
			dataBundle.add(PresentationEngine.Model.Component.klass, bundleClass);
			protocol.add(PresentationEngine.Model.description, dataBundle);
			return dataBundle;
		}
		
		/// <summary>
		/// The component's class is the Java-style name of PrintDataView, which is the same value
		/// hangDataView records.
		/// </summary>
		public DataSet addDataView(String dvName, DataSet model)
		{
			return addComponent(dvName, java.lang.Class.FromType(typeof(PrintDataView)).getName(), model);
		}

		
		
		/// <summary>
		/// Reads the composite name attribute first and falls back to the component name attribute.
		/// Nodes carrying neither are skipped. The first match in description order wins, so a
		/// later node with a duplicate name is never returned.
		/// </summary>
		public DataSet findDataSet(String name)
		{
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return null;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = null;
				if (node.contains(PresentationEngine.Model.Composite.name))
					dsName = node.getStringAt(PresentationEngine.Model.Composite.name, 0);
				else if (node.contains(PresentationEngine.Model.Component.name))
					dsName = node.getStringAt(PresentationEngine.Model.Component.name, 0);
				if (dsName == null)
					continue;
				if (name.Equals(dsName))
					return node;
			}
			return null;
		}

		
		/// <summary>
		/// Unlike getComponents, this returns null rather than an empty list when the protocol has
		/// no description. Class names are compared exactly, and a missing class reads as "".
		/// </summary>
		public List findComponentsByClass(String className)
		{
			ArrayList dsList	= new ArrayList();
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return null;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet dset = (DataSet)desc.getAt(i);
				String dsetName = dset.name();
				if (dsetName.Equals(PresentationEngine.Model.Component.Name) != true)
					continue;
				if (dset.getStringAt(PresentationEngine.Model.Component.klass, 0, "").Equals(className) != true)
					continue;
				dsList.add(dset);
			}
			return dsList;
		}

		
		/// <summary>
		/// After the node is removed, the cell that displays it in the active composite's content
		/// table is emptied. findContentCell returns "" when no cell shows it, and the blank check
		/// then skips the update. Only the first matching cell is cleared.
		/// </summary>
		public void removeComponent(String name)
		{
			// Find this component in the working protocol.
			// Remove it and any occurrences in composite layouts.
			DataSet component = findDataSet(name);
			if (component == null)
				return;
			protocol.remove(PresentationEngine.Model.description, component);
			string cellName = this.findContentCell(name);
			if (cellName != null && cellName.Trim().Equals("") == false)
				this.setCellContent(cellName, "");
		}

		/// <summary>
		/// The identity comparison uses the cached active composite. If the removed node was
		/// active, the field is cleared. findContentCell then re-runs getActiveComposite, so the
		/// cell lookup happens in whichever composite is picked next.
		/// </summary>
		public void removeComposite(String name)
		{
			// Find this composite in the working protocol.
			// Remove it and any occurrences in composite layouts.
			DataSet composite = findDataSet(name);
			if (composite == null)
				return;
			protocol.remove(PresentationEngine.Model.description, composite);
			// The active composite is cleared after its removal, so that no dangling active
			// reference is left.
			if (composite == getActiveComposite())
				setActiveComposite((DataSet)null);
			string cellName = this.findContentCell(name);
			if (cellName != null && cellName.Trim().Equals("") == false)
			{
				this.setCellContent(cellName, "");
			}
		}
		
		/// <summary>
		/// Reads only the composite name attribute of each node and, unlike findDataSet, never
		/// falls back to the component name attribute.
		/// </summary>
		public bool isNameUsed(String name)
		{
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return false;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.getStringAt(PresentationEngine.Model.Composite.name, 0);
				if (name.Equals(dsName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The content table stores pairs, so odd positions hold content names and empty cells are
		/// skipped. For example, [cell.0, viewer1, cell.1, ""] yields [viewer1].
		/// </summary>
		public ArrayList getVisibleComponents()
		{
			if (this.getActiveComposite().contains(PresentationEngine.Model.Composite.content) == false)
				generateContentTable();

			ArrayList components = new ArrayList();
			if (getActiveComposite().contains(PresentationEngine.Model.Composite.content))
			{
				for (int i = 0; i < getActiveComposite().sizeOf(PresentationEngine.Model.Composite.content); i += 2)
				{
					String name = getActiveComposite().getStringAt(PresentationEngine.Model.Composite.content, i + 1);
					if (name.Equals("") == false)
					{
						components.add(name);
					}
				}
			}
			return components;
		}

		/// <summary>
		/// Returns null when the node has no composite name attribute.
		/// </summary>
		public String getComponentName(DataSet node)
		{
			return node.getStringAt(PresentationEngine.Model.Composite.name, 0, null);
		}

		
		/// <summary>
		/// Returns composite nodes in description order; the list is empty when there is no
		/// description.
		/// </summary>
		public ArrayList getComposites()
		{
			ArrayList composites = new ArrayList();

			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return composites;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Composite.Name))
					composites.add(node);
			}
			return composites;
		}

		public ArrayList getCompositeNames()
		{
			return getCompositeNames(protocol);
		}

		/// <summary>
		/// This static form works on any protocol DataSet. An unnamed composite contributes "" to
		/// the list, so positions stay aligned with getComposites.
		/// </summary>
		public static ArrayList getCompositeNames(DataSet protocol)
		{
			ArrayList composites = new ArrayList();

			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return composites;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Composite.Name))
					composites.add(node.getStringAt(PresentationEngine.Model.Composite.name, 0, ""));
			}
			return composites;
		}


		public ArrayList getComponents()
		{
			return getComponents(this.protocol);
		}

		/// <summary>
		/// Returns component nodes in description order, or an empty list when there is no
		/// description.
		/// </summary>
		public static ArrayList getComponents(DataSet protocol)
		{
			ArrayList components = new ArrayList();
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return components;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Component.Name))
					components.add(node);
			}
			return components;
		}

		public ArrayList getComponentNames()
		{
			return getComponentNames(this.protocol);
		}

		/// <summary>
		/// An unnamed component contributes "" to the list.
		/// </summary>
		public static ArrayList getComponentNames(DataSet protocol)
		{
			ArrayList components = new ArrayList();
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return components;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Component.Name))
					components.add(node.getStringAt(PresentationEngine.Model.Component.name, 0, ""));
			}
			return components;
		}



		/// <summary>
		/// Returns every attachment node in description order.
		/// </summary>
		public ArrayList getAttachments()
		{
			ArrayList attachments = new ArrayList();
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return attachments;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Attachment.Name))
					attachments.add(node);
			}
			return attachments;
		}

		/// <summary>
		/// Both ends must match exactly; a missing source or target reads as "".
		/// </summary>
		public ArrayList getAttachments(String source, String target)
		{
			ArrayList attachments = new ArrayList();
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return attachments;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Attachment.Name)
					&& node.getStringAt(PresentationEngine.Model.Attachment.source, 0, "").Equals(source)
					&& node.getStringAt(PresentationEngine.Model.Attachment.target, 0, "").Equals(target))
					attachments.add(node);
			}
			return attachments;
		}


		/// <summary>
		/// Matches attachments with either end equal to subject. A node whose source and target are
		/// both subject is added only once, because the two tests are joined with "or".
		/// </summary>
		public ArrayList getAttachments(String subject)
		{
			ArrayList attachments = new ArrayList();
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return attachments;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Attachment.Name))
					if (node.getStringAt(PresentationEngine.Model.Attachment.source, 0, "").Equals(subject)
						|| node.getStringAt(PresentationEngine.Model.Attachment.target, 0, "").Equals(subject))
						attachments.add(node);
			}
			return attachments;
		}


		/// <summary>
		/// Selects attachment nodes whose target equals the given name.
		/// </summary>
		public ArrayList getIncomingAttachments(String target)
		{
			ArrayList attachments = new ArrayList();
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return attachments;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Attachment.Name))
					if (node.getStringAt(PresentationEngine.Model.Attachment.target, 0, "").Equals(target))
						attachments.add(node);
			}
			return attachments;
		}


		/// <summary>
		/// Selects attachment nodes whose source equals the given name.
		/// </summary>
		public ArrayList getOutgoingAttachments(String source)
		{
			ArrayList attachments = new ArrayList();
			DataAttribute desc = protocol.get(PresentationEngine.Model.description);
			if (desc == null)
				return attachments;
			for (int i = 0; i < desc.size(); i++)
			{
				DataSet node = (DataSet)desc.getAt(i);
				String dsName = node.name();
				if (dsName.Equals(PresentationEngine.Model.Attachment.Name))
					if (node.getStringAt(PresentationEngine.Model.Attachment.source, 0, "").Equals(source))
						attachments.add(node);
			}
			return attachments;
		}



		public PresentationEngine getEngine()
		{
			return engine;
		}

		/// <summary>
		/// The layout is parsed into an Outline and serialised again before it is stored as a
		/// property. It is kept apart from the absolute layout attribute.
		/// </summary>
		public void setContentLayout(String layout)
		{
			ConfigHelper.setProperty(getActiveComposite(), 1074221089, contentLayout, new LayoutEngine.Outline(layout).toXmlString());
		}
		/// <summary>
		/// Falls back to the absolute layout when the property is missing or empty. Otherwise the
		/// stored value is parsed and serialised again.
		/// </summary>
		public string getContentLayout()
		{
			string[] value = (string[])ConfigHelper.getProperty(getActiveComposite(), 1074221089, contentLayout);
			if (value == null || value.Length == 0)
				return getAbsoluteLayout();
			return new LayoutEngine.Outline(value[0]).toXmlString();
		}

		/// <summary>
		/// The content table is generated only when absent, so existing cell-to-content pairs
		/// survive a layout change even if the new layout names other cells.
		/// </summary>
		public void setAbsoluteLayout(String layout)
		{
			getActiveComposite().set(PresentationEngine.Model.Composite.layout, layout);
			if (getActiveComposite().contains(PresentationEngine.Model.Composite.content) == false)
				generateContentTable();
		}
		
		/// <summary>
		/// Returns null when there is no active composite or it has no layout attribute.
		/// </summary>
		public String getAbsoluteLayout()
		{
			if (getActiveComposite() == null)
				return null;
			return getActiveComposite().getStringAt(PresentationEngine.Model.Composite.layout, 0, null);
		}


		/// <summary>
		/// Cell names come from the absolute layout, not from the content layout property.
		/// </summary>
		public String[] getCellNames()
		{
			return LayoutEngine.Outline.getCellNames(getAbsoluteLayout());
		}

		/// <summary>
		/// Null or blank content is normalised to "", which marks an empty cell. The first pair
		/// whose cell name matches gets its content replaced. Otherwise a new pair is appended:
		/// with a four-entry table, the cell name goes to index 4 and the content to index 5.
		/// </summary>
		public void setCellContent(String cellName, String content)
		{
			if (content == null || content.Trim().Equals("") != false)
				content = "";
			if (getActiveComposite().contains(PresentationEngine.Model.Composite.content) == false)
				generateContentTable();
			String[] contentMap	= new String[0];
			if (getActiveComposite().contains(PresentationEngine.Model.Composite.content))
			{
				contentMap = (String[])getActiveComposite().get(PresentationEngine.Model.Composite.content).toArray();
				for (int i = 0; i < contentMap.Length; i += 2)
				{
					if (contentMap[i].Equals(cellName) != false)
					{
						// Found this cell. Replace its content.
						getActiveComposite().setAt(PresentationEngine.Model.Composite.content, i + 1, content);
						return;
					}
				}
			}
			// Writing at the current length extends the table by one pair.
			getActiveComposite().setAt(PresentationEngine.Model.Composite.content, contentMap.Length, cellName);
			getActiveComposite().setAt(PresentationEngine.Model.Composite.content, contentMap.Length + 1, content);
		}

		/// <summary>
		/// Returns the trimmed content of the first matching cell. It returns "" for a null name, a
		/// missing table or an unknown cell, so "" cannot tell an empty cell from an absent one.
		/// </summary>
		public String findCellContent(String cellName)
		{
			if (cellName == null)
				return "";
			if (getActiveComposite().contains(PresentationEngine.Model.Composite.content) == false)
				return "";
			String[] contentMap = (String[])getActiveComposite().get(PresentationEngine.Model.Composite.content).toArray();
			for (int i = 0; i < contentMap.Length; i += 2)
			{
				if (contentMap[i].Equals(cellName))
				{
					// Found this cell. Return its content.
					return contentMap[i + 1].Trim();
				}
			}
			return "";
		}
		
		/// <summary>
		/// Reverse lookup that compares trimmed content names and returns the first cell showing
		/// the content. It returns "" when nothing matches.
		/// </summary>
		public string findContentCell(String contentName)
		{
			if (contentName == null)
				return "";
			if (getActiveComposite().contains(PresentationEngine.Model.Composite.content) == false)
				return "";
			String[] contentMap = (String[])getActiveComposite().get(PresentationEngine.Model.Composite.content).toArray();
			for (int i = 0; i < contentMap.Length; i += 2)
			{
				if (contentMap[i + 1].Trim().Equals(contentName.Trim()))
				{
					// Found this content. Return its cell.
					return contentMap[i];
				}
			}
			return "";
		}


		/// <summary>
		/// findDataSet can also match a composite, yet the new name is written to the component
		/// name attribute. Only the first content entry exactly equal to origName, untrimmed, is
		/// renamed.
		/// </summary>
		public bool renameComponent(String origName, String newName)
		{
			DataSet component = findDataSet(origName);
			if (component == null)
				return false;
			component.set(PresentationEngine.Model.Component.name, newName);
			if (getActiveComposite().contains(PresentationEngine.Model.Composite.content) == false)
				generateContentTable();
			if (getActiveComposite().contains(PresentationEngine.Model.Composite.content))
			{
				String[] contentMap	= (String[])getActiveComposite().get(PresentationEngine.Model.Composite.content).toArray();
				for (int i = 0; i < contentMap.Length; i += 2)
				{
					if (contentMap[i + 1].Equals(origName))
					{
						getActiveComposite().setAt(PresentationEngine.Model.Composite.content, i + 1, newName);
						break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Ensures the active composite has a layout attribute, defaulting to "", and a content
		/// table. Nothing is done when no composite is active.
		/// </summary>
		private void validateComposite()
		{
			DataSet s = getActiveComposite();
			if (s == null)
				return;
			if (s.contains(PresentationEngine.Model.Composite.layout) == false)
				s.add(PresentationEngine.Model.Composite.layout, "");
			if (s.contains(PresentationEngine.Model.Composite.content) == false)
				generateContentTable();
		}

		
		/**
		 * Use this function to add a container or component node to the protocol.
		 * This is intentionally named to resemble the Collections.add() method.
		 * This function is used when restoring a protocol from XML file.
		 */
		public void add(DataSet ds)
		{
			// The definition comparison identifies composites. validateComposite always works on
			// the active composite, so a composite added while another one is active gets neither
			// a layout nor a content table here.
			if (ds.definition().Equals(ContextBroker.infospace().getDataSetDefinition(PresentationEngine.Model.Composite.Name)))
			{
				if (getActiveComposite() == null)
					setActiveComposite(ds);
				validateComposite();
			}
			protocol.add(PresentationEngine.Model.description, ds);
		}
		

		/// <summary>
		/// The model, when given, is merged in through complete before activation and validation.
		/// The node is appended to the description last.
		/// </summary>
		public DataSet addComposite(String name, String klass, DataSet model)
		{
			DataSet composite = infospace.createDataSet(PresentationEngine.Model.Composite.Name);
			composite.add(PresentationEngine.Model.Composite.name, name);
			composite.add(PresentationEngine.Model.Composite.klass, klass);
			if (model != null)
				composite.complete(model);
			if (getActiveComposite() == null)
				setActiveComposite(composite);
			validateComposite();
			protocol.add(PresentationEngine.Model.description, composite);
			return composite;
		}

		/// <summary>
		/// The class attribute is optional and is omitted when klass is null. The node is appended
		/// without any name-uniqueness check.
		/// </summary>
		public DataSet addComponent(String name, String klass, DataSet model)
		{
			DataSet component = infospace.createDataSet(PresentationEngine.Model.Component.Name);
			component.add(PresentationEngine.Model.Component.name, name);
			if (klass != null)
				component.add(PresentationEngine.Model.Component.klass, klass);
			if (model != null)
				component.complete(model);
			protocol.add(PresentationEngine.Model.description, component);
			return component;
		}


		/// <summary>
		/// Starts from the viewer template, sets its settings value and makes the border one unit
		/// wide. The viewer class is chosen from the bound window toolkit, and any other toolkit
		/// raises UnsupportedOperationException before anything is added.
		/// </summary>
		public void addBlankViewer(String name)
		{
			DataSet viewerModel = lornevia.imaging.viewer.Viewer.Model.template();

			DataSet viewerSettings = (DataSet)viewerModel.getAt(1074221313, 0);
			viewerSettings.set(1074221073, new String[]{"1x1/0"});
			
			DataAttribute int_props = viewerModel.get(1074221063);
			for (int i = 0; i < int_props.size(); i++)
			{
				DataSet int_prop = (DataSet)int_props.getAt(i);
				if (int_prop.getStringAt(1074221056, 0).Equals("#borderWidth") != false)
				{
					int_prop.set(1074221060, new String[]{"1"});
					break;
				}
			}

			String klass = null;
			if (lornevia.core.ContextBroker.bindToObject("#Window.Toolkit").Equals("Forms.Window.Toolkit") != false)
				klass = "lornevia.imaging.viewer.FormsViewer";
			else if (lornevia.core.ContextBroker.bindToObject("#Window.Toolkit").Equals("Swt.Window.Toolkit") != false)
				klass = "lornevia.imaging.viewer.SWTViewer";
			else if (lornevia.core.ContextBroker.bindToObject("#Window.Toolkit").Equals("Awt.Window.Toolkit") != false)
				klass = "lornevia.imaging.viewer.AWTViewer";
			else
				throw new UnsupportedOperationException("Unknown toolkit");
			addComponent(name, klass, viewerModel);
		}


		/// <summary>
		/// Same template edits as addBlankViewer, except the border width is "0" and the class is
		/// always the virtual viewer, so no toolkit lookup is needed.
		/// </summary>
		public void addBlankPrintableViewer(String name)
		{
			DataSet viewerModel = lornevia.imaging.viewer.Viewer.Model.template();
			
			DataSet viewerSettings = (DataSet)viewerModel.getAt(1074221313, 0);
			viewerSettings.set(1074221073, new String[]{"1x1/0"});
			
			DataAttribute int_props = viewerModel.get(1074221063);
			for (int i = 0; i < int_props.size(); i++)
			{
				DataSet int_prop = (DataSet)int_props.getAt(i);
				if (int_prop.getStringAt(1074221056, 0).Equals("#borderWidth") != false)
				{
					int_prop.set(1074221060, new String[]{"0"});
					break;
				}
			}

			addPrintableViewer(name, viewerModel);
		}

		public DataSet addPrintableViewer(String name, DataSet model)
		{
			return addComponent(name, printableViewerClass, model);
		}
		
		/// <summary>
		/// Adds a component node and registers dv with the engine under the same name, so later
		/// getInstance and replaceInstance calls can resolve it.
		/// </summary>
		public void hangDataView(String name, DataView dv)
		{
			if (engine == null)
				return;
			// Hang a DataView onto an existing protocol and description
			DataSet component = infospace.createDataSet(PresentationEngine.Model.Component.Name);
			component.add(PresentationEngine.Model.Component.name, name);
			component.add(PresentationEngine.Model.Component.klass, java.lang.Class.FromType(typeof(PrintDataView)).getName());
			protocol.add(PresentationEngine.Model.description, component);
			engine.setComponentControl(name, dv);
		}
		
		
		/// <summary>
		/// An Actor supplies its own model, while other objects get a component node without one.
		/// The recorded class is the Java-style name of the object's runtime type.
		/// </summary>
		public void hangComponent(String name, Object component)
		{
			if (engine == null)
				return;
			DataSet componentModel = null;
			if (component is Actor)
			{
				componentModel = ((Actor)component).getModel();
			}
			addComponent(name, java.lang.Class.FromType(component.GetType()).getName(), componentModel);
			engine.setComponentControl(name, component);
		}


		/// <summary>
		/// Composites are re-registered as window controls under origName, and components as
		/// component controls under name. A name found as neither kind changes nothing.
		/// </summary>
		public void replaceInstance(String name, Object newInstance, String origName)
		{
			if (engine == null)
				return;
			DataSet ds = findDataSet(name);
			if (ds == null)
				return;
			if (ds.name().Equals(PresentationEngine.Model.Composite.Name) != false)
				engine.setWindowControl(origName, newInstance);
			else if (ds.name().Equals(PresentationEngine.Model.Component.Name) != false)
				engine.setComponentControl(name, newInstance);
		}
		
		/// <summary>
		/// Uses the same name both for the lookup and for the window-control key.
		/// </summary>
		public void replaceInstance(String name, Object newInstance)
		{
			replaceInstance(name, newInstance, name);
		}
		
		/// <summary>
		/// Asks the engine for a window control or a component control, depending on the kind of
		/// node found under name.
		/// </summary>
		public Object getInstance(String name)
		{
			if (engine == null)
				return null;
			DataSet ds = findDataSet(name);
			if (ds == null)
				return null;
			if (ds.name().Equals(PresentationEngine.Model.Composite.Name) != false)
			{
				return (Object)engine.getWindowControl(name);
			}
			else if (ds.name().Equals(PresentationEngine.Model.Component.Name) != false)
			{
				return (Object)engine.getComponentControl(name);
			}
			return null;
		}
		
		/// <summary>
		/// The pin is optional and omitted when null. Repeated calls append duplicate attachments.
		/// </summary>
		public void attach(String source, String target, String port, String pin)
		{
			DataSet attachment = infospace.createDataSet(PresentationEngine.Model.Attachment.Name);
			attachment.add(PresentationEngine.Model.Attachment.source, source);
			attachment.add(PresentationEngine.Model.Attachment.target, target);
			attachment.add(PresentationEngine.Model.Attachment.port, port);
			if (pin != null)
				attachment.add(PresentationEngine.Model.Attachment.pin, pin);
			protocol.add(PresentationEngine.Model.description, attachment);
		}
		
		
		/// <summary>
		/// Narrows the candidates by source and target, then requires the same port. A null pin
		/// matches only attachments without a pin attribute. At most one attachment, the first
		/// match, is removed.
		/// </summary>
		public bool detach(String source, String target, String port, String pin)
		{
			List attachments = getAttachments(source, target);
			Iterator itr = attachments.iterator();
			while (itr.hasNext())
			{
				DataSet attachment = (DataSet)itr.next();
				if (port.Equals(attachment.getStringAt(PresentationEngine.Model.Attachment.port, 0, null)) != false)
				{
					if (pin == null && attachment.contains(PresentationEngine.Model.Attachment.pin) == false)
					{
						this.protocol.remove(PresentationEngine.Model.description, attachment);
						return true;
					}
					else if (pin != null && pin.Equals(attachment.getStringAt(PresentationEngine.Model.Attachment.pin, 0, null)) != false)
					{
						this.protocol.remove(PresentationEngine.Model.description, attachment);
						return true;
					}
				}
			}
			return false;
		}


		public DataSet getProtocol()
		{
			return protocol;
		}

		/// <summary>
		/// Backslashes in filename become forward slashes. A frame node takes its parent as the
		/// series. Image and frame nodes are referenced through their SopReference string, and any
		/// other node through a value read from the series.
		/// </summary>
		public static void updateBundle(DataSet bundle, DataNode node, String filename)
		{
			if (filename != null)
				filename = filename.Replace('\\', '/');
			// Add a data reference node to the bundle.
			DataSetDefinition imageDef = node.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Image);
			DataSetDefinition frameDef = node.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Frame);
			DataNode series = node;
			if (node.definition().isDerivedFrom(frameDef))
				series = node.getParent();
			DataSet dataRef = node.infospace().createDataSet(lornevia.data.dicom.Dicom.DataReference);
			dataRef.add(528720, series.getAt(524310, 0));
			if (node.definition().isDerivedFrom(imageDef) || node.definition().isDerivedFrom(frameDef))
				dataRef.add(528725, new SopReference(node).ToString());
			else
				dataRef.add(528725, series.getAt(524312, 0));
			if (filename != null)
				dataRef.setAt(267520, 0, filename);
			bundle.add(537350311, dataRef);
		}

		/// <summary>
		/// referencedFileId must not be null, because Replace is called on it before anything else.
		/// </summary>
		public static void updateBundle(DataSet bundle, String referencedFileId, String sopClassUid, String sopInstanceUid)
		{
			referencedFileId = referencedFileId.Replace('\\', '/');
			// Add a data reference node to the bundle.
			DataSet dataRef = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.DataReference);
			dataRef.add(528720, sopClassUid);
			dataRef.add(528725, sopInstanceUid);
			dataRef.setAt(267520, 0, referencedFileId);
			bundle.add(537350311, dataRef);
		}

		
		/// <summary>
		/// The viewer is hung only if its name is not in use yet. Each data-port pin gets its own
		/// uniquely named data view component, attached to the viewer. The returned names list only
		/// the peer components hung from the remaining ports.
		/// </summary>
		public String[] hangLiveViewer(String viewerName, Viewer viewerToHang, HashMap componentInstanceMap)
		{
			ArrayList componentNames	= new ArrayList();
			DataSet viewerClone			= (DataSet)viewerToHang.getModel().copy();
			DataSet profile				= (DataSet)viewerClone.getAt(1074221314, 0);
			if (profile != null)
			{
				// Reset the user's influence on where the ports go.
				profile.set(1074221057, new int[]{-1});
				profile.set(1074221068, new int[]{-1});
				profile.set(1074221065, new String[]{"#DataPort"});
			}

			if (findDataSet(viewerName) == null)
			{
				hangComponent(viewerName, viewerToHang);
			}
			
			// Attach DataViews that belong to DataPorts.
			if (viewerToHang.containsPort("#DataPort"))
			{
				Iterator pinItr = viewerToHang.port("#DataPort").pins().iterator();
				while (pinItr.hasNext())
				{
					Pin pin = (Pin)pinItr.next();
					DataView wire			= (DataView)pin.wire();
					String dataViewComponentName = dataViewName(pin.name());
					hangDataView(dataViewComponentName, wire);
					attach(dataViewComponentName, viewerName, pin.port().role(), pin.name());
				}
			}

			// Attach scope contexts
			Iterator itr = viewerToHang.ports();
			while (itr.hasNext())
			{
				Port port = (Port)itr.next();
				String portRole = port.role();
				// These port roles are skipped: the data port was handled above, and the other
				// three are never hung here.
				if (portRole.Equals("#ModelPort") != false
					|| portRole.Equals("#InteractorManagerPort") != false
					|| portRole.Equals("#InteractorPort") != false
					|| portRole.Equals("#DataPort") != false)
					continue;
				List pins = port.pins();
				for (int i = 0; i < pins.size(); i++)
				{
					Pin pin = (Pin)pins.get(i);
					if (pin.wire() is PresentationScope)
						continue;
					String compName	= pin.name();
					// componentInstanceMap must hold an Object[] for every such wire. Its first
					// element becomes the component name and replaces the pin name.
					Object[] instances = (Object[])componentInstanceMap.get(pin.wire());
					compName = (String)instances[0];
					hangComponent(compName, pin.wire());
					componentNames.add(compName);
					attach(compName, viewerName, portRole, pin.name());
				}
			}
			String[] names = new String[componentNames.size()];
			for (int i = 0; i < componentNames.size(); i++)
				names[i] = (String)componentNames.get(i);
			return names;
		}


		/// <summary>
		/// Appends a fresh UID, so hanging the same pin twice gives distinct names; pin "left"
		/// yields "ProtocolWrapper.DataView.pin.left." followed by the UID.
		/// </summary>
		private static String dataViewName(String dvPinName)
		{
			return "ProtocolWrapper.DataView.pin." + dvPinName + "." + DataUtilities.getNextUid();
		}

		/// <summary>
		/// Copies the element tree into buffer recursively. Each cell element is written
		/// self-closing, with its name attribute replaced by a sequential "cell.N", and the pair
		/// [new name, original value] is recorded. Two cells named a and b become cell.0 and
		/// cell.1, mapped to a and b. Each recursion level returns on its parent's end tag, and
		/// text nodes are skipped.
		/// </summary>
		private static void innerGenerateContentTable(XmlReader rdr, StringBuffer buffer, ArrayList cellToContentMap)
		{
			while (rdr.read())
			{
				if (rdr.nodeType() == XmlNodeType.EndElement)
					break;
				if (rdr.nodeType() != XmlNodeType.Element)
					continue;
				if (rdr.isEof())
					break;
				if ("cell".Equals(rdr.localName()))
				{
					rdr.moveToElement();
					buffer.append("<").append(rdr.name());
					for (bool b = rdr.moveToFirstAttribute(); b; b = rdr.moveToNextAttribute())
					{
						if (rdr.name().Equals("name"))
						{
							String cellName = "cell." + cellToContentMap.size();
							buffer.append(' ').append(rdr.name()).append("=\"").append(cellName).append('"');
							cellToContentMap.add(new String[] { cellName, rdr.value() });
						}
						else
						{
							buffer.append(' ').append(rdr.name()).append("=\"").append(rdr.value()).append('"');
						}
					}
					buffer.append("/>");
				}
				else
				{
					String name = rdr.name();
					buffer.append("<").append(name);
					for (bool b = rdr.moveToFirstAttribute(); b; b = rdr.moveToNextAttribute())
						buffer.append(' ').append(rdr.name()).append("=\"").append(rdr.value()).append('"');
					buffer.append(">");
					innerGenerateContentTable(rdr, buffer, cellToContentMap);
					buffer.append("</").append(name).append(">");
				}
			}
		}

		public sealed class Debug
		{
			/// <summary>
			/// Prints each port role followed by its pin names, indented, to standard output, then
			/// a blank line.
			/// </summary>
			public static void dumpPorts(String description, Portal portal)
			{
				java.lang.System.@out.println(description);
				Iterator itr = portal.ports();
				while (itr.hasNext())
				{
					Port port = (Port)itr.next();
					String portRole = port.role();
					java.lang.System.@out.println(portRole + ":");
					List pins = port.pins();
					for (int i = 0; i < pins.size(); i++)
					{
						Pin pin = (Pin)pins.get(i);
						java.lang.System.@out.println("     " + pin.name());
					}
				}
				java.lang.System.@out.println();
			}
		}
	}
}
