/*
 * Sets up the database monitor when the database is not excluded by an install property. install
 * writes database, size-watermark, deletion and log settings into the monitor's XML config file
 * next to the application, and stores several of them back as install properties. When the
 * Install_DBS_MONITOR_SERVICE property is "true", it also registers the monitor's executable with
 * installutil and starts the service. uninstall stops and unregisters that service, and repair
 * runs uninstall and then install. start, stop and both installutil calls use the service name
 * that the constructor reads into a static field.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System.Windows.Forms;
using java.io;
using java.lang;
using java.util;
using lornevia.application.data.utilities;
using lornevia.application.installer;
using lornevia.application.services;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.util;

using System.Xml;

namespace lornevia.application.plugin.installer
{
	/// <summary>
	/// Summary description for DbsMonitorInstaller.
	/// </summary>
	public class DbsMonitorInstaller : BaseInstaller
	{
        /// <summary>
        /// Built when the type is initialized, which runs the constructor and so sets serviceName
        /// before any start or stop.
        /// </summary>
        private static DbsMonitorInstaller instance = new DbsMonitorInstaller();

        private const string DBS_ROOT = "DbsRoot";
        private const string DBS_PORT = "DbsPort";
        private const string DBS_MONITOR_INSTALL_LOG = "DbsLogFile";
        private const string DBS_MONITOR_LOG_PATH = "DbsServiceLogPath";
        private const string DBS_DELETION_XPATH = "DeletionXpath";
        private const string DBS_LOG_FILE_NAME = "LogFileName";
        private const string SERVICE_LOG_PATH = "DbsServiceLogPath";
        private const string DBS_WAKEUP_INTERVAL_MIN = "wakeupIntervalMin";

        private const string DELETION_XPATH_DEFAULT = "dicom:Root/dicom:Patient/dicom:Study/.";
        private const int WAKEUP_INTERVAL_MIN_DEFAULT = 60;
        private const int LOW_WATERMARK_PERCENT_DEFAULT = 80;
        private const int HIGH_WATERMARK_PERCENT_DEFAULT = 90;

        /// <summary>
        /// Static and overwritten by each construction; start and stop pass it to the service
        /// calls.
        /// </summary>
        private static string serviceName;

        [JavaFlags(4)]
        public DbsMonitorInstaller(): base()
        {
            // Falls back to "DbsMonitorService" when the DbsServiceName property is not set; it is
            // trimmed only when not null.
            serviceName = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsServiceName", "DbsMonitorService");
            if(serviceName != null)
                serviceName = serviceName.Trim();
        }

        public static DbsMonitorInstaller getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Writes the database settings into the monitor's configuration file beside the
        /// application and, when the monitor is to run as a service, registers and starts it.
        /// </summary>
        public override void install(Product product)
        {
            if (!databaseIncluded())
                return ;

            string tmpProductID = productIdentifier(product);
            logger.debug("DbsMonitorInstaller.install() called with [" + tmpProductID + "].");

            string configFileName = lornevia.application.core.utilities.Locator.getApplicationPath() + java.io.File.separator + DbsMonitorInstallUtil.CONFIG_FILE;
            // A missing config file is only logged; the service is still registered and started
            // below.
            if (System.IO.File.Exists(configFileName))
            {
                updateServiceConfiguration(configFileName);
            }
            else
            {
                logger.debug("DbsMonitorService is missing configuration file:" + configFileName);
            }

            if (installService())
            {
                // A nonzero installutil exit code counts as failure and is only logged; the
                // service is started only when registration returns 0.
                if (DbsMonitorInstallUtil.executeInstallUtil(installUtilArguments("")) != 0)
                {
                    logger.error("Failed to install DbsMonitor service.");
                }
                else
                {
                    start(product);
                }
            }

            logger.debug("DbsMonitorInstaller.install() for [" + tmpProductID + "] complete.");
        }

        /// <summary>
        /// Stops and unregisters the monitor service when it was set up as one.
        /// </summary>
        public override void uninstall(Product product)
        {
            if (!databaseIncluded())
                return ;

            string tmpProductID = productIdentifier(product);
            logger.debug("DbsMonitorInstaller.uninstall() called with [" + tmpProductID + "].");

            if (installService())
            {
                // Stops the service before installutil unregisters it.
                stop(product);
                if (DbsMonitorInstallUtil.executeInstallUtil(installUtilArguments("/u ")) != 0)
                {
                    logger.error("Failed to uninstall DbsMonitor service.");
                }
            }

            logger.debug("DbsMonitorInstaller.uninstall() for [" + tmpProductID + "] complete.");
        }

        /// <summary>
        /// installutil's arguments for the monitor's executable beside the application, with its
        /// log file when the DbsLogFile property names one.
        /// </summary>
        private string installUtilArguments(string action)
        {
            string exe = lornevia.application.core.utilities.Locator.getApplicationPath() + java.io.File.separator + "lornevia.DbsMonitorService.exe";
            string log = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), DBS_MONITOR_INSTALL_LOG, "");
            // The action has to carry its own trailing space. For example, action "/u " with
            // DbsLogFile "x.log" gives: /u /LogFile="x.log" "<app
            // path>\lornevia.DbsMonitorService.exe". With an empty action and no log, only the
            // quoted exe path is left.
            string arguments = action + (log.Length > 0 ? "/LogFile=\"" + log + "\" " : "") + "\"" + exe + "\"";
            return arguments;
        }

        /**
         * @see lornevia.c4.Product#repair
         */
        public override void repair(Product product)
        {
            if (!databaseIncluded())
                return ;

            string tmpProductID = productIdentifier(product);
            logger.debug("DbsMonitorInstaller.repair() called with [" + tmpProductID + "].");

            // Both calls check databaseIncluded again themselves, and the service is unregistered
            // before it is registered again.
            uninstall(product);
            install(product);

            logger.debug("DbsMonitorInstaller.repair() for [" + tmpProductID + "] complete.");
        }

        public virtual void stop(Product product)
        {
            if (!databaseIncluded() || !installService())
                return;

            // A nonzero result is only logged; callers go on either way.
            if (DbsMonitorInstallUtil.stopService(serviceName) != 0)
            {
                logger.error("Failed to stop DbsMonitor service.");
            }
        }

        public virtual void start(Product product)
        {
            if (!databaseIncluded() || !installService())
                return;

            if (DbsMonitorInstallUtil.startService(serviceName) != 0)
            {
                logger.error("Failed to start DbsMonitor service.");
            }
        }

        private bool installService()
        {
            string serviceInstallProperty = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)),
                "Install_" + "DBS_MONITOR_SERVICE", "false");

            // The comparison is case-sensitive, so "True" or " true" leaves the service
            // uninstalled.
            bool retVal = serviceInstallProperty.Equals("true");

            return retVal;
        }


        private bool databaseIncluded()
        {
            bool isTrue = true;

            // XOR with true negates the comparison: EXCLUDE_DATABASE equal to "true" gives false,
            // and any other value, or no value, gives true.
            bool included = Preference.getString(java.lang.Class.FromType(typeof(Root)), "Install_" +
                "EXCLUDE_DATABASE", "false").Equals("true") ^ isTrue;

            return included;
        }


        /*
         * Convert a value in MB to bytes
         */
        private long mbToBytes(long valueInMB)
        {
            // 1048576 is 2^20 bytes per MB; for example, 1600 MB becomes 1,677,721,600 bytes.
            long valInBytes = 1048576L * valueInMB;

            return valInBytes;
        }


        private void setConfigParameter(XmlDocument doc, string key, string value)
        {
            if (doc == null || string.IsNullOrEmpty(key))
                return;

            if(value == null)
                value = "";


            // Picks the first add element anywhere in the document whose key attribute matches;
            // when there is no such element the setting is skipped, not added.
            XmlElement el = (XmlElement)doc.SelectSingleNode(".//add[@key='" + key + "']");

            if (el != null)
            {
                el.SetAttribute("value", value);
            }
        }


        /*
         * Update the DBS settings in the service configuration file
         */
        void updateServiceConfiguration(string configFileName)
        {

            XmlDocument doc = new XmlDocument();

            doc.Load(configFileName);

            // Update configuration from installer properties
            string ipDbRoot = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbRoot", "data/dbase/p10dbase");
            // Database root, port, maximum size and deletion XPath are read under the IAPMgr
            // class; the monitor-specific settings are read under Root.
            string ipDbPort = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbPort", "3225");
            string dbsDeletionXpath = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), DBS_DELETION_XPATH, DELETION_XPATH_DEFAULT);
            string serviceLog = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsServiceLogPath", "");

            // Deletion controls
            string lastDays = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsLastDays", "0");
            string dbsMaxSizeInMB = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbMaxSizeInMB", "2000");
            string wakeUpIntervalMin = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), DBS_WAKEUP_INTERVAL_MIN, "" + WAKEUP_INTERVAL_MIN_DEFAULT);
            string lowWaterMarkPercent = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsLowWatermarkPercent", "" + LOW_WATERMARK_PERCENT_DEFAULT);
            string highWaterMarkPercent = DbsMonitorInstallUtil.getProperty(java.lang.Class.FromType(typeof(Root)), "DbsHighWatermarkPercent", "" + HIGH_WATERMARK_PERCENT_DEFAULT);

            // Calculate valus from percentages
            long lowWaterMark = mbToBytes(java.lang.Integer.parseInt(dbsMaxSizeInMB) * java.lang.Integer.parseInt(lowWaterMarkPercent) / 100);
            long highWaterMark = mbToBytes(java.lang.Integer.parseInt(dbsMaxSizeInMB) * java.lang.Integer.parseInt(highWaterMarkPercent) / 100);


            // Synch up configuration
            setInstallProperty(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbMaxSizeInMB", dbsMaxSizeInMB);

            setInstallProperty(java.lang.Class.FromType(typeof(Root)), "DbsHighWatermarkPercent", highWaterMarkPercent);
            setInstallProperty(java.lang.Class.FromType(typeof(Root)), "DbsLowWatermarkPercent", lowWaterMarkPercent);
            setInstallProperty(java.lang.Class.FromType(typeof(Root)), "DbsLastDays", lastDays);


            // Update XML config document w/ new settings
            setConfigParameter(doc, DbsMonitorInstaller.DBS_ROOT, ipDbRoot);
            setConfigParameter(doc, DbsMonitorInstaller.DBS_PORT, ipDbPort);
            setConfigParameter(doc, "DbMaxSizeInMB", dbsMaxSizeInMB);
            setConfigParameter(doc, "LowWatermark", "" + lowWaterMark);
            setConfigParameter(doc, "HighWatermark", "" + highWaterMark);
            setConfigParameter(doc, DBS_DELETION_XPATH, dbsDeletionXpath);

            // Without a DbsServiceLogPath property, the file's existing LogFileName entry stays as
            // it was.
            if (!string.IsNullOrEmpty(serviceLog))
                setConfigParameter(doc, DBS_LOG_FILE_NAME, serviceLog);

            setConfigParameter(doc, "LastDays", lastDays);
            setConfigParameter(doc, DBS_WAKEUP_INTERVAL_MIN, "" + wakeUpIntervalMin);

            // Writes the edited document over the file it was loaded from.
            doc.Save(configFileName);
        }
    }
}
