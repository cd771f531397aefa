/*
 * Declares a one-method interface that exposes a lowercase reset operation.
 */
namespace lornevia.application.mirror.ui.mprplanecontrols {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface MPRPlaneControlsUI {
		void reset();
	}
}
