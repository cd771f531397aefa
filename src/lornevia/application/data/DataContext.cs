/*
 * Keeps the application's named datasets and named models, and a primary dataset and control model
 * stored under the reserved PRIMARY key. Each dataset is wrapped in a Data subclass that builds
 * its DataCluster lazily from what it was given: a file list, CDM text, C4 XML, an existing
 * DataSource, or navigators. Any load, unload, removal, scope change or filter change rebuilds the
 * shared DataSource view. The OldSchool preference picks the mode once, in the constructor: old
 * school uses scope chains and rejects filters, and the other mode uses filters and rejects
 * scopes. Registered backbone and broker listeners are told when the cluster changes and when
 * models or data are added or removed.
 */
using java.util;

using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.data
{
    /**
     * This class is used as the primary repository of the 
     * application's data.
     */
    public partial class DataContext
         : DataBackbone, DataBroker
    {
        /// <summary>
        /// Reserved key for the primary entry in both the models and data maps. addModel and
        /// removeModel reject it, and the name listings leave it out.
        /// </summary>
        public const string PRIMARY = "_-DataContextPrimary-_" ;

        // define Logger property variable to save on overhead
        private lornevia.application.core.interfaces.Logger logger;

        /// <summary>
        /// Maps a name to a DataEntity. The control model sits under PRIMARY.
        /// </summary>
        private Map models ;
        /// <summary>
        /// Maps a name to its Data wrapper. The primary cluster entry sits under PRIMARY.
        /// </summary>
        private Map data ;

        private DataSource source ;
        /// <summary>
        /// Cached C4 XML of the primary cluster for the obsolete getDataC4Xml(). rebuildSource
        /// resets it to null.
        /// </summary>
        private string sourceC4Xml ;

        private List filters ;
        private DataFilter.Listener dataFilterListener ;

        /// <summary>
        /// Read once from the OldSchool preference, default true. Later code branches on it, but
        /// nothing in this file changes it after construction.
        /// </summary>
        private bool oldSchool ;

        private List  backboneListeners ;
        private List  brokerListeners ;

        private string naviker ;

        /// <summary>
        /// Taken from the ClearData preference, default true. In this file it is only stored and
        /// handed back.
        /// </summary>
        private bool clearing ;

        /// <summary>
        /// Stored so that clusters created later (createCluster, Data.initializeCluster) get the
        /// same validator as the existing ones.
        /// </summary>
        private DataCluster.Validator validator ;

        public DataContext()
        {
            // The filter listener and all collections must exist before createCluster runs below.
            // That call removes data entries, raises clusterChanged over backboneListeners and may
            // rebuild the source.
            dataFilterListener = new DataFilterListener(this);

            oldSchool = Preference.getBoolean(java.lang.Class.FromType(GetType()), "OldSchool", true);

            logger = Log.getLogger(this);
            logger.info("DataContext instantiation started.");

            models = new HashMap() ;
            data = new HashMap() ;

            source = null ;
            sourceC4Xml = null ;

            filters = new ArrayList() ;

            backboneListeners = new ArrayList() ;
            brokerListeners = new ArrayList() ;

            naviker = null ;

            clearing = Preference.getBoolean(java.lang.Class.FromType(GetType()), "ClearData", true);

            validator = null ;

            // The source kind depends on the mode, so oldSchool has to be read before this point.
            if (oldSchool)
                source = new DataViewlet();
            else
                source = newDataSourceViewlet(ContextBroker.infospace());

            // The control model is created first, then the primary cluster entry. setMoniker(null)
            // then loads the navigator name from preferences, so naviker is never null once
            // construction ends.
            createControlModel() ;
            createCluster() ;
            setMoniker(null) ;

            logger.info("DataContext instantiation completed.");
        }


        // These should only be used on the old school
        public virtual List getScopes()
        {
            // Reads the scope chain of the primary entry. This works only while a PRIMARY entry
            // exists in data.
            return ((Data)data.get(PRIMARY)).getChain().getScopes();
        }

        public virtual DataScope getScope()
        {
            return ((Data)data.get(PRIMARY)).getChain().getScope();
        }

        public virtual void addScope(DataScope scope)
        {
            if (oldSchool)
            {
                // The primary entry gets the scope itself (clone is false). Every other entry gets
                // its own clone, so a scope change in one named dataset does not reach the others.
                for (Iterator it = data.entrySet().iterator() ; it.hasNext() ; )
                {
                    Map.Entry entry = (Map.Entry) it.next();
                    string name = (string) entry.getKey();
                    Data dahta = (Data)entry.getValue();

                    dahta.addScope(scope, !name.Equals(PRIMARY));
                }

                rebuildSource();
            }
            else
                throw new java.lang.UnsupportedOperationException("Scopes only used in old school.");
        }

        public virtual void removeScope(DataScope scope)
        {
            if (oldSchool)
            {
                // Data.removeScope finds the clone through its own original-to-clone map, so the
                // caller passes the original scope for every entry.
                for (Iterator it = data.values().iterator() ; it.hasNext() ; )
                {
                    Data dahta = (Data)it.next();
                    dahta.removeScope(scope);
                }

                rebuildSource();
            }
            else
                throw new java.lang.UnsupportedOperationException("Scopes only used in old school.");
        }

        // These are obselete and should not be used, they are here for
        // backwards compatibility.
        [System.Obsolete]
        public virtual void addMiscModel(string name, DataEntity entity)
        {
            addModel(name, entity);
        }

        [System.Obsolete]
        public virtual void removeMiscModel(string name)
        {
            removeModel(name);
        }

        [System.Obsolete]
        public virtual Set getMiscModels()
        {
            return getModelNames();
        }

        [System.Obsolete]
        public virtual DataEntity getMiscModel(string name)
        {
            return getModel(name);
        }

        /**
         * This method sets the moniker of the navigator that will
         * be used to load data.
         */
        public virtual string setMoniker(string name)
        {
            // A null name falls back to the DataContext.navigator preference, and then to
            // DcmNavigator's class name. The previous moniker is returned so a caller can restore
            // it.
            string prev = naviker;
            naviker = (name != null) ? name :
                      Preference.getString(java.lang.Class.FromType(GetType()), "DataContext.navigator", java.lang.Class.FromType(typeof(DcmNavigator)).getName());
            return prev;
        }

        /**
         * This method sets the validator for the data cluster.
         */
        public virtual void setLoadValidator(DataCluster.Validator validator)
        {
            this.validator = validator;

            // Data.getCluster builds an entry's cluster if it does not have one yet, so this loop
            // can read that entry's source data. A load error there is swallowed.
            for (Iterator it = data.values().iterator() ; it.hasNext() ; )
            {
                Data dahta = (Data)it.next();
                dahta.getCluster().setValidator(validator);
            }
        }

        public virtual DataCluster.Validator getLoadValidator()
        {
            return validator;
        }

        public virtual void setClearing(bool clearing)
        {
            this.clearing = clearing;
        }

        public virtual bool getClearing()
        {
            return clearing ;
        }
        
        protected virtual void createCluster()
        {
            // The old primary is checked before it is cleared. The view is rebuilt only if the old
            // primary cluster root had children, which avoids a rebuild when nothing was shown.
            bool changed = false ;

            Data dahta;
            if (data.containsKey(PRIMARY))
            {
                dahta = (Data)data.get(PRIMARY);
                if (dahta.getCluster().getRoot().children().size() > 0)
                    changed = true ;
            }

            // The primary is unloaded and dropped first. Then every named entry is removed through
            // removeData, which raises a dataRemoved event for each one.
            clearCluster();
            clearClusters();

            DataCluster cluster = newDataCluster(ContextBroker.infospace());
            // The fresh cluster gets the current validator. newData then wraps it as the new
            // PRIMARY entry.
            cluster.setValidator(validator);
            
            dahta = newData(PRIMARY, cluster);
            data.put(PRIMARY, dahta);

            if (changed)
                rebuildSource();
            // Backbone listeners hear about the change even when the view was not rebuilt.
            raiseClusterChanged();
        }

        protected virtual void clearCluster()
        {
            if (data.containsKey(PRIMARY))
            {
                Data dahta = (Data)data.remove(PRIMARY);
                dahta.unload();
            }
        }

        protected virtual void raiseClusterChanged()
        {
            // Listeners are read by index up to the size taken at the start. A listener added
            // during dispatch is not called in that round.
            for (int i = 0, l = backboneListeners.size() ; i < l ; i++)
            {
                DataBackbone.Listener listener = (DataBackbone.Listener)backboneListeners.get(i);
                listener.clusterChanged();
            }
        }

        protected virtual void raiseModelAdded(string name, DataEntity model)
        {
            for (int i = 0, l = brokerListeners.size() ; i < l ; i++)
            {
                DataBroker.Listener listener = (DataBroker.Listener)brokerListeners.get(i);
                listener.modelAdded(name, model);
            }
        }

        protected virtual void raiseModelRemoved(string name, DataEntity model)
        {
            for (int i = 0, l = brokerListeners.size() ; i < l ; i++)
            {
                DataBroker.Listener listener = (DataBroker.Listener)brokerListeners.get(i);
                listener.modelRemoved(name, model);
            }
        }

        protected virtual void raiseDataAdded(string name, object data)
        {
            for (int i = 0, l = brokerListeners.size() ; i < l ; i++)
            {
                DataBroker.Listener listener = (DataBroker.Listener)brokerListeners.get(i);
                listener.dataAdded(name, data);
            }
        }

        protected virtual void raiseDataRemoved(string name, object data)
        {
            for (int i = 0, l = brokerListeners.size() ; i < l ; i++)
            {
                DataBroker.Listener listener = (DataBroker.Listener)brokerListeners.get(i);
                listener.dataRemoved(name, data);
            }
        }

        /// <summary>
        /// Override point for the cluster type. Both createCluster and Data.initializeCluster get
        /// their clusters here, and this version builds a DataClusterRelaxed from
        /// ContextBroker.infospace().
        /// </summary>
        protected virtual DataCluster newDataCluster(Infospace infospace)
        {
            DataCluster cluster = new DataClusterRelaxed(ContextBroker.infospace());
            return cluster;
        }

        protected virtual DataSourceViewlet newDataSourceViewlet(Infospace infospace)
        {
            DataSourceViewlet viewlet = new DataSourceViewlet(ContextBroker.infospace());
            return viewlet;
        }

        /// <summary>
        /// Does nothing in this class. As a protected virtual method, subclasses may override it.
        /// </summary>
        protected virtual void rechainScopes()
        {
        }


        private void createControlModel()
        {
            // Builds the control model as a data set of DataDictionary.Root in the current
            // infospace and files it under PRIMARY in models.
            DataNode dahta = (DataNode)ContextBroker.infospace().createDataSet(DataDictionary.Root) ;
            models.put(PRIMARY, dahta);
        }

        private bool oldStyle(string xml)
        {
            bool yes = false ;

            // Look for new-style root element tag
            string newTag = translateTag(0x20075082);

            // Look for old-style root element tag
            string oldTag = translateTag(0x00041500);

            // Counts as old style only when the first tag text is absent and the second is
            // present. If the text holds both, the result is false.
            if (xml.IndexOf(newTag) < 0 && xml.IndexOf(oldTag) >= 0)
                yes = true ;

            return yes ;
        }

        private string translateTag(int tag)
        {
            // Formats the int as uppercase hex, left-padded with zeros to eight digits behind a
            // leading T. For example, 0x1A gives "1A", then "T000000" plus "1A", which is
            // "T0000001A". An eight-digit value gets only the T.
            string tag2 = java.lang.Integer.toHexString(tag).ToUpper();
            tag2 = "T00000000".Substring(0, 9 - tag2.Length) + tag2;
            return tag2 ;
        }

        private void rebuildSource()
        {
            // The cached XML is dropped before the mode-specific rebuild, so the obsolete
            // getDataC4Xml() builds it again on its next call.
            sourceC4Xml = null ;

            if (oldSchool)
                rebuildSourceOldSchool();
            else
                rebuildSourceNewSchool();
        }

        private void addAllLeafNodes(DataSourceViewlet source, DataNode node)
        {
            // Depth-first walk that adds only leaf nodes. For a root with a leaf child A and a
            // child B that has leaf C, it adds A and then C, in the order children() returns them.
            if (node.children().size() == 0)
                source.addNode(node);
            else
            {
                Iterator kids = node.children().iterator();
                while (kids.hasNext())
                    addAllLeafNodes(source, (DataNode)kids.next());
            }
        }


        public virtual void addListener(DataBackbone.Listener listener)
        {
            // Null listeners and listeners already registered are ignored, so each one is notified
            // at most once per event.
            if (listener != null && !backboneListeners.contains(listener))
                backboneListeners.add(listener);
        }

        public virtual void removeListener(DataBackbone.Listener listener)
        {
            if (listener != null && backboneListeners.contains(listener))
                backboneListeners.remove(listener);
        }

        public virtual DataSource getSource()
        {
            return source ;
        }

        public virtual DataCluster getCluster()
        {
            DataCluster cluster = null ;
            // Returns null when no primary entry exists.
            if (data.containsKey(PRIMARY))
            {
                Data dahta = (Data)data.get(PRIMARY);
                cluster = dahta.getCluster();
            }

            return cluster ;
        }

        public virtual DataNode getModel()
        {
            DataNode root = null ;
            if (models.containsKey(PRIMARY))
            {
                root = (DataNode)models.get(PRIMARY);
            }

            return root ;
        }

        public virtual void clearData()
        {
            createCluster();
        }

        public virtual void clearClusters()
        {
             // getDataNames returns a copy without PRIMARY. That copy lets removeData change the
             // data map while this loop runs, and it leaves the primary entry in place.
             Set names = getDataNames();
             for (Iterator it = names.iterator() ; it.hasNext() ; )
             {
                 string name = (string)it.next() ;
                 removeData(name);
             }
        }

        public virtual void loadData(DataSourceNavigator[] navigators)
        {
            // Navigators read straight into the primary cluster. The primary entry is marked
            // loaded first, so the rebuild in the finally block includes it.
            DataCluster source = getCluster();

            if (data.containsKey(PRIMARY))
            {
                Data dahta = (Data)data.get(PRIMARY);
                dahta.load();
            }

            // The update bracket groups all navigator reads, with update notices off; the finally
            // block always turns them back on, ends the update and rebuilds the view, even when a
            // navigator fails part way, so partially read data still shows.
            try
            {
                source.beginUpdate() ;
                source.setNotifyUpdates(false);
                
                for (int i = 0 ; i < navigators.Length ; i++)
                    navigators[i].readTo(source);
            }
            catch (java.io.IOException ex)
            {
                throw new AppIOException("Could not load data selection.", ex);
            }
            finally
            {
                source.setNotifyUpdates(true);
                source.endUpdate() ;
                rebuildSource();
            }
        }


        public virtual void addListener(DataBroker.Listener listener)
        {
            if (listener != null && !brokerListeners.contains(listener))
                brokerListeners.add(listener);
        }

        public virtual void removeListener(DataBroker.Listener listener)
        {
            if (listener != null && brokerListeners.contains(listener))
                brokerListeners.remove(listener);
        }

        public virtual void addModel(string name, DataEntity entity)
        {
            // PRIMARY is reserved. A null name throws from name.Equals.
            if (name.Equals(PRIMARY))
                throw new java.lang.IllegalArgumentException("DataContext.addMiscModel received invalid name [" + name + "].");

            // Adding the same entity under the same name does nothing. A different entity replaces
            // the old one, so listeners get modelRemoved and then modelAdded.
            if (!models.containsKey(name) || models.get(name) != entity)
            {
                removeModel(name);
                models.put(name, entity);
                raiseModelAdded(name, entity);
            }
        }

        public virtual DataEntity removeModel(string name)
        {
            DataEntity entity = null;

            if (name.Equals(PRIMARY))
                throw new java.lang.IllegalArgumentException("DataContext.removeMiscModel received invalid name [" + name + "].");

            if (models.containsKey(name))
            {
                entity = (DataEntity)models.remove(name);
                raiseModelRemoved(name, entity);
            }

            return entity ;
        }

        public virtual Set getModelNames()
        {
            // Copying the key set keeps callers from changing the map and lets PRIMARY be taken
            // out.
            Set names = new HashSet(models.keySet());
            names.remove(PRIMARY);

            return names;
        }

        public virtual DataEntity getModel(string name)
        {
            DataEntity entity = null;

            // A null name, PRIMARY or an unknown name all give null.
            if (name != null && !name.Equals(PRIMARY)
                && models.containsKey(name))
            {
                entity = (DataEntity)models.get(name);
            }

            return entity;
        }

        public virtual void addData(string name, object data)
        {
            addData(name, data, true);
        }
        public virtual void addData(string name, object data, bool load)
        {
            bool added = false ;

            Data dahta = null;

            // The same object under the same name keeps the existing entry, and no dataAdded event
            // is raised. A different object first removes the old entry, with its dataRemoved
            // event and a rebuild if it was loaded.
            if (this.data.containsKey(name))
            {
                dahta = (Data)this.data.get(name);
                if (dahta.getData() != data)
                {
                    removeData(name);
                    dahta = null ;
                }
            }

            if (dahta == null)
            {
                dahta = newData(name, data);

                // Every scope in the primary chain is passed to the new entry, cloned unless the
                // name is PRIMARY. Data.addScope throws outside old school, so in that mode the
                // primary chain must hold no scopes here.
                List scopes = getScopes();
                for (Iterator it = scopes.iterator() ; it.hasNext() ; )
                {
                    DataScope scope = (DataScope)it.next();
                    dahta.addScope(scope, !name.Equals(PRIMARY));
                }

                this.data.put(name, dahta);
                added = true;
            }

            // Loading happens before the dataAdded event, so listeners see the data already in the
            // view. Loading also applies when the entry was kept rather than replaced.
            if (load)
                loadData(name);

            if (added)
                raiseDataAdded(name, data);
        }

        public virtual void loadData(string name)
        {
            if (data.containsKey(name))
            {
                Data dahta = (Data)data.get(name);
                // The view is rebuilt only when the loaded state actually changes. Unknown names
                // are ignored.
                if (!dahta.getLoaded())
                {
                    dahta.load();
                    rebuildSource();
                }
            }
        }

        public virtual void unloadData(string name)
        {
            if (data.containsKey(name))
            {
                Data dahta = (Data)data.get(name);
                if (dahta.getLoaded())
                {
                    dahta.unload();
                    rebuildSource();
                }
            }
        }
        
        public virtual object removeData(string name)
        {
            object result = null ;

            // The entry is taken out of the map before it is unloaded, so the rebuild no longer
            // sees it. The wrapped object is returned, or null for an unknown name.
            if (data.containsKey(name))
            {
                Data dahta = (Data)data.remove(name);
                if (dahta.getLoaded())
                {
                    dahta.unload();
                    rebuildSource();
                }

                result = dahta.getData();
                raiseDataRemoved(name, result);
            }

            return result ;
        }

        public virtual void addFilter(DataFilter filter)
        {
            if (oldSchool)
                throw new java.lang.UnsupportedOperationException("Filters not supported in old school.");

            // A filter already added is ignored. Registering dataFilterListener makes each later
            // change of the filter rebuild the view.
            if (!filters.contains(filter))
            {
                filters.add(filter);
                filter.addListener(dataFilterListener);

                // One loaded entry is enough to need a rebuild, so the loop stops after the first
                // one. If nothing is loaded, the view is left as it is.
                for (Iterator it = data.values().iterator() ; it.hasNext() ; )
                {
                    Data dahta = (Data)it.next();
                    if (dahta.getLoaded())
                    {
                        rebuildSource();
                        break;
                    }
                }
            }
        }

        public virtual void removeFilter(DataFilter filter)
        {
            if (oldSchool)
                throw new java.lang.UnsupportedOperationException("Filters not supported in old school.");

            if (filters.contains(filter))
            {
                filters.remove(filter);
                filter.removeListener(dataFilterListener);

                for (Iterator it = data.values().iterator() ; it.hasNext() ; )
                {
                    Data dahta = (Data)it.next();
                    if (dahta.getLoaded())
                    {
                        rebuildSource();
                        break;
                    }
                }
            }
        }

        public virtual Set getDataNames()
        {
            // Returns a copy without PRIMARY, so callers can iterate it while adding or removing
            // data.
            Set names = new HashSet(data.keySet());
            names.remove(PRIMARY);

            return names;
        }

        public virtual object getData(string name)
        {
            object result = null ;
            
            if (data.containsKey(name))
                result = ((DataContext.Data)data.get(name)).getData();
            
            return result ;
        }

        public virtual DataCluster getDataCluster(string name)
        {
            DataCluster result = null ;
            
            if (data.containsKey(name))
                result = ((DataContext.Data)data.get(name)).getCluster();
            
            return result ;
        }

        [System.Obsolete]
        public virtual DataCluster getDataCluster()
        {
            DataCluster result = null ;
            
            if (oldSchool)
                result = getCluster();
            
            return result ;
        }


        public virtual string getDataCdm(string name)
        {
            string result = getDataC4Xml(name);
            return result ;
        }

        [System.Obsolete]
        public virtual string getDataCdm()
        {
            string result = getDataC4Xml();
            return result ;
        }

        public virtual string getDataC4Xml(string name)
        {
            string result = null ;
            
            if (data.containsKey(name))
                result = ((DataContext.Data)data.get(name)).ToString() ;
            
            return result ;
        }

        [System.Obsolete]
        public virtual string getDataC4Xml()
        {
            // Built at most once between rebuilds. Outside old school it stays null.
            if (sourceC4Xml == null)
                if (oldSchool)
                    sourceC4Xml = C4XmlContext.getInstance().build(getDataCluster());
            
            return sourceC4Xml ;
        }


        private class DataFilterListener : DataFilter.Listener
        {
            private DataContext owner ;

            public DataFilterListener(DataContext owner)
            {
                this.owner = owner ;
            }

            /// <summary>
            /// Any filter change rebuilds the whole view.
            /// </summary>
            public void changed()
            {
                // handler for dataFilterListener events
                owner.rebuildSource();
            }
        }


        private abstract partial class Data
        {
            /// <summary>
            /// The owning context gives access to the mode, the validator, newDataCluster and
            /// rebuildSource.
            /// </summary>
            private DataContext owner ;

            protected string name ;
            protected object data ;
            protected bool loaded ;
            protected DataScopeChain chain ;
            protected DataCluster cluster ;
            protected string c4Xml ;
            /// <summary>
            /// Maps each original scope to the clone added to this entry's chain, so removeScope
            /// can find the clone from the original.
            /// </summary>
            protected Map scopes ;

            private DataSource.ChangeListener scopeListener ;

            private class ScopeListener : DataSource.ChangeListener
            {
                private Data owner ;

                public ScopeListener(Data owner)
                {
                    this.owner = owner ;
                }

                public void occurred(DataSource source, DataSource.ChangeEvent @event)
                {
                    // Scope changes matter only while this entry is loaded, because only then is
                    // it part of the view.
                    if (owner.getLoaded())
                    {
                        if (!owner.owner.oldSchool)
                            throw new java.lang.IllegalStateException("How did we get a scope in new school?");

                        owner.owner.rebuildSource();
                    }
                }
            }

            public Data(DataContext context, string name, object data)
            {
                this.owner = context ;
                this.scopeListener = new ScopeListener(this) ;
                this.name = name ;
                this.data = data;
                this.loaded = false ;
                // The chain starts with no root. In old school, initializeCluster later sets the
                // cluster as its root.
                this.chain = new DataScopeChain((DataSource)null, false) ;
                this.cluster = null ;
                this.c4Xml = null ;

                this.scopes = new HashMap() ;
            }

            public virtual string getName()
            {
                return name ;
            }

            public virtual object getData()
            {
                return data ;
            }

            public virtual bool getLoaded()
            {
                return loaded ;
            }

            public virtual DataScopeChain getChain()
            {
                return chain ;
            }

            public virtual DataCluster getCluster()
            {
                // A load failure is swallowed, and whatever cluster is set, possibly only partly
                // filled, is returned. Subclasses assign the cluster before reading, so later
                // calls do not try the read again.
                try
                {
                    initializeCluster() ;
                }
                catch (AppIOException)
                {
                    // Ignore
                }
                return cluster ;
            }

            public override string ToString()
            {
                // Built once from the cluster and then cached. DataCdm and DataC4Xml return their
                // source text instead.
                initializeC4Xml() ;
                return c4Xml ;
            }


            public virtual void addScope(DataScope scope, bool clone)
            {
                if (!owner.oldSchool)
                    throw new java.lang.IllegalStateException("Shouldn't be adding scopes in new school.");

                if (clone)
                {
                    DataScope clonie = new DataScope() ;

                    // The clone shares the original's matcher wire when the original port has a
                    // pin, and it gets its own copy of the model. Changes to the clone's model
                    // therefore do not reach the original.
                    if (scope.port("#MatcherPort").count() > 0)
                        clonie.port("#MatcherPort").connect(scope.port("#MatcherPort").pin(0).wire()) ;

                    if (scope.getModel() != null)
                        clonie.setModel((DataSet)scope.getModel().copy()) ;

                    scopes.put(scope, clonie);

                    chain.addScope(clonie);
                    // Listening on the clone makes later changes to it rebuild the view while this
                    // entry is loaded.
                    clonie.addListener(scopeListener);
                }
                else
                    chain.addScope(scope);
            }

            public virtual void removeScope(DataScope scope)
            {
                if (!owner.oldSchool)
                    throw new java.lang.IllegalStateException("Shouldn't be removing scopes in new school.");

                if (scopes.containsKey(scope))
                {
                    DataScope clonie = (DataScope)scopes.remove(scope);
                    clonie.removeListener(scopeListener);
                    chain.removeScope(clonie);
                }
                else
                    chain.removeScope(scope);
            }

            protected virtual void initializeCluster()
            {
                if (cluster == null)
                {
                    cluster = owner.newDataCluster(ContextBroker.infospace());
                }

                // The validator is reapplied on every call, so a validator set after creation
                // still reaches this cluster.
                cluster.setValidator(owner.validator);

                // In old school the cluster becomes the chain root, so the entry's scopes act on
                // its data.
                if (owner.oldSchool && chain.getRoot() != cluster)
                    chain.setRoot(cluster);
            }

            protected virtual void initializeC4Xml()
            {
                if (c4Xml == null)
                {
                    c4Xml = C4XmlContext.getInstance().build(getCluster());
                }
            }
        }
        
        private class DataP10 : Data
        {
            public DataP10(DataContext context, string name, string[] p10s)
                : base(context, name, p10s)
            {
            }

            /// <summary>
            /// The files are read into the new cluster on first use.
            /// </summary>
            protected override void initializeCluster()
            {
                if (cluster == null)
                {
                    base.initializeCluster();
                    // The base call has already assigned the cluster, so a failed read leaves it
                    // set. Data.getCluster swallows this exception.
                    try
                    {
                        context().newNavigator(cluster, (string[])data).readTo(cluster);
                    }
                    catch (java.io.IOException ex)
                    {
                        throw new AppIOException("Could not load data [" + name + "].", ex);
                    }
                }
                else
                    base.initializeCluster();
            }
        }
        
        private class DataCdm : Data
        {
            public DataCdm(DataContext context, string name, string cdm)
                : base(context, name, cdm)
            {
            }

            protected override void initializeCluster()
            {
                if (cluster == null)
                {
                    base.initializeCluster();
                    try
                    {
                        CdmContext.getInstance().load(cluster, (string)data);
                    }
                    catch (java.io.IOException ex)
                    {
                        throw new AppIOException("Could not load data [" + name + "].", ex);
                    }
                }
                else
                    base.initializeCluster();
            }

            protected override void initializeC4Xml()
            {
                // The given CDM text is returned as-is rather than built from the cluster.
                if (c4Xml == null)
                    c4Xml = (string)this.data ;
            }
        }
        
        private class DataC4Xml : Data
        {
            public DataC4Xml(DataContext context, string name, string c4Xml)
                : base(context, name, c4Xml)
            {
            }

            protected override void initializeCluster()
            {
                if (cluster == null)
                {
                    base.initializeCluster();
                    try
                    {
                        C4XmlContext.getInstance().load(cluster, (string)data);
                    }
                    catch (java.io.IOException ex)
                    {
                        throw new AppIOException("Could not load data [" + name + "].", ex);
                    }
                }
                else
                    base.initializeCluster();
            }

            protected override void initializeC4Xml()
            {
                // The given C4 XML is returned as-is rather than built from the cluster.
                if (c4Xml == null)
                    c4Xml = (string)this.data ;
            }
        }

        private class DataDataSource : Data
        {
            public DataDataSource(DataContext context, string name, DataSource ds)
                : base(context, name, ds)
            {
            }

            protected override void initializeCluster()
            {
                if (cluster == null)
                {
                    // A DataCluster given as data becomes this entry's cluster itself, not a copy.
                    // Any other DataSource gets a fresh cluster that adopts each of its content
                    // nodes.
                    if (data is DataCluster)
                    {
                        cluster = (DataCluster)data;
                        base.initializeCluster();
                    }
                    else
                    {
                        base.initializeCluster();
                        for (Iterator nodes = ((DataSource)data).content().iterator() ; nodes.hasNext() ; )
                        {
                            DataNode node = (DataNode)nodes.next() ;
                            cluster.adoptDataNode(node);
                        }
                    }
                }
            }
        }

        private class DataDataSourceNavigators : Data
        {
            public DataDataSourceNavigators(DataContext context, string name, DataSourceNavigator[] dsns)
                : base(context, name, dsns)
            {
            }

            protected override void initializeCluster()
            {
                if (cluster == null)
                {
                    base.initializeCluster();
                    try
                    {
                        // Navigators read into the same cluster in array order. An IOException
                        // stops the remaining ones and is rethrown as AppIOException.
                        DataSourceNavigator[] navigators = (DataSourceNavigator[])data;
                        for (int i = 0 ; i < navigators.Length ; i++)
                            navigators[i].readTo(cluster);
                    }
                    catch (java.io.IOException ex)
                    {
                        throw new AppIOException("Could not load data [" + name + "].", ex);
                    }
                }
                else
                    base.initializeCluster();
            }
        }
    }
}
