using System.Reflection;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.application.core.interfaces;
using lornevia.application.mirror.data.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.util;
using lornevia.data.model;
using lornevia.imaging.viewer;

namespace lornevia.application.mirror.ui.layercontrols
{
    public partial class LayerControlsCore
    {
        /// <summary>
        /// Makes the directory that measurements are saved to as XML (the preference
        /// SaveMeasurementsAsXmlDir, by default under the product's data path).
        /// </summary>
        private void initXmlSaveDirectory()
        {
            saveMeasurementsAsXmlDir = lornevia.application.core.utilities.Locator.getAbsolutePath(
                Preference.getString(ObjectImpl.getClass(this), LayerControls.MEAS_XML_SAVE_DIR_PREFERENCE,
                    LayerControls.MEAS_XML_SAVE_DIR_DEFAULT));
            new java.io.File(saveMeasurementsAsXmlDir).mkdirs();
        }

        /// <summary>
        /// Saves the annotations of one series: the presentations of its images in the current
        /// viewer are merged into softcopy presentation states, which a new presentation (PR)
        /// series of its study takes to the product's output port to be stored; the series is
        /// marked as being saved.
        /// </summary>
        private void savePresentationStates(DataNode series)
        {
            DataView dataView = ImageUtils.getFirstDataView(currentViewer);
            var points = new java.util.ArrayList();
            for (int index = 0; index < dataView.length(0); ++index)
            {
                if (lornevia.application.data.utilities.DataModelUtil.getSourceSeriesFromImage(dataView.image(new DataPoint(index))) == series)
                    points.add(new DataPoint(index));
            }
            var states = new java.util.ArrayList();
            lornevia.data.dicom.SoftcopyPresentation.merge(dataView, (DataPoint[]) points.toArray(new DataPoint[0]), states);
            if (states.size() == 0 || product == null)
                return;
            var uidGenerator = (lornevia.data.dicom.DicomUIDGenerator) ContextBroker.bindToObject("#UIDGenerator");
            var presentationSeries = (DataNode) ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Series);
            presentationSeries.add(lornevia.data.dicom.Dicom.SeriesInstanceUID, uidGenerator.getNextUID());
            presentationSeries.add(lornevia.data.dicom.Dicom.Modality, "PR");
            for (int index = 0; index < states.size(); ++index)
            {
                var state = (DataNode) states.get(index);
                state.setAt(lornevia.data.dicom.Dicom.SOPClassUID, 0, "1.2.840.10008.5.1.4.1.1.11.1");
                if (!state.contains(lornevia.data.dicom.Dicom.SOPInstanceUID))
                    state.setAt(lornevia.data.dicom.Dicom.SOPInstanceUID, 0, uidGenerator.getNextUID());
                presentationSeries.children().add(state);
            }
            presentationSeries.setParent(series.getParent());
            series.setAspect(mirrorContext, lornevia.application.mirror.data.Series.Aspects.saved,
                new Integer(lornevia.application.mirror.data.Series.SaveStatus.saveInProgress));
            ((Product) product).port("#OutputPort").connect(presentationSeries);
        }

        /// <summary>
        /// Whether the product shows its full UI (login and study list), as it records in its
        /// preference "FullUI".
        /// </summary>
        private bool isFullUI()
        {
            return Preference.getBoolean(Class.FromType(typeof(lornevia.application.mirror.IResponse)), "FullUI", true);
        }

        /// <summary>
        /// With the preference "CustomMeasurementsTable" set (measurement names separated by '/'),
        /// the measure controls show each user's (row) named measurement (column) on the current
        /// viewer's images; a row's extra information is its user, by whom a double-click finds
        /// the lesion.
        /// </summary>
        private void showCustomMeasurementsTable()
        {
            if (measureControls == null || currentViewer == null || customTable == null || StringImpl.equals(customTable, ""))
                return;
            DataView dataView = ImageUtils.getFirstDataView(currentViewer);
            string[] columns = lornevia.util.StringUtil.split(customTable, "/");
            string[] rows = new string[userList.size()];
            string[] users = new string[userList.size()];
            string[][] values = new string[userList.size()][];
            for (int row = 0; row < rows.Length; row++)
            {
                users[row] = ((UserData) userList.get(row)).getUserName();
                rows[row] = userTitle(users[row]);
                values[row] = new string[columns.Length];
                for (int column = 0; column < columns.Length; column++)
                    values[row][column] = getNamedMeasurement(columns[column], dataView, users[row]);
            }
            var localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
            string title = localeResourceManager.getStringResource(Assembly.GetExecutingAssembly(),
                "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes", "CustomTableTitle");
            measureControls.DisplayCustomTable(title, rows, columns, values, users);
        }

        public partial class UserRoleChangeListener
        {
            /// <summary>
            /// A change of the logged-in user or of the roles recomputes every user's rights for
            /// the user now logged in.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                outer.currentUser = ((UserRoleManager) ContextBroker.bindToObject("#UserRoleManager")).getCurrentUser();
                outer.updateCurrentUser();
            }
        }

        public partial class ViewerCurrencyChangeListener
        {
            /// <summary>
            /// The viewer whose currency index becomes 0 or more is the current viewer; the controls
            /// then offer what it allows.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                if (((DataSet) source).getIntAt(1074221068, 0, -1) < 0)
                    return;
                for (int i = 0; i < outer.viewerList.size(); i++)
                {
                    var viewer = (Viewer) outer.viewerList.get(i);
                    if (viewer.getModel().select("./viewer:currency/viewer:Currency")[0] == source)
                        outer.currentViewer = viewer;
                }
                if (outer.ui != null)
                    outer.ui.Reset();
            }
        }
    }
}
