/*
 * Runs the configuration step of product installation. It reads exclusion preferences, builds the
 * Configuration control with matching show flags, shows its dialog unless suppressed, then writes
 * install properties from the choices. The environment choice selects a services model and, for
 * web, a server address plus certificate setup. The data source choice decides whether the study
 * browser and database are used, and writes either a local store configuration file or remote
 * navigator settings. Upgrades skip the whole step, and repair and uninstall only log.
 */
using System;
using System.Windows.Forms;
using java.lang;
using lornevia.c4;
using lornevia.application.core.utilities;
using lornevia.application.installer;
using lornevia.application.ui.dicomnodeeditor;
using lornevia.util;

namespace lornevia.application.plugin.installer
{
    /// <summary>Installer for Configuration.</summary>
    public class ConfigurationInstaller : BaseInstaller
    {
        #region variables

        /// <summary>
        /// Single shared instance, created when the class is first used and returned by
        /// getInstance.
        /// </summary>
        private static ConfigurationInstaller instance = new ConfigurationInstaller();

        #endregion

        #region interface providers

        public static ConfigurationInstaller getInstance()
        {
            return instance;
        }

        #region install methods

        public override void install(Product product)
        {
            java.lang.Class root = java.lang.Class.FromType(typeof(Root));
            String prefix = "Install_";

            String upgrade =
                Preference.getString(root,
                BaseInstallerProperties.UPDATEMODE_IPROPERTY, "").Trim();
            // An update mode such as "Yes" or "y" (trimmed, any case) ends install before any
            // dialog or property is written.
            if (upgrade.StartsWith("y", StringComparison.OrdinalIgnoreCase))
            {
                logger.debug("Upgrade "+upgrade+".");
                return;
            }

            logger.debug("ConfigurationInstaller.install() called.");

            // Environment Vars
            bool showEnvironment = !Preference.getBoolean(root,
                prefix+"EXCLUDE_ENVIRONMENT", false);
            // Each EXCLUDE_ preference defaults to false, so every option is shown unless turned
            // off.
            bool showEnvironmentLocal = !Preference.getBoolean(root,
                prefix+"EXCLUDE_ENVIRONMENT_LOCAL", false);
            bool showEnvironmentWeb = !Preference.getBoolean(root,
                prefix+"EXCLUDE_ENVIRONMENT_WEB", false);

            // Data Vars
            bool showData = !Preference.getBoolean(root,
                prefix+"EXCLUDE_DATA_SOURCE", false);
            bool showDataNone = !Preference.getBoolean(root,
                prefix+"EXCLUDE_DATA_SOURCE_NONE", false);
            // Local data is offered only when neither the local data source nor the database is
            // excluded.
            bool showDataLocal = !Preference.getBoolean(root,
                prefix+"EXCLUDE_DATA_SOURCE_LOCAL", false) &&
                !Preference.getBoolean(root,
                prefix+"EXCLUDE_DATABASE", false);
            bool showDataRemote = !Preference.getBoolean(root,
                prefix+"EXCLUDE_DATA_SOURCE_REMOTE", false);

            // Show Configuration Dialog
            Configuration configuration =
                new Configuration(showEnvironment, showEnvironmentLocal, showEnvironmentWeb,
                showData, showDataNone, showDataLocal, showDataRemote);

            // The dialog is skipped when EXCLUDE_CONFIGURATION_DIALOG is exactly "true" or
            // QUIETMODE is "NoUI"; the constructor's default selections then serve as the answers.
            if (!Preference.getString(root,
                prefix+"EXCLUDE_CONFIGURATION_DIALOG", "false").Equals("true") &&
                !Preference.getString(root,
                prefix+"QUIETMODE", "").Equals("NoUI"))
            {
                configuration.getDialog().ShowDialog();
            }

            // The choices are read after ShowDialog returns, so they reflect whatever the user
            // left set when closing.
            if (configuration.getEnvironment().Equals(Configuration.ENVIRONMENT_WEB))
            {
                setInstallProperty(java.lang.Class.FromType(typeof(ProductBase)),
                "product.services.model",
                "urn:lornevia.application.plugin.ProductBase/services.web.xml");
                setInstallProperty(null,
                "lornevia/application/c4/services/session/interval",
                "3600000");
                setInstallProperty(null,
                "lornevia/application/c4/services/serverAddress",
                configuration.getWebAddress());

                // Runs only for web, after the server address is stored.
                this.installWebCertificates();
            }
            else
            {
                setInstallProperty(java.lang.Class.FromType(typeof(ProductBase)),
                "product.services.model",
                "urn:lornevia.application.plugin.ProductBase/services.local.xml");
            }

            if (configuration.getDataSource().Equals(Configuration.DATA_SOURCE_NONE))
            {
                // Without a data source the study browser is turned off and the database is
                // excluded.
                setInstallProperty(java.lang.Class.FromType(product.GetType()), "UseStudyBrowser", "false");
                setInstallProperty(root,
                prefix+"EXCLUDE_DATABASE", "true");
            }
            else
            {
                setInstallProperty(java.lang.Class.FromType(product.GetType()), "UseStudyBrowser", "true");

                if (configuration.getDataSource().Equals(Configuration.DATA_SOURCE_LOCAL))
                {
                    // Yields a path of the form <application data>/<product id>/config;
                    // CreateDirectory also makes missing parents and does nothing if the folder
                    // exists.
                    String path =
                    Locator.getApplicationDataPath() + "/" +
                    productIdentifier(product) + "/config";

                    System.IO.Directory.CreateDirectory(path);

                    path = path + "/storescu.xml";

                    // StreamWriter overwrites any existing storescu.xml.
                    System.IO.TextWriter sw = new System.IO.StreamWriter(path);
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    sw.WriteLine("<Model xmlns=\"urn:lornevia.application.c4.services.dicom.DicomService/DicomServiceInfoset.xml\">");
                    sw.WriteLine("  <destinationAE>" + configuration.getLocalAETitle() + "</destinationAE>");
                    // For example, AE "WS01" and port 11112 give destinationAE WS01 and
                    // destinationAddress localhost:11112; getLocalPort throws if the port text is
                    // not an integer.
                    sw.WriteLine("  <destinationAddress>localhost:" + configuration.getLocalPort() + "</destinationAddress>");
                    sw.WriteLine("</Model>");
                    sw.Flush();
                    sw.Close();

                    setInstallProperty(null,
                    "lornevia/application/c4/services/dicom/DicomService.template.graft",
                    "file://" + path);

                    setInstallProperty(null, "lornevia/application/ui/studylistbrowser/LocalAE",
                    configuration.getLocalAETitle());
                    setInstallProperty(null, "lornevia/application/ui/studylistbrowser/LocalAddress", "localhost:" +
                    configuration.getLocalPort());

                    // UseDcsForStoreScu defaults to true, so the node editor is pointed at the new
                    // file unless the product turns it off.
                    if (Preference.getBoolean(java.lang.Class.FromType(product.GetType()), "UseDcsForStoreScu", true))
                    {
                        setInstallProperty(null,
                        "lornevia/application/ui/dicomnodeeditor/StoreSCUFile",
                        path);

                        String s = Preference.getString(
                        java.lang.Class.FromType(typeof(DicomNodeEditorCore)),
                        "DcmServicesFile",
                        "urn:lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCore/resources/lornevia.application.dcmservices.xml");
                        setInstallProperty(null,
                        "lornevia/application/ui/dicomnodeeditor/DcmServicesFile",
                        s);
                    }

                    // Set start as windows services

                    if (configuration.getAsWindowsServices())
                    {
                        // Set only when the box is checked; nothing is written when it is
                        // unchecked.
                        setInstallProperty(root,
                        prefix+WINDOWS_SERVICES, "true");
                    }
                }
                else if (configuration.getDataSource().Equals(Configuration.DATA_SOURCE_REMOTE))
                {
                    // A remote source also excludes the local database.
                    setInstallProperty(root,
                    prefix+"EXCLUDE_DATABASE", "true");

                    setInstallProperty(null, "lornevia/application/ui/studylistbrowser/NavigatorClass",
                    "lornevia.data.dicom.DcmMsgNavigator");
                    setInstallProperty(null, "lornevia/application/ui/studylistbrowser/RemoteAE",
                    configuration.getRemoteAETitle());
                    setInstallProperty(null, "lornevia/application/ui/studylistbrowser/RemoteAddress",
                    configuration.getRemoteHost()+":"+configuration.getRemotePort());

                    setInstallProperty(null,
                    "lornevia/application/data/OffsetVector", "true");

                    setInstallProperty(null,
                    "lornevia/data/dicom/DcmMsgNavigator.deferredLoading", "true");
                }
            }

            logger.debug("ConfigurationInstaller.install() complete.");
        }

        /// <summary>
        /// Repair and uninstall have no configuration work and only log.
        /// </summary>
        public override void repair(Product product)
        {
            logger.debug("ConfigurationInstaller.repair() called.");

            logger.debug("ConfigurationInstaller.repair() complete.");
        }

        public override void uninstall(Product product)
        {
            logger.debug("ConfigurationInstaller.uninstall() called.");

            logger.debug("ConfigurationInstaller.uninstall() complete.");
        }
        #endregion

        /// <summary>
        /// Runs the certificate batch file from the install source directory and blocks until it
        /// finishes.
        /// </summary>
        private void installWebCertificates()
        {
            String sourceDir =
                Preference.getString(java.lang.Class.FromType(typeof(Root)),
                BaseInstallerProperties.SOURCEDIR_IPROPERTY,
                "").Trim();
            // For example, source "D:\setup" runs cmd /c ""D:\setup\SetupCertificates.bat" Client
            // "D:\setup"". The batch path and the source directory are both quoted.
            String batch = sourceDir + "\\SetupCertificates.bat";
            // cmd /c strips the first and last quote of a command line that starts with a quote,
            // so the outer pair keeps the inner quoted paths intact.
            String args =
                "/c \"\"" + batch + "\" " +
                "Client" + " " +
                "\"" + sourceDir + "\"\"";
            System.Diagnostics.Process p = System.Diagnostics.Process.Start("cmd.exe", args);
            // Waiting keeps install from returning before the certificates are set up.
            p.WaitForExit();
        }

        #endregion
    }
}
