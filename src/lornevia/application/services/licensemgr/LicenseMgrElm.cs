/*
 * Answers license questions by delegating to the shared LicenseElm hub, optionally pointing the
 * hub at this manager's own license directory for the length of each check. When a directory is
 * set and not blank, operationLicensed saves the hub's directory, swaps in its own, asks the hub,
 * and puts the saved one back. applicationLicensed does the same around its own work. If an
 * application is not licensed and generation is requested, a modal form hosting the license UI is
 * shown and the check is repeated.
 */
using System;



using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

using lornevia.util;
using lornevia.c4;
namespace lornevia.application.services.licensemgr
{	
	public class LicenseMgrElm : LicenseManager, lornevia.application.core.interfaces.Service {
		private LicenseElm licenseHub;
		private LicenseElmUi licenseGenerator;
		private Context productContext;
		private System.String licenseDirectory;
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private java.lang.Class klass;
		private System.String fileBase;
		/// <summary>
		/// With a null context and directory, checks use whatever directory the hub already has.
		/// </summary>
		public LicenseMgrElm() : this((Context) null, (System.String) null) {
		}
		public LicenseMgrElm(Context productContext, System.String licenseDirectory) {
			klass = java.lang.Class.FromType(this.GetType());
			fileBase = "lornevia.application.services.licensemgr.LicenseMgrResource";
			licenseHub = LicenseElm.instance();
			licenseGenerator = new LicenseElmUi();
			this.productContext = productContext;
			this.licenseDirectory = licenseDirectory;
			// The hub is refreshed once each time a manager is built.
			licenseHub.refresh();
		}
		private static LocaleResourceManager getLrmInstance() {
			if (lrm[0] == null) {
				System.Object lockObject = lrm;
				System.Threading.Monitor.Enter(lockObject);
				try {
					if (lrm[0] == null) {
						lrm[0] = (LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
				finally {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			LocaleResourceManager getLrmInstance_ret = lrm[0];
			return getLrmInstance_ret;
		}
		private System.String getStringResource(System.String key) {
			System.String getStringResource_ret = LicenseMgrElm.getLrmInstance().getStringResource(klass, fileBase, key);
			return getStringResource_ret;
		}
		public virtual void  setLicenseDirectory(System.String licenseDirectory) {
			this.licenseDirectory = licenseDirectory;
		}
		public virtual System.String getLicenseDirectory() {
			System.String getLicenseDirectory_new = licenseDirectory;
			return getLicenseDirectory_new;
		}
		public virtual bool applicationLicensed(System.String application, bool generate) {
			System.String licenseDirectoryHolder = null;
			bool licensed = false;
			// A whitespace-only directory is treated like null and leaves the hub's directory
			// untouched.
			if (licenseDirectory != null && !licenseDirectory.Trim().Equals("")) {
				licenseDirectoryHolder = licenseHub.getLicenseDirectory();
				licenseHub.setLicenseDirectory(licenseDirectory);
			}
			// The nested operationLicensed call applies and restores the same override again, so
			// the hub is still on this directory when the form is shown.
			if (this.operationLicensed(application)) {
				licensed = true;
			}
			else if (generate) {
				System.Object modal = SimpleForm.createModal();
				SimpleForm.setControlBox(modal, true);
				SimpleForm.setMaximizeBox(modal, false);
				SimpleForm.setMinimizeBox(modal, false);
				SimpleForm.addControl(modal, licenseGenerator);
				// The hub is refreshed only when show returns true, but the application is checked
				// again either way.
				if (SimpleForm.show(modal)) {
					licenseHub.refresh();
				}
				licensed = this.operationLicensed(application);
			}
			// The holder is non-null only when the override was applied, so the hub's own
			// directory is restored only in that case.
			if (licenseDirectoryHolder != null) {
				licenseHub.setLicenseDirectory(licenseDirectoryHolder);
			}
			bool applicationLicensed_ret = licensed;
			return applicationLicensed_ret;
		}
		public virtual bool operationLicensed(System.String operation) {
			System.String licenseDirectoryHolder = null;
			bool licensed = false;
			if (licenseDirectory != null && !licenseDirectory.Trim().Equals("")) {
				licenseDirectoryHolder = licenseHub.getLicenseDirectory();
				licenseHub.setLicenseDirectory(licenseDirectory);
			}
			licensed = licenseHub.operationLicensed(operation);
			if (licenseDirectoryHolder != null) {
				licenseHub.setLicenseDirectory(licenseDirectoryHolder);
			}
			bool operationLicensed_ret = licensed;
			return operationLicensed_ret;
		}
		public virtual System.String licenseRequirements() {
			LicenseMgrElm tempLicenseMgrElm;
			tempLicenseMgrElm = this;
			System.String find = tempLicenseMgrElm.getStringResource("LicenseRequirementsText");
			System.String requirements = null;
			// Unlike the checks, only null selects the hub's directory here, so an empty string
			// would be inserted as is. The resource text is formatted with the chosen directory as
			// argument {0}.
			if (licenseDirectory == null) {
				System.String[] tempString_array = new System.String[]{licenseHub.getLicenseDirectory()};
				requirements = java.text.MessageFormat.format(find, tempString_array);
			}
			else {
				System.String[] tempString_array2 = new System.String[]{licenseDirectory};
				requirements = java.text.MessageFormat.format(find, tempString_array2);
			}
			System.String licenseRequirements_ret = requirements;
			return licenseRequirements_ret;
		}
		
		public virtual void  start() {
		}
		
		
		public virtual void  stop() {
		}
	}
}
