/*
 * A WinForms user control with four buttons that move the selected contour to the previous or next
 * image or series. All real work goes to a ContourControlsCore built once in the constructor, and
 * the Portal, model and propagation interface members forward straight to it. Reset recomputes
 * each button's Enabled state from the core. DisableControls and HideControls turn string names
 * into buttons, and hiding re-lays out the buttons that remain. The two series buttons first ask
 * the core whether the neighbouring viewer holds the same series, and if so they show a localized
 * warning instead of propagating.
 */
using System;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.application.mirror.imaging.utilities;
using lornevia.imaging.viewer;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.contourcontrols {
    [JavaInterfaces("3;lornevia/application/mirror/ui/contourcontrols/ContourControls;lornevia/application/mirror/ui/contourcontrols/ContourControlsUI;lornevia/application/mirror/imaging/utilities/PropagationManager;")]
    public class ContourControlsCLR : UserControl, ContourControls, ContourControlsUI, PropagationManager {
        #region Constructors and Initialization
        /// <summary>
        /// The buttons are created before the core is built, so the core receives a control whose
        /// child controls already exist. CheckForIllegalCrossThreadCalls is a static Control
        /// property, so setting it affects every control in the process, not just this one.
        /// </summary>
        public ContourControlsCLR() {
            InitializeComponent();
            this.core = initializeContourControlsCore();
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Subclasses can override this to supply their own core. It is called from the base
        /// constructor, so an override runs before the derived constructor's body has run.
        /// </summary>
        [JavaFlags(4)]
        public virtual lornevia.application.mirror.ui.contourcontrols.ContourControlsCore initializeContourControlsCore() {
            lornevia.application.mirror.ui.contourcontrols.ContourControlsCore core = new lornevia.application.mirror.ui.contourcontrols.ContourControlsCore(this);
            return core;
        }

        [JavaFlags(4)]
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Constructors and Initialization

        #region Member variables

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox propagateGroupBox;
        private System.Windows.Forms.Button nextImageButton;
        private System.Windows.Forms.Button previousImageButton;
        private System.Windows.Forms.Button nextSeriesButton;
        private System.Windows.Forms.Button previousSeriesButton;

        /// <summary>
        /// Set once in the constructor, and every interface method and click handler goes through
        /// it.
        /// </summary>
        private readonly ContourControlsCore core;
        /// <summary>
        /// Layout constants used only by updateControlsSizePosition: vertical gap between rows, x
        /// positions of the previous and next columns, and the group box width.
        /// </summary>
        private const int SPACING_Y = 15;
        private const int COLUMN1 = 8;
        private const int COLUMN2 = 74;
        private const int WIDTH = 144;
        #endregion Member variables

        /// <summary>
        /// Positions, sizes and texts come from the resource file through ApplyResources, so the
        /// initial layout is defined there until HideControls recomputes it.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContourControlsCLR));
            this.propagateGroupBox = new System.Windows.Forms.GroupBox();
            this.nextSeriesButton = new System.Windows.Forms.Button();
            this.previousSeriesButton = new System.Windows.Forms.Button();
            this.nextImageButton = new System.Windows.Forms.Button();
            this.previousImageButton = new System.Windows.Forms.Button();

            this.propagateGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // propagateGroupBox
            // 
            this.propagateGroupBox.Controls.Add(this.nextSeriesButton);
            this.propagateGroupBox.Controls.Add(this.previousSeriesButton);
            this.propagateGroupBox.Controls.Add(this.nextImageButton);
            this.propagateGroupBox.Controls.Add(this.previousImageButton);
            this.propagateGroupBox.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.propagateGroupBox, "propagateGroupBox");
            this.propagateGroupBox.Name = "propagateGroupBox";
            this.propagateGroupBox.TabStop = false;
            // 
            // nextSeriesButton
            // 
            this.nextSeriesButton.BackColor = System.Drawing.Color.Transparent;
            this.nextSeriesButton.BackgroundImage = Properties.Resources.blackButton;
            resources.ApplyResources(this.nextSeriesButton, "nextSeriesButton");
            this.nextSeriesButton.ForeColor = System.Drawing.Color.White;
            this.nextSeriesButton.Name = "nextSeriesButton";
            this.nextSeriesButton.UseVisualStyleBackColor = false;
            this.nextSeriesButton.Click += new System.EventHandler(this.nextSeriesButton_Click);
            // 
            // previousSeriesButton
            // 
            this.previousSeriesButton.BackColor = System.Drawing.Color.Transparent;
            this.previousSeriesButton.BackgroundImage = Properties.Resources.blackButton;
            resources.ApplyResources(this.previousSeriesButton, "previousSeriesButton");
            this.previousSeriesButton.ForeColor = System.Drawing.Color.White;
            this.previousSeriesButton.Name = "previousSeriesButton";
            this.previousSeriesButton.UseVisualStyleBackColor = false;
            this.previousSeriesButton.Click += new System.EventHandler(this.previousSeriesButton_Click);
            // 
            // nextImageButton
            // 
            this.nextImageButton.BackColor = System.Drawing.Color.Transparent;
            this.nextImageButton.BackgroundImage = Properties.Resources.blackButton;
            resources.ApplyResources(this.nextImageButton, "nextImageButton");
            this.nextImageButton.ForeColor = System.Drawing.Color.White;
            this.nextImageButton.Name = "nextImageButton";
            this.nextImageButton.UseVisualStyleBackColor = false;
            this.nextImageButton.Click += new System.EventHandler(this.nextImageButton_Click);
	        // 
            // previousImageButton
            // 
            this.previousImageButton.BackColor = System.Drawing.Color.Transparent;
            this.previousImageButton.BackgroundImage = Properties.Resources.blackButton;
            resources.ApplyResources(this.previousImageButton, "previousImageButton");
            this.previousImageButton.ForeColor = System.Drawing.Color.White;
            this.previousImageButton.Name = "previousImageButton";
            this.previousImageButton.UseVisualStyleBackColor = false;
            this.previousImageButton.Click += new System.EventHandler(this.previousImageButton_Click);
	        // 
            // ContourControlsCLR
            // 
	        resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.propagateGroupBox);
            this.Name = "ContourControlsCLR";
            this.propagateGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region Portal interface
        /// <summary>
        /// The Portal members hold no state here and simply delegate to the core.
        /// </summary>
        public virtual java.util.Iterator ports() {
            java.util.Iterator iter = this.core.ports();
            return iter;
        }

        public virtual Port port(string name) {
            Port port = this.core.port(name);
            return port;
        }

        public virtual void addPort(Port.Definition defn) {
            this.core.addPort(defn);
        }

        public virtual bool containsPort(string role) {
            return this.core.containsPort(role);
        }

        public virtual void clear() {
            this.core.clear();
        }

        public virtual void addListener(Portal.Listener listener) {
            this.core.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener) {
            this.core.removeListener(listener);
        }
        #endregion

        #region MVC model interface
        /// <summary>
        /// Returns the core's model without copying or converting it.
        /// </summary>
        public virtual DataSet getModel() {
            lornevia.data.model.DataSet contController = core.getModel();
            return contController;
        }

        public virtual void setModel(DataSet model) {
            core.setModel(model);
        }
        #endregion

        #region ContourControlsUI interface
        /// <summary>
        /// Each button is enabled only when no propagation is in progress, a contour is selected,
        /// the target exists and the core reports a license. If getSelectedContour returns null,
        /// all four buttons are disabled. The image buttons test the contour's neighbours, while
        /// the series buttons test for neighbouring viewers.
        /// </summary>
        public virtual void Reset() {
            DataSet curContour = core.getSelectedContour();
            nextImageButton.Enabled = !core.inProgress() && curContour != null && core.hasNextImage(curContour) && core.isLicensed();
            previousImageButton.Enabled = !core.inProgress() && curContour != null && core.hasPreviousImage(curContour) && core.isLicensed();
            nextSeriesButton.Enabled = !core.inProgress() && curContour != null && core.hasNextViewer() && core.isLicensed();
            previousSeriesButton.Enabled = !core.inProgress() && curContour != null && core.hasPreviousViewer() && core.isLicensed();
        }

        /// <summary>
        /// A null array does nothing, and unknown names are skipped. Disabling is not sticky,
        /// because a later Reset call sets Enabled again from core state.
        /// </summary>
        public virtual void DisableControls(string[] controls) {
            if (controls != null)
                for (int i = 0; i < controls.Length; i++) {
                    Control c = this.getControlFromName(controls[i]);
                    if (c != null)
                        c.Enabled = false;
                }
        }

        /// <summary>
        /// A null array returns before the relayout. Otherwise the named buttons are hidden and the
        /// remaining ones are repositioned.
        /// </summary>
        public virtual void HideControls(string[] controls) {
            if (controls != null) {
                for (int i = 0; i < controls.Length; i++) {
                    Control c = this.getControlFromName(controls[i]);
                    if (c != null)
                        c.Visible = false;
                }
                this.updateControlsSizePosition();
            }
        }

        /// <summary>
        /// Matches the four names case-insensitively, so "NEXTIMAGE" finds nextImageButton. Any
        /// other name returns null, which callers skip.
        /// </summary>
        Control getControlFromName(string controlName) {
            Control c = null;

            if (StringImpl.equalsIgnoreCase("previousImage", controlName))
                c = this.previousImageButton;
            else if (StringImpl.equalsIgnoreCase("nextImage", controlName))
                c = this.nextImageButton;
            else if (StringImpl.equalsIgnoreCase("previousSeries", controlName))
                c = this.previousSeriesButton;
            else if (StringImpl.equalsIgnoreCase("nextSeries", controlName))
                c = this.nextSeriesButton;

            return c;
        }

        /// <summary>
        /// Rows with no visible button take no space. For example, with the group box at Y=0 and
        /// 23-pixel buttons, the image row sits at 15, the series row at 53, and the height becomes
        /// 91. If both image buttons are hidden, the series row moves up to 15 and the height is
        /// 53. Each row advances by the height of its previous button, even when only the next
        /// button is visible.
        /// </summary>
        void updateControlsSizePosition() {
            int yLoc = this.propagateGroupBox.Location.Y + ContourControlsCLR.SPACING_Y;
            if (this.previousImageButton.Visible || this.nextImageButton.Visible) {
                if (this.previousImageButton.Visible)
                    this.previousImageButton.Location = new System.Drawing.Point(ContourControlsCLR.COLUMN1, yLoc);
                if (this.nextImageButton.Visible)
                    this.nextImageButton.Location = new System.Drawing.Point(ContourControlsCLR.COLUMN2, yLoc);
                yLoc += this.previousImageButton.Size.Height + ContourControlsCLR.SPACING_Y;
            }
            if (this.previousSeriesButton.Visible || this.nextSeriesButton.Visible) {
                if (this.previousSeriesButton.Visible)
                    this.previousSeriesButton.Location = new System.Drawing.Point(ContourControlsCLR.COLUMN1, yLoc);
                if (this.nextSeriesButton.Visible)
                    this.nextSeriesButton.Location = new System.Drawing.Point(ContourControlsCLR.COLUMN2, yLoc);
                yLoc += this.previousSeriesButton.Size.Height + ContourControlsCLR.SPACING_Y;
            }

            this.propagateGroupBox.Size = new System.Drawing.Size(ContourControlsCLR.WIDTH, yLoc);
        }
        #endregion ContourControlsUI interface

        #region UI action listeners
        /// <summary>
        /// The image handlers do no checks of their own before calling the core.
        /// </summary>
        private void previousImageButton_Click(object sender, EventArgs e) {
            this.core.propagateToPreviousImage();

        }

        private void nextImageButton_Click(object sender, EventArgs e) {
            this.core.propagateToNextImage();
        }

        /// <summary>
        /// Returns quietly when the core rejects propagation. It then compares the current viewer
        /// number with the next one.
        /// </summary>
        private void nextSeriesButton_Click(object sender, System.EventArgs e) {
            if (!this.core.canPropagateToNextSeries())
                return;

            if (this.core.areSeriesSame(this.core.getCurrentViewerNum(), this.core.getCurrentViewerNum() + 1)) {
                // The locale manager is looked up by name through ContextBroker. The warning text
                // comes from the control's resource bundle under the given key.
                LocaleResourceManager localeResource = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String message = localeResource.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.contourcontrols.resources.UIcontourcontrolsRes", "ContourNotPropagateNextSeriesMsg");
                UiUtils.displayWarning(message);
                return;
            }
            this.core.propagateToNextSeries();
        }

        /// <summary>
        /// Mirrors the next-series handler, but compares against viewer number minus one and shows
        /// its own message key.
        /// </summary>
        private void previousSeriesButton_Click(object sender, System.EventArgs e) {
            if (!this.core.canPropagateToPreviousSeries())
                return;

            if (this.core.areSeriesSame(this.core.getCurrentViewerNum(), this.core.getCurrentViewerNum() - 1)) {
                LocaleResourceManager localeResource = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String message = localeResource.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.contourcontrols.resources.UIcontourcontrolsRes", "ContourNotPropagatePrevoiusSeriesMsg");
                UiUtils.displayWarning(message);
                return;
            }
            this.core.propagateToPreviousSeries();
        }
        #endregion

        #region Propagation interface
        /// <summary>
        /// Called from outside the UI to propagate a graphic between two viewers, forwarded
        /// unchanged to the core.
        /// </summary>
        public virtual void setSeriesPropagation(Viewer srcViewer, Viewer dstViewer, DataSet graphic) {
            this.core.setSeriesPropagation(srcViewer, dstViewer, graphic);
        }
        #endregion

        /// <summary>
        /// Calls ObjectImpl.clone first, then returns the runtime's shallow copy, so the clone
        /// shares the same core and button references.
        /// </summary>
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            object retValue = base.MemberwiseClone();
            return retValue;
        }
    }
}
