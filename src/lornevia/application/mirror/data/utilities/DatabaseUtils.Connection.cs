using lornevia.application.core.utilities;
using lornevia.application.services.iap;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit.database;
using lornevia.util;

namespace lornevia.application.mirror.data.utilities
{
    public partial class DatabaseUtils
    {
        /// <summary>
        /// Opens the connection to the product's database server on this machine, at the port and
        /// database root of the study list (IAPMgr preferences DbPort and DbRoot). When it can't be
        /// opened the connection stays null and the failure is logged.
        /// </summary>
        private static void createDatabaseConnection()
        {
            string port = Preference.getString(java.lang.Class.FromType(typeof (IAPMgr)), "DbPort", "3225");
            string root = Locator.getAbsolutePath(Preference.getString(java.lang.Class.FromType(typeof (IAPMgr)), "DbRoot", "data/dbase/p10dbase"));
            try
            {
                connection = new DatabaseConnection("localhost:" + port, root);
            }
            catch (System.Exception e)
            {
                Log.getLogger("lornevia.application.mirror.data").error("No database connection (localhost:" + port + "): " + e.Message);
            }
        }

        /// <summary>
        /// Removes a presentation series from the database (its row of the Series table, found by
        /// its series instance UID), when the study list reads the database and presentation states
        /// are deleted there.
        /// </summary>
        public static void deletePRSeries(DataNode series)
        {
            if (!useDatabase || !deletePresentationStates) return;
            DataAttribute uid = series.get(Dicom.SeriesInstanceUid);
            if (uid != null && getConnection() != null)
            {
                SelectCommand.Result result = new SelectCommand(getConnection().schema.table("Series")).select(uid);
                sync(result);
                for (int i = 0; i < result.size(); i++)
                {
                    result.get(i).delete();
                }
            }
        }
    }
}
