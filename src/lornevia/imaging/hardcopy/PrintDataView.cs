/*
 * Keeps an ordered, one-dimensional collection of images, each paired with a presentation state,
 * and answers lookups by position, by image node and by SOP reference. The same Tuple objects are
 * held in three structures: the images list gives positions, and the two maps give direct lookup
 * by node and by SopReference. Two ports feed the view. Connecting a data bundle rescans the
 * bundle port's pins. Connecting a model hands the data set to a DataDomainSentry, whose state
 * changes reach reconcile through ModelSink. Presentation states are derived on demand and cached
 * on the Tuple.
 */
using System;
using System.Collections;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.imaging.hardcopy
{
    // --------------------------------------------------------------------------------
    // PrintDataView
    // --------------------------------------------------------------------------------
    public sealed partial class PrintDataView : DataView, Actor, Portal
    {
        private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(PrintDataView)));

        /// <summary>
        /// Pairs an image with its presentation state; the image is fixed at creation, while the
        /// state may be replaced or filled in lazily.
        /// </summary>
        private sealed class Tuple {
            public readonly DataNode image;
            public DataNode state;

            public Tuple(DataNode image) {
                this.image = image;
            }
        }

        /// <summary>
        /// Insertion order of images; a DataPoint's single coordinate is an index into this list.
        /// </summary>
        private java.util.List          images;		// List<DataNode>
        private java.util.Map           image2tuple;	// Map<DataNode, Tuple>
        /// <summary>
        /// Holds the same Tuple instances as image2tuple, so a state change through either map is
        /// seen by both.
        /// </summary>
        private java.util.Map           sop2tuple;		// Map<SopReference, Tuple>

        private PortalImpl				portal;

        private DataBundle				bundle;
        private Portal.Listener			bundlePortListener;

        private Portal.Listener			modelPortListener;
        private readonly DataSentry		modelSentry;
        private readonly StateChangeListener modelSink;
    	
        public PrintDataView() {

            this.images				= new java.util.ArrayList();
            this.image2tuple		= new java.util.HashMap();
            this.sop2tuple			= new java.util.HashMap();

            this.portal				= null;
            this.bundle				= null;
            this.bundlePortListener	= new BundlePortListener(this);

            this.modelPortListener  = new ModelPortListener(this);

            // The qualifier accepts every data set, so the sentry follows whatever model is
            // connected without filtering it.
            this.modelSentry		= new DataDomainSentry(new ModelQualifier(this));
            this.modelSink			= new ModelSink(this);
            this.modelSentry.addListener(this.modelSink);

            // The ports must exist before listeners can be attached to them, so the listener
            // registration follows this call.
            this.portal				= new PortalImpl(this, new Port.Definition[] { 
                                          new Port.Definition(Ports.MODEL, true)
                                        , new Port.Definition(Ports.DATA_BUNDLE, true)
                                        });
            portal.port(Ports.DATA_BUNDLE).addListener(bundlePortListener);
            portal.port(Ports.MODEL).addListener(modelPortListener);
        }

        /// <summary>
        /// Detaches all three listeners before dropping references; removal has to happen while
        /// portal is still non-null, because it is reached through portal.port.
        /// </summary>
        public void dispose()
        {
            portal.port(Ports.DATA_BUNDLE).removeListener(bundlePortListener);
            portal.port(Ports.MODEL).removeListener(modelPortListener);
            this.modelSentry.removeListener(this.modelSink);

            this.portal				= null;
            this.bundle				= null;
            this.bundlePortListener	= null;
            this.modelPortListener  = null;
        }
        
        // ---------------------------------------------------------------------------
        // DataView methods
        // ---------------------------------------------------------------------------
        public override Infospace infospace() {
            // Takes the infospace of whichever key the map's iterator yields first; with no images
            // there is none, so null is returned.
            return (image2tuple.size() == 0 ? null : ((DataNode) image2tuple.keySet().iterator().next()).infospace());
        }
        public override java.util.Collection content() {
            return java.util.Collections.unmodifiableList(images);
        }

        public override int rank() {
            return 1;
        }

        public override int length(int dimension) {
            // The view is a flat list, so only dimension 0 has a length, and it equals the number
            // of distinct images.
            if (dimension != 0) throw new java.util.NoSuchElementException();
            return image2tuple.size();
        }

        public override DataNode image(DataPoint point) {
            Tuple tuple = point2tuple(point);
            return (tuple == null ? null : tuple.image);
        }

        public override DataNode image(string sopref) {
            return sopInstance(new SopReference(sopref));
        }

        /// <summary>
        /// A null or invalid reference yields null rather than a failed map lookup.
        /// </summary>
        public override DataNode sopInstance(SopReference sopref) {
            if (sopref == null || !sopref.isValid()) {
                return null;
            }
            Tuple tuple = (Tuple) sop2tuple.get(sopref);
            return (tuple == null ? null : tuple.image);
        }


        public override DataNode presentation(DataPoint point) {
            return presention(point2tuple(point));
        }

        public override DataNode presentation(DataNode image) {
            return presention((Tuple) image2tuple.get(image));
        }


        public override bool contains(DataNode image) {
            return image2tuple.containsKey(image);
        }
        

        /// <summary>
        /// Derives a default state from the image alone the first time one is asked for, then
        /// caches it on the tuple so later calls return the same node.
        /// </summary>
        private DataNode presention(Tuple tuple) {
            if (tuple == null) {
                return null;
            }
            if (tuple.state == null) {
                tuple.state = SoftcopyPresentation.derive(tuple.image);
            }
            return tuple.state;
        }

        /// <summary>
        /// Adds or updates one image. An existing image is re-derived only when the given state is
        /// a different object, and the change is reported as Modified. A new image is appended to
        /// the list, indexed by node and SOP reference, and reported as Added. Example: on an empty
        /// view, innerPut(a, s1) gives images [a] and reports Added. Repeating innerPut(a, s1)
        /// changes nothing. Then innerPut(a, s2) re-derives and reports Modified.
        /// </summary>
        private void innerPut(DataNode image, DataNode state) {
            if (image == null) {
                throw new java.lang.IllegalArgumentException();
            }
            Tuple tuple = (Tuple) image2tuple.get(image);
            java.util.List states = new java.util.ArrayList();
            // Strips this attribute from the caller's state object itself before it is used to
            // derive the stored state.
            if (state.contains(536940673))
            {
                state.remove(536940673);
            }
            states.add(state);
            if (tuple != null) {
                if (state != null && state != tuple.state) {
                    tuple.state = SoftcopyPresentation.derive(image, states);
                    recordChange(StateTransition.Modified, image);
                }
            }
            else {
                tuple = new Tuple(image);
                tuple.state = SoftcopyPresentation.derive(image, states);
                images.add(image);
                image2tuple.put(image, tuple);
                sop2tuple.put(new SopReference(image), tuple);
                recordChange(StateTransition.Added, image);
            }
        }

        /// <summary>
        /// Accepts only rank-1 points whose index is inside the list; with three images, a point of
        /// (3) or (-1) gives null.
        /// </summary>
        private Tuple point2tuple(DataPoint point) {
            if ((point == null) || (point.rank()  != 1)) {
                return null;
            }
            if (image2tuple.size() == 0) {
                return null;
            }
            int position  = point.get(0);
            if (position < 0 || position >= images.size()) {
                return null;
            }
            return (Tuple) image2tuple.get(images.get(position));
        }

        // ---------------------------------------------------------------------------
        // Actor methods
        // ---------------------------------------------------------------------------
        public DataSet getModel()
        {
            return this.modelSentry.getDataSet();
        }

        /// <summary>
        /// Only moves the model port's connection. Updating the sentry's data set is done by
        /// ModelPortListener, not here. Setting the current model again returns early, so no
        /// disconnect/connect pair happens.
        /// </summary>
        public void setModel(DataSet model)
        {
            if (model == this.modelSentry.getDataSet())
            {
                return;
            }

            if (this.modelSentry.getDataSet() != null)
            {
                this.port(Ports.MODEL).disconnect(this.modelSentry.getDataSet());
            }

            if (model != null)
            {
                this.port(Ports.MODEL).connect(model);
            }

        }

        // ---------------------------------------------------------------------------
        // Portal methods
        // ---------------------------------------------------------------------------
        public java.util.Iterator ports() {
            return portal.ports();
        }
        public Port port(string name) {
            return portal.port(name);
        }
        public void addPort(Port.Definition defn) {
            portal.addPort(defn);
        }
        public bool containsPort(string role) {
            return portal.containsPort(role);
        }
        public void clear() {
            portal.clear();
        }
        /// <summary>
        /// The view accepts no external portal listeners; registering or removing one always
        /// throws.
        /// </summary>
        public void addListener(Portal.Listener listener) {
            throw new java.lang.UnsupportedOperationException();
        }

        public void removeListener(Portal.Listener listener) {
            throw new java.lang.UnsupportedOperationException();
        }
    
        // --------------------------------------------------------------------------------
        // Ports
        // --------------------------------------------------------------------------------
        public sealed class Ports {
            public const string  DATA_BUNDLE = "#DataBundlePort";
            public const string  MODEL = "#ModelPort";
        }

        // --------------------------------------------------------------------------------
        // Model description
        // --------------------------------------------------------------------------------
        public sealed class Model {
            public class Property
            {
                public const string	STATE_IMAGE_PAIR = "state-image-pair";
            }

        }

        // --------------------------------------------------------------------------------
        // Listeners
        // --------------------------------------------------------------------------------
        private sealed class BundlePortListener : Portal.Listener
        {
            private readonly PrintDataView owner;

            public BundlePortListener(PrintDataView owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Rebuilds the bundle reference from scratch by taking the first pin whose wire is a
            /// DataBundle, leaving it null if none is. Reconcile runs either way.
            /// </summary>
            public void connected(Pin pin)
            {
                owner.bundle	= null;
                Port dataBundle = pin.port();
                java.util.Iterator i = dataBundle.pins().iterator();
                while(i.hasNext()) {
                    Pin p = (Pin) i.next();
                    if (p.wire() is DataBundle) {
                        owner.bundle = (DataBundle) p.wire();
                        break;
                    }
                }
                owner.reconcile();

            }
            /// <summary>
            /// Uses the same rescan as connect, so after a disconnect the bundle becomes whichever
            /// DataBundle pin remains, or null.
            /// </summary>
            public void disconnected(Pin pin)
            {
                connected(pin);
            }
        }

        private sealed class ModelPortListener : Portal.Listener
        {
            private readonly PrintDataView owner;

            public ModelPortListener(PrintDataView owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// A null wire is ignored. Otherwise the sink is invoked directly with a null event so
            /// that reconcile runs at once for the new model.
            /// </summary>
            public void connected(Pin pin)
            {
                DataSet model = (DataSet) pin.wire();
                if (model == null)
                {
                    return;
                }
                owner.modelSentry.setDataSet(model);
                owner.modelSink.occurred(owner.modelSentry, null);
            }
            public void disconnected(Pin pin)
            {
                // Clearing the sentry and notifying the sink makes reconcile run with no model.
                owner.modelSentry.setDataSet(null);
                owner.modelSink.occurred(owner.modelSentry, null);
            }
        }

        private sealed class ModelQualifier : DataDomainSentry.Qualifier
        {
            private readonly PrintDataView owner;

            public ModelQualifier(PrintDataView owner)
            {
                this.owner = owner;
            }

            public bool belongs(DataSet candidate, DataSet parent) { return true; }
        }

        private sealed class ModelSink : StateChangeListener
        {
            private readonly PrintDataView owner;

            public ModelSink(PrintDataView owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Every sentry state change, whatever the event, leads to a full reconcile.
            /// </summary>
            public void occurred(object sender, StateChangeEvent e) {
                owner.reconcile();
            }
        }
    }
}
