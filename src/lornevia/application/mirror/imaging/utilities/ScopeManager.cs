using java.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.activator;
using lornevia.imaging.viewer;
using lornevia.application.core.utilities;
using lornevia.util;
using lornevia.application.core.interfaces;


namespace lornevia.application.mirror.imaging.utilities
{
  
    /// <summary>
    /// Manages the linkage of viewers associated with application telescoping.
    /// </summary>
    public partial class ScopeManager : Portal, Actor
    {
        public ScopeManager()
        {
            portal = new PortalImpl(this, new Port.Definition[] { new Port.Definition(MODEL, true, 1, new Class[] { Class.FromType(typeof(DataSet)) }),
                new Port.Definition(VIEWER, false, int.MaxValue, new Class[] { Class.FromType(typeof(Viewer)) }),
                new Port.Definition(INPUT, false, 1, new Class[] { Class.FromType(typeof(DataSource)) }) });

            // initialize members
            viewerPinMap = new HashMap();
            viewerCurrencyMap = new HashMap();
            viewerIndexerMap = new HashMap();
            watchedAspectsMap = new HashMap();
            scope = Scope.none;
            allowAll = false;
            initialized = false;

            presentationStateSentry = new DataDomainSentry(new PresentationStateQualifier(this));
            model = new DataDomainSentry(new ModelQualifier(this));

            modelPortSink = new ModelPortListener(this);
            viewerPortSink = new ViewerPortListener(this);
            viewerDataPortSink = new ViewerDataPortListener(this);
            inputPortSink = new InputPortListener(this);
            modelSink = new ModelStateListener(this);
            presentationStateSink = new PresentationStateListener(this);
            viewerChangeListener = new ViewerStateListener(this);
            indexerChangeListener = new IndexerStateListener(this);
            dataViewChanged = new DataViewChangeListener(this);
            dataSourceChanged = new DataSourceChangeListener(this);

            logger = Log.getLogger(this);

            portal.port(VIEWER).addListener(viewerPortSink);
            portal.port(MODEL).addListener(modelPortSink);
            portal.port(INPUT).addListener(inputPortSink);
            model.addListener(modelSink);
            presentationStateSentry.addListener(presentationStateSink);
        }
        //
        // Portal implementation.
        //

        public const string MODEL = "#ModelPort";
        public const string VIEWER = "#ViewerPort";
        public const string INPUT = "#InputPort";
        public const string SCOPE_PREFERENCE = "Scope";
        public const string SCOPE_DEFAULT = "series";

        private const int CURRENCY_MODEL_TAG = 1074221314;
        private const int VIEWER_CURRENCY_TAG = 1074221312;
        private const int INDEXER_TAG = 1074221574;
        private const int INDEXER_DATA_VIEW_TAG = 1074221328;
        private const int INDEX_POINT_TAG = 1074221330;
        private const int CURRENCY_INDEX_POINT_TAG = 1074221068;
        private const int INDEXER_ASPECT = 1074221059;
        private const int SPATIAL_TRANSFORMATION_TAG = 536940650;
        private const int IMAGE_HORIZONTAL_FLIP_TAG = 7340097;
        private const int IMAGE_ROTATION_TAG = 7340098;

        private PortalImpl portal;
        private lornevia.application.core.interfaces.Logger logger;
        private HashMap viewerPinMap;
        private HashMap viewerCurrencyMap;
        private HashMap viewerIndexerMap;
        private HashMap watchedAspectsMap;
        private string scope;
        private Viewer currentViewer;
        private bool allowAll;

        // set if our input port is connected
        private DataSource inputDataSource;

        // set after we have had our first aspect link
        private bool initialized;

        private DataDomainSentry presentationStateSentry;

        public virtual Iterator ports()
        {
            return portal.ports();
        }

        public virtual Port port(string name)
        {
            return portal.port(name);
        }

        public virtual void addPort(Port.Definition defn)
        {
            portal.addPort(defn);
        }

        public virtual bool containsPort(string role)
        {
            return portal.containsPort(role);
        }

        public virtual void clear()
        {
            portal.clear();
        }

        public virtual void addListener(Portal.Listener listener)
        {
            portal.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            portal.removeListener(listener);
        }

        /// <summary>
        /// Get the connected model.
        /// </summary>
        /// <returns> The connected model, or null if not connected.</returns>
        public virtual DataSet getModel()
        {
            Port p = port(MODEL);
            return p.count() > 0 ? (DataSet)p.pin(0).wire() : null;
        }

        /// <summary>
        /// Set the model.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            DataSet m = getModel();
            if (m == model)
                return;
            if (m != null)
                port(MODEL).disconnect(m);
            if (model != null)
                port(MODEL).connect(model);
        }

        /// <summary>
        /// Set the current scope.
        /// </summary>
        /// <param name="newScope">The new scope setting.</param>
        private void setScope(string newScope)
        {
            if (!isAllowedScope(newScope))
            {
                // In case all is no longer allowed, fall back to the default scope when that is allowed
                if ((newScope.Equals(Scope.all) && isAllowedScope(SCOPE_DEFAULT)))
                {
                    newScope = SCOPE_DEFAULT;
                }
                else
                {
                    return;
                }
            }

            // Runs after the allowance check, so a redirected all that already equals the current
            // scope changes nothing.
            if (scope.Equals(newScope))
                return;

            // handle the special cases
            if (scope.Equals(Scope.none) || newScope.Equals(Scope.all))
            {
                // for all viewers, watch all aspects
                Iterator iter = viewerPinMap.keySet().iterator();
                while (iter.hasNext())
                {
                    Viewer viewer = (Viewer)iter.next();
                    watchAllAspects(viewer);
                }
            }
            else if (newScope.Equals(SCOPE_DEFAULT))
            {
                // Get attributes
                DataSet model = getModel();
                // Assumes a model is connected and carries an aspect tag list. With no model,
                // getModel returns null and this line throws.
                int[] aspect_tags = (int[])model.get(Model.aspectTags).toArray();

                // for all viewers, watch default aspects
                Iterator iter = viewerPinMap.keySet().iterator();
                while (iter.hasNext())
                {
                    Viewer viewer = (Viewer)iter.next();
                    DataSet viewerModel = getViewerDataSet(viewer);
                    string presentationScopePin = viewerModel.getStringAt(Model.Viewer.presentationScopePin, 0);
                    PresentationScope activator = (PresentationScope)viewer.port("#ActivatorPort").pin(presentationScopePin).wire();
                    DataSet presentationModel = activator.getModel();

                    for (int aspect_i = 0; aspect_i < aspect_tags.Length; aspect_i++)
                    {
                        // Each shared aspect attribute is replaced by its own copy. Afterwards the
                        // viewer no longer shares that instance with other viewers, so edits stay
                        // within one viewer.
                        if (presentationModel.contains(aspect_tags[aspect_i]))
                        {
                            DataAttribute attr = presentationModel.get(aspect_tags[aspect_i]);
                            presentationModel.set((DataAttribute)attr.copy());
                        }
                    }
                }
            }
            else if (newScope.Equals(Scope.none))
            {
                // for all viewers, unlink all aspects
                Iterator iter = viewerPinMap.keySet().iterator();
                while (iter.hasNext())
                {
                    Viewer viewer = (Viewer)iter.next();
                    unlinkAllAspects(viewer);
                }
            }

            // record the new scope
            scope = newScope;
        }

        /// <summary>
        /// Get the currency model from the <c>DataView</c> node in the viewer's model.
        /// </summary>
        /// <param name="viewer">The target viewer.</param>
        private DataSet getCurrencyModel(Viewer viewer)
        {
            DataSet modelSet = null;
            if (viewer != null && viewer.getModel() != null)
                modelSet = viewer.getModel().getDataSetAt(CURRENCY_MODEL_TAG, 0, null);
            return modelSet;
        }

        /// <summary>
        /// Get the model viewer model for the viewer according to viewer instance pin
        /// </summary>
        /// <param name="viewer">The viewer framework.</param>
        private DataSet getViewerDataSet(Viewer viewer)
        {
            string viewerImagingApp = (string)viewerPinMap.get(viewer);
            DataSet viewerInInfoset = null;

            DataSet model = getModel();
            if (model != null && model.contains(Model.viewer))
            {
                SequenceAttribute viewers = (SequenceAttribute)model.get(Model.viewer);
                Iterator i = viewers.iterator();

                while (i.hasNext())
                {
                    DataSet modelViewer = (DataSet)i.next();
                    if (modelViewer.getStringAt(Model.Viewer.viewerPin, 0, "")
                        .Equals(viewerImagingApp))
                    {
                        viewerInInfoset = modelViewer;
                        break;
                    }
                }
            }

            return viewerInInfoset;
        }

        /// <summary>
        /// Link an aspect to the viewer's presentation scope.
        /// </summary>
        /// <param name="viewer">The target viewer.</param>
        /// <param name="aspectTag">The linked aspect tag.</param>
        /// <param name="attribute">The aspect attribute.</param>
        private void linkAspects(Viewer viewer, int aspectTag, DataAttribute attribute)
        {
            // check if this aspect should have been linked for the viewer
            bool found = false;
            // The watched list is consumed. Each aspect tag is removed once it is linked, so a
            // second link of the same tag for this viewer returns early.
            ArrayList aspects = (ArrayList)watchedAspectsMap.get(viewer);
            for (int i = 0; i < aspects.size(); i++)
            {
                Integer aspect = (Integer)aspects.get(i);
                if (aspect.intValue() == aspectTag)
                {
                    found = true;
                    aspects.remove(aspect);
                    break;
                }
            }
            // Aspects not in this viewer's watched list are ignored. A viewer with no entry in the
            // map gets a null list, and size() on it throws.
            if (!found)
                return;

            // find the data view
            DataSet viewerModel = getViewerDataSet(viewer);
            string dataViewPin = viewerModel.getStringAt(Model.Viewer.dataViewPin, 0);
            // The data view listener is attached only once, so relinking the same view adds no
            // duplicate listeners.
            if (viewer.port("#DataPort").pin(dataViewPin) != null)
            {
                DataView view = (DataView)viewer.port("#DataPort").pin(dataViewPin).wire();
                if (!view.hasListener(dataViewChanged))
                    view.addListener(dataViewChanged);
            }

            // get the presentation scope from the viewer
            string presentationScopePin = viewerModel.getStringAt(Model.Viewer.presentationScopePin, 0);
            PresentationScope viewerScopes = (PresentationScope)viewer.port("#ActivatorPort").pin(presentationScopePin).wire();
            DataSet presentationScope = viewerScopes.getModel();

            // set the linked parameter into the current aspects
            presentationScope.set(attribute);

            // if we are not watching any aspects, then remove any state listeners
            if (aspects.size() == 0)
            {
                watchedAspectsMap.remove(viewer);
                removeViewerStateListeners(viewer);
            }
        }

        /// <summary>
        /// Link an aspect to all viewers.
        /// </summary>
        private void linkAspects(int aspectTag, DataAttribute attribute)
        {
            Iterator i = viewerPinMap.keySet().iterator();
            while (i.hasNext())
                linkAspects((Viewer)i.next(), aspectTag, attribute);
        }

        /// <summary>
        /// Unlink all linked aspects.
        /// </summary>
        /// <param name="viewer">The target viewer.</param>
        private void unlinkAllAspects(Viewer viewer)
        {
            // find the presentation scope
            DataSet viewerModel = getViewerDataSet(viewer);
            string presentationScopePin = viewerModel.getStringAt(Model.Viewer.presentationScopePin, 0);
            PresentationScope viewerScopes = (PresentationScope)viewer.port("#ActivatorPort").pin(presentationScopePin).wire();
            DataSet presentation = viewerScopes.getModel();

            // send the link event to refresh the display
            viewerScopes.propagate();
            
            // get the complete aspect list from the model
            int[] aspectTags = (int[])getModel().get(Model.aspectTags).toArray();

            // remove all aspects from the presentation context
            for (int i = 0; i < aspectTags.Length; i++)
                if (presentation.contains(aspectTags[i]))
                    presentation.remove(aspectTags[i]);

            // remove any attached state change listeners from the viewer
            removeViewerStateListeners(viewer);

            // clear the linked aspect mask for this viewer
            watchedAspectsMap.remove(viewer);
        }

        /// <summary>
        /// Remove all linked state listeners for the viewer.
        /// </summary>
        /// <param name="viewer">The target viewer.</param>
        private void removeViewerStateListeners(Viewer viewer)
        {
            // if we have a registered currency listener for this viewer, clear it
            if (viewerCurrencyMap.containsValue(viewer))
            {
                DataSet currencyModel = getCurrencyModel(viewer);
                currencyModel.removeListener(viewerChangeListener);
                viewerCurrencyMap.remove(currencyModel);

                // if this was the current viewer, clear the sentry
                if (currentViewer == viewer)
                {
                    presentationStateSentry.setDataSet(null);
                    currentViewer = null;
                }
            }

            // if we have a registered indexer listener for this viewer, clear it
            if (viewerIndexerMap.containsValue(viewer))
            {
                // The search is by value because the indexer map is keyed by indexer model. The
                // loop stops at the first match, so only one indexer per viewer is expected.
                Iterator i = viewerIndexerMap.keySet().iterator();
                while (i.hasNext())
                {
                    DataSet indexerModel = (DataSet)i.next();
                    if (viewerIndexerMap.get(indexerModel) == viewer)
                    {
                        indexerModel.removeListener(indexerChangeListener);
                        viewerIndexerMap.remove(indexerModel);
                        // The loop breaks right after removing from the map it is iterating, so
                        // the iterator is never advanced past the removal.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the current presentation according to the supplied intensity data point 
        /// index of the viewer.
        /// </summary>
        /// <param name="viewer">The target viewer.</param>
        /// <param name="cell">The source intensity data point index.</param>
        private void setCurrentPresentation(Viewer viewer, int cell)
        {
            // if we have a coresponding point, notify the sentry of the current presentation
            DataPoint point = null;
            // A negative cell means there is no current point. The call then falls through with a
            // null point, which clears the presentation.
            if (viewer != null && cell >= 0)
            {
                Viewer.Cell c = viewer.cell(cell);
                DataSet viewerModel = getViewerDataSet(viewer);
                string dataViewPin = viewerModel.getStringAt(Model.Viewer.dataViewPin, 0);
                DataSet indexer = getIndexer(viewer);

                if (viewer.port("#DataPort").contains(dataViewPin) && indexer != null)
                {
                    Pin viewerPin = viewer.port("#DataPort").pin(dataViewPin);
                    int indexPoint = indexer.getIntAt(INDEX_POINT_TAG, 0, -1);

                    // The data point is taken only when the indexer holds a valid index point; -1
                    // is the default when the point is absent.
                    if (indexPoint >= 0)
                        point = c.getDataPoint(viewerPin);
                }
            }

            setCurrentPresentation(viewer, point);
        }

        /// <summary>
        /// Sets the current presentation according to the supplied data point of the viewer.
        /// </summary>
        /// <param name="viewer">The target viewer.</param>
        /// <param name="point">The target data point.</param>
        private void setCurrentPresentation(Viewer viewer, DataPoint point)
        {
            // if we found vaild source, show current presentation
            if (viewer != null && point != null)
            {
                // Set before the lookup so the qualifier sees this viewer. If no presentation is
                // found, it is reset to null below.
                this.currentViewer = viewer;
                DataSet viewerModel = getViewerDataSet(viewer);
                string dataViewPin = viewerModel.getStringAt(Model.Viewer.dataViewPin, 0);
                Pin viewerPin = viewer.port("#DataPort").pin(dataViewPin);
                if (viewerPin != null)
                {
                    DataView dataSource = (DataView)viewerPin.wire();
                    DataNode currentPresentation = dataSource.presentation(point);
                    if (currentPresentation != null)
                    {
                        presentationStateSentry.setDataSet(currentPresentation);
                        return;
                    }
                }
            }

            // otherwise notify the sentry of the null presentation
            this.currentViewer = null;
            presentationStateSentry.setDataSet(null);
        }

        /// <summary>
        /// Watch all linked aspects for the viewer by adding a state
        /// change listener to the viewer model.
        /// </summary>
        /// <param name="viewer">The target viewer.</param>
        private void watchAllAspects(Viewer viewer)
        {
            // get the complete aspect list from the model
            int[] aspects = (int[])getModel().get(Model.aspectTags).toArray();

            // When auto apply is on, defaults from the first presentation node are pushed into the
            // viewer's presentation scope before any watching starts.
            if (autoApply())
            {
                // get the viewer tree
                DataView dataSource = ImageUtils.getFirstDataView(viewer);

                // An empty data view has nothing to apply, so the viewer is unlinked instead.
                if (dataSource != null && dataSource.length(0) > 0)
                {
                    DataSet viewerModel = getViewerDataSet(viewer);
                    string presentationScopePin = viewerModel.getStringAt(Model.Viewer.presentationScopePin, 0);
                    PresentationScope pps = (PresentationScope)viewer.port("#ActivatorPort").pin(presentationScopePin).wire();
                    DataNode dataNode = dataSource.presentation(new DataPoint(0));
                    // set aspects to default
                    DataSet presentation = pps.getModel();

                    // The begin and end update calls bracket the loop, so all aspect writes are
                    // grouped into one update.
                    presentation.beginUpdate();

                    for (int aspect_i = 0; aspect_i < aspects.Length; aspect_i++)
                    {
                        // A first node with no spatial transformation gets one with rotation 0 and
                        // horizontal flip "N". This ensures the aspect exists before it is linked.
                        if (aspects[aspect_i] == SPATIAL_TRANSFORMATION_TAG && dataNode.sizeOf(SPATIAL_TRANSFORMATION_TAG, 0) == 0)
                        {
                            DataSet SpatialTransformation = ContextBroker.infospace().createDataSet(Dicom.SpatialTransformation);
                            SpatialTransformation.setAt(IMAGE_ROTATION_TAG, 0, 0);
                            SpatialTransformation.setAt(IMAGE_HORIZONTAL_FLIP_TAG, 0, "N");
                            dataNode.add(SPATIAL_TRANSFORMATION_TAG, SpatialTransformation);
                        }
                        DataAttribute attribute = dataNode.get(aspects[aspect_i]);
                        // Attributes already in the presentation are left as they are, so existing
                        // values win over the defaults.
                        if (!presentation.contains(attribute))
                            presentation.set(attribute);
                    }

                    presentation.endUpdate();
              
                }
                else
                    unlinkAllAspects(viewer);

                // With auto apply in series scope, defaults are copied only once and no listeners
                // are registered. The comparison uses reference equality on strings.
                if (getModel().getStringAt(Model.scope, 0, Scope.none) == SCOPE_DEFAULT)
                    return;

            }

            // map these aspects to this viewer
            ArrayList aspectList = new ArrayList();
            for (int i = 0; i < aspects.Length; i++)
                aspectList.add(new Integer(aspects[i]));
            watchedAspectsMap.put(viewer, aspectList);

            // Get the currency model and initialize it
            DataSet currencyModel = getCurrencyModel(viewer);
            // One listener per currency model. A currency model shared by viewers stays mapped to
            // the first viewer that registered it.
            if (!viewerCurrencyMap.containsKey(currencyModel))
            {
                viewerCurrencyMap.put(currencyModel, viewer);
                // Assumes the viewer has a currency model. getCurrencyModel returns null without a
                // viewer model, and this call would then throw.
                currencyModel.addListener(viewerChangeListener);
            }

            // Get the indexer model and initialize it
            DataSet indexerModel = getIndexer(viewer);
            if (indexerModel != null && !viewerIndexerMap.containsKey(indexerModel))
            {
                viewerIndexerMap.put(indexerModel, viewer);
                indexerModel.addListener(indexerChangeListener);
            }

            // set the viewer to the current presentation, if one exists
            int indexPoint = currencyModel.getIntAt(CURRENCY_INDEX_POINT_TAG, 0, -1);
            // A currency index point of -1 or missing means no current presentation yet, so the
            // sentry is left untouched.
            if (indexPoint >= 0)
                setCurrentPresentation(viewer, indexPoint);
        }

        /// <summary>
        /// Get the indexer sub-set from the <c>Currency/Indexer sequence</c> in the viewer's model.
        /// </summary>
        /// <param name="viewer">The target viewer.</param>
        private DataSet getIndexer(Viewer viewer)
        {
            DataSet viewerModel = getViewerDataSet(viewer);
            string dataViewPin = viewerModel.getStringAt(Model.Viewer.dataViewPin, 0);

            if (viewer.getModel() != null)
            {
                // Assumes a currency set exists in the viewer model whenever that model is
                // present.
                DataSet currencyModel = (DataSet)viewer.getModel().getAt(VIEWER_CURRENCY_TAG, 0);
                SequenceAttribute indexers = (SequenceAttribute)currencyModel.get(INDEXER_TAG);
                if (indexers != null)
                {
                    for (int i = 0; i < indexers.size(); i++)
                    {
                        DataSet indexer = indexers.get(i);
                        // The indexer is matched to this viewer's data view pin. A missing indexer
                        // data view value reads as empty and matches nothing else.
                        if (indexer.getStringAt(INDEXER_DATA_VIEW_TAG, 0, "").Equals(dataViewPin))
                            return indexer;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unlink all aspects shared between the viewer's subviews.
        /// </summary>
        /// <param name="dataSource">The target data view.</param>
        private void unlinkSharedAspects(DataView dataSource)
        {
            // check if this viewer actually has a data tree!
            if (dataSource.length(0) > 1)
            {
                // get the complete aspect list from the model
                int[] aspects = (int[])getModel().get(Model.aspectTags).toArray();

                // remove all aspects from the presentation context
                for (int i = 0; i < aspects.Length; i++)
                {
                    // skip any that were already set with a default     
                    DataNode dataNode1 = dataSource.presentation(new DataPoint(0)),
                            dataNode2 = dataSource.presentation(new DataPoint(0));
                    // Both nodes come from point 0, so the identity check below always holds when
                    // the aspect is present.
                    if (dataNode1.contains(aspects[i]) && dataNode1.sizeOf(aspects[i]) > 0 &&
                        dataNode2.contains(aspects[i]) && dataNode2.sizeOf(aspects[i]) > 0)
                    {
                        DataAttribute attribute1 = dataNode1.get(aspects[i]),
                                        attribute2 = dataNode2.get(aspects[i]);
                        if (attribute1 == attribute2)
                        {
                            // found a shared aspect, so copy it (with defaults)!
                            for (int j = 0; j < dataSource.length(0); j++)
                            {
                                DataNode dataNode = dataSource.presentation(new DataPoint(j));
                                attribute1 = dataNode.get(aspects[i]);
                                // Every node gets its own copy, so later edits to one subview do
                                // not spill into the others.
                                dataNode.set((DataAttribute)attribute1.copy());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle a linked <c>#InputPort</c> connectedness change.
        /// </summary>
        private void inputChanged()
        {
            // if we got connected to some data source,
            // initialize the scope (just once)
            if (!initialized && inputDataSource != null && inputDataSource.content().size() > 0)
            {
                // signal we are alive
                initialized = true;

                // apply the current scope setting, if it differs
                string newScope = getModel().getStringAt(Model.scope, 0, Scope.none);
                // The comparison ignores case, but setScope itself compares exactly.
                if (!string.Equals(scope, newScope, System.StringComparison.OrdinalIgnoreCase))
                    setScope(newScope);

                // hook up a data view changed listener on each viewer unless in scope.none,
                // so that the linked aspects follow data view changes.
                if (!string.Equals(newScope, Scope.none, System.StringComparison.OrdinalIgnoreCase))
                {
                    Iterator iterator = viewerPinMap.keySet().iterator();
                    while (iterator.hasNext())
                    {
                        Viewer viewer = (Viewer)iterator.next();
                        DataSet viewerModel = getViewerDataSet(viewer);
                        string dataViewPin = viewerModel.getStringAt(Model.Viewer.dataViewPin, 0);
                        if (viewer.port("#DataPort").contains(dataViewPin))
                        {
                            DataView view = (DataView)viewer.port("#DataPort").pin(dataViewPin).wire();
                            if (!view.hasListener(dataViewChanged))
                                view.addListener(dataViewChanged);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the viewer that is linked to a data view.
        /// </summary>
        /// <param name="dataView">The target data view.</param>
        private Viewer getViewer(DataView dataView)
        {
            Iterator iterator = viewerPinMap.keySet().iterator();
            while (iterator.hasNext())
            {
                Viewer viewer = (Viewer)iterator.next();
                DataSet viewerModel = getViewerDataSet(viewer);
                string dataViewPin = viewerModel.getStringAt(Model.Viewer.dataViewPin, 0);
                if (viewer.port("#DataPort").pin(dataViewPin) != null)
                {
                    DataView d = (DataView)viewer.port("#DataPort").pin(dataViewPin).wire();
                    // Compared by reference. The first viewer wired to this exact data view wins,
                    // and null means no viewer is known for it.
                    if (d == dataView)
                        return viewer;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the attribute relevant to auto apply in series scope.
        /// </summary>
        private bool autoApply()
        {
            // Only the exact text "true" enables auto apply. A missing value counts as false.
            return getModel().getStringAt(Model.autoApply, 0, "false").Equals("true");
        }

        /// <summary>
        /// Determines if a scope is allowed by the infoset
        /// </summary>
        /// <param name="scope">The scope to check.</param>
        /// <returns>True if the scope is listed among the allowed scopes.</returns>
        private bool isAllowedScope(string scope)
        {
            DataSet scopeModel = getModel();
            // A scope is allowed only if it is listed. An empty allowed list rejects every scope,
            // so setScope never changes anything.
            for (int scopeIndex = 0; scopeIndex < scopeModel.sizeOf(Model.allowedScopes, 0); scopeIndex++)
            {
                string allowedScope = scopeModel.getStringAt(Model.allowedScopes, scopeIndex);
                if (allowedScope.Equals(scope))
                {
                    return true;
                }
            }
            return false;
        }
        //
        // Type safe container for the preference infoset.
        //

        public sealed class Model
        {
            public static readonly string Name = "scopemanager:Model";

            public static readonly int aspectTags = Infoset.tag("aspectTags");

            public static readonly int scope = Infoset.tag("scope");

            public static readonly int allowedScopes = Infoset.tag("allowedScopes");

            public static readonly int autoApply = Infoset.tag("autoApply");

            public static readonly int viewer = Infoset.tag("viewer");

            private static readonly DataSet[] _template = new DataSet[1];

            public static DataSet template()
            {
                // Lazy one-time load of the template under a lock. Callers get a copy so they
                // cannot alter the shared template.
                lock (_template)
                {
                    if (_template[0] == null)
                        _template[0] = Preference.getTemplate(Infoset.klass(), "ScopeManager.template", "ScopeManager.graft", "ScopeManagerModel.xml");
                }
                return (DataSet)_template[0].copy();
            }

            // Begin type safe container for the viewer infoset extension.
            public sealed class Viewer
            {
                public static readonly string Name = "scopemanager:Viewer";

                public static readonly int viewerPin = Infoset.tag("viewerPin");

                public static readonly int presentationScopePin = Infoset.tag("presentationScopePin");

                public static readonly int dataViewPin = Infoset.tag("dataViewPin");
            }
        } // class Model

        // Begin type safe container fot the preference infoset.
        //
        public sealed class Infoset
        {
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "ScopeManagerInfoset.xml");

            public static string prefix()
            {
                return "scopemanager";
            }

            public static Class klass()
            {
                return Class.FromType(typeof(Infoset));
            }

            public static int tag(string name)
            {
                return instance.getAttributeDefinition(name).getTag();
            }
        } // class Infoset


        //
        // The allowed scopes preference values.
        //

        public sealed class Scope
        {
            public const string none = "none";

            public const string series = "series";

            public const string all = "all";
        }

        /// <summary>
        /// The data view change listener used to update the linked aspects.
        /// </summary>
        private DataSource.ChangeListener dataViewChanged;

        /// <summary>
        /// Reset to none scope when a new control datasource comes in
        /// </summary>
        public DataSource.ChangeListener dataSourceChanged;



        // Begin imlementation of DataDomainSentry.Qualifier interface.
        //

        public class PresentationStateQualifier : DataDomainSentry.Qualifier
        {
            private ScopeManager outerInstance;

            public PresentationStateQualifier(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                // Only attributes under an aspect still being watched for the current viewer
                // count. With no current viewer, nothing counts.
                if (outerInstance.currentViewer != null && outerInstance.watchedAspectsMap.containsKey(outerInstance.currentViewer))
                {
                    ArrayList aspects = (ArrayList)outerInstance.watchedAspectsMap.get(outerInstance.currentViewer);
                    for (int i = 0; i < aspects.size(); i++)
                    {
                        int aspectTag = ((Integer)aspects.get(i)).intValue();
                        if (parent.contains(aspectTag, candidate))
                            return true;
                    }
                }
                return false;
            }
        } // class PresentationStateQualifier

        public class ModelQualifier : DataDomainSentry.Qualifier
        {
            private ScopeManager outerInstance;

            public ModelQualifier(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        } // class ModelQualifier


        public class ModelPortListener : Portal.Listener
        {
            private ScopeManager outerInstance;

            public ModelPortListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void connected(Pin pin)
            {

                DataSet model = (DataSet)pin.wire();
                if (model == null)
                {
                    return;
                }

                // Fills in template defaults before the scope is read, so the model has every
                // expected attribute.
                model.complete(Model.template());

                // Retreive the saved scope preference value
                string savedScope = Preference.getString(Class.FromType(typeof(ScopeManager))
                    , ScopeManager.SCOPE_PREFERENCE, ScopeManager.SCOPE_DEFAULT);

                // The saved preference, or "series" if none is saved, is used only when the model
                // has no scope of its own.
                if (!model.contains(Model.scope))
                {
                    model.setAt(Model.scope, 0, savedScope);
                }

                // Setting the sentry last means model listeners see a completed model.
                outerInstance.model.setDataSet(model);
            }

            public virtual void disconnected(Pin pin)
            {
                // clear the sentry after disconnection
                outerInstance.model.setDataSet(null);
            }
        } // class ModelPortListener

        public class ViewerPortListener : Portal.Listener
        {
            private ScopeManager outerInstance;

            public ViewerPortListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void connected(Pin pin)
            {
                Viewer viewer = (Viewer)pin.wire();
                outerInstance.viewerPinMap.put(viewer, pin.name());
                // The data port listener is added only while the viewer has no data connected. A
                // viewer that already has data gets no such listener here.
                if (viewer.port("#DataPort").count() == 0)
                    viewer.port("#DataPort").addListener(outerInstance.viewerDataPortSink);
            }

            public virtual void disconnected(Pin pin)
            {
                Viewer viewer = (Viewer)pin.wire();
                // The disconnect is ignored for viewers never seen connecting, so listeners are
                // not removed twice.
                if (outerInstance.viewerPinMap.containsKey(viewer))
                {
                    outerInstance.viewerPinMap.remove(viewer);
                    outerInstance.removeViewerStateListeners(viewer);
                    viewer.port("#DataPort").removeListener(outerInstance.viewerDataPortSink);
                }
            }
        } // class ViewerPortListener

        public class ViewerDataPortListener : Portal.Listener
        {
            private ScopeManager outerInstance;

            public ViewerDataPortListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void connected(Pin pin)
            {
                DataView dataView = (DataView)pin.wire();
                // In none scope, data views are not watched for aspect linkage.
                if (!outerInstance.scope.Equals(Scope.none))
                    if (!dataView.hasListener(outerInstance.dataViewChanged))
                        dataView.addListener(outerInstance.dataViewChanged);
            }

            public virtual void disconnected(Pin pin)
            {
                DataView dataView = (DataView)pin.wire();
                if (!outerInstance.scope.Equals(Scope.none))
                {
                    if (dataView.hasListener(outerInstance.dataViewChanged))
                        dataView.removeListener(outerInstance.dataViewChanged);

                    // Find the viewer
                    DataSet modelViewer = null;
                    // Finds the model viewer entry by the pin name of this data view. The first
                    // match is used.
                    DataEntity[] viewers = outerInstance.getModel().select(
                        ".//scopemanager:Viewer[scopemanager:dataViewPin ='" + pin.name() + "']");
                    if (viewers != null && viewers.Length > 0)
                        modelViewer = (DataSet)viewers[0];

                    if (modelViewer != null)
                    {
                        string viewerPin = modelViewer.getStringAt(Model.Viewer.viewerPin, 0, "");

                        // Find the viewer & unlink
                        Iterator iterator = outerInstance.viewerPinMap.keySet().iterator();
                        while (iterator.hasNext())
                        {
                            Viewer viewer = (Viewer)iterator.next();
                            string viewerImagingApp = (string)outerInstance.viewerPinMap.get(viewer);
                            if (viewerPin.Equals(viewerImagingApp))
                            {
                                outerInstance.unlinkAllAspects(viewer);
                                break;
                            }
                        }
                    }
                }
            }
        } // class ViewerDataPortListener

        public class InputPortListener : Portal.Listener
        {
            private ScopeManager outerInstance;

            public InputPortListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void connected(Pin pin)
            {
                // The change listener is attached before the first check, so later content changes
                // can still trigger the one-time initialization.
                outerInstance.inputDataSource = (DataSource)pin.wire();
                outerInstance.inputDataSource.addListener(outerInstance.dataSourceChanged);
                outerInstance.inputChanged();
            }

            public virtual void disconnected(Pin pin)
            {
                // A disconnect without a previous connect is ignored.
                if (outerInstance.inputDataSource != null)
                {
                    outerInstance.inputDataSource.removeListener(outerInstance.dataSourceChanged);
                    outerInstance.inputDataSource = null;
                    outerInstance.inputChanged();
                }
            }
        } // class InputPortListener

        //
        // Registered internal sinks.
        //
        private Portal.Listener modelPortSink;

        private Portal.Listener viewerPortSink;

        private Portal.Listener viewerDataPortSink;

        private Portal.Listener inputPortSink;


        //
        // Event sinks.
        //
        private readonly DataSentry model;

        private readonly StateChangeListener modelSink;

        private readonly StateChangeListener presentationStateSink;

        /// <summary>
        /// The state listener associated with the current viewer's model.
        /// </summary>
        private readonly StateChangeListener viewerChangeListener;

        /// <summary>
        /// The state listener associated with the current viewer's indexer.
        /// </summary>
        private readonly StateChangeListener indexerChangeListener;



        // Begin application event sinks.
        //

        public class ModelStateListener : StateChangeListener
        {
            private ScopeManager outerInstance;

            public ModelStateListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                DataSet model = outerInstance.getModel();

                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange attributeChange = (AttributeStateChange)e.get(i);
                        // Only changes to the scope attribute are handled. The scope is reread
                        // from the model, with none as the default, rather than taken from the
                        // event.
                        if (attributeChange.tag() == Model.scope)
                        {
                            string newScope = model.getStringAt(Model.scope, 0, Scope.none);
                            outerInstance.setScope(newScope);
                        }
                    }
                } // for
            }
        } // class ModelStateListener

        public partial class PresentationStateListener : StateChangeListener
        {
            private ScopeManager outerInstance;

            public PresentationStateListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// A watched aspect changed in the current viewer's presentation: that aspect is linked
            /// into every viewer (each viewer then stops watching it).
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                DataSet presentation = outerInstance.presentationStateSentry.getDataSet();
                DataSet origin = ((DataSentry)source).origin();
                if (presentation == null || outerInstance.currentViewer == null || !outerInstance.watchedAspectsMap.containsKey(outerInstance.currentViewer))
                    return;
                ArrayList aspects = new ArrayList((ArrayList)outerInstance.watchedAspectsMap.get(outerInstance.currentViewer));
                for (int i = 0; i < aspects.size(); i++)
                {
                    int aspectTag = ((Integer)aspects.get(i)).intValue();
                    bool changed = origin != presentation && presentation.contains(aspectTag, origin);
                    for (int j = 0; !changed && origin == presentation && j < e.size(); j++)
                        changed = e.get(j) is AttributeStateChange && ((AttributeStateChange)e.get(j)).tag() == aspectTag;
                    if (changed && presentation.contains(aspectTag))
                        outerInstance.linkAspects(aspectTag, presentation.get(aspectTag));
                }
            }
        } // class PresentationStateListener

        public partial class ViewerStateListener : StateChangeListener
        {
            private ScopeManager outerInstance;

            public ViewerStateListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// The viewer's current image moved: its presentation becomes the watched one.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange && ((AttributeStateChange)e.get(i)).tag() == CURRENCY_INDEX_POINT_TAG)
                    {
                        Viewer viewer = (Viewer)outerInstance.viewerCurrencyMap.get(source);
                        outerInstance.setCurrentPresentation(viewer, ((DataSet)source).getIntAt(CURRENCY_INDEX_POINT_TAG, 0, -1));
                        break;
                    }
                }
            }
        } // class ViewerStateListener

        public class IndexerStateListener : StateChangeListener
        {
            private ScopeManager outerInstance;

            public IndexerStateListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        int attribute_tag = ((AttributeStateChange)e.get(i)).tag();
                        if (attribute_tag == INDEX_POINT_TAG)
                        {
                            // The viewer comes from the map keyed by indexer model. An indexer
                            // that is not registered gives null, and viewer.context() then throws.
                            Viewer viewer = (Viewer)outerInstance.viewerIndexerMap.get(source);

                            // Get the index value
                            DataSet indexerModel = (DataSet)source;
                            // A missing index point reads as 0 here, not -1 as in the other
                            // lookups.
                            int indexPoint = indexerModel.getIntAt(INDEX_POINT_TAG, 0, 0);

                            // Retrieve the index from the model (maintained by model to recalculate index)
                            PointIndexer indexer = (PointIndexer)indexerModel.aspects(viewer.context()).get(INDEXER_ASPECT);
                            DataPoint index = indexer.point(indexPoint);

                            // Show the presentation
                            outerInstance.setCurrentPresentation(viewer, index);
                            // Only the first index point change in an event is handled.
                            break;
                        }
                    }
                }
            }
        } // class IndexerStateListener

        public class DataViewChangeListener : DataSource.ChangeListener
        {
            private ScopeManager outerInstance;

            public DataViewChangeListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void occurred(DataSource sender, DataSource.ChangeEvent @event)
            {
                DataView dataView = (DataView)sender;

                // Find the linked viewer instance
                Viewer viewer = outerInstance.getViewer(dataView);
                if (viewer != null)
                {
                    if (!outerInstance.scope.Equals(Scope.none))
                    {
                        // if we're in series scope with no data, clear it
                        if (dataView.length(0) == 0)
                            outerInstance.unlinkAllAspects(viewer);

                        // if series just opens, the viewer is in default scope
                        // so mirror aspects to the active series.
                        else if (outerInstance.scope.Equals(Scope.series))
                            outerInstance.watchAllAspects(viewer);
                    }

                    // Unlink any aspects shared between the trees
                    else if (outerInstance.scope.Equals(Scope.none))
                        outerInstance.unlinkSharedAspects(dataView);
                }

                // if we are newly in scope.all, link all the viewers
                if (outerInstance.scope.Equals(Scope.all))
                {
                    Iterator iter = outerInstance.viewerPinMap.keySet().iterator();
                    while (iter.hasNext())
                    {
                        viewer = (Viewer)iter.next();
                        outerInstance.watchAllAspects(viewer);
                    }
                }
            }
        } // class DataViewChangeListener

        public class DataSourceChangeListener : DataSource.ChangeListener
        {
            private ScopeManager outerInstance;

            public DataSourceChangeListener(ScopeManager outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
            {
                if (outerInstance.inputDataSource != null)
                {
                    outerInstance.inputChanged();
                }
            }
        } // class DataSourceChangeListener
    } // class ScopeManager

}
