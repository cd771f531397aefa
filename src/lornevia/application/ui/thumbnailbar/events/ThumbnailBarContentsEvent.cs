namespace lornevia.application.ui.thumbnailbar.events
{
	using com.ms.vjsharp.lang;
	using java.util;
	/// <summary>
	/// Indicates contents change in a ThumbnailBar.
	/// </summary>
	public class ThumbnailBarContentsEvent : ThumbnailBarEvent {
		/// <summary>
		/// Carries only the bar as its source; listeners read the new contents from the bar itself.
		/// </summary>
		public ThumbnailBarContentsEvent(ThumbnailBar thumbnailBar) : base(thumbnailBar) {}		
	}
}
