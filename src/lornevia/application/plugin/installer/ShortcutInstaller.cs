/*
 * Creates, repairs and removes a product's desktop and start-menu shortcuts. install resolves the
 * product's information and derives the folder name, the .lnk name, the target path and the icon
 * path. It then saves each shortcut through a Windows Script Host shell object. Each shortcut has
 * its own preference gate and its own try, so a failure in one is logged and the other is still
 * attempted. uninstall derives the same paths, deletes the files, and then removes the start-menu
 * folder once it is empty. The virtual folder lookups and the three customizing hooks let
 * subclasses change where shortcuts go and what they run.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IWshRuntimeLibrary;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.application.installer;
using lornevia.core;
using lornevia.util;
namespace lornevia.application.plugin.installer
{
	/// <summary>
	/// Creates desktop and start-menu shortcuts for a product and removes them again, using the
	/// Windows Script Host shell, per user or for all users.
	/// </summary>
	public class ShortcutInstaller : lornevia.application.plugin.installer.BaseInstaller
	{
		/// <summary>
		/// Read against the product's own class, so each product can turn off its own desktop
		/// shortcut. STARTMENU_SHORTCUT_PREFERENCE works the same way for the start-menu shortcut.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const string DESKTOP_SHORTCUT_PREFERENCE = "InstallDesktopShortcut";
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const string STARTMENU_SHORTCUT_PREFERENCE = "InstallStartMenuShortcut";
		/// <summary>
		/// Read against the Root class, unlike the two above, so a single true value stops both
		/// shortcuts for every product.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public const string CONTAINER_PREFERENCE = "Install_EXCLUDE_CONTAINER";
		/// <summary>
		/// The instance getInstance returns. The public constructor still lets subclasses and other
		/// callers create their own.
		/// </summary>
		private static lornevia.application.plugin.installer.ShortcutInstaller instance = new lornevia.application.plugin.installer.ShortcutInstaller();
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public ShortcutInstaller() : base()
		{
		}
		public static lornevia.application.plugin.installer.ShortcutInstaller getInstance()
		{
			return lornevia.application.plugin.installer.ShortcutInstaller.instance;
		}
		public override void install(lornevia.c4.Product product)
		{
			string productId = this.productIdentifier(product);
			this.logger.debug(new java.lang.StringBuffer().append("ShortcutInstaller.install() called with [").append(productId).append("].").ToString());
			// This one shell object builds both shortcuts; the folder lookups create their own
			// shell objects.
			IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
			// All-users mode holds only when the trimmed ALLUSERS property equals "1" exactly; an
			// empty, missing or other value means the current user.
			bool allUsers = com.ms.vjsharp.lang.StringImpl.equals(com.ms.vjsharp.lang.StringImpl.trim(lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(Root)), lornevia.application.installer.BaseInstallerProperties.ALLUSERS_IPROPERTY, "")), (object)"1");
			// Every value is resolved before either gate is checked, so the paths are worked out
			// even when neither shortcut is wanted.
			lornevia.c4.Information information = (lornevia.c4.Information)lornevia.c4.utilities.Result.resolve(product.getInformation());
			string companyName = lornevia.c4.utilities.Result.resolveAsString(information.getCompanyName());
			string identifier = lornevia.c4.utilities.Result.resolveAsString(information.getProductIdentifier());
			string productName = lornevia.c4.utilities.Result.resolveAsString(information.getProductName());
			string productVersion = lornevia.c4.utilities.Result.resolveAsString(information.getProductVersion());
			string location = lornevia.c4.utilities.Result.resolveAsString(information.getProductLocation());
			// Relative product locations are made absolute so the shortcut target and working
			// directory do not depend on the installer's current directory.
			location = lornevia.application.core.utilities.Locator.getAbsolutePath(location);
			// A subclass's target name wins. Only null falls back to the product container; an
			// empty string is kept as given.
			string targetName = this.getCustomizedTargetName();
			if (targetName == null)
				targetName = lornevia.c4.utilities.Result.resolveAsString(information.getProductContainer());
			// The icon name is resolved against the product location later, by getIconPath.
			string iconName = lornevia.c4.utilities.Result.resolveAsString(information.getProductIcon());
			// The start-menu folder falls back from company name to product name to identifier,
			// taking the first non-empty one.
			string folderName = (com.ms.vjsharp.lang.StringImpl.length(companyName) > 0) ? companyName : (com.ms.vjsharp.lang.StringImpl.length(productName) > 0) ? productName : identifier;
			// The shortcut file is named after the product, or after the target when there is no
			// product name, e.g. "Viewer" gives "Viewer.lnk".
			string shortcutName = new java.lang.StringBuffer().append((com.ms.vjsharp.lang.StringImpl.length(productName) > 0) ? productName : targetName).append(".lnk").ToString();
			// The same allUsers flag goes to both folder lookups.
			string desktopFolder = this.getDesktopFolder(allUsers);
			string desktopShortcutPath = System.IO.Path.Combine(desktopFolder, shortcutName);
			// CreateShortcut only builds the shortcut object in memory; nothing is written until
			// Save is called.
			IWshRuntimeLibrary.IWshShortcut desktopShortcut = (IWshRuntimeLibrary.IWshShortcut)((IWshRuntimeLibrary.IWshShell3)shell).CreateShortcut(desktopShortcutPath);
			string programsFolder = this.getProgramsFolder(allUsers);
			// The start-menu layout is Programs, then folderName, then shortcutName. For example,
			// company "Lab" and product "Viewer" give Programs\Lab\Viewer.lnk, while the desktop
			// gets Viewer.lnk directly.
			string startMenuFolder = System.IO.Path.Combine(programsFolder, folderName);
			string startMenuShortcutPath = System.IO.Path.Combine(startMenuFolder, shortcutName);
			IWshRuntimeLibrary.IWshShortcut startMenuShortcut = (IWshRuntimeLibrary.IWshShortcut)((IWshRuntimeLibrary.IWshShell3)shell).CreateShortcut(startMenuShortcutPath);
			// The desktop shortcut is made only when the product's preference allows it (default
			// true) and the root container-exclusion preference is not set (default false).
			if (lornevia.util.Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass((object)product), DESKTOP_SHORTCUT_PREFERENCE, true) && !lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(Root)), CONTAINER_PREFERENCE, false))
			{
				// This try covers only the desktop shortcut, so a failure here is logged and the
				// start-menu shortcut is still attempted.
				try
				{
					// The extension test uses a lowercased copy, but the path keeps the original
					// casing: "App.EXE" gets no suffix and stays "App.EXE".
					string lowerTarget = com.ms.vjsharp.lang.StringImpl.toLowerCase(targetName);
					// A target without an .exe, .bat or .cmd ending gets ".exe" appended, so "app"
					// becomes "app.exe" while "run.bat" stays as is.
					string extension = (!com.ms.vjsharp.lang.StringImpl.endsWith(lowerTarget, ".exe") && !com.ms.vjsharp.lang.StringImpl.endsWith(lowerTarget, ".bat") && !com.ms.vjsharp.lang.StringImpl.endsWith(lowerTarget, ".cmd")) ? ".exe" : "";
					// With location C:\App and target "app", the target path becomes
					// C:\App\app.exe.
					string targetPath = System.IO.Path.Combine(location, new java.lang.StringBuffer().append(targetName).append(extension).ToString());
					string iconPath = this.getIconPath(location, iconName);
					// The shortcut starts in the product folder itself.
					string workingDirectory = location;
					string arguments = this.getCustomizedArguments();
					if (arguments == null)
						arguments = "";
					string description = this.getCustomizedDescription();
					if (description == null)
						description = new java.lang.StringBuffer().append((com.ms.vjsharp.lang.StringImpl.length(productName) > 0) ? productName : identifier).append((com.ms.vjsharp.lang.StringImpl.length(productVersion) > 0) ? new java.lang.StringBuffer().append(" ").append(productVersion).ToString() : "").ToString();
					this.logger.debug(new java.lang.StringBuffer().append("Creating shortcut=[").append(desktopShortcutPath).append("] with target=[").append(targetPath).append("], arguments=[").append(arguments).append("], iconLocation=[").append(iconPath).append("], description=[").append(description).append("], working directory=[").append(workingDirectory).append("].").ToString());
					desktopShortcut.TargetPath = targetPath;
					desktopShortcut.Arguments = arguments;
					desktopShortcut.IconLocation = iconPath;
					desktopShortcut.Description = description;
					desktopShortcut.WorkingDirectory = workingDirectory;
					desktopShortcut.Save();
					this.logger.debug("Shortcut created.");
				}
				catch (System.Exception ex)
				{
					this.logger.error(new java.lang.StringBuffer().append("Could not create desktop shortcut (").append((object)ex).append(").").ToString());
				}
			}
			else
			{
				this.logger.info("No desktop shortcut requested.");
			}
			// The same two gates as the desktop shortcut, with the start-menu preference in place
			// of the desktop one.
			if (lornevia.util.Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass((object)product), STARTMENU_SHORTCUT_PREFERENCE, true) && !lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(Root)), CONTAINER_PREFERENCE, false))
			{
				try
				{
					// Saving a shortcut into a folder that does not exist fails, so the folder is
					// created first.
					if (!System.IO.Directory.Exists(startMenuFolder))
					{
						this.logger.debug(new java.lang.StringBuffer().append("Creating [").append(startMenuFolder).append("].").ToString());
						System.IO.Directory.CreateDirectory(startMenuFolder);
						this.logger.debug(new java.lang.StringBuffer().append("Created [").append(startMenuFolder).append("].").ToString());
					}
					// Target, icon, working directory and arguments are derived exactly as for the
					// desktop shortcut, so both shortcuts launch the same program.
					string lowerTarget = com.ms.vjsharp.lang.StringImpl.toLowerCase(targetName);
					string extension = (!com.ms.vjsharp.lang.StringImpl.endsWith(lowerTarget, ".exe") && !com.ms.vjsharp.lang.StringImpl.endsWith(lowerTarget, ".bat") && !com.ms.vjsharp.lang.StringImpl.endsWith(lowerTarget, ".cmd")) ? ".exe" : "";
					string targetPath = System.IO.Path.Combine(location, new java.lang.StringBuffer().append(targetName).append(extension).ToString());
					string iconPath = this.getIconPath(location, iconName);
					string workingDirectory = location;
					string arguments = this.getCustomizedArguments();
					if (arguments == null)
						arguments = "";
					string description = this.getCustomizedDescription();
					// Unlike the desktop default, this description leaves out the version.
					if (description == null)
						description = (com.ms.vjsharp.lang.StringImpl.length(productName) > 0) ? productName : identifier;
					this.logger.debug(new java.lang.StringBuffer().append("Creating shortcut=[").append(startMenuShortcutPath).append("] with target=[").append(targetPath).append("], arguments=[").append(arguments).append("], iconLocation=[").append(iconPath).append("], description=[").append(description).append("], working directory=[").append(workingDirectory).append("].").ToString());
					startMenuShortcut.TargetPath = targetPath;
					startMenuShortcut.Arguments = arguments;
					startMenuShortcut.IconLocation = iconPath;
					startMenuShortcut.Description = description;
					startMenuShortcut.WorkingDirectory = workingDirectory;
					startMenuShortcut.Save();
					this.logger.debug("Shortcut created.");
				}
				catch (System.Exception ex)
				{
					this.logger.error(new java.lang.StringBuffer().append("Could not create start menu shortcut (").append((object)ex).append(").").ToString());
				}
			}
			else
			{
				this.logger.debug("No start menu shortcut required.");
			}
			this.logger.debug(new java.lang.StringBuffer().append("ShortcutInstaller.install() for [").append(productId).append("] complete.").ToString());
		}
		/// <summary>
		/// Repair just runs install again; Save overwrites any existing shortcut.
		/// </summary>
		public override void repair(lornevia.c4.Product product)
		{
			string productId = this.productIdentifier(product);
			this.logger.debug(new java.lang.StringBuffer().append("ShortcutInstaller.repair() called with [").append(productId).append("].").ToString());
			this.install(product);
			this.logger.debug(new java.lang.StringBuffer().append("ShortcutInstaller.repair() for [").append(productId).append("] complete.").ToString());
		}
		public override void uninstall(lornevia.c4.Product product)
		{
			string productId = this.productIdentifier(product);
			this.logger.debug(new java.lang.StringBuffer().append("ShortcutInstaller.uninstall() called with [").append(productId).append("].").ToString());
			// Uninstall must derive paths exactly as install does, otherwise it looks for the
			// wrong files.
			bool allUsers = com.ms.vjsharp.lang.StringImpl.equals(com.ms.vjsharp.lang.StringImpl.trim(lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(Root)), lornevia.application.installer.BaseInstallerProperties.ALLUSERS_IPROPERTY, "")), (object)"1");
			// Only path inputs are read here; version, location and icon play no part in removal.
			lornevia.c4.Information information = (lornevia.c4.Information)lornevia.c4.utilities.Result.resolve(product.getInformation());
			string companyName = lornevia.c4.utilities.Result.resolveAsString(information.getCompanyName());
			string identifier = lornevia.c4.utilities.Result.resolveAsString(information.getProductIdentifier());
			string productName = lornevia.c4.utilities.Result.resolveAsString(information.getProductName());
			// The customized target name has to be asked for again, because it decides the .lnk
			// name when the product has no name.
			string targetName = this.getCustomizedTargetName();
			if (targetName == null)
				targetName = lornevia.c4.utilities.Result.resolveAsString(information.getProductContainer());
			string folderName = (com.ms.vjsharp.lang.StringImpl.length(companyName) > 0) ? companyName : (com.ms.vjsharp.lang.StringImpl.length(productName) > 0) ? productName : identifier;
			string shortcutName = new java.lang.StringBuffer().append((com.ms.vjsharp.lang.StringImpl.length(productName) > 0) ? productName : targetName).append(".lnk").ToString();
			string desktopFolder = this.getDesktopFolder(allUsers);
			string desktopShortcutPath = System.IO.Path.Combine(desktopFolder, shortcutName);
			System.IO.FileInfo desktopShortcutFile = new System.IO.FileInfo(desktopShortcutPath);
			string programsFolder = this.getProgramsFolder(allUsers);
			string startMenuFolder = System.IO.Path.Combine(programsFolder, folderName);
			string startMenuShortcutPath = System.IO.Path.Combine(startMenuFolder, shortcutName);
			System.IO.FileInfo startMenuShortcutFile = new System.IO.FileInfo(startMenuShortcutPath);
			// Each deletion has its own try, so a failed desktop delete still lets the start-menu
			// entry be removed.
			if (desktopShortcutFile.Exists)
			{
				try
				{
					this.logger.debug(new java.lang.StringBuffer().append("Deleting [").append(desktopShortcutFile.FullName).append("].").ToString());
					desktopShortcutFile.Delete();
					this.logger.debug(new java.lang.StringBuffer().append("Deleted [").append(desktopShortcutFile.FullName).append("].").ToString());
				}
				catch (System.Exception ex)
				{
					this.logger.error(new java.lang.StringBuffer().append("Could not delete desktop shortcut (").append((object)ex).append(").").ToString());
				}
			}
			else
			{
				this.logger.info("Desktop shortcut does not exist, no action taken.");
			}
			if (startMenuShortcutFile.Exists)
			{
				try
				{
					this.logger.debug(new java.lang.StringBuffer().append("Deleting [").append(startMenuShortcutFile.FullName).append("].").ToString());
					startMenuShortcutFile.Delete();
					this.logger.debug(new java.lang.StringBuffer().append("Deleted [").append(startMenuShortcutFile.FullName).append("].").ToString());
					// The folder is removed only once it is empty, so other shortcuts in the same
					// company folder are kept.
					if (System.IO.Directory.GetFileSystemEntries(startMenuFolder).Length == 0)
					{
						this.logger.debug(new java.lang.StringBuffer().append("The [").append(startMenuFolder).append("] directory is now empty, removing it.").ToString());
						System.IO.Directory.Delete(startMenuFolder, true);
						this.logger.debug(new java.lang.StringBuffer().append("Removed [").append(startMenuFolder).append("].").ToString());
					}
					else
					{
						this.logger.debug(new java.lang.StringBuffer().append("The [").append(startMenuFolder).append("] directory still has entries, leaving it.").ToString());
					}
				}
				catch (System.Exception ex)
				{
					this.logger.error(new java.lang.StringBuffer().append("Could not delete start menu shortcut (").append((object)ex).append(").").ToString());
				}
			}
			else
			{
				this.logger.info("Start menu shortcut does not exist, no action taken.");
			}
			this.logger.debug(new java.lang.StringBuffer().append("ShortcutInstaller.uninstall() for [").append(productId).append("] complete.").ToString());
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual string getDesktopFolder(bool forAllUsers)
		{
			string folder = null;
			// If the all-users folder lookup fails, the code falls back to the current user's
			// desktop instead of aborting.
			if (forAllUsers)
			{
				this.logger.debug("All users specified.");
				try
				{
					object folderName = "AllUsersDesktop";
					IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
					// SpecialFolders.Item takes the folder name by reference as an object, hence
					// the boxed local.
					folder = ((object)((IWshRuntimeLibrary.IWshShell3)shell).SpecialFolders.Item(ref folderName)).ToString();
				}
				catch (System.Exception ex)
				{
					folder = null;
					this.logger.error(new java.lang.StringBuffer().append("Could not install desktop shortcut for all users, installing only for current (").append((object)ex).append(").").ToString());
				}
			}
			else
			{
				this.logger.debug("All users not specified.");
			}
			if (folder == null)
				folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
			this.logger.debug(new java.lang.StringBuffer().append("Got desktop folder [").append(folder).append("].").ToString());
			return folder;
		}
		/// <summary>
		/// Works like getDesktopFolder but for the programs folder, falling back to the current
		/// user's Programs folder. Both methods are virtual, so a subclass can change where
		/// shortcuts land.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual string getProgramsFolder(bool forAllUsers)
		{
			string folder = null;
			if (forAllUsers)
			{
				this.logger.debug("All users specified.");
				try
				{
					object folderName = "AllUsersPrograms";
					IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
					folder = ((object)((IWshRuntimeLibrary.IWshShell3)shell).SpecialFolders.Item(ref folderName)).ToString();
				}
				catch (System.Exception ex)
				{
					folder = null;
					this.logger.error(new java.lang.StringBuffer().append("Could not install start menu shortcut for all users, installing only for current (").append((object)ex).append(").").ToString());
				}
			}
			else
			{
				this.logger.debug("All users not specified.");
			}
			if (folder == null)
				folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs);
			this.logger.debug(new java.lang.StringBuffer().append("Got programs folder [").append(folder).append("].").ToString());
			return folder;
		}
		/// <summary>
		/// Subclasses override this; null means use the product container name.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual string getCustomizedTargetName()
		{
			return null;
		}
		/// <summary>
		/// Subclasses override this; null means use the default name and version description.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual string getCustomizedDescription()
		{
			return null;
		}
		/// <summary>
		/// Subclasses override this; null means no arguments.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual string getCustomizedArguments()
		{
			return null;
		}
		/// <summary>
		/// Prefers an .ico file next to the product: "app" becomes "app.ico" and "app.png" becomes
		/// "app.ico" when that file exists; otherwise the plain combined path is kept.
		/// </summary>
		private string getIconPath(string location, string name)
		{
			string combined = System.IO.Path.Combine(location, name);
			string iconPath = combined;
			// The extension returned includes the dot, so it is compared against ".ico"
			// case-insensitively.
			if (!System.IO.Path.HasExtension(iconPath) || !System.IO.Path.GetExtension(iconPath).ToLower().Equals("ico"))
			{
				if (!System.IO.Path.HasExtension(iconPath) && !System.IO.File.Exists(iconPath))
					iconPath = new java.lang.StringBuffer().append(iconPath).append(".ico").ToString();
				// ChangeExtension replaces any existing extension, so ...\app.png becomes
				// ...\app.ico, and a bare "app" also ends up as "app.ico".
				iconPath = System.IO.Path.ChangeExtension(iconPath, "ico");
				// If the .ico variant does not exist, the original combined path is returned, so
				// "app.png" stays "app.png".
				if (!System.IO.File.Exists(iconPath))
					iconPath = combined;
			}
			return iconPath;
		}
	}
}
