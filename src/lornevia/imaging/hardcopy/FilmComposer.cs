using System;
using java.util;
using Iterator = java.util.Iterator;
using lornevia.data.model;
using lornevia.imaging.protocol;
using lornevia.imaging.viewer;
using lornevia.core;
using IContainer = System.ComponentModel.IContainer;
using Size = System.Drawing.Size;
using Form = System.Windows.Forms.Form;
using FormBorderStyle = System.Windows.Forms.FormBorderStyle;
using lornevia.util;


namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// Summary description for FilmComposer.
	/// </summary>
    public class FilmComposer : Form, Portal, FilmComposerDlg
    {
        /// <summary>
        /// Assigned only by InitializeComponent, which creates no components here. It therefore
        /// stays null, and Dispose skips it.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Created with the form, so all delegating members work as soon as the constructor
        /// returns.
        /// </summary>
        private FilmComposerUserControl filmComposerUserControl = new FilmComposerUserControl();

        public FilmComposer()
        {
            this.InitializeComponent();
            postInitGUI();
        }

        /// <summary>
        /// Returns the argument unchanged, including null.
        /// </summary>
        public static Object deriveParent(Object parent)
        {
            return parent;
        }

        public sealed class Ports
        {
            /// <summary>
            /// A port role name, usable with port, containsPort and addPort.
            /// </summary>
            public const System.String CONVERTER = "#CONVERTER";
        }

        public class SecondaryCaptureContext : Context
        {
        }

        /// <summary>
        /// A single shared instance used for every secondary capture.
        /// </summary>
        public static readonly Context secondaryCaptureContext =  new SecondaryCaptureContext();

        public FilmComposer(Object parent)
        {
            // Only a Form can become the owner. Any other parent object is ignored and the window
            // has no owner.
            if (parent is System.Windows.Forms.Form)
            {
                this.Owner = (System.Windows.Forms.Form) parent;
            }
            this.InitializeComponent();
            postInitGUI();
        }


        /// <summary>
        /// Sets the operating mode of the Composer GUI - either as general
        /// purpose output tool, or as a dialog for capturing and amending DICOM
        /// secondary image captures.
        /// </summary>
        public virtual void setMode(System.Int32 mode)
        {
            {
                filmComposerUserControl.setMode(mode);
                // The title is read after the mode is set, because it is taken from the embedded
                // control. Reading it first would show the previous mode's title.
                this.Text = filmComposerUserControl.getDialogTitle();
            }
        }

        public virtual void Close()
        {
            base.Close();
        }

        public virtual void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Adds a new tab to the film composer display heirarchy, with caption [title],
        /// containing component [control].
        /// </summary>
        /// <param name="control">a Windows Forms user control</param>
        /// <param name="title">the caption for the new tab</param>
        public virtual void addUserTab(Object control, System.String title)
        {
            {
                // A null control is ignored. A control that is not a UserControl is also dropped
                // silently, with no tab added.
                if (control == null)
                {
                    return ;
                }
                if (control is System.Windows.Forms.UserControl)
                {
                    filmComposerUserControl.addUserTab(control, title);
                }
            }
        }

        /// <summary>
        /// Re-configure the filmComposerUserControl, bit of a cheat
        /// </summary>
        public virtual void reconfigure(System.Int32 mode)
        {
            {
                // Unlike setMode, this does not refresh the window title.
                filmComposerUserControl.reconfigure(mode);
            }
        }

        /// <summary>
        /// Print/cancel listeners are stored here. Portal listeners are not kept in this form and
        /// are handed to the embedded control.
        /// </summary>
        private java.util.List listeners = new java.util.ArrayList();
        //listeners
        private FilmComposerUserControl.FilmComposerUserControlListener filmComposerUserControlListener;

        /// <summary>
        /// Relays print and cancel events from the embedded control to this form's listeners. The
        /// form itself is passed as the event source instead of the control.
        /// </summary>
        public class ComposerControlListener : FilmComposerUserControl.FilmComposerUserControlListener
        {
            private FilmComposer composer;

            public virtual void  printed(FilmComposerUserControl source)
            {
                composer.firePrinted();
            }

            public virtual void  cancelled(FilmComposerUserControl source)
            {
                composer.fireCancelled();
            }

            public ComposerControlListener(FilmComposer owner)
            {
                composer = owner;
            }
        }

        public virtual void  addListener(FilmComposerListener listener)
        {
            {
                // Each listener is held at most once. Adding one that is already registered does
                // nothing, so it is not notified twice.
                if (!listeners.contains(listener))
                {
                    listeners.add(listener);
                }
            }
        }

        public virtual void  removeListener(FilmComposerListener listener)
        {
            {
                // Removing a listener that was never registered is a no-op.
                if (listeners.contains(listener))
                {
                    listeners.remove(listener);
                }
            }
        }

        private void  fireCancelled()
        {
            {
                // Snapshot the listeners so that a listener may add or remove listeners while
                // being notified without disturbing this iteration. Listeners added during the
                // call are not notified this time, and removed ones still are.
                java.util.List copy = new java.util.ArrayList(listeners);
                java.util.Iterator iter = copy.iterator();
                while (iter.hasNext())
                {
                    FilmComposerListener listener = (FilmComposerListener) iter.next();
                    listener.cancelled(this);
                }
            }
        }

        private void  firePrinted()
        {
            {
                // Iterates over a copy for the same reason as fireCancelled. Listeners are called
                // in registration order.
                java.util.List copy = new java.util.ArrayList(listeners);
                java.util.Iterator iter = copy.iterator();
                while (iter.hasNext())
                {
                    FilmComposerListener listener = (FilmComposerListener) iter.next();
                    listener.printed(this);
                }
            }
        }

        /// <summary>
        /// Kept separate from the print/cancel listeners, so each kind of listener receives only
        /// its own events.
        /// </summary>
        private java.util.List cellCaptureListeners = new java.util.ArrayList();
        //cell capture listeners
        private FilmComposerUserControl.CellCaptureStatusListener cellCaptureStatusListener;

        /// <summary>
        /// Relays capture begin, progress and complete events from the embedded control, passing
        /// the form as the source.
        /// </summary>
        public class CaptureStatusRelay : FilmComposerUserControl.CellCaptureStatusListener
        {
            private FilmComposer composer;

            public virtual void  captureBegun(FilmComposerUserControl source)
            {
                composer.fireCaptureBegun();
            }

            public virtual void  captureInProgress(FilmComposerUserControl source, System.Int32 percent)
            {
                composer.fireCaptureInProgress(percent);
            }

            public virtual void  captureComplete(FilmComposerUserControl source)
            {
                composer.fireCaptureComplete();
            }

            public CaptureStatusRelay(FilmComposer owner)
            {
                composer = owner;
            }
        }

        /// <summary>
        /// Register a cell capture status listener.
        /// </summary>
        public virtual void  addListener(CellCaptureStatusListener listener)
        {
            {
                // Duplicate registrations are ignored, as for composer listeners.
                if (!cellCaptureListeners.contains(listener))
                {
                    cellCaptureListeners.add(listener);
                }
            }
        }

        /// <summary>
        /// Deregister a cell capture status listener.
        /// </summary>
        public virtual void  removeListener(CellCaptureStatusListener listener)
        {
            {
                // Removing an unregistered capture listener does nothing.
                if (cellCaptureListeners.contains(listener))
                {
                    cellCaptureListeners.remove(listener);
                }
            }
        }

        /// <summary>
        /// Call listeners to notify the beginning of a cell capture.
        /// </summary>
        private void  fireCaptureBegun()
        {
            {
                // Iterates over a copy, so capture listeners may deregister themselves from inside
                // captureBegun.
                java.util.List copy = new java.util.ArrayList(cellCaptureListeners);
                java.util.Iterator iter = copy.iterator();
                while (iter.hasNext())
                {
                    CellCaptureStatusListener cssListener = (CellCaptureStatusListener) iter.next();
                    cssListener.captureBegun(this);
                }
            }
        }

        /// <summary>
        /// Call listeners to notify progress of a cell capture.
        /// </summary>
        /// <param name="percent">the percentage of the cell capture operation that has completed</param>
        private void  fireCaptureInProgress(System.Int32 percent)
        {
            {
                // The percent value is passed through unchanged. No range check is made here.
                java.util.List copy = new java.util.ArrayList(cellCaptureListeners);
                java.util.Iterator iter = copy.iterator();
                while (iter.hasNext())
                {
                    CellCaptureStatusListener cssListener = (CellCaptureStatusListener) iter.next();
                    cssListener.captureInProgress(this, percent);
                }
            }
        }

        /// <summary>
        /// Call listeners to notify completion of a cell capture.
        /// </summary>
        private void  fireCaptureComplete()
        {
            {
                // Iterates over a copy, so a listener may remove itself once the capture is
                // complete.
                java.util.List copy = new java.util.ArrayList(cellCaptureListeners);
                java.util.Iterator iter = copy.iterator();
                while (iter.hasNext())
                {
                    CellCaptureStatusListener cssListener = (CellCaptureStatusListener) iter.next();
                    cssListener.captureComplete(this);
                }
            }
        }

        /// <summary>
        /// Get the AnnotationInteractor for setting annotation colour from  contextual menu controller.
        /// </summary>
        public virtual Interactor getInteractor()
        {
            Interactor result;
            {
                result = filmComposerUserControl.getInteractor();
            }
            return result;
        }

        /// <summary>
        /// Get the FilmComposerController
        /// </summary>
        public virtual FilmComposerController getController()
        {
            FilmComposerController result;
            {
                result = filmComposerUserControl.getController();
            }
            return result;
        }

        /// <summary>
        /// Written only by Dispose in this class.
        /// </summary>
        public bool disposed = false;

        public virtual bool isDisposed()
        {
            System.Boolean result;
            {
                result = disposed;
            }
            return result;
        }

        /// <summary>
        /// The embedded control is disposed only on the first explicit dispose. The disposed flag
        /// is set only after base.Dispose returns, so isDisposed stays false while disposal is
        /// under way. On the finalizer path (disposing false), only the base is disposed before the
        /// flag is set.
        /// </summary>
        protected override void  Dispose(System.Boolean disposing)
        {
            {
                if (disposing)
                {
                    if (!disposed)
                    {
                        this.filmComposerUserControl.Dispose();
                    }
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                // Runs on every call, whether or not disposing is true.
                base.Dispose(disposing);
                disposed = true;
            }
        }

        /// <summary>
        /// Must run after InitializeComponent. The relay objects are created before they are
        /// registered with the embedded control, so every event from it reaches this form's
        /// listener lists.
        /// </summary>
        private void  postInitGUI()
        {
            filmComposerUserControlListener = new ComposerControlListener(this);
            cellCaptureStatusListener = new CaptureStatusRelay(this);
            System.Windows.Forms.Control dummy0_0 = this;
            // Adding the control as a child makes it part of this form's display.
            dummy0_0.Controls.Add(this.filmComposerUserControl);
            // Registered once per construction. Calling this method again would register further
            // relays and double every notification.
            filmComposerUserControl.addListener(this.filmComposerUserControlListener);
            this.filmComposerUserControl.addListener(this.cellCaptureStatusListener);
        }

        /// <summary>
        /// Specifies a list of image sources to be displayed in film composer
        /// </summary>
        /// <param name="viewers">an array of image viewers</param>
        public virtual void  setSourceViewers(Viewer[] viewers)
        {
            {
                filmComposerUserControl.setSourceViewers(viewers);
            }
        }

        /// <summary>
        /// Specifies the viewer holding the source image to be displayed in film composer.
        /// </summary>
        /// <param name="viewer">an image viewer</param>
        public virtual void  setSourceViewer(Viewer viewer)
        {
            {
                filmComposerUserControl.setSourceViewer(viewer);
            }
        }

        /// <summary>
        /// Specifies the source image as a presentation protocol.
        /// </summary>
        /// <param name="protocol">a presentation protocol</param>
        public virtual void  setSourceProtocol(PresentationEngine protocol, System.String composite)
        {
            // The composite string is passed on unchanged, with no check here.
            filmComposerUserControl.setSourceProtocol(protocol, composite);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void  InitializeComponent()
        {
            System.Windows.Forms.Control dummy0_0 = null;
            dummy0_0 = this;
            dummy0_0.SuspendLayout();
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(494, 468);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            dummy0_0.Name = "FilmComposer";
            this.Text = "Film Composer";
            dummy0_0.ResumeLayout(false);
        }

        private static readonly Logger logger = Logger.getLogger("lornevia.imaging.hardcopy.FilmComposer");

        /// <summary>
        /// Returns an iterator over the assigned port set
        /// </summary>
        public virtual Iterator ports()
        {
            Iterator result;
            {
                // The port set belongs to the embedded control. This form holds no ports of its
                // own.
                result = filmComposerUserControl.ports();
            }
            return result;
        }

        /// <summary>
        /// Returns the port with the given role, or null if no such port exists.
        /// </summary>
        /// <param name="name">the role of the port to be found</param>
        public virtual Port port(System.String name)
        {
            Port result;
            {
                // Returns null when no port has the given role.
                result = filmComposerUserControl.port(name);
            }
            return result;
        }

        /// <summary>
        /// Adds a defined port to this portal
        /// </summary>
        /// <param name="defn">the port to add</param>
        public virtual void  addPort(Port.Definition defn)
        {
            {
                // The definition is stored by the embedded control. Portal listeners registered
                // there are the ones told of the addition.
                filmComposerUserControl.addPort(defn);
            }
        }

        /// <summary>
        /// Determines whether or not this portal contains the specified port
        /// </summary>
        /// <param name="role">the role of the port to look for</param>
        public virtual System.Boolean containsPort(System.String role)
        {
            System.Boolean result;
            {
                result = filmComposerUserControl.containsPort(role);
            }
            return result;
        }

        /// <summary>
        /// Removes all ports from this portal
        /// </summary>
        public virtual void  clear()
        {
            {
                // Clears the ports held by the embedded control.
                filmComposerUserControl.clear();
            }
        }

        /// <summary>
        /// Adds a portal listener for sub-ports addition and removal events
        /// </summary>
        public virtual void  addListener(Portal.Listener listener)
        {
            {
                // The portal listener is held by the embedded control, not by this form's lists,
                // so it is not covered by the duplicate check above.
                filmComposerUserControl.addListener(listener);
            }
        }

        /// <summary>
        /// Removes a previously registered portal listener
        /// </summary>
        public virtual void  removeListener(Portal.Listener listener)
        {
            // Delegates directly, so duplicate and unregistered handling is whatever the embedded
            // control does.
            filmComposerUserControl.removeListener(listener);
        }
    }
}
