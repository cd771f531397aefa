/*
 * Builds and maintains a measurement table for one user: each row wraps a Measurement computed
 * from one graphic in an image's presentation, and rows are kept in sorted order in rowList.
 * update() subscribes to the lesion manager and the layer manager model. It then either watches
 * each partition's series (when core.lesions2D() is true) or creates an MPRImageSource for each
 * displayed data view, and finally rebuilds every row. The nested listener classes route lesion,
 * series, layer, image and calculation events back into updateRow, removeRow,
 * removeAllMeasurements and updateAllMeasurements. Those methods tell core which table line to
 * insert, update or remove, using the list index plus one header row. clear() undoes what update()
 * registers, so the two calls are meant to be paired.
 */
using System;
using lornevia.application.data.utilities;
using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.mirror.ui.measurecontrols {
    public class OneUserRowMeasurementsTable : MeasurementsTable, lornevia.data.model.Context {
        /// <summary>
        /// Integer keys passed to contains, sizeOf, getDataSetAt, getStringAt, getIntAt, setAt and
        /// remove to read or change presentations, annotations, graphics and images; the names give
        /// each key's role.
        /// </summary>
        private const int GRAPHIC_ANNOTATION_SEQUENCE = 0x00700001;
        private const int GRAPHIC_LAYER = 0x00700002;
        private const int GRAPHIC_OBJECT_SEQUENCE = 0x00700009;
        private const int LESION_NUMBER = 0x2001109B;
        private const int LAYER_MEASURE = 0x20075001;
        private const int IMAGE_POSITION = 0x00200032;
        private const int IMAGE_ORIENTATION = 0x00200037;
        private const int ROWS = 0x00280010;
        private const int COLUMNS = 0x00280011;
        private const int BITS_ALLOCATED = 0x00280100;
        private const int BITS_STORED = 0x00280101;
        private const int HIGH_BIT = 0x00280102;
        private const int PIXEL_REPRESENTATION = 0x00280103;
        /// <summary>
        /// Aspect ids: the first two are passed to getAspect with contextAspect to reach a
        /// graphic's image and presentation, and the last two are matched against AspectStateChange
        /// tags in SeriesChangedListener.
        /// </summary>
        private const int REFERENCED_IMAGE_ASPECT = 806;
        private const int REFERENCED_PRESENTATION_ASPECT = 807;
        private const int GRAPHIC_SELECTION_ASPECT = 5;
        private const int GRAPHIC_INDEX_ASPECT = 1;
        /// <summary>
        /// Measurement type codes chosen in addTableRow and matched in getTableRow and
        /// removeAllMeasurements; recalculatePETVolumeMeasurements tests the literal 2, which
        /// equals VOLUMETRIC_MEASUREMENT.
        /// </summary>
        private const int LESION_MEASUREMENT = 0;
        private const int CROSSHAIR_MEASUREMENT = 1;
        private const int VOLUMETRIC_MEASUREMENT = 2;
        private const int NON_TARGET_MEASUREMENT = 3;
        public java.util.ArrayList rowList;
        public TableLayout tableLayout;
        /// <summary>
        /// Key comparators for the current sort column, reloaded by sortTable and read by
        /// MeasurementsComparator on every comparison.
        /// </summary>
        private java.util.Comparator[] comparators;
        /// <summary>
        /// Filled only when core.lesions2D() is false, one entry per displayed data view, and
        /// emptied by clear() in that same mode.
        /// </summary>
        public java.util.ArrayList mprImageSources;
        /// <summary>
        /// Set from core.getActiveUserName() on each full rebuild; displayMeasurements only accepts
        /// annotations whose layer user info matches it, ignoring case.
        /// </summary>
        public string tableUserName;
        public lornevia.application.mirror.imaging.utilities.LesionManager.Listener lesionChanged;
        public readonly lornevia.data.model.StateChangeListener seriesChanged;
        public lornevia.data.model.StateChangeListener layerManagerModelSink;
        private readonly java.util.Comparator rowComparator;
        private readonly java.util.Comparator measurementsComparator;
        private lornevia.data.model.StateChangeListener imageChanged;
        private Measurement.Listener measurementListener;
        /// <summary>
        /// The listeners and comparators are created first because sortTable, called below, needs
        /// tableLayout, rowComparator and measurementsComparator to exist; rowList is still empty
        /// at that point, so the sort only loads comparators and refreshes the view.
        /// </summary>
        public OneUserRowMeasurementsTable(MeasureControlsCore core) : base(core) {
            lesionChanged = new LesionChangedListener(this);
            seriesChanged = new SeriesChangedListener(this);
            layerManagerModelSink = new LayerManagerModelListener(this);
            rowComparator = new RowComparator(this);
            measurementsComparator = new MeasurementsComparator(this);
            imageChanged = new ImageChangedListener(this);
            measurementListener = new MeasurementCalculatedListener(this);
            rowList = new java.util.ArrayList();
            mprImageSources = new java.util.ArrayList();
            int[] columnIds = getColumns();
            this.tableLayout = new TableLayout(columnIds);
            sortTable();
            tableUserName = "";
        }
        public virtual java.util.Comparator getMeasurementsComparator() {
            java.util.Comparator comparator = this.measurementsComparator;
            return comparator;
        }
        /// <summary>
        /// Runs the base disposal first, then clear() drops the rows and detaches every listener
        /// this table registered.
        /// </summary>
        public override void dispose() {
            base.dispose();
            clear();
        }
        /// <summary>
        /// Each measurement is stopped before its row is dropped, so no row outlives the list.
        /// Series listeners, the lesion listener and the layer model listener are removed again.
        /// MPR sources are cleared, and the view and source lists replaced, only outside 2D mode.
        /// seriesList itself is kept, and the next update() in 2D mode replaces it.
        /// </summary>
        public override void clear() {
            int i;
            TableRow row;
            for (i = 0; i < this.rowList.size(); i++) {
                row = (TableRow)rowList.get(i);
                row.getMeasurement().stop();
            }
            rowList.clear();
            int i2;
            lornevia.data.model.DataNode series;
            for (i2 = 0; i2 < this.seriesList.size(); i2++) {
                series = (lornevia.data.model.DataNode)seriesList.get(i2);
                series.removeListener(this.seriesChanged);
            }
            this.core.getLesionManager().removeListener(this.lesionChanged);
            int i3;
            MPRImageSource mprImageSource;
            if (!this.core.lesions2D()) {
                for (i3 = 0; i3 < this.mprImageSources.size(); i3++) {
                    mprImageSource = (MPRImageSource)mprImageSources.get(i3);
                    mprImageSource.clear();
                }
                this.dataViewList = new java.util.ArrayList();
                this.mprImageSources = new java.util.ArrayList();
            }
            lornevia.data.model.DataSet layerManagerModel = this.core.getLayerManager().getModel();
            layerManagerModel.removeListener(this.layerManagerModelSink);
            this.core.ClearTable();
        }
        /// <summary>
        /// Registers the lesion and layer model listeners that clear() removes. In 2D mode
        /// seriesList is rebuilt with one series per partition, each watched by seriesChanged.
        /// Otherwise an MPRImageSource is appended for each displayed view; this relies on clear()
        /// having replaced mprImageSources. The full rebuild at the end fills the rows.
        /// </summary>
        public override void update() {
            this.core.getLesionManager().addListener(this.lesionChanged);
            lornevia.data.model.DataSet layerManagerModel = this.core.getLayerManager().getModel();
            layerManagerModel.addListener(this.layerManagerModelSink);
            if (this.core.lesions2D()) {
                this.seriesList = new java.util.ArrayList();
                java.util.ArrayList partitions = getPartitions();
                for (int i = 0; i < partitions.size(); i++) {
                    Partition partition = (Partition)partitions.get(i);
                    lornevia.data.model.DataNode reviewSeries = partition.node();
                    this.seriesList.add(reviewSeries);
                    reviewSeries.addListener(this.seriesChanged);
                }
            } else {
                dataViewList = this.core.getDisplayedDataViews();
                for (int i = 0; i < dataViewList.size(); i++) {
                    lornevia.data.DataView dataView = (lornevia.data.DataView)dataViewList.get(i);
                    MPRImageSource mprImageSource = new MPRImageSource(this, dataView);
                    this.mprImageSources.add(mprImageSource);
                }
            }
            updateAllMeasurements();
        }
        /// <summary>
        /// One header row holding the column titles; getCellValue, getMeasurement and
        /// getTableRowIndex all offset by this value.
        /// </summary>
        public override int getNumberOfHeaderRows() {
            int headerRows = 1;
            return headerRows;
        }
        public override int getNumberOfHeaderColumns() {
            int headerColumns = 1;
            return headerColumns;
        }
        public override int getNumberOfColumns() {
            int columnCount = tableLayout.getNumberOfColumns();
            return columnCount;
        }
        /// <summary>
        /// The header only counts when there is data: 3 rows give 4, and 0 rows give 0, so an empty
        /// table shows no header either.
        /// </summary>
        public override int getNumberOfRows() {
            int rowCount;
            int measurementsCount = rowList.size();
            rowCount = measurementsCount != 0 ? measurementsCount + getNumberOfHeaderRows() : 0;
            return rowCount;
        }
        public override string getCellValue(int row, int col) {
            TableRow tableRow;
            string value;
            if (row == 0) {
                value = tableLayout.getColumnHeader(col);
            } else if (row <= rowList.size()) {
                tableRow = (TableRow)rowList.get(row - getNumberOfHeaderRows());
                value = tableLayout.getDisplayedValue(tableRow.getMeasurement(), col);
            } else {
                value = "--";
            }
            return value;
        }
        /// <summary>
        /// Rows are keyed by the data view they were built against. In 2D mode, with a non-MPR
        /// first image, that is the partition's review view, so the incoming view is mapped to it
        /// before the lookup. The row's table index is read before the row leaves rowList, so core
        /// removes the matching line. The RECIST line is cleared on the incoming view, not the
        /// review view.
        /// </summary>
        public virtual void removeRow(lornevia.data.DataView dataView, string layerId, int measurementType, int lesionNumber, string setID) {
            lornevia.data.DataView reviewDataView;
            Partition partition = null;
            // Only the image at position 0 decides whether the view is treated as MPR.
            if (this.core.lesions2D() == true && ImageUtils.isMPRImage(dataView.image(new lornevia.data.DataPoint(0))) == false) {
                lornevia.data.model.DataNode series = ImageUtils.getSeries(dataView);
                partition = mirrorContext.getPartition(series);
                reviewDataView = partition.review();
            } else {
                reviewDataView = dataView;
            }
            TableRow tableRow = this.getTableRow(measurementType, lesionNumber, layerId, reviewDataView, setID);
            if (tableRow != null) {
                VolumeRECISTMeasure.clearRecistLine(dataView);
                int rowIndex = this.getTableRowIndex(tableRow);
                tableRow.getMeasurement().stop();
                rowList.remove(tableRow);
                this.core.RemoveTableRow(rowIndex);
            }
        }
        /// <summary>
        /// Only stops the measurements; callers remove the rows from rowList themselves.
        /// </summary>
        public virtual void stopMeasurements(java.util.ArrayList tmpRowList) {
            for (int i = 0; i < tmpRowList.size(); i++) {
                TableRow row = (TableRow)tmpRowList.get(i);
                row.getMeasurement().stop();
            }
        }
        /// <summary>
        /// Handles added and modified lesions. In 2D mode a series with no partition is ignored.
        /// MPR images that fail validateMPRImage are skipped, which also leaves imageChanged
        /// listening for a later retry. updateExisting is true, so a matching row is recalculated
        /// rather than left as it was.
        /// </summary>
        public virtual void updateRow(lornevia.data.DataView dataView, lornevia.data.model.DataSet graphicAnnotation, lornevia.data.model.DataSet graphic) {
            lornevia.data.DataView reviewDataView;
            Partition partition = null;
            if (this.core.lesions2D() == true && ImageUtils.isMPRImage(dataView.image(new lornevia.data.DataPoint(0))) == false) {
                lornevia.data.model.DataNode series = ImageUtils.getSeries(dataView);
                partition = mirrorContext.getPartition(series);
                if (partition == null) {
                    return;
                }
                reviewDataView = partition.review();
            } else {
                reviewDataView = dataView;
            }
            // The graphic's referenced image and presentation are read through the context
            // aspects, not taken from the view, so the row is computed from the image the graphic
            // points to.
            lornevia.data.model.DataNode image = (lornevia.data.model.DataNode)graphic.getAspect(contextAspect, REFERENCED_IMAGE_ASPECT);
            if (ImageUtils.isMPRImage(image) == true && this.validateMPRImage(image) == false) {
                return;
            }
            lornevia.data.model.DataNode presentation = (lornevia.data.model.DataNode)graphic.getAspect(contextAspect, REFERENCED_PRESENTATION_ASPECT);
            String setID = this.core.getSetID(image);
            this.addTableRow(image, presentation, graphicAnnotation, graphic, partition, reviewDataView, setID, true);
        }
        /// <summary>
        /// Walks every position 0 to length(0) - 1 and scans each image with its presentation.
        /// Existing rows are not cleared here; addTableRow is called with updateExisting false, so
        /// rows already present are kept unchanged.
        /// </summary>
        public virtual void updateAllMeasurements(lornevia.data.DataView dataView) {
            VolumeRECISTMeasure.clearRecistLine(dataView);
            for (int position = 0; position < dataView.length(0); position++) {
                lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(position));
                lornevia.data.model.DataNode presentation = dataView.presentation(image);
                this.updateAllMeasurements(dataView, image, presentation);
            }
        }
        /// <summary>
        /// Used once an MPR image becomes valid: only the first view in dataViewList that contains
        /// the image is rescanned, because of the break.
        /// </summary>
        public virtual void updateAllMeasurements(lornevia.data.model.DataNode image) {
            for (int i = 0; i < dataViewList.size(); i++) {
                lornevia.data.DataView dataView = (lornevia.data.DataView)dataViewList.get(i);
                if (dataView.contains(image) == true) {
                    lornevia.data.model.DataNode presentation = dataView.presentation(image);
                    this.updateAllMeasurements(dataView, image, presentation);
                    break;
                }
            }
        }
        /// <summary>
        /// Every annotation in GRAPHIC_ANNOTATION_SEQUENCE that passes displayMeasurements is
        /// searched. Every graphic in it carrying LESION_NUMBER is offered to addTableRow, which
        /// still decides whether it is a lesion, crosshair, non-target or contour. Invalid MPR
        /// images are skipped until imageChanged reports them valid.
        /// </summary>
        public virtual void updateAllMeasurements(lornevia.data.DataView dataView, lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation) {
            if (ImageUtils.isMPRImage(image) == true && this.validateMPRImage(image) == false) {
                return;
            }
            String setID = this.core.getSetID(image);
            if (presentation.contains(GRAPHIC_ANNOTATION_SEQUENCE) == true) {
                for (int i = 0; i < presentation.sizeOf(GRAPHIC_ANNOTATION_SEQUENCE); i++) {
                    lornevia.data.model.DataSet graphicAnnotation = presentation.getDataSetAt(GRAPHIC_ANNOTATION_SEQUENCE, i);
                    if (displayMeasurements(graphicAnnotation) == false) {
                        continue;
                    }
                    for (int j = 0; j < graphicAnnotation.sizeOf(GRAPHIC_OBJECT_SEQUENCE, 0); j++) {
                        lornevia.data.model.DataSet graphic = graphicAnnotation.getDataSetAt(GRAPHIC_OBJECT_SEQUENCE, j);
                        if (graphic.contains(LESION_NUMBER) == true) {
                            this.addTableRow(image, presentation, graphicAnnotation, graphic, null, dataView, setID, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// An image that fails isValidMPRImage gets imageChanged attached and is rejected for now.
        /// A valid image is accepted only when its source view holds as many images as expected.
        /// That count is the source series' child count, or the partition's review length when a
        /// partition exists. For example, 120 children with a 100-image review needs a source view
        /// of length 100.
        /// </summary>
        private bool validateMPRImage(lornevia.data.model.DataNode image) {
            if (this.isValidMPRImage(image) == false) {
                image.addListener(this.imageChanged);
                return false;
            } else {
                lornevia.data.DataView sourceDataView = DataModelUtil.getSourceDataViewFromImage(image);
                lornevia.data.model.DataNode sourceSeries = DataModelUtil.getSourceSeriesFromImage(image);
                if (sourceSeries == null) {
                    return false;
                }
                int size = sourceSeries.children().size();
                Partition partition = mirrorContext.getPartition(sourceSeries);
                if (partition != null) {
                    size = partition.review().length(0);
                }
                if (sourceSeries == null || sourceDataView.length(0) != size) {
                    return false;
                } else {
                    return true;
                }
            }
        }
        /// <summary>
        /// Full rebuild: the displayed table is cleared and every row stopped and dropped before
        /// the user name is reloaded. With no input the table stays empty. In 2D mode each series'
        /// partition review view is scanned and series without a partition are skipped; otherwise
        /// each view in dataViewList is scanned. The table is refreshed once at the end.
        /// </summary>
        public virtual void updateAllMeasurements() {
            this.core.ClearTable();
            this.stopMeasurements(this.rowList);
            this.rowList.clear();
            this.tableUserName = this.core.getActiveUserName();
            if (!this.core.hasInput()) {
                return;
            }
            lornevia.data.DataView dataView;
            if (this.core.lesions2D()) {
                for (int i = 0; i < this.seriesList.size(); i++) {
                    lornevia.data.model.DataNode series = (lornevia.data.model.DataNode)seriesList.get(i);
                    Partition partition = mirrorContext.getPartition(series);
                    if (partition != null) {
                        dataView = partition.review();
                        updateAllMeasurements(dataView);
                    }
                }
            } else {
                for (int i = 0; i < this.dataViewList.size(); i++) {
                    dataView = (lornevia.data.DataView)dataViewList.get(i);
                    updateAllMeasurements(dataView);
                }
            }
            this.core.UpdateTable();
        }
        /// <summary>
        /// Matching rows are collected first and removed afterwards, so rowList is not changed
        /// while it is being walked. Rows match by Equals on the data view, after the same
        /// review-view mapping as removeRow. The RECIST line is cleared and the table refreshed
        /// only when at least one row was removed.
        /// </summary>
        public virtual void removeAllMeasurements(lornevia.data.DataView dataView) {
            java.util.ArrayList rows = new java.util.ArrayList();
            lornevia.data.DataView reviewDataView;
            Partition partition = null;
            if (this.core.lesions2D() == true && ImageUtils.isMPRImage(dataView.image(new lornevia.data.DataPoint(0))) == false) {
                lornevia.data.model.DataNode series = ImageUtils.getSeries(dataView);
                partition = mirrorContext.getPartition(series);
                reviewDataView = partition.review();
            } else {
                reviewDataView = dataView;
            }
            for (int i = 0; i < this.rowList.size(); i++) {
                TableRow tableRow = (TableRow)rowList.get(i);
                Measurement measurement = tableRow.getMeasurement();
                if (measurement.getDataView().Equals(reviewDataView)) {
                    rows.add(tableRow);
                }
            }
            if (rows.size() > 0) {
                stopMeasurements(rows);
                this.rowList.removeAll(rows);
                VolumeRECISTMeasure.clearRecistLine(reviewDataView);
                this.core.UpdateTable();
            }
        }
        /// <summary>
        /// Same mapping and two-pass removal as the single-argument overload, but a row must also
        /// match the measurement type and the user name exactly. The table is refreshed even when
        /// nothing matched, and no RECIST line is cleared here.
        /// </summary>
        public virtual void removeAllMeasurements(lornevia.data.DataView dataView, string userName, int measurementType) {
            java.util.ArrayList rows = new java.util.ArrayList();
            lornevia.data.DataView reviewDataView;
            Partition partition = null;
            if (this.core.lesions2D() == true && ImageUtils.isMPRImage(dataView.image(new lornevia.data.DataPoint(0))) == false) {
                lornevia.data.model.DataNode series = ImageUtils.getSeries(dataView);
                partition = mirrorContext.getPartition(series);
                reviewDataView = partition.review();
            } else {
                reviewDataView = dataView;
            }
            for (int i = 0; i < this.rowList.size(); i++) {
                TableRow tableRow = (TableRow)rowList.get(i);
                Measurement measurement = tableRow.getMeasurement();
                if (measurement.getDataView().Equals(reviewDataView) && measurement.getMeasurementType() == measurementType && measurement.getUserName().Equals(userName) == true) {
                    rows.add(tableRow);
                }
            }
            this.stopMeasurements(rows);
            this.rowList.removeAll(rows);
            this.core.UpdateTable();
        }
        /// <summary>
        /// The graphic is classified in a fixed order: lesion, crosshair, non-target, then contour.
        /// The first test that passes sets the type, and a graphic matching none adds nothing.
        /// Contours take their number from ContourUtils.getContourNumber; the other types read
        /// LESION_NUMBER. A missing layer key gives an empty layer id.
        /// </summary>
        public virtual void addTableRow(lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation, lornevia.data.model.DataSet graphicAnnotation, lornevia.data.model.DataSet graphic, Partition partition, lornevia.data.DataView dataView, String setID, bool updateExisting) {
            LayerManager layerManager = this.core.getLayerManager();
            int measurementType = -1;
            int lesionNumber = 0;
            String layerId = graphicAnnotation.getStringAt(GRAPHIC_LAYER, 0, "");
            if (ContourUtils.isLesion(graphicAnnotation, graphic) == true) {
                measurementType = LESION_MEASUREMENT;
                lesionNumber = graphic.getIntAt(LESION_NUMBER, 0);
            } else if (ContourUtils.isCrosshair(graphicAnnotation, graphic) == true) {
                measurementType = CROSSHAIR_MEASUREMENT;
                lesionNumber = graphic.getIntAt(LESION_NUMBER, 0);
            } else if (ContourUtils.isNonTarget(graphicAnnotation, graphic) == true) {
                measurementType = NON_TARGET_MEASUREMENT;
                lesionNumber = graphic.getIntAt(LESION_NUMBER, 0);
            } else if (ContourUtils.isContour(graphicAnnotation, graphic) == true) {
                measurementType = VOLUMETRIC_MEASUREMENT;
                lesionNumber = ContourUtils.getContourNumber(graphic);
            } else {
                return;
            }
            // A row is identified by type, number, layer id, data view and set id, so the same
            // lesion on another view or set gets its own row.
            TableRow tableRow = this.getTableRow(measurementType, lesionNumber, layerId, dataView, setID);
            if (tableRow == null) {
                // The listener is attached before calculating. If calculation reports completion
                // at once, the row is not yet in rowList, so the listener finds nothing; the
                // InsertTableRow below still shows the computed row.
                Measurement measurement = new Measurement(this.core.getLesionManager(), measurementType, layerId, layerManager.getLayerName(layerId), layerManager.getUserInfo(layerId), lesionNumber, setID, dataView);
                measurement.addListener(measurementListener);
                measurement.calculateMeasurements(image, presentation, graphicAnnotation, graphic);
                tableRow = new TableRow(partition, measurement);
                // Inserting at the computed index keeps rowList sorted, so no full resort is
                // needed and core only inserts one line.
                int rowIndex = this.calculateRowIndex(tableRow);
                rowList.add(rowIndex, tableRow);
                this.core.InsertTableRow(this.getTableRowIndex(tableRow));
            } else if (updateExisting == true) {
                Measurement measurement = tableRow.getMeasurement();
                measurement.calculateMeasurements(image, presentation, graphicAnnotation, graphic);
                this.core.UpdateTableRow(this.getTableRowIndex(tableRow));
            }
        }
        /// <summary>
        /// Linear search returning the first match. The data view is compared by reference, while
        /// the layer id and set id are compared with Equals. Null means no row exists yet.
        /// </summary>
        private TableRow getTableRow(int measurementType, int lesionNumber, String layerId, lornevia.data.DataView dataView, String setID) {
            for (int i = 0; i < rowList.size(); i++) {
                TableRow tableRow = (TableRow)rowList.get(i);
                Measurement measurement = tableRow.getMeasurement();
                if (measurement.getDataView() == dataView && measurement.getMeasurementType() == measurementType && measurement.getLesionNumber() == lesionNumber && measurement.getLayerId().Equals(layerId) == true && measurement.getSetId().Equals(setID)) {
                    return tableRow;
                }
            }
            return null;
        }
        /// <summary>
        /// Keeps ASCII letters and drops everything else, so "P T-1" becomes "PT".
        /// </summary>
        private String removeNonValidCharacters(String inputString) {
            java.lang.StringBuffer modalityStr = new java.lang.StringBuffer();
            char ch;
            for (int i = 0; i < inputString.Length; i++) {
                ch = inputString[i];
                if (ch == 'T' || (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z')) {
                    modalityStr.append(ch);
                }
            }
            return modalityStr.ToString();
        }
        /// <summary>
        /// Shows an annotation only when its layer's user info equals tableUserName ignoring case
        /// and its LAYER_MEASURE value is "Y" ignoring case. A missing LAYER_MEASURE counts as "Y",
        /// while "n" hides the annotation.
        /// </summary>
        public virtual bool displayMeasurements(lornevia.data.model.DataSet graphicAnnotation) {
            String layerId = graphicAnnotation.getStringAt(GRAPHIC_LAYER, 0, "");
            String displayed = graphicAnnotation.getStringAt(LAYER_MEASURE, 0, "Y");
            if (String.Equals(this.core.getLayerManager().getUserInfo(layerId), this.tableUserName, StringComparison.OrdinalIgnoreCase) && String.Equals(displayed, "Y", StringComparison.OrdinalIgnoreCase)) {
                return true;
            } else {
                return false;
            }
        }
        /// <summary>
        /// Converts a table line to a list index by removing the header offset; an index at or past
        /// the end of rowList gives null.
        /// </summary>
        public override Measurement getMeasurement(int row) {
            int index = row - getNumberOfHeaderRows();
            if (index < rowList.size()) {
                TableRow tableRow = (TableRow)rowList.get(index);
                return tableRow.getMeasurement();
            } else {
                return null;
            }
        }
        /// <summary>
        /// The MeasureControlsLayout preference defaults to "position", which adds the position
        /// column as a twelfth column; any other value gives the first eleven only.
        /// </summary>
        public virtual int[] getColumns() {
            String layout = Preference.getString(java.lang.Class.FromType(typeof(MeasureControls)), "MeasureControlsLayout", "position");
            int[] ids;
            if (String.Equals(layout, "position", StringComparison.OrdinalIgnoreCase)) {
                ids = new int[]{TableLayout.ColumnID.studyDate, TableLayout.ColumnID.measurementType, TableLayout.ColumnID.label, TableLayout.ColumnID.seriesDescription, TableLayout.ColumnID.measurementValue, TableLayout.ColumnID.min, TableLayout.ColumnID.max, TableLayout.ColumnID.mean, TableLayout.ColumnID.diameter, TableLayout.ColumnID.perpendicular, TableLayout.ColumnID.height, TableLayout.ColumnID.position};
            } else {
                ids = new int[]{TableLayout.ColumnID.studyDate, TableLayout.ColumnID.measurementType, TableLayout.ColumnID.label, TableLayout.ColumnID.seriesDescription, TableLayout.ColumnID.measurementValue, TableLayout.ColumnID.min, TableLayout.ColumnID.max, TableLayout.ColumnID.mean, TableLayout.ColumnID.diameter, TableLayout.ColumnID.perpendicular, TableLayout.ColumnID.height};
            }
            return ids;
        }
        /// <summary>
        /// Comparators are reloaded for the current sort column before sorting, and
        /// calculateRowIndex depends on rowList staying sorted by this same rule afterwards.
        /// </summary>
        public override void sortTable() {
            comparators = tableLayout.getComparators(sortColumnIndex);
            java.util.Collections.sort(rowList, rowComparator);
            this.core.UpdateTable();
        }
        /// <summary>
        /// Nothing is recalculated when "SUVMgrIsValid" is bound to "false" (ignoring case); an
        /// unbound or other value lets each volumetric row whose source modality is "PT"
        /// recalculate.
        /// </summary>
        public override void recalculatePETVolumeMeasurements() {
            if (ContextBroker.isBound("SUVMgrIsValid")) {
                String value = ((String)ContextBroker.bindToObject("SUVMgrIsValid"));
                if (String.Equals(value, "false", StringComparison.OrdinalIgnoreCase)) {
                    return;
                }
            }
            for (int i = 0; i < rowList.size(); i++) {
                TableRow tableRow = (TableRow)rowList.get(i);
                Measurement measurement = tableRow.getMeasurement();
                if (measurement.getMeasurementType() == 2 && String.Equals(measurement.getSourceSeriesModality(), "PT", StringComparison.OrdinalIgnoreCase)) {
                    measurement.recalculate();
                }
            }
        }
        private int getTableRowIndex(TableRow row) {
            int index = rowList.indexOf(row) + getNumberOfHeaderRows();
            return index;
        }
        /// <summary>
        /// An image counts as valid only when all eight keys are present and ROWS and COLUMNS are
        /// each above 2; a missing size reads as 0. invalidateMPRImages sets both sizes to 2 and
        /// removes the bit keys, so such an image fails here until it is rewritten.
        /// </summary>
        private bool isValidMPRImage(lornevia.data.model.DataNode image) {
            if (image.contains(IMAGE_POSITION) && image.contains(IMAGE_ORIENTATION) && image.contains(ROWS) && image.contains(COLUMNS) && image.contains(BITS_ALLOCATED) && image.contains(BITS_STORED) && image.contains(HIGH_BIT) && image.contains(PIXEL_REPRESENTATION) && image.getIntAt(ROWS, 0, 0) > 2 && image.getIntAt(COLUMNS, 0, 0) > 2) {
                return true;
            } else {
                return false;
            }
        }
        /// <summary>
        /// Returns the first index whose row sorts strictly after the new one, or the list size.
        /// With sort keys [1, 3, 5], a new 3 goes to index 2, after the existing 3, so equal rows
        /// keep their insertion order.
        /// </summary>
        private int calculateRowIndex(TableRow row) {
            int index;
            for (index = 0; index < rowList.size(); index++) {
                TableRow compareRow = (TableRow)rowList.get(index);
                // compare index and given row
                if (rowComparator.compare(compareRow, row) > 0) {
                    return index;
                }
            }
            return rowList.size();
        }
        /// <summary>
        /// Links one displayed MPR data view to the source data view its first image was built
        /// from, and reacts when that source changes.
        /// </summary>
        public class MPRImageSource {
            private OneUserRowMeasurementsTable table;
            private lornevia.data.DataView sourceDataView;
            private lornevia.data.DataView dataView;
            private lornevia.data.DataSource.ChangeListener sourceDataViewChanged;
            private class SourceDataViewChangedListener : lornevia.data.DataSource.ChangeListener {
                private MPRImageSource source;
                /// <summary>
                /// A non-empty source view triggers a rescan of the MPR view; an empty one removes
                /// its rows and invalidates its images.
                /// </summary>
                public virtual void occurred(lornevia.data.DataSource source, lornevia.data.DataSource.ChangeEvent @event) {
                    if (this.source.sourceDataView.length(0) > 0) {
                        this.source.updateMPRMeasurements();
                    } else {
                        this.source.clearMPRMeasurements();
                    }
                }
                public SourceDataViewChangedListener(MPRImageSource source) {
                    this.source = source;
                }
            }
            /// <summary>
            /// The source view is taken from the image at position 0. If it is already empty, the
            /// MPR images are invalidated at once, so validateMPRImage rejects them until they are
            /// rebuilt.
            /// </summary>
            public MPRImageSource(OneUserRowMeasurementsTable table, lornevia.data.DataView dataView) {
                this.table = table;
                sourceDataViewChanged = new SourceDataViewChangedListener(this);
                this.dataView = dataView;
                lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(0));
                sourceDataView = DataModelUtil.getSourceDataViewFromImage(image);
                this.sourceDataView.addListener(sourceDataViewChanged);
                if (sourceDataView.length(0) == 0) {
                    this.invalidateMPRImages();
                }
            }
            /// <summary>
            /// Detaches the source listener and removes imageChanged from every image of the MPR
            /// view, undoing what validateMPRImage may have attached.
            /// </summary>
            public virtual void clear() {
                this.sourceDataView.removeListener(sourceDataViewChanged);
                for (int i = 0; i < dataView.length(0); i++) {
                    lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(i));
                    image.removeListener(this.table.imageChanged);
                }
            }
            /// <summary>
            /// Rescans only when the source view holds the expected number of images: the source
            /// series' child count, or the partition's review length when one exists. This is the
            /// same count rule validateMPRImage uses.
            /// </summary>
            private void updateMPRMeasurements() {
                lornevia.data.model.DataNode image = sourceDataView.image(new lornevia.data.DataPoint(0));
                lornevia.data.model.DataNode sourceSeries = DataModelUtil.getSeriesFromImage(image);
                int size = sourceSeries.children().size();
                Partition partition = this.table.mirrorContext.getPartition(sourceSeries);
                if (partition != null) {
                    size = partition.review().length(0);
                }
                if (sourceDataView.length(0) == size) {
                    table.updateAllMeasurements(this.dataView);
                }
            }
            /// <summary>
            /// Rows go first, through removeAllMeasurements, and then the images are marked invalid
            /// so a later scan skips them.
            /// </summary>
            private void clearMPRMeasurements() {
                table.removeAllMeasurements(dataView);
                this.invalidateMPRImages();
            }
            /// <summary>
            /// Each image loses its bit keys and gets a 2 by 2 size, which fails isValidMPRImage
            /// because both sizes must exceed 2. imageChanged is then detached, so only a later
            /// validateMPRImage call starts listening again.
            /// </summary>
            private void invalidateMPRImages() {
                for (int i = 0; i < dataView.length(0); i++) {
                    lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(i));
                    image.beginUpdate();
                    image.remove(BITS_STORED);
                    image.remove(BITS_ALLOCATED);
                    image.remove(HIGH_BIT);
                    image.remove(PIXEL_REPRESENTATION);
                    image.setAt(ROWS, 0, 2);
                    image.setAt(COLUMNS, 0, 2);
                    image.endUpdate();
                    image.removeListener(this.table.imageChanged);
                }
            }
        }
        /// <summary>
        /// Maps lesion events to table changes. Added and modified events go to updateRow, removal
        /// to removeRow, removal of all to the filtered removeAllMeasurements, and a change to all
        /// to a full rebuild; any other event type is ignored.
        /// </summary>
        private class LesionChangedListener : lornevia.application.mirror.imaging.utilities.LesionManager.Listener {
            private OneUserRowMeasurementsTable table;
            public virtual void occurred(lornevia.application.mirror.imaging.utilities.LesionManager.LesionEvent e) {
                if (e is lornevia.application.mirror.imaging.utilities.LesionManager.LesionAddedEvent) {
                    lornevia.application.mirror.imaging.utilities.LesionManager.LesionAddedEvent addedEvent = (lornevia.application.mirror.imaging.utilities.LesionManager.LesionAddedEvent)e;
                    table.updateRow(addedEvent.getDataView(), addedEvent.getGraphicAnnotation(), addedEvent.getGraphic());
                } else if (e is lornevia.application.mirror.imaging.utilities.LesionManager.LesionModifiedEvent) {
                    lornevia.application.mirror.imaging.utilities.LesionManager.LesionModifiedEvent modifiedEvent = (lornevia.application.mirror.imaging.utilities.LesionManager.LesionModifiedEvent)e;
                    table.updateRow(modifiedEvent.getDataView(), modifiedEvent.getGraphicAnnotation(), modifiedEvent.getGraphic());
                } else if (e is lornevia.application.mirror.imaging.utilities.LesionManager.LesionRemovedEvent) {
                    lornevia.application.mirror.imaging.utilities.LesionManager.LesionRemovedEvent removedEvent = (lornevia.application.mirror.imaging.utilities.LesionManager.LesionRemovedEvent)e;
                    table.removeRow(removedEvent.getDataView(), removedEvent.getLayerId(), removedEvent.getMeasurementType(), removedEvent.getLesionNumber(), removedEvent.getSetID());
                } else if (e is lornevia.application.mirror.imaging.utilities.LesionManager.LesionAllRemovedEvent) {
                    lornevia.application.mirror.imaging.utilities.LesionManager.LesionAllRemovedEvent allRemovedEvent = (lornevia.application.mirror.imaging.utilities.LesionManager.LesionAllRemovedEvent)e;
                    table.removeAllMeasurements(allRemovedEvent.getDataView(), allRemovedEvent.getUserName(), allRemovedEvent.getMeasurementType());
                } else if (e is lornevia.application.mirror.imaging.utilities.LesionManager.LesionAllChangedEvent) {
                    table.updateAllMeasurements();
                }
            }
            public LesionChangedListener(OneUserRowMeasurementsTable table) {
                this.table = table;
            }
        }
        /// <summary>
        /// Any aspect change made in the table's mirrorContext with the selection or index tag
        /// triggers a full rebuild. The loop does not stop after a match, so each matching change
        /// in one event causes its own rebuild.
        /// </summary>
        private class SeriesChangedListener : lornevia.data.model.StateChangeListener {
            private OneUserRowMeasurementsTable table;
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                for (int i = 0; i < e.size(); i++) {
                    if (e.get(i) is lornevia.data.model.AspectStateChange) {
                        lornevia.data.model.AspectStateChange stateChange = (lornevia.data.model.AspectStateChange)e.get(i);
                        int tag = stateChange.tag();
                        if ((object)stateChange.context() == (object)this.table.mirrorContext) {
                            if (tag == GRAPHIC_SELECTION_ASPECT || tag == GRAPHIC_INDEX_ASPECT) {
                                this.table.updateAllMeasurements();
                            }
                        }
                    }
                }
            }
            public SeriesChangedListener(OneUserRowMeasurementsTable table) {
                this.table = table;
            }
        }
        /// <summary>
        /// Reacts to three layer model attributes. Deleting the active graphics removes the current
        /// view's rows, if there is a current view. A change of active user to a name other than
        /// tableUserName triggers a rebuild, which reloads tableUserName. A visibility change for
        /// the table's user also triggers a rebuild.
        /// </summary>
        private class LayerManagerModelListener : lornevia.data.model.StateChangeListener {
            private OneUserRowMeasurementsTable table;
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                lornevia.data.model.DataSet eventSource = (lornevia.data.model.DataSet)source;
                for (int i = 0; i < e.size(); i++) {
                    if (e.get(i) is lornevia.data.model.AttributeStateChange) {
                        lornevia.data.model.AttributeStateChange stateChange = (lornevia.data.model.AttributeStateChange)e.get(i);
                        if (stateChange.tag() == lornevia.application.mirror.ui.layercontrols.LayerControls.Model.activeGraphicsDeleted) {
                            lornevia.data.DataView dataView = table.core.getCurrentDataView();
                            if (dataView != null) {
                                table.removeAllMeasurements(dataView);
                            }
                        } else if (stateChange.tag() == lornevia.application.mirror.ui.layercontrols.LayerControls.Model.activeUser) {
                            String userName = eventSource.getStringAt(lornevia.application.mirror.ui.layercontrols.LayerControls.Model.activeUser, 0, "");
                            if (userName.Equals(table.tableUserName) == false) {
                                table.updateAllMeasurements();
                            }
                        } else if (stateChange.tag() == lornevia.application.mirror.ui.layercontrols.LayerControls.Model.userVisibility) {
                            String userName = eventSource.getStringAt(lornevia.application.mirror.ui.layercontrols.LayerControls.Model.userVisibility, 0, "");
                            if (userName.Equals(table.tableUserName) == true) {
                                table.updateAllMeasurements();
                            }
                        }
                    }
                }
            }
            public LayerManagerModelListener(OneUserRowMeasurementsTable table) {
                this.table = table;
            }
        }
        /// <summary>
        /// The same reference compares equal, and a null row sorts after any non-null row;
        /// otherwise the rows' measurements are compared by measurementsComparator.
        /// </summary>
        private class RowComparator : java.util.Comparator {
            private OneUserRowMeasurementsTable table;
            public virtual int compare(object o1, object o2) {
                int result;
                if (o1 == o2) {
                    result = 0;
                } else if (o1 == null) {
                    result = 1;
                } else if (o2 == null) {
                    result = -1;
                } else {
                    TableRow row0 = (TableRow)o1;
                    TableRow row1 = (TableRow)o2;
                    Measurement m0 = row0.getMeasurement();
                    Measurement m1 = row1.getMeasurement();
                    result = this.table.measurementsComparator.compare(m0, m1);
                }
                return result;
            }
            public RowComparator(OneUserRowMeasurementsTable table) {
                this.table = table;
            }
        }
        /// <summary>
        /// With no comparators every pair compares equal, so sorting keeps the current order.
        /// Otherwise the first comparator decides and is negated when not ascending. Ties fall
        /// through to the remaining comparators in their own direction, not negated, until one
        /// returns non-zero. For example, a descending first key giving 2 yields -2, and a tie
        /// moves on to comparators[1].
        /// </summary>
        private class MeasurementsComparator : java.util.Comparator {
            private OneUserRowMeasurementsTable table;
            public virtual int compare(object o1, object o2) {
                int comparison;
                int i;
                int result;
                if (this.table.comparators == null || this.table.comparators.Length == 0) {
                    comparison = 0;
                } else {
                    result = this.table.comparators[0].compare(o1, o2);
                    if (!this.table.ascending) {
                        result = -result;
                    }
                    // The loop has an empty body: its header computes each next comparator's
                    // result while the result is still 0.
                    for (i = 1; result == 0 && i < this.table.comparators.Length; result = this.table.comparators[i].compare(o1, o2), i++) {
                    }
                    comparison = result;
                }
                return comparison;
            }
            public MeasurementsComparator(OneUserRowMeasurementsTable table) {
                this.table = table;
            }
        }
        /// <summary>
        /// Waits for an invalid MPR image to become valid, then stops listening and rescans only
        /// that image's view; changes that leave the image invalid are ignored.
        /// </summary>
        private class ImageChangedListener : lornevia.data.model.StateChangeListener {
            private OneUserRowMeasurementsTable table;
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent @event) {
                lornevia.data.model.DataNode image = (lornevia.data.model.DataNode)source;
                if (this.table.isValidMPRImage(image) == true) {
                    image.removeListener(this.table.imageChanged);
                    table.updateAllMeasurements(image);
                }
            }
            public ImageChangedListener(OneUserRowMeasurementsTable table) {
                this.table = table;
            }
        }
        /// <summary>
        /// Finds the row holding this exact measurement object and refreshes only its table line; a
        /// measurement not yet in rowList refreshes nothing.
        /// </summary>
        private class MeasurementCalculatedListener : Measurement.Listener {
            private OneUserRowMeasurementsTable table;
            public virtual void measurementsCalculated(Measurement measurement) {
                for (int i = 0; i < this.table.rowList.size(); i++) {
                    TableRow tableRow = (TableRow)table.rowList.get(i);
                    if (tableRow.getMeasurement() == measurement) {
                        this.table.core.UpdateTableRow(this.table.getTableRowIndex(tableRow));
                        break;
                    }
                }
            }
            public MeasurementCalculatedListener(OneUserRowMeasurementsTable table) {
                this.table = table;
            }
        }
    }
}
