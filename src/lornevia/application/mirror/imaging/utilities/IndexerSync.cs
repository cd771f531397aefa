/*
 * Keeps the scroll position of several viewers' indexers in step with one reference indexer. A
 * model DataSet wired to the MODEL port lists viewer entries, each naming a viewer pin, an indexer
 * pin and a reference flag, while viewers arrive on the VIEWER port. When a viewer or one of its
 * data pins connects, the listeners look up that viewer's entry and record the matching indexer
 * DataSet against the viewer in indexerViewerMap. The reference indexer also gets
 * indexerChangeListener. When its attribute tag 1074221330 changes, scrollToOffset copies that
 * value into every other tracked indexer.
 */
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.util;
using java.util;
using java.lang;
using com.ms.vjsharp.lang;

namespace lornevia.application.mirror.imaging.utilities
{
    public class IndexerSync : Portal, Actor
    {
        public const string MODEL = "#ModelPort";
        public const string VIEWER = "#ViewerPort";

        private PortalImpl portal;
        private lornevia.application.core.interfaces.Logger logger;
        private HashMap indexerViewerMap;
        private DataSet referenceIndexer;
        private readonly DataSentry model;
        private Portal.Listener modelPortSink;
        private Portal.Listener viewerPortSink;
        private readonly StateChangeListener indexerChangeListener;

        public IndexerSync()
        {
            // The model port is declared with 1 and takes DataSet wires, matching getModel reading
            // only pin 0; the viewer port is declared with int.MaxValue and takes Viewer wires.
            Port.Definition[] portDefinitions = new Port.Definition[2];
            portDefinitions[0] = new Port.Definition(MODEL, true, 1, new Class[] { Class.FromType(typeof(DataSet)) });
            portDefinitions[1] = new Port.Definition(VIEWER, false, int.MaxValue, new Class[] { Class.FromType(typeof(Viewer)) });
            this.portal = new PortalImpl(this, portDefinitions);
            this.model = new DataDomainSentry(new TheModelQualifier(this));
            this.modelPortSink = new TheModelPortSink(this);
            this.viewerPortSink = new TheViewerPortSink(this);
            this.indexerChangeListener = new TheIndexerListener(this);
            this.logger = Log.getLogger(this);
            // Both sinks are attached here, so every later connect or disconnect on these ports
            // goes through addViewer, removeViewer or the model sentry.
            this.portal.port(VIEWER).addListener(this.viewerPortSink);
            this.portal.port(MODEL).addListener(this.modelPortSink);
            this.indexerViewerMap = new HashMap();
        }

        public virtual Iterator ports() { return portal.ports(); }

        public virtual Port port(string name) { return portal.port(name); }

        public virtual void addPort(Port.Definition defn) { portal.addPort(defn); }

        public virtual bool containsPort(string role) { return portal.containsPort(role); }

        public virtual void clear() { portal.clear(); }

        public virtual void addListener(Portal.Listener listener) { portal.addListener(listener); }

        public virtual void removeListener(Portal.Listener listener) { portal.removeListener(listener); }

        public virtual DataSet getModel()
        {
            Port modelPort = port(MODEL);
            // Returns null when nothing is wired, so callers such as getViewerDataSet check the
            // result before calling select on it.
            return modelPort.count() <= 0 ? null : (DataSet)modelPort.pin(0).wire();
        }

        /// <summary>
        /// Passing the model that is already wired returns without a disconnect and reconnect.
        /// Passing null only disconnects the current model.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            DataSet current = getModel();
            if (current == model)
                return;
            // The old model is disconnected before the new one is connected, so the port never
            // holds two models.
            if (current != null)
                port(MODEL).disconnect(current);
            if (model != null)
                port(MODEL).connect(model);
        }

        /// <summary>
        /// One instance is attached to each viewer's "#DataPort" by addViewer. It catches indexer
        /// pins that connect or disconnect after the viewer itself was wired.
        /// </summary>
        public class DataPortListener : Portal.Listener
        {
            private Viewer viewer;
            private IndexerSync owner;

            public DataPortListener(IndexerSync owner, Viewer viewer)
            {
                this.owner = owner;
                this.viewer = viewer;
            }

            public virtual void connected(Pin pin)
            {
                string viewerPinName = owner.getViewerPin(viewer);
                DataSet viewerDataset = owner.getViewerDataSet(viewerPinName);
                if (viewerDataset != null)
                {
                    // The entry's isReference is stored as an int; only the value 1 marks the
                    // reference viewer.
                    bool isReference = viewerDataset.getIntAt(Model.Viewer.isReference, 0, 0) == 1;
                    string indexerPinName = viewerDataset.getStringAt(Model.Viewer.indexerPin, 0, "");
                    // Only the pin named in the viewer's entry is tracked. For example, with
                    // indexerPin "idx1", a pin named "idx2" connecting is ignored.
                    if (StringImpl.equals(indexerPinName, pin.name()))
                        owner.addIndexer(viewer, indexerPinName, isReference);
                }
            }

            public virtual void disconnected(Pin pin)
            {
                // Removal needs only the pin name, because removeIndexer matches the indexer's tag
                // 1074221328 string against it and checks the viewer by identity.
                owner.removeIndexer(viewer, pin.name());
            }
        }

        public class TheModelQualifier : DataDomainSentry.Qualifier
        {
            private IndexerSync owner;

            /// <summary>
            /// Returns true for every candidate, so the sentry accepts every DataSet under the
            /// model.
            /// </summary>
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }

            public TheModelQualifier(IndexerSync owner)
            {
                this.owner = owner;
            }
        }

        public class TheModelPortSink : Portal.Listener
        {
            private IndexerSync owner;

            public virtual void connected(Pin pin)
            {
                // A pin without a wire leaves the sentry unchanged.
                DataSet model = (DataSet)pin.wire();
                if (model == null)
                    return;
                // complete receives a fresh copy from Model.template, so the cached template
                // itself is never handed to the model.
                model.complete(IndexerSync.Model.template());
                owner.model.setDataSet(model);
            }

            public virtual void disconnected(Pin pin)
            {
                owner.model.setDataSet(null);
            }

            public TheModelPortSink(IndexerSync owner)
            {
                this.owner = owner;
            }
        }

        public class TheViewerPortSink : Portal.Listener
        {
            private IndexerSync owner;

            /// <summary>
            /// The pin name is the key later matched against each entry's viewerPin.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                Viewer viewer = (Viewer)pin.wire();
                owner.addViewer(viewer, pin.name());
            }

            public virtual void disconnected(Pin pin)
            {
                Viewer viewer = (Viewer)pin.wire();
                owner.removeViewer(viewer, pin.name());
            }

            public TheViewerPortSink(IndexerSync owner)
            {
                this.owner = owner;
            }
        }

        public class TheIndexerListener : StateChangeListener
        {
            private IndexerSync owner;

            /// <summary>
            /// Only the first AttributeStateChange carrying tag 1074221330 is acted on; the break
            /// means one event causes at most one scroll. The source is cast to DataSet because
            /// addIndexer attaches this listener only to indexer DataSets.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        int attrTag = ((AttributeStateChange)e.get(i)).tag();
                        if (attrTag == 1074221330)
                        {
                            // Reads the new value at index 0, falling back to 0 when it is absent.
                            int pos = ((DataSet)source).getIntAt(1074221330, 0, 0);
                            owner.scrollToOffset(pos);
                            break;
                        }
                    }
                }
            }

            public TheIndexerListener(IndexerSync owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// The entry is found only when a model is already wired; otherwise only the data port
        /// listener is installed.
        /// </summary>
        private void addViewer(Viewer viewer, string pinName)
        {
            DataSet viewerConfig = this.getViewerDataSet(pinName);
            if (viewerConfig != null)
            {
                string indexerPinName = viewerConfig.getStringAt(Model.Viewer.indexerPin, 0, "");
                bool isReference = viewerConfig.getIntAt(Model.Viewer.isReference, 0, 0) == 1;
                // If the indexer pin already exists on the viewer it is tracked now; a pin that
                // appears later is picked up by DataPortListener.connected.
                if (viewer.port("#DataPort").contains(indexerPinName))
                    this.addIndexer(viewer, indexerPinName, isReference);
            }
            viewer.port("#DataPort").addListener(new DataPortListener(this, viewer));
        }

        private void removeViewer(Viewer viewer, string pinName)
        {
            viewer.port("#DataPort").removeListener(new DataPortListener(this, viewer));
            DataSet viewerConfig = this.getViewerDataSet(pinName);
            // Returns when the model has no entry for this viewer pin.
            if (viewerConfig == null)
                return;
            string indexerPinName = viewerConfig.getStringAt(Model.Viewer.indexerPin, 0, "");
            this.removeIndexer(viewer, indexerPinName);
        }

        /// <summary>
        /// The map is keyed by the indexer DataSet, so adding the same indexer again points it at
        /// the latest viewer. A reference indexer becomes referenceIndexer and starts receiving
        /// change events.
        /// </summary>
        private void addIndexer(Viewer viewer, string indexerPin, bool isReference)
        {
            DataSet indexer = this.getIndexerDataSet(viewer, indexerPin);
            if (indexer != null)
            {
                indexerViewerMap.put(indexer, viewer);
                if (isReference)
                {
                    referenceIndexer = indexer;
                    indexer.addListener(indexerChangeListener);
                }
            }
        }

        private void removeIndexer(Viewer viewer, string indexerPin)
        {
            // Deletion goes through the iterator's remove so the map can shrink while it is being
            // walked.
            Iterator indexers = indexerViewerMap.keySet().iterator();
            while (indexers.hasNext())
            {
                DataSet indexer = (DataSet)indexers.next();
                if (StringImpl.equals(indexer.getStringAt(1074221328, 0, ""), indexerPin))
                {
                    Viewer entryViewer = (Viewer)indexerViewerMap.get(indexer);
                    // The identity check leaves a same-named indexer that belongs to a different
                    // viewer in place.
                    if (entryViewer == viewer)
                    {
                        indexers.remove();
                        // Clearing the reference also detaches the listener, so scroll events from
                        // that indexer stop.
                        if (indexer == referenceIndexer)
                        {
                            referenceIndexer = null;
                            indexer.removeListener(indexerChangeListener);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first Viewer entry whose viewerPin equals pinName, or null when there is no
        /// model or no match. For example, pin "v2" gives the query
        /// .//indexersync:Viewer[indexersync:viewerPin='v2'].
        /// </summary>
        private DataSet getViewerDataSet(string pinName)
        {
            DataSet ret = null;
            DataSet model = this.getModel();
            if (model == null)
                return ret;
            DataEntity[] result = model.select(".//indexersync:Viewer[indexersync:viewerPin='" + pinName + "']");
            if (result != null && result.Length > 0)
                ret = (DataSet)result[0];
            return ret;
        }

        /// <summary>
        /// Walks the viewer's own model: the DataSet at tag 1074221312, then its list under tag
        /// 1074221574. It returns the first item whose tag 1074221328 string equals indexerPin, or
        /// null when the viewer has no model or nothing matches.
        /// </summary>
        private DataSet getIndexerDataSet(Viewer viewer, string indexerPin)
        {
            if (viewer.getModel() != null)
            {
                DataSet viewerConfig = (DataSet)viewer.getModel().getAt(1074221312, 0);
                for (int j = 0; j < viewerConfig.sizeOf(1074221574, 0); j++)
                {
                    DataSet indexerConfig = viewerConfig.getDataSetAt(1074221574, j);
                    if (StringImpl.equals(indexerConfig.getStringAt(1074221328, 0, ""), indexerPin))
                        return indexerConfig;
                }
            }
            return null;
        }

        private void scrollToOffset(int offset)
        {
            Iterator indexers = indexerViewerMap.keySet().iterator();
            while (indexers.hasNext())
            {
                DataSet indexer = (DataSet)indexers.next();
                // The reference indexer is skipped so the offset is not written back to the
                // indexer it came from.
                if (indexer != this.referenceIndexer)
                {
                    // The write path is tag 1074221346, then tag 1074221332, then tag 1074221333.
                    // An indexer missing either nested DataSet is left untouched.
                    DataSet ipv = indexer.getDataSetAt(1074221346, 0, null);
                    if (ipv != null)
                    {
                        DataSet scrollable = ipv.getDataSetAt(1074221332, 0, null);
                        if (scrollable != null)
                        {
                            // The value is stored as a one-element array; for example, offset 240
                            // is written as {240}.
                            int[] positions = new int[1];
                            positions[0] = offset;
                            scrollable.set(1074221333, positions);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverse lookup from viewer to pin by wire identity. It returns null when the viewer is
        /// not wired to this port.
        /// </summary>
        private string getViewerPin(Viewer viewer)
        {
            for (int i = 0; i < this.port(VIEWER).count(); i++)
            {
                Pin pin = this.port(VIEWER).pin(i);
                if (pin.wire() == viewer)
                    return pin.name();
            }
            return null;
        }

        /// <summary>
        /// Requires a wired model with a reference entry, since both are dereferenced without
        /// checks. For each other wired viewer, it replaces the indexer item named by that viewer's
        /// entry with the reference indexer DataSet itself, so those viewers share the reference
        /// viewer's indexer object.
        /// </summary>
        private void updateIndexers()
        {
            DataSet model = this.getModel();
            DataSet referenceViewerConfig = this.getReferenceViewerDataSet();
            string referenceViewerPin = referenceViewerConfig.getStringAt(Model.Viewer.viewerPin, 0, "");
            if (this.port(VIEWER).contains(referenceViewerPin))
            {
                Viewer referenceViewer = (Viewer)this.port(VIEWER).pin(referenceViewerPin).wire();
                string referenceIndexerPin = referenceViewerConfig.getStringAt(Model.Viewer.indexerPin, 0, "");
                DataSet viewerConfig = (DataSet)referenceViewer.getModel().getAt(1074221312, 0);
                DataSet referenceIndexer = null;
                for (int j = 0; j < viewerConfig.sizeOf(1074221574, 0); j++)
                {
                    DataSet indexer = viewerConfig.getDataSetAt(1074221574, j);
                    if (StringImpl.equals(indexer.getStringAt(1074221328, 0, ""), referenceIndexerPin))
                    {
                        referenceIndexer = indexer;
                        break;
                    }
                }
                // If the reference viewer has no indexer item matching its configured pin, no
                // other viewer is changed.
                if (referenceIndexer == null)
                    return;
                for (int i = 0; i < model.sizeOf(Model.viewer); i++)
                {
                    DataSet viewerConfig1 = model.getDataSetAt(Model.viewer, i);
                    if (viewerConfig1 == referenceViewerConfig)
                        continue;
                    string viewerPin = viewerConfig1.getStringAt(Model.Viewer.viewerPin, 0, "");
                    if (this.port(VIEWER).contains(viewerPin))
                    {
                        Viewer viewer = (Viewer)this.port(VIEWER).pin(viewerPin).wire();
                        string indexerPin = viewerConfig1.getStringAt(Model.Viewer.indexerPin, 0, "");
                        // viewerConfig is reused here for each non-reference viewer's own
                        // configuration.
                        viewerConfig = (DataSet)viewer.getModel().getAt(1074221312, 0);
                        for (int j = 0; j < viewerConfig.sizeOf(1074221574, 0); j++)
                        {
                            DataSet indexer = viewerConfig.getDataSetAt(1074221574, j);
                            if (StringImpl.equals(indexer.getStringAt(1074221328, 0, ""), indexerPin))
                            {
                                viewerConfig.setAt(1074221574, j, referenceIndexer);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose isReference is 1, or null if no entry has it. A model must
        /// be wired.
        /// </summary>
        private DataSet getReferenceViewerDataSet()
        {
            DataSet model = this.getModel();
            for (int i = 0; i < model.sizeOf(Model.viewer); i++)
            {
                DataSet viewerConfig = model.getDataSetAt(Model.viewer, i);
                if (viewerConfig.getIntAt(Model.Viewer.isReference, 0, 0) == 1)
                    return viewerConfig;
            }
            return null;
        }

        public sealed class Infoset
        {
            /// <summary>
            /// Resolved once from the "indexersync" prefix when the class is first used. The tag
            /// lookups in Model and Model.Viewer depend on it.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());

            public static string prefix()
            {
                return "indexersync";
            }

            public static Class klass()
            {
                return Class.FromType(typeof(IndexerSync.Infoset));
            }

            public static int tag(string name)
            {
                return instance.getAttributeDefinition(name).getTag();
            }

            public Infoset()
            {
            }
        }

        public sealed class Model
        {
            /// <summary>
            /// The template is loaded lazily under a lock on the holder array, so concurrent first
            /// calls load it only once. Each caller gets its own copy and may change it without
            /// affecting the cache.
            /// </summary>
            public static DataSet template()
            {
                lock (_template)
                {
                    if (_template[0] == null)
                        _template[0] = Preference.getTemplate(Infoset.klass(), "IndexerSync.template", "IndexerSync.graft", "IndexerSyncModel.xml");
                }
                return (DataSet)_template[0].copy();
            }

            public static readonly string Name = "indexersync:Model";
            public static readonly int viewer = Infoset.tag("viewer");
            private static readonly DataSet[] _template = new DataSet[1];

            public Model()
            {
            }

            /// <summary>
            /// Attribute tags for the fields of each viewer entry that getViewerDataSet and the
            /// listeners read.
            /// </summary>
            public sealed class Viewer
            {
                public static readonly string Name = "indexersync:Viewer";
                public static readonly int viewerPin = Infoset.tag("viewerPin");
                public static readonly int indexerPin = Infoset.tag("indexerPin");
                public static readonly int isReference = Infoset.tag("isReference");

                public Viewer()
                {
                }
            }
        }
    }
}
