using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using com.ms.vjsharp;

using lornevia;
using lornevia.application.core.utilities;
using lornevia.util;

using StringBuffer = java.lang.StringBuffer;

namespace lornevia.application.data.utilities
{

	public sealed class DbsMonitorInstallUtil
	{
		public const string DEFAULT_SERVICE_NAME = "DbsMonitorService";

		public const string DBS_MONITOR_SERVICE = "DBS_MONITOR_SERVICE";

		public const string DBS_LOW_WATERMARK = "LowWatermark";

		public const string DBS_HIGH_WATERMARK = "HighWatermark";

		public const string DBS_LAST_DAYS = "LastDays";

		public const string DBS_MAX_SIZE_IN_MB = "DbMaxSizeInMB";

		public const string LAST_DAYS = "DbsLastDays";

		public const string EXCLUDE_DATABASE = "EXCLUDE_DATABASE";

		public const string LOW_WATERMARK_PERCENT = "DbsLowWatermarkPercent";

		public const string HIGH_WATERMARK_PERCENT = "DbsHighWatermarkPercent";

		public const string SERVICE_NAME = "DbsServiceName";

		public const string CONFIG_FILE = "lornevia.DbsMonitorService.exe.config";
		/// <summary> Executes the installutil tool with the specified command line arguments.</summary>
		/// <param name="String">: arguments - The command line argumets for the installutil tool</param>
		/// <returns> int - The exit code of the process</returns>
		public static int executeInstallUtil(string arguments)
		{
			Process process = new Process();
			process.EnableRaisingEvents = false;

			// installutil.exe is run from the directory of the current runtime, not from the path.
			string filename = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "installutil.exe");

			ProcessStartInfo startInfo = process.StartInfo;
			startInfo.FileName = filename;
			startInfo.Arguments = arguments;
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;

			process.Start();
			// Blocks until the tool exits and then returns its exit code. No timeout is applied.
			process.WaitForExit();

			int exitCode = process.ExitCode;
			return exitCode;
		}


		/// <summary> Executes the command line service control manager utility with the 
		/// specified command line arguments.</summary>
		/// <param name="String">: arguments - The command line arguments for the service control manager 
		/// utility.</param>
		/// <returns> int - The exit code of the process.</returns>
		public static int executeSCUtil(string arguments)
		{
			Process process = new Process();
			process.EnableRaisingEvents = false;

			// sc.exe is given without a directory, so it is resolved through the normal process
			// search path.
			string filename = "sc.exe";

			ProcessStartInfo startInfo = process.StartInfo;
			startInfo.FileName = filename;
			startInfo.Arguments = arguments;
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;

			process.Start();
			process.WaitForExit();

			int exitCode = process.ExitCode;
			return exitCode;
		}


		/// <summary> Stops the specified service on the local computer.
		/// </summary>
		/// <param name="String">: serviceName - The name of the service to be stopped.
		/// 
		/// </param>
		/// <returns> int - The exit code of the process.
		/// 
		/// </returns>
		public static int stopService(string serviceName)
		{
			string arguments = new StringBuffer().append("stop ").append(DbsMonitorInstallUtil.quoteArgument(serviceName)).ToString();
			int exitCode = DbsMonitorInstallUtil.executeSCUtil(arguments);
			return exitCode;
		}


		/// <summary> Starts the specified service on the local computer.
		/// 
		/// </summary>
		/// <param name="String">: serviceName - The name of the service to be started.
		/// 
		/// </param>
		/// <returns> int - The exit code of the process.
		/// 
		/// </returns>
		public static int startService(string serviceName)
		{
			string arguments = new StringBuffer().append("start ").append(DbsMonitorInstallUtil.quoteArgument(serviceName)).ToString();
			int exitCode = DbsMonitorInstallUtil.executeSCUtil(arguments);
			return exitCode;
		}


		/// <summary>
		/// Embedded double quotes are removed before the value is wrapped, so the name stays a
		/// single argument. A null name becomes "".
		/// </summary>
		private static string quoteArgument(string value)
		{
			string text = value == null ? "" : value.Replace("\"", "");
			return new StringBuffer().append("\"").append(text).append("\"").ToString();
		}


		/// <summary> Retrieves the property from the preferences.  If the preference is non-existant,
		/// an empty string will be returned.
		/// </summary>
		/// <param name="Class">: klass - The class used to determine the package.
		/// 
		/// 
		/// </param>
		/// <param name="String">: key - The key of the preference.
		/// 
		/// </param>
		/// <returns> The value of the property or an empty string if the property does not exist.
		/// 
		/// </returns>
		public static string getProperty(java.lang.Class klass, string key)
		{
			// The key is built from the class's package with dots turned into slashes. For
			// example, class a.b.C with key K gives the key "a/b/K". A name without a dot is used
			// whole.
			string packageName = klass.getName();
			if (packageName.LastIndexOf('.') >= 0)
			{
				packageName = packageName.Substring(0, packageName.LastIndexOf('.') - 0);
			}
			packageName = packageName.Replace('.','/');
			string value = Platform.getSystemProperty(new StringBuffer().append(packageName).append("/").append(key).ToString());
			return value == null ? "" : value.Trim();
		}


		public static string getProperty(java.lang.Class klass, string key, string def)
		{
			string value = DbsMonitorInstallUtil.getProperty(klass,key);
			// def must not be null when the property is missing or blank, because it is trimmed.
			return value == null || value.Length <= 0 ? def.Trim() : value;
		}


		public static void setProperty(java.lang.Class klass, string key, string value)
		{
			string packageName = klass.getName();
			if (packageName.LastIndexOf('.') >= 0)
			{
				packageName = packageName.Substring(0, packageName.LastIndexOf('.') - 0);
			}
			packageName = packageName.Replace('.','/');
			Platform.setSystemProperty(new StringBuffer().append(packageName).append("/").append(key).ToString(),value);
		}


		/// <summary> Stores the property in the install properties file, under the same key as
		/// setProperty uses, so the value is kept for later installs and starts. Other entries of
		/// the file are kept.
		/// </summary>
		public static void setInstallProperty(java.lang.Class klass, string key, string value)
		{
			string packageName = klass.getName();
			if (packageName.LastIndexOf('.') >= 0)
			{
				packageName = packageName.Substring(0, packageName.LastIndexOf('.') - 0);
			}
			packageName = packageName.Replace('.','/');
			string file = getInstallPropertiesFile();
			java.util.Properties properties = new java.util.Properties();
			if (File.Exists(file))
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
			properties.setProperty(new StringBuffer().append(packageName).append("/").append(key).ToString(), value);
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


		public static string getInstallPropertiesFile()
		{
			string absolutePath = Locator.getAbsolutePath("install.properties");
			return absolutePath;
		}
	}
}
