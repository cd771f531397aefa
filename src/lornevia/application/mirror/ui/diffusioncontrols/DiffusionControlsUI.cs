/*
 * Declares the same four operations as the auto-contour contract: Reconfigure, Reset, and viewer
 * connect and disconnect, with connect returning a bool.
 */
namespace lornevia.application.mirror.ui.diffusioncontrols {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface DiffusionControlsUI {
		void Reconfigure();

		bool  ViewerConnected(
			object viewer);

		void ViewerDisconnected(
			object viewer);

		void Reset();
	}
}
