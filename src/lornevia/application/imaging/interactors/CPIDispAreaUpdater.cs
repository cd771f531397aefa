/*
 * Writes the image-space corners of a viewer cell into the data sets held under tag 7340122 of
 * each presentation node reached through a viewer's data pins, and keeps those values current.
 * When attached to a pin whose port belongs to a Viewer, it adds an activation listener, computes
 * corners for every presentation on every "#DataPort" pin while subscribing to each pin's data
 * view and each data set, then adds a port listener. Later activation changes, pin connects and
 * disconnects, node additions and removals in a data view, and changes to either of two attribute
 * tags on a watched data set all lead back to updatePresentationState. Five hash maps are shared
 * by the nested listeners; they record what was subscribed so detaching or disconnecting can
 * remove the same listener instances.
 */
using java.util;
using java.awt.geom;

namespace lornevia.application.imaging.interactors {
    /// <summary>
    /// Pins whose port actor is not a Viewer are ignored by both attached and detached.
    /// </summary>
    public class CPIDispAreaUpdater : lornevia.core.Attachable {
        private lornevia.application.core.interfaces.Logger bpLogger;
        /// <summary>
        /// Viewer to the ActivationListener added in attached, kept so detached can remove that
        /// same instance.
        /// </summary>
        private HashMap viewerActivationListenerMap;
        /// <summary>
        /// Viewer to the ViewerPortListener added on its "#DataPort" port.
        /// </summary>
        private HashMap viewerPortListenerMap;
        /// <summary>
        /// Data view (a pin's wire) to the DataViewListener subscribed to it; the wire is the key
        /// on both add and removal.
        /// </summary>
        private HashMap dvListenerMap;
        /// <summary>
        /// Pin to the data sets that received a DADSListener for it; the list is created on the
        /// first watch, even if empty, and dropped when the pin disconnects or the viewer detaches.
        /// </summary>
        private HashMap pinDADSListMap;
        /// <summary>
        /// Data set to its DADSListener, so any of the three removal paths can unsubscribe it
        /// without knowing the cell or node.
        /// </summary>
        private HashMap dadsListenerMap;
        
        public CPIDispAreaUpdater() {
            this.viewerActivationListenerMap = new HashMap();
            this.viewerPortListenerMap = new HashMap();
            this.dvListenerMap = new HashMap();
            this.pinDADSListMap = new HashMap();
            this.dadsListenerMap = new HashMap();
            CPIDispAreaUpdater.Infoset.init();
            this.bpLogger = lornevia.application.core.utilities.Log.getLogger(this);
        }
        
        /// <summary>
        /// Adds the activation listener, then does an immediate watched pass over current pins,
        /// then adds the port listener so pins connected afterwards are handled by
        /// ViewerPortListener.connected.
        /// </summary>
        public virtual void attached(lornevia.core.Pin pin) {
            
            if (((object)pin.port().actor is lornevia.imaging.viewer.Viewer)) {
                lornevia.imaging.viewer.Viewer a = (lornevia.imaging.viewer.Viewer)((object)pin.port().actor);
                lornevia.imaging.viewer.events.ActivationListener b = new CPIDispAreaUpdater.ViewerActivationListener(this);
                this.viewerActivationListenerMap.put(a, b);
                a.addListener(b);
                // Covers the pins already on "#DataPort" at attach time, updating their corners
                // and subscribing to their views and data sets.
                this.updateAndWatchAllPins(a);
                CPIDispAreaUpdater.ViewerPortListener c = new CPIDispAreaUpdater.ViewerPortListener(this, a);
                a.port("#DataPort").addListener(c);
                this.viewerPortListenerMap.put(a, c);
            }
        }
        
        /// <summary>
        /// Reverses attached: viewer-level listeners are removed only if recorded, then each pin
        /// still on "#DataPort" has its data-set and data-view listeners removed.
        /// </summary>
        public virtual void detached(lornevia.core.Pin pin) {
            
            if (((object)pin.port().actor is lornevia.imaging.viewer.Viewer)) {
                lornevia.imaging.viewer.Viewer a = (lornevia.imaging.viewer.Viewer)((object)pin.port().actor);
                if (this.viewerActivationListenerMap.containsKey(a)) {
                    lornevia.imaging.viewer.events.ActivationListener b = (lornevia.imaging.viewer.events.ActivationListener)((object)this.viewerActivationListenerMap.get(a));
                    a.removeListener(b);
                    this.viewerActivationListenerMap.remove(a);
                }
                if (this.viewerPortListenerMap.containsKey(a)) {
                    CPIDispAreaUpdater.ViewerPortListener c = (CPIDispAreaUpdater.ViewerPortListener)((object)this.viewerPortListenerMap.get(a));
                    a.port("#DataPort").removeListener(c);
                    this.viewerPortListenerMap.remove(a);
                }
                // Only pins on the port at detach time are cleaned here; the per-pin steps match
                // ViewerPortListener.disconnected.
                Iterator e = a.port("#DataPort").pins().iterator();
                while (e.hasNext()) {
                    lornevia.core.Pin f = (lornevia.core.Pin) e.next();
                    // A pin with no watched items may have no list here.
                    List i = (List) this.pinDADSListMap.remove(f);
                    Iterator l = (i != null) ? i.iterator() : Collections.EMPTY_LIST.iterator();
                    while (l.hasNext()) {
                        lornevia.data.model.DataSet m = (lornevia.data.model.DataSet) l.next();
                        CPIDispAreaUpdater.DADSListener o = (CPIDispAreaUpdater.DADSListener) this.dadsListenerMap.remove(m);
                        m.removeListener(o);
                    }
                    // Looks up the listener by the pin's wire, the same key used when
                    // updateAndWatchAllPresentationStates stored it.
                    lornevia.data.DataView p = (lornevia.data.DataView) f.wire();
                    CPIDispAreaUpdater.DataViewListener s = (CPIDispAreaUpdater.DataViewListener) this.dvListenerMap.remove(p);
                    p.removeListener(s);
                }
            }
        }
        
        /// <summary>
        /// A reset event recomputes every pin through updateAllPins; otherwise only the activations
        /// carried by the event are updated, each in its own cell. Neither branch adds listeners.
        /// </summary>
        private void onActivationChanged(lornevia.imaging.viewer.events.ActivationEvent e) {
            
            if (e.isReset()) {
                this.updateAllPins(e.viewer());
            }
            else {
                Collection a = e.activations();
                Iterator b = a.iterator();
                while (b.hasNext()) {
                    lornevia.imaging.viewer.Viewer.Activation c = (lornevia.imaging.viewer.Viewer.Activation) b.next();
                    // The node is the presentation of the activation's point in the data view
                    // wired to the activation's pin.
                    this.updatePresentationState(c.cell(), c.pin(), ((lornevia.data.DataView) c.pin().wire()).presentation(c.point()));
                }
            }
        }
        
        /// <summary>
        /// Runs the watched update for each pin on the viewer's data port; used when the updater is
        /// attached.
        /// </summary>
        private void updateAndWatchAllPins(lornevia.imaging.viewer.Viewer viewer) {
            
            List a = viewer.port("#DataPort").pins();
            Iterator b = a.iterator();
            while (b.hasNext()) {
                this.updateAndWatchAllPresentationStates(viewer, (lornevia.core.Pin) b.next());
            }
        }
        
        /// <summary>
        /// Updates and subscribes to every presentation in the pin's data view: first the
        /// presentations this pin's activations point at, in their own cells, then what is left in
        /// the viewer's first cell, and finally the view itself.
        /// </summary>
        private void updateAndWatchAllPresentationStates(lornevia.imaging.viewer.Viewer viewer, lornevia.core.Pin pin) {
            
            List a = new ArrayList();
            List b = new ArrayList();
            lornevia.data.DataView c = (lornevia.data.DataView) pin.wire();
            // The element count is the product of the lengths over all dimensions; a rank 2 view
            // with lengths 3 and 4 gives 12 linear points, 0 through 11.
            int e = c.length(0);
            int f;
            for (f = 1; f < c.rank(); f++) {
                e *= c.length(f);
            }
            int i;
            lornevia.data.DataPoint l;
            // Fills two parallel lists, one entry per linear point, so the later pairing walk
            // takes one pin and one presentation at a time.
            for (i = 0; i < e; i++) {
                l = new lornevia.data.DataPoint(i);
                a.add(pin);
                b.add(c.presentation(l));
            }
            Iterator m = viewer.activations();
            while (m.hasNext()) {
                lornevia.imaging.viewer.Viewer.Activation o = (lornevia.imaging.viewer.Viewer.Activation) m.next();
                // Activations from other pins are skipped here; those pins get their own call from
                // updateAndWatchAllPins.
                if (o.pin() != pin) {
                    continue;
                }
                lornevia.data.model.DataNode p = ((lornevia.data.DataView) o.pin().wire()).presentation(o.point());
                this.updateAndWatchPresentationState(o.cell(), o.pin(), p);
                a.remove(o.point());
                // One matching presentation is taken out of the list so the fallback pass below
                // does not write it again with cell 0's corners.
                b.remove(p);
            }
            // Presentations without an activation on this pin use the viewer's first cell; the
            // walk stops when either list runs out.
            lornevia.imaging.viewer.Viewer.Cell s = viewer.cell(0);
            Iterator t = a.iterator();
            Iterator v = b.iterator();
            while (t.hasNext() && v.hasNext()) {
                this.updateAndWatchPresentationState(s, (lornevia.core.Pin) t.next(), (lornevia.data.model.DataNode) v.next());
            }
            // The view listener is added after the initial pass, so later node additions and
            // removals in the view are tracked.
            CPIDispAreaUpdater.DataViewListener w = new CPIDispAreaUpdater.DataViewListener(this, viewer, pin, c);
            c.addListener(w);
            this.dvListenerMap.put(c, w);
        }
        
        /// <summary>
        /// Writes the corners, makes sure the pin has a list in pinDADSListMap, then for each data
        /// set under tag 7340122 records it for the pin and subscribes a new DADSListener bound to
        /// this cell, pin and node. A null node only gets the empty list.
        /// </summary>
        private void updateAndWatchPresentationState(lornevia.imaging.viewer.Viewer.Cell cell, lornevia.core.Pin pin, lornevia.data.model.DataNode ps) {
            
            this.updatePresentationState(cell, pin, ps);
            List a = (List) this.pinDADSListMap.get(pin);
            if (a == null) {
                a = new ArrayList();
                this.pinDADSListMap.put(pin, a);
            }
            // The sequence attribute is fetched again on every iteration, both for the size check
            // and for each element.
            if ((ps != null) && ps.contains(7340122)) {
                for (int b = 0; b < ((lornevia.data.model.SequenceAttribute)ps.get(7340122)).size(); b++) {
                    lornevia.data.model.DataSet c = ((lornevia.data.model.SequenceAttribute)ps.get(7340122)).get(b);
                    CPIDispAreaUpdater.DADSListener e = new CPIDispAreaUpdater.DADSListener(this, cell, pin, ps);
                    a.add(c);
                    this.dadsListenerMap.put(c, e);
                    c.addListener(e);
                }
            }
        }
        
        /// <summary>
        /// Same walk over "#DataPort" pins as updateAndWatchAllPins but without subscribing; used
        /// for activation resets.
        /// </summary>
        private void updateAllPins(lornevia.imaging.viewer.Viewer viewer) {
            
            List a = viewer.port("#DataPort").pins();
            Iterator b = a.iterator();
            while (b.hasNext()) {
                this.updateAllPresentationStates(viewer, (lornevia.core.Pin) b.next());
            }
        }
        
        /// <summary>
        /// Mirrors updateAndWatchAllPresentationStates without adding listeners, and its activation
        /// loop has no pin filter, so each call applies all the viewer's activations; with three
        /// pins each activation is written three times.
        /// </summary>
        private void updateAllPresentationStates(lornevia.imaging.viewer.Viewer viewer, lornevia.core.Pin pin) {
            
            List a = new ArrayList();
            List b = new ArrayList();
            lornevia.data.DataView c = (lornevia.data.DataView) pin.wire();
            int e = c.length(0);
            int f;
            for (f = 1; f < c.rank(); f++) {
                e *= c.length(f);
            }
            int i;
            lornevia.data.DataPoint l;
            for (i = 0; i < e; i++) {
                l = new lornevia.data.DataPoint(i);
                a.add(pin);
                b.add(c.presentation(l));
            }
            Iterator m = viewer.activations();
            while (m.hasNext()) {
                lornevia.imaging.viewer.Viewer.Activation o = (lornevia.imaging.viewer.Viewer.Activation) m.next();
                lornevia.data.model.DataNode p = ((lornevia.data.DataView) o.pin().wire()).presentation(o.point());
                this.updatePresentationState(o.cell(), o.pin(), p);
                a.remove(o.point());
                b.remove(p);
            }
            lornevia.imaging.viewer.Viewer.Cell s = viewer.cell(0);
            Iterator t = a.iterator();
            Iterator v = b.iterator();
            while (t.hasNext() && v.hasNext()) {
                this.updatePresentationState(s, (lornevia.core.Pin) t.next(), (lornevia.data.model.DataNode) v.next());
            }
        }
        
        /// <summary>
        /// Maps the cell's first pixel (0,0) and last pixel (width-1,height-1) to image coordinates
        /// for the pin and writes both as integer pairs into every data set under tag 7340122. For
        /// a 512 by 512 cell the pixels mapped are (0,0) and (511,511).
        /// </summary>
        private void updatePresentationState(lornevia.imaging.viewer.Viewer.Cell cell, lornevia.core.Pin pin, lornevia.data.model.DataNode ps) {
            int[] iArray;
            int[] iArray2;
            iArray = new int[2];
            iArray2 = new int[2];
            Point2D point2D;
            Point2D point2D2;
            // The corners are computed before the node is checked; a null node or one without tag
            // 7340122 gets nothing written.
            point2D = cell.cellToImage(new java.awt.Point(0, 0), pin);
            point2D2 = cell.cellToImage(new java.awt.Point(cell.getSize().width - 1, cell.getSize().height - 1), pin);
            iArray[0] = com.ms.vjsharp.util.Utilities.doubleToInt(point2D.getX());
            iArray[1] = com.ms.vjsharp.util.Utilities.doubleToInt(point2D.getY());
            iArray2[0] = com.ms.vjsharp.util.Utilities.doubleToInt(point2D2.getX());
            iArray2[1] = com.ms.vjsharp.util.Utilities.doubleToInt(point2D2.getY());
            if ((ps != null) && ps.contains(7340122)) {
                for (int i = 0; i < ((lornevia.data.model.SequenceAttribute)ps.get(7340122)).size(); i++) {
                    lornevia.data.model.DataSet dataSet = ((lornevia.data.model.SequenceAttribute)ps.get(7340122)).get(i);
                    // Both attributes use tags from the loaded infoset rather than fixed numbers.
                    dataSet.set(CPIDispAreaUpdater.Tags.actualTopLeftHandCorner, iArray);
                    dataSet.set(CPIDispAreaUpdater.Tags.actualBottomRightHandCorner, iArray2);
                }
            }
        }
        
        /// <summary>
        /// Bound to one viewer's "#DataPort" port: connected starts watching a new data pin,
        /// disconnected removes the listeners recorded for that pin.
        /// </summary>
        public class ViewerPortListener : lornevia.core.Portal.Listener {
            public lornevia.imaging.viewer.Viewer viewer;
            
            private CPIDispAreaUpdater updater;
            
            public ViewerPortListener(CPIDispAreaUpdater parent, lornevia.imaging.viewer.Viewer inV) {
                this.updater = parent;
                this.viewer = inV;
            }
            
            public virtual void connected(lornevia.core.Pin p) {
                if ((p.port().role() == "#DataPort")) {
                    // Uses the watched variant, so a pin connected after attach gets the same
                    // subscriptions as pins present at attach time.
                    this.updater.updateAndWatchAllPresentationStates(this.viewer, p);
                }
            }
            
            public virtual void disconnected(lornevia.core.Pin p) {
                // The pin's list may be absent, in which case the empty iterator skips the loop.
                List a = (List) this.updater.pinDADSListMap.remove(p);
                Iterator b = (a != null) ? a.iterator() : Collections.EMPTY_LIST.iterator();
                while (b.hasNext()) {
                    lornevia.data.model.DataSet c = (lornevia.data.model.DataSet) b.next();
                    CPIDispAreaUpdater.DADSListener e = (CPIDispAreaUpdater.DADSListener) this.updater.dadsListenerMap.remove(c);
                    c.removeListener(e);
                }
                // The wire is the key under which the pin's data view listener was stored.
                lornevia.data.DataView f = (lornevia.data.DataView) p.wire();
                CPIDispAreaUpdater.DataViewListener i = (CPIDispAreaUpdater.DataViewListener) this.updater.dvListenerMap.remove(f);
                f.removeListener(i);
            }
        }
        
        /// <summary>
        /// Handles data view changes one by one: an added node's presentation is updated and
        /// watched in the viewer's first cell; a removed node's data sets are unsubscribed. Other
        /// transitions are ignored.
        /// </summary>
        public class DataViewListener : lornevia.data.DataSource.ChangeListener {
            private lornevia.imaging.viewer.Viewer viewer;
            
            private lornevia.core.Pin pin;
            
            private lornevia.data.DataView dataView;
            
            private CPIDispAreaUpdater updater;
            
            public DataViewListener(CPIDispAreaUpdater parent, lornevia.imaging.viewer.Viewer inV, lornevia.core.Pin inP, lornevia.data.DataView inDV) {
                this.updater = parent;
                this.viewer = inV;
                this.pin = inP;
                this.dataView = inDV;
            }
            
            public virtual void occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent e) {
                for (int i = 0; i < e.size(); i++) {
                    lornevia.data.DataSource.Change change;
                    change = e.get(i);
                    if (change.transition() == lornevia.data.model.StateTransition.Added) {
                        lornevia.imaging.viewer.Viewer.Cell a = this.viewer.cell(0);
                        // Nodes without a presentation return null and are skipped.
                        lornevia.data.model.DataNode descendant = this.dataView.presentation(change.node());
                        if (descendant != null) {
                            this.updater.updateAndWatchPresentationState(a, this.pin, descendant);
                        }
                    }
                    else if (change.transition() == lornevia.data.model.StateTransition.Removed) {
                        // The presentation is looked up from the removed node to find the data
                        // sets whose listeners must be dropped from dadsListenerMap.
                        lornevia.data.model.DataNode b = this.dataView.presentation(change.node());
                        if ((b != null) && b.contains(7340122)) {
                            for (int i2 = 0; i2 < ((lornevia.data.model.SequenceAttribute)b.get(7340122)).size(); i2++) {
                                lornevia.data.model.DataSet dataSet = ((lornevia.data.model.SequenceAttribute)b.get(7340122)).get(i2);
                                CPIDispAreaUpdater.DADSListener c = (CPIDispAreaUpdater.DADSListener) this.updater.dadsListenerMap.remove(dataSet);
                                dataSet.removeListener(c);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Bound to one cell, pin and presentation node; recomputes that node's corners when a
        /// watched data set reports a change to attribute tag 7340114 or 7340115.
        /// </summary>
        public class DADSListener : lornevia.data.model.StateChangeListener {
            public lornevia.imaging.viewer.Viewer.Cell cell;
            
            public lornevia.core.Pin pin;
            
            public lornevia.data.model.DataNode ps;
            
            private CPIDispAreaUpdater updater;
            
            public DADSListener(CPIDispAreaUpdater parent, lornevia.imaging.viewer.Viewer.Cell inC, lornevia.core.Pin inP, lornevia.data.model.DataNode inPS) {
                this.updater = parent;
                this.cell = inC;
                this.pin = inP;
                this.ps = inPS;
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                bool flag = false;
                // The loop stops at the first matching attribute change, so an event with several
                // matches still triggers only one update.
                for (int i = 0; !flag && (i < e.size()); i++) {
                    if (e.get(i) is lornevia.data.model.AttributeStateChange) {
                        lornevia.data.model.AttributeStateChange change;
                        change = (lornevia.data.model.AttributeStateChange) e.get(i);
                        if ((change.tag() == 7340114) || (change.tag() == 7340115)) {
                            flag = true;
                        }
                    }
                }
                if (flag) {
                    this.updater.updatePresentationState(this.cell, this.pin, this.ps);
                }
            }
        }
        
        /// <summary>
        /// Forwards viewer activation events to the owning updater's onActivationChanged.
        /// </summary>
        public class ViewerActivationListener : lornevia.imaging.viewer.events.ActivationListener {
            private CPIDispAreaUpdater updater;
            
            public ViewerActivationListener(CPIDispAreaUpdater parent) {
                this.updater = parent;
            }
            
            public virtual void occurred(lornevia.imaging.viewer.events.ActivationEvent @event) {
                this.updater.onActivationChanged(@event);
            }
        }
        
        /// <summary>
        /// Tag numbers resolved by attribute name from the loaded infoset; updatePresentationState
        /// writes the two corners under them.
        /// </summary>
        public sealed class Tags {
            public static readonly int actualTopLeftHandCorner = Infoset.instance.getAttributeDefinition("actualTopLeftHandCorner").getTag();
            
            public static readonly int actualBottomRightHandCorner = Infoset.instance.getAttributeDefinition("actualBottomRightHandCorner").getTag();
        }
        
        public sealed class Infoset {
            public const string prefix = "cpidispareaupdater";
            /// <summary>
            /// Loaded from CPIDispAreaUpdaterInfoset.xml, located through the CPIDispAreaUpdater
            /// class under the prefix above; Tags depends on it for its definitions.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(CPIDispAreaUpdater)), prefix, "CPIDispAreaUpdaterInfoset.xml");
            public static void init() {
            }
        }
    }
}
