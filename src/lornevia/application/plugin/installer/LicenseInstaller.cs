/*
 * Checks a product's licence at install and repair time. Install acts only on ProductBase products
 * with a non-blank licence identifier. It copies the licence provider's timeout, retries and host
 * preferences into install properties. It then asks the product's licence service for a licence,
 * unless the product's own preference, a Root exclusion or the NoUI quiet mode blocks the check.
 * Repair simply re-runs install, and uninstall only logs.
 */
using System;
using com.ms.vjsharp.lang;
using lornevia.application.services.iap;
using lornevia.c4;
using lornevia.toolkit.licensing;
using lornevia.util;

namespace lornevia.application.plugin.installer
{
	public class LicenseInstaller : BaseInstaller
	{
		/// <summary>
		/// Names of the licence provider's preferences (the options it hands to the licence
		/// manager).
		/// </summary>
		public static string LICENSE_TIMEOUT_PREFERENCE = "LicenseTimeout";
		public static string LICENSE_RETRIES_PREFERENCE = "LicenseRetries";
		public static string LICENSE_HOST_PREFERENCE = "LicenseHost";

		/// <summary>
		/// Read against the product's own class, so each product type can switch the install-time
		/// check off. It defaults to true.
		/// </summary>
		private const string INSTALL_LICENSE_PREFERENCE = "InstallLicense";
		/// <summary>
		/// Created at type initialisation and returned by getInstance.
		/// </summary>
		private static LicenseInstaller instance = new LicenseInstaller();
		
		public LicenseInstaller()
		{
		}
		
		public static LicenseInstaller getInstance()
		{
			LicenseInstaller result = instance;
			return result;
		}
		
		public override void install(Product product)
{
   this.doInstall(product);
}
		
		public override void repair(Product product)
{
   this.doRepair(product);
}
		
		public override void uninstall(Product product)
{
   this.doUninstall(product);
}
		
		private void doInstall(Product product)
{
   string productIdentifier = this.productIdentifier(product);
   logger.debug((System.Object)("LicenseInstaller.install() called with [" + productIdentifier + "]."));
   if (product is ProductBase)
   {
       ProductBase pb = (ProductBase)product;
       // A null identifier, or one that trims to empty, marks a product without licensing.
       if (pb.getLicenseIdentifier() != null && !StringImpl.equals(StringImpl.trim(pb.getLicenseIdentifier()), (System.Object)""))
       {
           string timeout = Preference.getString(java.lang.Class.FromType(typeof(Provider)), LICENSE_TIMEOUT_PREFERENCE, "0");
           string retries = Preference.getString(java.lang.Class.FromType(typeof(Provider)), LICENSE_RETRIES_PREFERENCE, "0");
           string host = Preference.getString(java.lang.Class.FromType(typeof(Provider)), LICENSE_HOST_PREFERENCE, "");
           // Timeout and retries default to "0", so they are copied whenever the stored value is
           // not empty. Host defaults to empty, so it is written only when one is set.
           if (StringImpl.length(timeout) > 0)
               this.setInstallProperty(java.lang.Class.FromType(typeof(Provider)), LICENSE_TIMEOUT_PREFERENCE, timeout);
           if (StringImpl.length(retries) > 0)
               this.setInstallProperty(java.lang.Class.FromType(typeof(Provider)), LICENSE_RETRIES_PREFERENCE, retries);
           if (StringImpl.length(host) > 0)
               this.setInstallProperty(java.lang.Class.FromType(typeof(Provider)), LICENSE_HOST_PREFERENCE, host);
           // All three conditions must hold: the product preference is true, Root's
           // Install_EXCLUDE_LICENSE is not exactly "true", and the quiet mode is not "NoUI".
           if (Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass((System.Object)product), INSTALL_LICENSE_PREFERENCE, true) && !StringImpl.equals(Preference.getString(java.lang.Class.FromType(typeof(Root)), "Install_" + "EXCLUDE_LICENSE", "false"), (System.Object)"true") && !StringImpl.equals(Preference.getString(java.lang.Class.FromType(typeof(Root)), lornevia.application.installer.BaseInstallerProperties.QUIETMODE_IPROPERTY, ""), (System.Object)"NoUI"))
           {
               // A false result is not acted on here, because hasLicense has already requested
               // registration where it could.
               if (this.hasLicense(pb))
                   logger.debug((System.Object)"Product is licensed.");
           }
           else
               logger.debug((System.Object)"No installation license check requested.");
       }
       else
           logger.debug((System.Object)"Product doesn't support licensing, no action taken.");
   }
   else
       logger.debug((System.Object)"Product not derived from ProductBase, no action taken.");
   logger.debug((System.Object)("LicenseInstaller.install() for [" + productIdentifier + "] complete."));
}
		
		private void doRepair(Product product)
{
   string productIdentifier = this.productIdentifier(product);
   logger.debug((System.Object)("LicenseInstaller.repair() called with [" + productIdentifier + "]."));
   this.install(product);
   logger.debug((System.Object)("LicenseInstaller.repair() for [" + productIdentifier + "] complete."));
}
		
		/// <summary>
		/// Leaves licences in place and only logs entry and exit.
		/// </summary>
		private void doUninstall(Product product)
{
   string productIdentifier = this.productIdentifier(product);
   logger.debug((System.Object)("LicenseInstaller.uninstall() called with [" + productIdentifier + "]."));
   logger.debug((System.Object)("LicenseInstaller.uninstall() for [" + productIdentifier + "] complete."));
}
		
		/// <summary>
		/// Returns false when there is no licence service, or when an exception is thrown; the
		/// exception is logged rather than passed on. When the service answers no and is a
		/// ProductLicense, registerLicense(false) is called before returning.
		/// </summary>
		private bool hasLicense(ProductBase product)
{
   bool licensed = false;
   try
   {
       lornevia.c4.services.LicenseService licSvc = product.getLicenseService();
       if (licSvc != null)
       {
           licensed = lornevia.c4.utilities.Result.resolveAsBoolean(licSvc.hasLicense(product.getLicenseIdentifier()));
           logger.debug((System.Object)("LicenseInstaller.hasLicense returned [" + (licensed ? "true" : "false") + "]."));
           if (licensed == false && licSvc is ProductLicense)
               ((ProductLicense)licSvc).registerLicense(false);
       }
       else
       {
           logger.debug((System.Object)"Could not install license [LicenseInstaller.hasLicense returned NULL LicenseService service].");
       }
   }
   catch (System.Exception ex)
   {
       logger.error((System.Object)("Could not install license (" + com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(ex) + ")."));
   }
   return licensed;
}
	}
}
