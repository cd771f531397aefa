/*
 * Declares one callback that receives a ThumbnailBar and returns a bool.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface CustomSelect {
		bool  updateCustomSelectedThumbnails(
			ThumbnailBar thumbnailbar);
	}
}
