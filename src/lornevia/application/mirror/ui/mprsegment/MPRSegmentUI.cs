/*
 * Declares a one-method interface whose only member is Reset.
 */
namespace lornevia.application.mirror.ui.mprsegment {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface MPRSegmentUI {
		void Reset();
	}
}
