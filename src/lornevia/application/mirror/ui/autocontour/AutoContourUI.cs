/*
 * Declares four operations for implementers: Reconfigure, Reset, and paired viewer connect and
 * disconnect calls, with connect returning a bool.
 */
namespace lornevia.application.mirror.ui.autocontour {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface AutoContourUI {
		void Reconfigure();

		bool  ViewerConnected(
			object viewer);

		void ViewerDisconnected(
			object viewer);

		void Reset();
	}
}
