using System;
using System.Windows.Forms;

namespace lornevia.application.mirror
{
    using ShortcutInstaller = lornevia.application.plugin.installer.ShortcutInstaller;
		
	using Preference = lornevia.util.Preference;

	using Information = lornevia.c4.Information;
		
	using Product = lornevia.c4.Product;
		
	using Result = lornevia.c4.utilities.Result;

	/// <summary>
	///  Constructs a IResponseShortcutInstaller.  This is customized from the base 
	///  InstallerShortcuts methods.  Need to know how to name shortcuts for each customer
	///
	/// 
	/// </summary>
	public class IResponseShortcutInstaller : ShortcutInstaller
	{
		/// <summary>
		/// Get the singleton instance.
		/// </summary>
		/// <returns> Returns the singleton.
		/// </returns>
		public static IResponseShortcutInstaller getInstance()
		{
			return IResponseShortcutInstaller.instance;
		}
		
		/// <summary>
		/// Returning null from these overrides leaves the name, description and arguments to
		/// ShortcutInstaller.
		/// </summary>
		public override System.String getCustomizedTargetName()
		{
			System.String path = null;
			return path;
		}
		
		public override System.String getCustomizedDescription()
		{
			System.String new_path = null;
			return new_path;
		}
		
		public override System.String getCustomizedArguments()
		{
			return null;
		}
		
		private System.String getCustomer()
		{
			// Reads the Install_CUSTOMER preference on Root; it is empty when the preference is
			// not set.
			return Preference.getString(java.lang.Class.FromType(typeof(Root)), "Install_" + "CUSTOMER", "");
		}

		private static IResponseShortcutInstaller instance = new IResponseShortcutInstaller();
	}
}
