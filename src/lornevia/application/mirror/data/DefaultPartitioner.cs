using lornevia.data.model;
using System;

namespace lornevia.application.mirror.data
{
    /// <summary>
    /// A DefaultPartitioner assigns every image series found in the DataSource to a unique Partition.
    /// Partitions in this class consist of a single series.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/mirror/data/Partitioner;")]
    public class DefaultPartitioner : lornevia.application.mirror.data.Partitioner 
    {

        /// <summary>The constant reviewOrder.</summary>
        [com.ms.vjsharp.cor.JavaFlags(28)]
        public static readonly lornevia.application.mirror.data.ReviewOrder reviewOrder = MirrorContext.reviewOrder;
        /// <summary>The member variable context.</summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public lornevia.application.mirror.data.MirrorContext context;
        /// <summary>The member variable imageComparator.</summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public java.util.Comparator imageComparator;
        /// <summary>The member variable partitions.</summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public java.util.List partitions;
        /// <summary>The member variable studyMap.</summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public java.util.Map studyMap;
        /// <summary>The member variable seriesMap.</summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public java.util.Map seriesMap;
        /// <summary>The member variable loader.</summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public lornevia.data.LoadMaster loader;

        /// <summary>
        /// Constructs a new DefaultPartitioner.
        /// </summary>
        /// <param name="context">the context</param>
        public DefaultPartitioner(lornevia.application.mirror.data.MirrorContext context)
        {
            // Series built before setImageComparator is called receive a null comparator.
            imageComparator = null;
            partitions = new java.util.ArrayList();
            studyMap = new java.util.HashMap();
            seriesMap = new java.util.HashMap();
            // Without a LoadMaster, series are still partitioned but nothing is queued for
            // background loading.
            loader = null;
            this.context = context;
        }

        /// <summary>
        /// This method sets a the LoadMaster needed to queue image
        /// series for background loading.
        /// </summary>
        /// <param name="loader">LoadMaster reference for background loading</param>
        public virtual void setLoadMaster(lornevia.data.LoadMaster loader)
        {
            this.loader = loader;
        }

        /// <summary>
        /// Returns an array of Partitions. The order of these Partitions corresponds to the order
        /// of images on MirrorViewers and MirrorPanels created by this class.
        /// </summary>
        /// <returns>array of Partions</returns>
        public virtual Partition[] getPartitions()
        {
            java.util.List tmpList = partitions;
            int size = partitions.size();
            // The array follows insertion order from addStudy and addSeries, which sets the viewer
            // order.
            Partition[] partitionArray = (Partition[])(object)(Partition[])tmpList.toArray(new Partition[size]);

            return partitionArray;
        }

        /// <summary>
        /// Returns an array of Studies. The order of these Studies corresponds to the order
        /// in which Studies appear in the vector of data nodes returned by
        /// DataSource.dicomContent().
        /// </summary>
        /// <returns>array of Study objects</returns>
        public virtual Study[] getStudies()
        {
            java.util.Collection tmpCol = studyMap.values();
            int size = studyMap.size();
            // The order comes from a HashMap, so it is not guaranteed to match insertion or any
            // sort.
            Study[] studyArray = (Study[])(object)(Study[])tmpCol.toArray(new Study[size]);

            return studyArray;
        }

        /// <summary>
        /// Returns an array of Series. The order of these Series corresponds to the order
        /// of images on MirrorViewers and MirrorPanels created by this class.
        /// </summary>
        /// <returns>array of Series</returns>
        public virtual Series[] getSeries()
        {
            java.util.Collection tmpCol = seriesMap.values();
            int size = seriesMap.size();
            // Taken from a HashMap, so the order can differ from that of getPartitions.
            Series[] seriesArray = (Series[])(object)(Series[])tmpCol.toArray(new Series[size]);

            return seriesArray;
        }

        /// <summary>
        /// Returns an array of DataNodes: Study nodes used to create valid Studies.
        /// This array is sorted according to the order in which Studies are sorted on
        /// MirrorViewers and MirrorPanels.
        /// </summary>
        /// <returns>DataNode[] array of DataNode objects - studies</returns>
        public virtual lornevia.data.model.DataNode[] getStudyNodes()
        {
            java.util.Set tmpCol = studyMap.keySet();
            int val = studyMap.size();
            // The order follows HashMap iteration, not the order in which studies were added.
            lornevia.data.model.DataNode[] nodes = (DataNode[])tmpCol.toArray(new DataNode[val]);
            return nodes;
        }

        /// <summary>
        /// Returns an array of DataNodes: Series nodes used to create valid Series objects.
        /// This array is sorted according to the order in which Series are sorted on
        /// MirrorViewers and MirrorPanels.
        /// </summary>
        /// <returns>DataNode[] array of DataNode objects - series</returns>
        public virtual lornevia.data.model.DataNode[] getSeriesNodes()
        {
            java.util.Set tmpCol = seriesMap.keySet();
            int val = seriesMap.size();
            lornevia.data.model.DataNode[] nodes = (DataNode[])tmpCol.toArray(new DataNode[val]);
            return nodes;
        }

        /// <summary>Get series for data node specified.</summary>
        /// <param name="node">series node specifying series to get</param>
        /// <returns>the series corresponding to the node specified</returns>
        public virtual lornevia.application.mirror.data.Series getSeries(lornevia.data.model.DataNode node)
        {
            lornevia.application.mirror.data.Series series = (lornevia.application.mirror.data.Series)seriesMap.get(node);
            return series;
        }

        /// <summary>Get study for data node specified.</summary>
        /// <param name="node">The data node specified</param>
        /// <returns>The Study with a study data node corresponding to the data node specified</returns>
        public virtual lornevia.application.mirror.data.Study getStudy(lornevia.data.model.DataNode node)
        {
            lornevia.application.mirror.data.Study study = (lornevia.application.mirror.data.Study)studyMap.get(node);
            return study;
        }

        /// <summary>Check for studies</summary>
        /// <param name="node">Data node of the studies containing the keyset</param>
        /// <returns>Boolean </returns>
        public virtual bool containsStudy(lornevia.data.model.DataNode node)
        {
            return studyMap.containsKey(node);
        }

        /// <summary>Contains series</summary>
        /// <param name="node">Data node for series</param>
        /// <returns>Boolean </returns>
        public virtual bool containsSeries(lornevia.data.model.DataNode node)
        {
            return seriesMap.containsKey(node);
        }

        /// <summary>
        /// Adds a study to this Partitioner.  The series are sorted according to the series sorting 
        /// criteria of this partitioner.
        /// </summary>
        /// <param name="node">a study DataNode</param>
        /// <returns>Study </returns>
        public virtual lornevia.application.mirror.data.Study addStudy(lornevia.data.model.DataNode node)
        {
            // Presentation-state series are looked up once per study and matched to each image
            // series by its UID.
            lornevia.data.model.DataEntity[] presentationEntities = node.select("dicom:Series[dicom:modality='PR']");
            // Structure sets are collected from the whole data source, not just this study, and
            // every series receives all of them.
            lornevia.data.model.DataEntity[] rtStructureEntities = this.findRtStructures();
            java.util.List seriesList = context.seriesList();
            java.util.ArrayList seriesForStudy = new java.util.ArrayList();
            java.util.Iterator iter = node.children().iterator();
            while (iter.hasNext())
            {
                lornevia.data.model.DataNode series = (lornevia.data.model.DataNode)iter.next();
                // Only image series that the context already lists are admitted; all other
                // children are skipped.
                if (this.isImageSeries(series) && seriesList.contains(series))
                {
                    string sInstanceUID = series.getStringAt(0x0020000e, 0, "");
                    DataNode presentation = lornevia.application.mirror.data.utilities.PresentationUtils.getMostRecentPRSeries(presentationEntities, sInstanceUID);
                    lornevia.application.mirror.data.Series herSeries = new lornevia.application.mirror.data.Series(context, reviewOrder, series, presentation, rtStructureEntities, imageComparator);
                    series.setAspect(context, 7, new java.lang.Integer(1));
                    // Series that yield no views are left out of the maps, partitions and load
                    // queue, and are not queued for loading.
                    if (herSeries.getViewCount() > 0)
                    {
                        seriesMap.put(series, herSeries);
                        seriesForStudy.add(herSeries);
                        partitions.add(herSeries);
                        if ((object)loader != null)
                        {
                            loader.queue(herSeries.imageSequence());
                        }
                    }
                }
            }
            // The same series list is passed twice, once as is and once as a separate copy, so the
            // two Study arguments do not share one list.
            lornevia.application.mirror.data.Study result = new lornevia.application.mirror.data.Study(context, node, seriesForStudy, new java.util.ArrayList(seriesForStudy));
            // Adding the same study node again replaces its Study, but its series stay in
            // partitions a second time.
            studyMap.put(node, result);
            return result;
        }
        /// <summary>
        /// Adds a series to this partitioner. The partitioner will try to figure
        /// out a study that contains this series and place the series inside that study.
        /// If there is no matching study then a study will be created with only this series in it.
        /// </summary>
        /// <param name="seriesNode">The data node of the series</param>
        public virtual void addSeries(lornevia.data.model.DataNode seriesNode)
        {
            // Series without image children are ignored entirely.
            if (this.isImageSeries(seriesNode))
            {
                DataNode studyNode = seriesNode.getParent();
                string studyInstanceUid = studyNode.getStringAt(0x0020000d, 0, "");
                lornevia.application.mirror.data.MirrorContext context_1 = this.context;
                lornevia.application.mirror.data.ReviewOrder reviewOrder_1 = reviewOrder;
                lornevia.data.model.DataNode seriesNode_1 = seriesNode;
                // This path attaches no presentation state and no structure sets, and it queues
                // nothing with the loader.
                lornevia.application.mirror.data.Series series = new lornevia.application.mirror.data.Series(context_1, reviewOrder_1, seriesNode_1, null, new lornevia.data.model.DataEntity[0], imageComparator);
                seriesNode.setAspect(context, 7, new java.lang.Integer(1));
                if (series.getViewCount() > 0)
                {
                    seriesMap.put(seriesNode, series);
                    partitions.add(series);
                    // The study is matched by Study Instance UID rather than by node, so a series
                    // whose parent node differs but shares a UID joins the existing study.
                    lornevia.application.mirror.data.Study study = this.getStudy(studyInstanceUid);
                    if (study == null)
                    {
                        // With no matching study, a new one is created containing only this
                        // series.
                        study = new Study(context_1, studyNode, new java.util.ArrayList(), new java.util.ArrayList());
                        studyMap.put(studyNode, study);
                    }
                    study.addPartition(series, series);
                }
            }
        }

        /// <summary>
        /// Searches the DataSource for any RTStructureSets
        /// </summary>
        /// <returns>DataEntity[] containing DataNodes corresponding to RTStructureSets, empty if there were none found</returns>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual lornevia.data.model.DataEntity[] findRtStructures()
        {
            lornevia.data.DataSource source = context.getSource();

            java.util.ArrayList rtStructures = new java.util.ArrayList();
            java.util.Iterator itr = source.dicomContent().iterator();
            while (itr.hasNext())
            {
                DataNode entity = (DataNode)itr.next();
                //Look for structures
                if (com.ms.vjsharp.lang.StringImpl.equals(lornevia.data.dicom.Dicom.RTStructureSet, entity.name()))
                {
                    lornevia.data.model.DataNode parent = entity.getParent();
                    // Several structure-set entries under one parent add that parent only once.
                    if (!rtStructures.contains(parent))
                    {
                        rtStructures.add(parent);
                    }
                }
            }
            java.util.ArrayList list = rtStructures;
            int val = rtStructures.size();
            return (DataEntity[])(object)(DataEntity[])list.toArray(new DataEntity[val]);
        }

        /// <summary>
        /// This method sets the comparator to be used by partitions to sort images.
        /// </summary>
        /// <param name="comparator">Comparator for comparing image nodes</param>
        public virtual void setImageComparator(java.util.Comparator comparator)
        {
            // This affects only series created after the call; existing series keep their
            // comparator.
            imageComparator = comparator;
        }
        /// <summary>
        /// This method removes all DataNodes from the partitioner.
        /// It is useful if a new series is going to be loaded.
        /// </summary>
        public virtual void clear()
        {
            // The loader and image comparator are kept, so a reloaded partitioner still queues and
            // sorts the same way.
            studyMap.clear();
            seriesMap.clear();
            partitions.clear();
        }

        /// <summary>
        /// Tests whether the series node has children that are images
        /// </summary>
        /// <param name="seriesNode">the data node of the series to be tested</param>
        /// <returns>bool true/false if the series node is an image series</returns>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual bool isImageSeries(lornevia.data.model.DataNode seriesNode)
        {
            bool imageSeries = false;
            // Only the first child is inspected, so a mixed series counts as an image series only
            // when an image comes first.
            if (seriesNode.children().size() > 0)
            {
                DataNode obj = (DataNode)seriesNode.children().get(0);
                if (com.ms.vjsharp.lang.StringImpl.equals(obj.name(), lornevia.data.dicom.Dicom.Image))
                {
                    imageSeries = true;
                }
            }
            return imageSeries;
        }

        private lornevia.application.mirror.data.Study getStudy(string studyInstanceUid)
        {
            // A linear scan returns the first study with a matching UID, or null if none match. An
            // empty UID matches any study node that also lacks the attribute.
            java.util.Iterator iterator = studyMap.entrySet().iterator();
            while (iterator.hasNext())
            {
                java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
                lornevia.data.model.DataNode node = (lornevia.data.model.DataNode)entry.getKey();
                if (com.ms.vjsharp.lang.StringImpl.equals(node.getStringAt(0x0020000d, 0, ""), studyInstanceUid))
                {
                    return (lornevia.application.mirror.data.Study)entry.getValue();
                }
            }
            return null;
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
