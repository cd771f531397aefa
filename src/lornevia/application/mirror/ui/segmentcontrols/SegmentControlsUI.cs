/*
 * Declares Reconfigure, Reset, and viewer connect and disconnect calls taking any object, with
 * connect returning a bool.
 */
namespace lornevia.application.mirror.ui.segmentcontrols {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface SegmentControlsUI {
		void Reconfigure();

		bool  ViewerConnected(
			object viewer);

		void ViewerDisconnected(
			object viewer);

		void Reset();
	}
}
