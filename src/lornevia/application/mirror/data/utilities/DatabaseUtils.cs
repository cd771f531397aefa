/*
 * Holds static, process-wide settings and a lazily created database connection used to pull
 * presentation-state (PR) series for a study. initialize has to run first: it decides from
 * preferences whether a database is used and whether PR series are loaded, and loadPRSeries does
 * nothing until those flags allow it. loadPRSeries queries the Series table through the shared
 * connection, then blocks in sync until the read finishes or the wait gives up.
 */
using java.lang;
using lornevia.application.ui.studylistbrowser;
using lornevia.data;
using lornevia.data.dbs;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit.database;
using lornevia.util;

namespace lornevia.application.mirror.data.utilities
{
    public partial class DatabaseUtils
    {
        /// <summary>
        /// Shared by all callers and filled on first use by getConnection.
        /// </summary>
        private static DatabaseConnection connection;
        private static bool loadPresentationStates;
        private static bool deletePresentationStates;
        private static bool useDatabase;

        public static void initialize(bool standalone)
        {
            // Only standalone mode reads preferences; otherwise every flag is false, so
            // loadPRSeries returns at once.
            if (standalone)
            {
                string navigatorClass = Preference.getString(Class.FromType(typeof (StudyListBrowser)), "NavigatorClass",
                                                             "lornevia.data.dicom.DbsNavigator");
                // Any navigator class other than DcmNavigator, including the default DbsNavigator,
                // means the database is used.
                useDatabase = !navigatorClass.Equals("lornevia.data.dicom.DcmNavigator");
                if (useDatabase)
                {
                    // The preference is inverted: PR series are loaded only when the browser is
                    // set not to display presentation series.
                    loadPresentationStates = !Preference.getBoolean(Class.FromType(typeof (StudyListBrowser)),
                                                                    "DisplayPresentationSeries", true);
                }
                else
                {
                    loadPresentationStates = false;
                }
                deletePresentationStates = true;
            }
            else
            {
                useDatabase = false;
                loadPresentationStates = false;
                deletePresentationStates = false;
            }
        }

        private static DatabaseConnection getConnection()
        {
            // Calls createDatabaseConnection when no connection exists; if the field is still null
            // afterwards the caller gets null, which loadPRSeries and sync both check.
            if (connection == null)
            {
                createDatabaseConnection();
            }
            return connection;
        }

        public static void loadPRSeries(DataCluster cluster, DataNode study)
        {
            if (!loadPresentationStates) return;
            if (getConnection() != null)
            {
                string studyInstanceUid = study.getStringAt(Dicom.StudyInstanceUid, 0, "");
                // The UID goes between single quotes in the query text, so a UID containing an
                // apostrophe is skipped rather than queried.
                if (studyInstanceUid != null && studyInstanceUid.IndexOf('\'') >= 0) return;
                var reader = new DbsReader(getConnection());
                AsyncResult res = reader.read(cluster, getConnection().schema.table("Series"),
                                              "(dicom:studyInstanceUid='" + studyInstanceUid + "') & " +
                                              "(dicom:modality='PR')");
                // Waits on the asynchronous read so that the cluster holds the PR series when this
                // method returns.
                sync(res);
            }
        }

        private static void sync(AsyncResult res)
        {
            if (getConnection() != null)
            {
                getConnection().wait(res, 20000, false);
            }
        }
    }
}
