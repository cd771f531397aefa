/*
 * A Windows Forms control that lists data attributes in a three-column list view with name, tag
 * and value columns. Port, listener and model handling are delegated to a TagBrowserCore created
 * with this control, and that core also supplies the entries that refresh turns into rows.
 * reconfigure reads font family, size, grouping and sorting from the model, falling back to
 * defaults, then rebuilds the fonts and refills the list. Selecting a group row toggles a
 * collapsed aspect on its DataSet, and clicking a column header writes a sorting value into the
 * model.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using java.lang;
using java.util;
using com.ms.vjsharp;
using lornevia.core;
using lornevia.util;
using lornevia.data.model;
using System.Drawing;


namespace lornevia.application.ui.tagbrowser
{
	///<summary>
	/// User control to display DICOM attribute information.
	///</summary>
	
	public class TagBrowserCLR : System.Windows.Forms.UserControl, TagBrowser, TagBrowserUI
	{
		private System.Windows.Forms.ListView lvTags;
		private System.Windows.Forms.ColumnHeader colTag;
		private System.Windows.Forms.ColumnHeader colValue;
		private System.Windows.Forms.ColumnHeader colName;
		public TagBrowserCore core;
		public System.Drawing.Font nodeFont;
		public System.Drawing.Font attributeFont;
		public bool grouping;
		public String sorting;
		public readonly String DEFAULT_FONT_FAMILY;
		public const bool DEFAULT_GROUPING = true;
		public const String DEFAULT_SORTING = "NAME";
		public const int DEFAULT_FONT_SIZE = 10;
		private const int GROUP_COLLAPSED_ASPECT = 1;
		/// <summary>
		/// A one-element array that lazily holds the shared locale resource manager and doubles as
		/// its lock.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private Class klass;
		private String fileBase;
		private System.ComponentModel.IContainer components;

		public TagBrowserCLR()
		{
			this.core = null;
			nodeFont = null;
			attributeFont = null;
			grouping = DEFAULT_GROUPING;
			sorting = DEFAULT_SORTING;

			klass = global::com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			fileBase = "lornevia.application.ui.tagbrowser.TagBrowserResource";

			InitializeComponent();

			// The readonly field can only be set in the constructor; it is assigned before
			// reconfigure reads it as the fallback font family.
			DEFAULT_FONT_FAMILY = getStringResource("TahomaFontFamily");


			colTag.Text = getStringResource("Tag");
			colValue.Text = getStringResource("Value");
			colName.Text = getStringResource("Name");



			// The core has to exist before reconfigure runs, because getModel and refresh both
			// call into it.
			core = new TagBrowserCore(this);
			reconfigure();
		}

		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked binding: the outer test skips the lock once the manager is bound, and
			// the inner test stops two threads from binding it twice.
			if ( null == lrm[0])
			{
				lock (lrm )
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		private String getStringResource(String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagBrowserCLR));
			this.lvTags = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colTag = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			this.lvTags.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.colName,
																					 this.colTag,
																					 this.colValue});
			resources.ApplyResources(this.lvTags, "lvTags");
			this.lvTags.FullRowSelect = true;
			this.lvTags.GridLines = true;
			this.lvTags.Name = "lvTags";
			this.lvTags.SelectedIndexChanged += new System.EventHandler(this.lvTags_SelectedIndexChanged);
			this.lvTags.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvTags_ColumnClick);
			this.lvTags.UseCompatibleStateImageBehavior = false;
			this.lvTags.View = System.Windows.Forms.View.Details;
			resources.ApplyResources(this.colName, "colName");
			resources.ApplyResources(this.colTag, "colTag");
			resources.ApplyResources(this.colValue, "colValue");
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lvTags);
			this.Name = "TagBrowserCLR";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// These Portal members pass straight through to core.
		/// </summary>
		public Iterator ports()
		{
			return core.ports();
		}

		public Port port(String name)
		{
			return core.port(name);
		}

		public void addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}

		public bool containsPort(String role)
		{
			return core.containsPort(role);
		}

		public void clear()
		{
			core.clear();
		}

		public void addListener(Portal.Listener listener)
		{
			core.addListener(listener);
		}

		public void removeListener(Portal.Listener listener)
		{
			core.removeListener(listener);
		}

		public DataSet getModel()
		{
			return core.getModel();
		}

		public void setModel(DataSet model)
		{
			core.setModel(model);
		}

		public void reconfigure()
		{
			String fontFamily = DEFAULT_FONT_FAMILY;
			int fontSize = DEFAULT_FONT_SIZE;
			grouping = DEFAULT_GROUPING;
			sorting = DEFAULT_SORTING;

			DataSet model = getModel();
			if (model != null)
			{
				fontFamily = model.getStringAt(TagBrowser.Model.fontFamily,0,fontFamily);
				fontSize = model.getIntAt(TagBrowser.Model.fontSize,0,fontSize);
				// Grouping is stored as an int, and any nonzero value means true; for example, 2
				// gives true and 0 gives false. The default is passed as 1 because
				// DEFAULT_GROUPING is true.
				grouping = (model.getIntAt(TagBrowser.Model.grouping,0,grouping?1:0) == 0) ? false : true;
				sorting = model.getStringAt(TagBrowser.Model.sorting,0,sorting);
			}

			nodeFont = new System.Drawing.Font(fontFamily,fontSize,FontStyle.Bold);
			attributeFont = new System.Drawing.Font(fontFamily,fontSize,FontStyle.Regular);

			lvTags.Font = attributeFont;

			refresh();
		}

		public void refresh()
		{
			lvTags.Items.Clear();
			List entries = core.getEntries();
			Iterator it = entries.iterator();
			while (it.hasNext())
			{
				TagBrowserCore.Entry entry = (TagBrowserCore.Entry)it.next();
				ListViewItem lvi = null;
				if (entry.data is DataSet)
				{
					// A group row gets "+ " when collapsed or "- " when expanded in front of its
					// name, and is drawn in the bold node font.
					lvi = new ListViewItem(new String[]{(isCollapsed((DataSet)entry.data)?"+ ":"- ")+entry.name,entry.tag,entry.value});
					lvi.Font = nodeFont;
				}
				else
				{
					lvi = new ListViewItem(new String[]{entry.name,entry.tag,entry.value});
					lvi.Font = attributeFont;
				}
				// The row keeps its entry data so the selection handler can get the DataSet back.
				lvi.Tag = entry.data;
				lvTags.Items.Add(lvi);
			}
			lvTags.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
		}

		public bool saveToStream(java.io.OutputStream os)
		{
			return core.saveToStream(os);
		}

		/// <summary>
		/// Headers are matched by reference against the three column fields. Without a model
		/// nothing is written; otherwise the matching Sorting constant is stored in the model.
		/// </summary>
		private void lvTags_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			DataSet model = getModel();
			if (model == null)
			{
				return;
			}
			ColumnHeader col = lvTags.Columns[e.Column];
			if (col == colName)
			{
				model.set(TagBrowser.Model.sorting,TagBrowser.Model.Sorting.NAME);
			}
			else if (col == colTag)
			{
				model.set(TagBrowser.Model.sorting,TagBrowser.Model.Sorting.TAG);
			}
			else if (col == colValue)
			{
				model.set(TagBrowser.Model.sorting,TagBrowser.Model.Sorting.VALUE);
			}
			else
			{
				return;
			}
		}

		private void lvTags_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lvTags.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem lvi = lvTags.SelectedItems[0];
			// Any row whose data is not a DataAttribute is treated as a DataSet group. Its
			// collapsed aspect is removed if present or set to true if absent, and then the list
			// is rebuilt so the "+"/"- " prefixes update.
			if (!(lvi.Tag is DataAttribute))
			{
				DataSet ds = (DataSet)lvi.Tag;
				if (isCollapsed(ds))
				{
					ds.aspects(core.getContext()).remove(GROUP_COLLAPSED_ASPECT);
				}
				else
				{
					ds.setAspect(core.getContext(),GROUP_COLLAPSED_ASPECT,new java.lang.Boolean(true));
				}
				refresh();
			}
		}

		public bool isCollapsed(DataSet ds)
		{
			// A group counts as collapsed whenever the aspect has any non-null value in the core's
			// context; the value itself is not inspected.
			return (ds.getAspect(core.getContext(),GROUP_COLLAPSED_ASPECT) == null) ? false : true;
		}
	}
}
