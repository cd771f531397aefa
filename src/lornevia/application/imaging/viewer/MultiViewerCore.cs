/*
 * Keeps an indexed list of viewers for an outer multi-viewer, creates them on demand and keeps
 * their ports wired to the container's own ports. Each port added to the container gets a
 * PortalListener. That listener forwards pin connects and disconnects to every viewer, and it
 * replays the existing pins onto viewers created later. The model sentry tracks the model's layout
 * element, and ModelChangeListener answers changes to its layout tags by calling consultLayout.
 * consultLayout picks or builds a LayoutEngine, applies the outline and subscribes
 * LayoutChangeListener, so engine changes redraw the outer multi-viewer. CurrencyListener carries
 * each viewer's tag 1074221057 changes back into the container model.
 */
#region Copied Java imports

using com.ms.vjsharp.lang;

using java.util;

using lornevia.core;

using lornevia.data.model;

using lornevia.imaging;

using lornevia.imaging.viewer;

using lornevia.util;

using System.ComponentModel;

#endregion

using System.Runtime.CompilerServices;

using com.ms.vjsharp.cor;

namespace lornevia.application.imaging.viewer
{
    /// <summary>
    /// Acts as both the port holder and a MultiViewer, but creating, deleting and redrawing viewers
    /// is handed to the outer multiViewer passed to the constructor.
    /// </summary>
    [JavaInterfaces("1;lornevia/application/imaging/viewer/MultiViewer;")]
    public class MultiViewerCore : PortalImpl, MultiViewer
    {
    #region Copied Java members
        /// <summary>
        /// A viewer's position in this list is its index. addViewer fills every gap below a
        /// requested index, so positions stay contiguous from zero.
        /// </summary>
        private List viewers;
        /// <summary>
        /// Outer instance that builds, deletes and redraws the viewers. It is also the owner given
        /// to the base portal.
        /// </summary>
        private MultiViewer multiViewer;
        private Context viewerContext;
        private LayoutEngine layout;
        /// <summary>
        /// Starts as an empty string so the Equals comparison in consultLayout never runs on null.
        /// </summary>
        private string outline;
        /// <summary>
        /// Holds one listener per port added through addPort. addViewer walks this list to wire
        /// each new viewer.
        /// </summary>
        private ArrayList portalListeners;
        private DataSentry modelSentry;
        private readonly StateChangeListener modelChanged;
        /// <summary>
        /// Attached to at most the current layout engine, and moved whenever consultLayout switches
        /// engines.
        /// </summary>
        private LayoutEngine.ChangeListener layoutSink;

        /// <summary>
        /// The ports belong to the outer multi-viewer; viewers are listed on "#ViewerList" under
        /// their index. The model sentry follows the layout element of the model.
        /// </summary>
        public MultiViewerCore(string context, MultiViewer multiViewer) : base(multiViewer, new Port.Definition[] {
            new Port.Definition(MultiViewer.Ports.VIEWERLIST, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(Viewer)) }) })
        {
            this.viewers = new ArrayList();
            this.multiViewer = multiViewer;
            // The bound context is returned by context() and is also the key under which layout
            // engines are cached as aspects.
            this.viewerContext = (Context) ContextBroker.bindToObject(context);
            this.outline = "";
            this.portalListeners = new ArrayList();
            this.modelSentry = new DataDomainSentry(new LayoutQualifier(this));
            // Registered here so that changes to the model's layout tags reach consultLayout from
            // the first setModel onward.
            this.modelChanged = new ModelChangeListener(this);
            this.modelSentry.addListener(this.modelChanged);
            // A single instance is kept so that removeListener in consultLayout and setModel
            // detaches exactly the object that addListener attached.
            this.layoutSink = new LayoutChangeListener(this);
        }

        public class CurrencyListener : StateChangeListener
        {
            public CurrencyListener(MultiViewerCore enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }


            public virtual void  occurred(object source, StateChangeEvent @event)
            {
                for (int i = 0; i < @event.size(); ++i)
                {
                    if (@event.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)@event.get(i);
                        // Changes to any other tag are ignored.
                        if (asc.tag() != 1074221057)
                            continue;
                        // The source is the dataset this listener was added to, which is a
                        // viewer's currency element in createViewer.
                        DataSet element = (DataSet) source;
                        int newIndex = element.getIntAt(1074221057, 0, - 1);
                        // Negative values are not passed on to the container.
                        if (newIndex < 0)
                            continue;

                        // If the string at tag 1074221316 is "N" in any case, or is absent and so
                        // defaults to "N", the container receives -1. For example, value 3 with
                        // flag "n" writes -1, and with flag "Y" it writes 3.
                        if (StringImpl.equalsIgnoreCase(element.getStringAt(1074221316, 0, "N"), "N"))
                        {
                            newIndex = - 1;
                        }

                        enclosingInstance.getModel().setAt(1074221057, 0, newIndex);
                    }
                }
            }

            private void  InitBlock(MultiViewerCore enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private MultiViewerCore enclosingInstance;
        }

        public class ModelChangeListener : StateChangeListener
        {
            public ModelChangeListener(MultiViewerCore enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }

            public virtual void  occurred(object source, StateChangeEvent e)
            {
                // Limits consultLayout to one call per event. An event that changes both
                // 1074221313 and 1074221073 still triggers a single call.
                bool consulted = false;
                for (int i = 0; i < e.size(); ++i)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)e.get(i);
                        if (asc.tag() == 1074221313 || asc.tag() == 1074221073)
                        {
                            if (!consulted)
                            {
                                enclosingInstance.consultLayout();
                                consulted = true;
                            }
                        }
                    }
                    else if (e.get(i) is AspectStateChange)
                    {
                        AspectStateChange asc = (AspectStateChange)e.get(i);
                        // This is the aspect tag under which consultLayout caches the engine, so
                        // replacing the cached engine also triggers a fresh consult.
                        if (asc.tag() == 1074221059)
                        {
                            if (!consulted)
                            {
                                enclosingInstance.consultLayout();
                                consulted = true;
                            }
                        }
                    }
                }
            }

            private void  InitBlock(MultiViewerCore enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private MultiViewerCore enclosingInstance;
        }

        public class LayoutChangeListener : LayoutEngine.ChangeListener
        {
            public LayoutChangeListener(MultiViewerCore enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }

            public virtual void  occurred(LayoutEngine engine)
            {
                // Any change reported by the current engine becomes a redraw of the outer
                // multi-viewer.
                enclosingInstance.redraw();
            }

            private void  InitBlock(MultiViewerCore enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private MultiViewerCore enclosingInstance;
        }

        public class LayoutQualifier : DataDomainSentry.Qualifier
        {
            public LayoutQualifier(MultiViewerCore enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                // The parent is not consulted. Only the candidate's name, compared without case,
                // decides membership.
                return StringImpl.equalsIgnoreCase(candidate.name(), "viewer:Layout")?true:false;
            }

            private void  InitBlock(MultiViewerCore enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private MultiViewerCore enclosingInstance;
        }

        /// <summary>
        /// Routes each pin to a single viewer, using pin names of the form "index.name".
        /// </summary>
        private class DelimitedPortListener : PortalListener
        {
            public DelimitedPortListener(MultiViewerCore enclosingInstance, string portName) : base(enclosingInstance, portName)
            {
                this.enclosingInstance = enclosingInstance;
            }

        #region Method connected
            /// <summary> Attaches a wire for the specified pin to the viewer named by the pin's index prefix.</summary>
            public override void connected(Pin pin)
            {

                // For example, pin "2.left" gives index 2, and the wire goes to viewer 2's port
                // under the name "left".
                int index = getIndexFromPin(pin);

                Viewer viewer = enclosingInstance.getViewer(index);

                // A pin whose index has no viewer is dropped without error.
                if (viewer == null)
                    return ;

                int offset = StringImpl.indexOf(pin.name(), MultiViewerCore.DelimitedPortListener.DELIMITER);
                // Only the text after the first delimiter becomes the pin name on the viewer's
                // port.
                viewer.port(this.portName()).connect(StringImpl.substring(pin.name(), offset + 1), (object) pin.wire());
            }

        #endregion
        #region Method disconnected
            /// <summary> Disconnects a wire for the specified pin from the viewer named by the pin's index prefix.</summary>
            public override void disconnected(Pin pin)
            {

                int index = getIndexFromPin(pin);

                Viewer viewer = enclosingInstance.getViewer(index);

                if (viewer == null)
                    return ;
                // Disconnection matches by wire alone, so the name suffix is not needed.
                viewer.port(this.portName()).disconnect((object) pin.wire());
            }

        #endregion
        #region Method connectAllPins
            /// <summary> Attaches wires for all pins addressed to the specified viewer.</summary>
            public override void connectAllPins(Viewer viewer)
            {

                // Scans every pin on the container port and keeps only those whose prefix maps to
                // this viewer. A prefix with no viewer yields null, which never equals the
                // non-null viewer.
                List pins = enclosingInstance.port(portName()).pins();
                Iterator iter = pins.iterator();

                while (iter.hasNext())
                {
                    Pin pin = (Pin) iter.next();
                    int index = this.getIndexFromPin(pin);
                    if (viewer != enclosingInstance.getViewer(index))
                        continue;
                    int i = StringImpl.indexOf(pin.name(), ".");
                    viewer.port(this.portName()).connect(StringImpl.substring(pin.name(), i + 1), (object) pin.wire());
                }
            }

        #endregion
        #region Method getIndexFromPin
            /// <summary> Parses the delimited pin name to obtain the viewer index.</summary>
            private int getIndexFromPin(Pin pin)
            {
                int offsetIndex = StringImpl.indexOf(pin.name(), MultiViewerCore.DelimitedPortListener.DELIMITER);
                // Returns -1 when there is no delimiter (indexOf gives -1) or when the name starts
                // with it (empty prefix). getViewer treats -1 as "no viewer".
                if (offsetIndex <= 0)
                    return - 1;

                string indexAsString = StringImpl.substring(pin.name(), 0, offsetIndex);

                // A non-numeric prefix makes parseInt throw NumberFormatException.
                return java.lang.Integer.parseInt(indexAsString);
            }

        #endregion
            private const string DELIMITER = ".";
        
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private MultiViewerCore enclosingInstance;
        }

        /// <summary>
        /// Broadcasts every pin on one container port to the port of the same role on each viewer.
        /// </summary>
        private class PortalListener : Portal.Listener
        {
            public readonly string forwardedPortName;

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private MultiViewerCore enclosingInstance;
        #region Method portName
            
            public virtual string portName()
            {
                return forwardedPortName;
            }
        #endregion
        #region Method connected
            
            public virtual void connected(Pin pin)
            {
                Iterator iter = enclosingInstance.viewers.iterator();
                while (iter.hasNext())
                {
                    Viewer viewer = (Viewer) iter.next();
                    // A pin without a name is connected anonymously. A named pin keeps its name on
                    // the viewer side.
                    if (pin.name() == null)
                    {
                        viewer.port(forwardedPortName).connect((object) pin.wire());
                        continue;
                    }
                    viewer.port(forwardedPortName).connect(pin.name(), (object) pin.wire());
                }
            }
        #endregion
        #region Method connectAllPins
            
            public virtual void connectAllPins(Viewer viewer)
            {

                // Gives a viewer that lacks the port a copy of the container port's role,
                // anonymity, capacity and obligations before any wire is connected to it.
                if (!viewer.containsPort(forwardedPortName))
                {
                    Port port = enclosingInstance.port(forwardedPortName);
                    viewer.addPort(new Port.Definition(port.role(), port.anonymous(), port.capacity(), port.obligations()));
                }
                // Replays all pins currently on the container port. addViewer uses this so
                // late-created viewers match the earlier ones.
                List pins = enclosingInstance.port(forwardedPortName).pins();
                Iterator iter = pins.iterator();
                while (iter.hasNext())
                {
                    Pin pin = (Pin) iter.next();
                    if (pin.name() == null)
                    {
                        viewer.port(forwardedPortName).connect((object) pin.wire());
                        continue;
                    }
                    viewer.port(forwardedPortName).connect(pin.name(), (object) pin.wire());
                }
            }
        #endregion
        #region Method disconnected
            
            public virtual void disconnected(Pin pin)
            {
                Iterator iter = enclosingInstance.viewers.iterator();
                while (iter.hasNext())
                {
                    Viewer viewer = (Viewer) iter.next();
                    // Removes the wire from every viewer, whether the pin had a name or not.
                    viewer.port(forwardedPortName).disconnect((object) pin.wire());
                }
            }
        #endregion
            public PortalListener(MultiViewerCore enclosingInstance, string portName)
            {

                this.InitBlock(enclosingInstance);
                this.forwardedPortName = portName;
            }

            private void  InitBlock(MultiViewerCore enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
        }

        #region Method context
        /// <summary> Returns the viewer container's temporary context.
        /// 
        /// </summary>

        public virtual Context context()
        {
            return this.viewerContext;

        }

        #endregion
        #region Method getLayoutEngine
        /// <summary> The viewer layout engine.
        /// 
        /// </summary>

        public virtual LayoutEngine getLayoutEngine()
        {
            return this.layout;

        }

        #endregion
        #region Method getViewers
        /// <summary> The list of contained viewers.
        /// 
        /// </summary>

        public virtual Viewer[] getViewers()
        {
            // Copies into a fresh array so callers cannot change the internal list. An empty list
            // gives an empty array.
            Viewer[] arr = new Viewer[viewers.size()];
            System.Array.Copy(viewers.toArray(new Viewer[0]), 0, arr, 0, arr.Length);

            return arr;
        }

        #endregion
        #region Method addViewer
        /// <summary> Adds a viewer that will appear in the view corresponding to the
        /// index. This is the viewer instance creation method.
        /// </summary>
        /// <param name="index">  The location index that corresponds to the viewer's
        /// display label, literal text, or zero-based column
        /// number for a label switch layout.
        /// 
        /// </param>
        /// <returns>    The Viewer instance corresponding to the index.
        /// 
        /// </returns>
        public virtual Viewer addViewer(int index)
        {
            // An existing viewer is returned unchanged and nothing is rewired.
            Viewer viewer = getViewer(index);

            if (viewer != null)
                return viewer;
            
            // Creates each missing index in order. On an empty list, addViewer(2) creates viewers
            // 0, 1 and 2 and returns viewer 2. A negative index skips the loop and returns null.
            while (index >= viewers.size())
            {
                viewer = createViewer(viewers.size());
                viewers.add(viewer);
                // Each new viewer receives the pins of every port added so far through addPort.
                Iterator iter = portalListeners.iterator();
                while (iter.hasNext())
                {
                    PortalListener listener = (PortalListener) iter.next();
                    listener.connectAllPins(viewer);
                }
            }

            return viewer;

        }
        #endregion
        #region Method getViewer
        
        public virtual Viewer getViewer(int index)
        {
            // Returns null instead of throwing for an index out of range, including -1 from
            // getIndexFromPin.
            if (index < 0 || index >= viewers.size())
                return null;
            return (Viewer) viewers.get(index);
        }
        #endregion
        #region Method removeViewer
        
        public virtual void removeViewer(int index)
        {
            Viewer viewer = getViewer(index);
            if (viewer == null)
                return ;
            deleteViewer(viewer);
            // Runs after deleteViewer, which needs the viewer still in the list to find its index.
            // Later viewers move down one position.
            viewers.remove(index);
        }
        #endregion
        #region Method getIndex
        /// <summary> reverse index search given a viewer as param</summary>
        private int getIndex(Viewer viewer)
        {
            int i;
            // Matches by reference, not by equality.
            if (viewer == null || viewers.size() == 0)
                return - 1;
            for (i = 0; i < viewers.size(); i++)
            {
                Viewer view = (Viewer) viewers.get(i);
                if (view == viewer)
                    return i;
            }
            return - 1;
        }
        #endregion
        #region Method getModel
        /// <summary> Returns the viewer's data model.
        /// 
        /// </summary>

        public virtual DataSet getModel()
        {
            // The sentry holds the model, so this reflects whatever setModel last stored.
            return modelSentry.getDataSet();
        }
        #endregion
        #region Method setModel
        /// <summary> Associates a data model with this viewer and propagates the
        /// corresponding context.
        /// 
        /// </summary>

        public virtual void setModel(DataSet model)
        {
            DataSet current = this.getModel();
            // Passing the same instance again is a no-op, and the comparison is by reference.
            if (current == model)
                return ;

            // The model is completed with the multi-viewer template before the sentry sees it.
            if (model != null)
                model.complete(MultiViewer.Model.template());
            else if (layout != null)
            {
                // Clearing the model detaches and drops the layout engine, but leaves the stored
                // outline as it was.
                layout.removeListener(layoutSink);
                layout = null;
            }

            modelSentry.setDataSet(model);
            // Relays the viewer context through the sentry only after the new dataset is in place.
            modelSentry.relay(context());
        }
        #endregion
        #region Method consultLayout
        /// <summary> Examines the data model after it has changed or been updated
        /// and obtains a new layout engine if necessary.
        /// </summary>
        private void  consultLayout()
        {
            LayoutEngine layout = null;
            // The layout dataset lives under tag 1074221313 of the model.
            DataSet model = (DataSet) this.getModel().getAt(1074221313, 0, null);
            if (model != null)
            {
                // Engines are cached as aspect 1074221059 of the layout dataset, keyed by
                // viewerContext, so repeated consults reuse one instance.
                layout = (LayoutEngine)model.aspects(viewerContext).get(1074221059);

                if (layout == null)
                {
                    string layoutId = (string) model.getAt(1074221058, 0, null);
                    if (layoutId != null)
                    {
                        // With no cached engine, one is constructed from the id at tag 1074221058
                        // and cached. Without an id the layout stays null.
                        layout = (LayoutEngine) ContextBroker.construct(layoutId, null);

                        model.aspects(viewerContext).set(1074221059, layout);
                    }
                }
            }

            string outline = null;
            // If no engine resolves, nothing changes: the current engine, its listener and the
            // outline all stay.
            if (layout != null)
            {
                // Defaults to "1x1" when the layout dataset has no outline.
                outline = (string) model.getAt(1074221073, 0, "1x1");

                outline = (outline != null)?outline:"";
                // setOutline runs only when the engine or the outline differs. For example, the
                // same engine with "2x2" against a stored "1x1" gets setOutline("2x2") without
                // resubscribing.
                if (layout != this.layout || !this.outline.Equals(outline))
                {
                    if (layout != this.layout)
                    {
                        // Moves layoutSink from the old engine to the new one, so only one engine
                        // can trigger redraws.
                        if (this.layout != null)
                            this.layout.removeListener(layoutSink);
                        this.layout = layout;
                        if (this.layout != null)
                            this.layout.addListener(layoutSink);
                    }
                    this.outline = outline;
                    layout.setOutline(outline);
                }
            }
        }
        #endregion
        #region Method redraw
        /// <summary> Redraws all viewers.</summary>
        public virtual void  redraw()
        {
            // Redraw is delegated entirely to the outer multi-viewer.
            multiViewer.redraw();
        }
        #endregion
        #region Method createViewer
        
        public virtual Viewer createViewer(int index)
        {
            // The outer multi-viewer builds the instance. This method gives it a model, ports and
            // wiring.
            Viewer viewer = multiViewer.createViewer(index);

            // Nested viewer models are read from the container model's configuration under tag
            // 1074221062.
            DataSet[] viewerModels = (DataSet[])ConfigHelper.getProperty(getModel(), 1074221062, "#NestedViewerModel");

            DataSet element = ContextBroker.infospace().createDataSet("config:Element");

            if (viewerModels != null && viewerModels.Length > 0)
            {
                // An index outside the configured range falls back to the first model. With 3
                // models, index 5 shares viewerModels[0].
                if (index < 0 || index >= viewerModels.Length)
                {
                    element.share(viewerModels[0]);

                }
                else
                {
                    element.share(viewerModels[index]);

                }
            }

            // Writes the viewer's own index into its model element.
            element.setAt(1074221057, 0, index);
            viewer.setModel(element);

            // Read only after setModel, from the element now set up for the viewer.
            DataSet currencyElement = (DataSet)element.getAt(1074221314, 0, null);

            // The back-link port is anonymous, holds a single MultiViewer, and is connected to the
            // outer instance.
            viewer.addPort(new Port.Definition("#MultiViewerContainer", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(MultiViewer)) }));
            viewer.port("#MultiViewerContainer").connect(multiViewer);
            // Registers the viewer on "#ViewerList" under its decimal index, for example "4".
            port("#ViewerList").connect(java.lang.Integer.toString(index), viewer);

            if (currencyElement != null)
            {
                // Each viewer with a currency element gets its own CurrencyListener feeding the
                // container model.
                currencyElement.addListener(new CurrencyListener(this));
            }
            return viewer;
        }
        #endregion
        #region Method deleteViewer
        
        public virtual void deleteViewer(Viewer viewer)
        {
            MultiViewerCore __global_this = this;

            int index = __global_this.getIndex(viewer);

            // When the viewer's position is above zero and equals the model's int at tag
            // 1074221057, that value is reset to -1.
            if (index > 0 && getModel().getIntAt(1074221057, 0, - 1) == index)
            {
                getModel().setAt(1074221057, 0, - 1);
            }

            // Undoes the wiring made in createViewer: the back-link first, then the list entry.
            viewer.port("#MultiViewerContainer").disconnect((object) multiViewer);
            port("#ViewerList").disconnect((object) viewer);
            // The outer instance does the final deletion. Removing the viewer from the list is
            // left to removeViewer.
            multiViewer.deleteViewer(viewer);

        }
        #endregion
    #endregion

        #region Copied Java synthetic methods
        /// <summary>
        /// Synchronized on this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void addPort(Port.Definition defn)
        {
            MultiViewerCore __global_this = this;

            base.addPort(defn);

            Iterator iter = __global_this.viewers.iterator();

            while (iter.hasNext())
            {
                Viewer viewer = (Viewer)iter.next();
                // Only viewers that lack this role get the definition, so an existing port on a
                // viewer is kept.
                if (!viewer.containsPort(defn.role))
                {
                    viewer.addPort(defn);
                }
            }

            // The listener is stored in portalListeners for viewers added later, and it is
            // attached to the port for future pin changes.
            PortalListener listener = new PortalListener(this, defn.role);
            portalListeners.add(listener);
            port(defn.role).addListener(listener);
        }
        #endregion
        #region Copied Java synthetic methods
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(0x409005)]
        public override System.Object MemberwiseClone()
        {
            // ObjectImpl.clone runs first, then the runtime's shallow copy is returned.
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        #endregion
    }
}
