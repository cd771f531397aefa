/*
 * Declares a one-method interface, lowercase reset, marked with the JavaInterface attribute.
 */
namespace lornevia.application.mirror.ui.isocontourcontrol {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface IsoContourControlUI {
		void reset();
	}
}
