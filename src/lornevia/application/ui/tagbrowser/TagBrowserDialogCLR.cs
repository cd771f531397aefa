/*
 * Hosts a TagBrowserCLR under a toolbar and forwards the browser's port, listener, model and
 * source calls to it. The grouping button and filter box write their values into the browser's
 * model. A listener on the browser's "#ModelPort" points a data-domain sentry at whichever model
 * gets connected and then resyncs the toolbar. The sentry's state-change listener resyncs the
 * toolbar when the grouping attribute changes. The updatingUI flag is set while syncUI writes to
 * the toolbar, so the toolbar handlers ignore those writes and do not store them back into the
 * model.
 */
namespace lornevia.application.ui.tagbrowser
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	using com.ms.vjsharp.lang;
	using java.lang;
	using System = global::System;

	using lornevia.core;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.data;
	using lornevia.util;

	/// <summary>
	/// Dialog that displays a TagBrowserCLR together with a filter box,
	/// a grouping toggle and a save button.
	/// </summary>
	public partial class TagBrowserDialogCLR : System.Windows.Forms.Form, TagBrowser
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsbSaveToFile;
		private lornevia.application.ui.tagbrowser.TagBrowserCLR tagBrowser;

		private System.Windows.Forms.ToolStripButton tsbGroupAttributes;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public System.Windows.Forms.SaveFileDialog saveDialog = null;
		private ToolStripTextBox tstxtFilter;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripLabel tslblFilter;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public bool updatingUI = false;

		/// <summary>
		/// A one-element array, so the shared manager can be filled in lazily and the array itself
		/// can serve as the lock object in getLrmInstance.
		/// </summary>
		private static LocaleResourceManager [] lrm = new LocaleResourceManager [1];
		/// <summary>
		/// klass and fileBase are passed with every key to the resource manager. The constructor
		/// assigns both before its first getStringResource call.
		/// </summary>
		private Class klass;
		private string fileBase;

		/// <summary>
		/// Listener on the model port of the wrapped TagBrowserCLR.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public Portal.Listener modelPortSink;

		/// <summary>
		/// Listener that resynchronizes the toolbar when the grouping changes.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly StateChangeListener modelSink;

		/// <summary>
		/// Data domain sentry to watch the associated model.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly DataSentry modelSentry;

  /// <summary>
  /// Constructor.
  /// </summary>
		public TagBrowserDialogCLR() 
		{
			// Must run first: it creates tagBrowser and the toolbar items that the following lines
			// configure and subscribe to.
			InitializeComponent();
			// Mono sizes a tool strip's text box by its text: the filter box keeps the width its
			// resources give it.
			tstxtFilter.TextBox.MinimumSize = new System.Drawing.Size(tstxtFilter.Size.Width, 0);

			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			fileBase = "lornevia.application.ui.tagbrowser.TagBrowserResource";

			// Set up appropriate instance title for operator information
			Text = getStringResource("PatientInformation");
			tsbGroupAttributes.Text = getStringResource("GroupAttributes");
			tslblFilter.Text = getStringResource("Filter");
			tsbSaveToFile.Text = getStringResource("SaveToFile");

			// A model connected to the browser's model port later will retarget modelSentry and
			// resync the toolbar through this listener.
			modelPortSink = new TagBrowserDialogCLR.TagBrowserDialogCLRModelPortSinkListener(this);
			this.tagBrowser.port("#ModelPort").addListener(this.modelPortSink);

			this.modelSink = new TagBrowserDialogCLR.TagBrowserDialogCLRModelSinkStateChangeListener(this);
			// The qualifier accepts only the dataset that is currently the browser's model, so the
			// sentry reports changes on that model alone.
			this.modelSentry = new lornevia.data.model.DataDomainSentry(new TagBrowserDialogCLR.TagBrowserDialogCLRModelSentryQualifier(this));// a model does not have to be set for monitoring
			modelSentry.addListener(this.modelSink);
			// Initial state: while the browser has no model, the grouping button shows checked and
			// disabled.
			syncUI();
		}

		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked lazy binding. The outer test skips the lock once the manager is set,
			// and the inner test keeps racing threads from binding it twice.
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		private string getStringResource(string key)
		{	
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		protected override void Dispose(bool disposing) 
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(lornevia.application.ui.tagbrowser.TagBrowserDialogCLR));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tslblFilter = new System.Windows.Forms.ToolStripLabel();
			this.tstxtFilter = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbGroupAttributes = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbSaveToFile = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tagBrowser = new lornevia.application.ui.tagbrowser.TagBrowserCLR();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslblFilter,
            this.tstxtFilter,
            this.toolStripSeparator2,
            this.tsbGroupAttributes,
            this.toolStripSeparator3,
            this.tsbSaveToFile,
            this.toolStripSeparator1});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// tslblFilter
			// 
			this.tslblFilter.Name = "tslblFilter";
			resources.ApplyResources(this.tslblFilter, "tslblFilter");
			// 
			// tstxtFilter
			// 
			this.tstxtFilter.Name = "tstxtFilter";
			resources.ApplyResources(this.tstxtFilter, "tstxtFilter");
			this.tstxtFilter.TextChanged += new System.EventHandler(this.tstxtFilter_TextChanged);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// tsbGroupAttributes
			// 
			this.tsbGroupAttributes.CheckOnClick = true;
			this.tsbGroupAttributes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.tsbGroupAttributes, "tsbGroupAttributes");
			this.tsbGroupAttributes.Name = "tsbGroupAttributes";
			this.tsbGroupAttributes.Click += new System.EventHandler(this.tsbGroupAttributes_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// tsbSaveToFile
			// 
			this.tsbSaveToFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.tsbSaveToFile, "tsbSaveToFile");
			this.tsbSaveToFile.Name = "tsbSaveToFile";
			this.tsbSaveToFile.Click += new System.EventHandler(this.tsbSaveToFile_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// tagBrowser
			// 
			resources.ApplyResources(this.tagBrowser, "tagBrowser");
			this.tagBrowser.Name = "tagBrowser";
			// 
			// TagBrowserDialogCLR
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.tagBrowser);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TagBrowserDialogCLR";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		#endregion

	/// <summary>
	/// Return the ports of the wrapped TagBrowserCLR.
	/// </summary>
	public virtual java.util.Iterator ports()
	{
		// Every port, listener and model member below delegates straight to the wrapped browser,
		// so the dialog holds no ports or listeners of its own.
		return this.tagBrowser.ports();
	}
	
	/// <summary>
	/// Find the port according to its name.
	/// </summary>
	public virtual Port port(string name)
	{
		return this.tagBrowser.port(name);
	}
	
	/// <summary>
	/// Create a new port at run-time.
	/// </summary>
	public virtual void addPort(Port.Definition defn)
	{
		this.tagBrowser.addPort(defn);
	}
	
	public virtual bool containsPort(string role)
	{
		return this.tagBrowser.containsPort(role);
	}
	
	public virtual void clear()
	{
		this.tagBrowser.clear();
	}

	/// <summary>
	/// Add a listener to the wrapped TagBrowserCLR.
	/// </summary>
	public virtual void addListener(Portal.Listener listener)
	{
		this.tagBrowser.addListener(listener);
	}
	
	/// <summary>
	/// Remove a listener from the wrapped TagBrowserCLR.
	/// </summary>
	public virtual void removeListener(Portal.Listener listener)
	{
		this.tagBrowser.removeListener(listener);
	}

	/// <summary>
	/// Get the model object from the wrapped TagBrowserCLR.
	/// </summary>
	/// <see cref="TagBrowserCLR"/>
	public virtual lornevia.data.model.DataSet getModel()
	{
		DataSet result = this.tagBrowser.getModel();
		return result;
	}

	/// <summary>
	/// Set the model object in wrapped TagBrowserCLR.
	/// </summary>
	/// <see cref="TagBrowserCLR"/>
	public virtual void setModel(lornevia.data.model.DataSet model)
	{
		this.tagBrowser.setModel(model);
	}

  /// <summary>
	/// Set the data source, which is a DataSet arbitrarily organized in a hierarchy.
	/// </summary>
	public virtual void setSource(lornevia.data.model.DataSet source)
	{
		// Existing connections are cleared first, so at most one source is connected after this
		// call. A null source leaves the port empty.
		this.tagBrowser.port("#SourcePort").clear();
		
		if (source == null)
		{
			return;
		}
		
		this.tagBrowser.port("#SourcePort").connect(source);
	}
	
  /// <summary>
	/// Get the data source, which is a DataSet arbitrarily organized in a hierarchy.
	/// </summary>
	public virtual lornevia.data.model.DataSet getSource()
	{
		lornevia.data.model.DataSet result;
		
		// An unconnected port yields null; otherwise the first pin's wire is returned, cast to
		// DataSet.
		if (this.tagBrowser.port("#SourcePort").count() == 0)
		{
			result = null;
		}
		else
		{
			result = (DataSet) this.tagBrowser.port("#SourcePort").pin(0).wire();
		}
		
		return result;
	}
	
	/// <summary>
	/// Test harness.
	/// </summary>
	public static void main(System.String[] args)
	{
		
		// Builds an image→series→study→patient chain, copies it with TreeBuilder, and shows the
		// copy in the dialog with a fresh Config.Set model.
		TagBrowserDialogCLR c = new TagBrowserDialogCLR();
		c.ShowInTaskbar = true;
		
		// parent to child
		DataSet config = ContextBroker.infospace().createDataSet(Config.Element);
		config.setAt(1074221074, 0, 3);
		
		DataNode image = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Image);
            image.setAt(Dicom.rows, 0, 128);
            image.setAt(Dicom.columns, 0, 64);
            image.set(1074221062, new DataSet [] {config});

		DataNode series = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Series);
            series.setAt(Dicom.seriesNumber, 0, 123);
		DataNode study = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Study);
            study.setAt(Dicom.studyDate, 0, "XXXXXX");
		DataNode patient = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Patient);
            patient.setAt(Dicom.patientName, 0,	"blah");
		
		// Parent links run from child to parent. extractPSSITree walks getParent upward from the
		// image, so root is the copy of the patient node.
		image.setParent(series);
		series.setParent(study);
		study.setParent(patient);
		
		DataNode root = TreeBuilder.extractPSSITree(image, false);
		
		c.setModel(ContextBroker.infospace().createDataSet(Config.Set));
		// The root is connected straight to the source port, which is what setSource does after
		// clearing the port.
		c.port("#SourcePort").connect(root);
		
		c.ShowDialog();
		com.ms.vjsharp.util.Utilities.cleanupAfterMainReturns();
	}

	/// <summary>Stores the state of the grouping button in the model.</summary>
	private void tsbGroupAttributes_Click(object sender, System.EventArgs e)
	{
		// Skips clicks while syncUI is adjusting the button.
		if (this.updatingUI)
			return;
			
		lornevia.data.model.DataSet model = this.tagBrowser.getModel();
		if (model != null)
		{
			// Grouping is stored as a single int: checked gives 1, unchecked gives 0. With no
			// model nothing is stored, and the toggle exists only in the UI.
			model.set(lornevia.application.ui.tagbrowser.TagBrowser.Model.grouping, new int[]{this.tsbGroupAttributes.Checked ? 1 : 0});
		}
	}

	/// <summary>Synchronizes the toolbar with the model.</summary>
	[com.ms.vjsharp.cor.JavaFlags(4)]
	public virtual void syncUI()
	{
		if (this.updatingUI)
		return;
		// Set before any button change and cleared in the finally block, so the flag cannot stay
		// set if reading the model throws.
		this.updatingUI = true;
		try
		{
			DataSet model = this.tagBrowser.getModel();
			if (model == null)
			{
				// No model: the button shows the same grouped state that the default of 1 below
				// gives, but the user cannot change it.
				this.tsbGroupAttributes.Checked = true;
				this.tsbGroupAttributes.Enabled = false;
			}
			else
			{
				this.tsbGroupAttributes.Enabled = true;
				// A missing grouping attribute defaults to 1, so it shows as grouped. Any non-zero
				// value counts as checked; a stored 0 unchecks the button.
				this.tsbGroupAttributes.Checked = model.getIntAt(TagBrowser.Model.grouping, 0, 1) != 0;
			}		
		}
		finally
		{
			this.updatingUI = false;
		}
	}

	/// <summary>Stores the filter text in the model.</summary>
	private void tstxtFilter_TextChanged(object sender, System.EventArgs e)
	{
		// The filter box is never written from the model, so this guard only skips edits made
		// while syncUI runs.
		if (this.updatingUI)
			return;
			
		lornevia.data.model.DataSet model = this.tagBrowser.getModel();
		if (model != null)
		{
			// Stored on every text change as the full current string; clearing the box stores an
			// empty string.
			model.set(TagBrowser.Model.filter, this.tstxtFilter.Text);
		}
	}

	/// <summary>Follows the model port and points the sentry at the connected model.</summary>
	[com.ms.vjsharp.cor.InnerAttribute]
	[com.ms.vjsharp.cor.JavaFlags(32)]
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
	public class TagBrowserDialogCLRModelPortSinkListener : Portal.Listener
	{
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[com.ms.vjsharp.cor.JavaFlags(32770)]
		private TagBrowserDialogCLR dialog;

		public virtual void connected(Pin pin)
		{
			// The newly connected wire becomes the sentry's dataset, and syncUI then rereads the
			// grouping from the browser's model.
			DataSet model = (DataSet) pin.wire();
			dialog.modelSentry.setDataSet(model);
			dialog.syncUI();

		}
		
		/// <summary>
		/// <p>Listener callback called when a Pin connection is removed between two ports.</p>
		/// </summary>
		public virtual void disconnected(Pin pin)
		{
			// With the sentry cleared, later model changes stop reaching modelSink until another
			// model is connected.
			dialog.modelSentry.setDataSet(null);
			dialog.syncUI();
		}

		public TagBrowserDialogCLRModelPortSinkListener(TagBrowserDialogCLR a) {
			dialog=a;
			if (a == null)
			{
				com.ms.vjsharp.lang.ObjectImpl.getClass(a);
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
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}

	/// <summary>Resynchronizes the toolbar when the grouping attribute changes.</summary>
	[com.ms.vjsharp.cor.InnerAttribute]
	[com.ms.vjsharp.cor.JavaFlags(32)]
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
	public class TagBrowserDialogCLRModelSinkStateChangeListener : StateChangeListener
	{
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[com.ms.vjsharp.cor.JavaFlags(32770)]
		private TagBrowserDialogCLR dialog;

		public virtual void occurred(object source, StateChangeEvent e)
		{
			// Scans every change in the event, but calls syncUI at most once, however many
			// grouping changes the event carries. Changes to other attributes, the filter
			// included, cause no resync.
			bool update = false;
			for (int i = 0; i < e.size(); i ++)
			{
				System.Object item = e.get(i);
				if (item is AttributeStateChange)
				{
					AttributeStateChange attribute = (AttributeStateChange) item;
					if (attribute.tag() == TagBrowser.Model.grouping)
					{
						update = true;
					}
				}
			}
			if (update)
			{
				dialog.syncUI();
			}
		}

		public TagBrowserDialogCLRModelSinkStateChangeListener(TagBrowserDialogCLR a) {
			dialog=a;
			if (a == null)
			{
				com.ms.vjsharp.lang.ObjectImpl.getClass(a);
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
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}

	/// <summary>Accepts only the model of the wrapped TagBrowserCLR.</summary>
	[com.ms.vjsharp.cor.InnerAttribute]
	[com.ms.vjsharp.cor.JavaFlags(32)]
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
	public class TagBrowserDialogCLRModelSentryQualifier : DataDomainSentry.Qualifier
	{
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[com.ms.vjsharp.cor.JavaFlags(32770)]
		private TagBrowserDialogCLR dialog;

		public virtual bool belongs(DataSet candidate, DataSet parent)
		{
			// Reference comparison against the browser's model as it is at each call, so the test
			// follows later setModel calls without re-registering.
			return candidate == dialog.tagBrowser.getModel();
		}

		public TagBrowserDialogCLRModelSentryQualifier(TagBrowserDialogCLR a) {
			dialog=a;
			if (a == null)
			{
				com.ms.vjsharp.lang.ObjectImpl.getClass(a);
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
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}

}// end of TagBrowserDialogCLR.
}
