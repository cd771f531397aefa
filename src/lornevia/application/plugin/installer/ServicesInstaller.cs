/*
 * Sets up the database services through toolkit batch files when the database is not excluded.
 * When the install is not configured as Windows services, install runs dbdc.bat only if no server
 * address property is set. Otherwise it runs SvcMgr.bat and, if that succeeds, the IAPMgr setup
 * batch with -config. uninstall runs the setup batch with -remove and deletes the file path it
 * returns. repair runs uninstall and then install. None of these overrides call the IapInstaller
 * versions, so its license path step does not run here.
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
using lornevia.toolkit.imaging;
using lornevia.util;
using IAPMgr = lornevia.application.services.iap.IAPMgr;

namespace lornevia.application.plugin.installer
{
	public class ServicesInstaller : IapInstaller
	{
        /// <summary>
        /// Created at type initialization; getInstance always returns this one object.
        /// </summary>
        private static ServicesInstaller instance = new ServicesInstaller();

        [JavaFlags(4)]
        public ServicesInstaller() : base(java.lang.Class.FromType(typeof(ImagingConnection)))
        {
            return;
        }

        /**
	 * returns the instance of this class
	 */
		public static ServicesInstaller getInstance()
		{
            return instance;
        }

        /**
         * Check "Install_" + WINDOWS_SERVICES for as is configured from the GUI
         */
        private bool isService()
        {
            // Case-sensitive, so only an exact "true" counts as a service install.
            bool aBool = Preference.getString(java.lang.Class.FromType(typeof(Root)), "Install_" + WINDOWS_SERVICES, "false").Equals("true");

            return aBool;
        }

        /**
         * do the install
         */
         public override void install(Product product)
         {
            if (databaseIncluded())
            {

                if (!isService())
                {
                    string addr = lornevia.util.Platform.getSystemProperty("lornevia/application/c4/services/serverAddress");

                    // A blank or whitespace-only address counts as unset; dbdc.bat's result is
                    // ignored, and a non-service install ends here either way.
                    if (addr == null || addr.Trim().Equals(""))
                    {
                        processBatch("dbdc.bat");
                    }

                    return ;
                }

                // The -config setup runs only when SvcMgr.bat exists and exits with code 0.
                if (processBatch("SvcMgr.bat"))
                {
                    IAPMgr.executeSetupBatch("-config", true, null);
                }
            }
        }

        /**
         * do the repair
         */
         public override void repair(Product product)
         {
            if (databaseIncluded())
            {
                uninstall(product);
                install(product);
            }
        }

        /**
         * do the uninstall
         */
        public override void uninstall(Product product)
         {
            if (databaseIncluded())
            {
                // Removal also runs when both the db and dc services exist, even if the install is
                // not flagged as a service install.
                if (isService() || (IAPMgr.hasService(IAPMgr.getDbServiceName()) && IAPMgr.hasService(IAPMgr.getDcServiceName())))
                {

                    string batFilePath = IAPMgr.executeSetupBatch("-remove", true, null);

                    if (batFilePath != null)
                    {
                        // The batch file returned by the -remove call is deleted after use; a null
                        // return skips this.
                        new System.IO.FileInfo(batFilePath).Delete();
                    }
                }
            }
        }


        private bool databaseIncluded()
        {
            bool isTrue = true;

            // XOR with true negates the comparison, so only an exact "true" for EXCLUDE_DATABASE
            // disables every action of this installer.
            bool included = Preference.getString(java.lang.Class.FromType(typeof(Root)), "Install_" + "EXCLUDE_DATABASE", "false").Equals("true") ^ isTrue;
            return included;
        }

        /// <summary>
        /// Runs the named batch file of the toolkit folder in that folder and waits for it; true
        /// when it exists and ends with exit code 0.
        /// </summary>
        private bool processBatch(string batchName)
        {
            string toolkitDir = lornevia.application.core.utilities.Locator.getApplicationPath() + java.io.File.separator + "toolkit";
            string batchFile = toolkitDir + java.io.File.separator + batchName;
            if (!System.IO.File.Exists(batchFile))
            {
                logger.warning("Batch file [" + batchFile + "] not found.");
                return false;
            }
            try
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(batchFile);
                // The batch file runs with the toolkit folder as its working directory.
                info.WorkingDirectory = toolkitDir;
                info.CreateNoWindow = true;
                info.UseShellExecute = false;
                logger.debug("Running [" + batchFile + "].");
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(info);
                process.WaitForExit();
                // Blocks until the batch file ends; any exit code other than 0 counts as failure.
                return process.ExitCode == 0;
            }
            catch (System.Exception e)
            {
                logger.error("Could not run [" + batchFile + "] (" + e + ").");
                return false;
            }
        }
	}
}
