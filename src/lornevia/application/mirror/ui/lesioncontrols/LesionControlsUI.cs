/*
 * Declares Reconfigure and Reset, plus operations that disable or hide controls given as string
 * arrays.
 */
namespace lornevia.application.mirror.ui.lesioncontrols {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface LesionControlsUI {
		void Reconfigure();

		void Reset();

		void DisableControls(
			string[] controls);

		void HideControls(
			string[] controls);
	}
}
