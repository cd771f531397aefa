/*
 * Starts and stops local toolkit servers (DbS, DcS, HcS) and lets registered listeners rewrite the
 * options of any server that is about to start. Each of DbS and DcS first tries a Windows service
 * found by name and, failing that, runs a batch script from the toolkit folder. Positional
 * arguments for those scripts are built from Preference values cleaned by quoteArgument and
 * plainArgument. The constructor starts DbS and then HcS according to preferences. DcS follows DbS
 * at once when DbS is a service, or from the Exited handler once dbstart.bat finishes. Listeners
 * live in one static list shared by every caller and are called in the order they were added.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Text;
using java.util;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.imaging;
using lornevia.toolkit;
using lornevia.toolkit.database;
using lornevia.toolkit.dicom;
using lornevia.toolkit.hardcopy;
using lornevia.toolkit.imaging;
using lornevia.util;
using Class = java.lang.Class;
using StringBuffer = java.lang.StringBuffer;
using InputStream = java.io.InputStream;
using ObjectImpl = com.ms.vjsharp.lang.ObjectImpl;

namespace lornevia.application.services.iap
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/core/interfaces/Service;")]
	public class IAPMgr : lornevia.application.core.interfaces.Service
	{
		/// <summary>
		/// A closed set of server identities: the constructor is private, so only the four static
		/// instances exist and callers can compare them by reference. getName returns the name
		/// passed in, not what ToString yields.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Server
		{
			private String name;
			public static readonly Server DbS = new Server("DbS");
			public static readonly Server DcS = new Server("DcS");
			public static readonly Server HcS = new Server("HcS");
			public static readonly Server PrS = new Server("PrS");

			private Server(String name)
			{
				this.name = name;
			}

			public String getName()
			{
				return name;
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public new object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// serverStarting receives the options string produced so far and returns the string to
		/// hand to the next listener. The string is null when the manager itself starts DbS, DcS or
		/// HcS.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		[com.ms.vjsharp.cor.JavaInterface]
		public interface Listener
		{
			String serverStarting(Server server, String options);
		}

		/// <summary>
		/// Preference keys with their fallback values. A licence path counts as absent when it
		/// equals LICENSE_NONE, and it is then sent as a "skip" placeholder.
		/// </summary>
		public const String LOCALAE_PREFERENCE = "LocalAETitle";
		public const String LOCALAE_DEFAULT = "localhost";
		public const String LICENSE_PREFERENCE = "licensePath";
		public const String LICENSE_NONE = "";

		public const String DBROOT_PREFERENCE = "DbRoot";
		public const String DBROOT_DEFAULT = "data/dbase/p10dbase";
		public const String DBPORT_PREFERENCE = "DbPort";
		public const String DBPORT_DEFAULT = "3225";
		public const String DBHOST_PREFERENCE = "DbHost";
		public const String DBHOST_DEFAULT = "localhost";
		public const String DBAUTOSHUT_PREFERENCE = "DbAutoShutdown";
		public const String DBAUTOSHUT_DEFAULT = "true";
		public const String DBMAXSIZE_PREFERENCE = "DbMaxSizeInMB";
		public const String DBMAXSIZE_DEFAULT = "2000";
		public const String DBSERVICE_PREFERENCE = "DbService";
		public const String DBSERVICE_DEFAULT = "false";
		public const String DBNAME_PREFERENCE = "DbName";
		public const String DBNAME_DEFAULT = "dbserver";

		public const String DCCONFIG_PREFERENCE = "DcConfigPath";
		public const String DCCONFIG_DEFAULT = "data/config";
		public const String DCNAME_PREFERENCE = "DcName";
		public const String DCNAME_DEFAULT = "dcserver";
		public const String DCPORT_PREFERENCE = "DcPort";
		public const String DCPORT_DEFAULT = "3456";

		public const String HCPORT_PREFERENCE = "HcPort";
		public const String HCPORT_DEFAULT = "9876";
		public const String HCSTART_PREFERENCE = "StartHcS";
		public const String HCSTART_DEFAULT = "false";
		public const String HCDEFAULTS_PREFERENCE = "HcDefaultsFile";
		/// <summary>
		/// This resource name is resolved through ResourceHandler.asResource in startHcS and is not
		/// treated as a file path.
		/// </summary>
		public const String HCDEFAULTS_DEFAULT = "urn:" + "lornevia.application.services.iap.IAPMgr" + "/resources/HCdefaults.properties";

		public const String PRPORT_PREFERENCE = "PrPort";
		public const String PRPORT_DEFAULT = "5102";

		/// <summary>
		/// The DbS keys are read under the DatabaseConnection preference scope and the DcS keys
		/// under DicomConnection, not under IAPMgr.
		/// </summary>
		public const String DBBASE_LICENSE_KEY = "dbbase.license.key";
		public const String DBVSFILE_LICENSE_KEY = "dbvsfile.license.key";
		public const String DCBASE_LICENSE_KEY = "dcbase.license.key";
		public const String HCBASE_LICENSE_KEY = "hcbase.license.key";
		public const String PRBASE_LICENSE_KEY = "prbase.license.key";
		public const String PR3D_LICENSE_KEY = "pr3d.license.key";
		public const String PRSEG3_LICENSE_KEY = "prseg3.license.key";

		/// <summary>
		/// This is read with a default of true. When it is false, startDcS deletes the named-server
		/// registry entry without first asking iapctl whether DcS is alive.
		/// </summary>
		public const String VERIFY_DCRUNNING_KEY = "dcserver.verifyToDeleteReg";

		/// <summary>
		/// executeSetupBatch looks for this script in the toolkit folder under the application
		/// path.
		/// </summary>
		public const String SVCMGR = "SvcMgr.bat";

		/// <summary>
		/// All instances share this list. Listeners are notified in the order they were added, and
		/// addListener keeps out entries the list already contains.
		/// </summary>
		private static List listeners = new ArrayList();

		/// <summary>
		/// Every toolkit server a connection starts is started through the manager, which hands
		/// its options to the listeners (the products' licences).
		/// </summary>
		static IAPMgr()
		{
			// This runs once, when the type is first initialised, so routing of connections
			// through the listeners begins only after IAPMgr is first touched.
			Connection.notify(new ConnectionListener());
		}

		/// <summary>
		/// A null listener, or one the list already contains by equality, is ignored.
		/// </summary>
		public static void addListener(Listener listener)
		{
			if (listener != null && !listeners.contains(listener))
			{
				listeners.add(listener);
			}
		}

		/// <summary>
		/// A null listener, or one that is not in the list, is ignored.
		/// </summary>
		public static void removeListener(Listener listener)
		{
			if (listener != null && listeners.contains(listener))
			{
				listeners.remove(listener);
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Connection+InvokeListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ConnectionListener : Connection.InvokeListener
		{
			public virtual String notify(Connection connection, StringBuffer options)
			{
				String result = IAPMgr.newConnection(connection, options.ToString());
				return result;
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public new virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Maps the connection's runtime type to a server; imaging connections map to PrS. Any
		/// other type maps to null, and fireServerStarting then returns the options unchanged; for
		/// example, a DicomConnection never reaches a listener.
		/// </summary>
		private static String newConnection(Connection connection, String options)
		{
			Server server = null;
			if (connection is DatabaseConnection)
			{
				server = Server.DbS;
			}
			else if (connection is HardcopyConnection)
			{
				server = Server.HcS;
			}
			else if (connection is ImagingConnection)
			{
				server = Server.PrS;
			}

			String result = fireServerStarting(server, options);
			return result;
		}

		/// <summary>
		/// Chains the listeners: with A then B and options "x", A receives "x" and returns, say, "x
		/// a", and B then receives "x a". The last result wins. With a null server, or an empty
		/// list, the input is returned as is. An exception from a listener propagates and skips the
		/// listeners after it.
		/// </summary>
		private static String fireServerStarting(Server server, String options)
		{
			String result = options;
			if (server != null)
			{
				Iterator iterator = listeners.iterator();
				while (iterator.hasNext())
				{
					Listener listener = (Listener)iterator.next();
					result = listener.serverStarting(server, result);
				}
			}

			return result;
		}

		/// <summary>
		/// Used only by the constructor; the static info and error helpers fetch a logger on each
		/// call.
		/// </summary>
		private lornevia.application.core.interfaces.Logger logger;

		public IAPMgr()
		{
			logger = lornevia.application.core.utilities.Log.getLogger(this);

			// DbS is requested before HcS. When DbS runs from its script, startDbS returns once
			// the process has been launched, not once the server is up.
			if (!Preference.getBoolean(Class.FromType(typeof(IAPMgr)), "StartDbS", false))
			{
				logger.info("DbS not needed.");
			}
			else
			{
				startDbS();
			}

			if (!Preference.getBoolean(Class.FromType(typeof(IAPMgr)), HCSTART_PREFERENCE, false))
			{
				logger.info("HcS not needed.");
			}
			else
			{
				startHcS(Preference.getBoolean(Class.FromType(typeof(IAPMgr)), "StartHcSLazy", false));
			}
		}

		public static String getDbServiceName()
		{
			String name = Preference.getString(Class.FromType(typeof(IAPMgr)), DBNAME_PREFERENCE, DBNAME_DEFAULT);
			return name;
		}

		public static String getDcServiceName()
		{
			String name = Preference.getString(Class.FromType(typeof(IAPMgr)), DCNAME_PREFERENCE, DCNAME_DEFAULT);
			return name;
		}

		/// <summary>
		/// Match is exact and case-sensitive, and the first service with that name wins. A null or
		/// empty name returns null without querying the system.
		/// </summary>
		private static ServiceController findService(String name)
		{
			ServiceController service = null;
			// Mono on Unix has no service control manager (GetServices throws there), so no server
			// is installed as a service and each one is started from its script in the toolkit folder.
			if (name != null && name.Length > 0 && Environment.OSVersion.Platform != PlatformID.Unix)
			{
				// The installed services are enumerated again on every call, so hasService,
				// startService and stopService each pay for a full query.
				ServiceController [] services = ServiceController.GetServices();
				for (int i = 0; i < services.Length; i++)
				{
					if (String.Equals(services[i].ServiceName, name))
					{
						service = services[i];
						break;
					}
				}
			}

			return service;
		}

		public static bool hasService(String serviceName)
		{
			bool found = findService(serviceName) != null;
			return found;
		}

		/// <summary>
		/// Returns true whenever the service exists, whether it was already running or Start was
		/// just requested; Start does not wait for the Running state. False means no such service,
		/// and the callers then fall back to the scripts.
		/// </summary>
		public static bool startService(String serviceName)
		{
			ServiceController service = findService(serviceName);
			bool started;
			if (service == null)
			{
				started = false;
			}
			else
			{
				// If it's not already running then we should start it.
				if (!ServiceControllerStatus.Running.Equals(service.Status))
				{
					service.Start();
				}

				started = true;
			}

			return started;
		}

		/// <summary>
		/// As with startService, true only means the service exists, and Stop is issued only when
		/// the service is currently Running.
		/// </summary>
		public static bool stopService(String serviceName)
		{
			ServiceController service = findService(serviceName);
			bool stopped;
			if (service == null)
			{
				stopped = false;
			}
			else
			{
				if (ServiceControllerStatus.Running.Equals(service.Status))
				{
					service.Stop();
				}

				stopped = true;
			}

			return stopped;
		}

		public static void startDbS()
		{
			startDbS(false);
		}

		/// <summary>
		/// The service flag only adds the "-install" switch to the dbstart.bat command line.
		/// Listeners are notified with null options and their result is discarded, so they can act
		/// only through side effects.
		/// </summary>
		public static void startDbS(bool service)
		{
			// Notify any listeners
			fireServerStarting(Server.DbS, null);

			// A service needs no exit callback, so DcS is considered here straight away. On the
			// script path the same check happens later in dbStarted.
			if (startService(getDbServiceName()))
			{
				// If configured as a windows service then we're done, else we have to start it manually
				info("DbS started or already running as a Windows Service.");

				if (!Preference.getBoolean(Class.FromType(typeof(IAPMgr)), "StartDcS", false))
				{
					info("DcS not needed.");
				}
				else
				{
					startDcS();
				}
			}
			else
			{
				Process process = new Process();

				String toolkitPath = Platform.getToolkitPath(Class.FromType(typeof(IAPMgr)));
				String licensePath = Preference.getString(Class.FromType(typeof(DatabaseConnection)), LICENSE_PREFERENCE, LICENSE_NONE);
				String port = Preference.getString(Class.FromType(typeof(IAPMgr)), DBPORT_PREFERENCE, DBPORT_DEFAULT);
				String dbRoot = Preference.getString(Class.FromType(typeof(IAPMgr)), DBROOT_PREFERENCE, DBROOT_DEFAULT);

				String baseLicense = Preference.getString(Class.FromType(typeof(DatabaseConnection)), DBBASE_LICENSE_KEY, "");
				String vsFileLicense = Preference.getString(Class.FromType(typeof(DatabaseConnection)), DBVSFILE_LICENSE_KEY, "");

				// The script runs with the toolkit folder as its working directory, so relative
				// preference paths are turned into absolute paths first.
				toolkitPath = Locator.getAbsolutePath(toolkitPath);
				dbRoot = Locator.getAbsolutePath(dbRoot);
				if (!String.Equals(licensePath, LICENSE_NONE))
				{
					licensePath = Locator.getAbsolutePath(licensePath);
				}

				info("Ready to start DbS [" + dbRoot + "] from [" + toolkitPath + "] with license [" + licensePath + "].");

				try
				{
					// '-install' switch should be the first argument (if present)
					String install = service ? "-install" : "";
					String t0 = quoteArgument(toolkitPath);
					String t1 = quoteArgument(dbRoot);
					String t2 = plainArgument(port);
					String t3 = "skip";
					String t4 = "skip";
					String t5 = "skip";

					if (!String.Equals(licensePath, LICENSE_NONE))
					{
						t3 = quoteArgument(licensePath);
					}
					if (baseLicense != null && baseLicense != "")
					{
						t4 = quoteArgument(baseLicense);
					}
					if (vsFileLicense != null && vsFileLicense != "")
					{
						t5 = quoteArgument(vsFileLicense);
					}

					String arguments = install + " " + t0 + " " + t1 + " " + t2 + " " + t3 + " " + t4 + " " + t5;

					ProcessStartInfo info = new ProcessStartInfo();
					info.WorkingDirectory = toolkitPath;
					info.FileName = Path.Combine(toolkitPath, "dbstart.bat");
					info.Arguments = arguments;
					info.CreateNoWindow = true;
					info.UseShellExecute = false;

					// The environment block is copied from the current process.
					// StringDictionary.Add throws on an existing key, so any inherited ELMDIR is
					// removed before the backslash form of the toolkit path is set.
					StringDictionary vars = info.EnvironmentVariables;
					if (vars.ContainsKey("ELMDIR"))
					{
						vars.Remove("ELMDIR");
					}
					vars.Add("ELMDIR", toolkitPath.Replace('/', '\\'));

					process.StartInfo = info;

					// Attach an events handler
					process.EnableRaisingEvents = true;
					process.Exited += new EventHandler(dbStarted);

					process.Start();
				}
				catch (Exception exc)
				{
					// Launch failures are logged and not thrown. The "DbS starting." line below is
					// logged even after a failure.
					error("Could not start DbS (" + exc + ").");
				}

				info("DbS starting.");
			}
		}

		/// <summary>
		/// The exit of dbstart.bat is taken to mean DbS is up; the exit code is not examined. The
		/// Process is closed to release its handle, and DcS is then started if StartDcS is set.
		/// </summary>
		private static void dbStarted(object sender, EventArgs arg)
		{
			info("DbS started.");

			Process process = (Process) sender;
			process.Close();

			if (!Preference.getBoolean(Class.FromType(typeof(IAPMgr)), "StartDcS", false))
			{
				info("DcS not needed.");
			}
			else
			{
				startDcS();
			}
		}

		/// <summary>
		/// A server installed as a service is never stopped here, so only script-launched servers
		/// are stopped. dbstop.bat is launched and not awaited.
		/// </summary>
		public static void stopDbS()
		{
			if (hasService(getDbServiceName()))
			{
				info("DbS configured as a Windows Service so not stopping it.");
			}
			else
			{
				Process process = new Process();
				String toolkitPath = Platform.getToolkitPath(Class.FromType(typeof(IAPMgr)));
				String port = Preference.getString(Class.FromType(typeof(IAPMgr)), DBPORT_PREFERENCE, DBPORT_DEFAULT);

				toolkitPath = Locator.getAbsolutePath(toolkitPath);

				info("Ready to stop DbS from [" + toolkitPath + "] on port [" + port + "].");

				try
				{
					String arguments = quoteArgument(toolkitPath) + " " + plainArgument(port);

					ProcessStartInfo info = new ProcessStartInfo();
					info.WorkingDirectory = toolkitPath;
					info.FileName = Path.Combine(toolkitPath, "dbstop.bat");
					info.Arguments = arguments;
					info.CreateNoWindow = true;
					info.UseShellExecute = false;

					process.StartInfo = info;
					process.Start();
				}
				catch (Exception exc)
				{
					error("Could not stop DbS (" + exc + ").");
				}

				info("DbS stopping.");
			}
		}

		public static void startDcS()
		{
			startDcS(false);
		}

		/// <summary>
		/// With wait set, the call blocks until dcstart.bat exits; dcStarted is still raised.
		/// </summary>
		public static void startDcS(bool wait)
		{
			// Notify any listeners
			fireServerStarting(Server.DcS, null);

			if (startService(getDcServiceName()))
			{
				// If configured as a windows service then we're done, else we have to start it manually
				info("DcS started or already running as a Windows Service.");
			}
			else
			{
				Process process = new Process();

				// We need to ensure that a fully qualified filename is passed to guarantee that it resolves correctly
				String toolkitPath = Path.GetFullPath(Platform.getToolkitPath(Class.FromType(typeof(IAPMgr))));
				String licensePath = Preference.getString(Class.FromType(typeof(DicomConnection)), LICENSE_PREFERENCE, LICENSE_NONE);
				String port = Preference.getString(Class.FromType(typeof(IAPMgr)), DCPORT_PREFERENCE, DCPORT_DEFAULT);
				String configPath = Preference.getString(Class.FromType(typeof(IAPMgr)), DCCONFIG_PREFERENCE, DCCONFIG_DEFAULT);
				String serverName = Preference.getString(Class.FromType(typeof(IAPMgr)), DCNAME_PREFERENCE, DCNAME_DEFAULT);
				String dbPort = Preference.getString(Class.FromType(typeof(IAPMgr)), DBPORT_PREFERENCE, DBPORT_DEFAULT);
				String baseLicense = Preference.getString(Class.FromType(typeof(DicomConnection)), DCBASE_LICENSE_KEY, "");
				bool verifyRunning = Preference.getBoolean(Class.FromType(typeof(DicomConnection)), VERIFY_DCRUNNING_KEY, true);

				// Delete the DcServer registry to remove any previous invalid/unusable IP addresses.  When DcS
				// starts it will scan for all currently useable IP addresses and create a new DcServer registry.
				if (verifyRunning == false || isDcServerRunning() == false)
				{
					Microsoft.Win32.RegistryKey key = null;

					try
					{
						// The named-server key under HKLM is opened writable, which needs
						// sufficient rights. Any failure here is swallowed so that DcS startup
						// still goes ahead.
						key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Talvetro\\CDMDcS\\named", true);

						if (key != null)
						{
							bool found = false;

							// The subkey is matched case-insensitively before deletion because
							// DeleteSubKeyTree throws when the subkey is absent.
							foreach (String subKeyName in key.GetSubKeyNames())
							{
								if (String.Equals(subKeyName, serverName, StringComparison.OrdinalIgnoreCase))
								{
									found = true;
									break;
								}
							}

							if (found)
							{
								info("Deleting DcServer registry for [" + serverName + "].");

								key.DeleteSubKeyTree(serverName);
							}
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						if (key != null)
						{
							key.Close();
						}
					}
				}

				toolkitPath = Locator.getAbsolutePath(toolkitPath);
				configPath = Locator.getAbsolutePath(configPath);
				if (!String.Equals(licensePath, LICENSE_NONE))
				{
					licensePath = Locator.getAbsolutePath(licensePath);
				}

				info("Ready to start DcS [" + configPath + "] from [" + toolkitPath + "] with license [" + licensePath + "].");

				try
				{
					// These are positional like the DbS arguments but carry no install switch.
					// Example: `"C:\t" "C:\t\cfg" 3456 dcserver 3225 skip skip` for default
					// preferences without licences.
					String t0 = quoteArgument(toolkitPath);
					String t1 = quoteArgument(configPath);
					String t2 = plainArgument(port);
					String t3 = plainArgument(serverName);
					String t4 = plainArgument(dbPort);
					String t5 = "skip";
					String t6 = "skip";

					if (!String.Equals(licensePath, LICENSE_NONE))
					{
						t5 = quoteArgument(licensePath);
					}
					if (baseLicense != null && baseLicense != "")
					{
						t6 = quoteArgument(baseLicense);
					}

					String arguments = t0 + " " + t1 + " " + t2 + " " + t3 + " " + t4 + " " + t5 + " " + t6;

					ProcessStartInfo info = new ProcessStartInfo();
					info.WorkingDirectory = toolkitPath;
					info.FileName = System.IO.Path.Combine(toolkitPath, "dcstart.bat");
					info.Arguments = arguments;
					info.CreateNoWindow = true;
					info.UseShellExecute = false;

					StringDictionary vars = info.EnvironmentVariables;
					if (vars.ContainsKey("ELMDIR"))
					{
						vars.Remove("ELMDIR");
					}
					vars.Add("ELMDIR", toolkitPath.Replace('/', '\\'));

					process.StartInfo = info;
					process.EnableRaisingEvents = true;
					process.Exited += new EventHandler(dcStarted);

					process.Start();

					if (wait)
					{
						process.WaitForExit();
					}
				}
				catch (Exception exc)
				{
					error("Could not start DcS (" + exc + ").");
				}

				info("DcS starting.");
			}
		}

		/// <summary>
		/// Runs iapctl with, for the default port, "-server localhost:3456 -alive" and waits with
		/// no timeout. An exit code of 0 means alive, and any launch failure yields false.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(12)]
		public static bool isDcServerRunning()
		{
			String toolkitPath = Path.GetFullPath(Platform.getToolkitPath(Class.FromType(typeof(IAPMgr))));
			String port = Preference.getString(Class.FromType(typeof(IAPMgr)), DCPORT_PREFERENCE, DCPORT_DEFAULT);
			String dcs = toolkitPath + "/iapctl.exe";

			int result = -1;
			try
			{
				String arguments = "-server localhost:" + port + " -alive";

				ProcessStartInfo startInfo = new ProcessStartInfo();
				info("Running [" + dcs + "] with args [" + arguments + "].");
				startInfo.FileName = dcs;
				startInfo.Arguments = arguments;
				startInfo.CreateNoWindow = true;
				startInfo.ErrorDialog = true;
				startInfo.UseShellExecute = false;

				Process process = Process.Start(startInfo);
				process.WaitForExit();
				result = process.ExitCode;
			}
			catch (Exception exc)
			{
				result = 0;
				error("Could not use iapctl to verify server on port [" + port + "] (" + exc + ").");
				return false;
			}

			return (result == 0);
		}

		/// <summary>
		/// Only logs and releases the process handle; unlike dbStarted, nothing is chained after
		/// it.
		/// </summary>
		private static void dcStarted(object sender, EventArgs arg)
		{
			info("DcS started.");

			Process process = (Process) sender;
			process.Close();
		}

		/// <summary>
		/// Mirrors stopDbS: a service is left running, and otherwise dcstop.bat is launched and not
		/// awaited.
		/// </summary>
		public static void stopDcS()
		{
			if (hasService(getDcServiceName()))
			{
				info("DcS configured as a Windows Service so not stopping it.");
			}
			else
			{
				Process process = new Process();
				String toolkitPath = Platform.getToolkitPath(Class.FromType(typeof(IAPMgr)));
				String port = Preference.getString(Class.FromType(typeof(IAPMgr)), DCPORT_PREFERENCE, DCPORT_DEFAULT);

				toolkitPath = Locator.getAbsolutePath(toolkitPath);

				info("Ready to stop DcS from [" + toolkitPath + "] on port [" + port + "].");

				try
				{
					String arguments = quoteArgument(toolkitPath) + " " + plainArgument(port);

					ProcessStartInfo info = new ProcessStartInfo();
					info.WorkingDirectory = toolkitPath;
					info.FileName = Path.Combine(toolkitPath, "dcstop.bat");
					info.Arguments = arguments;
					info.CreateNoWindow = true;
					info.UseShellExecute = false;

					process.StartInfo = info;
					process.Start();
				}
				catch (Exception exc)
				{
					error("Could not stop DcS (" + exc + ").");
				}

				info("DcS stopping.");
			}
		}

		/// <summary>
		/// Arguments are passed as given, without quoteArgument or plainArgument. Returns the
		/// script path once launched, or null when the script is missing or the launch fails. An
		/// exitHandler that is not an EventHandler fails the cast, and that failure is logged and
		/// returns null.
		/// </summary>
		public static String executeSetupBatch(String arguments, bool wait, object exitHandler)
		{
			try
			{
				String applicationPath = Locator.getApplicationPath();

				String toolkitDir = applicationPath + java.io.File.separator + "toolkit";
				String batchFile = toolkitDir + java.io.File.separator + SVCMGR;
				if (!File.Exists(batchFile))
				{
					return null;
				}

				// Execute the setup batch file
				Process process = new Process();

				if (exitHandler != null)
				{
					process.EnableRaisingEvents = true;
					process.Exited += (EventHandler) exitHandler;
				}
				else
				{
					process.EnableRaisingEvents = false;
				}

				// Setup the environment for the execution of the setup batch file
				ProcessStartInfo info = process.StartInfo;
				info.FileName = batchFile;
				info.WorkingDirectory = toolkitDir;
				info.Arguments = arguments;
				info.CreateNoWindow = true;
				info.UseShellExecute = false;

				// Execute command
				process.Start();

				if (wait)
				{
					process.WaitForExit();
				}

				return batchFile;
			}
			catch (Exception exc)
			{
				error("ServicesInstaller failed to execute batch file to setup Windows Services.\n" + exc);
			}

			return null;
		}

		public static void startHcS()
		{
			startHcS(false);
		}

		/// <summary>
		/// No process is launched for HcS. Non-lazy mode notifies the listeners and registers a
		/// HardcopyConnection to localhost on the configured port in the imaging context. Lazy mode
		/// only records the address and the configuration for the client to use later.
		/// </summary>
		public static void startHcS(bool lazy)
		{
			// Notify any listeners
			if (!lazy)
			{
				fireServerStarting(Server.HcS, null);
			}

			// Create the hardcopy connection details
			String defaultsFile = Preference.getString(Class.FromType(typeof(IAPMgr)), HCDEFAULTS_PREFERENCE, HCDEFAULTS_DEFAULT);
			String address = "localhost:" + Preference.getString(Class.FromType(typeof(IAPMgr)), HCPORT_PREFERENCE, HCPORT_DEFAULT);

			info("Ready to start HcS [" + address + ", " + defaultsFile + "]" + (!lazy?".":"(configuration only)."));

			try
			{
				info("HcS starting.");

				// In both branches the stream is handed on and is not closed here.
				InputStream input = Preference.getInputStream(null, ResourceHandler.asResource(defaultsFile));
				if (lazy)
				{
					// We only tell the Client about it so that it can find the Hardcopy configuration file when it needs to open one.
					String property = Class.FromType(typeof(ImagingContext)).getName();
					property = property.Replace('.', '/');
					property = property.Substring(0, property.LastIndexOf('/'));
					property = property + "/ImagingContext.hardcopy";
					Platform.setSystemProperty(property, address);
					ContextBroker.supersede("#Hardcopy.Configuration", input);
				}
				else
				{
					// The same context is bound twice: once as a factory to fetch its Postmaster,
					// and once as the ImagingContext that receives the connection.
					Postmaster postmaster = (Postmaster) ((ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
					ImagingContext context = (ImagingContext) ContextBroker.bindToObject("#ImagingContext");
					HardcopyConnection connection = new HardcopyConnection(address, postmaster, input);
					context.set("#Toolkit.Hardcopy", connection);
				}

				info("HcS started.");
			}
			catch (Exception exc)
			{
				error("Could not start HcS [" + address + ", " + defaultsFile + "] (" + exc + ").");
			}
		}

		/// <summary>
		/// Double quotes are stripped before wrapping so a value cannot end the quoted argument
		/// early. For example a"b becomes "ab", and null becomes an empty quoted argument.
		/// </summary>
		private static String quoteArgument(String value)
		{
			return "\"" + (value == null ? "" : value.Replace("\"", "")) + "\"";
		}

		/// <summary>
		/// Drops the characters that cmd.exe treats specially, so "3225&amp;x" becomes "3225x".
		/// Null yields an empty result.
		/// </summary>
		private static String plainArgument(String value)
		{
			if (value == null)
			{
				return "";
			}

			StringBuilder result = new StringBuilder();
			foreach (char ch in value)
			{
				if ("\"&|<>^%".IndexOf(ch) < 0)
				{
					result.Append(ch);
				}
			}
			return result.ToString();
		}

		private static void info(String message)
		{
			lornevia.application.core.utilities.Log.getLogger(Class.FromType(typeof(IAPMgr))).info(message);
		}

		private static void error(String message)
		{
			lornevia.application.core.utilities.Log.getLogger(Class.FromType(typeof(IAPMgr))).error(message);
		}
		/// <summary>
		/// These lifecycle hooks do nothing. All starting happens in the constructor and in the
		/// static methods.
		/// </summary>
		public virtual void start()
		{
		}
		public virtual void stop()
		{
		}
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public new virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
