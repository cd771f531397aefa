namespace lornevia.application.ui.thumbnailbar.events
{
	using com.ms.vjsharp.lang;
	using java.util;
	
	/// <summary>
	/// Base class of the events fired by a ThumbnailBar.
	/// </summary>
	public abstract class ThumbnailBarEvent : EventObject
	{
		/// <summary> Construct a new ThumbnailBarEvent </summary>
		/// <param name="thumbnailBar">The Thumnail Bar component that details originate</param>
		public ThumbnailBarEvent(ThumbnailBar thumbnailBar) : base(thumbnailBar) {}
	}
}
