using System;
using lornevia.application.ui.utilities;


namespace lornevia.application.mirror.imaging.utilities {
	
	/// <summary>
	/// Main window close {@link ShutdownManagerDialog} listener. If the close confirmation dialog is confirmed the application will 
	/// release resources and close
	/// </summary>
	public class MirrorShutDownManagerDialog : lornevia.application.ui.utilities.ShutdownManagerDialog {
		private System.String message;
		
		public MirrorShutDownManagerDialog() : base() {
			lornevia.util.LocaleResourceManager localizer = ((lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager"));
			// The exit message is resolved once at construction, so a later locale change is not
			// reflected.
			message = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ExitAppMsg");
		}
		
		/// <summary>
		/// The confirmation is shown only when the base allows shutdown and notify is set; a silent
		/// check never prompts the user.
		/// </summary>
		public override bool canShutdown(bool notify) {
			bool result = base.canShutdown(notify);
			if (result) {
				if (notify)
					result = UiUtils.displayConfirmation(message);
			}
			return result;
		}
	}
}
