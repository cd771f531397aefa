using java.util;

using lornevia.application.core.exceptions;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.data
{
    /// <summary>
    /// Loading of files, CDM and C4 XML into the primary cluster, the entries made for each kind
    /// of data, and the rebuilding of the combined source from the loaded entries.
    /// </summary>
    public partial class DataContext
    {
        /// <summary>
        /// Reads the P10 files, folders or DICOMDIRs through a navigator of the class set by
        /// setMoniker.
        /// </summary>
        public virtual void loadData(string[] items)
        {
            loadData(new DataSourceNavigator[] { newNavigator(getCluster(), items) });
        }

        public virtual void loadCDMData(string cdm)
        {
            DataCluster source = getCluster();

            if (data.containsKey(PRIMARY))
                ((Data)data.get(PRIMARY)).load();

            try
            {
                source.beginUpdate();
                CdmContext.getInstance().load(source, cdm);
            }
            catch (java.io.IOException ex)
            {
                throw new AppIOException("Could not load CDM data.", ex);
            }
            finally
            {
                source.endUpdate();
                rebuildSource();
            }
        }

        public virtual void loadC4XmlData(string c4Xml)
        {
            DataCluster source = getCluster();

            if (data.containsKey(PRIMARY))
                ((Data)data.get(PRIMARY)).load();

            try
            {
                source.beginUpdate();
                C4XmlContext.getInstance().load(source, c4Xml);
            }
            catch (java.io.IOException ex)
            {
                throw new AppIOException("Could not load C4 XML data.", ex);
            }
            finally
            {
                source.endUpdate();
                rebuildSource();
            }
        }

        /// <summary>
        /// Makes a navigator of the moniker's class over the given sources, reading into the
        /// cluster; a read failure is thrown, not handled.
        /// </summary>
        private DataSourceNavigator newNavigator(DataCluster cluster, string[] sources)
        {
            try
            {
                java.lang.Class[] types = new java.lang.Class[] {
                    java.lang.Class.FromType(typeof(DataCluster)),
                    java.lang.Class.FromType(typeof(DataSourceNavigator.ErrorHandler)),
                    java.lang.Class.FromType(typeof(string[])) };
                return (DataSourceNavigator)java.lang.Class.forName(naviker).getConstructor(types).newInstance(new object[] { cluster, null, sources });
            }
            catch (java.lang.Exception ex)
            {
                throw new AppIOException("Could not make navigator [" + naviker + "].", ex);
            }
        }

        /// <summary>
        /// File lists, navigators, data sources (clusters among them), CDM and C4 XML text each
        /// get their own kind of entry; text holding the old root tag only is CDM.
        /// </summary>
        private Data newData(string name, object data)
        {
            if (data is string[])
                return new DataP10(this, name, (string[])data);
            if (data is DataSourceNavigator[])
                return new DataDataSourceNavigators(this, name, (DataSourceNavigator[])data);
            if (data is DataSource)
                return new DataDataSource(this, name, (DataSource)data);
            if (data is string)
            {
                if (oldStyle((string)data))
                    return new DataCdm(this, name, (string)data);
                return new DataC4Xml(this, name, (string)data);
            }
            throw new AppIllegalArgumentException("DataContext cannot hold data [" + name + "] of type " + (data == null ? "null" : data.GetType().FullName) + ".");
        }

        /// <summary>
        /// The source holds the images at the head of the scope chain of every loaded entry, with
        /// their presentations; images no loaded entry holds any more are removed.
        /// </summary>
        private void rebuildSourceOldSchool()
        {
            DataViewlet viewlet = (DataViewlet)source;
            List images = new ArrayList();
            List states = new ArrayList();

            for (Iterator it = data.values().iterator() ; it.hasNext() ; )
            {
                Data dahta = (Data)it.next();
                DataSource head = dahta.getChain().getSource();
                if (!dahta.getLoaded() || head == null)
                    continue;

                for (Iterator nodes = head.content().iterator() ; nodes.hasNext() ; )
                {
                    DataNode image = (DataNode)nodes.next();
                    if (images.contains(image))
                        continue;
                    images.add(image);
                    states.add((head is PresentationMap) ? ((PresentationMap)head).presentation(image) : null);
                }
            }

            List gone = new ArrayList();
            for (Iterator it = viewlet.content().iterator() ; it.hasNext() ; )
            {
                DataNode image = (DataNode)it.next();
                if (!images.contains(image))
                    gone.add(image);
            }

            viewlet.beginUpdate();
            try
            {
                viewlet.remove(gone);
                viewlet.put(images, states);
            }
            finally
            {
                viewlet.endUpdate();
            }
        }

        /// <summary>
        /// The source holds the leaf nodes of every loaded cluster's patients that pass all
        /// filters in turn.
        /// </summary>
        private void rebuildSourceNewSchool()
        {
            DataSourceViewlet viewlet = (DataSourceViewlet)source;

            viewlet.beginUpdate();
            try
            {
                viewlet.clear();
                for (Iterator it = data.values().iterator() ; it.hasNext() ; )
                {
                    Data dahta = (Data)it.next();
                    DataCluster cluster = dahta.getLoaded() ? dahta.getCluster() : null;
                    if (cluster == null)
                        continue;

                    Collection nodes = cluster.getRoot().children();
                    for (Iterator f = filters.iterator() ; f.hasNext() ; )
                        nodes = ((DataFilter)f.next()).filter(nodes);

                    for (Iterator n = nodes.iterator() ; n.hasNext() ; )
                        addAllLeafNodes(viewlet, (DataNode)n.next());
                }
            }
            finally
            {
                viewlet.endUpdate();
            }
        }

        private abstract partial class Data
        {
            /// <summary>
            /// Builds the cluster on first use and marks the entry loaded; read failures are
            /// thrown as AppIOException.
            /// </summary>
            public virtual void load()
            {
                initializeCluster();
                loaded = true;
            }

            /// <summary>
            /// The cluster is kept, so a later load shows the same data again.
            /// </summary>
            public virtual void unload()
            {
                loaded = false;
            }

            protected DataContext context()
            {
                return owner;
            }
        }
    }
}
