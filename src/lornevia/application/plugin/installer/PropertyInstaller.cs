/*
 * Copies the product's install-time preferences into install properties and records where the
 * product's config folder lives. install reads each known installer property, then any extra names
 * listed in MsiProperties. Each one is read as "Install_" plus the name, and only non-empty
 * trimmed values are stored. Last, it builds a config path from the installation mode and product
 * identifier and stores it as "run.properties". Repair simply runs install again. Uninstall
 * removes the install properties file.
 */
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.installer;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using Product = lornevia.c4.Product;

namespace lornevia.application.plugin.installer
{
	public class PropertyInstaller : BaseInstaller
	{
		private static PropertyInstaller instance = new PropertyInstaller();
		[JavaFlags(4)]public PropertyInstaller()
		{
		}

		public static PropertyInstaller getInstance()
		{
			return instance;
		}

		public override void install(Product product)
		{
			string identifier = productIdentifier(product);
			logger.debug(new java.lang.StringBuffer().append("PropertyInstaller.install() called with [").append(identifier).append("].").ToString());
			// Each name X in INSTALLER_PROPERTIES is read from the preference "Install_X" and
			// written back under that same key.
			for (int i = 0; i < BaseInstallerProperties.INSTALLER_PROPERTIES.Length; i++)
			{
				string installerProperty = BaseInstallerProperties.INSTALLER_PROPERTIES[i];
				string installProperty = new java.lang.StringBuffer().append("Install_").append(installerProperty).ToString();
				string installValue = StringImpl.trim(Preference.getString(java.lang.Class.FromType(typeof(Root)), installProperty, ""));
				if (!StringImpl.equals(installValue, ""))
				{
					// For SOURCEDIR, a value with a single leading slash or backslash gets one
					// more of the same character. For example, "/srv/share" becomes "//srv/share"
					// and "\srv\share" becomes "\\srv\share". Values that already start with two
					// are left as they are.
					if (StringImpl.equals(installerProperty,"SOURCEDIR"))
					{
						
					if (StringImpl.startsWith(installValue, "/") && ! StringImpl.startsWith(installValue, "//")) 
						installValue = new java.lang.StringBuffer().append("/").append(installValue).ToString();

					if (StringImpl.startsWith(installValue, "\\") && ! StringImpl.startsWith(installValue, "\\\\") )
						installValue = new java.lang.StringBuffer().append("\\").append(installValue).ToString();				
					
					}
					setInstallProperty(java.lang.Class.FromType(typeof(Root)), installProperty, installValue);
				}
			}
			// MsiProperties holds further property names separated by spaces. For example, "A B"
			// makes the loop read Install_A and Install_B and store whichever is non-empty.
			string msiProperty = new java.lang.StringBuffer().append("Install_").append("MsiProperties").ToString();
			string msiValue = StringImpl.trim(Preference.getString(java.lang.Class.FromType(typeof(Root)), msiProperty, ""));
			if (!StringImpl.equals(msiValue, ""))
			{
				string[] properties = lornevia.application.core.utilities.StringUtil.split(msiValue, " ");
				for (int i = 0; i < properties.Length; i++)
				{
					string installProperty = new java.lang.StringBuffer().append("Install_").append(properties[i]).ToString();
					string installValue = StringImpl.trim(Preference.getString(java.lang.Class.FromType(typeof(Root)), installProperty, ""));
					if (!StringImpl.equals(installValue, ""))
					{
						setInstallProperty(java.lang.Class.FromType(typeof(Root)), installProperty, installValue);
					}
				}
			}
			// PERMACHINE takes the base folder from the common app-data system property and
			// PERUSER from the app-data one. Any other mode uses the application path, which,
			// unlike the other two, is not trimmed. A missing property gives "".
			string installationMode = ProductBase.getInstallationMode();
			string rubyLocation = "";
			if (StringImpl.equals(installationMode, ProductBase.InstallationMode.PERMACHINE))
			{
				rubyLocation = StringImpl.trim(java.lang.System.getProperty(Preference.path(java.lang.Class.FromType(typeof(Root)), BaseInstallerProperties.COMMONAPPDATAFOLDER_IPROPERTY), ""));
			}
			else if (StringImpl.equals(installationMode, ProductBase.InstallationMode.PERUSER))
			{
				rubyLocation = StringImpl.trim(java.lang.System.getProperty(Preference.path(java.lang.Class.FromType(typeof(Root)), BaseInstallerProperties.APPDATAFOLDER_IPROPERTY), ""));
			}
			else
			{
				rubyLocation = java.lang.System.getProperty(Preference.path(java.lang.Class.FromType(typeof(Root)), "lornevia/application/ApplicationPath"), "");
			}
			// For a base of "C:/Data" and identifier "Prod", this gives "C:/Data/Prod/config". An
			// empty base still gives "/Prod/config".
			rubyLocation = new java.lang.StringBuffer().append(rubyLocation).append("/").append(identifier).append("/config").ToString();
			setInstallProperty(java.lang.Class.FromType(typeof(Root)), "run.properties", rubyLocation);
			logger.debug(new java.lang.StringBuffer().append("PropertyInstaller.install() for [").append(identifier).append("] complete.").ToString());
		}

		public override void repair(Product product)
		{
			string identifier = productIdentifier(product);
			logger.debug(new java.lang.StringBuffer().append("PropertyInstaller.repair() called with [").append(identifier).append("].").ToString());
			install(product);
			logger.debug(new java.lang.StringBuffer().append("PropertyInstaller.repair() for [").append(identifier).append("] complete.").ToString());
		}

		/// <summary>
		/// Only the install properties file is removed. Install and repair both write to the store
		/// that this deletes.
		/// </summary>
		public override void uninstall(Product product)
		{
			string identifier = productIdentifier(product);
			logger.debug(new java.lang.StringBuffer().append("PropertyInstaller.uninstall() called with [").append(identifier).append("].").ToString());
			removeInstallPropertiesFile();
			logger.debug(new java.lang.StringBuffer().append("PropertyInstaller.uninstall() for [").append(identifier).append("] complete.").ToString());
		}
	}
}
