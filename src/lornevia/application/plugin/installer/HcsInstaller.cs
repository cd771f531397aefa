/*
 * Installs, repairs and removes the hardcopy server component, and publishes its license key. Each
 * public entry point first checks an exclusion preference and skips all work when the component is
 * excluded. Install runs the base installer and stops the server on the configured port. It then
 * records the port, the start flag and an absolute defaults file path as installer properties.
 * Uninstall runs the base uninstall and stops the server on that port, while repair only delegates
 * to the base class.
 */
using System;

using com.ms.vjsharp.lang;
using lornevia.c4;
using lornevia.core;
using lornevia.util;
using lornevia.toolkit.hardcopy;

using lornevia.application.core.utilities;
using lornevia.application.services.iap;

using Class = java.lang.Class;

namespace lornevia.application.plugin.installer
{
    //##########################################################################
    // HARDCOPY CLASSES
    //##########################################################################
    [Serializable]
    public class HcsInstaller : IapInstaller
    {
        public const String HCBASE_LICENSE_KEY = "hcbase.license.key";
        private static HcsInstaller instance = new HcsInstaller();

        public HcsInstaller()
            : base(Class.FromType(typeof(HardcopyConnection))) { }

        public static HcsInstaller getInstance() { return instance; }

        public override void install(Product product)
        {
            if (this.hcsIncluded())
            {
                this.doInstall(product);
            }
        }

        public override void repair(Product product)
        {
            if (this.hcsIncluded())
            {
                this.doRepair(product);
            }
        }

        public override void uninstall(Product product)
        {
            if (this.hcsIncluded())
            {
                this.doUninstall(product);
            }
        }

        private bool hcsIncluded()
        {
            bool inverted = true;
            // XOR with true flips the test. An EXCLUDE_HCS value of exactly "true" excludes the
            // component, and anything else, including the default "false", keeps it included.
            bool result = String.Equals(Preference.getString(Class.FromType(typeof(Root)), ("Install_" + "EXCLUDE_HCS"), "false"), "true") ^ inverted;
            return result;
        }

        private void doInstall(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("HcsInstaller.install() called with [" + id + "].");

            base.install(product);
            // When preferences are absent the defaults are port 9876, start flag "false", and a
            // resource URN for the defaults file.
            String portNum = StringImpl.trim(Preference.getString(Class.FromType(typeof(IAPMgr)), "HcPort", "9876"));
            String startHc = StringImpl.trim(Preference.getString(Class.FromType(typeof(IAPMgr)), "StartHcS", "false"));
            String defaultsFile = StringImpl.trim(Preference.getString(Class.FromType(typeof(IAPMgr)), "HcDefaultsFile", "urn:lornevia.application.services.iap.IAPMgr/resources/HCdefaults.properties"));
            // Only a non-empty path goes through Locator.getAbsolutePath, so an empty preference
            // is stored as an empty property.
            if (!StringImpl.equals(defaultsFile, ""))
            {
                defaultsFile = Locator.getAbsolutePath(defaultsFile);
            }

            // The port is parsed before any installer property is written. A non-numeric HcPort
            // throws FormatException, and none of the three properties is set.
            stopServer(Int32.Parse(portNum));
            setInstallProperty(Class.FromType(typeof(IAPMgr)), "HcPort", portNum);
            setInstallProperty(Class.FromType(typeof(IAPMgr)), "StartHcS", startHc);
            setInstallProperty(Class.FromType(typeof(IAPMgr)), "HcDefaultsFile", defaultsFile);

            logger.debug("HcsInstaller.install() for [" + id + "] complete.");
        }

        private void doRepair(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("HcsInstaller.repair() called with [" + id + "].");
            // Unlike the DICOM installer, repair does not repeat the install steps, so the three
            // hardcopy properties are not rewritten here.
            base.repair(product);
            logger.debug("HcsInstaller.repair() for [" + id + "] complete.");
        }

        private void doUninstall(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("HcsInstaller.uninstall() called with [" + id + "].");

            base.uninstall(product);
            // Uses the same HcPort preference and default (9876) as install, so uninstall stops
            // the server on the port that install used.
            String portNum = StringImpl.trim(Preference.getString(Class.FromType(typeof(IAPMgr)), "HcPort", "9876"));
            stopServer(Int32.Parse(portNum));

            logger.debug("HcsInstaller.uninstall() for [" + id + "] complete.");
        }

        /**
         * Sets the license in system properties where HCBASE expects to find it.
         * 
         * @param keys this service's license components.
         */
        public virtual void setLicenseKeys(String[] keys)
        {
            // Only a non-empty first element is used, written once under the hardcopy connection's
            // license path. A null or empty first key changes nothing, and an empty array throws
            // IndexOutOfRangeException.
            if (!String.IsNullOrEmpty(keys[0]))
            {
                String licenseKey = Preference.path(Class.FromType(typeof(HardcopyConnection)), HCBASE_LICENSE_KEY);
                Platform.setSystemProperty(licenseKey, keys[0]);
            }
        }
    }
}
