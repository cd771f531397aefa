/*
 * Runs the database part of product install, repair and uninstall, and each step is skipped when a
 * Root preference excludes the database. Repair re-installs when the stored DbRoot preference is
 * empty or names no existing directory. Otherwise it rewrites the P10 volume path through dbi.exe
 * and records in InstallAction whether a later repair must retry. Uninstall stops the server and,
 * outside an upgrade, uses the KeepDatabase dialog to ask whether to rename the database folders
 * aside with a timestamp or delete their parent folder. Localized messages come from a lazily
 * bound, shared locale resource manager.
 */
using System;
using System.IO;
using System.Threading;
using com.ms.vjsharp.lang;
using lornevia.application.core.utilities;
using lornevia.application.services.iap;
using lornevia.c4;
using lornevia.core;
using lornevia.toolkit.database;
using lornevia.util;

namespace lornevia.application.plugin.installer
{
	public partial class DbsInstaller : IapInstaller
	{
		public const string DBSRC_PREFERENCE = "DbSrc";
		public const string DBDST_PREFERENCE = "DbDst";
		public const string DBDST_PROMPT = ":prompt:";

		/// <summary>
		/// Slot 0 holds the shared locale resource manager. The one-element array serves both as
		/// the lazily filled holder and as the lock object, and the static constructor sizes it
		/// before any use.
		/// </summary>
		private static LocaleResourceManager[] lrm;
		private java.lang.Class klass;
		private string fileBase;
		/// <summary>
		/// Created when the type is initialised, and getInstance returns this object.
		/// </summary>
		private static DbsInstaller instance = new DbsInstaller();

		public DbsInstaller() : base (java.lang.Class.FromType(typeof(DatabaseConnection)))
		{
			this.klass = ObjectImpl.getClass((object)this);
			this.fileBase = "lornevia.application.plugin.installer.PluginInstallerResource";
		}

		static DbsInstaller()
		{
			lrm = new LocaleResourceManager[1];
		}
		
		
		/// <summary>
		/// Binds the manager through ContextBroker on first use. The second null check inside the
		/// lock stops a second bind when two callers pass the outer check together. Later calls
		/// read slot 0 without locking.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
{
   if (lrm[0] == null)
   {
       lock(lrm)
       {
           if (lrm[0] == null)
               lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
       }
   }
   LocaleResourceManager lrm_ = lrm[0];
   return lrm_;
}
		
		private string getStringResource(string key)
{
   string stringResource = getLrmInstance().getStringResource((object)this.klass, this.fileBase, key);
   return stringResource;
}
		
		public static DbsInstaller getInstance()
		{
			DbsInstaller result = instance;
			return result;
		}
		
		
		public override void install(Product product)
{
   if (this.databaseIncluded())
       this.doInstall(product);
}
		
		public override void repair(Product product)
{
   if (this.databaseIncluded())
       this.doRepair(product);
}
		
		public override void uninstall(Product product)
{
   if (this.databaseIncluded())
       this.doUninstall(product);
}
		
		/// <summary>
		/// Returns false only when the Root preference Install_EXCLUDE_DATABASE equals "true"
		/// exactly. An absent preference reads as "false", so the database is included by default.
		/// </summary>
		private bool databaseIncluded()
{
   bool included = !StringImpl.equals(Preference.getString(java.lang.Class.FromType(typeof(Root)), "Install_" + "EXCLUDE_DATABASE", "false"), (object)"true");
   return included;
}
		
		/// <summary>
		/// Base repair runs first. Re-installing goes through install rather than doInstall, so the
		/// exclusion check is applied again.
		/// </summary>
		private void doRepair(Product product)
{
   string productIdentifier = this.productIdentifier(product);
   logger.debug((object)("DbsInstaller.repair() called with [" + productIdentifier + "]."));
   base.repair(product);
   string dbRoot = StringImpl.trim(Preference.getString(java.lang.Class.FromType(typeof(IAPMgr)), "DbRoot", ""));
   if (StringImpl.length(dbRoot) < 1)
   {
       logger.debug((object)"No dbRoot, re-installing.");
       this.install(product);
   }
   else
   {
       // Locator resolves a relative DbRoot before the directory test. A path that names no
       // directory also triggers a full re-install.
       dbRoot = Locator.getAbsolutePath(dbRoot);
       if (!System.IO.Directory.Exists(dbRoot))
       {
           logger.debug((object)("Invalid path in dbRoot [" + dbRoot + "], re-installing."));
           this.install(product);
       }
       else
       {
           logger.debug((object)"Valid dbRoot, adjusting volume info.");
           string dbPort = Preference.getString(java.lang.Class.FromType(typeof(IAPMgr)), "DbPort", "3225");
           this.adjustP10VolumeInfo(product, dbPort, dbRoot);
       }
   }
   logger.debug((object)("DbsInstaller.repair() for [" + productIdentifier + "] complete."));
}
		
		public virtual void doUninstall(Product product)
{
   string productIdentifier = this.productIdentifier(product);
   logger.debug((object)("DbsInstaller.uninstall() called with [" + productIdentifier + "]."));
   base.uninstall(product);
   string dbRoot = StringImpl.trim(Preference.getString(java.lang.Class.FromType(typeof(IAPMgr)), "DbRoot", ""));
   if (!StringImpl.equals(dbRoot, (object)""))
   {
       dbRoot = Locator.getAbsolutePath(dbRoot);
       if (System.IO.Directory.Exists(dbRoot))
       {
           string dbPort = StringImpl.trim(Preference.getString(java.lang.Class.FromType(typeof(IAPMgr)), "DbPort", "3225"));
           string updateMode = StringImpl.trim(Preference.getString(java.lang.Class.FromType(typeof(Root)), lornevia.application.installer.BaseInstallerProperties.UPDATEMODE_IPROPERTY, ""));
           // The server on DbPort is stopped even during an upgrade. A DbPort that is not an
           // integer makes parseInt throw here, and nothing in this method catches it.
           this.stopServer(java.lang.Integer.parseInt(dbPort));
           // An empty update mode means a plain uninstall. Any other value is treated as an
           // upgrade, and the data is left in place.
           if (StringImpl.equals(updateMode, (object)""))
           {
               // dataFolder is the parent of DbRoot. For DbRoot C:\App\Data\db it is C:\App\Data,
               // and p10files is the sibling C:\App\Data\p10files.
               string dataFolder = System.IO.Path.GetDirectoryName(dbRoot);
               KeepDatabase keep = new KeepDatabase();
               // Only Yes keeps the data. Any other result, including closing the dialog, takes
               // the delete branch.
               if (keep.getDialog().ShowDialog() == System.Windows.Forms.DialogResult.Yes)
               {
                   logger.debug((object)("User chose to keep database in [" + dataFolder + "]."));
                   System.DateTime now = System.DateTime.Now;
                   // The invariant culture keeps the yyyy-MM-dd_HH-mm suffix free of
                   // locale-specific digits or separators. One clock reading gives both folders
                   // the same suffix.
                   string nowStamp = now.ToString("yyyy-MM-dd_HH-mm", (System.IFormatProvider)System.Globalization.DateTimeFormatInfo.InvariantInfo);
                   string p10files = System.IO.Path.Combine(dataFolder, "p10files");
                   try
                   {
                       logger.debug((object)("Moving [" + dbRoot + "] to [" + dbRoot + "_" + nowStamp));
                       // The folders are renamed, not copied. If the second move fails, the first
                       // stays renamed and the message below is shown.
                       System.IO.Directory.Move(dbRoot, dbRoot + "_" + nowStamp);
                       logger.debug((object)"Moved.");
                       logger.debug((object)("Moving [" + p10files + "] to [" + p10files + "_" + nowStamp));
                       System.IO.Directory.Move(p10files, p10files + "_" + nowStamp);
                       logger.debug((object)"Moved.");
                   }
                   catch (System.Exception ex)
                   {
                       SimpleForm.message(this.getStringResource("CouldNotBackUpDatabase"), this.getStringResource("DatabaseError"), 33);
                       logger.error((object)("Could not back-up database (" + ex + ")."));
                   }
               }
               else
               {
                   logger.debug((object)"User chose to delete database.");
                   // Makes up to five attempts, with a one-second pause after each failure, and a
                   // successful delete ends the loop. This removes the whole parent folder, so the
                   // database, p10files and anything else in it go together. Afterwards only the
                   // folder's existence decides which message appears.
                   for (int i = 0; i < 5; i++)
                   {
                       try
                       {
                           logger.debug((object)("Attempt " + i + " to delete [" + dataFolder + "]."));
                           System.IO.Directory.Delete(dataFolder, true);
                       }
                       catch (System.Exception)
                       {
                           Thread.Sleep(1000);
                           continue;
                       }
                       break;
                   }
                   if (System.IO.Directory.Exists(dataFolder))
                   {
                       SimpleForm.message(this.getStringResource("CouldNotUninstallDatabase"), this.getStringResource("InstallationError"), 33);
                       logger.error((object)"Could not remove database.");
                   }
                   else
                   {
                       logger.debug((object)"Database removed.");
                   }
               }
           }
           else
               logger.debug((object)"In upgrade, no action taken.");
       }
       else
           logger.debug((object)("Invalid dbRoot [" + dbRoot + "], no action taken."));
   }
   else
       logger.debug((object)"No dbRoot, no action taken.");
   logger.debug((object)("DbsInstaller.uninstall() for [" + productIdentifier + "] complete."));
}
		
		/// <summary>
		/// Recursively copies src into dst, creating dst first, even when src then proves missing
		/// and ArgumentException is thrown. Existing target files are not overwritten: CopyTo with
		/// false throws instead.
		/// </summary>
		private static void DirectoryCopy(string src, string dst)
{
   if (!System.IO.Directory.Exists(dst))
   {
       System.IO.Directory.CreateDirectory(dst);
   }
   DirectoryInfo srcDir = new DirectoryInfo(src);
   if (!srcDir.Exists)
   {
       throw new ArgumentException("Source directory doesn't exist [" + src + "].");
   }
   FileInfo[] files = srcDir.GetFiles();
   for (int i = 0; i < files.Length; i++)
   {
       string tempPath;
       tempPath = System.IO.Path.Combine(dst, files[i].Name);
       files[i].CopyTo(tempPath, false);
   }
   DirectoryInfo[] dirs = srcDir.GetDirectories();
   for (int j = 0; j < dirs.Length; j++)
   {
       string tempPath;
       tempPath = System.IO.Path.Combine(dst, dirs[j].Name);
       DbsInstaller.DirectoryCopy(dirs[j].FullName, tempPath);
   }
}
		
		/// <summary>
		/// Stores DbRoot and DbPort as install properties and starts the database. It then uses
		/// dbi.exe to point volume 1 at the p10files sibling of DbRoot, and finally stops the
		/// server. A failed start is only logged, and dbi.exe is still tried.
		/// </summary>
		private void adjustP10VolumeInfo(Product product, string dbPort, string dbRoot)
{
   string toolPath = Platform.getToolkitPath(ObjectImpl.getClass((object)this));
   logger.debug((object)("Adjusting P10Volume Info for [" + dbPort + "," + dbRoot + "]."));
   this.setInstallProperty(java.lang.Class.FromType(typeof(IAPMgr)), "DbRoot", dbRoot);
   this.setInstallProperty(java.lang.Class.FromType(typeof(IAPMgr)), "DbPort", dbPort);
   try
   {
       IAPMgr.startDbS();
   }
   catch (System.Exception ex)
   {
       logger.warning((object)("Could not start database [" + dbPort + "," + dbRoot + "] (" + ex + ")."));
   }
   int returnCode = -1;
   try
   {
       string p10files = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dbRoot), "p10files");
       int portNumber = java.lang.Integer.parseInt(dbPort);
       // Forward slashes become backslashes, and each backslash is then doubled inside the escaped
       // quotes. C:/App/Data/p10files ends up as C:\\App\\Data\\p10files in the -c query.
       string arguments = " -database localhost:" + portNumber + " -c \"modify P10VolumeInfo (@VolumePath := \\\"" + p10files.Replace('/', '\\').Replace("\\", "\\\\") + "\\\") where @VolumeID = \\\"1\\\";\"";
       System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(toolPath, "dbi.exe"), arguments);
       logger.debug((object)("Starting dbi.exe in [" + toolPath + "] with args [" + arguments + "]."));
       startInfo.WorkingDirectory = toolPath;
       startInfo.UseShellExecute = false;
       startInfo.CreateNoWindow = true;
       startInfo.ErrorDialog = true;
       System.Diagnostics.Process p = System.Diagnostics.Process.Start(startInfo);
       p.EnableRaisingEvents = true;
       p.WaitForExit();
       returnCode = p.ExitCode;
   }
   catch (System.Exception ex)
   {
       logger.warning((object)("Could not modify P10 volume info (" + ex + ")."));
       returnCode = -1;
   }
   // Exit code 0 clears InstallAction. Any other code, including the -1 left by an exception, sets
   // it to Repair so a later run repeats this adjustment. WaitForExit above has no timeout.
   if (returnCode == 0)
   {
       logger.debug((object)"P10 volume adjusted.");
       this.setInstallProperty(java.lang.Class.FromType(typeof(Root)), "InstallAction", "");
   }
   else
   {
       logger.warning((object)"Could not adjust P10 volume info.  Setting Repair so a retry will occur.");
       this.setInstallProperty(java.lang.Class.FromType(typeof(Root)), "InstallAction", "Repair");
   }
   this.stopServer(java.lang.Integer.parseInt(dbPort));
}
	}
}
