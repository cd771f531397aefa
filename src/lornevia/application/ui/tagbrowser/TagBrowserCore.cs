/*
 * Builds the rows of a tag browser: a flat list of name, tag and value entries taken from a data
 * set on the "#SourcePort" port, with display settings (grouping, collapsing, sorting, filter,
 * font) read from a model data set on the "#ModelPort" port. Both ports live in a PortalImpl that
 * the core delegates to. getEntries is the main path: it reads the filter, walks the source tree
 * recursively through generateEntries, and sorts either per group or once overall. Listeners ask
 * the UI to reconfigure or refresh when a port is connected or disconnected, and when a display
 * setting in the model changes.
 */
using System;
using System.Windows.Forms;
using System.Management;

using java.util;
using lornevia.data.model;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.application.imaging.viewer;
using lornevia.application.interop;
using lornevia.application.imaging;
using lornevia.application.core;

namespace lornevia.application.ui.tagbrowser
{
    public partial class TagBrowserCore : TagBrowser
    {
        /// <summary>
        /// Aspect context passed to getAspect when checking whether a data set carries aspect 1.
        /// </summary>
        public readonly Context context;
	
        public PortalImpl portal;
	
        /// <summary>
        /// Attached to "#ModelPort" in the constructor; it installs or clears the watched model and
        /// reconfigures the UI.
        /// </summary>
        public Portal.Listener modelPortSink;
	/// <summary>
	/// Attached to "#SourcePort"; it refreshes the UI whenever the source is connected or
	/// disconnected.
	/// </summary>
	private Portal.Listener sourcePortSink;
	
        /// <summary>
        /// Registered on modelSentry, so it only hears about changes to the data set the sentry
        /// currently watches.
        /// </summary>
        public readonly StateChangeListener modelSink;
	
        /// <summary>
        /// Watches the current model data set; ModelPortListener swaps that data set in and out as
        /// the model port changes.
        /// </summary>
        public readonly DataSentry modelSentry;
	
        public TagBrowserUI ui;
	
	public TagBrowserCore(TagBrowserUI ui) : base()
	{
		context = new Context();
		modelPortSink = new ModelPortListener(this);
		sourcePortSink = new SourcePortListener(this);
		modelSink = new ModelChangeListener(this);
		modelSentry = new DataDomainSentry(new AcceptAllQualifier(this));
		// ui stays null while the portal is built and is set just before the listeners are
		// attached, so listener callbacks run only after it is assigned.
		this.ui = null;

		// Two ports, each declared for lornevia.data.model.DataSet; getModel and getSource only
		// ever read pin 0 of their port.
		this.portal = new PortalImpl(this, new Port.Definition[]{new Port.Definition("#ModelPort", true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))}), new Port.Definition("#SourcePort", true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))})});
		this.ui = ui;
		port("#ModelPort").addListener(modelPortSink);
		port("#SourcePort").addListener(sourcePortSink);
		modelSentry.addListener(modelSink);
	}
	
	public virtual Iterator ports()
	{
		return portal.ports();
	}
	
	public virtual Port port(String name)
	{
		return portal.port(name);
	}
	
	/// <param name="defn"></param>
	public virtual void addPort(Port.Definition defn)
	{
		portal.addPort(defn);
	}
	
	/// <param name="listener"></param>
	public virtual void addListener(Portal.Listener listener)
	{
		portal.addListener(listener);
	}
	
	public virtual void removeListener(Portal.Listener listener)
	{
		portal.removeListener(listener);
	}
	
	/// <param name="role"></param>
	public virtual bool containsPort(String role)
	{
		return portal.containsPort(role);
	}
	
	public virtual void clear()
	{
		portal.clear();
	}
	
	public virtual lornevia.data.model.Context getContext()
	{
		return context;
	}
	
	/// <summary>
	/// Returns the data set wired to pin 0 of the model port, or null when nothing is connected.
	/// </summary>
	public virtual DataSet getModel()
	{
		Port modelPort = port("#ModelPort");
		return modelPort.count() <= 0 ? null : (DataSet) modelPort.pin(0).wire();
	}
	
	public virtual void setModel(DataSet model)
	{
		DataSet current = getModel();
		// Compares references, so setting the same instance again does nothing and fires no port
		// listeners.
		if ((object) current != (object) model)
		{
			if (current != null)
			{
				// The old model is disconnected before the new one is connected, so that pin 0,
				// which getModel reads, holds the new model afterwards.
				port("#ModelPort").disconnect(current);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
		}
	}
	
	/// <summary>
	/// Same pin-0 lookup as getModel, applied to the source port; it returns null when no source is
	/// wired.
	/// </summary>
	public virtual DataSet getSource()
	{
		DataSet result;
		if (port("#SourcePort").count() == 0)
		{
			result = null;
		}
		else
		{
			result = (DataSet) port("#SourcePort").pin(0).wire();
		}
		return result;
	}
	
	/// <summary>
	/// Formats a tag as eight lower-case hex digits with a comma after the first four. For example,
	/// 0x00100010 gives toHexString "100010", which becomes "0010,0010".
	/// </summary>
	public static String formatTag(int tag)
	{
		String str = java.lang.Integer.toHexString(tag);
		java.lang.StringBuffer sb = new java.lang.StringBuffer();
		int i = 0;
		{
			// Digits are read from the end of the string and inserted at the front; '0' is
			// inserted once they run out. The comma goes in after the fourth digit (i == 3), and
			// the loop stops after eight digits.
			int index = str.Length - 1;
			
			while (true)
			{
				if (index >= 0)
				{
					sb.insert(0, str[index]);
				}
				else
				{
					sb.insert(0, '0');
				}
				if (i == 3)
				{
					sb.insert(0, ',');
				}
				++i;
				index--;
				if (i > 7)
				{
					break;
				}
			}
		}
		return sb.ToString();
	}
	
	///<summary>
	///The purpose of this method is to generate tag entries from the given 
	///data-sets and to append the entries to the given array-list. </summary>
    public virtual void generateEntries(lornevia.data.model.DataSet root, String filter, ArrayList entries)
	{
		// With grouping on, every data set gets a header entry first, made with empty tag and
		// value and a null parent.
		if (getGrouping())
		{
			entries.add(new Entry(root, null));
		}
		// Attributes are listed unless grouping is on and the data set has aspect 1, the same
		// value as Context.COLLAPSE; in that case only the header is emitted for it.
		if (!getGrouping() || root.getAspect(getContext(), 1) == null)
		{
			ArrayList group = new ArrayList();
			int[] tags = root.tags();
			for (int i = 0; i < tags.Length; i++)
			{
				DataAttribute attribute = root.get(tags[i]);
				Object array = attribute.toArray();
				// Attributes that hold nested data sets or nodes are skipped here; nested content
				// is reached through the children recursion below.
				if (array is DataSet[] || array is DataNode[])
				{
					continue;
				}
				String tag = formatTag(tags[i]);
				String value = attribute.toDcmString();
				// The filter must already be lower case, as getFilter returns it. It matches the
				// attribute name, the formatted tag or the toDcmString value, so float arrays are
				// matched against their DICOM string rather than the NumberFormat text shown in
				// Entry.
				if (filter != null
					&& attribute.name().ToLower().IndexOf(filter, StringComparison.Ordinal) < 0
					&& tag.ToLower().IndexOf(filter, StringComparison.Ordinal) < 0
					&& value.ToLower().IndexOf(filter, StringComparison.Ordinal) < 0)
				{
					continue;
				}
				group.add(new Entry(attribute, root));
			}
			// When grouping, each data set's attributes are sorted on their own so they stay under
			// their header; without grouping, getEntries sorts the whole list once.
			if (getGrouping())
			{
				sort(group);
			}
			entries.addAll(group);
		}
		// Children are skipped only when grouping and collapse are both on and the data set has
		// aspect 1; otherwise recursion goes depth first, so every subtree follows its parent's
		// entries.
		bool collapsed = getGrouping() && getCollapseSubGroups() && root.getAspect(getContext(), 1) != null;
		if (!collapsed && root is DataNode)
		{
			Iterator children = ((DataNode) root).children().iterator();
			while (children.hasNext())
			{
				DataSet child = (DataSet) children.next();
				generateEntries(child, filter, entries);
			}
		}
	}
	
	///<summary>
	///The purpose of this method is to query the model for the collapse flag. In 
	///order to avoid unnecessary special cases or nill checks it defaults to false 
	///and is none is present in the model. </summary>
    public virtual bool getCollapseSubGroups()
	{
		DataSet con = getModel();
		bool result;
		if (con == null)
		{
			result = false;
		}
		else
		{
			result = con.getIntAt(TagBrowser.Model.collapseSubGroups, 0, 1) != 0 ? true : false;
		}
		return result;
	}
	
	///<summary>
	///The purpose of this method is to query the current model for the grouping 
	///flag. In order to avoid unnecessary special cases or nill checks it defaults 
	///to false and is none is present in the model. </summary>
    public virtual bool getGrouping()
	{
		DataSet con = getModel();
		bool result;
		if (con == null)
		{
			result = false;
		}
		else
		{
			result = con.getIntAt(TagBrowser.Model.grouping, 0, 1) != 0 ? true : false;
		}
		return result;
	}

	/// <summary>
	///The purpose of this method is to query the active model for tag filter String. In
	///order to avoid nill checks and unnecessary special cases this method will default to
	///<code>null</code> and is none is present. </summary>
    public virtual String getFilter()
	{
		DataSet model = getModel();
		String result;
		if (model == null)
		{
			result = null;
		}
		else
		{
			// A model value of null, or one that is blank after trimming, gives null, which
			// generateEntries treats as no filter. For example, "  PatientName " becomes
			// "patientname".
			String tmp = model.getStringAt(TagBrowser.Model.filter, 0, null);
			if (tmp == null)
			{
				result = null;
			}
			else
			{
				tmp = tmp.Trim();
				if (tmp.Length == 0)
				{
					result = null;
				}
				else
				{
					result = tmp.ToLower();
				}
			}
		}
		return result;
	}
	
	///<summary>
	///The purpose of this method is to query the active model for entry sorting method. In
	///order to avoid nill checks and unnecessary special cases this method will default to
	///"NAME"  and is none is present. </summary>
    public virtual String getSorting()
	{
		DataSet model = getModel();
		String result;
		if (model == null)
		{
			result = "NAME";
		}
		else
		{
			result = model.getStringAt(TagBrowser.Model.sorting, 0, "NAME");
		}
		return result;
	}
	
	///<summary>
	///The purpose of this method is to sort a given list in place 
	///using the sorting method of the model. An unrecognized method 
	///leaves the list unsorted. </summary>
	///<param name="list">
	///</param>
    public virtual void sort(List list)
	{
		String sorting = getSorting();
		// Sorting names are matched without regard to case, so "tag" selects TagComparator. Every
		// comparator is built ascending, and Collections.sort is stable, so equal keys keep their
		// generation order.
		if ("NAME".Equals(sorting, StringComparison.OrdinalIgnoreCase))
		{
            Collections.sort(list, new NameComparator(this, true));
		}
		else if ("TAG".Equals(sorting, StringComparison.OrdinalIgnoreCase))
		{
            Collections.sort(list, new TagComparator(this, true));
		}
		else if ("VALUE".Equals(sorting, StringComparison.OrdinalIgnoreCase))
		{
            Collections.sort(list, new ValueComparator(this, true));
		}
	}
	
	/// <summary>
	/// With no source this returns an empty list. Otherwise the filtered entries are generated and,
	/// when not grouped, sorted as a whole by the model's sorting setting.
	/// </summary>
	public virtual List getEntries()
	{
		DataSet source = getSource();
		List result;
		if (source == null)
		{
			result = new ArrayList(0);
		}
		else
		{
			ArrayList list = new ArrayList();
			generateEntries(source, getFilter(), list);
			if (!getGrouping())
			{
				sort(list);
			}
			result = list;
		}
		return result;
	}
	
    /// <summary>
    /// One display row. data holds the DataSet or DataAttribute it came from; parent is the owning
    /// data set for attribute rows and null for group headers.
    /// </summary>
    public class Entry 
	{
		public Entry(DataSet ds, Object parent) : base()
		{
            name = ds.name();
            tag = "";
            value = "";
            this.data = ds;
            this.parent = parent;
		}
		
		public Entry(DataAttribute da, Object parent) : base()
		{
            name = da.name();
            tag = formatTag(da.tag());
            this.data = da;
            this.parent = parent;
            Object array = da.toArray();
            // NumberFormat.getInstance uses the default locale and keeps at most three fraction
            // digits. For example, {1.5, 0.12345} is shown as "1.5 0.123" in an English locale.
            java.text.NumberFormat nf = java.text.NumberFormat.getInstance();
            // Only double and float arrays get locale formatting joined by spaces; every other
            // attribute shows its toDcmString text.
            if (array is double[] || array is float[])
            {
                java.lang.StringBuffer buffer = new java.lang.StringBuffer();
                
                {
                    int index = 0;
                    while (true)
                    {
                        if (index < java.lang.reflect.Array.getLength(array))
                        {
                            if (index != 0)
                            {
                                buffer.append(' ');
                            }
                            if (array is double[])
                            {
                                buffer.append(nf.format(java.lang.reflect.Array.getDouble(array, index)));
                            }
                            else if (array is float[])
                            {
                                buffer.append(nf.format((double) java.lang.reflect.Array.getFloat(array, index)));
                            }
                        }
                        else
                        {
                            break;
                        }
                        index++;
                    }
                }
                value = buffer.ToString();
            }
            else
            {
                value = da.toDcmString();
            }
		}
		
        public String name;
        
        public String tag;
        
        public String value;
        
        /// <summary>
        /// Either a DataSet (header row) or a DataAttribute (attribute row), depending on which
        /// constructor was used.
        /// </summary>
        public Object data;
        
        public Object parent;
	}
	
    public sealed class Context : lornevia.data.model.Context
	{
		/// <summary>
		/// Same value as the aspect number 1 that generateEntries passes to getAspect.
		/// </summary>
		public const int COLLAPSE = 1;
	}
	
    /// <summary>
    /// Orders entries by name with ordinal (case-sensitive, char code) comparison; with ascending
    /// false the operands are swapped.
    /// </summary>
    public class NameComparator : Comparator
	{
		public NameComparator(TagBrowserCore owner, bool ascending)
		{
			this.ascending = ascending;
		}
		
		public virtual int compare(Object o1, Object o2)
		{
			Entry e1 = (Entry) o1;
			Entry e2 = (Entry) o2;
			int result;
			if (ascending)
			{
				result = String.CompareOrdinal(e1.name, e2.name);
			}
			else
			{
				result = String.CompareOrdinal(e2.name, e1.name);
			}
			return result;
		}
		
		public bool ascending = true;
	}
	
    /// <summary>
    /// Orders entries by their formatted tag; since every tag is padded to "gggg,eeee", ordinal
    /// order equals numeric order for attribute rows, and header rows with an empty tag sort first.
    /// </summary>
    public class TagComparator : Comparator
	{
		public TagComparator(TagBrowserCore owner, bool ascending)
		{
			this.ascending = ascending;
		}
		
		public virtual int compare(Object o1, Object o2)
		{
			Entry e1 = (Entry) o1;
			Entry e2 = (Entry) o2;
			int result;
			if (ascending)
			{
				result = String.CompareOrdinal(e1.tag, e2.tag);
			}
			else
			{
				result = String.CompareOrdinal(e2.tag, e1.tag);
			}
			return result;
		}
		
		public bool ascending = true;
	}
	
    /// <summary>
    /// Orders entries by their displayed value string using ordinal comparison, so numbers compare
    /// as text; for example, "10" sorts before "9".
    /// </summary>
    public class ValueComparator : Comparator
	{
		public ValueComparator(TagBrowserCore owner, bool ascending)
		{
			this.ascending = ascending;
		}
		
		public virtual int compare(Object o1, Object o2)
		{
			Entry e1 = (Entry) o1;
			Entry e2 = (Entry) o2;
			int result;
			if (ascending)
			{
				result = String.CompareOrdinal(e1.value, e2.value);
			}
			else
			{
				result = String.CompareOrdinal(e2.value, e1.value);
			}
			return result;
		}
		
		public bool ascending = true;
	}
	
	public class ModelPortListener : Portal.Listener
	{
		
		public virtual void connected(Pin pin)
		{
			// A null wire is ignored. Otherwise the model is completed from
			// TagBrowser.Model.template() before the sentry starts watching it and the UI is
			// reconfigured.
			DataSet model = (DataSet) pin.wire();
			if (model == null)
			{
			}
			else
			{
				model.complete(TagBrowser.Model.template());
				outerThis.modelSentry.setDataSet(model);
				outerThis.ui.reconfigure();
			}
		}
		
		/// <summary>
		/// Clears the watched data set so that changes to a detached model no longer reach
		/// modelSink, then reconfigures the UI.
		/// </summary>
		public virtual void disconnected(Pin pin)
		{
			outerThis.modelSentry.setDataSet(null);
			outerThis.ui.reconfigure();
		}

		private TagBrowserCore outerThis;

		public ModelPortListener(TagBrowserCore enclosingInstance)
		{
			InitBlock(enclosingInstance);
		}
		private void InitBlock(TagBrowserCore enclosingInstance)
		{
			outerThis = enclosingInstance;
		}
	}
	
	public class SourcePortListener : Portal.Listener
	{
		
		public virtual void connected(Pin pin)
		{
			// Only refreshes the UI; the rows themselves are built again on demand through
			// getEntries.
			outerThis.ui.refresh();
		}
		
		public virtual void disconnected(Pin pin)
		{
			outerThis.ui.refresh();
		}

		private TagBrowserCore outerThis;

		public SourcePortListener(TagBrowserCore enclosingInstance)
		{
			InitBlock(enclosingInstance);
		}
		private void InitBlock(TagBrowserCore enclosingInstance)
		{
			outerThis = enclosingInstance;
		}
	}
	
	public class ModelChangeListener : StateChangeListener
	{
		
		public virtual void occurred(Object source, StateChangeEvent e)
		{
			// Scans every change in the event and reconfigures at most once, even when several
			// display settings changed together.
			bool refresh = false;
			{
				int index = 0;
				
				while (true)
				{
					if (index < e.size())
					{
						if (e.get(index) is AttributeStateChange)
						{
							AttributeStateChange asc = (AttributeStateChange) e.get(index);
							// Only changes to font, grouping, collapse, sorting or filter trigger a
							// rebuild.
							if (asc.tag() == TagBrowser.Model.fontFamily || asc.tag() == TagBrowser.Model.fontSize || asc.tag() == TagBrowser.Model.grouping || asc.tag() == TagBrowser.Model.collapseSubGroups || asc.tag() == TagBrowser.Model.sorting || asc.tag() == TagBrowser.Model.filter)
							{
								refresh = true;
							}
						}
					}
					else
					{
						break;
					}
					index++;
				}
			}
			if (refresh)
			{
				outerThis.ui.reconfigure();
			}
		}

		private TagBrowserCore outerThis;

		public ModelChangeListener(TagBrowserCore enclosingInstance)
		{
			InitBlock(enclosingInstance);
		}
		private void InitBlock(TagBrowserCore enclosingInstance)
		{
			outerThis = enclosingInstance;
		}
	}
	
	/// <summary>
	/// Returns true for every candidate and parent, so the sentry applies no restriction from this
	/// qualifier.
	/// </summary>
	public class AcceptAllQualifier : DataDomainSentry.Qualifier
	{
		
		public virtual bool belongs(DataSet candidate, DataSet parent)
		{
			return true;
		}

		public AcceptAllQualifier(TagBrowserCore enclosingInstance)
		{
		}
	}
    }
}
