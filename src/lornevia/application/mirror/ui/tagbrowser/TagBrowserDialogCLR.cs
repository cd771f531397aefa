/*
 * A tool window wrapping a TreeTagBrowserCLR, with a filter box, a grouping toggle and a save
 * button; every Portal and TagBrowser call is forwarded unchanged to the inner browser. Toolbar
 * edits are written into the browser's model DataSet. In the other direction, ModelPortListener
 * points a DataDomainSentry at whatever is wired to the model port, and ModelChangeListener calls
 * syncUI when the grouping or view attributes change; syncUI then reads the model back into the
 * controls. The updatingUI flag, shared by all handlers, stops control events raised during syncUI
 * from writing back into the model. main builds a small patient/study/series/image chain and shows
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;

namespace lornevia.application.mirror.ui.tagbrowser
{

	/// <summary>
	/// Dialog hosting a tag browser, with filter and grouping controls.
	/// </summary>
	public partial class TagBrowserDialogCLR : System.Windows.Forms.Form, TagBrowser
	{
		private System.ComponentModel.IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbSaveToFile;
        private TreeTagBrowserCLR tagBrowser;
        private ToolStripButton tsbGroupAttributes;
        private SaveFileDialog saveDialog;
        private ToolStripTextBox tstxtFilter;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel tslblFilter;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;

        // set to true while syncing UI to Model, to prevent recursion
        private bool updatingUI = false;

        //{{Object_011
        /** The resource manager, for finding file resources specific to a locale */
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        //}}

        private java.lang.Class klass;
        private String fileBase = "lornevia.application.mirror.ui.tagbrowser.TagBrowserResource";

        public TagBrowserDialogCLR() : base() {
            // Taken from the runtime type, so resource lookups use the actual class.
            klass = java.lang.Class.FromType(GetType());
            modelPortSink = new ModelPortListener(this);
            modelSink = new ModelChangeListener(this);
            // ModelQualifier reads tagBrowser only when belongs is called, so it can be built
            // before InitializeComponent creates the browser.
            modelSentry = new DataDomainSentry(new ModelQualifier(this));

            //{{Init(CLR_Java_Mix.TagBrowserDialogCLR)
            // Required for Form Designer support
            InitializeComponent();
            // Mono sizes a tool strip's text box by its text: the filter box keeps the width its
            // resources give it.
            tstxtFilter.TextBox.MinimumSize = new System.Drawing.Size(tstxtFilter.Size.Width, 0);
            // Replaces texts set by ApplyResources with strings from the locale resource manager.
            Text = getStringResource("PatientInformation");
            tslblFilter.Text = getStringResource("Filter");
            tsbSaveToFile.Text = getStringResource("SaveToFile");
            tsbGroupAttributes.Text = getStringResource("GroupAttributes");
            tslblFilter.Text = getStringResource("Filter");

            //}}
            tagBrowser.port(TagBrowser.Ports.MODEL).addListener(modelPortSink);
            modelSentry.addListener(modelSink);

            // Sets the toolbar to match whatever model the browser has now; with none, the
            // grouping button and its separator are hidden.
            syncUI();
        }

        //{{Code_012
        /** Lazy initializer/accessor for the resource manager */
        private static LocaleResourceManager getLrmInstance() {
            // The first check skips the lock once the manager is bound; the check inside the lock
            // keeps two threads from binding it twice. The manager is static, so all dialogs share
            // it.
            if (lrm[0] == null) {
                lock (lrm) {
                    if (lrm[0] == null)
                        lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
            return lrm[0];
        }

        /** Lookup a resource string */
        private String getStringResource(String key) {
            // klass and fileBase select the resource bundle in which the key is looked up.
            return getLrmInstance().getStringResource(klass, fileBase, key);
        }
        //}}

        /**
         * Clean up any resources being used.
         */
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        //#region Windows Form Designer generated code
        /**
         * Required method for Designer support - do not modify
         * the contents of this method with the code editor.
         */
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagBrowserDialogCLR));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tslblFilter = new System.Windows.Forms.ToolStripLabel();
            this.tstxtFilter = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbGroupAttributes = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSaveToFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tagBrowser = new lornevia.application.mirror.ui.tagbrowser.TreeTagBrowserCLR();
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

        //#endregion

        //--------------------------------------------------------------------------
        // lornevia.core.Portal methods
        //--------------------------------------------------------------------------

        public virtual java.util.Iterator ports() {
            // Because of this forwarding, the ports named in TagBrowser.Ports are those of the
            // inner TreeTagBrowserCLR.
            return tagBrowser.ports();
        }
        public virtual Port port(String name) {
			return tagBrowser.port(name);
		}
		public virtual void addPort(Port.Definition defn) {
			tagBrowser.addPort(defn);
		}
		public virtual bool containsPort(String role) {
			return tagBrowser.containsPort(role);
		}
		public virtual void clear() {
			tagBrowser.clear();
		}
		public virtual void addListener(Portal.Listener listener) {
			tagBrowser.addListener(listener);
		}
		public virtual void removeListener(Portal.Listener listener) {
			tagBrowser.removeListener(listener);
		}

		//--------------------------------------------------------------------------
		// lornevia.application.mirror.ui.tagbrowser.TagBrowser methods
		//--------------------------------------------------------------------------

		public virtual DataSet getModel() {
			return tagBrowser.getModel();
		}
		public virtual void setModel(DataSet model) {
			// syncUI is not called here; the toolbar follows only if the change reaches
			// modelPortSink or modelSink.
			tagBrowser.setModel(model);
		}

        //--------------------------------------------------------------------------
        // main
        //--------------------------------------------------------------------------

        public static void main(String[] args) {
            TagBrowserDialogCLR browser = new TagBrowserDialogCLR();
            // The designer turns off the taskbar entry; a standalone run turns it back on.
            browser.ShowInTaskbar = true;
            DataSet header = ContextBroker.infospace().createDataSet(Config.Element);
            header.setAt(1074221074, 0, 3);

            DataNode image = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Image);
            image.setAt(Dicom.rows, 0, 128);
            image.setAt(Dicom.columns, 0, 64);
            image.set(1074221062, new DataSet[] {header});

            DataNode series = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Series);
            series.setAt(Dicom.seriesNumber, 0, 123);
            DataNode study = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Study);
            study.setAt(Dicom.studyDate, 0, "XXXXXX");
            DataNode patient = (DataNode) ContextBroker.infospace().createDataSet(Dicom.Patient);
            patient.setAt(Dicom.patientName, 0, "blah");

            // The parent links form the chain image → series → study → patient, which
            // extractPSSITree walks upward.
            image.setParent(series);
            series.setParent(study);
            study.setParent(patient);

            // Copies the chain without bulk attributes and returns the topmost copy, the patient,
            // as the browser's source.
            DataNode pssi = TreeBuilder.extractPSSITree(image, false, true);
            // A fresh settings set gives the toolbar a model to read and write.
            browser.setModel(ContextBroker.infospace().createDataSet(Config.Set));
            browser.port(TagBrowser.Ports.SOURCE).connect(pssi);

            browser.ShowDialog();
        }

        /// <summary>
        /// With CheckOnClick, ToolStripButton toggles Checked before raising Click, so the model
        /// receives the new state: checked writes {1}, unchecked writes {0}.
        /// </summary>
        private void tsbGroupAttributes_Click(object sender, System.EventArgs e)
        {
            if (!updatingUI)
            {
                DataSet model = tagBrowser.getModel();
                if (model != null)
                {
                    // This write triggers ModelChangeListener and a syncUI, which reads back the
                    // same value.
                    model.set(TagBrowser.Model.grouping, new int[] { tsbGroupAttributes.Checked ? 1 : 0 });
                }
            }
        }

        public virtual void syncUI()
        {
            // Guards against re-entry, for example when a model change made during the sync calls
            // syncUI again.
            if (!updatingUI)
            {
                updatingUI = true;
                try
                {
                    DataSet model = tagBrowser.getModel();
                    if (model == null)
                    {
                        tsbGroupAttributes.Checked = false;

                        // controls can't be toggled when there's no model
                        tsbGroupAttributes.Visible = false;
                    }
                    else
                    {
                        // Any nonzero first grouping value checks the button.
                        tsbGroupAttributes.Checked = (model.getIntAt(TagBrowser.Model.grouping, 0, 1) != 0);
                        // The button appears only in flat view, and the match ignores case: "FLAT"
                        // counts, while "tree" or a missing (null) view hides it.
                        tsbGroupAttributes.Visible = String.Equals("flat", model.getStringAt(TagBrowser.Model.view, 0, null), StringComparison.OrdinalIgnoreCase);
                    }

                    // Available reports the value that was set, whereas the Visible getter is
                    // false until the strip is actually shown; this lets the separator follow the
                    // button even before the form appears.
                    bool show = tsbGroupAttributes.Available;
                    toolStripSeparator2.Visible = show;                    
                }
                finally
                {
                    // Clearing the flag in finally keeps an exception from leaving every handler
                    // permanently muted.
                    updatingUI = false;
                }
            }
        }

        /// <summary>
        /// Writes the whole text on every keystroke; ModelChangeListener ignores filter changes, so
        /// typing never triggers a resync.
        /// </summary>
        private void tstxtFilter_TextChanged(object sender, EventArgs e)
        {
            if (!updatingUI)
            {
                DataSet model = tagBrowser.getModel();
                if (model != null)
                    model.set(TagBrowser.Model.filter, tstxtFilter.Text);
            }
        }

        /// <summary>
        /// Changing the view sets off ModelChangeListener, and the resulting syncUI hides the
        /// grouping button, because it shows only in flat view.
        /// </summary>
        private void tsbTree_Click(object sender, EventArgs e)
        {
            if (!updatingUI)
            {
                DataSet model = tagBrowser.getModel();
                if (model != null)
                    model.set(TagBrowser.Model.view, "tree");
            }
        }

        /// <summary>
        /// Switching to flat lets syncUI show the grouping button again.
        /// </summary>
        private void tsbFlat_Click(object sender, EventArgs e)
        {
            if (!updatingUI)
            {
                DataSet model = tagBrowser.getModel();
                if (model != null)
                    model.set(TagBrowser.Model.view, "flat");
            }
        }

        //--------------------------------------------------------------------------
        // Inner classes
        //--------------------------------------------------------------------------

        public Portal.Listener modelPortSink;

        public readonly StateChangeListener modelSink;

        /// <summary>
        /// Watches one DataSet at a time, chosen by ModelPortListener; ModelQualifier limits it to
        /// the browser's current model, and its changes reach modelSink.
        /// </summary>
        public readonly DataSentry modelSentry;

        /** Follows the model wired to the browser's model port */
        private class ModelPortListener : Portal.Listener
        {
            private readonly TagBrowserDialogCLR owner;

            public ModelPortListener(TagBrowserDialogCLR owner)
            {
                this.owner = owner;
            }

            public virtual void connected(Pin pin)
            {
                // The wire must be a DataSet; any other type makes this cast throw.
                DataSet dataSet = (DataSet) pin.wire();
                // The sentry is pointed at the new model before syncUI, so later changes to that
                // model are tracked.
                owner.modelSentry.setDataSet(dataSet);
                owner.syncUI();
            }

            public virtual void disconnected(Pin pin)
            {
                // Null stops tracking, and syncUI then hides the grouping controls.
                owner.modelSentry.setDataSet(null);
                owner.syncUI();
            }
        }

        /** Resyncs the toolbar when the grouping or view attribute of the model changes */
        private class ModelChangeListener : StateChangeListener
        {
            private readonly TagBrowserDialogCLR owner;

            public ModelChangeListener(TagBrowserDialogCLR owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(Object source, StateChangeEvent e)
            {
                bool groupingChanged = false;
                // Every change in the batch is checked, but a match only sets a flag, so one event
                // causes at most one syncUI.
                for (int i = 0; i < e.size(); ++i)
                {
                    // Only attribute changes on the grouping or view tags trigger a resync; filter
                    // changes alone do not.
                    if ((e.get(i) is AttributeStateChange) && ((((ContentStateChange)e.get(i)).tag() == TagBrowser.Model.grouping) || (((ContentStateChange)e.get(i)).tag() == TagBrowser.Model.view)))
                    {
                        groupingChanged = true;
                    }
                }
                if (groupingChanged)
                {
                    owner.syncUI();
                }
            }
        }

        /** Accepts only the browser's current model */
        private class ModelQualifier : DataDomainSentry.Qualifier
        {
            private readonly TagBrowserDialogCLR owner;

            public ModelQualifier(TagBrowserDialogCLR owner)
            {
                this.owner = owner;
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                // Compares by reference: only the exact object the browser holds qualifies, not a
                // copy with equal content.
                return (candidate == owner.tagBrowser.getModel());
            }
        }
    }
}
