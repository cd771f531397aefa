/*
 * Defines a java.util EventListener subtype that is notified through its single occurred method,
 * which receives ThumbnailBarEvent objects.
 */
namespace lornevia.application.mirror.ui.thumbnailbar.events {
	using java.util;
	using com.ms.vjsharp.cor;
	
	[JavaInterfaces("1;java/util/EventListener;")]
	[JavaInterface]
	public interface ThumbnailBarListener : EventListener { 
		void occurred(
			ThumbnailBarEvent e);
	}
}
