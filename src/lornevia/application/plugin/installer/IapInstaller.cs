/*
 * Works out which license file the IAP servers should use and records its absolute path as the
 * licensePath install property of the connection class. A licensePath preference that is set wins.
 * Otherwise, unless useProdLicenseforIAP is false, a ProductBase with a non-empty license
 * identifier gives its license location. repair just repeats install, and uninstall does nothing.
 * stopServer checks a local server on the given port with iapctl and then shuts it down with
 * iapshutdown, both taken from the toolkit path.
 */
using System;
using System.Diagnostics;
using System.IO;

using com.ms.vjsharp.lang;
using lornevia.c4;
using lornevia.core;
using lornevia.toolkit.imaging;
using lornevia.util;

using lornevia.application.core.utilities;

using Class = java.lang.Class;

namespace lornevia.application.plugin.installer
{
    [Serializable]
    public abstract class IapInstaller : BaseInstaller
    {
        public static String LICENSE_PATH_PREFERENCE = "licensePath";
        public static String USE_PROD_LICENSE_FOR_IAP = "useProdLicenseforIAP";

        /// <summary>
        /// Where the license preference is read and the install property is written; it may be
        /// null, which the install step checks before writing.
        /// </summary>
        Class connectionClass;

        public IapInstaller(Class connectionClass)
        {
            this.connectionClass = connectionClass;
        }

        public override void install(Product product)
        {
            String id = productIdentifier(product);
            logger.debug("IapInstaller.install() called with [" + id + "].");

            // Trimmed, so a preference of only whitespace counts as unset.
            String licensePath = StringImpl.trim(Preference.getString(connectionClass, IapInstaller.LICENSE_PATH_PREFERENCE, ""));
            if (StringImpl.equals(licensePath, ""))
            {
                logger.debug("No license path specified.");
                // Defaults to true, so the product license is used unless the product's preference
                // turns it off.
                if (Preference.getBoolean(ObjectImpl.getClass(product), IapInstaller.USE_PROD_LICENSE_FOR_IAP, true))
                {
                    logger.debug("Product license to be used for IAP servers.");
                    if (product is ProductBase)
                    {
                        ProductBase prod = (ProductBase)product;
                        if (!StringImpl.equals(prod.getLicenseIdentifier(), ""))
                        {
                            licensePath = prod.getLicenseLocation();
                            logger.debug("Product license location to be used is [" + licensePath + "].");
                        }
                        else
                        {
                            logger.debug("Product has no license component, no action taken.");
                        }
                    }
                    else
                    {
                        logger.debug("Product not derived from ProductBase, no action taken.");
                    }
                }
                else
                {
                    logger.debug("Product license is not to be used for IAP servers.");
                }
            }
            else
            {
                logger.debug("License preference is [" + licensePath + "].");
            }

            if (!StringImpl.equals(licensePath, ""))
            {
                // The stored path is always absolute, whichever way it was found.
                licensePath = Locator.getAbsolutePath(licensePath);
                if (connectionClass != null)
                {
                    setInstallProperty(connectionClass, IapInstaller.LICENSE_PATH_PREFERENCE, licensePath);
                }
                else
                {
                    logger.warning("No connection class so can't set license.");
                }
            }

            logger.debug("IapInstaller.install() for [" + id + "] complete.");
        }

        public override void repair(Product product)
        {
            install(product);
        }

        public override void uninstall(Product product)
        {
            //Do nothing
        }

        public virtual void stopServer(int port)
        {
            string portStr = StringImpl.valueOf(port);
            string path = Platform.getToolkitPath(ObjectImpl.getClass(this));
            string iapctlPath = System.IO.Path.Combine(path, "iapctl.exe");
            string iapshutdownPath = System.IO.Path.Combine(path, "iapshutdown.exe");

            logger.debug("Stopping server on port [" + StringImpl.valueOf(port) + "].");

            // Stays -1 only if the probe neither ran nor threw, in which case the shutdown is
            // skipped.
            int status = -1;
            try
            {
                String args = "-server localhost:" + portStr + " -alive";

                ProcessStartInfo psi = new ProcessStartInfo();
                logger.debug("Running [" + iapctlPath + "] with args [" + args + "].");
                psi.FileName = iapctlPath;
                psi.Arguments = args;
                psi.CreateNoWindow = true;
                psi.ErrorDialog = true;
                psi.UseShellExecute = false;

                Process proc = Process.Start(psi);
                proc.WaitForExit();
                status = proc.ExitCode;
            }
            catch (Exception e)
            {
                // A probe that cannot be run counts as success, so shutdown is still tried; only a
                // nonzero iapctl exit code skips it.
                status = 0;
                logger.warning("Could not use iapctl to close server on port [" + portStr + "] (" + e + ").");
            }

            if (status == 0)
            {
                try
                {
                    // Do shut down, then no waiting for actions complete if attached (grace = 0)
                    String args = "-grace 0 -server localhost:" + portStr;

                    ProcessStartInfo psi = new ProcessStartInfo();
                    logger.debug("Running [" + iapshutdownPath + "] with args [" + args + "].");
                    psi.FileName = iapshutdownPath;
                    psi.Arguments = args;
                    psi.CreateNoWindow = true;
                    psi.ErrorDialog = true;
                    psi.UseShellExecute = false;

                    // iapshutdown's exit code is not checked; only a failure to start it is
                    // logged.
                    Process proc = Process.Start(psi);
                    proc.WaitForExit();
                }
                catch (Exception e)
                {
                    logger.warning("Could not use iapshutdown to close server on port [" + portStr + "] (" + e + ").");
                }
            }
        }
    }
}
