/*
 * Installs a product's database after the base install. DbSrc and DbDst are read from preferences
 * to pick the template and target folder. The database server on the configured port is stopped
 * next, and the database is then copied or kept. Errors in the copy stage are shown to the user
 * and logged, not thrown.
 */
using System;
using com.ms.vjsharp.lang;
using lornevia.application.core.utilities;
using lornevia.application.services.iap;
using lornevia.c4;
using lornevia.util;

namespace lornevia.application.plugin.installer
{
	public partial class DbsInstaller
	{
		/// <summary>
		/// Copies the database template named by the DbSrc preference into the data folder named
		/// by DbDst (asked of the user when it is ":prompt:"; beside the template's folder when
		/// empty), keeping a database already there, and points its P10 volume at the p10files
		/// folder beside it.
		/// </summary>
		public virtual void doInstall(Product product)
		{
			string productIdentifier = this.productIdentifier(product);
			logger.debug((object)("DbsInstaller.install() called with [" + productIdentifier + "]."));
			base.install(product);
			string dbSrc = StringImpl.trim(Preference.getString(this.klass, DBSRC_PREFERENCE, ""));
			string dbDst = StringImpl.trim(Preference.getString(this.klass, DBDST_PREFERENCE, ""));
			// With no source, nothing but the completion log runs, and dbDst goes unused.
			if (StringImpl.length(dbSrc) < 1)
			{
				logger.debug((object)"No database source, no action taken.");
			}
			else
			{
				dbSrc = Locator.getAbsolutePath(dbSrc);
				string dataFolder = System.IO.Path.GetDirectoryName(dbSrc);
				// A cancelled dialog gives "", which keeps the template's own folder: DbSrc
				// C:\app\db\master gives dbRoot C:\app\db\master, which already exists and is
				// kept.
				if (StringImpl.equals(dbDst, (object)DBDST_PROMPT))
				{
					DatabaseLocation location = new DatabaseLocation();
					location.InitialDirectory = dataFolder;
					dbDst = (location.getDialog().ShowDialog() == System.Windows.Forms.DialogResult.OK) ? location.Directory : "";
				}
				if (StringImpl.length(dbDst) > 0)
				{
					dataFolder = Locator.getAbsolutePath(dbDst);
				}
				string dbRoot = System.IO.Path.Combine(dataFolder, System.IO.Path.GetFileName(dbSrc));
				// The port is read from IAPMgr's DbPort preference, defaulting to 3225, and is
				// passed on to adjustP10VolumeInfo as text.
				string dbPort = StringImpl.trim(Preference.getString(java.lang.Class.FromType(typeof(IAPMgr)), "DbPort", "3225"));
				this.stopServer(java.lang.Integer.parseInt(dbPort));
				try
				{
					// Only the folder's existence is checked; its contents are not compared with
					// the template.
					if (System.IO.Directory.Exists(dbRoot))
					{
						logger.debug((object)("Database already in [" + dbRoot + "], kept."));
					}
					else
					{
						logger.debug((object)("Copying [" + dbSrc + "] to [" + dbRoot + "]."));
						DbsInstaller.DirectoryCopy(dbSrc, dbRoot);
					}
					// Created beside the database whether it was copied or kept; an existing
					// folder is left as it is.
					System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dataFolder, "p10files"));
					this.adjustP10VolumeInfo(product, dbPort, dbRoot);
				}
				catch (System.Exception ex)
				{
					SimpleForm.message(this.getStringResource("CouldNotInstallDatabase"), this.getStringResource("InstallationError"), 33);
					logger.error((object)("Could not install database (" + ex + ")."));
				}
			}
			logger.debug((object)("DbsInstaller.install() for [" + productIdentifier + "] complete."));
		}
	}
}
