/*
 * Installs, repairs and removes the imaging server component. Each public entry point first checks
 * an exclusion preference and skips everything when it is exactly "true". Install runs the base
 * installer and then copies three preferences into installer properties: the imaging context
 * address, extra bootstrap settings and the in-process flag, each falling back to the constants
 * declared here. Uninstall runs the base uninstall, takes the port from the host:port imaging
 * context and stops the server there. Repair only delegates to the base class.
 */
using System;

using com.ms.vjsharp.lang;
using lornevia.c4;
using lornevia.core;
using lornevia.data.dbs;
using lornevia.util;
using lornevia.imaging;
using lornevia.toolkit.dicom;
using lornevia.toolkit.hardcopy;
using lornevia.toolkit.imaging;

using lornevia.application.core.utilities;

using Class = java.lang.Class;
using StringUtil = lornevia.util.StringUtil;

namespace lornevia.application.plugin.installer
{
    [Serializable]
    public class PrsInstaller : IapInstaller
    {
        /// <summary>
        /// The imaging context is a host:port pair. Uninstall takes the port from the part after
        /// the colon.
        /// </summary>
        public const String IMAGECONTEXT_PREFERENCE = "ImagingContext.imaging";
        public const String IMAGECONTEXT_DEFAULT = "localhost:5102";

        public const String MEMBOOTSTRAP_PREFERENCE = "bootstrap.extra";
        public const String MEMBOOTSTRAP_DEFAULT = "";

        public const String INPROCESS_PREFERENCE = "bootstrap.inproc";
        public const String INPROCESS_DEFAULT = "false";

        private static PrsInstaller instance = new PrsInstaller();

        public PrsInstaller() : base(Class.FromType(typeof(ImagingConnection))) { }

        public static PrsInstaller getInstance() { return instance; }

        public override void install(Product product)
        {

            if (this.prsIncluded())
            {
                this.doInstall(product);
            }
        }

        public override void repair(Product product)
        {

            if (this.prsIncluded())
            {
                this.doRepair(product);
            }
        }

        public override void uninstall(Product product)
        {

            if (this.prsIncluded())
            {
                this.doUninstall(product);
            }
        }

        private bool prsIncluded()
        {
            bool inverted = true;
            // The default here is INPROCESS_DEFAULT, whose value "false" keeps the component
            // included when the exclusion preference is missing. Only an exact "true" excludes it,
            // because the XOR with true inverts the match.
            bool result = String.Equals(Preference.getString(Class.FromType(typeof(Root)),
                                                             ("Install_" + "EXCLUDE_PRS"), INPROCESS_DEFAULT), "true") ^ inverted;
            return result;
        }

        private void doInstall(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("PrsInstaller.install() called with [" + id + "].");

            base.install(product);

            // Set installer properties for IAP servers
            String prsImagingContext = StringImpl.trim(Preference.getString(Class.FromType(typeof(ImagingContext)), IMAGECONTEXT_PREFERENCE, IMAGECONTEXT_DEFAULT));
            String prsMemBootstrap = StringImpl.trim(Preference.getString(Class.FromType(typeof(ImagingConnection)), MEMBOOTSTRAP_PREFERENCE, MEMBOOTSTRAP_DEFAULT));
            String prsInProcess = StringImpl.trim(Preference.getString(Class.FromType(typeof(ImagingConnection)), INPROCESS_PREFERENCE, INPROCESS_DEFAULT));
            // Unlike the other installers, install stops no server and parses no port, so these
            // values are stored as read and trimmed, with no check of their format.
            setInstallProperty(Class.FromType(typeof(ImagingContext)), IMAGECONTEXT_PREFERENCE, prsImagingContext);
            setInstallProperty(Class.FromType(typeof(ImagingConnection)), MEMBOOTSTRAP_PREFERENCE, prsMemBootstrap);
            setInstallProperty(Class.FromType(typeof(ImagingConnection)), INPROCESS_PREFERENCE, prsInProcess);

            logger.debug("PrsInstaller.install() for [" + id + "] complete.");
        }

        private void doRepair(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("PrsInstaller.repair() called with [" + id + "].");
            // Repair does not repeat the install steps, so the three imaging properties are left
            // as they are.
            base.repair(product);
            logger.debug("PrsInstaller.repair() for [" + id + "] complete.");
        }

        private void doUninstall(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("PrsInstaller.uninstall() called with [" + id + "].");

            base.uninstall(product);
            String prsImagingContext = StringImpl.trim(Preference.getString(Class.FromType(typeof(ImagingContext)), IMAGECONTEXT_PREFERENCE, IMAGECONTEXT_DEFAULT));
            // Trace: "localhost:5102" splits into "localhost" and "5102", giving port 5102. A
            // value with no colon, such as "localhost", or with nothing after the colon falls back
            // to "5102". A non-numeric port part still reaches Int32.Parse, which throws
            // FormatException.
            String[] parts = StringUtil.split(prsImagingContext, ":");
            String prsPort = (parts.Length <= 1 || parts[1].Length <= 0) ? "5102" : parts[1];
            stopServer(Int32.Parse(prsPort));

            logger.debug("PrsInstaller.uninstall() for [" + id + "] complete.");
        }
    }
}
