/*
 * Hosts an imaging viewer as a Windows Forms UserControl and implements Viewer and
 * CineSynchronizer.Slave by forwarding nearly every call to a ViewerCore built around a
 * FormsWindowing for this control. The constructor sets up that pair unless the control is in
 * design mode, and the resize and handle-creation overrides pass size changes to the core. Key,
 * mouse, action and activation notifications reach .NET code through private deputy objects. Each
 * deputy is registered as a listener with the core while it holds at least one delegate, and it
 * relays every notification to those delegates. Properties and indexers give .NET-style access to
 * cells, size and context.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.awt;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;

namespace lornevia.imaging.viewer
{
    [JavaInterfaces("2;lornevia/imaging/viewer/Viewer;lornevia/imaging/viewer/CineSynchronizer+Slave;")]
    public class FormsViewer : System.Windows.Forms.UserControl, Viewer, CineSynchronizer.Slave
    {
        /// <summary>
        /// Reuses the port definitions of ViewerCore, so this control reports the same conformance.
        /// </summary>
        public static readonly Port.Definition[] CONFORMANCE = ViewerCore.CONFORMANCE;

        [JavaFlags(20)]
        public readonly Windowing winman;

        [JavaFlags(20)]
        public readonly ViewerCore portal;

        public const System.String MODEL = "#ModelPort";

        public const System.String DATA = "#DataPort";

        public const System.String INTERACTOR = "#InteractorPort";

        public const System.String INTERACTORMANAGER = "#InteractorManagerPort";

        public const System.String INTERACTORARBITRATOR = "#InteractorArbitratorPort";

        public const System.String CURSORPROVIDER = "#CursorProviderPort";

        public const System.String ACTIVATOR = "#ActivatorPort";

        /// <summary>
        /// There is one deputy per event kind, created on first subscription. Each stands between
        /// the portal's listener list and the .NET event's delegates.
        /// </summary>
        private FormsViewer.KeyEventDeputy _key;

        private FormsViewer.MouseEventDeputy _mouse;

        private FormsViewer.ActionEventDeputy _action;

        private FormsViewer.ActivationEventDeputy _activation;

        public FormsViewer() : this(null)
        {
        }

        /// <summary>
        /// When DesignMode is true, winman and portal stay null; only OnResize and OnHandleCreated
        /// guard against that, while every forwarding member dereferences portal. Otherwise winman
        /// is built first because ViewerCore takes it, and a null context name becomes
        /// "#ImagingContext".
        /// </summary>
        public FormsViewer(System.String context)
        {
            InitializeComponent();
            bool flag = DesignMode;
            if (!flag)
            {
                // UserPaint with AllPaintingInWmPaint makes the control paint itself and skip the
                // separate background erase. UpdateStyles applies the change.
                this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
                UpdateStyles();
                this.winman = new FormsWindowing((FormsViewer)(System.Object)this);
                if (context == null)
                {
                    context = "#ImagingContext";
                }
                this.portal = new ViewerCore(context, (Viewer)(System.Object)this, this.winman);
            }
            else
            {
                this.winman = null;
                this.portal = null;
            }
        }

        [JavaFlags(4)]
        protected override void OnResize(System.EventArgs e)
        {
            // Passes false here and true from OnHandleCreated. A null portal means design mode, so
            // nothing is forwarded.
            base.OnResize(e);
            if (this.portal != null)
            {
                this.portal.resize(false);
            }
        }

        [JavaFlags(4)]
        protected override void OnHandleCreated(System.EventArgs e)
        {
            // Any exception from the base handler is discarded, so the portal still receives its
            // resize call once the handle exists.
            try
            {
                base.OnHandleCreated(e);
            }
            catch (System.Exception)
            {
            }
            if (this.portal != null)
            {
                this.portal.resize(true);
            }
        }

        /// <summary>
        /// Sets the default look for a new control: black background, 520 by 512 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackColor = System.Drawing.Color.Black;
            this.Size = new System.Drawing.Size(520, 512);
        }

        public virtual void addListener(KeyListener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(KeyListener listener)
        {
            this.portal.removeListener(listener);
        }

        /// <summary>
        /// Bridges the .NET event to the portal's listener model. The first add creates the deputy
        /// and registers it with the portal, and later adds only combine delegates. A remove that
        /// leaves no handler unregisters the deputy, and a later add registers it again. The mouse,
        /// action and activation events follow the same pattern.
        /// </summary>
        public virtual event KeyEventHandler KeyEvent
        {
            add
            {
                if (this._key == null)
                {
                    this._key = new FormsViewer.KeyEventDeputy();
                }
                // engaged is checked before add, so registration happens exactly when the deputy
                // goes from no handlers to one.
                if (!this._key.engaged())
                {
                    addListener(this._key);
                }
                this._key.add(value);
            }
            remove
            {
                // Removing first lets engaged report whether this was the last handler.
                this._key.remove(value);
                if (!this._key.engaged())
                {
                    removeListener(this._key);
                }
            }
        }

        public virtual void addListener(MouseListener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(MouseListener listener)
        {
            this.portal.removeListener(listener);
        }

        public virtual event MouseEventHandler MouseEvent
        {
            add
            {
                if (this._mouse == null)
                {
                    this._mouse = new FormsViewer.MouseEventDeputy();
                }
                if (!this._mouse.engaged())
                {
                    addListener(this._mouse);
                }
                this._mouse.add(value);
            }
            remove
            {
                this._mouse.remove(value);
                if (!this._mouse.engaged())
                {
                    removeListener(this._mouse);
                }
            }
        }

        public virtual void addListener(ActionListener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(ActionListener listener)
        {
            this.portal.removeListener(listener);
        }

        public virtual event ActionEventHandler ActionEvent
        {
            add
            {
                if (this._action == null)
                {
                    this._action = new FormsViewer.ActionEventDeputy();
                }
                if (!this._action.engaged())
                {
                    addListener(this._action);
                }
                this._action.add(value);
            }
            remove
            {
                this._action.remove(value);
                if (!this._action.engaged())
                {
                    removeListener(this._action);
                }
            }
        }

        public virtual void addListener(BorderListener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(BorderListener listener)
        {
            this.portal.removeListener(listener);
        }

        public virtual void addListener(ActivationListener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(ActivationListener listener)
        {
            this.portal.removeListener(listener);
        }

        /// <summary>
        /// Same pattern, but handlers receive the viewer rather than a cell as sender.
        /// </summary>
        public virtual event ActivationEventHandler ActivationEvent
        {
            add
            {
                if (this._activation == null)
                {
                    this._activation = new FormsViewer.ActivationEventDeputy();
                }
                if (!this._activation.engaged())
                {
                    addListener(this._activation);
                }
                this._activation.add(value);
            }
            remove
            {
                this._activation.remove(value);
                if (!this._activation.engaged())
                {
                    removeListener(this._activation);
                }
            }
        }

        /// <summary>
        /// passall goes to the portal unchanged; the parameterless overload passes false.
        /// </summary>
        public virtual Iterator activations(bool passall)
        {
            return this.portal.activations(passall);
        }

        public virtual Iterator activations()
        {
            return activations(false);
        }

        public virtual System.Object getCursor(System.String cursor)
        {
            return this.portal.getCursor(cursor);
        }

        public virtual Dimension getViewerSize()
        {
            return this.portal.getViewerSize();
        }

        public virtual Context context()
        {
            return this.portal.context();
        }

        public virtual int cellCount()
        {
            return this.portal.cellCount();
        }

        /// <summary>
        /// The properties and indexers below wrap the Java-style methods for .NET callers,
        /// converting types where needed.
        /// </summary>
        public virtual int CellCount
        {
            get
            {
                int count = cellCount();
                return count;
            }
        }

        /// <summary>
        /// All three indexers share the name "at", since C# requires every indexer of a type to use
        /// one name. They resolve a cell by index, by name, or by screen coordinates packed into a
        /// java.awt Point.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("at")]
        public virtual Viewer.Cell this[int index]
        {
            get
            {
                Viewer.Cell result = cell(index);
                return result;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("at")]
        public virtual Viewer.Cell this[System.String name]
        {
            get
            {
                Viewer.Cell result = cell(name);
                return result;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("at")]
        public virtual Viewer.Cell this[int x, int y]
        {
            get
            {
                Viewer.Cell result = cell(new Point(x, y));
                return result;
            }
        }

        public virtual Viewer.Cell focusedCell()
        {
            return this.portal.focusedCell();
        }

        public virtual Viewer.Cell FocusedCell
        {
            get
            {
                Viewer.Cell result = focusedCell();
                return result;
            }
        }

        /// <summary>
        /// Casts the portal's Context to ImagingContext; a context of any other type throws
        /// InvalidCastException.
        /// </summary>
        public virtual ImagingContext Context
        {
            get
            {
                ImagingContext result = (ImagingContext)(object)context();
                return result;
            }
        }

        /// <summary>
        /// Converts the java.awt Dimension to a System.Drawing.Size with the same width and height.
        /// </summary>
        public virtual System.Drawing.Size ViewerSize
        {
            get
            {
                Dimension dimension = getViewerSize();
                System.Drawing.Size size = new System.Drawing.Size(dimension.width, dimension.height);
                return size;
            }
        }

        /// <summary>
        /// The methods from here to getRenderSource forward to portal with no checks of their own.
        /// Results and failures for unknown names, indexes or points are whatever ViewerCore gives.
        /// </summary>
        public virtual Viewer.Cell cell(System.String name)
        {
            return this.portal.cell(name);
        }

        public virtual Viewer.Cell cell(int index)
        {
            return this.portal.cell(index);
        }

        public virtual Viewer.Cell cell(Point screenp)
        {
            return this.portal.cell(screenp);
        }

        public virtual int pointToCell(DataPoint dt, System.String strPin)
        {
            return this.portal.pointToCell(dt, strPin);
        }

        public virtual int pointToCell(DataPoint dt)
        {
            return this.portal.pointToCell(dt);
        }

        public virtual Iterator ports()
        {
            return this.portal.ports();
        }

        public virtual Port port(System.String name)
        {
            return this.portal.port(name);
        }

        public virtual void addPort(Port.Definition defn)
        {
            this.portal.addPort(defn);
        }

        public virtual bool containsPort(System.String role)
        {
            return this.portal.containsPort(role);
        }

        public virtual void clear()
        {
            this.portal.clear();
        }

        public virtual void addListener(Portal.Listener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            this.portal.removeListener(listener);
        }

        public virtual DataSet getModel()
        {
            return this.portal.getModel();
        }

        public virtual void setModel(DataSet model)
        {
            this.portal.setModel(model);
        }

        public virtual void bind(DataSet inset, bool bind)
        {
            this.portal.bind(inset, bind);
        }

        public virtual RenderSource getRenderSource()
        {
            return this.portal.getRenderSource();
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            System.Object obj = base.MemberwiseClone();
            return (System.Object)obj;
        }

        /// <summary>
        /// Holds a combined delegate built up by add and remove. Each subclass implements one
        /// listener interface and invokes the delegate when the portal calls occurred.
        /// </summary>
        [JavaFlags(42)]
        private class ViewerEventDeputy
        {
            /// <summary>
            /// This field is null while no handler is attached. Combine and Remove return new
            /// delegates, so each add or remove replaces it.
            /// </summary>
            [JavaFlags(4)]
            public System.Delegate _event;

            [JavaFlags(2)]
            public ViewerEventDeputy()
            {
            }

            public override bool Equals(System.Object other)
            {
                // Equality and hash follow the current combined delegate, so deputies with equal
                // invocation lists compare equal. Both values change as handlers come and go.
                return other is FormsViewer.ViewerEventDeputy && this._event.Equals(((FormsViewer.ViewerEventDeputy)other)._event);
            }

            public override int GetHashCode()
            {
                return this._event.GetHashCode();
            }

            public virtual void add(System.Delegate handler)
            {
                // Combine with a null first argument returns the handler itself, so the first add
                // needs no special case. Handlers must all share one delegate type, which each
                // event property ensures by using its own deputy.
                this._event = System.Delegate.Combine(this._event, handler);
            }

            public virtual void remove(System.Delegate handler)
            {
                // Remove returns null once the last handler is gone, which makes engaged false.
                // Removing a handler that is not in the list leaves it unchanged.
                this._event = System.Delegate.Remove(this._event, handler);
            }

            /// <summary>
            /// True while at least one handler is attached.
            /// </summary>
            public virtual bool engaged()
            {
                int num;
                if (this._event == null)
                {
                    num = 0;
                }
                else
                {
                    num = 1;
                }
                return num != 0;
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual System.Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                System.Object obj = base.MemberwiseClone();
                return (System.Object)obj;
            }

            [JavaFlags(4227073)]
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaInterfaces("1;lornevia/imaging/viewer/events/KeyListener;")]
        [JavaFlags(42)]
        private class KeyEventDeputy : FormsViewer.ViewerEventDeputy, KeyListener
        {
            [JavaFlags(2)]
            public KeyEventDeputy()
            {
            }

            /// <summary>
            /// Casts the combined delegate to the key handler type and invokes every handler in
            /// order, passing the event's cell as sender.
            /// </summary>
            public virtual void occurred(KeyEvent e)
            {
                ((FormsViewer.KeyEventHandler)this._event)(e.cell(), e);
            }
        }

        [JavaInterfaces("1;lornevia/imaging/viewer/events/MouseListener;")]
        [JavaFlags(42)]
        private class MouseEventDeputy : FormsViewer.ViewerEventDeputy, MouseListener
        {
            [JavaFlags(2)]
            public MouseEventDeputy()
            {
            }

            /// <summary>
            /// Same as the key deputy, with the mouse event's cell as sender.
            /// </summary>
            public virtual void occurred(MouseEvent e)
            {
                ((FormsViewer.MouseEventHandler)this._event)(e.cell(), e);
            }
        }

        [JavaInterfaces("1;lornevia/imaging/viewer/events/ActionListener;")]
        [JavaFlags(42)]
        private class ActionEventDeputy : FormsViewer.ViewerEventDeputy, ActionListener
        {
            [JavaFlags(2)]
            public ActionEventDeputy()
            {
            }

            /// <summary>
            /// Same as the key deputy, with the action event's cell as sender.
            /// </summary>
            public virtual void occurred(ActionEvent e)
            {
                ((FormsViewer.ActionEventHandler)this._event)(e.cell(), e);
            }
        }

        [JavaInterfaces("1;lornevia/imaging/viewer/events/ActivationListener;")]
        [JavaFlags(42)]
        private class ActivationEventDeputy : FormsViewer.ViewerEventDeputy, ActivationListener
        {
            [JavaFlags(2)]
            public ActivationEventDeputy()
            {
            }

            /// <summary>
            /// Passes the event's viewer, not a cell, as sender, matching ActivationEventHandler.
            /// </summary>
            public virtual void occurred(ActivationEvent e)
            {
                ((FormsViewer.ActivationEventHandler)this._event)(e.viewer(), e);
            }
        }

        /// <summary>
        /// These are the handler signatures for the .NET events: cell events send the Viewer.Cell,
        /// and activation sends the Viewer.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(49)]
        public delegate void ActionEventHandler(Viewer.Cell sender, ActionEvent e);

        [InnerAttribute]
        [JavaFlags(49)]
        public delegate void ActivationEventHandler(Viewer sender, ActivationEvent e);

        [InnerAttribute]
        [JavaFlags(49)]
        public delegate void KeyEventHandler(Viewer.Cell sender, KeyEvent e);

        [InnerAttribute]
        [JavaFlags(49)]
        public delegate void MouseEventHandler(Viewer.Cell sender, MouseEvent e);
    }
}
