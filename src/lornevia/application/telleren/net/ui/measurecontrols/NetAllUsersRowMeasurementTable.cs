/*
 * Keeps a measurement table covering all users in step with the layer manager's model. update
 * registers listeners on the lesion manager, the layer manager model, and either series partition
 * nodes or displayed data views, then reloads every measurement. The nested listener reacts to two
 * model attributes: the deleted-graphics flag drops rows for the current data view, and a
 * user-visibility entry either reloads all rows or removes that user's rows. displayMeasurements
 * decides, for each annotation, from its visibility element whether it is shown.
 */
using System;
using java.util;
using java.lang;
using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.layercontrols;
using lornevia.application.mirror.ui.measurecontrols;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
namespace lornevia.application.telleren.net.ui.measurecontrols
{
    /// <summary>
    /// Measurement table listing every user's measurements, hiding or removing rows as layer
    /// visibility and deletion change.
    /// </summary>
    public class NetAllUsersRowMeasurementTable : NetOneUserRowMeasurementTable
    {
        /// <summary>
        /// Created once per table, so each call to update registers this same instance with the
        /// layer manager model.
        /// </summary>
        public StateChangeListener layerManagerModelSink;
        public NetAllUsersRowMeasurementTable(NetMeasureControlsCore core) : base(core)
        {
            layerManagerModelSink = new LayerManagerModelListener(this);
        }
        /// <summary>
        /// The "position" layout, which is the default preference, adds a position column before
        /// the user column.
        /// </summary>
        public override int[] getColumns()
        {
            // The preference is keyed by the MeasureControls class; any value other than
            // "position" (case ignored) picks the layout without a position column, e.g.
            // "Position" gives 13 columns and "compact" gives 12.
            string layout = Preference.getString(java.lang.Class.FromType(typeof(MeasureControls)),
                                                 "MeasureControlsLayout", "position");
            int[] columns;
            if (layout.Equals("position", StringComparison.OrdinalIgnoreCase))
            {
                columns = new int[]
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
                };
            }
            else
            {
                columns = new int[]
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
                  TableLayout.ColumnID.user   
                };
            }
            return columns;
        }
        /// <summary>
        /// Listeners are attached on each update; 2D lesions watch series partitions, other cases
        /// watch the displayed data views.
        /// </summary>
        public override void update()
        {
            ((NetMeasureControlsCore)core).getLesionManager().addListener(lesionChanged);
            // The layer manager is cast to Actor to reach its model DataSet, which holds the
            // activeGraphicsDeleted and userVisibility attributes the nested listener watches.
            DataSet layerManager = ((lornevia.core.Actor)((NetMeasureControlsCore)core).getLayerManager()).getModel();
            layerManager.addListener(layerManagerModelSink);
            if (core.lesions2D())
            {
                // A fresh list replaces the previous one on every call, so it holds only the
                // partition nodes returned by this call's getPartitions.
                seriesList = new ArrayList();
                ArrayList masterPartitionList = getPartitions();
                for (int i = 0;
                     i < masterPartitionList.size();
                     i++)
                {
                    Partition partition = (Partition)masterPartitionList.get(i);
                    DataNode p = partition.node();
                    seriesList.add(p);
                    ((DataSet)p).addListener(seriesChanged);
                }
            }
            else
            {
                // The displayed views come from the core each time; every view in the list gets
                // the dataViewChanged listener.
                dataViewList = core.getDisplayedDataViews();
                for (int i = 0;
                     i < dataViewList.size();
                     i++)
                {
                    DataView dataView = (DataView)dataViewList.get(i);
                    dataView.addListener(dataViewChanged);
                }
            }
            // The reload comes last, after every source for this mode has its listener attached.
            updateAllMeasurements();
        }
        public override bool displayMeasurements(DataSet graphicAnnotation)
        {
            // Annotations lacking the visibility element count as visible.
            string layerMeasurementVisibility = graphicAnnotation.getStringAt(lornevia.data.dicom.Dicom.graphicAnnotationVisibility, 0, "Y");
            // Case is ignored, so "y" also shows the annotation; "N", an empty string or any other
            // value hides it.
            return layerMeasurementVisibility.Equals("Y", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Removes the named user's rows, matching case exactly, and clears the RECIST line once
        /// per affected view.
        /// </summary>
        private void removeAllMeasurements(string userName)
        {
            ArrayList remove = new ArrayList();
            // Records each view whose RECIST line has already been cleared; e.g. three rows of one
            // user spread over two views lead to two clearRecistLine calls.
            ArrayList removeRenderers = new ArrayList();
            for (int i = 0;
                 i < rowList.size();
                 i++)
            {
                TableRow thisRow = (TableRow)rowList.get(i);
                Measurement thisMeasurement = thisRow.getMeasurement();
                if (thisMeasurement.getUserName().Equals(userName))
                {
                    remove.add(thisRow);
                    DataView dataView = thisMeasurement.getDataView();
                    if (!removeRenderers.contains(dataView))
                    {
                        removeRenderers.add(dataView);
                        VolumeRECISTMeasure.clearRecistLine(dataView);
                    }
                }
            }
            // Rows are collected first and removed afterwards so rowList is not changed while it
            // is being scanned.
            if (remove.size() > 0)
            {
                // The collected rows go to stopMeasurements while still in rowList, then are
                // removed, and the core refreshes the table only when at least one row was
                // dropped.
                stopMeasurements(remove);
                rowList.removeAll(remove);
                core.UpdateTable();
            }
        }
        private class LayerManagerModelListener : StateChangeListener
        {
            private NetAllUsersRowMeasurementTable owner;
            public virtual void occurred(object source, StateChangeEvent e)
            {
                // The source is cast to DataSet because update registers this listener only on the
                // layer manager model.
                DataSet model = (DataSet)source;
                for (int i = 0;
                     i < e.size();
                     i++)
                {
                    // One event may hold several changes, so each attribute change is checked
                    // separately.
                    if (e.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)e.get(i);
                        if (asc.tag() == LayerControls.Model.activeGraphicsDeleted)
                        {
                            // The deleted-graphics flag removes rows through the DataView overload
                            // of removeAllMeasurements for the current view; with no current view
                            // nothing is removed.
                            DataView dataView = owner.core.getCurrentDataView();
                            if (dataView != null)
                            {
                                owner.removeAllMeasurements(dataView);
                            }
                        }
                        if (asc.tag() == LayerControls.Model.userVisibility)
                        {
                            // The visibility entry holds the user name at index 0 and "Y" or "N"
                            // at index 1.
                            string userName = model.getStringAt(LayerControls.Model.userVisibility, 0, "");
                            // A missing index 1 defaults to "Y", so the branch reloads; e.g. an
                            // entry of "user1" and "N" removes user1's rows, while "user1" and "y"
                            // reloads everything.
                            bool visible = model.getStringAt(LayerControls.Model.userVisibility, 1, "Y").Equals("Y", StringComparison.OrdinalIgnoreCase);
                            if (visible)
                            {
                                // Showing a user reloads every measurement, since rows hidden
                                // earlier were removed from the table.
                                owner.updateAllMeasurements();
                            }
                            else
                            {
                                // The name from index 0 is passed as stored; a missing name reads
                                // as empty and removes only rows whose user name is exactly empty.
                                owner.removeAllMeasurements(userName);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Keeps the table so the listener can reach its core and its removal and reload
            /// methods.
            /// </summary>
            public LayerManagerModelListener(NetAllUsersRowMeasurementTable paramNetAllUsersRowMeasurementTable)
            {
                owner = paramNetAllUsersRowMeasurementTable;
            }
        }
    }
}
