/*
 * Builds and runs Windows Forms pages for the PageMaker interface. Top-level pages are PersistForm
 * windows. Sub-pages are child controls that fill their parent. dispatch runs a form's message
 * loop on the calling thread. A PersistForm takes its size cap from stored preferences, or from
 * the combined working area of all screens. It can save its window state when it is disposed, and
 * it passes each message code to registered listeners before closing itself on codes 17 and 22. It
 * also asks a shutdown manager, either one it was given or one bound from the context broker,
 * whether a close may go ahead.
 */
using java.util;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.interop;
using lornevia.core;
using lornevia.util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace lornevia.application.ui.utilities
{
    public class PageMakerCLR : PageMaker
    {
        public PageMakerCLR()
        {
            logger = Log.getLogger(this);
            logger.info("PageMakerCLR instantiation started.");
            logger.info("PageMakerCLR instantiation completed.");
        }

        /// <summary>
        /// Passes -1 for position and size, so the form is placed at the origin at its maximum
        /// size, with window-state persistence on.
        /// </summary>
        public virtual Object createPage(String name)
        {
            return createPage(name, -1, -1, -1, -1, true);
        }

        public virtual Object createPage(String name, int x, int y, int w, int h, bool persist)
        {
            return new PageMakerCLR.PersistForm(this, name, x, y, w, h, persist);
        }

        /// <summary>
        /// A null parent and a non-Control parent throw the same exception. The returned child is
        /// docked to fill the parent and named after the page.
        /// </summary>
        public virtual Object createSubPage(String name, Object parent)
        {
            if (parent == null)
            {
                throw new AppIllegalArgumentException("createSubPage() must have a non-null control as parent.");
            }
            Control control = parent as Control;
            if (control == null)
            {
                throw new AppIllegalArgumentException("createSubPage() must have a non-null control as parent.");
            }
            Control control2 = new Control();
            control2.Dock = DockStyle.Fill;
            control2.Name = name;
            control.Controls.Add(control2);
            return control2;
        }

        /// <summary>
        /// Blocks the calling thread in Application.Run until the form closes. Null pages and pages
        /// that are not Forms are rejected in the same way.
        /// </summary>
        public virtual void dispatch(Object page)
        {
            if (page == null)
            {
                throw new AppIllegalArgumentException("dispatch() must have a non-null form specified.");
            }
            Form form = page as Form;
            if (form == null)
            {
                throw new AppIllegalArgumentException("dispatch() must have a non-null form specified.");
            }
            Application.Run(form);
        }

        /// <summary>
        /// The top-level window behind createPage. It is also the BlockableMainWindow that consults
        /// a shutdown manager before it closes.
        /// </summary>
        public class PersistForm : WndProcForm, BlockableMainWindow
        {
            public PersistForm(PageMakerCLR pageMaker, String name, int x, int y, int w, int h, bool persist)
            {
                this.pageMaker = pageMaker;
                components = null;
                Text = name;
                // The preferences are keyed by page name plus "_MaxWidth" or "_MaxHeight", and -1
                // means unset. If either value is negative, both are recomputed from the screens.
                int maxWidth = Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(this), name + "_MaxWidth", -1);
                int maxHeight = Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(this), name + "_MaxHeight", -1);
                if (maxWidth < 0 || maxHeight < 0)
                {
                    maxWidth = 0;
                    maxHeight = 0;
                    // Width is the sum of the working-area widths and height is the tallest one,
                    // so the cap spans side-by-side monitors. For example, working areas of
                    // 1920x1040 and 1280x984 give a cap of 3200x1040.
                    Screen[] allScreens = Screen.AllScreens;
                    for (int i = 0; i < allScreens.Length; i++)
                    {
                        int width = allScreens[i].WorkingArea.Width;
                        int height = allScreens[i].WorkingArea.Height;
                        maxWidth += width;
                        if (height > maxHeight)
                        {
                            maxHeight = height;
                        }
                    }
                }
                Size size = new Size(maxWidth, maxHeight);
                MaximumSize = size;
                // The given bounds are used only when both w and h are positive. Negative
                // coordinates are clamped, so (-5, 30) becomes (0, 30).
                if (w > 0 && h > 0)
                {
                    int left = x;
                    if (left < 0)
                    {
                        left = 0;
                    }
                    int top = y;
                    if (top < 0)
                    {
                        top = 0;
                    }
                    Point point = new Point(left, top);
                    Location = point;
                    Size size2 = new Size(w, h);
                    Size = size2;
                }
                else
                {
                    // With no usable size, the form fills its size cap starting at the top-left
                    // corner.
                    Location = new Point(0, 0);
                    Size = MaximumSize;
                }
                // With persist false there is no window state to save, and Dispose skips the save.
                windowState = persist ? new PersistWindowState(this, name) : null;
                listeners = new ArrayList();
                allowBlocking = true;
                shutdownManager = null;
                // Every close attempt passes through form_Closing, which can veto it.
                CancelEventHandler closingHandler = form_Closing;
                Closing += closingHandler;
            }
            
            /// <summary>
            /// The window state is saved only on an explicit dispose, and before the components are
            /// released.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    PersistWindowState persistWindowState = windowState;
                    if (persistWindowState != null)
                    {
                        persistWindowState.save();
                    }
                    IContainer container = components;
                    if (container != null)
                    {
                        container.Dispose();
                    }
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Listeners see every code, in the order they registered, even a code that then closes
            /// the form.
            /// </summary>
            protected override void wndProc(int m)
            {
                Iterator iterator = listeners.iterator();
                while (true)
                {
                    if (!iterator.hasNext())
                    {
                        break;
                    }
                    Object local = iterator.next();
                    PageMakerCLR.Listener listener = (PageMakerCLR.Listener)local;
                    listener.wndProc(m);
                }
                if (m == 17 || m == 22)
                {
                    close();
                    return;
                }
            }

            /// <summary>
            /// Adding the same listener twice has no effect, so each one is called once per
            /// message.
            /// </summary>
            public virtual void addListener(PageMakerCLR.Listener listener)
            {
                if (!listeners.contains(listener))
                {
                    listeners.add(listener);
                }
            }

            public virtual void removeListener(PageMakerCLR.Listener listener)
            {
                if (listeners.contains(listener))
                {
                    listeners.remove(listener);
                }
            }

            /// <summary>
            /// The close is cancelled only when blocking is enabled, a manager is found and that
            /// manager refuses. It passes true so the manager may tell the user why.
            /// </summary>
            private void form_Closing(Object sender, CancelEventArgs args)
            {
                if (allowBlocking)
                {
                    ShutdownManager manager = getShutdownManager();
                    if (manager != null && !manager.canShutdown(true))
                    {
                        args.Cancel = true;
                    }
                }
            }

            public virtual Object window()
            {
                return this;
            }

            /// <summary>
            /// Blocks the calling thread until this form closes.
            /// </summary>
            public virtual void run()
            {
                Application.Run(this);
            }

            public virtual void close()
            {
                Close();
            }

            public virtual void setTitle(String title)
            {
                Text = title;
            }

            /// <summary>
            /// Disabling blocking lets the form close without asking any shutdown manager.
            /// </summary>
            public virtual void enableBlocking(bool enabled)
            {
                allowBlocking = enabled;
            }

            public virtual bool blockingEnabled()
            {
                return allowBlocking;
            }

            public virtual void setShutdownManager(ShutdownManager manager)
            {
                this.shutdownManager = manager;
            }

            /// <summary>
            /// A manager set explicitly takes precedence. Otherwise one is looked up from the
            /// context broker on every call and is not cached; the result can be null, which
            /// form_Closing treats as permission to close.
            /// </summary>
            public virtual ShutdownManager getShutdownManager()
            {
                ShutdownManager manager = this.shutdownManager;
                if (manager == null)
                {
                    manager = (ShutdownManager)ContextBroker.bindToObject("@Application.ShutdownManager");
                }
                return manager;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private PageMakerCLR pageMaker;
            
            /// <summary>
            /// The constructor leaves this null, so Dispose disposes no container unless it is set.
            /// </summary>
            private System.ComponentModel.Container components;
            private PersistWindowState windowState;
            private List listeners;
            private bool allowBlocking;
            private ShutdownManager shutdownManager;
        }

        /// <summary>
        /// Receives each message code that PersistForm.wndProc handles, before the form acts on it.
        /// </summary>
        public interface Listener
        {
            void wndProc(int m);
        }

        private lornevia.application.core.interfaces.Logger logger;
    }
}
