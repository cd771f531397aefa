/*
 * Declares two operations, Reconfigure and Reset, that implementers must supply.
 */
namespace lornevia.application.mirror.ui.layercontrols {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface LayerControlsUI {
		void Reconfigure();

		void Reset();
	}
}
