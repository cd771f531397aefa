/*
 * Declares Reset plus two operations that take string arrays to disable or hide controls.
 */
namespace lornevia.application.mirror.ui.contourcontrols {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface ContourControlsUI {
		void Reset();

		void DisableControls(
			string[] controls);

		void HideControls(
			string[] controls);
	}
}
