/*
 * Remembers a Windows Forms window's position, size and maximized state as preference values and
 * restores them later. Attaching a form through setWindow hooks its Load event to load and its
 * Resize and LocationChanged events to onResize, which caches the bounds only while the window
 * state is Normal. save writes the cached bounds and the form's current maximized flag under keys
 * tied to the form's class and an optional id suffix, flushes, and notifies the listener. load
 * reads the values back and applies them only when all four bounds pass range checks.
 */
namespace lornevia.application.ui.utilities {
	
	
	
	
	
    using System.Drawing;
	
	
	
	
	
	
	
	
	
    using java.util.prefs;
	
	
    using System.Windows.Forms;
	
    [com.ms.vjsharp.cor.JavaFlags(33)]
    public class PersistWindowState {
        private const string POSITION_X = "PositionX";
        
        private const string POSITION_Y = "PositionY";
        
        private const string SIZE_WIDTH = "SizeWidth";
        
        private const string SIZE_HEIGHT = "SizeHeight";
        
        private const string STATE_MAXIMIZED = "StateMaximized";
        
        /// <summary>
        /// Lowest stored left and top values that load accepts; a smaller saved value makes load
        /// skip restoring entirely.
        /// </summary>
        private const int POSITION_X_MIN = -100;
        
        private const int POSITION_Y_MIN = -16;
        
        private System.Windows.Forms.Form form;
        
        private string id;
        
        private lornevia.application.ui.utilities.PersistWindowState.PersistWindowStateListener listener;
        
        /// <summary>
        /// x, y, w and h hold the last bounds seen while the form was in the Normal state, so
        /// maximizing or minimizing does not overwrite the size to restore; they are zero when no
        /// form is attached or it was not Normal when attached.
        /// </summary>
        private int x;
        
        private int y;
        
        private int w;
        
        private int h;
        
        public PersistWindowState() : 
                this(null) {
        }
        
        public PersistWindowState(System.Object window) : 
                this(window, null) {
        }
        
        public PersistWindowState(System.Object window, System.String id) : 
                this(window, id, null) {
        }
        
        /// <summary>
        /// All shorter constructors end here; a null window, id or listener is accepted and can be
        /// supplied later through the setters.
        /// </summary>
        public PersistWindowState(System.Object window, System.String id, lornevia.application.ui.utilities.PersistWindowState.PersistWindowStateListener listener) {
            this.setWindow(window);
            this.setID(id);
            this.setListener(listener);
        }
        
        public virtual void  setWindow(System.Object window) {
            // Null passes this check, so setWindow(null) detaches the current form.
            if ((window != null) && !(window is System.Windows.Forms.Form)) {
                throw new lornevia.application.core.exceptions.AppIllegalArgumentException("The window must be an instance of System.Windows.Forms.Form");
            }
            // Reference comparison: passing the already attached form does nothing, which keeps
            // its handlers from being subscribed twice.
            if (form != window) {
                if (form != null) {
                    // Removal works with a fresh delegate because delegates compare equal by
                    // target and method, so the old form stops calling back into this object.
                    form.Load -= new System.EventHandler(this.onLoad);
                    form.Resize -= new System.EventHandler(this.onResize);
                    form.LocationChanged -= new System.EventHandler(this.onResize);
                }
                
                this.form = (System.Windows.Forms.Form) window;
                
                // Seed the cache from the new form's current bounds so a save before any resize
                // still writes real values.
                if ((form != null) && form.WindowState.Equals(System.Windows.Forms.FormWindowState.Normal)) {
                    this.onResize(null, null);
                }
                else {
                    this.x = 0;
                    this.y = 0;
                    this.w = 0;
                    this.h = 0;
                }
                if (form != null) {
                    form.Load += new System.EventHandler(this.onLoad);
                    form.Resize += new System.EventHandler(this.onResize);
                    form.LocationChanged += new System.EventHandler(this.onResize);
                }
            }
        }
        
        public virtual System.Object getWindow() {
            return this.form;
        }
        
        public virtual void  setID(System.String id) {
            if (this.id != id) {
                this.id = id;
            }
        }
        
        public virtual System.String getID() {
            return this.id;
        }
        
        public virtual void  setListener(lornevia.application.ui.utilities.PersistWindowState.PersistWindowStateListener listener) {
            this.listener = listener;
        }
        
        public virtual lornevia.application.ui.utilities.PersistWindowState.PersistWindowStateListener getListener() {
            return this.listener;
        }
        
        public virtual void  save() {
            if (form == null) {
                throw new lornevia.application.core.exceptions.AppIllegalStateException("No form specified in save.");
            }
            // An id of "main" gives keys such as "PositionX_main"; a null id uses the bare
            // constant names, so two windows of one class need distinct ids to keep separate
            // values.
            System.String append = (id != null)?new java.lang.StringBuffer().append("_").append(id).ToString():"";
            
            
            lornevia.util.Preference.setInt(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(POSITION_X).append(append).ToString(), x);
            lornevia.util.Preference.setInt(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(POSITION_Y).append(append).ToString(), y);
            lornevia.util.Preference.setInt(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(SIZE_WIDTH).append(append).ToString(), w);
            lornevia.util.Preference.setInt(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(SIZE_HEIGHT).append(append).ToString(), h);
            // The maximized flag comes from the live form, while the bounds come from the cache,
            // so a maximized window saves its earlier normal bounds together with true.
            lornevia.util.Preference.setBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(STATE_MAXIMIZED).append(append).ToString(), form.WindowState.Equals(System.Windows.Forms.FormWindowState.Maximized));
            
            try {
                // Any exception from getting or flushing the user node for the form class's
                // package is caught and discarded, so save still reaches the listener.
                Preferences prefs = Preferences.userNodeForPackage(com.ms.vjsharp.lang.ObjectImpl.getClass(form));
                
                
                prefs.flush();
            }
            catch (System.Exception) {
            }
            if (listener != null) {
                listener.saved(this);
            }
        }
        
        public virtual void  load() {
            if (form == null) {
                throw new lornevia.application.core.exceptions.AppIllegalStateException("No form specified in load.");
            }
            System.String append = (id != null)?new java.lang.StringBuffer().append("_").append(id).ToString():"";
            
            
            // A missing value comes back as -1 for every bound.
            System.Int32 x = lornevia.util.Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(POSITION_X).append(append).ToString(), - 1);
            System.Int32 y = lornevia.util.Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(POSITION_Y).append(append).ToString(), - 1);
            System.Int32 w = lornevia.util.Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(SIZE_WIDTH).append(append).ToString(), - 1);
            System.Int32 h = lornevia.util.Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(SIZE_HEIGHT).append(append).ToString(), - 1);
            System.Boolean maximized = lornevia.util.Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(form), new java.lang.StringBuffer().append(STATE_MAXIMIZED).append(append).ToString(), false);
            
            // With nothing stored, w is -1 and fails its check, so the form is left alone and
            // loaded is not called; stored x=-50, y=-10, w=800, h=600 passes, while x=-150 or
            // y=-20 is rejected.
            if ((x >= POSITION_X_MIN) && (y >= POSITION_Y_MIN) && (w >= 0) && (h >= 0)) {
                // Location and Size are set before WindowState, so a maximized window gets its
                // normal bounds first and returns to them when restored.
                form.Location = new Point(x, y);
                form.Size = new Size(w, h);
                form.WindowState = (maximized == false)?FormWindowState.Normal:FormWindowState.Maximized;
                if (listener != null) {
                    listener.loaded(this);
                }
            }
        }
        
        /// <summary>
        /// Runs on the form's Load event, restoring state before the form is first shown.
        /// </summary>
        private void  onLoad(System.Object sender, System.EventArgs e) {
            load();
        }
        
        private void  onResize(System.Object sender, System.EventArgs e) {
            // Shared by Resize and LocationChanged; skipping non-Normal states keeps the cached
            // bounds at the last restored size and position.
            if (form.WindowState.Equals(System.Windows.Forms.FormWindowState.Normal)) {
                x = form.Left;
                y = form.Top;
                w = form.Width;
                h = form.Height;
            }
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual System.Object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
        
        [com.ms.vjsharp.cor.JavaInterface]
        [com.ms.vjsharp.cor.JavaFlags(1545)]
        public interface PersistWindowStateListener {
            void loaded(System.Object source);
            
            void saved(System.Object source);
        }
    }
}
