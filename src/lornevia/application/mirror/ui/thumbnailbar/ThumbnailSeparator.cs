/*
 * A Windows Forms bar control that holds one integer group index and no other state of its own.
 * Its look comes only from InitializeComponent and the resource file. set, unset and setGroup all
 * end in the same field write.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
    
    
    /// <summary>
    /// A plain bar drawn between thumbnail groups. The group index it carries is -1 while it is
    /// unassigned.
    /// </summary>
    public class ThumbnailSeparator : System.Windows.Forms.UserControl {
        private System.ComponentModel.Container components;
        private readonly lornevia.application.core.interfaces.Logger logger;
        private readonly ThumbnailBarCore core;
        /// <summary>
        /// No range check is made, so any int, including negatives other than -1, is stored as
        /// given.
        /// </summary>
        private int group;
        
        public ThumbnailSeparator(ThumbnailBarCore core) : 
                base() {
            this.components = null;
            this.logger = lornevia.application.core.utilities.Log.getLogger(this);
            this.logger.debug("ThumbnailSeparator instantiation started.");
            // InitializeComponent only sets colour, name and resources, so it can run before core
            // is assigned.
            this.InitializeComponent();
            this.core = core;
            // Starts unassigned, the same as calling unset().
            this.set(-1);
            this.logger.debug("ThumbnailSeparator instantiation completed.");
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        protected override void Dispose(bool disposing) {
            // Components may be null, so they are only disposed when present, while base.Dispose
            // always runs.
            if (((disposing == true) 
                        && (this.components != null))) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Only sets the group. It differs from setGroup only as the counterpart to unset().
        /// </summary>
        public virtual void set(int group) {
            // set and unset both route through this virtual call, so a subclass overriding
            // setGroup changes all three.
            this.setGroup(group);
        }
        
        public virtual void unset() {
            this.set(-1);
        }
        
        public virtual void setGroup(int group) {
            this.group = group;
        }
        
        public virtual int getGroup() {
            return this.group;
        }
        
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailSeparator));
            this.SuspendLayout();
            this.BackColor = System.Drawing.SystemColors.ControlText;
            this.Name = "ThumbnailSeparator";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
