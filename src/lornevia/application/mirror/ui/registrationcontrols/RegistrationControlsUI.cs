/*
 * Declares three operations for implementers: Reconfigure, Reset and ResetAll.
 */
namespace lornevia.application.mirror.ui.registrationcontrols {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface RegistrationControlsUI {
		void Reconfigure();

		void Reset();

		void ResetAll();
	}
}
