using lornevia.c4;
using lornevia.application.core.utilities;
using lornevia.util;
using System;
using Product = lornevia.c4.Product;
using Logger = lornevia.application.core.interfaces.Logger;

namespace lornevia.application.plugin.installer
{
	public abstract partial class BaseInstaller
	{
		private partial class InstallLogger
		{
			/// <summary>
			/// Appends the message with its level to install.log beside install.properties; messages
			/// below the logger's level are dropped. The file is started afresh by the first message
			/// of a run.
			/// </summary>
			private void log(Logger.Level messageLevel, object message)
			{
				if (messageLevel.intValue() < level.intValue())
				{
					return;
				}
				lock (this)
				{
					if (!logfileInitialized)
					{
						logfilename = Locator.getAbsolutePath("install.log");
						System.IO.File.WriteAllText(logfilename, "");
						logfileInitialized = true;
					}
					System.IO.File.AppendAllText(logfilename, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + messageLevel + " " + message + Environment.NewLine);
				}
			}
		}

		/// <summary>
		/// Stores the value under the preference path of klass and key (the key alone without a
		/// class), both in the running system properties and in install.properties, whose other
		/// entries are kept.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void setInstallProperty(java.lang.Class klass, string key, string value)
		{
			string path = (klass == null) ? key : Preference.path(klass, key);
			logger.debug("Setting install property [" + path + "] to [" + value + "].");
			Platform.setSystemProperty(path, value);
			string file = getInstallPropertiesFile();
			java.util.Properties properties = new java.util.Properties();
			if (System.IO.File.Exists(file))
			{
				java.io.InputStream input = new java.io.FileInputStream(file);
				try
				{
					properties.load(input);
				}
				finally
				{
					input.close();
				}
			}
			properties.setProperty(path, value);
			java.io.OutputStream output = new java.io.FileOutputStream(file);
			try
			{
				properties.store(output, null);
			}
			finally
			{
				output.close();
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void removeInstallPropertiesFile()
		{
			string file = getInstallPropertiesFile();
			if (System.IO.File.Exists(file))
			{
				logger.debug("Removing [" + file + "].");
				System.IO.File.Delete(file);
			}
		}

		/// <summary>
		/// Writes the message to the HIPAA audit log, naming the product by name, identifier and
		/// version.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void log(Product product, string message)
		{
			Information information = (Information) lornevia.c4.utilities.Result.resolve(product.getInformation());
			object[] parameters = { lornevia.c4.utilities.Result.resolveAsString(information.getProductIdentifier()), lornevia.c4.utilities.Result.resolveAsString(information.getProductName()), lornevia.c4.utilities.Result.resolveAsString(information.getProductVersion()) };
			string text = ((java.text.Format) new java.text.MessageFormat(message)).format((object) parameters);
			Log.getLogger("lornevia.application.HIPAA").audit(text);
		}
	}
}
