/*
 * Records install, repair and uninstall of a product without changing anything else: each of the
 * three overrides writes a debug line, adds a localized message to the product's log through the
 * base class, then writes a closing debug line. The messages come from a locale resource manager
 * that is bound once, on first use, through ContextBroker and then reused by every call.
 */
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.application.installer;
using lornevia.core;
using lornevia.util;
namespace lornevia.application.plugin.installer
{
	public class HIPAAInstaller : lornevia.application.plugin.installer.BaseInstaller
	{
		/// <summary>
		/// The one-slot array holds the lazily bound manager and also serves as the lock object, so
		/// the slot can be filled after static initialization.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[] { null };
		/// <summary>
		/// Passed with fileBase on each lookup so resources are resolved relative to this class.
		/// </summary>
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(lornevia.application.plugin.installer.HIPAAInstaller));
		private static string fileBase = "lornevia.application.plugin.installer.PluginInstallerResource";
		/// <summary>
		/// Shared instance returned by getInstance; the public constructor still allows other
		/// instances.
		/// </summary>
		private static lornevia.application.plugin.installer.HIPAAInstaller instance = new lornevia.application.plugin.installer.HIPAAInstaller();
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public HIPAAInstaller() : base()
		{
		}
		public static lornevia.application.plugin.installer.HIPAAInstaller getInstance()
		{
			return lornevia.application.plugin.installer.HIPAAInstaller.instance;
		}
		public override void install(lornevia.c4.Product product)
		{
			string productId = this.productIdentifier(product);
			this.logger.debug(new java.lang.StringBuffer().append("HIPAAInstaller.install() called with [").append(productId).append("].").ToString());
			// Only this call reaches the product; the debug lines around it bracket it in the
			// logger.
			this.log(product, getStringResource("ProductInstalled"));
			this.logger.debug(new java.lang.StringBuffer().append("HIPAAInstaller.install() for [").append(productId).append("] complete.").ToString());
		}
		public override void repair(lornevia.c4.Product product)
		{
			string productId = this.productIdentifier(product);
			this.logger.debug(new java.lang.StringBuffer().append("HIPAAInstaller.repair() called with [").append(productId).append("].").ToString());
			this.log(product, getStringResource("ProductRepaired"));
			this.logger.debug(new java.lang.StringBuffer().append("HIPAAInstaller.repair() for [").append(productId).append("] complete.").ToString());
		}
		public override void uninstall(lornevia.c4.Product product)
		{
			string productId = this.productIdentifier(product);
			this.logger.debug(new java.lang.StringBuffer().append("HIPAAInstaller.uninstall() called with [").append(productId).append("].").ToString());
			this.log(product, getStringResource("ProductUninstalled"));
			this.logger.debug(new java.lang.StringBuffer().append("HIPAAInstaller.uninstall() for [").append(productId).append("] complete.").ToString());
		}
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// The unlocked check skips the lock once bound; the check inside the lock stops two
			// racing threads from both binding.
			if (lornevia.application.plugin.installer.HIPAAInstaller.lrm[0] == null)
			{
				object lockObject = lornevia.application.plugin.installer.HIPAAInstaller.lrm;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					if (lornevia.application.plugin.installer.HIPAAInstaller.lrm[0] == null)
						lornevia.application.plugin.installer.HIPAAInstaller.lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return lornevia.application.plugin.installer.HIPAAInstaller.lrm[0];
		}
		private static string getStringResource(string key)
		{
			// Looks up a key such as "ProductInstalled" in the fileBase resources for the current
			// locale.
			return getLrmInstance().getStringResource((object)lornevia.application.plugin.installer.HIPAAInstaller.klass, lornevia.application.plugin.installer.HIPAAInstaller.fileBase, key);
		}
	}
}
