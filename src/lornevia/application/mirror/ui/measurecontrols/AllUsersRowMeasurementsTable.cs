/*
 * Keeps a measurement table that lists rows from every user, building on the one-user table it
 * extends. update subscribes to the lesion manager and to the layer manager's model, then watches
 * either each partition's series node (in 2D lesion mode) or one MPR image source per displayed
 * data view, and fills the table. clear undoes those subscriptions, stops each row's measurement
 * and empties the table, so the two methods are meant to be called as a pair. The nested
 * LayerModelListener turns layer model changes into per-user refreshes or removals.
 */
using System;
using java.util;

using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.layercontrols;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.measurecontrols
{
    public class AllUsersRowMeasurementsTable : OneUserRowMeasurementsTable
    {
        /// <summary>
        /// Created once in the constructor, so update and clear add and remove the same listener
        /// instance.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public StateChangeListener layerManagerModelSink;
        public AllUsersRowMeasurementsTable(MeasureControlsCore core)
          : base(core)
        {
            this.layerManagerModelSink = new AllUsersRowMeasurementsTable.LayerModelListener(this);
        }

        /// <summary>
        /// Listeners are registered before the first fill so that later changes are heard. Series
        /// listeners are added only in 2D lesion mode; otherwise one MPR image source is built for
        /// each displayed data view.
        /// </summary>
        public override void update()
        {
            this.core.getLesionManager().addListener(this.lesionChanged);
            DataSet model = ((Actor)this.core.getLayerManager()).getModel();
            model.addListener(this.layerManagerModelSink);
            if (this.core.lesions2D())
            {
                this.seriesList = new ArrayList();
                ArrayList partitions = this.getPartitions();
                for (int index = 0; index < partitions.size(); ++index)
                {
                    DataNode dataNode = ((Partition)partitions.get(index)).node();
                    this.seriesList.add(dataNode);
                    dataNode.addListener(this.seriesChanged);
                }
            }
            else
            {
                this.dataViewList = this.core.getDisplayedDataViews();
                for (int index = 0; index < this.dataViewList.size(); ++index)
                {
                    DataView dataView = (DataView)this.dataViewList.get(index);
                    OneUserRowMeasurementsTable.MPRImageSource mprImageSource = new OneUserRowMeasurementsTable.MPRImageSource(this, dataView);
                    this.mprImageSources.add(mprImageSource);
                }
            }
            this.updateAllMeasurements();
        }

        /// <summary>
        /// Stops every row's measurement before dropping the rows, then detaches from each series
        /// node and the lesion manager. Outside 2D mode it clears each MPR image source and
        /// replaces both lists with empty ones. The layer model listener is removed last, and then
        /// the core clears the displayed table.
        /// </summary>
        public override void clear()
        {
            for (int index = 0; index < this.rowList.size(); ++index)
            {
                TableRow tableRow = (TableRow)this.rowList.get(index);
                tableRow.getMeasurement().stop();
            }
            this.rowList.clear();
            for (int index = 0; index < this.seriesList.size(); ++index)
            {
                DataNode dataNode = (DataNode)this.seriesList.get(index);
                dataNode.removeListener(this.seriesChanged);
            }
            this.core.getLesionManager().removeListener(this.lesionChanged);
            if (!this.core.lesions2D())
            {
                for (int index = 0; index < this.mprImageSources.size(); ++index)
                {
                    OneUserRowMeasurementsTable.MPRImageSource mprImageSource = (OneUserRowMeasurementsTable.MPRImageSource)this.mprImageSources.get(index);
                    mprImageSource.clear();
                }
                this.dataViewList = new ArrayList();
                this.mprImageSources = new ArrayList();
            }
            DataSet model = ((Actor)this.core.getLayerManager()).getModel();
            model.removeListener(this.layerManagerModelSink);
            this.core.ClearTable();
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override bool displayMeasurements(DataSet graphicAnnotation)
        {
            // The flag sits at element 0 of that attribute and defaults to "Y", so an annotation
            // without it is displayed; any value other than "Y" (case ignored) hides its
            // measurements.
            return "Y".Equals(graphicAnnotation.getStringAt(537350145, 0, "Y"), StringComparison.OrdinalIgnoreCase);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int[] getColumns()
        {
            // The layout preference defaults to "position". When it holds that value (case
            // ignored), the table gets 13 columns with position placed just before user; otherwise
            // it gets the same 12 columns without position.
            return "position".Equals(Preference.getString(java.lang.Class.FromType(typeof(MeasureControls)), "MeasureControlsLayout", "position"), StringComparison.OrdinalIgnoreCase) ? new int[13]
            {
        TableLayout.ColumnID.studyDate,
        TableLayout.ColumnID.measurementType,
        TableLayout.ColumnID.label,
        TableLayout.ColumnID.seriesDescription,
        TableLayout.ColumnID.measurementValue,
        TableLayout.ColumnID.min,
        TableLayout.ColumnID.max,
        TableLayout.ColumnID.mean,
        TableLayout.ColumnID.diameter,
        TableLayout.ColumnID.perpendicular,
        TableLayout.ColumnID.height,
        TableLayout.ColumnID.position,
        TableLayout.ColumnID.user
            }
            : new int[12] { TableLayout.ColumnID.studyDate, TableLayout.ColumnID.measurementType, TableLayout.ColumnID.label, TableLayout.ColumnID.seriesDescription, TableLayout.ColumnID.measurementValue, TableLayout.ColumnID.min, TableLayout.ColumnID.max, TableLayout.ColumnID.mean, TableLayout.ColumnID.diameter, TableLayout.ColumnID.perpendicular, TableLayout.ColumnID.height, TableLayout.ColumnID.user };
        }

        /// <summary>
        /// Collects the rows whose measurement user name equals userName exactly (case-sensitive).
        /// The RECIST line of each affected data view is cleared once, even when several rows share
        /// that view. If no row matches, the method returns without stopping anything or refreshing
        /// the table.
        /// </summary>
        private void removeAllMeasurements(string userName)
        {
            ArrayList userRows = new ArrayList();
            ArrayList clearedDataViews = new ArrayList();
            for (int index = 0; index < this.rowList.size(); ++index)
            {
                TableRow tableRow = (TableRow)this.rowList.get(index);
                Measurement measurement = tableRow.getMeasurement();
                if (measurement.getUserName().Equals(userName))
                {
                    userRows.add(tableRow);
                    DataView dataView = measurement.getDataView();
                    if (!clearedDataViews.contains(dataView))
                    {
                        clearedDataViews.add(dataView);
                        VolumeRECISTMeasure.clearRecistLine(dataView);
                    }
                }
            }
            if (userRows.size() <= 0)
            {
                return;
            }
            this.stopMeasurements(userRows);
            this.rowList.removeAll(userRows);
            this.core.UpdateTable();
        }

        /// <summary>
        /// Runs the per-view refresh over the set that update built. That is the review view of
        /// each partition in 2D mode, or each displayed data view otherwise. The table is refreshed
        /// once at the end rather than once per view.
        /// </summary>
        private void updateAllMeasurements(string userName)
        {
            if (this.core.lesions2D())
            {
                for (int index = 0; index < this.seriesList.size(); ++index)
                {
                    DataNode dataNode = (DataNode)this.seriesList.get(index);
                    Partition partition = this.mirrorContext.getPartition(dataNode);
                    // A series node whose partition can no longer be found is skipped.
                    if (partition != null)
                    {
                        DataView dataView = partition.review();
                        this.updateAllMeasurements(dataView);
                    }
                }
            }
            else
            {
                for (int index = 0; index < this.dataViewList.size(); ++index)
                {
                    DataView dataView = (DataView)this.dataViewList.get(index);
                    this.updateAllMeasurements(dataView);
                }
            }
            this.core.UpdateTable();
        }

        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class LayerModelListener : StateChangeListener
        {
            private AllUsersRowMeasurementsTable table;
            /// <summary>
            /// Scans every change in the event and considers only attribute changes. The two tag
            /// checks are independent, so each change is tested against both.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                DataSet dataSet = (DataSet)source;
                for (int index = 0; index < e.size(); ++index)
                {
                    if (e.get(index) is AttributeStateChange)
                    {
                        AttributeStateChange stateChange = (AttributeStateChange)e.get(index);
                        if (stateChange.tag() == LayerControls.Model.activeGraphicsDeleted)
                        {
                            // Deleting active graphics removes measurements for the view currently
                            // shown; nothing happens when no view is current.
                            DataView displayedImage = this.table.core.getCurrentDataView();
                            if (displayedImage != null)
                            {
                                this.table.removeAllMeasurements(displayedImage);
                            }
                        }
                        if (stateChange.tag() == LayerControls.Model.userVisibility)
                        {
                            // Element 0 holds the user name and element 1 the visibility flag,
                            // which defaults to "Y". A "Y" in any case refreshes that user's
                            // measurements; anything else removes that user's rows. For example,
                            // values ("u1", "n") lead to removeAllMeasurements("u1").
                            string stringAt1 = dataSet.getStringAt(LayerControls.Model.userVisibility, 0, "");
                            if ("Y".Equals(dataSet.getStringAt(LayerControls.Model.userVisibility, 1, "Y"), StringComparison.OrdinalIgnoreCase))
                                this.table.updateAllMeasurements(stringAt1);
                            else
                                this.table.removeAllMeasurements(stringAt1);
                        }
                    }
                }
            }

            public LayerModelListener(AllUsersRowMeasurementsTable table)
            {
                this.table = table;
            }
        }
    }
}
