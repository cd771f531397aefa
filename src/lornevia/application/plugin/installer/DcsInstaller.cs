/*
 * Installs, repairs and removes the DICOM server component of the product, and publishes its
 * license key. Each public entry point first checks an exclusion preference and does nothing when
 * the database is excluded. Install lets the base installer run and stops the server on the
 * configured port. It then copies the port, name, config path and an optional IOD file path into
 * installer properties and creates a machine registry key. Repair runs the base repair and then
 * the whole install again, while uninstall runs the base uninstall and stops the server on the
 * configured port. A single shared instance is created when the type is initialized.
 */
using System;

using com.ms.vjsharp.lang;
using lornevia.c4;
using lornevia.core;
using lornevia.data.dbs;
using lornevia.util;
using lornevia.toolkit.dicom;
using lornevia.toolkit.hardcopy;
using lornevia.application.core.utilities;
using lornevia.application.services.iap;

using Class = java.lang.Class;

namespace lornevia.application.plugin.installer
{
    //##########################################################################
    // DATABASE CLASSES
    //##########################################################################
    [Serializable]
    public class DcsInstaller : IapInstaller
    {
        public const String DCIOD_PREFERENCE = "dc_server_iod_config";
        public const String DCBASE_LICENSE_KEY = "dcbase.license.key";

        /// <summary>
        /// Shared instance returned by getInstance. The constructor is still public, so other
        /// instances can also be made.
        /// </summary>
        private static DcsInstaller instance = new DcsInstaller();

        public DcsInstaller()
            : base(Class.FromType(typeof(DicomConnection)))
        { }

        public static DcsInstaller getInstance() { return instance; }

        /**
         * Sets the license in system properties where DCBASE expects to find it.
         * 
         * @param keys this service's license components.
         * 
         */
        public virtual void setLicenseKeys(String[] keys)
        {
            // Only the first element is read. When it is non-empty, it is written as a system
            // property under two preference paths, one keyed to the DICOM connection and one to
            // the IAP manager. A null or empty first element leaves both untouched, and an empty
            // array throws IndexOutOfRangeException.
            if (!String.IsNullOrEmpty(keys[0]))
            {
                String licenseKey = Preference.path(Class.FromType(typeof(DicomConnection)), DCBASE_LICENSE_KEY);
                Platform.setSystemProperty(licenseKey, keys[0]);
            }
            if (!String.IsNullOrEmpty(keys[0]))
            {
                String licenseKey = Preference.path(Class.FromType(typeof(IAPMgr)), DCBASE_LICENSE_KEY);
                Platform.setSystemProperty(licenseKey, keys[0]);
            }
        }

        public override void install(Product product)
        {
            if (this.databaseIncluded())
            {
                this.doInstall(product);
            }
        }

        public override void repair(Product product)
        {
            if (this.databaseIncluded())
            {
                this.doRepair(product);
            }
        }

        public override void uninstall(Product product)
        {
            if (this.databaseIncluded())
            {
                this.doUninstall(product);
            }
        }

        private bool databaseIncluded()
        {
            // The XOR with true inverts the comparison. An exclusion value of exactly "true" gives
            // false. "false", a missing preference (default "false"), or any other text gives
            // true; because the match is case-sensitive, "TRUE" also gives true.
            bool inverted = true;
            bool result = String.Equals(Preference.getString(Class.FromType(typeof(Root)),
                                                             ("Install_" + "EXCLUDE_DATABASE"), "false"), "true") ^ inverted;
            return result;
        }

        private void doInstall(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("DcsInstaller.install() called with [" + id + "].");

            base.install(product);

            // Get the dc port and other info for the inprocess server.
            String portStr = StringImpl.trim(Preference.getString(Class.FromType(typeof(IAPMgr)), "DcPort", "3456"));
            String dirStr = StringImpl.trim(Preference.getString(Class.FromType(typeof(IAPMgr)), "DcConfigPath", "data/config"));
            String nameStr = StringImpl.trim(Preference.getString(Class.FromType(typeof(IAPMgr)), "DcName", "dcserver"));

            // Int32.Parse throws FormatException if DcPort is not a number, which ends the install
            // after base.install has already run and before any DC property is written.
            stopServer(Int32.Parse(portStr));

            /* Set installer properties for the in process dcserver. */
            setInstallProperty(Class.FromType(typeof(IAPMgr)), "DcPort", portStr);
            setInstallProperty(Class.FromType(typeof(IAPMgr)), "DcName", nameStr);
            setInstallProperty(Class.FromType(typeof(IAPMgr)), "DcConfigPath", dirStr);

            /* Set installer property for DcsIod */
            String iodFileName = StringImpl.trim(Preference.getString(Class.FromType(typeof(DbsWriter)), DCIOD_PREFERENCE, ""));
            // An empty or whitespace-only preference leaves the IOD installer property unset.
            // Otherwise the path is made absolute through Locator before it is stored.
            if (iodFileName.Length > 0)
            {
                iodFileName = Locator.getAbsolutePath(iodFileName);
                setInstallProperty(Class.FromType(typeof(DbsWriter)), DCIOD_PREFERENCE, iodFileName);
            }
            else
            {
                logger.debug("No DcsIod preference specified, nothing to do.");
            }

            // create DC registry keys
            this.createRequiredDcRegistryKeys();

            logger.debug("DcsInstaller.install() for [" + id + "] complete.");
        }

        private void doRepair(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("DcsInstaller.repair() called with [" + id + "].");
            // After this, the install call goes back through the exclusion check and into
            // doInstall. A repair therefore runs base.repair and then base.install, and rewrites
            // every DC installer property and the registry key.
            base.repair(product);

            // DC Plugin does not save dcbase preference variable to the installer properties.
            // So on repair the installer would use the default value of these variables.
            // Repeating the install steps will enable repair to retain the previous settings.
            this.install(product);

            logger.debug("DcsInstaller.repair() for [" + id + "] complete.");
        }

        private void doUninstall(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("DcsInstaller.uninstall() called with [" + id + "].");

            base.uninstall(product);
            // Reads the same DcPort preference and default ("3456") that install uses, so it
            // targets the same port. A non-numeric value throws after base.uninstall has finished.
            String portStr = StringImpl.trim(Preference.getString(Class.FromType(typeof(IAPMgr)), "DcPort", "3456"));
            stopServer(Int32.Parse(portStr));

            logger.debug("DcsInstaller.uninstall() for [" + id + "] complete.");
        }

        /// <summary>
        /// Creates the key under which the DICOM server records its named servers, so that it can
        /// write its entry when it first starts.
        /// </summary>
        private void createRequiredDcRegistryKeys()
        {
            try
            {
                // CreateSubKey also opens a key that already exists, so repeated installs and
                // repairs succeed. The handle is closed at once because only the key's existence
                // is needed. Any failure, such as lacking rights to write under
                // HKEY_LOCAL_MACHINE, is only logged as a warning and does not stop the install.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\Talvetro\\CDMDcS\\named");
                key.Close();
                logger.debug("DC registry keys created.");
            }
            catch (Exception e)
            {
                logger.warning("Could not create DC registry keys (" + e + ").");
            }
        }
    }
}
